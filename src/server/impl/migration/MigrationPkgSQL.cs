/*
 * Registry of the SQL used by migration, keyed by string IDs. Each row of dbQueries holds a flag
 * ("T" on the SELECT rows, "F" on the DELETE, INSERT and UPDATE rows), the dialect tag "ANSI", the
 * ID and the SQL text. In the SQL, ? marks a bound parameter, and numbered tokens such as {0} mark
 * text the caller must supply. GetQuery builds one shared OpenQueryHelper from the database
 * service and this table on its first call, under a lock, then looks up the SQL by ID. The
 * overload with arguments also passes the SQL through Global.ReplaceTokens. RegisterQueries hands
 * the raw table to the IPkgSQL caller.
 */
using System;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.migration
{
	public class MigrationPkgSQL : IPkgSQL
	{
		/// <summary>
		/// Each constant's value equals its name and matches the ID in the third column of a
		/// dbQueries row.
		/// </summary>
		public const System.String DELETE_OBJECT_UUID = "DELETE_OBJECT_UUID";
		/// <summary>
		/// This SQL is a parenthesized SELECT giving blank NAME and DESCRIPTION, ISLOCALIZED 0 and
		/// OBJECTID for CLASSID 0 rows. That matches the name, description, localized and object-ID
		/// columns the history and status queries read from their substituted table.
		/// </summary>
		public const System.String GLOBAL_OBJECTS_SIMULATION = "GLOBAL_OBJECTS_SIMULATION";
		public const System.String INSERT_OBJECT_UUID = "INSERT_OBJECT_UUID";
		public const System.String LOOKUP_MAPPING_IN_PROFILE = "LOOKUP_MAPPING_IN_PROFILE";
		public const System.String PURGE_MIGRATION_PROFILE = "PURGE_MIGRATION_PROFILE";
		public const System.String QUERY_MIGRATION_COMMENT = "QUERY_MIGRATION_COMMENT";
		/// <summary>
		/// {0} is the object table and {1} its ID column; rows come back newest migration date
		/// first.
		/// </summary>
		public const System.String QUERY_MIGRATION_HISTORY = "QUERY_MIGRATION_HISTORY";
		/// <summary>
		/// COALESCE turns a NULL status into 0, but an object with no PTMIGRATION row still returns
		/// no row at all.
		/// </summary>
		public const System.String QUERY_MIGRATION_STATUS = "QUERY_MIGRATION_STATUS";
		/// <summary>
		/// This SQL takes five tokens: {0} the selected ID column, {1} the object table, {2} text
		/// placed before the join, {3} the join column and {4} extra conditions before ORDER BY.
		/// The {oj ...} part is the ODBC outer-join escape, not a token; it keeps objects whose
		/// requestor matches no user, with a null user name.
		/// </summary>
		public const System.String QUERY_OBJECTS_BY_MIGRATION_STATUS = "QUERY_OBJECTS_BY_MIGRATION_STATUS";
		/// <summary>
		/// {0} follows the PTMIGRATION alias and {1} adds conditions after the status check; the
		/// counts are grouped per class ID.
		/// </summary>
		public const System.String QUERY_OBJECTS_BY_MIGRATION_STATUS_COUNT = "QUERY_OBJECTS_BY_MIGRATION_STATUS_COUNT";
		public const System.String QUERY_STATUS_FOR_MIGRATION_REQUESTOR = "QUERY_STATUS_FOR_MIGRATION_REQUESTOR";
		public const System.String QUERY_STATUS_FOR_MIGRATION_REQUESTOR_COUNT = "QUERY_STATUS_FOR_MIGRATION_REQUESTOR_COUNT";
		/// <summary>
		/// The parameters bind in this order: requestor, status, date, comment, class ID. The
		/// object-ID list for IN ({0}) must be substituted through the formatting overload.
		/// </summary>
		public const System.String REQUEST_APPROVAL = "REQUEST_APPROVAL";
		public const System.String RETRIEVE_OBJECT_UUID = "RETRIEVE_OBJECT_UUID";
		public const System.String SELECT_MIGRATION_STATUS_FOR_OBJECTS = "SELECT_MIGRATION_STATUS_FOR_OBJECTS";
		public const System.String SELECT_MIGRATION_STATUS_AND_REQUESTOR_FOR_OBJECTS = "SELECT_MIGRATION_STATUS_AND_REQUESTOR_FOR_OBJECTS";
		public const System.String SET_MIGRATION_STATUS = "SET_MIGRATION_STATUS";
		/// <summary>
		/// This is the same update as SET_MIGRATION_STATUS but leaves MIGRATIONCOMMENT unchanged,
		/// so it takes one fewer parameter.
		/// </summary>
		public const System.String SET_MIGRATION_STATUS_NO_COMMENT = "SET_MIGRATION_STATUS_NO_COMMENT";
		public const System.String STORE_MAPPING_IN_PROFILE = "STORE_MAPPING_IN_PROFILE";
		public const System.String UPDATE_HISTORY = "UPDATE_HISTORY";
		public const System.String UPDATE_OBJECT_UUID = "UPDATE_OBJECT_UUID";
		public const System.String UUID_TO_OBJECT_ID = "UUID_TO_OBJECT_ID";
		/// <summary>
		/// The {0} list holds UUIDs, not object IDs, so this update spans classes.
		/// </summary>
		public const System.String SET_MIGRATION_STATUS_BY_UUID = "SET_MIGRATION_STATUS_BY_UUID";

		private static readonly System.String[][] dbQueries = new System.String[][]
		{
			new System.String[] {(System.String) "F", (System.String) "ANSI", DELETE_OBJECT_UUID, (System.String) "DELETE FROM PTMIGRATION WHERE CLASSID=? AND OBJECTID=?"},
			new System.String[] {(System.String) "T", (System.String) "ANSI", GLOBAL_OBJECTS_SIMULATION, (System.String) "(SELECT '' AS NAME, '' AS DESCRIPTION, OBJECTID, 0 AS ISLOCALIZED FROM PTMIGRATION WHERE CLASSID = 0)"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", INSERT_OBJECT_UUID, (System.String) "INSERT INTO PTMIGRATION (UUID, CLASSID, OBJECTID) VALUES(?, ?, ?)"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", LOOKUP_MAPPING_IN_PROFILE, (System.String) "SELECT MAPPEDUUID FROM PTMIGRATIONPROFILES WHERE SOURCEPORTALUUID=? AND SOURCEUUID=?"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", PURGE_MIGRATION_PROFILE, (System.String) "DELETE FROM PTMIGRATIONPROFILES WHERE SOURCEPORTALUUID=?"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", QUERY_MIGRATION_COMMENT, (System.String) "SELECT MIGRATIONCOMMENT FROM PTMIGRATION WHERE CLASSID=? AND OBJECTID=?"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", QUERY_MIGRATION_HISTORY, 
					"SELECT a.NAME, a.DESCRIPTION, a.ISLOCALIZED, m.OBJECTID, m.CLASSID, " + "m.UUID, m.MIGRATIONSTATUS, mh.MIGRATIONCOMMENT, " + "mh.MIGRATIONDATE, mh.SOURCEPORTALUUID FROM {0} a, " + "PTMIGRATION m, PTMIGRATIONHISTORY mh WHERE " + "mh.CLASSID=m.CLASSID AND mh.OBJECTID=m.OBJECTID " + "AND a.{1}=m.OBJECTID AND m.CLASSID=? AND m.OBJECTID=? " + "ORDER BY mh.MIGRATIONDATE DESC"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", QUERY_MIGRATION_STATUS, (System.String) "SELECT COALESCE(MIGRATIONSTATUS, 0) AS MIGRATIONSTATUS FROM PTMIGRATION WHERE CLASSID=? AND OBJECTID=?"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", QUERY_OBJECTS_BY_MIGRATION_STATUS, 
					"SELECT a.NAME, a.DESCRIPTION, a.ISLOCALIZED, a.{0}, b.UUID, b.CLASSID, b.MIGRATIONSTATUSDATE, b.MIGRATIONCOMMENT, c.NAME " + "FROM {1} a, {2} {oj PTMIGRATION b LEFT OUTER JOIN PTUSERS c ON " + "b.MIGRATIONREQUESTOR = c.OBJECTID} WHERE a.{3} = b.OBJECTID " + "AND b.CLASSID=? AND b.MIGRATIONSTATUS=? {4} ORDER BY a.NAME ASC"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", QUERY_OBJECTS_BY_MIGRATION_STATUS_COUNT, 
					"SELECT b.CLASSID, COUNT( b.OBJECTID ) FROM " + "PTMIGRATION b {0} WHERE " + "b.MIGRATIONSTATUS = ? {1} GROUP BY b.CLASSID"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", QUERY_STATUS_FOR_MIGRATION_REQUESTOR, 
					"SELECT a.NAME, a.DESCRIPTION, a.ISLOCALIZED, a.{0}, " + "b.UUID, b.CLASSID, b.MIGRATIONSTATUSDATE, b.MIGRATIONCOMMENT, " + "b.MIGRATIONSTATUS FROM {1} a, PTMIGRATION b WHERE a.{2} = b.OBJECTID " + "AND b.CLASSID=? AND b.MIGRATIONREQUESTOR=?"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", QUERY_STATUS_FOR_MIGRATION_REQUESTOR_COUNT, (System.String) "SELECT CLASSID, COUNT(OBJECTID) FROM PTMIGRATION WHERE MIGRATIONREQUESTOR=? GROUP BY CLASSID"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", REQUEST_APPROVAL, (System.String) "UPDATE PTMIGRATION SET MIGRATIONREQUESTOR=?, MIGRATIONSTATUS=?, MIGRATIONSTATUSDATE=?, MIGRATIONCOMMENT=? WHERE CLASSID=? AND OBJECTID IN ({0})"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", RETRIEVE_OBJECT_UUID, (System.String) "SELECT UUID FROM PTMIGRATION WHERE CLASSID=? AND OBJECTID=?"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", SELECT_MIGRATION_STATUS_FOR_OBJECTS, (System.String) "SELECT COALESCE(MIGRATIONSTATUS, 0) AS MIGRATIONSTATUS FROM PTMIGRATION WHERE CLASSID=? AND OBJECTID IN ({0})"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", SELECT_MIGRATION_STATUS_AND_REQUESTOR_FOR_OBJECTS, (System.String) "SELECT COALESCE(MIGRATIONREQUESTOR, 0) AS MIGRATIONREQUESTOR, COALESCE(MIGRATIONSTATUS, 0) AS MIGRATIONSTATUS FROM PTMIGRATION WHERE CLASSID=? AND OBJECTID IN ({0})"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", SET_MIGRATION_STATUS, (System.String) "UPDATE PTMIGRATION SET MIGRATIONSTATUS=?, MIGRATIONSTATUSDATE=?, MIGRATIONCOMMENT=? WHERE CLASSID=? AND OBJECTID IN ({0})"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", SET_MIGRATION_STATUS_NO_COMMENT, (System.String) "UPDATE PTMIGRATION SET MIGRATIONSTATUS=?, MIGRATIONSTATUSDATE=? WHERE CLASSID=? AND OBJECTID IN ({0})"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", STORE_MAPPING_IN_PROFILE, (System.String) "INSERT INTO PTMIGRATIONPROFILES(SOURCEPORTALUUID, SOURCEUUID, MAPPEDUUID) VALUES(?, ?, ?)"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", UPDATE_HISTORY, (System.String) "INSERT INTO PTMIGRATIONHISTORY(CLASSID, OBJECTID, SOURCEPORTALUUID, MIGRATIONCOMMENT, MIGRATIONDATE) VALUES (?, ?, ?, ?, ?)"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", UPDATE_OBJECT_UUID, (System.String) "UPDATE PTMIGRATION SET UUID=? WHERE CLASSID=? AND OBJECTID=?"}, 
			new System.String[] {(System.String) "T", (System.String) "ANSI", UUID_TO_OBJECT_ID, (System.String) "SELECT CLASSID, OBJECTID FROM PTMIGRATION WHERE UUID=?"}, 
			new System.String[] {(System.String) "F", (System.String) "ANSI", SET_MIGRATION_STATUS_BY_UUID, (System.String) "UPDATE PTMIGRATION SET MIGRATIONSTATUS=?, MIGRATIONSTATUSDATE=? WHERE UUID IN ({0})"}
		};

		/// <summary>
		/// The single instance exists only to hold the helper, which stays null until first use.
		/// </summary>
		private static MigrationPkgSQL instance = new MigrationPkgSQL();
		private OpenQueryHelper helper;

		public static System.String GetQuery(System.String id)
		{
			// Both overloads lock the same type object, so two concurrent first calls build only
			// one helper; every later lookup also waits on this lock.
			lock (typeof(MigrationPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.migration");
					// Init runs before the helper is published for lookups, and inside the lock.
					instance.helper.Init();
				}
				return instance.helper.GetQuery(id);
			}
		}

		public static System.String GetQuery(System.String id, System.Object[] formattingArgs)
		{
			lock (typeof(MigrationPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.migration");
					instance.helper.Init();
				}
				System.String result = instance.helper.GetQuery(id);
				// The SQL is found as in the other overload, then its tokens are filled from
				// formattingArgs.
				return Global.ReplaceTokens(result, formattingArgs);
			}
		}
		public virtual System.String[][] RegisterQueries()
		{
			// Returns the static table itself, not a copy.
			return dbQueries;
		}
	}

}
