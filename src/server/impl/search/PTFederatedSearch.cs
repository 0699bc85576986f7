using System;
using System.Collections.Generic;
using System.Linq;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.server.impl.search
{
    /// <summary>
    /// Handles the federated search of a set of perspectives.
    /// </summary>
    public class PTFederatedSearch : PTBase, IPTFederatedSearch, IPTUnknown
    {
        /// <summary>
        /// A OpenLogger instance for this class.
        /// </summary>
        internal static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTFederatedSearch));

        /// <summary>
        /// The internal session object.
        /// </summary>
        private InternalSession m_spInternalSession;

        /// <summary>
        /// This state contains stuff.
        /// </summary>
        private IPTState m_spRequestState;

        /// <summary>
        /// A collection of PTFederatedPortal objects.
        /// </summary>
        private XPArrayList m_arrFederatedPortalIDs;

        /// <summary>
        /// A map of object IDs which have completed.
        /// </summary>
        private XPHashtable m_mapCompletedFederatedSearches;

        /// <summary>
        /// The map of objects having error messages.
        /// </summary>
        private XPHashtable m_mapErrorMessages;

        /// <summary>
        /// The map of objects having error codes.
        /// </summary>
        private XPHashtable m_mapErrorCodes;

        /// <summary>
        /// The constructor to initialize IPTFederatedSearch.
        /// </summary>
        /// <param name="session">The internal session object.</param>
        /// <param name="lSearchMode">The search mode.</param>
        public PTFederatedSearch(InternalSession session, int lSearchMode) //throws PTException
        {
            // This API currently only supports a unified search mode (PT_SEARCH_MODE_UNIFIED) that executes an "all-or-nothing" search.
            if (lSearchMode != (int)Global.SearchMode.PTSEARCHMODEUNIFIED)
            {
                // Only the unified all-or-nothing mode is accepted, so any other mode fails
                // construction and no instance is ever created for it.
                ThrowException("Search mode not recognized.", unchecked((int)0x80070057));
            }

            // Save internal session object.
            this.m_spInternalSession = session;

            // All collections start empty, so a search with no added IDs waits on nothing and
            // every lookup falls through to its not-found path.
            m_arrFederatedPortalIDs = new XPArrayList();
            m_mapCompletedFederatedSearches = new XPHashtable();
            m_mapErrorMessages = new XPHashtable();
            m_mapErrorCodes = new XPHashtable();
        }

        ///<see cref="IPTFederatedSearch.Add"/>
        public virtual void Add(int lFederatedPortalID) //throws PTException
        {
            // Duplicate IDs are not rejected; each copy is searched under its own request index,
            // and the completed map keeps the last index.
            try
            {
                // Add the ID to the list of search objects to be executed.
                m_arrFederatedPortalIDs.Add(lFederatedPortalID);;
            }
            catch (Exception xe)
            {
                string errorDescription = Global.DescribeFuncForError(xe, "PTFederatedSearch.Add",
                    "lFederatedPortalID", lFederatedPortalID);
                logger.Warn(xe, errorDescription);
                throw XPException.GetInstance(errorDescription, xe);
            }
        }

        ///<see cref="IPTFederatedSearch.SetApplicationDataState"/>    
        public virtual void SetApplicationDataState(IPTState pAppDataState)
        {
            // A null state is allowed here; ExecuteSimpleSearch then falls back to the session
            // state.
            try
            {                
                // Save the request state.
                m_spRequestState = pAppDataState;
            }
            catch (Exception xe)
            {
                string errorDescription = Global.DescribeFuncForError(xe, "PTFederatedSearch.SetApplicationDataState",
                    "pAppDataState", pAppDataState);
                logger.Warn(xe, errorDescription);
                throw XPException.GetInstance(errorDescription, xe);
            }
        }

        ///<see cref="IPTFederatedSearch.GetLastError"/>    
        public virtual string GetLastError(int lFederatedPortalID)
        {
            // Returns an empty string, never null, when the portal has no recorded error.
            try
            {
                // Get the error message associated with the given federated portal ID.
                string pbstrErrorString = (string)m_mapErrorMessages.GetElement(lFederatedPortalID);

                // If we could not find an error message, return an empty string.
                if (pbstrErrorString != null)
                {
                    logger.Info("PTFederatedSearch::GetLastError: found error message '{1}' for federated portal {0}.", lFederatedPortalID, pbstrErrorString);
                    return pbstrErrorString;
                }
                logger.Info("PTFederatedSearch::GetLastError: could not find an error message for federated portal {0}.", lFederatedPortalID);
                return "";
            }
            catch (Exception xe)
            {
                string errorDescription = Global.DescribeFuncForError(xe, "PTFederatedSearch.GetLastError",
                    "lFederatedPortalID", lFederatedPortalID);
                logger.Warn(xe, errorDescription);
                throw XPException.GetInstance(errorDescription, xe);
            }
        }

        ///<see cref="IPTFederatedSearch.ExecuteSimpleSearch"/>    
        public virtual void ExecuteSimpleSearch(string bstrSearchString, int nSkip, int nMax)
        {
            // Each partner that cannot be opened, has no provider, or fails to start is logged and
            // skipped, so one bad partner does not stop the rest.
            try
            {
                // Get the session for this user and server impersonation.        
                IPTSession spSession = m_spInternalSession.GetSession();
                
                // With no application state supplied, the session-wide state is used and will keep
                // the credential values written below.
                if (null == m_spRequestState)
                {
                    IPTStates pptStates = spSession.GetStates();
                    m_spRequestState = pptStates.Get((int)Global.State.SESSION);
                }
                
                // Get http service. 
                IOKHttpService okHttpService = InternalSession.GetHttpService();
                // Create http session.
                IOKHttpSession okHttpSession = okHttpService.CreateHttpSession();
                // Get waiter object.
                IOKRequestWaiter okRequestWaiter = okHttpService.GetWaiterObject();
                // List of http requests.
                IXPCollection httpRequests = new XPArrayList();

                // Get the user object.
                IPTUser pUser = spSession.GetUser();
                
                // The default timeout is zero.
                int nLongestTimeout = 0;

                // Iterate over the federated object IDs.
                for (int i = 0; i < m_arrFederatedPortalIDs.GetSize(); i++)
                {
                    // Get the federated portal ID.
                    IPTFederatedPortal pFederatedPortalObject = null;
                    // The loop index i, not the portal ID, names the request, so "REQUEST" + i
                    // must match the name the provider stores in the state.
                    int nFederatedPortalID = XPConvert.ToInteger(m_arrFederatedPortalIDs.GetElement(i));

                    // Open the federated portal object.
                    
                    try
                    {
                        // The cache lookup also checks security and last modification, so a
                        // missing or forbidden portal yields null and is skipped.
                        pFederatedPortalObject = GetFederatedPortalFromCache(nFederatedPortalID);
                        if (null == pFederatedPortalObject)
                        {
                            // Throwing here sends the null case to the catch below so both
                            // failures are handled the same way.
                            ThrowException("Could not open the federated portal object.", unchecked((int)0x80004005));
                        }
                    }
                    catch (XPException x)
                    {
                        logger.Warn("PTFederatedSearch::ExecuteSimpleSearch encountered a federated portal ID {0} that could not be opened.  Search will ignore this federated portal.", nFederatedPortalID);
                        // A skipped portal never reaches the completed map, so GetSearchResult
                        // later reports it as not executed.
                        continue;
                    }
                    
                    // Update the timeout so that we get the maximum timeout from the list of providers.
                    if (nLongestTimeout < pFederatedPortalObject.GetTimeoutSeconds())
                    {
                        // The wait uses the single largest timeout; for example, timeouts of 10,
                        // 30 and 20 seconds give one 30-second wait for all requests.
                        nLongestTimeout = pFederatedPortalObject.GetTimeoutSeconds();
                    }

                    // Get the localized name of the search to display in the client.
                    Object[] vpAllSids = (object[])m_spInternalSession.GetSessionInfo().GetCurrentUserGroupIDs();
                    // The name is localized for the current user and the user's groups.
                    string bstrSearchName = pFederatedPortalObject.GetSearchName(pUser, (Object)vpAllSids);

                    // Get the federated search provider from the federated portal object.
                    IPTFederatedSearchProvider pFederatedSearchProvider = null;
                    
                    try
                    {
                        // Getting the provider may throw or return null; both cases skip the
                        // portal.
                        pFederatedSearchProvider = pFederatedPortalObject.GetFederatedSearchProvider();
                        if (null == pFederatedSearchProvider)
                        {
                            // A null provider is turned into an exception so it is handled by the
                            // same catch.
                            ThrowException("Could not open the federated search provider.", unchecked((int)0x80004005));
                        }
                    }catch (XPException x)
                    {
                        logger.Warn("PTFederatedSearch::ExecuteSimpleSearch: could not instantiate the provider for federated portal {0}.  Search will ignore this federated portal.", nFederatedPortalID);
                        // The timeout was already raised by this portal, so a skipped portal can
                        // still lengthen the wait.
                        continue;
                    }
                    
                    //Get current user.
                    int nUserId = m_spInternalSession.GetSessionInfo().GetCurrentUserID();

                    // Add the system's intended USER ID to the search request's IPTState.                    
                    m_spRequestState.Add("PTC_FEDSEARCH_STATE_DATA_USERID", nUserId, 0, false);

                    // These keys are overwritten on every pass through the shared state, so the
                    // provider must read them during its start call, before the next portal
                    // replaces them.
                    String bstrPortalAuthPassword = pFederatedPortalObject.GetPortalAuthPassword();
                    String vPortalAuthPassword = bstrPortalAuthPassword;
                    m_spRequestState.Add("PTC_FEDSEARCH_STATE_DATA_PORTALAUTHPASSWORD", vPortalAuthPassword, 0, false);

                    String bstrGuestPassword = pFederatedPortalObject.GetGuestPassword();
                    String vGuestPassword = bstrGuestPassword;
                    m_spRequestState.Add("PTC_FEDSEARCH_STATE_DATA_GUESTPASSWORD", vGuestPassword, 0, false);

                    // The provider reads the partner's ID from the state as well as the request
                    // name.
                    int nFedPortalId = nFederatedPortalID;
                    m_spRequestState.Add("PTC_FEDSEARCH_STATE_DATA_FEDPORTALID", nFedPortalId, 0, false);

                    // Only an XPException is caught here; any other exception leaves the loop and
                    // fails the whole search.
                    try
                    {
                        // Execute the StartSimpleFederatedSearch() method on the federated search provider.
                        pFederatedSearchProvider.StartSimpleFederatedSearch(spSession, // The current session
                            bstrSearchString, // User's search query
                            bstrSearchName, // The localized search name to display on the UI
                            pFederatedPortalObject.GetThisPortalIdentity(), // This portal's name
                            "REQUEST" + i, // Unique request name 
                            m_spRequestState, // State passed to the visitor 
                            okHttpSession, // The HTTP session object
                            nSkip, // Skip over the first nSkip records
                            nMax); // Retrieve nMax records after skipping over the first nSkip records

                        // Get the HTTP request from the request state.
                        IOKHttpRequest okHttpRequest = (IOKHttpRequest)m_spRequestState.GetAsObject("REQUEST" + i);

                        // Add the request to the waiter.
                        okRequestWaiter.AddRequest(okHttpRequest);                        
                        // The request is registered with the waiter before Submit so that Wait
                        // accounts for it even if it finishes quickly.
                        httpRequests.Add(okHttpRequest);

                        // Submit the Http request.
                        okHttpRequest.Submit();
                        
                    }
                    catch (XPException x)
                    {
                        // A failed start means the portal is not marked completed, so its result
                        // later reads as not executed.
                        logger.Warn("PTFederatedSearch::ExecuteSimpleSearch: encountered an unknown error while searching federated portal {0}.  Search will ignore this federated portal.", nFederatedPortalID);
                        continue;
                    }

                    // Put the federated portal ID into a map of performed searches.
                    m_mapCompletedFederatedSearches.PutElement(nFederatedPortalID, i);
                }

                // Wait for the search requests.
                logger.Info("Federated search is executing the requests on the chain.  Timeout is set to {0} seconds.", nLongestTimeout);

                // This call will block until the entire request chain completes or the timeout occurs. 
                // This can throw an exception if the requests fail.
                okRequestWaiter.Wait(nLongestTimeout * 1000);
            }
            catch (Exception xe)
            {
                // Errors outside the per-portal handlers, including a failed wait, abort the whole
                // call and are rethrown wrapped.
                string errorDescription = Global.DescribeFuncForError(xe, "PTFederatedSearch.ExecuteSimpleSearch",
                    "bstrSearchString", bstrSearchString, "nSkip", nSkip, "nMax", nMax);
                logger.Warn(xe, errorDescription);
                throw XPException.GetInstance(errorDescription, xe);
            }
        }

        ///<see cref="IPTFederatedSearch.GetLastErrorCode"/>    
        public virtual int GetLastErrorCode(int lFederatedPortalID)
        {
            // Returns 0 when no code was recorded; only provider exceptions in GetSearchResult
            // store a code.
            try
            {
                // Get the error code associated with the given federated portal ID.
                object pnErrorCode = m_mapErrorCodes.GetElement(lFederatedPortalID);

                // If we could not find an error code, return zero.
                if (pnErrorCode != null)
                {
                    // A code exists only when GetSearchResult caught a provider exception for this
                    // portal.
                    logger.Info("PTFederatedSearch::GetLastErrorCode: found error message '{1}' for federated portal {0}.", lFederatedPortalID, pnErrorCode);
                }    
                else
                {
                    logger.Info("PTFederatedSearch::GetLastErrorCode: could not find an error code for federated portal {0}.", lFederatedPortalID);
                    return 0; 
                } 
                // The code is stored boxed in the map and converted back to an int here.
                return XPConvert.ToInteger(pnErrorCode);
            }
            catch (Exception xe)
            {
                string errorDescription = Global.DescribeFuncForError(xe, "PTFederatedSearch.GetLastErrorCode",
                    "lFederatedPortalID", lFederatedPortalID);
                logger.Warn(xe, errorDescription);
                throw XPException.GetInstance(errorDescription, xe);
            }
        }

        /// <see cref="IPTFederatedSearch.GetSearchResult"/>
        public virtual IPTSearchResponse GetSearchResult(int lFederatedPortalID, Object vAppData)
        {
            // The result is null whenever an error was recorded; GetLastError and GetLastErrorCode
            // then give the reason.
            try
            {
                // Initialize the return object to null.
                IPTSearchResponse searchResponse = null;

                // Check if the given federated portal ID was previously searched.
                Object pvSearchNumber = m_mapCompletedFederatedSearches.GetElement(lFederatedPortalID);
                // Only portals whose request was started have an entry; the stored value is the
                // loop index used to name the request.
                if (pvSearchNumber != null)
                {
                    IPTFederatedPortal ptFederatedPortalObject = null;
                    // Open the federated portal object.
                    try
                    {
                        // The portal is reopened through the cache, so a change in access or
                        // deletion since the search started shows up here.
                        ptFederatedPortalObject = GetFederatedPortalFromCache(lFederatedPortalID);
                        if (null == ptFederatedPortalObject)
                        {
                            ThrowException("Could not open the federated portal.", unchecked((int)0x80004005));
                        }                        
                    }
                    catch (XPException x)
                    {
                        // Only a message is stored for this failure; GetLastErrorCode still
                        // returns 0.
                        String errMsg = "Federated search could not open federated portal object " + lFederatedPortalID;
                        m_mapErrorMessages.PutElement(lFederatedPortalID, errMsg);
                        logger.Warn("PTFederatedSearch::GetSearchResult encountered a federated portal ID {0} that could not be opened.", lFederatedPortalID);
                        return searchResponse;
                    }

                    // Get web service object from the session.    
                    IPTSession spSession = m_spInternalSession.GetSession();
                    // The -1 is overwritten right away by the portal's own web service ID.
                    int nWebServiceID = -1;

                    // Get the web service ID.
                    nWebServiceID = ptFederatedPortalObject.GetWebServiceID();
                    
                    // Get the web service object.
                    IPTWebService webService = (IPTWebService)spSession.GetWebServices().Open(nWebServiceID, false);

                    // Get its provider info.
                    IXPPropertyBag ppPropBag = webService.GetProviderInfo();

                    // A fresh provider is fetched because the one used to start the search is not
                    // kept.
                    IPTFederatedSearchProvider pFederatedSearchProvider = null;

                    try
                    {
                        pFederatedSearchProvider = ptFederatedPortalObject.GetFederatedSearchProvider();
                        if (null == pFederatedSearchProvider)
                        {
                            ThrowException("Could not instantiate the federated search provider.", unchecked((int)0x80004005));
                        }                                    
                    }
                    catch (XPException x)
                    {
                        String errMsg = "Federated search could not instantiate the provider for federated portal object " + lFederatedPortalID;
                        m_mapErrorMessages.PutElement(lFederatedPortalID, errMsg);
                        logger.Warn("PTFederatedSearch::GetSearchResult could not instantiate the provider for federated portal object {0}.", lFederatedPortalID);
                        return searchResponse;
                    }

                    // The client's application data is passed through to the provider unchanged.
                    Object pvAppData = vAppData;

                    // The provider may write error text into this builder; the error branches
                    // below append to it.
                    XPStringBuilder sbErrInfo = new XPStringBuilder();
                    try
                    {                       
                        // "REQUEST" plus the stored index rebuilds the exact name used when the
                        // search was started.
                        searchResponse = pFederatedSearchProvider.FinishSimpleFederatedSearch("REQUEST" + pvSearchNumber, // The unique request name
                            ppPropBag, // The provider's attribute property bag 
                            nWebServiceID, // The provider's object ID 
                            pvAppData, // The client's attribute property bag   
                            m_spRequestState, // State data from the provider
                            sbErrInfo);

                    }
                    catch (PTException x)
                    { 
                        // Only PTException is handled here; other exceptions reach the outer catch
                        // and are rethrown.
                        int nErrorCode = 0;
                        String bstrErrorString = null;
                        
                        // Handle each specific type of error that the provider may give, specifically catching SOAP errors.
                        switch (x.GetErrorCode())
                        {
                            // The following errors are known errors; the error thrown is displayed with the federated portal ID.
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_SERVERERROR:
                            // These fault codes get a message that names the partner portal ID.
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_VERSIONMISMATCH:
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_MUSTUNDERSTAND:
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_CLIENTERROR:
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_NOTPORTAL7:
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_HTTPERROR:
                                sbErrInfo.Append(Global.ReplaceTokens("Federated portal object {0} failed with a known error: '{1}'."
                                    , lFederatedPortalID, x.GetMessage()));
                                break;
                            // For the following errors, the error message thrown is displayed as it is.
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_TRANSFORMERROR:
                            // These fault messages already describe the problem, so they are
                            // stored as they are.
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_QUERYERROR:
                            case (int)Global.eSOAPFaultCodes.SOAPFAULT_SEARCHINGNOTENABLED:
                                sbErrInfo.Append(((XPException)x).GetMessage());
                                break;
                            // Catch some other exception.
                            default:                                                                                          
                                sbErrInfo.Append(Global.ReplaceTokens("Federated portal object {0} failed with an unrecognized error: '{1}'."
                                    , lFederatedPortalID, x.GetMessage()));
                                break;
                        }

                        // The raw provider code is stored whatever branch built the message.
                        nErrorCode = x.GetErrorCode();
                        bstrErrorString = sbErrInfo.ToString();

                        // Store the error string.
                        m_mapErrorMessages.PutElement(lFederatedPortalID, bstrErrorString);
                        // Store the error code.
                        m_mapErrorCodes.PutElement(lFederatedPortalID, nErrorCode);

                        // The message appends to any text the provider already wrote into the
                        // builder.
                        logger.Warn("PTFederatedSearch::GetSearchResult: Federated search provider for federated portal object {0} failed for the following reason: '{1}'.", lFederatedPortalID, sbErrInfo);
                        return searchResponse;
                    }

                    // A non-null response is returned without recording any error.
                    if (searchResponse != null)
                    {
                        return searchResponse;
                    }
                    else
                    {
                        // The following error will be displayed on the UI.
                        string bstrErrorString = sbErrInfo.ToString();                        
                        // A null response with no exception keeps whatever text the provider
                        // wrote, possibly empty, and sets no error code.
                        m_mapErrorMessages.PutElement(lFederatedPortalID, bstrErrorString);
                    }
                }
                else
                {
                    // Reached for an ID that was never added, or whose search was skipped while
                    // starting.
                    String bstrErrorString = "Federated search of federated portal object " + lFederatedPortalID + " could not be executed.  The federated portal may be configured incorrectly.";
                    m_mapErrorMessages.PutElement(lFederatedPortalID, bstrErrorString);
                    logger.Warn("PTFederatedSearch::GetSearchResult found that the search of federated portal object {0} could not be executed.  The federated portal may be configured incorrectly.", lFederatedPortalID);
                }

                return searchResponse;
            }
            catch (Exception xe)
            {
                string errorDescription = Global.DescribeFuncForError(xe, "PTFederatedSearch.GetSearchResult",
                    "lFederatedPortalID", lFederatedPortalID, "vAppData", vAppData);
                logger.Warn(xe, errorDescription);
                throw XPException.GetInstance(errorDescription, xe);
            }
        }

        /// <summary>
        /// Gets the federated portal object from the cache.  Caches the object if it is not already cached.
        /// </summary>
        /// <param name="lFederatedPortalID"> The federated portal id.</param>
        /// <returns>IPTFederatedPortal The federated portal object.</returns>
        private IPTFederatedPortal GetFederatedPortalFromCache(int lFederatedPortalID)
        {
            // The cache lookup is performed under this session, so security and the last-modified
            // time are checked for the current user.
            FederatedPortalCacheEntry fpce = (FederatedPortalCacheEntry)FederatedPortalCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurityCheckLastMod(lFederatedPortalID, m_spInternalSession);
            if (null != fpce)
            {
                // Returns the portal held by the cache entry; a null entry gives null to the
                // caller.
                return fpce.GetFederatedPortal();
            }
            else
            {
                return null;
            }
        }
    }
}
