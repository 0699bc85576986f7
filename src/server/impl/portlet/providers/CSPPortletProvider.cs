/*
 * Fetches remote portlet content over HTTP and turns the replies into portal markup or gateway
 * content. Initialize must run first: it loads the configuration and builds the redirect spaces
 * that later gateway checks match URLs against. Page rendering takes two calls. BeginProcessing
 * builds one request for a portlet and mode, stores it in the request-mode state under an
 * "objectID+mode" key and appends it to a request chain shared through that state. GetHTMLText
 * submits every pending request in the chains at once, waits, removes the chains, then reads back
 * its own stored request and transforms the reply. GetContent instead builds, submits and waits on
 * a single gateway request inside one call.
 */
using System;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.server.impl.portlet.transformers;
using com.dalrilia.server.impl.users;

namespace com.dalrilia.server.impl.portlet.providers
{
    /// <summary>
    /// Implements the asynchronous gadget provider and associated-content provider interfaces.
    /// Instances keep per-provider configuration and redirect spaces in fields, and per-page
    /// request data only in the IPTState objects passed in.
    /// </summary>
    public class CSPPortletProvider : PTBase
        , IPTAsyncGadgetProvider
        , IPTGadgetAssociatedContentProvider
    {
        /// <summary>
        /// GetGadgetProviderCLSID and GetImageUUID both return this same value.
        /// </summary>
        public const String STR_CLSID = "{61266621-F525-11D3-9BE3-0050DAC4C6FA}";
        public const String IDS_CSP_PROVIDER_DESC = "The CSP Portlet Provider can be used to create remote portlets using CSP 1.2.";
        public const String IDS_CSP_PROVIDER_NAME = "CSP Portlet Provider";
        public const String IDS_CSP_GADGETDESC = "This is a remote portlet.";
        private const String IDS_CONTENTTYPENOTSUPPORTED = "The Portal Server was not able to display the contents of this portlet because it was in a form that is not recognized by this device.";
        /// <summary>
        /// State key of the first request chain, which every portlet on the page appends to unless
        /// it is routed to the second chain.
        /// </summary>
        private const String STR_REQUESTCHAINKEY = "{7AF3A877-F3D5-11D3-9BE2-0050DAC4C6FA}";
        /// <summary>
        /// State key of the second request chain, used only by gateway-session portlets whose
        /// remote server already put a request in the first chain.
        /// </summary>
        private const String STR_REQUESTCHAIN2KEY = "{B9B05620-52A2-11d4-BFA8-00104B937CE8}";
        private const int LNG_DEFAULT_USER_TIMEOUT = -1;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(CSPPortletProvider));

        /// <summary>
        /// Created and loaded in Initialize. It supplies the URLs, timeouts, trace filters, cache
        /// times, preference lists and form-login settings read by every other method, so those
        /// methods fail if Initialize has not run.
        /// </summary>
        private CSPPortletProviderConfig m_gpcConfigInfo;
        /// <summary>
        /// Kept only so it can be passed to CSPRequest.ForwardHeaders on each request.
        /// </summary>
        private IXPPropertyBag m_pbagWebService;

        /// <summary>
        /// Created by Initialize and given no URLs here. GetContentInternal uses it for requests
        /// that are not refresh requests.
        /// </summary>
        private IOKRedirectSpace m_spNoRedirectSpace;
        /// <summary>
        /// Built by CreateRedirectSpace. It holds the configured URLs as exact matches and the
        /// gateway and refresh prefixes as prefix matches, and GetContentInternal accepts a URL
        /// only if it matches here, except in mode 6.
        /// </summary>
        private IOKRedirectSpace m_spRedirectSpace;
        /// <summary>
        /// Stays null unless the configuration lists refresh prefixes. Callers also replace it with
        /// null in 508 mode before handing it to CSPResponse.
        /// </summary>
        private IOKRedirectSpace m_spRefreshSpace;
        /// <summary>
        /// Passed to the configuration loader and later to ForwardHeaders.
        /// </summary>
        private IPTGadgetContentServer m_pRemoteServer;

        public CSPPortletProvider()
            : base()
        {
        }

        /// <summary>
        /// Must be called once before any other method. On any failure it logs the error and
        /// rethrows it wrapped in an XPException, so the provider is left partly set up and should
        /// not be used.
        /// </summary>
        public virtual void Initialize(IPTGadgetCacheSite pCacheSite, IXPPropertyBag pbagConfigurationInfo, IXPPropertyBag pbagWebServiceConfigurationInfo, IPTGadgetContentServer pGCServer)
        {
            try
            {
                // Only the web service bag is checked here; the other arguments go straight on to
                // the configuration loader.
                XPAssert.AssertArgumentNotNull("CSPPortletProvider.Initialize : the web service config info is null.", pbagWebServiceConfigurationInfo);

                m_pbagWebService = pbagWebServiceConfigurationInfo;
                m_pRemoteServer = pGCServer;
                m_gpcConfigInfo = new CSPPortletProviderConfig();
                // Has to run before CreateRedirectSpace, which reads the URLs and prefix lists
                // this load fills in.
                m_gpcConfigInfo.Load(pbagConfigurationInfo, pbagWebServiceConfigurationInfo, pGCServer, pCacheSite);
                CreateRedirectSpace();

                // Created after the main space and left empty. A request sent with an empty space
                // gets a redirect reply passed back instead of followed.
                m_spNoRedirectSpace = InternalSession.GetHttpService().CreateRedirectSpace();
            }
            catch (Exception e)
            {
                // Every public entry point follows this pattern: describe the call and its
                // arguments, log a warning, and rethrow the original as the inner exception of an
                // XPException.
                String s = Global.DescribeFuncForError(e, "CSPPortletProvider.Initialize", "pCacheSite", pCacheSite, "pbagConfigurationInfo", pbagConfigurationInfo, "pbagWebServiceConfigurationInfo", pbagWebServiceConfigurationInfo, "pGCServer", pGCServer);
                logger.Warn(e, s);
                throw XPException.GetInstance(s, e);
            }
        }

        /// <summary>
        /// Builds the key for the per-portlet request entry in request state, for example object
        /// 205 in mode 1 gives "205+1". BeginProcessing and GetHTMLText must pass the same ID and
        /// mode so the second call finds what the first stored.
        /// </summary>
        private String GetRequestKey(int iObjectID, int iMode)
        {
            String sURLName = iObjectID + "+" + iMode;

            return sURLName;
        }

        /// <summary>
        /// Convenience overload that always uses request state mode. Calling the full overload with
        /// any other mode throws.
        /// </summary>
        public virtual Int32 BeginProcessing(Int32 lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, object vAppDataStateObject, IPTUserInterface pUserInterface)
        {
            const int nStateMode = (int)PT_STATEMODES.PT_STATEMODES_REQUEST;
            return this.BeginProcessing(lMode, pUserSession, pGadgetInfo, pStates, pAdminSettings, vAppDataStateObject, pUserInterface, nStateMode);
        }

