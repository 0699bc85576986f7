/*
 * Wraps an outgoing server HTTP request to a remote content server and adds CSP headers to it. The
 * constructor sets caching, cookies, timeout, method, locale and aggregation mode, and starts a
 * cache key made of mode and locale. ForwardHeaders, AddBody, Load, AddGatewaySpecificConfig,
 * AddSessionToken and AddActivityRights then add headers, settings collections and body to the
 * same request. Load, AddGatewaySpecificConfig and AddActivityRights also append segments to the
 * shared m_CacheKey builder, so the key depends on the order of those calls. StoreAndDetach or one
 * of the Submit overloads then sets the protocol header and the public key, appends the private
 * segment and hands the request on. ShouldStream decides whether a response is streamed or
 * collected first.
 */
using System;

using com.dalrilia.openfoundation.io;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.http;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.webservice;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.security;

namespace com.dalrilia.server.impl.portlet.providers
{
	//
	//     acts as an HTTP request with extra CSP methods for adding settings and 
	//     "environment variables" via CSP headers
	//*************************************************************************

	public class CSPRequest : PTBase, IOKHttpEventProcessor
	{
        /// <summary>
        /// Length of the longest possible CSP-Can-Set value, with all five tokens and four
        /// separators: 11+4+12+5+13+4 = 49 characters. Load uses it as the builder capacity, so
        /// that builder never has to grow.
        /// </summary>
        private static readonly int INT_MAX_CANSET_LEN = g_lpctstrCanSetGadgetUser.Length + g_lpctstrCanSetUser.Length + g_lpctstrCanSetGadgetRealm.Length + g_lpctstrCanSetRealm.Length + g_lpctstrCanSetGlobalGadget.Length + (4 * g_lpctstrCanSetSeparator.Length);
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(CSPRequest));

        /// <summary>
        /// Header names passed as the "can set" argument of AddSettingsCollection. Load passes each
        /// one only when the matching bCanSet flag is true and an empty string otherwise. The
        /// session one is always passed.
        /// </summary>
        public const string STR_SETUSERPREFS = "CSP-Set-User-Pref";
        public const string STR_SETREALMPREFS = "CSP-Set-Realm-Pref";
        public const string STR_SETGADGETREALMPREFS = "CSP-Set-Gadget-Realm-Pref";
        public const string STR_SETGADGETREALMUSERPREFS = "CSP-Set-Gadget-Realm-User-Pref";
		public const string STR_SETGLOBALGADGETPREFS = "CSP-Set-Global-Gadget-Pref";
		public const string STR_SETSESSIONPREFS = "CSP-Set-Session-Pref";
		
		/// <summary>
		/// Names of the settings collections that Load adds to the request, one for each settings
		/// level.
		/// </summary>
		public const string STR_USERPREFS = "CSP-User-Pref";
		public const string STR_USERINFOSETTINGS = "CSP-User-Info";
		public const string STR_REALMPREFS = "CSP-Realm-Pref";
		public const string STR_GLOBALGADGETPREFS = "CSP-Global-Gadget-Pref";
		public const string STR_GADGETREALMPREFS = "CSP-Gadget-Realm-Pref";
        public const string STR_GADGETREALMUSERPREFS = "CSP-Gadget-Realm-User-Pref";
		public const string STR_SESSIONPREFS = "CSP-Session-Pref";

		/// <summary>
		/// Header that carries the comma-joined name=value string built by
		/// AddGatewaySpecificConfig.
		/// </summary>
		public const string STR_GATEWAYSPECIFICCONFIG = "CSP-Gateway-Specific-Config";
		public const string STR_CSP_GATEWAY_TYPE = "CSP-Gateway-Type";
		public const string STR_CSP_GATEWAY_TYPE_VALUE = "Dalrilia";

		public const string STR_ACCEPTLANGUAGE = "Accept-Language";
		
		/// <summary>
		/// Set on the request by StoreAndDetach and by both Submit overloads just before the cache
		/// keys are fixed.
		/// </summary>
		public const string STR_CSP_PROTOCOL_VERSION = "CSP-Protocol-Version";
		public const string STR_CSP_VERSION_1_3 = "1.3";

		//session token sent when the gateway requests that to be sent via a header (versus through url query parameter or body of Form POST)
		public const string STR_CSP_SESSION_TOKEN = "CSP-Session-Token";

		//string sent that lists which activity rights the user has
		public const string STR_CSP_ACTIVITY_RIGHTS = "CSP-Activity-Rights";

		//separator for list of activity right names
		public const string g_lpctstrActivityRightSeparator = ", ";
		
		//the username contained in the CV, when using the "Start URI's CV" mechanism of authentication
		public const string STR_USERINFO_CV_USERNAME = "CredentialVaultUsername";
		/// <summary>
		/// Entries that Load adds to the user-info collection when lockbox credentials exist. The
		/// encryption-type entry holds either the Base64 or the RSA value below, so the receiver
		/// knows how the password entry was encoded.
		/// </summary>
		public const string STR_USERINFO_CV_PASSWORD = "CredentialVaultPassword";
		public const string STR_USERINFO_CV_ENCRYPTIONTYPE = "CredentialVaultEncryptionType";
		public const string STR_CV_ENCRYPTIONTYPE_BASE64 = "Base64";
		public const string STR_CV_ENCRYPTIONTYPE_RSA = "RSA";
		/// <summary>
		/// Charset name used to turn the lockbox password into bytes before Base64 encoding.
		/// </summary>
		public const string UTF8_STRING_NAME = "UTF-8"; // do not delete


        /// <summary>
        /// The constructor sets the aggregation-mode header to Multiple or Single, depending on
        /// bIsMultiple.
        /// </summary>
        public const string STR_CSP_AGGREGATION_MODE = "CSP-Aggregation-Mode";
        public const string STR_CSP_MULTIPLE_AGGREGATION = "Multiple";
        public const string STR_CSP_SINGLE_AGGREGATION = "Single";

