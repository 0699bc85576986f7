/*
 * Wraps a finished outbound HTTP request that the portal made to a remote portlet or other gadget,
 * and turns its response into portal content. The constructor classifies the request once. It
 * records an error code and message for failures, reads the response code and lowercased MIME
 * type, and sends an OpenUsage event for portlets and portlet templates. Later calls read that
 * shared state. ProcessErrorInfo reports failures, Persist stores settings the remote server asked
 * to save, GetTransformedBody rewrites markup fragments so links go through the gateway, and
 * GetGatewayContent builds the final text or binary reply for gateway requests. The static helpers
 * parse URLs, classify HTTP codes, and build the client-side portlet script or tag.
 */
using System;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.portlet.transformers;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.analytics.openusage;

namespace com.dalrilia.server.impl.portlet.providers
{
	public class CSPResponse : PTBase
	{
		/// <summary>
		/// These three public tag names are matched with case-sensitive CompareTo against the first
		/// name entry of a PTXML tag in GetTransformedBody. A match replaces the whole tag with a
		/// decoded setting value, or with an empty string when no value is found.
		/// </summary>
		public const string c_lpcwstrTagUserInfo = "userInfo";
		public const string c_lpcwstrTagUserSetting = "userSetting";
		public const string c_lpcwstrTagCommunitySetting = "communitySetting";
		/// <summary>
		/// Attribute name that GetNameAttribute looks for; the comparison is case-sensitive.
		/// </summary>
		private const string c_lpcwstrTagName = "name";
		/// <summary>
		/// Response header whose percent-encoded value is decoded and appended as a title fragment
		/// at the end of the transformed body.
		/// </summary>
		private const string c_bstrtCSPTitleBar = "CSP-Title-Bar";
		/// <summary>
		/// Response header checked in GetGatewayContent; a case-insensitive "yes" forces the binary
		/// content path even for text types.
		/// </summary>
		private const string c_strPTGWStreaming = "PTGW-Streaming";
		private const string c_strPTGWStreaming_Yes = "yes";
		/// <summary>
		/// Response header that lets the remote server override the configured hosted display mode,
		/// compared case-insensitively to the two values below.
		/// </summary>
		private const string CSP_DISPLAY_MODE_HEADER = "CSP-Display-Mode";
		private const string DISPLAY_MODE_HOSTED = "Hosted";
		private const string DISPLAY_MODE_SINGLE = "Single";
		private const string STR_LOCATIONHEADER = "Location";
		private const string STR_ZERO = "0";
		private const string STR_TRUE = "true";
		private const string STR_FALSE = "false";
		/// <summary>
		/// Used only to skip usage events for gatewayed resources. "image/png" matches the prefix,
		/// while "application/javascript" and "text/css" match the suffixes.
		/// </summary>
		private const string STR_CONTENTTYPE_IMAGE = "image/";
		private const string STR_CONTENTTYPE_JS = "/javascript";
		private const string STR_CONTENTTYPE_CSS = "/css";
		private const string STR_GET_METHOD = "GET";
		private const string STR_POST_METHOD = "POST";
		private const string c_lpctstrWMLFixFunction = "\r\nfunction __MakeAbsoluteURL(strURL) {\r\n\tvar intQSBegin = String.find(strURL, \"?\");\r\n\tvar strURLBase;\r\n\tif (-1 != intQSBegin) strURLBase = String.subString(strURL, 0, intQSBegin);\r\n\telse strURLBase = strURL;\r\n\tif (-1 != String.find(strURLBase, \":\")) return strURL;\r\n\tif (\"#\" == String.charAt(strURL, 0)) return strURL;\r\n\tif (\"/\" == String.charAt(strURL, 0)) {\r\n\t\treturn \"{1}\" + strURL; }\r\n\tvar strTempURL = strURL;\r\n\tvar strTempBaseURL = \"{2}\";\r\n\twhile (\"../\" == String.subString(strTempURL, 0, 3)) {\r\n\t\tstrTempURL = String.subString(strTempURL, 3, String.length(strTempURL));\r\n\t\tvar lLastSlashLoc = __LastIndexOf(strTempBaseURL, \"/\");\r\n\t\tif (-1 == lLastSlashLoc) { return strURL; }\r\n\t\tstrTempBaseURL = String.subString(strTempBaseURL, 0, lLastSlashLoc); }\r\n\tif (\"./\" == String.subString(strTempURL, 0, 2)) {\r\n\t\tstrTempURL = String.subString(strTempURL, 2, String.length(strTempURL)); }\r\n\treturn strTempBaseURL + \"/\" + strTempURL; }\r\nfunction _{0}_FixURLForDalrilia(strURL) {\r\n\tvar strAbsURL = __MakeAbsoluteURL(strURL);\r\n\tvar strProtocol = String.subString(strAbsURL, 0, 5);\r\n\tvar intFragment = String.find(strAbsURL, \"#\");\r\n\tif (intFragment == -1) intFragment = String.length(strAbsURL);\r\n\tstrAbsURL = URL.escapeString(String.subString(strAbsURL, 0, intFragment)) + String.subString(strAbsURL, intFragment, String.length(strAbsURL));\r\n\tif (\"http:\" == strProtocol) {\r\n\t\treturn \"{3}\" + strAbsURL;\r\n\t} else if (\"https\" == strProtocol) {\r\n\t\treturn \"{4}\" + strAbsURL;\r\n\t} return strURL; }\r\nfunction __LastIndexOf(strInput, strCharToFind) {\r\n\tfor (var i = String.length(strInput) - 1; i >= 0; i--){\r\n\t\tif (strCharToFind == String.charAt(strInput, i)) return i;}\r\n\treturn -1;}\r\n";
		/// <summary>
		/// Script that creates the global pt_&lt;id&gt; PTPortlet object. The placeholders {0} to
		/// {10} are filled in order from the args array in GetPTPortletConstructor.
		/// </summary>
		private const string c_strPTPortletConstructor = "<script type=\"text/javascript\" >\r\npt_{0} = new PTPortlet('{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', '{9}', '{10}');</script>\r\n";
		/// <summary>
		/// Call prefixes handed to the transformer as the target it writes in front of rewritten
		/// URLs. The {0} forms are filled with the gadget ID, e.g. "pt_123.transformURL(".
		/// </summary>
		public const string c_lpctstrWMLStartFunction = "_FixURLForDalrilia(";
		public const string c_lpctstrHTMLStartFunction = "pt_{0}.transformURL(";
		public const string c_lpctstrHTMLMakeAbsoluteFunction = "pt_{0}.makeAbsoluteURL(";
		/// <summary>
		/// An HTTP status divided by this multiplier gives its category, e.g. 404 / 100 = 4 (client
		/// error) and 503 / 100 = 5 (server error).
		/// </summary>
		private const int LNG_HTTPCODECATEGORY_MULTIPLIER = 100;
		private const int LNG_HTTPCODECATEGORY_INFORMATIONAL = 1;
		private const int LNG_HTTPCODECATEGORY_OK = 2;
		private const int LNG_HTTPCODECATEGORY_REDIRECTION = 3;
		private const int LNG_HTTPCODECATEGORY_CLIENTERROR = 4;
		private const int LNG_HTTPCODECATEGORY_SERVERERROR = 5;

		/// <summary>
		/// One static logger shared by every instance.
		/// </summary>
		private static readonly OpenLogger logger = 
            OpenLogService.GetLogger( PortalLogComponents.PortletProvider, typeof( CSPResponse ));

		/// <summary>
		/// Source of the gadget's object ID, class ID, page, container and stored settings for
		/// every method here.
		/// </summary>
		private IPTGadgetInfo m_spGadgetInfo;

		/// <summary>
		/// Null when the request's GetResponse returned null. The constructor then records an error
		/// and returns before anything reads it.
		/// </summary>
		private IOKHttpResponse m_spHttpResponseParallel;
		private IOKRedirectSpace m_spRedirectSpace;
		private IOKRedirectSpace m_spRefreshSpace;
		private IOKHttpRequest m_spHttpRequestParallel;

		/// <summary>
		/// Stays 0 on every failure path that returns before the response code is read.
		/// ProcessErrorInfo treats a nonzero value as meaning an HTTP response error.
		/// </summary>
		private int m_ResponseCode; 
		/// <summary>
		/// Lowercased, and "" when the response gives no type. It stays null if the constructor
		/// returned early on a failure.
		/// </summary>
		private string m_strMIMEType;
		private bool m_bIsGatewayRequest;

		/// <summary>
		/// A code of 0 means no error. Only the constructor sets these two fields, together with
		/// the message.
		/// </summary>
		private string m_strError;
		private int m_iErrorCode;

		// For logging
		private string m_strPortletID;

		/// <summary>
		/// Set only when the request ended in the ERROR state; ProcessErrorInfo then adds its
		/// message as a third element.
		/// </summary>
		private OKHttpException m_okException;

