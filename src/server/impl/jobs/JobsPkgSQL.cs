/*
 * Keeps the jobs package's named SQL statements: each public constant is an id string equal to its
 * own name, and the dbQueries table pairs each id with two flag columns and its statement text.
 * Callers ask GetQuery for an id. On the first call, under a type-wide lock, it builds an
 * OpenQueryHelper from the database service, the table and the package namespace, then runs Init.
 * From then on every lookup goes through that one helper, held on the singleton the static
 * constructor creates. The overload taking formattingArgs also passes the text through
 * Global.ReplaceTokens, for statements that carry a {0} token in place of a table, column or
 * value.
 */
using System;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.jobs
{
	/// <summary>
	/// Loads named queries from the database.
	/// </summary>
	public class JobsPkgSQL : IPkgSQL 
	{
		/// <summary>
		/// Returns jobs in a server's assigned folders whose NextRuntime is strictly after the
		/// second marker, earliest first. The server name marker is compared against
		/// UPPER(js.ServerName) without being uppercased itself, so callers must pass it in upper
		/// case: "node1" matches no row while "NODE1" does.
		/// </summary>
		public const string GET_SERVER_SCHEDULE = "GET_SERVER_SCHEDULE";
		/// <summary>
		/// Returns every server with its name uppercased, so names read here can be passed straight
		/// back into the UPPER(ServerName)=? lookups below.
		/// </summary>
		public const string GET_AUTOMATION_SERVERS = "GET_AUTOMATION_SERVERS";
		public const string GET_AUTOMATION_SERVER = "GET_AUTOMATION_SERVER";
		/// <summary>
		/// Markers are LastUpdated, Status, then the upper-case server name; NetAddress is left
		/// unchanged.
		/// </summary>
		public const string UPDATE_AUTOMATION_SERVER = "UPDATE_AUTOMATION_SERVER";
		public const string DELETE_AUTOMATION_SERVER = "DELETE_AUTOMATION_SERVER";
		/// <summary>
		/// Stores ServerName exactly as given; the lookups match case-insensitively only through
		/// UPPER on the column side.
		/// </summary>
		public const string INSERT_AUTOMATION_SERVER = "INSERT_AUTOMATION_SERVER";
		/// <summary>
		/// Removes one server-to-folder link. DELETE_ALL_JOB_FOLDER_ASSIGNMENTS drops every folder
		/// of one server, while DELETE_ALL_JOB_FOLDER_BY_ID drops one folder from every server.
		/// </summary>
		public const string DELETE_JOB_FOLDER_ASSIGNMENT = "DELETE_JOB_FOLDER_ASSIGNMENT";
		public const string INSERT_JOB_FOLDER_ASSIGNMENT = "INSERT_JOB_FOLDER_ASSIGNMENT";
		public const string DELETE_ALL_JOB_FOLDER_ASSIGNMENTS = "DELETE_ALL_JOB_FOLDER_ASSIGNMENTS";
		/// <summary>
		/// Both Runtime bounds are inclusive, and the newest runs come first. The ODBC {oj} left
		/// outer join keeps history rows whose job is no longer in PTJobs; for those rows
		/// NextRuntime comes back null.
		/// </summary>
		public const string QUERY_ALL_JOBS_HISTORY = "QUERY_ALL_JOBS_HISTORY";
		public const string QUERY_JOB_HISTORY = "QUERY_JOB_HISTORY";
		/// <summary>
		/// The object, class and job variants share one column list and one ordering: newest run
		/// first, then newest operation within it. The object variant takes the two Runtime bounds,
		/// then the class id, then the object id.
		/// </summary>
		public const string QUERY_OPS_HISTORY_BY_OBJECT = "QUERY_OPS_HISTORY_BY_OBJECT";
		public const string QUERY_OPS_HISTORY_BY_CLASS = "QUERY_OPS_HISTORY_BY_CLASS";
		/// <summary>
		/// Matches one exact run, because JobID and Runtime together identify a run in both
		/// PTJobHistory and PTJobOpHistory.
		/// </summary>
		public const string QUERY_OPS_HISTORY_BY_JOB = "QUERY_OPS_HISTORY_BY_JOB";
		/// <summary>
		/// Both purges delete rows at or before the cutoff, inclusive.
		/// </summary>
		public const string DELETE_FROM_OPS_HISTORY = "DELETE_FROM_OPS_HISTORY";
		public const string DELETE_FROM_JOB_HISTORY = "DELETE_FROM_JOB_HISTORY";
		/// <summary>
		/// Opens a run record with FinishTime and Message set to NULL. It takes six markers, in the
		/// order JobID, Runtime, Status, InstanceID, JobName, ServerName.
		/// </summary>
		public const string INSERT_JOB_HISTORY_RECORD = "INSERT_JOB_HISTORY_RECORD";
		/// <summary>
		/// All three updates find the run by JobID and Runtime as their last two markers. This one
		/// sets FinishTime; the NOT_FINISHED variant writes NULL into it instead. WITH_INSTANCE
		/// also replaces InstanceID and takes Status, Message, InstanceID, JobID, Runtime.
		/// </summary>
		public const string UPDATE_JOB_HISTORY_RECORD = "UPDATE_JOB_HISTORY_RECORD";
		public const string UPDATE_JOB_HISTORY_RECORD_NOT_FINISHED = "UPDATE_JOB_HISTORY_RECORD_NOT_FINISHED";
		public const string UPDATE_JOB_HISTORY_RECORD_WITH_INSTANCE = "UPDATE_JOB_HISTORY_RECORD_WITH_INSTANCE";
		public const string INSERT_JOB_OP_HISTORY = "INSERT_JOB_OP_HISTORY";
		/// <summary>
		/// Class id and object id are each passed twice, four markers in all: once for the join
		/// filter and once for the subquery that picks the latest OpRuntime for that object. If two
		/// operations share that latest OpRuntime, more than one InstanceID can come back.
		/// </summary>
		public const string QUERY_MOST_RECENT_JOB_OPS_LOG = "QUERY_MOST_RECENT_JOB_OPS_LOG";
		/// <summary>
		/// The server variant filters on the upper-case server name and the folder variant on the
		/// folder id. Because these are inner joins, only folders with a PTAdminFolders row whose
		/// server is listed in PTJobServers appear.
		/// </summary>
		public const string QUERY_JOB_ASSIGNMENTS_BY_SERVER = "QUERY_JOB_ASSIGNMENTS_BY_SERVER";
		public const string QUERY_JOB_ASSIGNMENTS_BY_FOLDER = "QUERY_JOB_ASSIGNMENTS_BY_FOLDER";
		/// <summary>
		/// Returns jobs reachable through any of a user's groups that list a given operation
		/// object. A user in two groups that both hold a PTObjectSecurity row for the same job
		/// would yield that job twice from the joins, and DISTINCT collapses the duplicates.
		/// Markers are user id, op class id, op object id.
		/// </summary>
		public const string QUERY_JOBS_BY_OPERATION = "QUERY_JOBS_BY_OPERATION";
		public const string DELETE_ALL_JOB_FOLDER_BY_ID = "DELETE_ALL_JOB_FOLDER_BY_ID";
		/// <summary>
		/// Deletes the log lines of every instance below the highest InstanceID among runs at or
		/// before the cutoff, so that newest instance keeps its own lines. When no run qualifies,
		/// MAX yields NULL, the comparison is never true, and nothing is deleted.
		/// </summary>
		public const string DELETE_FROM_JOB_LOGS = "DELETE_FROM_JOB_LOGS";
		/// <summary>
		/// The pattern is matched case-insensitively through UPPER on both sides. The ODBC {ESCAPE}
		/// clause makes '~' the escape character, so a literal % or _ in the search text must be
		/// sent as ~% or ~_.
		/// </summary>
		public const string QUERY_LOG_FOR_SEARCH = "QUERY_LOG_FOR_SEARCH";
		public const string QUERY_LOG_LINES = "QUERY_LOG_LINES";
		public const string QUERY_LOG_FIND_TEXT = "QUERY_LOG_FIND_TEXT";
		/// <summary>
		/// COUNT(JobID) counts only rows whose JobID is not null, and returns the result under the
		/// alias TALLY.
		/// </summary>
		public const string QUERY_LOG_COUNT_LINES = "QUERY_LOG_COUNT_LINES";
		public const string QUERY_JOB_LIST = "QUERY_JOB_LIST";
		public const string DELETE_JOB_LIST = "DELETE_JOB_LIST";
		/// <summary>
		/// To insert at position p, run this with p first, then INSERT_JOB_LIST_ENTRY with index p.
		/// Indexes 0,1,2,3 with p=2 become 0,1,3,4, leaving 2 free for the new entry.
		/// </summary>
		public const string INCREMENT_JOB_LIST_INDEXES = "INCREMENT_JOB_LIST_INDEXES";
		public const string INSERT_JOB_LIST_ENTRY = "INSERT_JOB_LIST_ENTRY";
		/// <summary>
		/// Pairs with DECREMENT_JOB_LIST_INDEXES: delete index p, then decrement from p. Removing 1
		/// from 0,1,2,3 leaves 0,2,3, and the decrement closes the gap to 0,1,2. Decrementing
		/// before the delete would also shift the entry that is about to be deleted.
		/// </summary>
		public const string DELETE_JOB_LIST_ENTRY = "DELETE_JOB_LIST_ENTRY";
		/// <summary>
		/// Removes the object from every job's list at once. No index renumbering follows, so the
		/// affected lists keep gaps.
		/// </summary>
		public const string DELETE_JOB_LIST_ENTRY_BY_ID_AND_CLASS = "DELETE_JOB_LIST_ENTRY_BY_ID_AND_CLASS";
		public const string DECREMENT_JOB_LIST_INDEXES = "DECREMENT_JOB_LIST_INDEXES";
		/// <summary>
		/// The target job id goes in through the {0} token and the source job id through the
		/// marker; ListIndex values are copied unchanged.
		/// </summary>
		public const string COPY_JOB_LIST = "COPY_JOB_LIST";
		public const string CLEAR_LAST_RUNTIME = "CLEAR_LAST_RUNTIME";
		/// <summary>
		/// UPDATE_REFRESH_INFO places a {0} token just before RefreshRateUnits inside the SET list.
		/// It has no CardID filter, so it changes every PTInternalCardInfo row whose RefreshRateNum
		/// is not -1.
		/// </summary>
		public const string GET_REFRESH_INFO = "GET_REFRESH_INFO";
		public const string UPDATE_REFRESH_INFO = "UPDATE_REFRESH_INFO";
		/// <summary>
		/// Both dirty statements set STATUS to 1. The card-or-folder pair takes its table name
		/// through {0}, while the search variant names PTSEARCHSTATUS and also filters by CLASSID.
		/// </summary>
		public const string DIRTY_SEARCH_STATUS = "DIRTY_SEARCH_STATUS";
		public const string GET_CARD_OR_FOLDER_STATUS = "GET_CARD_OR_FOLDER_STATUS";
		public const string DIRTY_CARD_OR_FOLDER_STATUS = "DIRTY_CARD_OR_FOLDER_STATUS";
		public const string GET_SEARCH_STATUS = "GET_SEARCH_STATUS";
		/// <summary>
		/// Returns one row per CLASSID, with its count under the alias N, for the status passed in.
		/// </summary>
		public const string GET_SEARCH_STATUS_COUNT = "GET_SEARCH_STATUS_COUNT";
		public const string GET_CARD_STATUS_COUNT = "GET_CARD_STATUS_COUNT";
		public const string GET_FOLDER_STATUS_COUNT = "GET_FOLDER_STATUS_COUNT";
		/// <summary>
		/// The column name comes through {0} and the setting name through the marker; SET_SETTING
		/// uses the same split.
		/// </summary>
		public const string GET_SETTINGS_AS_OBJECT = "GET_SETTINGS_AS_OBJECT";
		public const string SET_SETTING = "SET_SETTING";
		/// <summary>
		/// The select looks a value up by NAME, but the update targets SETTINGID, so the caller
		/// needs the setting id and not just its name.
		/// </summary>
		public const string UPGRADE_SELECT_SERVERCONFIG_VALUE = "UPGRADE_SELECT_SERVERCONFIG_VALUE";
		public const string UPGRADE_UPDATE_SERVERCONFIG_VALUE = "UPGRADE_UPDATE_SERVERCONFIG_VALUE";

		/// <summary>
		/// Database queries specific to this package.
		/// </summary>
		private static readonly string[][] dbQueries =
			{
				new string [] {"T", "ANSI", GET_SERVER_SCHEDULE, "SELECT a.ObjectID, a.Name, a.IsLocalized, a.Created, a.Locked, a.LastRuntime, a.NextRuntime " + 
								" FROM PTVJobs a, PTJobFolders jf, PTJobServers js" + 
								" WHERE a.FolderID = jf.FolderID AND UPPER(jf.ServerName) = UPPER(js.ServerName) AND UPPER(js.ServerName)=?" + 
								" AND a.NextRuntime > ? ORDER BY a.NextRuntime ASC"},

				new string [] {"T", "ANSI", GET_AUTOMATION_SERVERS, "SELECT UPPER(ServerName), LastUpdated, Status, NetAddress FROM PTJobServers"},
				 
				new string [] {"T", "ANSI", GET_AUTOMATION_SERVER, "SELECT UPPER(ServerName), LastUpdated, Status, NetAddress FROM PTJobServers WHERE UPPER(ServerName)=?"},

				new string [] {"F", "ANSI", UPDATE_AUTOMATION_SERVER, "UPDATE PTJobServers SET LastUpdated=?, Status=? WHERE UPPER(ServerName)=?"},

				new string [] {"F", "ANSI", DELETE_AUTOMATION_SERVER, "DELETE FROM PTJobServers WHERE UPPER(ServerName)=?"},

				new string [] {"F", "ANSI", INSERT_AUTOMATION_SERVER, "INSERT INTO PTJobServers(ServerName, LastUpdated, Status, NetAddress) VALUES(?,?,?,?)"},

				new string [] {"F", "ANSI", DELETE_JOB_FOLDER_ASSIGNMENT, "DELETE FROM PTJobFolders WHERE UPPER(ServerName)=? AND FolderID = ?"},

				new string [] {"F", "ANSI", INSERT_JOB_FOLDER_ASSIGNMENT, "INSERT INTO PTJobFolders(ServerName, FolderID) VALUES(?,?)"},

				new string [] {"F", "ANSI", DELETE_ALL_JOB_FOLDER_ASSIGNMENTS, "DELETE FROM PTJobFolders WHERE UPPER(ServerName)=?"},

				new string [] {"T", "ANSI", QUERY_ALL_JOBS_HISTORY, "SELECT a.JobID, a.Runtime, a.FinishTime, a.Status, a.InstanceID, a.JobName, a.Message, UPPER(a.ServerName), b.NextRuntime " + 
					"FROM {oj PTJobHistory a LEFT OUTER JOIN PTJobs b ON a.JobID =b.ObjectID} WHERE Runtime >= ? AND Runtime <= ? " + 
                    "ORDER BY Runtime DESC"},

				new string [] {"T", "ANSI", QUERY_JOB_HISTORY, "SELECT a.JobID, a.Runtime, a.FinishTime, a.Status, a.InstanceID, a.JobName, a.Message, UPPER(a.ServerName), b.NextRuntime " +
					"FROM {oj PTJobHistory a LEFT OUTER JOIN PTJobs b ON a.JobID =b.ObjectID} WHERE Runtime >= ? AND Runtime <= ? AND JobID =? " + 
                    "ORDER BY Runtime DESC"},

				new string [] {"T", "ANSI", QUERY_OPS_HISTORY_BY_OBJECT, "SELECT JobID, Runtime, OpClassID, OpObjectID, OpName, OpRuntime, Result, Message FROM PTJobOpHistory WHERE Runtime >= ? AND Runtime <= ? AND OpClassID = ? AND OpObjectID =? ORDER BY Runtime DESC, OpRuntime DESC"},

				new string [] {"T", "ANSI", QUERY_OPS_HISTORY_BY_CLASS, "SELECT JobID, Runtime, OpClassID, OpObjectID, OpName, OpRuntime, Result, Message FROM PTJobOpHistory WHERE Runtime >= ? AND Runtime <= ? AND OpClassID = ? ORDER BY Runtime DESC, OpRuntime DESC"},

				new string [] {"T", "ANSI", QUERY_OPS_HISTORY_BY_JOB, "SELECT JobID, Runtime, OpClassID, OpObjectID, OpName, OpRuntime, Result, Message FROM PTJobOpHistory WHERE JobID=? AND Runtime=? ORDER BY Runtime DESC, OpRuntime DESC"},

				new string [] {"F", "ANSI", DELETE_FROM_OPS_HISTORY, "DELETE FROM PTJobOpHistory WHERE Runtime <= ?"},

				new string [] {"F", "ANSI", DELETE_FROM_JOB_HISTORY, "DELETE FROM PTJobHistory WHERE Runtime <= ?"},

				new string [] {"F", "ANSI", INSERT_JOB_HISTORY_RECORD, 
					"INSERT INTO PTJobHistory(JobID, Runtime, Status, InstanceID, JobName, FinishTime, Message, ServerName) "+
					"VALUES(?,?,?,?,?,NULL,NULL,?)"},

				new string [] {"F", "ANSI", UPDATE_JOB_HISTORY_RECORD, 
					"UPDATE PTJobHistory SET FinishTime=?, Status=?, Message=? WHERE JobID=? AND Runtime=?"},

				new string [] {"F", "ANSI", UPDATE_JOB_HISTORY_RECORD_NOT_FINISHED, 
					"UPDATE PTJobHistory SET FinishTime=NULL, Status=?, Message=? WHERE JobID=? AND Runtime=?"},

				new string [] {"F", "ANSI", UPDATE_JOB_HISTORY_RECORD_WITH_INSTANCE, 
					"UPDATE PTJobHistory SET FinishTime=NULL, Status=?, Message=?, InstanceID=? WHERE JobID=? AND Runtime=?"},

				new string [] {"F", "ANSI", INSERT_JOB_OP_HISTORY, "INSERT INTO PTJobOpHistory(JobID, Runtime, OpClassID, OpObjectID, OpName, OpRuntime, Result, Message) VALUES(?,?,?,?,?,?,?,?)"},

				new string [] {"T", "ANSI", QUERY_MOST_RECENT_JOB_OPS_LOG, "SELECT jh.InstanceID FROM PTJobHistory jh, PTJobOpHistory joh WHERE " + 
																		   "jh.jobid=joh.jobid AND jh.runtime=joh.runtime AND " +
																		   "joh.OpClassID=? AND joh.OpObjectID=? AND " + 
																		   "joh.OpRuntime IN (SELECT MAX(OpRuntime) FROM PTJobOpHistory WHERE OpClassID=? and OpObjectID=?)"},

				new string [] {"T", "ANSI", QUERY_JOB_ASSIGNMENTS_BY_SERVER, "SELECT jf.FolderID, af.Name, af.IsLocalized, UPPER(jf.ServerName), js.Status" +
																			 " FROM PTAdminFolders af, PTJobFolders jf, PTJobServers js" + 
																			 " WHERE af.FolderID = jf.FolderID AND UPPER(jf.ServerName) = UPPER(js.ServerName)" +
																			 " AND UPPER(js.ServerName) = ?"},

				new string [] {"T", "ANSI", QUERY_JOB_ASSIGNMENTS_BY_FOLDER, "SELECT af.FolderID, af.Name, af.IsLocalized, UPPER(jf.ServerName), js.Status" +
																			 " FROM PTAdminFolders af, PTJobFolders jf, PTJobServers js" + 
																			 " WHERE af.FolderID = jf.FolderID AND UPPER(jf.ServerName) = UPPER(js.ServerName)" + 
																			 " AND jf.FolderID = ?"},

				new string [] {"T", "ANSI", QUERY_JOBS_BY_OPERATION, "SELECT DISTINCT a.ObjectID, a.Name, a.IsLocalized, a.FolderID, " +
																	 "a.LastRuntime, a.NextRuntime " +
																	 "FROM PTJobs a, PTJobLists jl, PTObjectSecurity os, PTVGroupMembership gm " +
																	 "WHERE gm.UserID=? AND os.GroupID=gm.GroupID AND os.ClassID=256 AND " +
																	 "  a.ObjectID=os.ObjectID " +
																	 "AND a.ObjectID=jl.JobID AND jl.OpClassID=? " + 
																	 "  AND jl.OpObjectID=?"},

				new string [] {"F", "ANSI", DELETE_ALL_JOB_FOLDER_BY_ID, "DELETE FROM PTJobFolders WHERE FolderID = ?"},

				new string [] {"F", "ANSI", DELETE_FROM_JOB_LOGS, "DELETE FROM PTJobLogs WHERE InstanceID < (SELECT MAX(InstanceID) FROM PTJobHistory WHERE Runtime <=?)"},

				new string [] {"T", "ANSI", QUERY_LOG_FOR_SEARCH, "SELECT SEQID FROM PTJOBLOGS WHERE INSTANCEID = ? AND UPPER(LOGLINE) LIKE UPPER(?) {ESCAPE N'~'}"},

				new string [] {"T", "ANSI", QUERY_LOG_LINES, "SELECT SEQID, LogLine FROM PTJobLogs WHERE SeqID > ? AND SeqID <=? AND InstanceID=? ORDER BY SeqID ASC"},

				new string [] {"T", "ANSI", QUERY_LOG_FIND_TEXT, "SELECT SEQID, LOGLINE FROM PTJOBLOGS WHERE SeqID > ? AND SeqID <=? AND INSTANCEID = ? AND UPPER(LOGLINE) LIKE UPPER(?) {ESCAPE N'~'} ORDER BY SEQID ASC"},

				new string [] {"T", "ANSI", QUERY_LOG_COUNT_LINES, "SELECT COUNT(JobID) AS TALLY FROM PTJobLogs WHERE InstanceID=?"},

				new string [] {"T", "ANSI", QUERY_JOB_LIST, "SELECT ListIndex, OpObjectID, OpClassID FROM PTJobLists where JobID=? ORDER BY ListIndex ASC"},

				new string [] {"F", "ANSI", DELETE_JOB_LIST, "DELETE FROM PTJobLists WHERE JobID=?"},

				new string [] {"F", "ANSI", INCREMENT_JOB_LIST_INDEXES, "UPDATE PTJobLists SET ListIndex=ListIndex+1 WHERE JobID=? AND ListIndex >= ?"},

				new string [] {"F", "ANSI", INSERT_JOB_LIST_ENTRY, "INSERT INTO PTJobLists(JobID, OpClassID, OpObjectID, ListIndex) VALUES(?,?,?,?)"},

				new string [] {"F", "ANSI", DELETE_JOB_LIST_ENTRY, "DELETE FROM PTJobLists WHERE JobID=? AND ListIndex =?"},

				new string [] {"F", "ANSI", DELETE_JOB_LIST_ENTRY_BY_ID_AND_CLASS,"DELETE FROM PTJobLists WHERE OpObjectID =? AND OpClassID=?"},

				new string [] {"F", "ANSI", DECREMENT_JOB_LIST_INDEXES, "UPDATE PTJobLists SET ListIndex=ListIndex-1 WHERE JobID=? AND ListIndex >= ?"},

				new string [] {"F", "ANSI", COPY_JOB_LIST,
					"INSERT INTO PTJobLists(JobID,OpClassID,OpObjectID,ListIndex) " +
					"(SELECT {0} AS JobID, OpClassID, OpObjectID, ListIndex FROM PTJobLists WHERE JobID=?)"},

				new string [] {"F", "ANSI", CLEAR_LAST_RUNTIME, "UPDATE PTJobs SET LastRunTime=NULL WHERE ObjectID=?"},

				new string [] {"T", "ANSI", GET_REFRESH_INFO, 
					"SELECT RefreshDate, LastRefreshed, RefreshRateUnits, RefreshRateNum, MissingDeleteUnits, MissingDeleteNum, ExpirationDate, CheckLinkOnly " +
					"FROM PTInternalCardInfo WHERE CardID = ?"},

				new string [] {"F", "ANSI", UPDATE_REFRESH_INFO, 
					"UPDATE PTInternalCardInfo SET {0}RefreshRateUnits = ?, RefreshRateNum = ?, MissingDeleteUnits = ?, "+
					"MissingDeleteNum = ? WHERE RefreshRateNum <> -1"},
					
				new string [] {"F", "ANSI", DIRTY_SEARCH_STATUS, "UPDATE PTSEARCHSTATUS SET STATUS = 1 WHERE OBJECTID=? AND CLASSID=?"},

				new string [] {"T", "ANSI", GET_CARD_OR_FOLDER_STATUS, "SELECT STATUS FROM {0} WHERE OBJECTID=?"},

				new string [] {"F", "ANSI", DIRTY_CARD_OR_FOLDER_STATUS, "UPDATE {0} SET STATUS = 1 WHERE OBJECTID=?"},

				new string [] {"T", "ANSI", GET_SEARCH_STATUS, "SELECT STATUS FROM PTSEARCHSTATUS WHERE OBJECTID=? AND CLASSID=?"},

				new string [] {"T", "ANSI", GET_SEARCH_STATUS_COUNT, "SELECT CLASSID, COUNT(*) N FROM PTSEARCHSTATUS WHERE STATUS=? GROUP BY CLASSID ORDER BY CLASSID"},

				new string [] {"T", "ANSI", GET_CARD_STATUS_COUNT, "SELECT COUNT(*) N FROM PTCARDSTATUS WHERE STATUS=?"},

				new string [] {"T", "ANSI", GET_FOLDER_STATUS_COUNT, "SELECT COUNT(*) N FROM PTFOLDERSTATUS WHERE STATUS=?"},

				new string [] {"T", "ANSI", GET_SETTINGS_AS_OBJECT, "SELECT {0} from PTSUACONFIG WHERE NAME = ?"},

				new string [] {"F", "ANSI", SET_SETTING, "UPDATE PTSUACONFIG SET {0} = ? WHERE NAME = ?"},

				new string [] {"F", "ANSI", UPGRADE_SELECT_SERVERCONFIG_VALUE, "SELECT VALUE FROM PTSERVERCONFIG WHERE NAME = ?"},

				new string [] {"F", "ANSI", UPGRADE_UPDATE_SERVERCONFIG_VALUE, "UPDATE PTSERVERCONFIG SET VALUE = ? WHERE SETTINGID = ?"}
			};

		/// <summary>
		/// Runs once before the first static member access, so instance is set before GetQuery
		/// reads it. The helper itself is not built until the first lookup.
		/// </summary>
		static JobsPkgSQL()
		{
			instance = new JobsPkgSQL();
		}

		public static string GetQuery(string id)
		{
			// Both overloads lock on the type object, so only one helper is created and Init
			// finishes before any lookup, even when threads race on the first call. The helper's
			// GetQuery also runs under this lock.
			lock (typeof(JobsPkgSQL))
			{
				if (instance.helper == null)
				{
					// InternalSession.GetDatabaseService() is called here, on the first lookup
					// rather than at type load, so the database service must be reachable by then.
					// Both overloads carry this same block, so any change to how the helper is
					// built belongs in both.
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.jobs");
					instance.helper.Init();
				}
				// This overload does no token replacement of its own, so statements carrying a {0}
				// token are looked up through the formattingArgs overload.
				return instance.helper.GetQuery(id);
			}
		}

		/// <summary>
		/// Performs the same lookup, then sends the text and formattingArgs through
		/// Global.ReplaceTokens; used for statements whose table, column or value arrives through a
		/// {0} token.
		/// </summary>
		public static string GetQuery(String id, object[] formattingArgs)
		{
			lock (typeof(JobsPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.jobs");
					instance.helper.Init();
				}
				String query = instance.helper.GetQuery(id);
				return Global.ReplaceTokens(query, formattingArgs);
			}
		}

		/// <summary>
		/// Returns the same static array the helper is built from, so the table handed out through
		/// IPkgSQL and the one behind GetQuery are the same object.
		/// </summary>
		public virtual string[][] RegisterQueries()
		{
			return dbQueries;
		}

		/// <summary>
		/// The singleton instance of this helper class.
		/// </summary>
		private static JobsPkgSQL instance;

		/// <summary>
		/// The query helper handles the details of loading query statements from the database.
		/// </summary>
		private OpenQueryHelper helper;
	}
}
