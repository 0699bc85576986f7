namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for a DBForwardOnlyResultSet</summary>
	public interface IOKDBForwardOnlyResultSet
	{
		/// <summary>Gets the next IOKDBRow from the ResultSet.</summary>
		IOKDBRow GetNextRow();
		
		/// <summary>Indicates whether the database rowset is closed or still open for row retrieval.</summary>
		bool IsClosed();
			
		/// <summary>Closes the fetching of rows from the database. Any row fetched before this point
		/// will remain valid but no rows may be fetched after calling this.
		/// </summary>
		void Close();
	} // IOKDBForwardOnlyResultSet
}
