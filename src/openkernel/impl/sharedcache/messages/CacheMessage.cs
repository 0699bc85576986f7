/*
 * Wraps a property bag holding a message's type code, sender name and optional receiver node and
 * name, and converts that bag to XML bytes and back. Subclasses add their own fields to the same
 * bag and overwrite the type code. DeSerialize reads that code back to choose which class to
 * rebuild, so each subclass needs a code here and a matching case in the switch.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache;

namespace com.dalrilia.openkernel.impl.sharedcache.messages
{
    /// <summary>
    /// Base object that bundles up the required fields to be sent across the distributed cache network.
    /// </summary>
    public class CacheMessage
    {
        /// <summary>
        /// Codes stored under MESSAGE_TYPE; each subclass constructor overwrites code 0, written by
        /// the base constructor, with its own.
        /// </summary>
        public const int MESSAGE_TYPE_CACHEMESSAGE = 0;
        public const int MESSAGE_TYPE_LOADDATA = 1;
        public const int MESSAGE_TYPE_UPDATECACHE = 2;

        protected const String MESSAGE_TYPE = "t";
        protected const String RECEIVER_NODE = "r1";
        protected const String SENDER_NAME = "s2";
        protected const String RECEIVER_NAME = "r2";
        protected ISCPropertyBag m_bag;

        /// <summary>
        /// Leaves m_bag unset; DeSerialize uses this constructor and attaches the decoded bag right
        /// after.
        /// </summary>
        public CacheMessage()
        {
        }

        public CacheMessage(String senderName, String receiverNode, String receiverName)
        {
            m_bag = new SCPropertyBag();
            m_bag.PutElement(MESSAGE_TYPE, MESSAGE_TYPE_CACHEMESSAGE);
            m_bag.PutElement(SENDER_NAME, senderName);
            // A null receiver is left out of the bag, so a broadcast message carries neither
            // receiver field.
            if ((Object)receiverNode != null)
            {
                m_bag.PutElement(RECEIVER_NODE, receiverNode);
            }
            if ((Object)receiverName != null)
            {
                m_bag.PutElement(RECEIVER_NAME, receiverName);
            }
        }

        public virtual String GetReceiverNode()
        {
            return m_bag.GetElementAsString(RECEIVER_NODE);
        }

        public virtual String GetSenderName()
        {
            return m_bag.GetElementAsString(SENDER_NAME);
        }

        public virtual String GetReceiverName()
        {
            return m_bag.GetElementAsString(RECEIVER_NAME);
        }

        public static Byte[] Serialize(CacheMessage msg)
        {
            return msg.m_bag.SaveToXML();
        }

        public static CacheMessage DeSerialize(Byte[] bytes)
        {
            ISCPropertyBag bag = new SCPropertyBag();
            bag.LoadFromXML(bytes);
            CacheMessage deserializeMsg;
            // For example, a bag with type code 2 becomes an UpdateCacheMessage; any code other
            // than 0, 1 or 2 throws XPException.
            int itype = bag.GetElementAsInt(MESSAGE_TYPE);
            switch (itype)
            {
                case MESSAGE_TYPE_CACHEMESSAGE:
                    deserializeMsg = new CacheMessage();
                    deserializeMsg.m_bag = bag;
                    break;
                case MESSAGE_TYPE_LOADDATA:
                    deserializeMsg = new LoadDataMessage();
                    deserializeMsg.m_bag = bag;
                    break;
                case MESSAGE_TYPE_UPDATECACHE:
                    deserializeMsg = new UpdateCacheMessage();
                    deserializeMsg.m_bag = bag;
                    break;
                default:
                    throw new XPException("CacheMessage.Deserialize(): Unable to deserialize bytes because an unknown message type " + itype + " was found.");
            }
            return deserializeMsg;
        }
    }
}
