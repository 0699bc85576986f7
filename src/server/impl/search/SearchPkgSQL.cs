/*
 * Holds the search package's SQL statements as a static table of rows keyed by string IDs, and
 * returns their text by ID. The static constructor builds the table and a single instance. The
 * first GetQuery call, from either overload, creates an OpenQueryHelper over that table with the
 * database service from InternalSession and calls Init on it. Every later lookup goes through that
 * same helper. Both lookups run under a lock on the type, so the helper is created once and
 * lookups are serialized; RegisterQueries exposes the same table through the IPkgSQL interface.
 */
namespace com.dalrilia.server.impl.search
{
	using IPkgSQL = com.dalrilia.openkernel.util.IPkgSQL;
	using OpenQueryHelper = com.dalrilia.openkernel.util.OpenQueryHelper;
	using Global = com.dalrilia.server.impl.core.Global;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;

	public class SearchPkgSQL : IPkgSQL
	{
		/// <summary>
		/// Each ID constant's value is its own name. The rows in dbQueries carry these values in
		/// their third column, which is the key that GetQuery is called with.
		/// </summary>
		public const string TEST = "TEST";
		public const string UPDATE_SAVED_SEARCH_LAST_MOD = "UPDATE_SAVED_SEARCH_LAST_MOD";
		public const string DELETE_ALL_BEST_BETS = "DELETE_ALL_BEST_BETS";
		public const string DELETE_ALL_BEST_BET_TARGETS = "DELETE_ALL_BEST_BET_TARGETS";
		public const string DELETE_BEST_BETS = "DELETE_BEST_BETS";
		public const string DELETE_BEST_BET_TARGETS = "DELETE_BEST_BET_TARGETS";
		public const string INSERT_BEST_BET = "INSERT_BEST_BET";
		public const string INSERT_BEST_BET_TARGET = "INSERT_BEST_BET_TARGET";
		public const string QUERY_ALL_BEST_BET_LIST = "QUERY_ALL_BEST_BET_LIST";
		public const string QUERY_ALL_BEST_BET_LIST_COUNT = "QUERY_ALL_BEST_BET_LIST_COUNT";
		public const string QUERY_ALL_BEST_BET_TARGETS = "QUERY_ALL_BEST_BET_TARGETS";
		public const string QUERY_SEARCH_BEST_BET_LIST = "QUERY_SEARCH_BEST_BET_LIST";
		public const string QUERY_SEARCH_BEST_BET_LIST_COUNT = "QUERY_SEARCH_BEST_BET_LIST_COUNT";
		public const string QUERY_SEARCH_LIKE_BEST_BET_LIST = "QUERY_SEARCH_LIKE_BEST_BET_LIST";
		public const string QUERY_SEARCH_LIKE_BEST_BET_LIST_COUNT = "QUERY_SEARCH_LIKE_BEST_BET_LIST_COUNT";
		public const string QUERY_BEST_BET_TARGETS = "QUERY_BEST_BET_TARGETS";
		public const string QUERY_FIND_BBTRIGGER_BY_TARGET = "QUERY_FIND_BBTRIGGER_BY_TARGET";
		public const string QUERY_LINKED_COMMUNITIES = "QUERY_LINKED_COMMUNITIES";
		public const string QUERY_COMMUNITIES_FOR_USER = "QUERY_COMMUNITIES_FOR_USER";
		public const string QUERY_COLLAB_CLICKTHRU_INFO = "QUERY_COLLAB_CLICKTHRU_INFO";
		public const string QUERY_COLLAB_PROJECTS_FOR_COMMUNITY = "QUERY_COLLAB_PROJECTS_FOR_COMMUNITY";
		public const string STORE_SAVED_SEARCH_ID = "STORE_SAVED_SEARCH_ID";
		public const string REMOVE_OBJECT_PROPERTIES = "REMOVE_OBJECT_PROPERTIES";
		public const string REMOVE_OBJECT_SECURITY = "REMOVE_OBJECT_SECURITY";
		public const string REMOVE_ADMIN_FOLDER_OBJECTS = "REMOVE_ADMIN_FOLDER_OBJECTS";
		public const string SELECT_PUBLICATION_INFO = "SELECT_PUBLICATION_INFO";
		public const string SELECT_PUBLICATION_INFO_TYPE = "SELECT_PUBLICATION_INFO_TYPE";
		public const string SELECT_PUBLICATION_SECURITY = "SELECT_PUBLICATION_SECURITY";
		public const string SELECT_ALL_SAVED_SEARCHES = "SELECT_ALL_SAVED_SEARCHES";
		public const string QUERY_PROPERTY_REF_LIST = "QUERY_PROPERTY_REF_LIST";
		public const string QUERY_CONTENT_PORTLETS = "QUERY_CONTENT_PORTLETS";
		public const string QUERY_ALL_SNAPSHOT_PORTLETS = "QUERY_ALL_SNAPSHOT_PORTLETS";
		public const string QUERY_PROPERTY_REF = "QUERY_PROPERTY_REF";
		public const string INSERT_SQ_PROPERTY_REF = "INSERT_SQ_PROPERTY_REF";
		public const string UPGRADE_SELECT_EXISTING_BESTBETS = "UPGRADE_SELECT_EXISTING_BESTBETS";
		public const string INSERT_BEST_BET_UPGRADE = "INSERT_BEST_BET_UPGRADE";
		/// <summary>
		/// Each inner array is one row of four strings: a "T" or "F" flag, a dialect tag ("ANSI",
		/// "MSSQL", "ORCL" or "DB2"), a query ID and the SQL text. One ID can appear in several
		/// rows with different dialect tags, as QUERY_LINKED_COMMUNITIES does.
		/// </summary>
		private static readonly string[][] dbQueries;
		/// <summary>
		/// Created in the static constructor, so it is set before any static method can run; it
		/// serves as the holder of the helper.
		/// </summary>
		private static SearchPkgSQL instance;