        /// <summary>
        /// Prefixes for the gateway-specific-config value. Only the first has no leading comma, so
        /// appending them in order gives a list such as
        /// "PT-User-Name=&lt;name&gt;,PT-User-ID=&lt;id&gt;,PT-Stylesheet-URI=...".
        /// </summary>
        public const string STR_GSC_USER_NAME = "PT-User-Name=";
        public const string STR_GSC_USER_ID = ",PT-User-ID=";
        public const string STR_GSC_STYLESHEET_URI = ",PT-Stylesheet-URI=";
        public const string STR_GSC_HOSTPAGE_URI = ",PT-Hostpage-URI=";
        public const string STR_GSC_COMMUNITY_ID = ",PT-Community-ID=";
        public const string STR_GSC_GADGET_ID = ",PT-Gadget-ID=";
        public const string STR_GSC_GATEWAY_VERSION = ",PT-Gateway-Version=";
        public const string STR_GSC_CONTENT_MODE = ",PT-Content-Mode=";
        public const string STR_GSC_RETURN_URI = ",PT-Return-URI=";
        public const string STR_GSC_TIME_ZONE = ",PT-Time-Zone=";
        public const string STR_GSC_IMAGESERVER_URI = ",PT-Imageserver-URI=";
        public const string STR_GSC_USER_CHARSET = ",PT-User-Charset=";
        public const string STR_GSC_PAGE_ID = ",PT-Page-ID=";
        public const string STR_GSC_COMMUNITY_ACL = ",PT-Community-ACL=";
        public const string STR_GSC_SOAP_API_URI = ",PT-SOAP-API-URI=";
        public const string STR_GSC_PORTAL_UUID = ",PT-Portal-UUID=";
        public const string STR_GSC_CLASS_ID = ",PT-Class-ID=";
        public const string STR_GSC_UI_TYPE = ",PT-UI-Type=";
        public const string STR_GSC_SUBPORTAL_ID = ",PT-Subportal-ID=";
        public const string STR_GSC_ALIGNMENT = ",PT-Alignment=";
        public const string STR_GSC_GUESTUSER = ",PT-Guest-User=";
        /// <summary>
        /// Values of PT-Guest-User, chosen by CheckCurrentUserIsGuest.
        /// </summary>
        public const string STR_GSC_ISGUESTUSER = "1";
        public const string STR_GSC_ISNOTGUESTUSER = "0";
        /// <summary>
        /// Load sends the can-set tokens in this order, joined by the separator. When no flag is
        /// set, the header value is "None".
        /// </summary>
        public const string STR_CSP_CANSET = "CSP-Can-Set";
        public const string g_lpctstrCanSetGadgetUser = "Gadget-User";
        public const string g_lpctstrCanSetUser = "User";
        public const string g_lpctstrCanSetGadgetRealm = "Gadget-Realm";
        public const string g_lpctstrCanSetRealm = "Realm";
        public const string g_lpctstrCanSetGlobalGadget = "Global-Gadget";
        public const string g_lpctstrCanSetNone = "None";
        public const string g_lpctstrCanSetSeparator = ",";

      private const int INT_CSP_ENCODING_INFLATION_FACTOR = 3;
      /// <summary>
      /// Used per right name as the capacity estimate for the activity-rights header builder.
      /// </summary>
      private const int INT_AVERAGE_URI_LENGTH = 100; //a homegrown estimate
      /// <summary>
      /// Capacity of the gateway-config header builder, and of the cache key in single mode.
      /// </summary>
      private const int INT_AVERAGE_GCS_LENGTH = 1000;

      //character used to separate parts of the CSP Cache Key. This character must be (a) in the set of possible cache keys and (b) not uppercase or otherwise used by CSP
      private const char KEY_SEPARATOR = ':';
      private const int INT_AVERAGE_CACHE_KEY_LENGTH = 1000; //we want this to be smaller than INT_AVERAGE_GCS_LENGTH because it's used as StringBuilder capacity, and it's easier to have one big enough than two or three

      /// <summary>
      /// The request every method works on. It is set once in the constructor, is asserted
      /// non-null, and is returned as-is by StoreAndDetach and GetOKRequest.
      /// </summary>
      private IOKHttpRequest m_pRequest = null;
      /// <summary>
      /// Chooses the aggregate header path in ForwardHeaders. The constructor also reads it to
      /// choose the caching and gateway setup.
      /// </summary>
      private bool m_bIsMultiple = false;
        
      //Cache Key builder for the HTTP object
      private XPStringBuilder     m_CacheKey = null;
        
      /// <summary>
      /// AddBody sets both streams, and only when the body comes from a temp file.
      /// StreamBodyToRemoteServer does nothing unless both are non-null.
      /// </summary>
      private IOKHttpOutputStream m_uploadStream = null;
      private XPFileInputStream m_fileInputStream = null;
        
      /// <summary>
      /// Set only by the parameterless Submit, which returns it.
      /// </summary>
      private IOKRequestWaiter    m_waiterRequest = null;

      /// <summary>
      /// Last segment of the private cache key. Load sets it to the profile user ID for container
      /// class 512 with object ID 2. Otherwise AddGatewaySpecificConfig sets it to the session user
      /// ID if it is still null.
      /// </summary>
      private string m_strAddToPrivateKey = null;
        //Creates a CSPRequest, wrapping an already-constructed server request
		//*************************************************************************
        public CSPRequest(IOKHttpRequest pRequest, string strMethod, int iTimeoutMs, string strLocale, IOKRedirectSpace spRedirect, int iCSPMode, bool bIsMultiple)
		{
            // Every later method dereferences m_pRequest, so a null request fails here instead of
            // inside a later call.
            XPAssert.AssertArgumentNotNull("CSPRequest constructor: pRequest is null.", pRequest);
                        
			m_pRequest = pRequest;
            
			m_bIsMultiple = bIsMultiple;

			//multiple mode requries caching... this allows the portal to store the cached responses and later send them to the client
			m_pRequest.EnableCaching((bIsMultiple && ( 1 == iCSPMode || 4 == iCSPMode )));
			m_pRequest.EnableCookieManagement(true);
			m_pRequest.SetTimeout(iTimeoutMs);
            
			// With a null method the request keeps whatever method it already had.
			if (null != strMethod)
			{
                logger.Info("CSPRequest : setting HTTP method to {0}", strMethod);
				m_pRequest.SetHttpMethod(strMethod);
			}
			

			// Gateway type and locale are set on every request. The same locale, upper-cased, also
			// becomes part of the cache key below.
			m_pRequest.GetRequestHeaders().SetHeader(STR_CSP_GATEWAY_TYPE, STR_CSP_GATEWAY_TYPE_VALUE);
			m_pRequest.GetRequestHeaders().SetHeader(STR_ACCEPTLANGUAGE, strLocale);
			m_pRequest.SetRedirectSpace(spRedirect);

			if (bIsMultiple)
			{
                m_pRequest.GetRequestHeaders().SetHeader(STR_CSP_AGGREGATION_MODE, STR_CSP_MULTIPLE_AGGREGATION);
			}
			else
			{
                // enable binary gateway for single request only
                m_pRequest.GetRequestHeaders().SetHeader(STR_CSP_AGGREGATION_MODE, STR_CSP_SINGLE_AGGREGATION);

                // The binary gateway needs three things: single mode, a non-zero CSP mode and the
                // gateway switched on in config. Passing this to EnableStreaming registers this
                // object, as the IOKHttpEventProcessor, with the request. In every other case the
                // debug line is logged, including when the gateway is enabled but the mode is 0.
                if (GatewayConfig.GetSingleton().IsBinaryGatewayEnabled() && 0 != iCSPMode)
                {
                    m_pRequest.EnableGateway(true);
                    m_pRequest.EnableStreaming(this);
                }
                else
                    logger.Debug("Could not find component [binarygateway:general] - binary gateway filter is not loaded.");                
			}

            //The key is based on the Mode and the Locale
            if (bIsMultiple)
            {
                //should hit this, since the possiblities are more contained than the gadget case
                m_CacheKey = new XPStringBuilder(INT_AVERAGE_CACHE_KEY_LENGTH);
                // The key starts as "mode:LOCALE". For example, iCSPMode 1 with locale "en-us"
                // gives "1:EN-US". Both branches build the same text and differ only in starting
                // capacity.
                m_CacheKey.Append(iCSPMode);
                m_CacheKey.Append(KEY_SEPARATOR);
                m_CacheKey.Append(XPStringUtility.ToUpperCase(strLocale));
            }
            else
            {
                m_CacheKey = new XPStringBuilder(INT_AVERAGE_GCS_LENGTH);
                m_CacheKey.Append(iCSPMode);
                m_CacheKey.Append(KEY_SEPARATOR);
                m_CacheKey.Append(XPStringUtility.ToUpperCase(strLocale));
            }
		}

