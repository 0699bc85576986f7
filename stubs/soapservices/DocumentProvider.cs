// Stand-in for the remote document repository behind a SOAP data source (src/server/impl/directory/providers/PTSoapProvider,
// urn:dalrilia-com:DocumentProvider: Initialize, AttachToDocument, GetDocumentSignature, GetMetaData,
// GetDocument, GetLogEntries, Shutdown). The repository is outside this tree; this handler serves the files
// under the data folder's "documents" folder: a document location is a path relative to it, its signature
// the SHA-1 of its bytes, its metadata what the file carries (name, HTML title and description, file name,
// content type, size, last change), and GetDocument answers the file's path on the stand-in's server
// ("/documents/..."; the provider resolves it against its document URL and fetches it with GET, which the
// server answers from the data folder).
// The attached document is kept per data folder, between the calls of one import.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace soapservices
{
	/// <summary>The document provider service: the documents of the data folder's "documents" folder.</summary>
	public sealed class DocumentProvider : IService
	{
		// AttachToDocument's status codes, as the provider reads them.
		private const int Ready = 0, Missing = 1, AccessDenied = 3, NotInitialized = 4, NotModified = 5;

		private sealed class State
		{
			public bool Initialized;
			public string Path;
			public readonly List<string> Log = new List<string>();
		}

		private static readonly Dictionary<string, State> States = new Dictionary<string, State>();

		public string Name { get { return "DocumentProvider"; } }

		private static string Root(SoapCall call)
		{
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(call.DataDir, "documents"));
		}

		public void Call(SoapCall call)
		{
			State state;
			lock (States)
			{
				if (!States.TryGetValue(call.DataDir, out state))
					States[call.DataDir] = state = new State();
			}
			lock (state)
			{
				switch (call.Method)
				{
					case "Initialize":
						if (!Directory.Exists(Root(call)))
							throw new SoapFault("SOAP-ENV:Server", "No documents folder in " + call.DataDir);
						state.Initialized = true;
						state.Path = null;
						state.Log.Clear();
						break;
					case "AttachToDocument":
						call.Return("return", Attach(call, state).ToString());
						break;
					case "GetDocumentSignature":
						call.Return("return", Signature(Attached(state)));
						break;
					case "GetMetaData":
						MetaData(call, Attached(state));
						break;
					case "GetDocument":
						string relative = Attached(state).Substring(Root(call).Length + 1).Replace('\\', '/');
						call.Return("return", "/documents/" + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)));
						break;
					case "GetLogEntries":
						call.Reply.Append("<return>");
						foreach (string line in state.Log)
							call.Return("Item", line);
						call.Reply.Append("</return>");
						state.Log.Clear();
						break;
					case "Shutdown":
						state.Initialized = false;
						state.Path = null;
						break;
					default:
						throw new SoapFault("SOAP-ENV:Client", "No method DocumentProvider." + call.Method);
				}
			}
		}

		private static int Attach(SoapCall call, State state)
		{
			state.Path = null;
			if (!state.Initialized)
				return NotInitialized;
			string location = call.Param("DocumentLocation") ?? "";
			string root = Root(call);
			string path = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, location));
			if (!path.StartsWith(root + System.IO.Path.DirectorySeparatorChar))
			{
				state.Log.Add("Document location '" + location + "' is outside the repository.");
				return AccessDenied;
			}
			if (!File.Exists(path))
			{
				state.Log.Add("Document '" + location + "' does not exist.");
				return Missing;
			}
			state.Path = path;
			string signature = call.Param("Signature");
			return !string.IsNullOrEmpty(signature) && signature == Signature(path) ? NotModified : Ready;
		}

		private static string Attached(State state)
		{
			if (state.Path == null)
				throw new SoapFault("SOAP-ENV:Client", "No document is attached.");
			return state.Path;
		}

		private static string Signature(string path)
		{
			using (SHA1 sha = SHA1.Create())
				return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(path))).Replace("-", "");
		}

		/// <summary>The document's metadata as NamedValues, only the names of NamesFilter when it has any.</summary>
		private static void MetaData(SoapCall call, string path)
		{
			FileInfo file = new FileInfo(path);
			string name = file.Name, description = "";
			if (SoapServer.ContentType(path) == "text/html")
			{
				string html = File.ReadAllText(path);
				Match title = Regex.Match(html, @"<title[^>]*>(.*?)</title\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				if (title.Success && title.Groups[1].Value.Trim().Length > 0)
					name = WebUtility.HtmlDecode(title.Groups[1].Value.Trim());
				Match meta = Regex.Match(html, @"<meta\s+name\s*=\s*""description""\s+content\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase);
				if (meta.Success)
					description = WebUtility.HtmlDecode(meta.Groups[1].Value);
			}
			var values = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("Name", name),
				new KeyValuePair<string, string>("Description", description),
				new KeyValuePair<string, string>("File Name", file.Name),
				new KeyValuePair<string, string>("Content Type", SoapServer.ContentType(path)),
				new KeyValuePair<string, string>("Size", file.Length.ToString()),
				new KeyValuePair<string, string>("Last Modified", file.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ")),
			};
			XmlElement filter = call.Element("NamesFilter");
			List<string> names = filter == null ? new List<string>() :
				filter.ChildNodes.OfType<XmlElement>().Select(e => e.InnerText).Where(n => n.Length > 0).ToList();
			call.Reply.Append("<return>");
			foreach (var v in values)
			{
				if (names.Count > 0 && !names.Contains(v.Key, StringComparer.OrdinalIgnoreCase))
					continue;
				call.NamedValue(v.Key, v.Value);
			}
			call.Reply.Append("</return>");
		}
	}
}
