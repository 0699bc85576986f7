/*
 * Declares one HTTP request. It carries settings for method, protocol, headers, body or form
 * variables, authentication, cookie jar, caching, streaming and gateway use. Submit or Cancel acts
 * on it, and GetResponse, GetTimings, GetRequestState and GetErrorInfo report the outcome.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// One HTTP request: method, headers, body, authentication, cookies, caching and streaming
	/// options, submission and the response.
	/// </summary>
	public interface IOKHttpRequest
	{
		bool Submit();
		bool Cancel();
		IOKUrl GetRequestUrl();
		void SetHttpMethod(string strMethod);
		string GetHttpMethod();
		void SetHttpProtocol(string strProtocol);
		string GetHttpProtocol();
		long GetTimeout();
		/// <summary>
		/// The timeout is given in milliseconds as an int, while GetTimeout returns a long.
		/// </summary>
		void SetTimeout(int nMilliseconds);
		IOKHttpHeaders GetRequestHeaders();
		/// <summary>
		/// The redirect space is the set of exact URLs and prefixes the request may be redirected
		/// within; WasRedirected and GetRedirects report what happened.
		/// </summary>
		void SetRedirectSpace(IOKRedirectSpace redirectSpace);
		bool WasRedirected();
		IOKUrl[] GetRedirects();
		void AddFormVariable(string strVariableName, string strVariableValue, bool bEncodeArguments);
		void ClearFormVariables();
		void SetBody(byte[] value);
		void SetHttpAuthentication(string strUserName, string strPassword);
		bool WereAuthCredentialsSet();
		void SetCookieJarID(string strJarID);
		string GetCookieJarID();
		bool IsCachingEnabled();
		void EnableCaching(bool bEnabled);
		void SetPublicCacheKey(string strKey);
		void SetPrivateCacheKey(string strKey);
		void SetCacheMaxAgeSecs(int nMaxAgeSecs);
		void SetCacheMaxStaleSecs(int nMaxStaleSecs);
		void SetUseCacheOnError(bool bUseCacheOnError);
		bool IsStreamingEnabled();
		/// <summary>
		/// The processor's ShouldStream decides, once the response headers are in, whether the
		/// response body is streamed.
		/// </summary>
		void EnableStreaming(IOKHttpEventProcessor callback);
		bool IsGatewayEnabled();
		void EnableGateway(bool bEnable);
		IOKHttpResponse GetResponse();
		IOKHttpRequestTimingInfo GetTimings();
		/// <summary>
		/// Returns the write side of a streamed request body.
		/// </summary>
		IOKHttpOutputStream GetRequestStream();
		OKHttpRequestState GetRequestState();
		OKHttpException GetErrorInfo();
		bool IsCookieManagementEnabled();
		void EnableCookieManagement(bool bManageCookies);
		void AddSettingsCollection(string strCollectionName, string strMutatorHeaderName, IXPDictionary dictNameValuePairs);
		IXPDictionary GetNewSettings(string strCollectionName);
		/// <summary>
		/// The selector passes network events to the requests it watches.
		/// </summary>
		IOKSelector GetSelector();
	}
}