		/// <summary>
		/// Does all response classification up front, so the other instance methods only read the
		/// fields set here. The gadget info must be stored before GetLoggerInfo is called, because
		/// that method reads it.
		/// </summary>
		public CSPResponse( IOKHttpRequest pRequest, IOKRedirectSpace spRedirectSpace, IOKRedirectSpace spRefreshSpace, IPTGadgetInfo spGadgetInfo, bool bIsGatewayRequest, int iUserID )
		{
			m_spGadgetInfo = spGadgetInfo;
			m_spRedirectSpace = spRedirectSpace;
			m_spRefreshSpace = spRefreshSpace;
			m_spHttpResponseParallel = pRequest.GetResponse();
			m_bIsGatewayRequest = bIsGatewayRequest;
			m_spHttpRequestParallel = pRequest;
			m_iErrorCode = 0;
			m_ResponseCode = 0;

			// Log info used for all errors
			String sPrivateLogInfo = GetLoggerInfo( iUserID );
			// Kept as a string for the many log lines that identify the portlet.
			m_strPortletID = XPConvert.ToString( spGadgetInfo.GetObjectID() );

			// Used only inside the timing branch below. When the request has no timing info, no
			// usage event is built at all.
			long iRequestTime = 99999;
			IOKHttpRequestTimingInfo timingInfo = pRequest.GetTimings();
			IASPortalEvent portletEvent = null;

			if ( null != timingInfo )
			{
				iRequestTime = timingInfo.GetTotalRequestTime();

				// portlets and portlet templates
				if( spGadgetInfo.GetClassID() == 43 || spGadgetInfo.GetClassID() == 61 )
				{
					String sUserID = XPConvert.ToString( iUserID );
					logger.Debug( "Portlet ID {0}, User ID {1} = CSPResponse: response time={2}", m_strPortletID, sUserID, XPConvert.ToString( iRequestTime ) );

					// A gateway request counts as a use of the portlet; a page render counts as a
					// view.
					if( m_bIsGatewayRequest )
					{
						logger.Debug( "CSPResponse() - Creating Portlet Use Event" );
						portletEvent = ASEventFactory.createPortletUseEvent();
					}
					else
					{
						logger.Debug( "CSPResponse() - Creating Portlet View Event" );
						portletEvent = ASEventFactory.createPortletViewEvent();
					}
					portletEvent.setResponseTime( XPConvert.ToInteger( iRequestTime ) );
					portletEvent.setPortletId(spGadgetInfo.GetObjectID());
					portletEvent.setCommunityId( spGadgetInfo.GetPageContainerObjectID() );
					portletEvent.setPageId( spGadgetInfo.GetPageID() );
					portletEvent.setUserId( iUserID );
				}
			}

			// A streaming request hands its stream to the binary gateway filter. Because the next
			// test is an else-if, it then skips the failure branch and continues to the
			// null-response and status checks.
			if ( OKHttpRequestState.STREAMING == m_spHttpRequestParallel.GetRequestState() )
			{
				logger.Debug( "CSPResponse() - Creating streaming CSPResponse object." );
				// Streaming portlet: extract the stream from the request and pass it to the Binary Gateway Filter.
				PassStreamToBinaryGatewayFilter();
			}
			else if( !( OKHttpRequestState.DONE == m_spHttpRequestParallel.GetRequestState() ) )
			{
				// Any state other than STREAMING or DONE is a failure. The event is sent before
				// the cause is classified, and only view events are flagged as an error page.
				if ( null != portletEvent )
				{
					if ( portletEvent is IPortletViewEvent )
					{
						((IPortletViewEvent)portletEvent).setErrPage( true );
					}
					((IASEvent)portletEvent).sendEvent();
				}

				// Request completed, but failed for some reason.
				if ( OKHttpRequestState.CANCELED == m_spHttpRequestParallel.GetRequestState() || !m_spHttpRequestParallel.GetRequestState().IsTerminalState() )
				{
					// Both cancelled requests and requests still in a non-terminal state are
					// reported with this timeout code.
					m_iErrorCode = -2147203532; // portlet timeout
					m_strError = "Portlet request timed out: " + sPrivateLogInfo + ", URL='" + pRequest.GetRequestUrl() + "'";
				}
				else if( OKHttpRequestState.ERROR == m_spHttpRequestParallel.GetRequestState() )
				{
					// Network errors keep the request's exception so its message can be reported
					// later.
					m_iErrorCode = -2147203533; // portlet request error
					m_strError = "Portlet request failed due to a network error: " + sPrivateLogInfo + ", URL='" + pRequest.GetRequestUrl() + "'";
					m_okException = m_spHttpRequestParallel.GetErrorInfo();
				}
				else
				{
					m_iErrorCode = -2147203533; // portlet request error
					m_strError = "Portlet request failed due to a unknown error: " + sPrivateLogInfo + ", URL='" + pRequest.GetRequestUrl() + "'";
				}

				// Gateway requests hand the error to ThrowException at once. Page requests keep it
				// in the fields for ProcessErrorInfo. Either way the constructor returns with
				// m_ResponseCode 0 and the MIME type still null.
				if ( m_bIsGatewayRequest )
				{
					ThrowException( m_strError, m_iErrorCode );
				}
				
				return;
			}

			// A request in the DONE or STREAMING state can still lack a response object, which is
			// reported as a request error.
			if ( null == m_spHttpResponseParallel )
			{
				if ( null != portletEvent )
				{
					if ( portletEvent is IPortletViewEvent )
					{
						((IPortletViewEvent)portletEvent).setErrPage( true );
					}
					((IASEvent)portletEvent).sendEvent();
				}

				m_iErrorCode = -2147203533; // portlet request error
				m_strError = "Portlet request failed, GetResponse returned a null pointer.  " +  sPrivateLogInfo + ", URL='" + pRequest.GetRequestUrl() + "'";

				if ( m_bIsGatewayRequest )
				{
					ThrowException( m_strError, m_iErrorCode );
				}

				return;
			}

			// could be either a redirect or a true content response
			m_ResponseCode = m_spHttpResponseParallel.GetResponseCode();

			// Page (non-gateway) requests reject HTTP errors, 304 and redirects here. Gateway
			// requests keep them, because GetGatewayContent passes status and redirects on to the
			// browser.
			if( !m_bIsGatewayRequest )
			{
				// 404 gives 404 / 100 = 4, so it counts as an error. 304 falls in category 3, so
				// it is added explicitly: a page render has no body to show for it.
				if( IsHTTPErrorCode( m_ResponseCode ) || 304 == m_ResponseCode )
				{			
					if ( null != portletEvent )
					{
						if ( portletEvent is IPortletViewEvent )
						{
							((IPortletViewEvent)portletEvent).setErrPage( true );
						}
						((IASEvent)portletEvent).sendEvent();
					}

					m_iErrorCode = -2147203531; // remote server error
					m_strError = "Portlet request failed, the remote server returned HTTP error '" + m_ResponseCode + "'.  " +  sPrivateLogInfo + ", URL='" + pRequest.GetRequestUrl() + "'";
					return;
				}

				// Redirects are not allowed for non-gatewayed requests, because we dont know enough to filter redirect locations for harmful content
				if( IsHTTPRedirectCode( m_ResponseCode ) )
				{
					if ( null != portletEvent )
					{
						if ( portletEvent is IPortletViewEvent )
						{
							((IPortletViewEvent)portletEvent).setErrPage( true );
						}
						((IASEvent)portletEvent).sendEvent();
					}

					// The Location value only goes into the message and may be null.
					string sRedirect = m_spHttpResponseParallel.GetResponseHeaders().GetHeader( STR_LOCATIONHEADER );
					m_iErrorCode = -2147203530; // illegal redirect
					m_strError = "Portlet request failed, the remote server returned HTTP redirect code '" + m_ResponseCode + "' to a resource (" + sRedirect + ") that did not match any of the gateway prefixes.  " +  sPrivateLogInfo + ", URL='" + pRequest.GetRequestUrl() + "'";
					return;
				}
			}
			else
			{
				// Log this action in OpenUsage.
				if( null != portletEvent )
				{
					// Update other fields in event
					IOKHttpHeaders spHeaders = m_spHttpResponseParallel.GetResponseHeaders();
					String sMimeType = null;

					// Headers may be null here. The MIME type then stays null and the image,
					// script and stylesheet filter below is skipped.
					if( null != spHeaders )
					{
						sMimeType = spHeaders.GetMimeType();
					}

					if( null != sMimeType )
					{
						sMimeType = XPStringUtility.ToLowerCase( sMimeType );
					}

					// The filters run in order: redirect, then 304, then a method other than GET
					// or POST, then image, script or stylesheet types. The first match drops the
					// event. For example, a gatewayed GET returning "image/png" sends nothing,
					// while a POST returning "text/html" is filled in and sent.
					if ( IsHTTPRedirectCode( m_ResponseCode ) )
					{
						logger.Debug( "CSPResponse() - This is a redirect in a gateway page, avoid sending OpenUsage portlet event" );
						portletEvent = null; // no one to tell
					} 
					else if ( 304 == m_ResponseCode ) 
					{
						logger.Debug( "CSPResponse() - This is a 304 response, avoid sending OpenUsage portlet event" );
						portletEvent = null; //Not an event for openusage
					} 
					else if ( !( m_spHttpRequestParallel.GetHttpMethod() == STR_GET_METHOD ) && !( m_spHttpRequestParallel.GetHttpMethod() == STR_POST_METHOD ) )
					{
						logger.Debug( "CSPResponse() - This is a gatewayed request and the request was not a GET or POST, avoid sending OpenUsage portlet event" );
						portletEvent = null; //Not an event for openusage
					} 
					else if ( null != sMimeType && ( XPStringUtility.StartsWith( sMimeType, STR_CONTENTTYPE_IMAGE ) || XPStringUtility.EndsWith( sMimeType, STR_CONTENTTYPE_JS ) || XPStringUtility.EndsWith( sMimeType, STR_CONTENTTYPE_CSS ) ) )
					{
						logger.Debug( "CSPResponse() - This is a gatewayed image, css or javascript resource link, avoid sending OpenUsage portlet event" );
						portletEvent = null; //Not an event for openusage
					} 
					else 
					{
						// Only events that passed every filter get the URL, referer and browser
						// filled in.
						portletEvent.setUrl( pRequest.GetRequestUrl().ToString() );

						IOKHttpHeaders spReqHeaders = m_spHttpRequestParallel.GetRequestHeaders();
						portletEvent.setReferer( spReqHeaders.GetHeader( "referer" ) );
						portletEvent.setBrowser( spReqHeaders.GetHeader( "user-agent" ) );
					}
				}
			}
			
			// Treat it like a content response
			if( null != portletEvent )
			{
				// This is reached only on success paths. Each failure path above already sent its
				// own event and returned, so an event is sent at most once per constructor call.
				logger.Debug( "CSPResponse() - Sending event to OpenUsage - Event Type: " + portletEvent.getEventType() + ", Event URL: " + portletEvent.getUrl() );
				((IASEvent)portletEvent).sendEvent();
			}

			// After a success path the MIME type is never null, so GetTransformer and
			// DoesUISupportMediaType can compare it directly.
			m_strMIMEType = m_spHttpResponseParallel.GetResponseHeaders().GetMimeType();
			if(null != m_strMIMEType)
			{
				m_strMIMEType = XPStringUtility.ToLowerCase( m_strMIMEType ) ;
			}
			else
			{
				m_strMIMEType = "";
			}
		}

