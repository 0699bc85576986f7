/*
 * Implements the community object of the portal server: a page container whose pages live in the
 * community's admin folder, with persisted settings for owner info, mandatory tab order, community
 * template, header and footer gadgets, site map root and template inheritance. Instance methods
 * take the object's synchronize lock, check access levels through the community, page and
 * user-group managers, and run named SQL from CommPkgSQL. After membership or page edits they bump
 * the community's last-modified entry in CommunityInfoCache. Static helpers do the same kind of
 * work for callers without an instance: joining and quitting, building pages from a community
 * template's page templates, weekly housekeeping, portlet and group remapping, and an upgrade
 * pass. Export and Import carry the settings, the mandatory group list and the pages through a
 * migration element, and the public instance methods log any failure and rethrow it wrapped in an
 * XPException.
 */
namespace com.dalrilia.server.impl.community
{
    using System;
    using System.Threading;

    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openlog;
    using com.dalrilia.server.impl.admin;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.jobs;
    using com.dalrilia.server.impl.migration;
    using com.dalrilia.server.impl.users;
    using com.dalrilia.server.marshalers;

    /// <summary>
    /// Community object with class ID 512; the same number marks communities in the audit calls, in
    /// the localization of subcommunity and membership rows, and in the check inside
    /// UpdateCommunityCache. The protected overrides below give PTBasePageContainer this
    /// container's page limit, page folder, page queries, access checks and cache update. The
    /// public methods hold the community's own settings and take GetSynchronizeLock for each call.
    /// </summary>
    public class PTCommunity : PTBasePageContainer, IPTCommunity, IPTPageContainer, IPTPreferencesContext, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        /// <summary>
        /// Free text saved as OWNERINFO; new communities start with an empty string, and a load
        /// without the key also gives an empty string.
        /// </summary>
        string m_strOwnerInfo;
        /// <summary>
        /// Saved as MANDATORYTABORDER; starts at 4 and falls back to 4 on load and on import.
        /// SetMandatoryTabOrder stores any integer without a range check.
        /// </summary>
        int m_nMandatoryTabOrder;
        /// <summary>
        /// Zero means no template: SetCommunityTemplateID skips the select-access check for 0, and
        /// Export still writes the value as a migration reference.
        /// </summary>
        int m_nCommunityTemplateID;
        /// <summary>
        /// Set to 1 when a positive template ID is replaced by a different one, either by
        /// SetCommunityTemplateID or by Import; saved as COMMTEMPCHANGED.
        /// </summary>
        int m_nCommTempIDChanged;

        /// <summary>
        /// Governs how SetHeaderID and SetFooterID treat negative IDs: while true, a negative value
        /// is stored as given; when SetInheritCommunityTemplate switches it to false, the stored
        /// negatives are converted. A load without INHERITCOMMTEMP gives false, while the
        /// constructor starts with true.
        /// </summary>
        bool m_bInheritCommunityTemplate;
        bool m_bDeletingFolder;
        /// <summary>
        /// Site map root folder ID; 0 means not yet known, and GetSiteMapRoot then looks it up in
        /// the database and keeps the result here.
        /// </summary>
        int m_nSiteMapRootID;
        /// <summary>
        /// Opened site map folder cached by GetSiteMapRoot; Serialize does not write it, so it
        /// exists only on this in-memory object.
        /// </summary>
        IPTSiteMapFolder m_spSiteMapRoot;
        /// <summary>
        /// Header and footer gadget IDs share one encoding: positive is a real gadget, 0 is none,
        /// and while the template is inherited a negative value may be held. Once inheritance is
        /// off, -1 becomes 0 and -n becomes n, so -42 ends up as 42.
        /// </summary>
        int m_nFooterID;
        int m_nHeaderID;

        bool m_bSiteMapDisabled;
        /// <summary>
        /// Set to 1 by Import when GetLockState returns 2, and written as NEWLYCREATEDBYMIGRATION
        /// by Serialize.
        /// </summary>
        int m_lNewlyCreatedByMigration;

        /// <summary>
        /// Shared by the instance and static methods; every public instance method sends its
        /// failure message here as a warning before rethrowing.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.Community, typeof(PTCommunity));

