/*
 * Caches page entries keyed by page object ID, holding up to PT_PAGEINFO_OBJECTSTOCACHE of them,
 * through the single instance that InitSingletons creates. On a miss, InternalCreateObject builds
 * the entry. FindPageSecured and FindPage add a freshness check that discards an entry whose
 * last-modified date is earlier than the caller's and loads it again. UpdateLastModified writes a
 * new date to the database and evicts the entry; callers can pass the date it returns back to the
 * find methods to skip past older copies.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.community
{
    public class MandatoryGadgetsObject : GadgetLite{

        public int nIsLocalized;
        public int nMandatoryGadgetOrder;
        public int nGroupID;

    }

    /********************************************************************
     * The PageInfoCache class.
	*/
    public class PageInfoCache : DalriliaObjectCache
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTPageInfo));

        //
        // Static constants
        //
        public const int PT_PAGEINFO_OBJECTSTOCACHE = 5000; // max # of objects to cache

        //
        // Static members
        //
        public static PageInfoCache CACHE_INSTANCE = null;

        /*******************************************************************
         * Initializes the singleton instances of static classes. This should be called 
		 * from within the IngraServer::InitPtSetupIngraRuntime method.
		*/
        public static void InitSingletons()
        {
            // Replaces any existing instance, so entries cached in a previous instance are dropped
            // with it. CACHE_INSTANCE stays null until this runs.
            CACHE_INSTANCE = new PageInfoCache();
        }
        
        /**********************************************************
        * method:   PageInfoCache() Constructor
        */
        public PageInfoCache() : base(PT_PAGEINFO_OBJECTSTOCACHE, "PageInfo Cache", (long)(GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds * 1000))
        {
        }

        /**********************************************************
        * method:   InternalCreateObject
        * @param    nObjectID ID of object to create
        * @param    internalsession internal session
        * @return   the new cache entry
        */
        protected override DalriliaObjectCacheEntry InternalCreateObject(int nObjectID, InternalSession internalsession)
        {
            // Any exception from Initialize propagates to the caller of the cache lookup; no error
            // code is turned into a null entry here.
            PageInfoCacheEntry entry;
            
            entry = new PageInfoCacheEntry();
            entry.Initialize(nObjectID, internalsession);

            return entry;
        }

        /*******************************************************************
         * Updates the last modified time for this page and removes it from the
         * cache so that the new version will be retrieved from the database.
         * @param nPageID the page to update
         * @param ptIS the portal session context needed to do this work
         * @param dbTransContext the database transction object
		*/
        public virtual XPDateTime UpdateLastModified(int nPageID, InternalSession ptIS, IOKDBTransaction dbTransContext)
        {
            // Runs under the cache's lock, so the row update and the eviction happen together with
            // respect to other calls that take the same lock.
            lock (GetSynchronizeLock())
            {
                if (null == ptIS)
                    ThrowException("Invalid Session.", -2147024809);

                IOKDBCommand pageCommand = ptIS.CreateCommand(CommPkgSQL.GetQuery("PAGESQL_UPDATE_LAST_MODIFIED"));

                // The new date is both set into the command and returned, so the caller holds the
                // exact value written to the row.
                XPDateTime xpLastModified = new XPDateTime();
                pageCommand.SetDate(0, xpLastModified);
                pageCommand.SetInt(1, nPageID);

                int nNumRows = 0;

                // update the row
                nNumRows = pageCommand.Execute(dbTransContext);

                // Exactly one row must change. Zero rows (no such page) or more than one raises an
                // error before the entry is evicted.
                if (nNumRows != 1)
                    ThrowException("Could not update the last modified date for this page.", -2147467259);

                // remove it from the cache
                RemoveObject(nPageID);

                // Passing this value as dtLastModified to FindPage or FindPageSecured makes any
                // older cached copy be reloaded.
                return xpLastModified;
            }
        }

        /// <summary>
        /// Returns the entry only if the user passes the security check. An entry is kept when
        /// dtLastModified is null or not after the entry's date. For example, a caller date of
        /// 10:05 against an entry stamped 10:00 evicts and reloads it, while equal dates keep it.
        /// </summary>
        public virtual PageInfoCacheEntry FindPageSecured(int nObjectID, InternalSession internalsession, XPDateTime dtLastModified)
        {
            DalriliaObjectCacheEntry pageInfoCacheEntry = FindOrCreateObjectCheckSecurity(nObjectID, internalsession);

            // check for cache miss & null
            if (null != pageInfoCacheEntry)
            {
                XPDateTime entryLastModified = ((PageInfoCacheEntry)pageInfoCacheEntry).GetPageLastModified();

                if (null == dtLastModified || !dtLastModified.After(entryLastModified))
                {
                    PageInfoCache.logger.Debug("PageInfoCache.FindPageSecured : Cache hit! Found Page " + nObjectID + " in the cache.");
                    return (PageInfoCacheEntry)pageInfoCacheEntry;
                }
                else
                {
                    PageInfoCache.logger.Debug("PageInfoCache.FindPageSecured : Page " + nObjectID + " in cache has been updated, refreshing cache entry.");
                    RemoveObject(nObjectID);
                }
            }
            else
            {
                // A null entry is treated as lack of access and raises that error instead of
                // returning null.
                PageInfoCache.logger.Debug("PageInfoCache.FindPageSecured : User " + internalsession.GetSessionInfo().GetCurrentUserID() + " does not have sufficient access to Page " + nObjectID + ".");
                ThrowException("Error in retrieving Page cache: User doesn't have sufficient access to the Page.", -2147024891);
            }

            // Reached after a stale entry is evicted, so this lookup rebuilds the entry through
            // InternalCreateObject and applies the security check again.
            pageInfoCacheEntry = FindOrCreateObjectCheckSecurity(nObjectID, internalsession);
            return (PageInfoCacheEntry)pageInfoCacheEntry;
        }


        /// <summary>
        /// Applies the same freshness rule as FindPageSecured, but without the security check or
        /// the access error. A null first lookup falls through to a second lookup, whose result,
        /// possibly null, is returned.
        /// </summary>
        public virtual PageInfoCacheEntry FindPage(int nObjectID, InternalSession internalsession, XPDateTime dtLastModified)
        {

            DalriliaObjectCacheEntry pageInfoCacheEntry = FindOrCreateObjectInsecure(nObjectID, internalsession);

            // check for cache miss & null
            if (null != pageInfoCacheEntry)
            {
                XPDateTime entryLastModified = ((PageInfoCacheEntry)pageInfoCacheEntry).GetPageLastModified();

                if (null == dtLastModified || !dtLastModified.After(entryLastModified))
                {
                    PageInfoCache.logger.Debug("PageInfoCache.FindPage : Cache hit! Found Page " + nObjectID + " in the cache.");
                    return (PageInfoCacheEntry)pageInfoCacheEntry;
                }
                else
                {
                    PageInfoCache.logger.Debug("PageInfoCache.FindPage : Page " + nObjectID + " in cache has been updated, refreshing cache entry.");
                    RemoveObject(nObjectID);
                }
            }

            pageInfoCacheEntry = FindOrCreateObjectInsecure(nObjectID, internalsession);

            return (PageInfoCacheEntry)pageInfoCacheEntry;
        }


    }
}
