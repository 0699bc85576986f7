using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.server.impl.webservice
{
	/// <summary>
	/// Caches user interface objects by their unique ID.
	/// </summary>
	public class PTUserInterfaceCache : PTBase
	{
		//logger for this class
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.WebService, typeof(PTUserInterfaceCache));

		/// <summary>
		/// The flag is checked and set without a lock, so InitSingletons must not run on several
		/// threads at once.
		/// </summary>
		private static bool m_bInitialized = false;
		public static PTUserInterfaceCache PT_USERINTERFACE_CACHE;

		private IOKCache m_cache = null;

		//maximum size of the cache (the number of objects)
		private int m_lMaxCacheSize;

		//initialize singleton
		public static void InitSingletons()
		{
			if (!m_bInitialized)
			{
				logger.Info("PTUserInterfaceCache::InitSingletons - Initializing PTUserInterfaceCache.");

				// The cache is capped at 500 user interface objects. What happens past that limit
				// is up to the caching service.
				PT_USERINTERFACE_CACHE = new PTUserInterfaceCache(500);

				m_bInitialized = true;

				logger.Info("PTUserInterfaceCache::InitSingletons - Done initializing PTUserInterfaceCache.");
			}
		}


		private PTUserInterfaceCache(int nMaxCacheSize)
		{
			m_lMaxCacheSize = nMaxCacheSize;

			//create the cache for user interface objects
			m_cache = InternalSession.GetCachingService().CreateCache(m_lMaxCacheSize, "Object Cache");

			logger.Info("PTUserInterfaceCache has been created.");
		}

		//add an IPTUserInterface object to the cache
		public virtual void AddToCache(string sObjectID, IPTUserInterface pUserInterface)
		{
			lock (GetSynchronizeLock())
			{
				// The entry is keyed by the caller's ID string. This method does not check whether
				// the ID matches the object's unique ID.
				m_cache.InsertNew(sObjectID, pUserInterface);

				logger.Info("PTUserInterfaceCache::AddToCache, added object {0}",sObjectID);
			}
		}

		//get the requested IPTUserInterface object from the cache
		public virtual IPTUserInterface GetObject(IPTSession spSession, string sObjectID)
		{
			lock (GetSynchronizeLock())
			{
				// A found null and a missing key look the same here, so a cached null entry leads
				// to another lookup on every call.
				IPTUserInterface pUserInterface = (IPTUserInterface)m_cache.Find(sObjectID);

				//If it doesn't exist in the cache, then add it.
				//If we throw an exception from OnAddToCache, we will not cache the error. We'll leave it up to the
				// underlying caching service to determine how to deal with thread safety.
				if (pUserInterface == null)
				{
					try 
					{
						// Only PTException is caught. Any other failure escapes and nothing is
						// cached for that ID.
						pUserInterface = OnAddToCache(spSession, sObjectID);
					}
					catch (com.dalrilia.server.marshalers.PTException)
					{
						logger.Info("PTUserInterfaceCache::GetObject, unable to retrieve IPTUserInterface {0}, so a null entry will be made in the cache", sObjectID);
						//intentionally set to null, in case the failure was due to the _ED table  not being completely inserted at install time.
						pUserInterface = null;
					}

					// A null result is stored too, and GetObject returns null to the caller
					// instead of throwing.
					m_cache.InsertNew(sObjectID, pUserInterface);

					logger.Info("PTUserInterfaceCache::GetObject, added object {0}.",sObjectID);
				}

				return pUserInterface;
			}
		}

		//add an object to the cache
		private IPTUserInterface OnAddToCache(IPTSession spSession, string sObjectID)
		{
			//Use the provided IPTSession to get at the IPTUserInterfaceManager
			IPTUserInterfaceManager pManager = GetManagerFromSession(spSession);
			// The second argument opens the object without taking a lock on it.
			IPTUserInterface pUserInterface = (IPTUserInterface)pManager.OpenByUniqueID( sObjectID, false );

			return pUserInterface;
		}

		//get IPTUserInterface manager from a given session
		private IPTUserInterfaceManager GetManagerFromSession(IPTSession pSession)
		{
			IPTUserInterfaceManager pManager = null;

			OpenCode.Assert(null != pSession);

			try
			{
				// 53 is the same class ID as PTUserInterface.GetClassID and the schema's
				// OMCLASS_BEGIN.
				pManager = (IPTUserInterfaceManager)pSession.GetObjectManagers(53);
			}
			catch (Exception ex)
			{
				logger.Error("PTUserInterfaceCache::Initialize- unable to load the PTUserInterfaceManager.");
				throw new XPException("PTUserInterfaceCache::Initialize- error opening the PTUserInterfaceManager.", ex);
			}

			//something went wrong loading the manager
			if ( null == pManager)
			{
				logger.Error("PTUserInterfaceCache::Initialize- unable to load the PTUserInterfaceManager.");
				throw new XPException("PTUserInterfaceCache::Initialize- unable to load the PTUserInterfaceManager.");
			}
			
			return pManager;
		}

		//clear the cache and purge al items in the cache
		public virtual void ClearCache()
		{
			lock (GetSynchronizeLock())
			{
				// The size is read before Clear so the log can report how many entries were
				// removed.
				int nSize = m_cache.GetSize();
				m_cache.Clear();

				logger.Info("CPTUserInterfaceCache cleared. {0} items were removed.", nSize);
			}
		}
	}
}
