/*
 * Singleton serializer that turns CacheMessage objects into their property-bag XML and back by
 * delegating to CacheMessage's static methods.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache.serialization;
using com.dalrilia.openkernel.impl.sharedcache.util;
using com.dalrilia.openkernel.impl.sharedcache.messages;

namespace com.dalrilia.openkernel.impl.sharedcache.serialization
{
    /// <summary>
    /// Serializer used for serializing a CacheMessage into a sharedcache and vice versa
    /// </summary>
    public class CacheMessageSerializer : IOKSerializer
    {
        private static readonly CacheMessageSerializer ourInstance = new CacheMessageSerializer();

        public static CacheMessageSerializer GetInstance()
        {
            return ourInstance;
        }

        private CacheMessageSerializer()
        {
        }

        public virtual byte[] Serialize(Object val)
        {
            // Any other object, including null, fails the type test and throws XPException.
            if (!(val is CacheMessage))
            {
                throw new XPException("MessageSerializer.Serialize(): Unable to serialize value because it is not a CacheMessage.");
            }

            return CacheMessage.Serialize((CacheMessage)val);            
        }

        public virtual Object Deserialize(byte[] val)
        {
            // Returns whichever subclass the encoded type code selects, so callers cast the
            // result.
            return CacheMessage.DeSerialize(val);
        }
    }
}
