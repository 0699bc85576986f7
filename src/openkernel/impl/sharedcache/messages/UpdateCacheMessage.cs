/*
 * Carries one cache entry as a key, a value and a version in the inherited property bag; it is the
 * message type used both to transfer entries during a load and to replicate changes.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.sharedcache.messages;
using com.dalrilia.openkernel.sharedcache;

namespace com.dalrilia.openkernel.impl.sharedcache.messages
{
    /// <summary>
    /// UpdateCacheMessage object is used to update the cache information of a node in a distributed cache group.
    /// </summary>
    public class UpdateCacheMessage : CacheMessage
    {
        private const String KEY = "k";
        private const String CACHEVALUE = "va";
        private const String VERSION = "ve";

        public UpdateCacheMessage()
        {
        }

        public UpdateCacheMessage(String senderName, String receiverNode, String receiverName, Object key, Object cacheValue, Object version)
            : base(senderName, receiverNode, receiverName)
        {
            m_bag.PutElement(MESSAGE_TYPE, MESSAGE_TYPE_UPDATECACHE);
            m_bag.PutElement(KEY, key);
            // The value and version are written only when non-null, so a removal message has no
            // value field and an unversioned entry has no version field.
            if (cacheValue != null)
            {
                m_bag.PutElement(CACHEVALUE, cacheValue);
            }
            if (version != null)
            {
                m_bag.PutElement(VERSION, version);
            }
        }

        public virtual Object GetKey()
        {
            return m_bag.GetElement(KEY);
        }

        public virtual Object GetValue()
        {
            return m_bag.GetElement(CACHEVALUE);
        }

        /// <summary>
        /// LoadManager checks this for null to choose between a plain write and a version-checked
        /// one.
        /// </summary>
        public virtual Object GetVersion()
        {
            return m_bag.GetElement(VERSION);
        }
    }
}
