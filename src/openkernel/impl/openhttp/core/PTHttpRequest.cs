/*
 * Wraps a lower-level PTRequest and builds a set of processors for it (sanity check, streaming,
 * proxy, cookies, compressed data, preferences, cache, redirect), which are attached as callbacks
 * only when Submit runs. Most setters either store a flag on the wrapper or pass the value
 * straight to one processor. Flags such as caching and cookie management are read only inside
 * SetupRequestPlugins, so they must be set before Submit. Form-login settings are copied from the
 * session when the request is built and can be replaced per request. Redirects show up as a chain
 * of child requests, which GetRedirects and GetResponse walk.
 */
namespace com.dalrilia.openkernel.impl.openhttp.core
{
	using com.dalrilia.openkernel.http;
	using com.dalrilia.openkernel.exceptions;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openkernel.impl.openhttp.core.network;
	using com.dalrilia.openkernel.impl.openhttp.interfaces;

	using com.dalrilia.openkernel.impl.openhttp.processors;

	public class PTHttpRequest : PTOpenHttpBaseObject, IOKHttpRequest
	{
		public PTHttpRequest(PTOpenHttpService service, PTHttpSession session, IOKUrl url, IOKSelector sel, PTCookieDatabase dbCookie) : base(service)
		{
			// All processors are created up front so that setters like SetPublicCacheKey or
			// SetProxyServer can configure them before Submit attaches them.
			m_cacheProcessor    = new PTCacheProcessor(service, GetHttpCache());
			m_cookieProcessor   = new PTCookieProcessor(service);
			m_redirectProcessor = new PTRedirectProcessor(service);
			m_preferencesProcessor = new PTPreferencesProcessor(service);
			m_proxyProcessor    = new PTProxyProcessor(service);
			m_gzipProcessor     = new PTCompressedDataProcessor(service);
			m_sanityCheckProcessor = new PTSanityCheckProcessor(service);
			m_streamingProcessor = new PTStreamingProcessor(service);
			m_sessionHttp       = session;
			// The cookie jar defaults to the global one, where the session's SetCookie(cookie) puts
			// cookies; a later call to SetCookieJarID names the request's own jar, sent beside the global one.
			m_cookieProcessor.SetSegmentID(PTCookieDatabase.SEGMENT_GLOBAL);

			// The cookie database comes from the creating session, so cookies this request reads
			// and stores live in the session's database.
			m_cookieProcessor.SetCookieDB(dbCookie);

			// These are copies of the session's login settings taken now; the request's own
			// SetFormLoginPattern, AddFormLoginVariable and ClearFormLoginInfo change only these
			// fields.
			m_LoginPostURL = m_sessionHttp.GetPostToURL();
			m_sLoginFormPattern = m_sessionHttp.GetLoginFormPattern();
			m_sbLoginFormArguments = m_sessionHttp.GetLoginData();

			m_request = new PTRequest(service, url, sel);
			// Every request from one session gets the same scope-data table, and that table holds
			// the session itself.
			m_request.SetAttachment("SessionScopeData", m_sessionHttp.GetSessionScopeData());
		}

		/// <summary>
		/// The selector is taken from the service global "SELECTOR_FACTORY", which must be a
		/// PTSelectorFactory for the cast to succeed.
		/// </summary>
		public PTHttpRequest(PTOpenHttpService service, PTHttpSession session, IOKUrl url, PTCookieDatabase dbCookie):this(service, session, url, ((PTSelectorFactory)service.GetGlobalVar("SELECTOR_FACTORY")).GetSelector(), dbCookie) { }

