/*
 * Holds the SQL text used by the admin-side server code and hands it out by string key. Each key
 * is a public constant whose value is its own name. dbQueries pairs each key with one statement
 * per database dialect, and the static GetQuery overloads resolve a key through a single shared
 * OpenQueryHelper. That helper is built and initialised on the first GetQuery call of any
 * overload, under a lock on the class type, from the database service InternalSession returns at
 * that moment. Every later call reuses that helper. The overload that takes formatting arguments
 * also passes the text to Global.ReplaceTokens, and RegisterQueries exposes the raw table through
 * IPkgSQL.
 */
using System;

using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.admin
{
	
	/// <summary>
	/// Callers never need an instance of their own, because every GetQuery overload goes through
	/// the private singleton; the instance method RegisterQueries serves the IPkgSQL contract. Each
	/// key constant equals its own text, so passing the constant or the same literal selects the
	/// same rows.
	/// </summary>
	public class AdminPkgSQL : IPkgSQL
	{
		
		/// <summary>
		/// Inserts one PTACLSyncMap row; the three ? markers bind FromString, ToString and
		/// MappingType in that order. The statement has no existence check, so adding the same
		/// triple twice sends two inserts.
		/// </summary>
		public const String ACLSYNCMAP_ADD_DOMAIN_MAPPING = "ACLSYNCMAP_ADD_DOMAIN_MAPPING";
		
		/// <summary>
		/// Records an external domain that has no mapping yet; binds ExternalDomain first, then
		/// DataSourceID.
		/// </summary>
		public const String ACLSYNCMAP_ADD_UNMAPPED = "ACLSYNCMAP_ADD_UNMAPPED";
		
		/// <summary>
		/// Takes no parameters and deletes every unmapped domain that now equals a non-null
		/// PTAuthSources prefix, so a domain stops being listed as unmapped once an auth source
		/// uses it as its prefix.
		/// </summary>
		public const String ACLSYNCMAP_CLEAN_UNMAPPED = "ACLSYNCMAP_CLEAN_UNMAPPED";
		
		/// <summary>
		/// Deletes all mappings of the one MappingType bound to its only ?; mappings of other types
		/// are untouched.
		/// </summary>
		public const String ACLSYNCMAP_CLEAR_MAPPINGS = "ACLSYNCMAP_CLEAR_MAPPINGS";
		
		/// <summary>
		/// Binds FromString, ToString and MappingType in the same order as
		/// ACLSYNCMAP_ADD_DOMAIN_MAPPING, and deletes every row matching all three if duplicates
		/// exist.
		/// </summary>
		public const String ACLSYNCMAP_DELETE_DOMAIN_MAPPING = "ACLSYNCMAP_DELETE_DOMAIN_MAPPING";
		
		/// <summary>
		/// Only ExternalDomain is compared, so the domain is removed for all data sources at once.
		/// </summary>
		public const String ACLSYNCMAP_DELETE_FROM_UNMAPPED = "ACLSYNCMAP_DELETE_FROM_UNMAPPED";
		
		/// <summary>
		/// Lists every mapping with no parameters, ordered by MappingType and then FromString, so
		/// the rows of one type come back together.
		/// </summary>
		public const String ACLSYNCMAP_QUERY = "ACLSYNCMAP_QUERY";
		
		/// <summary>
		/// Returns every group's ObjectID and Name, with names sorted in descending order; no
		/// parameters.
		/// </summary>
		public const String ACLSYNCMAP_QUERY_ALL_GROUPS = "ACLSYNCMAP_QUERY_ALL_GROUPS";
		
		/// <summary>
		/// The subquery drops NULL prefixes because a NOT IN list that contains NULL makes the
		/// predicate unknown for every row, which would return no domains at all. DISTINCT merges a
		/// domain recorded for several data sources into one row.
		/// </summary>
		public const String ACLSYNCMAP_QUERY_ALL_UNMAPPED_ITEMS = "ACLSYNCMAP_QUERY_ALL_UNMAPPED_ITEMS";
		
		/// <summary>
		/// Returns the same prefix set that ACLSYNCMAP_CLEAN_UNMAPPED and
		/// ACLSYNCMAP_QUERY_ALL_UNMAPPED_ITEMS use as their subquery.
		/// </summary>
		public const String ACLSYNCMAP_QUERY_AUTHSOURCE_PREFIXES = "ACLSYNCMAP_QUERY_AUTHSOURCE_PREFIXES";
		
		/// <summary>
		/// Returns the distinct FromString values of the bound MappingType;
		/// ACLSYNCMAP_QUERY_MAPPED_TOSTRINGS does the same for ToString.
		/// </summary>
		public const String ACLSYNCMAP_QUERY_MAPPED_FROMSTRINGS = "ACLSYNCMAP_QUERY_MAPPED_FROMSTRINGS";
		
		public const String ACLSYNCMAP_QUERY_MAPPED_TOSTRINGS = "ACLSYNCMAP_QUERY_MAPPED_TOSTRINGS";
		
		/// <summary>
		/// Despite the key name, this filters on ToString and returns FromString. It binds
		/// MappingType first, then the ToString value.
		/// </summary>
		public const String ACLSYNCMAP_QUERY_MAPPINGS_FOR_FROMSTRING = "ACLSYNCMAP_QUERY_MAPPINGS_FOR_FROMSTRING";
		
		/// <summary>
		/// The mirror of the key above: binds MappingType, then the FromString to look up, and
		/// returns ToString values.
		/// </summary>
		public const String ACLSYNCMAP_QUERY_MAPPINGS_FOR_TOSTRING = "ACLSYNCMAP_QUERY_MAPPINGS_FOR_TOSTRING";
		
		/// <summary>
		/// Returns the distinct external domains recorded for the one DataSourceID bound to the ?.
		/// </summary>
		public const String ACLSYNCMAP_QUERY_UNMAPPED = "ACLSYNCMAP_QUERY_UNMAPPED";
		
		/// <summary>
		/// Deletes every ACL row of one folder. ADMIN_FOLDER_DELETE_FOLDERID_PATHS and
		/// ADMIN_FOLDER_DELETE_ROW also key on FolderID alone, and none of the three touches child
		/// folders.
		/// </summary>
		public const String ADMIN_FOLDER_DELETE_ACL = "ADMIN_FOLDER_DELETE_ACL";
		
		public const String ADMIN_FOLDER_DELETE_FOLDERID_PATHS = "ADMIN_FOLDER_DELETE_FOLDERID_PATHS";
		
		/// <summary>
		/// Removes a group's ACL entries from every admin folder. A user's ACL rows store the
		/// negated user id as GroupID, as ADMIN_FOLDER_SELECT_ACL shows, so binding a negative id
		/// here removes a single user's entries.
		/// </summary>
		public const String ADMIN_FOLDER_DELETE_GROUP_ACL_ENTRIES = "ADMIN_FOLDER_DELETE_GROUP_ACL_ENTRIES";
		
		public const String ADMIN_FOLDER_DELETE_ROW = "ADMIN_FOLDER_DELETE_ROW";
		
		/// <summary>
		/// Binds FolderID, GroupID and AccessLevel in that order. To grant a user directly, pass
		/// the negated user id as GroupID, which is how ADMIN_FOLDER_SELECT_ACL reads user entries
		/// back.
		/// </summary>
		public const String ADMIN_FOLDER_INSERT_ACL = "ADMIN_FOLDER_INSERT_ACL";
		
		/// <summary>
		/// {0} extends the column list and {2} extends the value list after {1}, so {0} and {2}
		/// must each begin with a comma or be empty, while {1} supplies the FolderLevel value.
		/// Example: {0}=", IDAtLevel1", {1}="1", {2}=", 5" gives columns (FolderID, FolderLevel ,
		/// IDAtLevel1) and values (?, 1 , 5).
		/// </summary>
		public const String ADMIN_FOLDER_INSERT_FOLDERID_PATHS = "ADMIN_FOLDER_INSERT_FOLDERID_PATHS";
		
		/// <summary>
		/// {0} appends columns after FOLDERID and needs a leading comma. {1} follows a fixed comma,
		/// so it must be a non-empty value list matching {0}. The single ? is the new FolderID.
		/// </summary>
		public const String ADMIN_FOLDER_INSERT_ROW = "ADMIN_FOLDER_INSERT_ROW";
		
		/// <summary>
		/// Both ? take the same folder id. The first branch lists group entries with {0} as their
		/// class id. The second joins PTUsers on -afs.GroupID, so an ACL row with GroupID -7 is
		/// reported as user 7, with class id {1} and ISLOCALIZED forced to 0. UNION ALL keeps both
		/// branches without removing duplicates.
		/// </summary>
		public const String ADMIN_FOLDER_SELECT_ACL = "ADMIN_FOLDER_SELECT_ACL";
		
		/// <summary>
		/// {0} names the path column compared with the first ?, for example one of the IDAtLevel
		/// columns; the second ? is the candidate folder. A returned row means the candidate's path
		/// holds that id in that column, and an empty result means it does not.
		/// </summary>
		public const String ADMIN_FOLDER_SELECT_CHECK_DESCENDANT_FOLDER = "ADMIN_FOLDER_SELECT_CHECK_DESCENDANT_FOLDER";
		
		/// <summary>
		/// Both ? take the same folder id. The first subquery yields that id only if some folder
		/// has it as its parent, and the second only if PTAdminFolderObjects holds something in it.
		/// N therefore counts that folder's own row: non-zero when it has a child folder or a
		/// contained object, 0 when it has neither.
		/// </summary>
		public const String ADMIN_FOLDER_SELECT_COUNT_CHILDREN = "ADMIN_FOLDER_SELECT_COUNT_CHILDREN";
		
		public const String ADMIN_FOLDER_SELECT_FOLDER_LEVEL = "ADMIN_FOLDER_SELECT_FOLDER_LEVEL";
		
		public const String ADMIN_FOLDER_SELECT_FOLDER_TYPE = "ADMIN_FOLDER_SELECT_FOLDER_TYPE";
		
		/// <summary>
		/// Reads the full stored path of one folder: FolderLevel plus the names and ids for levels
		/// 1 through 10.
		/// </summary>
		public const String ADMIN_FOLDER_SELECT_FOLDERID_PATH = "ADMIN_FOLDER_SELECT_FOLDERID_PATH";
		
		/// <summary>
		/// {0} and {1} are column expressions chosen by the caller. Rows come back only when the
		/// user bound to the second ? belongs to a group on the folder's ACL. There is no DISTINCT,
		/// so one row appears for each matching group.
		/// </summary>
		public const String ADMIN_FOLDER_SELECT_FOLDERID_PATHS = "ADMIN_FOLDER_SELECT_FOLDERID_PATHS";
		
		/// <summary>
		/// Binds folder, user, folder. The inner MAX gives the user's best level through group
		/// membership, and the UNION adds a 0 row whenever the folder has any ACL rows. Example:
		/// levels 30 and 50 through two groups give 50; ACL rows with no match for the user give 0;
		/// a folder with no ACL rows at all yields NULL.
		/// </summary>
		public const String ADMIN_FOLDER_SELECT_MAX_ACCESS_LEVEL = "ADMIN_FOLDER_SELECT_MAX_ACCESS_LEVEL";
		
		/// <summary>
		/// {0} is the column list and {1} the class id required in PTMigration, so a folder without
		/// a migration row for that class is not returned. Binds folder id, then user id, and
		/// returns one row per group through which the user reaches the folder.
		/// </summary>
		public const String ADMIN_FOLDER_SELECT_ROW = "ADMIN_FOLDER_SELECT_ROW";
		
		/// <summary>
		/// The SET list {0} and the WHERE condition {1} both come entirely from the caller, so the
		/// text has no ? of its own, and an empty {1} leaves a bare WHERE.
		/// </summary>
		public const String ADMIN_FOLDER_UPDATE_FOLDERID_PATHS = "ADMIN_FOLDER_UPDATE_FOLDERID_PATHS";
		
		/// <summary>
		/// Binds the new LastModified value, then the folder id.
		/// </summary>
		public const String ADMIN_FOLDER_UPDATE_MODIFIED_DATE = "ADMIN_FOLDER_UPDATE_MODIFIED_DATE";
		
		/// <summary>
		/// Binds the new ParentFolderID, the new Name, then the folder id. PTAdminFolderIDPaths is
		/// not touched here, so the path rows need their own update.
		/// </summary>
		public const String ADMIN_FOLDER_UPDATE_PARENTID = "ADMIN_FOLDER_UPDATE_PARENTID";
		
		/// <summary>
		/// {0} is the caller's SET list; any ? inside it are bound before the trailing FolderID ?.
		/// </summary>
		public const String ADMIN_FOLDER_UPDATE_ROW = "ADMIN_FOLDER_UPDATE_ROW";
		
		/// <summary>
		/// {2} is the type and {3} follows it with no space, so a size such as (64) can be
		/// appended. Example: T, C, NVARCHAR2, (64) gives the Oracle text ALTER TABLE T ADD (C
		/// NVARCHAR2(64)); with NVARCHAR, the SQL Server text is ALTER TABLE T ADD C NVARCHAR(64).
		/// </summary>
		public const String ALTER_TABLE_ADD_COL = "ALTER_TABLE_ADD_COL";
		
		/// <summary>
		/// Oracle needs only the column name, but the SQL Server text restates the type from
		/// {2}{3}, so callers must pass the current type even though only nullability changes.
		/// ALTER_TABLE_SET_COL_NULL has the same shape.
		/// </summary>
		public const String ALTER_TABLE_SET_COL_NOT_NULL = "ALTER_TABLE_SET_COL_NOT_NULL";
		
		public const String ALTER_TABLE_SET_COL_NULL = "ALTER_TABLE_SET_COL_NULL";
		
		/// <summary>
		/// The SQL Server row takes an extra {4} after the type; the Oracle row has no {4}, so that
		/// value does not appear there.
		/// </summary>
		public const String ALTER_TABLE_ALTER_COL_TYPE = "ALTER_TABLE_ALTER_COL_TYPE";
		
		public const String ALTER_TABLE_DROP_COL = "ALTER_TABLE_DROP_COL";
		
		/// <summary>
		/// {oj ...} is the ODBC outer-join escape. The LEFT OUTER JOIN keeps audit messages whose
		/// UserID matches no user, with their us columns NULL. {0} is the select list, and {1} and
		/// {2} follow the class join, so extra conditions must start with AND.
		/// </summary>
		public const String AUDITING_QUERY_AUDIT = "AUDITING_QUERY_AUDIT";
		
		/// <summary>
		/// Binds class id, then object id, and returns one object's audit trail using the same
		/// outer join as AUDITING_QUERY_AUDIT.
		/// </summary>
		public const String AUDITING_QUERY_CHANGED_HISTORY = "AUDITING_QUERY_CHANGED_HISTORY";
		
		/// <summary>
		/// {0} is attached directly after the ?, so any extra condition must begin with a space.
		/// With {0} empty, every message at or before the bound time is deleted.
		/// </summary>
		public const String AUDITING_DELETE_OLD_MESSAGES = "AUDITING_DELETE_OLD_MESSAGES";
		
		/// <summary>
		/// Binds user id, then activity id. A returned row means some group the user belongs to in
		/// PTVGROUPMEMBERSHIP holds that activity; an empty result means none does.
		/// CHECK_FOR_RIGHT_WITH_URI works the same way, with the activity's URI as the second ?.
		/// </summary>
		public const String CHECK_FOR_RIGHT_WITH_ID = "CHECK_FOR_RIGHT_WITH_ID";
		
		public const String CHECK_FOR_RIGHT_WITH_URI = "CHECK_FOR_RIGHT_WITH_URI";
		
		/// <summary>
		/// Per-dialect column type names that fit the {2} type slot of the ALTER_TABLE_* templates:
		/// NVARCHAR2/NVARCHAR, DATE/DATETIME and BLOB/IMAGE for Oracle and SQL Server.
		/// </summary>
		public const String COL_DATATYPE_STRING = "COL_DATATYPE_STRING";
		
		public const String COL_DATATYPE_DATE = "COL_DATATYPE_DATE";
		
		public const String COL_DATATYPE_BLOB = "COL_DATATYPE_BLOB";
		
		/// <summary>
		/// Operator for join conditions: Oracle's (+)= outer-join marker, but a plain = for SQL
		/// Server, where that comparison acts as an inner join. RIGHT_OUTER_JOIN_STRING differs
		/// only in giving SQL Server =*.
		/// </summary>
		public const String CONDITIONAL_RIGHT_OUTER_JOIN_STRING = "CONDITIONAL_RIGHT_OUTER_JOIN_STRING";
		
		/// <summary>
		/// Current-date expression per dialect, SYSDATE or GETDATE(), for splicing into text rather
		/// than binding.
		/// </summary>
		public const String DATE_NOW_STRING = "DATE_NOW_STRING";
		
		public const String DELETE_ACTIVITY = "DELETE_ACTIVITY";
		
		/// <summary>
		/// Deletes every lock whose ExpiresAt is at or before the bound time, so binding the
		/// current time clears all expired locks.
		/// </summary>
		public const String DELETE_EXPIRED_LOCKS = "DELETE_EXPIRED_LOCKS";
		
		/// <summary>
		/// Binds object id, then class id.
		/// </summary>
		public const String DELETE_OBJECT_LOCK = "DELETE_OBJECT_LOCK";
		
		/// <summary>
		/// Binds class id, folder id, then class id again, because the class id is checked both on
		/// PTSEARCHSTATUS and inside the folder-contents subquery. It only updates existing
		/// PTSEARCHSTATUS rows and never inserts missing ones.
		/// </summary>
		public const String DIRTY_OBJECTS_IN_FOLDER = "DIRTY_OBJECTS_IN_FOLDER";
		
		/// <summary>
		/// {0} is the table and {1} the index. The Oracle row drops by index name alone and ignores
		/// {0}; SQL Server needs table.index. UPGRADE_DROP_INDEX has identical text.
		/// </summary>
		public const String DROP_INDEX = "DROP_INDEX";
		
		/// <summary>
		/// Binds activity id, then group id.
		/// </summary>
		public const String GRANT_RIGHT_TO_GROUP = "GRANT_RIGHT_TO_GROUP";
		
		/// <summary>
		/// {0} is the column list and {1} the matching value list; the two must have the same
		/// length.
		/// </summary>
		public const String INSERT_ACTIVITY = "INSERT_ACTIVITY";
		
		/// <summary>
		/// Binds ClassID, ObjectID and Status in that order.
		/// </summary>
		public const String INSERT_SEARCHABLE_STATUS_ROW = "INSERT_SEARCHABLE_STATUS_ROW";
		
		/// <summary>
		/// Null-substitution function name per dialect, NVL or ISNULL, without its argument list;
		/// the UPGRADE_POP_PAGEMAPID_* templates have a {0} slot in exactly that position.
		/// </summary>
		public const String ISNULL_STRING = "ISNULL_STRING";
		
		/// <summary>
		/// {0} is the column list and {1} any trailing clause; DISTINCT removes repeated rows.
		/// </summary>
		public const String QUERY_ACTIVITIES = "QUERY_ACTIVITIES";
		
		/// <summary>
		/// Counts a folder's contents per ClassID; a folder with no contents returns no rows rather
		/// than a zero.
		/// </summary>
		public const String QUERY_OBJECTS_COUNT = "QUERY_OBJECTS_COUNT";
		
		/// <summary>
		/// Lists a folder's contents with no access check. QUERY_OBJECTS_SECURE binds folder id,
		/// then user id, and returns items only when the user reaches the folder through a group.
		/// Without DISTINCT, a user in two groups on the ACL gets each item twice.
		/// </summary>
		public const String QUERY_OBJECTS_NONSECURE = "QUERY_OBJECTS_NONSECURE";
		
		public const String QUERY_OBJECTS_SECURE = "QUERY_OBJECTS_SECURE";
		
		/// <summary>
		/// Binds parent folder id, then user id, and keeps only folders with a PTMigration row of
		/// class 20. {0} adds columns after IsLocalized and needs a leading comma; {1} and {2} are
		/// trailing clauses. The Oracle and SQL Server texts are identical, and the DB2 row also
		/// selects LOWER(af.Name) as DummyName.
		/// </summary>
		public const String QUERY_SUBFOLDERS = "QUERY_SUBFOLDERS";
		
		/// <summary>
		/// COUNT(DISTINCT ...) counts each visible child once, even when the user reaches it
		/// through several groups.
		/// </summary>
		public const String QUERY_SUBFOLDERS_COUNT = "QUERY_SUBFOLDERS_COUNT";
		
		/// <summary>
		/// {0}, {2} and {6} choose the NameAtLevel column, {3} the IDAtLevel column bound to the
		/// first ?, {4} a required condition, {1} extra columns and {5} an extra condition.
		/// LOWER(afip.NameAtLevel{2}) is selected because with SELECT DISTINCT every ORDER BY
		/// expression must be in the select list, so {2} and {6} must carry the same level. Binds
		/// ancestor id, then user id.
		/// </summary>
		public const String QUERY_SUBFOLDERS_INCL_DEPTH = "QUERY_SUBFOLDERS_INCL_DEPTH";
		
		/// <summary>
		/// Deletes every right held by the bound group.
		/// </summary>
		public const String REVOKE_ALL_RIGHTS_FROM_GROUP = "REVOKE_ALL_RIGHTS_FROM_GROUP";
		
		/// <summary>
		/// Revokes the bound activity from every group.
		/// </summary>
		public const String REVOKE_RIGHT_FROM_ALL_GROUPS = "REVOKE_RIGHT_FROM_ALL_GROUPS";
		
		/// <summary>
		/// Binds activity id, then group id.
		/// </summary>
		public const String REVOKE_RIGHT_FROM_GROUP = "REVOKE_RIGHT_FROM_GROUP";
		
		/// <summary>
		/// Outer-join operator per dialect: Oracle's (+)= and SQL Server's older =* form.
		/// </summary>
		public const String RIGHT_OUTER_JOIN_STRING = "RIGHT_OUTER_JOIN_STRING";
		
		/// <summary>
		/// Binds the activity's OBJECTID and returns its name, description and URI.
		/// </summary>
		public const String SELECT_ACTIVITY_WITH_ID = "SELECT_ACTIVITY_WITH_ID";
		
		/// <summary>
		/// Lists the groups holding the bound activity; SELECT_GROUPS_WITH_RIGHT is the same query
		/// with the column list supplied as {0}.
		/// </summary>
		public const String SELECT_ALL_GROUPS_WITH_RIGHT = "SELECT_ALL_GROUPS_WITH_RIGHT";
		
		public const String SELECT_GROUPS_WITH_RIGHT = "SELECT_GROUPS_WITH_RIGHT";
		
		/// <summary>
		/// Returns the distinct classes that currently have locks, in ascending order.
		/// </summary>
		public const String SELECT_LOCKED_OBJECT_CLASSES = "SELECT_LOCKED_OBJECT_CLASSES";
		
		/// <summary>
		/// {0} sits inside quotes, so it appears as one constant string in the name column of every
		/// row and cannot contain a single quote. {1} is an extra condition after the bound
		/// ClassID. Locks come back oldest first.
		/// </summary>
		public const String SELECT_LOCKED_OBJECTS = "SELECT_LOCKED_OBJECTS";
		
		/// <summary>
		/// {0} is the table holding names and {1} its id column, which is joined to a.ObjectID; {2}
		/// is an extra condition. Locks whose object has no row in that table are not returned,
		/// unlike with SELECT_LOCKED_OBJECTS.
		/// </summary>
		public const String SELECT_LOCKED_OBJECTS_WITH_NAME = "SELECT_LOCKED_OBJECTS_WITH_NAME";
		
		/// <summary>
		/// Returns the lock count per ClassID, unordered.
		/// </summary>
		public const String SELECT_LOCKED_OBJECTS_BY_TYPE = "SELECT_LOCKED_OBJECTS_BY_TYPE";
		
		/// <summary>
		/// Returns one folder's parent id; an unknown folder returns no row.
		/// </summary>
		public const String SELECT_PARENT_FOLDERID = "SELECT_PARENT_FOLDERID";
		
		/// <summary>
		/// Binds the folder's own id, a LIKE pattern, and the parent id, and the first ? keeps the
		/// folder itself out of the matches. The Oracle and DB2 rows compare LOWER(NAME), so their
		/// pattern must be lower case; the SQL Server row compares NAME as stored. '~' is the
		/// escape character for a literal % or _. The card and folder keys follow the same layout,
		/// except that the card variant has no parent id.
		/// </summary>
		public const String SELECT_NAME_SUFFIX_FOR_ADMIN_FOLDER = "SELECT_NAME_SUFFIX_FOR_ADMIN_FOLDER";
		
		public const String SELECT_NAME_SUFFIX_FOR_CARD = "SELECT_NAME_SUFFIX_FOR_CARD";
		
		public const String SELECT_NAME_SUFFIX_FOR_FOLDER = "SELECT_NAME_SUFFIX_FOR_FOLDER";
		
		/// <summary>
		/// {0} is the column list; DISTINCT returns each activity granted to any group of the bound
		/// user once.
		/// </summary>
		public const String SELECT_USER_ACTIVITY_RIGHTS = "SELECT_USER_ACTIVITY_RIGHTS";
		
		/// <summary>
		/// Batch separator per dialect: commit; for Oracle and DB2 and GO for SQL Server.
		/// SQL_COMMAND_TERMINATOR gives ; or a single space.
		/// </summary>
		public const String SQL_COMMIT_STMT = "SQL_COMMIT_STMT";
		
		public const String SQL_COMMAND_TERMINATOR = "SQL_COMMAND_TERMINATOR";
		
		/// <summary>
		/// {0} is the SET list; its ? are bound before the trailing OBJECTID ?.
		/// </summary>
		public const String UPDATE_ACTIVITY = "UPDATE_ACTIVITY";
		
		/// <summary>
		/// Sets Status 3 for one object; binds class id, then object id.
		/// </summary>
		public const String UPDATE_DELETE_SEARCHABLE_STATUS_ROW = "UPDATE_DELETE_SEARCHABLE_STATUS_ROW";
		
		/// <summary>
		/// {0} and {1} are the same level number. Example: renaming a folder at level 3 uses
		/// NameAtLevel3 and IDAtLevel3 and binds the new name, then the folder id. This rewrites
		/// the stored name in every path that passes through that folder, including the folder's
		/// own path.
		/// </summary>
		public const String UPDATE_FOLDER_PATHS = "UPDATE_FOLDER_PATHS";
		
		/// <summary>
		/// {0} is the level at which the bound folder id sits, and {1} is the class id compared for
		/// the folder rows. Every folder whose path holds that id at that level gets Status 1.
		/// UPDATE_OBJECT_SEARCH_STATUS_FROM_FOLDER does the same for the objects contained in those
		/// folders.
		/// </summary>
		public const String UPDATE_FOLDER_SEARCH_STATUS_FROM_FOLDER = "UPDATE_FOLDER_SEARCH_STATUS_FROM_FOLDER";
		
		public const String UPDATE_OBJECT_SEARCH_STATUS_FROM_FOLDER = "UPDATE_OBJECT_SEARCH_STATUS_FROM_FOLDER";
		
		/// <summary>
		/// {0} is the parent and {1} the child folder, which receives FOLDERLEVEL 2 and both names.
		/// The string concatenation operator is || for Oracle and DB2 and + for SQL Server.
		/// </summary>
		public const String UPDATE_PTFOLDERPATHS = "UPDATE_PTFOLDERPATHS";
		
		/// <summary>
		/// Binds Status, ClassID and ObjectID in that order.
		/// </summary>
		public const String UPDATE_SEARCHABLE_STATUS_ROW = "UPDATE_SEARCHABLE_STATUS_ROW";
		
		/// <summary>
		/// {0} is a comma-separated list of activity ids.
		/// </summary>
		public const String UPGRADE_DELETE_ACTIVITYSECURITY = "UPGRADE_DELETE_ACTIVITYSECURITY";
		
		/// <summary>
		/// {0} and {3} must be the same activity id, {1} is the LASTMODIFIED_T value and {2} a list
		/// of group types. The NOT IN subquery skips groups that already hold the activity, so a
		/// second run adds nothing.
		/// </summary>
		public const String UPGRADE_INSERT_ACTIVITYSECURITY = "UPGRADE_INSERT_ACTIVITYSECURITY";
		
		public const String UPGRADE_DROP_INDEX = "UPGRADE_DROP_INDEX";
		
		/// <summary>
		/// Binds the setting NAME and reads its VALUE from PTSERVERCONFIG.
		/// </summary>
		public const String UPGRADE_SELECT_SCHEMA_VERSION = "UPGRADE_SELECT_SCHEMA_VERSION";
		
		/// <summary>
		/// Reads NAME and PASSWORD of the user with OBJECTID 1.
		/// </summary>
		public const String UPGRADE_SELECT_ADMIN_USER_INFO = "UPGRADE_SELECT_ADMIN_USER_INFO";
		
		/// <summary>
		/// Inserts a row with each group as its own parent, for every group except ids 1 and 51.
		/// Unlike UPGRADE_SETUP_USERLINKS, there is no existence check, so a second run sends the
		/// same pairs again.
		/// </summary>
		public const String UPGRADE_ADD_GROUPS_IN_GROUPS = "UPGRADE_ADD_GROUPS_IN_GROUPS";
		
		/// <summary>
		/// Does the same for users, stored as negated ids: user 12 gets CHILDID and PARENTID -12.
		/// Users 1, 2 and 3 are skipped.
		/// </summary>
		public const String UPGRADE_ADD_USER_GROUPS_IN_GROUPS = "UPGRADE_ADD_USER_GROUPS_IN_GROUPS";
		
		/// <summary>
		/// Copies each membership into PTUSERLINKS with ISDYNAMIC 0 and ISSTATIC 1; the NOT EXISTS
		/// guard means a rerun adds only missing pairs.
		/// </summary>
		public const String UPGRADE_SETUP_USERLINKS = "UPGRADE_SETUP_USERLINKS";
		
		/// <summary>
		/// Binds a class id, then two provider class ids. This key and
		/// UPGRADE_ASPGP_IGP_DELETE_SECURITY find their rows through PTGADGETS, so both must run
		/// before UPGRADE_ASPGP_IGP_DELETE_OBJ deletes those gadgets.
		/// </summary>
		public const String UPGRADE_ASPGP_IGP_DELETE_OBJ_PROPS = "UPGRADE_ASPGP_IGP_DELETE_OBJ_PROPS";
		
		public const String UPGRADE_ASPGP_IGP_DELETE_SECURITY = "UPGRADE_ASPGP_IGP_DELETE_SECURITY";
		
		public const String UPGRADE_ASPGP_IGP_DELETE_OBJ = "UPGRADE_ASPGP_IGP_DELETE_OBJ";
		
		public const String UPGRADE_ASPGP_IGP_DELETE_REG = "UPGRADE_ASPGP_IGP_DELETE_REG";
		
		/// <summary>
		/// Removes gadgets 101 and 102. The five keys from here through
		/// UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE_PREFS use these fixed ids across security, community
		/// and personal-page tables and take no parameters.
		/// </summary>
		public const String UPGRADE_ASPGP_DELETE_EXCEL_SECURITY = "UPGRADE_ASPGP_DELETE_EXCEL_SECURITY";
		
		public const String UPGRADE_ASPGP_DELETE_EXCEL_COMM = "UPGRADE_ASPGP_DELETE_EXCEL_COMM";
		
		public const String UPGRADE_ASPGP_DELETE_EXCEL_COMMPREFS = "UPGRADE_ASPGP_DELETE_EXCEL_COMMPREFS";
		
		public const String UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE = "UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE";
		
		public const String UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE_PREFS = "UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE_PREFS";
		
		/// <summary>
		/// Copies every gadget into PTWEBSERVICES under the same OBJECTID, with FOLDERID -1 and
		/// CARDSUBMITTYPE 0. UPGRADE_SET_WS_FOLDERID later fills in the real folder by matching
		/// those ids, and UPGRADE_GADGETS_UPDATE_WSID links each gadget to the service with its own
		/// id.
		/// </summary>
		public const String UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES = "UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES";
		
		/// <summary>
		/// Binds the new class id (in the select list) first and the old class id (in the WHERE)
		/// second; the old rows are kept.
		/// </summary>
		public const String UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES_OBJECTPROPS = "UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES_OBJECTPROPS";
		
		/// <summary>
		/// In each negative folder, sets TopicPos to 0 on the page with the lowest TopicPos.
		/// Example: folder -7 with pages at 205 and 210 ends with 0 and 210.
		/// UPGRADE_POP_PTPAGES_FROM_PTMYPAGES gives each page a TopicPos equal to its new id, so
		/// the page with the lowest new id gets position 0.
		/// </summary>
		public const String UPGRADE_POP_HOMEMYPAGE_TOPICPOS_TO_ZERO = "UPGRADE_POP_HOMEMYPAGE_TOPICPOS_TO_ZERO";
		
		/// <summary>
		/// {0} is the column to drop from PTGADGETS.
		/// </summary>
		public const String UPGRADE_DROP_PTGADGETS_COL = "UPGRADE_DROP_PTGADGETS_COL";
		
		public const String UPGRADE_GADGETS_UPDATE_WSID = "UPGRADE_GADGETS_UPDATE_WSID";
		
		/// <summary>
		/// Copies every gadget ACL row into PTOBJECTSECURITY under class id 47; {0} is the
		/// LASTMODIFIED_T value.
		/// </summary>
		public const String UPGRADE_COPY_GADGETSEC_TO_WS = "UPGRADE_COPY_GADGETSEC_TO_WS";
		
		/// <summary>
		/// Sets the bound class's counter to one more than the largest PTWEBSERVICES id. On an
		/// empty table MAX is NULL, so the counter becomes NULL; UPGRADE_UPDATE_OBJECTCTRS_GENERIC
		/// adds an EXISTS guard for that case.
		/// </summary>
		public const String UPGRADE_UPDATE_OBJECTCTRS_WS = "UPGRADE_UPDATE_OBJECTCTRS_WS";
		
		/// <summary>
		/// {0} is the id to check; a count of 0 means the id is not in PTUSERINTERFACES yet.
		/// </summary>
		public const String UPGRADE_COUNT_USERINTERFACES = "UPGRADE_COUNT_USERINTERFACES";
		
		/// <summary>
		/// {0} is the object id, and {1} and {2} are the created and modified expressions. Binds
		/// name, description, language and unique id. FOLDERID is -1, and user 1 is both owner and
		/// last modifier.
		/// </summary>
		public const String UPGRADE_INSERT_USERINTERFACE = "UPGRADE_INSERT_USERINTERFACE";
		
		/// <summary>
		/// Binds object id, class id, group id and access level.
		/// </summary>
		public const String UPGRADE_INSERT_OBJECTSEC = "UPGRADE_INSERT_OBJECTSEC";
		
		/// <summary>
		/// Binds object id, class id and UUID; {0} is the LASTMODIFIED_T expression.
		/// </summary>
		public const String UPGRADE_INSERT_MIGRATION = "UPGRADE_INSERT_MIGRATION";
		
		/// <summary>
		/// {0} is the class id; like UPGRADE_UPDATE_OBJECTCTRS_WS, it sets the counter to NULL when
		/// PTUSERINTERFACES is empty.
		/// </summary>
		public const String UPGRADE_UPDATE_OBJECTCTRS_UI = "UPGRADE_UPDATE_OBJECTCTRS_UI";
		
		/// <summary>
		/// {0} is the id column and is used four times; {1} is the table, {2} the class id, and {3}
		/// text appended at the end. Returns the ids that have no PTMigration entry for that class.
		/// </summary>
		public const String UPGRADE_SELECT_ITEMS_NEED_UUID = "UPGRADE_SELECT_ITEMS_NEED_UUID";
		
		/// <summary>
		/// Sets class {2}'s counter to one more than MAX({0}) in {1}, but only when {3} has any
		/// row, so an empty table leaves the counter as it was.
		/// UPGRADE_UPDATE_OBJECTCTRS_ENFORCE_MIN then raises any counter below 200 to 200. For
		/// example, a MAX of 57 gives 58, which then becomes 200.
		/// </summary>
		public const String UPGRADE_UPDATE_OBJECTCTRS_GENERIC = "UPGRADE_UPDATE_OBJECTCTRS_GENERIC";
		
		public const String UPGRADE_UPDATE_OBJECTCTRS_ENFORCE_MIN = "UPGRADE_UPDATE_OBJECTCTRS_ENFORCE_MIN";
		
		/// <summary>
		/// {0} is a table with a CATEGORY column. Together with UPGRADE_UPDATE_FOLDERID_FOR_CAT
		/// (binds a category, {1} is the folder id) and UPGRADE_UPDATE_FOLDER_NULL_CAT, this moves
		/// category values into FOLDERID. These keys and the job-folder keys that join
		/// PTJOBS.CATEGORY all read the column that UPGRADE_DROP_CAT_COL removes, so the drop must
		/// come after them.
		/// </summary>
		public const String UPGRADE_SELECT_DISTINCT_CATS = "UPGRADE_SELECT_DISTINCT_CATS";
		
		public const String UPGRADE_UPDATE_FOLDER_NULL_CAT = "UPGRADE_UPDATE_FOLDER_NULL_CAT";
		
		/// <summary>
		/// {0} is the class id, {1} the LASTMODIFIED_T value and {2} the source table; copies each
		/// FOLDERID/OBJECTID pair of that table.
		/// </summary>
		public const String UPGRADE_COPY_INFO_TO_ADMINFOLDEROBJECTS = "UPGRADE_COPY_INFO_TO_ADMINFOLDEROBJECTS";
		
		/// <summary>
		/// {0} is a comma-separated list of class ids.
		/// </summary>
		public const String UPGRADE_DELETE_ADMINFOLDEROBJECTS = "UPGRADE_DELETE_ADMINFOLDEROBJECTS";
		
		public const String UPGRADE_UPDATE_FOLDERID_FOR_CAT = "UPGRADE_UPDATE_FOLDERID_FOR_CAT";
		
		/// <summary>
		/// Binds the new class id, the old class id, then the gadget type.
		/// </summary>
		public const String UPGRADE_UPDATE_FOLDER_CLASSID_FOR_GADGET_TEMPLATES = "UPGRADE_UPDATE_FOLDER_CLASSID_FOR_GADGET_TEMPLATES";
		
		/// <summary>
		/// Registers each job folder with the server of its category.
		/// UPGRADE_REREGISTER_JOB_FOLDERS_NULL separately pairs jobs that have a NULL category with
		/// categories that have a NULL category, because = never matches NULLs. {0} is
		/// LASTMODIFIED_T in both keys.
		/// </summary>
		public const String UPGRADE_REREGISTER_JOB_FOLDERS_NOTNULL = "UPGRADE_REREGISTER_JOB_FOLDERS_NOTNULL";
		
		public const String UPGRADE_REREGISTER_JOB_FOLDERS_NULL = "UPGRADE_REREGISTER_JOB_FOLDERS_NULL";
		
		public const String UPGRADE_DROP_CAT_COL = "UPGRADE_DROP_CAT_COL";
		
		/// <summary>
		/// Copies FOLDERID from the gadget with the same OBJECTID; the WHERE leaves alone any
		/// service that has no such gadget.
		/// </summary>
		public const String UPGRADE_SET_WS_FOLDERID = "UPGRADE_SET_WS_FOLDERID";
		
		/// <summary>
		/// Clears admin-folder entries of the bound class. UPGRADE_FIXUP_ADMINFOLDERS_FOR_WS then
		/// adds one entry per web service, with {0} as the class id and {1} as LASTMODIFIED_T.
		/// </summary>
		public const String UPGRADE_DELETE_FROM_ADMINFOLDERS = "UPGRADE_DELETE_FROM_ADMINFOLDERS";
		
		public const String UPGRADE_FIXUP_ADMINFOLDERS_FOR_WS = "UPGRADE_FIXUP_ADMINFOLDERS_FOR_WS";
		
		/// <summary>
		/// Deletes PTMYPAGESPREFS, PTMYCOMMPREFS and PTMYPAGES rows whose user no longer exists.
		/// UPGRADE_CLEAN_MYPAGESGADGETS checks against PTMYPAGES, so running it after
		/// UPGRADE_CLEAN_MYPAGES also removes the gadgets of pages that step deleted.
		/// </summary>
		public const String UPGRADE_CLEAN_MYPAGESPREFS = "UPGRADE_CLEAN_MYPAGESPREFS";
		
		public const String UPGRADE_CLEAN_MYCOMMPREFS = "UPGRADE_CLEAN_MYCOMMPREFS";
		
		public const String UPGRADE_CLEAN_MYPAGES = "UPGRADE_CLEAN_MYPAGES";
		
		public const String UPGRADE_CLEAN_MYPAGESGADGETS = "UPGRADE_CLEAN_MYPAGESGADGETS";
		
		/// <summary>
		/// Each of these two keys binds one class id and deletes all property or security rows of
		/// that class.
		/// </summary>
		public const String UPGRADE_DELETE_CLASS_FROM_OBJECTPROPERTIES = "UPGRADE_DELETE_CLASS_FROM_OBJECTPROPERTIES";
		
		public const String UPGRADE_DELETE_CLASS_FROM_OBJECTSECURITY = "UPGRADE_DELETE_CLASS_FROM_OBJECTSECURITY";
		
		/// <summary>
		/// TRUNCATE removes every PTTAXONOMISTS row with no condition.
		/// </summary>
		public const String UPGRADE_DELETE_TAX = "UPGRADE_DELETE_TAX";
		
		/// <summary>
		/// Binds the folder id, then the user id.
		/// </summary>
		public const String UPGRADE_UPDATE_PTUSER_FOLDER = "UPGRADE_UPDATE_PTUSER_FOLDER";
		
		/// <summary>
		/// Binds folder id, object id and class id.
		/// </summary>
		public const String UPGRADE_UPDATE_FOLDEROBJS_FOR_USERS = "UPGRADE_UPDATE_FOLDEROBJS_FOR_USERS";
		
		/// <summary>
		/// Deletes community and personal gadget and preference rows that point at gadgets no
		/// longer in PTGADGETS. The three preference variants keep rows with GADGETID 0: those rows
		/// match no gadget, but the GADGETID != 0 condition exempts them.
		/// </summary>
		public const String UPGRADE_CLEAN_COMMGADGETS = "UPGRADE_CLEAN_COMMGADGETS";
		
		public const String UPGRADE_CLEAN_COMMPREFS = "UPGRADE_CLEAN_COMMPREFS";
		
		public const String UPGRADE_CLEAN_MYCOMMPREFS_GADGETS = "UPGRADE_CLEAN_MYCOMMPREFS_GADGETS";
		
		public const String UPGRADE_CLEAN_MYPAGESGADGETS_GADGETS = "UPGRADE_CLEAN_MYPAGESGADGETS_GADGETS";
		
		public const String UPGRADE_CLEAN_MYPAGESPREFS_GADGETS = "UPGRADE_CLEAN_MYPAGESPREFS_GADGETS";
		
		/// <summary>
		/// Binds a gadget id; ordering by user, name and page keeps each user's values for one
		/// preference together.
		/// </summary>
		public const String UPGRADE_SELECT_SEARCH_PREFS = "UPGRADE_SELECT_SEARCH_PREFS";
		
		/// <summary>
		/// Binds gadget id, user id and preference name; removes that preference on every page
		/// number.
		/// </summary>
		public const String UPGRADE_DELETE_SEARCH_PREFS = "UPGRADE_DELETE_SEARCH_PREFS";
		
		/// <summary>
		/// Binds user, gadget, name, value type, value and page number; {0} is LASTMODIFIED_T.
		/// UPGRADE_ADD_NULL_SEARCH_PREFS binds only the first four and writes a NULL value on page
		/// 0.
		/// </summary>
		public const String UPGRADE_ADD_SEARCH_PREFS = "UPGRADE_ADD_SEARCH_PREFS";
		
		public const String UPGRADE_ADD_NULL_SEARCH_PREFS = "UPGRADE_ADD_NULL_SEARCH_PREFS";
		
		/// <summary>
		/// Counts data sources with the bound id; 0 means there is none.
		/// </summary>
		public const String UPGRADE_COUNT_COLLAB_DS = "UPGRADE_COUNT_COLLAB_DS";
		
		/// <summary>
		/// Both lookups compare PROVIDERCLSID with the same fixed literal; this one also restricts
		/// to web services whose GADGETSERVERID equals {0}.
		/// </summary>
		public const String UPGRADE_FIND_GADGET_BY_REMOTESERVER = "UPGRADE_FIND_GADGET_BY_REMOTESERVER";
		
		public const String UPGRADE_FIND_GADGET_ALL_REMOTESERVERS = "UPGRADE_FIND_GADGET_ALL_REMOTESERVERS";
		
		/// <summary>
		/// Binds a class id and starts its counter at 200; {0} is LASTMODIFIED_T.
		/// UPGRADE_ADD_NEW_CLASSES_CLASSDESC binds the class id, then the description.
		/// </summary>
		public const String UPGRADE_ADD_NEW_CLASSES_OBJCTRS = "UPGRADE_ADD_NEW_CLASSES_OBJCTRS";
		
		public const String UPGRADE_ADD_NEW_CLASSES_CLASSDESC = "UPGRADE_ADD_NEW_CLASSES_CLASSDESC";
		
		/// <summary>
		/// Each of these two keys binds one class id and removes its counter row or its description
		/// row.
		/// </summary>
		public const String UPGRADE_DELETE_OBJCTRS_BY_CLASSID = "UPGRADE_DELETE_OBJCTRS_BY_CLASSID";
		
		public const String UPGRADE_DELETE_CLASSDESC_BY_CLASSID = "UPGRADE_DELETE_CLASSDESC_BY_CLASSID";
		
		/// <summary>
		/// These two keys use the fixed class id 47, and the invitation keys that follow use 44.
		/// UPGRADE_DELETE_INVITES itself empties PTINVITATIONS.
		/// </summary>
		public const String UPGRADE_DELETE_SITES_OBJECTSECURITY = "UPGRADE_DELETE_SITES_OBJECTSECURITY";
		
		public const String UPGRADE_DELETE_SITES_OBJECTPROPERTIES = "UPGRADE_DELETE_SITES_OBJECTPROPERTIES";
		
		public const String UPGRADE_DELETE_INVITES = "UPGRADE_DELETE_INVITES";
		
		public const String UPGRADE_DELETE_INVITES_OBJECTSECURITY = "UPGRADE_DELETE_INVITES_OBJECTSECURITY";
		
		public const String UPGRADE_DELETE_INVITES_OBJECTPROPERTIES = "UPGRADE_DELETE_INVITES_OBJECTPROPERTIES";
		
		public const String UPGRADE_DELETE_INVITES_OBJECTLOCKS = "UPGRADE_DELETE_INVITES_OBJECTLOCKS";
		
		/// <summary>
		/// {0} is the table; binds the new name, then the old one, so rows whose name is not the
		/// old name are left alone.
		/// </summary>
		public const String UPGRADE_MOVE_SEED_ITEM_NAME = "UPGRADE_MOVE_SEED_ITEM_NAME";
		
		/// <summary>
		/// Replaces NULL page numbers with 0 in each preference table. The duplicate-removal keys
		/// compare PAGENUMBER with =, which never matches NULL, so rows with NULL page numbers
		/// would not be matched there.
		/// </summary>
		public const String UPGRADE_UPDATE_MYPAGESPREFS_PAGENUM_NOTNULL = "UPGRADE_UPDATE_MYPAGESPREFS_PAGENUM_NOTNULL";
		
		public const String UPGRADE_UPDATE_COMMPREFS_PAGENUM_NOTNULL = "UPGRADE_UPDATE_COMMPREFS_PAGENUM_NOTNULL";
		
		public const String UPGRADE_UPDATE_MYCOMMPREFS_PAGENUM_NOTNULL = "UPGRADE_UPDATE_MYCOMMPREFS_PAGENUM_NOTNULL";
		
		/// <summary>
		/// {0} is the table, {1} the column list and {2} the value list, spread over several lines.
		/// UPGRADE_SEED_UPDATE takes the table, the SET list and the WHERE condition.
		/// </summary>
		public const String UPGRADE_SEED_INSERT = "UPGRADE_SEED_INSERT";
		
		public const String UPGRADE_SEED_UPDATE = "UPGRADE_SEED_UPDATE";
		
		/// <summary>
		/// Sets column {1} of table {0} to {2} on every row.
		/// </summary>
		public const String UPGRADE_SET_VAL_FOR_COL = "UPGRADE_SET_VAL_FOR_COL";
		
		/// <summary>
		/// {0} is the new setting id, assigned by the bound NAME.
		/// UPGRADE_DELETE_DEFUNCT_SERVERCONFIG removes the rows whose SETTINGID is -1.
		/// </summary>
		public const String UPGRADE_SET_SERVERCONFIG_SETTINGID = "UPGRADE_SET_SERVERCONFIG_SETTINGID";
		
		public const String UPGRADE_DELETE_DEFUNCT_SERVERCONFIG = "UPGRADE_DELETE_DEFUNCT_SERVERCONFIG";
		
		/// <summary>
		/// Turns a VALUE of a single space into NULL for the two setting ids {0} and {1}.
		/// </summary>
		public const String UPGRADE_SERVERCONFIG_FAILOVER = "UPGRADE_SERVERCONFIG_FAILOVER";
		
		/// <summary>
		/// {0} is the table, {1} the new level and {2} the old level; every row at the old level
		/// moves to the new one.
		/// </summary>
		public const String UPGRADE_PROMOTE_SECURITY = "UPGRADE_PROMOTE_SECURITY";
		
		/// <summary>
		/// Copies NAME into LOGINNAME for users with ids below 200.
		/// </summary>
		public const String UPGRADE_CORRECT_LOGIN_NAME = "UPGRADE_CORRECT_LOGIN_NAME";
		
		/// <summary>
		/// Copies NAME into MAPPINGAUTHNAME for the groups of auth source 0.
		/// </summary>
		public const String UPGRADE_CORRECT_LOGIN_GROUP_MAPPINGAUTHNAME = "UPGRADE_CORRECT_LOGIN_GROUP_MAPPINGAUTHNAME";
		
		/// <summary>
		/// Deletes job list entries whose operation class id is in the fixed list.
		/// </summary>
		public const String UPGRADE_CLEAN_DEFUNCT_JOB_OPS = "UPGRADE_CLEAN_DEFUNCT_JOB_OPS";
		
		/// <summary>
		/// {0} is the table, {1} the column definitions, {2} the suffix of the constraint name
		/// PK_{2}, and {3} the key columns. Example: PTX, "A INT", PTX, A creates a primary key
		/// named PK_PTX on (A).
		/// </summary>
		public const String UPGRADE_CREATE_TABLE_PRIM_KEY = "UPGRADE_CREATE_TABLE_PRIM_KEY";
		
		public const String UPGRADE_CREATE_TABLE = "UPGRADE_CREATE_TABLE";
		
		/// <summary>
		/// {0} is attached directly after CREATE, so it is either empty or begins with a space, as
		/// in " UNIQUE". {1} is the index, {2} the table and {3} the columns.
		/// </summary>
		public const String UPGRADE_CREATE_INDEX = "UPGRADE_CREATE_INDEX";
		
		public const String UPGRADE_DROP_VIEW = "UPGRADE_DROP_VIEW";
		
		/// <summary>
		/// {0} is the view name and {1} its SELECT text; UPGRADE_DROP_VIEW takes only the name.
		/// </summary>
		public const String UPGRADE_CREATE_VIEW = "UPGRADE_CREATE_VIEW";
		
		/// <summary>
		/// {0} is the table and {1} the constraint. The add variant makes {1} a primary key on the
		/// columns in {2}.
		/// </summary>
		public const String UPGRADE_ALTER_TABLE_DROP_CONSTRAINT = "UPGRADE_ALTER_TABLE_DROP_CONSTRAINT";
		
		public const String UPGRADE_ALTER_TABLE_ADD_CONSTRAINT = "UPGRADE_ALTER_TABLE_ADD_CONSTRAINT";
		
		public const String UPGRADE_ALTER_TABLE_DROP_COLUMN = "UPGRADE_ALTER_TABLE_DROP_COLUMN";
		
		/// <summary>
		/// Drops the table named in {0}.
		/// </summary>
		public const String UPGRADE_DROP_TABLE = "UPGRADE_DROP_TABLE";
		
		/// <summary>
		/// Binds the new, then the old preference name, and changes only rows with GADGETID 0.
		/// </summary>
		public const String UPGRADE_RENAME_TIMEZONE_PREF = "UPGRADE_RENAME_TIMEZONE_PREF";
		
		/// <summary>
		/// {0} is the table; binds the new level, which is stored negated, then the old level.
		/// Example: 45 becomes -50. A negative value cannot match a later positive WHERE
		/// ACCESSLEVEL = ?, so several mappings can run one after another.
		/// UPGRADE_UPDATE_ACCESS_LEVEL_REVERSE_SIGN then flips every negative level, turning -50
		/// into 50, including levels that were negative before.
		/// </summary>
		public const String UPGRADE_UPDATE_ACCESS_LEVEL_45_TO_50 = "UPGRADE_UPDATE_ACCESS_LEVEL_45_TO_50";
		
		public const String UPGRADE_UPDATE_ACCESS_LEVEL_REVERSE_SIGN = "UPGRADE_UPDATE_ACCESS_LEVEL_REVERSE_SIGN";
		
		/// <summary>
		/// Grants every activity to group 1; NOT EXISTS skips pairs already present, so a rerun
		/// adds only new activities.
		/// </summary>
		public const String UPGRADE_GRANT_ALL_ACTIVITES_TO_ADMIN = "UPGRADE_GRANT_ALL_ACTIVITES_TO_ADMIN";
		
		/// <summary>
		/// Maps positive community page ids to themselves with INCOMMUNITY 1; this key has no
		/// token.
		/// </summary>
		public const String UPGRADE_POP_PAGEMAPID_PTCOMMPAGES_POSITIVE = "UPGRADE_POP_PAGEMAPID_PTCOMMPAGES_POSITIVE";
		
		/// <summary>
		/// {0} is in a function-name position, so with an ISNULL_STRING value an empty map gives
		/// MAXN 200. The new id is MAXN minus the negative old id: with MAXN 250, page -5 becomes
		/// 255. Page -2 is excluded here; the PTMYPAGES negative variant excludes -1, -2 and -3.
		/// </summary>
		public const String UPGRADE_POP_PAGEMAPID_PTCOMMPAGES_NEGATIVE = "UPGRADE_POP_PAGEMAPID_PTCOMMPAGES_NEGATIVE";
		
		public const String UPGRADE_POP_PAGEMAPID_PTMYPAGES_NEGATIVE = "UPGRADE_POP_PAGEMAPID_PTMYPAGES_NEGATIVE";
		
		/// <summary>
		/// The new id is MAXN plus the positive old id: with MAXN 255, page 3 maps to 258. MAXN is
		/// read from PTPAGEIDMAP, so the result depends on which mappings earlier steps have
		/// already inserted.
		/// </summary>
		public const String UPGRADE_POP_PAGEMAPID_PTMYPAGES_POSITIVE = "UPGRADE_POP_PAGEMAPID_PTMYPAGES_POSITIVE";
		
		/// <summary>
		/// Binds the new page id, the old page id and the INCOMMUNITY flag for one explicit
		/// mapping.
		/// </summary>
		public const String UPGRADE_POP_PAGEMAPID_HARDCODED = "UPGRADE_POP_PAGEMAPID_HARDCODED";
		
		/// <summary>
		/// Copies only pages whose name is unique within their community (NAMECOUNT = 1);
		/// UPGRADE_COMM_PAGES_DUP_NAMES lists the rest. The Oracle row groups on LOWER(NAME), the
		/// SQL Server row on NAME as stored. {0} fills both CREATED and LASTMODIFIED.
		/// </summary>
		public const String UPGRADE_POP_PTPAGES_FROM_PTCOMMPAGES = "UPGRADE_POP_PTPAGES_FROM_PTCOMMPAGES";
		
		/// <summary>
		/// The personal-page counterpart: FOLDERID is -USERID, the language is 'en', and TOPICPOS
		/// is the new page id. The same NAMECOUNT = 1 rule applies per user.
		/// </summary>
		public const String UPGRADE_POP_PTPAGES_FROM_PTMYPAGES = "UPGRADE_POP_PTPAGES_FROM_PTMYPAGES";
		
		/// <summary>
		/// Copies community gadgets onto the new page ids through PTPAGEIDMAP; the PTMYPAGESGADGETS
		/// variant uses INCOMMUNITY 0.
		/// </summary>
		public const String UPGRADE_POP_PTPAGEGADGETS_FROM_PTCOMMGADGETS = "UPGRADE_POP_PTPAGEGADGETS_FROM_PTCOMMGADGETS";
		
		public const String UPGRADE_POP_PTPAGEGADGETS_FROM_PTMYPAGESGADGETS = "UPGRADE_POP_PTPAGEGADGETS_FROM_PTMYPAGESGADGETS";
		
		/// <summary>
		/// PTCOMMPREFS rows become USERID 0 and class 512, with the community as the object.
		/// PTMYCOMMPREFS rows keep their user. PTMYPAGESPREFS rows get class 0 and object 0.
		/// </summary>
		public const String UPGRADE_MIGRATE_PREFS_PTCOMMPREFS = "UPGRADE_MIGRATE_PREFS_PTCOMMPREFS";
		
		public const String UPGRADE_MIGRATE_PREFS_PTMYCOMMPREFS = "UPGRADE_MIGRATE_PREFS_PTMYCOMMPREFS";
		
		public const String UPGRADE_MIGRATE_PREFS_PTMYPAGESPREFS = "UPGRADE_MIGRATE_PREFS_PTMYPAGESPREFS";
		
		/// <summary>
		/// Copies ISLOCALIZED and LANG into the DP columns of every page template.
		/// </summary>
		public const String UPGRADE_FIXUP_PAGE_TEMPLATES = "UPGRADE_FIXUP_PAGE_TEMPLATES";
		
		/// <summary>
		/// Sets USERTYPE 1 on user 2; UPGRADE_SET_GUEST_USER_REINDEX sets status 1 on class 1,
		/// object 2.
		/// </summary>
		public const String UPGRADE_SET_GUEST_USER_TYPE = "UPGRADE_SET_GUEST_USER_TYPE";
		
		public const String UPGRADE_SET_GUEST_USER_REINDEX = "UPGRADE_SET_GUEST_USER_REINDEX";
		
		/// <summary>
		/// Binds the new name, the object id, then the old name, so a gadget whose name already
		/// differs from the old name keeps its name.
		/// </summary>
		public const String UPGRADE_RENAME_PORTLET_TEMPLATES = "UPGRADE_RENAME_PORTLET_TEMPLATES";
		
		/// <summary>
		/// Lists community pages whose name repeats within their community and that are not yet in
		/// PTPAGES, ordered by folder and then name, as 13 columns named after PTPAGES columns.
		/// UPGRADE_PAGES_INSERT_INTO_PTPAGES_DUP_NAMES has 15 ?, so the caller supplies CREATED and
		/// LASTMODIFIED, the seventh and eighth values.
		/// </summary>
		public const String UPGRADE_COMM_PAGES_DUP_NAMES = "UPGRADE_COMM_PAGES_DUP_NAMES";
		
		/// <summary>
		/// Returns site-map links to negative community page ids together with their new mapped
		/// ids. UPGRADE_COMM_PAGES_UPDATE_SITEMAPLINK binds the new link page id, then the link's
		/// object id.
		/// </summary>
		public const String UPGRADE_COMM_PAGES_SITEMAPLINKS = "UPGRADE_COMM_PAGES_SITEMAPLINKS";
		
		public const String UPGRADE_COMM_PAGES_UPDATE_SITEMAPLINK = "UPGRADE_COMM_PAGES_UPDATE_SITEMAPLINK";
		
		public const String UPGRADE_PAGES_INSERT_INTO_PTPAGES_DUP_NAMES = "UPGRADE_PAGES_INSERT_INTO_PTPAGES_DUP_NAMES";
		
		/// <summary>
		/// The personal-page counterpart of UPGRADE_COMM_PAGES_DUP_NAMES, grouped per user and
		/// ordered by -USERID and then name.
		/// </summary>
		public const String UPGRADE_MY_PAGES_DUP_NAMES = "UPGRADE_MY_PAGES_DUP_NAMES";
		
		/// <summary>
		/// Registers every mapped community page under class 514 in its community's folder.
		/// </summary>
		public const String UPGRADE_POP_PTADMINFOLDEROBJECTS_FROM_PTCOMMPAGES = "UPGRADE_POP_PTADMINFOLDEROBJECTS_FROM_PTCOMMPAGES";
		
		/// <summary>
		/// Copies the community ACL rows of class 512 to each page under class 514. It joins
		/// PTPAGES, so it finds only pages the PTPAGES steps have already inserted.
		/// </summary>
		public const String UPGRADE_POP_PTPAGESECURITY_FROM_PTCOMMPAGES = "UPGRADE_POP_PTPAGESECURITY_FROM_PTCOMMPAGES";
		
		/// <summary>
		/// {0} is a list of group types.
		/// </summary>
		public const String UPGRADE_SELECT_GROUPS_BY_TYPE = "UPGRADE_SELECT_GROUPS_BY_TYPE";
		
		/// <summary>
		/// Oracle only. {0} is the name column, {1} the scope column and {2} the table; returns
		/// each lower-cased name that occurs more than once per scope.
		/// UPGRADE_SELECT_DUP_CARD_NAMES returns rows of the same shape, with -1 as the scope.
		/// </summary>
		public const String UPGRADE_SELECT_DUP_NAMES = "UPGRADE_SELECT_DUP_NAMES";
		
		/// <summary>
		/// Binds a lower-cased name, then a scope value, and returns the names as stored in that
		/// group; the card variant binds only the name.
		/// </summary>
		public const String UPGRADE_SELECT_MATCHING_NAMES = "UPGRADE_SELECT_MATCHING_NAMES";
		
		public const String UPGRADE_SELECT_DUP_CARD_NAMES = "UPGRADE_SELECT_DUP_CARD_NAMES";
		
		public const String UPGRADE_SELECT_MATCHING_CARD_NAMES = "UPGRADE_SELECT_MATCHING_CARD_NAMES";
		
		/// <summary>
		/// Wraps a sort expression in this prefix and the matching suffix. Oracle and DB2 turn NAME
		/// into LOWER(NAME); SQL Server puts a space on each side, which leaves it unchanged.
		/// </summary>
		public const String DB_FUNC_STRING_SORT_PREFIX = "DB_FUNC_STRING_SORT_PREFIX";
		
		public const String DB_FUNC_STRING_SORT_SUFFIX = "DB_FUNC_STRING_SORT_SUFFIX";
		
		/// <summary>
		/// Oracle only; binds a table name. USER_TABLES stores unquoted names in upper case, so the
		/// bound name must match that case. A count of 0 means the table is absent.
		/// </summary>
		public const String DB_UPGRADE_SELECT_TABLE_EXISTS = "DB_UPGRADE_SELECT_TABLE_EXISTS";
		
		/// <summary>
		/// Oracle only; drops the package named by {0}, and UPGRADE_DROP_TRIGGER drops a trigger
		/// the same way.
		/// </summary>
		public const String UPGRADE_DROP_PACKAGE = "UPGRADE_DROP_PACKAGE";
		
		public const String UPGRADE_DROP_TRIGGER = "UPGRADE_DROP_TRIGGER";
		
		/// <summary>
		/// First of three steps for each preference table: copy one row of each group of fully
		/// identical rows into the _DUPS table, delete every row that matches a copied group, then
		/// reinsert the copies. Example: three identical rows give one copy, all three are deleted,
		/// and one row remains. The _DUPS table must already exist.
		/// </summary>
		public const String UPGRADE_COPY_MYPAGESPREFS_TRUE_DUPS = "UPGRADE_COPY_MYPAGESPREFS_TRUE_DUPS";
		
		public const String UPGRADE_REMOVE_MYPAGESPREFS_TRUE_DUPS = "UPGRADE_REMOVE_MYPAGESPREFS_TRUE_DUPS";
		
		public const String UPGRADE_RESTORE_MYPAGESPREFS_TRUE_DUPS = "UPGRADE_RESTORE_MYPAGESPREFS_TRUE_DUPS";
		
		/// <summary>
		/// Groups without PREFVALUE, so once the true duplicates are removed it finds keys that
		/// still carry several different values.
		/// </summary>
		public const String UPGRADE_SELECT_MYPAGESPREFS_DUPS = "UPGRADE_SELECT_MYPAGESPREFS_DUPS";
		
		/// <summary>
		/// Wraps the query in {0} as derived table A and counts its rows.
		/// </summary>
		public const String UPGRADE_SELECT_COUNT_SUBQUERY = "UPGRADE_SELECT_COUNT_SUBQUERY";
		
		public const String UPGRADE_COPY_COMMPREFS_TRUE_DUPS = "UPGRADE_COPY_COMMPREFS_TRUE_DUPS";
		
		public const String UPGRADE_REMOVE_COMMPREFS_TRUE_DUPS = "UPGRADE_REMOVE_COMMPREFS_TRUE_DUPS";
		
		public const String UPGRADE_RESTORE_COMMPREFS_TRUE_DUPS = "UPGRADE_RESTORE_COMMPREFS_TRUE_DUPS";
		
		public const String UPGRADE_SELECT_COMMPREFS_DUPS = "UPGRADE_SELECT_COMMPREFS_DUPS";
		
		public const String UPGRADE_COPY_MYCOMMPREFS_TRUE_DUPS = "UPGRADE_COPY_MYCOMMPREFS_TRUE_DUPS";
		
		public const String UPGRADE_REMOVE_MYCOMMPREFS_TRUE_DUPS = "UPGRADE_REMOVE_MYCOMMPREFS_TRUE_DUPS";
		
		public const String UPGRADE_RESTORE_MYCOMMPREFS_TRUE_DUPS = "UPGRADE_RESTORE_MYCOMMPREFS_TRUE_DUPS";
		
		public const String UPGRADE_SELECT_MYCOMMPREFS_DUPS = "UPGRADE_SELECT_MYCOMMPREFS_DUPS";
		
		/// <summary>
		/// Lists user tables on SQL Server; the Oracle row is a single space.
		/// </summary>
		public const String UPGRADE_SELECT_EXISTING_TABLES = "UPGRADE_SELECT_EXISTING_TABLES";
		
		/// <summary>
		/// On SQL Server, renames table {0} to {1} through sp_rename; the Oracle row is a single
		/// space.
		/// </summary>
		public const String UPGRADE_CHANGE_TABLE_NAME = "UPGRADE_CHANGE_TABLE_NAME";
		
		/// <summary>
		/// Binds job id, operation class id, operation object id, then the job id again; {0} is the
		/// next run time. The update is skipped when another job with a non-null NEXTRUNTIME
		/// already holds that operation.
		/// </summary>
		public const String UPGRADE_SCHEDULE_JOB_FOR_OP = "UPGRADE_SCHEDULE_JOB_FOR_OP";
		
		/// <summary>
		/// Fills NULLs in column {1} of table {0} with {2}. The Oracle row stops at ROWNUM &lt;
		/// 1000, so one run changes at most 999 rows, while the SQL Server row changes all of them.
		/// </summary>
		public const String UPGRADE_SET_COL_NOT_NULL = "UPGRADE_SET_COL_NOT_NULL";
		
		/// <summary>
		/// Oracle only; drops the primary key of table {0}.
		/// </summary>
		public const String UPGRADE_DROP_PRIMARY_KEY = "UPGRADE_DROP_PRIMARY_KEY";
		
		/// <summary>
		/// Deletes every object lock, with no condition.
		/// </summary>
		public const String UPGRADE_DELETE_OBJECTLOCKS = "UPGRADE_DELETE_OBJECTLOCKS";
		
		/// <summary>
		/// Each row holds a flag, a dialect, a key and the text. The first column is T or F and the
		/// second is ANSI, ORCL, MSSQL or DB2; OpenQueryHelper interprets both. A key has either
		/// one ANSI row or separate rows per dialect, and some keys exist for only one or two
		/// dialects. ? marks positional bind parameters, bound in text order, and {n} marks tokens
		/// for the formattingArgs overload. The field is readonly but the arrays are not, so
		/// writing to an element changes what RegisterQueries returns and what a helper not yet
		/// built receives.
		/// </summary>
		private static readonly string[][] dbQueries = new System.String[][]{
			new String[]{ "F", "ANSI", ACLSYNCMAP_ADD_DOMAIN_MAPPING, "INSERT INTO PTACLSyncMap(FromString, ToString, MappingType) VALUES(?,?,?)"}, 
			new String[]{ "F", "ANSI", ACLSYNCMAP_ADD_UNMAPPED, "INSERT INTO PTACLSyncUnmapped(ExternalDomain, DataSourceID) VALUES(?,?)"}, 
			new String[]{ "F", "ANSI", ACLSYNCMAP_CLEAN_UNMAPPED, "DELETE FROM PTACLSyncUnmapped WHERE ExternalDomain IN (SELECT PrefixString FROM PTAuthSources WHERE PrefixString IS NOT NULL)"}, 
			new String[]{ "F", "ANSI", ACLSYNCMAP_CLEAR_MAPPINGS, "DELETE FROM PTACLSyncMap WHERE MappingType = ?"}, 
			new String[]{ "F", "ANSI", ACLSYNCMAP_DELETE_DOMAIN_MAPPING, "DELETE FROM PTACLSyncMap WHERE FromString=? AND ToString=? AND MappingType=?"}, 
			new String[]{ "F", "ANSI", ACLSYNCMAP_DELETE_FROM_UNMAPPED, "DELETE FROM PTACLSyncUnmapped WHERE ExternalDomain=?"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY, "SELECT FROMSTRING, TOSTRING, MAPPINGTYPE FROM PTACLSyncMap ORDER BY MappingType, FromString"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY_ALL_GROUPS, "SELECT ObjectID, Name FROM PTUserGroups Order By Name Desc"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY_ALL_UNMAPPED_ITEMS, "SELECT DISTINCT ExternalDomain FROM PTACLSyncUnmapped WHERE ExternalDomain NOT IN (SELECT PrefixString FROM PTAuthSources WHERE PrefixString IS NOT NULL)"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY_AUTHSOURCE_PREFIXES, "SELECT PrefixString FROM PTAuthSources WHERE PrefixString IS NOT NULL"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY_MAPPED_FROMSTRINGS, "SELECT DISTINCT FromString FROM PTACLSyncMap WHERE MappingType=?"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY_MAPPED_TOSTRINGS, "SELECT DISTINCT ToString FROM PTACLSyncMap WHERE MappingType=?"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY_MAPPINGS_FOR_FROMSTRING, "SELECT DISTINCT FromString FROM PTACLSyncMap WHERE MappingType=? AND ToString=?"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY_MAPPINGS_FOR_TOSTRING, "SELECT DISTINCT ToString FROM PTACLSyncMap WHERE MappingType=? AND FromString=?"}, 
			new String[]{ "T", "ANSI", ACLSYNCMAP_QUERY_UNMAPPED, "SELECT DISTINCT ExternalDomain FROM PTACLSyncUnmapped WHERE DataSourceID=?"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_DELETE_ACL, "DELETE FROM PTAdminFolderSecurity WHERE FolderID = ?"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_DELETE_FOLDERID_PATHS, "DELETE FROM PTAdminFolderIDPaths WHERE FolderID = ?"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_DELETE_GROUP_ACL_ENTRIES, "DELETE FROM PTADMINFOLDERSECURITY WHERE GROUPID=?"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_DELETE_ROW, "DELETE FROM PTAdminFolders WHERE FolderID = ?"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_INSERT_ACL, "INSERT INTO PTAdminFolderSecurity(FolderID, GroupID, AccessLevel) VALUES(?,?,?)"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_INSERT_FOLDERID_PATHS, "INSERT INTO PTAdminFolderIDPaths (FolderID, FolderLevel {0}) VALUES(?, {1} {2})"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_INSERT_ROW, "INSERT INTO PTAdminFolders( FOLDERID {0} ) VALUES( ?, {1} )"}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_ACL, "SELECT ug.ObjectID OBJECTID, {0} AS CLASSID, afs.AccessLevel ACCESSLEVEL, ug.Name NAME, ug.ISLOCALIZED FROM PTUserGroups ug, PTAdminFolderSecurity afs WHERE afs.FolderID = ? AND afs.GroupID = ug.ObjectID UNION ALL SELECT u.ObjectID OBJECTID, {1} AS CLASSID, afs.AccessLevel ACCESSLEVEL, u.Name NAME, 0 AS ISLOCALIZED FROM PTUsers u, PTAdminFolderSecurity afs WHERE afs.FolderID = ? AND -afs.GroupID = u.ObjectID"}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_CHECK_DESCENDANT_FOLDER, "SELECT FolderID FROM PTAdminFolderIDPaths WHERE {0} = ? AND FolderID = ?"}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_COUNT_CHILDREN, "SELECT COUNT(FolderID) AS N FROM PTAdminFolders WHERE FolderID IN (SELECT ParentFolderID FROM PTAdminFolders WHERE ParentFolderID = ?) OR FolderID IN (SELECT FolderID FROM PTAdminFolderObjects WHERE FolderID = ?)"}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_FOLDER_LEVEL, "SELECT FolderLevel FROM PTAdminFolderIDPaths WHERE FolderID = ?"}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_FOLDER_TYPE, "SELECT FOLDERTYPE FROM PTADMINFOLDERS WHERE FOLDERID = ?"}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_FOLDERID_PATH, "SELECT FOLDERID, FOLDERLEVEL, NAMEATLEVEL1, NAMEATLEVEL2, NAMEATLEVEL3, NAMEATLEVEL4, NAMEATLEVEL5, NAMEATLEVEL6 , NAMEATLEVEL7 , NAMEATLEVEL8 , NAMEATLEVEL9, NAMEATLEVEL10, IDATLEVEL1, IDATLEVEL2, IDATLEVEL3, IDATLEVEL4, IDATLEVEL5, IDATLEVEL6, IDATLEVEL7, IDATLEVEL8, IDATLEVEL9, IDATLEVEL10 FROM PTAdminFolderIDPaths WHERE FolderID = ?"}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_FOLDERID_PATHS, "SELECT afip.FolderLevel, {0}, {1} FROM PTAdminFolderIDPaths afip, PTAdminFolderSecurity afs, PTVGroupMembership vgm WHERE afip.FolderID = ? AND afip.FolderID = afs.FolderID AND afs.GroupID = vgm.GroupID AND vgm.UserID = ?"}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_MAX_ACCESS_LEVEL, "SELECT MAX(aufs.AccessLevel) as AccessLevel FROM( SELECT MAX(afs.AccessLevel) as AccessLevel \tFROM PTAdminFolderSecurity afs,PTVGroupMembership vgm \tWHERE afs.FolderID = ? and afs.GroupID=vgm.GroupID  and vgm.UserID=? \tUNION \tSELECT 0 as AccessLevel \tFROM PTAdminFolderSecurity afs \tWHERE afs.FolderID = ? ) aufs "}, 
			new String[]{ "T", "ANSI", ADMIN_FOLDER_SELECT_ROW, "SELECT {0}, AccessLevel FROM PTAdminFolders af, PTAdminFolderIDPaths afip, PTAdminFolderSecurity afs, PTVGroupMembership vgm, PTMigration m WHERE af.FolderID = ? AND af.FolderID = afip.FolderID AND m.ObjectID = af.FolderID AND m.ClassID = {1} AND af.FolderID = afs.FolderID AND afs.GroupID = vgm.GroupID AND vgm.UserID = ?"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_UPDATE_FOLDERID_PATHS, "UPDATE PTAdminFolderIDPaths SET {0} WHERE {1}"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_UPDATE_MODIFIED_DATE, "UPDATE PTAdminFolders SET LastModified = ? WHERE FolderID = ?"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_UPDATE_PARENTID, "UPDATE PTAdminFolders SET ParentFolderID = ?, Name = ? WHERE FolderID = ?"}, 
			new String[]{ "F", "ANSI", ADMIN_FOLDER_UPDATE_ROW, "UPDATE PTAdminFolders SET {0} WHERE FolderID = ?"}, 
			new String[]{ "F", "ORCL", ALTER_TABLE_ADD_COL, "ALTER TABLE {0} ADD ({1} {2}{3})"}, 
			new String[]{ "F", "MSSQL", ALTER_TABLE_ADD_COL, "ALTER TABLE {0} ADD {1} {2}{3}"}, 
			new String[]{ "F", "ORCL", ALTER_TABLE_SET_COL_NOT_NULL, "ALTER TABLE {0} MODIFY ({1} NOT NULL)"}, 
			new String[]{ "F", "MSSQL", ALTER_TABLE_SET_COL_NOT_NULL, "ALTER TABLE {0} ALTER COLUMN {1} {2}{3} NOT NULL"}, 
			new String[]{ "F", "ORCL", ALTER_TABLE_SET_COL_NULL, "ALTER TABLE {0} MODIFY ({1} NULL)"}, 
			new String[]{ "F", "MSSQL", ALTER_TABLE_SET_COL_NULL, "ALTER TABLE {0} ALTER COLUMN {1} {2}{3} NULL"}, 
			new String[]{ "F", "ORCL", ALTER_TABLE_ALTER_COL_TYPE, "ALTER TABLE {0} MODIFY ({1} {2}{3})"}, 
			new String[]{ "F", "MSSQL", ALTER_TABLE_ALTER_COL_TYPE, "ALTER TABLE {0} ALTER COLUMN {1} {2}{3} {4}"}, 
			new String[]{ "F", "ANSI", ALTER_TABLE_DROP_COL, "ALTER TABLE {0} DROP COLUMN {1}"}, 
			new String[]{ "T", "ANSI", AUDITING_QUERY_AUDIT, "SELECT {0} FROM {oj PTAuditMsgs am LEFT OUTER JOIN PTUsers us ON am.UserID = us.ObjectID}, PTClassDescription cd WHERE am.ClassID = cd.ClassID {1} {2}"}, 
			new String[]{ "T", "ANSI", AUDITING_QUERY_CHANGED_HISTORY, "SELECT {0} FROM {oj PTAuditMsgs am LEFT OUTER JOIN PTUsers us ON am.UserID = us.ObjectID}, PTClassDescription cd WHERE am.ClassID = cd.ClassID AND am.ClassID = ? AND am.ObjectID = ?"}, 
			new String[]{ "F", "ANSI", AUDITING_DELETE_OLD_MESSAGES, "DELETE FROM PTAuditMsgs WHERE AuditMsgTime <= ?{0}"}, 
			new String[]{ "T", "ANSI", CHECK_FOR_RIGHT_WITH_ID, "SELECT DISTINCT a.ACTIVITYID FROM PTACTIVITYSECURITY a, PTVGROUPMEMBERSHIP gm WHERE gm.USERID=? AND a.ACTIVITYID=? AND a.GROUPID = gm.GROUPID"}, 
			new String[]{ "T", "ANSI", CHECK_FOR_RIGHT_WITH_URI, "SELECT DISTINCT a.ACTIVITYID FROM PTACTIVITYSECURITY a, PTVGROUPMEMBERSHIP gm, PTACTIVITIES b WHERE gm.USERID=? AND b.URI=? AND a.GROUPID = gm.GROUPID AND a.ACTIVITYID = b.OBJECTID"}, 
			new String[]{ "F", "ORCL", COL_DATATYPE_STRING, "NVARCHAR2"}, 
			new String[]{ "F", "MSSQL", COL_DATATYPE_STRING, "NVARCHAR"}, 
			new String[]{ "F", "ORCL", COL_DATATYPE_DATE, "DATE"}, 
			new String[]{ "F", "MSSQL", COL_DATATYPE_DATE, "DATETIME"}, 
			new String[]{ "F", "ORCL", COL_DATATYPE_BLOB, "BLOB"}, 
			new String[]{ "F", "MSSQL", COL_DATATYPE_BLOB, "IMAGE"}, 
			new String[]{ "F", "ORCL", CONDITIONAL_RIGHT_OUTER_JOIN_STRING, "(+)="}, 
			new String[]{ "F", "MSSQL", CONDITIONAL_RIGHT_OUTER_JOIN_STRING, "="}, 
			new String[]{ "F", "ORCL", DATE_NOW_STRING, "SYSDATE"}, 
			new String[]{ "F", "MSSQL", DATE_NOW_STRING, "GETDATE()"}, 
			new String[]{ "F", "ANSI", DELETE_ACTIVITY, "DELETE FROM PTACTIVITIES WHERE OBJECTID=?"}, 
			new String[]{ "F", "ANSI", DELETE_EXPIRED_LOCKS, "DELETE FROM PTOBJECTLOCKS WHERE ExpiresAt <= ?"}, 
			new String[]{ "F", "ANSI", DELETE_OBJECT_LOCK, "DELETE FROM PTOBJECTLOCKS WHERE OBJECTID=? AND CLASSID=?"}, 
			new String[]{ "F", "ANSI", DIRTY_OBJECTS_IN_FOLDER, "UPDATE PTSEARCHSTATUS SET STATUS=1 WHERE CLASSID=? AND OBJECTID IN (SELECT OBJECTID FROM PTADMINFOLDEROBJECTS WHERE FOLDERID=? AND CLASSID=?)"}, 
			new String[]{ "F", "ORCL", DROP_INDEX, "DROP INDEX {1}"}, 
			new String[]{ "F", "MSSQL", DROP_INDEX, "DROP INDEX {0}.{1}"}, 
			new String[]{ "F", "ANSI", GRANT_RIGHT_TO_GROUP, "INSERT INTO PTACTIVITYSECURITY(ACTIVITYID, GROUPID) VALUES(?,?)"}, 
			new String[]{ "F", "ANSI", INSERT_ACTIVITY, "INSERT INTO PTACTIVITIES({0}) VALUES({1})"}, 
			new String[]{ "F", "ANSI", INSERT_SEARCHABLE_STATUS_ROW, "INSERT INTO PTSearchStatus (ClassID, ObjectID, Status) VALUES (?, ?, ?)"}, 
			new String[]{ "F", "ORCL", ISNULL_STRING, "NVL"}, 
			new String[]{ "F", "MSSQL", ISNULL_STRING, "ISNULL"}, 
			new String[]{ "T", "ANSI", QUERY_ACTIVITIES, "SELECT DISTINCT {0} FROM PTACTIVITIES {1}"}, 
			new String[]{ "T", "ANSI", QUERY_OBJECTS_COUNT, "SELECT ClassID, COUNT( ObjectID ) FROM PTAdminFolderObjects WHERE FolderID = ? GROUP BY ClassID"}, 
			new String[]{ "T", "ANSI", QUERY_OBJECTS_NONSECURE, "SELECT ClassID, ObjectID FROM PTAdminFolderObjects WHERE FolderID = ? ORDER BY ClassID, ObjectID"}, 
			new String[]{ "T", "ANSI", QUERY_OBJECTS_SECURE, "SELECT ClassID, ObjectID FROM PTAdminFolderObjects afo, PTAdminFolderSecurity afs, PTVGroupMembership vgm WHERE afo.FolderID = ? AND afo.FolderID = afs.FolderID AND afs.GroupID = vgm.GroupID AND vgm.UserID = ? ORDER BY ClassID, ObjectID ASC"}, 
			new String[]{ "T", "ORCL", QUERY_SUBFOLDERS, "SELECT DISTINCT af.FolderID, af.Name, af.IsLocalized {0} FROM PTAdminFolders af, PTAdminFolderIDPaths afip, PTAdminFolderSecurity afs, PTVGroupMembership vgm, PTMigration m WHERE af.ParentFolderID = ? AND af.FolderID = afip.FolderID AND afip.FolderID = afs.FolderID AND afs.GroupID = vgm.GroupID AND m.ObjectID = af.FolderID AND m.ClassID = 20 AND vgm.UserID = ? {1} {2} "}, 
			new String[]{ "T", "MSSQL", QUERY_SUBFOLDERS, "SELECT DISTINCT af.FolderID, af.Name, af.IsLocalized {0} FROM PTAdminFolders af, PTAdminFolderIDPaths afip, PTAdminFolderSecurity afs, PTVGroupMembership vgm, PTMigration m WHERE af.ParentFolderID = ? AND af.FolderID = afip.FolderID AND afip.FolderID = afs.FolderID AND afs.GroupID = vgm.GroupID AND m.ObjectID = af.FolderID AND m.ClassID = 20 AND vgm.UserID = ? {1} {2} "}, 
			new String[]{ "T", "DB2", QUERY_SUBFOLDERS, "SELECT DISTINCT af.FolderID, af.Name, af.IsLocalized {0}, LOWER(af.Name) as DummyName FROM PTAdminFolders af, PTAdminFolderIDPaths afip, PTAdminFolderSecurity afs, PTVGroupMembership vgm, PTMigration m WHERE af.ParentFolderID = ? AND af.FolderID = afip.FolderID AND afip.FolderID = afs.FolderID AND afs.GroupID = vgm.GroupID AND m.ObjectID = af.FolderID AND m.ClassID = 20 AND vgm.UserID = ? {1} {2} "}, 
			new String[]{ "T", "ANSI", QUERY_SUBFOLDERS_COUNT, "SELECT COUNT( DISTINCT( af.FolderID ) ) AS N FROM PTAdminFolders af, PTAdminFolderSecurity afs, PTVGroupMembership vgm WHERE af.ParentFolderID = ? AND af.FolderID = afs.FolderID AND afs.GroupID = vgm.GroupID AND vgm.UserID = ?"}, 
			new String[]{ "T", "ANSI", QUERY_SUBFOLDERS_INCL_DEPTH, "SELECT DISTINCT af.FolderID, af.Name, af.IsLocalized, afip.NameAtLevel{0}, afip.FolderLevel {1}, LOWER(afip.NameAtLevel{2}) FROM PTAdminFolders af, PTAdminFolderIDPaths afip, PTAdminFolderSecurity afs, PTVGroupMembership vgm, PTMigration m WHERE afip.IDAtLevel{3} = ? AND ({4}) AND afip.FolderID = afs.FolderID AND afs.GroupID = vgm.GroupID AND vgm.UserID = ? AND afip.FolderID = af.FolderID AND m.ObjectID = af.FolderID AND m.ClassID = 20 {5} ORDER BY LOWER(afip.NameAtLevel{6}) ASC, afip.FolderLevel ASC, af.Name ASC"}, 
			new String[]{ "F", "ANSI", REVOKE_ALL_RIGHTS_FROM_GROUP, "DELETE FROM PTACTIVITYSECURITY WHERE GROUPID=?"}, 
			new String[]{ "F", "ANSI", REVOKE_RIGHT_FROM_ALL_GROUPS, "DELETE FROM PTACTIVITYSECURITY WHERE ACTIVITYID=?"}, 
			new String[]{ "F", "ANSI", REVOKE_RIGHT_FROM_GROUP, "DELETE FROM PTACTIVITYSECURITY WHERE ACTIVITYID=? AND GROUPID=?"}, 
			new String[]{ "F", "ORCL", RIGHT_OUTER_JOIN_STRING, "(+)="}, 
			new String[]{ "F", "MSSQL", RIGHT_OUTER_JOIN_STRING, "=*"}, 
			new String[]{ "T", "ANSI", SELECT_ACTIVITY_WITH_ID, "SELECT NAME, DESCRIPTION, URI FROM PTACTIVITIES WHERE OBJECTID=?"}, 
			new String[]{ "T", "ANSI", SELECT_ALL_GROUPS_WITH_RIGHT, "SELECT DISTINCT ug.OBJECTID, ug.NAME, ug.DESCRIPTION, ug.ISLOCALIZED FROM PTACTIVITYSECURITY a, PTUSERGROUPS ug WHERE a.ACTIVITYID=? AND a.GROUPID = ug.OBJECTID"}, 
			new String[]{ "T", "ANSI", SELECT_GROUPS_WITH_RIGHT, "SELECT DISTINCT {0} FROM PTACTIVITYSECURITY a, PTUSERGROUPS ug WHERE a.ACTIVITYID=? AND a.GROUPID = ug.OBJECTID"}, 
			new String[]{ "T", "ANSI", SELECT_LOCKED_OBJECT_CLASSES, "SELECT DISTINCT ClassID FROM PTObjectLocks ORDER BY ClassID ASC"}, 
			new String[]{ "T", "ANSI", SELECT_LOCKED_OBJECTS, "SELECT a.ObjectID, a.ClassID, '{0}', a.LockingUserID, a.FromMachineName, a.AcquiredAt, a.ExpiresAt  FROM PTObjectLocks a WHERE a.ClassID=? {1} ORDER BY a.AcquiredAt ASC"}, 
			new String[]{ "T", "ANSI", SELECT_LOCKED_OBJECTS_WITH_NAME, "SELECT a.ObjectID, a.ClassID, b.Name, a.LockingUserID, a.FromMachineName, a.AcquiredAt, a.ExpiresAt, b.IsLocalized  FROM PTObjectLocks a, {0} b WHERE a.ObjectID=b.{1} AND a.ClassID=? {2} ORDER BY a.AcquiredAt ASC"}, 
			new String[]{ "T", "ANSI", SELECT_LOCKED_OBJECTS_BY_TYPE, "SELECT ClassID, count(*) cnt FROM PTObjectLocks GROUP BY ClassID"}, 
			new String[]{ "T", "ANSI", SELECT_PARENT_FOLDERID, "SELECT ParentFolderID FROM PTAdminFolders WHERE FolderID = ?"}, 
			new String[]{ "T", "MSSQL", SELECT_NAME_SUFFIX_FOR_ADMIN_FOLDER, "SELECT Name FROM PTAdminFolders WHERE FolderID <> ? and NAME LIKE ?  {ESCAPE N'~'} AND ParentFolderID = ?"}, 
			new String[]{ "T", "ORCL", SELECT_NAME_SUFFIX_FOR_ADMIN_FOLDER, "SELECT Name FROM PTAdminFolders WHERE FolderID <> ? and LOWER(NAME) LIKE ?  {ESCAPE N'~'} AND ParentFolderID = ?"}, 
			new String[]{ "T", "DB2", SELECT_NAME_SUFFIX_FOR_ADMIN_FOLDER, "SELECT Name FROM PTAdminFolders WHERE FolderID <> ? and LOWER(NAME) LIKE ? ESCAPE '~' AND ParentFolderID = ?"}, 
			new String[]{ "T", "MSSQL", SELECT_NAME_SUFFIX_FOR_CARD, "SELECT Name FROM PTCards WHERE ObjectID <> ? AND NAME LIKE ?  {ESCAPE N'~'}"}, 
			new String[]{ "T", "ORCL", SELECT_NAME_SUFFIX_FOR_CARD, "SELECT Name FROM PTCards WHERE ObjectID <> ? AND LOWER(NAME) LIKE ?  {ESCAPE N'~'}"}, 
			new String[]{ "T", "DB2", SELECT_NAME_SUFFIX_FOR_CARD, "SELECT Name FROM PTCards WHERE ObjectID <> ? AND LOWER(NAME) LIKE ? ESCAPE '~'"}, 
			new String[]{ "T", "MSSQL", SELECT_NAME_SUFFIX_FOR_FOLDER, "SELECT Name FROM PTFolders WHERE ObjectID <> ? AND NAME LIKE ?  {ESCAPE N'~'} AND ParentFolderID = ?"}, 
			new String[]{ "T", "ORCL", SELECT_NAME_SUFFIX_FOR_FOLDER, "SELECT Name FROM PTFolders WHERE ObjectID <> ? AND LOWER(NAME) LIKE ?  {ESCAPE N'~'} AND ParentFolderID = ?"}, 
			new String[]{ "T", "DB2", SELECT_NAME_SUFFIX_FOR_FOLDER, "SELECT Name FROM PTFolders WHERE ObjectID <> ? AND LOWER(NAME) LIKE ? ESCAPE '~' AND ParentFolderID = ?"}, 
			new String[]{ "T", "ANSI", SELECT_USER_ACTIVITY_RIGHTS, "SELECT DISTINCT {0} FROM PTACTIVITYSECURITY a, PTVGROUPMEMBERSHIP gm, PTACTIVITIES b WHERE gm.USERID=? AND a.GROUPID = gm.GROUPID AND a.ACTIVITYID = b.OBJECTID"}, 
			new String[]{ "F", "ORCL", SQL_COMMIT_STMT, "commit;"}, 
			new String[]{ "F", "MSSQL", SQL_COMMIT_STMT, "GO"}, 
			new String[]{ "F", "DB2", SQL_COMMIT_STMT, "commit;"}, 
			new String[]{ "F", "ORCL", SQL_COMMAND_TERMINATOR, ";"}, 
			new String[]{ "F", "MSSQL", SQL_COMMAND_TERMINATOR, " "}, 
			new String[]{ "F", "DB2", SQL_COMMAND_TERMINATOR, ";"}, 
			new String[]{ "F", "ANSI", UPDATE_ACTIVITY, "UPDATE PTACTIVITIES SET {0} WHERE OBJECTID=?"}, 
			new String[]{ "F", "ANSI", UPDATE_DELETE_SEARCHABLE_STATUS_ROW, "UPDATE PTSearchStatus SET Status = 3 WHERE ClassID = ? AND OBJECTID = ?"}, 
			new String[]{ "F", "ANSI", UPDATE_FOLDER_PATHS, "UPDATE PTAdminFolderIDPaths SET NameAtLevel{0} = ? WHERE FolderID IN (SELECT FolderID from PTAdminFolderIDPaths where IDAtLevel{1} = ?)"}, 
			new String[]{ "F", "ANSI", UPDATE_FOLDER_SEARCH_STATUS_FROM_FOLDER, "UPDATE PTSEARCHSTATUS SET STATUS = 1 WHERE EXISTS (SELECT FP.FOLDERID FROM PTADMINFOLDERIDPATHS FP WHERE FP.IDATLEVEL{0} = ? AND PTSEARCHSTATUS.OBJECTID = FP.FOLDERID AND PTSEARCHSTATUS.CLASSID = {1})"}, 
			new String[]{ "F", "ANSI", UPDATE_OBJECT_SEARCH_STATUS_FROM_FOLDER, "UPDATE PTSEARCHSTATUS SET STATUS = 1 WHERE EXISTS (SELECT FP.FOLDERID FROM PTADMINFOLDERIDPATHS FP, PTADMINFOLDEROBJECTS AO WHERE FP.IDATLEVEL{0} = ? AND FP.FOLDERID = AO.FOLDERID AND PTSEARCHSTATUS.CLASSID = AO.CLASSID AND PTSEARCHSTATUS.OBJECTID = AO.OBJECTID )"}, 
			new String[]{ "F", "ORCL", UPDATE_PTFOLDERPATHS, "UPDATE PTFOLDERPATHS SET FOLDERLEVEL = 2, NAMEATLEVEL1 = (SELECT ''\\'' || NAME FROM PTFOLDERS WHERE OBJECTID = {0}), NAMEATLEVEL2 = (SELECT ''\\'' || NAME FROM PTFOLDERS WHERE OBJECTID = {1}) WHERE OBJECTID = {1}"}, 
			new String[]{ "F", "MSSQL", UPDATE_PTFOLDERPATHS, "UPDATE PTFOLDERPATHS SET FOLDERLEVEL = 2, NAMEATLEVEL1 = (SELECT ''\\'' + NAME FROM PTFOLDERS WHERE OBJECTID = {0}), NAMEATLEVEL2 = (SELECT ''\\'' + NAME FROM PTFOLDERS WHERE OBJECTID = {1}) WHERE OBJECTID = {1}"}, 
			new String[]{ "F", "DB2", UPDATE_PTFOLDERPATHS, "UPDATE PTFOLDERPATHS SET FOLDERLEVEL = 2, NAMEATLEVEL1 = (SELECT ''\\'' || NAME FROM PTFOLDERS WHERE OBJECTID = {0}), NAMEATLEVEL2 = (SELECT ''\\'' || NAME FROM PTFOLDERS WHERE OBJECTID = {1}) WHERE OBJECTID = {1}"}, 
			new String[]{ "F", "ANSI", UPDATE_SEARCHABLE_STATUS_ROW, "UPDATE PTSearchStatus SET Status = ? WHERE ClassID = ? AND OBJECTID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_INSERT_ACTIVITYSECURITY, "INSERT INTO PTACTIVITYSECURITY (ACTIVITYID, GROUPID, LASTMODIFIED_T) SELECT {0}, OBJECTID, {1} FROM PTUSERGROUPS WHERE GROUPTYPE IN ({2}) AND OBJECTID NOT IN ( SELECT GROUPID FROM PTACTIVITYSECURITY WHERE ACTIVITYID = {3})"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_ACTIVITYSECURITY, "DELETE FROM PTACTIVITYSECURITY WHERE ACTIVITYID IN ({0})"}, 
			new String[]{ "F", "ORCL", UPGRADE_DROP_INDEX, "DROP INDEX {1}"}, 
			new String[]{ "F", "MSSQL", UPGRADE_DROP_INDEX, "DROP INDEX {0}.{1}"}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_SCHEMA_VERSION, "SELECT VALUE FROM PTSERVERCONFIG WHERE NAME = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_ADMIN_USER_INFO, "SELECT NAME, PASSWORD FROM PTUSERS WHERE OBJECTID = 1"}, 
			new String[]{ "F", "ANSI", UPGRADE_ADD_GROUPS_IN_GROUPS, "INSERT INTO PTGROUPSINGROUPS (CHILDID, PARENTID, LASTMODIFIED_T) SELECT OBJECTID, OBJECTID, {0} FROM PTUSERGROUPS WHERE OBJECTID NOT IN (1, 51)"}, 
			new String[]{ "F", "ANSI", UPGRADE_ADD_USER_GROUPS_IN_GROUPS, "INSERT INTO PTGROUPSINGROUPS (CHILDID, PARENTID, LASTMODIFIED_T) SELECT -1 * OBJECTID, -1 * OBJECTID, {0} FROM PTUSERS WHERE OBJECTID NOT IN (1, 2, 3)"}, 
			new String[]{ "F", "ANSI", UPGRADE_SETUP_USERLINKS, "INSERT INTO PTUSERLINKS (USERID, GROUPID, ISDYNAMIC, ISSTATIC, LASTMODIFIED_T) SELECT USERID, GROUPID, 0, 1, {0} FROM PTGROUPMEMBERSHIP WHERE NOT EXISTS (SELECT * FROM PTUSERLINKS WHERE PTUSERLINKS.USERID = PTGROUPMEMBERSHIP.USERID AND PTUSERLINKS.GROUPID = PTGROUPMEMBERSHIP.GROUPID)"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_IGP_DELETE_OBJ_PROPS, "DELETE FROM PTOBJECTPROPERTIES WHERE CLASSID = ? AND OBJECTID IN (SELECT OBJECTID FROM PTGADGETS WHERE PROVIDERCLSID IN (?, ?))"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_IGP_DELETE_SECURITY, "DELETE FROM PTGADGETSECURITY WHERE OBJECTID IN (SELECT OBJECTID FROM PTGADGETS WHERE PROVIDERCLSID IN (?, ?))"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_IGP_DELETE_OBJ, "DELETE FROM PTGADGETS WHERE PROVIDERCLSID IN (?, ?)"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_IGP_DELETE_REG, "DELETE FROM PTGADGETPROVREG WHERE PROVIDERCLSID IN (?, ?)"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_DELETE_EXCEL_SECURITY, "DELETE FROM PTGADGETSECURITY WHERE OBJECTID IN (101, 102)"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_DELETE_EXCEL_COMM, "DELETE FROM PTCOMMGADGETS WHERE GADGETID IN (101, 102)"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_DELETE_EXCEL_COMMPREFS, "DELETE FROM PTCOMMPREFS WHERE GADGETID IN (101, 102)"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE, "DELETE FROM PTMYPAGESGADGETS WHERE GADGETID IN (101, 102)"}, 
			new String[]{ "F", "ANSI", UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE_PREFS, "DELETE FROM PTMYPAGESPREFS WHERE GADGETID IN (101, 102)"}, 
			new String[]{ "F", "ANSI", UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES, "INSERT INTO PTWEBSERVICES (OBJECTID, FOLDERID, OWNERID, NAME, DESCRIPTION, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, ENABLED, DISABLEDMSG, GADGETSERVERID, USERINTERFACES, CARDSUBMITTYPE, PROVIDERCLSID, PERSONALIZATION) SELECT OBJECTID, -1, OWNERID, NAME, DESCRIPTION, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, ENABLED, DISABLEDMSG, GADGETSERVERID, USERINTERFACES, 0, PROVIDERCLSID, PERSONALIZATION FROM PTGADGETS"}, 
			new String[]{ "F", "ANSI", UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES_OBJECTPROPS, "INSERT INTO PTOBJECTPROPERTIES (OBJECTID, CLASSID, PROPERTIES1, PROPERTIES2, PAGENUMBER, LASTMODIFIED_T) SELECT OBJECTID, ?, PROPERTIES1, PROPERTIES2, PAGENUMBER, LASTMODIFIED_T FROM PTOBJECTPROPERTIES WHERE CLASSID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_DROP_PTGADGETS_COL, "ALTER TABLE PTGADGETS DROP COLUMN {0}"}, 
			new String[]{ "F", "ANSI", UPGRADE_GADGETS_UPDATE_WSID, "UPDATE PTGADGETS SET WEBSERVICEID = OBJECTID"}, 
			new String[]{ "F", "ANSI", UPGRADE_COPY_GADGETSEC_TO_WS, "INSERT INTO PTOBJECTSECURITY (OBJECTID, CLASSID, GROUPID, ACCESSLEVEL, LASTMODIFIED_T) SELECT OBJECTID, 47, GROUPID, ACCESSLEVEL, {0} FROM PTGADGETSECURITY"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_OBJECTCTRS_WS, "UPDATE PTOBJECTCOUNTERS SET NEXTOBJECTID = (SELECT MAX(OBJECTID) + 1 FROM PTWEBSERVICES) WHERE CLASSID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_COUNT_USERINTERFACES, "SELECT COUNT(*) FROM PTUSERINTERFACES WHERE OBJECTID = {0}"}, 
			new String[]{ "F", "ANSI", UPGRADE_INSERT_USERINTERFACE, "INSERT INTO PTUSERINTERFACES (OBJECTID, FOLDERID, OWNERID, NAME, DESCRIPTION, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, UNIQUEID) VALUES ({0}, -1, 1, ?, ?, 1, ?, {1}, {2}, 1, ?)"}, 
			new String[]{ "F", "ANSI", UPGRADE_INSERT_OBJECTSEC, "INSERT INTO PTOBJECTSECURITY (OBJECTID, CLASSID, GROUPID, ACCESSLEVEL) VALUES(?, ?, ?, ?)"}, 
			new String[]{ "F", "ANSI", UPGRADE_INSERT_MIGRATION, "INSERT INTO PTMIGRATION( OBJECTID, CLASSID, UUID, LASTMODIFIED_T )\tValues (?, ?, ?, {0})"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_OBJECTCTRS_UI, "UPDATE PTOBJECTCOUNTERS SET NEXTOBJECTID = (SELECT MAX(OBJECTID) + 1 FROM PTUSERINTERFACES) WHERE CLASSID = {0}"}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_ITEMS_NEED_UUID, "SELECT DISTINCT {0} FROM {1} WHERE {0} NOT IN (SELECT {1}.{0} FROM {1}, PTMIGRATION WHERE {1}.{0} = PTMIGRATION.OBJECTID AND PTMIGRATION.CLASSID = {2}){3}"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_OBJECTCTRS_GENERIC, "UPDATE PTOBJECTCOUNTERS SET NEXTOBJECTID = (SELECT MAX({0}) + 1 FROM {1}) WHERE CLASSID = {2} AND EXISTS (SELECT * FROM {3})"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_OBJECTCTRS_ENFORCE_MIN, "UPDATE PTOBJECTCOUNTERS SET NEXTOBJECTID = 200 WHERE NEXTOBJECTID < 200"}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_DISTINCT_CATS, "SELECT DISTINCT CATEGORY FROM {0} WHERE CATEGORY IS NOT NULL"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_FOLDER_NULL_CAT, "UPDATE {0} SET FOLDERID = {1} WHERE CATEGORY IS NULL"}, 
			new String[]{ "F", "ANSI", UPGRADE_COPY_INFO_TO_ADMINFOLDEROBJECTS, "INSERT INTO PTADMINFOLDEROBJECTS (FOLDERID, CLASSID, OBJECTID, LASTMODIFIED_T) SELECT FOLDERID, {0}, OBJECTID, {1} FROM {2}"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_ADMINFOLDEROBJECTS, "DELETE FROM PTADMINFOLDEROBJECTS WHERE CLASSID IN ({0})"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_FOLDERID_FOR_CAT, "UPDATE {0} SET FOLDERID = {1} WHERE CATEGORY = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_FOLDER_CLASSID_FOR_GADGET_TEMPLATES, "UPDATE PTADMINFOLDEROBJECTS SET CLASSID = ? WHERE CLASSID = ? AND OBJECTID IN (SELECT OBJECTID FROM PTGADGETS WHERE GADGETTYPE = ?)"}, 
			new String[]{ "F", "ANSI", UPGRADE_REREGISTER_JOB_FOLDERS_NOTNULL, "INSERT INTO PTJOBFOLDERS (FOLDERID, SERVERNAME, LASTMODIFIED_T) SELECT DISTINCT PTJOBS.FOLDERID, PTJOBCATEGORIES.SERVERNAME, {0} FROM PTJOBS, PTJOBCATEGORIES WHERE PTJOBS.CATEGORY = PTJOBCATEGORIES.CATEGORY AND PTJOBS.CATEGORY IS NOT NULL"}, 
			new String[]{ "F", "ANSI", UPGRADE_REREGISTER_JOB_FOLDERS_NULL, "INSERT INTO PTJOBFOLDERS (FOLDERID, SERVERNAME, LASTMODIFIED_T) SELECT DISTINCT PTJOBS.FOLDERID, PTJOBCATEGORIES.SERVERNAME, {0} FROM PTJOBS, PTJOBCATEGORIES WHERE PTJOBS.CATEGORY IS NULL AND PTJOBCATEGORIES.CATEGORY IS NULL"}, 
			new String[]{ "F", "ANSI", UPGRADE_DROP_CAT_COL, "ALTER TABLE {0} DROP COLUMN CATEGORY"}, 
			new String[]{ "F", "ANSI", UPGRADE_SET_WS_FOLDERID, "UPDATE PTWEBSERVICES SET FOLDERID = (SELECT FOLDERID FROM PTGADGETS G WHERE G.OBJECTID = PTWEBSERVICES.OBJECTID) WHERE OBJECTID IN (SELECT OBJECTID FROM PTGADGETS)"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_FROM_ADMINFOLDERS, "DELETE FROM PTADMINFOLDEROBJECTS WHERE CLASSID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_FIXUP_ADMINFOLDERS_FOR_WS, "INSERT INTO PTADMINFOLDEROBJECTS (FOLDERID, CLASSID, OBJECTID, LASTMODIFIED_T) SELECT FOLDERID, {0}, OBJECTID, {1} FROM PTWEBSERVICES"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_MYPAGESPREFS, "DELETE FROM PTMYPAGESPREFS WHERE NOT EXISTS (SELECT * FROM PTUSERS U WHERE PTMYPAGESPREFS.USERID = U.OBJECTID)"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_MYCOMMPREFS, "DELETE FROM PTMYCOMMPREFS WHERE NOT EXISTS (SELECT * FROM PTUSERS U WHERE PTMYCOMMPREFS.USERID = U.OBJECTID)"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_MYPAGES, "DELETE FROM PTMYPAGES WHERE NOT EXISTS (SELECT * FROM PTUSERS U WHERE PTMYPAGES.USERID = U.OBJECTID)"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_MYPAGESGADGETS, "DELETE FROM PTMYPAGESGADGETS WHERE NOT EXISTS (SELECT * FROM PTMYPAGES MP WHERE PTMYPAGESGADGETS.PAGEID = MP.PAGEID)"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_CLASS_FROM_OBJECTPROPERTIES, "DELETE FROM PTOBJECTPROPERTIES WHERE CLASSID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_CLASS_FROM_OBJECTSECURITY, "DELETE FROM PTOBJECTSECURITY WHERE CLASSID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_TAX, "TRUNCATE TABLE PTTAXONOMISTS"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_PTUSER_FOLDER, "UPDATE PTUSERS SET FOLDERID = ? WHERE OBJECTID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_FOLDEROBJS_FOR_USERS, "UPDATE PTADMINFOLDEROBJECTS SET FOLDERID = ? WHERE OBJECTID = ? AND CLASSID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_COMMGADGETS, "DELETE FROM PTCOMMGADGETS WHERE NOT EXISTS (SELECT * FROM PTGADGETS G WHERE PTCOMMGADGETS.GADGETID = G.OBJECTID)"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_COMMPREFS, "DELETE FROM PTCOMMPREFS WHERE NOT EXISTS (SELECT * FROM PTGADGETS G WHERE PTCOMMPREFS.GADGETID = G.OBJECTID) AND GADGETID != 0"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_MYCOMMPREFS_GADGETS, "DELETE FROM PTMYCOMMPREFS WHERE NOT EXISTS (SELECT * FROM PTGADGETS G WHERE PTMYCOMMPREFS.GADGETID = G.OBJECTID) AND GADGETID != 0"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_MYPAGESGADGETS_GADGETS, "DELETE FROM PTMYPAGESGADGETS WHERE NOT EXISTS (SELECT * FROM PTGADGETS G WHERE PTMYPAGESGADGETS.GADGETID = G.OBJECTID)"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_MYPAGESPREFS_GADGETS, "DELETE FROM PTMYPAGESPREFS WHERE NOT EXISTS (SELECT * FROM PTGADGETS G WHERE PTMYPAGESPREFS.GADGETID = G.OBJECTID) AND GADGETID != 0"}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_SEARCH_PREFS, "SELECT USERID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER FROM PTMYPAGESPREFS WHERE GADGETID = ? ORDER BY USERID, PREFNAME, PAGENUMBER ASC"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_SEARCH_PREFS, "DELETE FROM PTMYPAGESPREFS WHERE GADGETID = ? AND USERID = ? AND PREFNAME = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_ADD_SEARCH_PREFS, "INSERT INTO PTMYPAGESPREFS (USERID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER, LASTMODIFIED_T) VALUES (?, ?, ?, ?, ?, ?, {0})"}, 
			new String[]{ "F", "ANSI", UPGRADE_ADD_NULL_SEARCH_PREFS, "INSERT INTO PTMYPAGESPREFS (USERID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER, LASTMODIFIED_T) VALUES (?, ?, ?, ?, NULL, 0, {0})"}, 
			new String[]{ "F", "ANSI", UPGRADE_COUNT_COLLAB_DS, "SELECT COUNT(*) AS CT FROM PTDATASOURCES WHERE OBJECTID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_FIND_GADGET_BY_REMOTESERVER, "SELECT DISTINCT OBJECTID FROM PTGADGETS WHERE PROVIDERCLSID = '{61266621-F525-11D3-9BE3-0050DAC4C6FA}' AND WEBSERVICEID IN (SELECT OBJECTID FROM PTWEBSERVICES WHERE GADGETSERVERID = {0})"}, 
			new String[]{ "F", "ANSI", UPGRADE_FIND_GADGET_ALL_REMOTESERVERS, "SELECT DISTINCT OBJECTID FROM PTGADGETS WHERE PROVIDERCLSID = '{61266621-F525-11D3-9BE3-0050DAC4C6FA}'"}, 
			new String[]{ "F", "ANSI", UPGRADE_ADD_NEW_CLASSES_OBJCTRS, "INSERT INTO PTOBJECTCOUNTERS (NEXTOBJECTID, CLASSID, LASTMODIFIED_T) VALUES (200, ?, {0})"}, 
			new String[]{ "F", "ANSI", UPGRADE_ADD_NEW_CLASSES_CLASSDESC, "INSERT INTO PTCLASSDESCRIPTION (CLASSID, DESCRIPTION, LASTMODIFIED_T) VALUES (?, ?, {0})"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_OBJCTRS_BY_CLASSID, "DELETE FROM PTOBJECTCOUNTERS WHERE CLASSID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_CLASSDESC_BY_CLASSID, "DELETE FROM PTCLASSDESCRIPTION WHERE CLASSID = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_SITES_OBJECTSECURITY, "DELETE FROM PTOBJECTSECURITY WHERE CLASSID = 47"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_SITES_OBJECTPROPERTIES, "DELETE FROM PTOBJECTPROPERTIES WHERE CLASSID = 47"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_INVITES, "DELETE FROM PTINVITATIONS"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_INVITES_OBJECTSECURITY, "DELETE FROM PTOBJECTSECURITY WHERE CLASSID = 44"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_INVITES_OBJECTPROPERTIES, "DELETE FROM PTOBJECTPROPERTIES WHERE CLASSID = 44"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_INVITES_OBJECTLOCKS, "DELETE FROM PTOBJECTLOCKS WHERE CLASSID = 44"}, 
			new String[]{ "F", "ANSI", UPGRADE_MOVE_SEED_ITEM_NAME, "UPDATE {0} SET NAME = ? WHERE NAME = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_MYPAGESPREFS_PAGENUM_NOTNULL, "UPDATE PTMYPAGESPREFS SET PAGENUMBER = 0 WHERE PAGENUMBER IS NULL"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_COMMPREFS_PAGENUM_NOTNULL, "UPDATE PTCOMMPREFS SET PAGENUMBER = 0 WHERE PAGENUMBER IS NULL"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_MYCOMMPREFS_PAGENUM_NOTNULL, "UPDATE PTMYCOMMPREFS SET PAGENUMBER = 0 WHERE PAGENUMBER IS NULL"}, 
			new String[]{ "F", "ANSI", UPGRADE_SEED_INSERT, "INSERT INTO {0}\n(\n\t{1}\n)\nVALUES\n(\n\t{2}\n)"}, 
			new String[]{ "F", "ANSI", UPGRADE_SEED_UPDATE, "UPDATE {0} SET\n\t{1}\nWHERE\n\t{2}"}, 
			new String[]{ "F", "ANSI", UPGRADE_SET_VAL_FOR_COL, "UPDATE {0} SET {1} = {2}"}, 
			new String[]{ "F", "ANSI", UPGRADE_SET_SERVERCONFIG_SETTINGID, "UPDATE PTSERVERCONFIG SET SETTINGID = {0} WHERE NAME = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_DEFUNCT_SERVERCONFIG, "DELETE FROM PTSERVERCONFIG WHERE SETTINGID = -1"}, 
			new String[]{ "F", "ANSI", UPGRADE_SERVERCONFIG_FAILOVER, "UPDATE PTSERVERCONFIG SET VALUE = NULL WHERE VALUE = \' \' AND SETTINGID IN ({0}, {1})"}, 
			new String[]{ "F", "ANSI", UPGRADE_PROMOTE_SECURITY, "UPDATE {0} SET ACCESSLEVEL = {1} WHERE ACCESSLEVEL = {2}"}, 
			new String[]{ "F", "ANSI", UPGRADE_CORRECT_LOGIN_NAME, "UPDATE PTUSERS SET LOGINNAME = NAME WHERE OBJECTID < 200"}, 
			new String[]{ "F", "ANSI", UPGRADE_CORRECT_LOGIN_GROUP_MAPPINGAUTHNAME, "UPDATE PTUSERGROUPS SET MAPPINGAUTHNAME=NAME WHERE AUTHSOURCEID=0"}, 
			new String[]{ "F", "ANSI", UPGRADE_CLEAN_DEFUNCT_JOB_OPS, "DELETE FROM PTJOBLISTS WHERE OPCLASSID IN (4, 33, 34, 41, 49, 51, 52)"}, 
			new String[]{ "F", "ANSI", UPGRADE_CREATE_TABLE_PRIM_KEY, "CREATE TABLE {0} ({1}, \n\tCONSTRAINT PK_{2} PRIMARY KEY ({3}))"}, 
			new String[]{ "F", "ANSI", UPGRADE_CREATE_TABLE, "CREATE TABLE {0} ({1}\n)"}, 
			new String[]{ "F", "ANSI", UPGRADE_CREATE_INDEX, "CREATE{0} INDEX {1} ON {2} ({3})"}, 
			new String[]{ "F", "ANSI", UPGRADE_DROP_VIEW, "DROP VIEW {0}"}, 
			new String[]{ "F", "ANSI", UPGRADE_CREATE_VIEW, "CREATE VIEW {0} AS {1}"}, 
			new String[]{ "F", "ANSI", UPGRADE_ALTER_TABLE_DROP_CONSTRAINT, "ALTER TABLE {0} DROP CONSTRAINT {1}"}, 
			new String[]{ "F", "ANSI", UPGRADE_ALTER_TABLE_ADD_CONSTRAINT, "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY ({2})"}, 
			new String[]{ "F", "ANSI", UPGRADE_ALTER_TABLE_DROP_COLUMN, "ALTER TABLE {0} DROP COLUMN {1}"}, 
			new String[]{ "F", "ANSI", UPGRADE_DROP_TABLE, "DROP TABLE {0}"}, 
			new String[]{ "F", "ANSI", UPGRADE_RENAME_TIMEZONE_PREF, "UPDATE PTMYPAGESPREFS SET PREFNAME = ? WHERE PREFNAME = ? AND GADGETID = 0"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_ACCESS_LEVEL_45_TO_50, "UPDATE {0} SET ACCESSLEVEL = -1 * ? WHERE ACCESSLEVEL = ?"}, 
			new String[]{ "F", "ANSI", UPGRADE_UPDATE_ACCESS_LEVEL_REVERSE_SIGN, "UPDATE {0} SET ACCESSLEVEL = -1 * ACCESSLEVEL WHERE ACCESSLEVEL < 0"}, 
			new String[]{ "F", "ANSI", UPGRADE_GRANT_ALL_ACTIVITES_TO_ADMIN, "INSERT INTO PTACTIVITYSECURITY (ACTIVITYID, GROUPID) SELECT PTACTIVITIES.OBJECTID, 1 FROM PTACTIVITIES WHERE NOT EXISTS (SELECT * FROM PTACTIVITYSECURITY WHERE PTACTIVITYSECURITY.ACTIVITYID = PTACTIVITIES.OBJECTID AND PTACTIVITYSECURITY.GROUPID = 1)"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PAGEMAPID_PTCOMMPAGES_POSITIVE, "INSERT INTO PTPAGEIDMAP (NEWPAGEOBJECTID, OLDPAGEID, INCOMMUNITY) SELECT PAGEID, PAGEID, 1 FROM PTCOMMPAGES WHERE PAGEID > 0"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PAGEMAPID_PTCOMMPAGES_NEGATIVE, "INSERT INTO PTPAGEIDMAP (NEWPAGEOBJECTID, OLDPAGEID, INCOMMUNITY) SELECT (m.MAXN - cp.PAGEID), cp.PAGEID, 1 FROM PTCOMMPAGES cp, (SELECT {0}(MAX(NEWPAGEOBJECTID), 200) AS MAXN FROM PTPAGEIDMAP) m WHERE cp.PAGEID<0 AND NOT(cp.PAGEID=-2) ORDER BY cp.PAGEID DESC"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PAGEMAPID_PTMYPAGES_NEGATIVE, "INSERT INTO PTPAGEIDMAP (NEWPAGEOBJECTID, OLDPAGEID, INCOMMUNITY) SELECT (m.MAXN - mp.PAGEID), mp.PAGEID, 0 FROM PTMYPAGES mp, (SELECT {0}(MAX(NEWPAGEOBJECTID), 200) AS MAXN FROM PTPAGEIDMAP) m WHERE mp.PAGEID<0 AND NOT(mp.PAGEID=-1) AND NOT(mp.PAGEID=-2) AND NOT(mp.PAGEID=-3) ORDER BY mp.PAGEID DESC"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PAGEMAPID_PTMYPAGES_POSITIVE, "INSERT INTO PTPAGEIDMAP (NEWPAGEOBJECTID, OLDPAGEID, INCOMMUNITY) SELECT (m.MAXN + mp.PAGEID), mp.PAGEID, 0 FROM PTMYPAGES mp, (SELECT {0}(MAX(NEWPAGEOBJECTID), 200) AS MAXN FROM PTPAGEIDMAP) m WHERE mp.PAGEID>0 ORDER BY mp.PAGEID ASC"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PAGEMAPID_HARDCODED, "INSERT INTO PTPAGEIDMAP (NEWPAGEOBJECTID, OLDPAGEID, INCOMMUNITY) VALUES (?, ?, ?)"}, 
			new String[]{ "F", "MSSQL", UPGRADE_POP_PTPAGES_FROM_PTCOMMPAGES, "INSERT INTO PTPAGES (OBJECTID, FOLDERID, OWNERID, NAME, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, TOPICPOS, PAGETYPE, PAGETEMPLATEID, INHERITPAGETEMP, NOTDELETABLE, MARKEDFORDELETE) SELECT m.NEWPAGEOBJECTID, c.FOLDERID, c.OWNERID, cp.NAME, c.ISLOCALIZED, c.LANG, {0}, {0}, 1, cp.TOPICPOS, cp.PAGETYPE, cp.PAGETEMPLATEID, 1, cp.FROMCOMMTEMP, cp.MARKEDFORDELETE FROM PTCOMMPAGES cp, PTCOMMUNITIES c, PTPAGEIDMAP m, (SELECT COUNT(*) AS NAMECOUNT, NAME, COMMUNITYID FROM PTCOMMPAGES GROUP BY COMMUNITYID, NAME) n WHERE n.NAMECOUNT=1 AND n.NAME=cp.NAME AND n.COMMUNITYID=cp.COMMUNITYID AND cp.COMMUNITYID=c.OBJECTID AND cp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=1"}, 
			new String[]{ "F", "ORCL", UPGRADE_POP_PTPAGES_FROM_PTCOMMPAGES, "INSERT INTO PTPAGES (OBJECTID, FOLDERID, OWNERID, NAME, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, TOPICPOS, PAGETYPE, PAGETEMPLATEID, INHERITPAGETEMP, NOTDELETABLE, MARKEDFORDELETE) SELECT m.NEWPAGEOBJECTID, c.FOLDERID, c.OWNERID, cp.NAME, c.ISLOCALIZED, c.LANG, {0}, {0}, 1, cp.TOPICPOS, cp.PAGETYPE, cp.PAGETEMPLATEID, 1, cp.FROMCOMMTEMP, cp.MARKEDFORDELETE FROM PTCOMMPAGES cp, PTCOMMUNITIES c, PTPAGEIDMAP m, (SELECT COUNT(*) AS NAMECOUNT, LOWER(NAME) AS LOWERNAME, COMMUNITYID FROM PTCOMMPAGES GROUP BY COMMUNITYID, LOWER(NAME)) n WHERE n.NAMECOUNT=1 AND n.LOWERNAME=LOWER(cp.NAME) AND n.COMMUNITYID=cp.COMMUNITYID AND cp.COMMUNITYID=c.OBJECTID AND cp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=1"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PTADMINFOLDEROBJECTS_FROM_PTCOMMPAGES, "INSERT INTO PTADMINFOLDEROBJECTS (OBJECTID,CLASSID,FOLDERID) SELECT m.NEWPAGEOBJECTID, 514, c.FOLDERID FROM PTCOMMPAGES cp, PTCOMMUNITIES c, PTPAGEIDMAP m WHERE cp.COMMUNITYID=c.OBJECTID AND cp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=1"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PTPAGESECURITY_FROM_PTCOMMPAGES, "INSERT INTO PTPAGESECURITY (OBJECTID,CLASSID,GROUPID,ACCESSLEVEL) SELECT DISTINCT m.NEWPAGEOBJECTID, 514, cs.GROUPID, cs.ACCESSLEVEL FROM PTPAGEIDMAP m, PTPAGES p, PTCOMMUNITIES c, PTCOMMSECURITY cs WHERE m.INCOMMUNITY=1 AND m.NEWPAGEOBJECTID=p.OBJECTID AND p.FOLDERID=c.FOLDERID AND c.OBJECTID=cs.OBJECTID AND cs.CLASSID=512"}, 
			new String[]{ "F", "MSSQL", UPGRADE_POP_PTPAGES_FROM_PTMYPAGES, "INSERT INTO PTPAGES (OBJECTID, FOLDERID, OWNERID, NAME, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, TOPICPOS, PAGETYPE, PAGETEMPLATEID, INHERITPAGETEMP, NOTDELETABLE, MARKEDFORDELETE) SELECT m.NEWPAGEOBJECTID, -mp.USERID, mp.USERID, mp.NAME, 0, \'en\', {0}, {0}, mp.USERID, m.NEWPAGEOBJECTID, mp.PAGETYPE, 0, 0, 0, 0 FROM PTMYPAGES mp, PTPAGEIDMAP m, (SELECT COUNT(*) AS NAMECOUNT, NAME, USERID FROM PTMYPAGES GROUP BY USERID, NAME) n WHERE n.NAMECOUNT=1 AND n.NAME=mp.NAME AND n.USERID=mp.USERID AND mp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=0"}, 
			new String[]{ "F", "ORCL", UPGRADE_POP_PTPAGES_FROM_PTMYPAGES, "INSERT INTO PTPAGES (OBJECTID, FOLDERID, OWNERID, NAME, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, TOPICPOS, PAGETYPE, PAGETEMPLATEID, INHERITPAGETEMP, NOTDELETABLE, MARKEDFORDELETE) SELECT m.NEWPAGEOBJECTID, -mp.USERID, mp.USERID, mp.NAME, 0, \'en\', {0}, {0}, mp.USERID, m.NEWPAGEOBJECTID, mp.PAGETYPE, 0, 0, 0, 0 FROM PTMYPAGES mp, PTPAGEIDMAP m, (SELECT COUNT(*) AS NAMECOUNT, LOWER(NAME) AS LOWERNAME, USERID FROM PTMYPAGES GROUP BY USERID, LOWER(NAME)) n WHERE n.NAMECOUNT=1 AND n.LOWERNAME=LOWER(mp.NAME) AND n.USERID=mp.USERID AND mp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=0"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_HOMEMYPAGE_TOPICPOS_TO_ZERO, "UPDATE PTPages SET TopicPos=0 WHERE TopicPos!=0 AND ObjectId IN (SELECT ObjectId FROM PTPages p, (SELECT FolderId, MIN(TopicPos) AS MinTopicPos FROM PTPages WHERE FolderId<0 GROUP BY FolderId) a WHERE p.FolderId=a.FolderId AND p.TopicPos=a.MinTopicPos)"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PTPAGEGADGETS_FROM_PTCOMMGADGETS, "INSERT INTO PTPAGEGADGETS (PAGEID, GADGETID, COLUMNID, TOPICPOS, LASTMODIFIED_T) SELECT m.NEWPAGEOBJECTID, cg.GADGETID, cg.COLUMNID, cg.TOPICPOS, cg.LASTMODIFIED_T FROM PTPAGEIDMAP m, PTCOMMGADGETS cg WHERE m.OLDPAGEID=cg.PAGEID AND m.INCOMMUNITY=1"}, 
			new String[]{ "F", "ANSI", UPGRADE_POP_PTPAGEGADGETS_FROM_PTMYPAGESGADGETS, "INSERT INTO PTPAGEGADGETS (PAGEID, GADGETID, COLUMNID, TOPICPOS, LASTMODIFIED_T) SELECT m.NEWPAGEOBJECTID, mg.GADGETID, mg.COLUMNID, mg.TOPICPOS, mg.LASTMODIFIED_T FROM PTPAGEIDMAP m, PTMYPAGESGADGETS mg WHERE m.OLDPAGEID=mg.PAGEID AND m.INCOMMUNITY=0"}, 
			new String[]{ "F", "ANSI", UPGRADE_MIGRATE_PREFS_PTCOMMPREFS, "INSERT INTO PTPREFS (USERID, GADGETID, PREFCLASSID, PREFOBJECTID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER, LASTMODIFIED_T) SELECT 0 AS USERID, GADGETID, 512 AS PREFCLASSID, COMMUNITYID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER, LASTMODIFIED_T FROM PTCOMMPREFS"}, 
			new String[]{ "F", "ANSI", UPGRADE_MIGRATE_PREFS_PTMYCOMMPREFS, "INSERT INTO PTPREFS (USERID, GADGETID, PREFCLASSID, PREFOBJECTID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER, LASTMODIFIED_T) SELECT USERID, GADGETID, 512 AS PREFCLASSID, COMMUNITYID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER, LASTMODIFIED_T FROM PTMYCOMMPREFS"}, 
			new String[]{ "F", "ANSI", UPGRADE_MIGRATE_PREFS_PTMYPAGESPREFS, "INSERT INTO PTPREFS (USERID, GADGETID, PREFCLASSID, PREFOBJECTID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER, LASTMODIFIED_T) SELECT USERID, GADGETID, 0 AS PREFCLASSID, 0 AS PREFOBJECTID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER, LASTMODIFIED_T FROM PTMYPAGESPREFS"}, 
			new String[]{ "F", "ANSI", UPGRADE_FIXUP_PAGE_TEMPLATES, "UPDATE PTPAGETEMPLATES SET DPISLOCALIZED=ISLOCALIZED, DPLANG=LANG"}, 
			new String[]{ "F", "ANSI", UPGRADE_SET_GUEST_USER_TYPE, "UPDATE PTUSERS SET USERTYPE=1 WHERE OBJECTID=2"}, 
			new String[]{ "F", "ANSI", UPGRADE_SET_GUEST_USER_REINDEX, "UPDATE PTSEARCHSTATUS SET STATUS=1 WHERE CLASSID=1 AND OBJECTID=2"}, 
			new String[]{ "F", "ANSI", UPGRADE_RENAME_PORTLET_TEMPLATES, "UPDATE PTGADGETS SET NAME = ?\tWHERE OBJECTID = ? AND NAME = ?"}, 
			new String[]{ "F", "MSSQL", UPGRADE_COMM_PAGES_DUP_NAMES, "SELECT m.NEWPAGEOBJECTID AS OBJECTID, c.FOLDERID AS FOLDERID, c.OWNERID AS OWNERID, cp.NAME AS NAME, c.ISLOCALIZED AS ISLOCALIZED, c.LANG AS LANG, 1 AS LASTMODIFIEDBY, cp.TOPICPOS AS TOPICPOS, cp.PAGETYPE AS PAGETYPE, cp.PAGETEMPLATEID AS PAGETEMPLATEID, 1 AS INHERITPAGETEMP, cp.FROMCOMMTEMP AS NOTDELETABLE, cp.MARKEDFORDELETE AS MARKEDFORDELETE FROM PTCOMMPAGES cp, PTCOMMUNITIES c, PTPAGEIDMAP m, (SELECT COUNT(*) AS NAMECOUNT, NAME, COMMUNITYID FROM PTCOMMPAGES GROUP BY COMMUNITYID, NAME) n WHERE n.NAMECOUNT>1 AND n.NAME=cp.NAME AND n.COMMUNITYID=cp.COMMUNITYID AND cp.COMMUNITYID=c.OBJECTID AND cp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=1 AND NOT(m.NEWPAGEOBJECTID IN (SELECT OBJECTID FROM PTPAGES)) ORDER BY c.FOLDERID ASC, cp.Name ASC"}, 
			new String[]{ "F", "ORCL", UPGRADE_COMM_PAGES_DUP_NAMES, "SELECT m.NEWPAGEOBJECTID AS OBJECTID, c.FOLDERID AS FOLDERID, c.OWNERID AS OWNERID, cp.NAME AS NAME, c.ISLOCALIZED AS ISLOCALIZED, c.LANG AS LANG, 1 AS LASTMODIFIEDBY, cp.TOPICPOS AS TOPICPOS, cp.PAGETYPE AS PAGETYPE, cp.PAGETEMPLATEID AS PAGETEMPLATEID, 1 AS INHERITPAGETEMP, cp.FROMCOMMTEMP AS NOTDELETABLE, cp.MARKEDFORDELETE AS MARKEDFORDELETE FROM PTCOMMPAGES cp, PTCOMMUNITIES c, PTPAGEIDMAP m, (SELECT COUNT(*) AS NAMECOUNT, LOWER(NAME) AS LOWERNAME, COMMUNITYID FROM PTCOMMPAGES GROUP BY COMMUNITYID, LOWER(NAME)) n WHERE n.NAMECOUNT>1 AND n.LOWERNAME=LOWER(cp.NAME) AND n.COMMUNITYID=cp.COMMUNITYID AND cp.COMMUNITYID=c.OBJECTID AND cp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=1 AND NOT(m.NEWPAGEOBJECTID IN (SELECT OBJECTID FROM PTPAGES)) ORDER BY c.FOLDERID ASC, LOWER(cp.Name) ASC"}, 
			new String[]{ "F", "MSSQL", UPGRADE_MY_PAGES_DUP_NAMES, "SELECT m.NEWPAGEOBJECTID AS OBJECTID, -mp.USERID AS FOLDERID, mp.USERID AS OWNERID, mp.NAME AS NAME, 0 AS ISLOCALIZED, \'en\' AS LANG, mp.USERID AS LASTMODIFIEDBY, m.NEWPAGEOBJECTID AS TOPICPOS, mp.PAGETYPE AS PAGETYPE, 0 AS PAGETEMPLATEID, 0 AS INHERITPAGETEMP, 0 AS NOTDELETABLE, 0 AS MARKEDFORDELETE FROM PTMYPAGES mp, PTPAGEIDMAP m, (SELECT COUNT(*) AS NAMECOUNT, NAME, USERID FROM PTMYPAGES GROUP BY USERID, NAME) n WHERE n.NAMECOUNT>1 AND n.NAME=mp.NAME AND n.USERID=mp.USERID AND mp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=0 AND NOT(m.NEWPAGEOBJECTID IN (SELECT OBJECTID FROM PTPAGES)) ORDER BY -mp.USERID ASC, mp.Name ASC"}, 
			new String[]{ "F", "ORCL", UPGRADE_MY_PAGES_DUP_NAMES, "SELECT m.NEWPAGEOBJECTID AS OBJECTID, -mp.USERID AS FOLDERID, mp.USERID AS OWNERID, mp.NAME AS NAME, 0 AS ISLOCALIZED, \'en\' AS LANG, mp.USERID AS LASTMODIFIEDBY, m.NEWPAGEOBJECTID AS TOPICPOS, mp.PAGETYPE AS PAGETYPE, 0 AS PAGETEMPLATEID, 0 AS INHERITPAGETEMP, 0 AS NOTDELETABLE, 0 AS MARKEDFORDELETE FROM PTMYPAGES mp, PTPAGEIDMAP m, (SELECT COUNT(*) AS NAMECOUNT, LOWER(NAME) AS LOWERNAME, USERID FROM PTMYPAGES GROUP BY USERID, LOWER(NAME)) n WHERE n.NAMECOUNT>1 AND n.LOWERNAME=LOWER(mp.NAME) AND n.USERID=mp.USERID AND mp.PAGEID=m.OLDPAGEID AND m.INCOMMUNITY=0 AND NOT(m.NEWPAGEOBJECTID IN (SELECT OBJECTID FROM PTPAGES)) ORDER BY -mp.USERID ASC, LOWER(mp.Name) ASC"}, 
			new String[]{ "F", "ANSI", UPGRADE_COMM_PAGES_SITEMAPLINKS, "SELECT sml.OBJECTID AS OBJECTID, m.NEWPAGEOBJECTID AS LINKPAGEID FROM PTSITEMAPLINKS sml, PTPAGEIDMAP m WHERE m.INCOMMUNITY=1 AND m.OLDPAGEID=sml.LINKPAGEID AND sml.LINKPAGEID<0 AND sml.LINKCLASSID=512"}, 
			new String[]{ "F", "ANSI", UPGRADE_COMM_PAGES_UPDATE_SITEMAPLINK, "UPDATE PTSITEMAPLINKS SET LINKPAGEID=? WHERE OBJECTID=?"}, 
			new String[]{ "F", "ANSI", UPGRADE_PAGES_INSERT_INTO_PTPAGES_DUP_NAMES, "INSERT INTO PTPAGES (OBJECTID, FOLDERID, OWNERID, NAME, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, TOPICPOS, PAGETYPE, PAGETEMPLATEID, INHERITPAGETEMP, NOTDELETABLE, MARKEDFORDELETE)VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)"}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_GROUPS_BY_TYPE, "SELECT OBJECTID FROM PTUSERGROUPS WHERE GROUPTYPE IN ({0})"}, 
			new String[]{ "F", "ORCL", UPGRADE_SELECT_DUP_NAMES, "SELECT LOWER({0}), {1}, COUNT(*) FROM {2} HAVING COUNT(*) > 1 GROUP BY LOWER({0}), {1}"}, 
			new String[]{ "F", "ORCL", UPGRADE_SELECT_DUP_CARD_NAMES, "SELECT LOWER(NAME), -1, COUNT(*) FROM PTCARDS HAVING COUNT(*) > 1 GROUP BY LOWER(NAME), -1"}, 
			new String[]{ "F", "ORCL", UPGRADE_SELECT_MATCHING_NAMES, "SELECT {0} FROM {2} WHERE LOWER({0}) = ? AND {1} = ?"}, 
			new String[]{ "F", "ORCL", UPGRADE_SELECT_MATCHING_CARD_NAMES, "SELECT NAME FROM PTCARDS WHERE LOWER(NAME) = ?"}, 
			new String[]{ "F", "ORCL", DB_FUNC_STRING_SORT_PREFIX, "LOWER("}, 
			new String[]{ "F", "ORCL", DB_FUNC_STRING_SORT_SUFFIX, ")"}, 
			new String[]{ "F", "DB2", DB_FUNC_STRING_SORT_PREFIX, "LOWER("}, 
			new String[]{ "F", "DB2", DB_FUNC_STRING_SORT_SUFFIX, ")"}, 
			new String[]{ "F", "MSSQL", DB_FUNC_STRING_SORT_PREFIX, " "}, 
			new String[]{ "F", "MSSQL", DB_FUNC_STRING_SORT_SUFFIX, " "}, 
			new String[]{ "F", "ORCL", DB_UPGRADE_SELECT_TABLE_EXISTS, "SELECT COUNT(*) FROM USER_TABLES WHERE TABLE_NAME = ?"}, 
			new String[]{ "F", "ORCL", UPGRADE_DROP_PACKAGE, "DROP PACKAGE {0}"}, 
			new String[]{ "F", "ORCL", UPGRADE_DROP_TRIGGER, "DROP TRIGGER {0}"}, 
			new String[]{ "F", "ANSI", UPGRADE_COPY_MYPAGESPREFS_TRUE_DUPS, "INSERT INTO PTMYPAGESPREFS_DUPS (USERID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER) SELECT USERID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER FROM PTMYPAGESPREFS GROUP BY USERID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER HAVING COUNT(*) > 1"}, 
			new String[]{ "F", "ANSI", UPGRADE_REMOVE_MYPAGESPREFS_TRUE_DUPS, "DELETE FROM PTMYPAGESPREFS WHERE EXISTS ( SELECT * FROM PTMYPAGESPREFS_DUPS MPD WHERE PTMYPAGESPREFS.USERID = MPD.USERID AND PTMYPAGESPREFS.GADGETID = MPD.GADGETID AND PTMYPAGESPREFS.PREFNAME = MPD.PREFNAME AND PTMYPAGESPREFS.PREFVALUETYPE = MPD.PREFVALUETYPE AND PTMYPAGESPREFS.PREFVALUE = MPD.PREFVALUE AND PTMYPAGESPREFS.PAGENUMBER = MPD.PAGENUMBER )"}, 
			new String[]{ "F", "ANSI", UPGRADE_RESTORE_MYPAGESPREFS_TRUE_DUPS, "INSERT INTO PTMYPAGESPREFS (USERID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER) SELECT USERID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER FROM PTMYPAGESPREFS_DUPS "}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_MYPAGESPREFS_DUPS, "SELECT USERID, GADGETID, PREFNAME, PAGENUMBER FROM PTMYPAGESPREFS GROUP BY USERID, GADGETID, PREFNAME, PAGENUMBER HAVING COUNT(*) > 1"}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_COUNT_SUBQUERY, "SELECT COUNT(*) FROM ({0}) A"}, 
			new String[]{ "F", "ANSI", UPGRADE_COPY_COMMPREFS_TRUE_DUPS, "INSERT INTO PTCOMMPREFS_DUPS (COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER) SELECT COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER FROM PTCOMMPREFS GROUP BY COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER HAVING COUNT(*) > 1"}, 
			new String[]{ "F", "ANSI", UPGRADE_REMOVE_COMMPREFS_TRUE_DUPS, "DELETE FROM PTCOMMPREFS WHERE EXISTS ( SELECT * FROM PTCOMMPREFS_DUPS CPD WHERE PTCOMMPREFS.COMMUNITYID = CPD.COMMUNITYID AND PTCOMMPREFS.GADGETID = CPD.GADGETID AND PTCOMMPREFS.PREFNAME = CPD.PREFNAME AND PTCOMMPREFS.PREFVALUETYPE = CPD.PREFVALUETYPE AND PTCOMMPREFS.PREFVALUE = CPD.PREFVALUE AND PTCOMMPREFS.PAGENUMBER = CPD.PAGENUMBER )"}, 
			new String[]{ "F", "ANSI", UPGRADE_RESTORE_COMMPREFS_TRUE_DUPS, "INSERT INTO PTCOMMPREFS (COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER) SELECT COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER FROM PTCOMMPREFS_DUPS "}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_COMMPREFS_DUPS, "SELECT COMMUNITYID, GADGETID, PREFNAME, PAGENUMBER FROM PTCOMMPREFS GROUP BY COMMUNITYID, GADGETID, PREFNAME, PAGENUMBER HAVING COUNT(*) > 1"}, 
			new String[]{ "F", "ANSI", UPGRADE_COPY_MYCOMMPREFS_TRUE_DUPS, "INSERT INTO PTMYCOMMPREFS_DUPS (USERID, COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER) SELECT USERID, COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER FROM PTMYCOMMPREFS GROUP BY USERID, COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER HAVING COUNT(*) > 1"}, 
			new String[]{ "F", "ANSI", UPGRADE_REMOVE_MYCOMMPREFS_TRUE_DUPS, "DELETE FROM PTMYCOMMPREFS WHERE EXISTS ( SELECT * FROM PTMYCOMMPREFS_DUPS MCPD WHERE PTMYCOMMPREFS.USERID = MCPD.USERID AND PTMYCOMMPREFS.COMMUNITYID = MCPD.COMMUNITYID AND PTMYCOMMPREFS.GADGETID = MCPD.GADGETID AND PTMYCOMMPREFS.PREFNAME = MCPD.PREFNAME AND PTMYCOMMPREFS.PREFVALUETYPE = MCPD.PREFVALUETYPE AND PTMYCOMMPREFS.PREFVALUE = MCPD.PREFVALUE AND PTMYCOMMPREFS.PAGENUMBER = MCPD.PAGENUMBER )"}, 
			new String[]{ "F", "ANSI", UPGRADE_RESTORE_MYCOMMPREFS_TRUE_DUPS, "INSERT INTO PTMYCOMMPREFS (USERID, COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER) SELECT USERID, COMMUNITYID, GADGETID, PREFNAME, PREFVALUETYPE, PREFVALUE, PAGENUMBER FROM PTMYCOMMPREFS_DUPS "}, 
			new String[]{ "F", "ANSI", UPGRADE_SELECT_MYCOMMPREFS_DUPS, "SELECT USERID, COMMUNITYID, GADGETID, PREFNAME, PAGENUMBER FROM PTMYCOMMPREFS GROUP BY USERID, COMMUNITYID, GADGETID, PREFNAME, PAGENUMBER HAVING COUNT(*) > 1"}, 
			new String[]{ "F", "ORCL", UPGRADE_SELECT_EXISTING_TABLES, " "}, 
			new String[]{ "F", "MSSQL", UPGRADE_SELECT_EXISTING_TABLES, "SELECT NAME FROM SYSOBJECTS WHERE XTYPE = \'U\'"}, 
			new String[]{ "F", "ORCL", UPGRADE_CHANGE_TABLE_NAME, " "}, 
			new String[]{ "F", "MSSQL", UPGRADE_CHANGE_TABLE_NAME, "sp_rename \'{0}\', \'{1}\', \'OBJECT\'"}, 
			new String[]{ "F", "ANSI", UPGRADE_SCHEDULE_JOB_FOR_OP, "UPDATE PTJOBS SET NEXTRUNTIME = {0} WHERE OBJECTID = ? AND NOT EXISTS (SELECT * FROM PTJOBLISTS JL, PTJOBS J WHERE JL.JOBID = J.OBJECTID AND J.NEXTRUNTIME IS NOT NULL AND JL.OPCLASSID = ? AND JL.OPOBJECTID = ? AND JL.JOBID != ?)"}, 
			new String[]{ "F", "MSSQL", UPGRADE_SET_COL_NOT_NULL, "UPDATE {0} SET {1} = {2} WHERE {1} IS NULL"}, 
			new String[]{ "F", "ORCL", UPGRADE_SET_COL_NOT_NULL, "UPDATE {0} SET {1} = {2} WHERE {1} IS NULL AND ROWNUM < 1000"}, 
			new String[]{ "F", "ORCL", UPGRADE_DROP_PRIMARY_KEY, "ALTER TABLE {0} DROP PRIMARY KEY"}, 
			new String[]{ "F", "ANSI", UPGRADE_DELETE_OBJECTLOCKS, "DELETE FROM PTOBJECTLOCKS"}
		}
																						;
		
		/// <summary>
		/// Created when the type initialises. Its only state is the helper, which every static
		/// GetQuery overload reads and sets through this one instance.
		/// </summary>
		private static AdminPkgSQL instance = new AdminPkgSQL();
		
		/// <summary>
		/// Null until the first GetQuery call of any overload builds it. After that it is never
		/// replaced, so it keeps the database service obtained on that first call.
		/// </summary>
		private OpenQueryHelper helper;
		
		/// <summary>
		/// Does no setup; an instance created here has a null helper, and the static overloads
		/// never use it.
		/// </summary>
		public AdminPkgSQL()
		{
		}
		
		/// <summary>
		/// Returns the text stored for id. The lock on typeof(AdminPkgSQL) is shared with the other
		/// two overloads, so concurrent first calls build only one helper, and every lookup is
		/// serialised as well. What happens for an unknown id is decided by
		/// OpenQueryHelper.GetQuery.
		/// </summary>
		public static String GetQuery(String id)
		{
			lock (typeof(AdminPkgSQL))
				{
				if (instance.helper == null)
					{
					// Reads the database service from InternalSession at this point, so the first
					// query request must come after that service is available. The string argument
					// is the package name handed to the helper along with the table.
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.admin");
					// The field is assigned before Init runs, so if Init throws, later calls find
					// a non-null helper and go straight to GetQuery without repeating Init.
					instance.helper.Init();
				}
				
				return instance.helper.GetQuery(id);
			}
		}
		
		/// <summary>
		/// Uses the same lazy setup as the single-argument overload. bOmitHeader is passed through
		/// unchanged, and OpenQueryHelper decides its effect.
		/// </summary>
		public static String GetQuery(String id, bool bOmitHeader)
		{
			lock (typeof(AdminPkgSQL))
				{
				if (instance.helper == null)
					{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.admin");
					instance.helper.Init();
				}
				
				return instance.helper.GetQuery(id, bOmitHeader);
			}
		}
		
		/// <summary>
		/// Fetches the text for id as the single-argument overload does, then hands it with
		/// formattingArgs to Global.ReplaceTokens for its {n} tokens; this is the overload for
		/// templates such as UPGRADE_DROP_TABLE. Token replacement also runs while the lock is
		/// held.
		/// </summary>
		public static String GetQuery(String id, System.Object[] formattingArgs)
		{
			String query;
			lock (typeof(AdminPkgSQL))
				{
				if (instance.helper == null)
					{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.admin");
					instance.helper.Init();
				}
				
				query = instance.helper.GetQuery(id);
				return Global.ReplaceTokens(query, formattingArgs);
			}
		}
		
		/// <summary>
		/// Returns the static table itself rather than a copy, for registration through IPkgSQL; it
		/// neither creates nor uses the helper.
		/// </summary>
		public virtual String[][] RegisterQueries()
		{
			return dbQueries;
		}
	}
}
