/*
 * Tests the shared cache at two levels. The first is whole services in separate application
 * domains that pass updates over the message bus. The second is the property bag, key handling and
 * message serializers on their own. Peers are reached through remoting proxies, so only plain
 * values such as ints, strings and object arrays cross between domains; each cache stays inside
 * its peer and is named by an int handle. Replication asserts poll with WaitFor, because updates
 * reach other peers only after some delay.
 */
using System;
using System.Collections;
using System.Threading;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.impl.sharedcache;
using com.dalrilia.openkernel.impl.sharedcache.messages;
using com.dalrilia.openkernel.impl.sharedcache.serialization;
using com.dalrilia.openkernel.sharedcache;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// One service of the shared cache (src/openkernel/impl/sharedcache) as a process gets it through OKSharedCacheFactory. Each
	/// one lives in its own application domain, with its own message bus, as a separate service
	/// on this machine would.
	/// </summary>
	public class SharedCachePeer : MarshalByRefObject
	{
		private IOKSharedCachingService m_service;
		private readonly ArrayList m_caches = new ArrayList();

		/// <summary>
		/// A null lease keeps the remoting proxy alive for the whole test, however long the waits
		/// between calls.
		/// </summary>
		public override object InitializeLifetimeService() { return null; }

		public void Start()
		{
			m_service = OKSharedCacheFactory.getInstance(ConfigFolder.InMemory("shared-cache-peer", "sharedcache"));
		}

		/// <summary>
		/// ArrayList.Add returns the new element's index, which the other methods use as the cache
		/// handle.
		/// </summary>
		public int Open(string group) { return m_caches.Add(m_service.CreateCache(group)); }
		private IOKSharedCache Cache(int c) { return (IOKSharedCache)m_caches[c]; }
		public void Put(int c, object key, string value) { Cache(c).PutElement(key, value); }
		public void Remove(int c, object key) { Cache(c).RemoveElement(key); }
		public string Get(int c, object key) { return (string)Cache(c).GetElement(key); }
	}

	/// <summary>Shared cache (src/openkernel/impl/sharedcache) over the message bus. Runs only inside ./netns-run.</summary>
	public class SharedCacheTests
	{
		private static void WaitFor(Func<bool> done)
		{
			// Polls every 250 ms for up to 60 s, then asserts once more, so a condition met right
			// at the deadline still passes.
			DateTime until = DateTime.UtcNow.AddSeconds(60);
			while (!done() && DateTime.UtcNow < until)
				Thread.Sleep(250);
			Assert.True(done());
		}

		private static SharedCachePeer Peer(string name, ArrayList domains)
		{
			// Same base folder (and shadow copying) as the test runner's own domain.
			AppDomain domain = AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation);
			// The domain is recorded before the peer starts, so the test's finally block unloads
			// it even if Start throws.
			domains.Add(domain);
			SharedCachePeer peer = (SharedCachePeer)domain.CreateInstanceAndUnwrap(
				typeof(SharedCachePeer).Assembly.FullName, typeof(SharedCachePeer).FullName);
			peer.Start();
			return peer;
		}

		[Fact]
		public void TwoServicesShareACacheAndALateJoinerLoadsIt()
		{
			ArrayList domains = new ArrayList();
			try
			{
				SharedCachePeer a = Peer("service-a", domains), b = Peer("service-b", domains);
				int ca = a.Open("scgroup"), cb = b.Open("scgroup");
				// A two-part path key sits next to the plain string key and is checked through
				// replication and through the later removal.
				object[] path = new object[] { "users", "42" };

				a.Put(ca, "colour", "blue");
				a.Put(ca, path, "alice");
				WaitFor(() => b.Get(cb, "colour") == "blue" && b.Get(cb, path) == "alice");

				// This peer joins after both values were written, so it can see them only by
				// loading the group's current contents.
				SharedCachePeer late = Peer("service-late", domains);
				int cl = late.Open("scgroup");
				WaitFor(() => late.Get(cl, "colour") == "blue" && late.Get(cl, path) == "alice");

				b.Remove(cb, "colour");
				WaitFor(() => a.Get(ca, "colour") == null && late.Get(cl, "colour") == null);
				// Removing one key leaves the path key in place on the other peers.
				Assert.Equal("alice", a.Get(ca, path));
			}
			finally
			{
				foreach (AppDomain d in domains)
					AppDomain.Unload(d);
			}
		}

		[Fact]
		public void PropertyBagKeepsItsValueTypesThroughXml()
		{
			SCPropertyBag bag = new SCPropertyBag();
			bag.PutElement("s", "text");
			bag.PutElement("i", 42);
			bag.PutElement("d", 2.5);
			bag.PutElement("t", new XPDateTime(1234567890123L));
			bag.PutElement("a", new object[] { "x", 7 });
			SCPropertyBag inner = new SCPropertyBag();
			inner.PutElement("n", "nested");
			bag.PutElement("p", (ISCPropertyBag)inner);
			// Empty values are written as self-closing elements.
			bag.PutElement("e", new object[0]);
			bag.PutElement("q", (ISCPropertyBag)new SCPropertyBag());
			bag.PutElement("b", "");
			// The null value is refused and not stored, so the bag holds nine elements: s, i, d,
			// t, a, p, e, q and b.
			Assert.Throws<XPNullPointerException>(() => bag.PutElement("null", (object)null));

			SCPropertyBag back = new SCPropertyBag();
			back.LoadFromXML(bag.SaveToXML());
			Assert.Equal("text", back.GetElementAsString("s"));
			Assert.Equal(42, back.GetElementAsInt("i"));
			Assert.Equal(2.5, back.GetElementAsDouble("d"));
			Assert.Equal(1234567890123L, back.GetElementAsDateTime("t").GetTimeInMilliSeconds());
			Assert.Equal(new object[] { "x", 7 }, back.GetElementAsArrayID("a"));
			Assert.Equal("nested", back.GetElementAsISCPropertyBag("p").GetElementAsString("n"));
			Assert.Empty(back.GetElementAsArrayID("e"));
			Assert.True(back.GetElementAsISCPropertyBag("q").IsEmpty());
			Assert.Equal("", back.GetElementAsString("b"));
			Assert.Equal(9, back.GetSize());
		}

		[Fact]
		public void CacheKeysAreStringsOrPathsAndMessagesNeedAKnownType()
		{
			InternalCache cache = new InternalCache();
			cache.PutElement(new object[] { "a", "b" }, "ab");
			Assert.Equal("ab", cache.GetElement(new object[] { "a", "b" }));
			Assert.Null(cache.GetElement(new object[] { "x", "b" }));
			// An int key is neither a string nor a path, so it is refused.
			Assert.Throws<XPIllegalArgumentException>(() => cache.PutElement(5, "five"));

			SCPropertyBag unknown = new SCPropertyBag();
			unknown.PutElement("t", 9);
			// A bag without a recognised message type can't be turned into a cache message.
			Assert.ThrowsAny<XPException>(() => CacheMessage.DeSerialize(unknown.SaveToXML()));

			UpdateCacheMessage update = (UpdateCacheMessage)CacheMessageSerializer.GetInstance().Deserialize(
				CacheMessageSerializer.GetInstance().Serialize(new UpdateCacheMessage("me", null, null, "k", "v", 3)));
			Assert.Equal("k", update.GetKey());
			Assert.Equal(3, update.GetVersion());
			// The null receiver comes back as null after the round trip.
			Assert.Null(update.GetReceiverName());
		}

		[Fact]
		public void NativeSerializerRoundTripsSerializableValues()
		{
			Hashtable value = new Hashtable();
			value["k"] = 1;
			Hashtable back = (Hashtable)NativeSerializer.GetInstance().Deserialize(NativeSerializer.GetInstance().Serialize(value));
			Assert.Equal(1, back["k"]);
			// A Thread isn't serializable, so Serialize fails with an XPException-derived error.
			Assert.ThrowsAny<XPException>(() => NativeSerializer.GetInstance().Serialize(new Thread(() => { })));
		}
	}
}