		/// <summary>
		/// Turns a two-row jagged array, with names in row 0 and values in row 1 at the same index,
		/// into a hashtable. A null array gives an empty table. Row 1 must be at least as long as
		/// row 0. With bEncode, names and non-null values are percent-encoded first. Pairs whose
		/// value is null or empty are dropped, so a setting that has only a name is never sent.
		/// </summary>
		private XPHashtable GetHashtableFromArray (object[][] aSettings, bool bEncode)
		{
			if (aSettings == null)
			{
                return new XPHashtable(0);
			}
			XPHashtable pHash = new XPHashtable (aSettings[0].Length);
			for (int iI = 0; iI < aSettings[0].Length; iI ++)
			{
				string szName = XPConvert.ToString (aSettings [0][iI]);
				string szVal = XPConvert.ToString (aSettings [1][iI]);

				if (true == bEncode)
				{
                    // The +10 is spare capacity for the longer percent-encoded form.
                    XPStringBuilder xpsb = new XPStringBuilder(szName.Length + 10);
                    CharsetConverter.WSTR2PercentU(szName, xpsb);
                    szName = xpsb.ToString();

                    if (null != szVal)
                    {
                        xpsb = new XPStringBuilder(szVal.Length + 10);
                        CharsetConverter.WSTR2PercentU(szVal, xpsb);
                        szVal = xpsb.ToString();
                    }
				}

				//Will not send empty values; this prevents csp settings containing only a name from being sent.
				if (null != szVal && szVal.Length > 0)
				{
					pHash.PutElement (szName, szVal);
				}
			}
			return pHash;
		}

		//*************************************************************************
		//** add server, CSP and/or end user headers
		public virtual void ForwardHeaders (string strHeadersFromBrowser, string strViaServer, IXPPropertyBag spConfiguration, IPTGadgetContentServer spRemoteServer, IPTSSOInfo spSSOInfo, IOKHttpSession spPortletSession, IPTSession spUserSession, LockBox lockBox)
		{
			// Stays null without SSO info. The header parsers below then get null secure headers.
			string [] saHeaders = null;
            if (null != spSSOInfo)
			{
                saHeaders = Global.ConvertObjectArrayToStringArray((object[])spSSOInfo.GetSecureHeaders());

				//      --> append sso cookies, if any
				int lTotalCookies = spSSOInfo.GetTotalNumCookies();
				// Each SSO cookie is copied into the portlet session, keeping its domain, path,
				// secure flag and expiry, so it goes out with requests made through that session.
				for (int iI = 0; iI < lTotalCookies; iI++)
				{
					IPTCookieInfo pCookie = spSSOInfo.GetCookieOfIndex(iI); 
                    
                    String strName = pCookie.GetCookieName();

                    logger.Debug("Forwarding SSO cookie name='{0}' Domain='{1}' Path='{2}'", strName, pCookie.GetCookieDomain(), pCookie.GetCookiePath());
                   
					// make sure we forward cookies along with the proper attributes
					IOKHttpCookie httpCookie = spPortletSession.CreateCookie(strName, 
																															 			 pCookie.GetCookieValue(), 
																															 			 pCookie.GetCookieDomain(), 
																															 	  		 pCookie.GetCookiePath(), 
																															 			 pCookie.IsSecureCookie(), 
																															 			  pCookie.GetCookieExpirationDate() );
					spPortletSession.SetCookie(httpCookie);
				}
			}

			// Sets Basic authentication on m_pRequest from the SSO info or the lockbox. A false
			// result stops the method with an exception, so no CSP headers are forwarded.
			if (!PTWebService.SetupBasicAuth(m_pRequest, spConfiguration, spRemoteServer, spSSOInfo, spUserSession, lockBox))
			{
				ThrowException ("Could not read basic auth info from the SSOInfo or Lockbox object.  Check portalconfig.xml for CaptureBasicAuthForPortlets=1 if using 'Portal Credentials' for Basic Authentication.  Verify your lockbox settings if using 'Lockbox Credentials' for Basic Authentication.", -2147467259);
			}

			if (m_bIsMultiple)
			{
                // The aggregate path takes no credentials flag. Only the single-request path
                // decides on Authorization headers.
                GatewayHeaderParser.AddOutgoingAggregateRequestHeaders(strHeadersFromBrowser, saHeaders, strViaServer, m_pRequest);
			}
			else
			{
                // Read after SetupBasicAuth, so it reflects any credentials that call just set.
                bool areCredentialsSet = m_pRequest.WereAuthCredentialsSet();
				// the GatewayHeaderParser will automatically set the correct Authorization headers if the portlet session was also used to authenticate.
                GatewayHeaderParser.AddOutgoingRequestHeaders(strHeadersFromBrowser, saHeaders, strViaServer, areCredentialsSet, m_pRequest);
			}
		}

