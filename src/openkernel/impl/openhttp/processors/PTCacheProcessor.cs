using System.Diagnostics;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.openkernel.impl.openhttp.interfaces;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// Summary description for CacheProcessor.
	/// </summary>
	public class PTCacheProcessor :	PTBaseProcessor, IHttpCallback
	{
		private PTHttpCache m_cache = null;

		private string m_strPrivateKey = null;

		private string m_strPublicKey = null;

		/// <summary>
		/// Defaults give cached entries an age window of 0 to 60 seconds for lookups.
		/// </summary>
		private int m_iMaxCacheSec = 60;

		private int m_iMinCacheSec = 0;

		private bool m_bUseCacheOnError = false;

		public PTCacheProcessor( PTOpenHttpService service, PTHttpCache cache):base(service)
		{
			m_cache = cache;
		}


		public virtual void SetUseCacheOnError(bool bUse)
		{
			m_bUseCacheOnError = bUse;
		}

		public virtual void SetPublicCacheKey(string strPublicCacheKey)
		{
			m_strPublicKey = strPublicCacheKey;
		}

		public virtual void SetPrivateCacheKey(string strPrivateCacheKey)
		{
			m_strPrivateKey = strPrivateCacheKey;
		}

		public virtual void SetMaxCacheTimeInSeconds(int nSec)
		{
			m_iMaxCacheSec = nSec;
		}

		public virtual void SetMinCacheTimeInSeconds(int nSec)
		{
			m_iMinCacheSec = nSec;
		}
		
		public override string GetName()
		{
			return "PTCacheProcessor";
		}

		#region IHttpCallback Members

		/// <summary>
		/// Callback function. This function gets called when the http request
		/// is submitted to the HTTP service.
		/// </summary>
		/// <param name="req">The request submitted to the OpenHttp service.</param>
		public override bool OnRequestSubmitted(PTRequest req)
		{
			// Only GET requests are looked up; every other method skips the cache and lets the
			// request go on.
			if (XPStringUtility.CompareIgnoreCase(req.GetRequestHeaders().GetMethod(), "GET") == 0)
			{
				//----------------------------------------------------------------------
				//Collect CSP preferences crc and add to the cache keys
				//--
				string crc = (string)(req.GetAttachment("RequestCSPPreferencesCRC"));

				if( null != crc )
				{
					Logger.Debug("OnRequestSubmitted() - Appending CRC of preferences [{0}] to the cache keys", crc);

					// The CRC is prepended to the stored keys themselves, so reusing this
					// processor for a second request prepends it again, e.g. "abc:" then
					// "abc:abc:".
					m_strPublicKey = crc + ":" + (m_strPublicKey == null ? "" : m_strPublicKey ) ;
					m_strPrivateKey = crc + ":" + (m_strPrivateKey == null ? "" : m_strPrivateKey ) ;
				}
				//--
				//----------------------------------------------------------------------

				PTResponse response = m_cache.Lookup(m_strPublicKey, m_strPrivateKey, m_iMinCacheSec, m_iMaxCacheSec, req, false);

				//check if a valid response object was found in the 
				//cache.
				if( null != response )
				{
					Logger.Debug("OnRequestSubmitted() - Found valid entry in the HTTP cache.");

					Logger.Debug("OnRequestSubmitted() - [{0}] Attaching cached response to the request object. Response code is [{1}] and size is [{2}] bytes.", req.GetRequestURL(), response.GetResponseCode(), response.GetBodyAsBinary().Length);

					//set the response in the request object.
					req.SetResponse(response, true);

					//Since a cached response object was found, we do not go through the rest
					//of the handlers in the chain.
					return false;
				}
				else
				{
					Logger.Debug("OnRequestSubmitted() - Lookup did not return valid cached entry.");
				}
			}
			else
			{
				Logger.Debug("OnRequestSubmitted() - disabling caching for non-GET request.");
			}

			//No cache entry found.
			//let the HTTP service proceed.
			return true;
		}

		/// <summary>
		/// Called when the OpenHttp service has finished processing the http request.
		/// </summary>
		/// <param name="req">The request submitted to the OpenHttp service.</param>
		/// <returns>true to continue processing the request. false to exit processing.</returns>
		/// <remarks>Response Body is availble for processing.</remarks>
		public override bool OnRequestFinished(PTRequest req)
		{
			PTResponse response = req.GetResponse();

			//cache the response, if it was a GET request and the response was not
			//part of a previously cached entry ie., response stream is null.
			if( XPStringUtility.CompareIgnoreCase(req.GetRequestHeaders().GetMethod(), "GET") == 0 &&
				null != response &&
				null == response.GetResponseStream())
			{
				//this is a response from HTTP server and not form cache
				PTResponse cached = m_cache.Insert(m_strPublicKey, m_strPrivateKey, response);

				// A 304 with a stored entry means the server confirmed the cached copy, so the
				// stored response is used as if read from the cache.
				bool bReadFromCache = ( 304 == response.GetResponseCode() &&
									null != cached );

				if( OKHttpResponseCode.IsError(response.GetResponseCode()) && 
					m_bUseCacheOnError )
				{
					Logger.Debug("OnRequestFinished() - [{0}] Will try to find last good cached entry in the cache, since reponse code was [{1}], which indicates an error.", req.GetRequestURL(), response.GetResponseHeaders().GetStatusCode());

					//try finding cached response
					cached = m_cache.Lookup(m_strPublicKey, m_strPrivateKey, m_iMinCacheSec, m_iMaxCacheSec, req, m_bUseCacheOnError);

					//mark read from cache
					bReadFromCache = true;
				}
				
				if( null != cached )
				{
					if( !bReadFromCache )
					{
						Logger.Debug("OnRequestFinished() - [{0}] Successfully inserted [{1}] entry into the HTTP cache.", req.GetRequestURL(), response.GetResponseHeaders().GetStatusCode());
					}
					else
					{
						Logger.Debug("OnRequestFinished() - [{0}] Attaching cached response to the request object. Response code is [{1}] and size is [{2}] bytes.", req.GetRequestURL(), cached.GetResponseCode(), cached.GetBodyAsBinary().Length);
					}
					//set the response in the request object.
					req.SetResponse(cached, bReadFromCache);
				}
				else
				{
					Logger.Debug("OnRequestFinished() - [{0}] Failed to insert [{1}] entry into the HTTP cache.", req.GetRequestURL(), response.GetResponseHeaders().GetStatusCode());
				}
			}
		
			return true;
		}

		#endregion
	}
}
