/*
 * Holds the logic shared by the cache's message handlers: the cache, version table, serializer,
 * transport and logger, the sender and recipient filters, and the code that applies and builds
 * entry updates. Received entries pass through UpdateCacheIfNew or UpdateCache, which keep the
 * version table in step with the cache. Outgoing entries are built by CreateMessageForSend, which
 * reads the value under the cache lock and attaches the key's current version. m_cache doubles as
 * the lock object that subclasses take around cache reads and writes.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.sharedcache;
using com.dalrilia.openkernel.sharedcache.serialization;
using com.dalrilia.openkernel.sharedcache.transport;
using com.dalrilia.openkernel.sharedcache.messages;
using com.dalrilia.openkernel.impl.sharedcache.util;

namespace com.dalrilia.openkernel.impl.sharedcache.messages
{
    public abstract class BaseUpdateManager : IOKMessageHandler
    {
        protected IInternalCache m_cache;
        protected CacheVersionTable m_versionTable;
        protected IOKSharedCachingService m_factory;
        protected IOKSerializer m_serializer;
        protected IOKMessageTransport m_transport;
        protected IOKLogger m_logger;
        protected String m_uniqueCacheID;
        protected String m_groupName;
        protected String m_localHostIP;
        /// <summary>
        /// Prefix of every log line, formed as the cache ID, an at sign and the local host IP, e.g.
        /// "cacheA@" followed by that IP.
        /// </summary>
        protected String m_logCacheIdentifier;

        public BaseUpdateManager(String uniqueCacheID, String groupName, IInternalCache cache, CacheVersionTable versionTable, IOKSharedCachingService factory)
        {
            this.m_cache = cache;
            this.m_versionTable = versionTable;
            this.m_factory = factory;
            this.m_serializer = this.m_factory.GetSerializer();
            this.m_transport = this.m_factory.GetMessageTransport();
            this.m_uniqueCacheID = uniqueCacheID;
            this.m_groupName = groupName;
            this.m_localHostIP = SharedCacheUtils.GetLocalHostIP();
            this.m_logCacheIdentifier = this.m_uniqueCacheID + "@" + this.m_localHostIP;

            // An invalid logger name is caught, so construction still completes when the lookup
            // fails.
            try
            {
                IOKLogService logService = this.m_factory.GetLogService();
                IOKLogComponent logComp = logService.GetComponent("OpenKernel.SharedCache");
                this.m_logger = logService.GetLogger(logComp, this.GetType());
            }
            catch (OKLogInvalidNameException)
            {
            }
        }

        public abstract void OnMessageReceived(String sourceName, String destinationName, byte[] messageBytes);

        /// <summary>
        /// Applies a received entry only when it is newer: if both the stored and the new version
        /// are int, the write happens only when the stored one is lower, e.g. stored 4 with new 5
        /// updates, while a new 4 or 3 is ignored. With no stored version, or with a version that
        /// is not an int, the entry is always written. A null new version throws XPException.
        /// </summary>
        protected virtual void UpdateCacheIfNew(Object key, Object cacheValue, Object newVersion)
        {
            Object currentVersion;
            if (newVersion != null)
            {
                currentVersion = this.m_versionTable.GetVersion(key);
                if ((currentVersion != null && currentVersion is int) && newVersion is int)
                {
                    if (XPConvert.ToInteger(currentVersion) < XPConvert.ToInteger(newVersion))
                    {
                        this.UpdateCache(key, cacheValue, newVersion);
                    }
                }
                else
                {
                    this.UpdateCache(key, cacheValue, newVersion);
                }
            }
            else
            {
                throw new XPException("Unable to update cache due to invalid null version.");
            }
        }

        /// <summary>
        /// Records the version first, then under the cache lock treats a null value as a removal,
        /// dropping both the entry and its version, and otherwise stores the value.
        /// </summary>
        protected virtual void UpdateCache(Object key, Object cacheValue, Object version)
        {
            this.m_versionTable.SetVersion(key, version);

            lock (this.m_cache)
            {
                if (cacheValue == null)
                {
                    this.m_cache.RemoveElement(key);
                    this.m_versionTable.DeleteVersion(key);
                }
                else
                {
                    this.m_cache.PutElement(key, cacheValue);
                }
            }
        }

        /// <summary>
        /// Reads the value under the cache lock, optionally increments the key's version, deletes
        /// the version when the key is absent, and packs the key, the value and the resulting
        /// version into a message; a null value therefore tells the receiver to remove the key.
        /// </summary>
        public virtual UpdateCacheMessage CreateMessageForSend(String senderName, String receiverNode, String receiverName, Object key, bool incrementVersion)
        {
            Object value;
            lock (this.m_cache)
            {
                value = this.m_cache.GetElement(key);
            }

            if (incrementVersion)
            {
                this.m_versionTable.IncrementVersion(key);
            }

            if (value == null)
            {
                this.m_versionTable.DeleteVersion(key);
            }

            Object version = this.m_versionTable.GetVersion(key);

            return (new UpdateCacheMessage(senderName, receiverNode, receiverName, key, value, version));
        }

        /// <summary>
        /// Only the sender name is compared with this cache's ID; sourceNode plays no part.
        /// </summary>
        protected virtual bool IsSenderOfMessage(String sourceNode, CacheMessage msg)
        {
            return (this.m_uniqueCacheID.Equals(msg.GetSenderName()));
        }

        /// <summary>
        /// Cuts the address at the first colon, e.g. "hostA:7000" gives "hostA"; an address without
        /// a colon is returned whole.
        /// </summary>
        protected virtual String GetSourceNodeFromAddress(String sourceAddress)
        {
            String sourceNode = null;

            int sourceSeperatorPosition = sourceAddress.IndexOf(':');

            if (sourceSeperatorPosition != -1)
                sourceNode = sourceAddress.Substring(0, (sourceSeperatorPosition) - (0));
            else
                sourceNode = sourceAddress;

            return sourceNode;
        }

        /// <summary>
        /// A message with neither a receiver node nor a receiver name is a broadcast and is
        /// accepted; otherwise only the receiver name is compared with this cache's ID, and the
        /// node is not checked.
        /// </summary>
        protected virtual bool IsRecipientOfMessage(CacheMessage msg)
        {
            String msgRecieverNode = msg.GetReceiverNode();
            String msgRecieverName = msg.GetReceiverName();
            //Conditions when the reciever node and name are not specified then all the members should take a look at the message.
            if (((Object)msgRecieverNode == null) && ((Object)msgRecieverName == null))
            {
                return true;
            }
            else
            {
                return (this.m_uniqueCacheID.Equals(msgRecieverName));
            }
        }

        protected virtual String GetLogCacheIdentifier()
        {
            return this.m_logCacheIdentifier;
        }
    }
}
