using System;
using System.Threading;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.factory;
using Xunit;

namespace Dalrilia.Tests
{
	// The caching services share one process-wide list of caches for the clean-up threads. These tests run
	// alone, which keeps their short expiry waits clear of the other tests' load.
	[CollectionDefinition("CachingService", DisableParallelization = true)]
	public class CachingServiceCollection { }

	/// <summary>Object cache (src/openkernel/impl/cache) as the server gets it: OKCacheFactory over a config context.</summary>
	[Collection("CachingService")]
	public class CacheTests
	{
		// One caching service for the class, as a server has one per context.
		private static readonly Lazy<IOKCachingService> Service =
			new Lazy<IOKCachingService>(() => OKCacheFactory.getInstance(OKConfigFactory.createEmptyInstance("cache-test")));

		[Fact]
		public void CacheFindsInsertsErasesAndExpiresEntries()
		{
			IOKCache cache = Service.Value.CreateCache(100, "job");
			cache.InsertNew("a", "A");
			cache.InsertNew(7, "seven");
			cache.InsertNew("short", "S", 200L);

			Assert.Equal("A", cache.Find("a"));
			Assert.Equal("seven", cache.Find(7));
			Assert.Null(cache.Find("7"));
			Assert.Equal("S", cache.Find("short"));

			Assert.True(cache.Erase("a"));
			Assert.Null(cache.Find("a"));
			Assert.False(cache.Erase("a"));

			Thread.Sleep(400);
			Assert.Null(cache.Find("short"));
			Assert.Equal(1, cache.GetSize());
		}

		[Fact]
		public void OverwriteWithShortTtlExpires()
		{
			IOKCache cache = Service.Value.CreateCache(100, "overwrite");
			cache.InsertNew("k", "forever");
			Assert.Equal(1, cache.GetSize());
			cache.InsertNew("k", "brief", 200L, true);
			Thread.Sleep(400);
			Assert.Equal(0, cache.GetSize());
		}

		[Fact]
		public void BackgroundCleanupTakesOutExpiredEntries()
		{
			IOKCache cache = Service.Value.CreateCache(100, "gc");
			// The expired entry still holds its slot, so an insert that must not overwrite is refused
			// (a second key, should the clean-up thread have passed in between).
			string key = null;
			for (int i = 0; i < 2 && key == null; i++)
			{
				cache.InsertNew("k" + i, "old", 100L);
				Thread.Sleep(300);
				cache.InsertNew("k" + i, "new", false);
				if (cache.Find("k" + i) == null)
					key = "k" + i;
			}
			Assert.NotNull(key);

			// The clean-up thread passes every 10 s and frees the slot.
			DateTime until = DateTime.UtcNow.AddSeconds(25);
			while (cache.Find(key) == null && DateTime.UtcNow < until)
			{
				Thread.Sleep(500);
				cache.InsertNew(key, "new", false);
			}
			Assert.Equal("new", cache.Find(key));
		}

		[Fact]
		public void FullCacheEvictsLeastRecentlyUsedUnlessLruIsOff()
		{
			IOKCache lru = Service.Value.CreateCache(2, "lru");
			lru.InsertNew("a", "1");
			lru.InsertNew("b", "2");
			lru.Find("a");
			lru.InsertNew("c", "3");
			Assert.Null(lru.Find("b"));
			Assert.Equal("1", lru.Find("a"));
			Assert.Equal("3", lru.Find("c"));

			IOKCache plain = Service.Value.CreateCache(2, "plain", true);
			plain.InsertNew("a", "1");
			plain.InsertNew("b", "2");
			plain.InsertNew("c", "3");
			Assert.Equal(3, plain.GetSize());
			Assert.False(plain.IsLRUEnabled());
		}

		[Fact]
		public void ResizedCopyKeepsLiveEntriesAndBadSizeIsRefused()
		{
			IOKCache cache = Service.Value.CreateCache(10, "resize");
			cache.InsertNew("keep", "K");
			cache.InsertNew("gone", "G", 1L);
			Thread.Sleep(50);

			IOKCache bigger = cache.GetResized(50);
			Assert.Equal(50, bigger.GetMaxSize());
			Assert.Equal("K", bigger.Find("keep"));
			Assert.Null(bigger.Find("gone"));

			Assert.ThrowsAny<Exception>(() => Service.Value.CreateCache(0, "bad"));
		}
	}
}
