using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{	
	/// <summary> Registry for stored procedure context.  This registry class is a list of 
	/// "registry entries" that contain the index of the out param and how to 
	/// convert it to its proscribed SQL type.
	/// </summary>
	public class DBSPOutParamRegistry
	{
        /// <summary>
        /// Entries stay in insertion order; duplicates of the same index are not filtered.
        /// </summary>
        private readonly IXPList reg = new XPArrayList();
		
		/// <summary> Constructor - no param constructors </summary>
		internal DBSPOutParamRegistry()
		{
			// empty
		}
		
		/// <summary> add a registry entry 
		/// 
		/// </summary>
		/// <param name="index">    index of entry
		/// </param>
		/// <param name="sqlType">  SQL type to convert associated to the given entry index
		/// </param>
		internal virtual void  RegisterParam(int index, int sqlType)
		{			
            // Registering the same index twice means it is read twice, and the later read
            // overwrites the earlier value.
            reg.Add(new DBSPOutParamRegEntry(index, sqlType));			
		}
		
		/// <summary> Retrieves a XPList iterator containing the registry entries in insert-order.
		/// </summary>
		internal virtual IXPEnumerator GetIterator()
		{			
			return reg.GetEnumerator();
		}
		
		/// <summary>    tells whether param reg is empty or not.
		/// </summary>
		/// <returns> param registry empty or not
		/// </returns>
		internal virtual bool IsEmpty()
		{			
            return reg.IsEmpty();
		}
		
		/// <summary> tell the num of registry.
		/// 
		/// </summary>
		/// <returns> param registry size
		/// </returns>
		internal virtual int Size()
		{						
			return reg.GetSize();
		}
	}
}
