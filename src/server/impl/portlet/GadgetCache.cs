using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.portlet
{
    /// <summary>
    /// Singleton cache of portlet entries keyed by portlet object ID, holding up to CACHE_SIZE
    /// entries; use CACHE_INSTANCE, which stays null until InitSingletons runs.
    /// </summary>
    public class GadgetCache : DalriliaObjectCache
    {
        //
        // Constants
        //

        public const int CACHE_SIZE = 15000;

        //
        // Static Fields
        //

        // Logging support
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(GadgetCache));

        // the static singleton instance of this cache
        public static GadgetCache CACHE_INSTANCE = null;

        //
        // Static Methods
        //

        public static void InitSingletons()
        {
            // Each call replaces the instance, dropping every entry held by the previous cache.
            CACHE_INSTANCE = new GadgetCache();
        }

        //
        // Constructors
        //

        private GadgetCache() : base(CACHE_SIZE, "Portlet Object Cache")
        {
        }

        //
        // Instance Methods
        //

        protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
        {
            GadgetCacheEntry gadgetcacheentry;

            try
            {
                gadgetcacheentry = new GadgetCacheEntry();
                gadgetcacheentry.Initialize(iObjectID, internalsession);
            }
            catch (PTException xcp)
            {
                // Only this error code is turned into a null entry; any other failure during
                // Initialize propagates to the caller.
                if (-2147024891 == xcp.GetErrorCode())
                {
                    // "access denied"
                    gadgetcacheentry = null;
                }
                else
                    throw;
            }

            return gadgetcacheentry;
        }

        /// <summary>
        /// Returns the cached entry only if it was built less than iMaxAgeSecs ago; otherwise
        /// evicts it and builds a fresh one. With iMaxAgeSecs = 30 and now = 100000 ms, the cutoff
        /// is 70000 ms, so an entry created at 70000 ms or earlier is rebuilt.
        /// </summary>
        public virtual DalriliaObjectCacheEntry FindOrCreateEntryNewerThan(int iObjectID, InternalSession internalsession, int iMaxAgeSecs)
        {
            GadgetCacheEntry gadgetcacheentry = (GadgetCacheEntry)FindOrCreateObjectInsecure(iObjectID, internalsession);
            if (null != gadgetcacheentry)
            {
                long lCurrentTimeMilliSec = XPSystem.GetCurrentTimeMilliSec();
                const int MILLISEC_PER_SECOND = 1000;
                // iMaxAgeSecs * 1000 is computed in int arithmetic before widening, so ages above
                // about 2147483 seconds overflow.
                long lCutoffTimeMilliSec = lCurrentTimeMilliSec - (iMaxAgeSecs * MILLISEC_PER_SECOND);
                // Strictly greater, so an entry created exactly at the cutoff counts as too old.
                if (gadgetcacheentry.GetEntryCreatedMilliSec() > lCutoffTimeMilliSec)
                {
                    // everything is okay
                    return gadgetcacheentry;
                }
            }
            // Reached when the entry is stale or was never created; only a stale entry needs
            // removing before the retry.
            if (null != gadgetcacheentry)
            {
                // object's too old --- remove it from the cache
                RemoveObject(iObjectID);
            }

            // try again; if it fails it means the gadget is no longer there, e.g., deleted
            return FindOrCreateObjectInsecure(iObjectID, internalsession);
        }

        /// <summary>
        /// Keeps the cached entry when its recorded last-modified time is equal to or later than
        /// dtNewerThan, so callers holding a newer modification time force a reload.
        /// </summary>
        public virtual DalriliaObjectCacheEntry FindOrCreateObjectLastMod(int iObjectID, InternalSession internalsession, XPDateTime dtNewerThan)
        {
            GadgetCacheEntry gadgetcacheentry = (GadgetCacheEntry)FindOrCreateObjectInsecure(iObjectID, internalsession);
            if (null != gadgetcacheentry)
            {
                XPDateTime objectLastModified = gadgetcacheentry.GetGadgetLastModified();
                if (objectLastModified.After(dtNewerThan) || objectLastModified.Equals(dtNewerThan))
                {
                    // everything is okay
                    return gadgetcacheentry;
                }
            }
            if (null != gadgetcacheentry)
            {
                // object's too old --- remove it from the cache
                RemoveObject(iObjectID);
            }

            // try again; if it fails it means the gadget is no longer there, e.g., deleted
            return FindOrCreateObjectInsecure(iObjectID, internalsession);
        }
    }
}
