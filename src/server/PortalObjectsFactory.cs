/*
 * Gives portal code one static entry point: Init or InitLight must run once to set up the internal
 * session layer, every object cache and some static services, and CreateSession and
 * GetGuestReadOnlySession refuse to work until that has happened. A single lock and a single flag
 * guard startup, so concurrent callers see one setup run and later calls return without doing
 * anything. The other Create methods just build a new implementation behind its interface and skip
 * the flag check. CreateGuestLoginInfo is the only one that reads data, and it does so through the
 * guest read-only session.
 */
namespace com.dalrilia.server
{
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openkernel.config;
	using com.dalrilia.openkernel.search;
	using com.dalrilia.server;
	using com.dalrilia.server.authsource.sso;
	using com.dalrilia.server.condition;
	using com.dalrilia.server.impl.admin;
	using com.dalrilia.server.impl.community;
	using com.dalrilia.server.impl.condition;
	using com.dalrilia.server.impl.core;
	using com.dalrilia.server.impl.directory;
	using com.dalrilia.server.impl.migration;
	using com.dalrilia.server.impl.portlet;
    using com.dalrilia.server.impl.properties;
    using com.dalrilia.server.impl.search;
    using com.dalrilia.server.impl.users;
    using com.dalrilia.server.impl.users.providers;
    using com.dalrilia.server.impl.webservice;


    using System;
	using System.Runtime.InteropServices;
    using com.dalrilia.server.search.admin;

	
	/// <summary>
	/// The fixed GUID gives the class a stable identity when it is exposed through COM interop.
	/// </summary>
	[Guid("38920443-CE3E-4c38-A38A-EF18214B72A1")]
	public class PortalObjectsFactory
	{
		#region ${METHODS}
		#region PortalObjectsFactory
		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		private PortalObjectsFactory()
		{
		}
		#endregion
		#region PortalObjectsFactory.Init
		/// <summary>
		/// Full startup. The lock makes concurrent first calls wait, and the flag turns every later
		/// call, from Init or InitLight, into a no-op.
		/// </summary>
		public static void Init(IOKContext context)
		{
            lock (m_objInitLock)
            {
                if (!m_bIsFullyInitialized)
                {
                    // The session layer gets the context first; the caches and static services are
                    // set up after it.
                    InternalSession.Init(context);

                    //Initialize all of the object caches
                    InitCaches();

                    //Initialize any static stuff
                    SSOAuthProvider.StaticInit();
                    PTSQLCallbackListener.StaticInit();
                    ExpressionEngine.GetInstance().InitSingleton();

                    // Set only after every step has returned. If one throws, the flag stays false
                    // and a later call reruns the whole sequence.
                    m_bIsFullyInitialized = true;
                }
            }
		}
		#endregion

        #region InitLight
        /// <summary>
        /// Same as Init but without the SSO provider and expression engine setup. Both methods set
        /// the same flag, so if this one runs first, a later Init does nothing and those two
        /// services are not set up by this class.
        /// </summary>
        public static void InitLight(IOKContext context)
        {
            lock (m_objInitLock)
            {
                if (!m_bIsFullyInitialized)
                {
                    InternalSession.Init(context);

                    // Initialize all of the object caches
                    InitCaches();

                    // Initialize any static stuff
                    PTSQLCallbackListener.StaticInit();

                    m_bIsFullyInitialized = true;
                }
            }
        }
        #endregion

        #region PortalObjectsFactory.InitCaches
        /// <summary>
        /// Calls InitSingletons on each object cache in turn. It runs only inside the locked,
        /// not-yet-initialized branch of Init or InitLight.
        /// </summary>
        private static void InitCaches()
        {
            ObjectManagedObjectCache.InitSingletons();
            GadgetCache.InitSingletons();
            WebServiceCache.InitSingletons();
            PTUserInterfaceCache.InitSingletons();
            PTAdminFolderCache.InitSingletons();
            PTPropertyCache.InitSingletons();
            CommunityInfoCache.InitSingletons();
            PageInfoCache.InitSingletons();
            PrefsCache.InitSingletons();
            PTCardCache.InitSingletons();
            PTFolderCache.InitSingletons();
            PTDocumentTypeCache.InitSingletons();
            CollabInfoCache.InitSingletons();
            PTSnapshotQueryCache.InitSingletons();
            ExternalInfoCache.InitSingletons();
            SubPortalInfoCache.InitSingletons();
            GuestLoginInfoCache.InitSingletons();
            FederatedPortalCache.InitSingletons();
            SiteMapFolderInfoCache.InitSingletons();
            ExpressionInfoCache.InitSingletons();
            ObjectIdFromNameCache.InitSingletons();
        }
        #endregion

        #region CreateSession
        /// <summary>
        /// Checks the flag under the lock, then builds the session outside it. Throws XPException
        /// when neither Init nor InitLight has completed.
        /// </summary>
        public static IPTSession CreateSession()
        {
            lock (m_objInitLock)
            {
                if (!m_bIsFullyInitialized)
                {
                    throw new XPException("Error in PortalObjectsFactory.CreateSession: Init has not been called.  You must successfully call Init before calling CreateSession");
                }
            }
            return new PTSession();
        }
        #endregion

