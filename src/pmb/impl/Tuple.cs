/*
 * Holds one name this process publishes: its UTF-8 bytes, next due time, revoke flag and multicast
 * TTL, plus pass and slowdown counters that the periodic maintenance uses to space out
 * announcements. Timing limits come from PMB properties, read once.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.pmb.impl
{
    internal class Tuple
    {
        public byte[] m_Str;

        public XPDateTime m_TimeExp;

        public bool m_Remove;

        public int m_ttl;

        public long m_ExpSlowdown;

        public long m_PassCount;

        public static readonly int ADVERTISEMENT_PERIOD_MS;

        public static readonly int MAX_SLOWDOWN;

        public static readonly int NAME_ENTRY_TTL_MS;

        static Tuple()
        {
            ADVERTISEMENT_PERIOD_MS = PMB.GetIntegerProperty("PMB_NAMING_ADVERTISEMENT_PERIOD_MS", 5000);
            MAX_SLOWDOWN = PMB.GetIntegerProperty("PMB_NAMING_MAX_SLOWDOWN", 32);
            // With defaults, 5000 × (32 + 5) = 185000 ms.
            NAME_ENTRY_TTL_MS = PMB.GetIntegerProperty("PMB_NAMING_NAME_ENTRY_TTL_MS", ADVERTISEMENT_PERIOD_MS * (MAX_SLOWDOWN + 5));

        }

        public Tuple(byte[] s, XPDateTime d, int ttl)
        {
            m_Str = s;
            m_TimeExp = d;
            m_Remove = false;
            m_ttl = ttl;
            // Maintenance raises this before using it as a modulus, so zero is never divided by.
            m_ExpSlowdown = 0L;
            m_PassCount = 0L;
        }
	}
}
