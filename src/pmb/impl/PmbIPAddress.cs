using System;

namespace com.dalrilia.pmb.impl
{

    /// <summary> 
    /// PmbIPAddress wraps the IP Address which is used by PMB to transfer
    /// messages over the network.
    /// </summary>

    public class PmbIPAddress
    {
        private System.Net.IPAddress _addr;

        /// <param name="addr">An IPAddress object</param>
        public PmbIPAddress(System.Net.IPAddress addr)
        {
            _addr = addr;
        }

        /// <param name="s_addr">The string representation of an IPAddress ( i.e. "aa.bb.cc.dd")</param>
        public PmbIPAddress(System.String s_addr)
        {
            _addr = System.Net.IPAddress.Parse(s_addr);
        }

        public PmbIPAddress(byte[] byteaddr)
        {
            // Bytes are taken little-endian into the long that IPAddress expects, so byteaddr[0]
            // becomes the first octet. The array needs at least four bytes, or this throws
            // IndexOutOfRangeException.
            _addr = new System.Net.IPAddress((byteaddr[0] + (byteaddr[1] * 256L)) +
                                        (byteaddr[2] * 65536L) + (byteaddr[3] * 16777216L));
        }

        /// <summary> 
        /// <CODE>getInetAddress</CODE> returns an InetAddress object, based on the
        /// IP Address string that was passed in on object instantiation.
        /// </summary>
        public System.Net.IPAddress GetAddress()
        {
            return _addr;
        }

        /// <summary>
        /// This uses 'new', not 'override', so the "/" prefix only appears when the static type is
        /// PmbIPAddress; through object the framework's ToString runs.
        /// </summary>
        public new System.String ToString()
        {
            return "/" + _addr;
        }

        public bool IsMulticastAddress()
        {
            byte[] ip_bytes = _addr.GetAddressBytes();
            // The first octet is in 224..239, the IPv4 class D multicast range.
            return ip_bytes[0] >= 224 && ip_bytes[0] < 240;
        }
    }
}
