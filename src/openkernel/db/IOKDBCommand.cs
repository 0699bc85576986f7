using System;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;


namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for DB Command objects.
	/// 
	/// 
	/// </summary>
	public interface IOKDBCommand
	{
		/// <summary>Executes an SQL statement with this Command object in the context of any pending transaction.
		/// If no transaction is pending, then a default, non-atomic transaction is used.
		/// </summary>
		/// <returns>The number of rows affected</returns>
		int Execute();


		/// <summary>Executes an SQL statement with this Command object in the context of a specified transaction.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the command</param>
		/// <returns>The number of rows affected</returns>
		int Execute(IOKDBTransaction ptt);

		/// <summary>Makes a batch of commands that can later be executed together in the context of a specified transaction.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the command</param>
		void AddBatch(IOKDBTransaction ptt);

		/// <summary>Executes all commands that have been batched up for this Command in the context of a specified transaction.
		/// Then it clears the batch.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the command</param>
		int[] ExecuteBatch(IOKDBTransaction ptt);

		/// <summary>Registers parameter values for those parameters passed to the command at commit-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetInt(int index, int x);

		/// <summary>Registers parameter values for those parameters passed to the command at commit-time.
		/// This method should be used for constant values; I/O parameters should use <c>O</c>-tagged versions of 
		/// the functions, allowing the attribute to have a structure that tells us to bind it for reads as well as writes.
                /// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetFloat(int index, float x);


		/// <summary>Registers parameter values for those parameters passed to the command at commit-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetString(int index, System.String x);

		/// <summary>Registers parameter values for those parameters passed to the command at commit-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetDate(int index, XPDateTime x);
		
		
		/// <summary>
		/// Binds a SQL NULL; sqlType gives the column type since null carries none.
		/// </summary>
		void SetNull(int index, int sqlType);

		/// <summary>
		/// Binds binary data as a BLOB parameter.
		/// </summary>
		void  SetBlob(int index, byte[] val);

		/// <summary>
		/// Binds character data as a CLOB parameter.
		/// </summary>
		void  SetClob(int index, System.Char[] val);

		/// <summary>
		/// Binds character data as an NCLOB parameter.
		/// </summary>
		void  SetNClob(int index, System.Char[] val);
				
	} // IOKDBCommand
}
