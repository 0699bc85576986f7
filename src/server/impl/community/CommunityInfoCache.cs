using com.dalrilia.openlog;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;


namespace com.dalrilia.server.impl.community
{
	/// <summary>
	/// Cache of community entries keyed by community ID, filled on demand through
	/// InternalCreateObject and also seeded with light entries for neighbouring communities.
	/// </summary>
	public class CommunityInfoCache
        : DalriliaObjectCache
	{
		#region CommunityInfoCache Singleton management and constructor

        public static new void InitSingletons()
        {
            // Replaces any previous instance, so entries cached before a call to this method are
            // no longer reachable through CACHE_INSTANCE.
            CACHE_INSTANCE = new CommunityInfoCache();
        }

        public const int PT_COMMUNITYINFO_OBJECTSTOCACHE = 5000;

        public static CommunityInfoCache CACHE_INSTANCE = null;

        /// <summary>
        /// Logs under the PTCommunityInfo type, the same logger category the cache entries use.
        /// </summary>
        static private OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTCommunityInfo));

		/// <summary>
		/// Holds up to 5000 entries; the timeout is converted from seconds to milliseconds, so 300
		/// seconds becomes 300000.
		/// </summary>
		public CommunityInfoCache() : base(
            PT_COMMUNITYINFO_OBJECTSTOCACHE
            , "CommunityInfo Cache"
            , ((long)(GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds * 1000))
            )
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// This method updates the last modified date of the community on the database
		/// to the current time and removes the community from the cache.
		/// </summary> 
		/// <param name="nCommunityID">Community ID.</param>
		/// <param name="ptIS">InternalSession to use.</param>
		/// <param name="dbTransContext">DB Transaction context</param>
		/// <returns>Updated last modified date.</returns>
		public virtual XPDateTime UpdateLastModified(int nCommunityID, InternalSession ptIS,IOKDBTransaction dbTransContext)
		{
			// The database update and the removal of the entry happen under the cache lock, so no
			// lookup can see the entry between the two steps.
			lock (GetSynchronizeLock())
			{
				if(null == ptIS)
				{
					ThrowException("Invalid Session.",PT_RESULTCODES.PT_E_SESSIONNOTCONNECTED);
				}

				IOKDBCommand cmd = ptIS.CreateCommand(
					CommPkgSQL.GetQuery("UPDATE_COMMUNITY_LAST_MODIFIED"));
				// The same timestamp is written to the database and returned, so callers can
				// compare it with what a reloaded entry reports.
				XPDateTime dtLastModified = new XPDateTime();
				cmd.SetDate(0,dtLastModified);
				cmd.SetInt(1, nCommunityID);
				//execute the modify
				int nCnt = 0;
				nCnt = cmd.Execute(dbTransContext);
				// Anything other than exactly one updated row means the ID matched no community,
				// and the cached entry is then left as it was.
				if (1 != nCnt) 
				{
					ThrowException(
						"Could not update the last modified date for the community with ID"
						+ nCommunityID
						+ ". The community could not be found."
						, PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
				}

				// After the db is updated, remove the object from the cache
				RemoveObject(nCommunityID);

				return dtLastModified;
			}
		}

		#endregion

		#region Overrides
		/// <summary>
		/// Always builds a full entry; light entries come only from
		/// CommunityInfoCacheEntry.CacheParentPeersAndSubcommunities.
		/// </summary>
		protected override DalriliaObjectCacheEntry InternalCreateObject(int nObjectID, InternalSession internalsession)
		{
			CommunityInfoCacheEntry commUnit = new CommunityInfoCacheEntry();
			// Initialize the new entry with the Community information
			commUnit.Initialize(nObjectID, internalsession);
			return commUnit;
		}

		#endregion


        #region Secured Lookup
        /// <summary>
        /// FindCommunitySecured() finds the community specified by nObjectID and verify if the user indicated
        /// by "ptIS" has access to it. If user has access, the function returns the corresponding cache entry.
        /// Otherwise, an exception would be thrown.
        /// </summary>
        /// <param name="nObjectID">(int) community's ID</param>
        /// <param name="internalsession">(InternalSession) ptIS</param>
        /// <param name="dtLastModified">Last modified date the caller knows of, or null.</param>
        /// <returns>The community's cache entry.</returns>
        public virtual CommunityInfoCacheEntry FindCommunitySecured(int nObjectID, InternalSession internalsession, XPDateTime dtLastModified)
        {
            // A null result means the user lacks access, not that the community is missing.
            DalriliaObjectCacheEntry objecacheentry = FindOrCreateObjectCheckSecurity(nObjectID, internalsession);
            if (null != objecacheentry)
            {
                XPDateTime dtCachedLastModified = ((CommunityInfoCacheEntry)objecacheentry).GetCommLastModified();
                // A null date from the caller means "accept whatever is cached"; a date equal to
                // the cached one also counts as current.
                if (null == dtLastModified || false == dtLastModified.After(dtCachedLastModified))
                {
                    //** The community is in the cache and is up to date.
                    //** Or the community is in the cache, and dtLastModified is null.

                    logger.Debug("CommunityInfoCache.FindSecuredCommunity : Cache hit! " +
							"Found Community " + nObjectID + " in the cache.");

                    //** Update the date checked in the cache entry...
                    if (null != dtLastModified
                        || null == ((CommunityInfoCacheEntry)objecacheentry).GetDateLastModifiedChecked())
                    {
                        ((CommunityInfoCacheEntry)objecacheentry).SetDateLastModifiedChecked(new XPDateTime());
                    }

                    return (CommunityInfoCacheEntry)objecacheentry;
                }
                else
                {
                    // The entry is removed before the second lookup so that lookup rebuilds it
                    // from the database instead of returning the stale copy.
                    logger.Debug(
						"CPTCommunityInfoCache.FindSecuredCommunity : Community " +  nObjectID +
						" in cache has been updated, refreshing cache entry.");

                    //Ensure the community will be loaded freshly. Otherwise stale community
                    //data may be loaded, which deprives us of the logic of updating dt last
                    //modified => community cache entry checking
                    RemoveObject(nObjectID);
                }
            }
            else
            {
                // The else branch always throws, so the code after the if/else runs only after a
                // stale entry was removed.
                logger.Debug("CPTCommunityInfoCache.FindSecuredCommunity : User " +
                    internalsession.GetSessionInfo().GetCurrentUserID() +
                    " does not have sufficient access to Community " + nObjectID + ".");
                ThrowException("Error in retrieving Community cache: User doesn't have sufficient access to the Community.", PT_RESULTCODES.PT_E_ACCESSDENIED);
                
            }

            // If the community entry did not exist in the cache, or was not up to date
            //  We need to re-retrieve the community object
            objecacheentry = FindOrCreateObjectCheckSecurity(nObjectID, internalsession);
            if (null == objecacheentry)
            {
                ThrowException("Error in retrieving Community cache: User doesn't have sufficient access to the Community.", PT_RESULTCODES.PT_E_ACCESSDENIED);
            }
            // Update the Last update checked parameter
            ((CommunityInfoCacheEntry)objecacheentry).SetDateLastModifiedChecked(new XPDateTime());
            return (CommunityInfoCacheEntry)objecacheentry;
        }

		#endregion
	}
}
