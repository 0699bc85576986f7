/*
 * Holds six named SQL statements and returns their text through one lazily built OpenQueryHelper.
 * The static constructor fills the query table, and RegisterQueries returns that same table. Each
 * GetQuery overload creates and initializes the helper on its first use, under a lock, and then
 * looks up the statement by its id. The overload that takes arguments also passes the text through
 * Global.ReplaceTokens.
 */
namespace com.dalrilia.server.impl.webservice {
	using IPkgSQL = com.dalrilia.openkernel.util.IPkgSQL;
	using OpenQueryHelper = com.dalrilia.openkernel.util.OpenQueryHelper;
	using Global = com.dalrilia.server.impl.core.Global;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;

	public class WebServicePkgSQL : IPkgSQL {
		public const string SELECT_REMOTESERVER_IS_USED_WEBSERVICE = "SELECT_REMOTESERVER_IS_USED_WEBSERVICE";
		public const string SELECT_USERINTERFACEID = "SELECT_USERINTERFACEID";
		public const string UPDATE_LASTMODIFIED_AUTHSOURCES_FOR_REMOTESERVER = "UPDATE_LASTMODIFIED_AUTHSOURCES_FOR_REMOTESERVER";
		public const string UPDATE_LASTMODIFIED_FEDPORTALS_FOR_REMOTESERVER = "UPDATE_LASTMODIFIED_FEDPORTALS_FOR_REMOTESERVER";
		public const string UPDATE_LASTMODIFIED_FOR_REMOTESERVER = "UPDATE_LASTMODIFIED_FOR_REMOTESERVER";
		public const string UPDATE_LASTMODIFIED_GADGETS_FOR_REMOTESERVER = "UPDATE_LASTMODIFIED_GADGETS_FOR_REMOTESERVER";
		/// <summary>
		/// Each row has a T or F flag, the value "ANSI", a query id constant and the SQL text, in
		/// that order.
		/// </summary>
		private static readonly string[][] dbQueries;

		/// <summary>
		/// Static field initializers run before the static constructor body, so this instance
		/// exists before dbQueries is set; the helper is created later, on first lookup.
		/// </summary>
		private static WebServicePkgSQL instance = new WebServicePkgSQL();

		private OpenQueryHelper helper;

		public WebServicePkgSQL() {
		}

		/// <summary>
		/// Execute some db service functions based on my definitions </summary>
		/// <param name="id"> gives what function to be executed </param>
		/// <returns> the result of the function </returns>
		public static string GetQuery(string id) {
			// The lock covers both the null check and Init, so the helper is built only once and
			// is fully initialized before any lookup.
			lock (typeof(WebServicePkgSQL)) {
				if (instance.helper == null) {
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.webservice");
					instance.helper.Init();
				}
				return instance.helper.GetQuery(id);
			}
		}

		/// <summary>
		/// Execute some db service functions based on my definitions with arguments </summary>
		/// <param name="id"> is the definition for the function </param>
		/// <param name="formattingArgs"> is the arguments for the function </param>
		/// <returns> the result of the function </returns>
		public static string GetQuery(string id, object[] formattingArgs) {
			lock (typeof(WebServicePkgSQL)) {
				// Whichever overload runs first builds the helper, and its package name then
				// applies to every later lookup from either overload.
				if (instance.helper == null) {
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.properties");
					instance.helper.Init();
				}
				string nonconformantsql = instance.helper.GetQuery(id);
				return Global.ReplaceTokens(nonconformantsql, formattingArgs);
			}
		}

		public virtual string[][] RegisterQueries() {
			return dbQueries;
		}

		static WebServicePkgSQL() {
			string[][] @string = new string[6][];
			@string[0] = new string[]{"T", "ANSI", SELECT_REMOTESERVER_IS_USED_WEBSERVICE, "SELECT OBJECTID FROM PTWEBSERVICES WHERE GADGETSERVERID=? "};
			@string[1] = new string[]{"T", "ANSI", SELECT_USERINTERFACEID, "SELECT ObjectID FROM PTUserInterfaces WHERE UniqueID = ?"};
			// Bind the parameters in this order: LASTMODIFIED, LASTMODIFIEDBY, then the remote
			// server id that the subquery matches against GADGETSERVERID.
			@string[2] = new string[]{"F", "ANSI", UPDATE_LASTMODIFIED_AUTHSOURCES_FOR_REMOTESERVER, "UPDATE PTAUTHSOURCES Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE WEBSERVICEID IN " + "(" + "SELECT OBJECTID FROM PTWEBSERVICES WHERE GADGETSERVERID=?" + ")"};
			@string[3] = new string[]{"F", "ANSI", UPDATE_LASTMODIFIED_FEDPORTALS_FOR_REMOTESERVER, "UPDATE PTFEDPORTALS Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE WEBSERVICEID IN " + "(" + "SELECT OBJECTID FROM PTWEBSERVICES WHERE GADGETSERVERID=?" + ")"};
			@string[4] = new string[]{"F", "ANSI", UPDATE_LASTMODIFIED_FOR_REMOTESERVER, "UPDATE PTWEBSERVICES Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE GADGETSERVERID=?"};
			@string[5] = new string[]{"F", "ANSI", UPDATE_LASTMODIFIED_GADGETS_FOR_REMOTESERVER, "UPDATE PTGADGETS Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE WEBSERVICEID IN " + "(" + "SELECT OBJECTID FROM PTWEBSERVICES WHERE GADGETSERVERID=?" + ")"};
		   dbQueries = @string;
		}
	}
}