		/// <summary>
		/// Called once at the start of Submit; registers processors with the request in this fixed
		/// order, adding the cookie and cache processors only if their flags are on at that moment.
		/// </summary>
		private void SetupRequestPlugins()
		{
			// Form login is passed to the redirect processor only when pattern, post URL and login
			// data are all non-null; clearing any one of them leaves it off.
			if (m_LoginPostURL != null && m_sLoginFormPattern != null && null != m_sbLoginFormArguments)
			{
				m_redirectProcessor.SetLoginFormPattern(m_sLoginFormPattern);
				m_redirectProcessor.SetPostToUrl(m_LoginPostURL);
				m_redirectProcessor.SetLoginPostData(XPEncoding.GetBytes(m_sbLoginFormArguments.ToString(), "UTF-8"));
				m_redirectProcessor.SetLoginFormPattern(m_sLoginFormPattern);
			}

			m_request.SetHttpCallback(m_sanityCheckProcessor);
			m_request.SetHttpCallback(m_streamingProcessor);
			m_request.SetHttpCallback(m_proxyProcessor);


			// Defaults to false, so cookies are neither sent nor stored unless
			// EnableCookieManagement(true) was called before Submit.
			if (m_bCookieManagementEnabled)
			{
				m_request.SetHttpCallback(m_cookieProcessor);
			}

			m_request.SetHttpCallback(m_gzipProcessor);
			m_request.SetHttpCallback(m_preferencesProcessor);

			if (m_bCachingEnabled)
			{
				m_request.SetHttpCallback(m_cacheProcessor);
			}

			m_request.SetHttpCallback(m_redirectProcessor);
		}

		/// <summary>
		/// Keeps only the PTHttpRequest items, skipping any other objects in the collection, and
		/// waits on their underlying requests together with one timeout.
		/// </summary>
		public static void WaitForMultiple(com.dalrilia.openkernel.log.IOKLogger Logger, IXPCollection requests, int iTimeout)
		{
			XPArrayList requests_local = new XPArrayList();

			IXPEnumerator iter = requests.GetEnumerator();
			
			while (iter.MoveNext())
			{
				object o = iter.GetCurrent();
				if (o is PTHttpRequest)
				{
					requests_local.Add(((PTHttpRequest)o).m_request);
				}
			}
			PTRequest.WaitForRequests(Logger, requests_local, iTimeout);
		}

		#region IOKHttpRequest Members

		public virtual bool Submit()
		{
			SetupRequestPlugins();
			// Form variables go out as the request's form body.
			if (null != m_sbFormArguments)
			{
				// Removing the header first makes the form type replace any Content-Type the
				// caller set, and the encoded form body replaces any body given to SetBody.
				m_request.GetRequestHeaders().RemoveHeader("Content-Type");
				m_request.GetRequestHeaders().SetHeader("Content-Type", "application/x-www-form-urlencoded", false);
				m_request.SetRequestBody(XPEncoding.GetBytes(m_sbFormArguments.ToString(), "UTF-8"));
			}
			return m_request.Submit();
		}

		public virtual bool Cancel()
		{
			return m_request.Cancel();
		}

		public virtual IOKUrl GetRequestUrl()
		{
			return m_request.GetRequestURL();
		}

		public virtual void SetHttpMethod(string strMethod)
		{
			m_request.GetRequestHeaders().SetMethod(strMethod);
		}

		public virtual string GetHttpMethod()
		{
			return m_request.GetRequestHeaders().GetMethod();
		}

		public virtual void SetHttpProtocol(string strProtocol)
		{
			m_request.GetRequestHeaders().SetProtocolVersion(strProtocol);
		}

		public virtual string GetHttpProtocol()
		{
			return m_request.GetRequestHeaders().GetProtocolVersion();
		}

		public virtual long GetTimeout()
		{
			return m_request.GetTimeout();
		}

		public virtual void SetTimeout(int nMilliseconds)
		{
			m_request.SetTimeout(nMilliseconds);
		}

		public virtual IOKHttpHeaders GetRequestHeaders()
		{
			return m_request.GetRequestHeaders();
		}

		public virtual void SetRedirectSpace(IOKRedirectSpace redirectSpace)
		{
			m_redirectProcessor.SetRedirectSpace(redirectSpace);
		}

		public virtual bool WasRedirected()
		{
			// True whenever the first request has a child request.
			return ! (m_request.GetChildRequest() == null);
		}

		/// <summary>
		/// The first loop counts the request plus each child, and the second fills the array in the
		/// same order. For example, original then A then B gives 3 URLs: the original URL first,
		/// then A's and B's. The result always has at least the request's own URL.
		/// </summary>
		public virtual IOKUrl[] GetRedirects()
		{
			int nRedirects = 0;
			PTRequest user_request = m_request;

			do
			{
				user_request = user_request.GetChildRequest();
				nRedirects ++;
			}
			while (user_request != null);

			user_request = m_request;
			IOKUrl[] redirectUrl = new IOKUrl[nRedirects];

			nRedirects = 0;
			do
			{
				redirectUrl[nRedirects ++] = user_request.GetRequestURL();
				user_request = user_request.GetChildRequest();
			}
			while (user_request != null);

			return redirectUrl;
		}

