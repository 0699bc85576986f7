/*
 * Database constants: SQL type and isolation codes with the same values as DBSQLTypes, database
 * vendor strings, limits on rows skipped and returned, an escape character for SQL patterns,
 * numeric database type ids, a logging component name and codes for kinds of statistic.
 */
using System;
using System.Runtime.InteropServices;

namespace com.dalrilia.openkernel.db
{
    [ComVisible(false)]
    public class OKDBConstants
	{
		public static readonly int BINARY = 1;
		public static readonly int CHAR = 2;
		public const int DATE = 3;
		public static readonly int DECIMAL = 4;
		public const int DOUBLE = 5;
		public const int FLOAT = 6;
		public const int INTEGER = 7;
		public static readonly int NULL = 8;
		public static readonly int NUMERIC = 9;
		public static readonly int BLOB = 10;
		public static readonly int CLOB = 11;
		public static readonly int OTHER = 15;
		public const int TIMESTAMP = 13;
		public const int VARCHAR = 14;
		public static readonly int VARGRAPHIC = 17;
		public static readonly int READ_COMMITTED = 1;
		public static readonly int READ_UNCOMMITTED = 2;
		public static readonly int SERIALIZABLE = 3;
		public const System.String ANSI = "ANSI";
		public const System.String ORACLE = "ORCL";
		public const System.String MSSQL = "MSSQL";
		public const System.String DB2 = "DB2";
		public const System.String EXT_ENABLE = "T";
		public const System.String EXT_DISABLE = "F";
		/// <summary>
		/// Limits for paging: at most 100000 rows may be skipped and 1000000 returned.
		/// </summary>
		public const int MAX_ROWS_TO_SKIP = 100000;
		public const int MAX_ROWS_TO_RETURN = 1000000;
		public const int NCLOB = 12;
		/// <summary>
		/// The specifier below declares this same ~ as the escape character, so the two must change
		/// together.
		/// </summary>
		public const System.String SQL_ESCAPE_SEQ = "~";
		public const System.String SQL_ESCAPE_SEQ_SPECIFIER = " {ESCAPE N'~'}";
		/// <summary> The database types that are used for the dbtype config parameter.
		/// If any new types are added, they must have a unique numeric id.
		/// </summary>
		public const int DB_TYPE_ORACLE = 1;
		public const int DB_TYPE_SQL_SERVER = 2;
		public const int DB_TYPE_DB2 = 3;
		/// <summary> Logging Component Identifier </summary>
		public const System.String LOG_COMPONENT_DATABASE = "OpenKernel.Database";
		/// <summary>
		/// Statistic codes 1 to 7 form their own set, even though their numbers overlap the type
		/// codes above.
		/// </summary>
		public const int SELECT_STAT = 1;
		public const int SELECT_LOAD_STAT = 2;
		public const int UPDATE_STAT = 3;
		public const int DBPROC_STAT = 4;
		public const int TXN_STAT = 5;
		public const int SELECT_RATE_STAT = 6;
		public const int UPDATE_RATE_STAT = 7;
	}
}
