namespace com.dalrilia.openkernel.impl.db
{

	/// <summary>- A container class that is used for binding parameter values (in their 
	/// native data types) and a corresponding data type into a 
	/// SQL statement. 
	/// </summary>
	/// <seealso cref="DatabaseService.ExecuteQuery">
	/// 
	/// </seealso>
	public class QueryColumn
	{
		/// <param name="index">column index
		/// </param>
		/// <param name="columnType">DB column type (e.g., IOKDBCursor.DBTYPE_STRING)
		/// </param>
		/// <param name="columnValue">the value of the column
		/// </param>
		internal QueryColumn(int index, int columnType, System.Object columnValue)
		{
			this.index = index;
			this.colType = columnType;
			this.colValue = columnValue;
		}
		/// <summary>
		/// Accessors only expose the values fixed at construction; the value is held as given, in
		/// its native type, and no conversion to the column type happens here.
		/// </summary>
		public virtual int GetIndex()
		{
			return (this.index);
		}
		public virtual int GetColType()
		{
			return (this.colType);
		}
		public virtual System.Object GetValue()
		{
			return (this.colValue);
		}

        internal int index;
        internal int colType;
        internal readonly System.Object colValue;
	}
}