        /// <summary>
        /// Supports two body sources. Without the PT-TEMP-FILENAME header, the byte array is set
        /// directly, and a null or empty array sends no body. With it, the real body is in that
        /// temp file and is streamed later by StreamBodyToRemoteServer.
        /// </summary>
        public virtual void AddBody(byte[] arrBody)
        {
            // check if the body is faked
            string strTempFile = m_pRequest.GetRequestHeaders().GetHeader("PT-TEMP-FILENAME");
            if (null == strTempFile)
            {
                if (arrBody != null && arrBody.Length > 0)
                {
                    logger.Info("CSPRequest.AddBody : sending {0} bytes", arrBody.Length);
                    m_pRequest.SetBody(arrBody);
                }
            }
            else
            {
                XPFile oTempFile = new XPFile(strTempFile);

                // With no temp file, the streams stay null, so the request goes out with no body.
                if (false == oTempFile.Exists())
                {
                    logger.Error("The file with post data does not exist!");
                    return;
                }
                else
                {
                    long fileSize = oTempFile.GetFileSize();

                    logger.Debug("CSPRequest.AddBody : detected fake body. Will stream through the original.");

                    // GetContentLength gives -1 when the header is absent. In that case it is
                    // re-set to the file size. Any other mismatch is logged and the body is not
                    // streamed.
                    int reportedSize = m_pRequest.GetRequestHeaders().GetContentLength();
                    if (reportedSize != fileSize)
                    {
                        if (-1 == reportedSize)
                        {
                            logger.Info("Content-Length header was filtered out. Re-setting it with new value of {0}.", fileSize);
                            m_pRequest.GetRequestHeaders().SetHeader("Content-Length", XPConvert.ToString(fileSize));
                        }
                        else
                        {
                            logger.Error("Content-Length header claims POST size of {0} bytes, and the size of the file that contains the data is {1} bytes.", reportedSize, fileSize);
                            return;
                        }
                    }

                    // Only opens the streams here. The bytes are copied after the request is
                    // submitted, when the request stream is live.
                    m_fileInputStream = new XPFileInputStream(strTempFile);
                    m_uploadStream = m_pRequest.GetRequestStream();
                }
            }            
        }

        //******************************************************************************
        public virtual void StreamBodyToRemoteServer()
        {
            // Copies the temp-file body in 10 KB chunks to the request stream. A Read returning 0
            // loops again, and -1 ends the loop. After each chunk it sleeps in 1 ms steps while
            // more than 102400 bytes are still buffered. Any exception is logged at Info level and
            // swallowed, so the caller is not told the upload failed. The file stream is always
            // closed, but the upload stream is not closed here.
            byte[] buf = new byte[10 * 1024];
            int iTotalBytesTransferred = 0;
            int bytesRead = 0;
            long l = XPSystem.GetCurrentTimeMilliSec();

            if (null != m_fileInputStream && null != m_uploadStream)
            {
                try
                {
                    do
                    {
                        bytesRead = m_fileInputStream.Read(buf);
                        if (bytesRead > 0)
                        {
                            logger.Info("StreamBodyToRemoteServer : Writing {0} bytes to the upload stream.", bytesRead);
                            m_uploadStream.Write(buf, 0, bytesRead);
                            iTotalBytesTransferred += bytesRead;

                            logger.Info("StreamBodyToRemoteServer : Written {0} bytes in {1} ms.", iTotalBytesTransferred, XPSystem.GetCurrentTimeMilliSec() - l);

                            //Write out the body of the request to the app server.
                            //But don't write so fast that the pump gets filled up. Write only when we have less than about
                            //a second of data to transfer
                            while (m_uploadStream.GetStreamBytesBuffered() > 10 * 1024 * 10 /* 10K*10 - about a second */)
                                XPThread.Sleep(1);
                        }
                    } while (bytesRead > -1);
                }
                catch (Exception e)
                {
                    logger.Info(e, "StreamBodyToRemoteServer : Failed to send full upload request.");
                }
                finally
                {
                    m_fileInputStream.Close();
                }
            }
        }
        
