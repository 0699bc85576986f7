/*
 * Integer codes for SQL column types and transaction isolation levels, with default isolation
 * levels for each database and a lookup that turns a type code into its name.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.db;

using com.dalrilia.openfoundation;
namespace com.dalrilia.openkernel.db
{
	[ComVisible(false)]
	public class DBSQLTypes
	{
		public const int BINARY = 1;
		public const int CHAR = 2;
		public const int DATE = 3;
		public const int DECIMAL = 4;
		public const int DOUBLE = 5;
		public const int FLOAT = 6;
		public const int INTEGER = 7;
		public const int NULL = 8;
		public const int NUMERIC = 9;
		public const int BLOB = 10;
		public const int CLOB = 11;
		public const int NCLOB = 12;
		public const int TIMESTAMP = 13;
		public const int VARCHAR = 14;
		public const int OTHER = 15;
		public const int GRAPHIC = 16;
		public const int VARGRAPHIC = 17;
		/// <summary>
		/// Isolation codes reuse the values 1 to 3, which BINARY, CHAR and DATE also use, so the
		/// two sets must not be mixed.
		/// </summary>
		public const int READ_COMMITTED = 1;
		public const int READ_UNCOMMITTED = 2;
		public const int SERIALIZABLE = 3;
		public const int SQLSERVER_DEFAULT_ISOLATION_LEVEL = READ_UNCOMMITTED;
		public const int ORACLE_DEFAULT_ISOLATION_LEVEL = READ_COMMITTED;
		public const int DB2_DEFAULT_ISOLATION_LEVEL = READ_UNCOMMITTED;
		
		/// <summary>
		/// Returns the upper-case name for thirteen of the type codes. NCLOB, OTHER, GRAPHIC,
		/// VARGRAPHIC and any unlisted number give "UNKNOWN"; for example, 14 gives "VARCHAR" and
		/// 12 gives "UNKNOWN".
		/// </summary>
		public static System.String GetStringForDBSQLType(int sqlType)
		{
			
			switch (sqlType)
			{
				
				case VARCHAR:  return "VARCHAR";

				case BINARY:  return "BINARY";

				case CHAR:  return "CHAR";
				
				case DATE:  return "DATE";
				
				case DECIMAL:  return "DECIMAL";
				
				case DOUBLE:  return "DOUBLE";
				
				case FLOAT:  return "FLOAT";
				
				case INTEGER:  return "INTEGER";
				
				case NULL:  return "NULL";
				
				case BLOB:  return "BLOB";
				
				case CLOB:  return "CLOB";
				
				case TIMESTAMP:  return "TIMESTAMP";
				
				case NUMERIC:  return "NUMERIC";
			}
			return "UNKNOWN";
		}
	}
}
