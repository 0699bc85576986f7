/*
 * Replicates local cache changes to the whole group. Changed keys are queued, and a background
 * ReplicationManagerRunnable repeatedly takes up to m_maxMessagesToSend distinct keys, broadcasts
 * one versioned UpdateCacheMessage per key and sleeps. Each message carries the key's value at
 * send time and a version raised for that send, and receivers apply it only when it is newer than
 * what they hold. The thread is built in the constructor but runs only after
 * StartReplicationThread is called.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.sharedcache;
using com.dalrilia.openkernel.sharedcache.messages;
using com.dalrilia.openkernel.sharedcache.serialization;
using com.dalrilia.openkernel.sharedcache.transport;
using com.dalrilia.openkernel.impl.sharedcache.util;
using com.dalrilia.openkernel.impl.sharedcache.messages;

namespace com.dalrilia.openkernel.impl.sharedcache.replication
{
    /// <summary>
    /// Handles replicating messages across the cache group nodes
    /// </summary>
    public class ReplicationManager : BaseUpdateManager, IReplicationManager, IOKMessageHandler
    {
        public const String MESSAGE_TYPE = "ReplicationManagerMessage";
        public const int DEFAULT_MAX_MESSAGES_TO_SEND = 10;
        public const int DEFAULT_SLEEP_DELAY_MS = 500;

        /// <summary>
        /// Holds only keys, not values, so several changes to one key before a batch collapse into
        /// one message that carries the latest value.
        /// </summary>
        private IXPQueue m_replicationQueue;

        private XPThread m_replicationThread;

        private int m_maxMessagesToSend;
        /// <summary>
        /// Time of the last version cleanup; it is set at construction, so the first cleanup waits
        /// at least the 2000 ms interval.
        /// </summary>
        private long m_lastVersionCleanupTimeMS;

        public ReplicationManager(String uniqueCacheID, String groupName, IInternalCache cache, CacheVersionTable versionTable, IOKSharedCachingService factory, int maxMessagesToSend, int sleepDelayMS)
            : base(uniqueCacheID, groupName, cache, versionTable, factory)
        {
            m_replicationQueue = new XPQueue();
            m_maxMessagesToSend = maxMessagesToSend;
            m_lastVersionCleanupTimeMS = XPSystem.GetCurrentTimeMilliSec();


            m_replicationThread = new XPThread(new ReplicationManagerRunnable(this, sleepDelayMS));
            m_replicationThread.SetName(uniqueCacheID + " ReplicationThread");
            m_replicationThread.SetBackground(true);
        }


        public virtual void StartReplicationThread()
        {
            m_replicationThread.Start();
        }

        /// <summary>
        /// The same key may be queued more than once; GetMessageKeysForSend removes the repeats
        /// within a batch.
        /// </summary>
        public virtual void QueueMessage(Object key)
        {
            m_replicationQueue.Enqueue(key);
        }

        public virtual Object DequeueMessage()
        {
            return m_replicationQueue.Dequeue();
        }

        /// <summary>
        /// Builds a broadcast message with no receiver and with incrementVersion true, so every
        /// send raises the key's version before reading it.
        /// </summary>
        public virtual UpdateCacheMessage CreateMessageForSend(Object key)
        {
            return CreateMessageForSend(this.m_uniqueCacheID, null, null, key, true);
        }        

        /// <summary>
        /// Treats every message on this channel as an UpdateCacheMessage and, after the sender and
        /// recipient filters, applies it through UpdateCacheIfNew, which throws for an entry
        /// without a version.
        /// </summary>
        public override void OnMessageReceived(String sourceAddress, String destinationAddress, byte[] messageBytes)
        {
            String sourceNode = GetSourceNodeFromAddress(sourceAddress);

            CacheMessage msg = (CacheMessage)m_serializer.Deserialize(messageBytes);


            /** start debug logging **/
            String debugMsg = "{0} received update cache message from {1}@{2} (key='{3}', value='{4}').";
            if (!(IsSenderOfMessage(sourceNode, msg) || !IsRecipientOfMessage(msg)))
            {
                UpdateCacheMessage updateCacheMessage = (UpdateCacheMessage)msg;
                Object[] debugArgs = new Object[] { GetLogCacheIdentifier(), msg.GetSenderName(), sourceNode, XPConvert.ToString(updateCacheMessage.GetKey()), XPConvert.ToString(updateCacheMessage.GetValue()) };
                String message = XPFormat.Format(debugMsg, debugArgs);
                m_logger.Debug(message);

                /** end debug logging **/


                UpdateCacheIfNew(updateCacheMessage.GetKey(), updateCacheMessage.GetValue(), updateCacheMessage.GetVersion());
            }
        }

        /// <summary>
        /// Sends one multicast per key in the batch; an empty table sends and logs nothing, and an
        /// entry whose value reads as null is logged as a removal.
        /// </summary>
        public virtual void SendAllMessages(XPHashtable messageKeys)
        {
            //Loop through all the message keys and send them to the group.
            bool hasMessagesInside = !messageKeys.IsEmpty();
            if (hasMessagesInside)
            {
                IXPEnumerator keyIterator = messageKeys.GetKeys();

                m_logger.Debug(GetLogCacheIdentifier() + " contains " + messageKeys.GetSize() + " cache entries to send.");

                while (keyIterator.MoveNext())
                {
                    Object key = keyIterator.GetCurrent();

                    UpdateCacheMessage updateMessage = CreateMessageForSend(key);
                    byte[] updateCacheMsgBytes = this.m_serializer.Serialize(updateMessage);
                    this.m_transport.Send(this.m_groupName, MESSAGE_TYPE, updateCacheMsgBytes);

                    /** start debug logging **/
                    String debugMsg = null;
                    if (updateMessage.GetValue() == null)
                    {
                        debugMsg = "{0} replicates the removal of cache item to group (key='{1}', value='{2}').";
                    }
                    else
                    {
                        debugMsg = "{0} replicates the addition of cache item to group (key='{1}', value='{2}').";
                    }

                    Object[] debugArgs = new Object[] { GetLogCacheIdentifier(), XPConvert.ToString(updateMessage.GetKey()), XPConvert.ToString(updateMessage.GetValue()) };
                    String message = XPFormat.Format(debugMsg, debugArgs);
                    m_logger.Debug(message);

                    /** end debug logging **/
                }
            }
        }

        /// <summary>
        /// Dequeues up to m_maxMessagesToSend entries into a table of distinct keys and stops early
        /// when the queue returns null; with a limit of 10 and a queue of A, B, A, C, the batch is
        /// {A, B, C} after four dequeues.
        /// </summary>
        public virtual XPHashtable GetMessageKeysForSend()
        {
            XPHashtable messageKeys = new XPHashtable();
            for (int i = 0; i < m_maxMessagesToSend; ++i)
            {
                Object key = DequeueMessage();
                if (key != null)
                {
                    if (!messageKeys.ContainsKey(key))
                    {
                        messageKeys.PutElement(key, true);
                    }
                }
                else
                {
                    break;
                }
            }
            return messageKeys;
        }
        
        /// <summary>
        /// Locks this instance and clears deleted version records at most once per 2000 ms: after a
        /// cleanup at 10000 ms, a call at 11500 ms does nothing, while one at 12100 ms runs and
        /// moves the mark to that time.
        /// </summary>
        public virtual void CleanupDeletedVersionInfo()
        {
            lock (this)
            {
                long timeDiffMcs = XPSystem.GetCurrentTimeMilliSec() - m_lastVersionCleanupTimeMS;
                if (2000 < timeDiffMcs)
                {
                    m_lastVersionCleanupTimeMS = XPSystem.GetCurrentTimeMilliSec();
                    m_versionTable.ClearDeletedVersions();
                }
            }
        }
    }
}
