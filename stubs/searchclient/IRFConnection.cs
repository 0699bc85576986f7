// Stand-in for the native search client library: connections to the search server, the client's globals, errors and the reply/request bases.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Xml.Linq;

namespace com.dalrilia.openkernel
{
	/// <summary>The error the client library raises; Code says which kind of failure it was.</summary>
	public class ERFAPIException : Exception
	{
		public const int GENERAL = 0, IO = 1, CONNECT = 2, SYNTAX = 3, TOKENIZER = 4, CONVERT = 5,
			REQUEST = 6, REJECTED = 7, CHECKPOINT = 8, FORMAT = 9, UNKNOWN_TYPE = 10;

		public readonly int Code;

		public ERFAPIException(int code, string message) : this(code, message, null) { }

		public ERFAPIException(int code, string message, Exception inner) : base(message, inner)
		{
			Code = code;
		}
	}

	/// <summary>Settings the whole client shares, set once at start-up.</summary>
	public static class IRFGlobals
	{
		public static int MaxExternalFieldBytes = 0;
		public static int SearchableTimeout = 0;
		public static string LanguagesDirectory;
		public static string DocToTextCommand;
		public static string LogName;
		public static bool LogRestrictedToLocalHost;
		public static bool Initialized;

		public static void Init(string languagesDirectory, string docToTextCommand, string logName, bool restrictedToLocalHost)
		{
			LanguagesDirectory = languagesDirectory;
			DocToTextCommand = docToTextCommand;
			LogName = logName;
			LogRestrictedToLocalHost = restrictedToLocalHost;
			Initialized = true;
		}

		public static void ShutDown()
		{
			Initialized = false;
		}
	}

	/// <summary>Hands out connections to one server, or to the first of several that answers.</summary>
	public class IRFConnectionFactory
	{
		private readonly List<KeyValuePair<string, int>> _servers = new List<KeyValuePair<string, int>>();
		private int _soTimeout;

		public IRFConnectionFactory()
		{
		}

		public IRFConnectionFactory(string host, int port)
		{
			AddServer(host, port);
		}

		public void AddServer(string host, int port)
		{
			lock (_servers)
				_servers.Add(new KeyValuePair<string, int>(host, port));
		}

		public void RemoveServer(string host, int port)
		{
			lock (_servers)
				_servers.RemoveAll(s => string.Equals(s.Key, host, StringComparison.OrdinalIgnoreCase) && s.Value == port);
		}

		public void SetSoTimeout(int timeout)
		{
			_soTimeout = timeout;
		}

		public IRFConnection GetConnection()
		{
			List<KeyValuePair<string, int>> servers;
			lock (_servers)
				servers = new List<KeyValuePair<string, int>>(_servers);
			if (servers.Count == 0)
				throw new ERFAPIException(ERFAPIException.CONNECT, "no search server has been named");
			ERFAPIException last = null;
			foreach (KeyValuePair<string, int> s in servers)
			{
				IRFConnection con = new IRFConnection(s.Key, s.Value, _soTimeout);
				try
				{
					con.Open();
					return con;
				}
				catch (ERFAPIException e)
				{
					last = e;
				}
			}
			throw last;
		}
	}

	/// <summary>One socket to a search server; requests go one at a time.</summary>
	public class IRFConnection
	{
		private const int CONNECT_TIMEOUT_MS = 10000;
		private readonly string _host;
		private readonly int _port;
		private int _soTimeout;
		private TcpClient _client;

		public IRFConnection(string host, int port, int soTimeout)
		{
			_host = host;
			_port = port;
			_soTimeout = soTimeout;
		}

		public string GetHostName() { return _host; }
		public int GetPort() { return _port; }
		public int GetSoTimeout() { return _soTimeout; }

		public void SetSoTimeout(int timeout)
		{
			lock (this)
			{
				_soTimeout = timeout;
				if (_client != null)
					_client.ReceiveTimeout = _client.SendTimeout = timeout;
			}
		}

