/*
 * Declares an HTTP user agent. It creates IOKHttpRequest objects for a URL, either with flags or
 * on a given IOKSelector. The session holds state of its own: cookies (optionally per named jar),
 * form-login URL or pattern with its variables, a proxy server, preferred host addresses and
 * per-host caching overrides. The registered IOKSessionStateNotification is told when the session
 * stores a cookie.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// An HTTP user agent: creates requests and holds their cookies, form login, proxy and
	/// selector.
	/// </summary>
	public interface IOKHttpSession
	{
		IOKHttpRequest CreateRequest(IOKUrl url);
		IOKHttpRequest CreateRequestEx(IOKUrl url, string flags);
		/// <summary>
		/// Runs the request on the given selector; GetDefaultSelector returns the session's own.
		/// </summary>
		IOKHttpRequest CreateRequest(IOKUrl url, IOKSelector selector);
		void SetFormLoginUrl(IOKUrl formUrl, IOKUrl postToUrl);
		/// <summary>
		/// Names the login form by pattern instead of an exact URL; GetLoginFormPattern and
		/// GetPostToURL return these settings.
		/// </summary>
		void SetFormLoginPattern(string formUrlPattern, IOKUrl postToUrl);
		void AddFormLoginVariable(string strVariableName, string strVariableValue, bool bEncodeArguments);
		void ClearFormLoginInfo();
		IOKHttpCookie CreateCookie(string strName, string strValue, string strDomain, string strPath, bool bSecure, XPDateTime dtExpirationDate);
		void SetCookie(IOKHttpCookie cookie);
		void SetCookie(string strCookieJar, IOKHttpCookie cookie);
		void ClearCookies();
		XPHashtable GetCookies();
		void SetProxyServer(IOKProxyServer proxyServer);
		IOKProxyServer GetProxyServer();
		IOKSelector GetDefaultSelector();
		void SetSessionStateChangeCallback(IOKSessionStateNotification callback);
		string GetLoginFormPattern();
		IOKUrl GetPostToURL();
		XPStringBuilder GetLoginData();
		XPHashtable GetSessionScopeData();
		/// <summary>
		/// Ties a host name to an address, looked up again by GetPreferredHost.
		/// </summary>
		void SetPreferredHost(string strHostname, OKIPAddress ip);
		OKIPAddress GetPreferredHost(string strHostname);
		XPHashtable GetHostCachingOverride();
		/// <summary>
		/// Overrides are keyed by a host and port string and are removed with
		/// ClearHostCachingOverride.
		/// </summary>
		void SetHostCachingOverride(string host_port, bool force_caching);
		void ClearHostCachingOverride(string host_port);
	}
}
