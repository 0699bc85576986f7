/*
 * Keeps idle connections and SSL channels for reuse in two hashtables keyed by PTIPEndPoint, each
 * value a list of timestamped entries with the newest first. Start creates the tables and a
 * background thread running run. That thread sleeps for the shorter of the two timeouts, removes
 * entries older than their timeout, and calls RemoveFromCache on them. Get hands out the newest
 * entry for an endpoint and drops the key when its list empties. Stop interrupts the thread and
 * waits until run, after closing every cached item, sets the connection table to null.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.openkernel.impl.openhttp.interfaces;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	/// <summary>This class manages connections and SSL Channels.
	/// It runs a housekeeping thread to periodically throw away 
	/// connections and SSL Channel that expired. The connection 
	/// or SSL Channel idle time can be set in the configuration file
	/// in seconds.
	/// </summary>
	public class PTConnectionCache : PTOpenHttpBaseObject, IXPRunnable
	{
		public PTConnectionCache(PTOpenHttpService service) : base(service, COMPONENT_NAME_HTTP_NETWORK)
		{
			// The configuration gives seconds; they are stored as milliseconds, so 30 becomes
			// 30000.
			_connectionTimeOutMilliSecs = Config.ConnectionTimeoutSec() * 1000;
			_sslChannelTimeOutMilliSecs = Config.SSLConnectionTimeoutSec() * 1000;
			Logger.Debug("connection time out {0} and ssl channel timeout {1} in seconds.", _connectionTimeOutMilliSecs / 1000 ,
				_sslChannelTimeOutMilliSecs / 1000);
			// The thread wakes at the shorter timeout so neither kind of item stays much past its
			// own timeout. For example, 30000 and 60000 give a 30000 ms sleep.
			_sleepTime = _connectionTimeOutMilliSecs < _sslChannelTimeOutMilliSecs ? _connectionTimeOutMilliSecs : _sslChannelTimeOutMilliSecs;
		}

		/// <summary>
		/// Takes milliseconds directly instead of reading the configuration.
		/// </summary>
		public PTConnectionCache(PTOpenHttpService service, int connCacheTimeInMilliSecs, int sslChannelCacheTimeInMilliSecs) : 
			base(service, COMPONENT_NAME_HTTP_NETWORK)
		{
			_connectionTimeOutMilliSecs = connCacheTimeInMilliSecs;
			_sslChannelTimeOutMilliSecs = sslChannelCacheTimeInMilliSecs;
			Logger.Debug("connection time out {0} and ssl channel timeout {1} in seconds.", _connectionTimeOutMilliSecs / 1000 ,
				_sslChannelTimeOutMilliSecs / 1000);
			_sleepTime = _connectionTimeOutMilliSecs < _sslChannelTimeOutMilliSecs ? _connectionTimeOutMilliSecs : _sslChannelTimeOutMilliSecs;
		}

		/// <summary>
		/// Number of SSL channels per endpoint that expiration leaves in place; the expiration pass
		/// reads it each time, while plain connections always use 0.
		/// </summary>
		public virtual void SetMinSslChannelCount(int minSslChannelCount) 
		{
			_minSslChannelCount = minSslChannelCount;
		}

		public virtual int GetMinSslChannelCount()
		{
			return _minSslChannelCount;
		}

		public virtual void Start()
		{
			Logger.Debug("Starting...");
			// A non-null connection table marks the cache as started; run sets it back to null on
			// exit, which is what Stop waits for.
			if (_connectionCache != null)
			{
				Logger.Warn("Already started.");
				return;
			}

			// The tables exist only from here on. Put, Get and the count methods lock on them, and
			// locking a null reference throws ArgumentNullException.
			_connectionCache = new XPHashtable();
			_sslChannelCache = new XPHashtable();
			_myThread = new XPThread(this);
			// Background, so this thread alone does not keep the process running.
			_myThread.SetBackground(true);
			_myThread.Start();
			Logger.Debug("Started.");
		}

		public virtual void Stop()
		{
			Logger.Debug("Stopping...");
			if (_connectionCache ==  null) 
			{
				Logger.Warn("Not started.");
				return;
			}
			// run treats XPThreadInterruptedException as its signal to close all cached items and
			// leave its loop.
			_myThread.Interrupt();
			// Spins, yielding with Sleep(0), until run has finished shutting down and cleared
			// _connectionCache. _sslChannelCache is left assigned.
			while (_connectionCache != null)
			{
				XPThread.Sleep(0);
			}
			_myThread = null;
			Logger.Debug("Stopped.");
		}

		public virtual void PutConnection(PTIPEndPoint ep, IPTConnectionCacheItem item)
		{
			Logger.Debug("putting connection to {0} on cache.", ep);
			Put(ep, item, _connectionCache);
		}

		public virtual void PutSslChannel(PTIPEndPoint ep, IPTConnectionCacheItem item)
		{
			Logger.Debug("putting ssl channel tp {0} on cache.", ep);
			Put(ep, item, _sslChannelCache);
		}

		/// <summary>
		/// Inserting at index 0 keeps the newest entry first. Get also takes index 0, so the most
		/// recently returned item is reused first.
		/// </summary>
		private void Put(PTIPEndPoint ep, IPTConnectionCacheItem item, XPHashtable cache)
		{
			lock(cache)
			{
				IXPList list = (IXPList)cache.GetElement(ep);
				if(list == null)
				{
					list = new XPArrayList();
					list.Insert(0, new CacheEntry(item));
					cache.PutElement(ep, list);
				}
				else
					list.Insert(0, new CacheEntry(item));
			}
		}

		public virtual IPTConnectionCacheItem GetConnection(PTIPEndPoint ep)
		{
			Logger.Debug("Getting connection from cache to {0}.", ep);
			IPTConnectionCacheItem connection = Get(ep, _connectionCache);
			if (connection == null)
			{
				Logger.Debug("no cached connection found.");
			}
			return connection;
		}

		public virtual IPTConnectionCacheItem GetSslChannel(PTIPEndPoint ep)
		{
			Logger.Debug("Getting ssl shannel from cache to {0}.", ep);
			IPTConnectionCacheItem channel =  Get(ep, _sslChannelCache);
			if (channel == null)
			{
				Logger.Debug("no cached ssl channel found.");
			}
			return channel;
		}

		/// <summary>
		/// The item is removed from the cache and the caller owns it until it is put back. For
		/// example, a list [B, A] gives B, then A (and the key is dropped), then null.
		/// </summary>
		private IPTConnectionCacheItem Get(PTIPEndPoint ep, XPHashtable cache)
		{
			lock(cache)
			{
				IXPList list = (IXPList)cache.GetElement(ep);

				if(list == null)
					return null;

				lock(list)
				{
					// Lists are removed from the table as soon as they empty, both here and during
					// expiration. So a list found in the table has at least one entry.
					CacheEntry entry = (CacheEntry)list.RemoveAt(0);
					if(list.IsEmpty())
						cache.RemoveElement(ep);
					return entry._item;
				}
			}
		}

		public virtual void run()
		{
			Logger.Debug("connection cache thread started.");
			// Only an interrupt ends the loop; any other exception is logged and the next sleep
			// follows.
			while(true)
			{
				try
				{
					XPThread.Sleep(_sleepTime);
					processConnectionExpiration();
				}
				catch (XPThreadInterruptedException te)
				{
					Logger.Debug(te, "connection cache thread interrupted. Shutting down.");
					processShutdown();
					break;
				}
				catch (Exception e)
				{
					Logger.Warn(e, "Unexpected exception in connection cache thread. Continue.");
				}
			}
			// Tells Stop that shutdown has finished.
			_connectionCache = null;
			Logger.Debug("connection cache thread stopped.");
		}

		private void processConnectionExpiration()
		{
			Logger.Debug("checking expired connection.");
			processExpiration(_connectionCache, 0, _connectionTimeOutMilliSecs);
			Logger.Debug("checking expired ssl channel.");
			processExpiration(_sslChannelCache, _minSslChannelCount, _sslChannelTimeOutMilliSecs);
		}

		/// <summary>
		/// Expiration stops trimming a list once its size is no more than minCount. For example,
		/// with minCount 2 and three expired entries, only the front one is removed and two remain.
		/// Expired items are gathered and closed after the lock is released, so Put and Get are not
		/// held up while RemoveFromCache runs.
		/// </summary>
		private void processExpiration(XPHashtable cache, int minCount, int timeoutMilliSecs)
		{
			IXPList expiredItems = new XPArrayList();

			lock(cache)
			{
				if (cache.IsEmpty()) return;
			  
				// create temp list to remove
				IXPList removeList = new XPArrayList();

				// One timestamp is used for the whole pass, so every entry is judged against the
				// same moment.
				long currentTime = XPSystem.GetCurrentTimeMilliSec();

				// go through entire list
				IXPDictionaryEnumerator enumerator = cache.GetEnumerator();
				while(enumerator.MoveNext())
				{
					IXPDictionaryEntry dicEntry = enumerator.GetCurrentDictionaryEntry();

					IXPList connList = (IXPList) dicEntry.GetValue();
					PTIPEndPoint ep = (PTIPEndPoint) dicEntry.GetKey();

					int i = 0;
					// i advances only when an entry is kept, because RemoveAt shifts the next
					// entry into position i.
					while(i < connList.GetSize() && connList.GetSize() > minCount)
					{
						CacheEntry entry = (CacheEntry)connList.GetElement(i);
						if (entry.IsExpired(currentTime, timeoutMilliSecs))
						{
							Logger.Debug("removing from cache for {0}.", ep);
							expiredItems.Add(entry);
							connList.RemoveAt(i);
						}
						else
							i++;			// move to next element
					}

					// Empty lists are only noted here; their keys are removed after the
					// enumeration has finished.
					if (connList.IsEmpty()) 
					{
						Logger.Debug("to be removed the connection list for " + ep.ToString());
						removeList.Add(dicEntry.GetKey());
					}
				}
				
				// remove 'empty' lists, this is needed to prevent this loop from
				// examining empty lists every run through

				for (int i = 0; i < removeList.GetSize(); i++)
				{ 
					cache.RemoveElement(removeList.GetElement(i));
				}
			}

			IXPEnumerator iter = expiredItems.GetEnumerator();
			while(iter.MoveNext())
			{
				CacheEntry entry = (CacheEntry)iter.GetCurrent();
				entry._item.RemoveFromCache();
			}
		}

		/// <summary>
		/// Calls RemoveFromCache on every item without locking or clearing the table. It is reached
		/// only from processShutdown on the cache thread.
		/// </summary>
		private void shutdownCache(XPHashtable cache)
		{
			if(cache.IsEmpty()) return;

			// shutdown all the connections in cache
			IXPDictionaryEnumerator enumerator = cache.GetEnumerator();
			while(enumerator.MoveNext())
			{
				IXPDictionaryEntry dicEntry = enumerator.GetCurrentDictionaryEntry();


				IXPList connList = (IXPList) dicEntry.GetValue();
				for(int i=0;i<connList.GetSize();i++)
				{
                    CacheEntry entry = (CacheEntry)connList.GetElement(i);
					entry._item.RemoveFromCache();
				}
			}
		}

		/// <summary>
		/// Catching everything here lets run go on to null _connectionCache. An exception escaping
		/// from inside run's catch block would skip that line and leave Stop spinning.
		/// </summary>
		private void processShutdown() 
		{
			try 
			{
				Logger.Debug("Connection cache: shutting down");
				shutdownCache(_connectionCache);
				Logger.Debug("sslcache: shutting down");
				shutdownCache(_sslChannelCache);
			}
			catch (Exception e) 
			{
				new XPException(e).PrintStackTrace();
			}
		}

		public virtual int GetCachedConnectionCount(PTIPEndPoint ep)
		{
			return GetCachedItemCount(ep, _connectionCache);
		}

		public virtual int GetCachedSslChannelCount(PTIPEndPoint ep)
		{
			return GetCachedItemCount(ep, _sslChannelCache);
		}

		/// <summary>
		/// Gives 0 for an endpoint with no list.
		/// </summary>
		private int GetCachedItemCount(PTIPEndPoint ep, XPHashtable cache)
		{
			lock(cache)
			{
				IXPList list = (IXPList)cache.GetElement(ep);
				if (list == null)
					return 0;
				else
					return list.GetSize();
			}
		}

		/// <summary>
		/// Pairs a cached item with the time it was inserted, which expiration compares against.
		/// </summary>
		class CacheEntry
		{
			internal IPTConnectionCacheItem _item;
			internal long _cachedTime;

			internal CacheEntry(IPTConnectionCacheItem item)
			{
				_item = item;
				_cachedTime = XPSystem.GetCurrentTimeMilliSec();
			}

			internal virtual bool IsExpired(long currentTime, long expirationTimeout)
			{		   
				// Strictly greater: an entry cached at 1000 with timeout 30000 is kept at 31000
				// and expired at 31001.
				return (currentTime - _cachedTime > expirationTimeout); 
			}
		}

		private int _connectionTimeOutMilliSecs;
		private XPHashtable _connectionCache;
		private int _sslChannelTimeOutMilliSecs;
		private XPHashtable _sslChannelCache;
		private int _sleepTime;
		private XPThread _myThread;
		private int _minSslChannelCount = 0;
	}
}