		/// <summary>
		/// Process any error state of csp. This checks the internal state data and returns the error messages
		/// </summary>
		/// <param name="iPortletTimeout"></param>
		/// <param name="iPageTimeout"></param>
		/// <returns></returns>
		public virtual Object[][] ProcessErrorInfo(int iPortletTimeout, int iPageTimeout)
		{
			// A zero error code means the constructor succeeded, and callers get null instead of
			// an array.
			if( 0 == m_iErrorCode )
			{
				return null;
			}
			else
			{
				// For Gateway requests, we use the error to determine if we can give a friendlier version.
				bool bIsHTTPResponseError = ( 0 != m_ResponseCode );
				// Two elements (code and message) always; four when an HTTP response code was read
				// or the request timed out; three when only an exception is present. For example,
				// a non-gateway 500 response gives 4, and a network error with an exception gives
				// 3.
				int iElts = 2; // always at least two elements
				if ( bIsHTTPResponseError || m_iErrorCode == -2147203532 )
				{
					// body, response code
					iElts = 4;
				}
				else if ( null != m_okException )
				{
					// exception
					iElts = 3;
				}
			
				// Column-paired layout: row 0 holds a numeric tag for each element and row 1 the
				// matching value, so index k in both rows describes one item.
				Object[][] objPortletErrorData = new Object[2][];
				for( int i = 0; i < 2; i++)
				{    
					objPortletErrorData[i] = new Object[iElts];
				}

				// Always Error Code, Error Message
				objPortletErrorData[1][0] = m_iErrorCode;
				objPortletErrorData[0][0] = 11;
				objPortletErrorData[1][1] = m_strError;
				objPortletErrorData[0][1] = 12;

				// log it
				logger.Warn( m_strError );

				// A nonzero response code means a remote HTTP error or a rejected redirect. The
				// body and the code as a string become elements 2 and 3.
				if ( bIsHTTPResponseError && null != m_spHttpResponseParallel )
				{
					string sBody = m_spHttpResponseParallel.GetBodyAsString();
					objPortletErrorData[1][2] = sBody;
					objPortletErrorData[0][2] = 13;

					objPortletErrorData[1][3] = XPConvert.ToString( m_ResponseCode );
					objPortletErrorData[0][3] = 14;
				}
				else if (m_iErrorCode == -2147203532)
				{
					// Milliseconds become whole seconds by integer division, e.g. 30500 becomes
					// "30".
					String sPortletTimeout = XPConvert.ToString( iPortletTimeout / 1000 );
					objPortletErrorData[1][2] = sPortletTimeout;
					objPortletErrorData[0][2] = 16;

					// The request's own timeout, also converted to seconds, is what the log line
					// below calls the shorter of the two limits.
					objPortletErrorData[1][3] = XPConvert.ToString( m_spHttpRequestParallel.GetTimeout() / 1000 );
					objPortletErrorData[0][3] = 17;
					
					// For more information :
					logger.Warn( "Portlet Web Service timeout: {0} seconds, User page timeout: {1} seconds, Portal will use the shorter of the two: {2} seconds.", sPortletTimeout, XPConvert.ToString( iPageTimeout / 1000 ), XPConvert.ToString( m_spHttpRequestParallel.GetTimeout() / 1000 ) );
				}
				else if ( null != m_okException )
				{
					// The exception message is both returned and logged at warning level.
					String sException = m_okException.GetMessage();
					objPortletErrorData[1][2] = sException;
					objPortletErrorData[0][2] = 15;
					logger.Warn( sException );
				}

				return objPortletErrorData;
			}
		}


		/// <summary>
		/// Builds the identity text put into every error message. For example, class 46 with object
		/// 7 and user 3 gives "Federated Portal ID=7, User ID=3", and an unlisted class 99 gives
		/// "Class ID=99, Object ID=7, User ID=3".
		/// </summary>
		private string GetLoggerInfo( int iUserID )
		{
			int iObjectID = m_spGadgetInfo.GetObjectID();
			int iClassID = m_spGadgetInfo.GetClassID();
			String sLogInfo;

			switch( iClassID )
			{
				case 43: // portlet
					sLogInfo = "Portlet ID=" + iObjectID + ", User ID=" + iUserID;
					break;
				case 61: // portlet template
					sLogInfo = "Portlet Template ID=" + iObjectID + ", User ID=" + iUserID;
					break;
				case 18:
				case 35:
					sLogInfo = "Data Source ID=" + iObjectID + ", User ID=" + iUserID;
					break;
				case 46:
					sLogInfo = "Federated Portal ID=" + iObjectID + ", User ID=" + iUserID;
					break;
				case 47:
					sLogInfo = "Web Service ID=" + iObjectID + ", User ID=" + iUserID;
					break;
				default:
					sLogInfo = "Class ID=" + iClassID + ", Object ID=" + iObjectID + ", User ID=" + iUserID;
					break;
			}

			return sLogInfo;
		}

		/// <summary>
		/// Converts a dictionary into a two-row array: row 0 holds the keys as strings and row 1
		/// the values, at matching indexes. It returns null for a null or empty dictionary, so
		/// callers skip the assignment. The enumerator is expected to yield no more keys than
		/// GetSize reports.
		/// </summary>
		private object[][] GetArrayFromHashtable( IXPDictionary dict )
		{
			object[][] vtArray = null;

			if( null != dict )
			{
				int iCount = dict.GetSize();
				
				if( iCount > 0 )
				{
					vtArray = new object[2][];
					for( int j = 0; j < 2; j++ )
					{
						vtArray[j] = new object[iCount];
					}

					IXPEnumerator spEnum = dict.GetKeys();
					int i=0;

					while( spEnum.MoveNext() )
					{
						String strKey = XPConvert.ToString( spEnum.GetCurrent() );
						vtArray[0][i] = strKey;
						vtArray[1][i] = dict.GetElement( strKey );
						
						i++;
					}
				}
			}

			return vtArray;
		}

		/// <summary>
		/// Stores settings that the remote response asked to save, realm by realm. The two gadget
		/// realms are passed whole as arrays. The user, session and community realms accept only
		/// names present in the matching allowed list and log any others. Admin gadget settings are
		/// stored without a list check, and only when pAdminSettings is supplied.
		/// </summary>
		public virtual void Persist( IPTAdminSettings pAdminSettings, string[] vtUserPrefs, string[] vtSessionPrefs, string[] vtCommunityPrefs )
		{
			// api for user gadget settings
			IXPDictionary hashTbl = m_spHttpRequestParallel.GetNewSettings("CSP-Gadget-Realm-User-Pref");
			object[][] vtValues = GetArrayFromHashtable(hashTbl);
			if (null != vtValues)
			{
				m_spGadgetInfo.AssignGadgetSettingsEx(vtValues, false);
			}

			hashTbl = m_spHttpRequestParallel.GetNewSettings("CSP-Gadget-Realm-Pref");
			vtValues = GetArrayFromHashtable(hashTbl);
			if (null != vtValues)
			{
				m_spGadgetInfo.AssignCommunityGadgetSettingsEx(vtValues, false);
			}

			// for backwards compatibility
			hashTbl = m_spHttpRequestParallel.GetNewSettings("CSP-User-Pref");
			if( null != hashTbl )
			{
				IXPEnumerator spEnum = hashTbl.GetKeys();

				while (spEnum.MoveNext())
				{
					String strKey = XPConvert.ToString(spEnum.GetCurrent());
					String strValue = XPConvert.ToString( hashTbl.GetElement( strKey ) );

					// A null allowed list rejects every name, so each key in this realm is only
					// logged.
					if( IsInPrefList( strKey, vtUserPrefs ) )
					{
						m_spGadgetInfo.AddPersonalSetting(strKey, strValue);
					}
					else
					{
						logger.Info( "Portlet ID {0} tried to set a user setting named '{1}' that was not found in the list of allowed settings for this web service.  The setting will not be stored to the database.", m_strPortletID, strKey );
					}
				}
			}

			hashTbl = m_spHttpRequestParallel.GetNewSettings("CSP-Session-Pref");
			if( null != hashTbl )
			{
				IXPEnumerator spEnum = hashTbl.GetKeys();

				while (spEnum.MoveNext())
				{
					String strKey = XPConvert.ToString(spEnum.GetCurrent());
					String strValue = XPConvert.ToString( hashTbl.GetElement( strKey ) );

					if( IsInPrefList( strKey, vtSessionPrefs ) )
					{
						m_spGadgetInfo.AddSessionPreference(strKey, strValue);
					}
					else
					{
						logger.Info( "Portlet ID {0} tried to set a session preference named '{1}' that was not found in the list of allowed preferences for this web service.  The preference will not be stored on the session.", m_strPortletID, strKey );
					}
				}
			}

			hashTbl = m_spHttpRequestParallel.GetNewSettings("CSP-Realm-Pref");
			if( null != hashTbl )
			{
				IXPEnumerator spEnum = hashTbl.GetKeys();

				while (spEnum.MoveNext())
				{
					String strKey = XPConvert.ToString(spEnum.GetCurrent());
					String strValue = XPConvert.ToString( hashTbl.GetElement( strKey ) );

					if( IsInPrefList( strKey, vtCommunityPrefs ) )
					{
						m_spGadgetInfo.AddCommunitySetting(strKey, strValue);
					}
					else
					{
						logger.Info( "Portlet ID {0} tried to set a community setting named '{1}' that was not found in the list of allowed settings for this web service.  The setting will not be stored to the database.", m_strPortletID, strKey );
					}
				}
			}

			if(null != pAdminSettings)
			{
				hashTbl = m_spHttpRequestParallel.GetNewSettings("CSP-Global-Gadget-Pref");
				if( null != hashTbl )
				{
					IXPEnumerator spEnum = hashTbl.GetKeys();

					while (spEnum.MoveNext())
					{
						String strKey = XPConvert.ToString(spEnum.GetCurrent());
						String strValue = XPConvert.ToString( hashTbl.GetElement( strKey ) );

						// Every key is stored, with no allowed-list check for this realm.
						pAdminSettings.AddAdminGadgetSetting(strKey, strValue);				
					}
				}
			}
		}


