using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.community
{
    /********************************************************************
     * The GuestLoginInfoCache class.
	*/
    public class GuestLoginInfoCache : DalriliaObjectCache
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(GuestLoginInfoCache));

        //
        // Static constants
        //
        public const int PT_GUESTLOGIN_OBJECTSTOCACHE = 500/*minimum*/; // max # of objects to cache

        // NOTE: GUEST_MAX_OBJ_TIMEOUT_SECONDS is handled in the base DalriliaObjectCache class

        //
        // Static members
        //
        public static GuestLoginInfoCache CACHE_INSTANCE = null;

        /*******************************************************************
         * Initializes the singleton instances of static classes. This should be called 
		 * from within the IngraServer::InitPtSetupIngraRuntime method.
		*/
        public static void InitSingletons()
        {
            // Replaces any earlier instance, which discards everything cached in it.
            CACHE_INSTANCE = new GuestLoginInfoCache();
        }
        
        /**********************************************************
        * method:   GuestLoginInfoCache() Constructor
        */
        public GuestLoginInfoCache() : base(PT_GUESTLOGIN_OBJECTSTOCACHE, "GuestLoginInfo Cache")
        {
        }

        /**********************************************************
        * method:   InternalCreateObject
        * @param    nObjectID ID of object to create
        * @param    internalsession internal session
        * @return   the new cache entry, or null if the user has no access
        */
        protected override DalriliaObjectCacheEntry InternalCreateObject(int nObjectID, InternalSession internalsession)
        {
            GuestLoginInfoCacheEntry entry;
            try
            {
                entry = new GuestLoginInfoCacheEntry();
                entry.Initialize(nObjectID, internalsession);
            }
            catch(PTException oPTException)
            {
                // Access denied yields a null entry, meaning no access for this user; every other
                // PTException propagates.
                if(-2147024891 == oPTException.GetErrorCode())
                {
                    entry = null;
                }
                else
                    throw oPTException;
            }
            return entry;
        }

    }

    /********************************************************************
     * The GuestLoginInfoCacheEntry class.
	*/
    public class GuestLoginInfoCacheEntry : DalriliaObjectCacheEntry
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(GuestLoginInfoCacheEntry));

        /// <summary>
        /// The value -1 marks an entry that has not been initialized; both Initialize methods
        /// require it and then overwrite it.
        /// </summary>
        private int m_nGuestLoginID = -1;

        private string m_strGuestLoginName;
        private string m_strGuestLoginDesc;
        private IPTAccessList m_ptACL;

        private string m_strGuestUserName;
        private int m_nGuestUserID;
        private int m_nSSOVendor;
        private bool m_bGuestRedirectToLogin;
        private bool m_bRedirectOnLogout;
        private int m_nSubPortalID;

        /*******************************************************************
         * Initializes this cache entry.
         * @param nGuestLoginID the guest login object ID
         * @param internalsession the portal's internal session
         * @return whether initialization was successful - barring exception, always true
		*/
        public virtual bool Initialize(int nGuestLoginID, InternalSession internalsession)
        {
            PTGuestLoginManager manGuestLoginManager;
            IPTGuestLogin         ptGuestLogin;

            // check input parameters
            if (-1 != this.m_nGuestLoginID)
                throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
            manGuestLoginManager = new PTGuestLoginManager(internalsession);
            // Fields are copied from the opened object, so later changes to the guest login are
            // not visible until this entry is rebuilt.
            ptGuestLogin = (IPTGuestLogin)manGuestLoginManager.Open(nGuestLoginID, false);
            // The ID is stored only after Open succeeds, so a failed open leaves the entry
            // uninitialized.
            m_nGuestLoginID = nGuestLoginID;
            m_strGuestLoginName = ptGuestLogin.GetName();
            m_strGuestLoginDesc = ptGuestLogin.GetDescription();
            this.m_ptACL = ptGuestLogin.GetACL();

            // copy community-specific information
            m_strGuestUserName = ptGuestLogin.GetGuestUserName();
            m_nGuestUserID = ptGuestLogin.GetGuestUserID();
            m_nSSOVendor = ptGuestLogin.GetSSOVendor();
            m_bGuestRedirectToLogin = ptGuestLogin.GetGuestRedirectToLogin();
            m_bRedirectOnLogout = ptGuestLogin.GetRedirectOnLogout();
            m_nSubPortalID = ptGuestLogin.GetSubPortalID();

            return true;
        }

        /*******************************************************************
         * Initializes this cache entry given a sub portal id instead of a guest login id only through the PluginInfoHome class.
         * @param nSubPortalID the sub portal id
         * @param internalsession the portal's internal session
         * @return whether initialization was successful - barring exception, always true
		*/
        public virtual bool InitializeBySubPortalID(int nSubPortalID, InternalSession internalsession)
        {
            PTGuestLoginManager manGuestLoginManager;
            IPTGuestLogin         ptGuestLogin;
            
            if (-1 != this.m_nGuestLoginID)
                throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
            manGuestLoginManager = new PTGuestLoginManager(internalsession);
            ptGuestLogin = (IPTGuestLogin)manGuestLoginManager.OpenBySubPortalID(nSubPortalID, false);
            // The guest login ID is taken from the loaded object because the caller only knows the
            // sub-portal ID.
            m_nGuestLoginID = ptGuestLogin.GetObjectID();
            m_strGuestLoginName = ptGuestLogin.GetName();
            m_strGuestLoginDesc = ptGuestLogin.GetDescription();
            this.m_ptACL = ptGuestLogin.GetACL();

            // copy community-specific information
            m_strGuestUserName = ptGuestLogin.GetGuestUserName();
            m_nGuestUserID = ptGuestLogin.GetGuestUserID();
            m_nSSOVendor = ptGuestLogin.GetSSOVendor();
            m_bGuestRedirectToLogin = ptGuestLogin.GetGuestRedirectToLogin();
            m_bRedirectOnLogout = ptGuestLogin.GetRedirectOnLogout();
            m_nSubPortalID = ptGuestLogin.GetSubPortalID();

            return true;
        }
        
        public override int GetObjectID()
        {
            return m_nGuestLoginID;
        }
        
        /*******************************************************************
         * Returns the guest login's name.  This supports localization.
         * @param internalsession the portal's internal session
         * @return the guest login's name
		*/
        public override string GetName(InternalSession internalsession)
        {
            string strName = null;

            // Falls back to the stored name when no localized one exists.
            strName = PTLocalizable.GetLocalizedNameFromCacheStatic(520, m_nGuestLoginID, true, internalsession, m_strGuestLoginName);

            return strName;
        }

        /*******************************************************************
         * Returns the guest login's description.
         * @param internalsession the portal's internal session
         * @return the guest login's description
		*/
        public override string GetDescription(InternalSession internalsession)
        {
            // Unlike GetName, the description is returned without localization.
            return this.m_strGuestLoginDesc;
        }  
          
        /*******************************************************************
         * Returns the guest login's acl.
         * @return the guest login's acl
		*/
        public override IPTAccessList GetACL()
        {
            return this.m_ptACL;
        }

        //
        // community-specific methods (like PTGuestLogin)
        //
        public virtual string GetGuestUserName()
        {
            return m_strGuestUserName;
        }

        public virtual int GetGuestUserID()
        {
            return m_nGuestUserID;
        }

        public virtual int GetSSOVendor()
        {
            return m_nSSOVendor;
        }

        public virtual bool GetGuestRedirectToLogin()
        {
            return m_bGuestRedirectToLogin;
        }

        public virtual bool GetRedirectOnLogout()
        {
            return m_bRedirectOnLogout;
        }

        public virtual int GetSubPortalID()
        {
            return m_nSubPortalID;
        }
        
        
        /// <summary>
        /// Returns the stored name without localization.
        /// </summary>
        public override string GetPrimaryName()
        {
            return m_strGuestLoginName;
        }
    }
}
