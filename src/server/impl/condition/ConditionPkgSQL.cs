/*
 * Registers the SQL statements used for condition expressions and folder lookups, and hands them
 * out by ID. Each row of dbQueries holds a flag, the SQL dialect, the query ID constant and the
 * statement. Both GetQuery overloads lazily build one shared OpenQueryHelper from that table on
 * first use.
 */
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.condition
{
	public class ConditionPkgSQL : IPkgSQL
	{
		/// <summary>
		/// The folder query concatenates to "... WHERE FolderType!=1 AND FolderType!=0", which
		/// leaves out those two folder types.
		/// </summary>
		private static readonly string[][] dbQueries = new string[][] {
			new string[] { "F", "ANSI", EXPRESSIONSQL_ADD_SUBEXPRESSION, "INSERT INTO PTEXPRESSIONSINEXPRESSIONS(ParentExpressionID, SubExpressionID) VALUES(?,?)" },
			new string[] { "T", "ANSI", EXPRESSIONSQL_QUERY_SUBEXPRESSIONS, "SELECT SubExpressionID FROM PTEXPRESSIONSINEXPRESSIONS WHERE ParentExpressionID=?" },
			new string[] { "F", "ANSI", EXPRESSIONSQL_REMOVE_SUBEXPRESSION, "DELETE FROM PTEXPRESSIONSINEXPRESSIONS WHERE ParentExpressionID=? AND SubExpressionID=?" },
			new string[] { "F", "ANSI", EXPRESSIONSQL_DELETE_EXPRESSION, "DELETE FROM PTEXPRESSIONSINEXPRESSIONS WHERE SubExpressionID=?" },
			new string[] { "T", "ANSI", EXPRESSIONSQL_QUERY_FOLDERS_OF_SUBPORTAL_TYPE, "SELECT FolderID, Name, IsLocalized, FolderType FROM PTAdminFolders WHERE FolderType!=" + 1 + " AND FolderType!=" + 0 },
		};
		private static ConditionPkgSQL instance = new ConditionPkgSQL();

		public const string EXPRESSIONSQL_ADD_SUBEXPRESSION = "EXPRESSIONSQL_ADD_SUBEXPRESSION";
		public const string EXPRESSIONSQL_QUERY_SUBEXPRESSIONS = "EXPRESSIONSQL_QUERY_SUBEXPRESSIONS";
		public const string EXPRESSIONSQL_REMOVE_SUBEXPRESSION = "EXPRESSIONSQL_REMOVE_SUBEXPRESSION";
		public const string EXPRESSIONSQL_DELETE_EXPRESSION = "EXPRESSIONSQL_DELETE_EXPRESSION";
		public const string EXPRESSIONSQL_QUERY_FOLDERS_OF_SUBPORTAL_TYPE = "EXPRESSIONSQL_QUERY_FOLDERS_OF_SUBPORTAL_TYPE";

		private OpenQueryHelper helper;

		public ConditionPkgSQL()
		{
		}
		public static string GetQuery(string id)
		{
			// Locking on the type means the helper is created and initialized only once, even when
			// threads call at the same time; both overloads take the same lock.
			lock (typeof(ConditionPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.condition");
					instance.helper.Init();
				}
				return instance.helper.GetQuery(id);
			}
		}


		public static string GetQuery(string id, object[] formattingArgs)
		{
			lock (typeof(ConditionPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.condition");
					instance.helper.Init();
				}
				string query = instance.helper.GetQuery(id);
				// The statement is looked up as in the other overload, then Global.ReplaceTokens
				// fills its tokens from formattingArgs.
				return Global.ReplaceTokens(query, formattingArgs);
			}
		}

		/// <summary>
		/// Returns the same table the helper is built from.
		/// </summary>
		public virtual string[][] RegisterQueries()
		{
			return dbQueries;
		}
	}
}
