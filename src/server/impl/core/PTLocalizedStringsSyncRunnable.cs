using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Background worker that refreshes the cached translated strings. run() blocks in
	/// SleepUntilSync until SyncCacheIfNeeded hands it a cache and session to refresh.
	/// </summary>
	public class PTLocalizedStringsSyncRunnable:IXPRunnable 
	{
	    private static readonly OpenLogger logger = OpenLogService.GetLogger( PortalLogComponents.Core, typeof( PTLocalizedStringsSyncRunnable ) );

		private const bool SYNC_LOCK_LOCKED = true;
		private const bool SYNC_LOCK_UNLOCKED = false;
		private const int PTLS_DEFAULT_SYNC_INTERVAL_SECS = 300; //we should never sync more than once every five minutes

		private PTLocalizedStrings m_localizedStrings;
		private InternalSession m_internalSession;
		private int m_syncIntervalSeconds;
		private long m_lastSyncMilliSeconds;
		private bool m_runSync = false;
		private bool m_syncState = SYNC_LOCK_UNLOCKED;
		private object m_syncStateLock = new Object();
	   
		
		public PTLocalizedStringsSyncRunnable()
		{
			m_syncIntervalSeconds = PTLS_DEFAULT_SYNC_INTERVAL_SECS;
		}
		public virtual bool Sync(PTLocalizedStrings localizedStrings, InternalSession internalSession, bool forceSync)
		{
			// Holding the cache update lock keeps a forced sync and the background sync from
			// reading the database into the cache at the same time.
			lock (localizedStrings.GetCacheUpdateLock())
			{
				if (!forceSync && !RequireSync())
				{
					return true;
				}

				bool bSync = false; //ignored by caller
				try
				{
					IOKDBCursor cursor = internalSession.CreateCursor(CorePkgSQL.GetQuery("SELECT_LOCALIZATIONS_RECENT_INCL_DELETED"));
					// Only rows changed since the newest change already cached are read, deleted
					// ones included, so each pass is incremental.
					cursor.SetDate(0,localizedStrings.GetMostRecentDBChange());
					IOKDBResultSet resultSet =  cursor.Open(- 1);
					bSync = localizedStrings.InsertFromCursor(resultSet);
				}
				catch(XPException xpe)
				{
					logger.Warn(xpe,"ERROR in LocalizedStrings::Sync while moving data from DB to cache" );
					bSync = false;

				}

				// The sync time is stamped even when the read failed, so a failing database is
				// retried at most once per interval rather than on every request.
				SetSyncTime();
				return bSync;
			}
		}
		private void SleepUntilSync()
		{
			//we wait until a sync is requested, then update the cache.
			System.Threading.Monitor.Enter(this);
			try
			{
				// Each wake-up runs one sync and then clears m_runSync, so the loop keeps waiting
				// for the next request instead of exiting.
				while (true)
				{
					try
					{
						while (! m_runSync)
						{
							System.Threading.Monitor.Wait(this);
						}
						try
						{
							Sync(m_localizedStrings, m_internalSession,false);
						}
						catch(System.Exception f)
						{
							logger.Error("Error in PTLocalizedStringsSyncRunnable::Sync, call to Sync failed catastrophically!");
						}
						// The sync lock must be released after every attempt, even a failed one.
						// Otherwise AcquireSyncLock keeps returning false and no further sync is
						// ever requested.
						m_runSync = false;
						try
						{
							ReleaseSyncLock();
						}
						catch(Exception e)
						{
							logger.Error("Error in PTLocalizedStringsSyncRunnable::Sync, unable to release lock");
						}
					}
					catch(Exception ex)
					{
						logger.Debug("Error in PTLocalizedStringsSyncRunnable::Sync: " + ex.Message);
					}
				}
			}
			finally 
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		private void NotifySyncStart(PTLocalizedStrings localizedStrings, InternalSession internalSession)
		{
			lock (this)
			{
				// The cache and session are handed to the worker thread while holding the same
				// monitor it waits on, so it sees both before it wakes.
				m_localizedStrings = localizedStrings;
				m_internalSession = internalSession;
				m_runSync = true;
				System.Threading.Monitor.PulseAll(this);
			}
		}
		public virtual bool SyncCacheIfNeeded(PTLocalizedStrings localizedStrings, InternalSession internalSession)
		{
			//we won't sync if there was nothing new in the DB.  In order to check
			//if the DB has something new, we need to have an InternalSession and
			//a overloaded in memory localizedStrings cache.

			//the sync, should be run off line
			
			if (null == localizedStrings || null == internalSession)
			{
				logger.Error("Error in PTLocalizedStringsSyncRunnable::SyncCacheIfNeeded. Localized strings or internal session had null values.");
				return false;
			}
			// This cheap time check comes first so most calls return without touching either lock.
			if (!RequireSync())
			{
				return true;
			}
			if(!AcquireSyncLock())
			{
				return false;
			}
			
			//we check again to make sure a sync wasn't 'just' synced. This makes sure
			//we don't have alot of this method working concurrently
			if(!RequireSync())
			{
				ReleaseSyncLock();
				return true;
			}

			NotifySyncStart(localizedStrings, internalSession);
			// True means the sync was queued or not needed, not that it finished. False means a
			// null argument or a sync already in progress.
			return true;
		}
		public virtual void SetSyncTime()
		{
			m_lastSyncMilliSeconds = XPSystem.GetCurrentTimeMilliSec();
		}
		private bool RequireSync()
		{
			// With the default of 300 seconds, a sync is due once 300000 ms have passed. While
			// m_lastSyncMilliSeconds is still 0, the first call always syncs.
			return (XPSystem.GetCurrentTimeMilliSec() - m_lastSyncMilliSeconds) >= (1000*m_syncIntervalSeconds);

		}
		private bool AcquireSyncLock()
		{
			// This flag, not a monitor, marks that a sync is pending. It is taken on the caller's
			// thread and released on the worker thread.
			lock (m_syncStateLock)
			{
				if (m_syncState != SYNC_LOCK_LOCKED)
				{
					m_syncState = SYNC_LOCK_LOCKED;
					return true;
				}
				return false;
			}
		}
		private void ReleaseSyncLock()
		{
			lock (m_syncStateLock)
			{
				if (m_syncState != SYNC_LOCK_LOCKED)
				{
					logger.Debug("Error in PTLocalizedStrings::ReleaseSyncLock, attempting to unlock a lock that is not currently locked.");
				}
				m_syncState = SYNC_LOCK_UNLOCKED;
			}
		}
		public virtual void run()
		{
			SleepUntilSync();
		}
	}
} //namespace