        /// <summary>
        /// First half of the two-phase render. It builds and configures a request but does not
        /// submit it; GetHTMLText submits it. It returns the OK code on success and otherwise
        /// throws.
        /// </summary>
        public virtual Int32 BeginProcessing(Int32 lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, object vAppDataStateObject, IPTUserInterface pUserInterface, Int32 nStateMode)
        {
            try
            {
                // Start time for the closing debug log that reports how long setup took.
                long lTimeStart = XPSystem.GetCurrentTimeMilliSec();
                XPAssert.AssertArgumentNotNull("CSPPortletProvider.BeginProcessing : the session is null.", pUserSession);
                XPAssert.AssertArgumentNotNull("CSPPortletProvider.BeginProcessing : gadget info is null.", pGadgetInfo);
                // Only request-mode state is supported, because the chains and per-portlet
                // requests have to live no longer than one page request.
                if (nStateMode != (int)PT_STATEMODES.PT_STATEMODES_REQUEST)
                {
                    String sError = "CSPPortletProvider.BeginProcessing: Attempting to get the IPTState in mode " + nStateMode + ", but this method only supports request mode (" + (int)PT_STATEMODES.PT_STATEMODES_REQUEST + ").";
                    logger.Warn(sError);
                    throw new XPIllegalArgumentException(sError);
                }

                XPAssert.AssertArgumentNotNull("CSPPortletProvider.BeginProcessing : the states collection is null.", pStates);
                // Per-request state where the chains and the per-portlet request entry are kept
                // for GetHTMLText to find.
                IPTState spRequestState = pStates.Get(nStateMode);
                XPAssert.AssertArgumentNotNull("CSPPortletProvider.BeginProcessing : the app data object is null.", vAppDataStateObject);

                // The app data object must be an IPTState; the cast throws otherwise. AppDataState
                // reads locale, SSO info, headers and permissions from it.
                AppDataState spAppDataState = new AppDataState((IPTState)vAppDataStateObject);

                // Accepts modes 0 through 4 and mode 7. For example, 5 and 6 are rejected here,
                // though GetContentInternal accepts them.
                if (lMode < 0 || (lMode > 4 && lMode != 7))
                {
                    ThrowException("CSPPortletProvider.BeginProcessing failed because mode " + lMode + " is out of range.", -2147203839);
                }

                // First figure out the URL we want to access.
                IOKUrl pCurURL = null;
                // Mode 4 uses the summary URL and fails if none is configured. Every other
                // accepted mode uses the main portlet URL.
                if (4 == lMode)
                {
                    if (m_gpcConfigInfo.m_spSummaryURL == null)
                    {
                        ThrowException("CSPPortletProvider.BeginProcessing : the portlet with id " + pGadgetInfo.GetObjectID() + " does not support summary.  BeginProcessing will return an error.", -2147203838);
                    }
                    pCurURL = m_gpcConfigInfo.m_spSummaryURL;
                }
                else
                {
                    pCurURL = m_gpcConfigInfo.m_spURL;
                }

                // Setup the CSP form-login settings in the IOKHttpSession class.
                // Must setup these settings prior to calling createRequest, since the login settings must be the same for
                // each request on a given IOKHttpSession
                var spHttpSession = (IOKHttpSession)pUserSession.OpenGlobalObject((int)PT_GLOBALOBJECTS.PT_GLOBAL_WEB_DOWNLOADER_SESSION, false);
                // Read even when form login is off, because ForwardHeaders also takes it.
                IPTSSOInfo spInfo = spAppDataState.GetSSOInfo();
                // Form login is set up only when a login pattern is configured. If
                // SetupLoginFormFields returns null because credentials are missing, the request
                // is still built, just without login settings.
                if (m_gpcConfigInfo.m_sFormLoginPattern != null)
                {
                    String[][] sFields = SetupLoginFormFields(pUserSession, spInfo);
                    if (sFields != null)
                    {
                        CSPRequest.AddLoginFormSettings(m_gpcConfigInfo.m_sFormLoginPattern, m_gpcConfigInfo.m_urlFormLoginPostURL, sFields, spHttpSession);
                    }
                }

                // Get the request chain
                var spChain = (IXPCollection)spRequestState.GetAsObject(STR_REQUESTCHAINKEY);
                // The first portlet on the page creates the chain. It is stored with the same
                // request-mode and flag arguments as the other state entries so later portlets in
                // this request find it.
                if (null == spChain)
                {
                    spChain = new XPArrayList();
                    spRequestState.Add(STR_REQUESTCHAINKEY, spChain, (int)PT_STATEMODES.PT_STATEMODES_REQUEST, true);
                }

                // More request chain setup for CSP 1.2
                // Create a new Request Chain for each unique gateway destination a portlet talks to.
                if (m_gpcConfigInfo.m_lSessionType == (int)CSPSessionType.CSP_Gateway)
                {
                    // One marker key per remote server ID. The first gateway portlet for a server
                    // goes in the first chain and sets the marker. Later portlets for the same
                    // server see the marker and switch to the second chain, so a server's requests
                    // are split across the two passes.
                    String sServerKey = "RemoteServer_" + m_gpcConfigInfo.m_lGCSID;
                    if (spRequestState.Exists(sServerKey))
                    {
                        spChain = (IXPCollection)spRequestState.GetAsObject(STR_REQUESTCHAIN2KEY);
                        if (null == spChain)
                        {
                            spChain = new XPArrayList();
                            spRequestState.Add(STR_REQUESTCHAIN2KEY, spChain, (int)PT_STATEMODES.PT_STATEMODES_REQUEST, true);
                        }
                    }
                    else
                    {
                        // Add a dummy visible state variable for this remote server so that future portlets
                        // don't get put into this request chain.
                        spRequestState.Add(sServerKey, 1, (int)PT_STATEMODES.PT_STATEMODES_REQUEST, true);
                    }
                }

                // Portlet timeout from configuration. It is handed to CSPRequest; the page-level
                // wait timeout is chosen later in GetHTMLText.
                int lTimeout = m_gpcConfigInfo.m_lTimeoutMilliseconds;

                logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.BeginProcessing, the URL is {2}, timeout is {3} ms", m_gpcConfigInfo.m_strPortletID, XPConvert.ToString(pUserSession.GetSessionInfo().GetCurrentUserID()), pCurURL.ToString(), XPConvert.ToString(lTimeout));

                // Decide whether to trace the http request or response
                bool bTraceUser = true;
                // A trace user ID of zero or less means every user is traced. Otherwise only that
                // user's requests are.
                if (m_gpcConfigInfo.m_lTraceUserID > 0)
                {
                    bTraceUser = (m_gpcConfigInfo.m_lTraceUserID == pUserSession.GetSessionInfo().GetCurrentUserID());
                }

                bool bTracePortlet = true;
                // The portlet filter applies only to gadgets with class ID 43 or 61; any other
                // class always passes it.
                if ((m_gpcConfigInfo.m_lTracePortletID > 0) && (43 == pGadgetInfo.GetClassID() || 61 == pGadgetInfo.GetClassID()))
                {
                    bTracePortlet = (m_gpcConfigInfo.m_lTracePortletID == pGadgetInfo.GetObjectID());
                }

                int lCurrentGadgetID = 0;
                // Gadgets with other class IDs report 0 as the gadget ID in trace output.
                if (43 == pGadgetInfo.GetClassID() || 61 == pGadgetInfo.GetClassID())
                {
                    lCurrentGadgetID = pGadgetInfo.GetObjectID();
                }

                // Allocate a request
                IOKHttpRequest spCurRequest;
                // A tracing selector wraps the session's default selector only when request or
                // response tracing is on and both the user and portlet filters pass. Otherwise the
                // request uses the default selector.
                if ((m_gpcConfigInfo.m_bTraceHTTPRequest || m_gpcConfigInfo.m_bTraceHTTPResponse) && bTraceUser && bTracePortlet)
                {
                    var httpTraceSelector = new HTTPTraceSelector(
                        spHttpSession.GetDefaultSelector(),
                        m_gpcConfigInfo.m_bTraceHTTPRequest,
                        m_gpcConfigInfo.m_bTraceHTTPResponse,
                        pUserSession.GetSessionInfo().GetCurrentUserID(),
                        lCurrentGadgetID);

                    spCurRequest = spHttpSession.CreateRequest(pCurURL, httpTraceSelector);
                }
                else
                {
                    spCurRequest = spHttpSession.CreateRequest(pCurURL);
                }

                // The method argument is null here, unlike GetContentInternal, which passes the
                // method from app data. The main redirect space is always used and the last
                // argument is true.
                var spLegReq = new CSPRequest(spCurRequest, null, lTimeout, spAppDataState.GetLocaleID(), m_spRedirectSpace, lMode, true);

                // Personal preference rights from app data. They apply to the gadget only if its
                // class is one IsPortlet accepts.
                bool bCanSetPersonal = spAppDataState.GetCanSetPersonal();

                // if this portlet is not of PTPortlet type, then we cannot set preferences. (Preferences channel is not wired for PTPortlets which are not subclasses of PTPortlet, also known as Flat Portlets).
                bool bCanSetPersonalWithGadgetType;
                if (IsPortlet(pGadgetInfo.GetClassID()))
                {
                    bCanSetPersonalWithGadgetType = bCanSetPersonal;
                }
                else
                {
                    bCanSetPersonalWithGadgetType = false;
                }

                // Computed once and passed twice to Load, in both community permission positions.
                bool bCanSetCommunity = GetCanSetCommunity(pUserSession, pGadgetInfo);


                // Admin mode is signalled only by admin settings being present; their contents are
                // not read here.
                bool bAdmin = (null != pAdminSettings);

                // Sends all of the various headers that identify the user, the portal, the request capabilties, the content
                IPTUserInfo pUser = pUserSession.GetUserInfo();
                // Load receives both the raw and the class-adjusted personal rights along with the
                // configured cache times and the lock box for this session.
                spLegReq.Load(pGadgetInfo, pUser, m_gpcConfigInfo, bCanSetPersonalWithGadgetType, bCanSetPersonal, bCanSetCommunity, bCanSetCommunity, bAdmin, m_gpcConfigInfo.m_lMinCacheTime, m_gpcConfigInfo.m_lMaxCacheTime, m_gpcConfigInfo.GetLockBox(pUserSession));

                // The final false marks this as a portlet render request, where GetContentInternal
                // passes true.
                spLegReq.AddGatewaySpecificConfig(pGadgetInfo, lMode, pUserSession, spAppDataState, m_gpcConfigInfo, pUserInterface, false);

                // A session token is added only when the configuration asks for one, and is valid
                // for the configured period.
                if (m_gpcConfigInfo.m_blnSendLoginToken)
                {
                    spLegReq.AddSessionToken(pUserSession.GetToken(m_gpcConfigInfo.m_lLoginTokenValid));
                }

                spLegReq.AddActivityRights(pUserSession, m_gpcConfigInfo.m_vtActivityRights);
                spLegReq.ForwardHeaders(spAppDataState.GetHeaders(), spAppDataState.GetViaServerName(), m_pbagWebService, m_pRemoteServer, spInfo, spHttpSession, pUserSession, m_gpcConfigInfo.GetLockBox(pUserSession));

                // Write the appg persist data to the body
                String sKey = GetRequestKey(pGadgetInfo.GetObjectID(), lMode);
                // Stores what StoreAndDetach returns under the per-portlet key. GetHTMLText reads
                // this entry back as an IOKHttpRequest. The chain gets the same request on the
                // next steps, after the form-login settings are cleared from the shared HTTP
                // session.
                spRequestState.Add(sKey, spLegReq.StoreAndDetach(), (int)PT_STATEMODES.PT_STATEMODES_REQUEST, true);

                // This clears the form login settings on the current http session, so that we don't accidentally
                // use the same form login info with other requests in the future.
                spHttpSession.ClearFormLoginInfo();

                // Insert the created request into the request chain
                spChain.Add(spCurRequest);

                logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.BeginProcessing, finished in {2} ms", m_gpcConfigInfo.m_strPortletID, XPConvert.ToString(pUserSession.GetSessionInfo().GetCurrentUserID()), XPConvert.ToString(XPSystem.GetCurrentTimeMilliSec() - lTimeStart));

                // Errors are reported only by exception, so success is the only return value.
                return (int)PT_RESULTCODES.PT_S_OK;
            }
            catch (Exception e)
            {
                // Admin settings go into the error text as the placeholder "[NOT TRACED]" so their
                // contents are not logged.
                String sError = Global.DescribeFuncForError(e, "CSPPortletProvider.BeginProcessing", "lMode", lMode, "pUserSession", pUserSession, "pGadgetInfo", pGadgetInfo, "pStates", pStates, "pAdminSettings", "[NOT TRACED]", "vAppDataStateObject", vAppDataStateObject, "pUserInterface", pUserInterface);
                logger.Warn(e, sError);
                throw XPException.GetInstance(sError, e);
            }
        }

