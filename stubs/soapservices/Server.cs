// Stand-in for the remote SOAP 1.1 services that the portal server calls over HTTP (the authentication and
// profile web services, the document provider, another portal's search and migration services, XUI
// services), which are outside this tree: one HTTP listener on the host and port it is given, one envelope
// reader and writer, and one handler a service (the other files of this folder, each an IService), each
// doing its work from the data folder it is given. A GET fetches a file under the data folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

namespace soapservices
{
	/// <summary>One remote service: Name is the last part of its namespace urn:dalrilia-com:NAME.</summary>
	public interface IService
	{
		string Name { get; }
		void Call(SoapCall call);
	}

	/// <summary>A fault the service answers with HTTP 500.</summary>
	public class SoapFault : Exception
	{
		public readonly string Code;
		public SoapFault(string code, string message) : base(message) { Code = code; }
	}

	/// <summary>One call: the method element of the request, and the content of the method's response.</summary>
	public sealed class SoapCall
	{
		public const string EnvelopeNS = "http://schemas.xmlsoap.org/soap/envelope/";
		public readonly string Service, Method, DataDir;
		public readonly XmlElement Request;
		public readonly StringBuilder Reply = new StringBuilder();
		/// <summary>The response element's name; METHODResponse unless the service sets another.</summary>
		public string ResponseName;

		public SoapCall(string service, string method, XmlElement request, string dataDir)
		{
			Service = service; Method = method; Request = request; DataDir = dataDir;
			ResponseName = method + "Response";
		}

		/// <summary>The request's child element of that name (any namespace), or null.</summary>
		public XmlElement Element(string name)
		{
			return Request == null ? null : Request.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
		}

		/// <summary>The text of the request's parameter of that name, or null.</summary>
		public string Param(string name)
		{
			XmlElement e = Element(name);
			return e == null ? null : e.InnerText;
		}

		/// <summary>Adds &lt;name&gt;value&lt;/name&gt; (value escaped) to the response.</summary>
		public SoapCall Return(string name, string value)
		{
			Reply.Append('<').Append(name).Append('>').Append(Escape(value)).Append("</").Append(name).Append('>');
			return this;
		}

		/// <summary>Adds a NamedValue struct, its name and value, to the response.</summary>
		public SoapCall NamedValue(string name, string value)
		{
			Reply.Append("<NamedValue>");
			Return("name", name).Return("value", value);
			Reply.Append("</NamedValue>");
			return this;
		}

		public static string Escape(string value)
		{
			return value == null ? "" : value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
		}

		internal string Envelope()
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"" + EnvelopeNS + "\"" +
				" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><SOAP-ENV:Body>" +
				"<m:" + ResponseName + " xmlns:m=\"urn:dalrilia-com:" + Service + "\">" + Reply + "</m:" + ResponseName + ">" +
				"</SOAP-ENV:Body></SOAP-ENV:Envelope>";
		}

		internal static string FaultEnvelope(string code, string message)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"" + EnvelopeNS + "\"><SOAP-ENV:Body>" +
				"<SOAP-ENV:Fault><faultcode>" + Escape(code) + "</faultcode><faultstring>" + Escape(message) + "</faultstring></SOAP-ENV:Fault>" +
				"</SOAP-ENV:Body></SOAP-ENV:Envelope>";
		}
	}

	/// <summary>The listener: each POST is an envelope; SOAPAction (or the body's namespace and element) picks the service and method. A GET fetches a file of the data folder.</summary>
	public sealed class SoapServer : IDisposable
	{
		private readonly string _dataDir;
		private readonly HttpListener _listener = new HttpListener();
		private readonly IService[] _services;
		private Thread _thread;

		public SoapServer(string dataDir)
		{
			_dataDir = dataDir;
			_services = typeof(SoapServer).Assembly.GetTypes()
				.Where(t => typeof(IService).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
				.Select(t => (IService)Activator.CreateInstance(t)).ToArray();
		}

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

		/// <param name="port">0 takes a free port; Port tells which.</param>
		public SoapServer Start(string host, int port)
		{
			if (port == 0)
			{
				TcpListener free = new TcpListener(IPAddress.Parse(host), 0);
				free.Start();
				port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
			}
			Port = port;
			_listener.Prefixes.Add("http://" + host + ":" + port + "/");
			_listener.Start();
			_thread = new Thread(Serve) { IsBackground = true, Name = "soap-services" };
			_thread.Start();
			return this;
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = _listener.GetContext(); }
				catch (Exception) { return; }
				// A thread of its own: the server under test may hold the pool's threads while it waits for the answer.
				new Thread(() => Answer(ctx)) { IsBackground = true }.Start();
			}
		}

		private void Answer(HttpListenerContext ctx)
		{
			if (ctx.Request.HttpMethod == "GET")
			{
				SendFile(ctx);
				return;
			}
			int status = 200;
			string text;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(ctx.Request.InputStream);
				XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
				ns.AddNamespace("e", SoapCall.EnvelopeNS);
				XmlElement request = doc.SelectSingleNode("/e:Envelope/e:Body/*", ns) as XmlElement;
				string action = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"', ' ');
				if (action.Length == 0 && request != null)
					action = request.NamespaceURI + "." + request.LocalName;
				int dot = action.LastIndexOf('.');
				string urn = dot < 0 ? action : action.Substring(0, dot);
				string service = urn.Substring(urn.LastIndexOf(':') + 1);
				IService handler = _services.FirstOrDefault(s => s.Name == service);
				if (handler == null)
					throw new SoapFault("SOAP-ENV:Client", "No service " + service);
				SoapCall call = new SoapCall(service, action.Substring(dot + 1), request, _dataDir);
				handler.Call(call);
				text = call.Envelope();
			}
			catch (SoapFault f)
			{
				status = 500;
				text = SoapCall.FaultEnvelope(f.Code, f.Message);
			}
			catch (Exception e)
			{
				status = 500;
				text = SoapCall.FaultEnvelope("SOAP-ENV:Server", e.Message);
			}
			try
			{
				byte[] body = Encoding.UTF8.GetBytes(text);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		/// <summary>A GET fetches a file under the data folder (a service may answer with its path), or 404.</summary>
		private void SendFile(HttpListenerContext ctx)
		{
			try
			{
				string root = Path.GetFullPath(_dataDir).TrimEnd(Path.DirectorySeparatorChar);
				string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath.TrimStart('/'))));
				if (path.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(path))
				{
					byte[] body = File.ReadAllBytes(path);
					ctx.Response.ContentType = ContentType(path);
					ctx.Response.ContentLength64 = body.Length;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
				}
				else
					ctx.Response.StatusCode = 404;
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		/// <summary>A file's content type by its extension.</summary>
		public static string ContentType(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".html": case ".htm": return "text/html";
				case ".txt": return "text/plain";
				case ".xml": return "text/xml";
				case ".pdf": return "application/pdf";
				case ".doc": return "application/msword";
				case ".xls": return "application/vnd.ms-excel";
				case ".ppt": return "application/vnd.ms-powerpoint";
				default: return "application/octet-stream";
			}
		}

		public void Dispose()
		{
			try { _listener.Close(); } catch (Exception) { }
		}

		/// <summary>SoapServices --host 127.0.0.1 --port N --data DIR: serves until it is ended.</summary>
		public static void Main(string[] args)
		{
			string host = "127.0.0.1", data = ".";
			int port = 15260;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--host") host = args[i + 1];
				else if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--data") data = args[i + 1];
			}
			new SoapServer(Path.GetFullPath(data)).Start(host, port);
			Console.WriteLine("SOAP services on http://" + host + ":" + port + "/, data " + data);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
