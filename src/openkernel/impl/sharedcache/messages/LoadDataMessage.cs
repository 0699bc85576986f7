using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.sharedcache.messages;
using com.dalrilia.openkernel.sharedcache;

namespace com.dalrilia.openkernel.impl.sharedcache.messages
{
    /// <summary>
    /// LoadDataMessage is a special object used by the LoadManager to load cache information from the cache
    /// groups to the newly created cache instance
    /// </summary>
    public class LoadDataMessage : CacheMessage
    {
        /// <summary>
        /// Load handshake status codes, stored under "st" and read back with GetStatus.
        /// </summary>
        public const int STATUS_CLIENT_REQUEST_DATA = 0;
        public const int STATUS_SERVER_ACKNOWLEDGE_REQUEST = 1;
        public const int STATUS_CLIENT_CONFIRM_SENDER = 2;
        public const int STATUS_SERVER_TRANSFER_COMPLETE = 3;

        private const String STATUS = "st";

        public LoadDataMessage()
        {
        }
        
        public LoadDataMessage(String senderName, String receiverNode, String receiverName, int status)
            : base(senderName, receiverNode, receiverName)
        {
            // Replaces the type code written by the base constructor, so DeSerialize recreates a
            // LoadDataMessage.
            m_bag.PutElement(MESSAGE_TYPE, MESSAGE_TYPE_LOADDATA);
            m_bag.PutElement(STATUS, status);
        }

        /// <summary>
        /// With no receiver fields, the message is a broadcast to the whole group.
        /// </summary>
        public LoadDataMessage(String senderName, int status)
            : this(senderName, null, null, status)
        {
        }

        public virtual int GetStatus()
        {
            return m_bag.GetElementAsInt(STATUS);
        }
    }
}