        /// <summary>
        /// Convenience overload fixed to request state mode, matching the BeginProcessing overload.
        /// </summary>
        public virtual object[][] GetHTMLText(Int32 lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, object vAppDataStateObject, IPTUserInterface pUserInterface)
        {
            const int nStateMode = (int)PT_STATEMODES.PT_STATEMODES_REQUEST;
            return this.GetHTMLText(lMode, pUserSession, pGadgetInfo, pStates, pAdminSettings, vAppDataStateObject, pUserInterface, nStateMode);
        }

        /// <summary>
        /// Second half of the render. Whichever portlet calls first submits and waits on the whole
        /// page's chains, and every call then builds its markup from its own stored request. It
        /// returns error markup instead of content when the response reports an error.
        /// </summary>
        public virtual object[][] GetHTMLText(Int32 lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, object vAppDataStateObject, IPTUserInterface pUserInterface, Int32 nStateMode)
        {
            try
            {
                long lStartTime = XPSystem.GetCurrentTimeMilliSec();

                XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetHTMLText : the session is null.", pUserSession);
                XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetHTMLText : gadget info is null.", pGadgetInfo);
                // Same restriction as BeginProcessing: the chains exist only in request-mode
                // state.
                if (nStateMode != (int)PT_STATEMODES.PT_STATEMODES_REQUEST)
                {
                    String sError = "CSPPortletProvider.GetHTMLText: Attempting to get the IPTState in mode " + nStateMode + ", but this method only supports request mode (" + (int)PT_STATEMODES.PT_STATEMODES_REQUEST + ").";
                    logger.Warn(sError);
                    throw new XPIllegalArgumentException(sError);
                }

                XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetHTMLText : the states collection is null.", pStates);
                IPTState spState = pStates.Get(nStateMode);
                XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetHTMLText : the app data object is null.", vAppDataStateObject);

                AppDataState spAppInfo = new AppDataState((IPTState)vAppDataStateObject);

                String sUserID = XPConvert.ToString(pUserSession.GetSessionInfo().GetCurrentUserID());

                // Same accepted mode set as BeginProcessing: 0 to 4 and 7.
                if (lMode < 0 || (lMode > 4 && lMode != 7))
                {
                    ThrowException("CSPPortletProvider.GetHTMLText failed because mode " + lMode + " is out of range.", -2147203839);
                }

                // Get the request chain
                var spChain = (IXPCollection)spState.GetAsObject(STR_REQUESTCHAINKEY);

                // The first GetHTMLText call on a page removes the chain once it finishes, so a
                // null chain means the requests were already run by an earlier portlet's call and
                // only the stored result is needed.
                if (null == spChain)
                {
                    logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetHTMLText: the request chain is null, this is not the first portlet on the page.", m_gpcConfigInfo.m_strPortletID, sUserID);
                }
                else
                {
                    // The default constant is used unless a positive page timeout applies.
                    int lTimeout = (int)IPTHTTPRequest_Techniques.CONNECT_REPLY_TIMEOUT_DEFAULT;

                    // Only modes 1, 4 and 7 can use the page timeout. Modes 0, 2 and 3 always wait
                    // with the default.
                    if (1 == lMode || 4 == lMode || 7 == lMode)
                    {
                        int lPageTimeout = spAppInfo.GetPageTimeout();

                        if (lPageTimeout > 0)
                        {
                            lTimeout = lPageTimeout;
                        }
                    }

                    long lStartRequests = XPSystem.GetCurrentTimeMilliSec();
                    // A fresh waiter per pass, so this wait only covers requests submitted below.
                    IOKRequestWaiter spWaiter = InternalSession.GetHttpService().GetWaiterObject();

                    IXPEnumerator spEnum = spChain.GetEnumerator();
                    logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetHTMLText: Start to enumerating requests and submitting them.", m_gpcConfigInfo.m_strPortletID, sUserID);
                    // Requests are all submitted before any waiting, so they run concurrently and
                    // the total wait is bounded by one timeout instead of one per portlet.
                    while (spEnum.MoveNext())
                    {
                        var spCurRequest = (IOKHttpRequest)spEnum.GetCurrent();

                        // Only requests still initializing are submitted. Any that already left
                        // that state are logged and skipped, so a request is never submitted
                        // twice.
                        if (spCurRequest.GetRequestState() == OKHttpRequestState.INITIALIZING)
                        {
                            logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetHTMLText: Submitting request [{2}]", m_gpcConfigInfo.m_strPortletID, sUserID, spCurRequest.GetRequestUrl());
                            // Actually submit the http requests
                            spCurRequest.Submit();
                            spWaiter.AddRequest(spCurRequest);
                        }
                        else
                        {
                            logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetHTMLText: Skipping request [{2}]", m_gpcConfigInfo.m_strPortletID, sUserID, spCurRequest.GetRequestUrl());
                        }
                    }

                    // A single wait for all requests of the first pass. Requests that have not
                    // finished when it returns are dealt with later, when CSPResponse reads each
                    // one.
                    spWaiter.Wait(lTimeout);

                    long lStopRequests = XPSystem.GetCurrentTimeMilliSec();
                    // Time taken by the first pass, used to shorten the second pass's budget.
                    int lActualTimeMS = (int)(lStopRequests - lStartRequests);
                    logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetHTMLText, request chain submit finished in {2} ms", m_gpcConfigInfo.m_strPortletID, sUserID, XPConvert.ToString(lActualTimeMS));

                    // Request chain is complete, remove it from state so the memory is available
                    spState.Remove(STR_REQUESTCHAINKEY);

                    // Now handle the second request chain, if it exists
                    spChain = (IXPCollection)spState.GetAsObject(STR_REQUESTCHAIN2KEY);

                    // The second chain is only processed after the first chain has been waited on,
                    // which gives requests to the same gateway server two separate passes.
                    if (null != spChain)
                    {
                        // If the user change the timeout on the pages.  Adjust their timeout if it wasn't already infinite
                        // Using the default timeout.
                        if (lTimeout != (int)IPTHTTPRequest_Techniques.CONNECT_REPLY_TIMEOUT_DEFAULT)
                        {
                            // Compensate for the amount of time we spent as a fraction of the original time
                            lTimeout -= lActualTimeMS;
                            // Example: page timeout 10000 ms, first pass 3000 ms, so the second
                            // pass gets 7000 ms. If the first pass took 9500 ms the result would
                            // be 500 ms, which is raised to the 1000 ms floor. A default timeout
                            // is left as it is.
                            if (lTimeout < 1000)
                            {
                                lTimeout = 1000;
                            }

                            logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetHTMLText, using timeout of {2} ms for 2nd request chain.", m_gpcConfigInfo.m_strPortletID, sUserID, XPConvert.ToString(lTimeout));
                        }

                        lStartRequests = XPSystem.GetCurrentTimeMilliSec();
                        // New waiter so the second wait covers only second-chain requests.
                        spWaiter = InternalSession.GetHttpService().GetWaiterObject();

                        spEnum = spChain.GetEnumerator();
                        while (spEnum.MoveNext())
                        {
                            var spCurRequest = (IOKHttpRequest)spEnum.GetCurrent();

                            // Same initializing-state guard as the first pass, without the
                            // per-request debug logging.
                            if (spCurRequest.GetRequestState() == OKHttpRequestState.INITIALIZING)
                            {
                                // Actually submit the http request
                                spCurRequest.Submit();
                                spWaiter.AddRequest(spCurRequest);
                            }
                        }

                        // Second-pass wait, after which the chain is removed from state just as
                        // the first one was.
                        spWaiter.Wait(lTimeout);

                        lStopRequests = XPSystem.GetCurrentTimeMilliSec();
                        lActualTimeMS = (int)(lStopRequests - lStartRequests);
                        logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetHTMLText, 2nd pass request chain submit finished in {2} ms", m_gpcConfigInfo.m_strPortletID, sUserID, XPConvert.ToString(lActualTimeMS));

                        // Request chain is complete, remove it from state so the memory is available
                        spState.Remove(STR_REQUESTCHAIN2KEY);
                    }
                }

                // Same key format BeginProcessing used, so the mode passed here must match the one
                // given there.
                String sKey = GetRequestKey(pGadgetInfo.GetObjectID(), lMode);
                var spHttpRequest = (IOKHttpRequest)spState.GetAsObject(sKey);
                // A missing entry means BeginProcessing was not called for this object ID and mode
                // in this request state.
                if (null == spHttpRequest)
                {
                    ThrowException("Error in CSPPortletProvider.GetHTMLText: the request object was invalid; you must call BeginProcessing before GetHTMLText.", -2147205117);
                }

                // Refresh space for the response. In 508 mode it is replaced with null, and the
                // main redirect space is passed unchanged.
                IOKRedirectSpace spRefreshSpace = m_spRefreshSpace;
                if (spAppInfo.GetIs508Mode())
                {
                    spRefreshSpace = null;
                }


                // Now process the response into a relocatable webnugget so that the title bar and chrome and process into their 
                // correct position in the webnugget chain
                CSPResponse spResponse = new CSPResponse(spHttpRequest, m_spRedirectSpace, spRefreshSpace, pGadgetInfo, false, pUserSession.GetSessionInfo().GetCurrentUserID());

                // See if we have any errors
                object[][] aError = spResponse.ProcessErrorInfo(m_gpcConfigInfo.m_lTimeoutMilliseconds, spAppInfo.GetPageTimeout());

                // We will return the error HTML in place of our content if all is not well
                if (null != aError)
                {
                    // Error markup built from the configured and page timeouts takes the place of
                    // the content. Preferences are not persisted and no transform runs in this
                    // case.
                    return aError;
                }

                // Now process the response
                // Process the attributes of the response
                // Specific Code for the different operation modes
                spResponse.Persist(pAdminSettings, m_gpcConfigInfo.m_vtUserPrefs, m_gpcConfigInfo.m_vtSessionPrefs, m_gpcConfigInfo.m_vtCommunityPrefs);




                // The media type check runs only in mode 1 and only when a user interface is
                // given. An unsupported type raises the not-recognized message from
                // IDS_CONTENTTYPENOTSUPPORTED.
                if (null != pUserInterface && 1 == lMode)
                {
                    if (!spResponse.DoesUISupportMediaType(pUserInterface))
                    {
                        ThrowException(IDS_CONTENTTYPENOTSUPPORTED, unchecked((int)0x80004005));
                    }
                }

                ITransformer pTrans;
                // Mode 0 always uses the text transformer. Every other mode uses the transformer
                // chosen from the response.
                if (0 == lMode)
                {
                    pTrans = TransformerMap.GetTransformer("text/", null);
                }
                else
                {
                    pTrans = spResponse.GetTransformer();
                }

                // The object ID passed here is the real gadget ID. GetContentInternal may pass 0
                // instead when admin settings are present.
                XPArrayList spList = spResponse.GetTransformedBody(pUserSession, m_gpcConfigInfo, spAppInfo, pGadgetInfo.GetObjectID(), pTrans);


                logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetHTMLText, finished in {2} ms", m_gpcConfigInfo.m_strPortletID, sUserID, XPConvert.ToString(XPSystem.GetCurrentTimeMilliSec() - lStartTime));
                // Converts the transformed fragment list into the jagged array shape the caller
                // expects.
                return MarkupFragment.ConvertListToObjectArray(spList);
            }
            catch (Exception e)
            {
                String sError = Global.DescribeFuncForError(e, "CSPPortletProvider.GetHTMLText", "lMode", lMode, "pUserSession", pUserSession, "pGadgetInfo", pGadgetInfo, "pStates", pStates, "pAdminSettings", "[NOT TRACED]", "vAppDataStateObject", vAppDataStateObject, "pUserInterface", pUserInterface, "nStateMode", nStateMode);
                logger.Warn(e, sError);
                throw XPException.GetInstance(sError, e);
            }
        }

