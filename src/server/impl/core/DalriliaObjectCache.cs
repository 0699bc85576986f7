	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openkernel.cache;
	using com.dalrilia.openlog;
	using com.dalrilia.openkernel.log;
	
	namespace com.dalrilia.server.impl.core 
	{
		/// <summary>Implements shared routines for object caches. New 
		/// caches should derive from this cache.  Additional routines 
		/// can be added to this class that should be shared among caches.</summary>
		public abstract class DalriliaObjectCache : PTBase 
		{
			/// <summary>
			/// Entries in this cache are keyed by object ID.
			/// </summary>
			protected IOKCache m_UnderlyingCache;
			protected long m_lDefaultTTL_MS;
			private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(DalriliaObjectCache));
        
			/// <summary>Constructor.</summary>
			protected DalriliaObjectCache(int iSize, string sCacheName, long lDefaultTTL_MS) 
			{
				// The cache is created through the caching service when the object is constructed,
				// so the service must already be available then.
				m_UnderlyingCache = InternalSession.GetCachingService().CreateCache(iSize, sCacheName);
				m_lDefaultTTL_MS = lDefaultTTL_MS;
			}
		
		    /// <summary>Constructor.</summary>
			protected DalriliaObjectCache(int iSize, string sCacheName) 
				: this(iSize, sCacheName, (long) (GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds * 1000))
			{
			}

			/// <summary>
			/// Insert the item into the cache. If there is a collision, then the
			/// new item overrites the old item.
			/// </summary>
			public virtual bool InsertObject(DalriliaObjectCacheEntry entry) 
			{
				// Every insert uses the default TTL. The method always returns true, and errors
				// from the underlying cache propagate to the caller.
				m_UnderlyingCache.InsertNew(entry.GetObjectID(), entry, m_lDefaultTTL_MS);
                return true;
			}

			/// <summary>
			/// Find an object in the cache, without the overhead of checking security on the object. This is useful for background maintenence operations for the
			/// server/server.
			/// </summary>
			/// <param name="iObjectID"></param>
			/// <returns></returns>
			public virtual DalriliaObjectCacheEntry FindObjectInsecure(int iObjectID) 
			{
				// No ACL check is made here. Entries found this way must not be handed to callers
				// without a separate security check.
				object entry = m_UnderlyingCache.Find(iObjectID);
				if(null != entry) 
				{
					// set the kernel cache entry to hold the admin object
					DalriliaObjectCacheEntry returnValue = (DalriliaObjectCacheEntry)entry;
					// return the entry
					return returnValue;
				}
				// there really is no way to return the entry should be in the cache,
				// but is not
				return null;
			}

			/// <summary>
			/// Find an object in the cache, checkingthe ACLs on the object.
			/// </summary>
			/// <param name="iObjectID"></param>
			/// <param name="internalsession"></param>
			/// <returns></returns>
			public virtual DalriliaObjectCacheEntry FindObjectCheckSecurity(int iObjectID, InternalSession internalsession) {
				// A null result means either that the entry is not cached or that the ACL check
				// failed. Callers cannot tell these two cases apart.
				DalriliaObjectCacheEntry entry = FindObjectInsecure(iObjectID);
				if(null != entry) {
					if(!(entry.CheckACL(internalsession.GetSession()))) 
					{
						return null;
					}
				}
				// the entry wasn't in the cache-both actions yield the same result
				return entry;
			}

			/// <summary>
			/// Finds the object in the cache, but if for any reason the entry is
			/// not there, it will attempt to create the entry, and return
			/// that.  This routine  does not perform security checks on the returned
			/// object, and is insecure. As a result, any objects returned from this
			/// function should not be returned to callers.
			/// Note that objects created as a result of CreateIt()==True will be
			/// created with the provided server context, where as any objects found
			/// in the cache will be returned with whatever server context the
			/// object was created with when it was put into the cache.
			/// Note: this function will return null if the object specified
			/// does not exist in the database. Functions that call this
			/// function, and trew that the object to be returned will exist, must
			/// check for a null return value, and handle it.  Errors from
			/// these functions ought to occur based on the server context
			/// security being taken into account.
			/// </summary>
			/// <param name="iObjectID"></param>
			/// <param name="internalsession"></param>
			/// <returns></returns>
			public virtual DalriliaObjectCacheEntry FindOrCreateObjectInsecure(int iObjectID, InternalSession internalsession) {
				// see if we can find the object
				DalriliaObjectCacheEntry entry = FindObjectInsecure(iObjectID);
				// if we found it, just return it
				if(null != entry) 
				{
					// A cached hit is returned with the context it was created with, not the
					// caller's context.
					return entry;
				}
				// at this point, entry is null, so if the user passed null
				// for the server, we can't really be expected to create or return
				// anything
				XPAssert.AssertArgumentNotNull("Error in DalriliaObjectCache.FindOrCreateObjectInsecure, internalsession is NULL, but bCreateIfNotFound is TRUE- incompatible arguments.", internalsession);
				// okay, create the object
				entry = InternalCreateObject(iObjectID, internalsession);
				// if we couldn't create the object (for any reason, maybe a bad id?) return null
				if(null == entry) 
				{
					return null;
				}
				// if we could create the object, insert it into the cache
				try 
				{
					// A failed insert is only logged. The caller still receives the entry, which
					// simply stays uncached.
					InsertObject(entry);
				}
				catch(XPException e) 
				{
					logger.Warn("Error in DalriliaObjectCacheEntry.FindOrCreateObjectInsecure inserting an entry into the cache- returning entry anyway", e);
				}
				// return the entry
				return entry;
			}

			/// <summary>
			/// do the CreateEntry, but also check security. A null security
			/// manager will never cause a FindorCer-ate to return TRUE.
			/// </summary>
			/// <param name="iObjectID"></param>
			/// <param name="internalsession"></param>
			/// <returns></returns>
			public virtual DalriliaObjectCacheEntry FindOrCreateObjectCheckSecurity(int iObjectID, InternalSession internalsession) 
			{
				// The object may be created and cached before the ACL check runs. It stays cached
				// even if this caller is denied access.
				DalriliaObjectCacheEntry entry = FindOrCreateObjectInsecure(iObjectID, internalsession);

				if(null != entry) 
				{
					// Uses the caller's session for the check, not the session the entry was
					// created with.
					if(!(entry.CheckACL(internalsession.GetSession()))) 
					{
						return null;
					}
				}
				return entry;
			}
		
			/// <summary>
			/// remove the specified object from the cache, returns TRUE if the object
			/// was removed, FALSE if the object wasn't in the cache
			/// </summary>
			/// <param name="iObjectID"></param>
			/// <returns></returns>
			public virtual bool RemoveObject(int iObjectID) 
			{				
				// Returns false when the object ID was not in the cache.
				return m_UnderlyingCache.Erase(iObjectID);
			}

			/// <summary>
			/// Internal base class routine to create the an entry; since the object
			/// may not have existed, this function may return a NULL value.
			/// </summary>
			/// <param name="iObjectID"></param>
			/// <param name="internalsession"></param>
			/// <returns></returns>
			protected abstract DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession);
		}
	}
