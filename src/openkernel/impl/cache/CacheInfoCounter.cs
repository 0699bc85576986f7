/*
 * Reports a cache's statistics as named counters without keeping that cache alive. It holds the
 * cache only through XPWeakReference, and once the cache has been collected every counter getter
 * returns zero. The category name and both descriptions are fixed constants. The instance name is
 * the cache's name, or "[unnamed]" when that name is null or empty. The hit-rate and utilization
 * ratios are built from the other counter getters.
 */
using System;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.cache
{
    public class CacheInfoCounter
    {
        private String m_InstanceName = null;
        /// <summary>
        /// Weak link to the reported cache, so this counter never keeps the cache from being
        /// garbage collected.
        /// </summary>
        private XPWeakReference m_CacheRef = null;

        public CacheInfoCounter(Cache cache)
        {
            m_CacheRef = new XPWeakReference(cache);

            String name = cache.GetName();
            // A null or empty cache name falls back to a placeholder, so the instance name is
            // never empty.
            if (name == null || name.Length == 0)
            {
                name = "[unnamed]";
            }
            m_InstanceName = name;
        }


        public virtual String GetCategoryName()
        {
	        return CACHE_CATEGORY_NAME;
        }

        public virtual String GetCategoryDescription()
        {
	        return CACHE_CATEGORY_DESCRIPTION;
        }

        public virtual String GetCategoryInstanceName()
        {
            return m_InstanceName;
        }


        public virtual String GetCategoryInstanceDescription()
        {
	        return CACHE_INSTANCE_DESCRIPTION;
        }

	    private const String CACHE_CATEGORY_NAME = "Caches";
	    private const String CACHE_CATEGORY_DESCRIPTION = "Dalrilia Object caches";
	    private const String CACHE_INSTANCE_DESCRIPTION = "[none]";

        public virtual long GetCounterSize()
        {
	        // Each getter re-reads the weak reference and falls back to zero when the target is
	        // gone.
	        Cache cache = (Cache) m_CacheRef.Get();
	        if (cache != null) 
	        {
		        // GetSize first runs a cleanup pass that removes expired entries, so reading this
		        // counter can change the cache and write debug log lines.
		        return cache.GetSize();
	        }
	        else
	        {
                return 0;
	        }
        }

        public virtual long GetCounterMaxSize()
        {
	        Cache cache = (Cache) m_CacheRef.Get();
	        if (cache != null) 
	        {
		        return cache.GetMaxSize();
	        }
	        else
	        {
                return 0;
            }
        }

        public virtual long GetCounterNumInserts()
        {
	        Cache cache = (Cache) m_CacheRef.Get();
	        if (cache != null) 
	        {
		        return cache.GetNumInserts();
	        }
	        else
	        {
                return 0;
            }
        }

        public virtual long GetCounterNumDeletes()
        {
	        Cache cache = (Cache) m_CacheRef.Get();
	        if (cache != null) 
	        {
		        return cache.GetNumDeletes();
	        }
	        else
	        {
                return 0;
            }
        }

        public virtual long GetCounterNumSearches()
        {
	        Cache cache = (Cache) m_CacheRef.Get();
	        if (cache != null) 
	        {
		        return cache.GetNumSearches();
	        }
	        else
	        {
                return 0;
            }
        }

        public virtual long GetCounterNumHits()
        {
	        Cache cache = (Cache) m_CacheRef.Get();
	        if (cache != null) 
	        {
		        return cache.GetNumHits();
	        }
	        else
	        {
                return 0;
            }
        }

        public virtual float GetCounterHitRate()
        {
	        if(GetCounterNumSearches()>0)
	        {
		        // For example, 30 hits over 120 searches gives a rate of 0.25.
		        float rate = (float)((float)GetCounterNumHits() / (float)GetCounterNumSearches());
		        return rate;
	        }

            return 0;
        }

        public virtual float GetCounterUtilization()
        {
	        if(GetCounterMaxSize()>0)
	        {
		        // For example, 75 live entries with a maximum size of 100 gives 0.75, and expired
		        // entries are purged before counting.
		        float util = (float) ( (float) GetCounterSize() / (float) GetCounterMaxSize());

		        return util;
	        }

            return 0;
        }
    } 
}
