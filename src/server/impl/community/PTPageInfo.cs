/*
 * Exposes one portal page's cached properties and its portlet content to a caller's session. The
 * constructor resolves the page ID, mapping negative legacy IDs through the PtPageIDMap query. It
 * then fetches the page from PageInfoCache.CACHE_INSTANCE, so that a page the caller can't reach
 * fails when the object is built. Each getter repeats that lookup under the lock from
 * GetSynchronizeLock and swaps in the security-checked entry when m_bCheckSecurity is set; any
 * exception is logged and rethrown wrapped in an XPException. QueryPortletContent builds a gadget
 * query from the page's template settings and hands the rows, with container data, to
 * PTMyPortalGadgetContent, while GlobalPageInfo overrides the container getters with values set by
 * SetContainer.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.community
{
    /*******************************************************************
    * PTPageInfo implementation.
	*/
    public class PTPageInfo : PTBase, IPTPageInfo
    {
        // logger
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTPageInfo));

        /// <summary>
        /// Page object ID used as the cache key. A negative constructor argument is replaced by its
        /// mapped ID, or by 0 when the map has no row.
        /// </summary>
        private int m_nPageID = 0;
        /// <summary>
        /// Session that every cache lookup and query runs under; its current user ID is bound into
        /// the gadget queries.
        /// </summary>
        private InternalSession m_ptInternalSession = null;
        /// <summary>
        /// Date the caller knows the page was last modified, or Global.INVALID_DATE when none is
        /// given. PageInfoCache compares it with the cached entry's date and rebuilds entries older
        /// than it.
        /// </summary>
        private XPDateTime m_dtLastModified = null;
        /// <summary>
        /// When true, the getters return the entry from FindPageSecured, which raises an access
        /// error; when false, only the unchecked lookup is used.
        /// </summary>
        private bool m_bCheckSecurity = true;

        /*******************************************************************
         * Constructor.
         *
         * @param nPageID The PageID associated with this PTPageInfo instance.
         * If this value is less than zero, the PageID is assumed to be the old-style
         * PageID which serves as the key into the PtPageIDMap table, which maps old-style
         * PageIDs to new-style PageObjectIDs.  The PageInfo cache indexes on the PageObjectID.
         * If this value is greater than or equal to zero, the PageID is assumed to be
         * the PageObjectID.
         *
         * @param internalSession The InternalSession object associated with this PTPageInfo instance.
         */
        public PTPageInfo(int nPageID, bool bCheckSecurity, InternalSession internalSession, XPDateTime dateLastModified)
        {
            // set check security flag
            m_bCheckSecurity = bCheckSecurity;

            // set session information
            m_ptInternalSession = internalSession;

            // if page ID is negative, then we need to look up the new PageObjectID
            // because we only cache based on page objects
            if (0 > nPageID)
            {
                // Legacy IDs are negative. For example, -12 is looked up in the map table and its
                // NewPageObjectID becomes m_nPageID, while 12 would be kept as is.
                IOKDBCursor cursor;
                IOKDBResultSet resultSet;

                // example of creating a cursor using a constant/pre-defined query (defined in CommPkgSQL)
                cursor = m_ptInternalSession.CreateCursor(CommPkgSQL.GetQuery("COMMUNITYSQL_GET_PAGEID_FROM_PTPAGEIDMAP"));
                // Binds the legacy ID as the query's first parameter; only row 0 of the result is
                // read.
                cursor.SetInt(0, nPageID);
                resultSet = cursor.Open(1);
                // No mapping row leaves the page ID at 0, and the cache lookups below then use 0.
                if (!resultSet.IsEmpty())
                    m_nPageID = resultSet.GetRow(0).GetInt("NewPageObjectID");
                else
                    m_nPageID = 0;
            }
            else
                m_nPageID = nPageID;

            // A null date is replaced by Global.INVALID_DATE before it reaches the staleness
            // checks in PageInfoCache.
            if (null == dateLastModified)
                m_dtLastModified = Global.INVALID_DATE;
            else
                m_dtLastModified = dateLastModified;

            // The entry is fetched only to check that the page exists and is reachable. It isn't
            // stored, and each getter looks it up again.
            PageInfoCacheEntry pageInfoCacheEntry;

            // On the secured path, FindPageSecured can raise the access error itself. The
            // unchecked path returns null instead, which the check below reports with the same
            // error code.
            if (m_bCheckSecurity)
                pageInfoCacheEntry = GetSecuredPageInfoCacheObj();
            else
                pageInfoCacheEntry = GetPageInfoCacheObj();

            if (null == pageInfoCacheEntry)
                ThrowException("Error in retrieving cached Page Info: user doesn't have sufficient access to the page.", -2147024891);
        }

		//      return this PTPageInfo instance's PageObject's name

        public virtual new string GetName()
        {
            string       strPrepareFunc;
            try
            {
                // All getters share the lock from GetSynchronizeLock. C# locks are reentrant, so
                // methods such as QueryPortletContent can call these getters while already holding
                // it.
                lock (GetSynchronizeLock())
                {
                    // The unchecked lookup first decides whether the page exists at all; a null
                    // entry yields null here rather than an error.
                    PageInfoCacheEntry  pageInfoEntry = null;

                    // grab page info
                    pageInfoEntry = (PageInfoCacheEntry)PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nPageID, m_ptInternalSession);

                    // given the object ID, figure out if user
                    // has required right on the object directly
                    if (null != pageInfoEntry)
                    {
                        // With security on, the entry is replaced by FindPageSecured's result.
                        // That call also rebuilds the cache entry when m_dtLastModified is after
                        // the cached date, so the name comes from the refreshed copy.
                        if (m_bCheckSecurity)
                            pageInfoEntry = GetSecuredPageInfoCacheObj();

                        // return the page name
                        return pageInfoEntry.GetName(m_ptInternalSession);
                    }
                    
                    // else; return null
                    return null;
                }
            }
            catch (Exception oCode)
            {
                // Every method in this class handles failure the same way: it describes the
                // function and exception, logs a warning and rethrows the exception wrapped by
                // XPException.GetInstance, so callers receive the wrapped exception rather than
                // the original.
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetName");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }

        //  return this PTPageInfo instance's PageObject's ID

        public virtual new int GetObjectID()
        {
            string strPrepareFunc;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Returns the resolved ID, not the constructor argument: a negative legacy ID
                    // comes back as its mapped object ID, or as 0.
                    return m_nPageID;
                }
            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetObjectID");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc,oCode);
            }
        }

        //  return the user's level of access for this PTPageInfo instance's PageObject

        public virtual int GetAccessLevel()
        {
            string strPrepareFunc;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Unlike the other getters, this ignores m_bCheckSecurity and asks the
                    // unchecked entry for the level of the session's user; a missing page gives 0.
                    DalriliaObjectCacheEntry pageObject;

                    // grab cache entry for this page
                    pageObject = PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nPageID, m_ptInternalSession);

                    // if no such object: return no access
                    if (null != pageObject)
                        return pageObject.GetAccessLevel(m_ptInternalSession.GetSession());
                    else
                        return 0;
                }
            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetAccessLevel");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }

        //  return this PTPageInfo instance's PageObject's page type

        public virtual int GetPageType()
        {
            string strPrepareFunc;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Returns -1 when the lookup finds no entry. Otherwise the value comes from
                    // the entry, which is the secured one if m_bCheckSecurity is set.
                    PageInfoCacheEntry  pageInfoEntry = null;

                    // grab page info
                    pageInfoEntry = (PageInfoCacheEntry)PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nPageID, m_ptInternalSession);

                    // given the object ID, figure out if user
                    // has required right on the object directly
                    if (null != pageInfoEntry)
                    {
                        if (m_bCheckSecurity)
                            pageInfoEntry = GetSecuredPageInfoCacheObj();

                        return pageInfoEntry.GetPageType(m_ptInternalSession);
                    }
                    else
                        return -1;
                }
            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetPageType");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }
        
        //  this PTPageInfo instance's PageObject's page template ID

        public virtual int GetPageTemplateID()
        {
            string strPrepareFunc;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Same lookup pattern as GetName, with -1 as the missing-page result.
                    // QueryPortletContentHelper treats a template ID of 0 as no template.
                    PageInfoCacheEntry  pageInfoEntry = null;

                    // grab page info
                    pageInfoEntry = (PageInfoCacheEntry)PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nPageID, m_ptInternalSession);

                    // given the object ID, figure out if user
                    // has required right on the object directly
                    if (null != pageInfoEntry)
                    {
                        if (m_bCheckSecurity)
                            pageInfoEntry = GetSecuredPageInfoCacheObj();

                        return pageInfoEntry.GetPageTemplateID(m_ptInternalSession);
                    }
                    
                    // else; return -1
                    return -1;
                }
            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetPageTemplateID");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }

        //  whether this PTPageInfo instance's PageObject inherits from its template

        public virtual bool GetInheritPageTemplate()
        {
            string strPrepareFunc;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // A missing page reads as false, so QueryPortletContentHelper then queries the
                    // page's own gadgets only.
                    PageInfoCacheEntry  pageInfoEntry = null;

                    // grab page info
                    pageInfoEntry = (PageInfoCacheEntry)PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nPageID, m_ptInternalSession);

                    // given the object ID, figure out if user
                    // has required right on the object directly
                    if (null != pageInfoEntry)
                    {
                        if (m_bCheckSecurity)
                            pageInfoEntry = GetSecuredPageInfoCacheObj();

                        return pageInfoEntry.GetInheritPageTemplate(m_ptInternalSession);
                    }
                    
                    // else return false
                    return false;
                }
            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetInheritPageTemplate");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }

        //  this PTPageInfo instance's PageObject's container class ID

        public virtual int GetContainerClassID()
        {
            string strPrepareFunc;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // GlobalPageInfo overrides this method and GetContainerObjectID, so for the
                    // global page these cache lookups are bypassed.
                    PageInfoCacheEntry  pageInfoEntry = null;

                    // grab page info
                    pageInfoEntry = (PageInfoCacheEntry)PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nPageID, m_ptInternalSession);

                    // given the object ID, figure out if user
                    // has required right on the object directly
                    if (null != pageInfoEntry)
                    {
                        if (m_bCheckSecurity)
                            pageInfoEntry = GetSecuredPageInfoCacheObj();

                        return pageInfoEntry.GetContainerClassID(m_ptInternalSession);
                    }
                    
                    // else return -1
                    return -1;
                }
            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetContainerClassID");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }
        
        //  this PTPageInfo instance's PageObject's container object ID

        public virtual int GetContainerObjectID()
        {
            string strPrepareFunc;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Same pattern, with -1 for a missing page; both content queries pass this
                    // value to PTMyPortalGadgetContent.Init.
                    PageInfoCacheEntry  pageInfoEntry = null;

                    // grab page info
                    pageInfoEntry = (PageInfoCacheEntry)PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nPageID, m_ptInternalSession);

                    // given the object ID, figure out if user
                    // has required right on the object directly
                    if (null != pageInfoEntry)
                    {
                        if (m_bCheckSecurity)
                            pageInfoEntry = GetSecuredPageInfoCacheObj();

                        return pageInfoEntry.GetContainerObjectID(m_ptInternalSession);
                    }
                    
                    // else return -1
                    return -1;
                }
            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetContainerObjectID");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }

        //  whether this PTPageInfo instance's PageObject is the first page in the container

        public virtual bool GetIsFirstPageInContainer()
        {
            string strPrepareFunc;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // False for a missing page. Only QueryPortletContent uses this value;
                    // QuerySpecificPortletContent passes a literal false instead.
                    PageInfoCacheEntry  pageInfoEntry = null;

                    // grab page info
                    pageInfoEntry = (PageInfoCacheEntry)PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nPageID, m_ptInternalSession);

                    // given the object ID, figure out if user
                    // has required right on the object directly
                    if (null != pageInfoEntry)
                    {
                        if (m_bCheckSecurity)
                            pageInfoEntry = GetSecuredPageInfoCacheObj();

                        return pageInfoEntry.GetIsFirstPageInContainer(m_ptInternalSession);
                    }
                    
                    // else return false
                    return false;
                }
            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.GetContainerObjectID");
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }

        /// <summary>
        /// Builds the gadget content for this page. It selects the page's portlet rows with
        /// QueryPortletContentHelper, then gives them, the container data and the caller's state
        /// object, UI ID and mode to a new PTMyPortalGadgetContent.
        /// </summary>
        public virtual IPTMyPortalGadgetContent QueryPortletContent(Object objAppDataStateObject,
                                                                    string strUserInterfaceID,
                                                                    int    nMode,
                                                                    bool bReturnAllPortlets)
        {
            string strPrepareFunc;
            long lPerfCount;

            try
            {
                // Timing starts outside the inner try, so the finally below ends it on both
                // success and failure; the outer catch then logs and wraps the failure.
                lPerfCount = logger.PerformanceBegin();
                try
                {
                    lock (GetSynchronizeLock())
                    {
                        IPTQueryResult  qrGadgets;
                        PTMyPortalGadgetContent myPortalGadgetContent;
                        
                        // For the ID that GlobalPageInfo passes to its base (51), no query runs
                        // and Init receives a null result.
                        qrGadgets = null;
                        // Global page Info, only called from community.aspx.  We needs 
                        // to query all the content on the page regardless of the search criteria
                        if (51 != this.GetObjectID())
                        {
                            // Setting bReturnAllPortlets, or passing an empty UI ID, drops the
                            // user-interface filter from the query.
                            qrGadgets = QueryPortletContentHelper(strUserInterfaceID, bReturnAllPortlets);
                        }

                        myPortalGadgetContent = new PTMyPortalGadgetContent();
                        // The container getters are virtual, so for GlobalPageInfo the values set
                        // through SetContainer are used instead of the cached page's values.
                        myPortalGadgetContent.Init(m_ptInternalSession, m_nPageID, GetContainerClassID(), GetContainerObjectID(), GetIsFirstPageInContainer(), qrGadgets, objAppDataStateObject, strUserInterfaceID, nMode);

                        return myPortalGadgetContent;

                    }
                }
                finally
                {
                    logger.PerformanceEnd("QueryPortletContentPerf", lPerfCount);
                }
            }
            catch (Exception oCode)
            {
                // The error description includes every argument, so the logged warning shows the
                // exact call that failed.
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.QueryPortletContent", "objAppDataStateObject", objAppDataStateObject, "strUserInterfaceID", strUserInterfaceID, "nMode", nMode, "bReturnAllPortlets", bReturnAllPortlets);
                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }

        /// <summary>
        /// Like QueryPortletContent, except that the rows come from the session's gadget query
        /// restricted to nPortletIds rather than from the page tables. No performance timing is
        /// recorded.
        /// </summary>
        public virtual IPTMyPortalGadgetContent QuerySpecificPortletContent(int[] nPortletIds, Object objAppDataStateObject, string strUserInterfaceID, int nMode)
        {
            string strPrepareFunc;
            IPTQueryResult qrGadgetsFromCache;
            object[][] paramsMatrix;
            int count;
            PTMyPortalGadgetContent myPortalGadgetContent;

            try
            {
                lock (GetSynchronizeLock())
                {
                    qrGadgetsFromCache = null;

                    // Global page Info, only called from community.aspx.  We needs 
                    // to query all the content on the page regardless of the search criteria
                    if (51 != this.GetObjectID())
                    {
                        // The query takes a matrix of three one-element rows; the third row
                        // carries the whole ID array as a single value.
                        paramsMatrix = new object[3][];
                        for (count = 0; count < 3; count++)
                        {
                            paramsMatrix[count] = new object[1];
                        }

                        // prepare
                        paramsMatrix[0][0] = 1;
                        paramsMatrix[1][0] = 13;
                        paramsMatrix[2][0] = nPortletIds;
                        // The page ID isn't passed to this query, so the rows depend only on the
                        // given IDs and the session.
                        qrGadgetsFromCache = m_ptInternalSession.GetSession().GetGadgets().Query(-1, -1, 1, 0, -1, paramsMatrix);
                    }

                    myPortalGadgetContent = new PTMyPortalGadgetContent();
                    
                    // Unlike the call in QueryPortletContent, this one passes a tenth argument,
                    // set to false, and fixes the first-page flag to false.
                    myPortalGadgetContent.Init(m_ptInternalSession, m_nPageID, GetContainerClassID(), GetContainerObjectID(), false /*bFirstPageInContainer*/, qrGadgetsFromCache, objAppDataStateObject, strUserInterfaceID, nMode, false /*bCSSInjection*/);
                    return myPortalGadgetContent;
                  }

            }
            catch (Exception oCode)
            {
                strPrepareFunc = Global.DescribeFuncForError(oCode, "PTPageInfo.QuerySpecificPortletContent", "nPortletIds", nPortletIds, "objAppDataStateObject", objAppDataStateObject,
                    "strUserInterfaceID", strUserInterfaceID, "nMode", nMode);

                logger.Warn(oCode, strPrepareFunc);
                throw XPException.GetInstance(strPrepareFunc, oCode);
            }
        }


        /// <summary>
        /// Returns the security-checked entry from FindPageSecured, which raises an access error
        /// for a null entry and refreshes an entry older than m_dtLastModified. A null result is
        /// only logged at debug level and then returned.
        /// </summary>
        private PageInfoCacheEntry GetSecuredPageInfoCacheObj()
        {
            DalriliaObjectCacheEntry pageInfoCacheEntry;

            // grab page info
            pageInfoCacheEntry = PageInfoCache.CACHE_INSTANCE.FindPageSecured(m_nPageID, m_ptInternalSession, m_dtLastModified);
            if (null == pageInfoCacheEntry)
            {
                PTPageInfo.logger.Debug("PageInfoCacheEntry.FindPageSecured : Cache miss! could not find Page " + m_nPageID + ".");
            }

            return (PageInfoCacheEntry)pageInfoCacheEntry;
        }

        /// <summary>
        /// Unchecked counterpart, used when m_bCheckSecurity is false. FindPage raises no access
        /// error itself and may return null, which the constructor reports as no access.
        /// </summary>
        private PageInfoCacheEntry GetPageInfoCacheObj()
        {
            DalriliaObjectCacheEntry pageInfoCacheEntry;

            // grab page info
            pageInfoCacheEntry = PageInfoCache.CACHE_INSTANCE.FindPage(m_nPageID, m_ptInternalSession, m_dtLastModified);
            if (null == pageInfoCacheEntry)
            {
                PTPageInfo.logger.Debug("PageInfoCacheEntry.FindPageSecured : Cache miss! could not find Page " + m_nPageID + ".");
            }

            return (PageInfoCacheEntry)pageInfoCacheEntry;
        }

        /// <summary>
        /// Chooses one of four queries from two conditions, a user-interface filter and template
        /// inheritance, then binds their parameters in order using the running index nCount.
        /// strUserInterfaceID must not be null, because Equals is called on it.
        /// </summary>
        private IPTQueryResult QueryPortletContentHelper(string strUserInterfaceID, bool bReturnAllGadgets)
        {
            // Both values come through the locking getters, so with security on they also go
            // through the secured lookup.
            int iPageTemplateID = GetPageTemplateID();
            bool bInheritPageTemplate = GetInheritPageTemplate();

            string strQuery;
            IOKDBCursor dbCursor;
            int nCount = 0;

            XPStringBuilder xpConcatString = new XPStringBuilder();

            if (bReturnAllGadgets || strUserInterfaceID.Equals(""))
            {
                // Template gadgets are included only when the page inherits and has a nonzero
                // template ID; inheritance with template ID 0 queries the page alone.
                if (bInheritPageTemplate && 0 != iPageTemplateID)
                {
                    strQuery = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS");
                }
                else
                {
                    strQuery = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGET_IDS");
                }
            }
            else
            {
                if (bInheritPageTemplate && 0 != iPageTemplateID)
                {
                    strQuery = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS_OF_USER_INTERFACE");
                }
                else
                {
                    strQuery = CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGET_IDS_OF_USER_INTERFACE");
                }

                // Prepare the LIKE string param
                XPStringBuilder xpStrBldr = new XPStringBuilder();
                // The ID is prepared for a LIKE comparison and wrapped as %<id>%. For example, a
                // UI ID abc that needs no escaping matches any stored value containing <abc>, but
                // not one containing only <abcd>.
                Global.PrepareLIKEStringParam(strUserInterfaceID, false, xpStrBldr);

                xpConcatString.Append("%");
                xpConcatString.Append("<");
                xpConcatString.Append(xpStrBldr.ToString());
                xpConcatString.Append(">");
                xpConcatString.Append("%");
            }


            // Parameters are bound positionally in the order the chosen query expects: page ID,
            // current user ID, and then the pattern when filtering.
            dbCursor = m_ptInternalSession.CreateCursor(strQuery);

            dbCursor.SetInt(nCount++, GetObjectID());
            dbCursor.SetInt(nCount++, m_ptInternalSession.GetSessionInfo().GetCurrentUserID());
            if (!bReturnAllGadgets && !strUserInterfaceID.Equals(""))
            {
                dbCursor.SetString(nCount++, xpConcatString.ToString());
            }

            // The template part repeats the same group, so the widest case binds six values (page,
            // user, pattern, page, user, pattern) and the plainest binds two. The page ID, not the
            // template ID, is bound both times.
            if (bInheritPageTemplate && 0 != iPageTemplateID)
            {
                dbCursor.SetInt(nCount++, GetObjectID());
                dbCursor.SetInt(nCount++, m_ptInternalSession.GetSessionInfo().GetCurrentUserID());
                if (!bReturnAllGadgets && !strUserInterfaceID.Equals(""))
                {
                    dbCursor.SetString(nCount++, xpConcatString.ToString());
                }
            }

            IOKDBResultSet dbResultSet;
            object[][] vtResultArray;
            int[] nActualProps;

            // A limit of -1 is passed so that every matching gadget row is read.
            dbResultSet = dbCursor.Open(-1/* nMaxRows*/);
            vtResultArray = Global.InvertToPortalResultSet(dbResultSet);
            // These ten flags are passed unchanged to PTQueryResult below, together with 67108864,
            // which is also their second entry.
            nActualProps = new int[10];

            nActualProps[0] = 1;
            nActualProps[1] = 67108864;
            nActualProps[2] = 16777216;
            nActualProps[3] = 128;
            nActualProps[4] = 16;
            nActualProps[5] = 8;
            nActualProps[6] = 524288;
            nActualProps[7] = 4194304;
            nActualProps[8] = 8388608;
            nActualProps[9] = 1073741824;
            // NOW, need to localize NAME_COLUMN and DESCRIPTION_COLUMN to the user

            // re-localize columns
            PTLocalizedStrings.LocalizeColumnInArray(vtResultArray, 43, 0, 5, 4, m_ptInternalSession);

            // filter off columns in matrix
            return new PTQueryResult(nActualProps, 67108864, vtResultArray, true);
        }

    }

    /*******************************************************************
     * GlobalPageInfo implementation.
	*/
    public class GlobalPageInfo : PTPageInfo
    {
        /// <summary>
        /// Container values for the global page start at 0 and stay there until SetContainer is
        /// called; the overrides below never read them from the cache.
        /// </summary>
        int m_nContainerClassID = 0;
        int m_nContainerObjectID = 0;

        /// <summary>
        /// Uses the fixed ID 51 with security checks off and no modification date, so the base
        /// constructor uses the unchecked lookup and Global.INVALID_DATE. QueryPortletContent skips
        /// the gadget query for this ID.
        /// </summary>
        public GlobalPageInfo(InternalSession internalSession):base(51, false, internalSession, null)
        {
        }

        public override int GetContainerClassID()
        {
            return m_nContainerClassID;
        }
        
        public override int GetContainerObjectID()
        {
            return m_nContainerObjectID;
        }

        /// <summary>
        /// Call this before QueryPortletContent or QuerySpecificPortletContent so the content
        /// carries a container other than 0 and 0.
        /// </summary>
        public virtual void SetContainer(int nContainerClassID, int nContainerObjectID)
        {
            m_nContainerClassID = nContainerClassID;
            m_nContainerObjectID = nContainerObjectID;
         }
    }
}
