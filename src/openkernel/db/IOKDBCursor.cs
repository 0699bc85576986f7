using System;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;


namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for Cursor objects.
	/// 
	/// 
	/// </summary>
	public interface IOKDBCursor
	{
		/// <summary>
		/// OBSOLETE: Use Open without the second argument.
		/// Opens the Cursor for retrieval; all attributes passed before this call is made
		/// are automatically passed to the operation, too.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="maxRows">The maximum number of rows that are allowed to be returned.
		/// </param>
		[Obsolete("Use Open w/out the second argument")]
		IOKDBResultSet Open(int maxRows, int rowsToSkip);

		/// <summary>
		/// Opens the Cursor for retrieval; all attributes passed before this call is made
		/// are automatically passed to the operation, too. The Cursor is opened in the context of 
		/// a specified transaction.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="maxRows">The maximum number of rows that are allowed to be returned.
		/// </param>
		IOKDBResultSet Open(int maxRows);

		/// <summary>
		/// OBSOLETE: Use Open without the third argument.
		/// Opens the Cursor for retrieval; all attributes passed before this call is made
		/// are automatically passed to the operation, too. The Cursor is opened in the context of 
		/// a specified transaction.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the Cursor
		/// </param>
		/// <param name="maxRows">The maximum number of rows that are allowed to be returned.
		/// </param>
		[Obsolete("Use Open w/out the third argument")]
		IOKDBResultSet Open(IOKDBTransaction ptt, int maxRows, int rowsToSkip);

		/// <summary>
		/// Opens the Cursor for retrieval; all attributes passed before this call is made
		/// are automatically passed to the operation, too. The Cursor is opened in the context of 
		/// a specified transaction.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the Cursor
		/// </param>
		/// <param name="maxRows">The maximum number of rows that are allowed to be returned
		/// </param>
		IOKDBResultSet Open(IOKDBTransaction ptt, int maxRows);

		/// <summary> 
		/// OBSOLETE: Use OpenAsInverted2DArray without the second argument.
		/// Opens the Cursor as a 2 dimensional array for retrieval; all attributes passed 
		/// before this call is made are automatically passed to the operation, too.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="maxRows">The maximum number of rows that are allowed to be returned.
		/// </param>
		[Obsolete("OBSOLETE: Use OpenAsInverted2DArray without the second argument.")]
		System.Object[][] OpenAsInverted2DArray(int maxRows, int rowsToSkip);


		/// <summary> 
		/// Opens the Cursor as a 2 dimensional array for retrieval; all attributes passed 
		/// before this call is made are automatically passed to the operation, too.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="maxRows">The maximum number of rows that are allowed to be returned.
		/// </param>
		System.Object[][] OpenAsInverted2DArray(int maxRows);


		
		/// <summary> 
		/// OBSOLETE: Use OpenAsInverted2DArray without the third argument.
		/// Opens the Cursor as a 2 dimensional array for retrieval; all attributes passed 
		/// before this call is made are automatically passed to the operation, too. The 
		/// Cursor is opened in the context of a specified transaction.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the Cursor
		/// </param>
		/// <param name="maxRows">The maximum number of rows that are allowed to be returned.
		/// </param>
		[Obsolete("OBSOLETE: Use OpenAsInverted2DArray without the third argument.")]
		System.Object[][] OpenAsInverted2DArray(IOKDBTransaction ptt, int maxRows, int rowsToSkip);

		/// <summary> 
		/// Opens the Cursor as a 2 dimensional array for retrieval; all attributes passed 
		/// before this call is made are automatically passed to the operation, too. The 
		/// Cursor is opened in the context of a specified transaction.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the Cursor
		/// </param>
		/// <param name="maxRows">The maximum number of rows that are allowed to be returned.
		/// </param>
		System.Object[][] OpenAsInverted2DArray(IOKDBTransaction ptt, int maxRows);

		/// <summary> 
		/// Opens the Cursor for "forward only" retrieval.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the Cursor
		/// </param>
		IOKDBForwardOnlyResultSet OpenReader(IOKDBTransaction ptt);
		
		
		/// <summary> 
		/// Opens the Cursor for "forward only" retrieval.
		/// <p />
		/// <b>NOTE:</b> &nbsp; The default transaction is used if <c>Open()</c> 
		/// has not been called yet.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the Cursor
		/// </param>
		IOKDBForwardOnlyResultSet OpenReader(IOKDBTransaction ptt, int rowsToSkip);
		
		/// <summary>Registers parameter values for those parameters passed to the Cursor at Open-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetInt(int index, int x);

		/// <summary>Registers parameter values for those parameters passed to the Cursor at Open-time.
		/// This method should be used for constant values; I/O parameters should use <c>O</c>-tagged versions of 
		/// the functions, allowing the attribute to have a structure that tells us to bind it for reads as well as writes.
                /// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetFloat(int index, float x);

		/// <summary>Registers parameter values for those parameters passed to the Cursor at Open-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetString(int index, System.String x);

		/// <summary>Registers parameter values for those parameters passed to the Cursor at Open-time.
		/// All attributes passed before the first time a "Get" is called on the Cursor are automatically
		/// passed to that operation, too.
		/// </summary>
		void SetDate(int index, XPDateTime x);		
	} // IOKDBCursor
}
