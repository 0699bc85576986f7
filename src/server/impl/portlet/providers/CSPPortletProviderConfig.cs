/*
 * Reads a portlet's settings for gadget requests from a web-service property bag and the content
 * server's identity, and holds them in public fields that callers read. Load must run first: it
 * checks the bag's format version, sets the server base URL and portlet ID, and then resolves each
 * relative URL against that base through the shared helpers. Settings the bag lacks fall back to
 * defaults, and a URL that cannot be built becomes null with a warning logged. GetLockBox creates
 * the lock box from the loaded ID on first use, and the static helpers let other code load arrays
 * or encode names without an instance.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet.providers
{
	/// <summary>
	/// Portlet Provider that knows and supports the Client Side UI Specification 1.1 for gadget pluggability
	/// Note: Class is no longer implementing IPersist, IPersist methods are being done in the PWC folder under CSPPortletProviderConfig
	/// to support design that sends down portlet configuration in SOAP properties instead of Statebags
	/// </summary>
	public class CSPPortletProviderConfig : PTBase
	{
		private const int c_lMinCacheDefault = 0;
		private const int c_lMaxCacheDefault = 2592000;
		private const int c_lHideErrorsDefault = 1;
		/// <summary>
		/// Used as the default for m_lLoginTokenValid when the bag has no
		/// PTC_HTTPGADGET_LOGINTOKENVALID entry.
		/// </summary>
		private const int c_lLoginTokenValidDefault = 5;
		/// <summary>
		/// Lower bound for both timeouts in Load; a smaller stored value is replaced by that
		/// timeout's default, not raised to this bound.
		/// </summary>
		public const int LNG_MIN_TIMEOUT = 1000;
		private const int LNG_DEFAULT_GATEWAY_TIMEOUT = 20000;
		private const int LNG_DEFAULT_GADGET_TIMEOUT = 5000;

		public int m_lGCSID;
		public string m_sPublicKey;
		public bool m_blnSendUserBasicAuthentication;
		public string[] m_vtUserPrefs;
		public string[] m_vtSessionPrefs;
		public string[] m_vtUserInfoSettings;
		public string[] m_vtCommunityPrefs;
		public string[] m_vtActivityRights;
		public IOKUrl m_spURL;
		public IOKUrl m_spSummaryURL;
		public IOKUrl m_spPrefsURL;
		public IOKUrl m_spCommunityPrefsURL;
		public IOKUrl m_spAdminPrefsURL;
		public IOKUrl m_spAdminTemplatePrefsURL;
		public IOKUrl m_spHelpURL;
		public IOKUrl m_spUserPluggablePagesURL;
		public IOKUrl m_spAdminPluggablePagesURL;
		public string m_strGCSBaseURL;
		public int m_lMinCacheTime;
		public int m_lMaxCacheTime;
		public bool m_bHideErrors;
		public bool m_blnSendPageID;
		public bool m_blnSendLoginToken;
		public int m_lLoginTokenValid;
		public bool m_blnSendCommunityACL;
		public bool m_blnSendTimezone;
		public int m_lGatewayTimeoutMilliseconds;
		public int m_lSessionType;
		public bool m_blnSendSubportalID;
		public bool m_blnSendAlignment;
		public XPDateTime m_dtLastModified;
		public int m_lTimeoutMilliseconds;
		public string m_strPortletUUID;
		public IOKUrl[] m_apGatewaySpace;
		public IOKUrl[] m_apRefreshSpace;
		public bool m_bUseHostedDisplayMode;
		public bool m_bTransformJS;
		public bool m_bTransformCSS;
		public int m_nLockBoxID;
		public string[] m_sArFormFieldNames;
		public string[] m_sArFormFieldValues;
		public string m_sFormLoginPattern;
		public IOKUrl m_urlFormLoginPostURL;
		public int m_nCredentialType;
		public string m_sCredUsernameField;
		public string m_sCredPasswordField;
		public bool m_bTraceHTTPRequest;
		public bool m_bTraceHTTPResponse;
		public long m_lTraceUserID;
		public long m_lTracePortletID;
		public string m_strPortletID;

		/// <summary>
		/// Built lazily by GetLockBox from m_nLockBoxID and cleared by each Load so that a reload
		/// does not keep a lock box for an older ID.
		/// </summary>
		private com.dalrilia.server.impl.users.LockBox m_LockBox = null;

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(CSPPortletProviderConfig));
		
		public CSPPortletProviderConfig()
		{
		}
		
		/// <summary>
		/// Fills every setting from spWebServicePropBagConfigInfo, plus the gadget ID, UUID and
		/// last-modified time from pCacheSite, whose methods are called with no null check. The
		/// server block has to run before any URL is loaded, because LoadURLFromBag and
		/// LoadURLArrayFromBag resolve relative paths against m_strGCSBaseURL.
		/// </summary>
		public virtual void Load(IXPPropertyBag spPropBagConfigInfo, IXPPropertyBag spWebServicePropBagConfigInfo, IPTGadgetContentServer spGCServer,
			IPTGadgetCacheSite pCacheSite)
		{
			// GC Server is NLB'd
			if (null != spGCServer)
			{
				m_strGCSBaseURL = spGCServer.GetURL();
				m_lGCSID = spGCServer.GetObjectID();
				m_sPublicKey = spGCServer.GetPublicKey();
			}
			else
				m_lGCSID = 0;

			// Stored before any URL is loaded so that the warnings logged by the URL loaders can
			// name the portlet.
			string portletID = XPConvert.ToString(pCacheSite.GetGadgetID());
			m_strPortletID = portletID;

			//Load from Property Bag
			//Check that the property bag contains the right values
			int pxFormatVersion  = PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_PBAGFORMAT", 0);
			// The bag must carry exactly this version; any other value, including a missing entry
			// that loads as 0, throws before any setting is read.
			const int LNG_FORMAT_VERSION = 6001;
			if (LNG_FORMAT_VERSION != pxFormatVersion)
			{
				ThrowException("The configuration information for this web service is incorrect.  The property bag was in the wrong format.", -2147205116);
			}
	
			//URLS
			m_spURL							= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_URL");
			m_spSummaryURL					= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SUMMARYURL");
			//BW timeout
			m_lTimeoutMilliseconds		= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_TIMEOUT", LNG_DEFAULT_GADGET_TIMEOUT);
			// Out-of-range values go back to the default rather than to the minimum: a stored 500
			// becomes 5000, not 1000.
			if (m_lTimeoutMilliseconds  < LNG_MIN_TIMEOUT)
				m_lTimeoutMilliseconds	= LNG_DEFAULT_GADGET_TIMEOUT;
#region Gateway Timeout APP-23079
			m_lGatewayTimeoutMilliseconds		= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_GATEWAYTIMEOUT", LNG_DEFAULT_GATEWAY_TIMEOUT);
			if (m_lGatewayTimeoutMilliseconds < LNG_MIN_TIMEOUT)
				m_lGatewayTimeoutMilliseconds = LNG_DEFAULT_GATEWAY_TIMEOUT;
#endregion
			//APU time caching
			m_lMinCacheTime					= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_MINC", 0);
			// Neither cache bound is checked, so a bag may hold a minimum larger than the maximum.
			m_lMaxCacheTime					= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_MAXC", c_lMaxCacheDefault);

			//Error Handling
			int lnHideErrors			    = PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_HIDEERR", c_lHideErrorsDefault);
			// As with the other flags in this method, only the exact value 1 gives true; a stored
			// 2 gives false.
			m_bHideErrors				    = (1 == lnHideErrors);

			//Settings
			m_vtUserPrefs					= LoadStringArrayFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_USERPREFS");
			
			// Absent arrays become empty so that callers can iterate these four without null
			// checks.
			if (null == m_vtUserPrefs)
				m_vtUserPrefs				= new string[0];
			m_vtUserInfoSettings			= LoadStringArrayFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_USERINFOSETTINGS");
			if (null == m_vtUserInfoSettings)
				m_vtUserInfoSettings		= new string[0];

			m_vtCommunityPrefs				= LoadStringArrayFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_COMMUNITYPREFS");
			if (null == m_vtCommunityPrefs)
				m_vtCommunityPrefs			= new string[0];
			
			m_vtSessionPrefs				= LoadStringArrayFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SESSIONPREFS");
			if (null == m_vtSessionPrefs)
				m_vtSessionPrefs			= new string[0];
			int lnSendUserBasic			    = PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION", 0);
			m_blnSendUserBasicAuthentication= (1 == lnSendUserBasic);

			//Preferences URL
			m_spPrefsURL					= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_PREFSURL");
			m_spCommunityPrefsURL			= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_COMMUNITYPREFSURL");

			//Admin Pref URLs
			m_spAdminPrefsURL				= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_ADMINPREFSURL");
			m_spAdminTemplatePrefsURL		= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_ADMINPREFSURL_TEMPLT");

			//Gateway Space
			m_apGatewaySpace				= LoadURLArrayFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_PROXYSPACE");

			//added to do the refresh handler from the templates
			m_apRefreshSpace				= LoadURLArrayFromBag(spWebServicePropBagConfigInfo, "PTC_GW_REFRESHSPACE");

			//Client Side Identifiers
			int lnSendPageID			    = PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SENDPAGEID", 0);
			m_blnSendPageID				    = (1 == lnSendPageID);
			int lnSendLoginToken			= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SENDLOGINTOKEN", 0);
			m_blnSendLoginToken				= (1 == lnSendLoginToken);
			m_lLoginTokenValid				= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_LOGINTOKENVALID", c_lLoginTokenValidDefault);
			
			//Help
			m_spHelpURL						= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_HELPURL");

			//Community ACL
			int lnSendACL					= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SENDCOMMUNITYACL", 0);
			m_blnSendCommunityACL			= (1 == lnSendACL);
			// Unlike the four preference arrays above, this one stays null when the bag has no
			// entry.
			m_vtActivityRights				= LoadStringArrayFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_ACTIVITYRIGHTS");

			//Timezone
			int lnSendTimezone				= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SENDTIMEZONE", 1);
			m_blnSendTimezone				= (1 == lnSendTimezone);
			//Pluggable methods
			m_spUserPluggablePagesURL 	= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_CONFIGURL_USER");
			m_spAdminPluggablePagesURL	= LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_CONFIGURL_ADMIN");

			m_lSessionType				= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTP_SESSION", 0);

			m_strPortletUUID			= pCacheSite.GetGadgetUUID();

			int lnSendSubportalID		= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SENDSUBPORTALID", 0);
			m_blnSendSubportalID		= (1 == lnSendSubportalID);
			
			int nSendAlignment		    = PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_HTTPGADGET_SENDALINGMENT", 0);
			m_blnSendAlignment		    = (1 == nSendAlignment);
			
			// Each bit sets one option on its own: a mask of 5 turns on hosted display mode and
			// CSS transformation but leaves JS transformation off.
			int nBitMask				= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_GW_FLAGS", 0);
			m_bUseHostedDisplayMode     = ((nBitMask & 1) > 0);
			m_bTransformJS              = ((nBitMask & 2) > 0);
			m_bTransformCSS             = ((nBitMask & 4) > 0);

			m_nLockBoxID				= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_LOCKBOX_ID", 0);
			// Drops any lock box built for the previous configuration; GetLockBox will create a
			// new one for the ID just read.
			m_LockBox					= null;


			//Form login settings
			m_sFormLoginPattern			= PTBasePersist.PXSTRING_LOAD(spWebServicePropBagConfigInfo, "PTC_FORM_LOGIN_URL", "" );
			// The form login settings are read only when a login pattern is present. Otherwise
			// every related field is cleared, and the pattern becomes null rather than an empty
			// string.
			if ( m_sFormLoginPattern.Length > 0)
			{
				m_urlFormLoginPostURL	    = LoadURLFromBag(spWebServicePropBagConfigInfo, "PTC_FORM_POST_URL");
				m_sArFormFieldNames		    = LoadStringArrayFromBag(spWebServicePropBagConfigInfo, "PTC_FORM_FIELD_NAMES_ARR");
				m_sArFormFieldValues	    = LoadStringArrayFromBag(spWebServicePropBagConfigInfo, "PTC_FORM_FIELD_VALUES_ARR");
				m_nCredentialType		    = PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_FORM_CRED_TYPE", 0 );
				// Credential type 0 means no field names are kept; any other value loads the
				// username and password field names, which default to empty strings.
				if ( m_nCredentialType != 0 )
				{
					m_sCredUsernameField		= PTBasePersist.PXSTRING_LOAD(spWebServicePropBagConfigInfo, "PTC_FORM_CRED_USER_FIELD", "" );
					m_sCredPasswordField		= PTBasePersist.PXSTRING_LOAD(spWebServicePropBagConfigInfo, "PTC_FORM_CRED_PASSWORD_FIELD", "" );
				}
				else
				{
					m_sCredUsernameField		= null;
					m_sCredPasswordField		= null;
				}
			}
			else
			{
				m_sFormLoginPattern			    = null;
				m_urlFormLoginPostURL		    = null;
				m_sArFormFieldNames			    = null;
				m_sArFormFieldValues		    = null;
				m_nCredentialType			    = 0;
				m_sCredUsernameField		    = null;
				m_sCredPasswordField		    = null;
			}

			int traceReqValue				= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_REQUEST_TRACE", 0);
			m_bTraceHTTPRequest			    = (1 == traceReqValue);

			int traceRespValue				= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_RESPONSE_TRACE", 0);
			m_bTraceHTTPResponse		    = (1 == traceRespValue);

			// Read as ints and widened into the long trace fields.
			m_lTraceUserID					= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_DEBUG_USER_ID", 0);
			m_lTracePortletID				= PTBasePersist.PXINT_LOAD(spWebServicePropBagConfigInfo, "PTC_PORTLET_USER_ID", 0);
			
			m_dtLastModified				= pCacheSite.GetGadgetLastModified();
			// Replaces a missing time with a new XPDateTime so that callers can use
			// m_dtLastModified without a null check.
			if (null == m_dtLastModified)
				m_dtLastModified			= new XPDateTime();
		}

		/// <summary>
		/// Returns null while m_nLockBoxID is 0. Otherwise the lock box is built once with the
		/// session of the first caller, and later calls with other sessions get that same instance
		/// until Load runs again.
		/// </summary>
		public virtual com.dalrilia.server.impl.users.LockBox GetLockBox(IPTSession ptSession)
		{
			if (m_LockBox == null && m_nLockBoxID != 0)
			{
				m_LockBox = new com.dalrilia.server.impl.users.LockBox(m_nLockBoxID, ptSession);
			}
			return m_LockBox;
		}

		/// <summary>
		/// Returns null for a missing or empty setting and for a URL that the HTTP service rejects
		/// with an XPException, which is logged as a warning. With a base URL set, a stored
		/// "/prefs.jsp" is resolved against m_strGCSBaseURL; without one, the stored string must be
		/// a full URL on its own.
		/// </summary>
		IOKUrl LoadURLFromBag(IXPPropertyBag spBag, string strSettingName)
		{
			string sWorkingURL = PTBasePersist.PXSTRING_LOAD(spBag, strSettingName, "");
			try
			{
				if (null != sWorkingURL && sWorkingURL.Length > 0)
				{
					if (null == m_strGCSBaseURL || 0 == m_strGCSBaseURL.Length)
						return InternalSession.GetHttpService().CreateUrl(sWorkingURL);
					else 
						return InternalSession.GetHttpService().CreateUrl(m_strGCSBaseURL, sWorkingURL);
				}
			}
			catch(XPException xpe)
			{
				logger.Warn(xpe, "Portlet ID {0} = URL '{1}' for Portlet Setting '{2}' could not be created.", m_strPortletID, strSettingName, sWorkingURL);
			}
			return null;
		}

		/// <summary>
		/// Passes the current base URL and portlet ID, so it gives the intended result only after
		/// Load has set them.
		/// </summary>
		IOKUrl[] LoadURLArrayFromBag(IXPPropertyBag spBag, string strSettingName)
		{
			return LoadURLArrayFromBag(spBag, strSettingName, this.m_strGCSBaseURL, this.m_strPortletID);
		}

		/// <summary>
		/// Returns null when the setting is absent. Otherwise the result has one slot per stored
		/// value, in the same order, and each entry that fails to build is left as null, so callers
		/// must check each element. Unlike the single-URL loader, empty entries are not skipped but
		/// are passed to CreateUrl.
		/// </summary>
		public static IOKUrl[] LoadURLArrayFromBag(IXPPropertyBag spBag, string strSettingName, string sBaseURL, string sPortletID)
		{
			object[] plArrayValues = PTBasePersist.PXARRAY1D_LOAD(spBag, strSettingName, null);
			IOKUrl[] arrRetVal = null;
			if (null != plArrayValues)
			{
				arrRetVal = new IOKUrl[plArrayValues.Length];
				for (int i = 0; i < plArrayValues.Length; i++)
				{
					string sWorkingURL = XPConvert.ToString(plArrayValues[i]);
					try
					{
						if (null == sBaseURL || 0 == sBaseURL.Length)
							arrRetVal[i] = InternalSession.GetHttpService().CreateUrl(sWorkingURL);
						else 
							arrRetVal[i] = InternalSession.GetHttpService().CreateUrl(sBaseURL, sWorkingURL);
						// The debug line is written only after CreateUrl succeeds, so a failed
						// entry produces only the warning below.
						logger.Debug("Portlet ID {0} = CSPPortletProviderConfig.Load, adding URL #{1} to gateway space. URL is {2}",sPortletID,
							XPConvert.ToString(i), sWorkingURL);
					}
					catch (XPException xpe)
					{
						arrRetVal[i] = null;
						logger.Warn(xpe, "Portlet ID {0} = CSPPortletProviderConfig.Load, could not add URL #{1} to gateway space.  URL was {2}.", sPortletID,
							XPConvert.ToString(i), sWorkingURL);
					}
				}
			}
			return arrRetVal;
		}

		/// <summary>
		/// Returns null for an absent setting, so callers such as Load choose their own fallback.
		/// Each stored value is converted with XPConvert.ToString, index for index.
		/// </summary>
		public static string[] LoadStringArrayFromBag(IXPPropertyBag spBag, string strSettingName)
		{
			object[] plArrayValues = PTBasePersist.PXARRAY1D_LOAD(spBag, strSettingName, null);
			string[] arrRetVal = null;
			if (null != plArrayValues)
			{
				arrRetVal = new string[plArrayValues.Length];
				for (int i = 0; i < plArrayValues.Length; i++)
				{
					arrRetVal[i] = XPConvert.ToString(plArrayValues[i]);
				}
			}
			return arrRetVal;
		}

		/// <summary>
		/// Converts the multibyte characters of each preference name into %uxxxx form.
		/// </summary>
		/// <param name="arrPrefNames"></param>
		/// <returns></returns>
		public static string [] CSPEncodeStringArray(string [] arrPrefNames)
		{
			// A null or empty input is returned as the same reference; only a non-empty input gets
			// a new array, and the caller's array is never changed.
			if ( arrPrefNames == null || arrPrefNames.Length == 0 )
				return arrPrefNames;
			else 
			{
				string [] arrWorked	= new string[ arrPrefNames.Length ];;
				for ( int i = 0; i < arrPrefNames.Length; i++ )
				{
					arrWorked[i] = com.dalrilia.server.impl.core.common.CharsetConverter.WSTR2PercentU( arrPrefNames[i] );
				}
				return arrWorked;
			}
		}
	}
}