        /// <summary>
        /// Builds constructor markup for the portlet without any HTTP request, using only
        /// configuration and app data. Unlike most public methods here it has no try/catch wrapper,
        /// so exceptions reach the caller unwrapped.
        /// </summary>
        public virtual object[][] GetCollapsedOrErrorContent(object vAppDataStateObject, IPTGadgetInfo spGadgetInfo, bool bCollapsed)
        {
            XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetCollapsedOrErrorContent : the app data object is null.", vAppDataStateObject);

            var spAppInfo = new AppDataState((IPTState)vAppDataStateObject);

            // Uses the main portlet URL, so Initialize must have loaded one.
            IOKUrl spURL = m_gpcConfigInfo.m_spURL;
            String strHostAndPath = spURL.GetProtocolAndAuthority();
            String strPath = spURL.GetPath();
            // Initial capacity for the builder, equal to the combined length before one character
            // is removed.
            int nLength = strHostAndPath.Length + strPath.Length;
            var sbURL = new XPStringBuilder(nLength);
            sbURL.Append(strHostAndPath);
            sbURL.Append(strPath);

            sbURL.RemoveCharAt(nLength - 1);
            String psURL = sbURL.ToString();

            // Both the bare protocol-and-authority string and the trimmed full URL are passed in,
            // together with the collapsed flag.
            String sRetHTMLBody = CSPResponse.GetPTPortletConstructor(spAppInfo,
                                                                     spGadgetInfo,
                                                                     m_gpcConfigInfo.m_strPortletUUID,
                                                                     spGadgetInfo.GetObjectID(),
                                                                     m_gpcConfigInfo.m_blnSendPageID,
                                                                     strHostAndPath,
                                                                     psURL,
                                                                     bCollapsed
                                                                     );

            // Returns two rows of one element each: row 0 holds the finished fragment type and row
            // 1 holds the HTML.
            var aArray = new Object[2][];
            for (int j = 0; j < 2; j++)
            {
                aArray[j] = new Object[1];
            }

            aArray[1][0] = sRetHTMLBody;
            aArray[0][0] = (int)PT_MARKUP_FRAGMENT_TYPES.PT_MARKUP_FRAGMENT_TYPE_FINISHED;
            return aArray;
        }

        /// <summary>
        /// Maps a capability query to flags. Alignment support reports both the no-maximize and
        /// no-summary flags, ORed together; personalization support reports only no-summary; any
        /// other query reports none.
        /// </summary>
        public virtual Int32 GetCapabilitiesAsInt(Int32 lGadgetCapability)
        {
            try
            {
                int lCapabilities;
                switch (lGadgetCapability)
                {
                    case (int)PT_GADGETPROVIDER_CAPABILITIES.PT_GADGETPROV_ALIGNMENTSUPPORT:
                        lCapabilities = (int)(IPTGadgetProvider_Capabilities.PT_CAP_NO_MAXIMIZE | IPTGadgetProvider_Capabilities.PT_CAP_NO_SUMMARY);
                        break;

                    case (int)PT_GADGETPROVIDER_CAPABILITIES.PT_GADGETPROV_PERSONALIZATIONSUPPORT:
                        lCapabilities = (int)IPTGadgetProvider_Capabilities.PT_CAP_NO_SUMMARY;
                        break;

                    default:
                        lCapabilities = (int)IPTGadgetProvider_Capabilities.PT_CAP_NONE;
                        break;
                }

                return lCapabilities;
            }
            catch (Exception e)
            {
                String sErr = Global.DescribeFuncForError(e, "CSPPortletProvider.GetCapabilitiesAsInt", "lGadgetCapability", lGadgetCapability);
                logger.Warn(e, sErr);
                throw XPException.GetInstance(sErr, e);
            }
        }