        /// <summary>
        /// Creates an unsaved community named "New Community" with defaults for every field and
        /// marks it dirty. The defaults match the fallbacks that Serialize uses on load, apart from
        /// the inherit flag, which starts true here.
        /// </summary>
        public PTCommunity(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
        {
            SetName("New Community");
            SetDescription("");
            SetDirty(true);
            m_strOwnerInfo = "";
            m_nMandatoryTabOrder = 4;
            m_nCommunityTemplateID = 0;
            m_nCommTempIDChanged = 0;
            m_bInheritCommunityTemplate = true;
            m_bDeletingFolder = false;
            m_nSiteMapRootID = 0;
            m_nFooterID = 0;
            m_nHeaderID = 0;
            m_bSiteMapDisabled = false;
            m_lNewlyCreatedByMigration = 0;
        }

        /// <summary>
        /// The base class serializes its own state first, in both directions, and then this class
        /// writes or reads its keys. Booleans go out as 1 or 0 and come back as true for any
        /// nonzero value, so a stored 2 reads back as true. On load each missing key falls back to
        /// a default: an empty string for owner info, 4 for the tab order, and 0 or false for the
        /// rest.
        /// </summary>
        public override void Serialize(IXPPropertyBag spBag, bool bStoring)
        {
            base.Serialize(spBag, bStoring);
            if (bStoring)
            {
                PTBasePersist.PXSTRING_SAVE(spBag, "OWNERINFO", m_strOwnerInfo);
                PTBasePersist.PXINT_SAVE(spBag, "MANDATORYTABORDER", m_nMandatoryTabOrder);
                PTBasePersist.PXINT_SAVE(spBag, "COMMTEMPID", m_nCommunityTemplateID);
                PTBasePersist.PXINT_SAVE(spBag, "COMMTEMPCHANGED", m_nCommTempIDChanged);
                PTBasePersist.PXINT_SAVE(spBag, "INHERITCOMMTEMP", m_bInheritCommunityTemplate ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "DELETINGFOLDER", m_bDeletingFolder ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "SITEMAPROOTID", m_nSiteMapRootID);
                PTBasePersist.PXINT_SAVE(spBag, "FOOTERID", m_nFooterID);
                PTBasePersist.PXINT_SAVE(spBag, "HEADERID", m_nHeaderID);
                PTBasePersist.PXINT_SAVE(spBag, "SITEMAPDISABLED", m_bSiteMapDisabled ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "NEWLYCREATEDBYMIGRATION", m_lNewlyCreatedByMigration);
            }
            else
            {
                m_strOwnerInfo = PTBasePersist.PXSTRING_LOAD(spBag, "OWNERINFO", "");
                m_nMandatoryTabOrder = PTBasePersist.PXINT_LOAD(spBag, "MANDATORYTABORDER", 4);
                m_nCommunityTemplateID = PTBasePersist.PXINT_LOAD(spBag, "COMMTEMPID", 0);
                m_nCommTempIDChanged = PTBasePersist.PXINT_LOAD(spBag, "COMMTEMPCHANGED", 0);
                m_bInheritCommunityTemplate = PTBasePersist.PXINT_LOAD(spBag, "INHERITCOMMTEMP", 0) != 0;
                m_bDeletingFolder = PTBasePersist.PXINT_LOAD(spBag, "DELETINGFOLDER", 0) != 0;
                m_nSiteMapRootID = PTBasePersist.PXINT_LOAD(spBag, "SITEMAPROOTID", 0);
                m_nFooterID = PTBasePersist.PXINT_LOAD(spBag, "FOOTERID", 0);
                m_nHeaderID = PTBasePersist.PXINT_LOAD(spBag, "HEADERID", 0);
                m_bSiteMapDisabled = PTBasePersist.PXINT_LOAD(spBag, "SITEMAPDISABLED", 0) != 0;
            }
        }

        /// <summary>
        /// Returns 25 as this container's maximum page count.
        /// </summary>
        protected override int GetMaxPages()
        {
            return 25;
        }

        /// <summary>
        /// Community pages live in the community's admin folder; both page queries bind this ID,
        /// and Import creates new pages in the same folder.
        /// </summary>
        protected override int GetPageFolderID()
        {
            return GetAdminFolderID();
        }

        /// <summary>
        /// Binds the page folder ID and then the current user ID, in the order
        /// COMMUNITYSQL_QUERY_ALL_PAGES expects its parameters. The cursor is created before the
        /// lock is taken; only the binding and the Open call run while it is held.
        /// </summary>
        protected override IOKDBResultSet QueryAllPages()
        {
            int paramIndex = 0;
            IOKDBCursor cursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("COMMUNITYSQL_QUERY_ALL_PAGES"));
            object synchronizeLock;
            Monitor.Enter(synchronizeLock = GetSynchronizeLock());
            IOKDBResultSet result;
            try
            {
                cursor.SetInt(paramIndex++, GetPageFolderID());
                cursor.SetInt(paramIndex++, GetSession().GetSessionInfo().GetCurrentUserID());
                result = cursor.Open(-1);
            }
            finally
            {
                Monitor.Exit(synchronizeLock);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as QueryAllPages for one page: binds the page ID, the folder ID and the
        /// current user ID, in that order. Swapping the SetInt calls would bind values to the wrong
        /// placeholders of COMMUNITYSQL_QUERY_SINGLE_PAGE.
        /// </summary>
        protected override IOKDBResultSet QuerySinglePage(int nPageID)
        {
            int paramIndex = 0;
            IOKDBCursor cursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("COMMUNITYSQL_QUERY_SINGLE_PAGE"));
            object synchronizeLock;
            Monitor.Enter(synchronizeLock = GetSynchronizeLock());
            IOKDBResultSet result;
            try
            {
                cursor.SetInt(paramIndex++, nPageID);
                cursor.SetInt(paramIndex++, GetPageFolderID());
                cursor.SetInt(paramIndex++, GetSession().GetSessionInfo().GetCurrentUserID());
                result = cursor.Open(1);
            }
            finally
            {
                Monitor.Exit(synchronizeLock);
            }
            return result;
        }

        /// <summary>
        /// Asks the community manager for the current user's access level on this community and
        /// treats 7 or higher as edit access. A new manager is built on every call; the Reset
        /// methods call this after HavePageOwnership has been read.
        /// </summary>
        protected override bool HasEditAccess()
        {
            PTCommunityManager communityManager = new PTCommunityManager(GetInternalSession());
            int accessLevel = communityManager.CheckUserAccessToSingleObject(GetInternalSession(), GetObjectID());
            return accessLevel >= 7;
        }

        /// <summary>
        /// A page counts as selectable at access level 3 or above, as reported by a page manager
        /// built for this call.
        /// </summary>
        protected override bool HasSelectAccessToPage(int nPageID)
        {
            PTPageManager pageManager = new PTPageManager(GetInternalSession());
            int accessLevel = pageManager.CheckUserAccessToSingleObject(GetInternalSession(), nPageID);
            return 3 <= accessLevel;
        }

        /// <summary>
        /// Both branches throw, so the declared return value is never produced. Page ID 0 selects
        /// the message about the container as a whole; any other ID is named in the message and
        /// gets a separate error code, so a caller can tell the two cases apart.
        /// </summary>
        protected override PTException ThrowNoACLToPageException(int nPageID)
        {
            if (0 == nPageID)
            {
                throw ThrowException("*** ERROR *** The User does not have access to any of the Pages in the Container, or there are no Pages in this Container.", -2147199734);
            }
            throw ThrowException("*** ERROR *** The User does not have access to the Page with the ID " + nPageID + ", or this Page is not in this Container.", -2147199735);
        }

        /// <summary>
        /// Bumps this community's last-modified entry in CommunityInfoCache, passing the caller's
        /// transaction through to the cache.
        /// </summary>
        protected override void UpdatePageContainerCache(IOKDBTransaction vTransContext)
        {
            CommunityInfoCache.CACHE_INSTANCE.UpdateLastModified(GetObjectID(), GetInternalSession(), vTransContext);
        }

        /// <summary>
        /// Returns 512, the class ID that UpdateCommunityCache compares against and that the audit
        /// and localization calls in this class pass for communities.
        /// </summary>
        public override int GetClassID()
        {
            try
            {
                return 512;
            }
            catch (Exception ex)
            {
                string message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetClassID"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Adds a group as a mandatory member while holding the object's lock. The checks run in
        /// this order: group ID not negative, member type 2 or 3, access level 7 or more on the
        /// community, and level 7 or more on the group; only then is the row written through
        /// InternalJoinCommunity. Any exception raised inside, including those from the checks, is
        /// logged and rethrown as an XPException carrying the text from DescribeFuncForError.
        /// </summary>
        public virtual void AddMandatoryGroupMember(int nGroupID, int nMemberType)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    // In InternalJoinCommunity a negative ID stands for a user, so negatives are
                    // refused here; ID 0 passes this check but skips the audit step below.
                    if (nGroupID < 0)
                    {
                        logger.Info("PTCommunity::AddMandatoryGroupMember: Invalid group ID {0}.", (long)nGroupID);
                        ThrowException("Invalid group ID.", -2147024809);
                    }
                    // Example: type 1 is refused here, and InternalJoinCommunity would also refuse
                    // type 1 for a non-negative ID.
                    if (2 != nMemberType && 3 != nMemberType)
                    {
                        ThrowException("Invalid Membership Type: groups must be added to community membership lists as either 'Mandatory' or 'Mandatory With Tab' member type.", -2147024809);
                    }
                    if (7 > GetAccessLevel())
                    {
                        ThrowException("You do not have permission to add mandatory members to this community.", -2147205086);
                    }
                    PTUserGroupManager userGroupManager = new PTUserGroupManager(GetInternalSession());
                    int groupAccessLevel = userGroupManager.CheckUserAccessToSingleObject(GetInternalSession(), nGroupID);
                    if (7 > groupAccessLevel)
                    {
                        ThrowException("You do not have permission to add this group as a mandatory member.", -2147205086);
                    }
                    int objectID = GetObjectID();
                    PTCommunity.InternalJoinCommunity(nGroupID, objectID, nMemberType, GetInternalSession());
                    // Auditing applies only to positive group IDs and only when bit 0 of server
                    // config parameter 16 is set: a value of 3 gives 3 & 1 = 1 and audits, a value
                    // of 2 gives 0 and does not. If the name lookup returns no row, the audit
                    // entry is skipped but the membership written above stands.
                    if (0 < nGroupID)
                    {
                        InternalSession internalSession = GetInternalSession();
                        if (0 < (XPConvert.ToInteger(internalSession.GetServerConfigParameter(16)) & 1))
                        {
                            IOKDBCursor cursor = internalSession.CreateCursor(CommPkgSQL.GetQuery("GET_GROUP_NAME"));
                            cursor.SetInt(0, nGroupID);
                            IOKDBResultSet resultSet = cursor.Open(1);
                            IOKDBRow row = resultSet.GetRow(0);
                            if (null != row)
                            {
                                string strName = row.GetString("Name");
                                string pszGroupName = strName;
                                internalSession.AuditMsg(512, objectID, this.GetName(), 1, "Group '" + pszGroupName + "' is being added to community '" + this.GetName() + "'");
                            }
                        }
                    }
                    // The cache update runs with no transaction, after the membership row has been
                    // written.
                    CommunityInfoCache.CACHE_INSTANCE.UpdateLastModified(objectID, GetInternalSession(), null);
                    logger.Info("PTCommunity::AddMandatoryGroupMember: added group {0} to community {1}.", (long)nGroupID, (long)objectID);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.AddMandatoryGroupMember",
                    "nGroupID",
                    nGroupID,
                    "nMemberType",
                    nMemberType
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Like the other getters below, reads the field while holding the synchronize lock that
        /// the setters also take, and wraps any failure in an XPException after logging it.
        /// </summary>
        public virtual int GetCommunityTemplateID()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                int nCommunityTemplateID;
                try
                {
                    nCommunityTemplateID = m_nCommunityTemplateID;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return nCommunityTemplateID;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetCommunityTemplateID"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Can return a negative value while the template is inherited, because SetFooterID stores
        /// negative IDs as given in that state.
        /// </summary>
        public virtual int GetFooterID()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                int nFooterID;
                try
                {
                    nFooterID = m_nFooterID;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return nFooterID;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetFooterID"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Can return a negative value while the template is inherited, because SetHeaderID stores
        /// negative IDs as given in that state.
        /// </summary>
        public virtual int GetHeaderID()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                int nHeaderID;
                try
                {
                    nHeaderID = m_nHeaderID;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return nHeaderID;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetHeaderID"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        public virtual int GetMandatoryTabOrder()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                int nMandatoryTabOrder;
                try
                {
                    nMandatoryTabOrder = m_nMandatoryTabOrder;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return nMandatoryTabOrder;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetMandatoryTabOrder"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        public virtual string GetOwnerInfo()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                string strOwnerInfo;
                try
                {
                    strOwnerInfo = m_strOwnerInfo;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return strOwnerInfo;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetOwnerInfo"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        public virtual bool GetSiteMapDisabled()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                bool bSiteMapDisabled;
                try
                {
                    bSiteMapDisabled = m_bSiteMapDisabled;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return bSiteMapDisabled;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetSiteMapDisabled"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Resolves the site map root lazily and keeps both the ID and the opened folder in fields,
        /// so later calls skip the database query and the open. An ID that is already nonzero, for
        /// example one loaded by Serialize or set by Import, skips the GET_SITE_MAP_ROOT query. If
        /// no row comes back, or the folder manager returns null, ThrowException is called with the
        /// same message in both cases.
        /// </summary>
        public virtual IPTSiteMapFolder GetSiteMapRoot()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                IPTSiteMapFolder result;
                try
                {
                    if (0 == m_nSiteMapRootID)
                    {
                        IOKDBCursor cursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("GET_SITE_MAP_ROOT"));
                        cursor.SetInt(0, GetObjectID());
                        IOKDBResultSet resultSet = cursor.Open(1);
                        IOKDBRow row = resultSet.GetRow(0);
                        if (null != row)
                        {
                            m_nSiteMapRootID = row.GetInt("SiteMapRootID");
                        }
                        else
                        {
                            ThrowException("This community does not have a site map.", -2147467259);
                        }
                    }
                    if (null == m_spSiteMapRoot)
                    {
                        m_spSiteMapRoot = ((IPTSiteMapFolder)GetInternalSession().GetSession().GetSiteMapFolders().Open(m_nSiteMapRootID, false));
                    }
                    if (null == m_spSiteMapRoot)
                    {
                        ThrowException("This community does not have a site map.", -2147467259);
                    }
                    result = m_spSiteMapRoot;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return result;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetSiteMapRoot"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Builds a PTMyPortal for one page of this community. The portal object is created before
        /// the lock is taken; Init receives the current user ID, the page ID, this community's ID
        /// and the cached community info, and a false result is reported as the page not belonging
        /// to this community.
        /// </summary>
        public virtual IPTMyPortal OpenPage(int nPageID)
        {
            string message;
            try
            {
                PTMyPortal myPortal = new PTMyPortal();
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    IPTCommunityInfo communityInfo = ((IPTCommunityManager)GetInternalSession().GetSession().GetCommunities()).CachedOpenCommunityInfo(GetObjectID(), true);
                    bool initialized = myPortal.Init(GetInternalSession().GetSessionInfo().GetCurrentUserID(), nPageID, GetObjectID(), GetInternalSession(), communityInfo);
                    if (!initialized)
                    {
                        throw ThrowException("Cannot open page " + nPageID + " because this page is not owned by the current community.", -2147205086);
                    }
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return myPortal;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.OpenPage",
                    "nPageID",
                    nPageID
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Returns one kind of member: type 1 runs QUERY_USER_MEMBERS and type 2 runs
        /// QUERY_GROUP_MEMBERS, each bound to this community's ID and the current user's ID. Rows
        /// go through InvertToPortalResultSet and one localization pass, then are wrapped together
        /// with the column ID list. Any other type leaves the switch and reaches the error. The
        /// returns inside the try still release the lock through the finally block.
        /// </summary>
        public virtual IPTQueryResult QueryMembers(int nMemberType)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                IPTQueryResult result;
                try
                {
                    int objectID = GetObjectID();
                    int currentUserID = GetInternalSession().GetSession().GetSessionInfo().GetCurrentUserID();
                    switch (nMemberType)
                    {
                    case 1:
                    {
                        IOKDBCursor userCursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("QUERY_USER_MEMBERS"));
                        userCursor.SetInt(0, objectID);
                        userCursor.SetInt(1, currentUserID);
                        IOKDBResultSet userResultSet = userCursor.Open(-1);
                        object[][] userRows = Global.InvertToPortalResultSet(userResultSet);
                        // Column IDs of the returned result; Export and Import read column 1 as
                        // the group ID and column 1048576 as the member type of each group row.
                        int[] aCols = new int[]
                        {
                            16,
                            2097152,
                            1,
                            8,
                            1048576
                        };
                        PTLocalizedStrings.LocalizeColumnInArray(userRows, nMemberType, 2, 3, 0, GetInternalSession());
                        result = new PTQueryResult(aCols, 16, userRows, true);
                        return result;
                    }
                    case 2:
                    {
                        IOKDBCursor groupCursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("QUERY_GROUP_MEMBERS"));
                        groupCursor.SetInt(0, objectID);
                        groupCursor.SetInt(1, currentUserID);
                        IOKDBResultSet groupResultSet = groupCursor.Open(-1);
                        object[][] groupRows = Global.InvertToPortalResultSet(groupResultSet);
                        int[] aCols2 = new int[]
                        {
                            16,
                            2097152,
                            1,
                            8,
                            1048576
                        };
                        PTLocalizedStrings.LocalizeColumnInArray(groupRows, nMemberType, 2, 3, 0, GetInternalSession());
                        result = new PTQueryResult(aCols2, 16, groupRows, true);
                        return result;
                    }
                    }
                    throw ThrowException("PTCommunity::QueryMembers: Invalid member type specified.  Must pass in either PT_USER_ID or PT_USERGROUP_ID", -2147024809);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.QueryMembers",
                    "nMemberType",
                    nMemberType
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Counterpart of AddMandatoryGroupMember: the same negative-ID check and the same level-7
        /// checks on the community and the group, but no member-type check. Here the audit entry is
        /// written before the row is deleted, while the add path audits after the insert. Import
        /// calls this for every current group member before it re-adds the exported ones.
        /// </summary>
        public virtual void RemoveMandatoryGroupMember(int nGroupID)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    if (nGroupID < 0)
                    {
                        logger.Info("PTCommunity::RemoveMandatoryGroupMember: Invalid group ID {0}.", (long)nGroupID);
                        ThrowException("Invalid group ID.", -2147024809);
                    }
                    if (7 > GetAccessLevel())
                    {
                        ThrowException("You do not have permission to remove mandatory members from this community.", -2147205086);
                    }
                    PTUserGroupManager userGroupManager = new PTUserGroupManager(GetInternalSession());
                    int groupAccessLevel = userGroupManager.CheckUserAccessToSingleObject(GetInternalSession(), nGroupID);
                    if (7 > groupAccessLevel)
                    {
                        ThrowException("You do not have permission to remove this group from the community.", -2147205086);
                    }
                    int objectID = GetObjectID();
                    if (0 < nGroupID)
                    {
                        InternalSession internalSession = GetInternalSession();
                        if (0 < (XPConvert.ToInteger(internalSession.GetServerConfigParameter(16)) & 1))
                        {
                            IOKDBCursor cursor = internalSession.CreateCursor(CommPkgSQL.GetQuery("GET_GROUP_NAME"));
                            cursor.SetInt(0, nGroupID);
                            IOKDBResultSet resultSet = cursor.Open(1);
                            IOKDBRow row = resultSet.GetRow(0);
                            if (null != row)
                            {
                                string strName = row.GetString("Name");
                                string pszGroupName = strName;
                                internalSession.AuditMsg(512, objectID, this.GetName(), 1, "Group '" + pszGroupName + "' is being removed from community '" + this.GetName() + "'");
                            }
                        }
                    }
                    PTCommunity.InternalQuitCommunity(nGroupID, objectID, GetInternalSession());
                    CommunityInfoCache.CACHE_INSTANCE.UpdateLastModified(objectID, GetInternalSession(), null);
                    logger.Info("PTCommunity::RemoveMandatoryGroupMember: removed group {0} from community {1}.", (long)nGroupID, (long)objectID);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.RemoveMandatoryGroupMember",
                    "nGroupID",
                    nGroupID
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Renames one community page. Ownership is read first but acted on only after the
        /// edit-access check, so a caller without edit access gets the permission error even for a
        /// page this community does not own. The page is opened with true, stored and unlocked
        /// before the cache transaction begins, so the rename is already stored when that
        /// transaction starts.
        /// </summary>
        public virtual void ResetPageName(int nPageID, string strPageName)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    InternalSession internalSession = GetInternalSession();
                    bool communityWizard = HavePageOwnership(nPageID);
                    if (!HasEditAccess())
                    {
                        throw ThrowException("You do not have permission to edit this community.", -2147205086);
                    }
                    if (communityWizard)
                    {
                        IPTObject page = (IPTObject)GetSession().GetPages().Open(nPageID, true);
                        ((IPTLocalizable)page).SetName(strPageName);
                        ((IPTStorable)page).Store();
                        ((IPTServerContext)page).UnlockObject();
                        // Only an XPException triggers the rollback here; any other exception type
                        // leaves this block and goes straight to the outer handler.
                        IOKDBTransaction vTransContext = null;
                        try
                        {
                            vTransContext = internalSession.BeginTrans();
                            CommunityInfoCache.CACHE_INSTANCE.UpdateLastModified(GetObjectID(), internalSession, vTransContext);
                            internalSession.CommitTrans(vTransContext);
                        }
                        catch (XPException ex)
                        {
                            internalSession.RollbackTrans(vTransContext);
                            throw XPException.GetInstance(ex);
                        }
                    }
                    else
                    {
                        ThrowException("Reset Page Name failed because page " + nPageID + " is not owned by the current community.", -2147205086);
                    }
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex2)
            {
                message = Global.DescribeFuncForError(ex2, new object[]
                {
                    "PTCommunity.ResetPageName",
                    "nPageID",
                    nPageID,
                    "strPageName",
                    strPageName
                });
                logger.Warn(ex2, message);
                throw XPException.GetInstance(message, ex2);
            }
        }

        /// <summary>
        /// Changes a page's template. The template is opened first and must not be null; ownership
        /// is then read, edit access on the community is required, and the current user needs
        /// select access (level 3) on the template. Only after all of that is the ownership result
        /// acted on. The store and the cache update follow the same order as ResetPageName.
        /// </summary>
        public virtual void ResetPagePageTemplateID(int nPageID, int nPageTemplateID)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    InternalSession internalSession = GetInternalSession();
                    IPTPageTemplate pageTemplate = (IPTPageTemplate)internalSession.GetSession().GetPageTemplates().Open(nPageTemplateID, false);
                    if (null == pageTemplate)
                    {
                        ThrowException("Invalid request.  Page Template " + nPageTemplateID + " does not exist in the Dalrilia system.", -2147024809);
                    }
                    bool communityWizard = HavePageOwnership(nPageID);
                    if (!HasEditAccess())
                    {
                        throw ThrowException("You do not have permission to edit this community.", -2147205086);
                    }
                    int currentUserID = internalSession.GetSessionInfo().GetCurrentUserID();
                    bool canSelect = internalSession.GetSession().GetPageTemplates().IsObjectAccessible(nPageTemplateID, currentUserID, 3);
                    if (!canSelect)
                    {
                        ThrowException("User does not have select access on page template " + nPageTemplateID, -2147205086);
                    }
                    if (communityWizard)
                    {
                        IPTPage page = (IPTPage)GetSession().GetPages().Open(nPageID, true);
                        page.SetPageTemplateID(nPageTemplateID);
                        ((IPTStorable)page).Store();
                        ((IPTServerContext)page).UnlockObject();
                        IOKDBTransaction vTransContext = null;
                        try
                        {
                            vTransContext = internalSession.BeginTrans();
                            CommunityInfoCache.CACHE_INSTANCE.UpdateLastModified(GetObjectID(), internalSession, vTransContext);
                            internalSession.CommitTrans(vTransContext);
                        }
                        catch (XPException ex)
                        {
                            GetInternalSession().RollbackTrans(vTransContext);
                            throw XPException.GetInstance(ex);
                        }
                    }
                    else
                    {
                        ThrowException("Reset Page PageTemplateID failed because page " + nPageID + " is not owned by the current community.", -2147205086);
                    }
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex2)
            {
                message = Global.DescribeFuncForError(ex2, new object[]
                {
                    "PTCommunity.ResetPagePageTemplateID",
                    "nPageID",
                    nPageID,
                    "nPageTemplateID",
                    nPageTemplateID
                });
                logger.Warn(ex2, message);
                throw XPException.GetInstance(message, ex2);
            }
        }

        /// <summary>
        /// Same flow as ResetPageName, calling SetPageType instead of SetName; the type value is
        /// passed to the page with no check in this method.
        /// </summary>
        public virtual void ResetPageType(int nPageID, int nPageType)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    InternalSession internalSession = GetInternalSession();
                    bool communityWizard = HavePageOwnership(nPageID);
                    if (!HasEditAccess())
                    {
                        throw ThrowException("You do not have permission to edit this community.", -2147205086);
                    }
                    if (communityWizard)
                    {
                        IPTPage page = (IPTPage)GetSession().GetPages().Open(nPageID, true);
                        page.SetPageType(nPageType);
                        ((IPTStorable)page).Store();
                        ((IPTServerContext)page).UnlockObject();
                        IOKDBTransaction vTransContext = null;
                        try
                        {
                            vTransContext = internalSession.BeginTrans();
                            CommunityInfoCache.CACHE_INSTANCE.UpdateLastModified(GetObjectID(), internalSession, vTransContext);
                            internalSession.CommitTrans(vTransContext);
                        }
                        catch (XPException ex)
                        {
                            GetInternalSession().RollbackTrans(vTransContext);
                            throw XPException.GetInstance(ex);
                        }
                    }
                    else
                    {
                        ThrowException("Reset Page Type failed because page " + nPageID + " is not owned by the current community.", -2147205086);
                    }
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex2)
            {
                message = Global.DescribeFuncForError(ex2, new object[]
                {
                    "PTCommunity.ResetPageType",
                    "nPageID",
                    nPageID,
                    "nPageType",
                    nPageType
                });
                logger.Warn(ex2, message);
                throw XPException.GetInstance(message, ex2);
            }
        }

        public virtual void ResetPageURL(int nPageID, string strURL)
        {
            throw ThrowException("not implemented", -2147467263);
        }

        /// <summary>
        /// Changes the community template. Passing the current value returns early without marking
        /// the object dirty. A nonzero ID needs select access (level 3) for the current user, while
        /// 0 clears the template with no check.
        /// </summary>
        public virtual void SetCommunityTemplateID(int nCommunityTemplateID)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    if (m_nCommunityTemplateID != nCommunityTemplateID)
                    {
                        if (0 != nCommunityTemplateID)
                        {
                            InternalSession internalSession = GetInternalSession();
                            int currentUserID = internalSession.GetSessionInfo().GetCurrentUserID();
                            bool canSelect = internalSession.GetSession().GetCommunityTemplates().IsObjectAccessible(nCommunityTemplateID, currentUserID, 3);
                            if (!canSelect)
                            {
                                ThrowException("User does not have select access on community template " + nCommunityTemplateID, -2147205086);
                            }
                        }
                        // Examples: 0 to 5 leaves the change flag as it is; 5 to 8 or 5 to 0 sets
                        // it to 1. The flag is never cleared here.
                        if (0 < m_nCommunityTemplateID)
                        {
                            m_nCommTempIDChanged = 1;
                        }
                        m_nCommunityTemplateID = nCommunityTemplateID;
                        SetDirty(true);
                    }
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.SetCommunityTemplateID",
                    "nCommunityTemplateID",
                    nCommunityTemplateID
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Stores the footer gadget ID and marks the object dirty, with the access check and the
        /// negative-ID handling depending on the inherit flag.
        /// </summary>
        public virtual void SetFooterID(int nFooterID)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    // Positive IDs, and negative IDs below -1 that become real IDs at once, are
                    // checked for select access. Zero and negative marker values skip the check.
                    if (0 < nFooterID || (-1 > nFooterID && !m_bInheritCommunityTemplate))
                    {
                        InternalSession internalSession = GetInternalSession();
                        int currentUserID = internalSession.GetSessionInfo().GetCurrentUserID();
                        // Math.Abs lets one call check gadget 42 for both 42 and -42.
                        bool canSelect = internalSession.GetSession().GetGadgets().IsObjectAccessible(Math.Abs(nFooterID), currentUserID, 3);
                        if (!canSelect)
                        {
                            ThrowException("User does not have select access on footer " + nFooterID, -2147205086);
                        }
                    }
                    // Examples with inheritance off: 42 stores 42, -1 stores 0, and -42 is checked
                    // as 42 and stores 42. With inheritance on, -42 is stored as -42 with no
                    // access check, and SetInheritCommunityTemplate converts it later; 0 stores 0
                    // in either state.
                    if (0 > nFooterID && !m_bInheritCommunityTemplate)
                    {
                        if (-1 == nFooterID)
                        {
                            m_nFooterID = 0;
                        }
                        else
                        {
                            m_nFooterID = -nFooterID;
                        }
                    }
                    else
                    {
                        m_nFooterID = nFooterID;
                    }
                    SetDirty(true);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.SetFooterID",
                    "nFooterID",
                    nFooterID
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Same encoding and checks as SetFooterID, applied to the header ID: -1 becomes 0 and -n
        /// becomes n only while inheritance is off.
        /// </summary>
        public virtual void SetHeaderID(int nHeaderID)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    // Positive header IDs, and negative IDs below -1 that become real IDs at once,
                    // go through the gadget access check. Zero and negative markers skip it.
                    if (0 < nHeaderID || (-1 > nHeaderID && !m_bInheritCommunityTemplate))
                    {
                        InternalSession internalSession = GetInternalSession();
                        int currentUserID = internalSession.GetSessionInfo().GetCurrentUserID();
                        bool canSelect = internalSession.GetSession().GetGadgets().IsObjectAccessible(Math.Abs(nHeaderID), currentUserID, 3);
                        if (!canSelect)
                        {
                            ThrowException("User does not have select access on header " + nHeaderID, -2147205086);
                        }
                    }
                    if (0 > nHeaderID && !m_bInheritCommunityTemplate)
                    {
                        if (-1 == nHeaderID)
                        {
                            m_nHeaderID = 0;
                        }
                        else
                        {
                            m_nHeaderID = -nHeaderID;
                        }
                    }
                    else
                    {
                        m_nHeaderID = nHeaderID;
                    }
                    SetDirty(true);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.SetHeaderID",
                    "nHeaderID",
                    nHeaderID
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// No range check: any integer is stored and the object is marked dirty.
        /// </summary>
        public virtual void SetMandatoryTabOrder(int nMandatoryTabOrder)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    m_nMandatoryTabOrder = nMandatoryTabOrder;
                    SetDirty(true);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.SetMandatoryTabOrder",
                    "nMandatoryTabOrder",
                    nMandatoryTabOrder
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Stores the string exactly as given and marks the object dirty.
        /// </summary>
        public virtual void SetOwnerInfo(string strOwnerInfo)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    m_strOwnerInfo = strOwnerInfo;
                    SetDirty(true);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.SetOwnerInfo",
                    "strOwnerInfo",
                    strOwnerInfo
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        public virtual void SetSiteMapDisabled(bool bSiteMapDisabled)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    m_bSiteMapDisabled = bSiteMapDisabled;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.SetSiteMapDisabled",
                    "bSiteMapDisabled",
                    bSiteMapDisabled
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        public virtual bool GetInheritCommunityTemplate()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                bool bInheritCommunityTemplate;
                try
                {
                    bInheritCommunityTemplate = m_bInheritCommunityTemplate;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return bInheritCommunityTemplate;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.GetInheritCommunityTemplate"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Only the switch from true to false has an effect, and only while GetLockState returns 2.
        /// A request for true, a repeat of the current value or any other lock state leaves
        /// everything unchanged.
        /// </summary>
        public virtual void SetInheritCommunityTemplate(bool bInheritCommunityTemplate)
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    if (2 == GetLockState() && m_bInheritCommunityTemplate != bInheritCommunityTemplate && m_bInheritCommunityTemplate)
                    {
                        m_bInheritCommunityTemplate = bInheritCommunityTemplate;
                        // Negative header and footer IDs that were held while inheriting become
                        // real values now: -1 turns into 0 and -n into n. Example: header -7 and
                        // footer -1 become header 7 and footer 0, and the object is marked dirty.
                        if (0 > m_nHeaderID)
                        {
                            if (-1 == m_nHeaderID)
                            {
                                m_nHeaderID = 0;
                            }
                            else
                            {
                                m_nHeaderID = -m_nHeaderID;
                            }
                        }
                        if (0 > m_nFooterID)
                        {
                            if (-1 == m_nFooterID)
                            {
                                m_nFooterID = 0;
                            }
                            else
                            {
                                m_nFooterID = -m_nFooterID;
                            }
                        }
                        SetDirty(true);
                    }
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.SetInheritCommunityTemplate",
                    "bInheritCommunityTemplate",
                    bInheritCommunityTemplate
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Runs QUERY_SUB_COMMUNITIES with this community's ID and the current user's ID, converts
        /// the rows, localizes them for class 512 and wraps them with six column IDs. A null result
        /// set is sent to ThrowException before the conversion.
        /// </summary>
        public virtual IPTQueryResult QuerySubcommunities()
        {
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                IPTQueryResult result;
                try
                {
                    int objectID = GetObjectID();
                    IOKDBCursor cursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("QUERY_SUB_COMMUNITIES"));
                    cursor.SetInt(0, objectID);
                    cursor.SetInt(1, GetInternalSession().GetSessionInfo().GetCurrentUserID());
                    IOKDBResultSet resultSet = cursor.Open(-1);
                    if (null == resultSet)
                    {
                        ThrowException("Failed querying for subcommunities.", -2147467259);
                    }
                    object[][] rows = Global.InvertToPortalResultSet(resultSet);
                    int[] aCols = new int[]
                    {
                        1,
                        16,
                        32,
                        8,
                        2048,
                        8192
                    };
                    PTLocalizedStrings.LocalizeColumnInArray(rows, 512, 0, 3, 1, 2, GetInternalSession());
                    result = new PTQueryResult(aCols, rows);
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
                return result;
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.QuerySubcommunities"
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// For each page template returned by GET_ALL_UNUSED_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE
        /// for this template and folder, creates a page in the folder, copies the template's
        /// defaults and links the page to the template. Both the inherit and the not-deletable
        /// flags follow bInheritCommunityTemplate. Each page is stored and unlocked on its own with
        /// no enclosing transaction, so pages made before a failure remain.
        /// </summary>
        public static void CreatePagesFromCommTempPageTemps(int nCommunityID, int nCommunityTemplateID, int nFolderID, bool bInheritCommunityTemplate, InternalSession spInternalSession)
        {
            int paramIndex = 0;
            IOKDBCursor cursor = spInternalSession.CreateCursor(CommPkgSQL.GetQuery("GET_ALL_UNUSED_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE"));
            cursor.SetInt(paramIndex++, nCommunityTemplateID);
            cursor.SetInt(paramIndex++, nFolderID);
            IOKDBResultSet resultSet = cursor.Open(-1);
            int nStatus = 1;
            paramIndex = 0;
            try
            {
                int numRows = resultSet.GetNumRows();
                PTPageManager pageManager = new PTPageManager(spInternalSession);
                for (int i = 0; i < numRows; i++)
                {
                    int pageTemplateID = resultSet.GetRow(i).GetInt(0);
                    IPTPage page = (IPTPage)pageManager.Create(nFolderID);
                    page.SetDefaultsFromPageTemplate(pageTemplateID);
                    page.SetPageTemplateID(pageTemplateID);
                    page.SetInheritPageTemplate(bInheritCommunityTemplate);
                    page.SetNotDeletable(bInheritCommunityTemplate);
                    ((IPTStorable)page).Store();
                    ((IPTServerContext)page).UnlockObject();
                }
            }
            catch (XPException ex)
            {
                // With nStatus at 1, an XPException from the loop surfaces as the generic "Unable
                // to add the default community pages" error rather than as itself.
                if (nStatus == 1)
                {
                    throw PTBase.ThrowExceptionStatic("PTCommunity::CreatePagesFromPageTemplates: Unable to add the default community pages.", -2147467259);
                }
                throw ex;
            }
            logger.Info("PTCommunity::CreatePagesFromPageTemplates: created a pages for community {0} from the page templates that are in community template {1}.", (long)nCommunityID, (long)nCommunityTemplateID);
        }

        /// <summary>
        /// Switches a community's pages to a new community template in two phases. Inside one
        /// transaction, the pages listed by GET_PAGES_FROM_OLD_COMM_TEMP for the folder and
        /// template are updated and each has DeleteAllConceptOfPage run on it, then a second update
        /// runs, and the list of unused page templates is read before the commit. After the commit,
        /// one page is created for each listed template, just as in
        /// CreatePagesFromCommTempPageTemps.
        /// </summary>
        public static void ResetCommunityTemplateID(int nCommunityID, int nCommunityTemplateID, int nFolderID, bool bInheritCommunityTemplate, InternalSession spInternalSession)
        {
            IOKDBTransaction transaction = null;
            int paramIndex = 0;
            IOKDBResultSet resultSet = null;
            try
            {
                transaction = spInternalSession.BeginTrans();
                IOKDBCursor cursor = spInternalSession.CreateCursor(CommPkgSQL.GetQuery("GET_PAGES_FROM_OLD_COMM_TEMP"));
                cursor.SetInt(paramIndex++, nFolderID);
                cursor.SetInt(paramIndex++, nCommunityTemplateID);
                // This page list is opened before
                // UPDATE_PAGE_TO_NOT_FROM_COMM_TEMP_IF_FROM_OLD_COMM_TEMP runs, and the same
                // transaction is used for both, so the loop below works on the pages listed before
                // that update.
                resultSet = cursor.Open(transaction, -1);
                paramIndex = 0;
                IOKDBCommand cmd = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("UPDATE_PAGE_TO_NOT_FROM_COMM_TEMP_IF_FROM_OLD_COMM_TEMP"));
                cmd.SetInt(paramIndex++, nFolderID);
                cmd.SetInt(paramIndex++, nCommunityTemplateID);
                cmd.Execute(transaction);
                for (int i = 0; i < resultSet.GetNumRows(); i++)
                {
                    PTPage.DeleteAllConceptOfPage(resultSet.GetRow(i).GetInt("ObjectID"), spInternalSession, transaction);
                }
                paramIndex = 0;
                cmd = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("UPDATE_PAGE_TO_FROM_COMM_TEMP"));
                cmd.SetInt(paramIndex++, nFolderID);
                cmd.SetInt(paramIndex++, nCommunityTemplateID);
                cmd.Execute(transaction);
                paramIndex = 0;
                // The unused-template list is read inside the transaction, after both updates, and
                // is only used after the commit to create the missing pages.
                cursor = spInternalSession.CreateCursor(CommPkgSQL.GetQuery("GET_ALL_UNUSED_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE"));
                cursor.SetInt(paramIndex++, nCommunityTemplateID);
                cursor.SetInt(paramIndex++, nFolderID);
                resultSet = cursor.Open(transaction, -1);
                spInternalSession.CommitTrans(transaction);
            }
            catch (Exception ex)
            {
                // Any exception type in the first phase rolls back the whole transaction before it
                // is rethrown as an XPException.
                spInternalSession.RollbackTrans(transaction);
                throw XPException.GetInstance(ex);
            }
            // Page creation runs after the commit: a failure here leaves the template switch
            // committed and the pages made so far in place, and is reported with the generic
            // message.
            try
            {
                int numRows = resultSet.GetNumRows();
                PTPageManager pageManager = new PTPageManager(spInternalSession);
                for (int i = 0; i < numRows; i++)
                {
                    int pageTemplateID = resultSet.GetRow(i).GetInt(0);
                    IPTPage page = (IPTPage)pageManager.Create(nFolderID);
                    page.SetDefaultsFromPageTemplate(pageTemplateID);
                    page.SetPageTemplateID(pageTemplateID);
                    page.SetInheritPageTemplate(bInheritCommunityTemplate);
                    page.SetNotDeletable(bInheritCommunityTemplate);
                    ((IPTStorable)page).Store();
                    ((IPTServerContext)page).UnlockObject();
                }
            }
            catch (XPException)
            {
                throw PTBase.ThrowExceptionStatic("PTCommunity::ResetCommunityTemplateID: Unable to add the default community pages.", -2147467259);
            }
            logger.Info("PTCommunity::ResetCommunityTemplateID: created a pages for community {0} from the unused page templates that are in community template {1}.", (long)nCommunityID, (long)nCommunityTemplateID);
        }

        /// <summary>
        /// Deletes the membership row for a member ID and community with no transaction and no
        /// access checks; RemoveMandatoryGroupMember runs its checks before calling this. A
        /// negative ID stands for a user: -15 is logged as user 15 and leads to
        /// DirtySearchStatus(session, 1, 15). The session's cached membership list is cleared in
        /// every case that reaches the end.
        /// </summary>
        public static void InternalQuitCommunity(int nGroupID, int nCommunityID, InternalSession spInternalSession)
        {
            int paramIndex = 0;
            IOKDBCommand command = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("QUIT_COMMUNITY"));
            command.SetInt(paramIndex++, nGroupID);
            command.SetInt(paramIndex++, nCommunityID);
            command.Execute();
            if (0 > nGroupID)
            {
                PTSearchMaintenance.DirtySearchStatus(spInternalSession, 1, -nGroupID);
                logger.Info("PTCommunity::InternalQuitCommunity removed user {0} from community {1}.", (long)(-nGroupID), (long)nCommunityID);
            }
            else
            {
                logger.Info("PTCommunity::InternalQuitCommunity removed group {0} from community {1}.", (long)nGroupID, (long)nCommunityID);
            }
            spInternalSession.GetSessionInfo().ClearCurrentCommunityMembershipCache();
        }

        /// <summary>
        /// Validates the pairing before writing: a negative ID (a user) must use type 1, and a
        /// non-negative ID (a group) must use type 2 or 3. Examples: (-15, 1) adds user 15, (-15,
        /// 2) is refused, and (4, 1) is refused. The insert runs with no transaction, and the
        /// search status and membership cache handling match InternalQuitCommunity.
        /// </summary>
        public static void InternalJoinCommunity(int nGroupID, int nCommunityID, int nMembershipType, InternalSession spInternalSession)
        {
            if (0 > nGroupID && 1 != nMembershipType)
            {
                throw PTBase.ThrowExceptionStatic("Users cannot be added as mandatory members of a community.", -2147024809);
            }
            if (0 <= nGroupID && 2 != nMembershipType && 3 != nMembershipType)
            {
                throw PTBase.ThrowExceptionStatic("Users cannot be added as non-mandatory members of a community.", -2147024809);
            }
            int paramIndex = 0;
            IOKDBCommand command = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("JOIN_COMMUNITY"));
            command.SetInt(paramIndex++, nGroupID);
            command.SetInt(paramIndex++, nCommunityID);
            command.SetInt(paramIndex++, nMembershipType);
            command.Execute();
            if (0 > nGroupID)
            {
                PTSearchMaintenance.DirtySearchStatus(spInternalSession, 1, -nGroupID);
                logger.Info("PTCommunity::InternalJoinCommunity added user {0} to community {1}.", (long)(-nGroupID), (long)nCommunityID);
            }
            else
            {
                logger.Info("PTCommunity::InternalJoinCommunity added group {0} to community {1}.", (long)nGroupID, (long)nCommunityID);
            }
            spInternalSession.GetSessionInfo().ClearCurrentCommunityMembershipCache();
        }

        /// <summary>
        /// Declared with new, so it hides the base member of the same name. Deletes this user
        /// group's community membership rows inside the caller's transaction and logs the row count
        /// that Execute returns.
        /// </summary>
        public new static void DeleteAllConceptOfUserGroup(int nUserGroupID, InternalSession spIS, IOKDBTransaction vTransContext)
        {
            IOKDBCommand command = spIS.CreateCommand(CommPkgSQL.GetQuery("DEL_MY_COMMUNITIES_BY_USER_GROUP"));
            command.SetInt(0, nUserGroupID);
            int rowsDeleted = command.Execute(vTransContext);
            logger.Info("PTCommunity::DeleteAllConceptOfUserGroup removed {0} user group memberships for user group {1}.", (long)rowsDeleted, (long)nUserGroupID);
        }

        /// <summary>
        /// Acts only for container class 512; other classes return at once. The last-modified
        /// update uses the caller's transaction.
        /// </summary>
        public new static void UpdateCommunityCache(int nContainerClassID, int nContainerObjectID, InternalSession spIS, IOKDBTransaction vTransContext)
        {
            if (512 == nContainerClassID)
            {
                try
                {
                    CommunityInfoCache.CACHE_INSTANCE.UpdateLastModified(nContainerObjectID, spIS, vTransContext);
                }
                catch (PTException ex)
                {
                    // Error code -2147205120 is logged as a missing community and the call returns
                    // normally; any other PTException is rethrown, and other exception types are
                    // not caught here.
                    if (-2147205120 != ex.GetErrorCode())
                    {
                        throw ex;
                    }
                    logger.Info("The cache for Community " + nContainerObjectID + " could not be updated, because that Community does not exist.");
                }
            }
        }

        /// <summary>
        /// Returns true when COMMUNITY_TEMPLATE_IS_USED_COMMUNITY finds at least one row for the
        /// template, reading within the caller's transaction. The log line marks such a template as
        /// not deletable.
        /// </summary>
        public static bool CommunityUsesCommunityTemplate(int nCommunityTemplateID, InternalSession spIS, IOKDBTransaction vTransContext)
        {
            IOKDBCursor cursor = spIS.CreateCursor(CommPkgSQL.GetQuery("COMMUNITY_TEMPLATE_IS_USED_COMMUNITY"));
            cursor.SetInt(0, nCommunityTemplateID);
            IOKDBResultSet resultSet = cursor.Open(vTransContext, 1);
            bool result = !resultSet.IsEmpty();
            if (result)
            {
                logger.Info("PTCommunity::CommunityUsesCommunityTemplate-community template {0} can't be deleted. It is used by existing communities.", (long)nCommunityTemplateID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Static, so no object lock is taken. The current user ID is bound to both placeholders of
        /// USER_COMMUNITY_MEMBERSHIPS; rows are converted, localized for class 512 and wrapped with
        /// five column IDs.
        /// </summary>
        public static IPTQueryResult QueryUserMembershipInfo(InternalSession spIS)
        {
            int currentUserID = spIS.GetSessionInfo().GetCurrentUserID();
            IOKDBCursor cursor = spIS.CreateCursor(CommPkgSQL.GetQuery("USER_COMMUNITY_MEMBERSHIPS"));
            cursor.SetInt(0, currentUserID);
            cursor.SetInt(1, currentUserID);
            IOKDBResultSet resultSet = cursor.Open(-1);
            object[][] rows = Global.InvertToPortalResultSet(resultSet);
            int[] aCols = new int[]
            {
                8192,
                16,
                8,
                1,
                1048576
            };
            PTLocalizedStrings.LocalizeColumnInArray(rows, 512, 3, 2, 1, spIS);
            return new PTQueryResult(aCols, rows);
        }

        /// <summary>
        /// Returns true or throws; it never returns false. Joining needs access level 3 on the
        /// community for the current user.
        /// </summary>
        public static bool CheckIndividualCanJoinCommunity(int nCommunityID, InternalSession internalSession)
        {
            int currentUserID = internalSession.GetSessionInfo().GetCurrentUserID();
            bool canJoin = internalSession.GetSession().GetCommunities().IsObjectAccessible(nCommunityID, currentUserID, 3);
            if (!canJoin)
            {
                throw PTBase.ThrowExceptionStatic("The user does not have permission to join this community.", -2147205086);
            }
            return true;
        }

        /// <summary>
        /// Same contract as CheckIndividualCanJoinCommunity, but quitting needs only access level
        /// 1.
        /// </summary>
        public static bool CheckIndividualCanQuitCommunity(int nCommunityID, InternalSession internalSession)
        {
            int currentUserID = internalSession.GetSessionInfo().GetCurrentUserID();
            bool canQuit = internalSession.GetSession().GetCommunities().IsObjectAccessible(nCommunityID, currentUserID, 1);
            if (!canQuit)
            {
                throw PTBase.ThrowExceptionStatic("The user does not have permission to quit this community.", -2147205086);
            }
            return true;
        }

        /// <summary>
        /// Walks every community returned by SELECT_COMMUNITIES and runs CLEAN_MEMBERSHIPS with
        /// that community's ID bound to both parameters. Each command runs on its own with no
        /// transaction, and a log line is written only when rows were deleted.
        /// </summary>
        public static void WeeklyHousekeepingCleanCommunityMemberships(InternalSession spInternalSession)
        {
            spInternalSession.JobLogMsg(2, "Cleaning the community membership lists");
            IOKDBCursor cursor = spInternalSession.CreateCursor(CommPkgSQL.GetQuery("SELECT_COMMUNITIES"));
            IOKDBResultSet resultSet = cursor.Open(-1);
            int numRows = resultSet.GetNumRows();
            for (int i = 0; i < numRows; i++)
            {
                IOKDBRow row = resultSet.GetRow(i);
                int communityID = row.GetInt("OBJECTID");
                int paramIndex = 0;
                IOKDBCommand command = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("CLEAN_MEMBERSHIPS"));
                command.SetInt(paramIndex++, communityID);
                command.SetInt(paramIndex++, communityID);
                int deletedCount = command.Execute();
                if (0 < deletedCount)
                {
                    logger.Info("Deleted " + deletedCount + " memberships from community " + communityID + ".");
                }
            }
        }

        /// <summary>
        /// Deletes community folders returned by CLEAN_UNCLASSIFIEDFOLDER_COMMUNITIES for a cutoff
        /// one day in the past. A PTException for one folder is logged to the job log and the loop
        /// goes on with the next; other exception types end the run.
        /// </summary>
        public static void WeeklyHousekeepingCleanUnclassifiedFolderCommunities(InternalSession spInternalSession)
        {
            spInternalSession.JobLogMsg(2, "Cleaning the community folders from the unclassified folder.");
            int oneDayMilliSec = 86400000;
            // Example: when the clock reads 1,000,000,000 ms, the cutoff is 1,000,000,000 -
            // 86,400,000 = 913,600,000 ms.
            XPDateTime cutoff = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() - (long)oneDayMilliSec);
            IOKDBCursor cursor = spInternalSession.CreateCursor(CommPkgSQL.GetQuery("CLEAN_UNCLASSIFIEDFOLDER_COMMUNITIES"));
            cursor.SetDate(0, cutoff);
            IOKDBResultSet resultSet = cursor.Open(-1);
            int numRows = resultSet.GetNumRows();
            for (int i = 0; i < numRows; i++)
            {
                IOKDBRow row = resultSet.GetRow(i);
                int folderID = row.GetInt("FOLDERID");
                try
                {
                    spInternalSession.GetSession().GetAdminCatalog().DeleteAdminFolder(folderID);
                    spInternalSession.JobLogMsg(1, "Deleted community folder " + folderID + " in unclassified folder.");
                }
                catch (PTException)
                {
                    spInternalSession.JobLogMsg(2, "Error: Failed to delete community folder " + folderID + " in unclassified folder.");
                }
            }
        }

        /// <summary>
        /// Rewrites portlet references on the pages of one page folder, one command per map entry
        /// and no transaction, so earlier replacements stay if a later one fails.
        /// </summary>
        public static void ReplacePortletsOnCommunityPages(XPHashtable htPortlets, int nPageFolderID, InternalSession spInternalSession)
        {
            IXPEnumerator keys = htPortlets.GetKeys();
            while (keys.MoveNext())
            {
                IOKDBCommand command = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("COMMUNITYSQL_REPLACE_PORTLET_ON_COMMUNITY_PAGES"));
                int paramIndex = 0;
                // Keys are the old portlet IDs and values the new ones; the command binds the new
                // ID, then the old ID, then the folder.
                int oldPortletID = XPConvert.ToInteger((int)keys.GetCurrent());
                int newPortletID = XPConvert.ToInteger((int)htPortlets.GetElement(keys.GetCurrent()));
                command.SetInt(paramIndex++, newPortletID);
                command.SetInt(paramIndex++, oldPortletID);
                command.SetInt(paramIndex++, nPageFolderID);
                command.Execute();
            }
        }

        /// <summary>
        /// For each ACL entry of class 2 whose object ID is a key in htGroups, adds an entry for
        /// the mapped group with the same access level and read-only flag at position i. The loop
        /// bound is read once before the loop. The folder is locked, stored and unlocked
        /// afterwards, so the ACL changes are only saved by that Store.
        /// </summary>
        public static void ReplaceGroupsOnSecurity(XPHashtable htGroups, IPTAdminFolder commFolder)
        {
            IPTAccessList acl = commFolder.GetACL();
            int count = acl.GetCount();
            for (int i = 0; i < count; i++)
            {
                IPTAccessListEntry item = acl.GetItem(i);
                if (2 == item.GetClassID() && htGroups.ContainsKey(item.GetObjectID()))
                {
                    acl.Add(2, XPConvert.ToInteger(htGroups.GetElement(item.GetObjectID())), item.GetAccessLevel(), "", i, item.GetReadOnly());
                }
            }
            commFolder.LockObject();
            commFolder.Store();
            commFolder.UnlockObject();
        }

        /// <summary>
        /// Writes the base data and preferences, then a PTCOMMUNITY element with owner info, tab
        /// order, references for template, site map root, footer, header and admin folder, the
        /// site-map-disabled flag, the mandatory group members and the page IDs. Empty member and
        /// page lists leave their sections out entirely.
        /// </summary>
        public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
        {
            IPTMigrationElement result;
            string message;
            try
            {
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    IPTMigrationElement element = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
                    bool complexFlag = true;
                    ExportBasic(element, pMigrationConfigBag);
                    ExportPreferencesContext(element);
                    element.BeginComplexElement("PTCOMMUNITY", complexFlag);
                    MigrationHelpers.PXSTRING_SAVE(element, "OWNERINFO", m_strOwnerInfo);
                    MigrationHelpers.PXINT_SAVE(element, "MANDATORYTABORDER", m_nMandatoryTabOrder);
                    // Template, site map root and admin folder references use dependency type 33;
                    // footer and header use 5, as do pages whose column 536870912 is not 1.
                    int dependencyType = 33;
                    MigrationReference propertyValue = new MigrationReference(dependencyType, 54, m_nCommunityTemplateID);
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(element, "COMMTEMPID", propertyValue);
                    MigrationReference propertyValue2 = new MigrationReference(dependencyType, 515, m_nSiteMapRootID);
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(element, "SITEMAPROOTID", propertyValue2);
                    MigrationReference propertyValue3 = new MigrationReference(5, 43, m_nFooterID);
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(element, "FOOTERID", propertyValue3);
                    MigrationReference propertyValue4 = new MigrationReference(5, 43, m_nHeaderID);
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(element, "HEADERID", propertyValue4);
                    MigrationHelpers.PXINT_SAVE(element, "SITEMAPDISABLED", XPConvert.ToInteger(m_bSiteMapDisabled));
                    IPTCommunity community = this;
                    int adminFolderID = community.GetAdminFolderID();
                    MigrationReference propertyValue5 = new MigrationReference(dependencyType, 20, adminFolderID);
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(element, "COMMFOLDER", propertyValue5);
                    // QueryMembers takes the same lock again on this thread; Monitor is
                    // re-entrant, so the nested Enter does not block.
                    IPTQueryResult members = community.QueryMembers(2);
                    int memberCount = members.RowCount();
                    // GROUPMEMBERS and GROUPMEMBERTYPES are parallel arrays: entry i of each
                    // belongs to the same group, and Import ignores both unless their lengths
                    // match.
                    if (0 < memberCount)
                    {
                        MigrationReference[] groupRefs = new MigrationReference[memberCount];
                        object[] memberTypes = new object[memberCount];
                        for (int i = 0; i < memberCount; i++)
                        {
                            int groupID = members.ItemAsInt(i, 1);
                            int memberType = members.ItemAsInt(i, 1048576);
                            groupRefs[i] = new MigrationReference();
                            groupRefs[i].SetDependencyType(12);
                            groupRefs[i].SetClassID(2);
                            groupRefs[i].SetObjectID(groupID);
                            memberTypes[i] = memberType;
                        }
                        MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(element, "GROUPMEMBERS", groupRefs);
                        string[] names = new string[]
                        {
                            "TYPE"
                        };
                        MigrationHelpers.PXARRAY1D_SAVE(element, "GROUPMEMBERTYPES", "GROUPMEMBERTYPES", names, memberTypes);
                    }
                    // Page references use class 514 and the page ID from column 1; column
                    // 536870912 equal to 1 chooses dependency type 33, any other value chooses 5.
                    IPTQueryResult pages = ((IPTPageContainer)community).QueryPages(0);
                    int pageCount = pages.RowCount();
                    if (0 < pageCount)
                    {
                        element.BeginComplexElement("PAGES", complexFlag);
                        MigrationReference[] pageRefs = new MigrationReference[pageCount];
                        for (int i = 0; i < pageCount; i++)
                        {
                            int pageDependencyType;
                            if (1 == pages.ItemAsInt(i, 536870912))
                            {
                                pageDependencyType = 33;
                            }
                            else
                            {
                                pageDependencyType = 5;
                            }
                            int pageID = pages.ItemAsInt(i, 1);
                            MigrationReference pageRef = new MigrationReference(pageDependencyType, 514, pageID);
                            pageRefs[i] = pageRef;
                        }
                        MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(element, "PAGEIDS", pageRefs);
                        element.EndComplexElement("PAGES");
                    }
                    element.EndComplexElement("PTCOMMUNITY");
                    result = element;
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.Export",
                    "pMigrationConfigBag",
                    pMigrationConfigBag
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
            return result;
        }

        /// <summary>
        /// Reads back what Export wrote, plus an optional COMMPAGES section. Both arguments must be
        /// non-null. Base data and PTCOMMUNITY fields come first; unless GetLockState returns 2,
        /// the community's preferences, header, footer, members and pages are then replaced from
        /// the element.
        /// </summary>
        public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
        {
            string message;
            try
            {
                XPAssert.AssertArgumentNotNull("Invalid migration element object passed in to Import", pMigrationElement);
                XPAssert.AssertArgumentNotNull("Invalid property bag object passed in to Import", pMigrationConfigBag);
                object synchronizeLock;
                Monitor.Enter(synchronizeLock = GetSynchronizeLock());
                try
                {
                    IPTMigrationElement element = pMigrationElement;
                    bool complexFlag = false;
                    ImportBasic(element, pMigrationConfigBag);
                    element.BeginComplexElement("PTCOMMUNITY", complexFlag);
                    m_strOwnerInfo = MigrationHelpers.PXSTRING_LOAD(element, "OWNERINFO", "");
                    m_nMandatoryTabOrder = MigrationHelpers.PXINT_LOAD(element, "MANDATORYTABORDER", 4);
                    // The old template ID is kept before the load so a change can be seen: 5
                    // replaced by 8 sets the change flag, while 0 replaced by 8 does not.
                    int nCommunityTemplateID = m_nCommunityTemplateID;
                    MigrationReference propertyValue = MigrationHelpers.PXOBJECTREFERENCE_LOAD(element, "COMMTEMPID");
                    m_nCommunityTemplateID = propertyValue.GetObjectID();
                    if (0 < nCommunityTemplateID && nCommunityTemplateID != m_nCommunityTemplateID)
                    {
                        m_nCommTempIDChanged = 1;
                    }
                    MigrationReference propertyValue2 = MigrationHelpers.PXOBJECTREFERENCE_LOAD(element, "SITEMAPROOTID");
                    m_nSiteMapRootID = propertyValue2.GetObjectID();
                    // When GetLockState returns 2, only the fields read above are taken and the
                    // object is flagged as newly created by migration; preferences, header,
                    // footer, members and pages are left untouched.
                    if (2 == GetLockState())
                    {
                        m_lNewlyCreatedByMigration = 1;
                    }
                    else
                    {
                        ImportPreferencesContext(element);
                        MigrationReference propertyValue3 = MigrationHelpers.PXOBJECTREFERENCE_LOAD(element, "FOOTERID");
                        m_nFooterID = propertyValue3.GetObjectID();
                        MigrationReference propertyValue4 = MigrationHelpers.PXOBJECTREFERENCE_LOAD(element, "HEADERID");
                        m_nHeaderID = propertyValue4.GetObjectID();
                        m_bSiteMapDisabled = XPConvert.ToBoolean(MigrationHelpers.PXINT_LOAD(element, "SITEMAPDISABLED", 0));
                        // Every current group member is removed through
                        // RemoveMandatoryGroupMember, so its access checks apply; a failure there
                        // ends the whole Import through the outer handler.
                        IPTQueryResult members = QueryMembers(2);
                        int memberCount = members.RowCount();
                        for (int i = 0; i < memberCount; i++)
                        {
                            int groupID = members.ItemAsInt(i, 1);
                            RemoveMandatoryGroupMember(groupID);
                        }
                        // PT_MIGRATEFLAG_IMPORT_ACLS defaults to 1; any other value skips
                        // re-adding members, which leaves the community with no group members
                        // after the removal above.
                        int importAcls = PTBasePersist.PXINT_LOAD(pMigrationConfigBag, "PT_MIGRATEFLAG_IMPORT_ACLS", 1);
                        if (element.ChildElementExists("GROUPMEMBERS") && 1 == importAcls)
                        {
                            MigrationReference[] groupRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(element, "GROUPMEMBERS");
                            if (groupRefs != null && groupRefs.Length != 0)
                            {
                                int groupCount = groupRefs.Length;
                                string[] names = new string[]
                                {
                                    "TYPE"
                                };
                                object[] memberTypes = MigrationHelpers.PXARRAY1D_LOAD(element, "GROUPMEMBERTYPES", "GROUPMEMBERTYPES", names);
                                // A length mismatch between the two arrays, or a null type array,
                                // adds no members at all and only logs an error.
                                if (memberTypes != null && memberTypes.Length == groupCount)
                                {
                                    for (int i = 0; i < groupCount; i++)
                                    {
                                        int memberGroupID = groupRefs[i].GetObjectID();
                                        int memberType = XPConvert.ToInteger(memberTypes[i]);
                                        // Zero IDs are skipped, and any exception from
                                        // AddMandatoryGroupMember is swallowed, so one failing
                                        // group does not stop the rest.
                                        if (memberGroupID != 0)
                                        {
                                            try
                                            {
                                                AddMandatoryGroupMember(memberGroupID, memberType);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    logger.Error("PTCommunity.Import(): Could not import manadatory group memberships.  Ignoring error.");
                                }
                            }
                        }
                        // Existing pages whose IDs are not listed in PAGEIDS are deleted; zero
                        // references protect nothing. Example: existing pages 10, 11 and 12 with
                        // exported references 11 and 0 leave 11 and delete 10 and 12.
                        if (pMigrationElement.ChildElementExists("PAGES"))
                        {
                            IPTQueryResult existingPages = QueryPages(0);
                            XPArrayList pagesToDelete = new XPArrayList();
                            for (int i = 0; i < existingPages.RowCount(); i++)
                            {
                                pagesToDelete.Add(existingPages.ItemAsInt(i, 1));
                            }
                            MigrationReference[] pageRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(pMigrationElement, "PAGEIDS");
                            int pageRefCount = pageRefs.Length;
                            for (int i = 0; i < pageRefCount; i++)
                            {
                                int pageRefID = pageRefs[i].GetObjectID();
                                if (0 != pageRefID && pagesToDelete.Contains(pageRefID))
                                {
                                    pagesToDelete.Remove(pageRefID);
                                }
                            }
                            PTPageManager pageManager = new PTPageManager(GetInternalSession());
                            for (int i = 0; i < pagesToDelete.GetSize(); i++)
                            {
                                pageManager.Delete(XPConvert.ToInteger(pagesToDelete.GetElement(i)));
                            }
                        }
                        if (element.ChildElementExists("COMMPAGES"))
                        {
                            element.BeginComplexElement("COMMPAGES", complexFlag);
                            int commPageCount = MigrationHelpers.PXINT_LOAD(element, "COMMPAGECOUNT", 0);
                            IPTQueryResult currentPages = QueryPages(0);
                            int currentPageCount = currentPages.RowCount();
                            PTPageManager commPageManager = new PTPageManager(GetInternalSession());
                            // When the community has more pages than the export, the surplus is
                            // removed by walking downward from the last page. Pages whose
                            // dynamic-page column is nonzero are skipped. The loop stops below
                            // index commPageCount, before index 0, or once enough pages have been
                            // deleted.
                            if (currentPageCount > commPageCount)
                            {
                                int excessCount = currentPageCount - commPageCount;
                                int deletedCount = 0;
                                // Example: 6 current pages and 3 exported gives an excess of 3,
                                // and the loop visits rows 5, 4 and 3. If row 4 is dynamic, only
                                // rows 5 and 3 are deleted, so 4 pages remain.
                                int row = currentPageCount - 1;
                                while (commPageCount <= row && 0 < row && deletedCount < excessCount)
                                {
                                    int dynamicPage = currentPages.ItemAsInt(row, 536870912);
                                    if (0 == dynamicPage)
                                    {
                                        int pageID = currentPages.ItemAsInt(row, 1);
                                        commPageManager.Delete(pageID);
                                        deletedCount++;
                                    }
                                    row--;
                                }
                            }
                            string[] names = new string[]
                            {
                                "NAME",
                                "VALUE"
                            };
                            // Settings come back as two columns: settings[0] holds the names and
                            // settings[1] the values at the same index, and each pair is added as
                            // an all-users preference of the community.
                            object[][] settings = MigrationHelpers.PXARRAY2D_LOAD(element, "COMMSETTINGS", "SETTING", names);
                            if (null != settings)
                            {
                                int settingCount = settings[0].Length;
                                for (int j = 0; j < settingCount; j++)
                                {
                                    string settingName = (string)settings[0][j];
                                    object value = settings[1][j];
                                    AddPreference(settingName, value, 0, PT_PREF_TYPES.PT_PREFTYPE_ALL_USERS);
                                }
                            }
                            // Exported page i updates the page at row i of the earlier query, or
                            // creates a new page in the admin folder once i passes the current
                            // count. The trim above only deleted rows at index commPageCount or
                            // higher, which this loop never reaches, so every opened row still
                            // exists.
                            for (int i = 0; i < commPageCount; i++)
                            {
                                string pageElementName = Global.ReplaceTokens("COMMPAGE_{0}", i);
                                element.BeginComplexElement(pageElementName, complexFlag);
                                string pageName = MigrationHelpers.PXSTRING_LOAD(element, "PAGENAME", null);
                                int pageType = PageUtils.ImportPageType(element);
                                MigrationReference propertyValue5 = MigrationHelpers.PXOBJECTREFERENCE_LOAD(element, "PAGETEMPLATEID");
                                int pageTemplateID = propertyValue5.GetObjectID();
                                bool notDeletable = false;
                                // The flag is read as a migration reference first; if that throws
                                // PTException it is read as a plain integer, and in both forms a
                                // nonzero value makes the page not deletable.
                                if (element.ChildElementExists("FROMCOMMTEMPLATEID"))
                                {
                                    try
                                    {
                                        MigrationReference propertyValue6 = MigrationHelpers.PXOBJECTREFERENCE_LOAD(element, "FROMCOMMTEMPLATEID");
                                        notDeletable = (0 != propertyValue6.GetObjectID());
                                    }
                                    catch (PTException)
                                    {
                                        notDeletable = (0 != MigrationHelpers.PXINT_LOAD(element, "FROMCOMMTEMPLATEID", 0));
                                    }
                                }
                                // A page with template ID 0 is neither updated nor created, but
                                // its element is still closed below, so the Begin and End calls on
                                // the element stay paired.
                                if (0 != pageTemplateID)
                                {
                                    IPTPage page;
                                    if (i < currentPages.RowCount())
                                    {
                                        int pageID;
                                        pageID = currentPages.ItemAsInt(i, 1);
                                        page = (IPTPage)commPageManager.Open(pageID, true);
                                    }
                                    else
                                    {
                                        page = (IPTPage)commPageManager.Create(GetAdminFolderID());
                                    }
                                    ((IPTLocalizable)page).SetName(pageName);
                                    page.SetPageType(pageType);
                                    page.SetPageTemplateID(pageTemplateID);
                                    page.SetNotDeletable(notDeletable);
                                    ((IPTStorable)page).Store();
                                    ((IPTServerContext)page).UnlockObject();
                                    // Portlets whose column 1073741824 is zero are removed from
                                    // the stored page before the exported gadgets are added back;
                                    // the others are kept.
                                    IPTQueryResult portlets = page.QueryPortlets();
                                    for (int j = 0; j < portlets.RowCount(); j++)
                                    {
                                        int portletID = portlets.ItemAsInt(j, 1);
                                        int dynamicGadget = portlets.ItemAsInt(j, 1073741824);
                                        if (0 == dynamicGadget)
                                        {
                                            page.RemovePortlet(portletID);
                                        }
                                    }
                                    if (element.ChildElementExists("COMMPAGEGADGETS"))
                                    {
                                        element.BeginComplexElement("COMMPAGEGADGETS", complexFlag);
                                        int fromPageTemplate = 0;
                                        int gadgetCount = MigrationHelpers.PXINT_LOAD(element, "COMMPAGEGADGETCOUNT", 0);
                                        for (int j = 0; j < gadgetCount; j++)
                                        {
                                            string gadgetElementName = Global.ReplaceTokens("COMMPAGEGADGET_{0}", j);
                                            element.BeginComplexElement(gadgetElementName, complexFlag);
                                            if (element.ChildElementExists("FROMPAGETEMPLATE"))
                                            {
                                                fromPageTemplate = MigrationHelpers.PXINT_LOAD(element, "FROMPAGETEMPLATE", 0);
                                            }
                                            MigrationReference propertyValue7 = MigrationHelpers.PXOBJECTREFERENCE_LOAD(element, "GADGETID");
                                            int gadgetID = propertyValue7.GetObjectID();
                                            if (0 != gadgetID)
                                            {
                                                // A gadget with a nonzero FROMPAGETEMPLATE value is
                                                // not added, but its settings are still applied; the
                                                // COLUMN value defaults to 0.
                                                if (0 == fromPageTemplate)
                                                {
                                                    int aiPosition = 0;
                                                    aiPosition = MigrationHelpers.PXINT_LOAD(element, "COLUMN", aiPosition);
                                                    page.AddPortlet(gadgetID, aiPosition);
                                                }
                                                string[] names2 = new string[]
                                                {
                                                    "NAME",
                                                    "VALUE"
                                                };
                                                object[][] gadgetSettings = MigrationHelpers.PXARRAY2D_LOAD(element, "COMMGADGETSETTINGS", "SETTING", names2);
                                                if (null != gadgetSettings)
                                                {
                                                    AssignPreferences(gadgetSettings, true, gadgetID, PT_PREF_TYPES.PT_PREFTYPE_ALL_USERS);
                                                }
                                            }
                                            element.EndComplexElement(gadgetElementName);
                                        }
                                        element.EndComplexElement("COMMPAGEGADGETS");
                                    }
                                }
                                element.EndComplexElement(pageElementName);
                            }
                            element.EndComplexElement("COMMPAGES");
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(synchronizeLock);
                }
            }
            catch (Exception ex)
            {
                message = Global.DescribeFuncForError(ex, new object[]
                {
                    "PTCommunity.Import",
                    "pMigrationElement",
                    pMigrationElement,
                    "pMigrationConfigBag",
                    pMigrationConfigBag
                });
                logger.Warn(ex, message);
                throw XPException.GetInstance(message, ex);
            }
        }

        /// <summary>
        /// Runs only when the version being upgraded from is at or below 4.5. For each row of
        /// PTCommunities it first creates the community folder and site map root, then renumbers
        /// the community's pages; both steps record their own errors and move on, so one failing
        /// community does not stop the rest.
        /// </summary>
        public static void PerformUpgrade(PTUpgradeManager um)
        {
            if (4.5 >= um.GetVersionUpgradingFrom())
            {
                InternalSession internalSession = um.GetInternalSession();
                IPTAdminCatalog adminCatalog = internalSession.GetSession().GetAdminCatalog();
                IPTObjectManager communityManager = internalSession.GetSession().GetCommunities();
                IPTObjectManager siteMapFolderManager = internalSession.GetSession().GetSiteMapFolders();
                string sqlCommand = "SELECT ObjectID, FolderID, Name, Description FROM PTCommunities";
                IOKDBCursor cursor = internalSession.CreateCursor(sqlCommand, 7200);
                IOKDBResultSet resultSet = cursor.Open(-1);
                for (int i = 0; i < resultSet.GetNumRows(); i++)
                {
                    IOKDBRow dbRow = resultSet.GetRow(i);
                    PTCommunity.PerformUpgradeCreateCommunityFolder(um, dbRow, adminCatalog, communityManager, siteMapFolderManager);
                    PTCommunity.PerformUpgradeUpdateCommunityPagesTopicPos(um, dbRow, internalSession);
                }
            }
        }

        /// <summary>
        /// Creates an admin folder under the community's current parent folder with the community's
        /// name and description, with an empty description when the column is null. A site map root
        /// folder is created inside it, and the community is linked to the new folder. Any
        /// exception is recorded through the upgrade manager and the pass continues with the next
        /// community.
        /// </summary>
        private static void PerformUpgradeCreateCommunityFolder(PTUpgradeManager um, IOKDBRow dbRow, IPTAdminCatalog ptAdminCat, IPTObjectManager ptomCM, IPTObjectManager ptomSM)
        {
            int communityID = dbRow.GetInt("ObjectID");
            logger.Info(Global.ReplaceTokens("Create community folder and site map root folder for community {0}.", communityID));
            try
            {
                int parentFolderID = dbRow.GetInt("FolderID");
                string name = dbRow.GetString("Name");
                string description = dbRow.GetString("Description");
                if (null == description)
                {
                    description = "";
                }
                logger.Info(Global.ReplaceTokens("Create community folder with name '{0}' for community {1}.", name, communityID));
                IPTAdminFolder communityFolder = ptAdminCat.CreateAdminFolder(parentFolderID, 1);
                communityFolder.SetName(name);
                communityFolder.SetDescription(description);
                IPTAccessList folderACL = communityFolder.GetACL();
                // The new folder's ACL is cleared completely and then filled by merging the
                // community's own ACL.
                folderACL.ClearCompletely();
                IPTCommunity community = (IPTCommunity)ptomCM.Open(communityID, false);
                IPTAccessList communityACL = community.GetACL();
                folderACL.Merge(communityACL);
                communityFolder.Store();
                communityFolder.UnlockObject();
                int folderID = communityFolder.GetObjectID();
                logger.Info(Global.ReplaceTokens("Create site map root folder in community folder {0} for community {1}.", folderID, communityID));
                IPTSiteMapFolder siteMapRoot = (IPTSiteMapFolder)ptomSM.Create(folderID);
                siteMapRoot.SetName("Community Knowledge Directory");
                siteMapRoot.SetDescription("Root folder of this Community's knowledge directory");
                siteMapRoot.Store();
                siteMapRoot.UnlockObject();
                // The community takes the folder's name and is linked to the folder; it is locked
                // just before Store and unlocked after.
                community.SetName(communityFolder.GetName());
                community.SetAdminFolderID(folderID);
                community.LockObject();
                community.Store();
                community.UnlockObject();
                int siteMapRootID = siteMapRoot.GetObjectID();
                // SiteMapRootID is written by a direct SQL command built from the two integer IDs,
                // not through the community object.
                string sqlCommand = Global.ReplaceTokens("UPDATE PTCommunities SET SiteMapRootID={0} WHERE ObjectID={1}", siteMapRootID, communityID);
                logger.Info(Global.ReplaceTokens("Update community {0} with folder id {1} and site map root folder id {2}.", communityID, folderID, siteMapRootID));
                um.PerformSQLCommand(sqlCommand);
            }
            catch (Exception ex)
            {
                um.RecordErrorAndContinue(XPException.GetInstance(ex), "Error while upgrading Communities information, failed to create a community folder and site map root folder for community with id " + communityID + ".");
            }
        }

        /// <summary>
        /// Numbers a community's pages from 0 in ascending PageID order and writes each number to
        /// TopicPos with a separate SQL command. Example: pages 30, 12 and 45 get 12 → 0, 30 → 1
        /// and 45 → 2.
        /// </summary>
        private static void PerformUpgradeUpdateCommunityPagesTopicPos(PTUpgradeManager um, IOKDBRow dbRow, InternalSession ptIS)
        {
            // Starts at 0 so the error message still has a value if reading ObjectID fails.
            int communityID = 0;
            try
            {
                communityID = dbRow.GetInt("ObjectID");
                logger.Info(Global.ReplaceTokens("Update the topicpos of the community pages of the community with id {0}.", communityID));
                IOKDBCursor cursor = ptIS.CreateCursor("SELECT PageID FROM PTCommPages WHERE CommunityID=? ORDER BY PageID ASC", 7200);
                cursor.SetInt(0, communityID);
                IOKDBResultSet resultSet = cursor.Open(-1);
                for (int i = 0; i < resultSet.GetNumRows(); i++)
                {
                    IOKDBRow row = resultSet.GetRow(i);
                    int pageID = row.GetInt("PageID");
                    string sqlCommand = Global.ReplaceTokens("UPDATE PTCommPages SET TopicPos={0} WHERE PageID={1}", i, pageID);
                    logger.Info(Global.ReplaceTokens("Update community page {0} of the community {1} with topicpos {2}.", pageID, communityID, i));
                    um.PerformSQLCommand(sqlCommand);
                }
            }
            catch (Exception ex)
            {
                um.RecordErrorAndContinue(XPException.GetInstance(ex), "Error while upgrading Communities information, failed to update the topicpos of the community pages of the community with id " + communityID + ".");
            }
        }
    }
}
