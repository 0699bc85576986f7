/*
 * Runs the example web host as a separate mono process on a free loopback port, against a temp
 * copy of its site folder, and drives it over HTTP. One ExampleSite is created for WebPageTests
 * and shared by all its tests, so state such as the expiring var pack carries across them. Its Get
 * returns both the raw bytes and a UTF-8 reading of the body. WebRulesTests calls the compression,
 * caching and application classes directly, without the host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.dalrilia.uiinfrastructure.util;
using com.dalrilia.uiinfrastructure.web;
using Xunit;

namespace Dalrilia.Tests {
    /// <summary>
    /// Starts the example site (examples/webpage) with its host on 127.0.0.1, in a copy of its
    /// site folder whose var packs reload and expire within seconds.
    /// </summary>
    public class ExampleSite : IDisposable {

        /// <summary>
        /// A fresh folder name for each fixture, so runs never share site files.
        /// </summary>
        public readonly string Site = Path.Combine(Path.GetTempPath(), "webpage-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        public readonly string FirstMotd;
        public readonly Stopwatch SinceFirstMotd;
        private Process host;

        public ExampleSite() {
            // The folder the example host's assembly was loaded from; the site files and
            // webpage.exe are taken from there.
            string here = Path.GetDirectoryName(new Uri(typeof(Dalrilia.Examples.WebPage.Host).Assembly.CodeBase).LocalPath);
            Directory.CreateDirectory(Site);
            foreach (string file in Directory.GetFiles(Path.Combine(here, "site"))) {
                File.Copy(file, Path.Combine(Site, Path.GetFileName(file)));
            }
            // These overwrite the copied pack files with a one-second reload and a two-second
            // expiry, so the tests can see both within a few seconds.
            File.WriteAllText(Path.Combine(Site, "example.txt"), "greeting=first\nreload-seconds=1\n");
            File.WriteAllText(Path.Combine(Site, "expiring.txt"), "motd=soon gone\nexpire-seconds=2\n");
            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the host can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            host = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(here, "webpage.exe") + "\" " + Port + " \"" + Site + "\"") {
                UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the host prints its first line, so no request is sent before it is
            // listening.
            Assert.StartsWith("listening on", host.StandardOutput.ReadLine());
            // The first request loads the packs: read the expiring one at once.
            FirstMotd = Get(new CookieContainer(), "op=pack&id=expiring&key=motd", null).Body;
            SinceFirstMotd = Stopwatch.StartNew();
        }

        public class Answer {
            public HttpWebResponse Response;
            public byte[] Raw;
            public string Body;
        }

        public Answer Get(CookieContainer session, string query, string acceptEncoding, string noCompression = null) {
            // Every request goes to example.page with the given query; the cookie container
            // carries the session cookie between calls that share it.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + Port + "/example.page?" + query);
            request.CookieContainer = session;
            // With no proxy, the loopback request goes straight to the host.
            request.Proxy = null;
            if (acceptEncoding != null) {
                request.Headers["Accept-Encoding"] = acceptEncoding;
            }
            if (noCompression != null) {
                request.Headers["X-PT-NOCOMPRESSION"] = noCompression;
            }
            Answer answer = new Answer();
            answer.Response = (HttpWebResponse)request.GetResponse();
            MemoryStream raw = new MemoryStream();
            // The stream is read as sent, without automatic decompression. Raw therefore holds the
            // compressed bytes when the response is encoded, and Body is meaningful only for plain
            // responses.
            using (Stream s = answer.Response.GetResponseStream()) {
                s.CopyTo(raw);
            }
            answer.Raw = raw.ToArray();
            answer.Body = Encoding.UTF8.GetString(answer.Raw);
            return answer;
        }

        public void Dispose() {
            // Kills the host and waits for it to exit before deleting the folder, whose files it
            // may still have open.
            host.Kill();
            host.WaitForExit();
            Directory.Delete(Site, true);
        }
    }

    public class WebPageTests : IClassFixture<ExampleSite> {

        private readonly ExampleSite site;

        public WebPageTests(ExampleSite site) {
            this.site = site;
        }

        private static string Expected(int lines) {
            StringBuilder text = new StringBuilder("application=True new-session=True\n");
            for (int i = 1; i <= lines; i++) {
                text.Append("line " + i + " of " + lines + "\n");
            }
            return text.ToString();
        }

        [Fact]
        public void PageIsServedWithApplicationAndSession() {
            CookieContainer session = new CookieContainer();
            ExampleSite.Answer first = site.Get(session, "", null);
            Assert.Equal(HttpStatusCode.OK, first.Response.StatusCode);
            Assert.Equal("application=True new-session=True\n", first.Body);
            // The same cookie container carries the session, so the second request is no longer a
            // new session.
            Assert.Equal("application=True new-session=False\n", site.Get(session, "", null).Body);
        }

        [Theory]
        [InlineData("gzip", "gzip")]
        [InlineData("deflate", "deflate")]
        public void ResponseIsCompressedWholeWithoutByteOrderMark(string accept, string encoding) {
            ExampleSite.Answer answer = site.Get(new CookieContainer(), "lines=200", accept);
            Assert.Equal(encoding, answer.Response.Headers["Content-Encoding"]);
            Assert.Equal("Accept-Encoding", answer.Response.Headers["Vary"]);
            Stream packed = new MemoryStream(answer.Raw);
            // Picks the decoder from the encoding the server named, then compares the whole
            // decoded body.
            Stream unpacked = encoding == "gzip" ? (Stream)new GZipStream(packed, CompressionMode.Decompress) : new DeflateStream(packed, CompressionMode.Decompress);
            MemoryStream text = new MemoryStream();
            unpacked.CopyTo(text);
            Assert.Equal(Expected(200), Encoding.UTF8.GetString(text.ToArray()));
            // 0xEF would be the first byte of a UTF-8 byte order mark.
            Assert.NotEqual(0xEF, text.ToArray()[0]);
        }

        [Theory]
        [InlineData(200, "gzip", "1")]
        [InlineData(200, null, null)]
        [InlineData(2, "gzip", null)]
        public void ResponseIsPlainWhenNotCompressed(int lines, string accept, string noCompression) {
            // X-PT-NOCOMPRESSION, no Accept-Encoding, or a body within the buffer: sent plain.
            ExampleSite.Answer answer = site.Get(new CookieContainer(), "lines=" + lines, accept, noCompression);
            Assert.Null(answer.Response.Headers["Content-Encoding"]);
            // The no-compression request header is not echoed back in the response.
            Assert.Null(answer.Response.Headers["X-PT-NOCOMPRESSION"]);
            Assert.Equal(Expected(lines), answer.Body);
        }

        [Fact]
        public void SessionAttributesAreSetReadEvictedExpiredAndUpdated() {
            CookieContainer session = new CookieContainer();
            // Sets a limit of two attributes for this session.
            site.Get(session, "op=limits&max=2&inactive=0", null);
            site.Get(session, "op=set&key=a&value=1", null);
            site.Get(session, "op=set&key=b&value=2", null);
            Thread.Sleep(20); // access times are kept in milliseconds
            // Reading a gives it a later access time than b, so b becomes the least recently read.
            Assert.EndsWith("a=1\n", site.Get(session, "op=get&key=a", null).Body);
            // The least recently read attribute (b) makes room for c.
            site.Get(session, "op=set&key=c&value=3", null);
            Assert.EndsWith("b=\n", site.Get(session, "op=get&key=b", null).Body);
            // a, read most recently, survives the eviction.
            Assert.EndsWith("a=1\n", site.Get(session, "op=get&key=a", null).Body);

            // A watched value is updated by its listener once it is older than its interval.
            site.Get(session, "op=limits&max=0&inactive=0", null);
            site.Get(session, "op=watch&key=w&value=v&interval=1", null);
            Assert.EndsWith("w=v\n", site.Get(session, "op=get&key=w", null).Body);
            Thread.Sleep(1500);
            // 1.5 s after the watch began, the read returns the listener's updated value v+.
            Assert.EndsWith("w=v+\n", site.Get(session, "op=get&key=w", null).Body);

            // Attributes not read for longer than the inactive interval are dropped.
            site.Get(session, "op=limits&max=0&inactive=1", null);
            Thread.Sleep(2500);
            // After 2.5 s without a read, a exceeds the inactive interval just set and reads as
            // empty.
            Assert.EndsWith("a=\n", site.Get(session, "op=get&key=a", null).Body);
        }

        [Fact]
        public void VarPacksAreLoadedReloadedAndExpired() {
            CookieContainer session = new CookieContainer();
            Assert.EndsWith("greeting=first\n", site.Get(session, "op=pack&id=example&key=greeting", null).Body);
            Assert.EndsWith("error=No VarPack nosuch.\n", site.Get(session, "op=pack&id=nosuch&key=greeting", null).Body);
            string changed = Path.Combine(site.Site, "example.new");
            // The new content is written to a separate file and swapped in with File.Replace, so
            // example.txt changes from the old content to the new in one step.
            File.WriteAllText(changed, "greeting=second\nreload-seconds=1\n");
            File.Replace(changed, Path.Combine(site.Site, "example.txt"), null);
            string greeting = "";
            // Polls up to 20 times, 250 ms apart (about 5 s), because the reload happens on the
            // host's own schedule.
            for (int i = 0; i < 20 && !greeting.EndsWith("greeting=second\n"); i++) {
                Thread.Sleep(250);
                greeting = site.Get(session, "op=pack&id=example&key=greeting", null).Body;
            }
            Assert.EndsWith("greeting=second\n", greeting);

            // The expiring pack was read once when it was loaded, and not since (expire-seconds=2).
            Assert.EndsWith("motd=soon gone\n", site.FirstMotd);
            // Waits until at least 6 s have passed since the first read, three times the
            // two-second expiry, and sleeps less if other tests have already used up that time.
            Thread.Sleep(Math.Max(0, 6000 - (int)site.SinceFirstMotd.ElapsedMilliseconds));
            Assert.EndsWith("error=Attempting to access VarPack expiring before it has been loaded.\n",
                site.Get(session, "op=pack&id=expiring&key=motd", null).Body);
        }
    }

    /// <summary>
    /// Exercises the web helpers inside this process, with no host running.
    /// </summary>
    public class WebRulesTests {

        [Theory]
        [InlineData("gzip, deflate", HttpCompressionUtil.COMPRESSION_GZIP)]
        [InlineData("gzip;q=0, deflate;q=0.5", HttpCompressionUtil.COMPRESSION_DEFLATE)]
        [InlineData("br, identity", HttpCompressionUtil.COMPRESSION_NONE)]
        [InlineData(null, HttpCompressionUtil.COMPRESSION_NONE)]
        public void CompressionFollowsAcceptEncoding(string accept, int type) {
            // "gzip, deflate" gives gzip; q=0 rules gzip out, so deflate wins; encodings it
            // doesn't handle, or no header at all, give none.
            HttpCompressionUtil util = new HttpCompressionUtil(accept);
            Assert.Equal(type, util.GetCompressionType());
            // Whatever the header, an image/png content type turns compression off.
            util.SetContentType("image/png");
            Assert.True(util.IsCompressionDisabled());
        }

        [Fact]
        public void CachingManagerNeverReusesAKeyAndExpiresWhileEntriesAreSet() {
            CachingManager cache = new CachingManager();
            // SetEntry with only a value returns a generated key.
            string first = cache.SetEntry("one");
            cache.RemoveEntry(first);
            Assert.NotEqual(first, cache.SetEntry("two"));

            // An idle entry goes after the inactive interval, though others are set more often than the timer ticks.
            cache.SetMaxInactiveInterval(1);
            // The timer runs on the thread pool, which a loaded machine may keep waiting for seconds.
            cache.SetEntry("idle", "x");
            // Polls up to 200 times, 100 ms apart (about 20 s), until GetTimeStamp reports -1 for
            // the idle entry. Another entry is set on each round, so entries keep arriving while
            // the timer still has to expire the idle one.
            for (int i = 0; i < 200 && cache.GetTimeStamp("idle") != -1; i++) {
                Thread.Sleep(100);
                cache.SetEntry("busy", "y");
            }
            Assert.Null(cache.GetEntry("idle"));
        }

        [Fact]
        public void ApplicationMustBeCreatedWithItsVarPackFileFirst() {
            IApplicationManager manager = new ApplicationManager();
            // An application that was never created can't be fetched by name alone.
            Assert.Throws<ApplicationManager.ApplicationFailedToInitializeException>(() => manager.GetApplication("unset"));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<?xml version=\"1.0\"?><objects><object class=\"No.Such.VarPack\" /></objects>");
            try {
                // The pack file names a class that doesn't exist, so creating the application
                // fails.
                Assert.Throws<ApplicationManager.ApplicationFailedToInitializeException>(() => manager.GetApplication("bad", file, null));
                // The failed application stays, so the name keeps failing.
                Assert.Throws<ApplicationManager.ApplicationFailedToInitializeException>(() => manager.GetApplication("bad", null, null));
                Assert.Throws<ApplicationManager.ApplicationFailedToInitializeException>(() => manager.GetApplication("bad"));
                IApplication empty = manager.GetApplication("empty", null, null);
                // A created application is returned as the same instance on later lookups.
                Assert.Same(empty, manager.GetApplication("empty"));
            }
            finally {
                // The temp file is deleted whatever the asserts did.
                File.Delete(file);
            }
        }
    }
}
