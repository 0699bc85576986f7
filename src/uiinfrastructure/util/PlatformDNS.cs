/*
 * Finds the local host name and one address for it, then returns them as a name, raw bytes or a
 * dotted string. init must run first and return true, because m_addr stays null until init picks
 * an address and both address getters read it.
 */
using System;
using System.Net;

namespace com.dalrilia.uiinfrastructure.util {
	/// <summary>
	/// Gets the host's addresses
	/// </summary>
	public class PlatformDNS {

		private String m_hostname = "";
        private IPAddress m_addr = null;
				
		public PlatformDNS() {
		}

        public bool init() {
            try {
                // The name is stored before resolution, so getLocalHostname can still return it
                // when init later returns false.
                m_hostname = Dns.GetHostName();
                // Resolve a host name or IP address to an IPHostEntry instance.
                IPHostEntry hostInfo = Dns.Resolve(m_hostname);
                // for each address, find the first non-loopback address and use
                // that.
                if (hostInfo.AddressList.Length > 0) {
                    // Takes the first non-loopback address in list order; if every entry is
                    // loopback, it falls back to the first entry.
                    for (int ii = 0; ii < hostInfo.AddressList.Length; ii++) {
                        IPAddress addr = hostInfo.AddressList[ii];
                        if (!IPAddress.IsLoopback(addr)) {
                            m_addr = addr;
                            break;
                        }
                    }
                    if (m_addr == null)
                        m_addr = hostInfo.AddressList[0];
                }
            }
            catch (Exception) {
                // Any failure from the lookup or the resolution is reported only as false.
                return false;
            }
            return true;
        }

		public String getLocalHostname() { return m_hostname; }

        //-----------------------------------------
        public byte[] getLocalIPAddr() { return m_addr.GetAddressBytes(); }

        //-----------------------------------------
        public String getLocalIPAddrAsString() {
            byte[] ipAddr = m_addr.GetAddressBytes();
            int n = ipAddr.Length;
            String ret = "";
            for (int ii = 0; ii < n; ii++) {
                String s = String.Format("{0}", (int)ipAddr[ii]);
                if ((n > 1) && (ii < n - 1))
                    s += ".";
                ret += s;
            }
            return ret;
        }

	}
}
