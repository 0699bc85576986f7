using com.dalrilia.openkernel.http;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using System;
using System.Threading;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// PTProxyServer - Implementation of IOKProxyServer, and helper object for IOKHttpSession
	/// </summary>
	public class PTProxyServer : PTOpenHttpBaseObject, IOKProxyServer, IOKNameResolutionResult 
	{
		private IOKUrl m_urlHttpProxyServer = null;
		private bool m_bBypassLocalAddresses = false;
		private String m_strProxyLogin = null;
		private String m_strProxyPassword = null;
		private OKIPAddress m_objProxyIPAddress = null;
		private XPException m_exDNSError = null;
        private String[] m_arrExemptions = null;
		private long m_lLastUpdatedMs = 0;

		/// <summary>
		/// Internal PTProxyServer constructor
		/// </summary>

		public PTProxyServer(PTOpenHttpService service) :base(service){}

		/// <summary>
		/// Set the complete URL of the proxy server.
		/// </summary>
		/// <param name="url">The proxy server url</param>
		public virtual void SetProxyServer(IOKUrl url) {
			SetProxyServer(url,5000);
		}

		/// <summary>
		/// Set the complete URL of the proxy server.
		/// </summary>
		/// <param name="url">The proxy server url</param>
		/// <param name="iResolutionTimeoutMs">The maximum amount of time to wait for name resolution of the proxy server.</param>
		public virtual void SetProxyServer(IOKUrl url, int iResolutionTimeoutMs) {
			// The URL is stored before resolution, so it stays set even when this method throws on
			// a DNS failure or timeout.
			IOKUrl urlPrevious = m_urlHttpProxyServer;
			m_urlHttpProxyServer = url;
			String strAuthority = m_urlHttpProxyServer.GetAuthority();
			lock (this) 
			{
				if (null == urlPrevious || !String.Equals(strAuthority, urlPrevious.GetAuthority()))
				{
					m_objProxyIPAddress = null;
				}
				m_lLastUpdatedMs = XPSystem.GetCurrentTimeMilliSec();
				// The resolver reports back through OnResolve, which takes the same lock.
				// Monitor.Wait releases the lock so that callback can run.
				GetDNSResolver().Resolve(strAuthority,null, this);
				try 
				{
					Monitor.Wait(this,iResolutionTimeoutMs);
				} 
				catch (Exception)
				{
					//Java thread's wait() signature throws InterruptedException
				}
				// A previously resolved address for the same host stays in place, so on refresh a timeout does not
				// throw; the old address keeps being used.
				if (null == m_objProxyIPAddress)
				{
					if (null == m_exDNSError) 
					{
						throw (new OKHttpHostResolutionException(strAuthority,"Timeout resolving host."));
					}
					throw(new OKHttpHostResolutionException(strAuthority, m_exDNSError));
				}
			}
		}
		
		/// <summary>
		/// Return the url of the proxy.
		/// </summary>
		/// <returns>The url of the proxy</returns>
		public virtual IOKUrl GetProxyServer() {return m_urlHttpProxyServer;}
		
		/// <summary>
		/// Set the flag that instructs the HTTP fetcher to skip the proxy server
		/// for URL's to local servers.
		/// </summary>
		/// <param name="bBypass">True to bypass proxy for local IP addresses</param>
		public virtual void SetBypassProxyServerForLocalAddress(bool bBypass) {
			m_bBypassLocalAddresses = bBypass;
		}
		
		/// <summary>
		/// Return the flag that instructs the HTTP fetcher to skip the proxy server
		/// for URL's to local servers.
		/// </summary>
		/// <returns>True if the proxy should be bypassed for local IP addresses</returns>
		public virtual bool GetBypassProxyServerForLocalAddress() {return m_bBypassLocalAddresses;}
        
        /// <summary>
		/// Set the addresses that are exempt from proxy rules.
		/// </summary>
		/// <param name="strAddresses">Semi-colon delimited format specifying patterns to match the URLs of addresses for which to skip the proxy.</param>
		public virtual void SetLocalAddresses(String strAddresses) {
            if (null == strAddresses) 
            {
                return;
            }
            XPStringTokenizer st = new XPStringTokenizer(strAddresses, ";");
            m_arrExemptions = new String[st.GetTokenCount()];
            int i = 0;
            while (st.HasMoreTokens()) 
            {
                m_arrExemptions[i++] = st.GetNextToken();
            }
		}

        /// <summary>
		/// Get the proxy exemptions, as a semi-colon delimited string.
		/// </summary>
		/// <returns>A semi-colon string of exempt local addresses</returns>
		public virtual String GetLocalAddresses() {
            if (null == m_arrExemptions) {
                return null;
            }
            String strRet = "";
            for (int i=0;i<m_arrExemptions.Length;i++) {
                if (strRet.Length < 1) {
                    strRet = m_arrExemptions[i];
                }
                else {
                    strRet = strRet + ";" + m_arrExemptions[i];
                }
            }
            return strRet;
		}

		/// <summary>
		/// Set the login name to use with the proxy server
		/// </summary>
		/// <param name="strUserName">The login name</param>
		public virtual void SetProxyLoginName(String strUserName) {
			m_strProxyLogin = strUserName;
		}
		
		/// <summary>
		/// Get the login name to use with the proxy server
		/// </summary>
		/// <returns>The login name to use with the proxy server</returns>
		public virtual String GetProxyLoginName() {return m_strProxyLogin;}

		/// <summary>
		/// Set the password to use with the proxy server
		/// </summary>
		/// <param name="strPassword">The proxy server password</param>        
		public virtual void SetProxyLoginPassword(String strPassword) 
		{
			m_strProxyPassword = strPassword;
		}
		
		/// <summary>
		/// Check whether the proxy should be used to access the specific URL.
		/// </summary>
		/// <param name="url">The URL</param>
		/// <returns>True iff the proxy should be used to download this URL</returns>
		public virtual bool UseProxyToAccess(IOKUrl url) 
		{
			// "Local" means a host name without a dot. It bypasses the proxy only when the bypass
			// flag is set, and the exemption patterns are checked in addition to that.
			if (IsLocalAddress(url) && GetBypassProxyServerForLocalAddress())
			{
				return false;
			}
			if (ShouldBypassProxy(url))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Return the server address to connect to.
		/// </summary> 
		/// <returns>The IP address of the proxy server.</returns>
		public virtual OKIPAddress GetProxyIP() 
		{
			long lDeltaTime = XPSystem.GetCurrentTimeMilliSec() - m_lLastUpdatedMs;
			// The address is refreshed once it is older than the configured period. The refresh
			// blocks for up to 5000 ms and can throw.
			if (null == m_objProxyIPAddress || lDeltaTime > Config.HttpProxyDNSResolvePeriodMs()) 
			{
				SetProxyServer(m_urlHttpProxyServer);
			}
			return m_objProxyIPAddress;
		}

		/// <summary>
		/// Determine the string to place after "Proxy-Authorization:"
		/// </summary>
		/// <returns>The proxy authorization string, or null</returns>
		public virtual String GetProxyAuthorizationHeader() 
		{
			if ((null != m_strProxyLogin) && (null != m_strProxyPassword)) 
			{
				String strPasswordPair = m_strProxyLogin + ":" + m_strProxyPassword;
				// The header value is Basic authentication, Base64 of "login:password" in UTF-8,
				// and the returned line ends with CRLF. No header is produced if either part is
				// null.
				strPasswordPair = XPBase64Coder.Encode(XPEncoding.GetBytes(strPasswordPair, "UTF-8"));
				return "Proxy-Authorization: Basic " + strPasswordPair + "\r\n";
			}
			return null;
		}
		/// <summary>
		/// Check whether the specified URL is considered to be local using the
		/// rule that all names of local hosts don't contain a dot.
		/// </summary>
		/// <param name="url">The url</param>
		/// <returns>True iff the specified URL's domain name contains no dots</returns>
		public virtual bool IsLocalAddress(IOKUrl url) 
		{
			String strAuthority = url.GetAuthorityWithoutPort();
			return (XPStringUtility.IndexOf(strAuthority, '.') == -1);
		}
		/// <summary>
		/// Check whether the Url matches one of the proxy exemptions.
		/// </summary>
		/// <param name="url">The url</param>
		/// <returns>True iff the proxy is to be bypassed for this Url</returns>
		public virtual bool ShouldBypassProxy(IOKUrl url) 
		{
			if (null == m_arrExemptions) {
				return false;
			}
			// Patterns are matched against the host without its port.
			String strAuthority = url.GetAuthorityWithoutPort();
			for (int i=0;i<m_arrExemptions.Length;i++) {
				if (PTHttpUtils.URLMatchesPattern(strAuthority,m_arrExemptions[i])) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Callback for resolver
		/// </summary>
		public virtual void OnResolve(String hostName, Object state, OKIPAddress address){
			lock (this)
			{
				m_objProxyIPAddress = address;
				Monitor.PulseAll(this);
			}
		}		

		/// <summary>
		/// Callback for resolver
		/// </summary>
		public virtual void OnResolve(String hostName, Object state, XPException e){
			lock (this)
			{
				m_exDNSError = e;
				Monitor.PulseAll(this);
			}
		}
	}
}