		/// <summary>
		/// Linear search with XPStringUtility.Compare that stops at the first match. A null name or
		/// list returns false.
		/// </summary>
		private bool IsInPrefList(string strPrefName, string[] saPrefsList)
		{
			if( null == strPrefName || null == saPrefsList )
			{
				return false;
			}

			int nPrefCount = saPrefsList.Length;
			for(int i=0; i < nPrefCount; i++)
			{
				if( 0 == XPStringUtility.Compare( saPrefsList[i], strPrefName ) )
				{
					return true;
				}
			}

			return false;;
		}

		/// <summary>
		/// Expects the column layout of a PTXML tag: row 0 holds entry types, row 1 names and row 2
		/// values. It returns the value of the first attribute (type 3) named "name", or "" if
		/// there is none. Rows 1 and 2 must be at least as long as row 0.
		/// </summary>
		public static string GetNameAttribute( Object[][] objXML )
		{
			// start at 1 to skip doc fragment rowdata
			for( int i = 1; i < objXML[0].Length; i++ )
			{
				int iType = XPConvert.ToInteger( objXML[0][i] );

				if( 3 == iType ) // attribute
				{
					String strAttribName = XPConvert.ToString( objXML[1][i] );

					if( 0 == strAttribName.CompareTo(c_lpcwstrTagName) )
					{
						return XPConvert.ToString( objXML[2][i] );
					}
				}
			}

			return "";
		}

