using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// The HTTP client (src/openkernel/impl/openhttp, with the SSL channel of src/opensslchannel) as the portal uses it: the service from
	/// OKHttpFactory, a session, URLs, requests, Submit and a waiter, against servers on 127.0.0.1.
	/// The SSL channel's certificate check is one switch for the process, set when a service starts,
	/// so these tests share the collection of the server tests, whose HTTP service checks certificates.
	/// </summary>
	[Collection("PT_HOME")]
	public class HttpTests
	{
		// One service for the class, as a server has one; the test servers' certificate is self-signed,
		// so its setting turns the server certificate check off.
		private static readonly Lazy<IOKHttpService> Service = new Lazy<IOKHttpService>(() =>
			OKHttpFactory.getInstance(ConfigFolder.InMemory("http-test", "openhttp",
				comp => comp.createSetting("openhttp:SSLValidateServerCertificates").setValue(false))));

		/// <summary>
		/// wait bounds both the request's own timeout and the waiter; the request is returned
		/// whatever state it ends in (DONE, ERROR, CANCELED or STREAMING), and the caller checks
		/// it.
		/// </summary>
		private static IOKHttpRequest Run(IOKHttpSession session, string url, Action<IOKHttpRequest> setup = null, int wait = 20000)
		{
			IOKHttpRequest req = session.CreateRequest(Service.Value.CreateUrl(url));
			// The request's own timeout (5 s unless set) bounds the wait too; a loaded machine needs the whole wait.
			req.SetTimeout(wait);
			if (setup != null) setup(req);
			// The request is added to the waiter before Submit, so the waiter follows it from the
			// start.
			IOKRequestWaiter waiter = Service.Value.GetWaiterObject();
			waiter.AddRequest(req);
			req.Submit();
			waiter.Wait(wait);
			return req;
		}

		/// <summary>
		/// A POST echoes its body; any other method echoes the path, query included, with an X-Test
		/// header.
		/// </summary>
		private static bool Hello(TestRequest r, Stream s)
		{
			if (r.Method == "POST") return TestHttpServer.Send(s, 200, "got " + r.BodyText, "Content-Type: text/plain");
			return TestHttpServer.Send(s, 200, "hello " + r.Path, "Content-Type: text/plain", "X-Test: yes");
		}

		[Fact]
		public void GetAndPostThroughTheServiceReuseTheConnection()
		{
			using (var server = new TestHttpServer(Hello))
			{
				IOKHttpSession session = Service.Value.CreateHttpSession();
				// The query is part of the echoed path, so the body is "hello /a?x=1".
				IOKHttpRequest get = Run(session, server.Url("/a?x=1"));
				Assert.Equal(OKHttpRequestState.DONE, get.GetRequestState());
				IOKHttpResponse resp = get.GetResponse();
				Assert.Equal(200, resp.GetResponseCode());
				// The header is set as X-Test and looked up as x-test, so header lookup ignores
				// case.
				Assert.Equal("yes", resp.GetResponseHeaders().GetHeader("x-test"));
				Assert.Equal("hello /a?x=1", resp.GetBodyAsString());

				IOKHttpRequest post = Run(session, server.Url("/b"), r => { r.SetHttpMethod("POST"); r.SetBody(Encoding.UTF8.GetBytes("data=42")); });
				Assert.Equal("got data=42", post.GetResponse().GetBodyAsString());
				// The Host header carries the port because the server does not listen on port 80.
				Assert.Equal("127.0.0.1:" + server.Port, server.Requests[1].Header("Host"));
				// Both requests of the session went over a single connection.
				Assert.Equal(1, server.Connections);

				// Form variables go out as the form body.
				IOKHttpRequest form = Run(session, server.Url("/c"), r => { r.SetHttpMethod("POST"); r.AddFormVariable("a", "1 2", true); r.AddFormVariable("b", "x", true); });
				// A space is encoded as %20, not as +, and the pairs are joined with &, so "1 2"
				// becomes "a=1%202".
				Assert.Equal("got a=1%202&b=x", form.GetResponse().GetBodyAsString());
				Assert.Equal("application/x-www-form-urlencoded", server.Requests[2].Header("Content-Type"));
				// A line break or a sign past ASCII goes out as its UTF-8 bytes, two hex digits each.
				IOKHttpRequest text = Run(session, server.Url("/d"), r => { r.SetHttpMethod("POST"); r.AddFormVariable("t", "a\nb\u20ac", true); });
				// Here \n becomes %0a and the euro sign becomes %e2%82%ac, with hex digits in
				// lower case.
				Assert.Equal("got t=a%0ab%e2%82%ac", text.GetResponse().GetBodyAsString());
			}
		}

		[Fact]
		public void AResponseWhoseBlankLineArrivesInTwoReads()
		{
			using (var server = new TestHttpServer((r, s) =>
			{
				// The head stops after the final \r; the \n that ends the blank line arrives 300
				// ms later together with the body, so the client has to put the header end
				// together from two reads.
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 5\r\n\r");
				s.Write(head, 0, head.Length);
				s.Flush();
				Thread.Sleep(300);
				byte[] rest = Encoding.ASCII.GetBytes("\nsplit");
				s.Write(rest, 0, rest.Length);
				return true;
			}))
			{
				IOKHttpRequest req = Run(Service.Value.CreateHttpSession(), server.Url("/split"), null, 10000);
				Assert.Equal(OKHttpRequestState.DONE, req.GetRequestState());
				Assert.Equal("split", req.GetResponse().GetBodyAsString());
			}
		}

		[Fact]
		public void HttpsToALocalServerWithATestCertificate()
		{
			using (var server = new TestHttpServer(Hello, true))
			{
				IOKHttpSession session = Service.Value.CreateHttpSession();
				IOKHttpRequest first = Run(session, server.Url("/secure"));
				Assert.Equal("hello /secure", first.GetResponse().GetBodyAsString());
				// A 40000-byte body over TLS arrives whole, and both requests share one TLS
				// connection.
				IOKHttpRequest second = Run(session, server.Url("/again"), r => { r.SetHttpMethod("POST"); r.SetBody(new byte[40000]); });
				Assert.Equal(200, second.GetResponse().GetResponseCode());
				Assert.Equal(40000, server.Requests[1].Body.Length);
				Assert.Equal(1, server.Connections);
			}
		}

		[Fact]
		public void ThroughAForwardProxyPlainAndWithConnect()
		{
			using (var server = new TestHttpServer(Hello))
			using (var tls = new TestHttpServer(Hello, true))
			using (var proxy = new TestProxy())
			{
				// The proxy and its login are set on the session, so every request of that session
				// goes through the proxy.
				IOKProxyServer proxyServer = Service.Value.CreateProxyServer();
				proxyServer.SetProxyServer(Service.Value.CreateUrl("http://127.0.0.1:" + proxy.Port + "/"));
				proxyServer.SetProxyLoginName("user");
				proxyServer.SetProxyLoginPassword("pw");
				IOKHttpSession session = Service.Value.CreateHttpSession();
				session.SetProxyServer(proxyServer);

				IOKHttpRequest plain = Run(session, server.Url("/p"));
				Assert.Equal("hello /p", plain.GetResponse().GetBodyAsString());
				// Plain HTTP through the proxy puts the absolute URL in the request line.
				Assert.Equal("GET " + server.Url("/p") + " HTTP/1.1", proxy.Requests[0].Line);
				Assert.Equal("Basic dXNlcjpwdw==", proxy.Requests[0].Header("Proxy-Authorization"));

				IOKHttpRequest secure = Run(session, tls.Url("/s"));
				Assert.Equal("hello /s", secure.GetResponse().GetBodyAsString());
				// HTTPS goes through the proxy as a CONNECT to host and port; the proxy login goes
				// to the proxy only, and the TLS server behind the tunnel sees no
				// Proxy-Authorization header.
				Assert.Equal("CONNECT 127.0.0.1:" + tls.Port + " HTTP/1.1", proxy.Requests[1].Line);
				Assert.Equal("Basic dXNlcjpwdw==", proxy.Requests[1].Header("Proxy-Authorization"));
				Assert.Null(tls.Requests[0].Header("Proxy-Authorization"));

				// A tunnel to a port that answers in plain HTTP fails the handshake, and the selector
				// serves the next request. The port answers the handshake's first bytes, as an HTTP server
				// answers a request: a server that spoke first could reach the client with the tunnel's reply.
				var plainPort = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
				plainPort.Start();
				byte[] bad = Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
				// Each connection gets one read and a 400 reply; Stop makes AcceptTcpClient throw,
				// which ends the loop, and the background flag keeps the thread from holding the
				// process open.
				new Thread(() => { try { while (true) using (var c = plainPort.AcceptTcpClient()) { c.GetStream().Read(new byte[4096], 0, 4096); c.GetStream().Write(bad, 0, bad.Length); } } catch (Exception) { } }) { IsBackground = true }.Start();
				IOKHttpRequest failed = Run(session, "https://127.0.0.1:" + ((System.Net.IPEndPoint)plainPort.LocalEndpoint).Port + "/");
				Assert.Equal(OKHttpRequestState.ERROR, failed.GetRequestState());
				// A new session afterwards still finishes with DONE.
				Assert.Equal(OKHttpRequestState.DONE, Run(Service.Value.CreateHttpSession(), server.Url("/after")).GetRequestState());
				plainPort.Stop();
			}
		}

		/// <summary>
		/// A small site: /login sets a cookie and redirects to /home, /home echoes the Cookie
		/// header, /away redirects to another port, /form answers 303, /keep answers 307, and any
		/// other path (such as /echo) echoes method and body.
		/// </summary>
		private static bool Site(TestRequest r, Stream s, int otherPort)
		{
			switch (r.Path)
			{
				case "/login": return TestHttpServer.Send(s, 302, "", "Set-Cookie: sid=abc; path=/", "Location: /home");
				case "/home": return TestHttpServer.Send(s, 200, "welcome " + r.Header("Cookie"), "Content-Type: text/plain");
				case "/away": return TestHttpServer.Send(s, 302, "", "Location: http://127.0.0.1:" + otherPort + "/x");
				case "/form": return TestHttpServer.Send(s, 303, "", "Location: /home");
				case "/keep": return TestHttpServer.Send(s, 307, "", "Location: /echo");
				default: return TestHttpServer.Send(s, 200, r.Method + " " + r.BodyText, "Content-Type: text/plain");
			}
		}

		[Fact]
		public void CookiesAreKeptAndRedirectsFollowedWithinTheRedirectSpace()
		{
			TestHttpServer server = null;
			// The handler reads server.Port only when a request comes in, after the server has
			// been assigned; Port + 1 is outside the redirect space.
			using (server = new TestHttpServer((r, s) => Site(r, s, server.Port + 1)))
			{
				IOKRedirectSpace space = Service.Value.CreateRedirectSpace();
				// A prefix of the server root allows redirects to any path on this server and to
				// nothing else.
				space.AddPrefix(Service.Value.CreateUrl(server.Url("/")));
				IOKHttpSession session = Service.Value.CreateHttpSession();
				Action<IOKHttpRequest> setup = r => { r.SetRedirectSpace(space); r.EnableCookieManagement(true); };

				IOKHttpRequest login = Run(session, server.Url("/login"), setup);
				Assert.True(login.WasRedirected());
				// The test expects the /home target at index 1 of the redirect list, and the
				// followed request carries the cookie from the 302.
				Assert.Equal(server.Url("/home"), login.GetRedirects()[1].ToString());
				Assert.Equal("welcome sid=abc", login.GetResponse().GetBodyAsString());

				// The cookie stays in the session's jar for later requests, with one the session sets.
				session.SetCookie(session.CreateCookie("pref", "1", ".127.0.0.1", "/", false, null));
				string cookies = Run(session, server.Url("/home"), setup).GetResponse().GetBodyAsString();
				Assert.Contains("sid=abc", cookies);
				Assert.Contains("pref=1", cookies);

				// A target outside the space is not followed: the 302 itself is the response.
				IOKHttpRequest away = Run(session, server.Url("/away"), setup);
				Assert.False(away.WasRedirected());
				Assert.Equal(302, away.GetResponse().GetResponseCode());
			}
		}

		[Fact]
		public void RedirectAfterPostIsAGetExceptA307()
		{
			TestHttpServer server = null;
			// Port 0 is never reached, since no redirect in this test goes to /away.
			using (server = new TestHttpServer((r, s) => Site(r, s, 0)))
			{
				IOKRedirectSpace space = Service.Value.CreateRedirectSpace();
				// Exact entries: /echo is followed although the entry has a query, so the test
				// expects the query to be ignored in the comparison.
				space.AddExact(Service.Value.CreateUrl(server.Url("/home")));
				space.AddExact(Service.Value.CreateUrl(server.Url("/echo?ignored")));
				IOKHttpSession session = Service.Value.CreateHttpSession();
				Action<IOKHttpRequest> post = r => { r.SetRedirectSpace(space); r.SetHttpMethod("POST"); r.SetBody(Encoding.UTF8.GetBytes("v=1")); };

				// A 303 after a POST is followed as a GET without a body; the server's second
				// request is that GET, and it has no cookie, so the body ends after "welcome ".
				Assert.Equal("welcome ", Run(session, server.Url("/form"), post).GetResponse().GetBodyAsString());
				Assert.Equal("GET", server.Requests[1].Method);
				// A 307 keeps the method and the body, so /echo sees "POST v=1".
				Assert.Equal("POST v=1", Run(session, server.Url("/keep"), post).GetResponse().GetBodyAsString());
			}
		}

		[Fact]
		public void FormLoginPostsTheLoginDataWhenTheLoginFormComesBack()
		{
			// /app redirects to /loginform; every other path echoes method, path and body.
			using (var server = new TestHttpServer((r, s) => r.Path == "/app"
				? TestHttpServer.Send(s, 302, "", "Location: /loginform")
				: TestHttpServer.Send(s, 200, r.Method + " " + r.Path + " " + r.BodyText, "Content-Type: text/plain")))
			{
				IOKRedirectSpace space = Service.Value.CreateRedirectSpace();
				space.AddPrefix(Service.Value.CreateUrl(server.Url("/")));
				IOKHttpSession session = Service.Value.CreateHttpSession();
				// The first URL is the login form and the second the URL the login data is posted
				// to.
				session.SetFormLoginUrl(Service.Value.CreateUrl(server.Url("/loginform")), Service.Value.CreateUrl(server.Url("/dologin")));
				session.AddFormLoginVariable("user", "a b", true);
				session.AddFormLoginVariable("pw", "x", true);

				// /app leads to /loginform, which matches the form login URL, so the session posts
				// its login variables to /dologin; the POST is the third request the server sees.
				IOKHttpRequest req = Run(session, server.Url("/app"), r => r.SetRedirectSpace(space));
				Assert.Equal("POST /dologin user=a%20b&pw=x", req.GetResponse().GetBodyAsString());
				Assert.Equal("application/x-www-form-urlencoded", server.Requests[2].Header("Content-Type"));
			}
		}

		[Fact]
		public void SettingsCollectionsGoOutAsHeadersAndComeBackChanged()
		{
			// The server echoes the CSP-User-Pref request header and sets color=red in its reply.
			using (var server = new TestHttpServer((r, s) => TestHttpServer.Send(s, 200, r.Header("CSP-User-Pref"), "Content-Type: text/plain", "CSP-Set-User-Pref: color=red")))
			{
				var prefs = new com.dalrilia.openfoundation.util.XPHashtable();
				prefs.PutElement("size", "2");
				prefs.PutElement("color", "blue");
				IOKHttpRequest req = Run(Service.Value.CreateHttpSession(), server.Url("/p"),
					r => r.AddSettingsCollection("CSP-User-Pref", "CSP-Set-User-Pref", prefs));
				// The values go out as name=value pairs joined by commas, in the order the test
				// expects.
				Assert.Equal("color=blue,size=2", req.GetResponse().GetBodyAsString());
				// The new settings hold only what the response set: color is red and size is gone.
				Assert.Equal("red", req.GetNewSettings("CSP-User-Pref").GetElement("color"));
				Assert.Null(req.GetNewSettings("CSP-User-Pref").GetElement("size"));
			}
		}

		[Fact]
		public void UrlsResolveLikeLinksOnAPage()
		{
			IOKHttpService svc = Service.Value;
			// Scheme and host are lower-cased, the default port 80 is added to the authority, and
			// the fragment is dropped.
			IOKUrl url = svc.CreateUrl("HTTP://Host.Example/dir/page.jsp?a=b#top");
			Assert.Equal("host.example:80", url.GetAuthority());
			Assert.Equal("/dir/page.jsp?a=b", url.GetUrlPath());
			// GetPath is the directory with a trailing slash, GetFullPath the path without the
			// query, GetUrlPath the path with the query.
			Assert.Equal("/dir/", url.GetPath());
			Assert.Equal("/dir/page.jsp", url.GetFullPath());
			Assert.Equal("http://host.example", url.GetProtocolAndAuthority());
			Assert.Equal("http://host.example:80/dir/page.jsp?a=b", url.GetCanonicalForm());
			Assert.Equal(443, svc.CreateUrl("https://h/").GetPort());

			string page = "http://h:8080/a/b/c.html";
			// Resolved against /a/b/c.html: "d.html" replaces the last segment, "../x" goes up to
			// /a/, "/root" starts at the host, "?z" keeps the path and sets the query, and an
			// absolute URL replaces everything.
			Assert.Equal("http://h:8080/a/b/d.html", svc.CreateUrl(page, "d.html").ToString());
			Assert.Equal("http://h:8080/a/x?q=1", svc.CreateUrl(page, "../x?q=1").ToString());
			Assert.Equal("http://h:8080/root", svc.CreateUrl(page, "/root").ToString());
			Assert.Equal("http://h:8080/a/b/c.html?z", svc.CreateUrl(page, "?z").ToString());
			Assert.Equal("https://other/", svc.CreateUrl(page, "https://other/").ToString());
			// ftp is refused, and so is a relative URL with no base.
			Assert.Throws<OKInvalidParamException>(() => svc.CreateUrl("ftp://h/x"));
			Assert.Throws<OKInvalidParamException>(() => svc.CreateUrl("/relative/only"));
		}

		/// <summary>
		/// Streams every response with status 200; others are read whole.
		/// </summary>
		private class StreamAll : IOKHttpEventProcessor
		{
			public bool ShouldStream(IOKHttpHeaders responseHeaders, IOKHttpHeaders requestHeaders) { return responseHeaders.GetStatusCode() == 200; }
		}

		[Fact]
		public void GzipCacheAndStreamedResponses()
		{
			byte[] text = Encoding.UTF8.GetBytes("compressed text, compressed text, compressed text");
			var ms = new MemoryStream();
			using (var gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(text, 0, text.Length);
			byte[] gzipped = ms.ToArray();
			// Holds back the tail of the streamed body until the test has read its start.
			var rest = new ManualResetEvent(false);

			using (var server = new TestHttpServer((r, s) =>
			{
				if (r.Path == "/gz")
				{
					// Response builds the raw bytes because the gzipped body is binary, not text.
					byte[] b = TestHttpServer.Response(200, "OK", gzipped, "Content-Type: text/plain", "Content-Encoding: gzip");
					s.Write(b, 0, b.Length);
				}
				else if (r.Path == "/cached")
					TestHttpServer.Send(s, 200, "cached body", "Content-Type: text/plain", "Cache-Control: max-age=60");
				else
				{
					// Content-Length 8 is "first" (5 bytes) plus "end" (3 bytes); the 3 bytes are
					// sent only once the event is set, or after 5 s.
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: 8\r\n\r\nfirst");
					s.Write(head, 0, head.Length);
					s.Flush();
					rest.WaitOne(5000);
					s.Write(Encoding.ASCII.GetBytes("end"), 0, 3);
				}
				return true;
			}))
			{
				IOKHttpSession session = Service.Value.CreateHttpSession();
				var svc = (PTOpenHttpService)Service.Value;
				Func<long> active = () => svc.GetCounter(PTOpenHttpBaseObject.CATEGORY_NETWORK_HTTP_LEVEL, "127.0.0.1", PTOpenHttpBaseObject.COUNTER_REQUESTS_ACTIVE).GetValue();
				long activeBefore = active();
				IOKHttpResponse gz = Run(session, server.Url("/gz")).GetResponse();
				Assert.Equal("compressed text, compressed text, compressed text", gz.GetBodyAsString());
				// The body comes back decompressed, and the Content-Encoding header is removed.
				Assert.Null(gz.GetResponseHeaders().GetHeader("Content-Encoding"));

				Action<IOKHttpRequest> cache = r => r.EnableCaching(true);
				// max-age=60 lets the second request take the response from the cache, so the
				// server sees /cached only once.
				IOKHttpRequest fetched = Run(session, server.Url("/cached"), cache);
				IOKHttpRequest again = Run(session, server.Url("/cached"), cache);
				Assert.Equal("cached body", again.GetResponse().GetBodyAsString());
				Assert.False(fetched.GetTimings().IsResponseFromCache());
				Assert.True(again.GetTimings().IsResponseFromCache());
				Assert.Single(server.Requests.FindAll(r => r.Path == "/cached"));
				// A finished request, fetched or taken from the cache, is no longer counted as active.
				Assert.Equal(activeBefore, active());

				// The waiter returns once the headers are in; the body is read as it arrives.
				IOKHttpRequest streamed = Run(session, server.Url("/stream"), r => r.EnableStreaming(new StreamAll()));
				// The waiter returns once the headers are in, with the request in STREAMING state
				// and the body still open.
				Assert.Equal(OKHttpRequestState.STREAMING, streamed.GetRequestState());
				IOKHttpInputStream body = streamed.GetResponse().GetResponseStream();
				// Each Read gives what has arrived: the first 5 bytes, then the last 3 after the
				// event lets the server send them.
				Assert.Equal("first", Encoding.ASCII.GetString(body.Read(5000)));
				rest.Set();
				Assert.Equal("end", Encoding.ASCII.GetString(body.Read(5000)));
			}
		}

		[Fact]
		public void ClosedPortAndWaiterTimeoutEndInErrors()
		{
			// Binding port 0 gets a free port, and stopping the listener leaves nothing listening
			// on it, so the connection is refused.
			var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int closedPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			IOKHttpSession session = Service.Value.CreateHttpSession();

			IOKHttpRequest refused = Run(session, "http://127.0.0.1:" + closedPort + "/");
			Assert.Equal(OKHttpRequestState.ERROR, refused.GetRequestState());
			// A refused connection ends in ERROR with an OKHttpException as error info and no
			// response.
			Assert.IsAssignableFrom<OKHttpException>(refused.GetErrorInfo());
			Assert.Null(refused.GetResponse());

			var never = new ManualResetEvent(false);
			// The handler blocks for up to 5 s, longer than the 500 ms that Run waits.
			using (var server = new TestHttpServer((r, s) => never.WaitOne(5000)))
			{
				IOKHttpRequest slow = Run(session, server.Url("/slow"), null, 500);
				// Hitting the timeout cancels the request, with no error info and no response.
				Assert.Equal(OKHttpRequestState.CANCELED, slow.GetRequestState());
				Assert.Null(slow.GetErrorInfo());
				Assert.Null(slow.GetResponse());
				// Releasing the handler lets the server be disposed without waiting out the 5 s.
				never.Set();
			}
		}
	}
}
