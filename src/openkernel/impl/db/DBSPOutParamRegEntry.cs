namespace com.dalrilia.openkernel.impl.db
{	
	/// <summary> Internal representation of a registered out parameter.  We store the sqlType
	/// of a registered parameter in addition to its position index to allow for
	/// generality in stored procedure implementations.  Most registered params
	/// can be stored as CHARs, but to accommodate stored procedures that expect
	/// more sophisticatd SQL conversions, we store the sqlType, so that we may
	/// return the given parameter using its original SQL type conversion.
	/// </summary>
	public class DBSPOutParamRegEntry
	{		
		
		/// <summary>
		/// Position used to read the parameter back from the command's Parameters collection.
		/// </summary>
		internal int index; // the index of the registered out parameter
		/// <summary>
		/// Compared against OKDBConstants values when the out value is read; unrecognised types are
		/// logged and skipped.
		/// </summary>
		internal int sqlType; // the sqlType of the registered out param
		
		
		/// <summary> Constructor of convenience.  Since OracleParameter constructor takes
		/// a sql type of int, it greatly reduces conversion errors to store identical
		/// params here.
		/// </summary>
		internal DBSPOutParamRegEntry(int index, int sqlType)
		{
			this.index = index;
			this.sqlType = sqlType;
		}
		
		/// <summary> Get the index of the entry
		/// </summary>
		internal virtual int GetIndex()
		{			
			return index;
		}
		
		/// <summary> Returns the protocol-specific value of a given SQL type.
		/// </summary>
		internal virtual int GetSQLType()
		{
			return sqlType;
		}
	}
}
