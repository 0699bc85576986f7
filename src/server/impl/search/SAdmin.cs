/*
 * Search administration for the portal: reporting index and cluster status, counting card
 * documents, listing the object IDs of a class within an ID range, waiting for pending index
 * requests and creating best-bet maintenance objects. Each server-facing method follows the same
 * steps: read the search server name and port from the session's server configuration, register
 * that server with the search service's cluster failover connection factory, take a connection,
 * and run a query or status call on it. The search service is looked up again on each call, and a
 * lookup exception or null result becomes a PTSException. Search library exceptions are translated
 * into the portal's PTS exception types before they leave the class.
 */
using System;

using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.admin;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{
    public class SAdmin : IPTSAdmin
    {
        /// <summary>
        /// Keys passed to GetServerConfigParameter for the search server's host name and port. The
        /// status methods and the query methods all read this same pair.
        /// </summary>
        private const int SEARCH_SERVER_NAME_SETTING = 79;
        private const int SEARCH_SERVER_PORT_SETTING = 80;

        /// <summary>
        /// Keeps the factory and the session. The session supplies the server configuration and is
        /// passed on to PTIndexer and BestBetMaintenance.
        /// </summary>
        public SAdmin(IPTSearchFactory factory, InternalSession session)
        {
            _factory = factory;
            _session = session;
        }

        /// <summary>
        /// Returns an empty bag when the configured server name is null or empty, or the port is 0.
        /// Otherwise the bag holds one entry, INDEXSTATUS, whose nested bag carries the status data
        /// plus CONNECTSTATUS. Connection and retrieval failures are recorded rather than thrown,
        /// e.g. CONNECTSTATUS = "Error: &lt;message&gt;".
        /// </summary>
        public virtual IXPPropertyBag retrieveStatus()
        {
            string searchServerName;
            int searchServerPort = 0;

            searchServerName = (string) _session.GetServerConfigParameter(SEARCH_SERVER_NAME_SETTING);
            
            searchServerPort = PTSearchHelper.GetServerConfigParameterAsInt(_session,
                                                                            SEARCH_SERVER_PORT_SETTING, 0);

            IXPPropertyBag indexStatusForPortal = PortalObjectsFactory.CreatePropertyBag();
            IXPPropertyBag indexStatus          = PortalObjectsFactory.CreatePropertyBag();
            
            // Fetched before the configuration check, so a missing search service throws even when
            // no server is configured.
            ISearchService okSearch = getOKSearch();
            if ((null != searchServerName) && (0 != searchServerName.Length) && 0 != searchServerPort)
            {
                try
                {
                    //connect to search server
                    ISearchPooledConnectionFactory clusterFactory = okSearch.GetClusterFailoverConFactory();
                    clusterFactory.AddServer(searchServerName, searchServerPort);
                    ISearchConnection con = clusterFactory.GetConnection();
                    
                    //InternalRetrieveStatus fills up indexStatusForPortal with all the data
                    PTSearchHelper.InternalRetrieveStatus(indexStatusForPortal, con, okSearch);
                    // Written only after InternalRetrieveStatus returns, so an exception from
                    // connecting or from the status call leaves the Error text in its place.
                    indexStatusForPortal.Write("CONNECTSTATUS", "OK");
                }
                catch (XPException xpEx)
                {
                    // XPException is caught first so its own message is used; any other exception
                    // is formatted by MakeExceptionMessage.
                    indexStatusForPortal.Write("CONNECTSTATUS", "Error: " + xpEx.GetMessage());
                }
                catch (System.Exception ex)
                {
                    indexStatusForPortal.Write("CONNECTSTATUS", "Error: " + PTSearchHelper.MakeExceptionMessage(ex));
                }

                // The nested bag is attached in both the success and the error case, so callers
                // can always read CONNECTSTATUS when a server is configured.
                indexStatus.Write("INDEXSTATUS", indexStatusForPortal);
            }
            return indexStatus;
        }


        /// <summary>
        /// Same flow as retrieveStatus, but it calls InternalRetrieveClusterStatus and nests the
        /// result under CLUSTERSTATUS. SearchFactory reads NUMBER_OF_NODES from that nested bag for
        /// its license check.
        /// </summary>
        public virtual IXPPropertyBag retrieveClusterStatus()
        {
            string searchServerName;
            int searchServerPort = 0;

            searchServerName = (string)_session.GetServerConfigParameter(SEARCH_SERVER_NAME_SETTING);

            searchServerPort = PTSearchHelper.GetServerConfigParameterAsInt(_session,
                                                                            SEARCH_SERVER_PORT_SETTING, 0);

            IXPPropertyBag clusterStatusForPortal = PortalObjectsFactory.CreatePropertyBag();
            IXPPropertyBag clusterStatus = PortalObjectsFactory.CreatePropertyBag();
            
            ISearchService okSearch = getOKSearch();
            if ((null != searchServerName) && (0 != searchServerName.Length) && 0 != searchServerPort)
            {
                try
                {
                    //connect to search server
                    ISearchPooledConnectionFactory clusterFactory = okSearch.GetClusterFailoverConFactory();
                    clusterFactory.AddServer(searchServerName, searchServerPort);
                    ISearchConnection con = clusterFactory.GetConnection();
                    
                    //InternalRetrieveClusterStatus fills up clusterStatusForPortal with all the data
                    PTSearchHelper.InternalRetrieveClusterStatus(clusterStatusForPortal, con, okSearch);
                    clusterStatusForPortal.Write("CONNECTSTATUS", "OK");
                }
                catch (XPException xpEx)
                {
                    clusterStatusForPortal.Write("CONNECTSTATUS", "Error: " + xpEx.GetMessage());
                }
                catch (System.Exception ex)
                {
                    clusterStatusForPortal.Write("CONNECTSTATUS", "Error: " + PTSearchHelper.MakeExceptionMessage(ex));
                }

                clusterStatus.Write("CLUSTERSTATUS", clusterStatusForPortal);
            }
            return clusterStatus;
        }

        /// <summary>
        /// Returns the last search transaction ID from PTIndexer as text, or an empty string when
        /// that ID is null.
        /// </summary>
        public virtual string getLastSearchTransactionIDAsString()
        {
            string resultString = "";
            if (null != PTIndexer.getLastSearchTransactionID())
                resultString = PTIndexer.getLastSearchTransactionID().ToString();

            return resultString;
        }
        
        /// <summary>
        /// Resolves the search service from InternalSession. A thrown exception (kept as the inner
        /// exception) and a null result are both reported as a PTSException with the same message
        /// and logged through ThrowException.
        /// </summary>
        private ISearchService getOKSearch()
        {
            ISearchService s = null;
            try
            {
                s = InternalSession.GetSearchService();
            }
            catch (System.Exception e)
            {
                PTSearchHelper.ThrowException(new PTSException(e, "Failed to initialize OpenKernelSearch",
                                                    -2147467259), //LINT
                                                    logger);
            }
            if (null == s)
            {
                PTSearchHelper.ThrowException(new PTSException("Failed to initialize OpenKernelSearch",
                                                            -2147467259), //LINT
                                                            logger);
            }

            return s;
        }
        
        /// <summary>
        /// Creates a new PTIndexer on this session for each call and returns the status string that
        /// waitForAllIndexRequestsToComplete produces for the given timeout.
        /// </summary>
        public virtual string waitForDocsToBecomeSearchable(int timeout)
        {
            PTIndexer tempIndexer = new PTIndexer(_session);
            return tempIndexer.waitForAllIndexRequestsToComplete(timeout);
        }

        public virtual int getCardCount(bool fullTextOnly) 
        {
            int total = 0;

            ISearchService okSearch = getOKSearch();

            try
            {
                //Create the query to find all cards and the latest versions
                ISearchBooleanQuery sqlQuery = okSearch.CreateAndQuery();
                ISearchQuery doctypeEqPTCARD = okSearch.CreateTermQuery("subtype", "PTCARD", "--");
                sqlQuery.AddClause(doctypeEqPTCARD);
                if (fullTextOnly)
                {
                    ISearchQuery has50Fields =
                        okSearch.CreateNotQuery(okSearch.CreateTermQuery("@fields", "PT50", "--"));
                    sqlQuery.AddClause(has50Fields);
                }

                //create some additional search request properties
                int singleSearchServerPort = 0;
                String singleSearchServerName = (String) _session.GetServerConfigParameter(SEARCH_SERVER_NAME_SETTING);
                singleSearchServerPort = PTSearchHelper.GetServerConfigParameterAsInt(_session, SEARCH_SERVER_PORT_SETTING, 0);
                
                ISearchPooledConnectionFactory clusterFactory = okSearch.GetClusterFailoverConFactory();
                clusterFactory.AddServer(singleSearchServerName, singleSearchServerPort);
                ISearchConnection conn = clusterFactory.GetConnection();

                ISearchQueryRequest searchRequest = okSearch.CreateQueryRequest(conn, sqlQuery);
                //setup the request
                searchRequest.SetResultUpperBound(0);
                searchRequest.AddLogInfo("queryType", "cardreport");

                //do the search
                logger.Info("SAdmin.GetCardCount query string: \"" + sqlQuery.GetQueryString() + "\"");
                ISearchQueryResponse response = searchRequest.Execute();

                total = response.GetMatches();
                searchRequest.Free();
            }
            catch (OpenSearchIOException ioe)
            {
                // I/O failures become PTSSearchServerConnectionException and are caught before the
                // general OpenSearchException, which becomes PTSInvalidSearchException. Other
                // exception types pass through uncaught.
                string errMsg = ioe.GetMessage();
                PTSearchHelper.ThrowException(new PTSSearchServerConnectionException(ioe, errMsg), logger);
            }
            catch (OpenSearchException e)
            {
                string mess = e.GetMessage();
                PTSearchHelper.ThrowException(new PTSInvalidSearchException(e, mess), logger);
            }

            return total;
        }

        public virtual int[] getSearchableObjectIDsInRange(int lClassID, int nLowerBound, bool bLowerBoundExclusive,
                                    int nHigherBound, bool bHigherBoundExclusive, bool bOnlyApplyLowerBound)
        {
            ISearchService okSearch = getOKSearch();

            // PT51 is compared against the bounds and requested as a result field. PT56 is matched
            // against lClassID converted to a string.
            string PROP_LPOBJECTID = "PT51";
            string INT_PROP_CLASSID = "PT56";

            try
            {
                //Create the query to find all objects in the specified range
                ISearchBooleanQuery sqlQuery = okSearch.CreateAndQuery();
                ISearchQuery doctypeEqPTCARD = okSearch.CreateTermQuery("@type", "PTPORTAL", "--");
                sqlQuery.AddClause(doctypeEqPTCARD);

                //class must be equal to lClassID
                ISearchQuery qClassID =  okSearch.CreateTermQuery(INT_PROP_CLASSID,
                    XPConvert.ToString(lClassID), "--");
                sqlQuery.AddClause(qClassID);

                ISearchQuery objectIDInRange;
                // The greater-than query takes an inclusive flag, so the exclusive flag is
                // inverted: nLowerBound 100 with bLowerBoundExclusive false asks for values from
                // 100 inclusive. The range query takes both exclusive flags as given.
                if(bOnlyApplyLowerBound)
                {
                    objectIDInRange = okSearch.CreateGreaterThanQuery(PROP_LPOBJECTID,
                        nLowerBound, !bLowerBoundExclusive);
                }
                else
                {
                    objectIDInRange = okSearch.CreateRangeQuery(PROP_LPOBJECTID,
                        nLowerBound, bLowerBoundExclusive,
                        nHigherBound, bHigherBoundExclusive);
                }

                sqlQuery.AddClause(objectIDInRange);

                //create some additional search request properties
                int singleSearchServerPort = 0;
                String singleSearchServerName = (String) _session.GetServerConfigParameter(SEARCH_SERVER_NAME_SETTING);
                singleSearchServerPort = PTSearchHelper.GetServerConfigParameterAsInt(_session, SEARCH_SERVER_PORT_SETTING, 0);

                ISearchPooledConnectionFactory clusterFactory = okSearch.GetClusterFailoverConFactory();
                clusterFactory.AddServer(singleSearchServerName, singleSearchServerPort);
                ISearchConnection conn = clusterFactory.GetConnection();

                ISearchQueryRequest searchRequest = okSearch.CreateQueryRequest(conn, sqlQuery);
                //setup the request
                searchRequest.AddResultField(PROP_LPOBJECTID);
                searchRequest.SetServerTimeout(0); //we need everything. timeout to be determined by http timeout
                searchRequest.AddLogInfo("queryType", "wha");

                //do the search
                logger.Info("SAdmin.getSearchableObjectIDsInRange executing query: \"" + sqlQuery.GetQueryString() + "\"");
                ISearchQueryResponse response = searchRequest.Execute();

                ISearchDocSet docSet = response.GetDocSet();

                // A missing doc set and a size of 0 both return early, and the request is freed
                // first.
                if (null == docSet || 0 == docSet.Size())
                {
                    searchRequest.Free();
                    return new int[0];
                }

                // The array is sized from Size() up front. If the enumerator runs out before that
                // count, an internal-error PTSException is raised rather than returning trailing
                // zeros.
                int nSize = docSet.Size();
                int[] resultArray = new int[nSize];
                IXPEnumerator enumerator = docSet.GetEnumerator();
                for (int i = 0; i < nSize; ++i)
                {
                    if (!enumerator.MoveNext())
                        PTSearchHelper.ThrowException(new com.dalrilia.server.search.exceptions.PTSException(
						"Internal error: query response had fewer results than indicated by Size()", 
						-2147467259), //LINT
						logger);
                        
                    ISearchDoc nextDoc = (ISearchDoc)(object)enumerator.GetCurrent();
                    // The numeric ID is parsed from @id, not from the requested PT51 field. For an
                    // @id of "3.205" the dot is at index 1, the substring from index 2 is "205",
                    // and 205 is stored.
                    string idField = nextDoc.GetField("@id");
                    //id is in the form portalID.objectID
                    int dotLoc = XPStringUtility.IndexOf(idField, '.');
                    string objectIDString = XPStringUtility.Substring(idField, dotLoc + 1);
                    resultArray[i] = XPConvert.ToInteger(objectIDString);
                }

                searchRequest.Free();
                return resultArray;
            }
            catch (OpenSearchIOException iex)
            {
                // Handlers go from most to least specific: I/O errors map to
                // PTSSearchServerConnectionException, syntax errors to PTSSyntaxException, and
                // other search errors to PTSInvalidSearchException.
                string errMsg = iex.GetMessage();
                PTSearchHelper.ThrowException(new PTSSearchServerConnectionException(iex, errMsg), logger);
            }
            catch (OpenSearchSyntaxException sex)
            {
                string errMsg = sex.GetMessage();
                PTSearchHelper.ThrowException(new PTSSyntaxException(sex, errMsg), logger);
            }
            catch (OpenSearchException oex)
            {
                string errMsg = oex.GetMessage();
                PTSearchHelper.ThrowException(new PTSInvalidSearchException(oex, errMsg), logger);
            }
            catch (XPException xpe)
            {
                // XPException is rethrown unwrapped so the general handler below does not relabel
                // it.
                throw xpe;
            }
            catch (System.Exception se)
            {
                // Any other exception is wrapped as PTSInvalidSearchException with an "Unknown
                // exception in OpenKernelSearch" prefix.
                PTSearchHelper.ThrowException(new PTSInvalidSearchException(se,
                                    "Unknown exception in OpenKernelSearch: " + PTSearchHelper.MakeExceptionMessage(se)),
                                    logger);
            }

            return null; //not reached
        }

        /// <summary>
        /// Resolves the search service with the same exception and null handling as getOKSearch,
        /// then builds a BestBetMaintenance bound to this session and that service.
        /// </summary>
        public virtual IPTSearchBestBetMaintenance createBestBetMaintenance()
        {
            ISearchService okSearch = null;
            try
            {
                okSearch = InternalSession.GetSearchService();
            }
            catch (System.Exception e)
            {
                PTSearchHelper.ThrowException(new PTSException(e, "Failed to initialize OpenKernelSearch",
                    -2147467259), //LINT
                    logger);
            }
            if (null == okSearch)
            {
                    PTSearchHelper.ThrowException(new PTSException("Failed to initialize OpenKernelSearch",
                        -2147467259), //LINT
                        logger);
            }
            
            return new BestBetMaintenance(_session, okSearch);
        }



        private InternalSession _session;
        private static readonly OpenLogger logger =
            OpenLogService.GetLogger(PortalLogComponents.Search, typeof(SAdmin)); //LINT

        private IPTSearchFactory _factory;
    }
}
