using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.openfoundation;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.search
{
    /// <summary>
    ///  This class provides a safe wrapper around a generic object-cache.  It does not actually implement PTOCs!  Users must specifically
    ///  add contents to this cache using CreateAndCacheEntry() and must similarly provide a valid ACL since we have no way of doing automatic security
    ///  checks.
    /// 
    /// </summary>
    public class ExternalInfoCache : DalriliaObjectCache
    {

        /// <summary>
        /// Class IDs stamped on each cache entry; each cache instance is built with one of these
        /// and passes it to every entry it creates.
        /// </summary>
        public const int PT_COLLAB_CLASSID = 5000;
        public const int PT_CONTENT_CLASSID = 6000;
        public const int PT_CONTENTTEMPLATE_CLASSID = 7000;

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(ExternalInfoCache));
        /// <summary>
        /// Both stay null until InitSingletons runs, so callers must run it before using either
        /// cache.
        /// </summary>
        public static ExternalInfoCache CONTENT_CACHE = null;
        public static ExternalInfoCache CONTENTTEMPLATE_CACHE = null;

        public static void InitSingletons()
        {
            // Each content cache holds up to 500 entries; that limit is passed to the base cache
            // constructor.
            CONTENT_CACHE = new ExternalInfoCache(500, PT_CONTENT_CLASSID, "Content Info Cache");
            CONTENTTEMPLATE_CACHE = new ExternalInfoCache(500, PT_CONTENTTEMPLATE_CLASSID, "Content TemplateInfo Cache");
        }

        protected int m_iClassID;

        /// <summary>
        ///  Creates a cache for attribute information.
        /// </summary>
        /// <param name="iCacheSize"></param>
        protected ExternalInfoCache(int iCacheSize, int iClassID, String sCacheName)
            : base(iCacheSize, sCacheName)
        {
            // Kept so CreateAndCacheEntry can tag every entry of this cache with the same class
            // ID.
            this.m_iClassID = iClassID;
        }

        /// <summary>
        /// Creates and caches a PTCIC using the given name,desc&classid.   (The object ID of the entry is used as the cache key!)
        ///</summary>  
        public virtual DalriliaObjectCacheEntry CreateAndCacheEntry(int iID, String sName, String sDescription, IPTAccessList acl)
        {
            // The entry's object ID becomes the cache key, so a second call with the same ID
            // inserts a new entry under the same key.
            ExternalInfoCacheEntry entry = new ExternalInfoCacheEntry(m_iClassID, iID, sName, sDescription, acl);
            // Caller supplies the ACL; entries are only created here, never loaded on a cache
            // miss.
            InsertObject(entry);
            return entry;
        }

        /// <summary>
        /// PTOCs don't support automatic creation of named entities, so this method always throws an exception. Call CreateAndCacheEntry() instead.
        /// </summary>
        /// <param name="iObjectID"></param>
        /// <param name="internalsession"></param>
        /// <returns></returns>
        protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
        {
            // Any lookup that relies on the base cache creating a missing entry ends here with a
            // not-implemented error.
            ThrowException("Error- ExternalInfoCache does not implement InternalCreateObject, and therefore does not support functions that require 'automatic creation' of cache entries.", PT_RESULTCODES.PT_E_NOTIMPL);
            // Reached only if ThrowException returns; callers receive null in that case.
            return null;
        }
        /// <summary>
        /// PTOCs don't support automatic creation of named entities, so this method always throws an exception. Call CreateAndCacheEntry() instead.
        /// </summary>
        /// <param name="iObjectID"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        public override DalriliaObjectCacheEntry FindOrCreateObjectCheckSecurity(int iObjectID,
         InternalSession internalsession)
        {
            // Security-checked lookup is unavailable here because the cache cannot load entries or
            // ACLs by itself.
            ThrowException("Error- ExternalInfoCache does not implement FindOrCreateObjectCheckSecurity", PT_RESULTCODES.PT_E_NOTIMPL);
            //dummy return.
            return null;
        }

    }

    /// <summary>
    /// An external info cache that returns collaboration roles instead of object-level ACLs.
    /// </summary>
    public class CollabInfoCache : ExternalInfoCache
    {

        /// <summary>
        /// The one and only collaboration information cache instance.
        /// </summary>
        public static CollabInfoCache CACHE_INSTANCE = null;

        /// <summary>
        /// Separate logger so messages from this subclass are tagged with its own type.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(CollabInfoCache));

        /// <summary>
        /// Initializes the CollabInfoCache singleton instance (used to store collaboration ACLs that are accessed/updated during search).
        /// </summary>
        public static void InitSingletons()
        {
            // Same 500-entry limit as the content caches; the instance stays null until this runs.
            CACHE_INSTANCE = new CollabInfoCache(500);
        }

        /// <summary>
        /// Private so the only instance is the one created in InitSingletons.
        /// </summary>
        private CollabInfoCache(int iCacheSize)
            : base(iCacheSize, ExternalInfoCache.PT_COLLAB_CLASSID, "Collaboration Info Cache")
        {
            //do nothing extra
        }

        protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
        {
            // Overridden again with the same behaviour: collab entries must also be added only
            // through CreateAndCacheEntry.
            ThrowException("Error- ExternalInfoCache does not implement InternalCreateObject, and therefore does not support functions that require 'automatic creation' of cache entries.", PT_RESULTCODES.PT_E_NOTIMPL);
            return null;
        }

        /// <summary>
        /// Creates and caches a PTCIC using the given name,desc&classid.   (The object ID of the entry is used as the cache key!)
        ///</summary>  
        public override DalriliaObjectCacheEntry CreateAndCacheEntry(int iID, String sName, String sDescription, IPTAccessList acl)
        {
            // Builds a CollabInfoCacheEntry rather than the base entry, so ACL checks use the
            // session's collaboration roles.
            CollabInfoCacheEntry entry = new CollabInfoCacheEntry(m_iClassID, iID, sName, sDescription, acl);
            InsertObject(entry);
            return entry;
        }
    }

    /// <summary>
    /// Holds values supplied at creation time; none of the getters look anything up.
    /// </summary>
    public class ExternalInfoCacheEntry : DalriliaObjectCacheEntry
    {

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(ExternalInfoCacheEntry));

        private int m_iObjectID;
        private int m_iClassID;
        private String m_sName;
        private String m_sDescription;
        private IPTAccessList m_ACL;

        public ExternalInfoCacheEntry(int iClassID, int iID, String sName, String sDescription, IPTAccessList acl)
        {
            this.m_iClassID = iClassID;
            this.m_iObjectID = iID;
            this.m_sName = sName;
            this.m_sDescription = sDescription;
            this.m_ACL = acl;
        }

        public override int GetObjectID()
        {
            return m_iObjectID;
        }

        /// <summary>
        /// The session is ignored; every caller gets the same stored name.
        /// </summary>
        public override String GetName(InternalSession internalsession)
        {
            return m_sName;
        }

        public override String GetDescription(InternalSession internalsession)
        {
            return m_sDescription;
        }

        public override IPTAccessList GetACL()
        {
            return m_ACL;
        }

        /// <summary>
        /// The primary name is the same stored name returned by GetName.
        /// </summary>
        public override String GetPrimaryName()
        {
            return m_sName;
        }

    }

    /// <summary>
    /// A collaboration information cache entry.
    /// </summary>
    public class CollabInfoCacheEntry : ExternalInfoCacheEntry
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(CollabInfoCacheEntry));

        /// <summary>
        /// Standard Constructor.
        /// </summary>
        /// <param name="iClassID"></param>
        /// <param name="iID"></param>
        /// <param name="sName"></param>
        /// <param name="sDescription"></param>
        /// <param name="acl"></param>
        public CollabInfoCacheEntry(int iClassID, int iID, String sName, String sDescription, IPTAccessList acl)
            : base(iClassID, iID, sName, sDescription, acl)
        {
            //no special indexing modifications required at the moment.
        }

        /// <summary>
        /// Gets the mul bag information from the passed in session's collabroles.
        /// </summary>
        /// <param name="session">the session information to use to fetch the current user and groups.</param>
        /// <returns>an array of IXPCollections of user IDs- first all users, then the groups of which that user is a member.</returns>
        public override Object[] GetUsersAndGroupsForACLCheck(IPTSession session)
        {
            // ACL checks for collab items use the session's current collaboration role memberships
            // instead of user and group IDs.
            return (Object[])session.GetSessionInfo().GetCurrentCollabRoleMemberships();
        }

        /// <summary>
        /// Returns -1 in place of a user ID, so the check relies on the role memberships returned
        /// above.
        /// </summary>
        public override int GetCurrentUserForACLCheck(IPTSession session)
        {
            return -1;
        }

    }

    #region [STATIC CACHING OF COLLAB PROJECT IDS]

    /// <summary>
    /// Caches the project IDs associated with individual communities.
    /// </summary>
    public class CollabProjectIDCache : DalriliaObjectCache
    {

        /// <summary>
        /// Creates an instance of the cache using a default 30 minute (30*60*1000 ms) timeout.
        /// </summary>
        /// <param name="cacheSize">the maximum number of entries in the cache</param>
        public CollabProjectIDCache(int cacheSize)
            : base(cacheSize, "Collab Project ID Cache", 1800000)
        {
            //no extra work required.
        }

        /// <summary>
        /// Entries cannot be created on a cache miss; they must be inserted explicitly.
        /// </summary>
        protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
        {
            ThrowException("CollabProjectIDCache does not implement InternalCreateObject.", PT_RESULTCODES.PT_E_NOTIMPL);
            return null;
        }

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(CollabProjectIDCache));
    }

    /// <summary>
    /// Holds the project IDs associated with individual communities.
    /// </summary>
    public class CollabProjectIDCacheEntry : DalriliaObjectCacheEntry
    {

        private int _communityID;
        private IXPList _projectIDs;

        /// <summary>
        /// Standard Constructor.
        /// </summary>
        /// <param name="communityID">the cache-key community ID associated with this cache entry</param>
        /// <param name="projectIDs">the list of project IDs associated with this community (projects include the community itself as the first element)</param>
        public CollabProjectIDCacheEntry(int communityID, IXPList projectIDs)
        {
            // The community ID is also the cache key, returned by GetObjectID.
            this._communityID = communityID;
            this._projectIDs = projectIDs;
        }

        /// <summary>
        /// Returns the cached project IDs for this cache entry as an integer array.
        /// </summary>
        /// <returns>array of project IDs associated with this community.</returns>
        public virtual int[] GetProjectIDs()
        {
            // Converts the stored list on every call, so each caller gets a new array; an empty
            // list gives an empty array.
            int[] result = new int[_projectIDs.GetSize()];
            for (int i = 0; i < _projectIDs.GetSize(); ++i)
            {
                // Each element goes through XPConvert.ToInteger, so elements may be stored in any
                // form that method accepts.
                result[i] = XPConvert.ToInteger(_projectIDs.GetElement(i));
            }
            return result;
        }

        public override int GetObjectID()
        {
            return _communityID;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public override string GetName(InternalSession session)
        {
            //not supported.
            return null;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public override string GetDescription(InternalSession session)
        {
            //not supported
            return null;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <returns></returns>
        public override IPTAccessList GetACL()
        {
            //not supported;
            return null;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        /// <returns></returns>
        public override string GetPrimaryName()
        {
            //not supported
            return null;
        }

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(CollabProjectIDCacheEntry));
    }

    #endregion
}