        //******************************************************************************
        //** adds CSP headers for the various levels of settings (user, realm, gadget/community)
        public virtual void Load(IPTGadgetInfo pGadgetInfo, IPTUserInfo pUserInfo, CSPPortletProviderConfig gpcConfigInfo, bool bCanSetGadgetRealmUser, bool bCanSetUser, bool bCanSetGadgetRealm,
            bool bCanSetRealm, bool bCanSetGlobalGadget, int iMinCacheTime, int iMaxCacheTime, LockBox lockBox)
        {
            // Passed as the argument to the lookups that take no config list. It stays null.
            object aSettings = null;

            // The gadget-realm-user collection is added for every gadget. Its set header is sent
            // only when bCanSetGadgetRealmUser is true.
            XPHashtable pSettings = GetHashtableFromArray((object[][])pGadgetInfo.LookupGadgetSettings(aSettings), false);
            m_pRequest.AddSettingsCollection(STR_GADGETREALMUSERPREFS, (bCanSetGadgetRealmUser) ? STR_SETGADGETREALMUSERPREFS : "", pSettings);
            // The community gadget and community settings collections are added only when the page
            // container's class ID is 512.
            if (512 == pGadgetInfo.GetPageContainerClassID())
            {
            pSettings = GetHashtableFromArray((object[][])pGadgetInfo.LookupCommunityGadgetSettings(aSettings), false);
            m_pRequest.AddSettingsCollection(STR_GADGETREALMPREFS, (bCanSetGadgetRealm) ? STR_SETGADGETREALMPREFS : "", pSettings);

            pSettings = GetHashtableFromArray((object[][])pGadgetInfo.LookupCommunitySettings(gpcConfigInfo.m_vtCommunityPrefs), false);
            m_pRequest.AddSettingsCollection(STR_REALMPREFS, (bCanSetRealm) ? STR_SETREALMPREFS : "", pSettings);
            }
            pSettings = GetHashtableFromArray((object[][])pGadgetInfo.LookupPersonalSettings(gpcConfigInfo.m_vtUserPrefs), false);
            m_pRequest.AddSettingsCollection(STR_USERPREFS, (bCanSetUser) ? STR_SETUSERPREFS : "", pSettings);
            // Session preferences always get their set header, whatever the can-set flags are.
            pSettings = GetHashtableFromArray(pGadgetInfo.LookupSessionPreferences(gpcConfigInfo.m_vtSessionPrefs),false);
            m_pRequest.AddSettingsCollection(STR_SESSIONPREFS, STR_SETSESSIONPREFS, pSettings);
            pSettings = GetHashtableFromArray((object[][])pGadgetInfo.LookupAdminGadgetSettings(aSettings), false);
            m_pRequest.AddSettingsCollection(STR_GLOBALGADGETPREFS, (bCanSetGlobalGadget) ? STR_SETGLOBALGADGETPREFS : "", pSettings);

            // Unlike the other collections, user-info names and values are percent-encoded
            // (bEncode true).
            IXPDictionary pUserSettings = GetHashtableFromArray((object[][])pUserInfo.LookupUserInfoSettings(gpcConfigInfo.m_vtUserInfoSettings), true);

            // Credentials are added only with a lockbox, a non-empty user name and a non-null
            // password.
            if (null != lockBox && null != lockBox.GetUserName(pUserInfo) && lockBox.GetUserName(pUserInfo).Length > 0 && null != lockBox.GetPassword(pUserInfo))
            {
                {
                    XPStringBuilder xpsb = new XPStringBuilder();
                    CharsetConverter.WSTR2PercentU(lockBox.GetUserName(pUserInfo), xpsb);
                    pUserSettings.PutElement(STR_USERINFO_CV_USERNAME, xpsb.ToString());
                }

                string szPasswordToEncode = null;
                string szEncodingOfPassword = null;

                // If the config has a public key, the password is RSA-encrypted with it. Otherwise
                // it is only Base64 of its UTF-8 bytes. In both cases the result is
                // percent-encoded and tagged with its encryption type.
                if (null != gpcConfigInfo.m_sPublicKey && gpcConfigInfo.m_sPublicKey.Length > 0)
                {
                    IXPPKICrypto idCrypto = XPCrypto.GetPKIInstance(XPPKICryptoType.RSA);
                    IXPPKIPublicKey idPubKey = new XPRSAPublicKey(gpcConfigInfo.m_sPublicKey);
                    szPasswordToEncode = idCrypto.Encrypt(lockBox.GetPassword(pUserInfo), idPubKey);
                    szEncodingOfPassword = STR_CV_ENCRYPTIONTYPE_RSA;
                }
                else
                {
                    byte[] bToEncode = XPEncoding.GetBytes(lockBox.GetPassword(pUserInfo), UTF8_STRING_NAME);
                    szPasswordToEncode = XPBase64Coder.Encode(bToEncode);
                    szEncodingOfPassword = STR_CV_ENCRYPTIONTYPE_BASE64;
                }

                XPStringBuilder _xpsb = new XPStringBuilder();
				CharsetConverter.WSTR2PercentU(szPasswordToEncode, _xpsb);
				pUserSettings.PutElement(STR_USERINFO_CV_PASSWORD, _xpsb.ToString());
				pUserSettings.PutElement(STR_USERINFO_CV_ENCRYPTIONTYPE, szEncodingOfPassword);
            }
            // User-info settings always go out without a set header, so they are read-only.
            m_pRequest.AddSettingsCollection(STR_USERINFOSETTINGS, "", pUserSettings);
            
            // The private key segment becomes the profile user ID only for container class 512
            // with object ID 2. This assignment replaces any value AddGatewaySpecificConfig set
            // earlier.
            if (512 == pGadgetInfo.GetPageContainerClassID()
                && 2 == pGadgetInfo.GetPageContainerObjectID())
            {
                m_strAddToPrivateKey = XPConvert.ToString(pUserInfo.GetProfileUserID());
            }
        
            // Builds the can-set list in a fixed order. For example, only bCanSetUser and
            // bCanSetRealm give "User,Realm", and no flags give "None".
            XPStringBuilder szCanSet = new XPStringBuilder(INT_MAX_CANSET_LEN);
            if (bCanSetGadgetRealmUser)
            {
                szCanSet.Append(g_lpctstrCanSetGadgetUser);
            }
            if (bCanSetUser)
            {
                CSPRequest.AppendWithSeparator(szCanSet, g_lpctstrCanSetUser, g_lpctstrCanSetSeparator);
            }
            if (bCanSetGadgetRealm)
            {
                CSPRequest.AppendWithSeparator(szCanSet, g_lpctstrCanSetGadgetRealm, g_lpctstrCanSetSeparator);
            }
            if (bCanSetRealm)
            {
                CSPRequest.AppendWithSeparator(szCanSet, g_lpctstrCanSetRealm, g_lpctstrCanSetSeparator);
            }
            if (bCanSetGlobalGadget)
            {
                CSPRequest.AppendWithSeparator(szCanSet, g_lpctstrCanSetGlobalGadget, g_lpctstrCanSetSeparator);
            }
            if (0 == szCanSet.GetLength())
            {
                szCanSet.Append(g_lpctstrCanSetNone);
            }
            String strCanSet = szCanSet.ToString();
            m_pRequest.GetRequestHeaders().SetHeader(STR_CSP_CANSET, strCanSet);

            //Add the CanSet headers since we need to include that in a Cache key
            m_CacheKey.Append(KEY_SEPARATOR);
            // The can-set value goes into the public key, so requests with different write
            // permissions never share a cached response.
            m_CacheKey.Append(strCanSet);


            //Set hide errors property on the request
            m_pRequest.SetUseCacheOnError(gpcConfigInfo.m_bHideErrors);
            
            //Set the minTime, maxTime values of the request so that we can cache it
            m_pRequest.SetCacheMaxAgeSecs(iMaxCacheTime);
            // Max-age comes from the max cache time and max-stale from the min cache time.
            m_pRequest.SetCacheMaxStaleSecs(iMinCacheTime);

            //Set the cookiefile for this GCS
            int gcsOrPortletID;
            int gcsOrPortletClassID;
            // With session type 1, cookies are keyed by the GCS ID with class 48. Otherwise they
            // are keyed by the gadget's own object and class IDs.
            if( 1 == gpcConfigInfo.m_lSessionType )
            {
                //Cookies keyed off the portlet id which is the GCS iD
                gcsOrPortletID = gpcConfigInfo.m_lGCSID;
                gcsOrPortletClassID = 48;
            }
            else
            {
                //Cookies keyed off the gadget/pclet
                gcsOrPortletID = pGadgetInfo.GetObjectID();
                gcsOrPortletClassID = pGadgetInfo.GetClassID();
            }
            //NOTE: Since the CSP Protocol gives no guarantee on transmission and receipt of a cookie from a particular GCS, we need
            //to Identify that GCS. The following information identifies it but, may identify some additional unique GCSes(i.e. those which have the same
            //definition), but the save of equivalent cookies for those GCSes is still correct cookie management.
            //objID and classID identify the GCS itself.
            String cookieFile = XPFormat.Format("{0}_{1}", Global.Arr(gcsOrPortletID, gcsOrPortletClassID));
            m_pRequest.SetCookieJarID(cookieFile);
            
            //Add GCS ID and time last modified to the cache key
            m_CacheKey.Append(KEY_SEPARATOR);
            // Adding the ID and the last-modified time in milliseconds means that editing the
            // config changes the key, so older cached entries are no longer matched.
            m_CacheKey.Append(gcsOrPortletID);
            m_CacheKey.Append(KEY_SEPARATOR);
            m_CacheKey.Append(gpcConfigInfo.m_dtLastModified.GetTimeInMilliSeconds().ToString());
        }
		//******************************************************************************
        //** turns this into an HTTP request (no gateway support)
        public virtual IOKHttpRequest StoreAndDetach()
        {
            //always send proper CSP request header
            m_pRequest.GetRequestHeaders().SetHeader(STR_CSP_PROTOCOL_VERSION, STR_CSP_VERSION_1_3);

            //Set the cache key now
            String szCacheKey = m_CacheKey.ToString();  
            logger.Debug("CSPRequest.StoreAndDetach : sending public cache key={0}", szCacheKey);
            m_pRequest.SetPublicCacheKey(szCacheKey);

            //Set the private cachekey so that isolated GCS Level user cookies are cached independently.
            m_CacheKey.Append(KEY_SEPARATOR);
            m_CacheKey.Append(m_strAddToPrivateKey);
            szCacheKey = m_CacheKey.ToString();  
            logger.Debug("CSPRequest.StoreAndDetach : sending private cache key={0}", szCacheKey);
            m_pRequest.SetPrivateCacheKey(szCacheKey);
            return m_pRequest;
        }
        
