/*
 * Runs portlets and web services end to end, with small local HTTP servers serving portlet
 * content. The tests check rendered markup, the requests, headers and cookies those servers
 * receive, and how links are rewritten through the gateway. Helpers build the chain content
 * server, then web service with a property bag of provider settings, then portlet; each object is
 * stored and unlocked under a unique name. Other tests cover the web service manager's cached
 * provider, bundle link cleanup, SOAP error reporting, an XUI editor served by a local SOAP server
 * under a temporary PT_HOME, and the submit helpers that turn paths, arrays or URLs into document
 * state.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using com.dalrilia.server.marshalers;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.webservice;
using com.dalrilia.server.impl.soap;
using com.dalrilia.server.impl.portlet.providers;
using com.dalrilia.server.xui;
using SoapServer = soapservices.SoapServer;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Portlets and web services: a remote portlet rendered from a local HTTP server,
	/// the gateway, the web service manager, SOAP calls, XUI and the submit helpers.</summary>
	[Collection("PT_HOME")]
	public class PortletTests
	{
		/// <summary>
		/// Eight GUID hex digits keep objects from different runs apart.
		/// </summary>
		private static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

		/// <summary>
		/// The name is set before Store so it is saved with the object. Returning the argument lets
		/// creation and storing be chained.
		/// </summary>
		private static T Stored<T>(T obj, string name)
		{
			((IPTLocalizable)obj).SetName(name);
			((IPTStorable)obj).Store();
			((IPTServerContext)obj).UnlockObject();
			return obj;
		}

		/// <summary>A content server at the test server's root, a CSP web service for the portlet's path on
		/// it, and a portlet of that web service.</summary>
		private static IPTGadget RemotePortlet(IPTSession admin, TestHttpServer http, string path)
		{
			// The content server's URL is the test server's root. The bag's portlet path is
			// relative to it, and the proxy space is that same root. The tests below treat that
			// root as the space whose links are rewritten and whose URLs the gateway will fetch.
			IPTGadgetContentServer server = (IPTGadgetContentServer)admin.GetGadgetContentServers().Create(Folder);
			server.SetURL(http.Url("/"));
			Stored(server, Unique("Server"));
			IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
			bag.Write("PTC_PBAGFORMAT", 6001);
			bag.Write("PTC_HTTPGADGET_URL", path);
			bag.Write("PTC_HTTPGADGET_PROXYSPACE", new object[] { http.Url("/") });
			// The content server's ID becomes the web service's remote server. A path like
			// "portlet.html" then arrives at the test server as "/portlet.html".
			return Portlet(admin, WebService(admin, CSPPortletProvider.STR_CLSID, ((IPTServerContext)server).GetObjectID(), bag));
		}

		/// <summary>
		/// Every object these tests create goes into Unclassified Objects.
		/// </summary>
		private const int Folder = PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS;

		private static IPTWebService WebService(IPTSession admin, string clsid, int serverID, IXPPropertyBag bag)
		{
			// Provider class, remote server (0 where the service has none), provider bag and
			// enabled flag are all set before the single Store.
			IPTWebService ws = (IPTWebService)admin.GetWebServices().Create(Folder);
			ws.SetProviderCLSID(clsid);
			ws.SetRemoteServerID(serverID);
			ws.SetProviderInfo(bag);
			ws.SetEnabled(true);
			return Stored(ws, Unique("Service"));
		}

		private static IPTGadget Portlet(IPTSession admin, IPTWebService ws)
		{
			IPTGadget portlet = (IPTGadget)admin.GetGadgets().Create(Folder);
			// The portlet is initialized with its web service's provider class and linked to the
			// service's stored ID.
			portlet.Initialize(ws.GetProviderCLSID());
			portlet.SetWebServiceID(((IPTServerContext)ws).GetObjectID());
			return Stored(portlet, Unique("Portlet"));
		}

		/// <summary>What a portal page hands its portlets.</summary>
		private static IPTState AppData()
		{
			// Each entry is added with 0 and false after its value. CAN_SET_PERSONAL is the only
			// integer. GATEWAY_URI is the prefix that rewritten links are expected to start with.
			IPTState s = PortalObjectsFactory.CreateState();
			foreach (string[] kv in new[] {
				new[] { "HEADERS", "" }, new[] { "STYLESHEET_URI", "pt://styles" }, new[] { "LEGACY_STYLESHEET_URI", "pt://styles" },
				new[] { "HOST_PAGE_URI", "http://portal.test/page" }, new[] { "GATEWAY_VERSION", "2.5" },
				new[] { "GATEWAY_URI", "http://portal.test/gw/" }, new[] { "SECURE_GATEWAY_URI", "https://portal.test/gw/" },
				new[] { "REFRESH_URL", "http://portal.test/refresh" }, new[] { "RETURN_URI", "pt://return" },
				new[] { "TIMEZONE", "UTC" }, new[] { "IMAGESERVER_URI", "http://portal.test/images/" },
				new[] { "CHARSET", "UTF-8" }, new[] { "LOCALE_ID", "en" } })
				s.Add(kv[0], kv[1], 0, false);
			s.Add("CAN_SET_PERSONAL", 1, 0, false);
			return s;
		}

		private static string Text(object[][] markup)
		{
			// Flattens all markup rows and concatenates only the string cells, dropping the rest,
			// so assertions can search one piece of text.
			return string.Concat(markup.SelectMany(row => row).OfType<string>());
		}

		[Fact]
		public void RemotePortletRendersFromALocalServerWithItsLinksRewritten()
		{
			// Only /portlet.html gets a page. Any other path gets a 500, which the second portlet,
			// pointed at broken.html, uses to reach the error branch.
			using (TestHttpServer http = new TestHttpServer((r, s) => r.Path == "/portlet.html"
				? TestHttpServer.Send(s, 200, "<html><body><p>Hello portlet</p><a href=\"next.html\">next</a></body></html>", "Content-Type: text/html; charset=utf-8")
				: TestHttpServer.Send(s, 500, "broken", "Content-Type: text/plain")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTGadget portlet = RemotePortlet(admin, http, "portlet.html");
				int id = ((IPTServerContext)portlet).GetObjectID();
				// Rendering fetches the page from the test server, using the portal state built by
				// AppData.
				string text = Text(portlet.GetHTMLText(AppData()));
				Assert.Contains("<p>Hello portlet</p>", text);
				// The link is rewritten to pass through the portal's gateway.
				Assert.Contains("href=\"http://portal.test/gw/" + id + "_0_0_43/next.html\"", text);
				// Exactly one request was recorded, so rendering did not follow the rewritten
				// link. The request carries the gateway type and a config header listing the user
				// name and the portlet ID.
				TestRequest request = http.Requests.Single();
				Assert.Equal("GET", request.Method);
				Assert.Equal("/portlet.html", request.Path);
				Assert.Equal("Dalrilia", request.Header("CSP-Gateway-Type"));
				Assert.Contains("PT-User-Name=Administrator", request.Header("CSP-Gateway-Specific-Config"));
				Assert.Contains("PT-Gadget-ID=" + id, request.Header("CSP-Gateway-Specific-Config"));

				// A portlet server error comes back as the portlet's error markup.
				string error = Text(RemotePortlet(admin, http, "broken.html").GetHTMLText(AppData()));
				// The 500 response is turned into error markup that names the status, rather than
				// an exception.
				Assert.Contains("the remote server returned HTTP error '500'", error);
			}
		}

		[Fact]
		public void ALinkAfterABareAttributeIsRewrittenToo()
		{
			// The link has a valueless attribute before href. The assertion shows the href after
			// it is still rewritten.
			using (TestHttpServer http = new TestHttpServer((r, s) => TestHttpServer.Send(s, 200,
				"<a download href=\"file.html\">file</a>", "Content-Type: text/html; charset=utf-8")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTGadget portlet = RemotePortlet(admin, http, "portlet.html");
				string text = Text(portlet.GetHTMLText(AppData()));
				Assert.Contains("<a download href=\"http://portal.test/gw/" + ((IPTServerContext)portlet).GetObjectID() + "_0_0_43/file.html\"", text);
			}
		}

		[Fact]
		public void SsoCookiesReachThePortletServerBesideThePortletsOwnCookies()
		{
			// Every response sets the portlet's own cookie, so only requests after the first can
			// carry it back.
			using (TestHttpServer http = new TestHttpServer((r, s) => TestHttpServer.Send(s, 200, "<html><body>Hi</body></html>",
				"Content-Type: text/html; charset=utf-8", "Set-Cookie: own=mine; path=/")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTGadget portlet = RemotePortlet(admin, http, "portlet.html");
				IPTState data = AppData();
				IPTSSOInfo sso = PortalObjectsFactory.CreateSSOInfo();
				// An SSO session cookie for path "/" and domain ".127.0.0.1", the host the test
				// server listens on.
				sso.AddSecureSessionCookie("sso", "token", null, "/", ".127.0.0.1", false);
				data.Add(DalriliaExtensibility.PT_SSOINFO_ON_STATE, sso, 0, false);
				// Two renders: the first request carries only the SSO cookie, because "own" is not
				// set yet. The second carries both, compared after trimming and sorting because
				// their order is not fixed.
				portlet.GetHTMLText(data);
				portlet.GetHTMLText(data);
				Assert.Equal("sso=token", http.Requests[0].Header("Cookie"));
				Assert.Equal(new[] { "own=mine", "sso=token" }, http.Requests[1].Header("Cookie").Split(';').Select(c => c.Trim()).OrderBy(c => c));
				// The portlet's own cookie stays in its jar, the SSO cookie in the session's global one.
				XPHashtable jars = ((com.dalrilia.openkernel.http.IOKHttpSession)admin.OpenGlobalObject(PT_GLOBALOBJECTS.PT_GLOBAL_WEB_DOWNLOADER_SESSION, false)).GetCookies();
				// Jars are looked up by key in the web downloader session's cookie table. The
				// global jar has the empty key, and a portlet's jar is its object ID followed by
				// "_43"; for example, portlet 205 uses "205_43".
				Func<string, string[]> names = jar => ((XPArrayList)jars.GetElement(jar)).Cast<com.dalrilia.openkernel.http.IOKHttpCookie>().Select(c => c.Name()).ToArray();
				Assert.Equal(new[] { "sso" }, names(""));
				Assert.Equal(new[] { "own" }, names(((IPTServerContext)portlet).GetObjectID() + "_43"));
			}
		}

		[Fact]
		public void GatewayFetchesPortletContentInItsSpaceOnly()
		{
			// The body echoes the requested path next to a relative link, so each fetch shows
			// which URL was asked for and how its link was rewritten.
			using (TestHttpServer http = new TestHttpServer((r, s) => TestHttpServer.Send(s, 200,
				"<html><body>Page " + r.Path + " <a href=\"more.html\">more</a></body></html>", "Content-Type: text/html; charset=utf-8")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTGadget portlet = RemotePortlet(admin, http, "portlet.html");
				int id = ((IPTServerContext)portlet).GetObjectID();
				IPTGadgetGateway gateway = (IPTGadgetGateway)admin.OpenGlobalObject(PT_GLOBALOBJECTS.PT_GLOBAL_GADGETGATEWAY, false);
				// The gadget info opened by portlet ID reports class ID 43, the same number that
				// appears in rewritten URLs and cookie jar keys.
				IPTGadgetInfo info = gateway.OpenGadgetInfo(id, 0, 0);
				Assert.Equal(id, info.GetObjectID());
				Assert.Equal(43, info.GetClassID());

				// A URL inside the proxy space is fetched and its relative link resolved against
				// the fetched page's folder: more.html on /sub/page.html becomes /sub/more.html
				// after the gateway prefix.
				IPTContent content = gateway.GetContent(AppData(), http.Url("/sub/page.html"), id, 43, 0, 0, null, 2, false);
				Assert.Equal(200, content.GetStatusCode());
				Assert.True(content.GetIsText());
				string body = Text(content.GetBody());
				Assert.Contains("Page /sub/page.html", body);
				Assert.Contains("http://portal.test/gw/" + id + "_0_0_43/sub/more.html", body);
				Assert.Equal("Dalrilia", http.Requests.Single().Header("CSP-Gateway-Type"));

				// A URL outside the gateway space is not fetched: the caller is redirected to it, or refused
				// where the page disallows external redirects.
				IPTContent redirect = gateway.GetContent(AppData(), "http://elsewhere.test/x.html", id, 43, 0, 0, null, 2, false);
				// The outside URL gets a non-200 answer, and its address appears in the headers.
				Assert.NotEqual(200, redirect.GetStatusCode());
				Assert.Contains("http://elsewhere.test/x.html", redirect.GetHeaders());
				IPTState noRedirects = AppData();
				noRedirects.Add("ALLOW_EXT_GW_REDIRECTS", 0, 0, false);
				// Adding ALLOW_EXT_GW_REDIRECTS as 0 turns the redirect into an exception. After
				// both outside attempts, the test server still has only the one request from the
				// inside fetch.
				Exception refused = Record.Exception(() => gateway.GetContent(noRedirects, "http://elsewhere.test/x.html", id, 43, 0, 0, null, 2, false));
				Assert.Contains("outside of the gateway space has been disabled", refused.Message);
				Assert.Single(http.Requests);

				// An intrinsic portlet's provider serves no associated content.
				IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
				bag.Write("PTC_PBAGFORMAT", 6002);
				bag.Write("PTC_I_GADGET_CLASSID", "{00000000-0000-0000-0000-000000000001}");
				// No remote server (0) and a bag naming an intrinsic portlet class. The gateway
				// refuses associated content for this portlet with a PTException.
				IPTGadget intrinsic = Portlet(admin, WebService(admin, IntrinsicPortletProviderObject.STR_CLSID, 0, bag));
				PTException e = Assert.IsAssignableFrom<PTException>(Record.Exception(() =>
					gateway.GetContent(AppData(), "x.html", ((IPTServerContext)intrinsic).GetObjectID(), 43, 0, 0, null, 2, false)));
				Assert.Contains("The provider does not support gateway access to associated content.", e.Message);
			}
		}

		[Fact]
		public void WebServiceManagerGivesInfoAndAProviderThatFetchesContent()
		{
			using (TestHttpServer http = new TestHttpServer((r, s) => TestHttpServer.Send(s, 200,
				"<html><body>Service page " + r.Path + "</body></html>", "Content-Type: text/html; charset=utf-8")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTGadgetContentServer server = (IPTGadgetContentServer)admin.GetGadgetContentServers().Create(Folder);
				server.SetURL(http.Url("/"));
				Stored(server, Unique("Server"));
				IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
				bag.Write("PTC_PBAGFORMAT", 6001);
				bag.Write("PTC_HTTPGADGET_URL", "main.html");
				bag.Write("PTC_HTTPGADGET_PROXYSPACE", new object[] { http.Url("/") });
				IPTWebService ws = WebService(admin, CSPPortletProvider.STR_CLSID, ((IPTServerContext)server).GetObjectID(), bag);
				int id = ((IPTServerContext)ws).GetObjectID();

				IPTWebServiceManager manager = (IPTWebServiceManager)admin.GetWebServices();
				// The info is for the web service itself, with class ID 47, unlike the portlets'
				// 43.
				IPTGadgetInfo info = manager.GetWebServiceInfo(id);
				Assert.Equal(id, info.GetObjectID());
				Assert.Equal(47, info.GetClassID());
				IPTAsyncGadgetProvider provider = manager.GetWebServiceProvider(id, null);
				// Cast to the associated-content interface, the provider fetches a path relative
				// to the content server: "docs/a.html" arrives as "/docs/a.html".
				IPTContent content = ((IPTGadgetAssociatedContentProvider)provider).GetContent(2, "docs/a.html", AppData(), admin, info, null, null);
				Assert.Equal(200, content.GetStatusCode());
				Assert.Contains("Service page /docs/a.html", Text(content.GetBody()));
				Assert.Equal("/docs/a.html", http.Requests.Single().Path);

				// The provider is the cached one until the web service is stored again.
				Assert.Same(provider, manager.GetWebServiceProvider(id, null));
				// Only the disabled message is changed before storing, and the lock is released
				// afterwards. That store is enough for the next call to hand back a different
				// provider.
				IPTWebService opened = (IPTWebService)admin.GetWebServices().Open(id, true);
				opened.SetDisabledMessage("changed");
				((IPTStorable)opened).Store();
				((IPTServerContext)opened).UnlockObject();
				Assert.NotSame(provider, manager.GetWebServiceProvider(id, null));
			}
		}

		private static int BundleLinks(IPTSession admin, string column, int id)
		{
			// The column name is concatenated into the SQL, so callers pass only the fixed names
			// GADGETID and GADGETBUNDLEID. The ID is a bound parameter.
			IOKDBCursor cursor = ((PTSession)admin).GetInternalSession().CreateCursor("SELECT GADGETID FROM PTGADGBUNDLGADGETS WHERE " + column + "=?");
			cursor.SetInt(0, id);
			return cursor.Open(-1).GetNumRows();
		}

		[Fact]
		public void DeletingAPortletOrABundleRemovesTheirBundleLinks()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
			bag.Write("PTC_PBAGFORMAT", 6001);
			// A web service with no server and only a bag format, just enough for two portlets to
			// be created under it.
			IPTWebService ws = WebService(admin, CSPPortletProvider.STR_CLSID, 0, bag);
			int first = ((IPTServerContext)Portlet(admin, ws)).GetObjectID(), second = ((IPTServerContext)Portlet(admin, ws)).GetObjectID();
			IPTGadgetBundle bundle = Stored((IPTGadgetBundle)admin.GetGadgetBundles().Create(Folder), Unique("Bundle"));
			int bundleID = ((IPTServerContext)bundle).GetObjectID();
			bundle.AddGadgetEx(first);
			bundle.AddGadgetEx(second);
			Assert.Equal(2, bundle.QueryGadgets(new object[0]).RowCount());
			// Adding a portlet the bundle already holds fails with the name-not-unique code.
			PTException twice = Assert.IsAssignableFrom<PTException>(Record.Exception(() => bundle.AddGadgetEx(first)));
			Assert.Equal(PT_RESULTCODES.PT_E_NAMENOTUNIQUE, twice.GetErrorCode());

			// Deleting the first portlet removes its link rows, leaving one portlet in the bundle.
			// Deleting the bundle removes its own link rows, while the second portlet still opens.
			admin.GetGadgets().Delete(first);
			Assert.Equal(0, BundleLinks(admin, "GADGETID", first));
			Assert.Equal(1, bundle.QueryGadgets(new object[0]).RowCount());
			admin.GetGadgetBundles().Delete(bundleID);
			Assert.Equal(0, BundleLinks(admin, "GADGETBUNDLEID", bundleID));
			Assert.NotNull(admin.GetGadgets().Open(second, false));

			// A content server's basic-authentication flag set alone is stored; a read-only copy refuses it.
			IPTGadgetContentServer server = (IPTGadgetContentServer)admin.GetGadgetContentServers().Create(Folder);
			// Loopback port 1; this content server is only stored and reopened, never contacted.
			server.SetURL("http://127.0.0.1:1/");
			int serverID = ((IPTServerContext)Stored(server, Unique("Server"))).GetObjectID();
			IPTGadgetContentServer opened = (IPTGadgetContentServer)admin.GetGadgetContentServers().Open(serverID, true);
			Assert.False(opened.GetSendUserBasicAuthentication());
			opened.SetSendUserBasicAuthentication(true);
			((IPTStorable)opened).Store();
			((IPTServerContext)opened).UnlockObject();
			IPTGadgetContentServer reopened = (IPTGadgetContentServer)admin.GetGadgetContentServers().Open(serverID, false);
			Assert.True(reopened.GetSendUserBasicAuthentication());
			((PTGadgetContentServer)reopened).SetReadOnly(true);
			Assert.Contains("read-only", Record.Exception(() => reopened.SetSendUserBasicAuthentication(false)).Message);
		}

		[Fact]
		public void SoapFaultAndHttpErrorsRaiseTheirErrors()
		{
			// A SOAP 1.1 fault envelope with a Server fault code and a fault string. The endpoint
			// sends it with status 500.
			const string fault = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body>" +
				"<SOAP-ENV:Fault><faultcode>SOAP-ENV:Server</faultcode><faultstring>No such key k1</faultstring></SOAP-ENV:Fault>" +
				"</SOAP-ENV:Body></SOAP-ENV:Envelope>";
			// /fault returns the SOAP fault, /crash returns plain text with a 500, and any other
			// path returns a 404.
			using (TestHttpServer endpoint = new TestHttpServer((r, s) =>
				r.Path == "/fault" ? TestHttpServer.Send(s, 500, fault, "Content-Type: text/xml; charset=utf-8")
				: r.Path == "/crash" ? TestHttpServer.Send(s, 500, "stack trace here", "Content-Type: text/plain")
				: TestHttpServer.Send(s, 404, "not here", "Content-Type: text/plain")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				// The web service is created but never stored. Invoke is given the full endpoint
				// URL, a SOAP action, a new HTTP session and 10000.
				IPTWebService ws = (IPTWebService)admin.GetWebServices().Create(Folder);
				// Builds a fresh Lookup envelope with Key k1 for each call and returns whatever
				// Invoke throws, for its message to be checked.
				Func<string, Exception> call = path =>
				{
					SOAPEnvelope env = new SOAPEnvelope();
					env.SetNamespace("urn:dalrilia-com:Test");
					env.SetMethod("Lookup");
					env.WriteStringParameter("Key", "k1");
					return Record.Exception(() => ws.Invoke(env, endpoint.Url(path), "urn:dalrilia-com:Test#Lookup", InternalSession.GetHttpService().CreateHttpSession(), 10000));
				};
				// A fault is reported with its code and string. A 500 without a fault is reported
				// as an internal error plus the body text. A 404 is reported by its status.
				Assert.Contains("SOAP fault: faultcode='SOAP-ENV:Server' faultstring='No such key k1'", call("/fault").Message);
				string crash = call("/crash").Message;
				Assert.Contains("an internal error occured on the remote server", crash);
				Assert.Contains("The remote server returned: stack trace here", crash);
				Assert.Contains("the remote server returned HTTP error '404'", call("/missing").Message);
			}
		}

		private static string ProjectDir(string sub)
		{
			// Walks up from the test binary's folder until an ancestor contains the given subpath,
			// and returns that ancestor. Reaching the filesystem root throws
			// DirectoryNotFoundException.
			for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, sub)))
					return d.FullName;
			throw new DirectoryNotFoundException(sub);
		}

		/// <summary>A PT_HOME like the sample programs/pthome, its product paths made absolute from the project root.</summary>
		private static string SampleHome()
		{
			string root = ProjectDir(Path.Combine("programs", "pthome"));
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(root, "programs", "pthome", "pthome.xml"));
			// Each path element of the sample pthome.xml is combined with the project root.
			// Relative paths become absolute, and rooted ones stay as they are because
			// Path.Combine keeps a rooted second argument.
			foreach (XmlElement path in doc.GetElementsByTagName("path"))
				path.InnerText = Path.Combine(root, path.InnerText);
			// The edited copy goes into a new temp folder, which the caller deletes.
			string home = Path.Combine(Path.GetTempPath(), "pthome-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			doc.Save(Path.Combine(home, "pthome.xml"));
			return home;
		}

		/// <summary>
		/// Connection has a required Host and an int Port defaulting to 80; Options has Mode
		/// defaulting to "fast". The service numbers pages from 1, so the valid pages are 1 and 2.
		/// </summary>
		private const string XuiPages = "<xui>" +
			"<page title=\"Connection\" instructions=\"Where the server runs.\" image=\"connection.gif\" help=\"help/connection.html\">" +
			"<field name=\"Host\" label=\"Host name\" required=\"yes\"/><field name=\"Port\" label=\"Port\" type=\"int\" default=\"80\"/></page>" +
			"<page title=\"Options\" instructions=\"How it behaves.\" image=\"options.gif\" help=\"help/options.html\">" +
			"<field name=\"Mode\" label=\"Mode\" default=\"fast\"/></page></xui>";

		[Fact]
		public void XuiServiceGivesItsPagesTheirContentAndChecksAndFinishesTheSettings()
		{
			// The XUI definition is written into the xui subfolder of a temporary data folder,
			// which the SOAP server is started on.
			string data = Path.Combine(Path.GetTempPath(), "xui-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(data, "xui"));
			File.WriteAllText(Path.Combine(data, "xui", "pages.xml"), XuiPages);
			// PT_HOME is switched to the sample home only for this test and restored in finally.
			// The shared PT_HOME collection keeps other tests from running while it is changed.
			string oldHome = Environment.GetEnvironmentVariable("PT_HOME"), home = SampleHome();
			Environment.SetEnvironmentVariable("PT_HOME", home);
			try
			{
				// Started with port 0, and its Url is read back to build the XUI URL.
				using (SoapServer xui = new SoapServer(data).Start("127.0.0.1", 0))
				{
					IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
					IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
					bag.Write("PTC_PBAGFORMAT", 6001);
					bag.Write("PTC_HTTPGADGET_XUIURL", xui.Url + "xui");
					// The bag carries only the XUI URL and the encoded flag; the web service has
					// no content server.
					bag.Write("PTC_HTTPSOAP_ENCODED", 1);
					IPTWebService ws = WebService(admin, CSPPortletProvider.STR_CLSID, 0, bag);

					// Global object 252 is cast to the service manager and initialized with a
					// stylesheet name before it opens an XUI service for the web service's ID.
					IServiceManager manager = (IServiceManager)admin.OpenGlobalObject(252, false);
					manager.Initialize("editor.xsl");
					IService service = (IService)manager.OpenXUIService(admin, AppData(), new object[] { "urn:test:editor" },
						PortalObjectsFactory.CreatePropertyBag(), ((IPTServerContext)ws).GetObjectID(), 30);
					// Host starts empty and Port at 8080. Mode is left unset, so Finalize has a
					// default to fill in.
					IXPPropertyBag settings = PortalObjectsFactory.CreatePropertyBag();
					settings.Write("Host", "");
					settings.Write("Port", 8080);
					service.Initialize(settings, 30);
					Assert.True(service.GetInitialized());
					Assert.Equal(2, service.GetPageCount());
					Assert.Equal("Connection", service.GetWizardPageTitle(1));
					Assert.Equal("How it behaves.", service.GetWizardPageInstructions(2));
					Assert.Equal("options.gif", service.GetWizardPageImageFile(2));
					Assert.Equal("help/connection.html", service.GetWizardPageHelp(1));
					// Asking for page 3 of 2 throws, and the message gives the valid range.
					Assert.Contains("outside the available range of 1-2", Record.Exception(() => service.GetWizardPageTitle(3)).Message);

					// A required field left empty fails the page, and the next content shows the error.
					Assert.False(service.Validate(1, settings));
					// The content is an XUI page string, not a markup array. It carries the page
					// heading, the form action from the two-row argument, the current Port value
					// 8080 rather than the default 80, and an error code from the failed
					// validation.
					IServiceContent content = service.GetContent(1, settings, new object[][] { new object[] { "action" }, new object[] { "/save" } });
					Assert.False(content.ContentIsMarkupArray());
					string html = content.GetXUIPage();
					Assert.Contains("<h2>Connection</h2>", html);
					Assert.Contains("action=\"/save\"", html);
					Assert.Contains("name=\"Port\" value=\"8080\"", html);
					Assert.Contains("(code 1)", html);
					settings.Write("Host", "db.test");
					// Filling in Host makes page 1 valid.
					Assert.True(service.Validate(1, settings));

					// Finalize gives the settings back with the defaults of the fields not set, each in its type.
					service.Finalize(settings);
					Assert.Equal("db.test", settings.ReadAsString("Host"));
					// Port comes back as the int 8080 written earlier, not the default 80; only
					// the unset Mode gets its default.
					Assert.Equal(8080, settings.ReadAsObject("Port"));
					Assert.Equal("fast", settings.ReadAsString("Mode"));
				}
			}
			finally
			{
				// Runs even when an assertion fails: PT_HOME is restored, then both temp folders
				// are removed.
				Environment.SetEnvironmentVariable("PT_HOME", oldHome);
				Directory.Delete(home, true);
				Directory.Delete(data, true);
			}
		}

		[Fact]
		public void SubmitHelperGeneratesADocumentsState()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			// Global object 253, used as a document state generator.
			IPTGenerateState helper = (IPTGenerateState)admin.OpenGlobalObject(253, false);
			// A file path: its name and extension identify it, in the file section.
			IXPPropertyBag file = helper.GenerateState("C:\\docs\\report.final.pdf");
			// The full path becomes the unique value. The name after the last separator, all its
			// periods kept, becomes the document ID: "report.final.pdf".
			Assert.Equal("C:\\docs\\report.final.pdf", file.ReadAsString("PTC_UNIQUE"));
			Assert.Equal("report.final.pdf", file.ReadAsString("PTC_DOC_ID"));
			Assert.Equal(1000, file.ReadAsInt("PTC_DTM_SECT"));
			Assert.Equal(2000, file.ReadAsInt("PTC_PBAGFORMAT"));
			// A period in a folder name only: the path is its own identifier.
			Assert.Equal("/docs.v2/readme", helper.GenerateState("/docs.v2/readme").ReadAsString("PTC_DOC_ID"));
			// ID, identifier and the document type map section's namespace.
			IXPPropertyBag doc = helper.GenerateState(new object[] { "doc-7", "Seven", "http://www.dalrilia.com/dtm/mime" });
			Assert.Equal("doc-7", doc.ReadAsString("PTC_UNIQUE"));
			Assert.Equal("Seven", doc.ReadAsString("PTC_DOC_ID"));
			Assert.Equal(1001, doc.ReadAsInt("PTC_DTM_SECT"));
			// Unlike the path form, the array form writes no bag format.
			Assert.False(doc.Contains("PTC_PBAGFORMAT"));
			// A one-element array and a plain integer are both rejected with the same message.
			Assert.Contains("invalid argument type", Record.Exception(() => helper.GenerateState(new object[] { "doc-7" })).Message);
			Assert.Contains("invalid argument type", Record.Exception(() => helper.GenerateState(7)).Message);
		}

		[Fact]
		public void WebSubmitHelperStatesAWebDocumentByItsContentType()
		{
			using (TestHttpServer http = new TestHttpServer((r, s) => r.Path == "/report.pdf"
				? TestHttpServer.Send(s, 200, "%PDF-1.4", "Content-Type: application/pdf")
				: TestHttpServer.Send(s, 404, "not here", "Content-Type: text/plain")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				// Global object 254, the web variant. It must be initialized as a data source
				// provider before it generates any state.
				IPTGenerateState helper = (IPTGenerateState)admin.OpenGlobalObject(254, false);
				IXPPropertyBag wrong = PortalObjectsFactory.CreatePropertyBag();
				// Format 2002 is refused at Initialize with a message naming the expected init
				// format. The helper is then still uninitialized, so GenerateState fails too.
				wrong.Write("PTC_PBAGFORMAT", 2002);
				Assert.Contains("PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT", Record.Exception(() => ((IPTDataSourceProvider)helper).Initialize(wrong, admin, 0)).Message);
				Assert.Contains("Web Provider Not Initialized", Record.Exception(() => helper.GenerateState(http.Url("/report.pdf"))).Message);

				IXPPropertyBag repository = PortalObjectsFactory.CreatePropertyBag();
				// Initializing with format 1002 succeeds. The state then holds the URL as the
				// unique value, the response's content type as the document ID, section 1001 and
				// format 2002.
				repository.Write("PTC_PBAGFORMAT", 1002);
				((IPTDataSourceProvider)helper).Initialize(repository, admin, 0);
				IXPPropertyBag state = helper.GenerateState(http.Url("/report.pdf"));
				Assert.Equal(http.Url("/report.pdf"), state.ReadAsString("PTC_UNIQUE"));
				Assert.Equal("application/pdf", state.ReadAsString("PTC_DOC_ID"));
				Assert.Equal(1001, state.ReadAsInt("PTC_DTM_SECT"));
				Assert.Equal(2002, state.ReadAsInt("PTC_PBAGFORMAT"));
				// A URL without its scheme is taken as http; a missing document is an error.
				Assert.Equal(http.Url("/report.pdf"), helper.GenerateState(http.Url("/report.pdf").Substring("http://".Length)).ReadAsString("PTC_UNIQUE"));
				// A 404 from the server becomes an exception naming the status.
				Assert.Contains("answered with HTTP status 404", Record.Exception(() => helper.GenerateState(http.Url("/missing.pdf"))).Message);
			}
		}
	}
}
