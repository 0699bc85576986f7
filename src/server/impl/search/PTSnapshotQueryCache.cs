#define Debug
#define Trace

using System;
using IXPRunnable = com.dalrilia.openfoundation.util.IXPRunnable;
using XPThread = com.dalrilia.openfoundation.util.XPThread;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
using OpenLogService = com.dalrilia.openlog.OpenLogService;
using OpenLogger = com.dalrilia.openlog.OpenLogger;
using IOKDBCommand = com.dalrilia.openkernel.db.IOKDBCommand;
using IOKDBCursor = com.dalrilia.openkernel.db.IOKDBCursor;
using IOKDBResultSet = com.dalrilia.openkernel.db.IOKDBResultSet;
using IOKDBRow = com.dalrilia.openkernel.db.IOKDBRow;
using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
using InternalSession = com.dalrilia.server.impl.core.InternalSession;
using DalriliaObjectCache = com.dalrilia.server.impl.core.DalriliaObjectCache;
using DalriliaObjectCacheEntry = com.dalrilia.server.impl.core.DalriliaObjectCacheEntry;
using PTException = com.dalrilia.server.marshalers.PTException;
using PTCatalog = com.dalrilia.server.impl.directory.PTCatalog;

namespace com.dalrilia.server.impl.search
{


	/// <summary>
	/// PTSnapshotQueryCache
	/// This object implements a memory resident cache of saved searches.  The main API is
	/// FindOrCreateObjectInsecure which returns a specific object from memory that has been
	/// stored in the cache.  If the object is not available in memory, it is loaded and
	/// its query is executed.
	/// </summary>
	public class PTSnapshotQueryCache : DalriliaObjectCache
	{
		// Puts the entire Initialize() for this class in a separate procedure.
		// This ends up avoiding a circular dependency where the constructor
		// needs to know about other parts of the server.
		// We have to instantiate these differently, since they all depend on being able to reference
		// each other.
		public static void InitSingletons()
		{
			// The worker dereferences CACHE_INSTANCE, so this must run before any lookup can start
			// the background load.
			CACHE_INSTANCE = new PTSnapshotQueryCache();
		}

		public static PTSnapshotQueryCache CACHE_INSTANCE = null;


		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof (PTSnapshotQueryCache));

		// bCacheBeingBuiltOrAlreadyBuilt
		// We don't want all of the main threads to trigger a worker thread
		// to initialize the cache to some extent in the background.  This flag is used
		// to ensure that, once the single thread starts up, all other threads that would
		// have done this know that those results are being through already.
		private bool m_bCacheBeingBuiltOrAlreadyBuilt = false;

		/// <summary>
		/// How long we should cache object IDs that we fail to load, in this case 15 minutes
		/// </summary>
		private const int BADOBJECTID_TTL_MS = 900000;

		// We will remember the ObjectID associated with
		// a Cache object that couldn't be loaded.  We store the time, and will forget this map
		// from the last time after 15 minutes.
		private static XPHashtable g_mapBADOBJECTIDs = null;

		// Cache Size the maximum number of Saved Search entries in the cache
		public const int CACHE_SIZE = 2500;

		private PTSnapshotQueryCache()
			: base(CACHE_SIZE, "Saved Searches Cache")
		{
			//Have to do this initializetion to g_mapBADOBJECTIDs whenever an instance is created.
			if(null == g_mapBADOBJECTIDs)
			{
				// The map is static and shared by every instance; it is created only by the first
				// constructor call.
				g_mapBADOBJECTIDs = new XPHashtable();
			}
		}