        //**************************************************************************
		//** turns this into an HTTP request (no gateway support)
		public virtual IOKRequestWaiter Submit()
		{
            
            // The request is registered with the waiter before Submit, so the waiter tracks it
            // from the start.
            m_waiterRequest = InternalSession.GetHttpService().GetWaiterObject();
            m_waiterRequest.AddRequest(m_pRequest);

            //always send proper CSP request header
            m_pRequest.GetRequestHeaders().SetHeader(STR_CSP_PROTOCOL_VERSION, STR_CSP_VERSION_1_3);

            //Set the cache key now
            String szCacheKey = m_CacheKey.ToString();
            logger.Debug("CSPRequest.StoreAndDetach : sending public cache key={0}", szCacheKey);
            m_pRequest.SetPublicCacheKey(szCacheKey);
                        
            //Set the private cachekey so that isolated GCS Level user cookies are cached independently.
            m_CacheKey.Append(KEY_SEPARATOR);
            m_CacheKey.Append(m_strAddToPrivateKey);
            szCacheKey = m_CacheKey.ToString();
            logger.Debug("CSPRequest.StoreAndDetach : sending private cache key={0}", szCacheKey);
            m_pRequest.SetPrivateCacheKey(szCacheKey);
                                    
			// Submits first and then streams any temp-file body on the calling thread. The method
			// returns only after the upload loop ends.
			m_pRequest.Submit();

            StreamBodyToRemoteServer();

            return m_waiterRequest;
		}
        
        /// <summary>
        /// Same finalization as the other Submit, but with the caller's waiter. With a null waiter
        /// nothing happens: no headers, no keys and no submission.
        /// </summary>
        public virtual void Submit(IOKRequestWaiter waiter)
        {
            if (null != waiter)
            {
                waiter.AddRequest(m_pRequest);

                //always send proper CSP request header
                m_pRequest.GetRequestHeaders().SetHeader(STR_CSP_PROTOCOL_VERSION, STR_CSP_VERSION_1_3);

                //Set the cache key now
                String szCacheKey = m_CacheKey.ToString();
                logger.Debug("CSPRequest.StoreAndDetach : sending public cache key={0}", szCacheKey);
                m_pRequest.SetPublicCacheKey(szCacheKey);

                //Set the private cachekey so that isolated GCS Level user cookies are cached independently.
                m_CacheKey.Append(KEY_SEPARATOR);
                m_CacheKey.Append(m_strAddToPrivateKey);
                szCacheKey = m_CacheKey.ToString();
                logger.Debug("CSPRequest.StoreAndDetach : sending private cache key={0}", szCacheKey);
                m_pRequest.SetPrivateCacheKey(szCacheKey);

                m_pRequest.Submit();

                StreamBodyToRemoteServer();
            }
        }

        /// <summary>
        /// management function for the OpenKernel, to seperate the CSP API from the
        /// kernel types.
        /// </summary>
        public virtual IOKHttpRequest GetOKRequest()
        {
            // Returns the wrapped request without setting the protocol header or the cache keys.
            return m_pRequest;
        }


