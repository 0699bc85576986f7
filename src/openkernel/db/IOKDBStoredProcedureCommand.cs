using System;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;


namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for DB Stored Procedure Command objects.</summary>
	public interface IOKDBStoredProcedureCommand
	{
		/// <summary>Executes the stored procedure with this Command object in the context of the default transaction.
		/// If no transaction is pending then a default, non-atomic transaction is used.
		/// </summary>
		void Execute();
		
		/// <summary>Executes the stored procedure with this Command object in the context of a specified transaction.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the command
		/// </param>
		void Execute(IOKDBTransaction ptt);
		
		/// <summary>Executes the stored procedure with this Command object in the context of the default transaction.
		/// If no transaction is pending, then a default, non-atomic transaction is used.
		/// </summary>
		IOKDBSPResultSet ExecuteQuery();
		
		/// <summary>Executes the stored procedure with this Command object in the context of a specified transaction.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the command
		/// </param>
		IOKDBSPResultSet ExecuteQuery(IOKDBTransaction ptt);
		
		/// <summary>
		/// Runs the procedure and returns at most maxRows rows as a result set.
		/// </summary>
		IOKDBSPResultSet ExecuteQueryRS(int maxRows);
		
		/// <summary>
		/// Same as above within the given transaction.
		/// </summary>
		IOKDBSPResultSet ExecuteQueryRS(IOKDBTransaction ptt, int maxRows);
		
		/// <summary>
		/// Skips rowsToSkip rows first, then returns at most maxRows.
		/// </summary>
		IOKDBSPResultSet ExecuteQueryRS(IOKDBTransaction ptt, int maxRows, int rowsToSkip);
		
		/// <summary>
		/// Skip-and-limit form using the default transaction.
		/// </summary>
		IOKDBSPResultSet ExecuteQueryRS(int maxRows, int rowsToSkip);



		/// <summary>Registers parameter values for those parameters passed to the stored procedure at commit-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetNull(int index, int sqlType);
		
		/// <summary>Registers parameter values for those parameters passed to the stored procedure at commit-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetInt(int index, int x);

		/// <summary>Registers parameter values for those parameters passed to the stored procedure at commit-time.
		/// This method should be used for constant values; I/O parameters should use <c>O</c>-tagged versions of 
		/// the functions, allowing the attribute to have a structure that tells us to bind it for reads as well as writes.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetFloat(int index, float x);
		
		/// <summary>Registers parameter values for those parameters passed to the stored procedure at commit-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetString(int index, System.String x);

		/// <summary>Registers parameter values for those parameters passed to the stored procedure at commit-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetDate(int index, XPDateTime x);



		/// <summary>
		/// Marks a parameter as output so GetOP* can read it after execution; sqlType gives its
		/// type.
		/// </summary>
		void RegisterOutParameter (int index, int sqlType);
	} // IOKDBStoredProcedureCommand
}
