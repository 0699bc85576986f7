/*
 * Holds the state shared by all requests it creates: a cookie database, a proxy server, a default
 * selector, form-login settings and a scope-data table that contains the session itself. Each
 * Create method builds a PTHttpRequest with the cookie database and proxy. The request copies the
 * login settings when it is built, so later changes on the session reach only requests created
 * afterwards. Preferred hosts are stored as cookies in their own jar under a fixed domain. Host
 * caching overrides live in a table held by the service, not by the session.
 */
namespace com.dalrilia.openkernel.impl.openhttp.core
{
	using com.dalrilia.openkernel.http;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openkernel.impl.openhttp.core.network;

	/// <summary>
	/// PTHttpSession implements the IOKHttpSession interface and provides
	/// implementation to
	///		Create Http Requests,
	///		Create Cookies,
	///		Set or Get Cookies
	///		Set form login info
	///		Set proxy servers to be used
	/// </summary>

	public class PTHttpSession : PTOpenHttpBaseObject, IOKHttpSession
	{
		/// <summary>
		/// Key under which the constructor stores the session in the scope-data table passed to
		/// every request.
		/// </summary>
		public const string SESSION_SCOPE_DATA_SESSION_OBJECT = "session.scope.data.session.object";
		
		public PTHttpSession(PTOpenHttpService service) : base(service)
		{
			m_Service = service;
			m_cookieDB = new PTCookieDatabase(GetParentService());

			// Returned by GetDefaultSelector. CreateRequest(url) does not use it; that request
			// constructor gets its own selector from the service.
			m_selectorDefault = GetSelectorFactory().GetSelector();
			m_sessionScopeData = new XPHashtable();
			m_sessionScopeData.PutElement(SESSION_SCOPE_DATA_SESSION_OBJECT, this);
		}

		#region IOKHttpSession Members

		/// <summary>
		/// Creates the HTTP request.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <returns></returns>
		public virtual IOKHttpRequest CreateRequest(IOKUrl url)
		{
			PTHttpRequest req = new PTHttpRequest(GetParentService(), this, url, m_cookieDB );
			// The cast requires the stored proxy to be a PTProxyServer or null.
			req.SetProxyServer((PTProxyServer)m_proxyServer);
			return req;
		}

		public virtual IOKHttpRequest CreateRequestEx(IOKUrl url, string flags)
		{
			PTHttpRequest req = new PTHttpRequest(GetParentService(), this, url, m_cookieDB);
			req.SetProxyServer((PTProxyServer)m_proxyServer);
			return req;
		}

		/// <summary>
		/// Creates the HTTP request with a custom selector.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="selector">The selector.</param>
		/// <returns></returns>
		public virtual IOKHttpRequest CreateRequest(IOKUrl url, IOKSelector selector)
		{
			PTHttpRequest req = new PTHttpRequest(GetParentService(), this, url, selector, m_cookieDB);
			req.SetProxyServer((PTProxyServer)m_proxyServer);
			return req;
		}

		public virtual void SetFormLoginUrl(IOKUrl formUrl, IOKUrl postToUrl)
		{
			SetFormLoginPattern(formUrl.GetCanonicalForm(),postToUrl);
		}

		public virtual void SetFormLoginPattern(string formUrlPattern, IOKUrl postToUrl)
		{
			m_sLoginFormPattern = formUrlPattern;
			m_LoginPostURL = postToUrl;
		}

		public virtual void AddFormLoginVariable(string strVariableName, string strVariableValue, bool bEncodeArguments)
		{
			m_sbFormArgs = PTHttpUtils.AddHtmlFormArg(m_sbFormArgs, strVariableName, strVariableValue, bEncodeArguments);
		}

		public virtual void ClearFormLoginInfo()
		{
			m_sbFormArgs = null;
		}

		public virtual IOKHttpCookie CreateCookie(string strName, string strValue, string strDomain, string strPath, bool bSecure, XPDateTime dtExpirationDate)
		{
			return new PTCookie(GetParentService(), strName, strValue, strDomain, strPath, dtExpirationDate, bSecure);
		}

		public virtual void SetCookie(IOKHttpCookie cookie)
		{
			m_cookieDB.SetCookie("", cookie);
		}

		public virtual void SetCookie(string strCookieJar, IOKHttpCookie cookie)
		{
			m_cookieDB.SetCookie(strCookieJar, cookie);
		}

		public virtual void ClearCookies()
		{
			// Requests created earlier keep the old database they were given. A callback set
			// through SetSessionStateChangeCallback also stays with the old database.
			m_cookieDB = new PTCookieDatabase(GetParentService());
		}

