namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for DBCommand objects that are used for a special kind of command used for 
	/// updating a LOB. Most database don't allow you to setup a LOB data within an SQL and instead requires
	/// that you issue a suboperation on a LOB. All other kinds of commands don't know how to execute a 
	/// suboperation thus the need for the IOKDBLOBUpdateCommand interface.
	/// 
	/// 
	/// </summary>
	public interface IOKDBLOBUpdateCommand
	{
		/// <summary>Issues a suboperation against a LOB.
		/// </summary>
		/// <returns>The number of rows affected
		/// </returns>
		int Execute();
		
		/// <summary>Issues a suboperation against a LOB with the transaction.
		/// </summary>
		/// <param name="ptt">The transaction with which to associate the command
		/// </param>
		/// <returns>The number of rows affected
		/// </returns>
		int Execute(IOKDBTransaction ptt);
	} // IOKDBLOBUpdateCommand
}
