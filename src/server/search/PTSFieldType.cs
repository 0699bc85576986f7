using System;

namespace com.dalrilia.server.search
{
	
	/// <summary>
	/// Type-safe enumeration: the private constructor limits instances to the fields below, so
	/// compare by reference.
	/// </summary>
	public class PTSFieldType
	{
		
		/// <summary>
		/// Blocks outside construction, so no other instances can appear and reference equality
		/// holds.
		/// </summary>
		private PTSFieldType()
		{
		}
		
		/// <summary>Base String type for property fields. </summary>
		public static readonly PTSFieldType STRING = new PTSFieldType();
		
		/// <summary>Base Integer type for property fields. </summary>
		public static readonly PTSFieldType INT = new PTSFieldType();
		
		/// <summary>Base Float type for property fields. </summary>
		public static readonly PTSFieldType FLOAT = new PTSFieldType();
		
		/// <summary>Base Boolean type for property fields. </summary>
		public static readonly PTSFieldType BOOLEAN = new PTSFieldType();
		
		/// <summary> Base Datetime type for property fields. </summary>
		public static readonly PTSFieldType DATETIME = new PTSFieldType();
	}
}
