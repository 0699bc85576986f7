/*
 * Keeps sitemap folder entries in one shared cache sized at 1000 objects and created by
 * InitSingletons. On a miss, InternalCreateObject builds a fully initialized
 * SiteMapFolderInfoCacheEntry for the requested ID.
 */
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;
namespace com.dalrilia.server.impl.community
{
	public class SiteMapFolderInfoCache : DalriliaObjectCache
	{

        /// <summary>
        /// Special instance of the OpenLogger so that messages are traceable to their class
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger( PortalLogComponents.Community, typeof(SiteMapFolderInfoCache) );
		
		public const int PT_SITEMAPFOLDERINFO_OBJECTSTOCACHE = 1000;
		/// <summary>
		/// Null until InitSingletons runs, so every use of CACHE_INSTANCE depends on that call
		/// coming first.
		/// </summary>
		public static SiteMapFolderInfoCache CACHE_INSTANCE = null;

		public static void InitSingletons()
		{
			CACHE_INSTANCE = new SiteMapFolderInfoCache();
		}

        /// <summary>
        /// The end-user timeout in seconds is multiplied by 1000 before it reaches the base. For
        /// example, 300 becomes 300000.
        /// </summary>
        public SiteMapFolderInfoCache() : 
            base(PT_SITEMAPFOLDERINFO_OBJECTSTOCACHE, 
			"SiteMapFolderInfo Cache", GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds * 1000){}
		protected override DalriliaObjectCacheEntry InternalCreateObject(int nObjectID,InternalSession internalsession)
		{
			SiteMapFolderInfoCacheEntry cacheEntry = new SiteMapFolderInfoCacheEntry();
			cacheEntry.Initialize(nObjectID, internalsession);
			return (cacheEntry);
		}
    }
}