		public void Open()
		{
			lock (this)
			{
				if (_client != null)
					return;
				TcpClient c = new TcpClient();
				try
				{
					IAsyncResult ar = c.BeginConnect(_host, _port, null, null);
					int wait = _soTimeout > 0 ? Math.Min(_soTimeout, CONNECT_TIMEOUT_MS) : CONNECT_TIMEOUT_MS;
					if (!ar.AsyncWaitHandle.WaitOne(wait))
						throw new SocketException((int)SocketError.TimedOut);
					c.EndConnect(ar);
				}
				catch (Exception e)
				{
					c.Close();
					throw new ERFAPIException(ERFAPIException.CONNECT, "cannot connect to search server " + _host + ":" + _port + ": " + Describe(e), e);
				}
				c.NoDelay = true;
				c.ReceiveTimeout = c.SendTimeout = _soTimeout;
				_client = c;
			}
		}

		public void Close()
		{
			lock (this)
			{
				if (_client != null)
					_client.Close();
				_client = null;
			}
		}

		/// <summary>Sends one request and returns the body of the server's answer; errors the server reports are raised.</summary>
		public XElement Send(XElement request)
		{
			XElement reply;
			lock (this)
			{
				Open();
				try
				{
					NetworkStream s = _client.GetStream();
					IRFWire.Write(s, request);
					reply = IRFWire.Read(s);
					if (reply == null)
						throw new EndOfStreamException("the search server closed the connection");
				}
				catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is System.Xml.XmlException)
				{
					Close();
					throw new ERFAPIException(ERFAPIException.IO, "search server " + _host + ":" + _port + ": " + Describe(e), e);
				}
			}
			if (reply.Name.LocalName == "error")
				throw new ERFAPIException((int?)reply.Attribute("code") ?? ERFAPIException.GENERAL, reply.Value);
			return reply;
		}

		/// <summary>Socket errors as the client library words them: the Winsock code of the error the socket reported.</summary>
		private static string Describe(Exception e)
		{
			SocketException se = e as SocketException ?? e.InnerException as SocketException;
			return se != null ? "Winsock error code " + (int)se.SocketErrorCode : e.Message;
		}
	}

	/// <summary>Base of the requests: each is bound to the connection it was made with.</summary>
	public abstract class IRFRequest
	{
		protected readonly IRFConnection _con;

		protected IRFRequest(IRFConnection con)
		{
			if (con == null)
				throw new ERFAPIException(ERFAPIException.IO, "no connection");
			_con = con;
		}

		protected XElement Send(string op, params object[] content)
		{
			return _con.Send(new XElement("req", new XAttribute("op", op), content));
		}
	}

	/// <summary>Base of the replies: typed reads of the server's answer.</summary>
	public class IRFReply
	{
		protected readonly XElement _e;

		public IRFReply(XElement e)
		{
			_e = e;
		}

		public string S(string name)
		{
			return (string)_e.Attribute(name);
		}

		public long L(string name)
		{
			string s = S(name);
			return s == null ? 0 : long.Parse(s, CultureInfo.InvariantCulture);
		}

		public int I(string name)
		{
			return (int)L(name);
		}

		public bool B(string name)
		{
			return S(name) == "1";
		}

		public string[] List(string element)
		{
			List<string> l = new List<string>();
			foreach (XElement x in _e.Elements(element))
				l.Add(x.Value);
			return l.ToArray();
		}
	}

	/// <summary>A server transaction: partition, high and low words of its serial number.</summary>
	public class IRFTransactionID : IComparable
	{
		private readonly uint[] _parts;

		public IRFTransactionID(uint partition, uint high, uint low)
		{
			_parts = new uint[] { partition, high, low };
		}

		public static IRFTransactionID Parse(string s)
		{
			if (string.IsNullOrEmpty(s))
				return new IRFTransactionID(0, 0, 0);
			string[] p = s.Split('.');
			return new IRFTransactionID(uint.Parse(p[0]), uint.Parse(p[1]), uint.Parse(p[2]));
		}

		public bool IsValid()
		{
			return _parts[1] != 0 || _parts[2] != 0;
		}

		public int CompareTo(object obj)
		{
			IRFTransactionID o = (IRFTransactionID)obj;
			for (int i = 0; i < 3; i++)
				if (_parts[i] != o._parts[i])
					return _parts[i] < o._parts[i] ? -1 : 1;
			return 0;
		}

		public override string ToString()
		{
			return _parts[0] + "." + _parts[1] + "." + _parts[2];
		}
	}
}