        //******************************************************************************
        public virtual void AddGatewaySpecificConfig(IPTGadgetInfo spGadgetInfo, int lMode, IPTSession spSession, AppDataState spAppData, CSPPortletProviderConfig gpcConfigInfo, IPTUserInterface spUserInterface, bool bIsGatewayRequest)
        {
            // Builds the gateway-specific-config header and appends matching segments to the cache
            // key at the same time. Segment separators are written even when a value is left out,
            // so each segment keeps its position in the key. User name, host page URI and time
            // zone are percent-encoded, and the other URIs are appended as they are.
            XPStringBuilder sbHeader = new XPStringBuilder(INT_AVERAGE_GCS_LENGTH);

            String strUserName = spSession.GetSessionInfo().GetCurrentUserLoginName();
            sbHeader.Append (STR_GSC_USER_NAME);
            CharsetConverter.WSTR2PercentU(strUserName, sbHeader);

            int iUserID = spSession.GetSessionInfo().GetCurrentUserID();
            sbHeader.Append(STR_GSC_USER_ID);
            sbHeader.Append(iUserID);

            //Set up the private cache key
            if (null == m_strAddToPrivateKey)
            {
                m_strAddToPrivateKey = XPConvert.ToString(iUserID);
            }
            
            sbHeader.Append (STR_GSC_STYLESHEET_URI);
            sbHeader.Append (spAppData.GetLegacyStyleSheetURI());

            String strHostPageURI = spAppData.GetHostPageURI ();
            sbHeader.Append (STR_GSC_HOSTPAGE_URI);
            CharsetConverter.WSTR2PercentU (strHostPageURI, sbHeader);

            int iCommunityID = 0;
            // The community ID is 0 unless the page container is a community (class 512). A value
            // of 0 also turns off the ACL part below.
            if (512 == spGadgetInfo.GetPageContainerClassID())
            {
                iCommunityID = spGadgetInfo.GetPageContainerObjectID();
            }
            sbHeader.Append (STR_GSC_COMMUNITY_ID);
            sbHeader.Append (iCommunityID);
			
            //Set the CacheKey
            this.m_CacheKey.Append(KEY_SEPARATOR);
            this.m_CacheKey.Append(iCommunityID);

            sbHeader.Append (STR_GSC_GADGET_ID);
            sbHeader.Append (spGadgetInfo.GetObjectID());
            sbHeader.Append (STR_GSC_GATEWAY_VERSION);
            sbHeader.Append (spAppData.GetGatewayVersion());
            sbHeader.Append (STR_GSC_CONTENT_MODE);
            sbHeader.Append (lMode);
            this.m_CacheKey.Append(KEY_SEPARATOR);
            this.m_CacheKey.Append(lMode);

            sbHeader.Append (STR_GSC_RETURN_URI);
            sbHeader.Append (spAppData.GetReturnURI());

            // The separator is written whether or not the time zone is sent. The time zone is
            // upper-cased in the key, so different cases give the same segment.
            this.m_CacheKey.Append(KEY_SEPARATOR);
            if (gpcConfigInfo.m_blnSendTimezone)
            {
                String strTimeZone = spAppData.GetTimeZone();
                sbHeader.Append (STR_GSC_TIME_ZONE);
                CharsetConverter.WSTR2PercentU (strTimeZone, sbHeader);
                //Include time zone in the cachekey
                this.m_CacheKey.Append(XPStringUtility.ToUpperCase(strTimeZone));
            }

            sbHeader.Append (STR_GSC_IMAGESERVER_URI);
            sbHeader.Append (spAppData.GetImageServerURI());
            sbHeader.Append (STR_GSC_USER_CHARSET);
            sbHeader.Append (spAppData.GetCharset());
            this.m_CacheKey.Append(KEY_SEPARATOR);

            // The key gets a 0 when the page ID is not sent, so "not sent" and "page 0" produce
            // the same segment.
            if (gpcConfigInfo.m_blnSendPageID)
            {
                int iPageID = spGadgetInfo.GetPageID();
                sbHeader.Append (STR_GSC_PAGE_ID);
                sbHeader.Append (iPageID);

                //Set the CacheKey
                this.m_CacheKey.Append(iPageID);
            }
            else
            {
                this.m_CacheKey.Append(0);
            }
            this.m_CacheKey.Append (KEY_SEPARATOR);

            // The access level is looked up only when ACL sending is enabled and the gadget is
            // inside a community. Otherwise the key segment stays empty.
            if (gpcConfigInfo.m_blnSendCommunityACL && iCommunityID != 0)
            {
                IPTCommunityManager spCommunities = (IPTCommunityManager)spSession.GetCommunities();
                IPTCommunityInfo spComm = spCommunities.CachedOpenCommunityInfo(iCommunityID, false);
                int iACL = spComm.GetAccessLevel();

                sbHeader.Append (STR_GSC_COMMUNITY_ACL);
                sbHeader.Append (iACL);

                //Set the CacheKey
                this.m_CacheKey.Append(iACL);
            }
      
            // The SOAP API URI and portal UUID come from a global server config settings object.
            // They go into the header only, not into the cache key.
            IPTServerConfigSettings configSettings = (IPTServerConfigSettings)spSession.OpenGlobalObject(53, false);

            String strSoapApiURI = configSettings.GetSettingAsString(63);
            sbHeader.Append (STR_GSC_SOAP_API_URI);
            sbHeader.Append (strSoapApiURI);

            string strPortalUUID = configSettings.GetSettingAsString(62);
            sbHeader.Append (STR_GSC_PORTAL_UUID);
            sbHeader.Append (strPortalUUID);

            int iClassID = spGadgetInfo.GetClassID();
            sbHeader.Append (STR_GSC_CLASS_ID);
            sbHeader.Append (iClassID);

            //Set the CacheKey
            this.m_CacheKey.Append(KEY_SEPARATOR);

            // Without a user interface, both the UI-type field and its key segment are left out.
            if (null != spUserInterface)
            {
                String strUIID = spUserInterface.GetUniqueID();
                sbHeader.Append (STR_GSC_UI_TYPE);
                sbHeader.Append (strUIID);

                this.m_CacheKey.Append(strUIID);
            }
            this.m_CacheKey.Append(KEY_SEPARATOR);

            if (gpcConfigInfo.m_blnSendSubportalID)
            {
                int iSPortalID = spSession.GetSessionInfo().GetCurrentUserCachedSubPortalInfo().GetObjectID();
                sbHeader.Append (STR_GSC_SUBPORTAL_ID);
                sbHeader.Append (iSPortalID);

                this.m_CacheKey.Append(iSPortalID);
            }
            this.m_CacheKey.Append(KEY_SEPARATOR);

            // Alignment is sent for every non-gateway request when enabled. For gateway requests
            // it is sent only when the refresh mode is above 0. No separator follows it in the
            // key.
            if (gpcConfigInfo.m_blnSendAlignment
                && (!bIsGatewayRequest || (bIsGatewayRequest && (spAppData.GetRefreshMode() > 0))))
            {
                int iAlignment = spGadgetInfo.GetAlignment();
                sbHeader.Append(STR_GSC_ALIGNMENT);
                sbHeader.Append(iAlignment);
                
                this.m_CacheKey.Append(iAlignment);
            }

            // The guest flag always ends the header value ("1" or "0"), but it is not added to the
            // cache key.
            Boolean bIsGuest = spSession.GetSessionInfo().CheckCurrentUserIsGuest();
            sbHeader.Append(STR_GSC_GUESTUSER);
            if (bIsGuest)
            {
                sbHeader.Append(STR_GSC_ISGUESTUSER);
            }
            else
            {
                sbHeader.Append(STR_GSC_ISNOTGUESTUSER);
            }
            
            String csGCS = sbHeader.ToString();
            logger.Debug("CSPRequest.AddGatewaySpecificConfig : final header value={0}", csGCS);
            m_pRequest.GetRequestHeaders().SetHeader(STR_GATEWAYSPECIFICCONFIG, csGCS);
        }

