/*
 * Wraps an XPHashtable so int keys map to int values, converting each stored object with
 * XPConvert.ToInteger. A lookup that finds null throws XPException, while put and remove return 0
 * when nothing was there before.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.search
{
    public class IntMapping : XPHashtable
    {
        
        public IntMapping() : base()
        {
        }

        public virtual bool ContainsKey(int key)
        {
            return base.ContainsKey(key);
        }

        public virtual int GetElementAsInt(int key)
        {
            object obj = base.GetElement(key);
            if (obj == null)
            {
                throw new XPException("not found");
            }
            return XPConvert.ToInteger(obj);
        }

        public virtual int PutElementAsInt(int key, int _value)
        {
            // The previous value is returned, and 0 when there was none, so a caller cannot tell a
            // stored 0 from a new key.
            object obj = base.PutElement(key, _value);
            if (null == obj)
            {
                return 0;
            }
            return XPConvert.ToInteger(obj);
        }

        public virtual int RemoveElementAsInt(int key)
        {
            object obj = base.RemoveElement(key);
            if (null == obj)
            {
                return 0;
            }
            return XPConvert.ToInteger(obj);
        }
    }
}
