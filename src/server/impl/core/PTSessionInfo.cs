/*
 * Keeps per-login state for one portal user and serves it to the rest of the server. Identity
 * fields are fixed at construction. Group IDs, Collab roles, searchable properties, activity
 * rights, gadget and web-service access levels, community membership, My Pages and pluggable pages
 * are loaded on first use under the lock from GetSynchronizeLock. Persistent preferences go
 * through the shared PrefsCache.INSTANCE, while session preferences live only in an in-memory map
 * bounded by a byte budget. Many read paths first call CheckCacheExpiration, which empties every
 * lazy cache (not the session preferences) once twenty minutes have passed since the last flush.
 * Most public methods catch any exception, log it as a warning and rethrow it wrapped by
 * XPException.GetInstance.
 */
using com.dalrilia.openlog;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.webservice;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.portlet;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.core
{

    public class PTSessionInfo : PTBase, IPTSessionInfo
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTSessionInfo));
        /// <summary>
        /// At 20 * 60000 the timeout is 1,200,000 ms, twenty minutes. CheckCacheExpiration adds it
        /// to m_lCachesLastUpdated and flushes once the current time passes the sum.
        /// </summary>
        private const long g_EndUserObjectCacheTimeoutMS = 20 * 60000; // # of milliseconds until all caches are considered expired

        // The object tables keep no offline or pluggable flag: the flag filters below read as
        // "OBJECTID <> 0", every stored object. No access check returns "undecided".
        private const int PTOBJFLAG_IsOffline = 0;
        private const int PTPAGEFLAG_IsPluggable = 0;
        private const int SECURITY_DENIEDUNDECIDED = -1;

        /// <summary>
        /// Passed as the default to getSettingValue in GetSessionPrefsLimit, and used alone when
        /// the sessionprefs config component cannot be found. The size total counts two per
        /// character, so 200000 allows about 100,000 characters of names plus values for a regular
        /// user.
        /// </summary>
        private const int iRegularUserSessionPrefsDefaultLimit = 200000;
        /// <summary>
        /// Guest budget, in the same units. At two per character it allows about 12,000 characters
        /// of names plus values.
        /// </summary>
        private const int iGuestUserSessionPrefsDefaultLimit = 24000;

        /// <summary>
        /// Supplies the database cursors, transactions, object managers and server config values
        /// for every lookup here. InternalCloneSessionInfo gives the copy the session passed to it
        /// instead.
        /// </summary>
        private InternalSession m_InternalSession;
        private string m_strUserName;
        private int m_nCurrentUserID;
        private string m_strAuthUniqueName;
        /// <summary>
        /// GetSessionPrefsLimit chooses the guest or regular limit by comparing this field against
        /// PT_USER_TYPES.PT_USER_TYPE_GUEST.
        /// </summary>
        private int m_nCurrentUserType;		// 0 = regular user, 1 = guest user, 2 = admin
        /// <summary>
        /// Filled from the FOLDERID column by InitSubPortalAndAdminFolder during construction and
        /// never reloaded afterwards.
        /// </summary>
        private int m_nCurrentUserAdminFolderID;
        private string m_strLoginName;
        /// <summary>
        /// Subportal read from the user's row. It is replaced by
        /// PT_ADMIN_FOLDER_TYPE_DEFAULTSUBPORTALFOLDER when the row holds 0 or the community-folder
        /// constant.
        /// </summary>
        private int m_nDefaultUserSubPortalID;
        /// <summary>
        /// -1 means no override is set. GetCurrentUserCachedSubPortalInfo puts it back to -1 when
        /// the override subportal fails to initialise.
        /// </summary>
        private int m_nOverrideUserSubPortalID = -1;

        // Collab Role Data
        private bool m_bCollabRoleMembershipInitialized;
        /// <summary>
        /// Paired with the flag above. While the flag is false the array is empty, and the next
        /// GetCurrentCollabRoleMemberships call rebuilds it.
        /// </summary>
        private int[] m_arrCurrentCollabRoleMemberships;

        // Group Info
        private bool m_bUserGroupsInitialized;
        /// <summary>
        /// Valid only while m_bUserGroupsInitialized is true. The constructor does not create it,
        /// so it stays null until InitUserGroupInfo first runs.
        /// </summary>
        private int[] m_arrCurrentUserGroupIDs;

        // Searchable Property Info
        private bool m_bSearchablePropertiesInitialized;
        /// <summary>
        /// Property IDs returned by the searchable-property query. CheckPropertySearchRight scans
        /// it linearly once m_bSearchablePropertiesInitialized is true.
        /// </summary>
        private int[] m_arrCurrentSearchableProperties;

        // Activity Right and Security Info
        private bool m_bCurrentActivityRightsInitialized;
        /// <summary>
        /// Both activity maps store true for each right the user holds. This one is keyed by
        /// activity ID, the next by activity URI, and a lookup returning null means the right is
        /// absent.
        /// </summary>
        private XPHashtable m_mapCurrentActivityIDs;
        private XPHashtable m_mapCurrentActivityURIs;
        /// <summary>
        /// Gadget and web-service maps hold the integer access level per object ID. An entry is
        /// stored only after a check whose result differs from SECURITY_DENIEDUNDECIDED.
        /// </summary>
        private XPHashtable m_mapGadgetAccess;
        private XPHashtable m_mapWebServiceAccess;

        /// <summary>
        /// Starts at 0, so the first CheckCacheExpiration call flushes whenever the clock reads
        /// more than 1,200,000 ms. The caches are still empty at that point, and the flush stamps
        /// the current time.
        /// </summary>
        private long m_lCachesLastUpdated = 0;

        /// <summary>
        /// Null means not loaded. Each of the three query-result fields is filled on demand and set
        /// back to null by its clear method or by the expiry flush.
        /// </summary>
        private IPTQueryResult m_qrCurrentCommunityMembership;

        private IPTQueryResult m_qrCurrentMyPages;

        private IPTQueryResult m_qrCurrentPluggablePages;

        // stores all the user session prefs.
        private XPHashtable m_mapSessionPrefs;
        /// <summary>
        /// Running total for the session-preference map, counting two per character of each stored
        /// name and value. AddSessionPreference compares it plus the pending change with
        /// m_iSessionPrefsLimit before writing.
        /// </summary>
        private int m_iSessionPrefsSize;
        /// <summary>
        /// Fixed at construction by GetSessionPrefsLimit from the user type. Clones copy it
        /// unchanged.
        /// </summary>
        private int m_iSessionPrefsLimit;

        // notified each time the session prefs are modified
        private IPTSessionPrefChangeNotification m_ptSessionPrefsChange = null;

        /// <summary>
        /// Used only by InternalCloneSessionInfo, which assigns the fields itself, so no database
        /// lookup runs for a clone.
        /// </summary>
        private PTSessionInfo()
        {
        }

        /// <summary>
        /// Delegates with user type 0, the value the field comment lists as a regular user, so the
        /// regular session-preference budget applies.
        /// </summary>
        public PTSessionInfo(InternalSession internalSession, string strName,
            int nUserID, string strAuthUniqueName, string strLoginName)
            : this(internalSession, strName, nUserID, strAuthUniqueName, strLoginName, 0)
        { }

        public PTSessionInfo(InternalSession internalSession, string strName,
            int nUserID, string strAuthUniqueName, string strLoginName,
            int nUserType)
        {
            // Identity fields must be assigned first. InitSubPortalAndAdminFolder queries by
            // m_nCurrentUserID through m_InternalSession, and GetSessionPrefsLimit reads
            // m_nCurrentUserType to pick the guest or regular budget.
            m_InternalSession = internalSession;
            m_strUserName = strName;
            m_strLoginName = strLoginName;
            m_nCurrentUserID = nUserID;
            m_strAuthUniqueName = strAuthUniqueName;
            m_nCurrentUserType = nUserType;
            // Runs a database query during construction. If the user has no row, the error from
            // ThrowException surfaces from the constructor.
            InitSubPortalAndAdminFolder();

            // Init Collab Role Info
            m_bCollabRoleMembershipInitialized = false;

            // Starts empty, matching what ClearCollabRoleCache leaves behind, so the flag alone
            // decides when a load happens.
            m_arrCurrentCollabRoleMemberships = new int[0];

            // Init Searchable Property Info
            m_bSearchablePropertiesInitialized = false;
            m_arrCurrentSearchableProperties = new int[0];

            // Init Activity Right and Security Info
            m_bUserGroupsInitialized = false;
            m_bCurrentActivityRightsInitialized = false;
            // These maps are created here and afterwards only cleared, so the access and activity
            // lookups always find a map to read. Clones replace them with cloned copies.
            m_mapCurrentActivityIDs = new XPHashtable();
            m_mapCurrentActivityURIs = new XPHashtable();
            m_mapGadgetAccess = new XPHashtable();
            m_mapWebServiceAccess = new XPHashtable();
            m_qrCurrentCommunityMembership = null;
            m_qrCurrentMyPages = null;
            m_qrCurrentPluggablePages = null;
            m_mapSessionPrefs = new XPHashtable();
            m_iSessionPrefsSize = 0;
            // Must stay after the assignment of m_nCurrentUserType, because the budget is chosen
            // by the guest check on that field.
            m_iSessionPrefsLimit = GetSessionPrefsLimit();
        }

        /// <summary>
        /// Answers whether nPropertyID is among the properties returned by the searchable-property
        /// query. The first call after construction, a clear or an expiry runs the query, stores
        /// every returned ID and notes a hit while copying; later calls only scan the stored array.
        /// For example, if the query returns 12, 40 and 77, a call with 40 returns true and a later
        /// call with 5 returns false without touching the database.
        /// </summary>
        public virtual bool CheckPropertySearchRight(int nPropertyID)
        {
            try
            {
                bool theFound = false;

                CheckCacheExpiration();

                lock (GetSynchronizeLock())
                {
                    if (!m_bSearchablePropertiesInitialized)
                    {
                        PTQueryFilter filterProperties = new PTQueryFilter(2);
                        filterProperties.SetOperand(0, 131072);
                        filterProperties.SetOperator(0, 4);
                        filterProperties.SetValue(0, 0);
                        filterProperties.SetOperand(1, PT_PROPIDS.PT_PROPID_OBJECTID);
                        filterProperties.SetOperator(1, PT_FILTEROPS.PT_FILTEROP_NE);
                        filterProperties.SetValue(1, PTOBJFLAG_IsOffline);
                        IPTObjectManager theManager = m_InternalSession.GetSession().GetProperties();
                        IPTQueryResult theResult = theManager.Query(1, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, filterProperties.ToArray());
                        XPArrayList theList = new XPArrayList();
                        // The found flag is set inside the copy loop, so the loading call needs no
                        // second pass over the new array.
                        for (int loop = 0; loop < theResult.RowCount(); loop++)
                        {
                            int nGotPropertyID = theResult.ItemAsInt(loop, PT_PROPIDS.PT_PROPID_OBJECTID);
                            theList.Add(nGotPropertyID);
                            if (nGotPropertyID == nPropertyID)
                                theFound = true;
                        }
                        // The flag is set only after the array is complete. An exception during
                        // the query leaves the cache unloaded, and the next call retries.
                        m_arrCurrentSearchableProperties = Global.ConvertToIntArray(theList);
                        m_bSearchablePropertiesInitialized = true;
                    }
                    else
                    {
                        for (int loop = 0; loop < m_arrCurrentSearchableProperties.Length; loop++)
                        {
                            if (m_arrCurrentSearchableProperties[loop] == nPropertyID)
                            {
                                theFound = true;
                                break;
                            }
                        }
                    }
                }
                return theFound;
            }
            catch (System.Exception exc)
            {
                // DescribeFuncForError builds a message from the method name plus each argument
                // name and value. The warning is logged with it, and the exception is rethrown
                // wrapped; most public methods below repeat this shape.
                string sErrorInfo = Global.DescribeFuncForError(exc,
                    "PTSessionInfo.CheckPropertySearchRight", "nPropertyID", nPropertyID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void ClearSearchablePropertyCache()
        {
            try
            {
                // Also run by the expiry flush. The next CheckPropertySearchRight call reloads the
                // IDs from the database.
                lock (GetSynchronizeLock())
                {
                    m_arrCurrentSearchableProperties = new int[0];
                    m_bSearchablePropertiesInitialized = false;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.ClearSearchablePropertyCache");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }


        // Assumes no esig required
        public virtual object GetCurrentCollabRoleMemberships()
        {
            try
            {
                // Builds the role list once per cache lifetime, in this order. The list is empty
                // when server config parameter 69 converts to 0. It holds a single -1 for members
                // of the sysadmin group, stays empty for guests, and otherwise holds one objectid
                // per row of SELECT_CSVROLEMEMBERSHIP for the user. No expiry check runs here, so
                // the list lasts until a flush triggered elsewhere.
                lock (GetSynchronizeLock())
                {
                    if (!m_bCollabRoleMembershipInitialized)
                    {
                        XPArrayList theList = new XPArrayList();

                        logger.Info("Looking up current user's Collab role membership info.");

                        int nIsCollabInstalled = XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(69)); // Query PTSERVERCONFIG
                        if (0 == nIsCollabInstalled)
                        {
                            logger.Info("Collab is not installed, so user has no access to Collab projects.");
                        }
                        else
                        {
                            // Admin is tested before guest, so a guest account that is also in the
                            // sysadmin group still receives the -1 entry. CheckCurrentUserIsAdmin
                            // may load the group list while this lock is already held by the same
                            // thread.
                            bool bIsAdmin = CheckCurrentUserIsAdmin();
                            bool bIsGuest = CheckCurrentUserIsGuest();

                            if (bIsAdmin)
                            {
                                logger.Info("User is in the Admin group and has access to all Collab projects.");
                                theList.Add(-1);
                            }
                            else if (bIsGuest)
                            {
                                logger.Info("User is a guest user and has no access to Collab.");

                            }
                            else
                            {
                                IOKDBCursor theCursorRoles = m_InternalSession.CreateCursor(CorePkgSQL.GetQuery("SELECT_CSVROLEMEMBERSHIP"));
                                IOKDBResultSet theResultRoles = null;
                                // A database error is logged and handed to ThrowException.
                                // theResultRoles stays null in that case, so the null test below
                                // skips the row loop if execution continues.
                                try
                                {
                                    theCursorRoles.SetInt(0, m_nCurrentUserID);

                                    theResultRoles = theCursorRoles.Open(-1);
                                }
                                catch (OKSQLException)
                                {
                                    logger.Error("Unable to look up Collaboration Server role memberships.  PTSERVERCONFIG indicates that Collab is installed, but the connection between the portal and Collaboration Server databases is not working.  Check for errors from the Collab installer and restart the portal.");
                                    ThrowException("Unable to look up Collaboration Server role memberships.  PTSERVERCONFIG indicates that Collab is installed, but the connection between the portal and Collaboration Server databases is not working.  Check for errors from the Collab installer and restart the portal.", unchecked((int)0x80004005));
                                }

                                if (theResultRoles != null && !theResultRoles.IsEmpty())
                                {
                                    int nNumRoles = theResultRoles.GetNumRows();
                                    for (int loop = 0; loop < nNumRoles; loop++)
                                    {
                                        IOKDBRow theRow = theResultRoles.GetRow(loop);

                                        int nRoleID = theRow.GetInt("objectid");

                                        theList.Add(nRoleID);
                                    }
                                    logger.Info("Got {0} Collab roles for this user.", theList.GetSize());
                                }
                            }
                        }

                        // The flag is set even for an empty list, so a user without roles, or
                        // without Collab installed, is not queried again until the cache is
                        // cleared.
                        m_arrCurrentCollabRoleMemberships = Global.ConvertToIntArray(theList);
                        m_bCollabRoleMembershipInitialized = true;
                    }

                    // Boxes the cached ints into a new object array on each call. Callers receive
                    // a copy and cannot alter the cached array.
                    object[] ADOArray = new object[m_arrCurrentCollabRoleMemberships.Length];
                    for (int loopArray = 0; loopArray < m_arrCurrentCollabRoleMemberships.Length; loopArray++)
                    {
                        ADOArray[loopArray] = m_arrCurrentCollabRoleMemberships[loopArray];
                    }

                    return ADOArray;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentCollabRoleMemberships");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        // This routine returns the admin folder for the current logged on user
        public virtual int GetCurrentUserAdminFolderID()
        {
            try
            {
                return m_nCurrentUserAdminFolderID;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentUserAdminFolderID");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        /// <summary>
        /// Loads the flattened group list if needed and returns true when it contains
        /// PT_USERGROUP_SYSADMINS. No expiry check runs here, so group changes are seen only after
        /// the flush resets m_bUserGroupsInitialized.
        /// </summary>
        public virtual bool CheckCurrentUserIsAdmin()
        {
            int loop;
            try
            {
                lock (GetSynchronizeLock())
                {
                    InitUserGroupInfo();

                    // Check to see if the Admin Role is in the cached groups
                    for (loop = 0; loop < m_arrCurrentUserGroupIDs.Length; ++loop)
                    {
                        if (PT_INTRINSICS.PT_USERGROUP_SYSADMINS == m_arrCurrentUserGroupIDs[loop])
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.CheckCurrentUserIsAdmin");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual bool CheckCurrentUserIsGuest()
        {
            try
            {
                // Compares the type given to the constructor. No lookup is involved, and the
                // result never changes for this object.
                return (PT_USER_TYPES.PT_USER_TYPE_GUEST == m_nCurrentUserType);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.CheckCurrentUserIsGuest");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        /// <summary>
        /// Returns the access level for one web service, consulting the per-session map first. On a
        /// miss, PTWebServiceManager is asked outside the lock, so two threads missing together may
        /// both query and store the same value. For example, a first call for ID 9 that yields
        /// level 3 stores 9 → 3, and later calls return 3 from the map until expiry.
        /// </summary>
        public virtual int CheckWebServiceAccess(int nWebServiceID)
        {
            try
            {
                CheckCacheExpiration();
                object oCachedAccessLevel;
                lock (GetSynchronizeLock())
                {
                    oCachedAccessLevel = m_mapWebServiceAccess.GetElement(nWebServiceID);
                }

                if (null == oCachedAccessLevel)
                {
                    PTWebServiceManager theManager = new PTWebServiceManager(m_InternalSession);
                    int nCurrentAccessLevel = theManager.CheckUserAccessToSingleObject(m_InternalSession, nWebServiceID);

                    if (SECURITY_DENIEDUNDECIDED != nCurrentAccessLevel)
                    {
                        lock (GetSynchronizeLock())
                        {
                            m_mapWebServiceAccess.PutElement(nWebServiceID, nCurrentAccessLevel);
                        }
                    }
                    return nCurrentAccessLevel;
                }
                else
                {
                    return XPConvert.ToInteger(oCachedAccessLevel);
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.CheckWebServiceAccess", "nWebServiceID", nWebServiceID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }


        public virtual void ClearCurrentActivityRightsCache()
        {
            try
            {
                // Empties both activity maps and resets the flag used by the URI overload of
                // CheckForActivityRight. The ID overload reloads when its map is empty, which this
                // clear also brings about.
                lock (GetSynchronizeLock())
                {
                    m_mapCurrentActivityIDs.Clear();
                    m_mapCurrentActivityURIs.Clear();
                    m_bCurrentActivityRightsInitialized = false;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.ClearCurrentActivityRightsCache");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual int GetCurrentUserID()
        {
            try
            {
                return m_nCurrentUserID;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentUserID");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual string GetCurrentUserName()
        {
            try
            {
                return m_strUserName;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentUserName");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        // Assumes no esig required
        public virtual object GetCurrentUserGroupIDs()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Lock this object while initializing things, in case a bunch of threads
                    // all call this func@ once
                    InitUserGroupInfo();

                    // Copies the cached IDs into a new array of boxed ints so callers cannot
                    // change the cache. Unlike most lookups here, no expiry check runs first.
                    object[] ADOArray = new object[m_arrCurrentUserGroupIDs.Length];

                    for (int loopArray = 0; loopArray < m_arrCurrentUserGroupIDs.Length; loopArray++)
                    {
                        ADOArray[loopArray] = m_arrCurrentUserGroupIDs[loopArray];
                    }

                    return ADOArray;
                }

            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentUserGroupIDs");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        // Assumes no esig required
        public virtual IPTQueryResult GetCurrentCommunityMembership()
        {
            try
            {
                CheckCacheExpiration();
                lock (GetSynchronizeLock())
                {
                    // The same IPTQueryResult instance is returned to every caller until it is
                    // cleared. Callers share it rather than receiving copies.
                    if (null == m_qrCurrentCommunityMembership)
                    {
                        m_qrCurrentCommunityMembership = PTCommunity.QueryUserMembershipInfo(m_InternalSession);
                    }
                    return m_qrCurrentCommunityMembership;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentCommunityMembership");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        // Assumes no esig required
        public virtual IPTQueryResult GetCurrentUserCachedPluggablePages()
        {
            try
            {
                CheckCacheExpiration();
                lock (GetSynchronizeLock())
                {
                    // Filled once per cache lifetime from the web-service manager query, with its
                    // numeric class and operator codes taken as they stand. Later calls log at
                    // debug level and return the stored result.
                    if (null == m_qrCurrentPluggablePages)
                    {
                        PTQueryFilter theFilter_ = new PTQueryFilter(2);
                        theFilter_.SetOperand(0, PT_PROPIDS.PT_PROPID_OBJECTID);
                        theFilter_.SetOperator(0, PT_FILTEROPS.PT_FILTEROP_NE);
                        theFilter_.SetValue(0, PTPAGEFLAG_IsPluggable);
                        theFilter_.SetOperand(1, PT_PROPIDS.PT_PROPID_OBJECTID);
                        theFilter_.SetOperator(1, 6);
                        theFilter_.SetValue(1, PTOBJFLAG_IsOffline);

                        IPTQueryResult theResult = m_InternalSession.GetSession().GetWebServices().Query(262193, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, theFilter_.ToArray());

                        m_qrCurrentPluggablePages = theResult;
                    }
                    else
                    {
                        logger.Debug("PTSessionInfo::get_CurrentUserCachedPluggablePages: found a valid list of pages in the cache!");
                    }
                    return m_qrCurrentPluggablePages;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentUserCachedPluggablePages");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void ClearCurrentUserCachedPluggablePages()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Only drops the reference. The next GetCurrentUserCachedPluggablePages call
                    // queries again.
                    m_qrCurrentPluggablePages = null;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.ClearCurrentUserCachedPluggablePages");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }


        // Assumes no esig required
        public virtual void ClearCurrentCommunityMembershipCache()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Forces the next GetCurrentCommunityMembership call to run
                    // PTCommunity.QueryUserMembershipInfo again.
                    m_qrCurrentCommunityMembership = null;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.ClearCurrentCommunityMembershipCache");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        // Assumes no esig required
        public virtual IPTQueryResult GetCurrentMyPages()
        {
            try
            {
                CheckCacheExpiration();
                lock (GetSynchronizeLock())
                {
                    // QueryPages runs on the session's My Pages container only on a miss.
                    // GetCurrentMyPage reads this shared result to validate page IDs.
                    if (null == m_qrCurrentMyPages)
                    {
                        m_qrCurrentMyPages = ((IPTPageContainer)m_InternalSession.GetSession().GetMyPages()).QueryPages(0);
                    }
                    else
                    {
                        logger.Debug("PTSessionInfo::get_CurrentMyPages: found a valid list of MyPages in the cache!");
                    }
                    return m_qrCurrentMyPages;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentMyPages");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        /// <summary>
        /// Resolves one of the user's My Pages to page info. PT_PAGE_GLOBAL skips the membership
        /// check and is tied to this user's My Pages container. An ID of 0 selects the first row of
        /// GetCurrentMyPages, and any other ID must appear among those rows. For example, with rows
        /// 31 and 44, a request for 0 opens 31, 44 opens 44, and 50 reaches the not-found error.
        /// </summary>
        public virtual IPTPageInfo GetCurrentMyPage(int nPageID)
        {
            try
            {
                CheckCacheExpiration();
                lock (GetSynchronizeLock())
                {
                    if (PT_INTRINSICS.PT_PAGE_GLOBAL == nPageID)
                    {
                        // Opened with both flags false, unlike the final open of a user page,
                        // which passes true, true. The container is then set to the My Pages
                        // container of this user.
                        GlobalPageInfo theGlobalPageI = (GlobalPageInfo)((IPTPageManager)m_InternalSession.GetSession().GetPages()).CachedOpenPageInfo(nPageID, false, false);
                        theGlobalPageI.SetContainer(PT_CLASSIDS.PT_MYPAGESCONTAINER_ID, m_nCurrentUserID);
                        return theGlobalPageI;
                    }

                    // if pageid = 0, find the first of the user's pages.. else..
                    // Once we've found it. use the ASP container to access the page.
                    bool bFoundPage = false;
                    // Called while this thread already holds the lock. A thread can re-enter a
                    // lock it holds, so the nested lock inside GetCurrentMyPages does not block.
                    IPTQueryResult qrMyPages = GetCurrentMyPages();
                    if (0 < qrMyPages.RowCount())
                    {
                        if (0 != nPageID)
                        {
                            int nPages = qrMyPages.RowCount();
                            for (int loop = 0; loop < nPages; ++loop)
                            {
                                if (nPageID == qrMyPages.ItemAsInt(loop, PT_PROPIDS.PT_PROPID_OBJECTID))
                                {
                                    bFoundPage = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            nPageID = qrMyPages.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID);
                            bFoundPage = true;
                        }
                    }
                    else
                    {
                        // With no pages at all, even a request for 0 ends here with its own error
                        // code rather than in the not-found branch.
                        ThrowException("*** ERROR *** This User does not have any My Pages.", unchecked((int)0x80045508));
                    }

                    if (!bFoundPage)
                    {
                        ThrowException("*** ERROR *** This User does not have a My Page with the ID " + nPageID, unchecked((int)0x80045507));
                    }

                    return ((IPTPageManager)m_InternalSession.GetSession().GetPages()).CachedOpenPageInfo(nPageID, true, true);
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentMyPages", "nPageID", nPageID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }
        // Assumes no esig required
        public virtual void ClearCurrentMyPagesCache()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // The next GetCurrentMyPages or GetCurrentMyPage call queries the My Pages
                    // container again.
                    m_qrCurrentMyPages = null;
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.ClearCurrentMyPagesCache");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }


        /// <summary>
        /// Same caching rule as CheckWebServiceAccess, but for gadgets through PTGadgetManager. A
        /// cached level is returned from inside the lock. On a miss the lock is released before the
        /// manager call and taken again only to store the result.
        /// </summary>
        public virtual int CheckGadgetAccess(int nGadgetID)
        {
            try
            {
                CheckCacheExpiration();
                object oCachedAccessLevel;
                lock (GetSynchronizeLock())
                {
                    oCachedAccessLevel = m_mapGadgetAccess.GetElement(nGadgetID);
                    if (null != oCachedAccessLevel)
                    {
                        return XPConvert.ToInteger(oCachedAccessLevel);
                    }
                }

                PTGadgetManager theManager = new PTGadgetManager(m_InternalSession);
                int nCurrentAccessLevel = theManager.CheckUserAccessToSingleObject(m_InternalSession, nGadgetID);

                if (SECURITY_DENIEDUNDECIDED != nCurrentAccessLevel)
                {
                    lock (GetSynchronizeLock())
                    {
                        m_mapGadgetAccess.PutElement(nGadgetID, nCurrentAccessLevel);
                    }
                }
                return nCurrentAccessLevel;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.CheckGadgetAccess", "nGadgetID", nGadgetID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual string GetCurrentAuthUniqueName()
        {
            try
            {
                return m_strAuthUniqueName;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentAuthUniqueName");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        /// <summary>
        /// this function is ued by PTUser to look up Personal Settings for the current user
        /// </summary>
        /// <returns></returns>
        public virtual object[][] LookupPersonalSettings()
        {
            try
            {
                // Portlet ID 0 selects the user's own preferences rather than a gadget's. The null
                // name list is passed on unchanged to PrefsCache.GetSelectedPrefsFromArray.
                return LookupPreferences(null, 0);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.LookupPersonalSettings");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        /// <summary>
        /// Each AddPersonalSetting overload stores a user-level preference by calling AddPreference
        /// with portlet 0. The error description records the value as "[NOT TRACED]" so the value
        /// itself never reaches the log.
        /// </summary>
        public virtual void AddPersonalSetting(string strPersonalSetting, XPDateTime xpdtValue)
        {
            try
            {
                AddPreference(strPersonalSetting, xpdtValue, 0);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPersonalSetting",
                    "strPersonalSetting", strPersonalSetting, "xpdtValue", "[NOT TRACED]");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void AddPersonalSetting(string strPersonalSetting, string strValue)
        {
            try
            {
                AddPreference(strPersonalSetting, strValue, 0);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPersonalSetting",
                    "strPersonalSetting", strPersonalSetting, "strValue", "[NOT TRACED]");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void AddPersonalSetting(string strPersonalSetting, double dValue)
        {
            try
            {
                AddPreference(strPersonalSetting, dValue, 0);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPersonalSetting",
                    "strPersonalSetting", strPersonalSetting, "dValue", "[NOT TRACED]");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }

        }

        public virtual void AddPersonalSetting(string strPersonalSetting, float fValue)
        {
            try
            {
                // The float is widened to double first. The object overload of AddPreference
                // matches only int, double, string, null and XPDateTime, so a boxed float would be
                // rejected there.
                AddPreference(strPersonalSetting, (double)fValue, 0);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPersonalSetting",
                    "strPersonalSetting", strPersonalSetting, "fValue", "[NOT TRACED]");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }

        }

        public virtual void AddPersonalSetting(string strPersonalSetting, int iValue)
        {
            try
            {
                AddPreference(strPersonalSetting, iValue, 0);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPersonalSetting",
                    "strPersonalSetting", strPersonalSetting, "iValue", "[NOT TRACED]");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void AddPersonalSetting(string strPersonalSetting, object objValue)
        {
            try
            {
                // Storage is decided by the runtime type inside the object overload of
                // AddPreference. Any other type ends in its invalid-argument error.
                AddPreference(strPersonalSetting, objValue, 0);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPersonalSetting",
                    "strPersonalSetting", strPersonalSetting, "oValue", "[NOT TRACED]");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }


        public virtual void RemovePersonalSetting(string strPersonalSetting)
        {
            try
            {
                // Removes a user-level preference, since portlet 0 routes RemovePreference to
                // PrefsCache.DeleteUserPref.
                RemovePreference(strPersonalSetting, 0);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.RemovePersonalSetting",
                    "strPersonalSetting", strPersonalSetting);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        /// <summary>
        /// This routine returns a list of preferences for the current user
        /// </summary>
        /// <param name="strPreferenceName"></param>
        /// <returns></returns>
        public virtual object[][] LookupPreference(string strPreferenceName, int nPortletID)
        {
            // Wraps one name into a string array through PrefsCache.GetStringArrayFromObject and
            // reuses LookupPreferences. It has no catch of its own, so errors carry the
            // LookupPreferences description.
            return LookupPreferences(PrefsCache.GetStringArrayFromObject(strPreferenceName), nPortletID);
        }

        public virtual object[][] LookupPreferences(string[] astrPreferenceNames, int nPortletID)
        {
            try
            {
                PrefsCache.PrefsCacheObj prefObj;
                lock (GetSynchronizeLock())
                {
                    // Portlet 0 reads the user's own preferences from the shared
                    // PrefsCache.INSTANCE, and any other ID reads that gadget's preferences for
                    // this user. GetSelectedPrefsFromArray then narrows the full array to the
                    // requested names.
                    if (0 == nPortletID)
                    {
                        prefObj = PrefsCache.INSTANCE.FindUserPrefs(
                            m_nCurrentUserID, m_InternalSession);
                    }
                    else
                    {
                        prefObj = PrefsCache.INSTANCE.FindUserGadgetPrefs(
                            m_nCurrentUserID, nPortletID, m_InternalSession);
                    }
                    return PrefsCache.GetSelectedPrefsFromArray(prefObj.arrPrefs, astrPreferenceNames);
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.LookupPreferences",
                    "astrPreferenceNames", astrPreferenceNames, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void AddPreference(string strPreferenceName, double dPreferenceValue, int nPortletID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Each typed AddPreference overload turns its value into a string with
                    // XPConvert and stores it with a matching variant type code, so the type can
                    // be restored when read. Portlet 0 writes a user preference and any other ID a
                    // gadget preference, each with a null transaction and the flag set to true.
                    if (0 == nPortletID)
                    {
                        PrefsCache.INSTANCE.AddUserPref(m_nCurrentUserID, strPreferenceName,
                            XPConvert.ToString(dPreferenceValue), Global.VARIANT_TYPE_DOUBLE,
                            true, m_InternalSession, null);
                    }
                    else
                    {
                        PrefsCache.INSTANCE.AddUserGadgetPref(m_nCurrentUserID, nPortletID, strPreferenceName,
                            XPConvert.ToString(dPreferenceValue), Global.VARIANT_TYPE_DOUBLE,
                            true, m_InternalSession, null);
                    }
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPreference",
                    "strPreferenceName", strPreferenceName, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void AddPreference(string strPreferenceName, int nPreferenceValue, int nPortletID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (0 == nPortletID)
                    {
                        PrefsCache.INSTANCE.AddUserPref(m_nCurrentUserID, strPreferenceName,
                            XPConvert.ToString(nPreferenceValue), Global.VARIANT_TYPE_INT,
                            true, m_InternalSession, null);
                    }
                    else
                    {
                        PrefsCache.INSTANCE.AddUserGadgetPref(m_nCurrentUserID, nPortletID, strPreferenceName,
                            XPConvert.ToString(nPreferenceValue), Global.VARIANT_TYPE_INT,
                            true, m_InternalSession, null);
                    }
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPreference",
                    "strPreferenceName", strPreferenceName, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void AddPreference(string strPreferenceName, string strPreferenceValue, int nPortletID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (0 == nPortletID)
                    {
                        // The string overload stores the value as given, with no conversion step.
                        PrefsCache.INSTANCE.AddUserPref(m_nCurrentUserID, strPreferenceName,
                            strPreferenceValue, Global.VARIANT_TYPE_STRING,
                            true, m_InternalSession, null);
                    }
                    else
                    {
                        PrefsCache.INSTANCE.AddUserGadgetPref(m_nCurrentUserID, nPortletID, strPreferenceName,
                            strPreferenceValue, Global.VARIANT_TYPE_STRING,
                            true, m_InternalSession, null);
                    }
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPreference",
                    "strPreferenceName", strPreferenceName, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void AddPreference(string strPreferenceName, XPDateTime xpdtPreferenceValue, int nPortletID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (0 == nPortletID)
                    {
                        PrefsCache.INSTANCE.AddUserPref(m_nCurrentUserID, strPreferenceName,
                            XPConvert.ToString(xpdtPreferenceValue), Global.VARIANT_TYPE_XPDATETIME,
                            true, m_InternalSession, null);
                    }
                    else
                    {
                        PrefsCache.INSTANCE.AddUserGadgetPref(m_nCurrentUserID, nPortletID, strPreferenceName,
                            XPConvert.ToString(xpdtPreferenceValue), Global.VARIANT_TYPE_XPDATETIME,
                            true, m_InternalSession, null);
                    }
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPreference",
                    "strPreferenceName", strPreferenceName, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void AddPreference(string strPreferenceName, object oPreferenceValue, int nPortletID)
        {
            try
            {
                // Dispatches on the runtime type to the typed overloads. A null value joins the
                // string branch and is passed through XPConvert.ToString. Types such as float,
                // long or decimal match none of the is tests and reach ThrowException with an
                // invalid-argument code.
                if (oPreferenceValue is int)
                {
                    AddPreference(strPreferenceName, XPConvert.ToInteger(oPreferenceValue), nPortletID);
                }
                else if (oPreferenceValue is double)
                {
                    AddPreference(strPreferenceName, XPConvert.ToDouble(oPreferenceValue), nPortletID);
                }
                else if (oPreferenceValue == null || oPreferenceValue is string)
                {
                    AddPreference(strPreferenceName, XPConvert.ToString(oPreferenceValue), nPortletID);
                }
                else if (oPreferenceValue is XPDateTime)
                {
                    AddPreference(strPreferenceName, (XPDateTime)oPreferenceValue, nPortletID);
                }
                else
                {
                    ThrowException("PTMyPortal.AddPersonalSetting: Invalid argument type.", unchecked((int)0x80070057));
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddPreference",
                    "strPreferenceName", strPreferenceName, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }
        // Pass in any NULLS in aoPreferenceValues during deletes.. we can ignore those.
        // FLAT API - bDeleteOldPreferences specifies whether the existing preferences should be deleted or not. Pass false if you want to leave the previous preferences that you added intact.
        public virtual void AssignPreferences(object[][] aoPreferenceNameValuePairs, bool bDeleteOldPreferences, int nPortletID)
        {
            try
            {
                // Expects two rows aligned by column: names in [0] and values in [1]. A null array
                // or an empty name row leaves both lists empty, so the call can at most delete old
                // preferences.
                bool isDeleteAllPreferences = false;
                if (null == aoPreferenceNameValuePairs || 0 == aoPreferenceNameValuePairs[0].Length)
                {
                    isDeleteAllPreferences = true;
                }

                XPArrayList owAllPrefNameList = new XPArrayList();
                XPArrayList oAllPrefValueList = new XPArrayList();
                if (!isDeleteAllPreferences)
                {
                    // Validated passed in parameters. Leave NULL values in aoPreferenceNameValuePairs[1]. Those will be skipped in the next block.
                    XPHashtable pPreferenceNameHash = new XPHashtable();
                    for (int loop = 0; loop < aoPreferenceNameValuePairs[0].Length; ++loop)
                    {
                        string strPrefName = (string)aoPreferenceNameValuePairs[0][loop];
                        // Names are validated before any transaction opens. An empty or repeated
                        // name reaches ThrowException with its column index; for example, names
                        // {a, b, a} fail at column 2.
                        if (null == strPrefName || 0 == strPrefName.Length)
                        {
                            ThrowException("Invalid empty name in array at column " + loop, unchecked((int)0x80004005));
                        }

                        if (pPreferenceNameHash.ContainsKey(strPrefName))
                        {
                            ThrowException("Invalid duplicate preference name at column " + loop, unchecked((int)0x80004005));
                        }

                        object oPrefValue = aoPreferenceNameValuePairs[1][loop];
                        owAllPrefNameList.Add(strPrefName);
                        oAllPrefValueList.Add(oPrefValue);
                        // Only the key matters here; the empty string value just makes the name
                        // visible to the duplicate test on later columns.
                        pPreferenceNameHash.PutElement(strPrefName, "");
                    }
                }

                lock (GetSynchronizeLock())
                {
                    // Deletion and all writes share pTransaction, so any exception rolls both back
                    // and the old preferences survive a failed replacement. The commit runs only
                    // after the loop finishes.
                    IOKDBTransaction pTransaction = m_InternalSession.BeginTrans();
                    try
                    {
                        int paramCount = 0;
                        if (bDeleteOldPreferences)
                        {
                            // Deletes this user's preferences for nPortletID with page number and
                            // page flag 0. With portlet 0 that is the user-level set that
                            // AddUserPref writes.
                            IOKDBCommand spToExecuteDelete = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery(
                                "PREFSQL_DELETE_PREFS_BY_GADGETID"));
                            spToExecuteDelete.SetInt(paramCount++, m_nCurrentUserID);
                            spToExecuteDelete.SetInt(paramCount++, nPortletID);
                            spToExecuteDelete.SetInt(paramCount++, 0);                                    // Page Number
                            spToExecuteDelete.SetInt(paramCount++, 0);                                    // Page Flag
                            spToExecuteDelete.Execute(pTransaction);
                        }

                        for (int loop = 0; loop < owAllPrefNameList.GetSize(); ++loop)
                        {
                            if (0 == nPortletID)
                            {
                                // The variant code comes from the value's runtime type through
                                // Global.GetVariantObjectType. The flag argument is the inverse of
                                // bDeleteOldPreferences, whereas the single-value AddPreference
                                // overloads always pass true.
                                PrefsCache.INSTANCE.AddUserPref(m_nCurrentUserID, (string)owAllPrefNameList.GetElement(loop),
                                    XPConvert.ToString(oAllPrefValueList.GetElement(loop)),
                                    Global.GetVariantObjectType(oAllPrefValueList.GetElement(loop)),
                                    !bDeleteOldPreferences, m_InternalSession, pTransaction);
                            }
                            else
                            {
                                PrefsCache.INSTANCE.AddUserGadgetPref(m_nCurrentUserID, nPortletID, (string)owAllPrefNameList.GetElement(loop),
                                    XPConvert.ToString(oAllPrefValueList.GetElement(loop)),
                                    Global.GetVariantObjectType(oAllPrefValueList.GetElement(loop)),
                                    !bDeleteOldPreferences, m_InternalSession, pTransaction);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Rollback comes before the rethrow. The outer catch then adds this
                        // method's own description to the wrapped exception.
                        m_InternalSession.RollbackTrans(pTransaction);
                        logger.Warn("Caught exception in PTPage.AssignPreferencesEx: " + XPException.ExceptionToString(ex));
                        throw XPException.GetInstance(ex);
                    }
                    m_InternalSession.CommitTrans(pTransaction);
                }

            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AssignPreferences",
                    "bDeleteOldPreferences", bDeleteOldPreferences, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void RemovePreference(string strPreferenceName, int nPortletID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (0 == nPortletID)
                    {
                        // Deletes through PrefsCache with a null transaction. Portlet 0 targets
                        // user-level preferences, and any other ID that gadget's preferences.
                        PrefsCache.INSTANCE.DeleteUserPref(m_nCurrentUserID, strPreferenceName,
                            m_InternalSession, null);
                    }
                    else
                    {
                        PrefsCache.INSTANCE.DeleteUserGadgetPref(m_nCurrentUserID, nPortletID,
                            strPreferenceName, m_InternalSession, null);
                    }
                }

            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.RemovePreference",
                    "strPreferenceName", strPreferenceName, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void RemovePreferences(string[] astrPreferenceNames, int nPortletID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Deletes the names one at a time within a single hold of the lock, with no
                    // shared transaction. A null array fails on its Length, and the catch below
                    // wraps that error.
                    for (int loop = 0; loop < astrPreferenceNames.Length; ++loop)
                    {
                        if (0 == nPortletID)
                        {
                            PrefsCache.INSTANCE.DeleteUserPref(m_nCurrentUserID,
                                astrPreferenceNames[loop], m_InternalSession, null);
                        }
                        else
                        {
                            PrefsCache.INSTANCE.DeleteUserGadgetPref(m_nCurrentUserID, nPortletID,
                                astrPreferenceNames[loop], m_InternalSession, null);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.RemovePreferences",
                    "astrPreferenceNames", astrPreferenceNames, "nPortletID", nPortletID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        /// <summary>
        /// Writes this user's stored preferences into a USERPREFERENCESCONTEXT element as four
        /// columns: portlet ID, name, value and value type. It reads PREFSQL_QUERY_PREFS directly
        /// rather than PrefsCache, and has no catch of its own, so database or migration errors
        /// reach the caller unwrapped.
        /// </summary>
        public virtual void ExportPreferences(IPTMigrationElement spME)
        {
            bool isContext = true;
            IOKDBCursor spCursor = m_InternalSession.CreateCursor(CommPkgSQL.GetQuery("PREFSQL_QUERY_PREFS"));
            spCursor.SetInt(0, m_nCurrentUserID);        // FormID
            spCursor.SetInt(1, 0);                        // WantPageNumber
            spCursor.SetInt(2, 0);                        // WantPageModuleNumber
            IOKDBResultSet pResult = spCursor.Open(-1);
            int rows = pResult.GetNumRows();
            int addRows = 0;

            XPHashtable mapPortletPrefs = new XPHashtable();
            // Rows are grouped by GadgetID, then by PrefName. A row with a nonzero PageNumber
            // whose name is already in that gadget's map has its value appended to the stored one;
            // other rows start or replace an entry. For example, rows (5, Color, page 0, "ab")
            // then (5, Color, page 1, "cd") export one entry "abcd". addRows counts entries and
            // sizes the output columns.
            for (int i = 0; i < rows; ++i)
            {
                IOKDBRow pRow = pResult.GetRow(i);
                int nPortlet = pRow.GetInt("GadgetID");
                string strPref = pRow.GetString("PrefName");
                int nPrefType = pRow.GetInt("PrefValueType");
                string strPrefValue = pRow.GetString("PrefValue");
                int nPageNum = pRow.GetInt("PageNumber");
                // Rows with a null value are dropped before any grouping or counting.
                if (null == strPrefValue)
                {
                    continue;
                }

                XPHashtable mapPrefs;
                if (mapPortletPrefs.ContainsKey(nPortlet))
                {
                    mapPrefs = (XPHashtable)mapPortletPrefs.GetElement(nPortlet);

                    if (nPageNum != 0)
                    {
                        if (mapPrefs.ContainsKey(strPref))
                        {
                            strPrefValue = XPConvert.ToString(((object[])mapPrefs.GetElement(strPref))[0]) + strPrefValue;
                        }
                        else
                        {
                            ++addRows;
                        }
                    }
                    else
                    {
                        ++addRows;
                    }
                    mapPrefs.PutElement(strPref, new object[] { strPrefValue, nPrefType });
                }
                else
                {
                    mapPrefs = new XPHashtable();
                    mapPrefs.PutElement(strPref, new object[] { strPrefValue, nPrefType });
                    ++addRows;
                }

                mapPortletPrefs.PutElement(nPortlet, mapPrefs);
            }

            // build the result set from the values in the hash table
            object[][] returnResultSet = new object[4][];
            // Column-major layout for PXARRAY2D_SAVE: four arrays of addRows entries. They are
            // filled by walking gadgets and then names, so one gadget's rows stay together, but
            // their order follows hashtable enumeration.
            for (int i = 0; i < 4; i++)
            {
                returnResultSet[i] = new object[addRows];
            }

            if (0 < addRows)
            {
                int i = 0;
                IXPEnumerator eNames = mapPortletPrefs.GetKeys();
                while (eNames.MoveNext())
                {
                    object portletKey = eNames.GetCurrent();
                    XPHashtable mapPrefs = (XPHashtable)mapPortletPrefs.GetElement(eNames.GetCurrent());
                    IXPEnumerator eForNames = mapPrefs.GetKeys();
                    while (eForNames.MoveNext())
                    {
                        returnResultSet[0][i] = portletKey;
                        returnResultSet[1][i] = eForNames.GetCurrent();
                        object[] valueArr = (object[])mapPrefs.GetElement(eForNames.GetCurrent());
                        returnResultSet[2][i] = valueArr[0];
                        returnResultSet[3][i] = valueArr[1];
                        i++;
                    }
                }
            }

            if (0 < returnResultSet.Length)
            {
                string[] strHeads =
                {
                    "PORTLETID", "PREFNAME", "PREFVALUE", "PREFVALUETYPE"
                };

                // Written even when addRows is 0, in which case the four columns are empty.
                spME.BeginComplexElement("USERPREFERENCESCONTEXT", isContext);
                MigrationHelpers.PXARRAY2D_SAVE(spME, "PREFERENCES", "PREFERENCE", strHeads, returnResultSet);
                spME.EndComplexElement("USERPREFERENCESCONTEXT");
            }
        }
        /// <summary>
        /// Reads the element written by ExportPreferences, if present. Each row is stored for this
        /// user through PrefsCache.AddPref with page 0 and PrefsCache.EMPTY_PREF_OBJECT_ID, keeping
        /// the exported portlet ID and type code. Values arrive already joined, so a preference
        /// exported from several page chunks comes back as one row. Nothing here deletes existing
        /// preferences first, and no transaction is used.
        /// </summary>
        public virtual void ImportPreferences(IPTMigrationElement spME)
        {
            bool isContext = false;

            if (spME.ChildElementExists("USERPREFERENCESCONTEXT"))
            {
                spME.BeginComplexElement("USERPREFERENCESCONTEXT", isContext);
                string[] strHeads =
                {
                    "PORTLETID", "PREFNAME", "PREFVALUE", "PREFVALUETYPE"
                };

                object[][] sRows = MigrationHelpers.PXARRAY2D_LOAD(spME, "PREFERENCES", "PREFERENCE", strHeads);

                // A null load skips the rows, but the element is still closed, keeping
                // BeginComplexElement and EndComplexElement balanced.
                if (null != sRows)
                {
                    // Row count is taken from the portlet column, so all four loaded columns are
                    // indexed to that length.
                    int numRow = sRows[0].Length;
                    for (int i = 0; i < numRow; ++i)
                    {
                        int nPortlet = XPConvert.ToInteger(sRows[0][i]);

                        string prefName = XPConvert.ToString(sRows[1][i]);
                        string prefValue = XPConvert.ToString(sRows[2][i]);
                        int nPrefType = XPConvert.ToInteger(sRows[3][i]);

                        PrefsCache.INSTANCE.AddPref(m_nCurrentUserID, nPortlet,
                            0, PrefsCache.EMPTY_PREF_OBJECT_ID, prefName, prefValue,
                            nPrefType, true, m_InternalSession, null);
                    }
                }
                spME.EndComplexElement("USERPREFERENCESCONTEXT");
            }
        }

        // Context Functions
        public virtual IPTQueryResult QueryActivityRights()
        {
            try
            {
                // Runs a new query on every call. Nothing is cached, unlike CheckForActivityRight.
                return PTActivitySecurityManager.QueryUserActivityRights(-1, m_InternalSession);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.QueryActivityRights");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        // Cache a whole set of activities you have rights to.
        public virtual bool CheckForActivityRight(string strActivityURI)
        {
            try
            {
                CheckCacheExpiration();

                lock (GetSynchronizeLock())
                {
                    // The first use after construction, a clear or an expiry loads every right
                    // once, with both property IDs OR-ed into the request mask. The ID map and the
                    // URI map are filled together, so either overload can answer from the same
                    // load. For example, rights (7, "a/b") and (9, "c") make "a/b" and 9 true and
                    // "x" false.
                    if (!m_bCurrentActivityRightsInitialized)
                    {
                        IPTQueryResult theRights = PTActivitySecurityManager.QueryUserActivityRights(PT_PROPIDS.PT_PROPID_ACTIVITY_URI | PT_PROPIDS.PT_PROPID_OBJECTID, m_InternalSession);

                        for (int nLoop = 0; nLoop < theRights.RowCount(); nLoop++)
                        {
                            int nActivityID = theRights.ItemAsInt(nLoop, PT_PROPIDS.PT_PROPID_OBJECTID);
                            string strActivityURI_Local = theRights.ItemAsString(nLoop, PT_PROPIDS.PT_PROPID_ACTIVITY_URI);

                            // Build a hash of each right keyed by activityID
                            m_mapCurrentActivityIDs.PutElement(nActivityID, true);

                            // Find out if the URI is in the set
                            m_mapCurrentActivityURIs.PutElement(strActivityURI_Local, true);
                        }
                        m_bCurrentActivityRightsInitialized = true;
                    }

                    // check to see if a URI exists in the hash
                    object oTest = m_mapCurrentActivityURIs.GetElement(strActivityURI);

                    return (oTest != null);
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.CheckForActivityRight",
                    "strActivityURI", strActivityURI);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual bool CheckForActivityRight(int iActivityID)
        {
            try
            {
                CheckCacheExpiration();

                // This overload decides whether to reload by the emptiness of the ID map and does
                // not set m_bCurrentActivityRightsInitialized. When the query returns no rows, the
                // map stays empty and the next call queries again.
                lock (GetSynchronizeLock())
                {
                    // init the activity cache if it's not already been initialized
                    if (m_mapCurrentActivityIDs.IsEmpty())
                    {
                        IPTQueryResult theRights = PTActivitySecurityManager.QueryUserActivityRights(PT_PROPIDS.PT_PROPID_ACTIVITY_URI | PT_PROPIDS.PT_PROPID_OBJECTID, m_InternalSession);

                        for (int nLoop = 0; nLoop < theRights.RowCount(); nLoop++)
                        {
                            int nActivityID = theRights.ItemAsInt(nLoop, PT_PROPIDS.PT_PROPID_OBJECTID);
                            string strActivityURI_Local = theRights.ItemAsString(
                                nLoop, PT_PROPIDS.PT_PROPID_ACTIVITY_URI);

                            // Build a hash of each right keyed by activityID
                            m_mapCurrentActivityIDs.PutElement(nActivityID, true);

                            // Find out if the URI is in the set
                            m_mapCurrentActivityURIs.PutElement(strActivityURI_Local, true);
                        }
                    }

                    // check to see if a activity ID exists in the hash
                    object oTest = m_mapCurrentActivityIDs.GetElement(iActivityID);
                    return (oTest != null);
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.CheckForActivityRight",
                    "iActivityID", iActivityID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        // the community ID / page ID is now embedded in the app data state object
        public virtual IPTMyPortalGadgetContent QueryHeaderAndFooter(object AppDataStateObject,
            string strUserInterfaceID, int lMode, bool bReturnAllGadgets)
        {
            try
            {
                // AppDataStateObject must be an IPTState, or the cast fails and the catch wraps
                // the error. A positive community ID wins and binds the content to that community.
                // Otherwise a positive page ID binds it to this user's My Pages container, and
                // failing both, page and class 0 are passed with the user ID. For example,
                // community 0 and page 12 take the My Pages branch.
                PTMyPortalGadgetContent theContent = new PTMyPortalGadgetContent();
                int nCommunity = ((IPTState)AppDataStateObject).GetAsInt(DalriliaExtensibility.PT_COMMUNITY_ID_KEY);
                int nPage = ((IPTState)AppDataStateObject).GetAsInt(DalriliaExtensibility.PT_PAGE_ID_KEY);
                if (nCommunity > 0)
                {
                    theContent.Init(m_InternalSession, nPage, PT_CLASSIDS.PT_COMMUNITY_ID,
                        nCommunity, false, null, AppDataStateObject, strUserInterfaceID, lMode);
                }
                else if (nPage > 0)
                {
                    theContent.Init(m_InternalSession, nPage, PT_CLASSIDS.PT_MYPAGESCONTAINER_ID,
                        m_nCurrentUserID, false, null, AppDataStateObject, strUserInterfaceID, lMode);
                }
                else
                {
                    theContent.Init(m_InternalSession, 0, 0, m_nCurrentUserID, false, null, AppDataStateObject, strUserInterfaceID, lMode);
                }
                return theContent;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.QueryHeaderAndFooter",
                    "AppDataStateObject", AppDataStateObject, "strUserInterfaceID", strUserInterfaceID,
                    "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }


        public virtual IPTSubPortalInfo GetCurrentUserCachedSubPortalInfo()
        {
            try
            {
                // A new PTSubPortalInfo is initialised on every call. With an override set, a
                // PTException from its Init falls back to the default subportal and resets the
                // override to -1, so the failing ID is not tried again. Other exception types go
                // to the outer wrap instead.
                PTSubPortalInfo curSubPortalInfo = new PTSubPortalInfo();

                if (-1 == m_nOverrideUserSubPortalID)
                {
                    curSubPortalInfo.Init(m_nDefaultUserSubPortalID, m_InternalSession);
                }
                else
                {
                    try
                    {
                        curSubPortalInfo.Init(m_nOverrideUserSubPortalID, m_InternalSession);
                    }
                    catch (PTException)
                    {
                        curSubPortalInfo.Init(m_nDefaultUserSubPortalID, m_InternalSession);
                        m_nOverrideUserSubPortalID = -1;
                    }
                }
                return curSubPortalInfo;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentUserCachedSubPortalInfo");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void SetOverrideSubportal(int nSubportalID)
        {
            try
            {
                // Stores any ID without checking it; GetCurrentUserCachedSubPortalInfo finds a bad
                // one on its next call. Passing -1 removes the override.
                m_nOverrideUserSubPortalID = nSubportalID;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.SetOverrideSubportal",
                    "nSubportalID", nSubportalID);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual string GetCurrentUserLoginName()
        {
            try
            {
                return m_strLoginName;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.GetCurrentUserLoginName");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        // session preference related methods
        public virtual void SetSessionPreferenceChangeCallback(IPTSessionPrefChangeNotification ptSessionPrefChangeNotification)
        {
            // Replaces any earlier callback, and null turns notifications off. Clones never
            // inherit it.
            m_ptSessionPrefsChange = ptSessionPrefChangeNotification;
        }

        public virtual bool AddSessionPreference(string strSessionPreference, string strValue)
        {
            try
            {
                // Delegates with encoding off, so the name and value are stored exactly as given.
                return AddSessionPreference(strSessionPreference, strValue, false);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddSessionPreference", strSessionPreference);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual bool AddSessionPreference(string strSessionPreference, string strValue, bool bCSPEncode)
        {
            try
            {
                // A null name, a null value or an empty name is ignored and still reported as
                // success. An empty value removes the preference instead of storing it.
                if (null == strSessionPreference || null == strValue || 0 == strSessionPreference.Length)
                {
                    return true;
                }

                if (0 == strValue.Length)
                {
                    RemoveSessionPreference(strSessionPreference, bCSPEncode);
                    return true;
                }

                if (bCSPEncode)
                {
                    // Once encoded with WSTR2PercentU, the name only matches lookups made with the
                    // same encoding flag. The size below is measured on the encoded strings.
                    strSessionPreference = CharsetConverter.WSTR2PercentU(strSessionPreference);
                    strValue = CharsetConverter.WSTR2PercentU(strValue);
                }

                // The size change counts two per character. A new entry adds name plus value; a
                // replacement swaps the old value length for the new. For example, a new "theme" =
                // "dark" adds 2*5 + 2*4 = 18, and changing it to "light" adds 2*5 - 2*4 = 2. The
                // map read here happens outside the lock.
                string oldValue = (string)m_mapSessionPrefs.GetElement(strSessionPreference);
                int iSizeDiff = 0;
                if (null != oldValue)
                {
                    iSizeDiff -= (oldValue.Length * 2);
                }

                iSizeDiff += (strValue.Length * 2);
                if (null == oldValue)
                {
                    iSizeDiff += (strSessionPreference.Length * 2);
                }

                // Over the budget, nothing is stored, a warning naming the login is logged and
                // false is returned. Any existing value stays as it was.
                if (m_iSessionPrefsSize + iSizeDiff > m_iSessionPrefsLimit)
                {
                    logger.Warn("Not setting session preference " + strSessionPreference + ", since the user " + m_strLoginName + " has already went past the session prefs limit. Session prefs limit can be increased in PortalConfig.xml, under SessionPreferences category.");
                    return false;
                }

                lock (GetSynchronizeLock())
                {
                    m_mapSessionPrefs.PutElement(strSessionPreference, strValue);
                }
                // The total is updated after the lock is released. The callback fires only for
                // stored values, after the map write.
                m_iSessionPrefsSize += iSizeDiff;

                if (null != m_ptSessionPrefsChange)
                {
                    m_ptSessionPrefsChange.OnSessionPrefAdd(strSessionPreference, strValue);
                }

                return true;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddSessionPreference",
                    strSessionPreference, bCSPEncode);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual bool AddSessionPreferences(string[][] arrPrefNameValues, bool bCSPEncode)
        {
            try
            {
                // With bCSPEncode the pairs are encoded in place in the caller's array. The
                // per-pair adds below use the two-argument overload, which does not encode, so
                // nothing is encoded twice.
                if (bCSPEncode)
                {
                    for (int loop = 0; loop < arrPrefNameValues.Length; ++loop)
                    {
                        string strPrefName = arrPrefNameValues[loop][0];
                        string strPrefValue = arrPrefNameValues[loop][1];
                        if (null != strPrefName)
                        {
                            strPrefName = CharsetConverter.WSTR2PercentU(strPrefName);
                        }

                        if (null != strPrefValue)
                        {
                            strPrefValue = CharsetConverter.WSTR2PercentU(strPrefValue);
                        }

                        arrPrefNameValues[loop][0] = strPrefName;
                        arrPrefNameValues[loop][1] = strPrefValue;
                    }
                }

                // Check if we can safely add all the prefs without hitting the limit
                int iSizeDiff = 0;
                // Estimates the change for the whole batch before writing anything, so a batch
                // over the budget stores none of its pairs. A pair with an empty or null value
                // counts as removing its name and any old value. Pairs with null or empty names
                // are not counted.
                for (int loop = 0; loop < arrPrefNameValues.Length; ++loop)
                {
                    string strPrefName = arrPrefNameValues[loop][0];
                    string strPrefValue = arrPrefNameValues[loop][1];

                    if (null != strPrefName && strPrefName.Length > 0)
                    {
                        string oldValue = (string)m_mapSessionPrefs.GetElement(strPrefName);
                        if (null != oldValue)
                        {
                            iSizeDiff -= (oldValue.Length * 2);
                        }

                        if (null == strPrefValue || 0 == strPrefValue.Length)
                        {
                            iSizeDiff -= (strPrefName.Length * 2);
                        }
                        else
                        {
                            iSizeDiff += (strPrefValue.Length * 2);
                            if (null == oldValue)
                            {
                                iSizeDiff += (strPrefName.Length * 2);
                            }
                        }
                    }
                }

                if (m_iSessionPrefsSize + iSizeDiff > m_iSessionPrefsLimit)
                {
                    logger.Warn("Not setting session preferences, since the user " + m_strLoginName + " has already went past the session prefs limit. Session prefs limit can be increased in PortalConfig.xml, under SessionPreferences category.");
                    return false;
                }

                // Each pair passes through AddSessionPreference, which checks the budget again and
                // fires the callback per pair. Its boolean result is not inspected, so this method
                // returns true once the batch estimate passes.
                for (int loop = 0; loop < arrPrefNameValues.Length; ++loop)
                {
                    string strPrefName = arrPrefNameValues[loop][0];
                    string strPrefValue = arrPrefNameValues[loop][1];
                    if (null != strPrefName)
                    {
                        AddSessionPreference(strPrefName, strPrefValue);
                    }
                }
                return true;

            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.AddSessionPreferences", bCSPEncode);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void RemoveSessionPreference(string strSessionPreference)
        {
            try
            {
                RemoveSessionPreference(strSessionPreference, false);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.RemoveSessionPreference",
                    strSessionPreference);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual void RemoveSessionPreference(string strSessionPreference, bool bCSPEncode)
        {
            try
            {
                // Null or empty names are ignored without calling the callback.
                if (null == strSessionPreference || 0 == strSessionPreference.Length)
                {
                    return;
                }

                if (bCSPEncode)
                {
                    strSessionPreference = CharsetConverter.WSTR2PercentU(strSessionPreference);
                }

                string oldValue;
                lock (GetSynchronizeLock())
                {
                    // Reading and removing happen in one hold of the lock, so the size below
                    // matches what was actually removed.
                    oldValue = (string)m_mapSessionPrefs.GetElement(strSessionPreference);
                    m_mapSessionPrefs.RemoveElement(strSessionPreference);
                }

                if (null != oldValue)
                {
                    // Reverses what AddSessionPreference added. For example, removing "theme" =
                    // "light" subtracts 2*5 + 2*5 = 20.
                    int iSizeDiff = strSessionPreference.Length * 2 + oldValue.Length * 2;
                    m_iSessionPrefsSize -= iSizeDiff;
                }

                // The callback fires even when the name was not present, in that case with nothing
                // removed.
                if (null != m_ptSessionPrefsChange)
                {
                    m_ptSessionPrefsChange.OnSessionPrefRemove(strSessionPreference);
                }
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.RemoveSessionPreference", strSessionPreference, bCSPEncode);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual string[][] LookupSessionPreferences(string[] astrPreferenceNames)
        {
            try
            {
                return LookupSessionPreferences(astrPreferenceNames, false);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.LookupSessionPreferences");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual string[][] LookupSessionPreferences(string[] astrPreferenceNames, bool bCSPEncode)
        {
            try
            {
                // Returns null for a null or empty name list. Otherwise the result has two rows:
                // row 0 echoes the names exactly as passed, and row 1 holds the values, null for
                // missing entries or null names.
                if (null == astrPreferenceNames || 0 == astrPreferenceNames.Length)
                {
                    return null;
                }

                int iSize = astrPreferenceNames.Length;

                string[][] arrReturnPrefs = new string[2][];
                for (int loop = 0; loop < 2; ++loop)
                {
                    arrReturnPrefs[loop] = new string[iSize];
                }

                lock (GetSynchronizeLock())
                {
                    for (int loop = 0; loop < iSize; ++loop)
                    {
                        string strPrefName = astrPreferenceNames[loop];
                        string strPrefName2;
                        if (bCSPEncode)
                        {
                            strPrefName2 = CharsetConverter.WSTR2PercentU(strPrefName);
                        }
                        else
                        {
                            strPrefName2 = strPrefName;
                        }
                        arrReturnPrefs[0][loop] = strPrefName;

                        if (null != strPrefName)
                        {
                            // With bCSPEncode the lookup uses the encoded name, and the stored
                            // value is decoded back with PercentUtoBSTR. Without it, the value is
                            // returned as stored.
                            string oldValue = (string)m_mapSessionPrefs.GetElement(strPrefName2);
                            if (bCSPEncode && null != oldValue)
                            {
                                // This object needs the ability to expand the XPStringBuilder and it needs to be owned, we need its contents not its refrence
                                XPStringBuilder decodedString = new XPStringBuilder(oldValue.Length * 2);
                                CharsetConverter.PercentUtoBSTR(oldValue, decodedString);
                                arrReturnPrefs[1][loop] = decodedString.ToString();
                            }
                            else
                            {
                                arrReturnPrefs[1][loop] = oldValue;
                            }
                        }
                    }
                }

                return arrReturnPrefs;
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.LookupSessionPreferences", bCSPEncode);
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        public virtual string[][] LookupSessionPreference(string strSessionPreferenceName)
        {
            try
            {
                // Single-name form, which always uses the non-encoding lookup.
                string[] arrPrefNames = { strSessionPreferenceName };
                return LookupSessionPreferences(arrPrefNames);
            }
            catch (System.Exception exc)
            {
                string sErrorInfo = Global.DescribeFuncForError(exc, "PTSessionInfo.LookupSessionPreference");
                logger.Warn(exc, sErrorInfo);
                throw XPException.GetInstance(sErrorInfo, exc);
            }
        }

        /// <summary>
        /// Called from the constructor. It reads the user's row and takes the admin folder and
        /// subportal from it. A subportal of 0, or one equal to
        /// PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER, is replaced by
        /// PT_ADMIN_FOLDER_TYPE_DEFAULTSUBPORTALFOLDER. When no row exists the method calls
        /// ThrowException, and the default subportal constant is also chosen on that path.
        /// </summary>
        private void InitSubPortalAndAdminFolder()
        {
            // GET_USER_SUB_PORTAL_AND_ADMIN_FOLDER
            string szSQLStatement = CorePkgSQL.GetQuery("GET_USER_SUB_PORTAL_AND_ADMIN_FOLDER");

            // Get the subportal.
            IOKDBCursor pCursor = m_InternalSession.CreateCursor(szSQLStatement);
            pCursor.SetInt(0, m_nCurrentUserID);

            IOKDBResultSet pRSet = pCursor.Open(1);
            bool bSubPortalFound = false;
            if (!pRSet.IsEmpty())
            {
                IOKDBRow spIOKDBRow = pRSet.GetRow(0);

                m_nCurrentUserAdminFolderID = spIOKDBRow.GetInt("FOLDERID");

                m_nDefaultUserSubPortalID = spIOKDBRow.GetInt("SUBPORTALID");

                if (0 != m_nDefaultUserSubPortalID && PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER != m_nDefaultUserSubPortalID)
                {
                    bSubPortalFound = true;
                }
            }
            else
            {
                ThrowException("PTSessionInfo.InitSubPortalAndAdminFolder(): Could not find user's subportal info in PTUsers/PTAdminFolders tables.", unchecked((int)0x80004005));
            }

            if (!bSubPortalFound)
            {
                m_nDefaultUserSubPortalID = PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_DEFAULTSUBPORTALFOLDER;
            }
        }

        /// <summary>
        /// Loads the flattened group IDs once, guarded by m_bUserGroupsInitialized. It takes the
        /// lock itself, and callers that already hold it re-enter without blocking.
        /// </summary>
        private void InitUserGroupInfo()
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bUserGroupsInitialized)
                {
                    IPTQueryResult resultFlattenedGroups = PTUser.InternalQueryFlattenedGroups(m_nCurrentUserID, m_InternalSession);

                    XPArrayList theList = new XPArrayList();

                    for (int loop = 0; loop < resultFlattenedGroups.RowCount(); loop++)
                    {
                        // Each object ID is added as returned, then Global.ConvertToIntArray turns
                        // the list into the int array the admin check scans.
                        theList.Add(resultFlattenedGroups.ItemAsObject(loop, PT_PROPIDS.PT_PROPID_OBJECTID));
                    }

                    m_arrCurrentUserGroupIDs = Global.ConvertToIntArray(theList);
                    m_bUserGroupsInitialized = true;
                }
            }
        }

        /// <summary>
        /// Flushes every lazy cache of this session together once more than
        /// g_EndUserObjectCacheTimeoutMS has passed since m_lCachesLastUpdated, then stamps the
        /// time again. For example, with a stamp at 5,000,000 ms the caches survive until a check
        /// after 6,200,000 ms. Session preferences and the subportal override are never flushed
        /// here. Expiry is tested only when a caller invokes this method.
        /// </summary>
        private void CheckCacheExpiration()
        {
            long lCurMS = XPSystem.GetCurrentTimeMilliSec();

            lock (GetSynchronizeLock())
            {
                long lNeedToFlushCachesIfOlder = m_lCachesLastUpdated + g_EndUserObjectCacheTimeoutMS;

                if (lNeedToFlushCachesIfOlder < lCurMS)
                {
                    logger.Info("CheckCacheExpiration: personal caches for user {0} have expired.  Will clear out this user's caches.", m_nCurrentUserID);
                    // Clear all caches here
                    ClearCurrentCommunityMembershipCache();
                    // Each clear method takes the same lock again, which the holding thread
                    // re-enters without blocking.
                    ClearCurrentMyPagesCache();
                    ClearCurrentActivityRightsCache();
                    ClearSearchablePropertyCache();
                    ClearGroupMembershipCache();
                    ClearCollabRoleCache();
                    ClearGadgetAccessCache();
                    ClearWebServiceAccessCache();
                    ClearCurrentUserCachedPluggablePages();

                    m_lCachesLastUpdated = XPSystem.GetCurrentTimeMilliSec();
                }
            }
        }
        /// <summary>
        /// The next GetCurrentCollabRoleMemberships call queries again.
        /// </summary>
        private void ClearCollabRoleCache()
        {
            lock (GetSynchronizeLock())
            {
                m_bCollabRoleMembershipInitialized = false;
                m_arrCurrentCollabRoleMemberships = new int[0];
            }
        }
        private void ClearGroupMembershipCache()
        {
            lock (GetSynchronizeLock())
            {
                // Resetting the flag makes the next InitUserGroupInfo call reload the group IDs
                // and replace m_arrCurrentUserGroupIDs.
                m_bUserGroupsInitialized = false;
                m_arrCurrentCollabRoleMemberships = new int[0];
            }
        }
        private void ClearGadgetAccessCache()
        {
            lock (GetSynchronizeLock())
            {
                // Emptying the map sends every later gadget check back to PTGadgetManager until
                // results are stored again.
                m_mapGadgetAccess.Clear();
            }
        }
        private void ClearWebServiceAccessCache()
        {
            lock (GetSynchronizeLock())
            {
                // Emptying the map sends every later web-service check back to
                // PTWebServiceManager.
                m_mapWebServiceAccess.Clear();
            }
        }

        /// <summary>
        /// Builds a copy bound to another InternalSession through the private constructor, so no
        /// database query runs. Int arrays are duplicated and hashtables cloned, so later loads or
        /// clears on either object leave the other's arrays and maps alone. The three query results
        /// are shared by reference. The copied timestamp makes the clone expire on the same
        /// schedule.
        /// </summary>
        public virtual PTSessionInfo InternalCloneSessionInfo(InternalSession pInternalSession)
        {
            PTSessionInfo thisClone = new PTSessionInfo();

            thisClone.m_InternalSession = pInternalSession;
            thisClone.m_bCollabRoleMembershipInitialized = m_bCollabRoleMembershipInitialized;
            thisClone.m_bCurrentActivityRightsInitialized = m_bCurrentActivityRightsInitialized;
            thisClone.m_bSearchablePropertiesInitialized = m_bSearchablePropertiesInitialized;
            thisClone.m_bUserGroupsInitialized = m_bUserGroupsInitialized;
            thisClone.m_lCachesLastUpdated = m_lCachesLastUpdated;
            thisClone.m_nCurrentUserAdminFolderID = m_nCurrentUserAdminFolderID;
            thisClone.m_nCurrentUserID = m_nCurrentUserID;
            thisClone.m_nCurrentUserType = m_nCurrentUserType;
            thisClone.m_nDefaultUserSubPortalID = m_nDefaultUserSubPortalID;
            thisClone.m_nOverrideUserSubPortalID = m_nOverrideUserSubPortalID;
            thisClone.m_strAuthUniqueName = m_strAuthUniqueName;
            thisClone.m_strLoginName = m_strLoginName;
            thisClone.m_strUserName = m_strUserName;

            thisClone.m_arrCurrentCollabRoleMemberships = Global.DuplicateIntArray(m_arrCurrentCollabRoleMemberships);
            thisClone.m_arrCurrentSearchableProperties = Global.DuplicateIntArray(m_arrCurrentSearchableProperties);
            thisClone.m_arrCurrentUserGroupIDs = Global.DuplicateIntArray(m_arrCurrentUserGroupIDs);

            thisClone.m_mapCurrentActivityIDs = (XPHashtable)m_mapCurrentActivityIDs == null ? null : (XPHashtable)m_mapCurrentActivityIDs.Clone();
            thisClone.m_mapCurrentActivityURIs = (XPHashtable)m_mapCurrentActivityURIs == null ? null : (XPHashtable)m_mapCurrentActivityURIs.Clone();
            thisClone.m_mapGadgetAccess = (XPHashtable)m_mapGadgetAccess == null ? null : (XPHashtable)m_mapGadgetAccess.Clone();
            thisClone.m_mapSessionPrefs = (XPHashtable)m_mapSessionPrefs == null ? null : (XPHashtable)m_mapSessionPrefs.Clone();
            thisClone.m_mapWebServiceAccess = (XPHashtable)m_mapWebServiceAccess == null ? null : (XPHashtable)m_mapWebServiceAccess.Clone();

            thisClone.m_qrCurrentCommunityMembership = m_qrCurrentCommunityMembership;
            thisClone.m_qrCurrentMyPages = m_qrCurrentMyPages;
            thisClone.m_qrCurrentPluggablePages = m_qrCurrentPluggablePages;

            // The budget is copied rather than recomputed, so the clone keeps its source's guest
            // or regular limit without a config lookup.
            thisClone.m_iSessionPrefsLimit = m_iSessionPrefsLimit;

            // Do not copy the property change event callbacks because
            // the callbacks all operate on a specific session

            return thisClone;
        }

        /// <summary>
        /// Reads the sessionprefs component from the static config context. When it is missing
        /// (OKConfigItemNotFoundException), the built-in defaults apply. Guests read
        /// GuestSessionPrefBytesTotal and everyone else UserSessionPrefBytesTotal, each with its
        /// default passed in. For example, a regular user with no component gets 200000. Other
        /// exceptions from the lookup propagate to the constructor.
        /// </summary>
        private int GetSessionPrefsLimit()
        {
            bool bConfigFound = true;
            IOKComponent comp = null;
            try
            {
                comp = InternalSession.GetConfigContext().getComponentByType(
                    "http://www.dalrilia.com/config/component/types/portal/sessionprefs");
            }
            catch (OKConfigItemNotFoundException)
            {
                bConfigFound = false;
            }

            int iRetVal = 0;
            if (bConfigFound)
            {
                if (CheckCurrentUserIsGuest())
                {
                    iRetVal = comp.getSettingValue("GuestSessionPrefBytesTotal", iGuestUserSessionPrefsDefaultLimit);
                }
                else
                {
                    iRetVal = comp.getSettingValue("UserSessionPrefBytesTotal", iRegularUserSessionPrefsDefaultLimit);
                }
            }
            else
            {
                if (CheckCurrentUserIsGuest())
                {
                    iRetVal = iGuestUserSessionPrefsDefaultLimit;
                }
                else
                {
                    iRetVal = iRegularUserSessionPrefsDefaultLimit;
                }
            }

            return iRetVal;
        }
    }
}
