/*
 * Tests usage-tracking events and analytics events by serializing and reading them back, and by
 * sending them over the message bus to a Collector registered on the same address. Home writes a
 * PortalAnalyticsConfig.xml under a fresh temp folder, and tests point PT_HOME there or load it
 * through setConfig before any event reads its settings. Captured swaps Console.Out to catch what
 * the event programs print. Tests that change the culture or logging restore it afterwards so
 * later tests in the process are not affected.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using com.dalrilia.analytics.openusage;
using com.dalrilia.analytics.openusage.impl;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.usagetracker.openusage;
using Logger = com.dalrilia.analytics.openusage.impl.Logger;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// Usage (src/usagetracker/openusage) and analytics (src/analytics/openusage) events. UTEvent and ASEventImpl each read
	/// PT_HOME/settings/ptanalytics/PortalAnalyticsConfig.xml once per process, so the tests that may
	/// trigger that read point PT_HOME at their home first. Runs only inside ./netns-run (the bus).
	/// </summary>
	[Collection("PT_HOME")]
	public class EventTests
	{
		/// <summary>The collector's side: a listener on the usage tracking channel.</summary>
		class Collector : IOKPmbListener
		{
			/// <summary>
			/// Filled from the bus callback; BlockingCollection makes Add and TryTake safe across
			/// threads.
			/// </summary>
			readonly BlockingCollection<byte[]> m_got = new BlockingCollection<byte[]>();
			public void OnMessageReceived(IOKPmbMessage message, object param) { m_got.Add(message.GetMessage()); }
			public byte[] Next()
			{
				byte[] got;
				// Waits up to 10 s, so a lost message gives null and a failed assert instead of a
				// hang.
				return m_got.TryTake(out got, 10000) ? got : null;
			}
		}

		static string Home(string config)
		{
			// A new folder per call, so configs from different tests never overwrite each other.
			string home = Path.Combine(Path.GetTempPath(), "pthome-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "settings", "ptanalytics"));
			File.WriteAllText(Path.Combine(home, "settings", "ptanalytics", "PortalAnalyticsConfig.xml"),
				"<PortalAnalyticsConfig>" + config + "</PortalAnalyticsConfig>");
			return home;
		}

		// src/usagetracker/openusage has no port key: the bus name's port option goes with the address. A port of its own: of the
		// sockets sharing a port only the last one opened gets a unicast datagram, and other tests open some.
		static readonly string UtHome = Home("<UT_MODE>YES</UT_MODE><UNICAST_MODE>YES</UNICAST_MODE>" +
			"<UNICAST_IP>127.0.0.1|port=31342</UNICAST_IP><CONSOLE_LOGGING>YES</CONSOLE_LOGGING>");

		static string Captured(Action run)
		{
			StringWriter output = new StringWriter();
			TextWriter old = Console.Out;
			Console.SetOut(output);
			// The finally puts the real console back even if the program throws; otherwise later
			// output would go to this writer.
			try { run(); }
			finally { Console.SetOut(old); }
			return output.ToString();
		}

		[Fact]
		public void UTEventProgramRoundTripsEachCommonType()
		{
			// Must be set before the first read of the config, which happens once per process.
			Environment.SetEnvironmentVariable("PT_HOME", UtHome);
			string output = Captured(() => UTEvent.Main(new string[0]));
			Assert.True(UTEvent.isUtMode());
			foreach (string type in new[] { "LOGIN", "PORTLETUSE", "PAGEVIEW", "SEARCH", "DOCVIEW" })
			{
				Assert.Contains("OPENUSAGE(1): Event Type = AS_EVENT_" + type + Environment.NewLine, output);
			}
		}

		[Fact]
		public void ASEventProgramRoundTripsALoginEvent()
		{
			// As programs/ASEvent starts it: the part's debug log echoed on the console.
			string output = Captured(() =>
			{
				// Debug level with console echo is needed for the field lines asserted below, and
				// both are put back afterwards.
				Logger.setLoggingLevel(Logger.DEBUG);
				Logger.setConsoleLogging(true);
				ASEventImpl.Main(new string[0]);
				Logger.setLoggingLevel(Logger.INFO);
				Logger.setConsoleLogging(false);
			});
			Assert.Contains("Event: EVENT_LOGIN Version: 3.0.XXXX Fields: 4", output);
			Assert.Contains("name: PROPERTY_EVENT_SOURCE", output);
			Assert.Contains("Deserialized field value --> address", output);
		}

		[Fact]
		public void FactoryCreatesAndFillsThePortalEvents()
		{
			ILoginEvent login = ASEventFactory.createLoginEvent();
			login.setUserId(7);
			login.setClientAddress("10.1.2.3");
			login.setPageId(12);
			IASEvent back = login.deserialize(login.serialize());
			Assert.Equal("AS_EVENT_LOGIN", back.getEventType());
			Assert.Equal("3.0.XXXX", back.getVersion());
			// The setters keep ints, so the read-back compares equal to int 7.
			Assert.Equal(7, back.getValue("PROPERTY_USERID"));
			// The lower-case key still finds the property, so property lookup ignores case.
			Assert.Equal("10.1.2.3", back.getValue("property_clientaddress"));
			Assert.Equal(12, back.getValue("PROPERTY_PAGEID"));

			ILogoffEvent logoff = ASEventFactory.createLogoffEvent();
			IPageViewEvent pageView = ASEventFactory.createPageViewEvent();
			IPortletUseEvent portletUse = ASEventFactory.createPortletUseEvent();
			portletUse.setPortletId(301);
			Assert.Equal("AS_EVENT_LOGOFF", logoff.getEventType());
			Assert.Equal("AS_EVENT_PAGEVIEW", pageView.getEventType());
			// The portlet id getter is reached through IASPortalEvent.
			Assert.Equal(301, ((IASPortalEvent)portletUse).getPortletId());
			Assert.Equal("AS_EVENT_PORTLETUSE", portletUse.deserialize(portletUse.serialize()).getEventType());
			// Reading an int property that was never set throws (by design).
			Assert.ThrowsAny<Exception>(() => logoff.getUserId());
		}

		[Fact]
		public void UTEventIsSentOverTheBusAndReadBackByTheListener()
		{
			Environment.SetEnvironmentVariable("PT_HOME", UtHome);
			Collector collector = new Collector();
			IOKPmb pmb = OKPmbFactory1.getInstance();
			// The address carries the port inside the address part, matching UNICAST_IP in UtHome.
			Assert.True(pmb.RegisterHandler("//UsageTracking@openusage/127.0.0.1|port=31342/BYTEARR", collector, null));

			SearchEvent evt = new SearchEvent();
			evt.setUserId(5);
			evt.setTimestamp(1700000000123L);
			evt.setBestBets(true);
			evt.setSearchString("annual report");
			// Back to back with events of other sizes, through the sender utSendEvent uses: all read back whole.
			byte[][] docs = new byte[39][];
			// Query ids of varied lengths, i*37 mod 200: i=1 gives 37, i=5 gives 185 and i=6 gives
			// 22, so message sizes go up and down.
			for (int i = 0; i < docs.Length; i++)
			{
				DocViewEvent doc = new DocViewEvent();
				doc.setQueryId(new string('q', i * 37 % 200));
				docs[i] = doc.utSerialize();
			}
			foreach (byte[] doc in docs)
				new PMBImpl().sendEvent("127.0.0.1|port=31342", doc, true);
			// Sent last, after all the doc events.
			UTEvent.utSendEvent(evt);

			UTEvent back = null;
			// Reads 40 messages, the 39 doc events plus the search event; every one must arrive
			// and deserialize, and the search event is kept wherever it falls in the order.
			for (int i = 0; i <= docs.Length; i++)
			{
				byte[] got = collector.Next();
				Assert.NotNull(got);
				UTEvent one = UTEvent.utDeserialize(got);
				if (one is SearchEvent) back = one;
			}
			Assert.IsType<SearchEvent>(back);
			Assert.Equal(5, back.getUserId());
			Assert.Equal(1700000000123L, back.getTimestamp());
			Assert.True(back.isBestBets());
			Assert.Equal("annual report", back.getSearchString());
		}

		[Fact]
		public void ASEventIsSentByUnicastAndToADiscoveredClusterNode()
		{
			// Here the port is given in its own element, unlike UtHome, and differs from the other
			// tests' ports.
			string home = Home("<UT_MODE>YES</UT_MODE><UNICAST_MODE>YES</UNICAST_MODE>" +
				"<UNICAST_IP>127.0.0.1</UNICAST_IP><UNICAST_PORT>31341</UNICAST_PORT><CONSOLE_LOGGING>NO</CONSOLE_LOGGING>");
			Environment.SetEnvironmentVariable("PT_HOME", home);
			// Loaded here: a portlet rendered earlier in the run may have made the once-per-process read already.
			ASEventFactory.setConfig(Path.Combine(home, "settings", "ptanalytics"), "PortalAnalyticsConfig.xml");
			Collector collector = new Collector();
			IOKPmb pmb = OKPmbFactory1.getInstance();
			Assert.True(pmb.RegisterHandler("//UsageTracking@openusage/127.0.0.1|port=31341/BYTEARR", collector, null));

			IPortletUseEvent evt = ASEventFactory.createPortletUseEvent();
			evt.setPortletId(42);
			evt.setValue("LOAD", 0.75);
			evt.sendEvent();
			// True only after sendEvent has read this config.
			Assert.True(ASEventImpl.isUtMode());
			IASEvent back = new ASEventImpl().deserialize(collector.Next());
			Assert.Equal("AS_EVENT_PORTLETUSE", back.getEventType());
			Assert.Equal(42, back.getValue("PROPERTY_PORTLETID"));
			// The double 0.75 comes back and is compared by its text.
			Assert.Equal("0.75", back.getValue("LOAD").ToString());

			// Cluster mode: the sender listens for collectors' broadcasts and sends to one it heard.
			string cluster = Home("<UNICAST_MODE>YES</UNICAST_MODE><CLUSTER_NAME>c1</CLUSTER_NAME>" +
				"<CLUSTER_LISTENING_PORT>31343</CLUSTER_LISTENING_PORT>");
			// The cluster config has no unicast address, so the target must come from a heard
			// broadcast.
			ASEventFactory.setConfig(Path.Combine(cluster, "settings", "ptanalytics"), "PortalAnalyticsConfig.xml");
			// Goes to port 31343, the CLUSTER_LISTENING_PORT just configured.
			string broadcast = "//UsageTracking@broadcast/*|port=31343/";
			pmb.SendTo(broadcast, Encoding.UTF8.GetBytes("broadcast: cluster=other address=10.9.9.9"));
			// Only this broadcast names cluster c1, so its address, the collector's port, is the
			// one expected; the broadcast from "other" must be ignored.
			pmb.SendTo(broadcast, Encoding.UTF8.GetBytes("broadcast: cluster=c1 address=127.0.0.1|port=31341"));
			// Polls up to 100 times at 100 ms, about 10 s, for the listener thread to record a
			// node.
			for (int i = 0; i < 100 && EventSender.CLUSTER_MANAGER.getNextNodeAddress() == null; i++) Thread.Sleep(100);
			Assert.Equal("127.0.0.1|port=31341", EventSender.CLUSTER_MANAGER.getNextNodeAddress());

			ILoginEvent login = ASEventFactory.createLoginEvent();
			login.setUserId(9);
			login.sendEvent();
			// Arriving at the same collector proves the login went to the discovered node.
			back = new ASEventImpl().deserialize(collector.Next());
			Assert.Equal("AS_EVENT_LOGIN", back.getEventType());
			Assert.Equal(9, back.getValue("PROPERTY_USERID"));
		}

		[Fact]
		public void ManagedEventKeepsFloatsInvariantAndDimensionsAsTables()
		{
			CultureInfo old = Thread.CurrentThread.CurrentCulture;
			// German formatting writes decimals with a comma, so the asserts below fail if the
			// event formats with the thread culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				IManagedEvent evt = ASEventFactory.createManagedEvent("Click", "urn:shop");
				evt.setFact("ratio", 1.5f);
				evt.setFact("mean", 1234.25);
				evt.setUser("u1");
				evt.getDimensionParameter("AS_DIMENSION_PAGE").setProperty("name", "home");
				byte[] bytes = evt.serialize();
				string text = Encoding.UTF8.GetString(bytes);
				Assert.Contains("1.5", text);
				Assert.Contains("1234.25", text);
				Assert.Contains("AS_DIMENSION_USER||USERID", text);

				IASEvent back = new ASEventImpl().deserialize(bytes);
				// Namespace and name come back upper-cased in the form {namespace}name, and fact
				// names read back upper-cased too.
				Assert.Equal("{URN:SHOP}CLICK", back.getEventType());
				Assert.Equal("1.5", back.getValue("RATIO").ToString());
				Assert.Equal("1234.25", back.getValue("MEAN").ToString());
				// setUser appears as the AS_DIMENSION_USER table with a USERID entry, and the page
				// dimension's "name" reads back as NAME.
				Assert.Equal("u1", ((XPHashtable)back.getValue("AS_DIMENSION_USER")).GetElement("USERID"));
				Assert.Equal("home", ((XPHashtable)back.getValue("AS_DIMENSION_PAGE")).GetElement("NAME"));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = old;
			}
		}

		// A table value's sub-keys keep their case; the flattened fields are written with their values.
		[Fact]
		public void ASEventWritesTableValuesWithLowerCaseKeys()
		{
			ASEventImpl evt = new ASEventImpl("EVENT_TAGS");
			XPHashtable tags = new XPHashtable();
			tags.PutElement("color", "blue");
			evt.setValue("TAGS", tags);
			// Two passes check that serializing again gives the same read-back, with the "color"
			// sub-key still in lower case.
			for (int i = 0; i < 2; i++)
			{
				IASEvent back = new ASEventImpl().deserialize(evt.serialize());
				Assert.Equal("blue", ((XPHashtable)back.getValue("TAGS")).GetElement("color"));
			}
		}

		[Fact]
		public void UTEventKeepsFieldTypesFlagsAndUnknownTypes()
		{
			UTEvent evt = new CustomEvent("EVENT_COLLAB_UPLOAD");
			evt.setErrPage(true);
			evt.setBestBets(true);
			// The last setting wins for the error page flag, while the best-bets flag stays set.
			evt.setErrPage(false);
			evt.setField("WHEN", new XPDateTime(1700000000000L));
			// 2^40 is 1099511627776, beyond int range, so the field must come back as a long.
			evt.setField("SIZE", 1L << 40);
			evt.setSearchString(new string('q', 300));

			UTEvent back = UTEvent.utDeserialize(evt.utSerialize());
			Assert.IsType<CustomEvent>(back);
			Assert.Equal("EVENT_COLLAB_UPLOAD", back.getEventType());
			Assert.True(back.isBestBets());
			Assert.False(back.isErrPage());
			Assert.Equal(1700000000000L, ((XPDateTime)back.getField("WHEN")).GetTimeInMilliSeconds());
			Assert.Equal(1L << 40, back.getField("SIZE"));
			// The 300-character search string comes back cut to 256.
			Assert.Equal(256, back.getSearchString().Length);
			// An unset user id reads -1 here, while the analytics event's getUserId throws.
			Assert.Equal(-1, back.getUserId());
			Assert.IsType<DirViewEvent>(UTEvent.utDeserialize(new DirViewEvent().utSerialize()));
		}

		[Fact]
		public void TruncatedOrCorruptEventDataIsRejected()
		{
			ILoginEvent login = ASEventFactory.createLoginEvent();
			login.setUserId(1);
			byte[] bytes = login.serialize();
			ASEventImpl reader = new ASEventImpl();
			// Input too short for what it declares is refused with ArgumentOutOfRangeException.
			Assert.Throws<ArgumentOutOfRangeException>(() => reader.deserialize(new byte[] { 0, 0, 0, 9, 1 }));
			// Dropping the last 3 bytes of a valid event must also be refused.
			byte[] cut = new byte[bytes.Length - 3];
			Array.Copy(bytes, cut, cut.Length);
			Assert.Throws<ArgumentOutOfRangeException>(() => reader.deserialize(cut));
			// A field count larger than the bytes left could hold.
			byte[] header = new byte[] { 0, 0, 0, 1, (byte)'3', 0, 0, 0, 1, (byte)'X', 0, 0, 1, 0 };
			Assert.Throws<ArgumentOutOfRangeException>(() => reader.deserialize(header));

			byte[] ut = new LoginEvent().utSerialize();
			byte[] utCut = new byte[ut.Length - 1];
			Array.Copy(ut, utCut, utCut.Length);
			// Assert.Throws needs the exact type, so the usage-tracking reader throws
			// ArgumentException itself, not the ArgumentOutOfRangeException the analytics reader
			// throws.
			Assert.Throws<ArgumentException>(() => UTEvent.utDeserialize(utCut));
			Assert.Throws<ArgumentException>(() => UTEvent.utDeserialize(header));
		}
	}
}