        public virtual Object GetCapabilitiesAsObject(Int32 lGadgetCapability)
        {
            try
            {
                // Returns the same value as GetCapabilitiesAsInt, boxed as an object.
                Int32 lRet = GetCapabilitiesAsInt(lGadgetCapability);

                return lRet;
            }
            catch (Exception e)
            {
                String sErr = Global.DescribeFuncForError(e, "CSPPortletProvider.GetCapabilitiesAsObject", "lGadgetCapability", lGadgetCapability);
                logger.Warn(e, sErr);
                throw XPException.GetInstance(sErr, e);
            }
        }

        /// <summary>
        /// Returns the fixed provider name constant.
        /// </summary>
        public virtual String GetName()
        {
            try
            {
                String pName = IDS_CSP_PROVIDER_NAME;
                return pName;
            }
            catch (Exception e)
            {
                String sErr = Global.DescribeFuncForError(e, "CSPPortletProvider.GetName");
                logger.Warn(e, sErr);
                throw XPException.GetInstance(sErr, e);
            }
        }

        /// <summary>
        /// Returns the fixed provider description constant.
        /// </summary>
        public virtual String GetDescription()
        {
            try
            {
                String pDescriptionString = IDS_CSP_PROVIDER_DESC;
                return pDescriptionString;
            }
            catch (Exception e)
            {
                String sErr = Global.DescribeFuncForError(e, "CSPPortletProvider.GetDescription");
                logger.Warn(e, sErr);
                throw XPException.GetInstance(sErr, e);
            }
        }

        public virtual String GetGadgetProviderCLSID()
        {
            try
            {
                return STR_CLSID;
            }
            catch (Exception e)
            {
                String sErr = Global.DescribeFuncForError(e, "CSPPortletProvider.GetGadgetProviderCLSID");
                logger.Warn(e, sErr);
                throw XPException.GetInstance(sErr, e);
            }
        }

        /// <summary>
        /// Not supported. Any call raises the not-implemented error through the shared
        /// wrap-and-rethrow path.
        /// </summary>
        public virtual String GetGadgetBrowserCLSID()
        {
            try
            {
                throw ThrowException("Not implemented", unchecked((int)0x80004001)); // E_NOTIMPL
            }
            catch (Exception e)
            {
                String sErr = Global.DescribeFuncForError(e, "CSPPortletProvider.GetGadgetBrowserCLSID");
                logger.Warn(e, sErr);
                throw XPException.GetInstance(sErr, e);
            }
        }

        public virtual String GetImageUUID()
        {
            try
            {
                // Returns the provider CLSID, not a separate image ID.
                return STR_CLSID;
            }
            catch (Exception e)
            {
                String sErr = Global.DescribeFuncForError(e, "CSPPortletProvider.GetImageUUID");
                logger.Warn(e, sErr);
                throw XPException.GetInstance(sErr, e);
            }
        }

        /// <summary>
        /// Ignores the configuration bag and returns the same fixed description for every gadget.
        /// </summary>
        public virtual String SpecificGadgetDescription(IXPPropertyBag pbagConfigurationInfo)
        {
            try
            {
                return IDS_CSP_GADGETDESC;
            }
            catch (Exception e)
            {
                String sErr = Global.DescribeFuncForError(e, "CSPPortletProvider.SpecificGadgetDescription", "pbagConfigurationInfo", pbagConfigurationInfo);
                logger.Warn(e, sErr);
                throw XPException.GetInstance(sErr, e);
            }
        }

        /// <summary>
        /// Fills the main redirect space, and the refresh space when configured, from the loaded
        /// configuration. It must run after the configuration has loaded.
        /// </summary>
        private void CreateRedirectSpace()
        {
            int j;

            // Main space used to accept gateway URLs and passed to every CSPRequest and
            // CSPResponse.
            m_spRedirectSpace = InternalSession.GetHttpService().CreateRedirectSpace();
            if (null == m_spRedirectSpace)
            {
                ThrowException("CSPPortletProvider.CreateRedirectSpace : Could not create an IOKRedirectSpace object.", unchecked((int)0x80004005)); // E_FAIL
            }

            // if the URL in the config bag is not null, add it to exact match portion of the redirect space
            if (null != m_gpcConfigInfo.m_spURL)
            {
                // Every configured page URL (main, preferences, community, admin, help, user and
                // admin pluggable pages) is added as an exact match when present. The summary URL
                // and the admin template preferences URL are not added.
                m_spRedirectSpace.AddExact(m_gpcConfigInfo.m_spURL);
            }

            if (null != m_gpcConfigInfo.m_spPrefsURL)
            {
                m_spRedirectSpace.AddExact(m_gpcConfigInfo.m_spPrefsURL);
            }

            if (null != m_gpcConfigInfo.m_spCommunityPrefsURL)
            {
                m_spRedirectSpace.AddExact(m_gpcConfigInfo.m_spCommunityPrefsURL);
            }

            if (null != m_gpcConfigInfo.m_spAdminPrefsURL)
            {
                m_spRedirectSpace.AddExact(m_gpcConfigInfo.m_spAdminPrefsURL);
            }

            if (null != m_gpcConfigInfo.m_spHelpURL)
            {
                m_spRedirectSpace.AddExact(m_gpcConfigInfo.m_spHelpURL);
            }

            if (null != m_gpcConfigInfo.m_spUserPluggablePagesURL)
            {
                m_spRedirectSpace.AddExact(m_gpcConfigInfo.m_spUserPluggablePagesURL);
            }

            if (null != m_gpcConfigInfo.m_spAdminPluggablePagesURL)
            {
                m_spRedirectSpace.AddExact(m_gpcConfigInfo.m_spAdminPluggablePagesURL);
            }

            // Add outbound urls to space            
            int nGatewayURLCount = 0;
            // A null prefix list counts as zero entries, so the loop below is skipped.
            if (null != m_gpcConfigInfo.m_apGatewaySpace)
            {
                nGatewayURLCount = m_gpcConfigInfo.m_apGatewaySpace.Length;
            }

            // Each non-null gateway prefix is added for prefix matching; null entries are skipped.
            for (j = 0; j < nGatewayURLCount; j++)
            {
                if (null != m_gpcConfigInfo.m_apGatewaySpace[j])
                {
                    m_spRedirectSpace.AddPrefix(m_gpcConfigInfo.m_apGatewaySpace[j]);
                }
            }

            // The refresh space is created only when at least one refresh prefix exists. With
            // none, m_spRefreshSpace stays null.
            if ((null != m_gpcConfigInfo.m_apRefreshSpace) && (m_gpcConfigInfo.m_apRefreshSpace.Length > 0))
            {
                m_spRefreshSpace = InternalSession.GetHttpService().CreateRedirectSpace();
                if (null == m_spRefreshSpace)
                {
                    ThrowException("CSPPortletProvider.CreateRedirectSpace : Could not create an IOKRedirectSpace object.", unchecked((int)0x80004005)); // E_FAIL
                }

                nGatewayURLCount = m_gpcConfigInfo.m_apRefreshSpace.Length;

                for (j = 0; j < nGatewayURLCount; j++)
                {
                    if (null != m_gpcConfigInfo.m_apRefreshSpace[j])
                    {
                        // Each refresh prefix goes into both spaces, so URLs under it also pass
                        // the main gateway check in GetContentInternal.
                        m_spRefreshSpace.AddPrefix(m_gpcConfigInfo.m_apRefreshSpace[j]);
                        m_spRedirectSpace.AddPrefix(m_gpcConfigInfo.m_apRefreshSpace[j]);
                    }
                }
            }
        }


        /// <summary>
        /// True only for class IDs 43 and 61. The provider uses it to decide whether personal
        /// preference rights apply.
        /// </summary>
        private static bool IsPortlet(int lClassID)
        {
            return (43 == lClassID ||
                    61 == lClassID
                    );
        }

