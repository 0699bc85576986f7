// Stand-in: the Oracle ADO.NET provider the database layer names, handing on to PostgreSQL through DDTek.Bridge.
using System;
using System.Data.Common;
using DDTek.Bridge;
using Npgsql;

namespace DDTek.Oracle
{
	public class OracleConnection : BridgeConnection
	{
		public OracleConnection(string connectionString) : base(connectionString, OracleTrace.target) { }

		protected override BridgeCommand NewCommand() { return new OracleCommand(); }

		/// <summary>A unique-key violation carries the Oracle error code the callers look for.</summary>
		protected internal override DbException Wrap(Exception e)
		{
			// Here too only SQLSTATE 23505 gets the native error code prefix; other failures keep
			// PostgreSQL's message text.
			PostgresException pe = e as PostgresException;
			return new OracleException((pe != null && pe.SqlState == "23505" ? "ORA-00001: " : "") + e.Message, e);
		}
	}

	public class OracleCommand : BridgeCommand
	{
		public OracleCommand() { }

		protected override BridgeParameter NewParameter() { return new OracleParameter(); }
	}

	public class OracleParameter : BridgeParameter { }

	public class OracleException : DbException
	{
		public OracleException(string message, Exception inner) : base(message, inner) { }
	}

	public static class OracleTrace
	{
		internal static readonly TraceTarget target = new TraceTarget();

		public static string TraceFile { get { return target.file; } set { target.file = value; target.fresh = true; } }
		public static int RecreateTrace { get { return target.recreate; } set { target.recreate = value; } }
		public static int EnableTrace { get { return target.enable; } set { target.enable = value; } }
	}
}
