/*
 * Holds the SQL text for user, group, membership, account-lock, signature, community and
 * auth-source work, each statement stored under a string key and fetched by that key. The static
 * GetQuery methods build one shared OpenQueryHelper from the statement table on first use, under a
 * lock on the type, and then look statements up through it. The two-argument overload also hands
 * the text and its arguments to Global.ReplaceTokens, which the entries carrying {0}-style tokens
 * rely on. RegisterQueries returns the same table through IPkgSQL. Several statements are steps of
 * larger operations, such as syncing dynamic membership through a scratch table.
 */
using System;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.users
{
	/// <summary>
	/// A single static instance backs the static lookups; the public constructor also lets other
	/// code create instances, for example to call RegisterQueries through the IPkgSQL interface.
	/// </summary>
	public class UsersPkgSQL: IPkgSQL
	{
		/// <summary>
		/// Each constant's string value, not its name, is the third element of a row in dbQueries.
		/// This entry's text is a bare call to PTPADDGROUPLINK with four positional parameters, not
		/// a SELECT or DML statement. DELETE_CHILD_GROUP_STORED_PROC has the same shape for
		/// PTPDELGROUPLINK.
		/// </summary>
		public const string ADD_CHILD_GROUP_STORED_PROC = "ADD_CHILD_GROUP_STORED_PROC";
		public const string ADD_FOLDER_SHORTCUT = "ADD_FOLDER_SHORTCUT";
		/// <summary>
		/// Returns every community except the one whose id is bound. It does no security join and
		/// reports a fixed access level of 15 for every row, unlike COMMUNITY_MANAGER_QUERY.
		/// </summary>
		public const string ADMIN_COMMUNITY_MANAGER_QUERY = "ADMIN_COMMUNITY_MANAGER_QUERY";
		/// <summary>
		/// Deletes lock rows for users of one auth source (first parameter) whose lock description
		/// equals the second parameter. COUNT_AGENT_DISABLED_USERS counts exactly this set of rows
		/// with the same two parameters.
		/// </summary>
		public const string BULK_REENABLE_AGENT_DISABLED_USERS = "BULK_REENABLE_AGENT_DISABLED_USERS";
		/// <summary>
		/// Sets EveryoneGroupID to -1 on every auth source that currently points at the bound group
		/// id, so no source keeps referring to that group.
		/// </summary>
		public const string CLEAR_EVERYONE_GROUP = "CLEAR_EVERYONE_GROUP";
		public const string CLEAR_USER_INFO_MAP = "CLEAR_USER_INFO_MAP";
		/// <summary>
		/// The four signature-clearing entries differ only in scope. This one covers one group. The
		/// _FOR_AUTHSOURCE form covers all groups of a source. The _FOR_GROUP form covers the
		/// direct parents in PTGROUPLINKS of a child group. The _FOR_USER form covers every group
		/// the user appears in through PTVGROUPMEMBERSHIP.
		/// </summary>
		public const string CLEAR_USERGROUP_SIGNATURE = "CLEAR_USERGROUP_SIGNATURE";
		public const string CLEAR_USERGROUP_SIGNATURE_FOR_AUTHSOURCE = "CLEAR_USERGROUP_SIGNATURE_FOR_AUTHSOURCE";
		public const string CLEAR_USERGROUP_SIGNATURE_FOR_GROUP = "CLEAR_USERGROUP_SIGNATURE_FOR_GROUP";
		public const string CLEAR_USERGROUP_SIGNATURE_FOR_USER = "CLEAR_USERGROUP_SIGNATURE_FOR_USER";
		/// <summary>
		/// The target group id goes in through the {0} token and the source group through the
		/// single ?. For example, token 42 with parameter 7 inserts one PTACTIVITYSECURITY row for
		/// group 42 for each activity row of group 7.
		/// </summary>
		public const string CLONE_GROUP_ACTIVITY_RIGHTS = "CLONE_GROUP_ACTIVITY_RIGHTS";
		/// <summary>
		/// Takes three parameters: the community id to exclude, then a user for gm1, then a user
		/// for gm2. gm1's groups must hold access level 7 or more, and that level is the one
		/// reported. gm2's groups only need some security row on the community. DISTINCT includes
		/// the access level, so a community can come back more than once when several group rows
		/// give different levels.
		/// </summary>
		public const string COMMUNITY_MANAGER_QUERY = "COMMUNITY_MANAGER_QUERY";
		/// <summary>
		/// Copies every link of the group bound to ? into the group given by the {0} token, keeping
		/// the ISDYNAMIC and ISSTATIC flags. The join with PTUSERS drops links whose user row no
		/// longer exists.
		/// </summary>
		public const string COPY_GROUP_USERS = "COPY_GROUP_USERS";
		/// <summary>
		/// Counts the rows that BULK_REENABLE_AGENT_DISABLED_USERS would delete for the same auth
		/// source and description.
		/// </summary>
		public const string COUNT_AGENT_DISABLED_USERS = "COUNT_AGENT_DISABLED_USERS";
		public const string DELETE_CHILD_GROUP_STORED_PROC = "DELETE_CHILD_GROUP_STORED_PROC";
		/// <summary>
		/// Removes all scratch rows for one group. It must run after the scratch-based membership
		/// statements, because an empty scratch set makes
		/// REMOVE_DYNAMIC_USERS_FROM_GROUP_NOT_IN_TEMP_LINKS clear the dynamic flag for every
		/// member.
		/// </summary>
		public const string DELETE_DYNAMIC_GROUP_TEMP_LINKS = "DELETE_DYNAMIC_GROUP_TEMP_LINKS";
		/// <summary>
		/// Removes locks whose LockCanExpire equals the first parameter and whose LockCreated is
		/// older than the second. Rows with a NULL LockCreated are never removed here.
		/// </summary>
		public const string DELETE_EXPIRED_ACCOUNT_LOCKS = "DELETE_EXPIRED_ACCOUNT_LOCKS";
		public const string DELETE_FOLDER_ADMIN_FOLDER_SHORTCUTS = "DELETE_FOLDER_ADMIN_FOLDER_SHORTCUTS";
		/// <summary>
		/// The same group id has to be bound to both parameters to drop every link where the group
		/// is either child or parent.
		/// </summary>
		public const string DELETE_GROUP_LINKS = "DELETE_GROUP_LINKS";
		/// <summary>
		/// Removes lock rows whose user no longer exists in PTUsers. It takes no parameters.
		/// </summary>
		public const string DELETE_NONEXISTANT_LOCKED_USERS = "DELETE_NONEXISTANT_LOCKED_USERS";
		public const string DELETE_USER_ADMIN_FOLDER_SHORTCUTS = "DELETE_USER_ADMIN_FOLDER_SHORTCUTS";
		public const string DELETE_USER_SIGNATURE = "DELETE_USER_SIGNATURE";
		public const string GET_GROUPNAME_FROM_GROUPID = "GET_GROUPNAME_FROM_GROUPID";
		public const string GET_USERNAME_FROM_USERID = "GET_USERNAME_FROM_USERID";
		/// <summary>
		/// Inserts a CHILDID/PARENTID pair into PTGROUPSINGROUPS. Readers of that table keep such a
		/// self pair out: SELECT_FLATTENED_PARENT_GROUPS_FOR_GROUP filters ChildID &lt;&gt;
		/// ParentID, and the inherited-rights queries pass the group id again for PARENTID &lt;&gt;
		/// ?.
		/// </summary>
		public const string INSERT_GROUP_SELF_LINK = "INSERT_GROUP_SELF_LINK";
		/// <summary>
		/// Binds GroupID before UserID, whereas the UPDATE_USER_*_MEMBERSHIP_ATTRIBUTE statements
		/// bind USERID before GROUPID. Parameter order differs between these related entries.
		/// </summary>
		public const string INSERT_USER_INTO_GROUP = "INSERT_USER_INTO_GROUP";
		/// <summary>
		/// Three rows share this key and differ only in the dialect tag. The DB2 text wraps the
		/// first parameter in CAST(? AS INTEGER). All three parameters take the same group id.
		/// Scratch users who have no link yet are added with ISDYNAMIC 1 and ISSTATIC 0, so
		/// existing links are left to UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE_IN_TEMP_LINKS.
		/// </summary>
		public const string INSERT_USER_INTO_GROUP_IN_TEMP_LINKS = "INSERT_USER_INTO_GROUP_IN_TEMP_LINKS";
		public const string INSERT_USER_SIGNATURE = "INSERT_USER_SIGNATURE";
		public const string INSERT_USERGROUP_PROPERTY_MAPPING = "INSERT_USERGROUP_PROPERTY_MAPPING";
		/// <summary>
		/// Takes four parameters: child and parent groups for PTGROUPSINGROUPS, then a value that
		/// the text negates (PROPID=-?) and a group for PTUSERGROUPPROPMAP. UNION removes duplicate
		/// rows, so equal counts give a single row. Counts of 0 and 0 give one row of 0, while 1
		/// and 0 give two rows, so every row must be read.
		/// </summary>
		public const string IS_GROUP_IN_GROUP_HIERARCHICAL = "IS_GROUP_IN_GROUP_HIERARCHICAL";
		/// <summary>
		/// Checks membership through PTVGROUPMEMBERSHIP, not PTUSERLINKS, so it is answered from
		/// that view rather than from direct links alone.
		/// </summary>
		public const string IS_USER_IN_GROUP_HIERARCHICAL = "IS_USER_IN_GROUP_HIERARCHICAL";
		/// <summary>
		/// Inserts a lock row with the user, a description, a creation time and the expiry flag.
		/// That flag and time are what DELETE_EXPIRED_ACCOUNT_LOCKS later compares against.
		/// </summary>
		public const string LOCK_USER_ACCOUNT = "LOCK_USER_ACCOUNT";
		public const string LOOKUP_LOCKED_STATUS_BY_ID = "LOOKUP_LOCKED_STATUS_BY_ID";
		/// <summary>
		/// Finds users holding the given numeric username while skipping rows with the given login
		/// name. An empty result means no other account has that number.
		/// </summary>
		public const string LOOKUP_OBJECTID_BY_NUM_USERNAME = "LOOKUP_OBJECTID_BY_NUM_USERNAME";
		/// <summary>
		/// Reads the bound object's mapped property values with no security filter and also returns
		/// value type, property id and multivalued flag. USER_INFO_QUERY returns fewer columns and
		/// applies group security.
		/// </summary>
		public const string OWN_USER_INFO_QUERY = "OWN_USER_INFO_QUERY";
		/// <summary>
		/// The {0} token supplies the column list to select, so the statement cannot run until the
		/// token is replaced. The single ? is the group id.
		/// </summary>
		public const string QUERY_ACTIVITY_RIGHTS_FOR_GROUP = "QUERY_ACTIVITY_RIGHTS_FOR_GROUP";
		public const string QUERY_ADMIN_FOLDER_SHORTCUTS = "QUERY_ADMIN_FOLDER_SHORTCUTS";
		/// <summary>
		/// Takes the same group id twice. The first matches CHILDID, and the second excludes the
		/// group's own row, so only rights held by ancestor groups are returned.
		/// QUERY_INHERITED_ACTIVITY_RIGHTS_FOR_GROUP is the same with a {0} column list.
		/// </summary>
		public const string QUERY_ALL_INHERITED_ACTIVITY_RIGHTS_FOR_GROUP = "QUERY_ALL_INHERITED_ACTIVITY_RIGHTS_FOR_GROUP";
		/// <summary>
		/// Lists locked accounts joined to their users, newest lock first, and leaves out users
		/// whose FolderID is 3. QUERY_SOME_LOCKED_ACCOUNTS adds a filter on the description.
		/// </summary>
		public const string QUERY_ALL_LOCKED_ACCOUNTS = "QUERY_ALL_LOCKED_ACCOUNTS";
		public const string QUERY_COUNT_OF_USERS_IN_GROUP = "QUERY_COUNT_OF_USERS_IN_GROUP";
		/// <summary>
		/// The {0} token names the column, ISDYNAMIC or ISSTATIC going by the table's columns, and
		/// the second ? is the value it must equal.
		/// </summary>
		public const string QUERY_COUNT_OF_USERS_IN_GROUP_WITH_TYPE = "QUERY_COUNT_OF_USERS_IN_GROUP_WITH_TYPE";
		/// <summary>
		/// Counts a link only when at least one flag is 1. Links with both flags 0 are left for
		/// REMOVE_ALL_USERS_FROM_GROUP to delete and are not reported as memberships.
		/// </summary>
		public const string QUERY_DIRECT_USERGROUPS = "QUERY_DIRECT_USERGROUPS";
		/// <summary>
		/// Both flags are bound, so one statement can select dynamic-only, static-only or both-flag
		/// links.
		/// </summary>
		public const string QUERY_DYNAMIC_USERGROUPS = "QUERY_DYNAMIC_USERGROUPS";
		/// <summary>
		/// Matches users on the two stored name checksums. Since checksums can collide, a hit is a
		/// candidate that still needs a name comparison.
		/// </summary>
		public const string QUERY_DUPLICATE_USERS = "QUERY_DUPLICATE_USERS";
		/// <summary>
		/// Uses the flattened PTVGROUPMEMBERSHIP view, so it also returns groups reached through
		/// nesting, which QUERY_DIRECT_USERGROUPS does not.
		/// </summary>
		public const string QUERY_FLATTENED_USERGROUPS = "QUERY_FLATTENED_USERGROUPS";
		public const string QUERY_GROUPS_DEPENDENT_ON_PROPERTY = "QUERY_GROUPS_DEPENDENT_ON_PROPERTY";
		public const string QUERY_INHERITED_ACTIVITY_RIGHTS_FOR_GROUP = "QUERY_INHERITED_ACTIVITY_RIGHTS_FOR_GROUP";
		public const string QUERY_SOME_LOCKED_ACCOUNTS = "QUERY_SOME_LOCKED_ACCOUNTS";
		public const string QUERY_USER_SIGNATURE = "QUERY_USER_SIGNATURE";
		/// <summary>
		/// Deletes only links whose flags are both 0. Emptying a group therefore needs
		/// REMOVE_DYNAMIC_USERS_FROM_GROUP and REMOVE_STATIC_USERS_FROM_GROUP first, or the rows
		/// survive.
		/// </summary>
		public const string REMOVE_ALL_USERS_FROM_GROUP = "REMOVE_ALL_USERS_FROM_GROUP";
		public const string REMOVE_ALL_USERGROUP_TO_PROP_ENTRIES = "REMOVE_ALL_USERGROUP_TO_PROP_ENTRIES";
		public const string REMOVE_DYNAMIC_USERS_FROM_GROUP = "REMOVE_DYNAMIC_USERS_FROM_GROUP";
		/// <summary>
		/// The stored key is "REMOVE_DYNAMIC_USERS_FROM_GROUP_NOTIN_TEMP_LINKS", not the constant's
		/// name. The group id is bound twice, and ISDYNAMIC is cleared for members absent from the
		/// group's scratch rows. Static flags are untouched.
		/// </summary>
		public const string REMOVE_DYNAMIC_USERS_FROM_GROUP_NOT_IN_TEMP_LINKS = "REMOVE_DYNAMIC_USERS_FROM_GROUP_NOTIN_TEMP_LINKS";
		public const string REMOVE_STATIC_USERS_FROM_GROUP = "REMOVE_STATIC_USERS_FROM_GROUP";
		public const string REMOVE_FOLDER_SHORTCUT = "REMOVE_FOLDER_SHORTCUT";
		/// <summary>
		/// Deletes every link for the user in any group, whatever the flags, unlike the flag-based
		/// group removals.
		/// </summary>
		public const string REMOVE_USER_FROM_ALL_GROUPS = "REMOVE_USER_FROM_ALL_GROUPS";
		public const string REMOVE_USER_FROM_GROUP = "REMOVE_USER_FROM_GROUP";
		/// <summary>
		/// Reads id and provider for every auth source. The _DURING_UPGRADE variant adds the prefix
		/// string and folder id.
		/// </summary>
		public const string SELECT_AUTHSOURCES = "SELECT_AUTHSOURCES";
		public const string SELECT_AUTHSOURCES_DURING_UPGRADE = "SELECT_AUTHSOURCES_DURING_UPGRADE";
		/// <summary>
		/// Lists direct children from PTGROUPLINKS, sorted on LOWER(Name) so the order ignores
		/// letter case.
		/// </summary>
		public const string SELECT_DIRECT_CHILD_GROUPS = "SELECT_DIRECT_CHILD_GROUPS";
		public const string SELECT_DIRECT_CHILD_GROUPS_COUNT = "SELECT_DIRECT_CHILD_GROUPS_COUNT";
		public const string SELECT_DIRECT_PARENT_GROUPS_FOR_GROUP = "SELECT_DIRECT_PARENT_GROUPS_FOR_GROUP";
		/// <summary>
		/// Reads PTGROUPSINGROUPS, so ancestors at any depth are returned, minus the group's own
		/// self row.
		/// </summary>
		public const string SELECT_FLATTENED_PARENT_GROUPS_FOR_GROUP = "SELECT_FLATTENED_PARENT_GROUPS_FOR_GROUP";
		public const string SELECT_FLATTENED_USERS_FOR_GROUP = "SELECT_FLATTENED_USERS_FOR_GROUP";
		/// <summary>
		/// Returns users whose link has either flag set. The _WITH_TYPE variant instead tests one
		/// column named by {0} against the bound value.
		/// </summary>
		public const string SELECT_GROUP_MEMBERS = "SELECT_GROUP_MEMBERS";
		public const string SELECT_GROUP_MEMBERS_WITH_TYPE = "SELECT_GROUP_MEMBERS_WITH_TYPE";
		public const string UNLOCK_USER_ACCOUNT = "UNLOCK_USER_ACCOUNT";
		/// <summary>
		/// Stamps LastModified on every auth source sharing the given AuthPartner.
		/// </summary>
		public const string UPDATE_AUTHPARTNERS = "UPDATE_AUTHPARTNERS";
		/// <summary>
		/// Has no ? placeholders: last-modified, web service id and object id all arrive as {0},
		/// {1} and {2}, so it only works through the formatting overload. IMAGEUUID and PROVIDER
		/// are set to the fixed brace-wrapped literal in the text.
		/// </summary>
		public const string UPDATE_AUTHSOURCES = "UPDATE_AUTHSOURCES";
		/// <summary>
		/// Stamps every group the user appears in through PTVGROUPMEMBERSHIP. The first two
		/// parameters are the time and modifier, the third is the user.
		/// </summary>
		public const string UPDATE_LAST_MODIFIED_ALL_USERGROUPS_FOR_USER = "UPDATE_LAST_MODIFIED_ALL_USERGROUPS_FOR_USER";
		public const string UPDATE_LAST_MODIFIED_FOR_WEB_SERVICE = "UPDATE_LAST_MODIFIED_FOR_WEB_SERVICE";
		public const string UPDATE_LAST_MODIFIED_USER = "UPDATE_LAST_MODIFIED_USER";
		public const string UPDATE_LAST_MODIFIED_USERGROUP = "UPDATE_LAST_MODIFIED_USERGROUP";
		public const string UPDATE_NUMERIC_PASSWORD = "UPDATE_NUMERIC_PASSWORD";
		/// <summary>
		/// Sets the numeric username and numeric password together. UPDATE_NUMERIC_PASSWORD changes
		/// only the password.
		/// </summary>
		public const string UPDATE_NUMERIC_USERNAME = "UPDATE_NUMERIC_USERNAME";
		public const string UPDATE_PASSWORD = "UPDATE_PASSWORD";
		public const string UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE = "UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE";
		public const string UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE_IN_TEMP_LINKS = "UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE_IN_TEMP_LINKS";
		public const string UPDATE_USER_SIGNATURE = "UPDATE_USER_SIGNATURE";
		public const string UPDATE_USER_STATIC_MEMBERSHIP_ATTRIBUTE = "UPDATE_USER_STATIC_MEMBERSHIP_ATTRIBUTE";
		public const string UPDATE_USERGROUP_PROPMAP_ENTRIES = "UPDATE_USERGROUP_PROPMAP_ENTRIES";
		public const string UPDATE_USERGROUP_PROPMAP_ENTRY = "UPDATE_USERGROUP_PROPMAP_ENTRY";
		/// <summary>
		/// Adds a property-to-attribute mapping. CLEAR_USER_INFO_MAP deletes every mapping at once,
		/// and USER_INFO_MAP_QUERY reads them all.
		/// </summary>
		public const string USER_INFO_MAP_INSERT = "USER_INFO_MAP_INSERT";
		public const string USER_INFO_MAP_QUERY = "USER_INFO_MAP_QUERY";
		/// <summary>
		/// The first parameter is the viewing user and the second is the object whose values are
		/// read. Only properties with a PTObjectSecurity row where CLASSID is 36 and ACCESSLEVEL is
		/// above 1 for one of the viewer's groups are included, and VALUETYPE 9 is left out.
		/// </summary>
		public const string USER_INFO_QUERY = "USER_INFO_QUERY";
		/// <summary>
		/// Reads the user's names with no access check. USER_NAME_QUERY returns the row only when
		/// the second user belongs to a group with an admin-folder security row on the target
		/// user's folder.
		/// </summary>
		public const string USER_NAME_ADMIN_QUERY = "USER_NAME_ADMIN_QUERY";
		public const string USER_NAME_QUERY = "USER_NAME_QUERY";
		/// <summary>
		/// VIEWEE and VIEWER split COMMUNITY_MANAGER_QUERY into its two halves. VIEWEE needs any
		/// security row and reports level 15. VIEWER needs level 7 or more and reports the real
		/// level.
		/// </summary>
		public const string VIEWEE_ADMIN_COMMUNITY_MANAGER_QUERY = "VIEWEE_ADMIN_COMMUNITY_MANAGER_QUERY";
		public const string VIEWER_ADMIN_COMMUNITY_MANAGER_QUERY = "VIEWER_ADMIN_COMMUNITY_MANAGER_QUERY";
		/// <summary>
		/// Returns the auth sources that use the web service. An empty result means none do; the
		/// _PROFILE_SOURCE entry checks profile sources the same way.
		/// </summary>
		public const string WEB_SERVICE_IS_USED_AUTH_SOURCE = "WEB_SERVICE_IS_USED_AUTH_SOURCE";
		public const string WEB_SERVICE_IS_USED_PROFILE_SOURCE = "WEB_SERVICE_IS_USED_PROFILE_SOURCE";
		
		/// <summary>
		/// Each row holds four strings. The first is "T" on every SELECT and "F" on every write or
		/// procedure call. Next come a dialect tag ("ANSI", "MSSQL", "ORCL" or "DB2"), the key, and
		/// the text with ? positional parameters and, in some rows, {n} tokens.
		/// </summary>
		private static readonly string[][] dbQueries = new System.String[][]{
			new string[]{
				"F",
				"ANSI",
				ADD_CHILD_GROUP_STORED_PROC,
				@"PTPADDGROUPLINK (?, ?, ?, ?)"},
			new string[]{
				"F",
				"ANSI",
				ADD_FOLDER_SHORTCUT,
				"INSERT INTO PTADMINFOLDERSHORTCUTS(USERID, FOLDERID) VALUES(?, ?)"},
			new string[]{
				"T",
				"ANSI",
				ADMIN_COMMUNITY_MANAGER_QUERY,
				"select distinct c.name, c.description, c.objectid, c.islocalized, 15 accesslevel " +
				"from ptcommunities c " +
				"where c.objectid != ? " +
				"order by c.name"},
			new string[]{
				"F",
				"ANSI",
				BULK_REENABLE_AGENT_DISABLED_USERS,
				"DELETE from PTLOCKEDACCOUNTS " +
				"\tWHERE PTLOCKEDACCOUNTS.USERID IN " +
				"\t\t(SELECT PTLOCKEDACCOUNTS.USERID from " +
				"\t\t\t(PTLOCKEDACCOUNTS JOIN PTUSERS ON PTLOCKEDACCOUNTS.USERID=PTUSERS.OBJECTID) " +
				"\t\tWHERE PTUSERS.AUTHSOURCEID=? AND PTLOCKEDACCOUNTS.DESCRIPTION=?)"},
			new string[]{
				"F",
				"ANSI",
				CLEAR_EVERYONE_GROUP,
				"UPDATE PTAuthSources SET EveryoneGroupID = -1 WHERE EveryoneGroupID = ?"},
			new string[]{
				"F",
				"ANSI",
				CLEAR_USER_INFO_MAP,
				"DELETE FROM PTUserInfoMap"},
			new string[]{
				"F",
				"ANSI",
				CLEAR_USERGROUP_SIGNATURE,
				"DELETE FROM PTUSERGROUPSIGNATURES WHERE GROUPID = ?"},
			new string[]{
				"F",
				"ANSI",
				CLEAR_USERGROUP_SIGNATURE_FOR_AUTHSOURCE,
				"DELETE FROM PTUSERGROUPSIGNATURES WHERE GROUPID IN (  " +
				"\tSELECT OBJECTID " +
				"\tFROM PTUSERGROUPS " +
				"\tWHERE AUTHSOURCEID = ? )"},
			new string[]{
				"F",
				"ANSI",
				CLEAR_USERGROUP_SIGNATURE_FOR_GROUP,
				"DELETE FROM PTUSERGROUPSIGNATURES WHERE GROUPID IN (  " +
				"\tSELECT PARENTID AS GROUPID " +
				"\tFROM PTGROUPLINKS " +
				"\tWHERE CHILDID = ? )"},
			new string[]{
				"F",
				"ANSI",
				CLEAR_USERGROUP_SIGNATURE_FOR_USER,
				"DELETE FROM PTUSERGROUPSIGNATURES WHERE GROUPID IN (  " +
				"\tSELECT GROUPID " +
				"\tFROM PTVGROUPMEMBERSHIP " +
				"\tWHERE USERID = ? )"},
			new string[]{
				"F",
				"ANSI",
				CLONE_GROUP_ACTIVITY_RIGHTS,
				"INSERT INTO PTACTIVITYSECURITY(GroupID, ActivityID) " +
				" SELECT {0} AS GroupID, a.ActivityID FROM PTACTIVITYSECURITY a WHERE a.GroupID=?"},
			new string[]{
				"T",
				"ANSI",
				COMMUNITY_MANAGER_QUERY,
				"select distinct c.name, c.description, c.objectid, c.islocalized, cs1.accesslevel " +
				"from ptcommunities c, " +
				"ptcommsecurity cs1, " +
				"ptvgroupmembership gm1, " +
				"ptcommsecurity cs2, " +
				"ptvgroupmembership gm2 " +
				"where c.objectid != ? " +
				"and c.objectid = cs1.objectid " +
				"and gm1.userid = ? " +
				"and gm1.groupid = cs1.groupid " +
				"and cs1.accesslevel >= 7 " +
				"and c.objectid = cs2.objectid " +
				"and gm2.userid = ? " +
				"and gm2.groupid = cs2.groupid " +
				"order by c.name"},
			new string[]{
				"F",
				"ANSI",
				COPY_GROUP_USERS,
				"INSERT INTO PTUSERLINKS(UserID,GroupID, ISDYNAMIC, ISSTATIC) " +
				"\tSELECT a.UserID, {0} AS GroupID, ISDYNAMIC, ISSTATIC " +
				"\tFROM PTUSERLINKS a, PTUSERS b " +
				"\tWHERE a.UserID=b.ObjectID AND GroupID=?"},
			new string[]{
				"T",
				"ANSI",
				COUNT_AGENT_DISABLED_USERS,
				"SELECT COUNT(PTLOCKEDACCOUNTS.USERID) AS N from " +
				"\t\t\t(PTLOCKEDACCOUNTS JOIN PTUSERS ON PTLOCKEDACCOUNTS.USERID=PTUSERS.OBJECTID) " +
				"\t\t WHERE PTUSERS.AUTHSOURCEID=? AND PTLOCKEDACCOUNTS.DESCRIPTION = ?"},
			new string[]{
				"F",
				"ANSI",
				DELETE_CHILD_GROUP_STORED_PROC,
				"PTPDELGROUPLINK(?,?,?,?)"},
			new string[]{
				"F",
				"ANSI",
				DELETE_DYNAMIC_GROUP_TEMP_LINKS,
				"DELETE " +
				"\tFROM PTDGROUPLINKSCRATCH " +
				"\tWHERE groupid = ?"},
			new string[]{
				"F",
				"ANSI",
				DELETE_EXPIRED_ACCOUNT_LOCKS,
				"DELETE FROM PTLockedAccounts WHERE LockCanExpire=? AND LockCreated < ? AND LockCreated IS NOT NULL"},
			new string[]{
				"F",
				"ANSI",
				DELETE_FOLDER_ADMIN_FOLDER_SHORTCUTS,
				"DELETE FROM PTADMINFOLDERSHORTCUTS WHERE FOLDERID = ?"},
			new string[]{
				"F",
				"ANSI",
				DELETE_GROUP_LINKS,
				"DELETE FROM PTGROUPLINKS WHERE CHILDID = ? OR PARENTID = ?"},
			new string[]{
				"F",
				"ANSI",
				DELETE_NONEXISTANT_LOCKED_USERS,
				"DELETE FROM PTLockedAccounts WHERE NOT EXISTS( " +
				"\tSELECT * FROM PTUsers u where PTLockedAccounts.userid = u.objectid )"},
			new string[]{
				"F",
				"ANSI",
				DELETE_USER_ADMIN_FOLDER_SHORTCUTS,
				"DELETE FROM PTADMINFOLDERSHORTCUTS WHERE USERID = ?"},
			new string[]{
				"F",
				"ANSI",
				DELETE_USER_SIGNATURE,
				"DELETE FROM PTUserSignatures WHERE profilesourceid = ? AND userid = ?"},
			new string[]{
				"T",
				"ANSI",
				GET_GROUPNAME_FROM_GROUPID,
				"SELECT Name FROM PTUserGroups WHERE ObjectID = ?"},
			new string[]{
				"T",
				"ANSI",
				GET_USERNAME_FROM_USERID,
				"SELECT Name FROM PTUsers WHERE ObjectID = ?"},
			new string[]{
				"F",
				"ANSI",
				INSERT_GROUP_SELF_LINK,
				"INSERT INTO PTGROUPSINGROUPS(CHILDID, PARENTID) VALUES (?, ?)"},
			new string[]{
				"F",
				"ANSI",
				INSERT_USER_INTO_GROUP,
				"INSERT INTO PTUSERLINKS(GroupID, UserID, ISDYNAMIC, ISSTATIC) VALUES(?,?,?,?)"},
			new string[]{
				"F",
				"MSSQL",
				INSERT_USER_INTO_GROUP_IN_TEMP_LINKS,
				"INSERT INTO PTUSERLINKS (GroupID, UserID, ISDYNAMIC, ISSTATIC) " +
				"\tSELECT ?, USERID, 1, 0 " +
				"\t\tFROM PTDGROUPLINKSCRATCH " +
				"\t\tWHERE GROUPID = ?" +
				"\t\tAND USERID NOT IN" +
				"\t\t ( " +
				"\t\t\tSELECT USERID" +
				"\t\t\t\tFROM PTUSERLINKS" +
				"\t\t\t\tWHERE GROUPID = ?" +
				"\t\t )"},
			new string[]{
				"F",
				"ORCL",
				INSERT_USER_INTO_GROUP_IN_TEMP_LINKS,
				"INSERT INTO PTUSERLINKS (GroupID, UserID, ISDYNAMIC, ISSTATIC) " +
				"\tSELECT ?, USERID, 1, 0 " +
				"\t\tFROM PTDGROUPLINKSCRATCH " +
				"\t\tWHERE GROUPID = ?" +
				"\t\tAND USERID NOT IN" +
				"\t\t ( " +
				"\t\t\tSELECT USERID" +
				"\t\t\t\tFROM PTUSERLINKS" +
				"\t\t\t\tWHERE GROUPID = ?" +
				"\t\t )"},
			new string[]{
				"F",
				"DB2",
				INSERT_USER_INTO_GROUP_IN_TEMP_LINKS,
				"INSERT INTO PTUSERLINKS (GroupID, UserID, ISDYNAMIC, ISSTATIC) " +
				"\tSELECT CAST(? AS INTEGER), USERID, 1, 0 " +
				"\t\tFROM PTDGROUPLINKSCRATCH " +
				"\t\tWHERE GROUPID = ?" +
				"\t\tAND USERID NOT IN" +
				"\t\t ( " +
				"\t\t\tSELECT USERID" +
				"\t\t\t\tFROM PTUSERLINKS" +
				"\t\t\t\tWHERE GROUPID = ?" +
				"\t\t )"},
			new string[]{
				"F",
				"ANSI",
				INSERT_USER_SIGNATURE,
				"INSERT INTO PTUserSignatures (profilesourceid, userid, signature) VALUES (?, ?, ?)"},
			new string[]{
				"F",
				"ANSI",
				INSERT_USERGROUP_PROPERTY_MAPPING,
				"INSERT INTO PTUSERGROUPPROPMAP (PROPID, GROUPID, ISDIRTY, LASTMODIFIED) VALUES (?,?,?,?)"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE,
				"UPDATE PTUSERLINKS " +
				"\tSET ISDYNAMIC = ? " +
				"\tWHERE USERID = ? " +
				"\tAND GROUPID = ? "},
			new string[]{
				"F",
				"ANSI",
				UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE_IN_TEMP_LINKS,
				"UPDATE PTUSERLINKS " +
				"\tSET ISDYNAMIC = 1 " +
				"\tWHERE GROUPID = ? " +
				"\tAND USERID IN " +
				"\t ( " +
				"\t\tSELECT USERID " +
				"\t\t\tFROM PTDGROUPLINKSCRATCH " +
				"\t\t\tWHERE GROUPID = ? " +
				"\t )"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_USER_SIGNATURE,
				"UPDATE PTUserSignatures SET signature = ? " +
				"\tWHERE profilesourceid = ? AND userid = ?"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_USER_STATIC_MEMBERSHIP_ATTRIBUTE,
				"UPDATE PTUSERLINKS " +
				"\tSET ISSTATIC = ? " +
				"\tWHERE USERID = ? " +
				"\tAND GROUPID = ? "},
			new string[]{
				"F",
				"ANSI",
				UPDATE_USERGROUP_PROPMAP_ENTRIES,
				"UPDATE PTUSERGROUPPROPMAP " +
				"\tSET ISDIRTY = ?, " +
				"\tLASTMODIFIED = ? " +
				"\tWHERE GroupID = ? "},
			new string[]{
				"F",
				"ANSI",
				UPDATE_USERGROUP_PROPMAP_ENTRY,
				"UPDATE PTUSERGROUPPROPMAP " +
				"\tSET ISDIRTY = ?, " +
				"\tLASTMODIFIED = ? " +
				"\tWHERE PropID = ?"},
			new string[]{
				"T",
				"ANSI",
				IS_GROUP_IN_GROUP_HIERARCHICAL,
				"SELECT COUNT(*) AS TALLY " +
				"\tFROM PTGROUPSINGROUPS " +
				"\tWHERE CHILDID=? AND PARENTID=? UNION SELECT COUNT(*) AS TALLY " +
				"\tFROM PTUSERGROUPPROPMAP " +
				"\tWHERE PROPID=-? AND GROUPID=? "},
			new string[]{
				"T",
				"ANSI",
				IS_USER_IN_GROUP_HIERARCHICAL,
				"SELECT COUNT(*) AS TALLY FROM PTVGROUPMEMBERSHIP WHERE USERID=? AND GROUPID=?"},
			new string[]{
				"F",
				"ANSI",
				LOCK_USER_ACCOUNT,
				"INSERT INTO PTLockedAccounts(UserID, Description, LockCreated, LockCanExpire) VALUES(?,?,?,?)"},
			new string[]{
				"T",
				"ANSI",
				LOOKUP_LOCKED_STATUS_BY_ID,
				"SELECT USERID, DESCRIPTION, LOCKCREATED, LOCKCANEXPIRE, LASTMODIFIED_T FROM PTLockedAccounts WHERE UserID = ?"},
			new string[]{
				"T",
				"ANSI",
				LOOKUP_OBJECTID_BY_NUM_USERNAME,
				"SELECT ObjectID FROM PTUsers WHERE NumUserName=? AND LoginName <> ?"},
			new string[]{
				"T",
				"ANSI",
				OWN_USER_INFO_QUERY,
				"SELECT DISTINCT ui.ATTRIBUTE, pd.VALUE, p.VALUETYPE, p.OBJECTID, p.MULTIVALUED " +
				"FROM PTProperties p, PTUserInfoMap ui, PTPropertyData pd " +
				"WHERE ui.PROPERTYID = p.OBJECTID AND pd.PROPERTYID = p.OBJECTID " +
				"AND pd.OBJECTID = ? AND pd.CLASSID = 1 " },
			new string[]{
				"T",
				"ANSI",
				QUERY_ACTIVITY_RIGHTS_FOR_GROUP,
				"SELECT DISTINCT {0} " +
				"FROM PTACTIVITYSECURITY a, PTACTIVITIES b " +
				"WHERE a.GROUPID=? AND a.ACTIVITYID = b.OBJECTID"},
			new string[]{
				"T",
				"ANSI",
				QUERY_ADMIN_FOLDER_SHORTCUTS,
				"SELECT af.FOLDERID, af.NAME, af.IsLocalized FROM PTADMINFOLDERS af, " +
				" PTADMINFOLDERSHORTCUTS afs WHERE af.FOLDERID = afs.FOLDERID AND " +
				"afs.UserID = ?"},
			new string[]{
				"T",
				"ANSI",
				QUERY_ALL_INHERITED_ACTIVITY_RIGHTS_FOR_GROUP,
				"SELECT DISTINCT b.OBJECTID, b.NAME, b.DESCRIPTION, b.URI " +
				"FROM PTACTIVITYSECURITY a, PTGROUPSINGROUPS gg, PTACTIVITIES b " +
				"WHERE gg.CHILDID=? AND gg.PARENTID <> ? AND a.GROUPID = gg.PARENTID AND a.ACTIVITYID = b.OBJECTID"},
			new string[]{
				"T",
				"ANSI",
				QUERY_COUNT_OF_USERS_IN_GROUP,
				"SELECT COUNT(*) AS TALLY " +
				"\tFROM PTUSERLINKS " +
				"\tWHERE GROUPID=? "},
			new string[]{
				"T",
				"ANSI",
				QUERY_COUNT_OF_USERS_IN_GROUP_WITH_TYPE,
				"SELECT COUNT(*) AS TALLY " +
				"\tFROM PTUSERLINKS " +
				"\tWHERE GROUPID=? " +
				"\t  AND {0}=? "},
			new string[]{
				"T",
				"ANSI",
				QUERY_DIRECT_USERGROUPS,
				"SELECT DISTINCT(a.ObjectID), a.Name, a.IsLocalized " +
				"\tFROM PTUSERGROUPS a, PTUSERLINKS b " +
				"\tWHERE a.ObjectID=b.GroupID " +
				"\t\tAND b.UserID=? " +
				"\t\tAND (b.ISSTATIC=1 OR b.ISDYNAMIC=1) " +
				" ORDER BY a.ObjectID DESC"},
			new string[]{
				"T",
				"ANSI",
				QUERY_DYNAMIC_USERGROUPS,
				"SELECT DISTINCT(a.ObjectID), a.Name, a.IsLocalized " +
				"\tFROM PTUSERGROUPS a, PTUSERLINKS b " +
				"\tWHERE a.ObjectID=b.GroupID " +
				"\t\tAND b.UserID=? " +
				"\t\tAND (b.ISSTATIC=? AND b.ISDYNAMIC=?) " +
				" ORDER BY a.ObjectID DESC"},
			new string[]{
				"T",
				"ANSI",
				QUERY_DUPLICATE_USERS,
				"SELECT OBJECTID, NAMECRC_A, NAMECRC_B " +
				"FROM PTUSERS " +
				" WHERE NAMECRC_A = ? AND NAMECRC_B = ?"},
			new string[]{
				"T",
				"ANSI",
				QUERY_FLATTENED_USERGROUPS,
				"SELECT DISTINCT(a.ObjectID), a.Name, a.IsLocalized " +
				"FROM PTUSERGROUPS a, PTVGROUPMEMBERSHIP b " +
				"WHERE a.ObjectID=b.GroupID AND b.UserID=? " +
				"ORDER BY a.ObjectID DESC"},
			new string[]{
				"T",
				"ANSI",
				QUERY_GROUPS_DEPENDENT_ON_PROPERTY,
				"SELECT DISTINCT ptug.OBJECTID, ptug.NAME " +
				"FROM PTUSERGROUPS ptug, PTUSERGROUPPROPMAP ugpm " +
				"WHERE ptug.OBJECTID = ugpm.GROUPID " +
				"\tAND ugpm.PROPID = ? "},
			new string[]{
				"T",
				"ANSI",
				QUERY_INHERITED_ACTIVITY_RIGHTS_FOR_GROUP,
				"SELECT DISTINCT {0} " +
				"FROM PTACTIVITYSECURITY a, PTGROUPSINGROUPS gg, PTACTIVITIES b " +
				"WHERE gg.CHILDID=? AND gg.PARENTID <> ? AND a.GROUPID = gg.PARENTID AND a.ACTIVITYID = b.OBJECTID"},
			new string[]{
				"T",
				"ANSI",
				QUERY_ALL_LOCKED_ACCOUNTS,
				"SELECT a.UserID, b.Name, b.LoginName, a.Description, b.FolderID, a.LockCreated, " +
				"a.LockCanExpire " +
				"FROM PTLockedAccounts a, PTUsers b " +
				"WHERE a.UserID = b.ObjectID " +
				"AND NOT b.FolderID = 3 " +
				"ORDER BY a.LockCreated desc"},
			new string[]{
				"T",
				"ANSI",
				QUERY_SOME_LOCKED_ACCOUNTS,
				"SELECT a.UserID, b.Name, b.LoginName, a.Description, b.FolderID, a.LockCreated, " +
				"a.LockCanExpire " +
				"FROM PTLockedAccounts a, PTUsers b " +
				"WHERE a.UserID = b.ObjectID " +
				"AND a.Description = ? " +
				"AND NOT b.FolderID = 3 " +
				"ORDER BY a.LockCreated desc"},
			new string[]{
				"T",
				"ANSI",
				QUERY_USER_SIGNATURE,
				"SELECT signature " +
				"\tFROM PTUserSignatures" +
				"\tWHERE profilesourceid = ? AND userid = ?"},
			new string[]{
				"F",
				"ANSI",
				REMOVE_DYNAMIC_USERS_FROM_GROUP,
				"UPDATE PTUSERLINKS " +
				"\tSET ISDYNAMIC = 0" +
				"\tWHERE GroupID=? "},
			new string[]{
				"F",
				"ANSI",
				REMOVE_DYNAMIC_USERS_FROM_GROUP_NOT_IN_TEMP_LINKS,
				"UPDATE PTUSERLINKS " +
				"\tSET ISDYNAMIC = 0 " +
				"\tWHERE GROUPID = ? " +
				"\tAND USERID NOT IN " +
				"\t ( " +
				"\t\tSELECT USERID " +
				"\t\t\tFROM PTDGROUPLINKSCRATCH " +
				"\t\t\tWHERE GROUPID = ? " +
				"\t )"},
			new string[]{
				"F",
				"ANSI",
				REMOVE_STATIC_USERS_FROM_GROUP,
				"UPDATE PTUSERLINKS " +
				"\tSET ISSTATIC = 0" +
				"\tWHERE GroupID=? "},
			new string[]{
				"F",
				"ANSI",
				REMOVE_ALL_USERS_FROM_GROUP,
				"DELETE FROM PTUSERLINKS " +
				"\tWHERE GroupID=? " +
				"\t  AND ISDYNAMIC=0 " +
				"\t  AND ISSTATIC=0"},
			new string[]{
				"F",
				"ANSI",
				REMOVE_ALL_USERGROUP_TO_PROP_ENTRIES,
				"DELETE FROM PTUSERGROUPPROPMAP " +
				"\tWHERE GroupID=? "},
			new string[]{
				"F",
				"ANSI",
				REMOVE_FOLDER_SHORTCUT,
				"DELETE FROM PTADMINFOLDERSHORTCUTS WHERE USERID = ? AND FOLDERID = ?"},
			new string[]{
				"F",
				"ANSI",
				REMOVE_USER_FROM_ALL_GROUPS,
				"DELETE FROM PTUSERLINKS WHERE UserID=?"},
			new string[]{
				"F",
				"ANSI",
				REMOVE_USER_FROM_GROUP,
				"DELETE FROM PTUSERLINKS WHERE GroupID=? AND UserID=?"},
			new string[]{
				"T",
				"ANSI",
				SELECT_AUTHSOURCES,
				"SELECT OBJECTID, PROVIDER FROM PTAUTHSOURCES"},
			new string[]{
				"T",
				"ANSI",
				SELECT_AUTHSOURCES_DURING_UPGRADE,
				"SELECT OBJECTID, PROVIDER, PREFIXSTRING, FOLDERID FROM PTAUTHSOURCES"},
			new string[]{
				"T",
				"ANSI",
				SELECT_DIRECT_CHILD_GROUPS,
				"SELECT a.ObjectID, a.Name, a.IsLocalized, a.AuthUniqueName " +
				"FROM PTUSERGROUPS a, PTGROUPLINKS b " +
				"WHERE b.ParentID=? AND a.ObjectID = b.ChildID ORDER BY LOWER(a.Name) ASC"},
			new string[]{
				"T",
				"ANSI",
				SELECT_DIRECT_CHILD_GROUPS_COUNT,
				"SELECT COUNT(*) AS TALLY FROM PTGROUPLINKS WHERE PARENTID=?"},
			new string[]{
				"T",
				"ANSI",
				SELECT_DIRECT_PARENT_GROUPS_FOR_GROUP,
				"SELECT a.ObjectID, a.Name, a.IsLocalized " +
				"FROM PTUSERGROUPS a, PTGROUPLINKS b " +
				"WHERE b.ChildID=? AND a.ObjectID = b.ParentID ORDER BY LOWER(a.Name) ASC"},
			new string[]{
				"T",
				"ANSI",
				SELECT_FLATTENED_PARENT_GROUPS_FOR_GROUP,
				"SELECT a.ObjectID, a.Name, a.IsLocalized " +
				"FROM PTUSERGROUPS a, PTGROUPSINGROUPS b " +
				"WHERE b.ChildID=? " +
				"AND a.ObjectID = b.ParentID " +
				"AND b.ChildID <> b.ParentID ORDER BY LOWER(a.Name) ASC"},
			new string[]{
				"T",
				"ANSI",
				SELECT_FLATTENED_USERS_FOR_GROUP,
				"SELECT USERID FROM PTVGROUPMEMBERSHIP WHERE GROUPID=?"},
			new string[]{
				"T",
				"ANSI",
				SELECT_GROUP_MEMBERS,
				"SELECT a.ObjectID, a.Name, a.Description, a.IsLocalized, a.AuthUniqueName, a.LoginName " +
				"FROM PTUSERS a, PTUSERLINKS b " +
				" WHERE a.ObjectID=b.UserID " +
				"   AND b.GroupID=? " +
				"\tAND (b.ISSTATIC = 1 OR b.ISDYNAMIC = 1) " +
				" ORDER BY LOWER(a.Name) ASC"},
			new string[]{
				"T",
				"ANSI",
				SELECT_GROUP_MEMBERS_WITH_TYPE,
				"SELECT a.ObjectID, a.Name, a.Description, a.IsLocalized, a.AuthUniqueName, a.LoginName " +
				"FROM PTUSERS a, PTUSERLINKS b " +
				" WHERE a.ObjectID=b.UserID " +
				"   AND b.GroupID=? " +
				"   AND {0}=? " +
				" ORDER BY LOWER(a.Name) ASC"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_AUTHPARTNERS,
				"UPDATE PTAuthSources " +
				"\tSET LastModified=? " +
				"\tWHERE AuthPartner=?"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_AUTHSOURCES,
				"UPDATE PTAUTHSOURCES SET LASTMODIFIED = {0}, IMAGEUUID = '{8F2AF072-EB29-42F1-9F81-EA871C95B252}', PROVIDER = '{8F2AF072-EB29-42F1-9F81-EA871C95B252}', WEBSERVICEID = {1} WHERE OBJECTID = {2}" },
			new string[]{
				"F",
				"ANSI",
				UNLOCK_USER_ACCOUNT,
				"DELETE FROM PTLockedAccounts WHERE UserID = ?"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_LAST_MODIFIED_ALL_USERGROUPS_FOR_USER,
				"UPDATE PTUSERGROUPS Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE OBJECTID IN (  " +
				"\tSELECT GROUPID " +
				"\tFROM PTVGROUPMEMBERSHIP " +
				"\tWHERE USERID = ?)"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_LAST_MODIFIED_FOR_WEB_SERVICE,
				"UPDATE PTAuthSources Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE WEBSERVICEID=?"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_LAST_MODIFIED_USER,
				"UPDATE PTUSERS Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE OBJECTID=?"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_LAST_MODIFIED_USERGROUP,
				"UPDATE PTUSERGROUPS Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE OBJECTID=?"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_NUMERIC_PASSWORD,
				"UPDATE PTUsers SET NumPassword=? " + 
				"WHERE ObjectID=?"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_NUMERIC_USERNAME,
				"UPDATE PTUsers SET NumUserName=?, NumPassword=? " + 
				"WHERE ObjectID=?"},
			new string[]{
				"F",
				"ANSI",
				UPDATE_PASSWORD,
				"UPDATE PTUsers SET Password=? " + 
				"WHERE ObjectID=?"},
			new string[]{
				"F",
				"ANSI",
				USER_INFO_MAP_INSERT,
				"INSERT INTO PTUSERINFOMAP(PROPERTYID, ATTRIBUTE) VALUES(?, ?)"},
			new string[]{
				"T",
				"ANSI",
				USER_INFO_MAP_QUERY,
				"SELECT ui.PROPERTYID, ui.ATTRIBUTE FROM PTUserInfoMap ui"},
			new string[]{
				"T",
				"ANSI",
				USER_INFO_QUERY,
				"SELECT DISTINCT ui.ATTRIBUTE, pd.VALUE, p.MULTIVALUED " +
				"FROM PTProperties p, PTUserInfoMap ui, PTPropertyData pd, " +
				"(    SELECT DISTINCT os.OBJECTID " +
				"    FROM PTVGroupMembership gm1, PTObjectSecurity os " +
				"    where os.CLASSID = 36 AND os.ACCESSLEVEL > 1 AND " +
				"          gm1.GROUPID = os.GROUPID and gm1.USERID = ? ) os " +
				"WHERE p.OBJECTID = os.OBJECTID AND ui.PROPERTYID = p.OBJECTID AND " +
				"pd.PROPERTYID = p.OBJECTID AND pd.OBJECTID = ? AND pd.CLASSID = 1 AND " +
				"p.VALUETYPE != 9"},
			new string[]{
				"T",
				"ANSI",
				USER_NAME_ADMIN_QUERY,
				"select name, description, authuniquename, authusername, loginname from ptusers where objectid = ?"},
			new string[]{
				"T",
				"ANSI",
				USER_NAME_QUERY,
				"select distinct u.name, u.description, u.authuniquename, u.authusername, u.loginname " +
				"from ptusers u, " +
				"ptvgroupmembership gm, " +
				"ptadminfoldersecurity afs " +
				"where u.objectid = ? " +
				"and gm.userid = ? " +
				"and afs.groupid = gm.groupid " +
				"and afs.folderid = u.folderid"},
			new string[]{
				"T",
				"ANSI",
				VIEWEE_ADMIN_COMMUNITY_MANAGER_QUERY,
				"select distinct c.name, c.description, c.objectid, c.islocalized, 15 accesslevel " +
				"from ptcommunities c, " +
				"ptcommsecurity cs2, " +
				"ptvgroupmembership gm2 " +
				"where c.objectid != ? " +
				"and c.objectid = cs2.objectid " +
				"and gm2.userid = ? " +
				"and gm2.groupid = cs2.groupid " +
				"order by c.name"},
			new string[]{
				"T",
				"ANSI",
				VIEWER_ADMIN_COMMUNITY_MANAGER_QUERY,
				"select distinct c.name, c.description, c.objectid, c.islocalized, cs1.accesslevel " +
				"from ptcommunities c, " +
				"ptcommsecurity cs1, " +
				"ptvgroupmembership gm1 " +
				"where c.objectid != ? " +
				"and c.objectid = cs1.objectid " +
				"and gm1.userid = ? " +
				"and gm1.groupid = cs1.groupid " +
				"and cs1.accesslevel >= 7 " +
				"order by c.name"},
			new string[]{
				"T",
				"ANSI",
				WEB_SERVICE_IS_USED_AUTH_SOURCE,
				"SELECT OBJECTID FROM PTAuthSources WHERE WEBSERVICEID=?"},
			new string[]{
				"T",
				"ANSI",
				WEB_SERVICE_IS_USED_PROFILE_SOURCE,
				"SELECT OBJECTID FROM PTProfileSources WHERE WEBSERVICEID=?"}
					};

		/// <summary>
		/// Shared by both GetQuery overloads. Its helper field is the only state built after class
		/// load.
		/// </summary>
		private static UsersPkgSQL instance = new UsersPkgSQL();
		/// <summary>
		/// Stays null until the first GetQuery call creates and initializes the helper. After that,
		/// every lookup reuses the helper.
		/// </summary>
		private OpenQueryHelper helper = null;
		public UsersPkgSQL() {}
		/// <summary>
		/// Both overloads run under the same type-wide lock, so only one thread builds and calls
		/// Init on the helper. The first call needs InternalSession's database service to be
		/// available, since the helper is built from it, dbQueries and the package name.
		/// </summary>
		public static string GetQuery(string id) { 
			lock(typeof(UsersPkgSQL)) {
				if(instance.helper == null)  {
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.users");
					instance.helper.Init();
				}
				return instance.helper.GetQuery(id);
			}
		}
		/// <summary>
		/// Takes the same lock and lazy-init path as the one-argument overload, then passes the
		/// looked-up text and formattingArgs to Global.ReplaceTokens. Entries carrying {0}, {1} or
		/// {2} need this overload.
		/// </summary>
		public static string GetQuery(string id, object[] formattingArgs) {
			lock(typeof(UsersPkgSQL)) {
				if(instance.helper == null)  {
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.users");
					instance.helper.Init();
				}
				string ret = instance.helper.GetQuery(id);
				return Global.ReplaceTokens(ret, formattingArgs);
			}
		}

		#region IPkgSQL Members

		/// <summary>
		/// Returns the same static array the helper is built from, not a copy, so the registered
		/// rows and the looked-up rows come from one table.
		/// </summary>
		public virtual string[][] RegisterQueries()
		{
			return dbQueries;
		}

		#endregion
	}
}