        /// <summary>
        /// Gateway request for a numeric content ID, which is first mapped to one of the configured
        /// URLs.
        /// </summary>
        public virtual IPTContent GetContent(Int32 lMode, Int32 vContentID, object vAppDataStateObject, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTAdminSettings pAdminSettings, IPTUserInterface pUserInterface)
        {
            try
            {
                XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetContent : the app data object is null.", vAppDataStateObject);

                var spGatewayInfo = new AppDataState((IPTState)vAppDataStateObject);

                // Class ID 61 is passed as the template flag, which only changes the URL chosen
                // for admin preferences.
                bool bIsTemplate = 61 == pGadgetInfo.GetClassID();
                IOKUrl urlContent = GetContentURL(vContentID, bIsTemplate);

                return GetContentInternal(lMode, urlContent, spGatewayInfo, pUserSession, pGadgetInfo, pAdminSettings, pUserInterface);
            }
            catch (Exception e)
            {
                String sError = Global.DescribeFuncForError(e, "CSPPortletProvider.GetContent", "lMode", lMode, "vContentID", vContentID, "vAppDataStateObject", vAppDataStateObject, "pUserSession", pUserSession, "pGadgetInfo", pGadgetInfo, "pAdminSettings", "[NOT TRACED]", "pUserInterface", pUserInterface);
                logger.Warn(e, sError);
                throw XPException.GetInstance(sError, e);
            }
        }

        /// <summary>
        /// Gateway request for a string content ID, which is decoded and then either answered with
        /// a redirect or fetched.
        /// </summary>
        public virtual IPTContent GetContent(Int32 lMode, String vContentID, object vAppDataStateObject, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTAdminSettings pAdminSettings, IPTUserInterface pUserInterface)
        {
            try
            {
                XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetContent : the app data object is null.", vAppDataStateObject);

                var spAppGatewayInfo = new AppDataState((IPTState)vAppDataStateObject);

                XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetContent : vContentID is null.", vContentID);

                // Decode the url. We do not check errors, because if the url is not encoded then we simply 
                // pass back what we originally decoded.
                vContentID = Global.PTGatewayDecode(vContentID);

                if (IsDalriliaURI(vContentID))
                {
                    String resultUrl = GetDalriliaURI(vContentID, spAppGatewayInfo);
                    String sUserID = XPConvert.ToString(pUserSession.GetSessionInfo().GetCurrentUserID());
                    logger.Info("Portlet ID {0}, User ID {1} CSPPortletProvider.GetContent found Dalrilia URI [{2}], returning HTTP redirect to [{3}].", m_gpcConfigInfo.m_strPortletID, sUserID, vContentID, resultUrl);
                    return new GatewayContent(resultUrl);
                }

                // With a non-empty base URL configured, a relative content ID is resolved against
                // it before the URL object is created.
                if (null != m_gpcConfigInfo.m_strGCSBaseURL && m_gpcConfigInfo.m_strGCSBaseURL.Length > 0)
                {
                    var sConstructedURL = new XPStringBuilder();
                    URIComparator.CombineURIs(m_gpcConfigInfo.m_strGCSBaseURL, vContentID, sConstructedURL);
                    vContentID = sConstructedURL.ToString();
                }

                IOKUrl urlContent = InternalSession.GetHttpService().CreateUrl(vContentID);

                // Both overloads end up here once they have a URL object.
                return GetContentInternal(lMode, urlContent, spAppGatewayInfo, pUserSession, pGadgetInfo, pAdminSettings, pUserInterface);
            }
            catch (Exception e)
            {
                String sError = Global.DescribeFuncForError(e, "CSPPortletProvider.GetContent", "lMode", lMode, "vContentID", vContentID, "vAppDataStateObject", vAppDataStateObject, "pUserSession", pUserSession, "pGadgetInfo", pGadgetInfo, "pAdminSettings", "[NOT TRACED]", "pUserInterface", pUserInterface);
                logger.Warn(e, sError);
                throw XPException.GetInstance(sError, e);
            }
        }