        //******************************************************************************
        public virtual void AddSessionToken (String sSessionToken)
        {
            // Sends the session token as a header, for gateways that ask for it that way instead
            // of as a query or form parameter.
            m_pRequest.GetRequestHeaders().SetHeader (STR_CSP_SESSION_TOKEN, sSessionToken);
        }
        
        //******************************************************************************
        //** adds CSP headers for the activity rights the user has and does not
        //have.
		public virtual void AddActivityRights(IPTSession spSession, String[] saActivityRightsNames)
        {
            // A null or empty list adds no header and leaves the cache key unchanged.
            if (null != saActivityRightsNames)
            {
                int rightsNameCount = saActivityRightsNames.Length;
                
                if (rightsNameCount > 0)
                {
                    // Only rights the user holds are listed in the header, percent-encoded. The
                    // key gets one digit per right, in list order, with no separators. For
                    // example, held, not held, held gives "A,C" in the header and "101" appended
                    // to the key.
                    XPStringBuilder sbActivityRights =  new XPStringBuilder(INT_AVERAGE_URI_LENGTH * rightsNameCount);

                    for (int iI = 0; iI < rightsNameCount; iI++)
                    {
                        String strActivityRightName = saActivityRightsNames[iI];
                        bool userHasRight = spSession.GetSessionInfo().CheckForActivityRight(strActivityRightName);
						
						//list this right in the ActivityRights string if we have the right
                        if (userHasRight)
                        {
                            // With null to append, this writes only the comma, and only when the
                            // buffer already has content. The name is then percent-encoded
                            // straight into the same buffer.
                            AppendWithSeparator(sbActivityRights, null, g_lpctstrActivityRightSeparator);
                            CharsetConverter.WSTR2PercentU(strActivityRightName, sbActivityRights);                            
                            //cache key builder
                            m_CacheKey.Append("1");
                        }
                        else
                        {
                            m_CacheKey.Append("0");
                        }
                    }

                    m_pRequest.GetRequestHeaders().SetHeader(STR_CSP_ACTIVITY_RIGHTS, sbActivityRights.ToString());
                }
            }
        }

        //******************************************************************************
        //** append to a comma separated list, making the comma if needed
        public static void AppendWithSeparator(XPStringBuilder buffer, String sToAppend, String sSeparator)
        {
            // The comma constant is written before sToAppend whenever the buffer already has
            // content, so the first item gets no leading comma. A null sToAppend writes just that
            // comma.
            if (buffer.GetLength() > 0)
            {
                buffer.Append(g_lpctstrCanSetSeparator);
            }

            if(null != sToAppend)
            {
                buffer.Append(sToAppend);
            }
        }

		//******************************************************************************
		// Configure login form authentication.
        //  sLoginFormUrlPattern - the URL pattern of the form that precedes a login page - e.g. "/html.*"
        //  pLoginPostUrl        - the URL we submit the login form to
        //  sFormFields          - the form fields we must set when logging in. sFormFields is [ x ][ y ]
        //                         x = number of field relationships that we need to fulfill in order to login.  Usually 2.
        //                         y = 2.  The first string is the name of the POST parameter, and the second string is the actual data
		public static void AddLoginFormSettings(String sLoginFormUrlPattern, IOKUrl pLoginPostUrl, String[][] sFormFields, IOKHttpSession pHttpSession)
		{
            //shortCut evaluation and Transport considerations taken care of in the Kernel
            IOKUrl formUrl = InternalSession.GetHttpService().CreateUrl(sLoginFormUrlPattern);
            // Registers the URL pattern of the form page and the post target on the HTTP session.
            // Each form-field row must have at least two entries: the parameter name and then its
            // value.
            pHttpSession.SetFormLoginUrl(formUrl, pLoginPostUrl);
            for (int i = 0; i < sFormFields.Length; i++)
            {
                pHttpSession.AddFormLoginVariable(sFormFields[i][0], sFormFields[i][1], true);
            }
		}
        
        //*********************************************************************
        /// <summary>
        /// Exposed so that we can decide whether to stream the content (or queue it up)
        /// and then let subscribers see it all at once
        /// </summary>
        public virtual bool ShouldStream(IOKHttpHeaders responseHeaders, IOKHttpHeaders requestHeaders)
        {
            int statusCode = responseHeaders.GetStatusCode();
            string sGateway = responseHeaders.GetHeader("PTGW-Streaming");
            int contentLength = responseHeaders.GetContentLength();
           
            String sContentType = responseHeaders.GetMimeType();
            if (null != sContentType)
            {
                // Lower-cased so that the "text/" prefix check also matches types like
                // "Text/HTML".
                sContentType = XPStringUtility.ToLowerCase (sContentType);
            }

            IOKComponent gatewayComponent = InternalSession.GetConfigContext().getComponentByType("http://www.dalrilia.com/config/component/types/gateway");
            int iMinimumStreamableSize = gatewayComponent.getSettingValue("gateway:minimum-streamable-size", 32000);
			// Streaming is forbidden only for a known length below the minimum, which defaults to
			// 32000 when unset. A length of -1, as in a chunked response, is never forbidden.
			bool isStreamingForbidden = iMinimumStreamableSize > contentLength && contentLength > -1;
			if (contentLength < 0)
				logger.Debug("CSPRequest.ShouldStream() - Chunked response might be streamed regardless of its size.");

            bool result1 = ( 200 == statusCode ) || (206 == statusCode);
            bool result2 = (null != sGateway && (0 == XPStringUtility.CompareIgnoreCase ( "yes", sGateway)));
            bool result3 = (null != sContentType) && (sContentType.Length>0) && (  !XPStringUtility.StartsWith (sContentType, "text/") &&  !XPStringUtility.EqualsIgnoreCase (sContentType, "application/x-javascript") );
            result3 &= !isStreamingForbidden;

            // For example, a 200 image/png response of 10000 bytes with the default minimum is
            // forbidden and not streamed. The same response with "PTGW-Streaming: yes" is
            // streamed.
            if ( result1 && (result2 || result3) )
            {
                logger.Info("CSPRequest.ShouldStream() - enabling streaming.");
                return true;
            }
            else
            {
                if (isStreamingForbidden)
                {
                    logger.Debug ( "The size of the response is less than {0} bytes. Will not stream.", iMinimumStreamableSize );
                }

				return false;
            }
        }
	}

}
