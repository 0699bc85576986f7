// Stand-in search server: listens on the host and port it is given and answers the search client library's requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using com.dalrilia.openkernel;

namespace searchserver
{
	/// <summary>An error reported to the client; Code is one of the client library's error kinds.</summary>
	public class ServerError : Exception
	{
		public const int GENERAL = 0, IO = 1, SYNTAX = 3, TOKENIZER = 4, REQUEST = 6, REJECTED = 7, CHECKPOINT = 8, UNKNOWN_TYPE = 10;
		public readonly int Code;

		public ServerError(int code, string message) : base(message)
		{
			Code = code;
		}
	}

	public class SearchServer
	{
		private readonly string _host;
		private readonly TcpListener _listener;
		private readonly SearchIndex _index;
		private readonly List<TcpClient> _clients = new List<TcpClient>();
		private Thread _accept;
		private volatile bool _stopping;

		/// <param name="port">0 takes a free port; Port tells which.</param>
		public SearchServer(string host, int port, string dataDir, string nodeName)
		{
			_host = host;
			_listener = new TcpListener(IPAddress.Parse(host), port);
			_index = new SearchIndex(dataDir, nodeName ?? "searchnode1");
		}

		public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

		public SearchServer Start()
		{
			_listener.Start();
			_index.Address = _host;
			_index.Port = Port;
			_accept = new Thread(Accept) { IsBackground = true, Name = "search-accept" };
			_accept.Start();
			return this;
		}

		public void Stop()
		{
			_stopping = true;
			_listener.Stop();
			lock (_clients)
				foreach (TcpClient c in _clients)
					c.Close();
			_accept?.Join(5000);
			_index.Dispose();
		}

		private void Accept()
		{
			while (!_stopping)
			{
				TcpClient c;
				try
				{
					c = _listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					if (_stopping)
						return;
					continue;
				}
				lock (_clients)
					_clients.Add(c);
				new Thread(() => Serve(c)) { IsBackground = true, Name = "search-client" }.Start();
			}
		}

		private void Serve(TcpClient c)
		{
			Interlocked.Increment(ref _index.Connections);
			string client = c.Client.RemoteEndPoint.ToString();
			try
			{
				NetworkStream s = c.GetStream();
				XElement req;
				while ((req = IRFWire.Read(s)) != null)
					IRFWire.Write(s, Answer(req, client));
			}
			catch (Exception)
			{
				// the client went away
			}
			finally
			{
				Interlocked.Decrement(ref _index.Connections);
				lock (_clients)
					_clients.Remove(c);
				c.Close();
			}
		}

		public XElement Answer(XElement req, string client)
		{
			try
			{
				return _index.Handle((string)req.Attribute("op"), req, client);
			}
			catch (ServerError e)
			{
				return new XElement("error", new XAttribute("code", e.Code), e.Message);
			}
			catch (Exception e)
			{
				_index.RecordError(e.Message);
				return new XElement("error", new XAttribute("code", ServerError.GENERAL), e.GetType().Name + ": " + e.Message);
			}
		}

		/// <summary>SearchServer [--host 127.0.0.1] [--port 15250] [--data DIR] [--name NODE]; prints the port it listens on.</summary>
		public static int Main(string[] args)
		{
			string host = "127.0.0.1", data = Path.Combine(Environment.CurrentDirectory, "searchdata"), name = null;
			int port = 15250;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--host": host = args[i + 1]; break;
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					case "--name": name = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			SearchServer server = new SearchServer(host, port, data, name).Start();
			Console.WriteLine("search server listening on " + host + ":" + server.Port + ", index in " + data);
			Console.Out.Flush();
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (o, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (o, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
