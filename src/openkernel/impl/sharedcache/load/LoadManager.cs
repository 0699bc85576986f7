/*
 * Fills a newly started cache from its group through a four-step handshake carried in
 * LoadDataMessage statuses, then receives the entries as UpdateCacheMessage objects. The new cache
 * multicasts a request with RequestDataFromMembers. Each member that holds entries and is not
 * itself receiving answers with an acknowledgement. The requester accepts an acknowledgement only
 * while it is neither sending nor receiving, marks itself receiving and confirms that sender. The
 * confirmed member starts a background LoadManagerRunnable that sends every entry and then a
 * completion status, which clears the requester's flag; both flags are shared with that thread and
 * touched only under m_dataLock.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache;
using com.dalrilia.openkernel.sharedcache.serialization;
using com.dalrilia.openkernel.sharedcache.transport;
using com.dalrilia.openkernel.impl.sharedcache.util;
using com.dalrilia.openkernel.sharedcache.messages;
using com.dalrilia.openkernel.impl.sharedcache.messages;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.impl.sharedcache.load
{
    /// <summary>
    /// Handles loading data into a newly started cache
    /// </summary>
    public class LoadManager : BaseUpdateManager, IOKMessageHandler
    {
        /// <summary>
        /// Message type name passed to the transport on every send from this class, both for the
        /// multicast request and for the directed sends.
        /// </summary>
        public const String MESSAGE_TYPE = "LoadManagerMessage";
        private const int DATA_TIMEOUT_MS = 30000;

        /// <summary>
        /// Guards m_sendingData and m_receivingData; the request case takes it before locking
        /// m_cache, so code that needs both locks should take them in that order.
        /// </summary>
        private Object m_dataLock;
        /// <summary>
        /// True while a LoadManagerRunnable is streaming entries to a confirmed requester; in this
        /// state the member will not accept an acknowledgement for a load of its own.
        /// </summary>
        private bool m_sendingData;
        /// <summary>
        /// True from the moment this cache confirms a sender until the completion status arrives;
        /// while it is set the cache also refuses other caches' requests, so a partly filled cache
        /// never offers its data.
        /// </summary>
        private bool m_receivingData;
        private long m_lastMessageTime;
        private long m_timeOutMS;

        public LoadManager(String uniqueCacheID, String groupName, IInternalCache cache, CacheVersionTable versionTable, IOKSharedCachingService factory)
            : base(uniqueCacheID, groupName, cache, versionTable, factory)
        {
            m_dataLock = new Object();
            m_sendingData = false;
            m_receivingData = false;
            m_lastMessageTime = 0;
            m_timeOutMS = DATA_TIMEOUT_MS;
        }

        /// <summary>
        /// Takes the sender's node from the transport address, deserializes the message and
        /// dispatches on its type: load-protocol statuses drive the handshake, and update messages
        /// carry the transferred entries.
        /// </summary>
        public override void OnMessageReceived(String sourceAddress, String destinationAddress, byte[] messageBytes)
        {
            String sourceNode = GetSourceNodeFromAddress(sourceAddress);

            CacheMessage msg = (CacheMessage)m_serializer.Deserialize(messageBytes);
            // Passes only messages that another cache sent and that are either broadcast or
            // addressed to this cache by name; this cache's own multicast request, if delivered
            // back to it, is dropped because its sender name equals m_uniqueCacheID.
            if (!(IsSenderOfMessage(sourceNode, msg) || !IsRecipientOfMessage(msg)))
            {
                if (msg is LoadDataMessage)
                {
                    LoadDataMessage loadMessage = (LoadDataMessage)msg;
                    switch (loadMessage.GetStatus())
                    {
                        // Server side: a member answers only when it is not receiving and holds at
                        // least one entry, so the requester can only confirm a member that has
                        // data to send.
                        case LoadDataMessage.STATUS_CLIENT_REQUEST_DATA:
                            m_logger.Debug(this.GetLogCacheIdentifier() + " received client request for data from " + msg.GetSenderName() + "@" + sourceNode);
                            lock (m_dataLock)
                            {
                                if (!m_receivingData)
                                {

                                    // The cache lock keeps the emptiness check consistent with
                                    // concurrent UpdateCache calls, which also lock m_cache.
                                    lock (m_cache)
                                    {

                                        if (!m_cache.IsEmpty())
                                        {
                                            // The acknowledgement is addressed to the requester's
                                            // node and cache name, so every other member drops it
                                            // in IsRecipientOfMessage.
                                            SentMessageToMember(sourceNode, msg.GetSenderName(), LoadDataMessage.STATUS_SERVER_ACKNOWLEDGE_REQUEST);
                                        }
                                        else
                                        {
                                            m_logger.Debug(this.GetLogCacheIdentifier() + " has an empty cache so it will not respond to client request for data from " + msg.GetSenderName() + "@" + sourceNode);
                                        }
                                    }
                                }
                                else
                                {
                                    m_logger.Debug(GetLogCacheIdentifier() + " is receiving data and will not respond to client request for data from " + msg.GetSenderName() + "@" + sourceNode);
                                }
                            }
                            break;
                        // Client side: several members may acknowledge the same multicast; only
                        // the first one handled while this cache is idle gets confirmed, and the
                        // flag set below sends every later one to the else branch.
                        case LoadDataMessage.STATUS_SERVER_ACKNOWLEDGE_REQUEST:
                            m_logger.Debug(GetLogCacheIdentifier() + " received server acknowledgement for request from " + msg.GetSenderName() + "@" + sourceNode);
                            lock (m_dataLock)
                            {
                                if (!m_sendingData && !m_receivingData)
                                {
                                    // Set inside the lock before the confirmation goes out, so an
                                    // acknowledgement handled concurrently blocks on m_dataLock
                                    // and then sees the flag.
                                    m_receivingData = true;
                                    SentMessageToMember(sourceNode, msg.GetSenderName(), LoadDataMessage.STATUS_CLIENT_CONFIRM_SENDER);
                                }
                                else
                                {
                                    m_logger.Debug(GetLogCacheIdentifier() + " is sending or receiving data and will not respond to server acknowledgement from " + msg.GetSenderName() + "@" + sourceNode);
                                }
                            }
                            break;
                        // Runs the transfer on a separate thread marked as background, so the
                        // message handler returns at once; that thread raises and lowers the
                        // sending flag itself.
                        case LoadDataMessage.STATUS_CLIENT_CONFIRM_SENDER:
                            m_logger.Debug(GetLogCacheIdentifier() + " received client confirmation of sender from " + msg.GetSenderName() + "@" + sourceNode);
                            XPThread dataSendThread = new XPThread(new LoadManagerRunnable(this, sourceNode, msg.GetSenderName()));
                            dataSendThread.SetName(m_uniqueCacheID + " DataSendThread " + sourceNode);
                            dataSendThread.SetBackground(true);
                            dataSendThread.Start();
                            break;

                        // Ends the load on the requester, which may then answer requests from
                        // other caches again.
                        case LoadDataMessage.STATUS_SERVER_TRANSFER_COMPLETE:
                            m_logger.Debug(this.GetLogCacheIdentifier() + " received server transfer completion message from " + msg.GetSenderName() + "@" + sourceNode);
                            SetReceivingData(false);
                            break;
                        default:
                            break;
                    }
                }
                else if (msg is UpdateCacheMessage)
                {
                    // Entries sent by the confirmed member's SendAllMessages arrive here addressed
                    // to this cache; each is logged, stored and then refreshes the receiving flag.
                    UpdateCacheMessage updateCacheMessage = (UpdateCacheMessage)msg;
                    /** start debug logging **/
                    String debugMsg = "{0} received update cache message from {1}@{2} (key='{3}', value='{4}').";
                    Object[] debugArgs = new Object[] { GetLogCacheIdentifier(), msg.GetSenderName(), sourceNode, XPConvert.ToString(updateCacheMessage.GetKey()), XPConvert.ToString(updateCacheMessage.GetValue()) };
                    String message = XPFormat.Format(debugMsg, debugArgs);
                    m_logger.Debug(message);
                    /** end debug logging **/

                    // A change replicated while the load runs is newer than the data a second
                    // responder sends after it, so a versioned entry is taken only if it is new.
                    if (null == updateCacheMessage.GetVersion())
                    {
                        // An entry without a version is written directly, storing a null version
                        // for its key.
                        UpdateCache(updateCacheMessage.GetKey(), updateCacheMessage.GetValue(), updateCacheMessage.GetVersion());
                    }
                    else
                    {
                        UpdateCacheIfNew(updateCacheMessage.GetKey(), updateCacheMessage.GetValue(), updateCacheMessage.GetVersion());
                    }
                    // Each received entry sets the flag again, so the cache keeps refusing
                    // requests and acknowledgements until the completion status clears it.
                    SetReceivingData(true);
                }
            }
        }

        /// <summary>
        /// Both setters take m_dataLock so writes from the transfer thread and from the handler are
        /// ordered with the checks in OnMessageReceived.
        /// </summary>
        public virtual void SetReceivingData(bool receivingData)
        {
            lock (m_dataLock)
            {
                this.m_receivingData = receivingData;
            }
        }

        public virtual void SetSendingData(bool sendingData)
        {
            lock (m_dataLock)
            {
                this.m_sendingData = sendingData;
            }
        }

        /// <summary>
        /// Starts a load by broadcasting a request with no receiver node or name, so every member
        /// passes the recipient check and may acknowledge.
        /// </summary>
        public virtual void RequestDataFromMembers()
        {
            //Create a key request message to send.
            LoadDataMessage loadDataMessage = new LoadDataMessage(m_uniqueCacheID, LoadDataMessage.STATUS_CLIENT_REQUEST_DATA);

            //Serialize the update cache message.
            byte[] requestMessageBytes = m_serializer.Serialize(loadDataMessage);

            //Send the serialized message to the group.
            m_transport.Send(m_groupName, MESSAGE_TYPE, requestMessageBytes);
            m_logger.Debug(this.GetLogCacheIdentifier() + " multicast request data message.");
        }

        /// <summary>
        /// Sends one load-protocol status to a single member, addressed by node for the transport
        /// and by cache name for the recipient check; the switch only logs, and a status not listed
        /// there is sent without a log line.
        /// </summary>
        public virtual void SentMessageToMember(String receiverNode, String receiverName, int messageStatus)
        {
            //Create a message to send.
            LoadDataMessage dataMessage = new LoadDataMessage(m_uniqueCacheID, receiverNode, receiverName, messageStatus);

            //Serialize the update cache message.
            byte[] loadMessageBytes = m_serializer.Serialize(dataMessage);

            //Send the serialized data message to the specific member.
            m_transport.Send(m_groupName, receiverNode, MESSAGE_TYPE, loadMessageBytes);

            switch (messageStatus)
            {
                case LoadDataMessage.STATUS_SERVER_ACKNOWLEDGE_REQUEST:
                    m_logger.Debug(GetLogCacheIdentifier() + " sent server acknowledgement for request to " + receiverName + "@" + receiverNode);
                    break;
                case LoadDataMessage.STATUS_CLIENT_CONFIRM_SENDER:
                    m_logger.Debug(GetLogCacheIdentifier() + " sent client confirmation of sender to " + receiverName + "@" + receiverNode);
                    break;
                case LoadDataMessage.STATUS_SERVER_TRANSFER_COMPLETE:
                    m_logger.Debug(this.GetLogCacheIdentifier() + " sent server transfer completion message to " + receiverName + "@" + receiverNode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Streams every entry to one requester while holding the cache lock, so no local update
        /// can change the key set during the walk; each entry becomes its own directed
        /// UpdateCacheMessage.
        /// </summary>
        public virtual void SendAllMessages(String receiverNode, String receiverName)
        {
            lock (m_cache)
            {
                IXPEnumerator keyIterator = m_cache.GetKeys();
                m_logger.Debug(GetLogCacheIdentifier() + " contains " + m_cache.GetSize() + " cache entries to send.");

                /** start debug logging **/
                String debugMsg = "{0} replicates the addition of cache item to {1}@{2} (key='{3}', value='{4}').";
                while (keyIterator.MoveNext())
                {
                    Object key = keyIterator.GetCurrent();
                    // CreateMessageForSend locks m_cache again on this same thread, which works
                    // because .NET monitors are re-entrant.
                    UpdateCacheMessage updateMessage = CreateMessageForSend(key, receiverNode, receiverName);
                    byte[] updateCacheMsgBytes = m_serializer.Serialize(updateMessage);
                    m_transport.Send(m_groupName, receiverNode, MESSAGE_TYPE, updateCacheMsgBytes);

                    /** start debug logging **/
                    Object[] debugArgs = new Object[] { GetLogCacheIdentifier(), receiverName, receiverNode, XPConvert.ToString(updateMessage.GetKey()), XPConvert.ToString(updateMessage.GetValue()) };
                    String message = XPFormat.Format(debugMsg, debugArgs);
                    m_logger.Debug(message);
                    /** end debug logging **/
                }
            }
        }

        /// <summary>
        /// Passes incrementVersion as false, so a load copies each entry's current version instead
        /// of raising it as replication does.
        /// </summary>
        public virtual UpdateCacheMessage CreateMessageForSend(Object key, String receiverNode, String receiverName)
        {
            return CreateMessageForSend(m_uniqueCacheID, receiverNode, receiverName, key, false);
        }
    }
}
