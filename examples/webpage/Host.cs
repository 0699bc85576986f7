using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Dalrilia.Examples.WebPage {
    /// <summary>
    /// Runs the example site in System.Web's own pipeline: an HttpListener on 127.0.0.1 hands
    /// each request to HttpRuntime.ProcessRequest in the site's ASP.NET application domain.
    /// Usage: mono webpage.exe [port] [site folder]; the site folder (default: site/ next to this
    /// program) holds web.config, and this program and its libraries are copied to its bin/.
    /// </summary>
    public class Host : MarshalByRefObject {

        public static void Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string here = AppDomain.CurrentDomain.BaseDirectory;
            string site = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(here, "site"));
            // ASP.NET loads the site's code from the site's bin folder only.
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (string file in Directory.GetFiles(here)) {
                if (file.EndsWith(".dll") || file.EndsWith(".exe") || file.EndsWith(".exe.config")) {
                    File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)), true);
                }
            }
            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
            host.Run(port);
        }

        public void Run(int port) {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/example.page");
            while (true) {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(state => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)));
            }
        }

        public override object InitializeLifetimeService() {
            return null;
        }
    }

    /// <summary>
    /// One request between the listener and ASP.NET: headers are read from the listener's
    /// request, and the answer is collected and sent whole at the end.
    /// </summary>
    public class ListenerWorkerRequest : SimpleWorkerRequest {

        private HttpListenerContext context;

        private MemoryStream body = new MemoryStream();

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null) {
            this.context = context;
        }

        public override string GetHttpVerbName() {
            return context.Request.HttpMethod;
        }

        public override string GetKnownRequestHeader(int index) {
            return context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name) {
            return context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders() {
            string[][] headers = new string[context.Request.Headers.Count][];
            for (int i = 0; i < headers.Length; i++) {
                headers[i] = new string[] { context.Request.Headers.GetKey(i), context.Request.Headers.Get(i) };
            }
            return headers;
        }

        public override void SendStatus(int statusCode, string statusDescription) {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value) {
            // The listener sets the length and framing itself.
            if (name != "Content-Length" && name != "Transfer-Encoding" && name != "Connection" && name != "Keep-Alive") {
                context.Response.AddHeader(name, value);
            }
        }

        public override void SendResponseFromMemory(byte[] data, int length) {
            body.Write(data, 0, length);
        }

        public override void FlushResponse(bool finalFlush) {
        }

        public override void EndOfRequest() {
            context.Response.ContentLength64 = body.Length;
            body.WriteTo(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