        #region PortalObjectsFactory.CreatePropertyBag
        public static IXPPropertyBag CreatePropertyBag()
        {
            return new XPPropertyBag();
        }
        #endregion

        #region PortalObjectsFactory.CreateAccessList
        public static IPTAccessList CreateAccessList()
        {
            return new PTAccessList();
        }

        #endregion

        #region PortalObjectsFactory.CreateBestBetTarget
        public static IPTBestBetTarget CreateBestBetTarget()
        {
            return new PTBestBetTarget();
        }

        #endregion

        #region PortalObjectsFactory.CreateCardRefreshInfo
        public static IPTCardRefreshInfo CreateCardRefreshInfo()
        {
            return new PTCardRefreshInfo();
        }

        #endregion

        #region PortalObjectsFactory.CreateFederatedSearchAgent
        public static IPTFederatedSearchAgent CreateFederatedSearchAgent()
        {
            return new PTFederatedSearchAgent();
        }

        #endregion

        #region PortalObjectsFactory.CreateMigrationElement
        public static IPTMigrationElement CreateMigrationElement()
        {
            return new PTMigrationElement();
        }

        #endregion

        #region PortalObjectsFactory.CreateSSOInfo
        public static IPTSSOInfo CreateSSOInfo()
        {
            return new PTSSOInfo();
        }

		#endregion
		#region PortalObjectsFactory.CreateGuestLoginInfo
		/// <summary>
		/// Looks up the guest login tied to the sub-portal through a manager bound to the guest
		/// read-only session's internal session. An ID of 0 means there is none, and the method
		/// returns null. Otherwise it returns a new info object initialized with that ID: for
		/// example, sub-portal 5 mapped to login 12 yields info for login 12. No init check runs
		/// here.
		/// </summary>
		public static IPTGuestLoginInfo CreateGuestLoginInfo(int nSubPortalID)
		{
			IPTGuestLoginManager pGuestLoginManager = new PTGuestLoginManager(
                PTSession.GetGuestReadOnlySession().GetInternalSession());
			
            int nGuestLoginID = pGuestLoginManager.GetGuestLoginIDFromSubPortalID(nSubPortalID);
			
            if(0 != nGuestLoginID)
			{
				PTGuestLoginInfo pGuestLoginInfo = new PTGuestLoginInfo();
				pGuestLoginInfo.Init(nGuestLoginID, PTSession.GetGuestReadOnlySession().GetInternalSession());
				return pGuestLoginInfo;
			}
			return null;
		}

		#endregion

		#region PortalObjectsFactory.CreateState
		public static IPTState CreateState()
		{
			return new PTState();
		}

		#endregion

		#region PortalObjectsFactory.CreateUserInfo
		public static IPTUserInfo CreateUserInfo()
		{
			return new PTUserInfo();
		}

		#endregion

        #region PortalObjectsFactory.CreateSearchFilter
        /// <summary>
        /// Builds the filter with a NullServerContext and a null second argument instead of a
        /// context taken from a session.
        /// </summary>
        public static IPTFilter CreateSearchFilter()
        {
            PTFilter filter = new PTFilter(new NullServerContext(null), null); 

            return filter;
        }

        #endregion

        #region PortalObjectsFactory.CreateTempfile
        public static IPTTempfile CreateTempfile()
        {
            return new PTTempfile();
        }
        #endregion

        #region CreateUpgradeManager
        public static IPTUpgradeManager CreateUpgradeManager()
        {
            return new PTUpgradeManager();
        }
        #endregion

        #region CreateSSOAuthTokenGenerator
        public static IPTSSOAuthTokenGenerator CreateSSOAuthTokenGenerator()
        {
            return new SSOAuthProvider();
        }

        #endregion

        #region GetExpressionEngineInstance
        public static IExpressionEngine GetExpressionEngineInstance()
        {
            return ExpressionEngine.GetInstance();
        }
        #endregion

		#region GetGuestReadOnlySession
		/// <summary>
		/// Same guard as CreateSession, then returns the shared guest read-only session held by
		/// PTSession.
		/// </summary>
		public static IPTSession GetGuestReadOnlySession()
		{
            lock( m_objInitLock )
            {
                if( !m_bIsFullyInitialized ) 
                {
                    throw new XPException( "Error in PortalObjectsFactory.GetGuestReadOnlySession: Init has not been called.  You must successfully call Init before calling GetGuestReadOnlySession" );
               }
            }

            return PTSession.GetGuestReadOnlySession();
        }
        #endregion
#endregion

        #region members

        /// <summary>
        /// True once Init or InitLight has finished. It is read and written only while
        /// m_objInitLock is held.
        /// </summary>
        private static bool m_bIsFullyInitialized = false;
        /// <summary>
        /// Single shared monitor for startup and for the flag checks in CreateSession and
        /// GetGuestReadOnlySession.
        /// </summary>
        private static Object m_objInitLock = new Object();

        #endregion
    }
}