		public virtual void AddFormVariable(string strVariableName, string strVariableValue, bool bEncodeArguments)
		{
			// The builder starts as null and each call appends one name/value pair; Submit sends a
			// form body only while it is non-null.
			m_sbFormArguments = com.dalrilia.openkernel.impl.openhttp.core.PTHttpUtils.AddHtmlFormArg(m_sbFormArguments, strVariableName, strVariableValue, bEncodeArguments);
		}

		public virtual void ClearFormVariables()
		{
			m_sbFormArguments = null;
		}

		public virtual void SetBody(byte[] value)
		{
			m_request.SetRequestBody(value);
		}

		public virtual void SetHttpAuthentication(string strUserName, string strPassword)
		{
			// For example, user "a" and password "b" give "a:b", which is UTF-8 encoded and
			// Base64-encoded to "YTpi", so the header becomes "Basic YTpi".
			string authString = strUserName + ":" + strPassword;
			authString = XPBase64Coder.Encode(XPEncoding.GetBytes(authString, "UTF-8"));
			m_request.GetRequestHeaders().SetHeader("Authorization", "Basic " + authString);
		}

		public virtual bool WereAuthCredentialsSet()
		{
			// Checks only for the header, so it is also true when "Authorization" was set directly
			// through GetRequestHeaders.
			return ! (m_request.GetRequestHeaders().GetHeader("Authorization") == null);
		}

		public virtual void SetCookieJarID(string strJarID)
		{
			// Replaces the global segment chosen in the constructor.
			m_cookieProcessor.SetSegmentID(strJarID);
		}

		public virtual string GetCookieJarID()
		{
			return m_cookieProcessor.GetSegmentID();
		}

		public virtual bool IsCachingEnabled()
		{
			return m_bCachingEnabled;
		}

		public virtual void EnableCaching(bool bEnabled)
		{
			m_bCachingEnabled = bEnabled;
		}

		public virtual void SetPublicCacheKey(string strKey)
		{
			m_cacheProcessor.SetPublicCacheKey(strKey);
		}

		public virtual void SetPrivateCacheKey(string strKey)
		{
			m_cacheProcessor.SetPrivateCacheKey(strKey);
		}

		public virtual void SetCacheMaxAgeSecs(int nMaxAgeSecs)
		{
			m_cacheProcessor.SetMaxCacheTimeInSeconds(nMaxAgeSecs);
		}

		public virtual void SetCacheMaxStaleSecs(int nMaxStaleSecs)
		{
			// The max-stale value is passed to the processor's SetMinCacheTimeInSeconds.
			m_cacheProcessor.SetMinCacheTimeInSeconds(nMaxStaleSecs);
		}

		public virtual void SetUseCacheOnError(bool bUseCacheOnError)
		{
			m_cacheProcessor.SetUseCacheOnError(bUseCacheOnError);
		}

		public virtual bool IsStreamingEnabled()
		{
		 return (m_streamingProcessor.GetCallback() != null);
		}

		/// <summary>
		/// Passing null turns streaming off, because the request's flag follows IsStreamingEnabled,
		/// which tests the callback for null.
		/// </summary>
		public virtual void EnableStreaming(IOKHttpEventProcessor callback)
		{
			m_streamingProcessor.SetCallback(callback);
			m_request.StreamingEnabled(IsStreamingEnabled());
		}

		public virtual bool IsGatewayEnabled()
		{
			// Gateway mode is never reported as on, and EnableGateway ignores its argument.
			return false;
		}

		public virtual void EnableGateway(bool bEnable)
		{
		}

		public virtual IOKHttpResponse GetResponse()
		{
			// The loop ends only through the return: it follows children to the last one, so after
			// redirects the caller gets the final response, and otherwise the request's own.
			for (PTRequest current = m_request; true; current = current.GetChildRequest())
			{
				if (current.GetChildRequest() == null)
				{
					return current.GetResponse();
				}
			}
		}

