using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.directory
{
	/// <summary>
	/// Caches folders, their subfolders and their classification filters
	/// in a synchronized hashtable.
	/// </summary>
	public class PTTaxIncrementalFolderCache : PTBase
	{
        /// <summary>
        /// Per-folder cache filled on first access; each entry holds the opened folder, its
        /// subfolder query and its classification filter query.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTTaxIncrementalFolderCache));
        private const int DEFAULT_CACHE_SIZE = 500;

        //Internal CacheEntry class that collectively describes an actual folder out of the folder cache.
        public class PTTaxIncrementalFolderCacheEntry
        {
            public IPTFolder      m_Folder;

            public IPTQueryResult m_SubFolders;

            public IPTQueryResult m_Filters;

            public PTTaxIncrementalFolderCacheEntry(IPTFolder _ptFolder, IPTQueryResult _ptSubFolders, IPTQueryResult _ptFilters)
            {
                m_Folder        = _ptFolder;
                m_SubFolders    = _ptSubFolders;
                m_Filters       = _ptFilters;
            }
        }

        internal XPSynchronizedHashtable m_FolderCache = null;

        private IPTCatalog m_ptCatalog = null;

		public PTTaxIncrementalFolderCache(IPTSession ptSession)
		{
            m_ptCatalog             = ptSession.GetCatalog();

            // The synchronized wrapper keeps single gets and puts thread safe. A lookup followed
            // by an add is not atomic, though, so two threads may both open the same folder and
            // the last put wins.
            XPHashtable Folders     = new XPHashtable(DEFAULT_CACHE_SIZE);
            m_FolderCache           = XPHashtable.GetSynchronized(Folders);
		}

        /// <summary>
        /// On a miss, all three Find methods fill the complete entry, so one miss serves later
        /// folder, subfolder and filter lookups alike.
        /// </summary>
        public virtual IPTFolder FindOrCreateFolder(int nFolderID)
        {
            //First see if it is in the folder cache.
            Object oEntry = m_FolderCache.GetElement(nFolderID);

            if(null != oEntry)
            {
                return ((PTTaxIncrementalFolderCacheEntry)oEntry).m_Folder;
            }
            else
            {
                //Not in the cache, lets go get it and add it to the cache
                PTTaxIncrementalFolderCacheEntry spCacheEntry =  AddFolderToCache(nFolderID);

                return spCacheEntry.m_Folder;
            }
        } // IPTFolder FindOrCreateFolder

        public virtual IPTQueryResult FindOrCreateSubFolders(int nFolderID)
        {
            //First see if it is in the folder cache.
            Object oEntry = m_FolderCache.GetElement(nFolderID);

            if(null != oEntry)
            {
                return ((PTTaxIncrementalFolderCacheEntry)oEntry).m_SubFolders;
            }
            else
            {
                //Not in the cache, lets go get it and add it to the cache
                PTTaxIncrementalFolderCacheEntry spCacheEntry =  AddFolderToCache(nFolderID);

                return spCacheEntry.m_SubFolders;
            }
        } // IPTFolder FindOrCreateSubFolders

        public virtual IPTQueryResult FindOrCreateFolderFilters(int nFolderID)
        {
            //First see if it is in the folder cache.
            Object oEntry = m_FolderCache.GetElement(nFolderID);
            
            if(null != oEntry)
            {
                return ((PTTaxIncrementalFolderCacheEntry)oEntry).m_Filters;
            }
            else
            {
                //Not in the cache, lets go get it and add it to the cache
                PTTaxIncrementalFolderCacheEntry spCacheEntry =  AddFolderToCache(nFolderID);

                return spCacheEntry.m_Filters;
            }
        } // IPTFolder FindOrCreateFolderFilters

        /// <summary>
        /// Opens the folder and runs both queries before caching; if any step throws, nothing is
        /// cached and the next lookup tries again.
        /// </summary>
        private PTTaxIncrementalFolderCacheEntry AddFolderToCache(int nFolderID)
        {
            IPTFolder       ptFolder    = m_ptCatalog.OpenFolder(nFolderID, false);
            IPTQueryResult  ptSubFolders = ptFolder.SimpleQuerySubfolders(1, null);
            IPTQueryResult  ptFilters    = ptFolder.QueryClassificationFilters();

            PTTaxIncrementalFolderCacheEntry ofp = new PTTaxIncrementalFolderCacheEntry(ptFolder, ptSubFolders, ptFilters);

            //Add it to the list.
            m_FolderCache.PutElement(nFolderID, ofp);

            return ofp;
        } // PTTaxIncrementalFolderCacheEntry AddFolderToCache

    } // PTTaxIncrementalFolderCache
}
