/*
 * Keeps a process-wide cache of up to 500 subportal entries and builds each entry on demand from a
 * subportal ID and session. InitSingletons must run before CACHE_INSTANCE is used, because the
 * field starts out null.
 */
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
namespace com.dalrilia.server.impl.community
{
	public class SubPortalInfoCache : DalriliaObjectCache
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(SubPortalInfoCache));
		public const int PT_SUBPORTALINFO_OBJECTSTOCACHE = 500;
		public static SubPortalInfoCache CACHE_INSTANCE = null;
		public static void InitSingletons()
		{
			SubPortalInfoCache.CACHE_INSTANCE = new SubPortalInfoCache();
		}
		public SubPortalInfoCache() : base(500, "SubportalInfo Cache")
		{
		}
		protected override DalriliaObjectCacheEntry InternalCreateObject(int nObjectID, InternalSession internalsession)
		{
			SubPortalInfoCacheEntry subPortalInfoCacheEntry;
			try
			{
				subPortalInfoCacheEntry = new SubPortalInfoCacheEntry();
				subPortalInfoCacheEntry.Initialize(nObjectID, internalsession);
			}
			catch (PTException pTException)
			{
				// Only this one error code from loading becomes a null entry, so the cache returns
				// no object instead of failing; any other PTException is rethrown.
				if (-2147024891 == pTException.GetErrorCode())
				{
					subPortalInfoCacheEntry = null;
				}
				else
				{
					throw pTException;
				}
			}
			return subPortalInfoCacheEntry;
		}
	}
}
