/*
 * Wraps an in-process key/value store and keeps it in step with the other members of a named
 * transport group. The constructor joins the group, builds a load manager and a replication
 * manager over the same store and version table, and registers both as message handlers. It then
 * asks the group members for their data. Reads and writes lock on the store, and writes and
 * removals queue the key with the replication manager after the lock is released unless the caller
 * turns that off. Most public methods rethrow failures wrapped by XPException.GetInstance.
 */
using System;
using com.dalrilia.openkernel.sharedcache;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache.transport;
using com.dalrilia.openkernel.impl.sharedcache.replication;
using com.dalrilia.openkernel.sharedcache.messages;
using com.dalrilia.openkernel.impl.sharedcache.load;

namespace com.dalrilia.openkernel.impl.sharedcache
{	
	///<summary>
	/// Provides a Shared-Memory implementation of OpenKernel Cache.
	///</summary>
	public class SharedCache : IOKSharedCache
	{
		///<summary>
		/// Component Constant
		///</summary>
		public const String LOG_COMPONENT = "OpenKernel.SharedCache";

		///<summary>
		/// CacheVersion Constant
		///</summary>
		public const int VERSION_INVALID = -1;

		/// <summary>
		/// Local store, which is also the lock object for every access in this class.
		/// </summary>
		private IInternalCache m_cache = null;
		/// <summary>
		/// Shared with the load and replication managers; Clear empties it along with the store.
		/// </summary>
		private CacheVersionTable m_versionTable = null;
		private ReplicationManager m_replicationManager;
		private IOKMessageTransport m_transport = null;
		private String m_groupName;
		/// <summary>
		/// The group name followed by a random hex string in parentheses, handed to both managers.
		/// </summary>
		private String m_uniqueCacheID;
		private IOKSharedCachingService m_factory;

		private IOKLogger m_logger;

		///<summary>
		/// Default Constructor for new Cache. Loads Data from group
		///</summary>
		public SharedCache(String groupName, IOKSharedCachingService factory)
		{
			// Store and version table are created first, because both managers built below receive
			// these same instances.
			m_cache = new InternalCache();
			m_versionTable = new CacheVersionTable();

			XPRandom r = new XPRandom();
			m_uniqueCacheID = groupName + " (" + r.NextHex() + ")";
			
			//Fetch dependant services
			m_factory = factory;
			IOKLogService logService = m_factory.GetLogService();
			m_logger = logService.GetLogger(logService.GetComponent(LOG_COMPONENT), GetType());
			m_transport = m_factory.GetMessageTransport();
			
			//Join Group
			m_groupName = groupName;
			// The group is joined before any handler is registered and before the load request is
			// sent.
			m_transport.JoinGroup(m_groupName);

			//Start Load Manager, which loads from the Group
			LoadManager lManager = new LoadManager(m_uniqueCacheID, groupName, m_cache, m_versionTable, factory);

			//Start Replication Manager to send out change Messages, as well as receive them
			m_replicationManager = new ReplicationManager(m_uniqueCacheID, groupName, m_cache, m_versionTable, factory, 10, 500);
			
			m_replicationManager.StartReplicationThread();
			// Handlers are registered by message type name under this group. The load request is
			// sent last, after both handlers are in place.
			m_transport.RegisterHandler(groupName, "ReplicationManagerMessage", m_replicationManager);
			m_transport.RegisterHandler(groupName, "LoadManagerMessage", lManager);
			
			//kick off the load.
			lManager.RequestDataFromMembers();
		}

		public virtual bool IsEmpty()
		{
			try
			{
				lock(m_cache)
				{
					return m_cache.IsEmpty();	
				}
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual bool ContainsKey(Object key)
		{
			try
			{
				lock(m_cache)
				{
					return m_cache.ContainsKey(key);
				}
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual bool ContainsValue(Object cacheValue)
		{
			try
			{
				lock(m_cache)
				{
					return m_cache.ContainsValue(cacheValue);
				}
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual Object GetElement(Object key)
		{
			try
			{
				lock(m_cache)
				{
					return m_cache.GetElement(key);
				}
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual void PutElement(Object key, Object cacheValue)
		{
			try
			{
				PutElement(key, cacheValue, true);
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		/// <summary>
		/// A null value means removal, so PutElement(k, null, true) becomes RemoveElement(k, true)
		/// and the key is still replicated.
		/// </summary>
		public virtual void PutElement(Object key, Object cacheValue, bool replicateChange)
		{
			if (cacheValue == null)
			{
				RemoveElement(key, replicateChange);
			}
			else
			{
				lock(m_cache)
				{
					m_cache.PutElement(key, cacheValue);
				}
				// Only the key is queued, not the value, and queuing happens outside the store
				// lock.
				if(replicateChange)
				{
					//Queue a replicate change messages to our group
					m_replicationManager.QueueMessage(key);
				}
			}
		}

		public virtual void RemoveElement(Object key)
		{
			try
			{
				RemoveElement(key, true);
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		/// <summary>
		/// With replicateChange false, the store changes but nothing is queued for the group.
		/// </summary>
		public virtual void RemoveElement(Object key, bool replicateChange)
		{
			lock(m_cache)
			{
				m_cache.RemoveElement(key);
			}
			if(replicateChange)
			{
				//Queue a replicate change messages to our group
				m_replicationManager.QueueMessage(key);
			}
		}


		public virtual int GetSize()
		{
			try
			{
				lock(m_cache)
				{
					return m_cache.GetSize();
				}
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual void Clear()
		{
			try
			{
				lock(m_cache)
				{
					m_cache.Clear();
				}
				// The version table is cleared outside the store lock. Clear queues nothing for
				// replication.
				m_versionTable.Clear();
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual IXPEnumerator GetKeys()
		{
			try
			{
				lock(m_cache)
				{
					// The lock is released once the method returns, so the caller iterates the
					// enumerator without it.
					return m_cache.GetKeys();
				}
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual IXPEnumerator GetElements()
		{
			try
			{
				lock(m_cache)
				{
					return m_cache.GetElements();
				}
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual IOKSharedCacheNode CreateNode()
		{
			try
			{
				// Returns a new bag that is not in the cache until it is passed to PutElement.
				return new com.dalrilia.openkernel.impl.sharedcache.SCPropertyBag();
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual void LeaveGroup()
		{
			try
			{
				// Leaves only the transport group; the store, version table and replication thread
				// are left as they are.
				m_transport.LeaveGroup(m_groupName);
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}
    }
}
