namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for DB transaction, such as with <code>OKDBCommand</code>.</summary>
	
	public interface IOKDBTransaction
	{
		/// <summary>Begins a database transaction. If the an attempt is made to
		/// begin a transaction with a connection that is already in
		/// a transaction (on the same thread) or interrupted transaction, TransactionAlreadyInProgress
		/// will be thrown. A graceful method for determining if the
		/// connection already has a transaction is to check the return
		/// value. A false result means the transaction failed to
		/// begin.
		/// 
		/// </summary>
		/// <returns> s true always</returns>
		bool Begin();

		/// <summary>Begins a database transaction. If the an attempt is made to
		/// begin a transaction with a connection that is already in
		/// a transaction (on the same thread) or interrupted transaction, TransactionAlreadyInProgress
		/// will be thrown. A graceful method for determining if the
		/// connection already has a transaction is to check the return
		/// value. A false result means the transaction failed to
		/// begin.
		/// 
		/// </summary>
		/// <param name="isolationLevel">a specified isolation level
		/// 
		/// </param>
		/// <returns> always true
		/// </returns>
		bool Begin(int isolationLevel);



		/// <summary>Commits a database transaction.</summary>
		void Commit();
		
		/// <summary>Aborts a database transaction.</summary>
		void Abort();
		
		/// <summary>Gets the transaction's current isolation level.</summary>
		int GetIsolationLevel();

	} // IOKDBTransaction
}
