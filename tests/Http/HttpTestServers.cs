using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Dalrilia.Tests
{
	/// <summary>One request as a test server or proxy read it.</summary>
	public class TestRequest
	{
		/// <summary>
		/// Line is the raw request line. Method and Path are its first two space-separated tokens,
		/// so Path is whatever target the client sent: an origin path, an absolute URL for a proxy,
		/// or host:port for CONNECT.
		/// </summary>
		public string Method, Path, Line;
		/// <summary>
		/// Keys compare case-insensitively, so Header("content-length") finds a header sent as
		/// "Content-Length".
		/// </summary>
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] Body = new byte[0];
		/// <summary>
		/// Numbered connection the request arrived on, as set by TestHttpServer.Serve; it stays 0
		/// for requests read by TestProxy.
		/// </summary>
		public int Connection;
		public string Header(string name) { string v; return Headers.TryGetValue(name, out v) ? v : null; }
		public string BodyText { get { return Encoding.UTF8.GetString(Body); } }

		/// <summary>Reads a request head and its Content-Length body; null when the peer closed.</summary>
		public static TestRequest Read(Stream s)
		{
			string head = ReadHead(s);
			if (head == null) return null;
			var r = new TestRequest();
			// RemoveEmptyEntries drops the empty strings left by the closing blank line, so lines
			// holds the request line followed only by header lines.
			string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			r.Line = lines[0];
			string[] parts = lines[0].Split(' ');
			r.Method = parts[0]; r.Path = parts[1];
			// Every header line must contain a colon. A repeated name is joined to the earlier
			// value with ", ", so two Accept headers "a" and "b" become "a, b".
			for (int i = 1; i < lines.Length; i++)
			{
				int c = lines[i].IndexOf(':');
				string name = lines[i].Substring(0, c).Trim(), value = lines[i].Substring(c + 1).Trim();
				r.Headers[name] = r.Headers.ContainsKey(name) ? r.Headers[name] + ", " + value : value;
			}
			// Only a Content-Length body is read; without that header the body is an empty array.
			int len = r.Header("Content-Length") == null ? 0 : int.Parse(r.Header("Content-Length"));
			r.Body = ReadExactly(s, len);
			return r;
		}

		/// <summary>
		/// Reads one byte at a time so nothing past the blank line is consumed, leaving the body on
		/// the stream for ReadExactly. Each byte becomes one char. Returns the head including its
		/// final CRLFCRLF, or null if the stream ends first, which Read passes on as "peer closed".
		/// </summary>
		public static string ReadHead(Stream s)
		{
			var sb = new StringBuilder();
			int b;
			while ((b = s.ReadByte()) != -1)
			{
				sb.Append((char)b);
				// Only the last four characters are compared after each append, so the head
				// returns as soon as its final \n arrives.
				if (sb.Length >= 4 && sb.ToString(sb.Length - 4, 4) == "\r\n\r\n") return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Loops because Read may return fewer bytes than asked for. A zero return before len bytes
		/// have arrived throws IOException. With len 0 it returns an empty array without reading.
		/// </summary>
		public static byte[] ReadExactly(Stream s, int len)
		{
			byte[] buf = new byte[len];
			for (int off = 0, n; off < len; off += n)
				if ((n = s.Read(buf, off, len - off)) <= 0) throw new IOException("closed");
			return buf;
		}
	}

	/// <summary>
	/// A small HTTP/1.1 server on 127.0.0.1 (optionally over TLS with tests/Http/test.pfx) that
	/// serves keep-alive connections and answers each request with what the handler writes.
	/// The handler returns false to close the connection.
	/// </summary>
	public class TestHttpServer : IDisposable
	{
		private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
		private readonly Func<TestRequest, Stream, bool> m_handler;
		private readonly X509Certificate2 m_cert;
		/// <summary>
		/// Every accepted client is kept so Dispose can close it. The list has its own lock because
		/// AcceptLoop adds to it from another thread.
		/// </summary>
		private readonly List<TcpClient> m_clients = new List<TcpClient>();
		public readonly List<TestRequest> Requests = new List<TestRequest>();
		/// <summary>
		/// Connection count, incremented atomically; its new value becomes the id stamped on each
		/// request of that connection, so the first connection is 1.
		/// </summary>
		public int Connections;
		public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

		public TestHttpServer(Func<TestRequest, Stream, bool> handler, bool tls = false)
		{
			m_handler = handler;
			// The certificate is loaded from test.pfx in the directory of this source file, which
			// Dir supplies.
			if (tls) m_cert = new X509Certificate2(System.IO.Path.Combine(Dir(), "test.pfx"), "test");
			m_listener.Start();
			// The listener is started before the accept thread, so Port and Url are valid as soon
			// as the constructor returns.
			new Thread(AcceptLoop) { IsBackground = true }.Start();
		}

		/// <summary>
		/// CallerFilePath fills path with this source file's compile-time path, so the pfx is found
		/// in the source tree, not beside the build output.
		/// </summary>
		private static string Dir([CallerFilePath] string path = "") { return System.IO.Path.GetDirectoryName(path); }

		public string Url(string path) { return (m_cert != null ? "https" : "http") + "://127.0.0.1:" + Port + path; }

		/// <summary>
		/// Runs until AcceptTcpClient throws, which happens once Dispose stops the listener; the
		/// exception is swallowed so the thread just ends.
		/// </summary>
		private void AcceptLoop()
		{
			try
			{
				while (true)
				{
					TcpClient client = m_listener.AcceptTcpClient();
					lock (m_clients) m_clients.Add(client);
					int id = Interlocked.Increment(ref Connections);
					new Thread(() => Serve(client, id)) { IsBackground = true }.Start();
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// For TLS the stream is wrapped and the server handshake done (TLS 1.2, no client
		/// certificate, no revocation check) before any request is read. Requests are then served
		/// in order on one stream until the peer closes, the handler returns false, or the request
		/// sent Connection: close. Any exception, including a failed handshake, ends only this
		/// connection.
		/// </summary>
		private void Serve(TcpClient client, int id)
		{
			try
			{
				using (client)
				{
					Stream s = client.GetStream();
					if (m_cert != null)
					{
						var ssl = new SslStream(s);
						ssl.AuthenticateAsServer(m_cert, false, SslProtocols.Tls12, false);
						s = ssl;
					}
					TestRequest r;
					while ((r = TestRequest.Read(s)) != null)
					{
						r.Connection = id;
						// The request is recorded before the handler runs, so it appears in
						// Requests even if the handler throws.
						lock (Requests) Requests.Add(r);
						bool keep = m_handler(r, s);
						// Pushes the handler's writes out, through the TLS layer when present,
						// before the next read blocks.
						s.Flush();
						if (!keep || "close".Equals(r.Header("Connection"), StringComparison.OrdinalIgnoreCase)) break;
					}
				}
			}
			catch (Exception) { }
		}

		// Open keep-alive connections are closed too: on Mono each idle TLS connection holds a
		// thread-pool thread in its pending read, and enough of them starve later handshakes.
		public void Dispose() { m_listener.Stop(); lock (m_clients) foreach (TcpClient c in m_clients) c.Close(); }

		/// <summary>A whole response with Content-Length; extra headers as "Name: value".</summary>
		public static byte[] Response(int code, string reason, byte[] body, params string[] headers)
		{
			// Writes the status line, then the caller's headers, then a Content-Length taken from
			// body, then the blank line. For example, code 200, reason OK and a 2-byte body give
			// the head "HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\n" followed by the two bytes. A
			// Content-Length among the caller's headers would appear twice.
			var sb = new StringBuilder();
			sb.Append("HTTP/1.1 ").Append(code).Append(' ').Append(reason).Append("\r\n");
			foreach (string h in headers) sb.Append(h).Append("\r\n");
			sb.Append("Content-Length: ").Append(body.Length).Append("\r\n\r\n");
			byte[] head = Encoding.ASCII.GetBytes(sb.ToString());
			byte[] all = new byte[head.Length + body.Length];
			Buffer.BlockCopy(head, 0, all, 0, head.Length);
			Buffer.BlockCopy(body, 0, all, head.Length, body.Length);
			return all;
		}

		public static bool Send(Stream s, int code, string body, params string[] headers)
		{
			// Any code other than 200 gets the reason phrase "Status". The method returns true, so
			// a handler can end with return Send(...) and keep the connection open.
			byte[] b = Response(code, code == 200 ? "OK" : "Status", Encoding.UTF8.GetBytes(body), headers);
			s.Write(b, 0, b.Length);
			return true;
		}
	}

	/// <summary>
	/// A forward proxy on 127.0.0.1: a request with an absolute URL is sent on to its host (one
	/// request per connection), and CONNECT host:port opens a tunnel that copies bytes both ways.
	/// </summary>
	public class TestProxy : IDisposable
	{
		private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
		public readonly List<TestRequest> Requests = new List<TestRequest>();
		public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

		public TestProxy()
		{
			m_listener.Start();
			// Accept loop on a background thread. It ends when Dispose stops the listener and
			// AcceptTcpClient throws.
			new Thread(() =>
			{
				try { while (true) { TcpClient c = m_listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } }
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Serves exactly one request per client connection; any exception just ends the
		/// connection.
		/// </summary>
		private void Serve(TcpClient client)
		{
			try
			{
				using (client)
				{
					NetworkStream s = client.GetStream();
					TestRequest r = TestRequest.Read(s);
					lock (Requests) Requests.Add(r);
					// The CONNECT target is host:port split at the colon. The 200 reply goes out
					// only after the target connection succeeds. A second thread then copies
					// target to client while this thread copies client to target.
					if (r.Method == "CONNECT")
					{
						string[] hp = r.Path.Split(':');
						using (var target = new TcpClient(hp[0], int.Parse(hp[1])))
						{
							byte[] ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
							s.Write(ok, 0, ok.Length);
							NetworkStream t = target.GetStream();
							var back = new Thread(() => Pump(t, s)) { IsBackground = true };
							back.Start();
							Pump(s, t);
							// Waits up to two seconds for the other direction before the using
							// blocks close both sockets.
							back.Join(2000);
						}
					}
					else
					{
						// The request is rewritten to origin form (path and query only). Proxy-*
						// and Connection headers are dropped, and Connection: close is added so
						// the target ends its response by closing, which is what ends Pump.
						var uri = new Uri(r.Path);
						using (var target = new TcpClient(uri.Host, uri.Port))
						{
							NetworkStream t = target.GetStream();
							var sb = new StringBuilder(r.Method + " " + uri.PathAndQuery + " HTTP/1.1\r\n");
							foreach (var h in r.Headers)
								if (!h.Key.StartsWith("Proxy-", StringComparison.OrdinalIgnoreCase) && h.Key != "Connection")
									sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
							sb.Append("Connection: close\r\n\r\n");
							byte[] head = Encoding.ASCII.GetBytes(sb.ToString());
							t.Write(head, 0, head.Length);
							t.Write(r.Body, 0, r.Body.Length);
							// Only the target-to-client direction is copied here; the request body
							// was already written in full above.
							Pump(t, s);
						}
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Copies until from returns 0 or throws, flushing after each chunk so short replies are
		/// not held back; errors end the copy silently.
		/// </summary>
		private static void Pump(Stream from, Stream to)
		{
			try
			{
				byte[] buf = new byte[8192];
				int n;
				while ((n = from.Read(buf, 0, buf.Length)) > 0) { to.Write(buf, 0, n); to.Flush(); }
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Only stops accepting; connections already being served keep running until their peers
		/// close.
		/// </summary>
		public void Dispose() { m_listener.Stop(); }
	}
}
