/*
 * Parses a bus name such as //app@group/host|options/type into a fixed array of 16-bit hashes, one
 * per '/'-separated element, where 0 means a wildcard. The second element is handled specially:
 * "*" and "localhost" become wildcards, a resolvable host is kept as an address, and text after
 * '|' sets port, TTL, zip and encryption. Match compares two signatures element by element, and a
 * wildcard on either side matches anything. MakeIP derives a multicast address from the first two
 * hashes, so names sharing application, group and host map to one address.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.pmb.impl
{
    public class namesignature
    {
        /// <summary>
        /// Parsing stops once this many elements have been read; later elements are not hashed.
        /// </summary>
        internal const int MAX_PATH_ELEMENTS = 16;

        public string m_Name;
        private int numelements;
        private PmbIPAddress
            m_Addr = null;
        /// <summary>
        /// Slot 0 is the "app@group" element, since '@' is not a separator. Slot 1 is the host
        /// part, and later slots hold the remaining elements; unused slots are 0.
        /// </summary>
        private short[] signature = new short[MAX_PATH_ELEMENTS];
        public int m_TTL = -1;
        /// <summary>
        /// Each instance builds a sig_config, reading the environment again to get the default
        /// port.
        /// </summary>
        public int m_Port = new sig_config().GetDefaultPort();
        public bool m_Zip = false;
        public bool m_Crypt = false;

        public namesignature(string Name)
        {
            m_Name = Name;
            byte[] cname = XPStringUtility.GetBytes(Name);

            // This check sits outside the try, so a name shorter than three bytes or without a
            // leading "//" throws to the caller.
            if (cname.Length <= 2
                || cname[0] != '/'
                || cname[1] != '/')
            {
                throw new Exception("Invalid name used for PMB " +
                                    "(format does not match //x)");
            }
            try
            {
                // state is the current element index and i the byte position, starting just after
                // "//".
                int state = 0, i = 2;
                while (i < cname.Length && state < MAX_PATH_ELEMENTS)
                {
                    if (1 == state)
                    { // net:host - network parameters
                        int ws;
                        // The host ends at '|' when options follow, otherwise at the next '/'. An
                        // empty host, as in "//a@b//t", skips this block and leaves slot 1 at 0, a
                        // wildcard.
                        ws = XPStringUtility.IndexOf(Name, '|', i);
                        if (ws == -1)
                        {
                            // fall back
                            ws = XPStringUtility.IndexOf(Name, '/', i);
                        }
                        if (ws != -1 && ws - i > 0)
                        {
                            string host = XPStringUtility.Substring(Name, i, ws);
                            if (0 == host.CompareTo("*"))
                            {
                                signature[state] = 0; i = ws;
                            }
                            else
                            {
                                // localhost is a wildcard slot that also sets TTL 0. A later ttl=
                                // option in the name, or a TTL passed to SendTo, replaces it.
                                if (0 == host.CompareTo("localhost"))
                                {
                                    signature[state] = 0;
                                    m_TTL = 0;
                                    i = ws;
                                }
                                else
                                {
                                    // A resolvable host is stored in m_Addr, which MakeIP then
                                    // returns directly, and slot 1 is marked with -1.
                                    m_Addr = PmbUtility.Resolve(host);
                                    if (m_Addr != null)
                                    {
                                        signature[state] = -1;
                                        i = ws;
                                    }
                                    else
                                    {
                                        // Host text that cannot be resolved is hashed the same way
                                        // as other elements, stopping at '|' or '/'.
                                        signature[state] = -3161;
                                        for (; (i < cname.Length &&
                                               cname[i] != '/' &&
                                               (state != 1 || cname[i] != '|'));
                                            i++)
                                        {
                                            signature[state] = (short)
                                                (131 * signature[state] +
                                                cname[i]);
                                        }
                                        if (0 == signature[state] ||
                                            -1 == signature[state])
                                        {
                                            signature[state] = -2;
                                        }
                                    }
                                }
                            }
                        }

                        if (cname[i] == '|')
                        {
                            int s1, s2;
                            i++;
                            s1 = XPStringUtility.IndexOf(Name, '/', i);
                            if (s1 == -1)
                            {
                                s1 = cname.Length;
                            }
                            for (; i < s1; )
                            {
                                s2 = XPStringUtility.IndexOf(Name, ';', i);
                                if (s2 == -1 || s2 > s1)
                                    s2 = s1;
                                if (XPStringUtility.Substring(Name, i, i + 4).Equals("ttl="))
                                {
                                    string ttlStr = XPStringUtility.Substring(Name, i + 4, s2);
                                    m_TTL = XPConvert.ToInteger(ttlStr);
                                }
                                else if (XPStringUtility.Substring(Name, i, i + 5).Equals("port="))
                                {
                                    string portStr = XPStringUtility.Substring(Name, i + 5, s2);
                                    m_Port = XPConvert.ToInteger(portStr);
                                }
                                else if (XPStringUtility.Substring(Name, i, i + 5).Equals("zip=1"))
                                {
                                    m_Zip = true;
                                }
                                else if (XPStringUtility.Substring(Name, i, i + 7).Equals("crypt=1"))
                                {
                                    m_Crypt = true;
                                }
                                // Jumps past the ';' to the next entry, or to the '/' that ends
                                // the options when this was the last one.
                                i = ((s2 > 0) && (s2 < s1)) ? s2 + 1 : s1;
                            }
                        }
                        // The options ended the name, so there is no further element to read.
                        if (i == cname.Length)
                            break;
                    }
                    if (cname[i] == '*')
                    {
                        signature[state] = 0;
                    }
                    else if (cname[i] == '/')
                    {
                        // A '/' ends the current element; after "*" this is the step that advances
                        // to the next slot.
                        if ((++state) >= MAX_PATH_ELEMENTS)
                        {
                            //we're already to the maximal number of path elements
                            break;
                        }
                    }
                    else
                    {
                        // Rolling hash seeded with -3161 and multiplied by 131 per byte, truncated
                        // to 16 bits at each step. Results of 0 or -1 become -2 because 0 means
                        // wildcard and -1 marks a resolved host.
                        signature[state] = -3161;
                        for (; (i < cname.Length &&
                                cname[i] != '/' &&
                                (state != 1 || cname[i] != '|'));
                                  i++)
                        {
                            signature[state] = (short)
                                (131 * signature[state] + cname[i]);
                        }
                        if (0 == signature[state] ||
                            -1 == signature[state])
                        {
                            signature[state] = -2;
                        }
                        // The hash loop stopped on the '/', so the state advances here and the i++
                        // below steps over that '/'.
                        if ((++state) >= MAX_PATH_ELEMENTS)
                        {
                            break; //we're already to the maximal number of path elements
                        }
                    }
                    i++;
                }

                numelements = state;
                // Zeroes the unused slots so they act as wildcards in Match.
                for (; state < MAX_PATH_ELEMENTS; state++)
                {
                    signature[state] = 0;
                }
            }
            catch (Exception ex)
            {
                // After a parse error the exception is printed, not rethrown. numelements keeps
                // its default 0, and the slots filled so far keep their values.
                XPSystem.Out.WriteLine("NameSignature() caused an exception "
                                       + ex.ToString());
            }
        }

        public virtual bool Match(namesignature cmp)
        {
            int max;
            if (numelements <= cmp.numelements)
            {
                max = cmp.numelements;
            }
            else
            {
                max = numelements;
            }
            for (int i = 0; i < max; i++)
            {
                if ((signature[i] != cmp.signature[i]) && (signature[i] != 0) && (cmp.signature[i] != 0))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares only slots 0 and 1, the application@group part and the host part, with the same
        /// wildcard rule as Match.
        /// </summary>
        internal virtual bool Match2(namesignature cmp)
        {
            for (int i = 0; i < 2; i++)
            {
                if (((0 != signature[i]) && (0 != cmp.signature[i]))
                    && (signature[i] != cmp.signature[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the resolved or cached address if there is one. Otherwise it builds
        /// 0xEF.0xC0.x.y, which lies inside the 224–239 multicast range, from slots 0 and 1, caches
        /// it and returns it. Returns null if the address cannot be created.
        /// </summary>
        public virtual PmbIPAddress MakeIP()
        {
            if (null != m_Addr)
                return m_Addr;
            byte[] cNetwork = new byte[4];

            cNetwork[0] = (byte)0xEF;
            cNetwork[1] = (byte)0xC0;
            // Octet 3 is the low byte of slot 1 XOR the high byte of slot 0; octet 4 is the low
            // byte of slot 0 XOR the high byte of slot 1. With slot 0 = 0x1234 and slot 1 = 0 this
            // gives 0x12 and 0x34, that is 239.192.18.52.
            cNetwork[2] = (byte)(signature[1] ^ ((signature[0] >> 8) & 0x00FF));
            cNetwork[3] = (byte)(signature[0] ^ ((signature[1] >> 8) & 0x00FF));
            // 0x00 and 0xFF are replaced by 0x85, so neither octet is all zeros or all ones.
            if (cNetwork[2] == (byte)0xFF || cNetwork[2] == (byte)0x00)
            {
                cNetwork[2] = (byte)0x85;
            }
            if (cNetwork[3] == (byte)0xFF || cNetwork[3] == (byte)0x00)
            {
                cNetwork[3] = (byte)0x85;
            }
            try
            {
                m_Addr = new PmbIPAddress(cNetwork);
                return m_Addr;
            }
            catch (Exception ex)
            {
                XPSystem.Out.WriteLine("MakeIP() caused an exception "
                        + ex.ToString());
                return null;
            }
        }

        internal virtual bool LimitTTL()
        {
            // True only when slot 1 holds -1 and no address is cached in m_Addr.
            return ((-1 == signature[1]) && (null == m_Addr));
        }

        /// <summary>
        /// Uses the TTL from "localhost", from a ttl= option or from SendTo's override; otherwise
        /// DEFAULT_TTL (2).
        /// </summary>
        public virtual int TTL()
        {
            if (-1 != m_TTL)
            {
                return m_TTL;
            }
            else
            {
                return OKPmbConfig.DEFAULT_TTL;
            }
        }

        public virtual int GetPort()
        {
            return m_Port;
        }

        //Implement GetHashCode because you override Equals.
        public override bool Equals(object obj)
        {
            return Match((namesignature)obj);
        }

        /// <summary>
        /// Uses only slot 0, the application@group hash.
        /// </summary>
        public override int GetHashCode()
        {
            return signature[0];
        }
    }
}