		public virtual IOKHttpRequestTimingInfo GetTimings()
		{
			// Timings come from the first request only, not from its child requests.
			return m_request.GetTimings();
		}

		public virtual IOKHttpOutputStream GetRequestStream()
		{
			// The pass-through stream becomes the request body source, and the caller writes to
			// the returned stream.
			PTPassThroughStream output_stream = new PTPassThroughStream(GetParentService(), null);
			m_request.SetRequestStream(output_stream);
			return output_stream;
		}

		public virtual OKHttpRequestState GetRequestState()
		{
			OKHttpRequestState current_state = m_request.GetRequestState();
			// A request reported as DONE that still has an input stream is reported as STREAMING
			// instead.
			if ((m_request.GetInputStream() != null) && (OKHttpRequestState.DONE == current_state))
			{
				return OKHttpRequestState.STREAMING;
			}

			return current_state;
		}

		public virtual OKHttpException GetErrorInfo()
		{
			return m_request.GetException();
		}

		public virtual bool SetCallbacks(IHttpCallback callback)
		{
			// Lets a caller add its own callback alongside those added in SetupRequestPlugins.
			return m_request.SetHttpCallback(callback);
		}

		public virtual bool IsCookieManagementEnabled()
		{
			return m_bCookieManagementEnabled;
		}

		public virtual void EnableCookieManagement(bool bManageCookies)
		{
			m_bCookieManagementEnabled = bManageCookies;
		}

		public virtual void AddSettingsCollection(string strCollectionName, string strMutatorHeaderName, IXPDictionary dictNameValuePairs)
		{
			m_preferencesProcessor.AddSettingsCollection(strCollectionName, strMutatorHeaderName, dictNameValuePairs);
		}

		public virtual IXPDictionary GetNewSettings(string strCollectionName)
		{
			return m_preferencesProcessor.GetUpdatedNameValuePairs(strCollectionName);
		}

		public virtual void SetProxyServer(PTProxyServer proxy)
		{
			m_proxyProcessor.SetProxyServer(proxy);
		}

		public virtual IOKSelector GetSelector()
		{
			return m_request.GetSelector();
		}
		#endregion

		private PTRequest m_request = null;
		private PTCacheProcessor m_cacheProcessor = null;
		private PTCookieProcessor m_cookieProcessor = null;
		private PTRedirectProcessor m_redirectProcessor = null;
		private PTPreferencesProcessor m_preferencesProcessor = null;
		private PTProxyProcessor m_proxyProcessor = null;
		private PTCompressedDataProcessor m_gzipProcessor = null;
		private PTSanityCheckProcessor m_sanityCheckProcessor = null;
		private PTStreamingProcessor m_streamingProcessor = null;

		private PTHttpSession m_sessionHttp = null;
		private XPStringBuilder m_sbFormArguments = null;
	
		private bool m_bCachingEnabled = false;
		private bool m_bCookieManagementEnabled = false;

		private IOKUrl m_LoginPostURL = null;
		private string m_sLoginFormPattern = null;
		private XPStringBuilder m_sbLoginFormArguments = null;
		
		public virtual void SetFormLoginUrl(IOKUrl formUrl, IOKUrl postToUrl)
		{
			// The canonical form of the form URL is used as the pattern string.
			SetFormLoginPattern(formUrl.GetCanonicalForm(),postToUrl);
		}
		
		public virtual void SetFormLoginPattern(string formUrlPattern, IOKUrl postToUrl)
		{
			m_sLoginFormPattern = formUrlPattern;
			m_LoginPostURL = postToUrl;
		}

		public virtual void AddFormLoginVariable(string strVariableName, string strVariableValue, bool bEncodeArguments)
		{
			m_sbLoginFormArguments = com.dalrilia.openkernel.impl.openhttp.core.PTHttpUtils.AddHtmlFormArg(m_sbLoginFormArguments, strVariableName, strVariableValue, bEncodeArguments);
		}

		/// <summary>
		/// Clearing the data turns off form login for this request even when the pattern and post
		/// URL are still set.
		/// </summary>
		public virtual void ClearFormLoginInfo()
		{
			m_sbLoginFormArguments = null;
		}
	}
}
