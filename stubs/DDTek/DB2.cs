// Stand-in: the DB2 ADO.NET provider the database layer names, handing on to PostgreSQL through DDTek.Bridge.
using System;
using System.Data.Common;
using DDTek.Bridge;
using Npgsql;

namespace DDTek.DB2
{
	public class DB2Connection : BridgeConnection
	{
		public DB2Connection(string connectionString) : base(connectionString, DB2Trace.target) { }

		protected override BridgeCommand NewCommand() { return new DB2Command(); }

		/// <summary>A unique-key violation carries the DB2 message number the callers look for.</summary>
		protected internal override DbException Wrap(Exception e)
		{
			// Only a unique-key violation (SQLSTATE 23505) gets the native message number; any
			// other failure carries PostgreSQL's own message.
			PostgresException pe = e as PostgresException;
			return new DB2Exception((pe != null && pe.SqlState == "23505" ? "SQL0803N " : "") + e.Message, e);
		}
	}

	public class DB2Command : BridgeCommand
	{
		public DB2Command() { }
		public DB2Command(string commandText, DB2Connection connection) : base(commandText, connection) { }

		protected override BridgeParameter NewParameter() { return new DB2Parameter(); }
	}

	public class DB2Parameter : BridgeParameter { }

	public class DB2Exception : DbException
	{
		public DB2Exception(string message, Exception inner) : base(message, inner) { }
	}

	public static class DB2Trace
	{
		internal static readonly TraceTarget target = new TraceTarget();

		public static string TraceFile { get { return target.file; } set { target.file = value; target.fresh = true; } }
		public static int RecreateTrace { get { return target.recreate; } set { target.recreate = value; } }
		public static int EnableTrace { get { return target.enable; } set { target.enable = value; } }
	}
}