		/// <summary>
		/// Stays null until the first GetQuery call; both overloads check and set it while holding
		/// the type lock.
		/// </summary>
		private OpenQueryHelper helper;

		public SearchPkgSQL()
		{
		}

		/// <summary>
		/// Returns the SQL text for id through the helper. Because the null check and the creation
		/// both happen inside the lock, concurrent first callers build and Init the helper only
		/// once. The database service must be obtainable from InternalSession by the time of the
		/// first call.
		/// </summary>
		public static string GetQuery(string id)
		{
			lock (typeof(SearchPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.search");
					instance.helper.Init();
				}
				return instance.helper.GetQuery(id);
			}
		}

		/// <summary>
		/// Repeats the lazy setup of the single-argument overload, and whichever overload runs
		/// first creates the helper, so the two copies must stay alike. Most rows take values
		/// through ? markers, but STORE_SAVED_SEARCH_ID carries {0} and {1} tokens in its text.
		/// This overload passes the fetched text and formattingArgs to Global.ReplaceTokens before
		/// returning.
		/// </summary>
		public static string GetQuery(string id, object[] formattingArgs)
		{
			lock (typeof(SearchPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.search");
					instance.helper.Init();
				}
				string query = instance.helper.GetQuery(id);
				return Global.ReplaceTokens(query, formattingArgs);
			}
		}

		/// <summary>
		/// Returns the static table itself rather than a copy, so any change a caller makes to its
		/// rows changes dbQueries.
		/// </summary>
		public virtual string[][] RegisterQueries()
		{
			return dbQueries;
		}

