/*
 * Keeps a directory folder in memory and moves it between that memory, the database, a property
 * bag and migration elements. Name, description and localized strings live in a PTLocalizable
 * helper. The other fields hold the classification flag word, ordering defaults, a cached path and
 * level, the caller's access level and an optional ACL. A folder whose object ID is 0 counts as
 * new until SetObjectID assigns one. Most queries refuse a new folder, and a stored folder must be
 * locked through LockObject before Store, AddClassificationFilter or Export. Most setters check
 * edit access, take the synchronize lock and call SetDirty(true), which stamps the current user
 * and time. Most public methods log a described warning and rethrow any failure as an XPException.
 */
using System;
using System.Text;

using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.jobs;
using com.dalrilia.server.impl.properties;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;

using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.directory
{
    /// <summary>
    /// The PTFolder object
    /// </summary>
    public class PTFolder : PTBasePersist, IPTFolder, IPTObject, IPTLocalizable, IPTServerContext, IPTStorable, IPTMigratable, IPTUnknown, IPTScheduledOperation
    {
        /// <summary>
        /// One logger shared by every instance. The catch blocks below write each failure to it as
        /// a warning, with the text from DescribeFuncForError, before they rethrow.
        /// </summary>
        private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTFolder));

        // IXPPropertyBag attribute names for serialization
        public const string gx_bstrFolder_Prop_ObjectID = "ObjectID";
        /// <summary>
        /// Each of these keys pairs a field with its entry in an IXPPropertyBag. A renamed key no
        /// longer matches bags written with the old name, and Serialize's load then quietly returns
        /// the fallback default given for that field instead of the stored value.
        /// </summary>
        public const string gx_bstrFolder_Prop_ClassID = "ClassID";
        public const string gx_bstrFolder_Prop_OwnerID = "OwnerID";
        public const string gx_bstrFolder_Prop_Name = "Name";
        public const string gx_bstrFolder_Prop_Desc = "Description";
        public const string gx_bstrFolder_Prop_Created = "Created";
        public const string gx_bstrFolder_Prop_LastModified = "LastModified";
        public const string gx_bstrFolder_Prop_LastModifiedBy = "LastModifiedBy";
        public const string gx_bstrFolder_Prop_UUID = "UUID";
        public const string gx_bstrFolder_Prop_Path = "Path";
        public const string gx_bstrFolder_Prop_FolderLevel = "FolderLevel";
        public const string
        gx_bstrFolder_Prop_PresentationHint = "PresentationHint";
        /// <summary>
        /// The whole classification flag word travels under this one key. Every flag bit that
        /// GetSettings and SetSettings manage is saved and restored together as a single integer.
        /// </summary>
        public const string
        gx_bstrFolder_Prop_ClassificationSettings =
            "ClassificationSettings";

        public const string gx_bstrFolder_Prop_ParentFolderID = "ParentFolderID";
        public const string gx_bstrFolder_Prop_DefaultSubfolderID = "DefaultSubfolderID";
        public const string gx_bstrFolder_Prop_DefaultOrderBy = "DefaultOrderBy";
        public const string gx_bstrFolder_Prop_DefaultSearchOrderBy = "DefaultSearchOrderBy";
        public const string gx_bstrFolder_Prop_ExistRR = "ExistRR";
        public const string gx_bstrFolder_Prop_DontIndex = "DontIndex";
        public const string gx_bstrFolder_AccessLevel = "AccessLevel";

        // Error messages
        internal const string IDS_ERR_STRINGLENGTH = "String exceeds maximum name length of ";

        // Constants
        public const char gx_tchPathDelimiter = '\\';
        /// <summary>
        /// Setting ID accepted only by SetSettings(int, Object). It switches m_EarlyIdAssignment
        /// and returns before the shared SetDirty(true) call, so toggling it never changes the
        /// last-modified stamp or the dirty state.
        /// </summary>
        public const int
        PT_FOLDER_SETTINGS_DOT_PT_FOLDER_EARLY_ID_ASSIGNMENT = 777;

        // Private members
        private InternalSession m_InternalSession; // back pointer to our session
        /// <summary>
        /// Holds the name, description, primary language and localized string tables. Every
        /// IPTLocalizable member of this class delegates to it under the synchronize lock.
        /// Serialize lets it read or write its own bag entries before the folder fields are
        /// handled.
        /// </summary>
        private PTLocalizable m_LocalizedObject;
        // the LocalizedObject for this object

        private XPDateTime m_dtCreated;        // time this folder was created
        /// <summary>
        /// Replaced with a new XPDateTime by every SetDirty(true). SetLastModified assigns the
        /// caller's date only after that call, so the caller's value is the one kept.
        /// </summary>
        private XPDateTime m_dtLastModified;    // Time the folder was last modified
        /// <summary>
        /// Cached backslash-delimited path ending in this folder's name. It is empty until
        /// InitPathAndLevel fills it, which GetPath and GetFolderLevel trigger. SetName rebuilds
        /// the last segment when a path is cached. Import copies the exported path as it stands.
        /// </summary>
        private string m_strPath; // path of the folder
        /// <summary>
        /// Zero means the folder has not been stored yet, which IsNewFolder and GetLockState test.
        /// SetObjectID accepts a value only while this is still zero, so an ID is assigned at most
        /// once per instance.
        /// </summary>
        private int m_lObjectID; // the objectID of this folder
        /// <summary>
        /// Property ID used to order subfolder and card queries when the caller gives no order-by.
        /// The constructor, Serialize and Import all fall back to 16. SetDefaultOrderBy accepts
        /// only a prop ID found in the folder or card schema.
        /// </summary>
        private int m_lDefaultOrderBy;
        /// <summary>
        /// Set by SetName when the trimmed name differs from the current one, and handed to
        /// PTCatalog.StoreFolder by Store. It is cleared only by SetDirty(false).
        /// </summary>
        private bool m_bNameChanged;

        // When this is set to true, a folder with an assigned ID is still treated as newly created.
        private bool m_EarlyIdAssignment = false;

        // other member variables not in IPTFolder
        private string m_strObjectUUID;
        /// <summary>
        /// Starts as the user of the creating session. SetOwnerID, which needs edit access, is the
        /// only other writer outside Serialize and Import.
        /// </summary>
        private int m_lOwnerID;
        /// <summary>
        /// Depth of the folder in the tree, where zero doubles as "not yet computed". Once
        /// InitPathAndLevel has filled it, it is at least 1, because that method always adds one to
        /// the parent's level or to zero for a root.
        /// </summary>
        private int m_lFolderLevel;
        /// <summary>
        /// Bit set where each classification or security setting ID is itself the mask for its bit.
        /// It starts as PASS_NO_CARDS, which GetClassificationFiltersOperator reports as AND.
        /// </summary>
        private int m_lClassificationFlags;
        private int m_lDefaultSubfolderID;
        /// <summary>
        /// The caller's access level on this folder. It is set only by the constructor.
        /// CheckForEditAccess, GetSubmitAccessLevel, AddUserAsRelatedExpert and
        /// ScheduleRecursiveAction all compare against this fixed value rather than re-reading the
        /// ACL.
        /// </summary>
        private int m_lAccessLevel;         // default 0
        /// <summary>
        /// Must match an object ID in the catalog's order-by properties when set through
        /// SetDefaultSearchOrderBy. The constructor, Serialize and Import all default it to 1.
        /// </summary>
        private int m_lDefaultSearchOrderBy;
        /// <summary>
        /// Nonzero when the folder has at least one related-resource row. Store recounts it from
        /// the database. While it is zero, GetRelatedResources returns null for every kind without
        /// querying. A bag without this key loads it as 1.
        /// </summary>
        private int m_lExistRR;
        /// <summary>
        /// Zero marks the root. InitPathAndLevel and GetDefaultDataSource stop climbing the tree
        /// when they reach a zero parent ID.
        /// </summary>
        private int m_lParentFolderID;
        /// <summary>
        /// Overwritten with the session's current user on every SetDirty(true), so it tracks
        /// whoever last marked the folder changed.
        /// </summary>
        private int m_lLastModifiedByUserID;
        /// <summary>
        /// Read and written as 1 or 0 through the AUTOUNIQUENAMING server context setting. Any
        /// value other than 1 turns it off.
        /// </summary>
        private bool m_bUniqueNaming;
        /// <summary>
        /// Holds either XPB_TRUE or XPB_FALSE. SetSettings maps every value other than XPB_TRUE to
        /// XPB_FALSE, and GetSettings returns it unchanged.
        /// </summary>
        private int m_nIndexOnStore;
        private string m_strPresentationHint;

        /// <summary>
        /// Non-null exactly while this instance holds a database lock from PTObjectLock.
        /// GetLockState reports LOCKED from it. UnlockObject releases the lock and resets the field
        /// to null.
        /// </summary>
        private PTObjectLock m_spLock;

        /// <summary>
        /// May be null. It is supplied by the constructor or loaded on demand by GetACL. Its own
        /// dirty state is folded into GetDirty and cleared by SetDirty(false).
        /// </summary>
        private IPTAccessList m_spACL;
        /// <summary>
        /// Owning catalog, asserted non-null at construction. It supplies the ACL, the parent
        /// folder paths and the StoreFolder call that writes this folder.
        /// </summary>
        private PTCatalog m_pCatalog;

        /// <summary>
        /// Created by the first GetObjectProperties call with the name, description and access
        /// level current at that moment, then reused for the life of the instance.
        /// </summary>
        private IPTObjectProperties m_spObjectProperties;

        #region constructors

        /// Construct a PTFolder object
        /// <param name="session"></param>
        /// <param name="pCatalog"></param>
        public PTFolder(
            InternalSession session,
            PTCatalog pCatalog,
            int lAccessLevel,
            IPTAccessList spACL,
            int lParentFolderID)
        {
            m_InternalSession = session;
            // The helper is bound to this folder's class ID and to this object. The name set on it
            // next is the placeholder a new folder shows until SetName or Import replaces it.
            m_LocalizedObject
            = new PTLocalizable(session, GetClassID(), this, true);
            m_lObjectID = 0;
            m_LocalizedObject.SetName("New Folder");
            // The placeholder was set directly on the helper, not through this class's SetName.
            // The flag stays false, so the first Store does not report a rename for it.
            m_bNameChanged = false;
            // Created and last-modified start as the same XPDateTime reference. SetDirty(true)
            // later assigns a new instance to the last-modified field rather than changing the
            // shared one.
            m_dtCreated = new XPDateTime();
            m_dtLastModified = m_dtCreated;
            m_lLastModifiedByUserID = 0;
            m_strObjectUUID = "";
            m_strPath = "";
            m_lFolderLevel = 0;
            m_strPresentationHint = "";
            // New folders start with their classification filters joined by AND, the same default
            // that Serialize and Import use when the bag or element lacks the flags.
            m_lClassificationFlags
            =
            PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS;
            m_lDefaultSubfolderID = 0;
            // The same 16 is used by Serialize's load and by Import when no order-by is stored, so
            // every path that creates a folder agrees on it.
            m_lDefaultOrderBy = 16;
            m_lDefaultSearchOrderBy = 1; // ASCENDING

            // Zero makes GetRelatedResources return null for every kind until Store recounts the
            // related resources, so a brand-new folder never queries them.
            m_lExistRR = 0;
            m_lParentFolderID = 0;

            m_bUniqueNaming = true;
            m_nIndexOnStore = 0;

            OpenCode.Assert(!(null == session));
            OpenCode.Assert(!(null == pCatalog));
            m_pCatalog = pCatalog;
            m_lAccessLevel = lAccessLevel;
            m_spACL = spACL;

            m_lParentFolderID = lParentFolderID;
            // The owner and the last modifier both start as the user of the creating session.
            // SetDirty(true) later keeps the last modifier current.
            m_lOwnerID = session.GetSessionInfo().GetCurrentUserID();
            m_lLastModifiedByUserID = m_lOwnerID;
        } // constructor

        #endregion constructors

        #region  IPTLocalizable
        /// <summary>
        /// When storing, the localizable data is written first and then every folder field under
        /// its key. When loading, each key is read back with a fallback. ObjectID, LastModifiedBy
        /// and UUID fall back to the values already in memory. OwnerID, FolderLevel, ParentFolderID
        /// and the others fall back to constants, so loading a bag that lacks them resets those
        /// fields. Any failure is logged and rethrown as an XPException that names both arguments.
        /// </summary>
        override public void Serialize(IXPPropertyBag spBag, bool storing)
        {
            try
            {
                m_LocalizedObject.Serialize(spBag, storing);

                if (storing)
                {
                    m_LocalizedObject.Serialize(spBag, storing);

                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_OwnerID, m_lOwnerID);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_ObjectID, m_lObjectID);
                    PTBasePersist.PXDATE_SAVE(spBag, gx_bstrFolder_Prop_Created, m_dtCreated);
                    PTBasePersist.PXDATE_SAVE(spBag, gx_bstrFolder_Prop_LastModified, m_dtLastModified);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_LastModifiedBy, m_lLastModifiedByUserID);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_FolderLevel, m_lFolderLevel);
                    PTBasePersist.PXSTRING_SAVE(spBag, gx_bstrFolder_Prop_PresentationHint, m_strPresentationHint);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_ClassificationSettings, m_lClassificationFlags);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_ParentFolderID, m_lParentFolderID);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_DefaultSubfolderID, m_lDefaultSubfolderID);
                    PTBasePersist.PXSTRING_SAVE(spBag, gx_bstrFolder_Prop_Path, m_strPath);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_DefaultOrderBy, m_lDefaultOrderBy);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_DefaultSearchOrderBy, m_lDefaultSearchOrderBy);
                    PTBasePersist.PXINT_SAVE(spBag, gx_bstrFolder_Prop_ExistRR, m_lExistRR);
                    PTBasePersist.PXSTRING_SAVE(spBag, gx_bstrFolder_Prop_UUID, m_strObjectUUID);
                }
                else
                {
                    m_LocalizedObject.Serialize(spBag, storing);

                    m_lOwnerID = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_OwnerID, 0);
                    m_lObjectID = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_ObjectID, m_lObjectID);
                    m_dtCreated = PTBasePersist.PXDATE_LOAD(spBag, gx_bstrFolder_Prop_Created, new XPDateTime());
                    // A missing LastModified falls back to the Created value loaded on the line
                    // above, so these two loads must stay in this order.
                    m_dtLastModified = PTBasePersist.PXDATE_LOAD(spBag, gx_bstrFolder_Prop_LastModified, m_dtCreated);
                    m_lLastModifiedByUserID = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_LastModifiedBy, m_lLastModifiedByUserID);
                    m_lFolderLevel = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_FolderLevel, 0);
                    m_strPresentationHint = PTBasePersist.PXSTRING_LOAD(spBag, gx_bstrFolder_Prop_PresentationHint, "");
                    // Fallback equals the constructor's AND mode, so a bag without classification
                    // settings behaves like a new folder.
                    m_lClassificationFlags = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_ClassificationSettings, PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS);
                    m_lParentFolderID = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_ParentFolderID, 0);
                    m_lDefaultSubfolderID = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_DefaultSubfolderID, 0);
                    m_strPath = PTBasePersist.PXSTRING_LOAD(spBag, gx_bstrFolder_Prop_Path, "");
                    m_lDefaultOrderBy = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_DefaultOrderBy, 16 /*ADITIME*/);
                    m_lDefaultSearchOrderBy = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_DefaultSearchOrderBy, 1 /*ASCENDING*/);
                    // Here an absent ExistRR defaults to 1 rather than the constructor's 0. A
                    // folder loaded from such a bag therefore queries related resources until the
                    // next Store recounts them.
                    m_lExistRR = PTBasePersist.PXINT_LOAD(spBag, gx_bstrFolder_Prop_ExistRR, 1);
                    m_strObjectUUID = PTBasePersist.PXSTRING_LOAD(spBag, gx_bstrFolder_Prop_UUID, m_strObjectUUID);
                }
            }
            catch (Exception e)
            {
                // Builds a text naming the method and its arguments. That text is logged and used
                // as the message of the wrapped exception. The same three-step pattern closes most
                // methods below.
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.Serialize", "spBag", spBag, "storing", storing);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // Serialize

        /// <summary>
        /// Extends the base dirty flag. Marking dirty stamps the current session user and a new
        /// time as the last modifier. Marking clean clears the rename flag and also clears the
        /// ACL's own dirty state, so both must be saved by then.
        /// </summary>
        override public void SetDirty(bool bDirty)
        {
            base.SetDirty(bDirty);

            if (bDirty)
            {
                // Update last modified/last modified by tracking variables
                m_lLastModifiedByUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
                m_dtLastModified = new XPDateTime();
            }
            else
            {
                // Mark all members as clean
                m_bNameChanged = false;

                // objectRights doesn't necessarily exist
                if (null != (object)m_spACL)
                {
                    // The ACL is cast to IPTPersist. An ACL object that does not implement that
                    // interface raises InvalidCastException here, which propagates to the caller.
                    IPTPersist spPersist = (IPTPersist)m_spACL;
                    spPersist.SetDirty(false);
                }
            } // else
        }// SetDirty

        /// <summary>
        /// Reports dirty when the base flag is set. Otherwise it defers to the loaded ACL's own
        /// persisted state, so an ACL edit alone makes the folder count as dirty. With no ACL
        /// loaded, the base flag alone decides.
        /// </summary>
        override public bool GetDirty()
        {
            bool bIsDirty = base.GetDirty();

            if (bIsDirty)
            {
                return bIsDirty;
            }

            // m_spACL doesn't necessarily exist
            if (null == (object)m_spACL)
            {
                return bIsDirty;
            }

            IPTPersist spPersist = (IPTPersist)m_spACL;
            return spPersist.GetDirty();
        }
        #endregion IPTLocalizable

        #region IPTFolder Members

        /// <summary>
        /// Links an existing filter object to this stored folder by inserting one row with
        /// ADD_CLASSIFICATION_FILTER. The folder must be locked by this instance, the ID must pass
        /// VerifyValidFilter, and the insert must affect exactly one row.
        /// </summary>
        public virtual void AddClassificationFilter(int lObjectID)
        {
            try
            {
                // The lock check comes first. A newly created folder reports NEWLYCREATED rather
                // than LOCKED, so it is refused here before the new-folder assert runs.
                CheckLocked();

                OpenCode.Assert(!IsNewFolder());

                lock (GetSynchronizeLock())
                {
                    VerifyValidFilter(lObjectID);

                    String strSql = DirPkgSQL.GetQuery("ADD_CLASSIFICATION_FILTER");
                    IOKDBCommand spCmd = GetInternalSession().CreateCommand(strSql);
                    // Parameter 0 binds this folder and parameter 1 the filter, matching the order
                    // VerifyValidFilter has already checked.
                    spCmd.SetInt(0, m_lObjectID);
                    spCmd.SetInt(1, lObjectID);
                    int nTally = spCmd.Execute();
                    OpenCode.Assert(1 == nTally);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.AddClassificationFilter", "lObjectID", lObjectID);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // AddClassificationFilter

        /// <summary>
        /// Adds the current user to this folder's related experts. It needs a stored folder, the
        /// self-selecting experts activity right and at least SELECT access. It reads the existing
        /// experts and returns early if the user is already one. Otherwise it writes the full list
        /// plus the user back as reference property data and runs UPDATE_EXIST_RR for this folder.
        /// </summary>
        public virtual void AddUserAsRelatedExpert()
        {
            try
            {
                if (IsNewFolder())
                {
                    ThrowException("Related Experts can only set after the folder is stored.", PT_RESULTCODES.PT_E_ACCESSDENIED);
                }

                if (!m_InternalSession.GetSessionInfo().CheckForActivityRight(PT_ACTIVITY_RIGHTS.PT_ACTIVITY_RIGHT_SELFSELECTING_EXPERTS))
                {
                    ThrowException("Error: Current user does not have the right to add themselves as a Related Expert.", PT_RESULTCODES.PT_E_ACCESSDENIED);
                }

                if (GetAccessLevel() < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT)
                {
                    ThrowException("Error: Current user does not have SELECT access to this folder.", PT_RESULTCODES.PT_E_ACCESSDENIED);
                }

                int nCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

                // Get existing experts.
                int[] puaResources;
                puaResources = new int[1];
                puaResources[0] = PT_INTRINSICS.PT_RELATED_RESOURCE_EXPERTS;
                // GetRelatedResources gives a null slot when m_lExistRR is zero or the kind is
                // unsupported. In that case the one-entry branch below builds a list holding only
                // the current user.
                object[] exps = GetRelatedResources(puaResources);

                object exp;
                exp = exps[0];

                int nExpertCount;
                // Two parallel rows: row 0 holds the related-resource kind of each entry and row 1
                // the user ID, so the same index in both rows forms one entry.
                object[][] arExperts;
                nExpertCount = 0;
                if (null == exp)
                {
                    // No existing resources, allocate 2xn array and create empty QR to hold
                    // current user.
                    arExperts = new object[2][];
                    for (int i = 0; i < 2; ++i)
                    {
                        arExperts[i] = new object[1];
                    }
                }
                else
                {
                    // Found existing experts, ensure current user isn't already an expert,
                    // allocate new 2xn array.
                    IPTQueryResult spQRExperts = (IPTQueryResult)exp;

                    // Each row gets one slot more than the existing count. For example, 3 experts
                    // give length 4: indices 0 to 2 are copied from the query and index 3 is left
                    // for the current user.
                    nExpertCount = spQRExperts.RowCount();
                    arExperts = new object[2][];
                    for (int i = 0; i < 2; ++i)
                    {
                        // +1 in case we need to append current user.
                        arExperts[i] = new object[nExpertCount + 1];
                    }

                    for (int i = 0; i < nExpertCount; ++i)
                    {
                        int nExpertID = spQRExperts.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID);

                        if (nExpertID == nCurrentUserID)
                        {
                            logger.Info("CPTFolder::AddUserAsRelatedExpert Current user already a Related Expert on this folder.");
                            // An early return here leaves the stored property data and the ExistRR
                            // row untouched, so repeat calls by the same user have no effect.
                            return;
                        }
                        arExperts[0][i] = PT_INTRINSICS.PT_RELATED_RESOURCE_EXPERTS;
                        arExperts[1][i] = nExpertID;
                    }
                }

                // Append existing resources array with new resource.
                arExperts[0][nExpertCount] = PT_INTRINSICS.PT_RELATED_RESOURCE_EXPERTS;
                // On the null branch nExpertCount is 0, so the user lands in slot 0 of the
                // one-slot rows. Otherwise the user goes into the spare last slot.
                arExperts[1][nExpertCount] = nCurrentUserID;

                //store the value as PT(REF)PROPERTYDATA
                PTObjectProperties.InternalSetData
                (m_InternalSession, m_lObjectID, PT_CLASSIDS.PT_CATALOGFOLDER_ID, "PTPROPERTYDATA_REF", arExperts, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ);

                // Store this update in PTFolder for quicker access to the existing resource tally.
                String strSqlX = DirPkgSQL.GetQuery("UPDATE_EXIST_RR");
                // UPDATE_EXIST_RR is bound only to the folder ID. The in-memory m_lExistRR is not
                // changed here, so this instance keeps its previous value until Store recounts it.
                IOKDBCommand spCmdX = m_InternalSession.CreateCommand(strSqlX);
                spCmdX.SetInt(0, m_lObjectID);
                spCmdX.Execute();
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.AddUserAsRelatedExpert");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // AddUserAsRelatedExpert

        /// <summary>
        /// Returns the catalog given at construction. No lock is taken because the field is never
        /// reassigned.
        /// </summary>
        public virtual IPTCatalog GetCatalog()
        {
            try
            {
                return m_pCatalog;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetCatalog");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        }

        /// <summary>
        /// Maps the classification flags to an operator. PASS_NO_CARDS gives AND, and only when
        /// that bit is clear does PASS_ALL_CARDS give OR, so PASS_NO_CARDS wins if both bits are
        /// set. With neither bit set, ThrowException reports an internal settings error.
        /// </summary>
        public virtual int GetClassificationFiltersOperator()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    int nOperator = PTFolderClassificationFilterOperator.NONE;

                    if (0 !=
                        (m_lClassificationFlags
                         & PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS))
                    {
                        nOperator
                        =
                            PT_BOOLOPS.PT_BOOLOP_AND;
                    }
                    else if (0 !=
                             (m_lClassificationFlags
                              & PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS))
                    {
                        nOperator
                        =
                            PT_BOOLOPS.PT_BOOLOP_OR;
                    }
                    else
                    {
                        ThrowException("PTFolder:GetClassificationFiltersOperator: Internal Folder settings error", PT_RESULTCODES.PT_E_FAIL);
                    } // else

                    return nOperator;
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetClassificationFiltersOperator");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetClassificationFiltersOperator


        /* Retrieve the default datasource for the folder. This is done by looking through
         * the current folder and then its parent until a default datasource is found (or not).
         */
        public virtual int GetDefaultDataSource()
        {
            try
            {
                // Starts at this folder and climbs the tree. Each pass reads the
                // default-datasource property of the current folder and returns the first non-null
                // value. For example, with the value unset here but set to 42 on the parent, the
                // loop runs twice and returns 42.
                IPTFolder currentFolder = this; // this folder
                while (true)
                {
                    IPTObject spobj = (IPTObject)currentFolder;
                    IPTObjectProperties spobjprop = spobj.GetObjectProperties();

                    IPTQueryResult spQR
                    =
                    spobjprop.GetSinglePropertyRefData(
                        PT_INTRINSICS.PT_PROPERTY_DEFAULTDATASOURCE,
                        0);

                    int playCount = spQR.RowCount();
                    // A single-property read must yield exactly one row. The value in that row may
                    // be null, which means this folder sets no datasource of its own.
                    OpenCode.Assert(1 == playCount);

                    object vItem = spQR.ItemAsObject(0,
                                                     PT_PROPIDS.PT_PROPID_PROP_VALUE);
                    if (null != vItem)
                    {
                        int nRef = XPConvert.ToInteger(vItem);
                        return nRef;
                    }

                    // A zero parent ID marks the root. Reaching it without a value returns 0,
                    // which callers receive as "no default datasource".
                    int nParentFolderID = currentFolder.GetParentFolderID();
                    if (0 == nParentFolderID)
                    {
                        return 0;
                    }

                    // Each ancestor is opened again through the session's catalog by ID, and the
                    // loop continues with that folder as the current one.
                    currentFolder
                    = GetInternalSession().GetSession().GetCatalog().OpenFolder(
                        nParentFolderID,
                        false);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetDefaultDataSource");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetDefaultDataSource

        /// <summary>
        /// Lock-guarded read of the ordering default that InternalQuerySubfolders and
        /// InternalQueryCards fall back on when no order-by is passed.
        /// </summary>
        public virtual int GetDefaultOrderBy()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_lDefaultOrderBy;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetDefaultOrderBy");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetDefaultOrderBy

        /// <summary>
        /// Lock-guarded read of the search ordering default, which only SetDefaultSearchOrderBy,
        /// Serialize and Import change.
        /// </summary>
        public virtual int GetDefaultSearchOrderBy()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_lDefaultSearchOrderBy;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetDefaultSearchOrderBy");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetDefaultSearchOrderBy

        // Reads the folder level from the PTFolders for the folder and stores it in the member variable
        // unless it is already there.
        public virtual int GetFolderLevel()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Init when folder level and path
                    // not initiallized.
                    if (0 == m_lFolderLevel)
                    {
                        InitPathAndLevel();
                    }
                    return m_lFolderLevel;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetFolderLevel");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetFolderLevel

        // Reads the parent Folder ID from the PTFolders for the folder
        public virtual int GetParentFolderID()
        {
            try
            {
                // Read without the synchronize lock. The parent ID is set only at construction or
                // by Serialize's load.
                return m_lParentFolderID;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetParentFolderID");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetParentFolderID

        public virtual string GetPath()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Init when folder level and path
                    // not initiallized.
                    if (null == m_strPath || 0 == m_strPath.Length)
                    {
                        InitPathAndLevel();
                    }

                    // InitPathAndLevel recomputes both path and level when either is unset, so by
                    // this point the path holds at least a backslash and the folder name.
                    OpenCode.Assert(null != m_strPath);
                    OpenCode.Assert(0 != m_strPath.Length);
                    return m_strPath;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetPath");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetPath

        /// <summary>
        /// Builds a three-column result for every folder on this folder's path from a single
        /// QUERY_PATH row. The columns are position, folder ID and name. Each name is replaced by
        /// its localized string in the session language when the localized strings cache has one.
        /// </summary>
        public virtual IPTQueryResult GetPathAsQueryResult()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    String strQuery = DirPkgSQL.GetQuery("QUERY_PATH");

                    IOKDBCursor spCursor
                    = m_InternalSession.CreateCursor(strQuery);

                    spCursor.SetInt(0, m_lObjectID);

                    IOKDBResultSet spRows = spCursor.Open(-1);
                    // The assert and the check below both test for an empty result. The check
                    // reports an error naming the folder ID, for the case where the folder does
                    // not exist.
                    OpenCode.Assert(!spRows.IsEmpty());

                    if (spRows.IsEmpty())
                    {
                        // Just bail if no folder returned
                        ThrowException("Error in CPTFolder::get_PathAsQueryResult- no rows returned for Folder " +
                                       m_lObjectID
                                       +
                                       "- folder may not exist", PT_RESULTCODES.PT_E_FAIL);
                    }

                    // Decompose into a PTQueryResult with columns: ID, Path Level, Name
                    IOKDBRow spRow = spRows.GetRow(0);
                    // Column 0 holds how many folders the path contains, and columns 1 to n hold
                    // their IDs in order. For example, a count of 3 reads IDs from columns 1, 2
                    // and 3. Each name is read from a column a fixed distance after its ID column.
                    int lParentCount = spRow.GetInt(0);

                    object[][] pieces;
                    pieces = new object[3][];
                    for (int i = 0; i < 3; ++i)
                    {
                        pieces[i] = new object[lParentCount];
                    }

                    String tstrLanguage = m_InternalSession.GetIntlLanguage();

                    for (int i = 0; i < lParentCount; i++)
                    {
                        int lID = spRow.GetInt(i + 1);

                        // Substring is 1-based.
                        String strName;
                        strName = spRow.GetString(i + 28 + 1);
                        strName = XPStringUtility.Substring(strName, 1);

                        // The lookup uses the folder class ID, the folder's ID, string index 0 and
                        // the session language. A null result keeps the name read from the row.
                        String strLocName = PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(m_InternalSession,
                                                                                                    PT_CLASSIDS.PT_CATALOGFOLDER_ID,
                                                                                                    lID,
                                                                                                    0,
                                                                                                    tstrLanguage);
                        if (null != strLocName)
                        {
                            strName = strLocName;
                        }

                        int nItem;
                        nItem = i + 1;
                        // The position column is 1-based, so the first folder on the path is
                        // reported as 1, not 0.
                        pieces[0][i] = nItem;
                        pieces[1][i] = lID;
                        pieces[2][i] = strName;
                    } // for

                    int[] arColumnIDs
                    = {
                          PT_PROPIDS.PT_PROPID_FOLDER_PATH,
                          PT_PROPIDS.PT_PROPID_OBJECTID,
                          PT_PROPIDS.PT_PROPID_NAME
                      };

                    IPTQueryResult spQRPath = new PTQueryResult(arColumnIDs,
                                                                pieces);
                    return spQRPath;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetPathAsQueryResult");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetPathAsQueryResult

        public virtual string GetPresentationHint()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_strPresentationHint;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetPresentationHint");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetPresentationHint

        /// <summary>
        /// Convenience form for one kind. It wraps the ID in a one-element array and returns the
        /// array overload's result, whose only slot may be null.
        /// </summary>
        public virtual Object[] GetRelatedResources(int nRelatedResourceID)
        {
            try
            {
                int[] arRelatedResourceIDs = new int[1];
                arRelatedResourceIDs[0] = nRelatedResourceID;
                return GetRelatedResources(arRelatedResourceIDs);
            } // try
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetRelatedResources", "nRelatedResourceID", nRelatedResourceID);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetRelatedResources

        /// <summary>
        /// For each requested related-resource kind, returns either null or a query result listing
        /// the related objects that the current user's groups or user ID can see. Its columns are
        /// object ID, name, description and image UUID. A kind is queried only when m_lExistRR is
        /// nonzero and the ID is one of the five known kinds. An empty request returns null rather
        /// than an empty array.
        /// </summary>
        public virtual Object[] GetRelatedResources(int[] vsaRelatedResourceIDs
        )
        {
            try
            {
                int nNumRelatedResources; //Number of related resource to read
                nNumRelatedResources = vsaRelatedResourceIDs.Length;

                // An empty ID array yields null, so callers that index the result must check for
                // null first.
                if (0 == nNumRelatedResources)
                {
                    return null;
                }

                String tstrLanguage = m_InternalSession.GetIntlLanguage();
                Object[] varPropData = new Object[nNumRelatedResources];

                for (int i = 0; i < nNumRelatedResources; i++)
                {
                    int nPropID = vsaRelatedResourceIDs[i];
                    if (m_lExistRR == 0
                        ||
                        (PT_INTRINSICS.PT_RELATED_RESOURCE_COMMUNITIES != nPropID &&
                         PT_INTRINSICS.PT_RELATED_RESOURCE_FOLDERS != nPropID &&
                         PT_INTRINSICS.PT_RELATED_RESOURCE_GADGETS != nPropID &&
                         PT_INTRINSICS.PT_RELATED_RESOURCE_EXPERTS != nPropID &&
                         PT_INTRINSICS.PT_RELATED_RESOURCE_CONTENT_MANAGERS != nPropID))
                    {
                        varPropData[i] = null;
                    }
                    else
                    {
                        IPTQueryResult spQR;
                        //Create a cursor to read the related resource data
                        IOKDBCursor spCursor;

                        // make the group string, such as "(-1001, 1560, 1616)"
                        XPStringBuilder szGroupsString
                        = new XPStringBuilder();

                        // The visible rows are limited by a text list of the user's group IDs,
                        // built here with comma separators and later substituted into the SQL by
                        // ReplaceTokens rather than bound as parameters.
                        object[] varGroups
                        =
                            (object[])GetInternalSession().GetSessionInfo().GetCurrentUserGroupIDs();

                        for (int j = 0; j < varGroups.Length; j++)
                        {
                            if (0 == j)
                            {
                                szGroupsString.Append(varGroups[j]);
                            }
                            else
                            {
                                szGroupsString.Append(", ").Append(varGroups[j]);
                            }
                        }
                        // The user's own ID is appended negated, so user and groups are matched
                        // from one list. For example, groups 5 and 9 for user 200 give "5, 9,
                        // -200".
                        szGroupsString.Append(", ").Append(
                            -GetInternalSession().GetSessionInfo().
                            GetCurrentUserID());

                        // Experts and content managers both come from the related-users query.
                        // Communities, folders and gadgets share the related-resources query with
                        // their table pair filled in.
                        if (PT_INTRINSICS.PT_RELATED_RESOURCE_EXPERTS == nPropID ||
                            PT_INTRINSICS.PT_RELATED_RESOURCE_CONTENT_MANAGERS == nPropID)
                        {
                            String strSqlSelectRelatedUsers
                            =
                                DirPkgSQL.GetQuery("SELECT_RELATED_USERS");

                            String strQuerySelectRelatedUsers
                            =
                                Global.ReplaceTokens(strSqlSelectRelatedUsers,
                                                     szGroupsString.ToString());

                            spCursor
                            =
                                GetInternalSession().CreateCursor(
                                    strQuerySelectRelatedUsers);
                        }
                        else
                        {
                            // Determine table names (base on the nPropID)
                            String tstrResourceTable;
                            String tstrSecurityTable;
                            // Chooses the resource table and its security table for the three
                            // non-user kinds. The default branch stores null and moves on to the
                            // next requested kind.
                            switch (nPropID)
                            {
                                case PT_INTRINSICS.PT_RELATED_RESOURCE_COMMUNITIES:
                                    tstrResourceTable = "PTCOMMUNITIES";
                                    tstrSecurityTable = "PTCOMMSECURITY";
                                    break;
                                case PT_INTRINSICS.PT_RELATED_RESOURCE_FOLDERS:
                                    tstrResourceTable = "PTFOLDERS";
                                    tstrSecurityTable = "PTFOLDERSECURITY";
                                    break;
                                case PT_INTRINSICS.PT_RELATED_RESOURCE_GADGETS:
                                    tstrResourceTable = "PTGADGETS";
                                    tstrSecurityTable = "PTGADGETSECURITY";
                                    break;
                                default:
                                    varPropData[i] = null;
                                    continue;
                            }

                            String strSqlSelectRelatedResources
                            =
                                DirPkgSQL.GetQuery("SELECT_RELATED_RESOURCES");

                            String strQuerySelectRelatedResources
                            =
                                Global.ReplaceTokens(
                                    strSqlSelectRelatedResources,
                                    tstrResourceTable,
                                    tstrSecurityTable,
                                    szGroupsString.ToString());


                            spCursor
                            =
                                GetInternalSession().CreateCursor(
                                    strQuerySelectRelatedResources);
                        }

                        // Both query forms bind the kind as parameter 0 and this folder as
                        // parameter 1. The group list was placed in the SQL text earlier.
                        spCursor.SetInt(0, nPropID);
                        spCursor.SetInt(1, m_lObjectID);

                        IOKDBResultSet spRows = spCursor.Open(-1);

                        //Create a PTQueryResult and populate it with
                        //data returned by the select query
                        int nRowsFound = spRows.GetNumRows();
                        // The rows are pivoted so that data[c][r] is column c of row r. The loop
                        // below reads column 3 as an integer icon ID and column 0 as the item ID.
                        object[][] data = Global.InvertToPortalResultSet(spRows);

                        if (!spRows.IsEmpty())
                        {
                            // Picks the class ID passed to the localized-string lookup for each
                            // kind. A name is replaced only when the row's column 3 value is
                            // nonzero and a localized string exists for that item.
                            int nWidthErr = 0;
                            switch (nPropID)
                            {
                                case PT_INTRINSICS.PT_RELATED_RESOURCE_COMMUNITIES:
                                    nWidthErr = 512;
                                    break;
                                case PT_INTRINSICS.PT_RELATED_RESOURCE_FOLDERS:
                                    nWidthErr = PT_CLASSIDS.PT_CATALOGFOLDER_ID;
                                    break;
                                case PT_INTRINSICS.PT_RELATED_RESOURCE_GADGETS:
                                    nWidthErr = 43;
                                    break;
                                case PT_INTRINSICS.PT_RELATED_RESOURCE_EXPERTS:
                                case PT_INTRINSICS.PT_RELATED_RESOURCE_CONTENT_MANAGERS:
                                    nWidthErr = PT_CLASSIDS.PT_USER_ID;
                                    break;
                            }

                            for (int j = 0; j < nRowsFound; j++)
                            {
                                int lIconID = XPConvert.ToInteger(data[3][j]);
                                if (0 != lIconID)
                                {
                                    int lItemID
                                    = XPConvert.ToInteger(data[0][j]);

                                    String strLocalString =
                                        PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(m_InternalSession,
                                                                                                nWidthErr,
                                                                                                lItemID,
                                                                                                0,
                                                                                                tstrLanguage);
                                    if (null != strLocalString)
                                    {
                                        data[1][j] = strLocalString;
                                    }
                                }
                            }
                        }

                        //create the QR and define the columns
                        int[] cols
                        =
                        {
                            PT_PROPIDS.PT_PROPID_OBJECTID,
                            PT_PROPIDS.PT_PROPID_NAME,
                            PT_PROPIDS.PT_PROPID_DESCRIPTION,
                            PT_PROPIDS.PT_PROPID_IMAGEUUID
                        };
                        // The four column IDs must stay in the same order as the columns returned
                        // by both SQL templates, since PTQueryResult matches them by position.
                        spQR
                        = new PTQueryResult(cols, data);

                        varPropData[i] = spQR;
                    } // else
                } // foreach RelatedResourceID
                return varPropData;
            } // try
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetRelatedResources", "vsaRelatedResourceIDs", vsaRelatedResourceIDs);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetRelatedResources

        /// <summary>
        /// Reads one folder setting. The default subfolder ID and the index-on-store value are
        /// returned as stored. Each flag setting returns 1 if its bit is set in the classification
        /// flags and 0 otherwise. An unknown ID is reported as INVALIDARG.
        /// </summary>
        public virtual int GetSettings(int lSettingID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    switch (lSettingID)
                    {
                        case PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_DEFAULT_SUBFOLDERID:
                            return m_lDefaultSubfolderID;

                        case PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS:
                            return (0 == (m_lClassificationFlags
                                          &
                                          PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS))
                                       ? 0
                                       : 1;

                        case PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS:
                            return (0 == (m_lClassificationFlags
                                          &
                                          PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS))
                                       ? 0
                                       : 1;

                        case PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PUT_CARDS_HERE:
                            return (0 == (m_lClassificationFlags
                                          &
                                          PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PUT_CARDS_HERE))
                                       ? 0
                                       : 1;

                        case PTFolderSettings.SUBFOLDER_SECURITY_INHERITANCE:
                            return (0 == (m_lClassificationFlags
                                          &
                                          PTFolderSettings.
                                          SUBFOLDER_SECURITY_INHERITANCE))
                                       ? 0
                                       : 1;

                        case PTFolderSettings.ENFORCE_EXACT_SEC_ON_CARD_CR:
                            return
                                (0
                                 ==
                                 (m_lClassificationFlags
                                  &
                                  PTFolderSettings.
                                  ENFORCE_EXACT_SEC_ON_CARD_CR))
                                    ? 0
                                    : 1;

                        case PTFolderSettings.ENFORCE_EXACT_SEC_ON_FOLDER_CR:
                            return
                                (0
                                 ==
                                 (m_lClassificationFlags
                                  &
                                  PTFolderSettings.
                                  ENFORCE_EXACT_SEC_ON_FOLDER_CR))
                                    ? 0
                                    : 1;

                        case PT_FOLDER_SETTINGS.PT_FOLDER_INDEXONSTORE:
                            return m_nIndexOnStore;

                        // The trimmed path length StoreFolder asks for: a folder holds its whole
                        // path (ReadFolderRow), never one trimmed to the ancestors a user may see.
                        case 65536:
                            return 0;

                        default:
                            throw
                                ThrowException(
                                    "PTFolder:GetSettings: setting " +
                                    lSettingID + " is unknown", PT_RESULTCODES.PT_E_INVALIDARG);
                    } // switch
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetSettings", "lSettingID", lSettingID);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetSettings

        /// <summary>
        /// Returns 1 or 0 for auto unique naming, or for whether the loaded ACL is dirty. The ACL
        /// case gives 0 when no ACL has been loaded. INDEXONSTORE and any other ID are rejected
        /// here, although GetSettings accepts INDEXONSTORE.
        /// </summary>
        public virtual int GetServerContextSettings(int lSettingID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    switch (lSettingID)
                    {
                        case PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_AUTOUNIQUENAMING:
                            return (true == m_bUniqueNaming) ? 1 : 0;

                        case PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_DIRTYACL:
                            // objectRights doesn't necessarily exist
                            return (null != (object)m_spACL)
                                       ? ((IPTPersist)m_spACL).GetDirty()
                                             ? 1
                                             : 0
                                       : 0;
                        case PT_FOLDER_SETTINGS.PT_FOLDER_INDEXONSTORE: // not supported for member
                        default:
                            throw ThrowException("Unsupported server context setting.", PT_RESULTCODES.PT_E_INVALIDARG);
                    } // switch
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetServerContextSettings", "lSettingID", lSettingID);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetServerContextSettings

        /// <summary>
        /// See the interface header files for comments.
        /// </summary>
        public virtual int GetSubmitAccessLevel()
        {
            try
            {
                // Maps access to submission rights. NONE, SELECT and READ cannot submit, EDIT
                // submits unapproved cards and ADMIN submits approved ones. Any other level raises
                // a PTException.
                switch (m_lAccessLevel)
                {
                    case PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_NONE:
                    case PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT:
                    case PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ:
                        return PT_FOLDER_SUBMITACCESSLEVELS.PT_SUBMITACCESSLEVEL_NONE;
                    case PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT:
                        return PT_FOLDER_SUBMITACCESSLEVELS.PT_SUBMITACCESSLEVEL_UNAPPROVED;
                    case PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN:
                        return PT_FOLDER_SUBMITACCESSLEVELS.PT_SUBMITACCESSLEVEL_APPROVED;
                    default:
                        throw new
                            com.dalrilia.server.marshalers.PTException(
                                "Unkown access level",
                                (PT_RESULTCODES.PT_E_FAIL));
                } // switch
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetSubmitAccessLevel");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetSubmitAccessLevel

        /// <summary>
        /// Returns cards in a stored folder through InternalQueryCards. Including unapproved cards
        /// needs edit access. The mask, order-by, paging and filter arguments pass through
        /// unchanged.
        /// </summary>
        public virtual IPTQueryResult QueryCards(int lPropIDMask,
                                                 bool bIncludeUnapproved,
                                                 object vOrderBy,
                                                 int lSkipRows,
                                                 int lMaxRows,
                                                 object[][] vQueryFilter)
        {
            try
            {
                if (IsNewFolder())
                {
                    throw
                        ThrowException(
                            "Folders can have cards in them only after the folder is stored.",
                            PT_RESULTCODES.PT_E_ACCESSDENIED);
                }
                if (bIncludeUnapproved)
                {
                    CheckForEditAccess();
                }

                lock (GetSynchronizeLock())
                {
                    IPTQueryResult spQR = InternalQueryCards(lPropIDMask,
                                                             bIncludeUnapproved,
                                                             vQueryFilter,
                                                             lSkipRows,
                                                             lMaxRows,
                                                             vOrderBy);
                    return spQR;
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(
                    e,
                    "PTFolder.QueryCards",
                    "lPropIDMask", lPropIDMask,
                    "bIncludeUnapproved", bIncludeUnapproved,
                    "vOrderBy", vOrderBy,
                    "lSkipRows", lSkipRows,
                    "lMaxRows", lMaxRows,
                    "vQueryFilter", vQueryFilter);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // QueryCards

        /// <summary>
        /// Boxes an integer order-by and calls the object overload, so both forms share the same
        /// checks and query code.
        /// </summary>
        public virtual IPTQueryResult QueryCards(int lPropIDMask,
                                                 bool bIncludeUnapproved,
                                                 int vOrderBy,
                                                 int lSkipRows,
                                                 int lMaxRows,
                                                 object[][] vQueryFilter)
        {
            try
            {
                Object vTempOrderBy = vOrderBy;

                return QueryCards(lPropIDMask, bIncludeUnapproved, vTempOrderBy,
                                  lSkipRows, lMaxRows, vQueryFilter);
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(
                    e,
                    "PTFolder.QueryCards",
                    "lPropIDMask", lPropIDMask,
                    "bIncludeUnapproved", bIncludeUnapproved,
                    "vOrderBy", vOrderBy,
                    "lSkipRows", lSkipRows,
                    "lMaxRows", lMaxRows,
                    "vQueryFilter", vQueryFilter);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // QueryCards

        /// <summary>
        /// Counts the cards in a stored folder. One of two count queries is chosen by whether
        /// unapproved cards are included, and the unapproved form needs edit access. The query is
        /// bound to this folder and the current user, and must return exactly one row with the
        /// count in column N.
        /// </summary>
        public virtual int QueryCardsCount(bool nIncludeUnapproved
        )
        {
            try
            {
                if (IsNewFolder())
                {
                    throw
                        ThrowException(
                            "Folders can have cards in them only after the folder is stored.",
                            PT_RESULTCODES.PT_E_ACCESSDENIED);
                }
                if (nIncludeUnapproved)
                {
                    CheckForEditAccess();
                }

                lock (GetSynchronizeLock())
                {
                    String strQuery;
                    IOKDBCursor spCursor;
                    if (nIncludeUnapproved)
                    {
                        strQuery
                        =
                            DirPkgSQL.GetQuery(
                                "QUERY_CARDS_COUNT_INCLUDE_UNAPPROVED");
                        spCursor = GetInternalSession().CreateCursor(strQuery);
                    }
                    else
                    {
                        strQuery
                        =
                            DirPkgSQL.GetQuery(
                                "QUERY_CARDS_COUNT_ONLY_APPROVED");
                        spCursor = GetInternalSession().CreateCursor(strQuery);
                    }

                    spCursor.SetInt(0, m_lObjectID);
                    spCursor.SetInt(1,
                                    GetInternalSession().GetSessionInfo().
                                    GetCurrentUserID());

                    IOKDBResultSet spRows = spCursor.Open(-1);

                    OpenCode.Assert(null != (object)spRows);
                    OpenCode.Assert(1 == spRows.GetNumRows());
                    IOKDBRow spRow = spRows.GetRow(0);

                    int lCount = spRow.GetInt("N");
                    return lCount;
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.QueryCardsCount", "nIncludeUnapproved", nIncludeUnapproved);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // QueryCardsCount

        /// <summary>
        /// Lists this folder's filter IDs in a one-column result. It needs a stored folder and edit
        /// access. Export always calls it and Import calls it for locked folders, so both of those
        /// need edit access as well.
        /// </summary>
        public virtual IPTQueryResult QueryClassificationFilters()
        {
            try
            {
                if (IsNewFolder())
                {
                    ThrowException("PTFolder:QueryClassificationFilters: This query can be performed only after the folder is stored.", PT_RESULTCODES.PT_E_FAIL);
                }

                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    // Execute the query to retrieve all the classificationfilters
                    //PropIDs and types for this folder
                    String strSql
                    = DirPkgSQL.GetQuery("SELECT_CLASSIFICATION_FILTERS");

                    IOKDBCursor spCursor = GetInternalSession().CreateCursor(strSql);
                    spCursor.SetInt(0, m_lObjectID);
                    IOKDBResultSet spRows = spCursor.Open(-1);
                    OpenCode.Assert(null != (object)spRows);

                    // Create a PTQueryResult and populate it with
                    // data returned by the select query
                    int[] faArColumns =
                    {
                        PT_PROPIDS.PT_PROPID_FOLDER_CLASSIFICATIONFILTERID
                    };

                    IPTQueryResult spQRFilters
                    = new PTQueryResult(faArColumns,
                                        Global.InvertToPortalResultSet(spRows));

                    return spQRFilters;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.QueryClassificationFilters");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // QueryClassificationFilters

        /// <summary>
        /// Returns subfolders of a stored folder through InternalQuerySubfolders, which accepts
        /// only depths 0 and 1 and reports any other depth as INVALIDARG.
        /// </summary>
        public virtual IPTQueryResult QuerySubfolders(int lPropIDMask,
                                                      int lDepth,
                                                      object vOrderBy,
                                                      int lSkipRows,
                                                      int lMaxRows,
                                                      object[][] vQueryFilter)
        {
            try
            {
                if (IsNewFolder())
                {
                    throw
                        ThrowException(
                            "Subfolders can only exist after the folder is stored.",
                            PT_RESULTCODES.PT_E_ACCESSDENIED);
                }

                lock (GetSynchronizeLock())
                {
                    IPTQueryResult spQR = InternalQuerySubfolders(lPropIDMask,
                                                                  lDepth,
                                                                  vQueryFilter,
                                                                  lSkipRows,
                                                                  lMaxRows,
                                                                  vOrderBy);
                    return spQR;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(
                    e,
                    "PTFolder.QuerySubfolders",
                    "lPropIDMask", lPropIDMask,
                    "lDepth", lDepth,
                    "vOrderBy", vOrderBy,
                    "lSkipRows", lSkipRows,
                    "lMaxRows", lMaxRows,
                    "vQueryFilter", vQueryFilter);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // QuerySubfolders

        /// <summary>
        /// Boxes an integer order-by and calls the object overload, so both forms share the same
        /// new-folder check and query code.
        /// </summary>
        public virtual IPTQueryResult QuerySubfolders(int lPropIDMask,
                                                      int lDepth,
                                                      int vOrderBy,
                                                      int lSkipRows,
                                                      int lMaxRows,
                                                      object[][] vQueryFilter)
        {
            try
            {
                Object vTempOrderBy = vOrderBy;

                return QuerySubfolders(lPropIDMask, lDepth, vTempOrderBy,
                                       lSkipRows, lMaxRows, vQueryFilter);
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(
                    e,
                    "PTFolder.QuerySubfolders",
                    "lPropIDMask", lPropIDMask,
                    "lDepth", lDepth,
                    "vOrderBy", vOrderBy,
                    "lSkipRows", lSkipRows,
                    "lMaxRows", lMaxRows,
                    "vQueryFilter", vQueryFilter);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // QuerySubfolders

        /// <summary>
        /// Counts subfolders with QUERY_SUBFOLDERS_COUNT bound to this folder and the current user.
        /// It expects one row with the count in column N. Unlike QuerySubfolders, it takes no depth
        /// argument.
        /// </summary>
        public virtual int QuerySubfoldersCount()
        {
            try
            {
                if (IsNewFolder())
                {
                    throw
                        ThrowException(
                            "Subfolders can only exist after the folder is stored.",
                            PT_RESULTCODES.PT_E_ACCESSDENIED);
                }

                lock (GetSynchronizeLock())
                {
                    String strQuery
                    = DirPkgSQL.GetQuery("QUERY_SUBFOLDERS_COUNT");
                    IOKDBCursor spCursor = GetInternalSession().CreateCursor(strQuery);
                    spCursor.SetInt(0, m_lObjectID);
                    spCursor.SetInt(1,
                                    GetInternalSession().GetSessionInfo().
                                    GetCurrentUserID());

                    IOKDBResultSet spRows = spCursor.Open(-1);

                    OpenCode.Assert(null != (object)spRows);
                    OpenCode.Assert(1 == spRows.GetNumRows());
                    IOKDBRow spRow = spRows.GetRow(0);

                    int lCount = spRow.GetInt("N");
                    return lCount;
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.QuerySubfoldersCount");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // QuerySubfoldersCount

        /// <summary>
        /// Counterpart of AddClassificationFilter. It applies the same lock, new-folder and filter
        /// checks, then deletes the link row. The assert requires only that at least one row was
        /// deleted.
        /// </summary>
        public virtual void RemoveClassificationFilter(int lObjectID)
        {
            try
            {
                CheckLocked();

                OpenCode.Assert(!IsNewFolder());

                lock (GetSynchronizeLock())
                {
                    VerifyValidFilter(lObjectID);

                    String strSql
                    = DirPkgSQL.GetQuery("DELETE_CLASSIFICATION_FILTER");
                    IOKDBCommand spCmd = GetInternalSession().CreateCommand(strSql);
                    spCmd.SetInt(0, m_lObjectID);
                    spCmd.SetInt(1, lObjectID);
                    int nTally = spCmd.Execute();
                    OpenCode.Assert(0 != nTally);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.RemoveClassificationFilter",
                                                                  "lObjectID", lObjectID);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // RemoveClassificationFilter

        /// <summary>
        /// For admins only, this writes the action type into the folder's job status inside a
        /// transaction and rolls back and rethrows on failure. A caller below ADMIN gets 0 with
        /// nothing written, the same value a successful call returns.
        /// </summary>
        public virtual int ScheduleRecursiveAction(int nActionType)
        {
            try
            {
                if (PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN == m_lAccessLevel)
                {
                    IOKDBTransaction tspTrans = null;
                    try
                    {
                        tspTrans = GetInternalSession().BeginTrans();

                        String strQuery
                        =
                            DirPkgSQL.GetQuery(
                                "UPDATE_FOLDER_JOB_STATUS");
                        IOKDBCommand spCmd = GetInternalSession().CreateCommand(strQuery);
                        spCmd.SetInt(0, nActionType);
                        spCmd.SetInt(1, m_lObjectID);

                        spCmd.Execute();
                        spCmd.Execute(tspTrans);
                    }
                    catch (Exception e)
                    {
                        m_InternalSession.RollbackTrans(tspTrans);
                        throw XPException.GetInstance(e);
                    } // catch

                    // The commit sits after the inner try, so a failed commit reaches the outer
                    // handler and is not rolled back by the inner one.
                    GetInternalSession().CommitTrans(tspTrans);
                } // if
                return 0;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.ScheduleRecursiveAction", "nActionType", nActionType);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // ScheduleRecursiveAction

        /// <summary>
        /// Needs edit access. AND sets PASS_NO_CARDS and clears PASS_ALL_CARDS, and OR does the
        /// reverse, so after a valid call exactly one of the two bits is set and
        /// GetClassificationFiltersOperator returns the same operator.
        /// </summary>
        public virtual void SetClassificationFiltersOperator(int lOperator)
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    switch (lOperator)
                    {
                        case PT_BOOLOPS.PT_BOOLOP_AND:
                            m_lClassificationFlags
                            &=
                            ~PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS;
                            m_lClassificationFlags
                            |=
                            PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS;
                            break;

                        case PT_BOOLOPS.PT_BOOLOP_OR:
                            m_lClassificationFlags
                            &=
                            ~PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS;
                            m_lClassificationFlags
                            |=
                            PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS;
                            break;

                        default:
                            ThrowException("PTFolder:SetClassificationFiltersOperator: Invalid Operator: the filters in a Folder must be joined by either an AND or an OR.", PT_RESULTCODES.PT_E_INVALIDARG);
                            break;
                    } // switch

                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SetClassificationFiltersOperator",
                                                                  "lOperator", lOperator);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetClassificationFiltersOperator

        /// <summary>
        /// Accepts a prop ID only when it appears in the folder schema or, failing that, in the
        /// card schema. The same default orders both InternalQuerySubfolders and
        /// InternalQueryCards.
        /// </summary>
        public virtual void SetDefaultOrderBy(int vValue)
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    int lNewVal = vValue;

                    PTCatalog.CatalogObjPropInfo[] rgFolders
                    = PTCatalog.GetFolderSchema();
                    bool bFound = false;
                    int i;
                    // The loop condition and the break both stop on a match, and the card schema
                    // is searched only if the folder schema had none.
                    for (i = 0; !bFound && i < rgFolders.Length; i++)
                    {
                        if (rgFolders[i].nPropID == lNewVal)
                        {
                            bFound = true;
                            break;
                        } // if
                    }

                    rgFolders = PTCatalog.GetCardSchema();
                    for (i = 0; !bFound && i < rgFolders.Length; i++)
                    {
                        if (rgFolders[i].nPropID == lNewVal)
                        {
                            bFound = true;
                            break;
                        } // if
                    }

                    if (!bFound)
                    {
                        ThrowException(
                            "PTFolder:SetDefaultOrderBy: Error: " + lNewVal +
                            " is not a valid value for the DefaultOrderBy property of folders", PT_RESULTCODES.PT_E_INVALIDARG);
                    }

                    m_lDefaultOrderBy = lNewVal;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetDefaultOrderBy", "vValue", vValue);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetDefaultOrderBy

        /// <summary>
        /// Needs edit access. It accepts only an object ID listed by the catalog's
        /// GetOrderByProperties and stops scanning at the first match. A value not in the list is
        /// reported as INVALIDARG and leaves the field unchanged.
        /// </summary>
        public virtual void SetDefaultSearchOrderBy(int vValue)
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    int defaultSearchOrderBy = vValue;

                    // ensure that the default search order by is a valid search ordering
                    bool found = false;
                    IPTQueryResult orderByProperties;
                    orderByProperties
                    =
                    GetInternalSession().GetSession().GetCatalog().
                    GetOrderByProperties();
                    int rows = orderByProperties.RowCount();

                    for (int i = 0; i < rows && !found; i++)
                    {
                        int id = orderByProperties.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID);
                        if (id == defaultSearchOrderBy)
                        {
                            found = true;
                        }
                    } // for

                    // if we haven't found it then throw an exception
                    if (!found)
                    {
                        ThrowException("Error: " + defaultSearchOrderBy +
                                       " is not a valid value for the DefaultOrderBy property of folders", PT_RESULTCODES.PT_E_INVALIDARG);
                    }

                    m_lDefaultSearchOrderBy = defaultSearchOrderBy;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetDefaultSearchOrderBy", "vValue", vValue);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetDefaultSearchOrderBy

        /// <summary>
        /// Needs edit access. It rejects strings longer than 255 characters, so 255 passes and 256
        /// fails. A null argument fails on Length and is wrapped by the handler like any other
        /// error.
        /// </summary>
        public virtual void SetPresentationHint(string strPresentationHint)
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    int nLen = strPresentationHint.Length;
                    if (255 < nLen)
                    {
                        ThrowException("PTFolder:SetPresentationHint: " +
                                       IDS_ERR_STRINGLENGTH + 255, PT_RESULTCODES.PT_E_INVALIDARG);
                    }

                    m_strPresentationHint = strPresentationHint;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(
                    e,
                    "PTFolder.SetPresentationHint",
                    "strPresentationHint",
                    strPresentationHint);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetPresentationHint

        /// <summary>
        /// Writes one folder setting. Each flag setting sets its bit for value 1 and clears it for
        /// anything else. PASS_NO_CARDS and PASS_ALL_CARDS refuse to be switched on while the other
        /// one is on. Early-ID mode returns without marking dirty, and every other known setting
        /// falls through to SetDirty(true).
        /// </summary>
        public virtual void SetSettings(int lSettingID,
                                        Object vValue)
        {
            try
            {
                CheckForEditAccess();

                /* NOTE: The setting IDs double as the bits stored in the classification flags. */
                lock (GetSynchronizeLock())
                {
                    switch (lSettingID)
                    {
                        case PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_DEFAULT_SUBFOLDERID:
                            m_lDefaultSubfolderID = XPConvert.ToInteger(vValue
                            );
                            break;

                        case PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS:
                        {
                            int lValue = XPConvert.ToInteger(vValue);
                            // Switching this on while PASS_ALL_CARDS is set is refused. For
                            // example, flags holding PASS_ALL_CARDS with value 1 are reported as
                            // ACCESSDENIED, while value 0 simply clears the bit.
                            if (1 == lValue &&
                                (0 !=
                                 (m_lClassificationFlags
                                  &
                                  PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS)))
                            {
                                ThrowException("PTFolder:SetSettings: Folder in pass no cards mode. Please clear the no-pass mode setting first.", PT_RESULTCODES.PT_E_ACCESSDENIED);
                            }

                            if (1 == lValue)
                            {
                                m_lClassificationFlags
                                    |=
                                    PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS;
                            }
                            else
                            {
                                m_lClassificationFlags
                                    &=
                                    ~
                                    PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS;
                            }
                        }
                            break;

                        case PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS:
                        {
                            int lValue
                            = XPConvert.ToInteger(vValue);
                            // Mirror of the check above. PASS_ALL_CARDS cannot be switched on
                            // while PASS_NO_CARDS is set, so the two modes must be changed in two
                            // steps.
                            if (1 == lValue &&
                                (0 !=
                                 (m_lClassificationFlags
                                  &
                                  PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS)))
                            {
                                ThrowException("PTFolder:SetSettings: Folder in pass all cards mode. Please clear the all-pass mode setting first.", PT_RESULTCODES.PT_E_ACCESSDENIED);
                            }

                            if (1 == lValue)
                            {
                                m_lClassificationFlags
                                    |=
                                    PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS;
                            }
                            else
                            {
                                m_lClassificationFlags
                                    &=
                                    ~
                                    PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS;
                            }
                        }
                            break;

                        case PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PUT_CARDS_HERE:
                        {
                            int lValue
                            = XPConvert.ToInteger(vValue);
                            if (1 == lValue)
                            {
                                m_lClassificationFlags
                                    |=
                                    PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PUT_CARDS_HERE;
                            }
                            else
                            {
                                m_lClassificationFlags
                                    &=
                                    ~
                                    PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PUT_CARDS_HERE;
                            }
                        }
                            break;

                        case PTFolderSettings.SUBFOLDER_SECURITY_INHERITANCE:
                        {
                            int lValue
                            = XPConvert.ToInteger(vValue);
                            if (1 == lValue)
                            {
                                m_lClassificationFlags
                                    |=
                                    PTFolderSettings.
                                        SUBFOLDER_SECURITY_INHERITANCE;
                            }
                            else
                            {
                                m_lClassificationFlags
                                    &=
                                    ~
                                    PTFolderSettings.
                                        SUBFOLDER_SECURITY_INHERITANCE;
                            }
                        }
                            break;

                        case PTFolderSettings.ENFORCE_EXACT_SEC_ON_CARD_CR:
                        {
                            int lValue
                            = XPConvert.ToInteger(vValue);
                            if (1 == lValue)
                            {
                                m_lClassificationFlags
                                    |=
                                    PTFolderSettings.
                                        ENFORCE_EXACT_SEC_ON_CARD_CR;
                            }
                            else
                            {
                                m_lClassificationFlags
                                    &=
                                    ~
                                    PTFolderSettings.
                                        ENFORCE_EXACT_SEC_ON_CARD_CR;
                            }
                        }
                            break;

                        case PTFolderSettings.ENFORCE_EXACT_SEC_ON_FOLDER_CR:
                        {
                            int lValue
                            = XPConvert.ToInteger(vValue);
                            if (1 == lValue)
                            {
                                m_lClassificationFlags
                                    |=
                                    PTFolderSettings.
                                        ENFORCE_EXACT_SEC_ON_FOLDER_CR;
                            }
                            else
                            {
                                m_lClassificationFlags
                                    &=
                                    ~
                                    PTFolderSettings.
                                        ENFORCE_EXACT_SEC_ON_FOLDER_CR;
                            }
                        }
                            break;

                        case PT_FOLDER_SETTINGS.PT_FOLDER_INDEXONSTORE:
                        {
                            int lValue
                            = XPConvert.ToInteger(vValue);
                            // Any value other than XPB_TRUE is stored as XPB_FALSE, so GetSettings
                            // returns only those two values.
                            m_nIndexOnStore
                            =
                            (XPBOOL.XPB_TRUE == lValue)
                                ? XPBOOL.XPB_TRUE
                                : XPBOOL.XPB_FALSE;
                        }
                            break;

                        // Early-ID mode makes GetLockState report a folder that already has an ID
                        // as newly created. It also lets Store proceed without a held lock.
                        case PT_FOLDER_SETTINGS_DOT_PT_FOLDER_EARLY_ID_ASSIGNMENT:
                            m_EarlyIdAssignment = XPConvert.ToInteger(vValue) == 0 ? false : true;
                            return;            // Do not call SetDirty.

                        default:
                            ThrowException(
                                "PTFolder:SetSettings: setting " + lSettingID +
                                " is unknown", PT_RESULTCODES.PT_E_INVALIDARG);
                            break;
                    } // switch

                    SetDirty(true);
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetSettings", "lSettingID", lSettingID, "vValue", vValue);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetSettings

        /// <summary>
        /// Approved cards only, every column (mask -1), no skipped rows and no row limit. No access
        /// check is made, since unapproved cards are left out.
        /// </summary>
        public virtual IPTQueryResult SimpleQueryCards(Object vOrderBy,
                                                       object[][]
                                                       vQueryFilter)
        {
            try
            {
                if (IsNewFolder())
                {
                    throw
                        ThrowException(
                            "Folders can have cards in them only after the folder is stored.",
                            PT_RESULTCODES.PT_E_ACCESSDENIED);
                }

                lock (GetSynchronizeLock())
                {
                    IPTQueryResult spQR = InternalQueryCards(-1,
                                                             false,
                                                             vQueryFilter,
                                                             0,
                                                             -1,
                                                             vOrderBy);
                    return spQR;
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SimpleQueryCards",
                                                                  "vOrderBy", vOrderBy,
                                                                  "vQueryFilter", vQueryFilter);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // simpleQueryCards

        /// <summary>
        /// Boxes an integer order-by and calls the object overload.
        /// </summary>
        public virtual IPTQueryResult SimpleQueryCards(int vOrderBy,
                                                       object[][] vQueryFilter)
        {
            try
            {
                Object vTempOrderBy = vOrderBy;

                return SimpleQueryCards(vTempOrderBy, vQueryFilter);
            } // try
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SimpleQueryCards",
                                                                  "vOrderBy", vOrderBy,
                                                                  "vQueryFilter", vQueryFilter);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SimpleQueryCards

        /// <summary>
        /// Depth 0, every column and no paging. Like QuerySubfolders, it refuses a new folder
        /// before taking the synchronize lock.
        /// </summary>
        public virtual IPTQueryResult SimpleQuerySubfolders(
            Object oOrderBy,
            object[][] arQueryFilter)
        {
            try
            {
                if (IsNewFolder())
                {
                    throw
                        ThrowException(
                            "Subfolders can only exist after the folder is stored.",
                            PT_RESULTCODES.PT_E_ACCESSDENIED);
                }

                lock (GetSynchronizeLock())
                {
                    IPTQueryResult spQR = InternalQuerySubfolders(-1,
                                                                  0,
                                                                  arQueryFilter,
                                                                  0,
                                                                  -1,
                                                                  oOrderBy);
                    return spQR;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SimpleQuerySubfolders",
                                                                  "oOrderBy", oOrderBy,
                                                                  "arQueryFilter", arQueryFilter);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SimpleQuerySubfolders

        /// <summary>
        /// Boxes an integer order-by and calls the object overload.
        /// </summary>
        public virtual IPTQueryResult SimpleQuerySubfolders(
            int oOrderBy,
            object[][] arQueryFilter)
        {
            try
            {
                Object vTempOrderBy = oOrderBy;

                return SimpleQuerySubfolders(vTempOrderBy, arQueryFilter);
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SimpleQuerySubfolders",
                                                                  "oOrderBy", oOrderBy,
                                                                  "arQueryFilter", arQueryFilter);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SimpleQuerySubfolders

        #endregion IPTFolder Members

        #region IPTObject Members

        /// <summary>
        /// Folders do not support an admin folder ID. Every call raises NOTIMPL, and the handler
        /// wraps that error like any other.
        /// </summary>
        public virtual int GetAdminFolderID()
        {
            try
            {
                throw ThrowException("PTFolder does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetAdminFolderID");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetAdminFolderID

        /// <summary>
        /// Always returns the catalog folder class ID. Import compares this value with the
        /// element's class ID before changing any state.
        /// </summary>
        public virtual int GetClassID()
        {
            try
            {
                return PT_CLASSIDS.PT_CATALOGFOLDER_ID;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetClassID");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetClassID

        public virtual XPDateTime GetCreated()
        {
            try
            {
                return m_dtCreated;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetCreated");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetCreated

        /// <summary>
        /// Folders carry no image UUID of their own, so both the getter and SetImageUUID raise
        /// NOTIMPL.
        /// </summary>
        public virtual string GetImageUUID()
        {
            try
            {
                throw ThrowException("PTFolder does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetImageUUID");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetImageUUID

        public virtual XPDateTime GetLastModified()
        {
            try
            {
                return m_dtLastModified;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetLastModified");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetLastModified

        /// <summary>
        /// Created once and cached. The name, description and access level are copied in at
        /// creation, and later changes to them are not passed to the cached object.
        /// </summary>
        public virtual IPTObjectProperties GetObjectProperties()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (null == m_spObjectProperties)
                    {
                        m_spObjectProperties
                            =
                            new PTObjectProperties
                            (
                                GetInternalSession(),
                                GetClassID(),
                                GetObjectID(),
                                GetAccessLevel(),
                                m_LocalizedObject.GetName(),
                                m_LocalizedObject.GetDescription());
                    }

                    return m_spObjectProperties;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetObjectProperties");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetObjectProperties

        public virtual void SetAdminFolderID(int Value)
        {
            try
            {
                throw ThrowException("PTFolder does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetAdminFolderID", "Value", Value);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetAdminFolderID

        public virtual void SetImageUUID(string Value)
        {
            try
            {
                throw ThrowException("PTFolder does not support this method.", PT_RESULTCODES.PT_E_NOTIMPL);
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetImageUUID", "Value", Value);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetImageUUID

        public virtual void SetLastModified(XPDateTime dtLastModified)
        {
            // The edit check runs before the try, so its failure reaches the caller without this
            // method's wrapping. Dates not later than Global.INVALID_DATE are reported as
            // INVALIDARG.
            CheckForEditAccess();
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (!(dtLastModified.GetTimeInMilliSeconds()
                          > Global.INVALID_DATE.GetTimeInMilliSeconds()))
                    {
                        ThrowException("Invalid date value: " + dtLastModified, PT_RESULTCODES.PT_E_INVALIDARG);
                    }

                    // SetDirty(true) stamps the current time, so the given date is set after it.
                    SetDirty(true);
                    m_dtLastModified = dtLastModified;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetLastModified", "dtLastModified", dtLastModified);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetLastModified

        #endregion IPTObject Members

        #region IPTLocalizable Members

        /// <summary>
        /// This and the other IPTLocalizable members below delegate to the PTLocalizable helper
        /// under the synchronize lock. The setters then mark the folder dirty.
        /// </summary>
        public virtual string GetDescription()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_LocalizedObject.GetDescription();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetDescription");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetDescription

        public virtual bool GetIsLocalized()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_LocalizedObject.GetIsLocalized();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetIsLocalized");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetIsLocalized

        public virtual string GetLocalizedDescription()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_LocalizedObject.GetLocalizedDescription();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetLocalizedDescription");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetLocalizedDescription

        public virtual Object[][] GetLocalizedDescriptions()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_LocalizedObject.GetLocalizedDescriptions();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetLocalizedDescriptions");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetLocalizedDescriptions

        public virtual string GetLocalizedName()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_LocalizedObject.GetLocalizedName();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetLocalizedName");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetLocalizedName

        public virtual Object[][] GetLocalizedNames()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_LocalizedObject.GetLocalizedNames();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetLocalizedNames");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetLocalizedNames

        public virtual string GetName()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_LocalizedObject.GetName();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetName");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetName

        public virtual string GetPrimaryLang()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_LocalizedObject.GetPrimaryLang();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetPrimaryLang");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetPrimaryLang

        /// <summary>
        /// Always true. Folders keep per-language names and descriptions through the helper.
        /// </summary>
        public virtual bool GetSupportsLocalization()
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetSupportsLocalization");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetSupportsLocalization

        public virtual void SetDescription(string bstrDescription)
        {
            // The edit check runs before the try. SetIsLocalized, SetLocalizedDescriptions,
            // SetLocalizedNames and SetPrimaryLang make no access check of their own.
            CheckForEditAccess();
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_LocalizedObject.SetDescription(bstrDescription);
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SetDescription",
                                                                  "bstrDescription", bstrDescription);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetDescription

        public virtual void SetIsLocalized(bool bIsLocalized)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_LocalizedObject.SetIsLocalized(bIsLocalized);
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SetIsLocalized",
                                                                  "bIsLocalized", bIsLocalized);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetIsLocalized

        public virtual void SetLocalizedDescriptions(Object[][]
                                                     arrLocalizedDescriptions)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_LocalizedObject.SetLocalizedDescriptions(
                        arrLocalizedDescriptions);
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SetLocalizedDescriptions",
                                                                  "arrLocalizedDescriptions", arrLocalizedDescriptions);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetLocalizedDescriptions

        public virtual void SetLocalizedNames(Object[][] arrLocalizedNames)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_LocalizedObject.SetLocalizedNames(arrLocalizedNames);
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SetLocalizedNames",
                                                                  "arrLocalizedNames", arrLocalizedNames);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetLocalizedNames

        /// <summary>
        /// Trims the name and validates it against the maximum folder name length and the
        /// characters newline, tab and backslash, backslash being the path delimiter. It returns
        /// early if the name is unchanged. Otherwise it stores the name, flags the rename, marks
        /// the folder dirty and rebuilds a cached path so its last segment is the new name.
        /// </summary>
        public virtual void SetName(string bstrName)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    CheckForEditAccess();

                    String strName = XPStringUtility.Trim(bstrName);
                    Global.VerifyValidName(strName,
                                           (int)PT_SERVERCONSTANTS.PT_MAX_FOLDERNAMELENGTH,
                                           "\n\t\\");
                    // The comparison is exact and case-sensitive, so a change of case alone counts
                    // as a rename and is passed to StoreFolder.
                    if (m_LocalizedObject.GetName().Equals(strName))
                    {
                        // Just bail if name didn't change!
                        return;
                    }

                    logger.Info("old name = {0}, new name = {1}, name is changed", (object)GetName(), (object)strName);

                    m_LocalizedObject.SetName(strName);

                    m_bNameChanged = true;
                    SetDirty(true);

                    // Update folder path if we already have one cached
                    // and it isn't root.
                    if (null != m_strPath && !m_strPath.Equals(""))
                    {
                        // Keeps every parsed segment except the last and appends a backslash and
                        // the new name. An empty path is skipped, so GetPath later computes it
                        // from the parent instead.
                        XPArrayList arFolderNames = new XPArrayList();
                        PTAdminCatalog.ParseFolderPath(m_strPath, arFolderNames
                        );
                        XPStringBuilder strBufferX = new XPStringBuilder();
                        for (int i = 0; i < arFolderNames.GetSize() - 1; i++)
                        {
                            strBufferX.Append((String)arFolderNames.GetElement(i));
                        }
                        strBufferX.Append("\\").Append(strName);
                        m_strPath = strBufferX.ToString();
                    }
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetName", "bstrName", bstrName);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetName

        public virtual void SetPrimaryLang(string bstrPrimaryLang)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_LocalizedObject.SetPrimaryLang(bstrPrimaryLang);
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e,
                                                                  "PTFolder.SetPrimaryLang",
                                                                  "bstrPrimaryLang", bstrPrimaryLang);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetPrimaryLang

        #endregion IPTLocalizable Members

        #region IPTServerContext Members

        /// <summary>
        /// Loads the ACL from the catalog on first use and caches it. From then on its dirty state
        /// feeds GetDirty and GetServerContextSettings.
        /// </summary>
        public virtual IPTAccessList GetACL()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (null == m_spACL)
                    {
                        m_spACL = m_pCatalog.GetACL(PT_CLASSIDS.PT_CATALOGFOLDER_ID,
                                                    m_lObjectID);
                    }

                    return m_spACL;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetACL");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetACL

        public virtual int GetAccessLevel()
        {
            try
            {
                // Returns the access level fixed at construction. No lock is taken because the
                // field is never reassigned.
                return m_lAccessLevel;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetAccessLevel");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetAccessLevel

        public virtual int GetLastModifiedBy()
        {
            try
            {
                return m_lLastModifiedByUserID;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetLastModifiedBy");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetLastModifiedBy

        /// <summary>
        /// LOCKED while m_spLock is held, NEWLYCREATED when the folder has no ID or early-ID mode
        /// is on, and UNLOCKED otherwise. A held lock takes priority, so a locked early-ID folder
        /// reports LOCKED.
        /// </summary>
        public virtual int GetLockState()
        {
            try
            {
                return (null != m_spLock)
                           ? (int)PT_LOCKSTATES.PT_LOCKED
                           : (0 == GetObjectID() || m_EarlyIdAssignment)
                                 ? (int)PT_LOCKSTATES.PT_NEWLYCREATED
                                 : (int)PT_LOCKSTATES.PT_UNLOCKED;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetLockState");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetLockState

        public virtual int GetObjectID()
        {
            try
            {
                return m_lObjectID;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetObjectID");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetObjectID

        public virtual int GetOwnerID()
        {
            try
            {
                return m_lOwnerID;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetOwnerID");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetOwnerID

        public virtual IPTSession GetSession()
        {
            try
            {
                return m_InternalSession.GetSession();
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetSession");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetSession

        /// <summary>
        /// Locking an object that is already locked raises an error. A newly created folder counts
        /// as locked by its creator and returns true without taking a database lock. Otherwise edit
        /// access is required and PTObjectLock attempts the lock. The method returns false if that
        /// call yields null.
        /// </summary>
        public virtual bool LockObject()
        {
            try
            {
                bool bLockSuccess = false;

                lock (GetSynchronizeLock())
                {
                    if ((int)PT_LOCKSTATES.PT_LOCKED == GetLockState())
                    {
                        // already locked!
                        ThrowException("Folder already locked.", -2147205113);
                    }

                    if ((int)PT_LOCKSTATES.PT_NEWLYCREATED == GetLockState())
                    {
                        // just created folder is automatically locked by
                        // creator
                        bLockSuccess = true;
                        return bLockSuccess;
                    }

                    CheckForEditAccess();

                    OpenCode.Assert(null == m_spLock);
                    m_spLock
                    =
                        PTObjectLock.LockObject(GetInternalSession(),
                                                PT_CLASSIDS.PT_CATALOGFOLDER_ID,
                                                GetObjectID());
                    if (null == m_spLock)
                    {
                        bLockSuccess = false;
                        return bLockSuccess;
                    }

                    bLockSuccess = true;
                }
                return bLockSuccess;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.LockObject");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // LockObject

        public virtual void SetLastModifiedBy(int lObjectID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_lLastModifiedByUserID = lObjectID;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetLastModifiedBy", "lObjectID", lObjectID);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetLastModifiedBy

        /// <summary>
        /// The ID can be assigned only once, while it is still 0, and a second call raises an
        /// error. Assigning it makes IsNewFolder false and moves GetLockState from NEWLYCREATED to
        /// UNLOCKED unless early-ID mode is on.
        /// </summary>
        public virtual void SetObjectID(int lObjectID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (0 == m_lObjectID)
                    {
                        m_lObjectID = lObjectID;
                    }
                    else // m_lObjectID != 0
                    {
                        ThrowException("Cannot set the object ID more than once.", PT_RESULTCODES.PT_E_FAIL);
                    }
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetObjectID", "lObjectID", lObjectID);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetObjectID

        /// <summary>
        /// Needs edit access. Import calls it, so an import needs edit access even when ACL import
        /// is off.
        /// </summary>
        public virtual void SetOwnerID(int lOwner)
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    m_lOwnerID = lOwner;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetOwnerID", "lOwner", lOwner);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetOwnerID

        /// <summary>
        /// Only AUTOUNIQUENAMING is writable. A value of 1 turns it on and any other value turns it
        /// off. Unknown setting IDs are reported as INVALIDARG.
        /// </summary>
        public virtual void SetServerContextSettings(int lSettingID, int vValue
        )
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    switch (lSettingID)
                    {
                        case PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_AUTOUNIQUENAMING:
                            m_bUniqueNaming
                                = (1 == vValue) ? true : false;
                            break;

                        default:
                            ThrowException(
                                "PTFolder:SetServerContextSettings: setting " +
                                lSettingID + " is unknown", PT_RESULTCODES.PT_E_INVALIDARG);
                            break;
                    } // switch
                    SetDirty(true);
                } // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetServerContextSettings", "lSettingID", lSettingID, "vValue", vValue);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetServerContextSettings

        /// <summary>
        /// The integer overload goes to SetServerContextSettings, not to the Object overload. A
        /// folder flag ID passed as an int therefore lands in the server-context switch.
        /// </summary>
        public virtual void SetSettings(int lSettingID, int nValue)
        {
            try
            {
                SetServerContextSettings(lSettingID, nValue);
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetSettings", "lSettingID", lSettingID, "nValue", nValue);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetSettings

        /// <summary>
        /// Releases the database lock and resets m_spLock to null, which returns GetLockState to
        /// UNLOCKED. The asserts require a held lock on a stored folder.
        /// </summary>
        public virtual void UnlockObject()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    OpenCode.Assert(null != m_spLock);
                    OpenCode.Assert(!IsNewFolder());
                    m_spLock.UnlockObject();
                    m_spLock = null;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.UnlockObject");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // UnlockObject

        #endregion IPTServerContext Members

        #region IPTStorable Members

        /// <summary>
        /// Requires a held lock unless the folder is new or in early-ID mode. It recounts the
        /// related resources of the five known kinds into m_lExistRR, marks the folder dirty, then
        /// passes it with the rename flag to PTCatalog.StoreFolder. If StoreFolder raises an
        /// XPException while the folder is locked, the lock is released before rethrowing.
        /// </summary>
        public virtual void Store()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // the folder must be locked at this time.
                    if (0 != m_lObjectID && !m_EarlyIdAssignment && null == m_spLock)
                    {
                        ThrowException("The folder is currently not locked. Please lock it before storing.", -2147205112);
                    }

                    // Precalculate our max possible exists RR number
                    String strAllClassList
                    =
                        "("
                        +
                        PT_INTRINSICS.PT_RELATED_RESOURCE_COMMUNITIES
                        +
                        ","
                        +
                        PT_INTRINSICS.PT_RELATED_RESOURCE_FOLDERS
                        +
                        ","
                        +
                        PT_INTRINSICS.PT_RELATED_RESOURCE_GADGETS
                        +
                        ","
                        +
                        PT_INTRINSICS.PT_RELATED_RESOURCE_EXPERTS
                        +
                        ","
                        +
                        PT_INTRINSICS.PT_RELATED_RESOURCE_CONTENT_MANAGERS
                        +
                        ")";

                    // The kind list is text substituted into SELECT_RR_COUNT, with this folder
                    // bound as parameter 0. A tally of 3 sets m_lExistRR to 1, and a tally of 0
                    // sets it to 0.
                    String strAllClassListSql
                    = DirPkgSQL.GetQuery("SELECT_RR_COUNT");
                    IOKDBCursor spAllClassListCursor
                    = m_InternalSession.CreateCursor(
                        Global.ReplaceTokens(strAllClassListSql, strAllClassList));
                    spAllClassListCursor.SetInt(0, m_lObjectID);

                    // Asks for at most one row and reads the count from its TALLY column.
                    IOKDBResultSet spRows = spAllClassListCursor.Open(1);

                    int lTally = spRows.GetRow(0).GetInt("TALLY");
                    m_lExistRR = (lTally > 0) ? 1 : 0;

                    // Marking dirty stamps the current user and time as the last modifier before
                    // the catalog writes the folder.
                    SetDirty(true);

                    try
                    {
                        m_pCatalog.StoreFolder(this, m_bNameChanged);
                    }
                    catch (XPException e)
                    {
                        // On failure the lock is released only if this instance holds one, so a
                        // failed first store of a new folder leaves no lock to clean up.
                        IPTServerContext spMe = GetServerContext();
                        if ((int)PT_LOCKSTATES.PT_LOCKED == spMe.GetLockState())
                        {
                            spMe.UnlockObject();
                        }
                        throw new XPException(e);
                    }
                }  // lock
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.Store");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // Store

        #endregion IPTStorable Members

        #region IPTMigratable Members

        /// <summary>
        /// Writes the folder into a new migration element. A BASE section holds UUID, class, name,
        /// description, creation date, localization flag, language, owner reference, parent folder
        /// and, optionally, ACL and object properties. A PTFOLDER section holds the folder fields
        /// and filter references. The config flags default to exporting both ACLs and properties.
        /// The folder must be locked by this instance, and the filter query also needs edit access.
        /// </summary>
        public virtual IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement spElementRoot
                        = MigrationHelpers.PTCreateEmptyMigrationElement(
                            GetInternalSession());

                    bool bCreateComplexElements = true;

                    // Are we going to export acls and / or properties?
                    bool bExportAcls
                        =
                        0
                        !=
                        PTBasePersist.PXINT_LOAD(spMigrationConfigBag,
                                                 PTMigrationConstants.PT_MIGRATEFLAG_EXPORT_ACLS,
                                                 1);

                    bool bExportObjectProperties
                        =
                        0
                        !=
                        PTBasePersist.PXINT_LOAD(spMigrationConfigBag,
                                                 PTMigrationConstants.PT_MIGRATEFLAG_EXPORT_EOD,
                                                 1);

                    // Get the server context if this is extracting.
                    IPTServerContext spContext = GetServerContext();

                    // A newly created folder is refused here, since only a held lock reports
                    // LOCKED.
                    if ((int)PT_LOCKSTATES.PT_LOCKED != spContext.GetLockState())
                    {
                        ThrowException(
                            "PTFolder.Export(): Please lock the object before exporting it.",
                            PT_RESULTCODES.PT_E_ACCESSDENIED);
                    }

                    // Folder Base
                    spElementRoot.BeginComplexElement(PTSerializeTagNames.BASE,
                                                      bCreateComplexElements);

                    MigrationHelpers.PXSTRING_SAVE(spElementRoot,
                                                   PTSerializeTagNames.UUID,
                                                   m_strObjectUUID);

                    int lClassID;
                    lClassID = GetClassID();
                    spElementRoot.SetClassID(lClassID);

                    MigrationHelpers.PXSTRING_SAVE(spElementRoot,
                                                   PTSerializeTagNames.NAME,
                                                   GetName());

                    MigrationHelpers.PXSTRING_SAVE(spElementRoot,
                                                   PTSerializeTagNames.
                                                       DESCRIPTION,
                                                   GetDescription());

                    MigrationHelpers.PXDATE_SAVE(spElementRoot,
                                                 PTSerializeTagNames.CREATED,
                                                 GetCreated());

                    MigrationHelpers.PXINT_SAVE(spElementRoot,
                                                PTSerializeTagNames.ISLOCALIZED,
                                                GetIsLocalized() ? 1 : 0);

                    MigrationHelpers.PXSTRING_SAVE(spElementRoot,
                                                   PTSerializeTagNames.LANG,
                                                   GetPrimaryLang());

                    int lOwnerObjectID;
                    lOwnerObjectID = spContext.GetOwnerID();
                    // The owner is written as a reference carrying a user class ID and dependency
                    // type rather than as a bare integer. Import reads back only its object ID.
                    MigrationReference spOwner = new MigrationReference();
                    spOwner.SetDependencyType(
                        (int)MigrationClassDependency.USER_VIA_SYSOBJOWNERID);
                    spOwner.SetClassID(PT_CLASSIDS.PT_USER_ID);
                    spOwner.SetObjectID(lOwnerObjectID);

                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(spElementRoot,
                                                            PTSerializeTagNames.
                                                                OWNERID,
                                                            spOwner);

                    // The parent folder ID is recorded on the element itself rather than as a
                    // tagged value inside a section.
                    spElementRoot.SetFolderID(m_lParentFolderID);

                    if (bExportAcls)
                    {
                        PTAccessList spAcls = (PTAccessList)spContext.GetACL();
                        spAcls.Export(spElementRoot);
                    } // if

                    if (bExportObjectProperties)
                    {
                        PTObjectProperties properties
                            = (PTObjectProperties)GetObjectProperties();
                        properties.Export(spElementRoot);
                    } // if

                    // Localized Information
                    if (GetIsLocalized())
                    {
                        Object[][] varLocalizedNames;
                        Object[][] varLocalizedDescriptions;
                        varLocalizedNames = GetLocalizedNames();
                        varLocalizedDescriptions = GetLocalizedDescriptions();

                        spElementRoot.BeginComplexElement(
                            PTSerializeTagNames.LOCALIZATION, bCreateComplexElements);

                        String[] rgNames;
                        {
                            // Both localized tables name their item columns LANG and LOCALSTRING.
                            // Import reads with the same pair, so the order here must match.
                            string[] bulk = { PTLocalizedStringMigration.LANG, PTLocalizedStringMigration.LOCALSTRING };

                            rgNames = bulk;
                        }

                        if (null != varLocalizedNames)
                        {
                            MigrationHelpers.PXARRAY2D_SAVE(spElementRoot,
                                                            PTSerializeTagNames.
                                                                NAMES,
                                                            PTSerializeTagNames.
                                                                ITEM, rgNames,
                                                            varLocalizedNames);
                        } // if

                        if (null != varLocalizedDescriptions)
                        {
                            MigrationHelpers.PXARRAY2D_SAVE(spElementRoot,
                                                            PTSerializeTagNames.
                                                                DESCRIPTIONS,
                                                            PTSerializeTagNames.
                                                                ITEM, rgNames,
                                                            varLocalizedDescriptions);
                        } // if

                        spElementRoot.EndComplexElement(PTSerializeTagNames.
                                                            LOCALIZATION);
                    } // if

                    spElementRoot.EndComplexElement(PTSerializeTagNames.BASE);

                    // Folder data
                    spElementRoot.BeginComplexElement(
                        PTSerializeTagNames.PTFOLDER, bCreateComplexElements);

                    MigrationHelpers.PXINT_SAVE(
                        spElementRoot,
                        PTSerializeTagNames.PTFOLDER_FOLDERLEVEL,
                        m_lFolderLevel);

                    MigrationHelpers.PXSTRING_SAVE(
                        spElementRoot,
                        PTSerializeTagNames.PTFOLDER_PRESENTATION_HINT,
                        m_strPresentationHint);

                    MigrationHelpers.PXINT_SAVE(
                        spElementRoot,
                        PTSerializeTagNames.PTFOLDER_CLASSIFICATION_SETTINGS,
                        m_lClassificationFlags);

                    // The default subfolder is exported as a folder reference even when its ID is
                    // 0. Import then reads it back as 0.
                    MigrationReference defaultSubfolderIDReference
                        = new MigrationReference();
                    defaultSubfolderIDReference.SetDependencyType(
                        (int)MigrationClassDependency.FOLDER_EXTRAS);
                    defaultSubfolderIDReference.SetClassID(
                        PT_CLASSIDS.PT_CATALOGFOLDER_ID);
                    defaultSubfolderIDReference.SetObjectID(
                        m_lDefaultSubfolderID);

                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(
                        spElementRoot,
                        PTSerializeTagNames.PTFOLDER_DEFAULT_SUB_FOLDERID,
                        defaultSubfolderIDReference);

                    MigrationHelpers.PXSTRING_SAVE(spElementRoot,
                                                   PTSerializeTagNames.
                                                       PTFOLDER_PATH, m_strPath
                        );

                    MigrationHelpers.PXINT_SAVE(
                        spElementRoot,
                        PTSerializeTagNames.PTFOLDER_DEFAULT_ORDER_BY,
                        m_lDefaultOrderBy);

                    MigrationHelpers.PXINT_SAVE(
                        spElementRoot,
                        PTSerializeTagNames.PTFOLDER_DEFAULT_SEARCH_ORDER_BY,
                        m_lDefaultSearchOrderBy);

                    MigrationHelpers.PXINT_SAVE(
                        spElementRoot,
                        PTSerializeTagNames.PTFOLDER_EXIST_RR, m_lExistRR);

                    IPTQueryResult spClassificationFilters;
                    spClassificationFilters = QueryClassificationFilters();

                    int nFilterCount;
                    nFilterCount = spClassificationFilters.RowCount();
                    // Filters are written only when there is at least one. Import checks that the
                    // element exists before reading it.
                    if (0 < nFilterCount)
                    {
                        MigrationReference[] rgFolders;
                        rgFolders = new MigrationReference[nFilterCount];
                        for (int i = 0; i < nFilterCount; ++i)
                        {
                            rgFolders[i] = new MigrationReference();
                            rgFolders[i].SetDependencyType(
                                (int)
                                MigrationClassDependency.
                                CLASSIFICATION_FILTER_FOLDER);
                            rgFolders[i].SetClassID(
                                PT_CLASSIDS.PT_FILTER_ID);
                            rgFolders[i].SetObjectID(
                                spClassificationFilters.ItemAsInt(i, PT_PROPIDS.PT_PROPID_FOLDER_CLASSIFICATIONFILTERID));
                        }

                        MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(
                            spElementRoot,
                            PTSerializeTagNames.PTFOLDER_FOLDERFILTERS,
                            rgFolders);
                    } // if
                    spElementRoot.EndComplexElement(
                        PTSerializeTagNames.PTFOLDER);

                    return spElementRoot;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.Export", "spMigrationConfigBag", spMigrationConfigBag);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // Export

        #endregion  IPTMigratable Members

        #region IPTUnknown Members

        public virtual int GetObjectClass()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    return PT_CLASSIDS.PT_CATALOGFOLDER_ID;
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetObjectClass");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetObjectClass

        #endregion IPTUnknown Members

        #region IPTMigratable Members

        public virtual string GetObjectUUID()
        {
            try
            {
                return m_strObjectUUID;
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.GetObjectUUID");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // GetObjectUUID

        /// <summary>
        /// Reads an element written by Export into this folder. The folder must be locked or newly
        /// created, and ACL import needs admin access. Base fields go through the public setters,
        /// which need edit access and mark the folder dirty, while folder fields are assigned
        /// directly. Classification filters are replaced only on a locked folder, because they are
        /// rows keyed by an existing folder ID.
        /// </summary>
        public virtual void Import(IPTMigrationElement spME, IXPPropertyBag
                                                            spMigrationConfigBag)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // No ClassID because it was passed to class-factory to
                    // create

                    bool bIgnoreComplexElements = false;

                    // Are we going to import acls and / or properties?
                    bool bImportAcls
                        =
                        0
                        !=
                        PTBasePersist.PXINT_LOAD(spMigrationConfigBag,
                                                 PTMigrationConstants.PT_MIGRATEFLAG_IMPORT_ACLS,
                                                 1);

                    bool bImportObjectProperties
                        =
                        0
                        !=
                        PTBasePersist.PXINT_LOAD(spMigrationConfigBag,
                                                 PTMigrationConstants.PT_MIGRATEFLAG_IMPORT_EOD,
                                                 1);

                    IPTServerContext spContext = this;

                    // Both allowed states are tested, because a new folder reports NEWLYCREATED
                    // without holding a lock.
                    if ((int)PT_LOCKSTATES.PT_LOCKED != spContext.GetLockState() &&
                        (int)PT_LOCKSTATES.PT_NEWLYCREATED != spContext.GetLockState()
                        )
                    {
                        ThrowException(
                            "CPTFolder::Import(): Please lock the object before importing it.",
                            PT_RESULTCODES.PT_E_ACCESSDENIED);
                    } // if

                    if (bImportAcls)
                    {
                        int lCurrentUsersAccessLevel;
                        lCurrentUsersAccessLevel
                            = spContext.GetAccessLevel();
                        // Admin is required only when ACLs will be imported. The level compared is
                        // the one fixed at construction.
                        if (PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN >
                            lCurrentUsersAccessLevel)
                        {
                            ThrowException(
                                "Error in CPTFolder::Import. User does not have admin access on folder id = " +
                                GetObjectID() +
                                " to import ACLs.)", PT_RESULTCODES.PT_E_ACCESSDENIED);
                        } // if
                    } // if

                    // Folder Base information
                    spME.BeginComplexElement(PTSerializeTagNames.BASE,
                                             bIgnoreComplexElements);

                    // An existing folder keeps its own UUID, and only a newly created one adopts
                    // the exported UUID.
                    if ((int)PT_LOCKSTATES.PT_NEWLYCREATED == spContext.GetLockState())
                    {
                        m_strObjectUUID
                            =
                            MigrationHelpers.PXSTRING_LOAD(spME,
                                                           PTSerializeTagNames.
                                                               UUID,
                                                           m_strObjectUUID);
                    } // if

                    int lClassID;
                    lClassID = GetClassID();

                    // The class ID check runs after the UUID load but before any setter changes
                    // name, description or owner.
                    if (lClassID != spME.GetClassID())
                    {
                        ThrowException(
                            "CPTFolder::Import(): ClassID of instantiated object does not match persisted value!", PT_RESULTCODES.PT_E_FAIL);
                    }

                    String strName;
                    strName
                        =
                        MigrationHelpers.PXSTRING_LOAD(spME,
                                                       PTSerializeTagNames.
                                                           NAME, "");
                    // SetName trims and validates, so an exported name that breaks the folder
                    // naming rules stops the import at this point.
                    SetName(strName);

                    String strDescription;
                    strDescription
                        =
                        MigrationHelpers.PXSTRING_LOAD(spME,
                                                       PTSerializeTagNames.
                                                           DESCRIPTION,
                                                       "");
                    SetDescription(strDescription);

                    XPDateTime dtCreated;
                    dtCreated = MigrationHelpers.PXDATE_LOAD(spME,
                                                             PTSerializeTagNames
                                                                 .CREATED,
                                                             new XPDateTime());
                    m_dtCreated = dtCreated;

                    int lIsLocalized;
                    lIsLocalized = MigrationHelpers.PXINT_LOAD(spME,
                                                               PTSerializeTagNames
                                                                   .
                                                                   ISLOCALIZED,
                                                               0);
                    SetIsLocalized((1 == lIsLocalized) ? true : false);

                    String strLanguage;
                    strLanguage
                        =
                        MigrationHelpers.PXSTRING_LOAD(spME,
                                                       PTSerializeTagNames.
                                                           LANG, "EN");
                    // A missing language falls back to EN, and a missing localization flag to 0,
                    // which skips the localized tables below.
                    SetPrimaryLang(strLanguage);

                    MigrationReference spOwner;
                    spOwner = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME,
                                                                      PTSerializeTagNames
                                                                          .
                                                                          OWNERID);

                    int lOwnerObjectID;
                    lOwnerObjectID = spOwner.GetObjectID();
                    if (0 == lOwnerObjectID)
                    {
                        /* If the owner is 0 (and was 0 on export too), then assign the owner to be the current user */
                        lOwnerObjectID
                            =
                            GetInternalSession().GetSessionInfo().
                            GetCurrentUserID();
                    }
                    SetOwnerID(lOwnerObjectID);

                    if (bImportAcls)
                    {
                        PTAccessList spAccessList;
                        // GetACL loads the ACL if needed, and the access list imports its entries
                        // with the current session.
                        spAccessList = (PTAccessList)GetACL();

                        // Pass the current user's (who has already been verified to have admin rights on
                        // the folder earlier in Import(...)) id.
                        spAccessList.Import(spME, GetInternalSession());
                    } // if

                    if (bImportObjectProperties)
                    {
                        PTObjectProperties properties
                            = (PTObjectProperties)GetObjectProperties();

                        // Extract and import the properties for our folder
                        properties.Import(spME);
                    }

                    // Localized Information
                    if (GetIsLocalized())
                    {
                        Object[][] varLocalizedNames = null;
                        Object[][] varLocalizedDescriptions = null;

                        spME.BeginComplexElement(
                            PTSerializeTagNames.LOCALIZATION,
                            bIgnoreComplexElements);

                        String[] rgNames;
                        {
                            string[] bulk = { PTLocalizedStringMigration.LANG, PTLocalizedStringMigration.LOCALSTRING };

                            rgNames = bulk;
                        }

                        if (spME.ChildElementExists(PTSerializeTagNames.NAMES))
                        {
                            varLocalizedNames
                                = MigrationHelpers.PXARRAY2D_LOAD(spME,
                                                                  PTSerializeTagNames
                                                                      .NAMES,
                                                                  PTSerializeTagNames
                                                                      .ITEM,
                                                                  rgNames);
                        }

                        if (spME.ChildElementExists(
                                PTSerializeTagNames.DESCRIPTIONS))
                        {
                            varLocalizedDescriptions
                                = MigrationHelpers.PXARRAY2D_LOAD(spME,
                                                                  PTSerializeTagNames
                                                                      .DESCRIPTIONS,
                                                                  PTSerializeTagNames
                                                                      .ITEM,
                                                                  rgNames);
                        }

                        // Both tables are passed even when the element lacked them, in which case
                        // null is handed to the helper.
                        SetLocalizedNames(varLocalizedNames);
                        SetLocalizedDescriptions(varLocalizedDescriptions);

                        spME.EndComplexElement(
                            PTSerializeTagNames.LOCALIZATION);
                    }

                    spME.EndComplexElement(PTSerializeTagNames.BASE);

                    // Folder data
                    spME.BeginComplexElement(PTSerializeTagNames.PTFOLDER,
                                             bIgnoreComplexElements);

                    int lFolderlevel;
                    lFolderlevel
                        =
                        MigrationHelpers.PXINT_LOAD(spME,
                                                    PTSerializeTagNames.
                                                        PTFOLDER_FOLDERLEVEL,
                                                    0);
                    // Level and path are copied as exported, not recomputed for the folder's new
                    // position. GetFolderLevel and GetPath recompute them only when they are zero
                    // or empty.
                    m_lFolderLevel = lFolderlevel;

                    String strPresentationHint;
                    strPresentationHint
                        =
                        MigrationHelpers.PXSTRING_LOAD(spME,
                                                       PTSerializeTagNames.
                                                           PTFOLDER_PRESENTATION_HINT,
                                                       "");
                    m_strPresentationHint = strPresentationHint;

                    int lClassificationSettings;
                    lClassificationSettings
                        =
                        MigrationHelpers.PXINT_LOAD(spME,
                                                    PTSerializeTagNames.
                                                        PTFOLDER_CLASSIFICATION_SETTINGS,
                                                    PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS);
                    m_lClassificationFlags = lClassificationSettings;

                    MigrationReference spDefaultSubfolderID;
                    spDefaultSubfolderID
                        =
                        MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME,
                                                                PTSerializeTagNames
                                                                    .
                                                                    PTFOLDER_DEFAULT_SUB_FOLDERID);

                    // Only the object ID is taken from the reference. A 0 here clears any default
                    // subfolder.
                    m_lDefaultSubfolderID = spDefaultSubfolderID.GetObjectID();

                    String strPath;
                    strPath
                        =
                        MigrationHelpers.PXSTRING_LOAD(spME,
                                                       PTSerializeTagNames.
                                                           PTFOLDER_PATH, "");
                    m_strPath = strPath;

                    int lDefaultOrderBy;
                    lDefaultOrderBy
                        =
                        MigrationHelpers.PXINT_LOAD(spME,
                                                    PTSerializeTagNames.
                                                        PTFOLDER_DEFAULT_ORDER_BY,
                                                    16);
                    m_lDefaultOrderBy = lDefaultOrderBy;

                    int lDefaultSearchOrderBy;
                    lDefaultSearchOrderBy
                        =
                        MigrationHelpers.PXINT_LOAD(spME,
                                                    PTSerializeTagNames.
                                                        PTFOLDER_DEFAULT_SEARCH_ORDER_BY,
                                                    1 /*ASCENDING*/);
                    m_lDefaultSearchOrderBy = lDefaultSearchOrderBy;

                    // Remove the existing classification filters of an existing folder
                    // before adding the imported ones, so that old filters are not kept.
                    if ((int)PT_LOCKSTATES.PT_LOCKED == spContext.GetLockState())
                    {
                        IPTQueryResult spOldFilters
                            = QueryClassificationFilters();
                        int lQueryCount = spOldFilters.RowCount();
                        for (int i = 0; i < lQueryCount; i++)
                        {
                            int lItem = spOldFilters.ItemAsInt(i, PT_PROPIDS.PT_PROPID_FOLDER_CLASSIFICATIONFILTERID);
                            // Each removal needs the lock and a valid filter, which the LOCKED
                            // state tested above and the query result provide.
                            RemoveClassificationFilter(lItem);
                        }

                        if (spME.ChildElementExists(
                                PTSerializeTagNames.PTFOLDER_FOLDERFILTERS))
                        {
                            MigrationReference[] rgMigSavedFilters;
                            rgMigSavedFilters
                                =
                                MigrationHelpers.
                                    PXOBJECTREFERENCEARRAY_LOAD(spME,
                                                                PTSerializeTagNames
                                                                    .
                                                                    PTFOLDER_FOLDERFILTERS);
                            int lMigFilterCount = rgMigSavedFilters.Length;
                            for (int i = 0; i < lMigFilterCount; i++)
                            {
                                int lValue = rgMigSavedFilters[i].GetObjectID();
                                // Zero IDs in the reference array are skipped, and each other ID
                                // must pass VerifyValidFilter inside AddClassificationFilter.
                                if (0 != lValue)
                                {
                                    AddClassificationFilter(lValue);
                                }
                            } // for
                        } // if
                    } // if
                    spME.EndComplexElement(PTSerializeTagNames.PTFOLDER);

                    // Marks the folder dirty once at the end, which also covers the fields
                    // assigned directly rather than through setters.
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.Import", "spME", spME, "spMigrationConfigBag", spMigrationConfigBag);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // Import

        public virtual void SetObjectUUID(string bstrUUID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_strObjectUUID = bstrUUID;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.SetObjectUUID", "bstrUUID", bstrUUID);
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // SetObjectUUID

        #endregion

        #region IPTScheduledOperation Members

        /// <summary>
        /// See the header file for comments.
        /// </summary>
        public virtual void StoreObject()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Wraps the lock, store and unlock that Store needs for an existing folder
                    // into one call. LockObject is called only when the state is UNLOCKED.
                    IPTServerContext spMe = this;
                    if ((int)PT_LOCKSTATES.PT_UNLOCKED == spMe.GetLockState())
                    {
                        spMe.LockObject();
                    }
                    ((IPTStorable)spMe).Store();
                    spMe.UnlockObject();
                }
            }
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.StoreObject");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // StoreObject

        #endregion

        /// <summary>
        /// A zero object ID means the folder is not stored. Early-ID mode is not considered here,
        /// unlike in GetLockState.
        /// </summary>
        private bool IsNewFolder()
        {
            return (0 == m_lObjectID);
        } // IsNewFolder

        /// <summary>
        /// Builds and runs the subfolder SQL. Order-by bits are merged into the property mask, and
        /// the object ID, name and image UUID prop IDs are placed first. The filter becomes an AND
        /// clause with bound parameters, and the template is chosen by depth. Depth-1 rows are
        /// pruned of entries whose parent is missing, names and requested descriptions are
        /// localized, and a PTQueryResult is returned.
        /// </summary>
        private IPTQueryResult InternalQuerySubfolders(int lPropIDMask,
                                                       int lDepth,
                                                       object[][] arQueryFilter
                                                       ,
                                                       int lSkipRows,
                                                       int lMaxRows,
                                                       Object oOrderBy)
        {
            if (0 != lDepth && 1 != lDepth)
            {
                ThrowException("PTFolder::QuerySubfolders: querying subfolders is allowed only at depths 0 and 1", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            int lPropMaskCopy = lPropIDMask;

            // Parse order-by list
            XPStringBuilder strBufQueryOrderBy = new XPStringBuilder();
            int lNewPropMask
                =
                PTCatalog.GetOrderBy(PTCatalog.GetFolderSchema(), oOrderBy,
                                     m_lDefaultOrderBy, strBufQueryOrderBy);

            // The mask returned by GetOrderBy holds the properties the order-by needs. It is OR-ed
            // in so those columns are selected too.
            lPropMaskCopy |= lNewPropMask;

            // Figure out classification
            bool bForceEscapeClause = false;
            if (0 != (lPropMaskCopy & 33554432))
            {
                bForceEscapeClause = true;
            }
            lPropMaskCopy &= ~65536;

            // Columns and propIDs for the initial query -- we'll Localize with these
            XPArrayList arColumns = new XPArrayList();
            XPArrayList arPropIDs = new XPArrayList();

            // Clear the bits of the columns that are always included
            lPropMaskCopy
                &=
                ~(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME |
                  PT_PROPIDS.PT_PROPID_IMAGEUUID);

            // ForceInclusion
            arPropIDs.Add(PT_PROPIDS.PT_PROPID_OBJECTID);
            arPropIDs.Add(PT_PROPIDS.PT_PROPID_NAME);
            arPropIDs.Add(PT_PROPIDS.PT_PROPID_IMAGEUUID);


            if (lDepth > 0)
            {
                lPropMaskCopy
                    &=
                    ~131072;

                // At depth 1 two more entries follow the forced ones. The parent folder ID bit is
                // forced so that CheckForInvalidSubfoldersinQR can find its column.
                arPropIDs.Add(0);
                arPropIDs.Add(131072);

                // also need to force the parent ids.
                lPropMaskCopy |= PT_PROPIDS.PT_PROPID_FOLDER_PARENTFOLDERID;
            }

            // Run the filter and compose the escape clause
            XPArrayList arParameters
                = new XPArrayList();
            XPStringBuilder strBufQueryFilter = new XPStringBuilder();

            bool bParsedClassificationFilters
                =
                PTCatalog.ParseQueryFilter(PTCatalog.GetFolderSchema(), arQueryFilter,
                                           arParameters, strBufQueryFilter);

            String strEscapeClause;
            // An empty filter gives an empty escape clause. Otherwise the parsed filter text is
            // prefixed with AND before it is substituted into the template.
            if (0 == strBufQueryFilter.GetLength())
            {
                strEscapeClause = "";
            }
            else
            {
                strEscapeClause = "AND " + strBufQueryFilter.ToString();
            }

            // Turn off classification if there aren't any
            if (false == bParsedClassificationFilters)
            {
                lPropMaskCopy &= ~PT_PROPIDS.PT_PROPID_FOLDER_HASFILTERS;
            }

            // Parse the propIDMask
            ParsePropIDMask(true, lPropMaskCopy,
                            arColumns, arPropIDs, true, false);

            // Compose a column list for a single query
            XPStringBuilder strBufColumns = new XPStringBuilder();
            OpenCode.Assert(arColumns.GetSize() > 0 || 0 == lPropMaskCopy);
            for (int i = 0; i < arColumns.GetSize(); i++)
            {
                // Append duplicates and join filters as "one,"
                int nBogus
                    =
                    XPConvert.ToInteger(arPropIDs.GetElement(i + 2));
                // A filter-presence column is selected as the constant 3 instead of a table
                // column.
                if (PT_PROPIDS.PT_PROPID_FOLDER_HASFILTERS ==
                    nBogus)
                {
                    strBufColumns.Append(", 3");
                }
                else
                {
                    strBufColumns.Append(", ").Append(
                        (String)arColumns.GetElement(i));
                }
            } // for

            // Compose a from clause to implement join filters
            String strFromClause;
            // The outer join to PTFolderFilters is added only when the flag set earlier from the
            // mask asks for it. Otherwise the plain folder table is used.
            if (bForceEscapeClause)
            {
                strFromClause
                    =
                    "{oj PTFolders f LEFT OUTER JOIN PTFolderFilters ff ON f.ObjectID = ff.FolderID}";
            }
            else
            {
                strFromClause
                    =
                    "PTFolders f";
            }

            // Two options based on depth
            String strPTFoldersQueryTemplate;
            if (lDepth > 0)
            {
                // Create a result set containing all the subfolders in this
                //folder and its children (1 level deep).
                OpenCode.Assert(1 == lDepth);

                int lCurrentFolderLevel;
                // GetFolderLevel may compute the level here through InitPathAndLevel, and the
                // assert requires the result to be positive.
                lCurrentFolderLevel = GetFolderLevel();
                OpenCode.Assert((lCurrentFolderLevel > 0));

                XPStringBuilder strFilterBuf
                    =
                    new XPStringBuilder();
                // Lists the levels to include. For example, current level 2 with depth 1 gives
                // "fip.FolderLevel = 3 OR fip.FolderLevel = 4".
                strFilterBuf.Append("fip.FolderLevel = ").Append(
                    1 + lCurrentFolderLevel);
                // depth levels for the
                // subfolders

                for (int i = 1; i <= lDepth; i++)
                {
                    strFilterBuf.Append(" OR fip.FolderLevel = ").Append(
                        i + 1 + lCurrentFolderLevel);
                }

                String[] rgReplacementTokens
                    =
                    {
                        XPConvert.ToString(lCurrentFolderLevel + 1),
                        strBufColumns.ToString(), // output columns
                        strFromClause, XPConvert.ToString(lCurrentFolderLevel),
                        strFilterBuf.ToString(), strEscapeClause,
                        XPConvert.ToString(lCurrentFolderLevel + 1)
                    };

                strPTFoldersQueryTemplate
                    =
                    DirPkgSQL.GetQuery("QUERY_CATALOG_SUBFOLDERS_INCL_DEPTH");

                strPTFoldersQueryTemplate
                    =
                    Global.ReplaceTokens(strPTFoldersQueryTemplate,
                                         rgReplacementTokens);
            }
            else
            {
                String[] rgReplacementTokens
                    =
                    {
                        strBufColumns.ToString(), // output columns
                        strFromClause, strEscapeClause,
                        strBufQueryOrderBy.ToString()
                    };
                strPTFoldersQueryTemplate
                    = DirPkgSQL.GetQuery("QUERY_SUBFOLDERS");

                strPTFoldersQueryTemplate
                    = Global.ReplaceTokens(strPTFoldersQueryTemplate,
                                           rgReplacementTokens);
            }

            // Run query and prepare for more local processing
            IOKDBCursor spCursor = GetInternalSession().CreateCursor(strPTFoldersQueryTemplate);
            // Folder and user are parameters 0 and 1, so the filter parameters are bound from
            // index 2 onward.
            spCursor.SetInt(0, m_lObjectID);
            spCursor.SetInt(1,
                            GetInternalSession().GetSessionInfo().
                            GetCurrentUserID()
            );

            // bind parameters
            for (int i = 0; i < arParameters.GetSize(); i++)
            {
                Global.AddParameterToCursor(spCursor,
                                            (object)arParameters.GetElement(i),
                                            i + 2);
            } // for

            // get results
            IOKDBResultSet spRows;
            // lMaxRows and lSkipRows are applied by the cursor. The public Simple* callers pass -1
            // and 0 for no limit and no skip.
            spRows = spCursor.Open(lMaxRows, lSkipRows);

            Object[][] pieces = Global.InvertToPortalResultSet(spRows);

            // Post process the data
            if (lDepth > 0)
            {
                // Remove folders which are children, but do not pass filters
                // themselves which can happen with less comprehensive securities
                // like user-group.
                pieces = CheckForInvalidSubfoldersinQR(pieces, arPropIDs,
                                                       GetObjectID());
            } // If lDepth

            // Localize
            if (0 != (PT_PROPIDS.PT_PROPID_DESCRIPTION & lPropMaskCopy))
            {
                int descCol = -1;
                for (int i = 0; i <= arPropIDs.GetSize(); i++)
                {
                    if (PT_PROPIDS.PT_PROPID_DESCRIPTION ==
                        XPConvert.ToInteger(arPropIDs.GetElement(i)))
                    {
                        descCol = i;
                        break;
                    }
                } // for

                if (-1 == descCol)
                {
                    logger.Warn("ERROR in CPTFolder::InternalQuerySubfolders, description col not found!  Continuing without localizing Description.");
                    PTLocalizedStrings.LocalizeColumnInArray(
                        pieces,
                        PT_CLASSIDS.PT_CATALOGFOLDER_ID,
                        0,
                        2,
                        1,
                        GetInternalSession());
                }
                else
                {
                    PTLocalizedStrings.LocalizeColumnInArray(
                        pieces,
                        PT_CLASSIDS.PT_CATALOGFOLDER_ID,
                        0,
                        2,
                        1,
                        descCol,
                        GetInternalSession());
                }
            }
            else
            {
                PTLocalizedStrings.LocalizeColumnInArray(
                    pieces,
                    PT_CLASSIDS.PT_CATALOGFOLDER_ID,
                    0,
                    2,
                    1,
                    GetInternalSession());
            }

            IPTQueryResult spQR;
            // lNewPropMask tells the result which columns came from the order-by. The final
            // argument is false here, while InternalQueryCards passes whether an order-by was
            // given.
            spQR = new PTQueryResult(Global.ConvertToIntArray(arPropIDs),
                                     lNewPropMask, pieces,
                    false);
            logger.Info("PTFolder::InternalQuerySubfolders.");

            return spQR;
        } // InternalQuerySubfolders

        /// <summary>
        /// Card counterpart of InternalQuerySubfolders. It merges the order-by properties into the
        /// mask and expands the mask into card-schema columns. The filter becomes an AND clause
        /// plus parameters, and QUERY_CARDS_IN_FOLDER is filled in. Unless unapproved cards are
        /// included, the query is limited to fc.CardState = 2.
        /// </summary>
        private IPTQueryResult InternalQueryCards(int lPropIDMask,
                                                  bool bIncludeUnapproved,
                                                  object[][] vQueryFilter,
                                                  int lSkipRows,
                                                  int lMaxRows,
                                                  Object vOrderBy)
        {
            // Parse order-by list
            XPStringBuilder strBufQueryOrderBy = new XPStringBuilder();
            int lNewPropMask
                =
                PTCatalog.GetOrderBy(PTCatalog.GetCardSchema(), vOrderBy,
                                     m_lDefaultOrderBy, strBufQueryOrderBy);

            lPropIDMask |= lNewPropMask;
            // True when the order-by added any property bits. PTQueryResult receives this flag.
            bool bOrderBy = (lNewPropMask > 0);

            // Columns and propIDs for the initial query -- we'll Localize with these
            XPArrayList arColumns = new XPArrayList();
            XPArrayList arPropIDs = new XPArrayList();

            ParsePropIDMask(false, lPropIDMask,
                            arColumns, arPropIDs, true, false);

            // Card queries need at least one column, because the list starts with element 0 and
            // only later columns get a leading comma.
            OpenCode.Assert((arColumns.GetSize() > 0));

            XPStringBuilder strBufColumns = new XPStringBuilder();
            strBufColumns.Append((String)arColumns.GetElement(0));

            OpenCode.Assert(arColumns.GetSize() > 0 || 0 == lPropIDMask);
            for (int i = 1; i < arColumns.GetSize(); i++)
            {
                strBufColumns.Append(", ").Append(
                    (String)arColumns.GetElement(i));
            }

            // Run the filter and compose the escape clause
            XPArrayList arParameters
                = new XPArrayList();
            XPStringBuilder strBufQueryFilter = new XPStringBuilder();
            PTCatalog.ParseQueryFilter(PTCatalog.GetCardSchema(), vQueryFilter,
                                       arParameters, strBufQueryFilter);

            String strEscapeClause;
            if (0 == strBufQueryFilter.GetLength())
            {
                strEscapeClause = "";
            }
            else
            {
                strEscapeClause = "AND " + strBufQueryFilter.ToString();
            }

            // Build the query up
            String[] rgReplacementTokens
                =
                {
                    strBufColumns.ToString(),
                    bIncludeUnapproved ? "" : " AND fc.CardState = 2",
                    strEscapeClause, strBufQueryOrderBy.ToString()
                };

            String strCardsQuery;
            strCardsQuery = DirPkgSQL.GetQuery("QUERY_CARDS_IN_FOLDER");

            strCardsQuery = Global.ReplaceTokens(strCardsQuery,
                                                 rgReplacementTokens);

            // Run query and prepare for more local processing
            IOKDBCursor
                spCursor = GetInternalSession().CreateCursor(strCardsQuery);

            // As in the subfolder query, the folder and user take parameters 0 and 1, and the
            // filter parameters start at index 2.
            spCursor.SetInt(0, m_lObjectID);
            spCursor.SetInt(1,
                            GetInternalSession().GetSessionInfo().
                            GetCurrentUserID());

            // bind parameters
            for (int i = 0; i < arParameters.GetSize(); i++)
            {
                Global.AddParameterToCursor(spCursor,
                                            (object)arParameters.GetElement(i),
                                            i + 2);
            } // for

            // get results
            IOKDBResultSet spRows;
            spRows = spCursor.Open(lMaxRows, lSkipRows);

            IPTQueryResult spQR;
            spQR = new PTQueryResult(Global.ConvertToIntArray(arPropIDs),
                                     lNewPropMask,
                                     Global.InvertToPortalResultSet(spRows),
                bOrderBy);

            return spQR;
        } // InternalQueryCards

        /// <summary>
        /// This should be seen as a utility function of the PTFolder class
        /// </summary>
        /// <param name="originalArray">The array to be filtered, will not be modified.</param>
        /// <param name="plaPropIDs">The array of prop ids for the array of type int.</param>
        /// <param name="nRootFolderID">The ID of the parent of all the folders in the each of the originalArray columns.</param>
        /// <returns>A new 2D object array with the given folders ids in each of the row filtered out.</returns>      
        public static object[][] CheckForInvalidSubfoldersinQR(object[][] originalArray, XPArrayList plaPropIDs, int nRootFolderID)
        {
            if (null == originalArray)
            {
                return null;
            }

            // Locates the object ID and parent ID columns in the prop ID list. Both must be
            // present, or a PTException is raised.
            int nNonDynColFolderID = -1;
            int nFolderParentColID = -1;
            for (int i = 0; i < plaPropIDs.GetSize(); ++i)
            {
                if (PT_PROPIDS.PT_PROPID_OBJECTID == XPConvert.ToInteger(plaPropIDs.GetElement(i)))
                {
                    nNonDynColFolderID = i;
                }
                else if (PT_PROPIDS.PT_PROPID_FOLDER_PARENTFOLDERID == XPConvert.ToInteger(plaPropIDs.GetElement(i)))
                {
                    nFolderParentColID = i;
                }
            }

            if (-1 == nNonDynColFolderID)
            {
                throw new com.dalrilia.server.marshalers.PTException("ERROR in CheckForInvalidSubfoldersinQR, Folder ID Col not found!", PT_RESULTCODES.PT_E_FAIL);
            }

            if (-1 == nFolderParentColID)
            {
                throw new com.dalrilia.server.marshalers.PTException("ERROR in CPTFolder::CheckForInvalidSubfoldersinQR, Parent ID Col not found!", PT_RESULTCODES.PT_E_FAIL);
            }


            XPHashtable htFolderIDsToRows = new XPHashtable();
            XPArrayList olRowsToRemove = new XPArrayList();

            htFolderIDsToRows.PutElement((Object)nRootFolderID, (Object)(-1));  //Needed since it is not found on list since only subfolders are returned.

            // A row is kept only if its parent is the root or an earlier kept row, so parents must
            // come before children. For example, rows A (parent root), B (parent A) and C (parent
            // X) keep A and B and remove C.
            for (int i = 0, rows = originalArray[0].Length; i < rows; ++i)
            {
                int nFolderID = XPConvert.ToInteger(originalArray[nNonDynColFolderID][i]);
                int nParentFolderID = XPConvert.ToInteger(originalArray[nFolderParentColID][i]);

                //If the parent can't be found, add the row we are looking at to the list to remove.
                if (htFolderIDsToRows.ContainsKey((Object)nParentFolderID) == false)
                {
                    olRowsToRemove.Add(i);
                }
                else
                {
                    htFolderIDsToRows.PutElement((Object)nFolderID, (Object)i);
                }
            }

            if (olRowsToRemove.GetSize() > 0)
            {
                XPArrayList[] arQueryResult = Global.ConvertTo2DArrayWithDynamicRows(originalArray);
                logger.Info("CPTFolder::CheckForInvalidSubfoldersinQR needs to remove {0} folders from the subfolders query result. Security probably isn't set right.", (long)olRowsToRemove.GetSize());

                // Removal runs from the last recorded index backwards, so the earlier indices
                // still point at the same rows after each RemoveAt.
                for (int i = olRowsToRemove.GetSize() - 1; i >= 0; --i)
                {
                    for (int j = 0; j < arQueryResult.Length; ++j)
                    {
                        arQueryResult[j].RemoveAt(XPConvert.ToInteger(olRowsToRemove.GetElement(i)));
                    }
                }

                return Global.ConvertFrom2DArrayWithDynamicRows(arQueryResult);
            }
            else
            {
                // When nothing is removed, the caller gets back the same array it passed in.
                return originalArray;
            }
        }

        public virtual void CheckForEditAccess()
        {
            // Compares the access level fixed at construction, so any level at or above EDIT
            // passes.
            if (m_lAccessLevel < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT)
            {
                ThrowException(
                    "Access denied: User does not have Edit access level to this Folder.",
                    PT_RESULTCODES.PT_E_ACCESSDENIED);
            }
        } // CheckForEditAccess

        private void CheckLocked()
        {
            // Only LOCKED passes. A newly created folder is refused, so filters can be changed
            // only on a stored folder locked by this instance.
            int nLockState = GetLockState();
            if ((int)PT_LOCKSTATES.PT_LOCKED != nLockState
                )
            {
                ThrowException(
                    "Access denied: need to lock the folder for this operation",
                    PT_RESULTCODES.PT_E_ACCESSDENIED);
            }
        } // CheckLocked

        // Verifies the OjectID passed in is a valid filter in CatalogFilters
        private void VerifyValidFilter(int lObjectID)
        {
            String strSql = DirPkgSQL.GetQuery("VERIFY_FILTER");
            IOKDBCursor spCursor = GetInternalSession().CreateCursor(strSql);
            spCursor.SetInt(0, lObjectID);
            // Asks for at most one row, and zero rows means no filter exists with that ID.
            IOKDBResultSet spRows = spCursor.Open(1);

            if (0 == spRows.GetNumRows())
            {
                ThrowException("The objectid " + lObjectID +
                               " does not belong to a valid Filter", PT_RESULTCODES.PT_E_FAIL);
            }
        } // VerifyValidFilter

        // Reads the Path from the PTFolders for the folder
        // If the path is not null, return from memory
        // Also initializes the folder level
        private void InitPathAndLevel()
        {
            IPTQueryResult spQRPath;

            lock (GetSynchronizeLock())
            {
                if (0 == m_strPath.Length || 0 == m_lFolderLevel)
                {
                    if (0 == m_lParentFolderID)
                    {
                        // This folder is the root folder
                        m_strPath = "";
                        m_lFolderLevel = 0;
                    }
                    else
                    {
                        // Get parent folder path
                        spQRPath = m_pCatalog.QueryFolderPaths(m_lParentFolderID
                        );
                        // A parent ID with no path row is reported as an internal error naming
                        // that ID.
                        if (0 == spQRPath.RowCount())
                        {
                            ThrowException("Internal Error: parent folder with id " +
                                           m_lParentFolderID +
                                           " not found.",
                                           PT_RESULTCODES.PT_E_FAIL);
                        }
                        m_strPath = spQRPath.ItemAsString(0,
                                                          PT_PROPIDS.PT_PROPID_FOLDER_PATH);
                        m_lFolderLevel = spQRPath.ItemAsInt(0,
                                                            PT_PROPIDS.PT_PROPID_FOLDER_LEVEL);
                    }

                    // Appends this folder's name to the parent's path and adds one level. For
                    // example, parent "\A" at level 1 gives "\A\B" at level 2, and a root folder
                    // gets a backslash plus its name at level 1.
                    m_strPath = m_strPath + "\\" + GetName();
                    ++m_lFolderLevel;
                }
            } // lock
        } // InitPathAndLevel

        public virtual InternalSession GetInternalSession()
        {
            return m_InternalSession;
        } // GetInternlSession

        public virtual IPTServerContext GetServerContext()
        {
            // Returns this object only while a session is set. Store and Export use the returned
            // context for their lock checks.
            return (null != m_InternalSession) ? this : null;
        } // GetServerContext

        /// <summary>
        /// Iterate and convert property IDs to Strings suitable for use as query strings. Simple
        /// strings are properly processed. String props with a maxLength greater than 255 get an
        /// extra attribute appended to the name (to distinguish between query number and column
        /// in table). Partitioned properties (with an integer column appended) get processed too,
        /// potentially resulting in multiple query strings per property ID requested.
        /// </summary>
        public static void ParsePropIDMask(bool bFolder, int lPropIDs,
                                           XPArrayList arColumns,
                                           XPArrayList arPropIDs,
                                           bool bUniqueObjID,
                                           bool bUseOnlyMainTable)
        {
            PTCatalog.CatalogObjPropInfo[] rgProperties;
            if (bFolder)
            {
                rgProperties = PTCatalog.GetFolderSchema();
            }
            else
            {
                rgProperties = PTCatalog.GetCardSchema();
            }

            for (int i = 0; i < rgProperties.Length; i++)
            {
                // With bUseOnlyMainTable set, any property not marked bAllowIns is skipped.
                if (bUseOnlyMainTable && !rgProperties[i].bAllowIns)
                {
                    continue;
                }

                if (0 != (lPropIDs & rgProperties[i].nPropID))
                {
                    if
                        (typeof (string) == rgProperties[i].vtPropType
                        && rgProperties[i].nMaxSize > 255)
                    {
                        // attributes correspond simply to 1..n
                        int nNumAttrs;

                        // Long strings are split into 255-character parts. For example, a maximum
                        // size of 600 gives 1 + 599/255 = 3 columns, named with suffixes 1 to 3.
                        nNumAttrs =
                            1 + (rgProperties[i].nMaxSize - 1) /
                                255;
                        for (int j = 1; j <= nNumAttrs; j++)
                        {
                            String strValueColumn = rgProperties[i].
                                                        strTableColumn +
                                                    XPConvert.ToString(j);
                            arColumns.Add(strValueColumn);
                            arPropIDs.Add(rgProperties[i].nPropID);
                        }
                    }
                    else
                    {
                        String strTableColumn;
                        // The object ID column gets DISTINCT when bUniqueObjID is set, which both
                        // internal queries request.
                        if (rgProperties[i].bIsObjectID && bUniqueObjID)
                        {
                            strTableColumn
                                = "DISTINCT " + rgProperties[i].strTableColumn;
                        }
                        else
                        {
                            strTableColumn = rgProperties[i].strTableColumn;
                        }
                        arColumns.Add(strTableColumn);
                        arPropIDs.Add(rgProperties[i].nPropID);
                    } // if
                } // if
            } // for
        } // ParsePropIDMask

        public virtual int ScheduleImmediateJob()
        {
            try
            {
                // The user ID is read before impersonating, so the scheduled job records the real
                // caller and not the system admin.
                int nUserID = GetInternalSession().GetSessionInfo().
                    GetCurrentUserID();

                // we can't pass this object directly, or the recursive query will take
                // considerable time
                IPTSession impersonateSession =
                    m_InternalSession.ImpersonateUser(PT_INTRINSICS.PT_USER_SYSADMIN);

                // The impersonating session is cast to PTSession to reach its internal session,
                // which PTScheduler requires.
                InternalSession impersonateInternalSession = ((PTSession)impersonateSession).GetInternalSession();

                return PTScheduler.ScheduleImmediateJob(impersonateInternalSession,
                                                        PT_CLASSIDS.PT_CATALOGFOLDER_ID,
                                                        m_lObjectID, nUserID);
            } // try
            catch (Exception e)
            {
                string strErrorDesc = Global.DescribeFuncForError(e, "PTFolder.ScheduleImmediateJob");
                logger.Warn(e, strErrorDesc);
                throw XPException.GetInstance(strErrorDesc, e);
            }
        } // ScheduleImmediateJob

        /// <summary>
        /// Backward compatible method for performing server operations against a folder.
        /// </summary>
        /// <param name="bstrOperationUUID">The UUID of the operation to perform</param>
        /// <param name="pSession"></param>
        /// <returns>An IXPPropertyBag describing the result.</returns>
        public virtual IXPPropertyBag PerformOperationEx(string bstrOperationUUID, IPTSession pSession)
        {
            // Not supported on folders. Every call raises an error with the given result code.
            throw ThrowException("PerformOperationEx is deprecated", -2147205084);
        }
    } // class PTFolder
} // namespace