        /// <summary>
        /// Builds, submits and waits on a single request synchronously, then converts the reply
        /// into gateway content. It uses the gateway timeout and redirect rules, not the portlet
        /// render settings.
        /// </summary>
        private IPTContent GetContentInternal(int lMode, IOKUrl pContentURL, AppDataState spAppGatewayInfo, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTAdminSettings pAdminSettings, IPTUserInterface pUserInterface)
        {
            long lTimeStart = XPSystem.GetCurrentTimeMilliSec();
            XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetContent : the session is null.", pUserSession);
            XPAssert.AssertArgumentNotNull("CSPPortletProvider.GetContent : gadget info is null.", pGadgetInfo);

            // Accepts modes 0 through 6, a wider set than the render methods.
            if (lMode < 0 || lMode > 6)
            {
                ThrowException("CSPPortletProvider.GetContent failed because mode " + lMode + " is out of range.", -2147203839);
            }

            String sUserID = XPConvert.ToString(pUserSession.GetSessionInfo().GetCurrentUserID());
            logger.Info("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetContent accessing [{2}]", m_gpcConfigInfo.m_strPortletID, sUserID, pContentURL.ToString());

            // Before doing anything with a URL take the time to verify that it is legal.
            // Special Case - Always allow access to a custom webpage.
            // They should not use this provider, but GetContent() allowed this in the past, so we need to continue allowing it.
            if (6 != lMode && !m_spRedirectSpace.Match(pContentURL))
            {
                // Reached when a URL outside the redirect space is requested in any mode other
                // than 6. It either returns a redirect to the URL or fails, depending on app data.
                logger.Info("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetContent [{2}] does not match any of the gateway prefixes.  Returning HTTP redirect pointing to the resource.", m_gpcConfigInfo.m_strPortletID, sUserID, pContentURL.ToString());
                // The flag is compared with the XPB_TRUE value. Any other value leads to the error
                // below.
                if ((int)XPBOOL.XPB_TRUE == spAppGatewayInfo.GetAllowExternalGatewayRedirects())
                {
                    return new GatewayContent(pContentURL.ToString());
                }
                ThrowException("Gateway redirects to domains outside of the gateway space has been disabled. See your administrator for further information.", unchecked((int)0x80044636));
            }

            logger.Debug("Portlet ID {0}, User ID {1} = Requested URL is in the gateway space. Setting up request object.", m_gpcConfigInfo.m_strPortletID, sUserID);

            var spHttpSession = (IOKHttpSession)pUserSession.OpenGlobalObject((int)PT_GLOBALOBJECTS.PT_GLOBAL_WEB_DOWNLOADER_SESSION, false);

            // Uses the gateway timeout, not the portlet render timeout. The same value bounds the
            // wait below.
            int lTimeout = m_gpcConfigInfo.m_lGatewayTimeoutMilliseconds;
            logger.Info("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetContent: Gateway timeout is set to {2} ms.", m_gpcConfigInfo.m_strPortletID, sUserID, XPConvert.ToString(lTimeout));

            // Setup the CSP form-login settings in the IOKHttpSession class.
            // Must setup these settings prior to calling createRequest, since the login settings must be the same for
            // each request on a given IOKHttpSession
            if (m_gpcConfigInfo.m_sFormLoginPattern != null)
            {
                // Same form-login setup as BeginProcessing, and it must also happen before the
                // request is created.
                String[][] sFields = SetupLoginFormFields(pUserSession, spAppGatewayInfo.GetSSOInfo());
                if (sFields != null)
                {
                    CSPRequest.AddLoginFormSettings(m_gpcConfigInfo.m_sFormLoginPattern, m_gpcConfigInfo.m_urlFormLoginPostURL, sFields, spHttpSession);
                }
            }

            bool bRefresh = false;
            int iGatewayRefreshMode = spAppGatewayInfo.GetRefreshMode();
            // Refresh modes 1 and 2 both allow redirects within the main space. Any other value
            // uses the empty space and no refresh space.
            if (iGatewayRefreshMode == 1 ||
                iGatewayRefreshMode == 2)
            {
                bRefresh = true;
            }

            // DEVNOTE: 
            // Redirect behavior is strange. We want to redirect internally only for
            // the purpose of collecting cookies. Otherwise, we don't want redirects
            // to happen. We do have a redirect space which defines the prefixes within
            // which redirect behavior will happne.
            // However, the way we currently define the redirect space above is in
            // terms of it potentially being a full fledged refresh possibly to some
            // new domain. We want to disable that. Instead we declare a null
            // redirect space which has the effect that a redirect response will be responded
            // back as such to the appserver.

            IOKRedirectSpace tmpSpace;
            IOKRedirectSpace tmpRefreshSpace;
            bool bRedirect;

            // A refresh request follows redirects within the gateway and refresh spaces. Otherwise
            // redirects are not followed.
            if (bRefresh == true)
            {
                tmpSpace = m_spRedirectSpace;
                tmpRefreshSpace = m_spRefreshSpace;
                bRedirect = true;
            }
            else
            {
                tmpSpace = m_spNoRedirectSpace;
                tmpRefreshSpace = null;
                bRedirect = false;
            }

            // 508 mode always removes the refresh space, even on a refresh request.
            if (spAppGatewayInfo.GetIs508Mode())
            {
                tmpRefreshSpace = null;
            }

            int lMinCacheTime;
            int lMaxCacheTime;
            // Refresh mode 1 sends zero for both cache times. Mode 2 and the others use the
            // configured values.
            if (iGatewayRefreshMode == 1)
            {
                lMinCacheTime = 0;
                lMaxCacheTime = 0;
            }
            else
            {
                lMinCacheTime = m_gpcConfigInfo.m_lMinCacheTime;
                lMaxCacheTime = m_gpcConfigInfo.m_lMaxCacheTime;
            }

            // Allocate a request
            IOKHttpRequest spCurRequest;

            // Decide whether to trace the http request or response
            bool bTraceUser = true;
            if (m_gpcConfigInfo.m_lTraceUserID > 0)
            {
                bTraceUser = (m_gpcConfigInfo.m_lTraceUserID == pUserSession.GetSessionInfo().GetCurrentUserID());
            }

            bool bTracePortlet = true;
            if ((m_gpcConfigInfo.m_lTracePortletID > 0) && (43 == pGadgetInfo.GetClassID() || 61 == pGadgetInfo.GetClassID()))
            {
                bTracePortlet = (m_gpcConfigInfo.m_lTracePortletID == pGadgetInfo.GetObjectID());
            }

            int lCurrentGadgetID = 0;
            if (43 == pGadgetInfo.GetClassID() || 61 == pGadgetInfo.GetClassID())
            {
                lCurrentGadgetID = pGadgetInfo.GetObjectID();
            }

            // Same trace decision as BeginProcessing: tracing needs the trace flags on and both
            // the user and portlet filters to pass.
            if ((m_gpcConfigInfo.m_bTraceHTTPRequest || m_gpcConfigInfo.m_bTraceHTTPResponse) && bTraceUser && bTracePortlet)
            {
                var httpTraceSelector = new HTTPTraceSelector(
                    spHttpSession.GetDefaultSelector(),
                    m_gpcConfigInfo.m_bTraceHTTPRequest,
                    m_gpcConfigInfo.m_bTraceHTTPResponse,
                    pUserSession.GetSessionInfo().GetCurrentUserID(),
                    lCurrentGadgetID);

                spCurRequest = spHttpSession.CreateRequest(pContentURL, httpTraceSelector);
            }
            else
            {
                spCurRequest = spHttpSession.CreateRequest(pContentURL);
            }

            // Unlike BeginProcessing, this passes the HTTP method from app data and uses the
            // redirect space and flag chosen above.
            var spLegReq = new CSPRequest(spCurRequest, spAppGatewayInfo.GetHttpMethod(), lTimeout, spAppGatewayInfo.GetLocaleID(), tmpSpace, lMode, bRedirect);

            bool bCanSetPersonal = spAppGatewayInfo.GetCanSetPersonal();

            // if this portlet is not of PTPortlet type, then we cannot set preferences. (Preferences channel is not wired for PTPortlets which are not subclasses of PTPortlet, also known as Flat Portlets).
            bool bCanSetPersonalWithGadgetType;
            if (IsPortlet(pGadgetInfo.GetClassID()))
            {
                bCanSetPersonalWithGadgetType = bCanSetPersonal;
            }
            else
            {
                bCanSetPersonalWithGadgetType = false;
            }

            bool bCanSetCommunity = GetCanSetCommunity(pUserSession, pGadgetInfo);
            bool bAdmin = (null != pAdminSettings);

            spLegReq.Load(pGadgetInfo, pUserSession.GetUserInfo(), m_gpcConfigInfo, bCanSetPersonalWithGadgetType, bCanSetPersonal, bCanSetCommunity, bCanSetCommunity, bAdmin, lMinCacheTime, lMaxCacheTime, m_gpcConfigInfo.GetLockBox(pUserSession));

            // The final true marks this as a gateway request.
            spLegReq.AddGatewaySpecificConfig(pGadgetInfo, lMode, pUserSession, spAppGatewayInfo, m_gpcConfigInfo, pUserInterface, true);

            if (m_gpcConfigInfo.m_blnSendLoginToken)
            {
                spLegReq.AddSessionToken(pUserSession.GetToken(m_gpcConfigInfo.m_lLoginTokenValid));
            }

            spLegReq.AddActivityRights(pUserSession, m_gpcConfigInfo.m_vtActivityRights);
            spLegReq.ForwardHeaders(spAppGatewayInfo.GetHeaders(), spAppGatewayInfo.GetViaServerName(), m_pbagWebService, m_pRemoteServer, spAppGatewayInfo.GetSSOInfo(), spHttpSession, pUserSession, m_gpcConfigInfo.GetLockBox(pUserSession)); // need this for SSO and headers forwarded from a previous hop
            // The binary body from app data is attached, which the render path never does.
            spLegReq.AddBody(spAppGatewayInfo.GetBinaryBody());

            // Actually submit the xml request            
            IOKRequestWaiter spWaiter = spLegReq.Submit();
            // Blocks this thread for at most the gateway timeout. The response is built from the
            // request in whatever state it reaches.
            spWaiter.Wait(lTimeout);

            logger.Info("CSPPortletProvider.GetContent: Receieved full response. Request state is [{0}]", spLegReq.GetOKRequest().GetRequestState().GetStatusDescription());

            int lCurGadID;

            // Now send the request to CSPResponse            
            var spResponse = new CSPResponse(spLegReq.GetOKRequest(), m_spRedirectSpace, tmpRefreshSpace, pGadgetInfo, true, pUserSession.GetSessionInfo().GetCurrentUserID());

            // Preferences from the response are persisted before the content object is built.
            spResponse.Persist(pAdminSettings, m_gpcConfigInfo.m_vtUserPrefs, m_gpcConfigInfo.m_vtSessionPrefs, m_gpcConfigInfo.m_vtCommunityPrefs);

            lCurGadID = pGadgetInfo.GetObjectID();

            // When admin settings are present, gadget ID 0 is passed on instead of the real ID.
            if (null != pAdminSettings)
            {
                // We really don't care what gadget we are editing - we only want to persist
                // to cache.  But, we do not want to expose the gadget ID in the URL
                logger.Info("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetContent: Accessing AdminPrefs. Setting gadgetID to 0, so that transformer will generate the corrent URL.", m_gpcConfigInfo.m_strPortletID, sUserID);
                lCurGadID = 0;
            }

            // Form-login settings are cleared from the shared HTTP session only after the request
            // was built and waited on. If any step above throws, this line is skipped.
            spHttpSession.ClearFormLoginInfo();
            IPTContent spContent = spResponse.GetGatewayContent(pUserSession, m_gpcConfigInfo, spAppGatewayInfo, lCurGadID);
            logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider.GetContent, finished in {2} ms", m_gpcConfigInfo.m_strPortletID, sUserID, XPConvert.ToString(XPSystem.GetCurrentTimeMilliSec() - lTimeStart));
            return spContent;
        }

        /// <summary>
        /// Maps a numeric content request to its configured URL. A configured URL that is absent
        /// gives null.
        /// </summary>
        private IOKUrl GetContentURL(int vContentID, bool bIsTemplate)
        {
            IOKUrl urlContent = null;
            switch (vContentID)
            {
                case (int)ContentRequest.PREFERENCE:
                    urlContent = m_gpcConfigInfo.m_spPrefsURL;
                    break;

                case (int)ContentRequest.COMMUNITY_PREFERENCE:
                    urlContent = m_gpcConfigInfo.m_spCommunityPrefsURL;
                    break;

                case (int)ContentRequest.ADMIN_PREFERENCE:
                    // If Template, get template admin prefs
                    if (bIsTemplate)
                    {
                        // Template gadgets get the template admin preferences URL, and every other
                        // gadget the regular one.
                        urlContent = m_gpcConfigInfo.m_spAdminTemplatePrefsURL;
                    }
                    else
                    {
                        urlContent = m_gpcConfigInfo.m_spAdminPrefsURL;
                    }
                    break;

                case (int)ContentRequest.HELP:
                    urlContent = m_gpcConfigInfo.m_spHelpURL;
                    break;

                case (int)ContentRequest.PLUGGABLE_PREFERENCE:
                    urlContent = m_gpcConfigInfo.m_spUserPluggablePagesURL;
                    break;

                case (int)ContentRequest.ADMIN_PLUGGABLE_PREFERENCE:
                    urlContent = m_gpcConfigInfo.m_spAdminPluggablePagesURL;
                    break;

                case (int)ContentRequest.DEFAULT_CONTENT:
                    urlContent = m_gpcConfigInfo.m_spURL;
                    break;

                default:
                    // Any ID outside the listed content requests is rejected as an invalid
                    // argument.
                    ThrowException("Error in CSPPortletProvider.GetContentURL: The content ID " + vContentID + " is not in the valid range for numeric content IDs.", unchecked((int)0x80070057)); // E_INVALIDARG
                    break;
            }

            // Calls ToString on the chosen URL, so it must not be null when this line runs.
            logger.Info("CSPPortletProvider.GetContentURL, content ID is {0}, URL is {1}", vContentID, urlContent.ToString());
            return urlContent;
        }