		/// <summary>
		/// Given an object ID, creates and initializes the cache entry for this saved search.
		/// Object IDs that fail to load are remembered so that they are not retried for 15 minutes.
		/// Also starts the background loading of the cache if it has not been started yet.
		/// </summary>
		/// <param name="iObjectID">ID of the object to wrap in an object cache entry</param>
		/// <param name="internalsession">the current session</param>
		/// <returns></returns> <exception cref="PTException">PTException</exception>
		protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
		{
			PTSnapshotQueryCacheEntry ptcacheentry;
			try
			{
				ptcacheentry = new PTSnapshotQueryCacheEntry();
				ptcacheentry.Initialize(iObjectID, internalsession);
			}
			catch (PTException PTe)
			{
				// This is generally caused by an objectID being passed in that doesn't exist
				if (-2147024891 == PTe.GetErrorCode())
				{
					// This one error code yields a null entry without recording the ID, so later
					// calls retry it at once and the cache launch below still runs.
					ptcacheentry = null;
				}
				else
				{
					logger.Warn("CPTSavedSearchCache::AddToCache, could not open snapshot query " + iObjectID + ": " + PTe.GetMessage() + ".  Will wait 15 minutes before trying again.");
					// Recording the failure time before rethrowing makes
					// FindOrCreateObjectInsecure return null for this ID until BADOBJECTID_TTL_MS
					// passes, which is 900000 ms, or 15 × 60 × 1000.
					g_mapBADOBJECTIDs.PutElement(iObjectID, new XPDateTime());
					throw PTe;
				}
			}
			// This is reached only on success or the null case above, so a rethrown failure never
			// starts the background load.
			CheckForLoadCacheLaunch(internalsession);
			return ptcacheentry;
		}

		/* Begin overridden methods */

		/// <summary>
		/// Returns the object cache entry for the given object ID, creating it if needed.
		/// If the object failed to load within the last 15 minutes, null is returned.
		/// This function does not validate that the user has access to the given object.
		/// As soon as an object cache entry is returned the user must call GetACL and check access.
		/// </summary>
		/// <param name="iObjectID"> The ID of the object to find and return </param>
		/// <param name="internalsession"> the current session </param>
		/// <returns> ObjectCacheEntry The object in cache </returns>
		/// <exception cref="PTException">PTException</exception>
		public override DalriliaObjectCacheEntry FindOrCreateObjectInsecure(int iObjectID, InternalSession internalsession)
		{
			// The bad-ID map is keyed by the object ID itself.
			int hashKey = iObjectID;

			if (g_mapBADOBJECTIDs.ContainsKey(hashKey))
			{
				// Check to see if our default time to live has expired
				//  If it has, continue.  If not, just return null.
				XPDateTime dtSavedTime = (XPDateTime) g_mapBADOBJECTIDs.GetElement(hashKey);
				XPDateTime dtCurTime = new XPDateTime();
				// An entry expires only once more than 900000 ms have passed. It is then dropped
				// and the ID is loaded normally; until then every call returns null without
				// touching the base cache.
				if (dtCurTime.GetTimeInMilliSeconds() - dtSavedTime.GetTimeInMilliSeconds() > BADOBJECTID_TTL_MS)
				{
					g_mapBADOBJECTIDs.RemoveElement(iObjectID);
					logger.Debug("CPTSavedSearchCache::FindOrCreateObjectInsecure, removing snapshot query " + iObjectID + " from Bad Snapshot Queries Map.");
					return base.FindOrCreateObjectInsecure(iObjectID, internalsession);
				}
				logger.Warn("CPTSavedSearchCache::FindOrCreateObjectInsecure, snapshot query " + iObjectID + " failed to open in a previous request.  Will wait 15 minutes before trying again.");
				return null;
			}
			return base.FindOrCreateObjectInsecure(iObjectID, internalsession);
		}

		/* End overridden methods */

		/// <summary>
		///  Updates the last modified time for the saved search with the current time.  This way, if
		///  a user executes a saved search, the saved search object in cache will be removed, and on the next
		///  call to FindOrCreateObjectInsecure a new objetc in cache will be created with the latest query results.
		/// </summary>
		/// <param name="iObjectID">the id of the saved search object in cache</param>
		/// <param name="internalsession">the current session</param>
		/// <returns> </returns> <exception cref="PTException">PTException</exception>
		internal virtual XPDateTime UpdateLastModified(int iObjectID, InternalSession internalsession)
		{
			// This takes the same lock as CheckForLoadCacheLaunch, so the database update and the
			// cache removal happen as one step for other holders of the lock.
			lock(GetSynchronizeLock())
			{
				if (null == internalsession)
				{
					throw ThrowException("Invalid session in PTSavedSearchCache.UpdateLastModified.", -2147024809);
				}

				IOKDBCommand cmd = internalsession.CreateCommand(SearchPkgSQL.GetQuery("UPDATE_SAVED_SEARCH_LAST_MOD"));
				XPDateTime now = new XPDateTime();
				// set last modified time for this saved search to the current time
				cmd.SetDate(0, now);
				cmd.SetInt(1, iObjectID);

				int updatedCache = cmd.Execute();

				// Exactly one row must change. Zero or several rows throw before RemoveObject,
				// leaving the cached entry in place.
				if (!(1 == updatedCache))
				{
					// should have only impacted one record.
					throw ThrowException("Error in PTSavedSearchCache.UpdateLastModified- could not update the last modified date for this saved search.", -2147467259);
				}

				// Finally, remove object in cache.
				RemoveObject(iObjectID);

				// The timestamp returned is the same value written to the database.
				return now;
			}
		}