		/// <summary>
		/// Assigns dbQueries before creating instance. The runtime runs this once before the first
		/// access to a static member, so GetQuery never finds instance null.
		/// </summary>
		static SearchPkgSQL()
		{
			// Statements take values through ? markers in the order written. For example,
			// INSERT_BEST_BET binds lastmodified_t, searchstring, setupsearchtext and localelang
			// in that order, and QUERY_COMMUNITIES_FOR_USER has two markers that both need the
			// user ID. The three QUERY_LINKED_COMMUNITIES rows express one test, that smf2.gid
			// starts with smf1.gid, in each dialect's syntax: + concatenation before '%' for SQL
			// Server, || for Oracle, and LOCATE(...)=1 for DB2. QUERY_ALL_BEST_BET_TARGETS orders
			// by search string and then rank, so each trigger's targets come out together in rank
			// order.
			dbQueries = new string[][] {new string[] {"F", "ANSI", DELETE_ALL_BEST_BETS, "DELETE FROM PTBestBets"}, new string[] {"F", "ANSI", DELETE_ALL_BEST_BET_TARGETS, "DELETE FROM PTBestBetTargets"}, new string[] {"F", "ANSI", DELETE_BEST_BETS, "DELETE FROM PTBestBets where searchstring = ?"}, new string[] {"F", "ANSI", DELETE_BEST_BET_TARGETS, "DELETE FROM PTBestBetTargets where searchstring = ?"}, new string[] {"F", "ANSI", INSERT_BEST_BET, "INSERT INTO PTBestBets(lastmodified_t, searchstring, setupsearchtext, localelang) VALUES (?,?,?,?)"}, new string[] {"F", "ANSI", INSERT_BEST_BET_TARGET, "INSERT INTO PTBestBetTargets(SearchString, ID, TYPE, NAME, RANK) VALUES (?,?,?,?,?)"}, new string[] {"T", "ANSI", QUERY_ALL_BEST_BET_LIST, "SELECT searchstring, setupsearchtext FROM PTBestBets order by searchstring"}, new string[] {"T", "ANSI", QUERY_ALL_BEST_BET_LIST_COUNT, "SELECT count(searchstring) FROM PTBestBets"}, new string[] {"T", "ANSI", QUERY_ALL_BEST_BET_TARGETS, "SELECT BBT.SearchString, BBT.ID, BBT.TYPE, BBT.NAME, BBT.RANK, BB.LOCALELANG FROM PTBestBets BB, PTBestBetTargets BBT WHERE BB.SearchString = BBT.SearchString ORDER BY BBT.SearchString, BBT.RANK"}, new string[] {"T", "ANSI", QUERY_SEARCH_BEST_BET_LIST, "SELECT searchstring, setupsearchtext FROM PTBestBets where searchstring = ? order by searchstring"}, new string[] {"T", "ANSI", QUERY_SEARCH_BEST_BET_LIST_COUNT, "SELECT count(searchstring) FROM PTBestBets where searchstring = ?"}, new string[] {"T", "ANSI", QUERY_SEARCH_LIKE_BEST_BET_LIST, "SELECT searchstring, setupsearchtext FROM PTBestBets where searchstring LIKE ? order by searchstring"}, new string[] {"T", "ANSI", QUERY_SEARCH_LIKE_BEST_BET_LIST_COUNT, "SELECT count(searchstring) FROM PTBestBets where searchstring LIKE ?"}, new string[] {"T", "ANSI", QUERY_BEST_BET_TARGETS, "SELECT ID, TYPE, NAME, RANK from PTBestBetTargets where SearchString = ? ORDER BY RANK"}, new string[] {"T", "ANSI", QUERY_FIND_BBTRIGGER_BY_TARGET, "SELECT SearchString from PTBestBetTargets where ID = ? and TYPE = ? and rank = ?"}, new string[] {"T", "ANSI", QUERY_COLLAB_CLICKTHRU_INFO, "SELECT gadgetID, collabServerURL FROM CSVPORTALGATEWAYDATA"}, new string[] {"T", "ANSI", QUERY_COLLAB_PROJECTS_FOR_COMMUNITY, "SELECT value1 FROM CSVPREFERENCE WHERE communityid=? order by value1"}, new string[] {"T", "ANSI", QUERY_COMMUNITIES_FOR_USER, "SELECT distinct c.ObjectID as objectid FROM PTCommunities c, PTCommSecurity cs, PTVGroupMembership gm, (SELECT distinct mc.CommunityID FROM PTMyCommunities mc, PTVGroupMembership gm WHERE gm.GroupID=mc.GroupID and gm.UserID=?) mc2 WHERE gm.GroupID=cs.GroupID and gm.UserID=? AND c.ObjectID=cs.ObjectID AND c.ObjectID=mc2.CommunityID"}, new string[] {"T", "MSSQL", QUERY_LINKED_COMMUNITIES, "select c.objectid from ptcommunities c, ptsitemapfolders smf1, ptsitemapfolders smf2, ptsitemaplinks sml where c.sitemaprootid=smf1.objectid and sml.linkclassid=? and sml.linkobjectid=? and sml.parentfolderid=smf2.objectid and smf2.gid like smf1.gid + '%'"}, new string[] {"T", "ORCL", QUERY_LINKED_COMMUNITIES, "select c.objectid from ptcommunities c, ptsitemapfolders smf1, ptsitemapfolders smf2, ptsitemaplinks sml where c.sitemaprootid=smf1.objectid and sml.linkclassid=? and sml.linkobjectid=? and sml.parentfolderid=smf2.objectid and smf2.gid like smf1.gid || '%'"}, new string[] {"T", "DB2", QUERY_LINKED_COMMUNITIES, "select c.objectid from ptcommunities c, ptsitemapfolders smf1, ptsitemapfolders smf2, ptsitemaplinks sml where c.sitemaprootid=smf1.objectid and sml.linkclassid=? and sml.linkobjectid=? and sml.parentfolderid=smf2.objectid and LOCATE(smf1.gid, smf2.gid)=1"}, new string[] {"T", "ANSI", TEST, "select objectid, name from ptsavedsearches"}, new string[] {"F", "ANSI", UPDATE_SAVED_SEARCH_LAST_MOD, "UPDATE PTSavedSearches SET LastModified=? WHERE ObjectID=?"}, new string[] {"T", "ANSI", QUERY_CONTENT_PORTLETS, "SELECT g.OBJECTID FROM PTGADGETS g, PTWEBSERVICES ws, (SELECT OBJECTID FROM PTMigration WHERE UUID='{CB003B29-AA89-4F29-AC61-B67AA80D0C2D}') m WHERE ws.GADGETSERVERID=m.OBJECTID and g.WEBSERVICEID=ws.OBJECTID"}, new string[] {"T", "ANSI", QUERY_PROPERTY_REF_LIST, "SELECT CLASSID, OBJECTID FROM PTPROPERTYDATA_REF where PROPERTYID=80 AND VALUE=? ORDER BY PAGEID ASC"}, new string[] {"F", "ANSI", QUERY_ALL_SNAPSHOT_PORTLETS, "SELECT OBJECTID FROM PTGADGETS WHERE TEMPLATEID=1 ORDER BY OBJECTID ASC"}, new string[] {"F", "ANSI", QUERY_PROPERTY_REF, "SELECT VALUE FROM PTPROPERTYDATA_REF where PROPERTYID=80 AND CLASSID=? AND OBJECTID=? ORDER BY PAGEID ASC"}, new string[] {"F", "ANSI", INSERT_SQ_PROPERTY_REF, "INSERT INTO PTPROPERTYDATA_REF (OBJECTID, CLASSID, PROPERTYID, PAGEID, VALUE) VALUES (?,?,?,?,?)"}, new string[] {"F", "ANSI", REMOVE_OBJECT_PROPERTIES, "DELETE FROM PTOBJECTPROPERTIES WHERE CLASSID = 33 AND OBJECTID IN (SELECT OBJECTID FROM PTPUBLICATIONS)"}, new string[] {"F", "ANSI", REMOVE_OBJECT_SECURITY, "DELETE FROM PTOBJECTSECURITY WHERE CLASSID = 33 AND OBJECTID IN (SELECT OBJECTID FROM PTPUBLICATIONS)"}, new string[] {"F", "ANSI", REMOVE_ADMIN_FOLDER_OBJECTS, "DELETE FROM PTADMINFOLDEROBJECTS WHERE CLASSID = 33 AND OBJECTID IN (SELECT OBJECTID FROM PTPUBLICATIONS)"}, new string[] {"T", "ANSI", SELECT_PUBLICATION_INFO, "SELECT OBJECTID, NAME, FOLDERID, DESCRIPTION FROM PTPUBLICATIONS"}, new string[] {"T", "ANSI", SELECT_PUBLICATION_INFO_TYPE, "SELECT VALUETYPE, SEARCHABLE FROM PTPROPERTIES WHERE OBJECTID = ?"}, new string[] {"T", "ANSI", SELECT_PUBLICATION_SECURITY, "SELECT GROUPID, ACCESSLEVEL FROM PTPUBSECURITY WHERE OBJECTID = ?"}, new string[] {"T", "ANSI", SELECT_ALL_SAVED_SEARCHES, "SELECT OBJECTID FROM PTSAVEDSEARCHES"}, new string[] {"F", "ANSI", STORE_SAVED_SEARCH_ID, "UPDATE PTPUBLICATIONS SET SAVEDSEARCHID = {0} WHERE OBJECTID = {1}"}, new string[] {"T", "ANSI", UPGRADE_SELECT_EXISTING_BESTBETS, "SELECT SEARCHSTRING, ID1, TYPE1, NAME1, ID2, TYPE2, NAME2, ID3, TYPE3, NAME3 FROM PTBESTBETS ORDER BY SEARCHSTRING"}, new string[] {"F", "ANSI", INSERT_BEST_BET_UPGRADE, "INSERT INTO PTBestBets(lastmodified_t, searchstring, setupsearchtext, localelang, ID1, TYPE1, NAME1) VALUES (?,?,?,?, 'cannot be null', 'cannot be null', 'cannot be null')"}};
			// Created last, after the table exists; the public constructor sets nothing, so helper
			// starts out null.
			instance = new SearchPkgSQL();
		}
	}

}