        public static bool IsDalriliaURI(String sURL)
        {
            return XPStringUtility.StartsWith(sURL, "pt://");
        }

        public static String GetDalriliaURI(String sURL, AppDataState spAppInfo)
        {
            if (0 == XPStringUtility.Compare(sURL, "pt://return"))
            {
                sURL = spAppInfo.GetReturnURI();
            }
            else if (0 == XPStringUtility.Compare(sURL, "pt://styles"))
            {
                sURL = spAppInfo.GetStyleSheetURI();
            }
            else if (XPStringUtility.StartsWith(sURL, "pt://images/"))
            {
                sURL = spAppInfo.GetImageServerURI() + XPStringUtility.Substring(sURL, 12);
            }

            return sURL;
        }

        /// <summary>
        /// Determines whether a user is allowed to persist community preferences
        ///  or not.
        /// </summary>
        private bool GetCanSetCommunity(IPTSession ptSession, IPTGadgetInfo ptGadgetInfo)
        {
            // Only gadgets on a community page can get community rights; anything else returns
            // false.
            if ((int)PT_CLASSIDS.PT_COMMUNITY_ID == ptGadgetInfo.GetPageContainerClassID())
            {
                var ptCommunityManager = (IPTCommunityManager)ptSession.GetCommunities();
                // Looks up the community by the page container's object ID and reads the user's
                // access level from that info.
                IPTCommunityInfo ptCommunityInfo = ptCommunityManager.CachedOpenCommunityInfo(ptGadgetInfo.GetPageContainerObjectID(), false);
                // True when the level is edit or higher.
                if ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT <= ptCommunityInfo.GetAccessLevel())
                {
                    return true;
                }
            }
            return false;
        }

        ///<summary>
        /// Sets up the form post data to be sent during login to a CSP 1.2 resource.
        ///</summary>
        private String[][] SetupLoginFormFields(IPTSession pSession, IPTSSOInfo pSSOInfo)
        {
            // nCount covers only the configured fields. nTotal also counts the two credential
            // slots when credentials are used.
            int nCount = 0;
            int nTotal = 0;

            // check and see how many params we have
            if (m_gpcConfigInfo.m_sArFormFieldNames != null)
            {
                nCount = m_gpcConfigInfo.m_sArFormFieldNames.Length;
                // The values array is indexed with the same positions as the names array, so it
                // must be at least as long.
                nTotal += m_gpcConfigInfo.m_sArFormFieldNames.Length;
            }

            // is we are using the portlet credentials, we will also need to insert 2 more parameters
            if (m_gpcConfigInfo.m_nCredentialType != (int)CSPCredentialType.NONE)
            {
                // The username and password fields take the last two slots.
                nTotal += 2;
            }

            String sUserID = XPConvert.ToString(pSession.GetSessionInfo().GetCurrentUserID());

            // Each row is a two-element name and value pair.
            var sArFormFields = new String[nTotal][];
            for (int i = 0; i < nTotal; i++)
                sArFormFields[i] = new String[2];

            // setup values for form-login fields
            for (int i = 0; i < nCount; i++)
            {
                logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider::SetupLoginFormFields() - adding field name '{2}' and value to list of form fields.", m_gpcConfigInfo.m_strPortletID, sUserID, m_gpcConfigInfo.m_sArFormFieldNames[i]);
                // Configured fields fill the rows in order, starting at index 0.
                sArFormFields[i][0] = m_gpcConfigInfo.m_sArFormFieldNames[i];
                sArFormFields[i][1] = m_gpcConfigInfo.m_sArFormFieldValues[i];
            }

            // now setup stuff for Username/Password (if specified)
            if (m_gpcConfigInfo.m_nCredentialType != (int)CSPCredentialType.NONE)
            {
                logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider::SetupLoginFormFields() - adding username field '{2}' to list of form fields.", m_gpcConfigInfo.m_strPortletID, sUserID, m_gpcConfigInfo.m_sCredUsernameField);
                // Example: three configured fields with credentials give nTotal 5, so the username
                // goes in row 3 and the password in row 4.
                sArFormFields[nTotal - 2][0] = m_gpcConfigInfo.m_sCredUsernameField;

                logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider::SetupLoginFormFields() - adding password field '{2}' to list of form fields.", m_gpcConfigInfo.m_strPortletID, sUserID, m_gpcConfigInfo.m_sCredPasswordField);
                sArFormFields[nTotal - 1][0] = m_gpcConfigInfo.m_sCredPasswordField;

                // how do we get the values for these form-fields?
                if (m_gpcConfigInfo.m_nCredentialType == (int)CSPCredentialType.LOCKBOX)
                {
                    // no lockbox attached
                    if (m_gpcConfigInfo.m_nLockBoxID == 0)
                    {
                        // ERROR - noLockbox specified with Lockbox credentials selected
                        ThrowException("No Lockbox is attached to this Portlet's (uuid='" + m_gpcConfigInfo.m_strPortletUUID + "') Web Service.  Since Form Login is specified with LockBox credentials, a LockBox must be choosen in the Portlet Web Services editor.", unchecked((int)0x80004005)); // E_FAIL
                    }

                    logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider::SetupLoginFormFields() - Retrieving username and password from the LockBox id={2}.", m_gpcConfigInfo.m_strPortletID, sUserID, XPConvert.ToString(m_gpcConfigInfo.m_nLockBoxID));

                    // Lock box credentials are read for the current user.
                    LockBox lockbox = m_gpcConfigInfo.GetLockBox(pSession);
                    IPTUserInfo user = pSession.GetUserInfo();

                    // An empty or null username, or a null password, returns null without
                    // throwing, so callers skip form login for this request. An empty password is
                    // still accepted.
                    if (lockbox.GetUserName(user) == null || lockbox.GetUserName(user).Length <= 0 || lockbox.GetPassword(user) == null)
                    {
                        logger.Warn("CSPPortletProvider.SetupLoginFormFields() - Either the username or password set for user {0} on lockbox {1} are null.  Skipping form login setup.", pSession.GetSessionInfo().GetCurrentUserID(), m_gpcConfigInfo.m_nLockBoxID);
                        return null;
                    }

                    sArFormFields[nTotal - 2][1] = lockbox.GetUserName(user);
                    sArFormFields[nTotal - 1][1] = lockbox.GetPassword(user);
                }
                else if (m_gpcConfigInfo.m_nCredentialType == (int)CSPCredentialType.PORTAL_USER)
                {
                    // checkbox not enabled on PortalConfig page
                    if (pSSOInfo == null)
                    {
                        // Portal credentials come only from SSO info; without it the call fails.
                        ThrowException("Could not read portal username and password from the SSOInfo object.  Check portalconfig.xml for CaptureBasicAuthForPortlets=1.  This is required for Form Login using Portal Credentials.", unchecked((int)0x80004005)); // E_FAIL
                    }

                    logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider::SetupLoginFormFields() - Retrieving username and password from the user's Portal Login Credentials.", m_gpcConfigInfo.m_strPortletID, sUserID);

                    // Same rule as for the lock box: a missing username or a null password returns
                    // null.
                    if (pSSOInfo.GetBasicAuthName() == null || pSSOInfo.GetBasicAuthName().Length <= 0 || pSSOInfo.GetBasicAuthPassword() == null)
                    {
                        logger.Warn("CSPPortletProvider.SetupLoginFormFields() - Either the username or password captured during login was null.  Skipping form login setup.");
                        return null;
                    }

                    sArFormFields[nTotal - 2][1] = pSSOInfo.GetBasicAuthName();
                    sArFormFields[nTotal - 1][1] = pSSOInfo.GetBasicAuthPassword();
                }
                else
                {
                    // Any credential type other than lock box or portal user is rejected.
                    ThrowException("Unknown Credential Type specified for Form Login.  Please visit the Portlet Web Services Editor and check your settings.", unchecked((int)0x80004005)); // E_FAIL
                }
                logger.Debug("Portlet ID {0}, User ID {1} = CSPPortletProvider::SetupLoginFormFields() - Using username '{2}' as value for username field.", m_gpcConfigInfo.m_strPortletID, sUserID, XPConvert.ToString(sArFormFields[nTotal - 2][1]));
            }
            // Without credentials, the returned array holds only the configured fields; with them
            // the last two rows carry the credential pairs.
            return sArFormFields;
        }
    }
}