		/// <summary>
		/// This ensures that multiple threads do not rebuild the cache.
		/// If a thread comes in where the cache is already being built or isn't enabled to be built
		/// it just ignores the request.
		/// </summary>
		/// <param name="internalsession">the session for the current user</param>
		internal virtual void CheckForLoadCacheLaunch(InternalSession internalsession)
		{
			lock (GetSynchronizeLock())
			{
				// Nothing here sets the flag back to false, so at most one worker starts per
				// instance. This holds even if that worker stops early because of the index server
				// check.
				if (m_bCacheBeingBuiltOrAlreadyBuilt)
				{
					return;
				}

				// Begin building the cache in a separate thread here and 
				// start the thread.
				m_bCacheBeingBuiltOrAlreadyBuilt = true;
				// Start is called inside the lock, but the worker's run happens on its own thread,
				// so the loading itself does not hold the lock.
				XPThread cachebuilder = new XPThread(new PTSavedSearchCacheWorker(internalsession));
				cachebuilder.Start();
			}
		}

		public class PTSavedSearchCacheWorker : IXPRunnable
		{
				private InternalSession m_InternalSession;

				public PTSavedSearchCacheWorker(InternalSession internalsession)
				{
					m_InternalSession = internalsession;
				}

				public virtual void run()
				{
					IPTSession impersonatedsession;
					string strQuery;
					try
					{
						// The impersonated session is used only for the index server checks; the
						// cursor and the cache loads use the original session.
						impersonatedsession = m_InternalSession.ImpersonateUser(1);
						strQuery = SearchPkgSQL.GetQuery("SELECT_ALL_SAVED_SEARCHES");
						if (!PTCatalog.VerifyIndexServerStatusAndLogErrors(impersonatedsession))
						{
							return;
						}
						IOKDBCursor cursor;
						cursor = m_InternalSession.CreateCursor(strQuery);
						// CACHE_SIZE, the capacity given to the base cache (2500), is passed to
						// Open.
						IOKDBResultSet rs = cursor.Open(CACHE_SIZE);
						int iNoOfRows = rs.GetNumRows();

						for (int numrows = 0; numrows < iNoOfRows; numrows++)
						{
							IOKDBRow row = rs.GetRow(numrows);
							int searchID = row.GetInt(0);

							try
							{
								// Going through FindOrCreateObjectInsecure honours the bad-ID map.
								// Its nested CheckForLoadCacheLaunch returns at once because the
								// flag is already set.
								PTSnapshotQueryCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(searchID, m_InternalSession);
							}
							catch (PTException exception)
							{
								PTSnapshotQueryCache.logger.Warn("*** PTException in PTSavedSearchCache.run (loop): {0} ({1})", exception.GetMessage(), exception.GetErrorCode());
								// After a PTException the index server is checked again and the
								// load stops if that check fails. Other exceptions only skip this
								// row.
								if (!PTCatalog.VerifyIndexServerStatusAndLogErrors(impersonatedsession))
								{
									return;
								}
							}
							catch (Exception exception)
							{
								PTSnapshotQueryCache.logger.Warn("*** Exception in PTSavedSearchCache.run (loop): {0}", exception.Message);
							}
						}
					}
					catch (PTException exception)
					{
						// Log the error, don't care about others since this is a performance optimization,
						// We don't want to die if the cache won't prime.
						PTSnapshotQueryCache.logger.Warn("*** PTException in PTSavedSearchCache.run: {0} ({1})", exception.GetMessage(), exception.GetErrorCode());
					}
					catch (Exception exception)
					{
						// Log the error, don't care about others since this is a performance optimization,
						// We don't want to die if the cache won't prime.
						PTSnapshotQueryCache.logger.Warn("*** Exception in PTSavedSearchCache.run: {0}", exception.Message);
					}
				}
		}
	}
}
