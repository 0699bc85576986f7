/*
 * Keeps a fixed table of SQL templates, each keyed by a string id, and hands them out through
 * static lookups. Every row of the table holds a T or F flag, a dialect tag, the id and the
 * statement text. Most rows are tagged ANSI, but the audit-message insert has separate MSSQL, ORCL
 * and DB2 rows. The first lookup builds a shared OpenQueryHelper from the database service and
 * this table, calls Init on it under a lock, and later lookups reuse it. Templates use ? for bound
 * parameters and {n} slots, which the formatting overload passes to Global.ReplaceTokens.
 */
using System;

using com.dalrilia.openkernel;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.server.impl.core
	{	
	/*
	CorePkgSQL provides the SQL commands executed against the database.
	*/	
	public class CorePkgSQL : IPkgSQL
		{				
		/// <summary>
		/// Ids are matched by the string value, not the field name. The value equals the name for
		/// every id except DELETE_SEARCHABLE_STATUS_ROW and SELECT_ADMIN_FOLDER_EXISTS. Both COUNT
		/// ids map to select-list fragments rather than full statements, and their alias a matches
		/// the object-table alias in the QUERY_ templates. The secure form counts DISTINCT ObjectID
		/// because the ACL and group-membership joins can yield one row per matching group.
		/// </summary>
		public const  String	COUNT_SELECT					  = "COUNT_SELECT";
		public const  String	COUNT_SELECT_NON_SECURE			  = "COUNT_SELECT_NON_SECURE";
		/// <summary>
		/// The ACL table is passed as {0}, so this delete serves any ACL table. This form removes
		/// every entry for one object and class; the next removes every entry for one group.
		/// </summary>
		public const  String	DELETE_ALL_ACL_ENTRIES			  = "DELETE_ALL_ACL_ENTRIES";
		public const  String	DELETE_GROUP_ACL_ENTRY			  = "DELETE_GROUP_ACL_ENTRY";
		/// <summary>
		/// Localization deletes are soft: rows get DELETED = 1 and a fresh LASTMODIFIED, and they
		/// stay in the table until the purge statement removes them. Here {0} is the list of
		/// languages to keep, and every other language is marked.
		/// </summary>
		public const  String	DELETE_LOCALIZATIONS_LANGS		  = "DELETE_LOCALIZATIONS_LANGS";
		/// <summary>
		/// Needs twelve formatting arguments, {0} to {11}, which name the joined table and its item
		/// and language columns once per subquery. Each subquery is compared with =, so it must
		/// return at most one row or the database rejects the statement.
		/// </summary>
		public const  String	DELETE_LOCALIZATIONS_REDUNDANT_LANG = "DELETE_LOCALIZATIONS_REDUNDANT_LANG";
		public const  String	DELETE_OBJECT                     = "DELETE_OBJECT";
		public const  String	DELETE_OBJECT_BLOB                = "DELETE_OBJECT_BLOB";
		/// <summary>
		/// This delete, like RENEW_OBJECT_LOCK, also matches ACQUIREDAT. A lock is removed or
		/// extended only when the caller passes the acquisition time that INSERT_OBJECT_LOCK
		/// stored, so a lock acquired at another time is left untouched.
		/// </summary>
		public const  String	DELETE_OBJECT_LOCK                = "DELETE_OBJECT_LOCK";
		public const  String	DELETE_OBJECT_PROPS               = "DELETE_OBJECT_PROPS";
		/// <summary>
		/// The value differs from the field name, so this query has to be looked up through the
		/// constant.
		/// </summary>
		public const  String	DELETE_SEARCHABLE_STATUS_ROW		  = "DELETE_OBJECTS_FROM_PTSEARCHSTATUS";		
		public const  String	GET_CACHEABLE_SERVER_CONFIG       = "GET_CACHEABLE_SERVER_CONFIG";
		public const  String	GET_GROUP_NAME					  = "GET_GROUP_NAME";
		public const  String	GET_SERVER_CONFIG_PARAM			  = "GET_SERVER_CONFIG_PARAM";
		public const  String	GET_SERVER_CONFIG_PARAM_VAL_AND_TYPE = "GET_SERVER_CONFIG_PARAM_VAL_AND_TYPE";
		/// <summary>
		/// The three auth-info queries return the same nineteen columns. The left outer join to
		/// ptlockedaccounts keeps users who have no lock row, and for them USERID, DESCRIPTION,
		/// LOCKCREATED, LOCKCANEXPIRE and LASTMODIFIED_T are null. The plain join to PTAuthSources
		/// drops users whose AuthSourceID has no matching source row.
		/// </summary>
		public const  String	GET_USER_AUTH_INFO_BY_ID		  = "GET_USER_AUTH_INFO_BY_ID";
		public const  String	GET_USER_AUTH_INFO_BY_NAME		  = "GET_USER_AUTH_INFO_BY_NAME";
		/// <summary>
		/// Binds two parameters, NameCRC_A then NameCRC_B; the by-id and by-name forms bind one
		/// each.
		/// </summary>
		public const  String	GET_USER_AUTH_INFO_BY_NAME_CRC	  = "GET_USER_AUTH_INFO_BY_NAME_CRC";
		public const  String	GET_USER_SUB_PORTAL_AND_ADMIN_FOLDER = "GET_USER_SUB_PORTAL_AND_ADMIN_FOLDER";		
		/// <summary>
		/// {0} names the ACL table, and the parameters bind as ObjectID, ClassID, GroupID,
		/// ACCESSLEVEL. SELECT_OBJECT_ACL reads a negative GroupID as a user id.
		/// </summary>
		public const  String	INSERT_ACL_ENTRY				  = "INSERT_ACL_ENTRY";
		public const  String	INSERT_ADMIN_FOLDER				  = "INSERT_ADMIN_FOLDER";
		/// <summary>
		/// This id has one row per dialect instead of an ANSI row. The ORCL text fills AuditMsgID
		/// from ptauditmsg_seq.nextval, while the MSSQL and DB2 texts leave AuditMsgID out of the
		/// column list; all three bind the same eight parameters.
		/// </summary>
		public const  String	INSERT_AUDIT_MESSAGE              = "INSERT_AUDIT_MESSAGE";
		public const  String	INSERT_JOB_LOG_ENTRY				  = "INSERT_JOB_LOG_ENTRY";
		public const  String	INSERT_LOCALIZATIONS_ITEM		  = "INSERT_LOCALIZATIONS_ITEM";
		/// <summary>
		/// {0} is the table, {1} the column list and {2} the value list, which must have as many
		/// entries as {1}; for example, columns ObjectID,Name pair with values ?,?.
		/// </summary>
		public const  String	INSERT_OBJECT                     = "INSERT_OBJECT";
		public const  String	INSERT_OBJECT_BLOB                = "INSERT_OBJECT_BLOB";
		public const  String	INSERT_OBJECT_LOCK                = "INSERT_OBJECT_LOCK";
		/// <summary>
		/// Extra columns follow PAGENUMBER directly, so {0} must start with a comma and {1} must
		/// add the same number of markers: {0} = ",P1,P2" pairs with {1} = ",?,?".
		/// SELECT_OBJECT_PROPS reads the pages back by ascending PAGENUMBER.
		/// </summary>
		public const  String	INSERT_OBJECT_PROPS               = "INSERT_OBJECT_PROPS";
		public const  String	INSERT_SEARCHABLE_STATUS_ROW       = "INSERT_SEARCHABLE_STATUS_ROW";		
		/// <summary>
		/// UserID, LockCreated and LockCanExpire come from the outer-joined ptlockedaccounts, so
		/// they are null for users without a lock row.
		/// </summary>
		public const  String	LOOKUP_NUMERIC_USERNAME			  = "LOOKUP_NUMERIC_USERNAME";
		/// <summary>
		/// The secured templates join the object table a, ACL table b, PTVGROUPMEMBERSHIP c and
		/// PTMIGRATION m. An object comes back only when one of the user's groups has an ACL row
		/// for it and it has a PTMIGRATION row of the same class. Parameters bind as user id, class
		/// id, folder id.
		/// </summary>
		public const  String	QUERY_ADMIN_FOLDER                = "QUERY_ADMIN_FOLDER";
		/// <summary>
		/// Folder-level variants match ACL rows on FOLDERID rather than OBJECTID, so objects take
		/// the access granted on their folder. The class id arrives in the {3} slot instead of as a
		/// bound parameter, and the parameters are user id then folder id.
		/// </summary>
		public const  String	QUERY_ADMIN_FOLDER_FOLDER_LEVEL_ACL_ONLY = "QUERY_ADMIN_FOLDER_FOLDER_LEVEL_ACL_ONLY";
		/// <summary>
		/// Filters the folder in the innermost subquery before the ACL join. That reverses the
		/// bound parameters to folder id then user id, and the template needs six slots, {0} to
		/// {5}, with {5} the class id.
		/// </summary>
		public const  String	QUERY_ADMIN_FOLDER_FOLDER_LEVEL_ACL_ONLY2 = "QUERY_ADMIN_FOLDER_FOLDER_LEVEL_ACL_ONLY2";
		/// <summary>
		/// No ACL or group join, so only the folder id is bound; PTMIGRATION still filters by the
		/// class in {2}.
		/// </summary>
		public const  String	QUERY_ADMIN_FOLDER_NONSECURE               = "QUERY_ADMIN_FOLDER_NONSECURE";
		/// <summary>
		/// Same joins as QUERY_ADMIN_FOLDER without the folder filter; parameters are user id then
		/// class id.
		/// </summary>
		public const  String	QUERY_ALL                         = "QUERY_ALL";
		public const  String	QUERY_ALL_FOLDER_LEVEL_ACL_ONLY	  = "QUERY_ALL_FOLDER_LEVEL_ACL_ONLY";
		/// <summary>
		/// Binds no parameters. The a.OBJECTID &gt; 0 condition leaves out objects whose id is zero
		/// or negative.
		/// </summary>
		public const  String	QUERY_ALL_NONSECURE				  = "QUERY_ALL_NONSECURE";		
		public const  String	QUERY_OBJECT_NAME                 = "QUERY_OBJECT_NAME";
		/// <summary>
		/// Returns each distinct access level the user holds through any group, highest first, so
		/// the first row is the strongest grant; for example, group levels 1, 3, 3 give rows 3, 1.
		/// No rows means none of the user's groups has an entry. Parameters are user id, class id,
		/// object id.
		/// </summary>
		public const  String	QUERY_USER_ACCESS		          = "QUERY_USER_ACCESS";
		/// <summary>
		/// Same ordering, but the levels come from the ACL of the object's folder; parameters are
		/// object id then user id.
		/// </summary>
		public const  String	QUERY_USER_ACCESS_FOLDER_LEVEL_ACL_ONLY = "QUERY_USER_ACCESS_FOLDER_LEVEL_ACL_ONLY";		
		public const  String	RENEW_OBJECT_LOCK				  = "RENEW_OBJECT_LOCK";
		/// <summary>
		/// COUNT(*) always yields one row, with TALLY 0 when the folder is absent. The id string
		/// differs from the field name.
		/// </summary>
		public const  String	SELECT_ADMIN_FOLDER_EXISTS		  = "SELECT_SQL_ADMIN_FOLDER_EXISTS";
		public const  String	SELECT_ADMIN_FOLDERID			  = "SELECT_ADMIN_FOLDERID";
		/// <summary>
		/// Returns a row only when PTAdminFolderIDPaths pairs the given IDAtLevel1 with the given
		/// FolderID; the level-1 id binds first.
		/// </summary>
		public const  String	SELECT_CHECK_DESCENDANT_LEVEL1_FOLDER = "SELECT_CHECK_DESCENDANT_LEVEL1_FOLDER";
		public const  String	SELECT_CSVROLEMEMBERSHIP			  = "SELECT_CSVROLEMEMBERSHIP";
		/// <summary>
		/// {0} is the comma-separated id list for IN; an empty list would leave IN (), which SQL
		/// does not accept.
		/// </summary>
		public const  String	SELECT_DEFAULT_ACL_GROUP_IDS		  = "SELECT_DEFAULT_ACL_GROUP_IDS";
		public const  String	SELECT_LOCALIZATIONS_ALL_FOR_STRING = "SELECT_LOCALIZATIONS_ALL_FOR_STRING";
		public const  String	SELECT_LOCALIZATIONS_ALL_NOT_DELETED = "SELECT_LOCALIZATIONS_ALL_NOT_DELETED";
		/// <summary>
		/// Unlike the NOT_DELETED query, this also returns rows marked DELETED, so changes after
		/// the bound timestamp include removals. Rows come oldest first, so the last row holds the
		/// newest LASTMODIFIED.
		/// </summary>
		public const  String	SELECT_LOCALIZATIONS_RECENT_INCL_DELETED = "SELECT_LOCALIZATIONS_RECENT_INCL_DELETED";
		/// <summary>
		/// Six slots: four column names, the table in {4}, and a flag column in {5} that must be
		/// nonzero. The two gadget forms add {6}, a GADGETTYPE value that is either excluded or
		/// required.
		/// </summary>
		public const  String	SELECT_LOCALIZED_STRINGS_OBJ	  = "SELECT_LOCALIZED_STRINGS_OBJ";
		public const  String	SQL_LOCALIZED_STRINGS_GADGET_NOTTEMPLATE	=	"SQL_LOCALIZED_STRINGS_GADGET_NOTTEMPLATE";
		public const  String	SQL_LOCALIZED_STRINGS_GADGET_TEMPLATE = "SQL_LOCALIZED_STRINGS_GADGET_TEMPLATE";
		/// <summary>
		/// MAX returns a single row with NULL when nothing matches, rather than an empty result.
		/// SELECT_MAX_JOBLOG_SEQID does the same for a job instance with no log lines.
		/// </summary>
		public const  String	SELECT_JOB_INSTANCE_ID			  = "SELECT_JOB_INSTANCE_ID";
		public const  String	SELECT_MAX_JOBLOG_SEQID			  = "SELECT_MAX_JOBLOG_SEQID";
		/// <summary>
		/// Reads the per-class counter that UPDATE_NEXT_OBJECT_ID advances by a bound amount. That
		/// update binds the increment before the class id; for example, NextObjectID 100 with an
		/// increment of 5 becomes 105.
		/// </summary>
		public const  String	SELECT_NEXT_OBJECT_ID             = "SELECT_NEXT_OBJECT_ID";
		/// <summary>
		/// Parameters bind as user id, class id, object id. SELECT_OBJECT_NO_SECURITY_NO_MIGRATION
		/// drops both the ACL and PTMIGRATION checks and binds only the object id.
		/// </summary>
		public const  String	SELECT_OBJECT                     = "SELECT_OBJECT";
		public const  String	SELECT_OBJECT_NO_SECURITY_NO_MIGRATION = "SELECT_OBJECT_NO_SECURITY_NO_MIGRATION";
		/// <summary>
		/// Two halves joined by UNION ALL: group entries from PTUserGroups, and user entries
		/// matched where -b.groupid = a.objectid, so a GroupID of -42 names user 42. User rows
		/// report ISLOCALIZED as 0. Slots {0} and {2} are class ids, {1} and {3} the ACL table, and
		/// the parameters are object id, class id, object id, class id.
		/// </summary>
		public const  String	SELECT_OBJECT_ACL				  = "SELECT_OBJECT_ACL";
		public const  String	SELECT_OBJECT_BLOB                = "SELECT_OBJECT_BLOB";
		public const  String	SELECT_OBJECT_EXISTS              = "SELECT_OBJECT_EXISTS";
		public const  String	SELECT_OBJECT_FOLDER_LEVEL_ACL_ONLY = "SELECT_OBJECT_FOLDER_LEVEL_ACL_ONLY";
		public const  String	SELECT_OBJECT_LOCK                = "SELECT_OBJECT_LOCK";
		/// <summary>
		/// The derived table b unions a fixed level {2} from table {3} with the user's
		/// group-derived levels. It is not joined to a by any condition, so the object row repeats
		/// once per distinct level. Parameters bind as object id, user id, class id, object id,
		/// object id.
		/// </summary>
		public const  String	SELECT_OBJECT_PARTIAL_ACL         = "SELECT_OBJECT_PARTIAL_ACL";
		public const  String	SELECT_OBJECT_PROPS               = "SELECT_OBJECT_PROPS";
		/// <summary>
		/// Wraps another statement as derived table a: {0} is the inner query, and {1} is text
		/// placed after the alias, such as ORDER BY a.NAME.
		/// </summary>
		public const  String	SELECT_SUBQUERY_ORDERBY           = "SELECT_SUBQUERY_ORDERBY";		
		/// <summary>
		/// Keeps the search-status row and sets a fixed status, whereas UPDATE_SEARCH_STATUS binds
		/// the status as its first parameter.
		/// </summary>
		public const  String	UPDATE_DEL_SEARCHABLE_STATUS_ROW = "UPDATE_DEL_SEARCHABLE_STATUS_ROW";
		/// <summary>
		/// Also clears DELETED, so updating a soft-deleted string revives it. The new string binds
		/// first, followed by the four key columns.
		/// </summary>
		public const  String	UPDATE_LOCALIZATIONS_ITEM		  = "UPDATE_LOCALIZATIONS_ITEM";
		public const  String	UPDATE_LOCALIZATIONS_MARK_ITEM_DELETED = "UPDATE_LOCALIZATIONS_MARK_ITEM_DELETED";
		/// <summary>
		/// The statement is a DELETE: it removes every row that any soft delete has marked with a
		/// nonzero DELETED.
		/// </summary>
		public const  String	UPDATE_LOCALIZATIONS_PURGED_MARKED_ITEMS = "UPDATE_LOCALIZATIONS_PURGED_MARKED_ITEMS";
		public const  String	UPDATE_NEXT_OBJECT_ID             = "UPDATE_NEXT_OBJECT_ID";
		public const  String	UPDATE_SEARCH_STATUS              = "UPDATE_SEARCH_STATUS";
		public const  String	UPDATE_SERVER_CONFIG_PARAM        = "UPDATE_SERVER_CONFIG_PARAM";

		

		/// <summary>
		/// Rows are flag, dialect, id, SQL. T marks the SELECT statements, and F marks the inserts,
		/// updates, deletes and the two COUNT fragments. This one array is passed to the helper and
		/// also returned by RegisterQueries.
		/// </summary>
		private static readonly string[][]  dbQueries  =
			{	
			new String[] {"F", "ANSI", COUNT_SELECT, "COUNT(DISTINCT(a.ObjectID)) as TALLY"},
			new String[] {"F", "ANSI", COUNT_SELECT_NON_SECURE, "COUNT(*) as TALLY"},
			new String[] {"F", "ANSI", DELETE_ALL_ACL_ENTRIES, "DELETE FROM {0} WHERE OBJECTID=? AND CLASSID=?"},
			new String[] {"F", "ANSI", DELETE_GROUP_ACL_ENTRY, "DELETE FROM {0} WHERE GROUPID=?"},
			new String[] {"F", "ANSI", DELETE_LOCALIZATIONS_LANGS, "UPDATE PTLOCALIZATIONS SET DELETED = 1, LASTMODIFIED = { fn NOW() } WHERE LANG NOT IN ( {0} )"},
			new String[] {"F", "ANSI", DELETE_LOCALIZATIONS_REDUNDANT_LANG, "UPDATE PTLOCALIZATIONS SET DELETED = 1, LASTMODIFIED = { fn NOW() } WHERE ITEMID = (SELECT PTLOCALIZATIONS.ITEMID FROM PTLOCALIZATIONS, {0} WHERE PTLOCALIZATIONS.ITEMID = {1}.{2} AND PTLOCALIZATIONS.LANG = {3}.{4} AND PTLOCALIZATIONS.CLASSID = {5} AND PTLOCALIZATIONS.DELETED = 0) AND LANG = (SELECT PTLOCALIZATIONS.LANG FROM PTLOCALIZATIONS, {6} WHERE PTLOCALIZATIONS.ITEMID = {7}.{8} AND PTLOCALIZATIONS.LANG = {9}.{10} AND PTLOCALIZATIONS.CLASSID = {11} AND PTLOCALIZATIONS.DELETED = 0)"},
			new String[] {"F", "ANSI", DELETE_OBJECT, "DELETE FROM {0} WHERE ObjectID=?"},
			new String[] {"F", "ANSI", DELETE_OBJECT_BLOB, "DELETE FROM PTOBJECTBLOBS WHERE ObjectID=? AND ClassID=?"},
			new String[] {"F", "ANSI", DELETE_OBJECT_LOCK, "DELETE FROM PTOBJECTLOCKS WHERE OBJECTID=? AND CLASSID=? AND ACQUIREDAT=?"},
			new String[] {"F", "ANSI", DELETE_OBJECT_PROPS, "DELETE FROM PTOBJECTPROPERTIES WHERE ObjectID=? AND ClassID=?"},
			new String[] {"F", "ANSI", DELETE_SEARCHABLE_STATUS_ROW, "DELETE FROM PTSearchStatus WHERE ClassID = ? AND OBJECTID = ?"},			
			new String[] {"T", "ANSI", GET_CACHEABLE_SERVER_CONFIG, "SELECT SettingID, ValueType, Value FROM PTServerConfig WHERE IsCacheable = 1"},
			new String[] {"T", "ANSI", GET_GROUP_NAME, "SELECT Name FROM PTUserGroups WHERE ObjectID = ?"},
			new String[] {"T", "ANSI", GET_SERVER_CONFIG_PARAM, "SELECT SETTINGID, ISCACHEABLE, VALUETYPE, VALUE, LASTMODIFIED_T FROM PTSERVERCONFIG WHERE SETTINGID = ?"},
			new String[] {"T", "ANSI", GET_SERVER_CONFIG_PARAM_VAL_AND_TYPE, "SELECT Value, ValueType from PTServerConfig WHERE SettingID = ?"},
			new String[] {"T", "ANSI", GET_USER_AUTH_INFO_BY_ID, "SELECT d.ObjectID, d.Name, d.LoginName, d.UserType, d.AuthSourceID, d.AuthUserName, d.AuthUniqueName, d.Password, d.FOLDERID, d.USERID, d.DESCRIPTION, d.LOCKCREATED, d.LOCKCANEXPIRE, d.LASTMODIFIED_T, b.ServerAddress, b.ConfigInfo, b.AuthType, b.LastModified, b.Provider FROM PTAuthSources b, (SELECT a.ObjectID, a.Name, a.LoginName, a.UserType, a.AuthSourceID, a.AuthUserName, a.AuthUniqueName, a.Password, a.FOLDERID, c.USERID, c.DESCRIPTION, c.LOCKCREATED, c.LOCKCANEXPIRE, c.LASTMODIFIED_T FROM {oj ptusers a LEFT OUTER JOIN ptlockedaccounts c ON a.objectid=c.userid} where a.objectID = ?) d where d.authsourceid=b.objectID"},
			new String[] {"T", "ANSI", GET_USER_AUTH_INFO_BY_NAME, "SELECT d.ObjectID, d.Name, d.LoginName, d.UserType, d.AuthSourceID, d.AuthUserName, d.AuthUniqueName, d.Password, d.FOLDERID, d.USERID, d.DESCRIPTION, d.LOCKCREATED, d.LOCKCANEXPIRE, d.LASTMODIFIED_T, b.ServerAddress, b.ConfigInfo, b.AuthType, b.LastModified, b.Provider FROM PTAuthSources b, (SELECT a.ObjectID, a.Name, a.LoginName, a.UserType, a.AuthSourceID, a.AuthUserName, a.AuthUniqueName, a.Password, a.FOLDERID, c.USERID, c.DESCRIPTION, c.LOCKCREATED, c.LOCKCANEXPIRE, c.LASTMODIFIED_T FROM ptusers a LEFT OUTER JOIN ptlockedaccounts c on a.objectid = c.userid where a.Name = ?) d where d.authsourceid=b.objectID"},
			new String[] {"T", "ANSI", GET_USER_AUTH_INFO_BY_NAME_CRC, "SELECT d.ObjectID, d.Name, d.LoginName, d.UserType, d.AuthSourceID, d.AuthUserName, d.AuthUniqueName, d.Password, d.FOLDERID, d.USERID, d.DESCRIPTION, d.LOCKCREATED, d.LOCKCANEXPIRE, d.LASTMODIFIED_T, b.ServerAddress, b.ConfigInfo, b.AuthType, b.LastModified, b.Provider FROM PTAuthSources b, (SELECT a.ObjectID, a.Name, a.LoginName, a.UserType, a.AuthSourceID, a.AuthUserName, a.AuthUniqueName, a.Password, a.FOLDERID, c.USERID, c.DESCRIPTION, c.LOCKCREATED, c.LOCKCANEXPIRE, c.LASTMODIFIED_T FROM {oj ptusers a LEFT OUTER JOIN ptlockedaccounts c ON a.objectid=c.userid} where a.NameCRC_A = ? and a.NameCRC_B = ?) d where d.authsourceid=b.objectID"},
			new String[] {"T", "ANSI", GET_USER_SUB_PORTAL_AND_ADMIN_FOLDER, "SELECT af.FOLDERTYPE AS SUBPORTALID, u.FOLDERID as FOLDERID FROM PTUSERS u, PTADMINFOLDERS af WHERE u.FolderID = af.FolderID AND u.ObjectID = ?"},
			new String[] {"F", "ANSI", INSERT_ACL_ENTRY, "INSERT INTO {0}(ObjectID,ClassID,GroupID,ACCESSLEVEL) VALUES(?,?,?,?)"},
			new String[] {"F", "ANSI", INSERT_ADMIN_FOLDER, "INSERT INTO PTAdminFolderObjects(FolderID, ClassID, ObjectID) VALUES(?, ?, ?)"},
			new String[] {"F", "MSSQL", INSERT_AUDIT_MESSAGE, "INSERT INTO PTAuditMsgs(ClassID, ObjectID, Name, UserID, ServerName, AuditMsgTime, AuditMsgType, AuditMsgContent) VALUES (?, ?, ?, ?, ?, ?, ?, ?)"},
			new String[] {"F", "ORCL", INSERT_AUDIT_MESSAGE, "INSERT INTO PTAuditMsgs(AuditMsgID, ClassID, ObjectID, Name, UserID, ServerName, AuditMsgTime, AuditMsgType, AuditMsgContent) VALUES (ptauditmsg_seq.nextval,?, ?, ?, ?, ?, ?, ?, ?)"},
			new String[] {"F", "DB2", INSERT_AUDIT_MESSAGE, "INSERT INTO PTAuditMsgs(ClassID, ObjectID, Name, UserID, ServerName, AuditMsgTime, AuditMsgType, AuditMsgContent) VALUES (?, ?, ?, ?, ?, ?, ?, ?)"},
			new String[] {"F", "ANSI", INSERT_JOB_LOG_ENTRY, "INSERT INTO PTJOBLOGS(INSTANCEID, JOBID, OPCLASSID, OPOBJECTID,     SEQID, LOGLINE, APPENDED) VALUES (?, ?, ?, ?, ?, ?, ?)"},
			new String[] {"F", "ANSI", INSERT_LOCALIZATIONS_ITEM, "INSERT INTO PTLOCALIZATIONS (CLASSID, ITEMID, STRINGID, LANG, LOCALSTRING, LASTMODIFIED, DELETED) VALUES (?, ?, ?, ?, ?, { fn NOW() }, 0)"},
			new String[] {"F", "ANSI", INSERT_OBJECT, "INSERT INTO {0}({1}) VALUES({2})"},
			new String[] {"F", "ANSI", INSERT_OBJECT_BLOB, "INSERT INTO PTOBJECTBLOBS(OBJECTID,CLASSID,DATANOTE) VALUES(?,?,?)"},
			new String[] {"F", "ANSI", INSERT_OBJECT_LOCK, "INSERT INTO PTOBJECTLOCKS(OBJECTID,CLASSID,LOCKINGUSERID,FROMMACHINENAME,ACQUIREDAT,EXPIRESAT) VALUES(?,?,?,?,?,?)"},
			new String[] {"F", "ANSI", INSERT_OBJECT_PROPS, "INSERT INTO PTOBJECTPROPERTIES(OBJECTID,CLASSID,PAGENUMBER{0}) VALUES(?,?,?{1})"},
			new String[] {"F", "ANSI", INSERT_SEARCHABLE_STATUS_ROW, "INSERT INTO PTSearchStatus (ClassID, ObjectID, Status) VALUES (?, ?, ?)"},			
			new String[] {"T", "ANSI", LOOKUP_NUMERIC_USERNAME, "SELECT LoginName, UserType, ObjectID, NumPassword, Name, AuthUniqueName, UserID, LockCreated, LockCanExpire FROM {oj ptusers a LEFT OUTER JOIN ptlockedaccounts c ON a.objectid=c.userid} WHERE NumUserName = ?"},
			new String[] {"T", "ANSI", QUERY_ADMIN_FOLDER, "SELECT {0} FROM {1} a, {2} b,PTVGROUPMEMBERSHIP c, PTMIGRATION m WHERE c.USERID=? AND c.GROUPID=b.GROUPID AND a.OBJECTID=b.OBJECTID AND b.CLASSID=? AND a.FOLDERID =? AND m.OBJECTID=a.OBJECTID AND m.CLASSID=b.CLASSID"},
			new String[] {"T", "ANSI", QUERY_ADMIN_FOLDER_FOLDER_LEVEL_ACL_ONLY, "SELECT {0} FROM {1} a, {2} b,PTVGROUPMEMBERSHIP c, PTMIGRATION m WHERE c.USERID=? AND c.GROUPID=b.GROUPID AND a.FOLDERID=b.FOLDERID AND a.FOLDERID =? AND m.OBJECTID=a.OBJECTID AND m.CLASSID={3}"},
			new String[] {"T", "ANSI", QUERY_ADMIN_FOLDER_FOLDER_LEVEL_ACL_ONLY2, "SELECT {0} FROM (SELECT {1} FROM (SELECT {2} FROM {3} a WHERE a.FOLDERID=?) a, {4} b,PTVGROUPMEMBERSHIP c WHERE c.USERID=? AND c.GROUPID=b.GROUPID AND a.FOLDERID=b.FOLDERID) a, PTMIGRATION m WHERE m.OBJECTID=a.OBJECTID AND m.CLASSID={5}"},
			new String[] {"T", "ANSI", QUERY_ADMIN_FOLDER_NONSECURE, "SELECT {0} FROM {1} a, PTMIGRATION m WHERE a.FOLDERID =? AND m.OBJECTID=a.OBJECTID AND m.CLASSID={2}"},
			new String[] {"T", "ANSI", QUERY_ALL, "SELECT {0} FROM {1} a, {2} b,PTVGROUPMEMBERSHIP c, PTMIGRATION m WHERE c.USERID=? AND c.GROUPID=b.GROUPID AND a.OBJECTID=b.OBJECTID AND b.CLASSID=? AND m.OBJECTID=a.OBJECTID AND m.CLASSID=b.CLASSID"},
			new String[] {"T", "ANSI", QUERY_ALL_FOLDER_LEVEL_ACL_ONLY, "SELECT {0} FROM {1} a, {2} b,PTVGROUPMEMBERSHIP c, PTMIGRATION m WHERE c.USERID=? AND c.GROUPID=b.GROUPID AND a.FOLDERID=b.FOLDERID AND m.OBJECTID=a.OBJECTID AND m.CLASSID={3}"},
			new String[] {"T", "ANSI", QUERY_ALL_NONSECURE, "SELECT {0} FROM {1} a, PTMIGRATION m WHERE a.OBJECTID > 0 AND m.OBJECTID=a.OBJECTID AND m.CLASSID={2}"},						
			new String[] {"T", "ANSI", QUERY_OBJECT_NAME, "SELECT Name FROM {0} Where ObjectID = ?"},
			new String[] {"T", "ANSI", QUERY_USER_ACCESS, "SELECT DISTINCT(b.ACCESSLEVEL) FROM {0} b, PTVGroupMembership gm WHERE b.groupid = gm.groupid AND gm.userid=? AND b.classid=? AND b.objectid=? ORDER BY b.ACCESSLEVEL DESC"},
			new String[] {"T", "ANSI", QUERY_USER_ACCESS_FOLDER_LEVEL_ACL_ONLY, "SELECT DISTINCT(b.ACCESSLEVEL) FROM {0} a, {1} b, PTVGroupMembership gm WHERE a.objectid = ? AND a.folderid = b.folderid AND b.groupid = gm.groupid AND gm.userid=? ORDER BY b.ACCESSLEVEL DESC"},			
			new String[] {"F", "ANSI", RENEW_OBJECT_LOCK, "UPDATE PTObjectLocks Set ExpiresAt=? WHERE ObjectID=? AND ClassID=? AND AcquiredAt=?"},			
			new String[] {"T", "ANSI", SELECT_ADMIN_FOLDER_EXISTS, "SELECT COUNT(*) AS TALLY FROM PTAdminFolders WHERE FolderID=?"},
			new String[] {"T", "ANSI", SELECT_ADMIN_FOLDERID, "SELECT FOLDERID FROM {0} WHERE OBJECTID = ?"},
			new String[] {"T", "ANSI", SELECT_CHECK_DESCENDANT_LEVEL1_FOLDER, "SELECT FolderID FROM PTAdminFolderIDPaths WHERE IDAtLevel1 = ? AND FolderID = ?"},
			new String[] {"T", "ANSI", SELECT_CSVROLEMEMBERSHIP, "SELECT DISTINCT rm.objectid FROM CSVROLEMEMBERSHIP rm, PTVGROUPMEMBERSHIP gm WHERE gm.groupid=rm.ptgroupid AND gm.userid=? order by rm.objectid"},
			new String[] {"T", "ANSI", SELECT_DEFAULT_ACL_GROUP_IDS, "SELECT ObjectID, Name FROM PTUserGroups WHERE ObjectID in ({0}) ORDER BY ObjectID ASC"},
			new String[] {"T", "ANSI", SELECT_LOCALIZATIONS_ALL_FOR_STRING, "SELECT LANG, LOCALSTRING FROM PTLOCALIZATIONS WHERE CLASSID = ? AND ITEMID = ? AND STRINGID = ? AND DELETED = 0"},
			new String[] {"T", "ANSI", SELECT_LOCALIZATIONS_ALL_NOT_DELETED, "SELECT CLASSID, ITEMID, STRINGID, LANG, LOCALSTRING, LASTMODIFIED, DELETED FROM PTLOCALIZATIONS WHERE DELETED = 0"},
			new String[] {"T", "ANSI", SELECT_LOCALIZATIONS_RECENT_INCL_DELETED, "SELECT CLASSID, ITEMID, STRINGID, LANG, LOCALSTRING, LASTMODIFIED, DELETED FROM PTLOCALIZATIONS WHERE LASTMODIFIED > ? ORDER BY LASTMODIFIED ASC"},
			new String[] {"T", "ANSI", SELECT_LOCALIZED_STRINGS_OBJ, "SELECT {0}, {1}, {2}, {3} FROM {4} WHERE {5} != 0"},
			new String[] {"T", "ANSI", SQL_LOCALIZED_STRINGS_GADGET_NOTTEMPLATE, "SELECT {0}, {1}, {2}, {3} FROM {4} WHERE {5} != 0 AND GADGETTYPE != {6}"},
			new String[] {"T", "ANSI", SQL_LOCALIZED_STRINGS_GADGET_TEMPLATE, "SELECT {0}, {1}, {2}, {3} FROM {4} WHERE {5} != 0 AND GADGETTYPE = {6}"},
			new String[] {"T", "ANSI", SELECT_JOB_INSTANCE_ID, "SELECT MAX(INSTANCEID) FROM PTJOBHISTORY WHERE JOBID = ?"},
			new String[] {"T", "ANSI", SELECT_MAX_JOBLOG_SEQID, "SELECT MAX(SEQID) FROM PTJOBLOGS WHERE JOBID = ? and INSTANCEID = ?"},
			new String[] {"T", "ANSI", SELECT_NEXT_OBJECT_ID, "Select NextObjectID From PTObjectCounters Where ClassID = ?"},
			new String[] {"T", "ANSI", SELECT_OBJECT, "SELECT {0} FROM {1} a, {2} b,PTVGROUPMEMBERSHIP c, PTMIGRATION m WHERE c.USERID=? AND c.GROUPID=b.GROUPID AND a.OBJECTID=b.OBJECTID AND b.CLASSID=? AND a.OBJECTID=? AND m.OBJECTID=a.OBJECTID AND m.CLASSID=b.CLASSID"},
			new String[] {"T", "ANSI", SELECT_OBJECT_NO_SECURITY_NO_MIGRATION, "SELECT {0} FROM {1} a WHERE a.OBJECTID=?"},
			new String[] {"T", "ANSI", SELECT_OBJECT_ACL, "SELECT DISTINCT(z.OBJECTID),{0} AS CLASSID,b.ACCESSLEVEL,z.NAME,z.ISLOCALIZED "+
																" FROM PTUserGroups z, {1} b " +
																" WHERE z.objectid=b.groupid AND b.objectid=? AND b.classid=? "+
															"UNION ALL "+
															"SELECT DISTINCT(a.OBJECTID),{2} AS CLASSID,b.ACCESSLEVEL,a.NAME,0 AS ISLOCALIZED" +
																" FROM PTUsers a, {3} b " +
																" WHERE -b.groupid=a.objectid AND b.objectid=? and b.classid=?"},
			new String[] {"T", "ANSI", SELECT_OBJECT_BLOB, "SELECT DATANOTE,DATABLOB FROM PTOBJECTBLOBS WHERE ObjectID=? AND CLASSID=?"},
			new String[] {"T", "ANSI", SELECT_OBJECT_EXISTS, "SELECT ObjectID FROM {0} WHERE ObjectID=?"},
			new String[] {"T", "ANSI", SELECT_OBJECT_FOLDER_LEVEL_ACL_ONLY, "SELECT {0} FROM {1} a, {2} b,PTVGROUPMEMBERSHIP c, PTMIGRATION m WHERE c.USERID=? AND c.GROUPID=b.GROUPID AND a.FOLDERID=b.FOLDERID AND a.OBJECTID=? AND m.OBJECTID=a.OBJECTID AND m.CLASSID={3}"},
			new String[] {"T", "ANSI", SELECT_OBJECT_LOCK, "SELECT OBJECTID,CLASSID,LOCKINGUSERID,FROMMACHINENAME,ACQUIREDAT,EXPIRESAT FROM PTOBJECTLOCKS WHERE OBJECTID=? AND CLASSID=?"},
			new String[] {"T", "ANSI", SELECT_OBJECT_PARTIAL_ACL, "SELECT {0} FROM {1} a, PTMIGRATION m, (SELECT {2} AS ACCESSLEVEL FROM {3} WHERE OBJECTID=? UNION SELECT DISTINCT(os.ACCESSLEVEL) FROM {4} os, PTVGROUPMEMBERSHIP gm WHERE gm.USERID=? AND gm.GROUPID=os.GROUPID AND os.CLASSID=? AND os.OBJECTID=? ) b WHERE a.OBJECTID=? AND m.OBJECTID=a.OBJECTID AND m.CLASSID={5}"},
			new String[] {"T", "ANSI", SELECT_OBJECT_PROPS, "SELECT {0} FROM PTOBJECTPROPERTIES WHERE ObjectID=? AND CLASSID=? ORDER BY PAGENUMBER ASC"},
			new String[] {"T", "ANSI", SELECT_SUBQUERY_ORDERBY, "SELECT a.* FROM ({0}) a {1}"},			
			new String[] {"F", "ANSI", UPDATE_DEL_SEARCHABLE_STATUS_ROW,	"UPDATE PTSearchStatus SET Status = 3 WHERE ClassID = ? AND OBJECTID = ?"},
			new String[] {"F", "ANSI", UPDATE_LOCALIZATIONS_ITEM, "UPDATE PTLOCALIZATIONS SET LOCALSTRING = ?, DELETED = 0, LASTMODIFIED = { fn NOW() } WHERE CLASSID = ? AND ITEMID = ? AND STRINGID = ? AND LANG = ?"},
			new String[] {"F", "ANSI", UPDATE_LOCALIZATIONS_MARK_ITEM_DELETED, "UPDATE PTLOCALIZATIONS SET DELETED = 1, LASTMODIFIED = { fn NOW() } WHERE CLASSID = ? AND ITEMID = ? AND STRINGID = ? AND LANG = ?"},
			new String[] {"F", "ANSI", UPDATE_LOCALIZATIONS_PURGED_MARKED_ITEMS, "DELETE FROM PTLOCALIZATIONS WHERE DELETED <> 0"},
			new String[] {"F", "ANSI", UPDATE_NEXT_OBJECT_ID, "Update PTObjectCounters set NextObjectID = NextObjectID + ? Where ClassID = ?"},
			new String[] {"F", "ANSI", UPDATE_SEARCH_STATUS, "UPDATE PTSearchStatus SET Status = ? WHERE ClassID = ? AND OBJECTID = ?"},
			new String[] {"F", "ANSI", UPDATE_SERVER_CONFIG_PARAM, "UPDATE PTServerConfig SET Value = {0} WHERE SettingID = ?"},			
		};

		/// <summary>
		/// Stays null until the first GetQuery call of either overload, and that call builds it.
		/// </summary>
		private OpenQueryHelper helper;
		/// <summary>
		/// The single instance whose helper both static GetQuery overloads use. Instances made
		/// through the public constructor never receive a helper from these methods.
		/// </summary>
		private static readonly CorePkgSQL instance = new CorePkgSQL();

		public CorePkgSQL ()
			{
			}		

		/// <summary>
		/// Returns the template for id with its ? markers and {n} slots unfilled, so this form
		/// suits templates without slots.
		/// </summary>
		public static String	 GetQuery	( String	id)
			{
			// Locking the type serializes the null check and the build, so the helper is
			// constructed and Init runs once even when threads race on the first call. The lookup
			// itself also runs inside the lock.
			lock (typeof(CorePkgSQL))
				{
				if (instance.helper==null)
					{
					// The helper gets the database service from InternalSession, this table and
					// the namespace string, and Init is called before any lookup.
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.core");
					instance.helper.Init();
					}			
				return instance.helper.GetQuery(id);	
				}
			}

		/// <summary>
		/// Looks up the template as the other overload does, then hands it to Global.ReplaceTokens
		/// with formattingArgs for the {n} slots. DELETE_LOCALIZATIONS_REDUNDANT_LANG, for example,
		/// uses slots up to {11}, so it takes twelve arguments.
		/// </summary>
		public static String	 GetQuery	(String	id, Object[] formattingArgs)
			{
			lock (typeof(CorePkgSQL))
				{
				// Same lock and same initialization as the other overload, so whichever overload
				// runs first builds the helper.
				if (instance.helper==null)
					{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.core");
					instance.helper.Init();
					}
				String tmp = instance.helper.GetQuery(id);
				return Global.ReplaceTokens(tmp, formattingArgs);
				}
			}

		/// <summary>
		/// Returns the static table itself, not a copy, so a caller that modifies it changes the
		/// rows this class holds.
		/// </summary>
		public virtual String[][] RegisterQueries()
			{
			return dbQueries;
			}
		}
}
