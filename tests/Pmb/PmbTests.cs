/*
 * Exercises the message bus end to end through two entry points: the service factory, where
 * applications join groups and register handlers by message type, and the low-level bus, which
 * registers handlers by full channel name and sends raw bytes. The shared Inbox listener queues
 * every delivery with its registration parameter, so each test sends and then waits for the result
 * with a timeout. The naming tests poll the naming service until advertised names appear. One of
 * them starts a second AppDomain to get a separate naming service that acts as a peer starting
 * later. The last test checks channel-name parsing, options, wildcard matching and multicast
 * address derivation directly, without sending anything.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.pmb.impl;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Message bus (src/pmb) through OKPmbFactory / OKPmbFactory1. Runs only inside ./netns-run.</summary>
	public class PmbTests
	{
		/// <summary>
		/// Implements both listener interfaces. The one-argument callback stores a null parameter,
		/// so both delivery paths can be read the same way.
		/// </summary>
		private class Inbox : IOKPmbMessageListener, IOKPmbListener
		{
			/// <summary>
			/// A blocking collection lets the test thread wait, with a timeout, for messages
			/// delivered on the bus's own threads.
			/// </summary>
			public readonly BlockingCollection<Tuple<IOKPmbMessage, object>> Got = new BlockingCollection<Tuple<IOKPmbMessage, object>>();
			public void OnMessageReceived(IOKPmbMessage message) { Got.Add(Tuple.Create(message, (object)null)); }
			public void OnMessageReceived(IOKPmbMessage message, object param) { Got.Add(Tuple.Create(message, param)); }

			public string Next(int timeoutMs)
			{
				Tuple<IOKPmbMessage, object> got;
				// Returns null on timeout, which tests use to assert that nothing more arrived.
				// Otherwise it returns the payload decoded as UTF-8.
				return Got.TryTake(out got, timeoutMs) ? Encoding.UTF8.GetString(got.Item1.GetMessage()) : null;
			}
		}

		private static byte[] Bytes(string s) { return Encoding.UTF8.GetBytes(s); }

		[Fact]
		public void ApplicationReceivesWhatAnotherSendsToItsGroup()
		{
			IOKContext ctx = OKConfigFactory.createEmptyInstance("pmb-test");
			IOKPmbService pmb = OKPmbFactory.getInstance(ctx);
			// The factory hands back the same service instance for the same context.
			Assert.Same(pmb, OKPmbFactory.getInstance(ctx));

			Inbox inbox = new Inbox();
			IOKPmbGroup group = pmb.createApplication("PmbTestApp").Join("grpA");
			group.RegisterHandler("Ping", inbox);

			IOKPmbApplication sender = pmb.createApplication("PmbTestApp");
			// Neither of the first two sends may reach the inbox, one for an unhandled type and
			// one for an unjoined group. The final Next(1000) returning null confirms that neither
			// arrived within a second.
			sender.Send("grpA", "Other", Bytes("no handler for this type"));
			sender.Send("grpB", "Ping", Bytes("group not joined"));
			sender.Send("grpA", "Ping", Bytes("hello"));

			Tuple<IOKPmbMessage, object> got;
			Assert.True(inbox.Got.TryTake(out got, 10000));
			Assert.Equal("hello", Encoding.UTF8.GetString(got.Item1.GetMessage()));
			Assert.Equal("PmbTestApp", got.Item1.GetApplication().GetApplicationName());
			Assert.Equal("grpA", got.Item1.GetGroup().GetGroupName());
			Assert.Equal("Ping", got.Item1.GetMessageType());
			// The machine part of the destination is the wildcard "*", because no machine was
			// given.
			Assert.Equal("//PmbTestApp@grpA/*/Ping", got.Item1.GetDestinationName());
			Assert.Null(inbox.Next(1000));
		}

		[Fact]
		public void LowLevelBusDeliversByNameAndPublishesNames()
		{
			IOKPmb pmb = OKPmbFactory1.getInstance(OKConfigFactory.createEmptyInstance("pmb1-test"));
			string name = pmb.GenCompName(null, "PmbLowApp", "grpL", "Note");
			Assert.Equal("//PmbLowApp@grpL/*/Note", name);

			Inbox inbox = new Inbox();
			Assert.True(pmb.RegisterHandler(name, inbox, "param"));
			// Registering the same name, listener and parameter a second time is reported as
			// false.
			Assert.False(pmb.RegisterHandler(name, inbox, "param"));
			Assert.True(pmb.SendTo(name, Bytes("note 1")));
			Tuple<IOKPmbMessage, object> got;
			Assert.True(inbox.Got.TryTake(out got, 10000));
			Assert.Equal("note 1", Encoding.UTF8.GetString(got.Item1.GetMessage()));
			Assert.Equal("param", got.Item2);

			// Zipped on the way out and unzipped on the way in, as the name asks.
			string zipped = "//PmbLowApp@grpL/*|zip=1/Zipped";
			Assert.True(pmb.RegisterHandler(zipped, inbox, "z"));
			// A long, highly repetitive payload that must come back intact after zipping and
			// unzipping.
			string big = new string('z', 100000);
			Assert.True(pmb.SendTo(zipped, Bytes(big)));
			Assert.Equal(big, inbox.Next(10000));

			// Encrypted, and zipped then encrypted: any bytes arrive as they were sent.
			byte[] binary = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
			// The payload holds all 256 byte values, which are not valid UTF-8, so it is compared
			// as bytes rather than through Inbox.Next.
			foreach (string secret in new[] { "//PmbLowApp@grpL/*|crypt=1/Secret", "//PmbLowApp@grpL/*|zip=1;crypt=1/ZipSecret" })
			{
				Assert.True(pmb.RegisterHandler(secret, inbox, "s"));
				Assert.True(pmb.SendTo(secret, binary));
				Assert.True(inbox.Got.TryTake(out got, 10000));
				Assert.Equal(binary, got.Item1.GetMessage());
			}

			// Names registered here are advertised and seen by the naming service.
			IOKPmbNaming naming = pmb.GetNamingService();
			DateTime until = DateTime.UtcNow.AddSeconds(30);
			// Advertisement happens asynchronously, so this polls every 500 ms for up to 30 s. The
			// assertion after the loop then reports a failure with the list.
			while (!naming.GetVisibleNames(null).Contains(name) && DateTime.UtcNow < until)
				Thread.Sleep(500);
			Assert.Contains(name, naming.GetVisibleNames(null));

			Assert.True(pmb.UnRegisterHandler(name, inbox, "param"));
			Assert.False(pmb.UnRegisterHandler(name, inbox, "param"));
			// The send result is ignored. The null from Next(1500) shows that the unregistered
			// handler no longer receives.
			pmb.SendTo(name, Bytes("note 2"));
			Assert.Null(inbox.Next(1500));
		}

		/// <summary>A peer that starts later: a new AppDomain has a naming service of its own.</summary>
		public class Newcomer : MarshalByRefObject
		{
			/// <summary>
			/// Runs in the other AppDomain, because the class derives from MarshalByRefObject. It
			/// builds its own context there, so it gets a naming service that has seen nothing yet.
			/// </summary>
			public string[] VisibleNames()
			{
				return OKPmbFactory1.getInstance(OKConfigFactory.createEmptyInstance("pmb-newcomer")).GetNamingService().GetVisibleNames(null);
			}
		}

		[Fact]
		public void NewcomerSeesNamesRegisteredBeforeIt()
		{
			IOKPmb pmb = OKPmbFactory1.getInstance(OKConfigFactory.createEmptyInstance("pmb-names"));
			// A random 8-character suffix keeps names advertised by earlier runs from satisfying
			// the checks.
			string unique = Guid.NewGuid().ToString("N").Substring(0, 8);
			string[] names = Enumerable.Range(1, 3).Select(i => pmb.GenCompName(null, "PmbNamesApp", "grpN", "N" + i + unique)).ToArray();
			foreach (string name in names)
				Assert.True(pmb.RegisterHandler(name, new Inbox(), null));
			// This peer answers name requests once it has asked for names itself; wait until
			// the names have been announced.
			DateTime until = DateTime.UtcNow.AddSeconds(10);
			// Waits up to 10 s for all three names to show locally, with no assertion, only so
			// this peer is ready to answer name requests.
			while (names.Except(pmb.GetNamingService().GetVisibleNames(null)).Any() && DateTime.UtcNow < until)
				Thread.Sleep(500);

			// Passing the current setup information lets the new domain load the test assembly.
			AppDomain domain = AppDomain.CreateDomain("pmb-newcomer", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				Newcomer peer = (Newcomer)domain.CreateInstanceAndUnwrap(typeof(Newcomer).Assembly.FullName, typeof(Newcomer).FullName);
				// An announcement that comes while the newcomer waits for answers to its name
				// request is in its first list.
				string announced = pmb.GenCompName(null, "PmbNamesApp", "grpN", "Announced" + unique);
				using (ManualResetEventSlim asked = new ManualResetEventSlim())
				{
					// Republishes the extra name every 50 ms until the newcomer's first
					// VisibleNames returns. Wait(50) both throttles the loop and ends it once the
					// event is set.
					Thread announcer = new Thread(() => { while (!asked.Wait(50)) pmb.SendTo(PmbNaming.m_PublishName, Bytes(announced)); });
					announcer.Start();
					string[] first = peer.VisibleNames();
					// The event must be set before the Join, otherwise the announcer never exits
					// and the Join blocks.
					asked.Set();
					announcer.Join();
					Assert.Contains(announced, first);
				}
				until = DateTime.UtcNow.AddSeconds(15);
				// The three earlier names reach the newcomer through answers to its request, so
				// they may only appear in later lists.
				while (names.Except(peer.VisibleNames()).Any() && DateTime.UtcNow < until)
					Thread.Sleep(500);
				Assert.Empty(names.Except(peer.VisibleNames()));
			}
			finally
			{
				// Unloading in finally stops the second domain's bus even when an assertion fails.
				AppDomain.Unload(domain);
			}
		}

		[Fact]
		public void BurstOfDifferentlySizedMessagesArrivesWhole()
		{
			IOKPmb pmb = OKPmbFactory1.getInstance(OKConfigFactory.createEmptyInstance("pmb-burst"));
			string name = pmb.GenCompName(null, "PmbBurstApp", "grpB", "Burst");
			Inbox inbox = new Inbox();
			Assert.True(pmb.RegisterHandler(name, inbox, null));
			// Each i gives "i:" followed by letter i mod 26, repeated (i*37) mod 200 times. For
			// example, i=5 gives 185 f's, i=6 gives 22 g's, and i=0 gives just "0:".
			string[] sent = Enumerable.Range(0, 40).Select(i => i + ":" + new string((char)('a' + i % 26), (i * 37) % 200)).ToArray();
			foreach (string s in sent)
				Assert.True(pmb.SendTo(name, Bytes(s)));
			string[] got = Enumerable.Range(0, sent.Length).Select(i => inbox.Next(10000)).ToArray();
			// Arrival order is not assumed, so both sides are sorted. A timed-out Next yields null
			// and breaks the equality.
			Assert.Equal(sent.OrderBy(s => s), got.OrderBy(s => s));
		}

		[Fact]
		public void OversizedPacketIsRefused()
		{
			IOKPmb pmb = OKPmbFactory1.getInstance(OKConfigFactory.createEmptyInstance("pmb-size"));
			// A payload of exactly MAX_MSG_SIZE bytes is refused with false, and the reason is
			// read back through GetErrorInfo.
			Assert.False(pmb.SendTo("//PmbLowApp@grpL/*/Note", new byte[OKPmbConfig.MAX_MSG_SIZE]));
			Assert.Contains("exceeds maximum allowed", pmb.GetErrorInfo());
		}

		[Fact]
		public void ChannelNamesSplitAndMatchWithWildcards()
		{
			Channel c = new Channel("//App@grp/host1/type/sub");
			Assert.Equal("App", c.GetApplicationName());
			Assert.Equal("grp", c.GetGroupName());
			Assert.Equal("host1", c.GetMachineName());
			// Everything after the machine part, including further slashes, stays in the
			// user-specified part.
			Assert.Equal("type/sub", c.GetUserSpecified());
			Assert.True(c.IsMachineNameSpecified());
			// The three-argument constructor fills the machine part with "*".
			Assert.Equal("//App@grp/*/type", new Channel("App", "grp", "type").GetChannelName());
			Assert.Equal("//App@grp/*", Channel.ReceiverChannel("App", "grp"));

			namesignature receiver = new namesignature("//App@grp/*");
			Assert.True(receiver.Match(new namesignature("//App@grp/*/type")));
			Assert.False(receiver.Match(new namesignature("//App@other/*/type")));
			Assert.False(new namesignature("//App@grp/*/a").Match(new namesignature("//App@grp/*/b")));
			// The address depends on application and group, not on type, so every type in a group
			// shares one multicast address.
			Assert.Equal(receiver.MakeIP().GetAddress(), new namesignature("//App@grp/*/type").MakeIP().GetAddress());
			Assert.True(receiver.MakeIP().IsMulticastAddress());
			Assert.StartsWith("239.192.", receiver.MakeIP().GetAddress().ToString());

			// Options follow "|" after the machine part as key=value pairs separated by ";".
			namesignature opts = new namesignature("//App@grp/*|port=4000;ttl=5;zip=1/type");
			Assert.Equal(4000, opts.GetPort());
			Assert.Equal(5, opts.TTL());
			Assert.True(opts.m_Zip);
			Assert.False(opts.m_Crypt);
			Assert.True(new namesignature("//App@grp/*|zip=1;crypt=1/type").m_Crypt);
			// Naming localhost as the machine gives TTL 0, so the packets stay on the host, while
			// the wildcard machine gets DEFAULT_TTL.
			Assert.Equal(0, new namesignature("//App@grp/localhost/type").TTL());
			Assert.Equal(OKPmbConfig.DEFAULT_TTL, new namesignature("//App@grp/*/type").TTL());
			// A name that does not start with "//" is rejected.
			Assert.ThrowsAny<Exception>(() => new namesignature("/App@grp"));
		}
	}
}
