/*
 * Registers three ANSI SQL statements for portlet data and returns them by ID through a query
 * helper held by one static instance. The static constructor builds the query table and that
 * instance. The first GetQuery call, under a lock on the type, creates the helper from the
 * database service and initializes it. Later calls reuse the same helper.
 */
using System;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet
{
	public class GadgetPkgSQL : IPkgSQL
	{
	    public GadgetPkgSQL()
		{
		}

		public static string GetQuery(String id)
		{
			lock (typeof (GadgetPkgSQL))
			{
				if (instance.helper == null)
				{
				    instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.portlet");
					instance.helper.Init();
				}
				return instance.helper.GetQuery(id);
			}
		}

		public static string GetQuery(String id, Object[] formattingArgs)
		{
			lock(typeof(GadgetPkgSQL))
			{
                if (instance.helper == null)
                {
                    instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.portlet");
					instance.helper.Init();
				}
				String query = instance.helper.GetQuery(id);
				return Global.ReplaceTokens(query, formattingArgs);
			}
		}

		public virtual String[][] RegisterQueries()
		{
			return dbQueries;
		}

		public const String GADGET_QUERY_MANDATORY_GROUPS = "GADGET_QUERY_MANDATORY_GROUPS";
		public const String UPDATE_LAST_MODIFIED_FOR_WEB_SERVICE = "UPDATE_LAST_MODIFIED_FOR_WEB_SERVICE";
		public const String WEB_SERVICE_IS_USED_GADGET = "WEB_SERVICE_IS_USED_GADGET";

		private static readonly String[][] dbQueries;
		static GadgetPkgSQL()
		{
			String [][] queries = new String[3][];
			// Each row holds four strings: a flag (T for the two SELECTs, F for the UPDATE), the
			// dialect, the ID used by GetQuery, and the SQL text with ? placeholders.
			queries[0] = new String[4] {"T", "ANSI", GADGET_QUERY_MANDATORY_GROUPS, "SELECT ug.Name, ug.ObjectID, ug.IsLocalized FROM PTUserGroups ug, PTMandGadgets mg, PTGadgetSecurity gs WHERE ug.ObjectID = mg.GroupID AND mg.GadgetID=? AND gs.ObjectID = mg.GadgetID AND gs.GroupID = mg.GroupID AND gs.ClassID = 43"};
			queries[1] = new String[4] {"F", "ANSI", UPDATE_LAST_MODIFIED_FOR_WEB_SERVICE, "UPDATE PTGadgets Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE WEBSERVICEID=?"};
			queries[2] = new String[4] {"T", "ANSI", WEB_SERVICE_IS_USED_GADGET, "SELECT OBJECTID FROM PTGadgets WHERE WEBSERVICEID=? "};
			dbQueries = queries;

			// make an instances of this pkg so that the helper get initialized
			instance = new GadgetPkgSQL();
		}

		private OpenQueryHelper helper;

		// an instance of this class
		private static GadgetPkgSQL instance;
	}
}
