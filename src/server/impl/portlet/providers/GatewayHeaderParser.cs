using System;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet.providers
{
	/// <summary>
	/// A class to parse HTTP headers passed to the Gateway.
	/// </summary>
	public class GatewayHeaderParser
	{
		/// <summary>
		/// The logger for this class
		/// </summary>
		private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(GatewayHeaderParser));

		public GatewayHeaderParser()
		{}

		private const String CRLF = "\r\n";
		private const String HTTP_VERSION = "1.1";
		private const String VIA_HEADER = "Via";
		private const char HEADER_SPLIT_CHAR = ':';

		/// <summary>
		/// Authorization must stay the last entry: AddOutgoingRequestHeaders leaves it out of the
		/// check by passing Length - 1 when authorization is not blocked.
		/// </summary>
		private static readonly String[] g_arrRequestHeaderDeletes =
		{
			"Accept-Encoding",
			"Accept-Language",
			"Cache-Control",
			"Connection",
			"Content-Length",
			"Content-Range",
			"Cookie",
			"CSP-Activity-Rights",
			"CSP-Aggregation-Mode",
			"CSP-Can-Set",
			"CSP-Gadget-Realm-Pref",
			"CSP-Gadget-Realm-User-Pref",
			"CSP-Gateway-Specific-Config",
			"CSP-Gateway-Type",
			"CSP-Global-Gadget-Pref",
			"CSP-Protocol-Version",
			"CSP-Realm-Pref",
			"CSP-Session-Token",
			"CSP-User-Info",
			"CSP-User-Pref",
			"CSP-Session-Pref",
			"Host",
			"If-Range",
			"Keep-Alive",
			"Max-Forwards",
			"Pragma",
			"Proxy-Authorization",
			"Proxy-Connection",
			"PTCacheKey",
			"Range",
			"TE",
			"Trailer",
			"Transfer-Encoding",
			"Upgrade",
			"Authorization"
		};
		/// <summary>
		/// Used for aggregate requests, which always drop Authorization, and also drop conditional
		/// and validator headers (If-*, ETag, Expect, Content-MD5).
		/// </summary>
		private static readonly String[]g_arrAggregateRequestHeaderDeletes =
		{
			"Accept-Encoding",
			"Accept-Language",
			"Authorization",
			"Cache-Control",
			"Connection",
			"Content-Length",
			"Content-MD5",
			"Content-Range",
			"Cookie",
			"CSP-Activity-Rights",
			"CSP-Aggregation-Mode",
			"CSP-Can-Set",
			"CSP-Gadget-Realm-Pref",
			"CSP-Gadget-Realm-User-Pref",
			"CSP-Gateway-Specific-Config",
			"CSP-Gateway-Type",
			"CSP-Global-Gadget-Pref",
			"CSP-Protocol-Version",
			"CSP-Realm-Pref",
			"CSP-Session-Token",
			"CSP-User-Info",
			"CSP-User-Pref",
			"CSP-Session-Pref",
			"ETag",
			"Expect",
			"Host",
			"If-Match",
			"If-Modified-Since",
			"If-None-Match",
			"If-Range",
			"If-Unmodified-Since",
			"Keep-Alive",
			"Max-Forwards",
			"Pragma",
			"Proxy-Authorization",
			"Proxy-Connection",
			"PTCacheKey",
			"Range",
			"TE",
			"Trailer",
			"Transfer-Encoding",
			"Upgrade"
		};
		/// <summary>
		/// Hop-by-hop, length and preference headers are removed from responses before they reach
		/// the browser; Via is added back afterward.
		/// </summary>
		private static readonly String[]g_arrResponseHeaderDeletes = 
		{
			"Accept-Ranges",
			"Connection",
			"Content-Length",
			"Content-MD5",
			"Content-Range",
			"CSP-Gadget-Realm-Pref",
			"CSP-Gadget-Realm-User-Pref",
			"CSP-Global-Gadget-Pref",
			"CSP-Set-Gadget-Realm-Pref",
			"CSP-Set-Gadget-Realm-User-Pref",
			"CSP-Set-Global-Gadget-Pref",
			"CSP-Set-Realm-Pref",
			"CSP-Set-User-Pref",
			"CSP-Set-Session-Pref",
			"Date",
			"Max-Forwards",
			"Proxy-Authenticate",
			"Proxy-Connection",
			"Server",
			"Set-Cookie",
			"Trailer",
			"Transfer-Encoding",
			"Upgrade"
		};
		/// <summary>
		/// Identical to the response list except that Expires is also removed, because a refresh
		/// supplies its own Expires value instead.
		/// </summary>
		private static readonly String[] g_arrPortletRefreshResponseHeaderDeletes =
		{
			"Accept-Ranges",
			"Connection",
			"Content-Length",
			"Content-MD5",
			"Content-Range",
			"CSP-Gadget-Realm-Pref",
			"CSP-Gadget-Realm-User-Pref",
			"CSP-Global-Gadget-Pref",
			"CSP-Set-Gadget-Realm-Pref",
			"CSP-Set-Gadget-Realm-User-Pref",
			"CSP-Set-Global-Gadget-Pref",
			"CSP-Set-Realm-Pref",
			"CSP-Set-User-Pref",
			"CSP-Set-Session-Pref",
			"Date",
			"Expires",
			"Max-Forwards",
			"Proxy-Authenticate",
			"Proxy-Connection",
			"Server",
			"Set-Cookie",
			"Trailer",
			"Transfer-Encoding",
			"Upgrade"
		};

		/// <summary>
		/// Sets the request headers in the specified IOKHttpRequest as appropriate for Gateway requests
		/// </summary>
		/// <param name="sIncomingHeaders">the incoming headers, typically retrieved from gateway</param>
		/// <param name="arrUserDefinedHeaderPrefixDeletes">list of header prefixes which should not be forwarded</param>
		/// <param name="sServerName">the name of this server</param>
		/// <param name="pRequest">the outgoing HTTP request</param>
		public static void AddOutgoingAggregateRequestHeaders(String sIncomingHeaders, String[] arrUserDefinedHeaderPrefixDeletes, String sServerName, IOKHttpRequest pRequest)
		{
			AddOutgoingHeaders(sIncomingHeaders, arrUserDefinedHeaderPrefixDeletes, sServerName, pRequest, g_arrAggregateRequestHeaderDeletes, g_arrAggregateRequestHeaderDeletes.Length, null, null);
		}

		/// <summary>
		/// Sets the request headers in the specified IOKHttpRequest as appropriate for Gateway requests
		/// </summary>
		/// <param name="sIncomingHeaders">the incoming headers, typically retrieved from gateway</param>
		/// <param name="arrUserDefinedHeaderPrefixDeletes">list of header prefixes which should not be forwarded</param>
		/// <param name="sServerName">the name of this server</param>
		/// <param name="bBlockAuthorization">whether or not this portlet should block the authorization header</param>
		/// <param name="pRequest">the outgoing HTTP request</param>
		public static void AddOutgoingRequestHeaders(String sIncomingHeaders, String[] arrUserDefinedHeaderPrefixDeletes, String sServerName, bool bBlockAuthorization, IOKHttpRequest pRequest)
		{
			int iHeaderDeletesCount;
			// Blocking authorization checks the whole list; otherwise only the first Length - 1
			// entries, which leaves out the final Authorization entry.
			if (bBlockAuthorization)
				iHeaderDeletesCount = g_arrRequestHeaderDeletes.Length;
			else
				iHeaderDeletesCount = g_arrRequestHeaderDeletes.Length - 1;
			AddOutgoingHeaders(sIncomingHeaders, arrUserDefinedHeaderPrefixDeletes, sServerName, pRequest, g_arrRequestHeaderDeletes, iHeaderDeletesCount, null, null);
		}

		/// <summary>
		/// Actually, adds the outgoing headers.
		/// </summary>
		/// <param name="sIncomingHeaders">The incoming headers.</param>
		/// <param name="arrUserDefinedHeaderPrefixDeletes">The array of user-defined header prefix deletes.</param>
		/// <param name="sServerName">the name of this Dalrilia server.</param>
		/// <param name="pRequest">the IOKHttpRequest that needs to have headers set on it.</param>
		/// <param name="arrPTDefinedHeaderPrefixDeletes">List of headers Dalrilia doesn't want forwarded</param>
		/// <param name="nHeaderDeletesCount">Count of the array of headers Dalrilia doesn't want forwarded</param>
		/// <param name="sRedirectURL">Redirct URL (if set)</param>
		/// <param name="sExpiresOverride">Expires override (if set)</param>
		private static String AddOutgoingHeaders(String sIncomingHeaders, String[] arrUserDefinedHeaderPrefixDeletes, String sServerName, IOKHttpRequest pRequest, String[] arrPTDefinedHeaderPrefixDeletes, int nHeaderDeletesCount, String sRedirectURL, String sExpiresOverride)
		{
			XPHashtable hashHeaders = new XPHashtable();
			// Headers are split on CRLF; a line with no colon, such as a status line, is skipped
			// by parseHeader.
			XPStringTokenizer parser = new XPStringTokenizer(sIncomingHeaders, CRLF, false);

			while (parser.HasMoreTokens())
			{
				String nextToken = parser.GetNextToken();
				String[] header = parseHeader(nextToken);
				if (header == null)
					continue;

				// Matching against the built-in list is exact and case-insensitive, while the user
				// list below matches by prefix.
				if (IsHeaderNameInList(arrPTDefinedHeaderPrefixDeletes, nHeaderDeletesCount, header[0]))
					continue;

				if (DoesHeaderNameMatchInPrefixList(arrUserDefinedHeaderPrefixDeletes, header[0]))
					continue;

				// Keys are upper-cased, so the headers come out in upper case, and a repeated
				// header keeps only its last value.
				hashHeaders.PutElement(XPStringUtility.ToUpperCase(header[0]), header[1]);
			}


			XPStringBuilder pstrBuf = new XPStringBuilder();
			IXPEnumerator iEnum = hashHeaders.GetKeys();
			while (iEnum.MoveNext())
			{
				String sKey = (String)iEnum.GetCurrent();
				if (pRequest != null)
				{
					pRequest.GetRequestHeaders().SetHeader(sKey, (String)hashHeaders.GetElement((Object)sKey));
				}
				else
				{
					// Location is replaced only when writing to a string and a non-empty redirect
					// URL is given; on a request object the original value is kept.
					if (sRedirectURL != null && sRedirectURL.Length > 0 && XPStringUtility.CompareIgnoreCase(sKey, "location") == 0)
					{
						pstrBuf.Append(sKey + ": " + sRedirectURL + CRLF);
					}
					else
					{
						pstrBuf.Append(sKey + ": " + hashHeaders.GetElement(sKey) + CRLF);
					}
				}
			}

			// The Via header is added after filtering, so even an incoming Via header that was
			// deleted is replaced by this server's own, for example "Via: 1.1 myserver".
			if (sServerName != null)
			{
				if (pRequest != null)
				{
					pRequest.GetRequestHeaders().SetHeader(VIA_HEADER, HTTP_VERSION + " " + sServerName);
				}
				else
				{
					pstrBuf.Append(VIA_HEADER + ": " + HTTP_VERSION + " " + sServerName + CRLF);
				}
			}

			if (sExpiresOverride != null)
			{
				// The Expires override only reaches the returned string; request objects never
				// receive it.
				pstrBuf.Append("Expires: " + sExpiresOverride + CRLF);
			}
			// This is empty when pRequest is set, because every header then goes onto the request
			// instead.
			return pstrBuf.ToString();
		}

		private static String[] parseHeader(String header)
		{
			int index = XPStringUtility.IndexOf(header, HEADER_SPLIT_CHAR);
			if (index == -1)
				return null;

			String[] keyValuePair = new String[2];
			keyValuePair[0] = XPStringUtility.Trim(XPStringUtility.Substring(header, 0, index));
			// A colon at the very end, for example "X-Empty:", gives an empty value instead of
			// calling Substring past the end.
			if (index >= header.Length - 1)
				keyValuePair[1] = "";
			else
				keyValuePair[1] = XPStringUtility.Trim(XPStringUtility.Substring(header, (index + 1)));

			return keyValuePair;
		}

		private static bool IsHeaderNameInList(String[] arrHeaderNameList, int nHeaderNameListLen, String sHeaderName)
		{
			for (int i = 0; i < nHeaderNameListLen; i++)
			{
				if (XPStringUtility.EqualsIgnoreCase(arrHeaderNameList[i], sHeaderName))
					return true;
			}
			return false;
		}

		private static bool DoesHeaderNameMatchInPrefixList(String[] arrHeaderNameList, String sHeaderName)
		{
			if (arrHeaderNameList == null)
				return false;
			for (int i = 0; i < arrHeaderNameList.Length; i++)
			{
				// Both sides are upper-cased, so prefix "X-" blocks "x-foo" as well; an empty
				// prefix would block every header.
				if (XPStringUtility.StartsWith(XPStringUtility.ToUpperCase(sHeaderName), XPStringUtility.ToUpperCase(arrHeaderNameList[i])))
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Creates a set of outgoing response headers to send out of the portal
		/// </summary>
		/// <param name="pResponse">the outgoing response</param>
		/// <param name="sServerName">the name of this server</param>
		/// <param name="sRedirectURL">the redirect URI, if any.  if this is non-null, the existing Location header will be overwritten with this value, </param>
		/// <param name="sExpiresOverride">the expiration time for this request, used when this is a refresh of a portlet</param>
		/// <returns>a string of header/name value pairs, separated by newlines</returns>
		public static String CreateOutgoingResponseHeaders(IOKHttpResponse pResponse, String sServerName, String sRedirectURL, String sExpiresOverride)
		{
			// if this is an aggregation request, then if this response expires, when it expires it should be removed from the cache
			if (sExpiresOverride == null)
				return AddOutgoingHeaders(pResponse.GetResponseHeaders().TOString(), null, sServerName, null, g_arrResponseHeaderDeletes, g_arrResponseHeaderDeletes.Length, sRedirectURL, sExpiresOverride);
			else
				// if this is a refresh request, then this response should be cached as a completely new entry, so do not delete the Expires header, if any.
				return AddOutgoingHeaders(pResponse.GetResponseHeaders().TOString(), null, sServerName, null, g_arrPortletRefreshResponseHeaderDeletes, g_arrPortletRefreshResponseHeaderDeletes.Length, sRedirectURL, sExpiresOverride);
		}

	}
}
