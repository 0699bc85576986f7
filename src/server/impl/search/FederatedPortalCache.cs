/*
 * Caches federated portal entries by object ID, holding up to 15000 objects, through one shared
 * instance. CACHE_INSTANCE stays null until InitSingletons is called. Entries are built by
 * InternalCreateObject. A lookup through FindOrCreateObjectCheckSecurityCheckLastMod first
 * compares the entry with the portal's last-modified time and drops it when it is stale.
 */
using System;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{
    public class FederatedPortalCache : DalriliaObjectCache
    {
        private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(FederatedPortalCache));

        public static FederatedPortalCache CACHE_INSTANCE = null;
        public static void InitSingletons()
        {
            CACHE_INSTANCE = new FederatedPortalCache();
        }

        public const int CACHE_SIZE = 15000;

        private FederatedPortalCache()
            : base(CACHE_SIZE, "Federated Search Object Cache")
        {
        }

        protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
        {
            FederatedPortalCacheEntry entry;
            try
            {
                entry = new FederatedPortalCacheEntry();
                entry.Initialize(iObjectID, internalsession);
            }
            catch (com.dalrilia.server.marshalers.PTException oopsException)
            {
                // This one error code produces a null entry instead of an exception; any other
                // PTException is rethrown unchanged.
                if (-2147024891 == oopsException.GetErrorCode())
                {
                    entry = null;
                }
                else
                {
                    throw oopsException;
                }
            }
            return entry;
        }

        public virtual DalriliaObjectCacheEntry FindOrCreateObjectCheckSecurityCheckLastMod(int iObjectID, InternalSession internalsession)
        {
            // The entry is fetched without a security check only to test whether it is current.
            // Every path out of this method returns through FindOrCreateObjectCheckSecurity.
            FederatedPortalCacheEntry entry = (FederatedPortalCacheEntry)FindOrCreateObjectInsecure(iObjectID, internalsession);
            if (null != entry)
            {
                if (entry.IsUpToDate(internalsession))
                {
                    return FindOrCreateObjectCheckSecurity(iObjectID, internalsession);
                }
            }

            if (null != entry)
            {
                // A stale entry is removed before the final lookup. When no entry was found, there
                // is nothing to remove.
                RemoveObject(iObjectID);
            }
            return FindOrCreateObjectCheckSecurity(iObjectID, internalsession);
        }
    }
}
