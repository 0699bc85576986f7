using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.db
{
	/// <summary>
	/// The database service: creates cursors, commands, stored procedure commands and
	/// transactions on its pooled connections.
	/// </summary>
	public interface IOKDatabaseService
	{
		IOKDBCursor CreatePTCursor(string queryText);
		IOKDBCursor CreatePTCursor(string queryText, int timeout);
		IOKDBCommand CreatePTCommand(string commandText);
		IOKDBCommand CreatePTCommand(string commandText, int timeout);
		IOKDBStoredProcedureCommand CreatePTStoredProcedureCommand(string procedureText);
		IOKDBTransaction CreatePTTransaction();
		/// <summary>1 = Oracle, 2 = SQL Server, 3 = DB2 (OKDBConstants.DB_TYPE_*).</summary>
		int GetDatabaseType();
		XPDateTime GetDatabaseTime();
		void RegisterSQLCallbackListener(IOKSQLCallbackListener listener);
	}
}
