using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.web;
using com.dalrilia.uiinfrastructure.util;
using com.dalrilia.uiinfrastructure.web;

namespace Dalrilia.Examples.WebPage {
    /// <summary>
    /// The example page (web.config maps example.page to it). XPPage.Service wraps the request,
    /// response and session and calls DoService, which answers through a compressing response.
    /// Query: op=set|get (key, value), op=limits (max, inactive), op=watch (key, value, interval),
    /// op=pack (id, key); lines=N adds N lines of text.
    /// </summary>
    public class ExamplePage : XPPage, IXPPage, IHttpHandler, IRequiresSessionState {

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context) {
            Service(context.Request, context.Response, context.Session, context.Application);
        }

        public override IXPPage GetXPPage() {
            return this;
        }

        public void DoService(IXPRequest request, IXPResponse plain, ISessionManager session, IApplication application) {
            XPCompressionResponse response = new XPCompressionResponse(plain, new HttpCompressionUtil(request.GetHeader("Accept-Encoding")));
            try {
                // A header a page passes on, as a gateway passes on a remote server's headers.
                string noCompression = request.GetHeader("X-PT-NOCOMPRESSION");
                if (noCompression != null) {
                    response.AddHeader("X-PT-NOCOMPRESSION", noCompression);
                }
                response.SetContentType("text/plain; charset=utf-8");
                response.WriteLine("application=" + (application != null) + " new-session=" + (session != null && session.IsNewSession()));
                string op = request.GetParameter("op");
                string key = request.GetParameter("key");
                string value = request.GetParameter("value");
                if (op == "set") {
                    session.SetAttribute(key, value);
                }
                else if (op == "get") {
                    response.WriteLine(key + "=" + session.GetAttribute(key));
                }
                else if (op == "limits") {
                    session.SetMaxCount(int.Parse(request.GetParameter("max")));
                    session.SetMaxInactiveInterval(int.Parse(request.GetParameter("inactive")));
                }
                else if (op == "watch") {
                    session.SetAttribute(key, new StringBuilder(value), new MarkingListener(), int.Parse(request.GetParameter("interval")));
                }
                else if (op == "pack") {
                    try {
                        IVarPack pack = application.GetVarPackManager().GetVariablePackage(request.GetParameter("id"));
                        if (pack == null) {
                            throw new XPException("No VarPack " + request.GetParameter("id") + ".");
                        }
                        response.WriteLine(key + "=" + pack.GetVarPackValue(key));
                    }
                    catch (XPException e) {
                        response.WriteLine("error=" + e.Message);
                    }
                }
                int lines = int.Parse(request.GetParameter("lines") ?? "0");
                for (int i = 1; i <= lines; i++) {
                    response.WriteLine("line " + i + " of " + lines);
                }
            }
            finally {
                response.ClearUnderlyingObject();
            }
        }

        // Called by the session's caching manager when a watched value is older than its
        // interval: marks the value in place.
        private class MarkingListener : ICacheUpdateListener {
            public void Update(object o) {
                ((StringBuilder)o).Append('+');
            }
        }
    }
}