		public virtual XPHashtable GetCookies()
		{
			return m_cookieDB.GetCookies();
		}

		public virtual void SetProxyServer(IOKProxyServer proxyServer)
		{
			m_proxyServer = proxyServer;
		}

		public virtual IOKProxyServer GetProxyServer()
		{
			return m_proxyServer;
		}

		public virtual IOKSelector GetDefaultSelector()
		{
			return m_selectorDefault;
		}

		public virtual void SetSessionStateChangeCallback(IOKSessionStateNotification callback)
		{
			// The callback is attached to the current database only.
			m_cookieDB.SetCallback(callback);
		}

		public virtual string GetLoginFormPattern()
		{
			return m_sLoginFormPattern;
		}

		public virtual IOKUrl GetPostToURL()
		{
			return m_LoginPostURL;
		}
		public virtual XPStringBuilder GetLoginData()
		{
			return m_sbFormArgs;
		}

		public virtual XPHashtable GetSessionScopeData()
		{
			return m_sessionScopeData;
		}

		#region IOKHttpSession Members


		private static readonly XPDateTime PREFERRED_HOST_COOKIE_EXPIRATION_TIME = null;
		private const string PREFERRED_HOST_COOKIE_JAR = "com.dalrilia.openkernel.openhttp.impl.preferedhostsegment";
		private const string PREFERRED_HOST_COOKIE_DOMAIN = ".bogus.domain.for.preferred.hosts";
		private const string PREFERRED_HOST_COOKIE_PATH = "/";

		public virtual void SetPreferredHost(string strHostname, OKIPAddress ip)
		{
			// The value is the Base64 form of the address, then "_", then the port; for port 8080
			// it reads "<base64>_8080". The cookie is named after the host, has a null expiration,
			// and is not secure.
			string strCookieValue = XPBase64Coder.Encode( ip.GetAddress()) + "_" + ip.GetPort();
			m_cookieDB.SetCookie(PREFERRED_HOST_COOKIE_JAR, new PTCookie(GetParentService(), strHostname, strCookieValue, PREFERRED_HOST_COOKIE_DOMAIN, PREFERRED_HOST_COOKIE_PATH, PREFERRED_HOST_COOKIE_EXPIRATION_TIME, false));
		}

		public virtual OKIPAddress GetPreferredHost(string strHostname)
		{
			PTCookie cookie = m_cookieDB.GetCookie(PREFERRED_HOST_COOKIE_JAR, PREFERRED_HOST_COOKIE_DOMAIN, PREFERRED_HOST_COOKIE_PATH, strHostname);
			if (cookie != null)
			{
				// Returns null when there is no cookie or the value does not split into exactly
				// two parts on "_".
				string[] splits = PTDNS.SplitString(cookie.Value(), "_");
				if (splits.Length == 2)
				{
					return new OKIPAddress(XPBase64Coder.Decode(splits[0]), XPConvert.ToInteger(splits[1]));
				}
			}
			return null;
		}

		#endregion

		public virtual XPHashtable GetHostCachingOverride()
		{
			// The table is a service global, so overrides are shared by every session of the
			// service.
			return (XPHashtable)m_Service.GetGlobalVar(GLOBAL_CACHE_OVERRIDE);
		}

		public virtual void SetHostCachingOverride(string host_port, bool force_caching)
		{
			XPHashtable global_hosts = (XPHashtable)m_Service.GetGlobalVar(GLOBAL_CACHE_OVERRIDE);
			// True adds the host_port entry, and false removes it.
			if (force_caching)
			{
				// force storing to cache for this host(s)
				global_hosts.PutElement(host_port, true);
			}
			else
			{
				// this host(s) don't store to cache
				global_hosts.RemoveElement(host_port);
			}
		}

		public virtual void ClearHostCachingOverride(string host_port)
		{
			XPHashtable global_hosts = (XPHashtable)m_Service.GetGlobalVar(GLOBAL_CACHE_OVERRIDE);
			global_hosts.Clear();
		}

		#endregion

		private string m_sLoginFormPattern = null;
		private IOKUrl m_LoginPostURL = null;
		private XPStringBuilder m_sbFormArgs = null;
		private PTCookieDatabase m_cookieDB = null;

		private IOKProxyServer m_proxyServer = null;
		private IOKSelector m_selectorDefault = null;
		private XPHashtable m_sessionScopeData = null;
		private PTOpenHttpService m_Service = null;
	}
}
