namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for a DBResultSet</summary>
	public interface IOKDBResultSet
	{
		/// <summary>Get information about an IOKDBRow.</summary>
		/// <param name="index">The row in the ResultSet that we want information on.
		/// </param>
		IOKDBRow GetRow(int index);
		
		/// <summary>Indicates whether the result set is empty</summary>
		bool IsEmpty();
		
		/// <summary>Returns the number of rows in this result set.</summary>
		int GetNumRows();
	} // IOKDBResultSet
}