		/// <summary>
		/// Looks up a value by name in a two-row array of names and percent-encoded values. The
		/// first matching name has its value decoded into bstrOut, and the decoder's result is
		/// returned. It returns false when the array is null or no name matches. With
		/// bEncodePrefName set, the requested name is percent-encoded first, so it can match names
		/// that were stored encoded.
		/// </summary>
		public static bool GetAndDecodeValue(Object[][] vtValues, string lpcwstrPref, XPStringBuilder bstrOut, bool bEncodePrefName)
		{
			if( null != vtValues )
			{
				for( int i = 0, count=vtValues[0].Length; i < count; i++)
				{
					string lpcwstrName = XPConvert.ToString( vtValues[0][i] ); // names are not URLEncoded
					string lpcwstrTestName = lpcwstrPref;

					if( bEncodePrefName )
					{
						lpcwstrTestName = CharsetConverter.WSTR2PercentU( lpcwstrPref );
					}

					if( 0 == lpcwstrName.CompareTo(lpcwstrTestName) )
					{
						string lpcwstrValue = XPConvert.ToString( vtValues[1][i] ); // values are URLEncoded

						return CharsetConverter.PercentUtoBSTR(lpcwstrValue, bstrOut);
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the part of the URL in front of its path, or the whole URL if no path start is found.
		/// </summary>
		/// <param name="sURL"></param>
		/// <returns></returns>
		public static string GetServerFromURL( string sURL )
		{
			URIParser up = new URIParser(sURL);
			up.FindURIReferenceEnd();

			int iPathStart = up.getPathStart();
			if (-1 == iPathStart)
				return sURL; // return so we have something

			return XPStringUtility.Substring( sURL, 0, iPathStart );
		}


		/// <summary>
		/// Resolve path from URL
		/// Escaping, case issues, etc, i.e. everything is up to the supplier of URL
		/// </summary>
		/// <param name="sURL"></param>
		/// <param name="bTrailingSlash">true if it should end in a trailing slash</param>
		/// <returns></returns>
		public static string GetPathFromURL( string sURL, bool bTrailingSlash )
		{
			string sTempURL = sURL;

			URIParser up = new URIParser(sTempURL);
			up.FindURIReferenceEnd();

			logger.Debug( "CSPResponse::GetPathFromURL processing url {0}", sTempURL );

			// first, remove query string
			int iQSLoc = up.getQueryStart();
			logger.Debug( "CSPResponse::GetPathFromURL found query start at index {0}", iQSLoc );
			// The position just before the reported query start is taken as the '?' delimiter, so
			// the cut keeps only the text before it.
			if( -1 != iQSLoc )
			{
				// if has query, remove querystring
				sTempURL = XPStringUtility.Substring(sTempURL, 0, iQSLoc - 1); // first char is always delim
				logger.Debug( "CSPResponse::GetPathFromURL removed query from url {0} to get {1}", sURL, sTempURL );
			}

			// now, remove from begining to there
			int iLastSlash = XPStringUtility.LastIndexOf(sTempURL, '/');
			logger.Debug( "CSPResponse::GetPathFromURL found last slash at index {0}", iLastSlash );

			// A slash only at index 0, as in "/x", means the path is the root: "/" with the flag
			// and "" without it.
			if ( 0 == iLastSlash )
			{
				if ( bTrailingSlash  )
				{
					sTempURL = "/";
				} 
                else
				{
					sTempURL = ""; // this is implied path
				}
			} 
            else if ( -1 != iLastSlash && '/' != XPStringUtility.CharAt(sTempURL, iLastSlash - 1) )
			{
				// first, see if we need to add trailing slash
				if (bTrailingSlash)
				{
					// Moving the end index past the slash makes the substring keep it.
					iLastSlash++; // include last slash
				}

				sTempURL = XPStringUtility.Substring(sTempURL, 0, iLastSlash);
			}
			else if ( bTrailingSlash )
			{
				// first, see if we need to add trailing slash
				sTempURL = sTempURL + '/';
			}

			logger.Debug( "CSPResponse::GetPathFromURL found base URL to be {0}", sTempURL );

			return sTempURL;
		}

		public virtual ITransformer GetTransformer()
		{
			// The transformer is chosen from the lowercased MIME type and the request URL's full
			// path. It can be null for types with no transformer.
			return TransformerMap.GetTransformer( m_strMIMEType, m_spHttpRequestParallel.GetRequestUrl().GetFullPath() );
		}

		public virtual XPArrayList GetTransformedBody(IPTSession spSession, CSPPortletProviderConfig gpcConfigInfo, AppDataState spAppGatewayInfo, int nGatewayID, ITransformer spTransformer )
		{
			// A caller can pass a transformer it already filtered (GetGatewayContent drops JS and
			// CSS ones); otherwise one is looked up from the MIME type.
			if (null == spTransformer)
			{
				spTransformer = GetTransformer();
			}

			if (null == spTransformer)
			{
				ThrowExceptionStatic("CSPResponse.GetTransformedBody, no transformer available for content of type: " + m_strMIMEType, -2147467259);
			}

			int iGadgetID = m_spGadgetInfo.GetObjectID();
			String iGadgetID_str = XPConvert.ToString( iGadgetID );
			int iGadgetType = m_spGadgetInfo.GetClassID();
			int iContainerID = 0;
			// The container ID is sent only for community containers (class 512); every other
			// container gives 0.
			if ( 512 == m_spGadgetInfo.GetPageContainerClassID()) // community
			{
				iContainerID = m_spGadgetInfo.GetPageContainerObjectID();
			}
			String strPortletUUID = gpcConfigInfo.m_strPortletUUID;

			// normally (both types), this is set to the current gateway prefix
			// friendlyGWPrefix is set null if PTGateway instance does not have a friendly prefix
			string friendlyGWPrefix = spAppGatewayInfo.GetFriendlyGatewayURLKeyword();
			// A non-null friendly keyword switches every gateway URL built in this method to the
			// friendly form.
			bool bUseFriendly = !(null == friendlyGWPrefix);
            
			// add the tool curr page id to srouceurl if applicable
			int iCurrentPageID = 0;
			// The page ID goes into gateway URLs only when the provider config asks for it;
			// otherwise it is 0.
			if (gpcConfigInfo.m_blnSendPageID)
			{
				iCurrentPageID = m_spGadgetInfo.GetPageID();
			}


			// base pieces of the url
			string ptgw_uri = bUseFriendly ? spAppGatewayInfo.GetFriendlyGatewayURI() : spAppGatewayInfo.GetGatewayURI();
			string ptgw_uri_secure = bUseFriendly ? spAppGatewayInfo.GetFriendlySecureGatewayURI() : spAppGatewayInfo.GetSecureGatewayURI();

			IOKUrl oKUrl = m_spHttpResponseParallel.GetUrl();

			string sProtocolAuthority = oKUrl.GetProtocolAndAuthority();
			String sFullPath = oKUrl.GetPath();
			int iFullPathLen = sProtocolAuthority.Length + sFullPath.Length;
			XPStringBuilder oSourceURL = new XPStringBuilder(iFullPathLen);
			oSourceURL.Append( sProtocolAuthority );
			oSourceURL.Append( sFullPath );

			// Remove last slash to make this the path.
			oSourceURL.RemoveCharAt( iFullPathLen - 1 );

			string sSourceURL = oSourceURL.ToString();

			string strUser = XPConvert.ToString(spSession.GetSessionInfo().GetCurrentUserID());

			XPArrayList spArrEntries = null;

			// Many HTML transformers will have gotten here first, passing the result in.
			object att = m_spHttpResponseParallel.GetAttachment( "cachedbody" );
			// A previous call on the same response stores the transformed fragment list as an
			// attachment. Reusing it avoids running the transformer again. The loop below changes
			// the working list only with SetElement and Insert, never the cached list object.
			if( null != att )
			{
				spArrEntries = (XPArrayList) ((XPArrayList) att).Clone();

				if( logger.IsDebugEnabled() )
				{
					logger.Debug( "Portlet ID {0}, User ID {1} = CSPResponse.GetTransformedBody, found array of markup fragments in the cache.", m_strPortletID, strUser );
				}
			}
			else
			{
				// body could be String or Binary, unlike old COM api
				string sBody = m_spHttpResponseParallel.GetBodyAsString();

				// Responses read as binary are decoded as UTF-8 before being transformed.
				if( null == sBody )
				{
					sBody = XPEncoding.GetString(m_spHttpResponseParallel.GetBodyAsBinary(), "utf-8");
				}
				
                String strTransformTarget;

                // WML markup calls a per-portlet function "_<id>_FixURLForDalrilia(". HTML calls
                // the PTPortlet object's transformURL, or only makeAbsoluteURL when the portlet
                // has neither a gateway nor a refresh space.
                if( 3 == spTransformer.GetType() ) // WML
				{
                    // For gadget 123 this builds "_123_FixURLForDalrilia(", matching the function
                    // name the WML template defines.
                    XPStringBuilder oWMLStart = new XPStringBuilder( 100 );

                    oWMLStart.Append( '_' );
                    oWMLStart.Append( iGadgetID_str );
                    oWMLStart.Append( c_lpctstrWMLStartFunction );

                    strTransformTarget = oWMLStart.ToString();
				}
				else
				{
					object[] oArgs = new object[] { iGadgetID_str };
					// For gadget 123 with no gateway and no refresh spaces the target is
					// "pt_123.makeAbsoluteURL("; otherwise it is "pt_123.transformURL(".
					if ( ( null == gpcConfigInfo.m_apGatewaySpace    || 0 == gpcConfigInfo.m_apGatewaySpace.Length ) &&
						 ( null == gpcConfigInfo.m_apRefreshSpace    || 0 == gpcConfigInfo.m_apRefreshSpace.Length ) )
					{
						strTransformTarget = XPFormat.Format( c_lpctstrHTMLMakeAbsoluteFunction , oArgs );
					}
					else
					{
						strTransformTarget = XPFormat.Format( c_lpctstrHTMLStartFunction , oArgs );
					}
				}

                #region Portlet Transformation

                long lTransformStart = XPSystem.GetCurrentTimeMilliSec();
				// The transformer splits the body into typed markup fragments, rewriting URLs
				// against the response URL and the redirect and refresh spaces.
				spArrEntries = spTransformer.Transform( sBody, m_spHttpResponseParallel.GetUrl().ToString(), iGadgetID_str, strTransformTarget, m_spRedirectSpace, m_spRefreshSpace );
                logger.Debug( "Portlet ID {0}, User ID {1} = CSPResponse.GetTransformedBody, transformer {2} finished in {3} ms", m_strPortletID, strUser, XPConvert.ToString(  spTransformer.GetType() ), XPConvert.ToString( XPSystem.GetCurrentTimeMilliSec() - lTransformStart ) );

				// A separate clone is cached, so the per-request replacements below stay out of
				// the attachment.
				XPArrayList spArrEntriesClone = (XPArrayList) spArrEntries.Clone();

				// Associate the transformed results with the body.
                m_spHttpResponseParallel.SetAttachment( "cachedbody", spArrEntriesClone );
                #endregion
			}

			object[][] vtUserInfoSettings = null;
			object[][] vtUserSettings = null;
			object[][] vtCommunitySettings = null;
			bool bFoundAutoJSTransformTag = false;

			// The count is fixed before the loop. SetElement keeps the size the same, and the
			// single Insert happens only after the loop.
			int iCount = spArrEntries.GetSize();

			for( int i = 0; i < iCount; i++)
			{
				MarkupFragment oMarkupFragment = (MarkupFragment) spArrEntries.GetElement( i );
				int iType = oMarkupFragment.GetType();
				object oData = oMarkupFragment.GetFragment();

				// An autojstransform placeholder is replaced only outside 508 mode and when the
				// refresh mode is 0; otherwise the fragment is left unchanged. The found flag is
				// set only when a replacement happens.
				if ( 7 == iType )
				{
					// <pt:autojstransform/>
					if ( !spAppGatewayInfo.GetIs508Mode() && 0 == spAppGatewayInfo.GetRefreshMode() )
					{
						// WML gets the formatted script, with the protocol and authority, source
						// URL and both gateway URIs filled into the template.
						if( 3 == spTransformer.GetType() ) // WML
						{
							// handle WML gateway ( script )
							object[] oArgs = new object[]
							{
								iGadgetID_str, sProtocolAuthority, sSourceURL,
								bUseFriendly ? Global.AssembleFriendlyGatewayURI( ptgw_uri, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, "" ) : Global.AssembleGatewayURI( ptgw_uri, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, null ),
								bUseFriendly ? Global.AssembleFriendlyGatewayURI( ptgw_uri_secure, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, "" ) : Global.AssembleGatewayURI( ptgw_uri_secure, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, null )
							};

							object strAutoJSTransform = XPFormat.Format( c_lpctstrWMLFixFunction, oArgs );

							spArrEntries.SetElement( i, new MarkupFragment( (string) strAutoJSTransform ) );
						}
						else
						{
							// HTML Gateway ( pt:autojstransform tag )
							PTXMLTag strAutoJSTransform = GetAutoJSTransformTag( spAppGatewayInfo, m_spGadgetInfo, strPortletUUID, nGatewayID, gpcConfigInfo.m_blnSendPageID, sProtocolAuthority, sSourceURL, false);

							spArrEntries.SetElement( i, new MarkupFragment( strAutoJSTransform ));
						}
						bFoundAutoJSTransformTag = true;
					}
				}
				else if( ( 6 == iType ) || ( 8 == iType ) )
				{
					String strRawURL = XPConvert.ToString( oData );

					// strip off the base url if it's there
					if( null != gpcConfigInfo.m_strGCSBaseURL && XPStringUtility.StartsWith( strRawURL, gpcConfigInfo.m_strGCSBaseURL) )
					{
						strRawURL = XPStringUtility.Substring( strRawURL, gpcConfigInfo.m_strGCSBaseURL.Length, strRawURL.Length );
					}

					// Type 6 goes through the plain gateway URI and type 8 through the secure one.
					string sGateway = ( 6 == iType ? ptgw_uri : ptgw_uri_secure );
					strRawURL = bUseFriendly ? Global.AssembleFriendlyGatewayURI( sGateway, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, strRawURL ) : Global.AssembleGatewayURI( sGateway, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, strRawURL );

					spArrEntries.SetElement( i, new MarkupFragment( strRawURL ) );
				}
				else if( 10 == iType )
				{
					//most likely param data
					String strRawURL = XPConvert.ToString( oData );

					// The URL is wrapped as a javascript: call on the pt_ object named by the
					// gateway ID, not the gadget ID.
					strRawURL = bUseFriendly ? Global.AssembleFriendlyGatewayURI( ptgw_uri, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, strRawURL ) : Global.AssembleGatewayURI( ptgw_uri, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, strRawURL );
					strRawURL = "javascript:void(pt_" + nGatewayID + ".request('" + strRawURL + "'));";

					spArrEntries.SetElement( i, new MarkupFragment( strRawURL ) );
				}
				else if( 9 == iType )
				{
					String strRawURL = XPConvert.ToString( oData );
					// Type 9 fragments are mapped through CSPPortletProvider.GetDalriliaURI with
					// the current gateway info.
					String strPTURL = CSPPortletProvider.GetDalriliaURI( strRawURL, spAppGatewayInfo );

					spArrEntries.SetElement( i, new MarkupFragment( strPTURL ) );
				}
				else if( 2 == iType )
				{
					// Expand special tags
					PTXMLTag tag = (PTXMLTag) oData;
					// The tag's column arrays follow the layout described at GetNameAttribute.
					object[][] pairs = (object[][]) tag.ToObject();

					XPStringBuilder bstrOut = new XPStringBuilder();
					bool bPTXMLTag = false;

					// make sure that there are 'attributes'
					if( pairs[0].Length > 1 )
					{
						// Index 0 of row 1 is taken as the tag name. The length check above
						// guarantees there is at least one entry after the leading fragment row.
						String sTagName = XPConvert.ToString( pairs[1][0] );

						// userinfo tag
						if( 0 == sTagName.CompareTo(CSPResponse.c_lpcwstrTagUserInfo) )
						{
							bPTXMLTag = true; // always replace

							String strName = GetNameAttribute( pairs );						

							if( null == strName || 0 == strName.Length )
							{
								logger.Info( "Portlet ID {0}, User ID {1} = no pt:name attribute found for pt:userInfo tag at row {2}", m_strPortletID, strUser, XPConvert.ToString( i ) );
							}
							else
							{
								logger.Debug( "Portlet ID {0}, User ID {1} = found pt:userInfo tag at row {2}, pt:name={3}", m_strPortletID, strUser, XPConvert.ToString( i ), strName );

								// Each settings group is looked up at most once per call, and only
								// when a tag of that kind appears.
								if( null == vtUserInfoSettings )
								{
									vtUserInfoSettings = spSession.GetUserInfo().LookupUserInfoSettings( gpcConfigInfo.m_vtUserInfoSettings );
								}

								if( !GetAndDecodeValue( vtUserInfoSettings, strName, bstrOut, false ) )
								{
									logger.Info( "Portlet ID {0}, User ID {1} = No value found for {2}.  Did you configure the web service to send this UserInfo setting?", m_strPortletID, strUser, strName );
								}
							}					
						}
						else if( 0 == sTagName.CompareTo(CSPResponse.c_lpcwstrTagUserSetting) )
						{
							bPTXMLTag = true; // always replace

							String strName = GetNameAttribute( pairs );						

							if( null == strName || 0 == strName.Length )
							{
								logger.Info( "Portlet ID {0}, User ID {1} = no pt:name attribute found for pt:userSetting tag at row {2}", m_strPortletID, strUser, XPConvert.ToString( i ) );
							}
							else
							{
								logger.Debug( "Portlet ID {0}, User ID {1} = found pt:userSetting tag at row {2}, name={3}", m_strPortletID, strUser, XPConvert.ToString( i ), strName );

								if( null == vtUserSettings )
								{
									vtUserSettings = m_spGadgetInfo.LookupPersonalSettings( gpcConfigInfo.m_vtUserPrefs );
								}

								// User and community settings are matched by percent-encoded name,
								// while userInfo names are compared as they are.
								if( !GetAndDecodeValue( vtUserSettings, strName, bstrOut, true ) )
								{
									logger.Info( "Portlet ID {0}, User ID {1} = No value found for {2}.  Did you configure the web service to send this personal setting?", m_strPortletID, strUser, strName );
								}
							}							
						}
						else if( 0 == sTagName.CompareTo(CSPResponse.c_lpcwstrTagCommunitySetting) )
						{
							bPTXMLTag = true; // always replace

							String strName = GetNameAttribute( pairs );						

							if( null == strName || 0 == strName.Length )
							{
								logger.Info( "Portlet ID {0}, User ID {1} = no pt:name attribute found for pt:communitySetting tag at row {2}", m_strPortletID, strUser, XPConvert.ToString( i ) );
							}
							else
							{
								logger.Debug( "Portlet ID {0}, User ID {1} = found pt:communitySetting tag at row {2}, name={3}", m_strPortletID, strUser, XPConvert.ToString( i ), strName );

								if( null == vtCommunitySettings )
								{
									vtCommunitySettings = m_spGadgetInfo.LookupCommunitySettings( gpcConfigInfo.m_vtCommunityPrefs );
								}

								if( !GetAndDecodeValue( vtCommunitySettings, strName, bstrOut, true ) )
								{
									logger.Info( "Portlet ID {0}, User ID {1} = No value found for {2}.  Did you configure the web service to send this community setting?", m_strPortletID, strUser, strName );
								}
							}							
						}
					}

					// Recognized tags are always replaced, with an empty string when the name or
					// value was missing. Tags with other names keep their original fragment.
					if( bPTXMLTag )
					{
						String strData = bstrOut.ToString();
						spArrEntries.SetElement( i, new MarkupFragment( strData ) );
						logger.Debug( "Portlet ID {0}, User ID {1} = replaced tag at row {2} with value={3}", m_strPortletID, strUser, XPConvert.ToString( i ), strData );
					}
				}
			}

			// non gateway call and autojstransform tag was not present
			if( !m_bIsGatewayRequest && !bFoundAutoJSTransformTag && 1 == spTransformer.GetType() && !spAppGatewayInfo.GetIs508Mode() && 0 == spAppGatewayInfo.GetRefreshMode() )
			{
				// HTML Gateway ( pt:autojstransform tag )
				PTXMLTag strAutoJSTransform = GetAutoJSTransformTag( spAppGatewayInfo, m_spGadgetInfo, strPortletUUID, nGatewayID, gpcConfigInfo.m_blnSendPageID, sProtocolAuthority, sSourceURL, false );
				// Non-gateway HTML renders that did not replace a placeholder get the tag at index
				// 0, which shifts every other fragment by one. The 508 and refresh-mode conditions
				// are the same as in the loop.
				spArrEntries.Insert( 0, new MarkupFragment( strAutoJSTransform ) );
			}


			// A non-empty CSP-Title-Bar header is percent-decoded and appended as the last
			// fragment, with type 5.
			string vtTitle = m_spHttpResponseParallel.GetResponseHeaders().GetHeader( c_bstrtCSPTitleBar );
			if( null != vtTitle && vtTitle.Length > 0 )
			{
				XPStringBuilder bsTitle = new XPStringBuilder( vtTitle.Length );
				CharsetConverter.PercentUtoBSTR( vtTitle, bsTitle );
				MarkupFragment vtMarkupTitle = new MarkupFragment(bsTitle.ToString(), 5);

				spArrEntries.Add( vtMarkupTitle );
			}

			return spArrEntries;
		}


		/// <summary>
		/// Builds the reply for a gateway request. It first rewrites a redirect Location, then
		/// creates the outgoing headers. Text responses that are not streamed return transformed
		/// fragments; everything else returns raw bytes.
		/// </summary>
		public virtual IPTContent GetGatewayContent(IPTSession spSession, CSPPortletProviderConfig gpcConfigInfo, AppDataState spAppGatewayInfo, int nGatewayID)
		{
			// Need this info regardless of DOM or GW mode
			string strGatewayURL = null;
			int lRefreshMode;

			// we dont need redirect info for normal responses

			// response code
			if( IsHTTPRedirectCode( m_ResponseCode ) )
			{
				// strGatewayURL stays null when there is no redirect or no Location header.
				string vtRedirect = m_spHttpResponseParallel.GetResponseHeaders().GetHeader( STR_LOCATIONHEADER );
				if ( null == vtRedirect || 0 == vtRedirect.Length )
				{
					logger.Warn( "Portlet ID {0}, User ID {1} = CSPResponse.GetGatewayContent : a response had a redirect code without a Location header.", m_strPortletID, XPConvert.ToString( spSession.GetSessionInfo().GetCurrentUserID() ) );
				}
				else
				{
					// Portal-scheme locations are mapped directly. Other locations are resolved
					// against the response URL, so a relative "next" becomes absolute.
					if ( CSPPortletProvider.IsDalriliaURI( vtRedirect ) )
					{
						strGatewayURL = CSPPortletProvider.GetDalriliaURI( vtRedirect, spAppGatewayInfo );
					}
					else
					{
						string strBaseURL = m_spHttpResponseParallel.GetUrl().ToString();

						XPStringBuilder pstrCombinedURLs = new XPStringBuilder(strBaseURL.Length + vtRedirect.Length);
						URIComparator.CombineURIs( strBaseURL, vtRedirect, pstrCombinedURLs );
						strGatewayURL = pstrCombinedURLs.ToString();
					}

					// handle rewriting the redirect URL to go through the gateway
					if( m_spRedirectSpace.Match( InternalSession.GetHttpService().CreateUrl( strGatewayURL ) ) )
					{
						// build the new ptgw URL
						string destinationURL;

						// Reached only when the resolved target lies inside the redirect space.
						// Targets outside keep the plain absolute URL.
						string friendlyGWPrefix = spAppGatewayInfo.GetFriendlyGatewayURLKeyword();
						bool bUseFriendly = !(null == friendlyGWPrefix);

                        // add the tool curr page id to srouceurl if applicable
						int iCurrentPageID = 0;
						if (gpcConfigInfo.m_blnSendPageID)
						{
							iCurrentPageID = m_spGadgetInfo.GetPageID();
						}

						int containerRef = 0;
						if ( 512 ==  m_spGadgetInfo.GetPageContainerClassID() ) // community
						{
							containerRef = m_spGadgetInfo.GetPageContainerObjectID();
						}

						//https
						if ('S' == XPStringUtility.CharAt( strGatewayURL, 4 ) || 's' == XPStringUtility.CharAt( strGatewayURL, 4 ) )
						{
							destinationURL = bUseFriendly ? Global.AssembleFriendlyGatewayURI( spAppGatewayInfo.GetFriendlySecureGatewayURI(), nGatewayID, m_spGadgetInfo.GetClassID(), containerRef, iCurrentPageID, "" ) : Global.AssembleGatewayURI( spAppGatewayInfo.GetSecureGatewayURI(), nGatewayID, m_spGadgetInfo.GetClassID(), containerRef, iCurrentPageID, "" );
						}
						else
						{
							//http
							destinationURL = bUseFriendly ? Global.AssembleFriendlyGatewayURI( spAppGatewayInfo.GetFriendlyGatewayURI(), nGatewayID, m_spGadgetInfo.GetClassID(), containerRef, iCurrentPageID, "" ) : Global.AssembleGatewayURI( spAppGatewayInfo.GetGatewayURI(), nGatewayID, m_spGadgetInfo.GetClassID(), containerRef, iCurrentPageID, "" );
						}

						// Must escape the URI, since the ?#&= would cause trouble since this will be treated as a param value.
						destinationURL += Global.PTGatewayEncode( strGatewayURL );

						// The original target is gateway-encoded and appended to the gateway base,
						// and that becomes the Location sent on.
						strGatewayURL = destinationURL;
					}
				}
			}

			// If refreshMode is '1' then we yield to the machine rules, else pass-through ( mode 0 or 2 )
			string strResponseLocation;
			// Refresh mode 1 passes "0" as the last argument, and any other mode passes null.
			if (1 == (lRefreshMode = spAppGatewayInfo.GetRefreshMode()))
			{
				strResponseLocation = GatewayHeaderParser.CreateOutgoingResponseHeaders(m_spHttpResponseParallel,  spAppGatewayInfo.GetViaServerName(), strGatewayURL, STR_ZERO);
			}
			else
			{
				strResponseLocation = GatewayHeaderParser.CreateOutgoingResponseHeaders(m_spHttpResponseParallel,  spAppGatewayInfo.GetViaServerName(), strGatewayURL, null);
			}

			// the Streaming response header indicates whether to stream the http response body whether it's binary or not. ( Applies to the modes described above ).
			string vtStreamingOn = m_spHttpResponseParallel.GetResponseHeaders().GetHeader( c_strPTGWStreaming );
			// Streaming is on only when the header is present and equals "yes" ignoring case.
			bool bPTGWStreamingOn = ( null != vtStreamingOn ) && XPStringUtility.EqualsIgnoreCase( vtStreamingOn, c_strPTGWStreaming_Yes );

			// get the type of this response
			ITransformer spTransformer = GetTransformer();
			if ( null != spTransformer )
			{
				// JS and CSS transformers are dropped when the config disables them, so those
				// responses go out through the binary path unchanged.
				if ( !gpcConfigInfo.m_bTransformJS && 4 == spTransformer.GetType() ) // JS
				{
					spTransformer = null;
				}

				if ( !gpcConfigInfo.m_bTransformCSS && null != spTransformer && 6 == spTransformer.GetType() ) // CSS
				{
					spTransformer = null;
				}
			}
			// Text means a transformer is still available after that filtering.
			bool bIsText = null != spTransformer;
			logger.Debug( "Portlet ID " + m_strPortletID + ", User ID {0} = CSPResponse.GetGatewayContent : Content-Type={1}, PTGW-Streaming={2}, bPTGWStreamingOn={3}, bIsText={4}",
				XPConvert.ToString( spSession.GetSessionInfo().GetCurrentUserID() ), m_strMIMEType, vtStreamingOn, XPConvert.ToString( bPTGWStreamingOn ), XPConvert.ToString(bIsText));

			#region GW Mode
			// Transformed (DOM) output needs a text type and no PTGW-Streaming request.
			if( !bPTGWStreamingOn && bIsText )
			{
				// DOM Mode
				bool bIsHosted = gpcConfigInfo.m_bUseHostedDisplayMode;
				string displayModeHeader = m_spHttpResponseParallel.GetResponseHeaders().GetHeader( CSP_DISPLAY_MODE_HEADER );
				if (null != displayModeHeader)
				{
					// The header only flips the configured default: "Single" turns hosting off and
					// "Hosted" turns it on. Other values leave it as configured.
					if (bIsHosted && XPStringUtility.EqualsIgnoreCase( displayModeHeader, DISPLAY_MODE_SINGLE ) )
					{
						bIsHosted = false;
					}
					else if (!bIsHosted && XPStringUtility.EqualsIgnoreCase( displayModeHeader, DISPLAY_MODE_HOSTED ))
					{
						bIsHosted = true;
					}
				}

				// Hosting is kept only for the HTML transformer type.
				if (bIsHosted && spTransformer.GetType() != 1) // HTML
				{
					// can't use hosted mode with other types
					bIsHosted = false;
				}

				// Ignore "Single" portlet rendering mode for header-only responses
				if (bIsHosted && !HasMessageBody(m_ResponseCode))
				{
				    // For example, a 204 or 304 response cannot be hosted, whatever the header
				    // says.
				    logger.Debug("Disabling hosted mode due to non-message-body response code: " + m_ResponseCode);
				    bIsHosted = false;
				}

				logger.Debug( "Portlet ID {0}, User ID {1} = CSPResponse.GetGatewayContent : CSP-Display-Mode={2}, bIsHosted={3}", m_strPortletID, XPConvert.ToString( spSession.GetSessionInfo().GetCurrentUserID() ), displayModeHeader, XPConvert.ToString(bIsHosted) );

				// The filtered transformer is passed in, so GetTransformedBody does not look one
				// up again.
				XPArrayList spArrEntries = GetTransformedBody(spSession, gpcConfigInfo, spAppGatewayInfo, nGatewayID, spTransformer);

				// Always deliver object arrays only to the connector
				object[][] objGatewayBody = MarkupFragment.ConvertListToObjectArray( spArrEntries );

				// Create a HostedResponse response.
				return new GatewayContent( m_strMIMEType, strResponseLocation, m_ResponseCode, bIsHosted, objGatewayBody );
			}
			else
			{
				// a) Binary
				// b) GWStream
				// CONTENT-MODE
				byte[] objBody = m_spHttpResponseParallel.GetBodyAsBinary();
				
				// If this is a streamed response, the body will be empty
				bool bIsStreaming = null != m_spHttpResponseParallel.GetResponseHeaders().GetHeader("PT-Stream-ID");

				// If the response is streamed but the body is empty, the binary gateway module did not take the stream; return an explanatory message.
				if (!( objBody.Length >= 1 || !bIsStreaming) )
				{
					// A streamed response with a zero-length body gets this message. A
					// non-streamed empty body is returned as it is.
					objBody = XPEncoding.GetBytes("Binary gateway module is not installed. This is a problem with portal installation.", "UTF-8");
				}

				// Return content response.
				return new GatewayContent( m_strMIMEType, strResponseLocation, m_ResponseCode, objBody );
			}
			#endregion
		}

		/// <summary>
		/// A null UI accepts any type, and a UI with no MIME list accepts none. Otherwise the
		/// response type must equal one of the UI's types exactly, ignoring case.
		/// </summary>
		public virtual bool DoesUISupportMediaType(IPTUserInterface spUI)
		{
			if( null == spUI)
			{
				return true;
			}
			else
			{
				// Get the supported media types from the UI.
				object[] vtMimeTypes = spUI.GetMIMETypes();

				if( null == vtMimeTypes)
				{
					return false;
				}

				// Check if the MIME type is supported.
				int iCount = vtMimeTypes.Length;
				for( int i = 0; i < iCount; i++)
				{
					string strSupportedMIMEType = XPConvert.ToString( vtMimeTypes[i] );
					if( 0 == XPStringUtility.CompareIgnoreCase(strSupportedMIMEType, m_strMIMEType ) )
					{
						logger.Debug( "CSPResponse.DoesUISupportMediaType : found supported type={0}", m_strMIMEType );
						return true;
					}
				}
				
				// Not supported
				logger.Warn( "CSPResponse.DoesUISupportMediaType : unsupported type={0}", m_strMIMEType );
				return false;
			}
		}

		/// <summary>
		/// Only categories 4 and 5 count. For example, 404 and 503 are true, while 302, 99
		/// (category 0) and 600 (category 6) are false.
		/// </summary>
		public static bool IsHTTPErrorCode( int HTTPCode )
		{
			switch(HTTPCode / LNG_HTTPCODECATEGORY_MULTIPLIER)
			{
				case LNG_HTTPCODECATEGORY_CLIENTERROR:
				case LNG_HTTPCODECATEGORY_SERVERERROR:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Only 301, 302, 303 and 307 count as redirects. 304 and 308 return false.
		/// </summary>
		public static bool IsHTTPRedirectCode( int lResponseCode )
		{
			if( 302 == lResponseCode
				|| 301 == lResponseCode
				|| 303 == lResponseCode
				|| 307 == lResponseCode
				)
			{
				return true;
			}

			return false;
		}
		
		public static bool HasMessageBody( int lResponseCode ) 
        {
            // All 1xx codes, 204 and 304 have no body. Every other code returns true, including 0
            // and any 4xx or 5xx.
            switch( (int) ( lResponseCode / 100 ) )
            {
                case 1:
                    // 100-199 Informational
                    return false;
                case 2:
                    switch( lResponseCode )
                    {
                        case 204:
                            // No Content
                            return false;
                        default:
                            return true;
                    }
                case 3:
                    switch( lResponseCode )
                    {
                        case 304:
                            // Not Modified
                            return false;
                        default:
                            return true;
                    }

                default:
                    return true;
            }
        }

		
		/// <summary>
		/// Builds the script that creates the client-side PTPortlet object for a portlet.
		/// </summary>
		/// <param name="spAppGatewayInfo"></param>
		/// <param name="spGadgetInfo"></param>
		/// <param name="strPortletUUID"></param>
		/// <param name="nGatewayID"></param>
		/// <param name="bSendPageID"></param>
		/// <param name="sSourceURLServer"></param>
		/// <param name="sSourceURL"></param>
		/// <param name="bCollapsed"></param>
		/// <returns></returns>
		public static string GetPTPortletConstructor( AppDataState spAppGatewayInfo, IPTGadgetInfo spGadgetInfo, string strPortletUUID, int nGatewayID, bool bSendPageID, string sSourceURLServer, string sSourceURL, bool bCollapsed)
		{
			// Fills the constructor template with the portlet's identity, its source URLs and
			// gateway URLs built the same way as in GetTransformedBody.
			int iPortletID = spGadgetInfo.GetObjectID();

			String sPortletID = XPConvert.ToString( iPortletID );
			int iGadgetType = spGadgetInfo.GetClassID();
			int iContainerID = 0;
			if ( 512 == spGadgetInfo.GetPageContainerClassID()) // community
			{
				iContainerID = spGadgetInfo.GetPageContainerObjectID();
			}

			// record info for friendly urls
			string friendlyGWPrefix = spAppGatewayInfo.GetFriendlyGatewayURLKeyword();
			bool bUseFriendly = !(null == friendlyGWPrefix);
			string gw_uri = bUseFriendly ? spAppGatewayInfo.GetFriendlyGatewayURI() : spAppGatewayInfo.GetGatewayURI();
			string gw_uri_secure = bUseFriendly ? spAppGatewayInfo.GetFriendlySecureGatewayURI() : spAppGatewayInfo.GetSecureGatewayURI();
			string gw_get_refresh = bUseFriendly ? spAppGatewayInfo.GetFriendlyGetRefreshURI() : spAppGatewayInfo.GetRefreshURI();

			// add the tool curr page id to srouceurl if applicable
			int iCurrentPageID = 0;
			if (bSendPageID)
			{
				iCurrentPageID = spGadgetInfo.GetPageID();
			}

			string strPortletName = spGadgetInfo.GetLocalizedPortletName();

			// The array order is the placeholder order: ID twice, UUID, escaped name, container
			// element ID, server source URL, source URL, gateway URI, secure gateway URI,
			// collapsed flag and refresh URI. The non-friendly refresh URI always uses the page
			// ID, whatever bSendPageID says.
			object[] args = new object[]
			{
				sPortletID, //_0
				sPortletID,
				strPortletUUID,
				PortletProviderConstants.escapeJS( strPortletName ),
				"pt-portlet-content-" + sPortletID,
				sSourceURLServer,
				sSourceURL,
				bUseFriendly ? Global.AssembleFriendlyGatewayURI( gw_uri, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, "" ) : Global.AssembleGatewayURI( gw_uri, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, null ),
				bUseFriendly ? Global.AssembleFriendlyGatewayURI( gw_uri_secure, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, "" ) : Global.AssembleGatewayURI( gw_uri_secure, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, null ),
				bCollapsed ? STR_TRUE : STR_FALSE,
				bUseFriendly ? Global.AssembleFriendlyGatewayURI( gw_get_refresh, nGatewayID, iGadgetType, iContainerID, iCurrentPageID, "" ) : Global.AssembleGatewayURI( gw_get_refresh, nGatewayID, iGadgetType, iContainerID, spGadgetInfo.GetPageID(), null )
			};

			// The result is a complete script element to place in the page.
			return XPFormat.Format( c_strPTPortletConstructor, args );
		}

		/// <summary>
		/// Builds the <pt:autojstransform/> tag with the portlet's attributes and gateway URLs.
		/// </summary>
		/// <param name="spAppGatewayInfo"></param>
		/// <param name="spGadgetInfo"></param>
		/// <param name="strPortletUUID"></param>
		/// <param name="nGatewayID"></param>
		/// <param name="bSendPageID"></param>
		/// <param name="sSourceURLServer"></param>
		/// <param name="sSourceURL"></param>
		/// <param name="bCollapsed"></param>
		/// <returns></returns>
		public static PTXMLTag GetAutoJSTransformTag( AppDataState spAppGatewayInfo, IPTGadgetInfo spGadgetInfo, string strPortletUUID, int nGatewayID, bool bSendPageID, string sSourceURLServer, string sSourceURL, bool bCollapsed)
		{
			// Create a DOM-representative of the expected script, to be passed as an argument to the PTXML Tag filter
			XPArrayList spArrEntries = new XPArrayList();

			// tag_start
			object[] oElt = new object[3];
			// Each row is [kind, name, value]. Kind 1 opens the tag with its name, kind 3 rows are
			// attributes, and a kind 2 row closes it.
			oElt[0] = 1;
			oElt[1] = "standard.autojstransform";
			spArrEntries.Add( oElt );

			int iGadgetID = spGadgetInfo.GetObjectID();
			String iGadgetID_str = XPConvert.ToString( iGadgetID );
			int iGadgetType = spGadgetInfo.GetClassID();

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "objectid";
			oElt[2] = iGadgetID_str;
			spArrEntries.Add( oElt );

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "portletuuid";
			oElt[2] = strPortletUUID;
			spArrEntries.Add( oElt );

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "portletname";
			oElt[2] = spGadgetInfo.GetLocalizedPortletName();
			spArrEntries.Add( oElt );

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "portletcontainer";
			oElt[2] = "pt-portlet-content-" + iGadgetID_str;
			spArrEntries.Add( oElt );

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "serversourceurl";
			oElt[2] = sSourceURLServer;
			spArrEntries.Add( oElt );

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "sourceurl";
			oElt[2] = sSourceURL;
			spArrEntries.Add( oElt );

			// record info for friendly urls, see above
			string friendlyGWPrefix = spAppGatewayInfo.GetFriendlyGatewayURLKeyword();
			bool bUseFriendly = !(null == friendlyGWPrefix);
			string gw_uri, gw_uri_secure, gw_get_refresh;

			int iContainerRef = 0;
			if ( 512 == spGadgetInfo.GetPageContainerClassID() ) // community
			{
				iContainerRef = spGadgetInfo.GetPageContainerObjectID();
			}

			// add the tool curr page id to srouceurl if applicable
			int iCurrentPageID = 0;
			if (bSendPageID)
			{
				iCurrentPageID = spGadgetInfo.GetPageID();
			}

			// The friendly and plain branches build the same three URLs. In both, the refresh URL
			// always carries the real page ID, while the other two use the page ID only when
			// bSendPageID is set.
			if (bUseFriendly)
			{
				gw_uri = spAppGatewayInfo.GetFriendlyGatewayURI();
				gw_uri_secure = spAppGatewayInfo.GetFriendlySecureGatewayURI();
				gw_get_refresh = spAppGatewayInfo.GetFriendlyGetRefreshURI();

				gw_uri = Global.AssembleFriendlyGatewayURI( gw_uri, nGatewayID, iGadgetType, iContainerRef, iCurrentPageID, null );
				gw_uri_secure = Global.AssembleFriendlyGatewayURI( gw_uri_secure, nGatewayID, iGadgetType, iContainerRef, iCurrentPageID, null );
				gw_get_refresh = Global.AssembleFriendlyGatewayURI( gw_get_refresh, nGatewayID, iGadgetType, iContainerRef, spGadgetInfo.GetPageID(), null );
			}
			else
			{
				gw_uri = spAppGatewayInfo.GetGatewayURI();
				gw_uri_secure = spAppGatewayInfo.GetSecureGatewayURI();
				gw_get_refresh = spAppGatewayInfo.GetRefreshURI();

				gw_uri = Global.AssembleGatewayURI( gw_uri, nGatewayID, iGadgetType, iContainerRef, iCurrentPageID, null );
				gw_uri_secure = Global.AssembleGatewayURI( gw_uri_secure, nGatewayID, iGadgetType, iContainerRef, iCurrentPageID, null );
				gw_get_refresh = Global.AssembleGatewayURI( gw_get_refresh, nGatewayID, iGadgetType, iContainerRef, spGadgetInfo.GetPageID(), null );
			}

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "gatewayuri";
			oElt[2] = gw_uri;
			spArrEntries.Add( oElt );

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "securegatewayuri";
			oElt[2] = gw_uri_secure;
			spArrEntries.Add( oElt );

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "refreshurl";
			oElt[2] = gw_get_refresh;
			spArrEntries.Add( oElt );

			// attrib
			oElt = new object[3];
			oElt[0] = 3;
			oElt[1] = "collapsed";
			oElt[2] = bCollapsed ? STR_TRUE : STR_FALSE;
			spArrEntries.Add( oElt );

			// tag end
			oElt = new object[3];
			// The closing row has no name or value.
			oElt[0] = 2;
			spArrEntries.Add( oElt );

			// The row list is wrapped as a tag so the fragment pipeline can treat it like any
			// other PTXML tag.
			PTXMLTag tag = new PTXMLTag( spArrEntries );
			return tag;
		}

		private bool PassStreamToBinaryGatewayFilter()
		{
			// This method sets the Binary Gateway Filter into action.
			// This filter will stream the contents out at runtime, eliminating the need to buffer up
			// the entire contents in memory.
			// This would only set the interceptor setting, the controller code will do the actual job of
			// stream the contents out at runtime.

			IOKHttpInputStream inStream = m_spHttpResponseParallel.GetResponseStream();

			// Advertise this OKHttpInputStream instance with the StreamManager.
			int iStreamID = Global.GATEWAY_STREAM_MANAGER.Put( inStream );
			// The manager's integer ID is what the binary gateway filter later uses to retrieve
			// this stream.
			String strStreamID = XPConvert.ToString( iStreamID );

			// Set the custom header with the Stream ID.
			m_spHttpResponseParallel.GetResponseHeaders().RemoveHeader( "PT-Stream-ID" );
			// Removing the header before setting it leaves exactly one PT-Stream-ID value.
			// GetGatewayContent checks this header to tell streamed responses apart.
			m_spHttpResponseParallel.GetResponseHeaders().SetHeader( "PT-Stream-ID", strStreamID );

			logger.Debug( "PassStreamToBinaryGatewayFilter() - Added custom header: [PT-Stream-ID={0}]", strStreamID );

			// Always true; the constructor does not use the result.
			return true;
		}

	}
}
