/*
 * Keeps one process-wide cache of property entries, sized 500, whose misses are filled by building
 * a PTPropertyCacheEntry from the stored property. InitSingletons must run before CACHE_INSTANCE
 * is used, since the field stays null until then and PTPropertyManager evicts through it on store
 * and delete.
 */
using com.dalrilia.openfoundation;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
namespace com.dalrilia.server.impl.properties
{
    /*
    * ************************************************************
    *
    * PTPropertyCache.cs
    *
    * The Property Cache object.
    *
    * ************************************************************
    */

    
    using com.dalrilia.openlog;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openfoundation;
    using com.dalrilia.server.marshalers;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.admin;
    
    public class PTPropertyCache : DalriliaObjectCache
    {
        public static void InitSingletons()
        {
            PTPropertyCache.CACHE_INSTANCE = new PTPropertyCache(500);
        }
        
        /// <summary>
        /// Hides the base class's field of the same name, so code naming
        /// PTPropertyCache.CACHE_INSTANCE gets this typed instance.
        /// </summary>
        public new static PTPropertyCache CACHE_INSTANCE = null;
        static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Property, typeof(PTPropertyCache));

        private PTPropertyCache(int iCacheSize) : base(iCacheSize, "Property Cache")
        {

        }

        protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
        {
            PTPropertyCacheEntry entry;
            try
            {
                entry = new PTPropertyCacheEntry();
                entry.Initialize(iObjectID, internalsession);
            }
            catch (PTException pe)
            {
                // Only this one error code yields a null entry instead of an exception; any other
                // PTException goes back to the caller.
                if (-2147024891 == pe.GetErrorCode())
                {
                    entry = null;
                }
                else
                {
                    throw pe;
                }
            }

            return entry;
        }
    }
}
