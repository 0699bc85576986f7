/*
 * Creates card cache entries on demand for one shared cache holding up to 5000 entries.
 * InitSingletons must run before CACHE_INSTANCE is read, since that field starts as null.
 */
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.directory
{

	public class PTCardCache : DalriliaObjectCache
	{
		public static void InitSingletons()
		{
			CACHE_INSTANCE = new PTCardCache(5000);
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCardCache));

		public static PTCardCache CACHE_INSTANCE = null;

		private PTCardCache(int iCacheSize) : base(iCacheSize, "Card Cache")
		{
		}

		protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
		{
			PTCardCacheEntry ptcardcacheentry;
			try
			{
				ptcardcacheentry = new PTCardCacheEntry();
				ptcardcacheentry.Initialize(iObjectID, internalsession);
			}
			catch (PTException ptexception)
			{
				// A PTException carrying this one error code produces a null entry instead of an
				// exception; any other error code is rethrown.
				if (-2147024891 == ptexception.GetErrorCode())
				{
					ptcardcacheentry = null;
				}
				else
				{
					throw ptexception;
				}
			}
			return ptcardcacheentry;
		}
	}
}
