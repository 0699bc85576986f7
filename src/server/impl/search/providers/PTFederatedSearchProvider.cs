using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.directory.providers;
using com.dalrilia.server.impl.soap;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search.providers
{


    /// <summary>
    /// OVERVIEW
    /// This class Simulates the BasicSearchProvider functionality in a RICH CLIENT/WEB SERVICES architecture.
    /// </summary>	
    public class PTFederatedSearchProvider: PTBase, IPTFederatedSearchProvider
    {

        private string m_sInvocationURL;

        private IPTWebService m_spWebService;

        private int m_lFederatedPortalID;

        private IXPPropertyBag m_spPBSettings;

        private IPTSession m_spSession;

        private string m_sThisPortalIdentity;

        internal static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTFederatedSearchProvider));

        public static readonly SearchStructsClass SEARCH_STRUCTS = new SearchStructsClass();

        public const string SEARCH_STRUCT_TITLE = "title";
        
        public const string SEARCH_STRUCT_DESCRIPTION = "description";
        
        public const string SEARCH_STRUCT_OPENDOCUMENTURL = "openDocumentURL";
        
        public const string SEARCH_STRUCT_IMAGEURL = "imageURL";

        public const int SEARCH_STRUCT_BASICSEARCH_TITLE = 0;

        public const int SEARCH_STRUCT_BASICSEARCH_DESCRIPTION = 1;

        public const int SEARCH_STRUCT_BASICSEARCH_OPENDOCUMENTURL = 2;

        public const int SEARCH_STRUCT_BASICSEARCH_IMAGEURL = 3;

        public const int SEARCH_STRUCT_BASICSEARCH_MEMBERCOUNT = 4;

        public const string SEARCH_WSDL_STRUCT_NAMEDVALUE = "NamedValue";

        public const string SEARCH_STRUCT_NAMEDVALUE_NAME = "name";
        
        public const string SEARCH_STRUCT_NAMEDVALUE_VALUE = "val";

        public const int SEARCH_WSDL_STRUCT_NAMEDVALUE_NAME = 0;

        public const int SEARCH_WSDL_STRUCT_NAMEDVALUE_VALUE = 1;

        public const int SEARCH_WSDL_STRUCT_NAMEDVALUE_MEMBERCOUNT = 2;

        

		public PTFederatedSearchProvider()
		{
		}

        /// <summary>
        /// This method starts a federated query to a remote ProviderInfo.PortalInfo.ID portal.  The prepared HTTP request
        /// is stored in the request state, from which FinishSimpleFederatedSearch collects the query results.
        /// 
        /// 
        /// Parameters:
        /// [in] pSession: the session for this portal.
        /// 
        /// [in] sSearchString : string to be searched for in documents
        /// 
        /// [in] sRequestingUser : DN of user performing the initial search.
        /// 
        /// [in] sRequestingPortal : Identity of the portal from which the search is originating.  
        /// 
        /// [in] sRequestStateStorageName : key under which the HTTP request is stored in pRequestState.  The results
        /// are derived from its response by the call to FinishSimpleFederatedSearch.
        /// 
        /// [in] pHttpSession : HTTP session to use for querying the portal.  It will generally be NULL, but if it is provided, it will be for the purpose of constraining
        /// the query to a given session, for testing
        /// 
        /// Throws Exception.
        /// </summary>
        public virtual void StartSimpleFederatedSearch(IPTSession pSession, string sSearchString, 
            string sRequestingUser, 
            string sRequestingPortal,
            string sRequestStateStorageName,
            IPTState pRequestState,
            object pHttpSession, int nSkip, int nMax)
        {
            try
            {
                IOKHttpSession spHttpSession = (IOKHttpSession) pHttpSession;
                ISOAPEnvelope spOutboundEnvelope = new SOAPEnvelope();

                IXPPropertyBag spPBSettings = m_spWebService.GetProviderInfo();

                //Set RPC/encoded proper based on PTC_HTTPSOAP_ENCODED setting.
                int nRPCEncoded;
                // A stored value of 0 selects literal encoding. A missing setting defaults to 1,
                // which means RPC/encoded.
                if (0 == PTBasePersist.PXINT_LOAD(spPBSettings, "PTC_HTTPSOAP_ENCODED", 1))
                {
                    nRPCEncoded = (int)PortalGlobal.RpcEncoded.Literal_UseNonstandard;
                }
                else
                {
                    nRPCEncoded = (int)PortalGlobal.RpcEncoded.RpcEncoded;
                }
                spOutboundEnvelope.SetRPCEncoded(nRPCEncoded);

                spOutboundEnvelope.SetNamespace("urn:dalrilia-com:Search");

                spOutboundEnvelope.SetMethod("BasicSearch");

                spOutboundEnvelope.WriteStringParameter("SearchString", sSearchString);

                // The identity passed to Initialize is sent, not the sRequestingPortal argument,
                // which is only used in the error trace.
                string sReqPortal = m_sThisPortalIdentity;
                spOutboundEnvelope.WriteStringParameter("RequestingPortal", sReqPortal);

                //Write the Requesting Portal Password as a parameter
                //Retrieve RequestPortal Password from the state object
                IPTState spRequestState = pRequestState;
                string sRequestPortalPassword = null;
                // A failed password read is turned into an E_FAIL exception here, so the request
                // is never built without a password lookup.
                try
                {
                    sRequestPortalPassword = spRequestState.GetAsString("PTC_FEDSEARCH_STATE_DATA_PORTALAUTHPASSWORD");
                }
                catch (Exception e)
                {
                    ThrowException(e, "PTFederatedSearchProvider::StartSimpleFederatedSearch: Federated Search Provider was not able to retrieve the Requesting Portal Password from the RequestState object."
                        , PT_RESULTCODES.PT_E_FAIL);
                }
				
                //write this password out as a parameter
                spOutboundEnvelope.WriteStringParameter("RequestingPortalPassword", 
                    sRequestPortalPassword);

                spOutboundEnvelope.WriteStringParameter("RequestingUser", 
                    sRequestingUser);

                //write skip and max as parameters
                spOutboundEnvelope.WriteIntegerParameter("NumberToSkip", nSkip);
                spOutboundEnvelope.WriteIntegerParameter("MaximumReturn", nMax);

                //Get the list of user preference names from the property bag
                object[] pvarUserPrefNames = null;
                // The loaded list may be null or empty. Null skips the preference lookup and
                // leaves pvarUserPrefs null; an empty array still performs a lookup.
                pvarUserPrefNames = PTBasePersist.PXARRAY1D_LOAD(spPBSettings, "PTC_HTTPGADGET_USERPREFS", pvarUserPrefNames);

                // Stored before any session use below. FinishSimpleFederatedSearch later hands
                // this session to the search response, so Start must run first on the same
                // instance.
                m_spSession = pSession;

                string[][] pvarUserPrefs = null;
                if (null != pvarUserPrefNames) // *userprefnames can be empty array here
                {

                    //Use the session to resolve the preference names to preference values
                    //Get the session info
                    IPTSessionInfo spSessionInfo;
                    spSessionInfo = m_spSession.GetSessionInfo();

                    //Lookup user preferences using the comma delimited preference names and session ID
                    object[][] pvarUserPrefsUnsafe;
                    // The preference names are passed as strings. The XPB_FALSE flag is passed as
                    // the second argument to LookupPreferences.
                    pvarUserPrefsUnsafe = spSessionInfo.LookupPreferences(Global.ConvertObjectArrayToStringArray(pvarUserPrefNames), 
                        (int)XPBOOL.XPB_FALSE);
                    pvarUserPrefs = Global.ConvertObjectArrayToStringArray(pvarUserPrefsUnsafe);
                }
                // Written even when no preferences were looked up, so the request always carries a
                // UserPreferences element. Each entry is a NamedValue with members "name" and
                // "val", in that order.
                spOutboundEnvelope.WriteArrayOfStruct("UserPreferences",
					        SEARCH_WSDL_STRUCT_NAMEDVALUE,
                            "http://www.dalrilia.com/xmlschemas/sws/",
					        SEARCH_STRUCTS.m_vtNamedValue,
					        Global.InvertStringArray(pvarUserPrefs));

                //Get the list of userinfo names from the property bag
                string[] pvarUserInfoSettingNames = null;
                // The lookup result may be null; it is converted and passed straight to
                // LookupUserInfoSettings.
                pvarUserInfoSettingNames = Global.ConvertObjectArrayToStringArray(PTBasePersist.PXARRAY1D_LOAD(spPBSettings, "PTC_HTTPGADGET_USERINFOSETTINGS", 
                    pvarUserInfoSettingNames));

                //Lookup user info settings
                IPTUserInfo spUserInfo = m_spSession.GetUserInfo();

                object[][] pvarUserInfoUnsafe = spUserInfo.LookupUserInfoSettings(pvarUserInfoSettingNames);
                string[][] pvarUserInfo = Global.ConvertObjectArrayToStringArray(pvarUserInfoUnsafe);

                //Put it into our request
                spOutboundEnvelope.WriteArrayOfStruct("UserInfo",
                    SEARCH_WSDL_STRUCT_NAMEDVALUE,
                    "http://www.dalrilia.com/xmlschemas/sws/",
                    SEARCH_STRUCTS.m_vtNamedValue,
                    Global.InvertStringArray(pvarUserInfo));

                //Write the requesting userid as a parameter
                int userId = m_spSession.GetSessionInfo().GetCurrentUserID();
                spOutboundEnvelope.WriteIntegerParameter("UserID", userId);

                //Write the remote portal id as a parameter
                spOutboundEnvelope.WriteIntegerParameter("FederatedPortalID", m_lFederatedPortalID);

                //BEGIN COMPLEXITY: Write the settings informtion as a parameter
                IXPPropertyBag spFedPropBag = m_spPBSettings;
                // Sends the provider's configuration bag, given to Initialize, as NamedValue
                // pairs. This is separate from the web service's own provider info read above.
                string[][] pbargsFedPropBag = XUIClientMacros.PropertyBagToArray(spFedPropBag);
                spOutboundEnvelope.WriteArrayOfStruct("Settings",
                    SEARCH_WSDL_STRUCT_NAMEDVALUE,
                    "http://www.dalrilia.com/xmlschemas/sws/",
                    SEARCH_STRUCTS.m_vtNamedValue,
                    pbargsFedPropBag);
                //END COMPLEXITY: Write the settings informtion as a parameter

                //Write login token information
                int nSendLoginToken = PTBasePersist.PXINT_LOAD(spPBSettings, "PTC_HTTPGADGET_SENDLOGINTOKEN", 1);
                // Tokens are sent unless the setting is explicitly 0. A missing setting defaults
                // to 1.
                if (0 != nSendLoginToken)
                {
                    //Remotely relevant setting, this token can last for no more minutes than this.
                    int nLoginTokenValid = 10;
                    // The lifetime is in minutes and defaults to 10 when the setting is absent.
                    // The remote side learns the limit only from the token itself.
                    nLoginTokenValid = PTBasePersist.PXINT_LOAD(spPBSettings, "PTC_HTTPGADGET_LOGINTOKENVALID", nLoginTokenValid);

                    //Get a login token valid for the given number of minutes.
                    string sLoginToken = m_spSession.GetToken(nLoginTokenValid);

                    //Send along the portal's login token.
                    spOutboundEnvelope.WriteStringParameter("LoginToken", sLoginToken);
                }
                else
                {
                    // An empty LoginToken is still written, so the remote call always receives the
                    // parameter.
                    spOutboundEnvelope.WriteStringParameter("LoginToken", "");
                }

                //Write local portal information as parameters, so the federated portal knows where to call back to.
                IPTServerConfigSettings spServerSetting = (IPTServerConfigSettings) m_spSession.OpenGlobalObject((int)PT_GLOBALOBJECTS.PT_GLOBAL_SERVERCONFIGSETTINGS, 
                    false);
                                
                //Soap API URL
                string bstrSoapApiUrl = spServerSetting.GetSettingAsString((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_DALRILIA_SOAPAPI_URL);
                spOutboundEnvelope.WriteStringParameter("SoapApiUrl", bstrSoapApiUrl);

                //Portal UUID
                string bstrPortalUUID = spServerSetting.GetSettingAsString((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_PORTAL_UUID);
                spOutboundEnvelope.WriteStringParameter("PortalUUID", bstrPortalUUID);

                //Load up our properties from the property bag, dealing with
                //proxy settings, sending SSO tickets, etc.
                string psURL = m_sInvocationURL;
                IOKHttpRequest spHttpRequest = (IOKHttpRequest) m_spWebService.CreateHTTPRequest(
                    spHttpSession, InternalSession.GetHttpService().CreateUrl(psURL));
                
                IPTSSOInfo spSSOInfo = null;
                // Missing or unreadable SSO info is not fatal: it is logged and the request is set
                // up without it.
                try
                {
                    spSSOInfo = (IPTSSOInfo) spRequestState.GetAsObject("DalriliaSSOInfo");
                }
                catch (Exception excp)
                {
                    logger.Warn(excp, "PTFederatedSearchProvider::StartSimpleFederatedSearch, exception caught " 
                        + "trying to read SSO Info, resetting to NULL.");
                    spSSOInfo = null;
                }

                // Must run before the body and headers below, because it sets proxy and SSO
                // properties on the request.
                m_spWebService.SetupHTTPRequest(spHttpRequest, spSSOInfo);

                spHttpRequest.SetBody(spOutboundEnvelope.Serialize());
                spHttpRequest.SetHttpMethod("POST");
                spHttpRequest.GetRequestHeaders().SetHeader("Cache-Control", 
                    "no-cache\r\nPragma: no-cache");

                // SOAPAction is sent as a quoted URI, for example "\"uri\"".
                string sHeaderVal = "\"" + SearchProviderConstants.PT_SOAP_ACTIONURIS_SEARCH_BASICSEARCH + "\"";
                spHttpRequest.GetRequestHeaders().SetHeader("SOAPAction", sHeaderVal);
                logger.Info("PTFederatedSearchProvider::DoBasicSearch "
                                + "The action header is <{0}>", sHeaderVal);

                spHttpRequest.GetRequestHeaders().SetHeader("Content-Type", "text/xml; charset=\"UTF-8\"");
                
                //Stuff the web result object into the pRequestState object
                spRequestState.Add(sRequestStateStorageName, spHttpRequest, XPStateFlags.XPSTATEFLAG_NONE, false);

            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_2;
                 _desc_2 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProvider.StartSimpleFederatedSearch", "pSession", pSession, "sSearchString", sSearchString, "sRequestingUser", sRequestingUser, "sRequestingPortal", sRequestingPortal, "sRequestStateStorageName", sRequestStateStorageName, "pRequestState", pRequestState, "pHttpSession", pHttpSession, "nSkip", nSkip, "nMax", nMax);
                 logger.Warn(_, _desc_2);
                 throw XPException.GetInstance(_desc_2, _);
            }
        }

        /// <summary>
        /// This method continues the query operation started by a call to StartSimpleFederatedSearch.  It
        /// simply picks up where the original query left off by using the HTTP request stored
        /// in the state object.   Based on the HTTP response, it creates a search response
        /// object to represent the result and returns it to the caller.  If the remote service reports an error,
        /// an exception is thrown; if there is no response at all, the error message is filled in and null is returned.
        /// 
        /// Parameters:
        /// bstrRequestStateStorageName : key in spRequestState under which the HTTP request is 
        /// stored.
        /// 
        /// spWebServiceSettings : metadata property bag for the web service
        /// 
        /// lWebServiceID : Db ID of the web service providing this functionality
        /// 
        /// vAppData : Extended state data to include in construction of the search response.
        /// 
        /// spRequestState: object containing client state, generally retrieved from the portal state server.
        /// 
        /// pbstrErrorMessage: StringBuilder into which any error message generated during operation will be stored.
        /// </summary>
        public virtual IPTSearchResponse FinishSimpleFederatedSearch(
            string bstrRequestStateStorageName, IXPPropertyBag spWebServiceSettings, int lWebServiceID, 
            object vAppData, IPTState spRequestState, XPStringBuilder pbstrErrorMessage)
        {
            try
            {
                //Retrieve status object from state object storage name
                object varResultObj = spRequestState.GetAsObject(bstrRequestStateStorageName);
                //Get the HttpRequest object
                IOKHttpRequest spWebRequestResult = (IOKHttpRequest) varResultObj;

                //Get the response from the HttpRequest object
                IOKHttpResponse spHTTPResult = null;
                // GetResponse failures become a thrown error with code -2147199479. The
                // XPException message is also appended to the caller's error buffer.
                if (null != spWebRequestResult)
                {
                    //Get response.
                    try
                    {
                        spHTTPResult = spWebRequestResult.GetResponse();
                    }
                    catch (XPException e)
                    {
                        logger.Warn((Exception)e, "PTFederatedSearchProvider::FinishSimpleFederatedSearch, exception" 
                            + " caught trying to get the HTTP response.");

                        pbstrErrorMessage.Append(e.GetMessage());
                        this.ThrowException(e, "There was no HTTP response from the web service.  Service may be" 
                            + " offline or have an invalid port specification.", -2147199479);
                    }
                }

                // If no request was stored, or no response came back, nothing is thrown. Instead
                // the message is appended and null is returned, so callers must check for null.
                if (null == spHTTPResult || null == spWebRequestResult)
                {
                    string pbstrError = "The federated portal may be offline, or this federated portal is configured incorrectly.";

                    logger.Error("PTFederatedSearchProvider::FinishSimpleFederatedSearch: search failed.  The federated portal may be offline, or the URL for the search page for this federated portal may be incorrect.  Error message returned is: {0}", pbstrError);
                    pbstrErrorMessage.Append(pbstrError);
                    return null;
                }

                //Look for a error
                int nResponseCode = spHTTPResult.GetResponseCode();
                // Only status codes 200 through 206 are treated as success. Anything else,
                // including redirects, throws.
                if (nResponseCode < 200 || nResponseCode > 206)
                {
                    this.ThrowException("The service responded with an error code: " + nResponseCode
                        + " and may not be configured properly.", -2147199479);
                }

                byte[] pvarResult = spHTTPResult.GetBodyAsBinary();

                ISOAPEnvelope spInboundEnvelope = new SOAPEnvelope();
                spInboundEnvelope.Restore(pvarResult);

                //Get the app data
                IPTState spAppData = (IPTState) vAppData;

                //Generate DFResult using parameters: the inbound SOAP packet, web service info, DFResultSetInfo Db ID, 
                //Federated Portal Id, extended app data object, Session object
                PTFederatedSearchResponse spResult = new PTFederatedSearchResponse();
                // Relies on the federated portal ID and session set by Initialize and
                // StartSimpleFederatedSearch on this same instance.
                spResult.Initialize(spInboundEnvelope, spWebServiceSettings, lWebServiceID, m_lFederatedPortalID,
                    spAppData, m_spSession);

                //Get the error code: if there is one, map to a valid driver code
                int nErrorCode = spResult.GetErrorCode();
                if (0 != nErrorCode)
                {
                    string strErrorMessage = spResult.GetErrorMessage();
                    int nRetVal = PT_RESULTCODES.PT_E_FAIL;

                    // Every non-zero remote code ends in a throw. Codes 10 to 12 throw the bare
                    // remote message straight away. All others fall through to the generic message
                    // below, carrying the mapped code. Unlisted codes, including -1, map to
                    // E_FAIL.
                    switch (nErrorCode)
                    {
                        case 1 :
                            nRetVal = -2147199488;
                            break;

                        case 2 :
                            nRetVal = -2147199487;
                            break;

                        case 3 :
                            nRetVal = -2147199486;
                            break;

                        case 4 :
                            nRetVal = -2147199485;
                            break;

                        case 5 :
                            nRetVal = -2147199484;
                            break;

                        case 6 :
                            nRetVal = -2147199483;
                            break;

                        case 7 :
                            nRetVal = -2147204312;
                            break;

                        case 10 :
                            nRetVal = -2147199482;
                            this.ThrowException(strErrorMessage, nRetVal);
                            break;

                        case 11 :
                            nRetVal = -2147199481;
                            this.ThrowException(strErrorMessage, nRetVal);
                            break;

                        case 12 :
                            nRetVal = -2147199480;
                            this.ThrowException(strErrorMessage, nRetVal);
                            break;

                        case -1 :
                            nRetVal = PT_RESULTCODES.PT_E_FAIL;
                            break;

                        default :
                            nRetVal = PT_RESULTCODES.PT_E_FAIL;
                            break;
                        
                    }
                    // Placeholder {1} is the message and {0} is the code, matching the argument
                    // order.
                    logger.Error("PTFederatedSearchProvider::FinishSimpleFederatedSearch: search failed with service-defined " + "error.  Message returned: '{1}'.  Code returned: '{0}'.", nErrorCode, strErrorMessage);
                    // The remote code is shown in hex; for example, 7 is shown as 0x7 when the
                    // mapped local code is -2147204312.
                    this.ThrowException("An error was returned by the search service: '" + strErrorMessage
                        + "'. Code returned 0x" + XPConvert.ToHexString(nErrorCode) + ".", nRetVal);
                }

                return (IPTSearchResponse) spResult;
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_3;
                 _desc_3 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProvider.FinishSimpleFederatedSearch", "bstrRequestStateStorageName", bstrRequestStateStorageName, "spWebServiceSettings", "[NOT TRACED]", "lWebServiceID", lWebServiceID, "vAppData", vAppData, "spRequestState", spRequestState, "pbstrErrorMessage", pbstrErrorMessage);
                 logger.Warn(_, _desc_3);
                 throw XPException.GetInstance(_desc_3, _);
            }
        }

        /// <summary>
        /// Gets information about the capabilities of this federated search provider.
        /// </summary>
        public virtual object GetCapabilities(int lFederatedSearchCapability)
        {
            try
            {
                // No capabilities are reported for any capability ID.
                return null;
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_5;
                 _desc_5 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProvider.GetCapabilities", 
                     "lFederatedSearchCapability", lFederatedSearchCapability);
                 logger.Warn(_, _desc_5);
                 throw XPException.GetInstance(_desc_5, _);
            }
        }

        /// <summary>
        /// Retrieves the description for the federated search provider.
        /// </summary>
        public virtual string GetDescription()
        {
            try
            {
                return "Search Web Services search provider.";
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_9;
                 _desc_9 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProvider.GetDescription");
                 logger.Warn(_, _desc_9);
                 throw XPException.GetInstance(_desc_9, _);
            }
        }

        /// <summary>
        /// Retrieves the unique ID that identifies the federated search provider.
        /// </summary>
        public virtual string GetFederatedSearchProviderCLSID()
        {
            try
            {
                // This CLSID matches the "Incoming" entry in PTFederatedSearchProviderRegistry;
                // both must change together.
                return "{16153543-D12F-460F-9331-E7F1595F3A1E}";
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_7;
                 _desc_7 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProvider.GetFederatedSearchProviderCLSID");
                 logger.Warn(_, _desc_7);
                 throw XPException.GetInstance(_desc_7, _);
            }
        }

        /// <summary>
        /// Returns the provider CLSID as the image UUID.
        /// </summary>
        public virtual string GetImageUUID()
        {
            try
            {
                
                // The image UUID is by rule the same value as the provider CLSID.
                return GetFederatedSearchProviderCLSID();
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_10;
                 _desc_10 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProvider.GetImageUUID");
                 logger.Warn(_, _desc_10);
                 throw XPException.GetInstance(_desc_10, _);
            }
        }

        /// <summary>
        /// Retrieves the name of the federated search provider.
        /// </summary>
        public virtual string GetName()
        {
            try
            {
                return "Dalrilia Federated Portal Provider";
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_8;
                 _desc_8 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProvider.GetName");
                 logger.Warn(_, _desc_8);
                 throw XPException.GetInstance(_desc_8, _);
            }
        }

        /// <summary>
        /// Initializes an instance of the federated search provider using the specified object model (pSession), 
        /// property bag (pbagConfigInfo), Web Service (pWebService), the federated portal (lFederatedPortalID) and
        /// the name of this portal which will be unique within a particular federation community (bstrThisPortalIdentity).
        /// </summary>
        public virtual void Initialize(IPTSession pSession, IXPPropertyBag pbagConfigInfo, IPTWebService pWebService, int lFederatedPortalID, string bstrThisPortalIdentity)
        {
            try
            {
                m_spWebService = pWebService;
                m_lFederatedPortalID = lFederatedPortalID;
                m_spPBSettings = pbagConfigInfo;
                this.m_sThisPortalIdentity = bstrThisPortalIdentity;

                // An empty or missing URL makes FixURLIfNecessary throw, so Initialize fails
                // rather than leaving the URL unset.
                string sURL = m_spWebService.GetAbsoluteURL("PTC_HTTPSWS_SEARCHURL");

                //Fix up the URL if necessary: for instance, if user types "www.mycompany.com/app/webservice/search" we need to 
                //turn this into "http://www.mycompany.com/app/webservice/search".
                sURL = FixURLIfNecessary(sURL);
                logger.Info("PTFederatedSearchProvider::Initialize, setting"
                    + " search URL: {0}.", sURL);

                m_sInvocationURL = sURL;
            }
            catch (Exception _)
            {
                Exception _curexception = _;
                 string _desc_6;
                 _desc_6 = Global.DescribeFuncForError(_curexception, "PTFederatedSearchProvider.Initialize", "pSession", pSession, "pbagConfigInfo", pbagConfigInfo, "pWebService", pWebService, "lFederatedPortalID", lFederatedPortalID, "bstrThisPortalIdentity", bstrThisPortalIdentity);
                 logger.Warn(_, _desc_6);
                 throw XPException.GetInstance(_desc_6, _);
            }
        }

        
        /// <summary>
        /// Fixes up the URL string if necessary: for instance, if user types "www.mycompany.com/app/webservice/search" 
        /// we need to turn this into "http://www.mycompany.com/app/webservice/search", and if user specifies
        /// "https://mycompany.com/app/webservices/search", we need to keep the https scheme.
        /// </summary>
        private string FixURLIfNecessary(string psURL)
        {
            string sFixedURL = (string) psURL;


            if (null == sFixedURL || 0 == sFixedURL.Length)
            {
                this.ThrowException("PTFederatedSearchProvider::FixURLIfNecessary: An empty URL has been passed to" 
                    + " the search provider.", -2147205119);
            }
            else if ( sFixedURL.Length < "http://".Length || 
                ! (XPStringUtility.StartsWith (sFixedURL, "http://") ||
                XPStringUtility.StartsWith(sFixedURL, "https://")) )
            {
                sFixedURL = "http://" + sFixedURL;
            }
            // else - Begins with "http://" or "https://" already; do nothing
            return sFixedURL;

        }
    }
}
