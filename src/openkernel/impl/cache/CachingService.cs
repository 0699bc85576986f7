/*
 * Creates caches and tracks each one in a process-wide list of weak references, guarded by a
 * shared lock, so a cache its callers drop can still be reclaimed. init must run first: it stores
 * the log and counter services, creates the list and lock once, and starts a background collector
 * thread. Every ten seconds that thread snapshots the live caches under the lock, prunes dead
 * references, then cleans each cache outside the lock. ClearAllCaches walks the same list but
 * clears each live cache while still holding the lock. Each cache is built with a reference to
 * this service, whose internal getters expose its log and counter services.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.impl.cache
{
	public class CachingService : IOKCachingService
	{
		/// <summary>
		/// With 6, a cache whose cleaning counter reads 0, 6, 12 and so on gets an aggressive pass,
		/// and any other value gets a normal one.
		/// </summary>
		private const int AGRESSIVE_CLEAN_FREQ = 6;
		/// <summary>
		/// Static, so it is shared by every service instance and bumped once per sweep by each
		/// collector thread.
		/// </summary>
		private static int m_agressiveCleanupCounter  = 0;
		private static XPArrayList m_CacheRefList;
		private static object m_refListLock;
		/// <summary>
		/// Null until init runs; caches reach it through GetLogService.
		/// </summary>
		private IOKLogService m_logservice;
		private IOKCounterSystem m_counters;

		/// <summary>
		/// Never returns; it runs on a background thread, so it does not keep the process alive.
		/// </summary>
		private class GarbageCollector : com.dalrilia.openfoundation.util.IXPRunnable
		{
			public virtual void run()
			{
				while (true)
				{
					XPThread.Sleep(10000); //in miliseconds.

					long now = XPSystem.GetCurrentTimeMilliSec();
					// newList replaces the shared list, while caches holds strong references so
					// cleaning can run after the lock is released without blocking CreateCache.
					XPArrayList newList = new XPArrayList();
					XPArrayList caches = new XPArrayList();

					lock (CachingService.m_refListLock)
					{
						for ( XPEnumerator e = (XPEnumerator)CachingService.m_CacheRefList.GetEnumerator(); e.MoveNext(); )
						{
							XPWeakReference wr = (XPWeakReference)e.GetCurrent();
							// Get yields null once the cache has been reclaimed, and that
							// reference is left out of newList.
							Cache c = (Cache)wr.Get();
							if (c != null)
							{
								newList.Add(wr);
								caches.Add(c);
							}
						}
						// Swapping in a fresh list instead of removing entries avoids changing the
						// list while it is being enumerated.
						CachingService.m_CacheRefList = newList;
					}

					++CachingService.m_agressiveCleanupCounter;
					// Every cache in one sweep is cleaned with the same timestamp taken before the
					// lock.
					for ( XPEnumerator e = (XPEnumerator)caches.GetEnumerator(); e.MoveNext(); )
					{
						Cache c = (Cache)e.GetCurrent();
						//note: the garbagecleaning thread aggressive operations, especially unpoppinglocked locks is used in conjunction with iterthru
						bool agressiveCleanup = (c.GetCleaningCounter() % AGRESSIVE_CLEAN_FREQ) == 0;
						c.CleanMap(now, false, agressiveCleanup);
					}
				}
			}
		}

		public CachingService()
		{}

		//changed the init to take the components objects
		//as args instead of having status objects
		public virtual void init(IOKComponent configComponent, IOKLogService loggerInstance, IOKCounterSystem counterInstance)
		{
			m_logservice = loggerInstance;
			m_counters = counterInstance;
			// The lock and list are created here, so init must run before any CreateCache or
			// ClearAllCaches call. They are process-wide: a later service keeps them, for a new
			// list or lock would change under the clean-up threads already walking them.
			if (null == m_refListLock)
			{
				m_CacheRefList = new XPArrayList();
				m_refListLock = new object();
			}

			// Each init call starts one more collector thread, and all of them share the static
			// list and lock.
			XPThread t = new XPThread(new GarbageCollector());
			t.SetName("CachingService GC Thread");
			t.SetBackground(true);
			t.Start();
		}

		public virtual void Startup()
		{}

		public com.dalrilia.openkernel.cache.IOKCache CreateCache(int Size, string Name)
		{
			try {
				com.dalrilia.openkernel.cache.IOKCache cache;
				// The collector replaces the list, so an Add made outside the lock could land in a
				// list already swapped out and never be cleaned.
				lock (CachingService.m_refListLock)
				{
					// Passes -1 for the byte size and leaves LRU on.
					cache = new com.dalrilia.openkernel.impl.cache.Cache(Size, (int) -1, Name, false, this);
					com.dalrilia.openkernel.cache.XPWeakReference wr = new com.dalrilia.openkernel.cache.XPWeakReference(cache);
					CachingService.m_CacheRefList.Add(wr);
				}
				// Only a weak reference is kept, so the caller must hold the cache to keep it
				// alive.
				return cache;
			}
			catch (Exception oErr) {
				// Any failure, including one from the Cache constructor, is rethrown through
				// XPException.GetInstance.
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(oErr);
			}
		}

		public com.dalrilia.openkernel.cache.IOKCache CreateCache(int Size, string Name, bool DisableLRU)
		{
			try {
				com.dalrilia.openkernel.cache.IOKCache cache = null;
				lock (CachingService.m_refListLock)
				{
					cache = new com.dalrilia.openkernel.impl.cache.Cache(Size, (int) -1, Name, DisableLRU, this);
					com.dalrilia.openkernel.cache.XPWeakReference wr = new com.dalrilia.openkernel.cache.XPWeakReference(cache);
					CachingService.m_CacheRefList.Add(wr);
				}
				return cache;
			} catch (Exception oErr) {
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(oErr);
			}
		}

		public com.dalrilia.openkernel.cache.IOKCache CreateCache(int Size)
		{
			try {
				Cache cache;
				lock (m_refListLock)
				{
					// Same as the named overloads but with a null name.
					cache = new com.dalrilia.openkernel.impl.cache.Cache(Size, (int) -1, null, false, this);
					com.dalrilia.openkernel.cache.XPWeakReference wr = new com.dalrilia.openkernel.cache.XPWeakReference(cache);
					CachingService.m_CacheRefList.Add(wr);
				}
				return cache;
			}
			catch (Exception oErr) {
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(oErr);
			}
		}

		public virtual IOKCache CreateCache(int Size, int SizeInBytes, string Name)
		{
			try
			{
				Cache cache;
				lock (m_refListLock)
				{
					// The byte size is passed through as given, with LRU left on.
					cache = new com.dalrilia.openkernel.impl.cache.Cache(Size, SizeInBytes, Name, false, this);
					com.dalrilia.openkernel.cache.XPWeakReference wr = new com.dalrilia.openkernel.cache.XPWeakReference(cache);
					CachingService.m_CacheRefList.Add(wr);
				}
				return cache;
			}
			catch (Exception oErr) {
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(oErr);
			}
		}

		public virtual IOKCache CreateCache(int Size, int SizeInBytes, string Name, bool DisableLRU)
		{
			try
			{
				Cache cache;
				lock (m_refListLock)
				{
					cache = new com.dalrilia.openkernel.impl.cache.Cache(Size, SizeInBytes, Name, DisableLRU, this);
					com.dalrilia.openkernel.cache.XPWeakReference wr = new com.dalrilia.openkernel.cache.XPWeakReference(cache);
					CachingService.m_CacheRefList.Add(wr);
				}
				return cache;
			}
			catch (Exception oErr) {
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(oErr);
			}
		}

		public void ClearAllCaches()
		{
			try {
				XPArrayList newList = new XPArrayList();

				// Clear runs under the lock, so CreateCache and the collector's snapshot wait
				// until every cache is cleared.
				lock (CachingService.m_refListLock)
				{
					for ( XPEnumerator e = (XPEnumerator)CachingService.m_CacheRefList.GetEnumerator(); e.MoveNext(); )
					{
						XPWeakReference wr = (XPWeakReference)e.GetCurrent();
						Cache c = (Cache)wr.Get();
						if (c != null)
						{
							c.Clear();
							newList.Add(wr);
						}
					}

					// Dead references are pruned here as well.
					CachingService.m_CacheRefList = newList;
				}
			}
			catch (Exception oErr) {
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(oErr);
			}
		}

		internal virtual IOKLogService GetLogService()
		{
			return this.m_logservice;
		}

		internal virtual IOKCounterSystem GetCounterSystem()
		{
			return this.m_counters;
		}

		public virtual void Shutdown()
		{
			// Only waits for any other holder of this instance's lock; the collector thread keeps
			// running and the caches stay as they are.
			lock (this)
			{
			}
		}
	}
}
