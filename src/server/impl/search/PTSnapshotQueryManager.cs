#define Debug
#define Trace

using System;
using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
using XPException = com.dalrilia.openfoundation.util.XPException;
using OpenLogService = com.dalrilia.openlog.OpenLogService;
using OpenLogger = com.dalrilia.openlog.OpenLogger;
using IOKDBCursor = com.dalrilia.openkernel.db.IOKDBCursor;
using IOKDBResultSet = com.dalrilia.openkernel.db.IOKDBResultSet;
using IOKDBRow = com.dalrilia.openkernel.db.IOKDBRow;
using IOKDBTransaction = com.dalrilia.openkernel.db.IOKDBTransaction;
using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
using InternalSession = com.dalrilia.server.impl.core.InternalSession;
using PTBaseObject = com.dalrilia.server.impl.core.PTBaseObject;
using PTBaseObjectManager = com.dalrilia.server.impl.core.PTBaseObjectManager;
using PTServerContext = com.dalrilia.server.impl.core.PTServerContext;
using Global = com.dalrilia.server.impl.core.Global;
using OMSchema = com.dalrilia.server.impl.core.OMSchema;

namespace com.dalrilia.server.impl.search
{
    /// <summary>
    /// PTSnapshotQueryManager
    /// This object manages all SavedSearch objects.  It is the central
    /// object for instantiating them, retrieving cached query results,
    /// retrieving/setting subscription info, etc.
    /// </summary>
    public class PTSnapshotQueryManager : PTBaseObjectManager, IPTSavedSearchManager
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTSnapshotQueryManager));

        //Constructor

        public PTSnapshotQueryManager(InternalSession internalSession)
            : base(internalSession)
        {
            SetCreationRight(20);
        }
       /// <summary>
       /// Returns the mapping between the saved search class and the database schema.
       /// The schema instance is a static object shared by all the threads.
       /// </summary>
        public override com.dalrilia.server.impl.core.OMSchema GetSchemaInfo()
        {
            return OMSCHEMA;
        }


        /// <summary>
        /// Class for mapping between class and database schema.
        /// IMPORTANT:  This class is synchronized by the fact that the class instance is static and simply passed around.
        /// IF THIS CLASS EVER GENERATES STATE, THEN THE STATIC MODIFIER SHOULD BE PULLED FROM THE DECLARATION OF INSTANTIATION!!!!         
        /// </summary>
        private class OMSavedSearchSchema : OMSchema
        {
            public OMSavedSearchSchema()
            {
                //Don't change order unless you know what you're doing
                OMCLASS_BEGIN(33, "PTSAVEDSEARCHES", "PTVSAVEDSEARCHES", "PTOBJECTSECURITY");
                OM_SCHEMAPROP_LONG(4, "OWNERID");
                OM_SCHEMAPROP_STRING(16, "NAME");
                OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
                OM_SCHEMAPROP_DATE(64, "CREATED");
                OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
                OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG(2048, "FOLDERID");
                OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
                OM_SCHEMAPROP_STRING(512, "LANG");
                OM_SCHEMAPROP_STRING(1024, "UUID", 38);
                OM_SCHEMAPROP_LONG(131072, "FILTERID");
                OMCLASS_END();
            }
        }

        //STATIC MEMBERS
        //Class for marshalling and unmarshalling object.
        /// <summary>
        /// IMPORTANT:  This class is synchronized by the fact that the class instance is static and simply passed around.
        /// IF THIS CLASS EVER GENERATES STATE, THEN THE STATIC MODIFIER SHOULD BE PULLED FROM THE DECLARATION OF INSTANTIATION!!!!
        /// </summary>
        private static readonly OMSavedSearchSchema OMSCHEMA = new OMSavedSearchSchema();


        //BEGIN V TEAM HACK
        //This method finds which Content Portlets
        //have acess to SavedSearch Queries. This is temporary until we get a
        //mechanism to 'resolve the SavedSearch object into an app example whether
        //it is a Content Portlet/Submit Channel, etc.
        public virtual int[] GetContentPortletIDs()
        {
            try
            {
                //IF THIS METHOD IS EXPENSIVE, WE HAVE THE CONTENT PORTLET OBJECT CACHE WHICH CAN BE USED TO CACHE THIS INFO
                string query = SearchPkgSQL.GetQuery("QUERY_CONTENT_PORTLETS");
                IOKDBCursor cursor = this.GetInternalSession().CreateCursor(query);
                IOKDBResultSet resultSet = cursor.Open(-1);
                int iNoOfRows = resultSet.GetNumRows();
                int[] outIDs = new int[iNoOfRows];
                for (int i = 0; i < iNoOfRows; i ++)
                {
                    IOKDBRow iokdbrow = (IOKDBRow) resultSet.GetRow(i);
                    int iQueryID = iokdbrow.GetInt(0);
                    outIDs[i] = iQueryID;
                }
                return (int[]) outIDs;
            }
            catch (Exception e)
            {
                string _sFuncDesc = Global.DescribeFuncForError(e, "PTSnapshotQueryManager.GetContentPortletIDs");
                logger.Warn(e, _sFuncDesc );
                throw XPException.GetInstance(_sFuncDesc, e);
            }
		    
        }
        //END V TEAM HACK


        /// <summary>
        /// overridden because the signature was changed to IXPPropertyBag instead of XPPropertybag
        /// </summary>
        /// <returns></returns>
        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            return new PTSnapshotQuery(serverContext, session);
        }

        /// <summary>
        /// overridden to log when an existing search object is stored.
        /// </summary>
        /// <param name="nObjectID">the id for the search object</param>
        /// <param name="spBag">The property bag associated with the search object</param>
        /// <param name="vTransContext">the current transaction</param>
        /// <param name="bNewObject">flag that indicates whether this is a new object or we're just updating
        /// an old one.</param>
        /// <exception cref="PTException"></exception>
        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            if (!bNewObject)
            {
                logger.Info("Saved Search stored without result portlet");
            }
        }

        /// <summary>
		/// Function to return the cached response of a search
		/// 
		/// </summary>
        /// <param name="lSavedSearchID">ObjectID of saved search</param>
        /// <exception cref="PTException"></exception>
        /// <kw>XLT_EXCLUDE</kw>
        public virtual IPTSearchResponse GetCachedResponse(int lSavedSearchID)
        {
            try
            {
                InternalSession session = this.GetInternalSession();
                // because the search query in this saved search could have a right embedded in it (ie. return
                // collab area documents first, or return the documents which user has read or advanced update right
                // to first), we have to secure the response in the cache.
                PTSnapshotQueryCacheEntry objCache = (PTSnapshotQueryCacheEntry) PTSnapshotQueryCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(lSavedSearchID, session);
                // The security check answers null when the user may not see the saved search.
                if (null == objCache)
                {
                    ThrowException("Access denied to saved search " + lSavedSearchID + ".", PT_RESULTCODES.PT_E_ACCESSDENIED);
                }
                IPTSearchResponse secResponse = objCache.GetSecuredResponse(session);
                return secResponse;
            }
            catch (Exception e)
            {
                string _sFuncDesc = Global.DescribeFuncForError(e, "PTSnapshotQueryManager.GetCachedResponse", "lSavedSearchID", lSavedSearchID);
                logger.Warn(e, _sFuncDesc );
                throw XPException.GetInstance(_sFuncDesc, e);
            }
        }

        /// <summary>
        /// Function to return a follow-up search from an existing search query
        /// </summary>
        /// <param name="_lSavedSearchID">ObjectID of saved search</param>
        public virtual IPTSearchResponse GetFollowupResults(int _lSavedSearchID, int _lUserID, int _lPropID, int _lSkipResults, IPTFilter _filter)
        {
            try
            {
                IPTSession session = this.GetInternalSession().GetSession();
                IPTSavedSearch queryObj = (IPTSavedSearch) session.GetSavedSearches().Open(_lSavedSearchID, false);
                IPTSearchResponse srObj = queryObj.FollowupSearch(_lUserID, _lPropID, _lSkipResults, _filter);
                return srObj;
            }
            catch (Exception e)
            {
                string _sFuncDesc = Global.DescribeFuncForError(e, "GetFollowupResults", "_lSavedSearchID", _lSavedSearchID, "_lUserID", _lUserID, "_lPropID", _lPropID, "_lSkipResults", _lSkipResults, "_filter", _filter);
                logger.Warn(e, _sFuncDesc );
                throw XPException.GetInstance(_sFuncDesc, e);
            }
        }

        /// <summary>
        /// Function to return a response containing the properties that a saved search returns
        /// designed to be called from GetSavedSearchProperties
        /// </summary>
        /// <param name="_lSavedSearchID">ObjectID of saved search</param>        
        public virtual object[] GetReturnedPropertyIDs(int _lSavedSearchID)
        {
            try
            {
                IPTSession session = this.GetInternalSession().GetSession();
                IPTSavedSearch queryObj = (IPTSavedSearch) session.GetSavedSearches().Open(_lSavedSearchID, false);
                object[] retPropIDs = queryObj.GetReturnProps();
                return retPropIDs;
            }
            catch (Exception e)
            {
                string _sFuncDesc = Global.DescribeFuncForError(e, "PTSnapshotQueryManager.GetReturnedPropertyIDs", "_lSavedSearchID", _lSavedSearchID);
                logger.Warn(e, _sFuncDesc );
                throw XPException.GetInstance(_sFuncDesc, e);
            }
        }

        /// <summary>
        /// This method adds a user to the subscribed list for the specified search
        /// query and updates the cache entry.
        /// </summary>
        public virtual void AddSubscription(int lSavedSearchID, int lUserID)
        {
            try
            {
                InternalSession session = this.GetInternalSession();
                PTSnapshotQueryCacheEntry objCache = (PTSnapshotQueryCacheEntry) PTSnapshotQueryCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(lSavedSearchID, session);
                if (null != objCache)
                {
                    bool foundIt = false;
                    int nUsers = objCache.m_iaUsers.Length;
                    int[] newUserList = new int[nUsers + 1];
                    // first, check to see if user is already subscribed
                    int i = 0;
                    int newIndex = 0;
                    // because users are kept in array sorted by time user finished subscribing,
                    // rather than by user id, we want to add new user to top of array
                    newUserList[newIndex++] = lUserID;
                    int prevID;
                    for (; i < nUsers; i++)
                    {
                        prevID = objCache.m_iaUsers[i];
                        if (lUserID == prevID)
                        {
                            foundIt = true;
                        }
                        else
                        {
                            // [copy it to the new user list
                            newUserList[newIndex++] = prevID;
                        }
                    }
                    // nothing to do if user is already subscribed
                    if (foundIt)
                    {
                        return;
                    }

                    // [tighten security right away- check for access rights]
                    // (this will bootstrap an exception if the rights are not good)
                    VerifyObjectAccess(1, lSavedSearchID);

                    InternalSession sessionObj = GetInternalSession(); ;
                    IPTSession ptSessionObject = sessionObj.DangerousImpersonateUserLight(1);
                    IPTSavedSearch queryObj = (IPTSavedSearch) ptSessionObject.GetSavedSearches().Open(lSavedSearchID, false);
                    queryObj.SubscribeUser(lUserID);
                    IPTServerContext serverContext = (IPTServerContext) queryObj;
                    try
                    {
                        serverContext.LockObject();
                        ((IPTStorable) serverContext).Store();
                        serverContext.UnlockObject();
                    }
                    catch (Exception e)
                    {
                        throw;
                    }
                    // update the backup array with the new user
                    objCache.m_iaUsers = newUserList;
                }
            }
            catch (Exception e)
            {
                string _sFuncDesc = Global.DescribeFuncForError(e, "PTSnapshotQueryManager.AddSubscription", "lSavedSearchID", lSavedSearchID, "lUserID", lUserID);
                logger.Warn(e, _sFuncDesc );
                throw XPException.GetInstance(_sFuncDesc, e);
            }
        }

        /// <summary>
        /// This method checks to see whether a user is subscribed to a search.
        /// </summary>
        /// <param name="lSavedSearchID"> the search ID </param>
        /// <param name="lUserID"> the user ID. If 0, returns whether subscriptions are allowed. </param>
        /// <returns> whether the user is subscribed (or can subscribe) </returns>
        /// <exception cref="PTException">PTException</exception>
        public virtual bool IsSubscribed(int lSavedSearchID, int lUserID)
        {
            try
            {
                bool bIsSubscribed = false;
                InternalSession session = this.GetInternalSession();
                PTSnapshotQueryCacheEntry objCache = (PTSnapshotQueryCacheEntry) PTSnapshotQueryCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(lSavedSearchID, session);
                if (null != objCache)
                {
                    if (0 == lUserID)
                    {
                        bIsSubscribed = objCache.m_bAllowsSubscription;
                    }
                    else
                    {
                        int nUsers = objCache.m_iaUsers.Length;
                        for (int i = 0; i < nUsers; i++)
                        {
                            if (lUserID == objCache.m_iaUsers[i])
                            {
                                bIsSubscribed = true;
                                break;
                            }
                        }
                    }
                }
                return bIsSubscribed;
            }
            catch (Exception e)
            {
                string _sFuncDesc = Global.DescribeFuncForError(e, "PTSnapshotQueryManager.IsSubscribed", "lSavedSearchID", lSavedSearchID, "lUserID", lUserID);
                logger.Warn(e, _sFuncDesc );
                throw XPException.GetInstance(_sFuncDesc, e);
            }
        }

        /// <summary>
        /// This method removes a subscription from the subscribed list (only if
        /// necessary) and updates the cache entry.
        /// </summary>
        /// <param name="lSavedSearchID"> the ID of the saved search </param>
        /// <param name="lUserID"> the ID of the user unsubscribing </param>
        /// <exception cref="PTException">PTException</exception>
        public virtual void RemoveSubscription(int lSavedSearchID, int lUserID)
        {
            try
            {
                InternalSession session = this.GetInternalSession();
                PTSnapshotQueryCacheEntry objCache = (PTSnapshotQueryCacheEntry) PTSnapshotQueryCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(lSavedSearchID, session);
                if (null != objCache)
                {
                    bool foundIt = false;
                    int nUsers = objCache.m_iaUsers.Length;
                    int[] newUserList = new int[Math.Max(nUsers - 1, 0)];
                    // first, check to see if user exists, otherwise we don't have to
                    // do any work at all
                    int i = 0;
                    int newIndex = 0;
                    int prevUser;
                    for (; i < nUsers; i++)
                    {
                        prevUser = objCache.m_iaUsers[i];
                        if (lUserID == prevUser)
                        {
                            foundIt = true;
                        }
                        else if (newIndex < newUserList.Length)
                        {
                            newUserList[newIndex++] = prevUser;
                        }
                    }
                    // user's not on list, so just return
                    if (!foundIt)
                    {
                        return;
                    }

                    // [tighten security right away- check for access rights]
                    // (this will bootstrap an exception if the rights are not good)
                    VerifyObjectAccess(3, lSavedSearchID); //this code was from savedsearchmanager.iunsubscribeuser so it has a different name for unsubscribe

                    IPTSession ptSessionObject = session.DangerousImpersonateUserLight(1);
                    IPTSavedSearch queryObj = (IPTSavedSearch) ptSessionObject.GetSavedSearches().Open(lSavedSearchID, false);
                    queryObj.UnSubscribeUser(lUserID);
                    IPTServerContext serverContext = (IPTServerContext) queryObj;
                    try
                    {
                        serverContext.LockObject();
                        ((IPTStorable) serverContext).Store();
                        serverContext.UnlockObject();
                    }
                    catch (Exception e)
                    {
                        throw;
                    }
                    // update the backup array without the user
                    objCache.m_iaUsers = newUserList;
                }
            }
            catch (Exception e)
            {
                string _sFuncDesc = Global.DescribeFuncForError(e, "PTSnapshotQueryManager.RemoveSubscription", "lSavedSearchID", lSavedSearchID, "lUserID", lUserID);
                logger.Warn(e, _sFuncDesc );
                throw XPException.GetInstance(_sFuncDesc, e);
            }
        }
    }
}
