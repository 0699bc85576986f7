// Stand-in: the shared core of the DDTek.* ADO.NET providers, handing every call on to Npgsql and PostgreSQL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace DDTek.Bridge
{
	/// <summary>Turns the providers' SQL (? markers, ODBC escapes, DB2 registers) into PostgreSQL's.</summary>
	internal static class Dialect
	{
		/// <summary>
		/// Markers become @p1, @p2 … in order; {oj x} and {fn x} become x, {call x} CALL x and
		/// {escape x} ESCAPE x. Quoted text and comments are copied unchanged.
		/// </summary>
		internal static string ToPostgres(string sql, out int markers)
		{
			StringBuilder sb = new StringBuilder(sql.Length + 16);
			int open = 0, i = 0, n = sql.Length;
			markers = 0;
			string head = sql.TrimStart();
			if (head.StartsWith("SET PATH", StringComparison.OrdinalIgnoreCase))
			{
				// DB2 resolves procedure names on its path; PostgreSQL on its search_path.
				return "SET search_path TO " + head.Substring(8).Trim().TrimStart('=').Trim();
			}
			while (i < n)
			{
				char c = sql[i];
				int j = i + 1;
				if (c == '\'' || c == '"')
				{
					while (j < n && !(sql[j] == c && (j + 1 >= n || sql[j + 1] != c))) j += (sql[j] == c) ? 2 : 1;
					j = Math.Min(j + 1, n);
					sb.Append(sql, i, j - i);
				}
				else if (c == '-' && j < n && sql[j] == '-' || c == '/' && j < n && sql[j] == '*')
				{
					j = (c == '-') ? sql.IndexOf('\n', i) : sql.IndexOf("*/", i + 2);
					j = (j < 0) ? n : (c == '-' ? j : j + 2);
					sb.Append(sql, i, j - i);
				}
				else if (c == '?')
				{
					sb.Append("@p").Append(++markers);
				}
				else if (c == '{')
				{
					while (j < n && char.IsWhiteSpace(sql[j])) j++;
					int k = j;
					while (k < n && char.IsLetter(sql[k])) k++;
					string word = sql.Substring(j, k - j).ToLowerInvariant();
					if (word == "oj" || word == "fn" || word == "call" || word == "escape")
					{
						sb.Append(' ').Append(word == "call" || word == "escape" ? word.ToUpperInvariant() + " " : "");
						open++;
						j = k;
					}
					else sb.Append(c);
				}
				else if (c == '}' && open > 0)
				{
					open--;
					sb.Append(' ');
				}
				else if (char.IsLetter(c) || c == '_')
				{
					while (j < n && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '$')) j++;
					string word = sql.Substring(i, j - i);
					int k = j;
					while (k < n && char.IsWhiteSpace(sql[k])) k++;
					int m = k;
					while (m < n && char.IsLetter(sql[m])) m++;
					string next = sql.Substring(k, m - k).ToUpperInvariant();
					if (word.Equals("CURRENT", StringComparison.OrdinalIgnoreCase) && k > j
						&& (next == "TIMESTAMP" || next == "DATE" || next == "TIME"))
					{
						sb.Append("CURRENT_").Append(next);
						j = m;
					}
					else if (word.Equals("VARGRAPHIC", StringComparison.OrdinalIgnoreCase)) sb.Append("VARCHAR");
					else sb.Append(word);
				}
				else
				{
					sb.Append(c);
				}
				i = j;
			}
			// UPDATE t SET t.c = …, t.d = …: DB2 takes a table qualifier on a SET target, PostgreSQL does not.
			string pg = sb.ToString().Trim();
			if (Regex.IsMatch(pg, @"^(/\*.*?\*/\s*)*UPDATE\b", RegexOptions.IgnoreCase | RegexOptions.Singleline))
				pg = Regex.Replace(pg, @"(\bSET\s+|,\s*)[A-Za-z_]\w*\.(?=[A-Za-z_]\w*\s*=)", "$1", RegexOptions.IgnoreCase);
			return pg;
		}

		/// <summary>Column type names in the spelling the callers switch on.</summary>
		internal static string TypeName(string pgName)
		{
			switch (pgName)
			{
				case "int2":
				case "int4":
				case "int8": return "integer";
				case "float4": return "float";
				case "float8": return "double";
				case "bpchar": return "char";
				case "citext": return "varchar";
				case "text": return "clob";
				case "bytea": return "blob";
				case "timestamptz": return "timestamp";
				default: return pgName;
			}
		}
	}

	/// <summary>A provider's trace settings: each executed statement is appended to the file.</summary>
	public sealed class TraceTarget
	{
		internal string file;
		internal int recreate, enable;
		internal bool fresh = true;

		internal void Write(string sql)
		{
			if (enable != 1 || file == null) return;
			lock (this)
			{
				if (recreate == 1 && fresh) File.WriteAllText(file, "");
				fresh = false;
				File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + sql + Environment.NewLine);
			}
		}
	}

	public abstract class BridgeConnection : DbConnection
	{
		internal readonly NpgsqlConnection inner;
		private readonly TraceTarget trace;

		protected BridgeConnection(string connectionString, TraceTarget trace)
		{
			NpgsqlConnectionStringBuilder b = new NpgsqlConnectionStringBuilder(connectionString);
			// Login timeouts beyond what the bridge takes are cut to its maximum.
			if (b.Timeout > 1024) b.Timeout = 1024;
			inner = new NpgsqlConnection(b.ConnectionString);
			this.trace = trace;
		}

		/// <summary>The provider's own exception for a failure from the bridge.</summary>
		protected internal abstract DbException Wrap(Exception e);
		protected abstract BridgeCommand NewCommand();

		internal void Trace(string sql) { trace.Write(sql); }

		public override string ConnectionString { get { return inner.ConnectionString; } set { inner.ConnectionString = value; } }
		public override string Database { get { return inner.Database; } }
		public override string DataSource { get { return inner.DataSource; } }
		public override string ServerVersion { get { return inner.ServerVersion; } }
		public override ConnectionState State { get { return inner.State; } }
		public override int ConnectionTimeout { get { return inner.ConnectionTimeout; } }

		public override void Open()
		{
			try { inner.Open(); }
			catch (NpgsqlException e) { throw Wrap(e); }
		}

		public override void Close() { inner.Close(); }

		public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			try
			{
				return new BridgeTransaction(this, isolationLevel == IsolationLevel.Unspecified
					? inner.BeginTransaction() : inner.BeginTransaction(isolationLevel), isolationLevel);
			}
			catch (NpgsqlException e) { throw Wrap(e); }
		}

		protected override DbCommand CreateDbCommand()
		{
			BridgeCommand cmd = NewCommand();
			cmd.Connection = this;
			return cmd;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) inner.Dispose();
			base.Dispose(disposing);
		}
	}

	public sealed class BridgeTransaction : DbTransaction
	{
		private readonly BridgeConnection conn;
		internal readonly NpgsqlTransaction inner;
		private readonly IsolationLevel level;

		internal BridgeTransaction(BridgeConnection conn, NpgsqlTransaction inner, IsolationLevel level)
		{
			this.conn = conn;
			this.inner = inner;
			this.level = level;
		}

		protected override DbConnection DbConnection { get { return conn; } }
		public override IsolationLevel IsolationLevel { get { return level; } }

		public override void Commit()
		{
			try { inner.Commit(); }
			catch (NpgsqlException e) { throw conn.Wrap(e); }
		}

		public override void Rollback()
		{
			try { inner.Rollback(); }
			catch (NpgsqlException e) { throw conn.Wrap(e); }
		}
	}

	public abstract class BridgeCommand : DbCommand
	{
		private BridgeConnection conn;
		private BridgeTransaction txn;
		private readonly BridgeParameterCollection parameters = new BridgeParameterCollection();

		protected BridgeCommand() { CommandTimeout = 30; }

		protected BridgeCommand(string commandText, BridgeConnection conn) : this()
		{
			CommandText = commandText;
			this.conn = conn;
		}

		/// <summary>When above 0, each parameter value is an array of this many rows, run in turn.</summary>
		public int ArrayBindCount { get; set; }

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		protected override DbConnection DbConnection { get { return conn; } set { conn = (BridgeConnection) value; } }
		protected override DbTransaction DbTransaction { get { return txn; } set { txn = (BridgeTransaction) value; } }
		protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

		/// <summary>
		/// Cancel is empty in this stub, so a running statement is not stopped, whereas the
		/// DbCommand contract has Cancel try to stop it on the server; Prepare likewise does
		/// nothing here.
		/// </summary>
		public override void Cancel() { }
		public override void Prepare() { }

		/// <summary>The provider's own parameter type.</summary>
		protected abstract BridgeParameter NewParameter();
		protected override DbParameter CreateDbParameter() { return NewParameter(); }

		/// <summary>The i-th marker takes the i-th parameter; with row >= 0, element row of an array value.</summary>
		private NpgsqlCommand Build(int row)
		{
			int markers;
			// Unlike the real provider, which runs the text on its own database, each execution
			// here rewrites the statement for PostgreSQL and binds parameters purely by position
			// to @p1, @p2 …; parameters beyond the marker count are dropped and parameter names
			// are ignored.
			string sql = Dialect.ToPostgres(CommandText, out markers);
			conn.Trace(sql);
			NpgsqlCommand cmd = new NpgsqlCommand(sql, conn.inner, txn == null ? null : txn.inner);
			cmd.CommandTimeout = CommandTimeout;
			for (int i = 0; i < markers && i < parameters.Count; i++)
			{
				cmd.Parameters.Add(parameters.Get(i).ToNpgsql("p" + (i + 1), row));
			}
			return cmd;
		}

		/// <summary>
		/// Inside a transaction a failed statement is undone alone, as the other providers' databases
		/// do, so the transaction stays usable after an error the caller catches. Readers are not
		/// guarded: the savepoint could not be released while the reader is open.
		/// </summary>
		private T Run<T>(bool guard, Func<T> work)
		{
			guard = guard && txn != null;
			if (guard) txn.inner.Save("ddstmt");
			try
			{
				T result = work();
				if (guard) txn.inner.Release("ddstmt");
				return result;
			}
			catch (NpgsqlException e)
			{
				if (guard) txn.inner.Rollback("ddstmt");
				throw conn.Wrap(e);
			}
		}

		public override int ExecuteNonQuery()
		{
			return Run(true, delegate
			{
				// Output values here are read from the first row the statement returns, matched in
				// order to the non-input parameters, whereas a provider against its own server
				// fills them from the call's output parameters.
				if (parameters.HasOutput())
				{
					// Out values come back as the one row the call returns, in parameter order.
					using (NpgsqlCommand cmd = Build(-1))
					using (NpgsqlDataReader r = cmd.ExecuteReader())
					{
						if (r.Read())
						{
							int col = 0;
							foreach (BridgeParameter p in parameters)
							{
								if (p.Direction != ParameterDirection.Input && col < r.FieldCount) p.Value = r.GetValue(col++);
							}
						}
						return r.RecordsAffected;
					}
				}
				int rows = 0;
				for (int row = (ArrayBindCount > 0 ? 0 : -1); row < ArrayBindCount; row++)
				{
					using (NpgsqlCommand cmd = Build(row)) rows += Math.Max(0, cmd.ExecuteNonQuery());
				}
				return rows;
			});
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return Run(false, delegate
			{
				NpgsqlCommand cmd = Build(-1);
				return (DbDataReader) new BridgeDataReader(cmd.ExecuteReader(behavior), conn);
			});
		}

		public override object ExecuteScalar()
		{
			using (DbDataReader r = ExecuteDbDataReader(CommandBehavior.Default))
			{
				return r.Read() ? r.GetValue(0) : null;
			}
		}
	}

	public abstract class BridgeParameter : DbParameter
	{
		private DbType dbType = DbType.Object;
		private object value;

		public override DbType DbType { get { return dbType; } set { dbType = value; } }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; }
		public override object Value { get { return value; } set { this.value = value; } }
		public override void ResetDbType() { dbType = DbType.Object; }

		internal NpgsqlParameter ToNpgsql(string name, int row)
		{
			object v = (row >= 0 && value is object[]) ? ((object[]) value)[row] : value;
			if (v == null) v = DBNull.Value;
			if (v is char[]) v = new string((char[]) v);
			NpgsqlParameter p = new NpgsqlParameter(name, v);
			if (dbType != DbType.Object) p.DbType = dbType;
			return p;
		}
	}

	public sealed class BridgeParameterCollection : DbParameterCollection
	{
		private readonly List<BridgeParameter> list = new List<BridgeParameter>();

		internal BridgeParameter Get(int i) { return list[i]; }

		internal bool HasOutput()
		{
			foreach (BridgeParameter p in list) if (p.Direction != ParameterDirection.Input) return true;
			return false;
		}

		public override int Count { get { return list.Count; } }
		public override object SyncRoot { get { return list; } }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }

		public override int Add(object value) { list.Add((BridgeParameter) value); return list.Count - 1; }
		public override void AddRange(Array values) { foreach (object v in values) Add(v); }
		public override void Clear() { list.Clear(); }
		public override bool Contains(object value) { return list.Contains((BridgeParameter) value); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection) list).CopyTo(array, index); }
		public override IEnumerator GetEnumerator() { return list.GetEnumerator(); }
		public override int IndexOf(object value) { return list.IndexOf((BridgeParameter) value); }
		public override int IndexOf(string parameterName) { return list.FindIndex(p => p.ParameterName == parameterName); }
		public override void Insert(int index, object value) { list.Insert(index, (BridgeParameter) value); }
		public override void Remove(object value) { list.Remove((BridgeParameter) value); }
		public override void RemoveAt(int index) { list.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { list.RemoveAt(IndexOf(parameterName)); }
		protected override DbParameter GetParameter(int index) { return list[index]; }
		protected override DbParameter GetParameter(string parameterName) { return list[IndexOf(parameterName)]; }
		protected override void SetParameter(int index, DbParameter value) { list[index] = (BridgeParameter) value; }
		protected override void SetParameter(string parameterName, DbParameter value) { list[IndexOf(parameterName)] = (BridgeParameter) value; }
	}

	/// <summary>Reports column types in the callers' spelling and reads numbers by conversion.</summary>
	public sealed class BridgeDataReader : DbDataReader
	{
		private readonly NpgsqlDataReader inner;
		private readonly BridgeConnection conn;

		internal BridgeDataReader(NpgsqlDataReader inner, BridgeConnection conn)
		{
			this.inner = inner;
			this.conn = conn;
		}

		/// <summary>
		/// Only the types listed in Dialect.TypeName are respelled; any other type, such as numeric
		/// or varchar, keeps its PostgreSQL name, where the real provider reports its own
		/// database's type names.
		/// </summary>
		public override string GetDataTypeName(int i) { return Dialect.TypeName(inner.GetPostgresType(i).InternalName); }

		/// <summary>
		/// This schema table has only four columns; the usual ADO.NET schema table also carries
		/// columns such as ColumnSize, NumericPrecision and AllowDBNull, which callers will not
		/// find here.
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			DataTable t = new DataTable("SchemaTable");
			t.Columns.Add("ColumnName", typeof(string));
			t.Columns.Add("ColumnOrdinal", typeof(int));
			t.Columns.Add("DataType", typeof(Type));
			t.Columns.Add("DataTypeName", typeof(string));
			for (int i = 0; i < inner.FieldCount; i++)
			{
				t.Rows.Add(inner.GetName(i), i, inner.GetFieldType(i), GetDataTypeName(i));
			}
			return t;
		}

		public override bool Read()
		{
			try { return inner.Read(); }
			catch (NpgsqlException e) { throw conn.Wrap(e); }
		}

		public override bool NextResult()
		{
			try { return inner.NextResult(); }
			catch (NpgsqlException e) { throw conn.Wrap(e); }
		}

		public override void Close() { inner.Close(); }
		public override int Depth { get { return inner.Depth; } }
		public override int FieldCount { get { return inner.FieldCount; } }
		public override bool HasRows { get { return inner.HasRows; } }
		public override bool IsClosed { get { return inner.IsClosed; } }
		public override int RecordsAffected { get { return inner.RecordsAffected; } }
		public override object this[int i] { get { return GetValue(i); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override object GetValue(int i) { return inner.GetValue(i); }
		public override int GetValues(object[] values) { return inner.GetValues(values); }
		public override bool IsDBNull(int i) { return inner.IsDBNull(i); }
		public override string GetName(int i) { return inner.GetName(i); }
		public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		public override Type GetFieldType(int i) { return inner.GetFieldType(i); }
		public override IEnumerator GetEnumerator() { return inner.GetEnumerator(); }
		public override bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }
		public override byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
		public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
		public override int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
		public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
		public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
		public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
		public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
		public override DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i)); }
		public override string GetString(int i) { return Convert.ToString(GetValue(i)); }
		public override char GetChar(int i) { return inner.GetChar(i); }
		public override Guid GetGuid(int i) { return inner.GetGuid(i); }
		public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(i, offset, buffer, bufferOffset, length); }
		public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(i, offset, buffer, bufferOffset, length); }

		protected override void Dispose(bool disposing)
		{
			if (disposing) inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
