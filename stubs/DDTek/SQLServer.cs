// Stand-in: the SQL Server ADO.NET provider the database layer names, handing on to PostgreSQL through DDTek.Bridge.
using System;
using System.Data.Common;
using DDTek.Bridge;

namespace DDTek.SQLServer
{
	public class SQLServerConnection : BridgeConnection
	{
		public SQLServerConnection(string connectionString) : base(connectionString, SQLServerTrace.target) { }

		protected override BridgeCommand NewCommand() { return new SQLServerCommand(); }

		/// <summary>The server's own message already names the duplicate key the callers look for.</summary>
		protected internal override DbException Wrap(Exception e)
		{
			return new SQLServerException(e.Message, e);
		}
	}

	public class SQLServerCommand : BridgeCommand
	{
		public SQLServerCommand() { }
		public SQLServerCommand(string commandText, SQLServerConnection connection) : base(commandText, connection) { }

		protected override BridgeParameter NewParameter() { return new SQLServerParameter(); }
	}

	public class SQLServerParameter : BridgeParameter { }

	public class SQLServerException : DbException
	{
		public SQLServerException(string message, Exception inner) : base(message, inner) { }
	}

	public static class SQLServerTrace
	{
		internal static readonly TraceTarget target = new TraceTarget();

		public static string TraceFile { get { return target.file; } set { target.file = value; target.fresh = true; } }
		public static int RecreateTrace { get { return target.recreate; } set { target.recreate = value; } }
		public static int EnableTrace { get { return target.enable; } set { target.enable = value; } }
	}
}
