/*
 * Represents one administrative folder as an in-memory object. It is loaded from and saved to a
 * property bag, edited through validated setters, and written back through the admin catalog it
 * was created with. The setters take the object's synchronization lock, change a field or the
 * embedded localizable part, and call SetDirty(true), which stamps the current user and time.
 * Store then hands a dirty object to the catalog, but only while this instance holds an object
 * lock, unless the folder has never been stored. Path, level and ancestor lists are derived lazily
 * from the catalog and cached. Subfolder and object queries build SQL from named templates, the
 * admin folder property schema, an order-by pair and a filter array, and Export and Import write
 * and read one shared BASE and PTADMINFOLDER element layout.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.jobs;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.properties;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.admin
{
    /// <summary>
    /// Folder state lives in private fields plus a PTLocalizable helper that holds the name,
    /// description and translations. Most accessors take the lock returned by GetSynchronizeLock,
    /// so related fields are read and written together. A folder whose object ID is still 0 is
    /// treated as new throughout. It can be stored without an object lock, cannot be unlocked, and
    /// is refused by the subfolder and object-count queries.
    /// </summary>
    public class PTAdminFolder : PTBasePersist, IPTAdminFolder, IPTObject, IPTLocalizable, IPTServerContext, IPTStorable, IPTMigratable, IPTUnknown, IPTScheduledOperation
    {
        /// <summary>
        /// Property-bag keys used by Serialize; the UUID key is also the element name Export and
        /// Import use for the object GUID. Changing any of these strings means bags already written
        /// under the old key no longer match the key being read.
        /// </summary>
        internal const string gx_bstrAdminFolder_Prop_FolderID = "FolderID";
        internal const string gx_bstrAdminFolder_Prop_OwnerID = "OwnerID";
        internal const string gx_bstrAdminFolder_Prop_Name = "Name";
        internal const string gx_bstrAdminFolder_Prop_Created = "Created";
        internal const string gx_bstrAdminFolder_Prop_LastModified = "LastModified";
        internal const string gx_bstrAdminFolder_Prop_LastModifiedBy = "LastModifiedBy";
        internal const string gx_bstrAdminFolder_Prop_Path = "Path";
        internal const string gx_bstrAdminFolder_Prop_FolderLevel = "FolderLevel";
        internal const string gx_bstrAdminFolder_Prop_ParentFolderID = "ParentFolderID";
        internal const string gx_bstrAdminFolder_Prop_DefaultOrderBy = "DefaultOrderBy";
        internal const string gx_bstrAdminFolder_Prop_DefaultOrderByAsc = "DefaultOrderByAsc";
        internal const string gx_bstrAdminFolder_Prop_JobType = "JobType";
        internal const string gx_bstrAdminFolder_Prop_FolderType = "FolderType";
        internal const string gx_bstrAdminFolder_Prop_UUID = "UUID";

        /// <summary>
        /// Session the folder was created under. It supplies the current user for ownership,
        /// modification stamps and per-user query parameters, and it creates the database cursors
        /// for every query here.
        /// </summary>
        private InternalSession m_InternalSession;
        /// <summary>
        /// Catalog that stores the folder, loads its ACL and resolves ancestor paths; assigned only
        /// in the constructor.
        /// </summary>
        private PTAdminCatalog m_AdminCatalog;
        /// <summary>
        /// Either passed in by the creator or loaded on the first GetACL call. When it is non-null,
        /// its own dirty flag counts toward GetDirty and is cleared by SetDirty(false).
        /// </summary>
        private IPTAccessList m_spACL;
        /// <summary>
        /// Set by LockObject and cleared by UnlockObject; GetLockState reports 1 from this field
        /// alone, and Store refuses an already stored folder while it is null.
        /// </summary>
        private PTObjectLock m_spLock;
        private PTObjectProperties m_ObjectProperties;
        /// <summary>
        /// Ancestor IDs and names filled by InitPathLevelAndParentIDs. For a root folder, the ID
        /// list becomes {0, own ID} while the name list holds only the folder's own name, so the ID
        /// list can be one entry longer; GetPathAsQueryResult shifts its ID index by one in that
        /// case.
        /// </summary>
        private XPArrayList m_arParentIDs;
        private XPArrayList m_saParentNames;
        /// <summary>
        /// Owns the name, description, primary language and translated strings; the folder's
        /// localization accessors delegate to it under the folder lock.
        /// </summary>
        private PTLocalizable m_LocalizedObject;
        /// <summary>
        /// Set by SetName only when the trimmed name really differs, passed to StoreAdminFolder by
        /// Store, and reset by SetDirty(false).
        /// </summary>
        private bool m_bNameChanged;
        /// <summary>
        /// Server context setting 1; starts true and is reported as 1 or 0 by
        /// GetServerContextSettings.
        /// </summary>
        private bool m_bUniqueNaming;
        /// <summary>
        /// Cached path made of backslash-prefixed segments; an empty string means not yet derived,
        /// which makes GetPath call InitPathLevelAndParentIDs.
        /// </summary>
        private string m_strPath;
        /// <summary>
        /// Not set by the constructor, so it stays null until Serialize, Import or SetObjectUUID
        /// assigns it.
        /// </summary>
        private string m_strObjectUUID;
        /// <summary>
        /// Depth of the folder, 1 for a root folder; 0 means not yet derived, and GetFolderLevel
        /// treats it that way.
        /// </summary>
        private int m_lFolderLevel;
        private int m_lJobType;
        /// <summary>
        /// SetFolderType accepts 0 and 1 after activity-right checks and treats any other value as
        /// the ID of a subportal attached to the folder; Export writes such a value as a
        /// SUBPORTALID reference.
        /// </summary>
        private int m_lFolderType;
        private int m_lOwnerID;
        private int m_lObjectID;
        /// <summary>
        /// Captured from the constructor argument and never reassigned afterwards.
        /// CheckForEditAccess requires at least 7, and importing ACLs requires at least 15.
        /// </summary>
        private int m_lUserAccessLevel;
        private int m_lLastModifiedByUserID;
        private int m_lParentFolderID;
        /// <summary>
        /// Default sort property ID and direction, 16 and 1 on a new folder. When GetOrderBy builds
        /// SQL, direction 0 means DESC and any other value means ASC.
        /// </summary>
        private int m_lDefaultOrderBy;
        private int m_lDefaultOrderByAsc;
        private XPDateTime m_dtLastModified;
        private XPDateTime m_dtCreated;


        /// <summary>
        /// One logger shared by all instances. Each catch block logs the described failure here as
        /// a warning before rethrowing it wrapped in an XPException.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTAdminFolder));


        /// <summary>
        /// Builds an unsaved folder. Object ID 0 marks it as new, the name defaults to "New Admin
        /// Folder", and the owner and last modifier are the session's current user. A null spACL is
        /// allowed; GetACL loads the list from the catalog later.
        /// </summary>
        public PTAdminFolder(InternalSession session,
                             PTAdminCatalog adminCatalog,
                             int lUserAccessLevel,
                             PTAccessList spACL,
                             int lParentFolderID)
        {
            // The helper is created first because the default name is written through it below.
            m_LocalizedObject = new PTLocalizable(session, GetClassID(), this, true);
            m_lOwnerID = 0;
            m_lObjectID = 0;
            // We can just use the underlying Name and Description members here 
            m_LocalizedObject.SetName("New Admin Folder");
            m_strPath = "";
            m_bNameChanged = false;
            m_dtCreated = new XPDateTime();
            m_dtLastModified = m_dtCreated;
            m_lLastModifiedByUserID = 0;
            m_arParentIDs = new XPArrayList();
            m_saParentNames = new XPArrayList();
            m_lFolderLevel = 0;
            // 16 and 1 must stay equal to the defaults Serialize and Import use when their keys
            // are missing, so new and reloaded folders sort the same way.
            m_lDefaultOrderBy = 16;
            m_lDefaultOrderByAsc = 1;
            m_lParentFolderID = 0;
            m_bUniqueNaming = true;
            m_lUserAccessLevel = 0;
            m_lJobType = 0;
            m_lFolderType = 0;

            // Both collaborators are required: the session supplies the current user just below,
            // and the catalog is used for storing, ACL loading and path lookups.
            OpenCode.Assert(null != session);
            OpenCode.Assert(null != adminCatalog);

            m_InternalSession = session;
            m_AdminCatalog = adminCatalog;

            // These three caller-supplied values overwrite the zero defaults set above.
            m_lUserAccessLevel = lUserAccessLevel;
            m_spACL = spACL;
            m_lParentFolderID = lParentFolderID;
            // Ownership and the first modifier are both taken from the session user at
            // construction time.
            m_lOwnerID = session.GetSessionInfo().GetCurrentUserID();
            m_lLastModifiedByUserID = m_lOwnerID;
        }


        /// <summary>
        /// Writes or reads every persisted field through the same keys, and the localizable part
        /// goes first in both directions. On load, each read passes a default: mostly the same
        /// value the constructor uses. LastModifiedBy and UUID default to their current values, and
        /// LastModified defaults to the Created date just loaded. Parent IDs, parent names, the
        /// lock and the ACL are not part of the bag, so the path lists are rebuilt on demand after
        /// a load.
        /// </summary>
        public override void Serialize(IXPPropertyBag spBag, bool storing)
        {
            try
            {
                if (storing)
                {
                    // Serialize properties for object itself

                    // Serialize localized object properties 

                    // serialize properties of Localizable interface
                    m_LocalizedObject.Serialize(spBag, storing);

                    // object owner
                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_OwnerID, m_lOwnerID);

                    // object ID
                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_FolderID, m_lObjectID);

                    // Resource created
                    PXDATE_SAVE(spBag, gx_bstrAdminFolder_Prop_Created, m_dtCreated);

                    // Resource last modification time
                    PXDATE_SAVE(spBag, gx_bstrAdminFolder_Prop_LastModified, m_dtLastModified);

                    // the user id who last modified this resource
                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_LastModifiedBy, m_lLastModifiedByUserID);

                    // Level and path are persisted, but the ancestor ID and name lists are not.
                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_FolderLevel, m_lFolderLevel);

                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_ParentFolderID, m_lParentFolderID);

                    PXSTRING_SAVE(spBag, gx_bstrAdminFolder_Prop_Path, m_strPath);

                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_DefaultOrderBy, m_lDefaultOrderBy);

                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_DefaultOrderByAsc, m_lDefaultOrderByAsc);

                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_JobType, m_lJobType);

                    PXINT_SAVE(spBag, gx_bstrAdminFolder_Prop_FolderType, m_lFolderType);

                    PXSTRING_SAVE(spBag, gx_bstrAdminFolder_Prop_UUID, m_strObjectUUID);
                }
                else
                {
                    // Load properties  for object itself

                    // Load object properties 
                    m_LocalizedObject.Serialize(spBag, storing);

                    // get object owner
                    m_lOwnerID = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_OwnerID, 0);

                    // get object ID
                    m_lObjectID = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_FolderID, 0);

                    // Resource created
                    m_dtCreated = PXDATE_LOAD(spBag, gx_bstrAdminFolder_Prop_Created, new XPDateTime());

                    // Resource last modification time  
                    m_dtLastModified = PXDATE_LOAD(spBag, gx_bstrAdminFolder_Prop_LastModified, m_dtCreated);

                    // Passing the current field as the default keeps the constructor's user when
                    // the bag has no LastModifiedBy entry.
                    m_lLastModifiedByUserID = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_LastModifiedBy, m_lLastModifiedByUserID);

                    m_lFolderLevel = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_FolderLevel, 0);

                    m_lParentFolderID = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_ParentFolderID, 0);

                    // An empty path loaded here is treated as stale later and re-derived by
                    // GetPath.
                    m_strPath = PXSTRING_LOAD(spBag, gx_bstrAdminFolder_Prop_Path, "");

                    m_lDefaultOrderBy = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_DefaultOrderBy, 16);

                    m_lDefaultOrderByAsc = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_DefaultOrderByAsc, 1);

                    m_lJobType = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_JobType, 0);

                    m_lFolderType = PXINT_LOAD(spBag, gx_bstrAdminFolder_Prop_FolderType, 0);

                    // The current UUID is the fallback, so a bag without this key leaves it
                    // unchanged rather than clearing it.
                    m_strObjectUUID = PXSTRING_LOAD(spBag, gx_bstrAdminFolder_Prop_UUID, m_strObjectUUID);
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from the localizable helper, is described together
                // with the argument values. It is logged, then rethrown as an XPException wrapping
                // the original. The other methods repeat this pattern.
                string strDescription = Global.DescribeFuncForError(e, new object[5] {"PTAdminFolder.Serialize", "spBag", spBag, "storing", storing});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


        /// <summary>
        /// Marking dirty also records who and when, which is how the setters update the
        /// modification stamps. Clearing dirty resets the name-changed flag and the ACL's own dirty
        /// flag, so that a later GetDirty is false only when both are clean.
        /// </summary>
        public override void SetDirty(bool bDirty)
        {
            lock (GetSynchronizeLock())
            {
                base.SetDirty(bDirty);

                if (bDirty)
                {
                    m_lLastModifiedByUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
                    m_dtLastModified = new XPDateTime();
                }
                else
                {
                    m_bNameChanged = false;

                    if (null != m_spACL)
                    {
                        // The ACL is cleared through IPTPersist, the same interface GetDirty uses
                        // to read its flag.
                        IPTPersist spPersist = (IPTPersist) m_spACL;
                        spPersist.SetDirty(false);
                    }
                }
            }
        }

        /// <summary>
        /// Reports dirty when the folder's own flag is set or, with an ACL loaded, when the ACL is
        /// dirty. ACL edits alone are therefore enough to make Store write the folder.
        /// </summary>
        public override bool GetDirty()
        {
            lock (GetSynchronizeLock())
            {
                if (base.GetDirty())
                {
                    return true;
                }
                else
                {
                    if (null == m_spACL)
                    {
                        return base.GetDirty();
                    }
                    else
                    {
                        IPTPersist spPersist = (IPTPersist) m_spACL;
                        return spPersist.GetDirty();
                    }
                }
            }
        }



		/// <summary>
		/// Returns the cached path, deriving it first when it is null or empty. For a root folder
		/// named Jobs the derived path is a single backslash followed by the name, giving \Jobs;
		/// other folders take the path from the catalog lookup. The result is asserted to be
		/// non-empty.
		/// </summary>
		public virtual string GetPath()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    //Is Path stale?
                    if(m_strPath == null || ("").Equals(m_strPath))
                    {
                        InitPathLevelAndParentIDs();
                    }

                    OpenCode.Assert(m_strPath.Length != 0);
                    return m_strPath;
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetPath"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Returns one row per entry in the ancestor name list, in three columns: a 1-based
		/// position, the ancestor ID and the display name. An empty name list triggers
		/// InitPathLevelAndParentIDs first. Each name is replaced by the localized string for the
		/// session language whenever the string cache returns one for that ancestor.
		/// </summary>
		public virtual IPTQueryResult GetPathAsQueryResult()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    //Is Path stale?
                    if(0 == m_saParentNames.GetSize())
                    {
                        InitPathLevelAndParentIDs();
                    }

                    OpenCode.Assert(0 != m_saParentNames.GetSize());

                    int size = m_saParentNames.GetSize();
                    // Columns come first and rows second: vSA[c][i] is column c of row i, and each
                    // column gets one slot per ancestor name.
                    object[][] vSA = new object[3][];
                    for(int i = 0; i < 3; i++)
                    {
                        vSA[i] = new object[size];
                    }

                    String intlLang = m_InternalSession.GetIntlLanguage();
		    int parentID;
                    String name;
		    String localizedName;
                    for (int i = 0; i < size; i++)
                    {
			      // Pairs each name with its ID when the ID list is one longer. For a root folder
			      // with ID 42 named Jobs, the IDs are {0, 42} and the names are {Jobs}. Row 0
			      // therefore reads ID element 1, 42, and yields position 1, ID 42, name Jobs.
			      if (m_arParentIDs.GetSize() > m_saParentNames.GetSize())
			      {
			          parentID = XPConvert.ToInteger(m_arParentIDs.GetElement(i+1));
		      }
			      else
			      {
			          parentID = XPConvert.ToInteger(m_arParentIDs.GetElement(i));
			      }
			      
                        name = XPConvert.ToString(m_saParentNames.GetElement(i));
			      // The lookup uses class 20, the same value GetClassID returns, keyed by the
			      // ancestor's ID; a null result keeps the stored name.
			      localizedName = PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(m_InternalSession, 20, parentID, 0, intlLang);
			      if (localizedName != null)
			      {
			          name = localizedName;
			      }
			      int iOne = i+1;
			      vSA[0][i] = iOne;
			      vSA[1][i] = parentID;
			      vSA[2][i] = name;
                    }

                    // The three IDs in metaData are passed to PTQueryResult together with the
                    // three columns built above, in the same order.
                    int[] metaData = new int[3];
                    metaData[0] = 131072;
                    metaData[1] = 1;
                    metaData[2] = 16;
                    IPTQueryResult spQR = (IPTQueryResult) new PTQueryResult(metaData, vSA);

                    return spQR;
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetPathAsQueryResult"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Returns the ancestor IDs as an array, deriving them first when the list is empty. For a
		/// root folder this gives {0, own ID}; other folders get whatever QueryFolderIDPaths placed
		/// in the list.
		/// </summary>
		public virtual object[] GetParentIDs()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    //Is Path stale?
                    if(0 == m_arParentIDs.GetSize())
                    {
                        InitPathLevelAndParentIDs();
                    }

                    OpenCode.Assert(0 != m_arParentIDs.GetSize());

                    return m_arParentIDs.ToArray();
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetParentIDs"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Level 0 is read as not yet derived. Deriving sets 1 for a root folder, while other
		/// folders take the level from the catalog's path query.
		/// </summary>
		public virtual int GetFolderLevel()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    //Is Path stale?
                    if(0 == m_lFolderLevel)
                    {
                        InitPathLevelAndParentIDs();
                    }

                    return m_lFolderLevel;
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetFolderLevel"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Returns the sort default as two outer entries of one element each: [0][0] is the
		/// property ID and [1][0] the direction. For a new folder that is {{16}, {1}}.
		/// </summary>
		public virtual object[][] GetDefaultOrderBy()
        {
            try
            {
                object[][] vSA = new object[2][];
                for(int i = 0; i < 2; i++)
                {
                    vSA[i] = new object[1];
                }

                object oField;
                object oOrderByAsc;

                // Both fields are copied under one lock, so a concurrent SetDefaultOrderBy cannot
                // yield a field from one call and a direction from another.
                lock (GetSynchronizeLock())
                {
                    oField = m_lDefaultOrderBy;
                    oOrderByAsc = m_lDefaultOrderByAsc;
                }

                vSA[0][0] = oField;
                vSA[1][0] = oOrderByAsc;
                return (object[][])vSA;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetDefaultOrderBy"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Takes the same layout GetDefaultOrderBy returns; {{16}, {0}}, for example, sorts by
		/// property 16 descending. Edit access is checked first. The property ID must appear in the
		/// admin folder schema and the direction must be 0 or 1. Failures are passed to
		/// ThrowException with the same error code.
		/// </summary>
		public virtual void SetDefaultOrderBy(object[][] vsaValue)
        {
            try
            {
                CheckForEditAccess();

                // The message calls vsaValue[0].Length the row count and vsaValue.Length the
                // column count. A valid value has two outer entries, each of length one.
                if( 1 != vsaValue[0].Length || 2 != vsaValue.Length)
                {
                    string strError = "PTAdminFolder::put_DefaultOrderBy must take in a 1x2 array.  " +
                                      "Input: row = " + vsaValue[0].Length + ", col = " + vsaValue.Length;
                    ThrowException(strError, -2147024809);
                }

                object oField = vsaValue[0][0];
                object oOrderByAsc = vsaValue[1][0];

                int lFieldID = XPConvert.ToInteger(oField);

                // The ID is checked against the same schema that GetOrderBy later searches when it
                // turns the default into an ORDER BY column.
                PTAdminCatalog.AdminCatalogObjPropInfo[] pSchema = PTAdminCatalog.GetAdminFolderSchema();
                bool bFound = false;
                for (int i = 0; !bFound && i < pSchema.Length; i++)
                {
                    if(pSchema[i].nPropID == lFieldID)
                        bFound = true;
                }
                if (!bFound)
                {
                    ThrowException("Error: " + lFieldID + " is not a valid value for the DefaultOrderBy property of folders", -2147024809);
                }

                int lOrderByAsc = XPConvert.ToInteger(oOrderByAsc);
                if (1 != lOrderByAsc && 
                    0 != lOrderByAsc)
                {
                    ThrowException("PTAdminFolder::put_DefaultOrderBy ordering must be PT_ORDERBY_ASCENDING or PT_ORDERBY_DESCENDING", -2147024809);
                }

                // SetDirty runs inside the same lock as both assignments, so the modification
                // stamps match this change.
                lock (GetSynchronizeLock())
                {
                    m_lDefaultOrderBy = lFieldID;
                    m_lDefaultOrderByAsc = lOrderByAsc;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetDefaultOrderBy", "vsaValue", vsaValue});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual IPTAdminCatalog GetAdminCatalog()
        {
            try
            {
                return m_AdminCatalog;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetAdminCatalog"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }

		public virtual int GetParentFolderID()
        {
            try
            {
                return m_lParentFolderID;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetParentFolderID"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }

		/// <summary>
		/// Counts subfolders with the QUERY_SUBFOLDERS_COUNT template. The folder ID is bound at
		/// parameter 0 and the current user at parameter 1. An empty result set gives 0; otherwise
		/// the value is column N of the first row. An unstored folder is passed to ThrowException
		/// before any query runs.
		/// </summary>
		public virtual int QuerySubfoldersCount()
        {
            IOKDBCursor spCursor;
            IOKDBResultSet spResultSet;

            try
            {
                if(IsNewFolder())
                {
                    ThrowException("Subfolders can only exist after the folder is stored.", -2147024891);
                }

                lock (GetSynchronizeLock())
                {
                    spCursor = GetInternalSession().CreateCursor(AdminPkgSQL.GetQuery("QUERY_SUBFOLDERS_COUNT"));
                    spCursor.SetInt(0, GetObjectID());
                    spCursor.SetInt(1, GetInternalSession().GetSessionInfo().GetCurrentUserID());
                    spResultSet = spCursor.Open(1);

                    if(spResultSet.IsEmpty())
                    {
                        return 0;
                    }

                    return  spResultSet.GetRow(0).GetInt("N"); 
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.QuerySubfoldersCount"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Rejects unstored folders and forwards the call to InternalQuerySubfolders. The parameter
		/// order changes on the way: the filter moves ahead of skip and max rows, and the order-by
		/// value moves to the end.
		/// </summary>
		public virtual IPTQueryResult QuerySubfolders(int lPropIDMask, int lDepth, object vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter)
        {
            try
            {

                if(IsNewFolder())
                {
                    ThrowException("Subfolders can only exist after the folder is stored.", -2147024891);
                }

                return InternalQuerySubfolders(lPropIDMask, lDepth, vQueryFilter, lSkipRows, lMaxRows, vOrderBy);
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[13] {"PTAdminFolder.QuerySubfolders", "lPropIDMask", lPropIDMask, "lDepth", lDepth, "vOrderBy", vOrderBy, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "vQueryFilter", vQueryFilter});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }

		/// <summary>
		/// Boxes the int and calls the object overload. GetOrderBy treats any non-null value that
		/// is not an object[][] as a request for the folder's default sort.
		/// </summary>
		public virtual IPTQueryResult QuerySubfolders(int lPropIDMask, int lDepth, int vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter)
        {
            try
            {
                object objOrderBy = vOrderBy;
                return QuerySubfolders(lPropIDMask, lDepth, objOrderBy, lSkipRows, lMaxRows, vQueryFilter);
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[13] {"PTAdminFolder.QuerySubfolders", "lPropIDMask", lPropIDMask, "lDepth", lDepth, "vOrderBy", vOrderBy, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "vQueryFilter", vQueryFilter});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// A true bSecureCountOnly is passed to ThrowException before anything else, followed by
		/// the new-folder check. Only the folder ID is bound. InvertToPortalResultSet converts the
		/// rows into the object[][] shape that PTQueryResult takes, and two metadata entries are
		/// passed alongside.
		/// </summary>
		public virtual IPTQueryResult QueryObjectsCount(bool bSecureCountOnly)
        {
            IOKDBCursor spCursor;
            IOKDBResultSet spResultSet;

            try
            {
                if(bSecureCountOnly)
                    ThrowException("In 5.0, bSecureCountOnly = TRUE is not supported", -2147467263);

                if(IsNewFolder())
                {
                    ThrowException("Admin Folders can have objects in them only after the folder is stored.", -2147024891);
                }

                spCursor = GetInternalSession().CreateCursor(AdminPkgSQL.GetQuery("QUERY_OBJECTS_COUNT"));
                spCursor.SetInt(0, GetObjectID());
                spResultSet = spCursor.Open(-1);

                int[] metaData = new int[2];
                metaData[0] = 2;
                metaData[1] = 4096; 

                object[][] resultObject = Global.InvertToPortalResultSet(spResultSet);

                return new PTQueryResult(metaData, resultObject);
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.QueryObjectsCount", "bSecureCountOnly", bSecureCountOnly});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Lists the objects contained in the folder. The secure template also binds the current
		/// user at parameter 1; the nonsecure one binds only the folder ID. Unlike the count query,
		/// no new-folder check is made here. Export reads column 1 of each row as the object ID and
		/// column 2 as the class ID.
		/// </summary>
		public virtual IPTQueryResult QueryObjects(bool bSecureCountOnly)
        {
            try
            {
                string strSQL = "";
                IOKDBCursor spCursor = null;

                if(bSecureCountOnly)
                {
                    strSQL = AdminPkgSQL.GetQuery("QUERY_OBJECTS_SECURE");
                    spCursor = GetInternalSession().CreateCursor(strSQL);
                    spCursor.SetInt(0, GetObjectID());
                    spCursor.SetInt(1, GetInternalSession().GetSessionInfo().GetCurrentUserID());
                }
                else
                {
                    strSQL = AdminPkgSQL.GetQuery("QUERY_OBJECTS_NONSECURE");
                    spCursor = GetInternalSession().CreateCursor(strSQL);
                    spCursor.SetInt(0, GetObjectID());
                }

                IOKDBResultSet resultSet = spCursor.Open(-1);
                
                int[] metaData = new int[2];
                metaData[0] = 2;
                metaData[1] = 1;

                object[][] resultObject = Global.InvertToPortalResultSet(resultSet);
                
                IPTQueryResult result = (IPTQueryResult) new PTQueryResult(metaData, resultObject);
                return result;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.QueryObjects", "bSecureCountOnly", bSecureCountOnly});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual int GetJobType()
        {
            try
            {
                return m_lJobType;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetJobType"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Only job types 0 through 3 are accepted. Any other value throws before the field or the
		/// dirty flag changes.
		/// </summary>
		public virtual void SetJobType(int lJobType)
        {
            try
            {
                lock(GetSynchronizeLock())
                {
                    switch (lJobType)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                            m_lJobType = lJobType;
                            break;
                        default:
                            throw ThrowException("PTAdminFolder::SetJobType: Unknown job type.", -2147024809);
                    }

                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetJobType", "lJobType", lJobType});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual int GetFolderType()
        {
            try
            {
                return m_lFolderType;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetFolderType"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Rights are checked against the current session user's activity rights, not the access
		/// level captured at construction. The field is assigned only after the branch for the
		/// requested value passes.
		/// </summary>
		public virtual void SetFolderType(int lFolderType)
        {
            InternalSession internalSession = GetInternalSession();
            try
            {
                lock(GetSynchronizeLock())
                {
                    switch (lFolderType)
                    {
                        case 0:
                            // Type 0 requires activity right 2 and type 1 requires activity right
                            // 4.
                            if(!internalSession.GetSessionInfo().CheckForActivityRight(2))
                            {
                                throw ThrowException("Error in PTAdminFolder::SetFolderType. Current user " +
                                    "cannot change folder type to ADMINFOLDER because " +
                                    "user does not have right to create admin folders.", -2147024891);
                            }
                            break;
                        case 1:
                            if(!internalSession.GetSessionInfo().CheckForActivityRight(4))
                            {
                                throw ThrowException("Error in PTAdminFolder::SetFolderType. Current user " +
                                    "cannot change folder type to COMMUNITYFOLDER because " +
                                    "user does not have right to create communities.", -2147024891);
                            }
                            break;
                        default:
                            //Check the SubPortAdmin Right
                            if(!internalSession.GetSessionInfo().CheckForActivityRight(21))
                            {
                                throw ThrowException("Error in PTAdminFolder::SetFolderType. Current user " +
                                    "cannot attach subportals to admin folders because " +
                                    "user does not have right to create subportals.", -2147024891);
                            }

                            //Check user has select access to the subportal
                            IPTObjectManager spBaseManager = internalSession.GetSession().GetSubPortals();
                            if(!spBaseManager.IsObjectAccessible(lFolderType, 
                                                                 internalSession.GetSessionInfo().GetCurrentUserID(), 
                                                                 3))
                            {
                                throw ThrowException("Error in PTAdminFolder::SetFolderType. Current user " +
                                    "does not have select access on subportal in order to attach subportal of id = " + 
                                    lFolderType + " to this folder", -2147024891);
                            }
                            break;
                    }

                    m_lFolderType = lFolderType;

                    SetDirty(true);
                }
                
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetFolderType", "lFolderType", lFolderType});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// A new folder (ID 0) can be stored without a lock, but a stored folder needs this
		/// instance to hold one. Nothing is written unless GetDirty reports a change, including a
		/// change only in the ACL. SetDirty(true) runs first so the modifying user and time are
		/// stamped at store time, and the catalog also receives whether SetName changed the name.
		/// </summary>
		public virtual void Store()
        {
            try
            {
                lock(GetSynchronizeLock())
                {
                    if(0 != GetObjectID() && null == m_spLock)
                    {
                        ThrowException("The admin folder is currently not locked. Please lock it before storing.", -2147205112);
                    }

                    if(GetDirty())
                    {
                        SetDirty(true);

                        m_AdminCatalog.StoreAdminFolder(this, m_bNameChanged);
                    }
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.Store"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }



		/// <summary>
		/// Releases the lock taken by LockObject and clears the field. A folder that was never
		/// stored is refused, because GetLockState reports such a folder as state 2 without a lock.
		/// </summary>
		public virtual void UnlockObject()
        {
            try
            {
                lock(GetSynchronizeLock())
                {
                    OpenCode.Assert(null != m_spLock);

                    if(IsNewFolder())
                    {
                        throw ThrowException("PTAdminFolder::UnlockObject: This folder has not been saved yet and therefore cannot be unlocked.", -2147467259);
                    }

                    if(null != m_spLock)
                    {
                        m_spLock.UnlockObject();
                        m_spLock = null;
                    }
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.UnlockObject"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Returns true when this instance now holds the lock, or when the folder is new and needs
		/// none (state 2). A lock already held by this instance is passed to ThrowException.
		/// Otherwise, edit access is checked and a lock is requested for class 20 and this object
		/// ID; a null lock from PTObjectLock gives false.
		/// </summary>
		public virtual bool LockObject()
        {
            try
            {
                bool bDone = false;

                lock (GetSynchronizeLock())
                {
                    if(1 == GetLockState())
                    {
                        ThrowException("Admin Folder already locked.", -2147205113);
                    }

                    if(2 == GetLockState())
                    {
                        bDone = true;
                        return bDone;
                    }

                    CheckForEditAccess();

                    OpenCode.Assert(null == m_spLock);

                    m_spLock = PTObjectLock.LockObject(GetInternalSession(), GetClassID(), GetObjectID());

                    if(null == m_spLock)
                    {
                        bDone = false;
                        return bDone;
                    }

                    bDone = true;
                }

                return bDone;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.LockObject"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Three states: 1 means this instance holds a lock, 2 means the folder is new (ID 0), 0
		/// means the folder is stored but unlocked. The lock field is tested first, so a folder
		/// holding a lock reports 1 whatever its ID.
		/// </summary>
		public virtual int GetLockState()
        {
            int ret;

            if(null != m_spLock)
            {
                ret = 1;
            }
            else if(0 == GetObjectID())
            {
                ret = 2;
            }
            else
            {
                ret = 0;
            }

            return ret;
        }


		/// <summary>
		/// Loads the ACL from the catalog by object ID on the first call and returns the cached
		/// list afterwards. Loading it means GetDirty and SetDirty start including the ACL's dirty
		/// flag.
		/// </summary>
		public virtual IPTAccessList GetACL()
        {
            try
            {
                lock(GetSynchronizeLock())
                {
                    if(null == m_spACL)
                    {
                        m_spACL = m_AdminCatalog.GetACL(m_lObjectID);
                    }
                }

                return m_spACL;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetACL"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Returns the level passed to the constructor; it is not re-evaluated against the current
		/// ACL.
		/// </summary>
		public virtual int GetAccessLevel()
        {
            try
            {
                return m_lUserAccessLevel;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetAccessLevel"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual int GetLastModifiedBy()
        {
            try
            {
                return m_lLastModifiedByUserID;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetLastModifiedBy"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual int GetObjectID()
        {
            try
            {
                return m_lObjectID;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetObjectID"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual int GetOwnerID()
        {
            try
            {
                return m_lOwnerID;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetOwnerID"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// The public session is reached through the internal session that created the folder.
		/// </summary>
		public virtual IPTSession GetSession()
        {
            try
            {
                return m_InternalSession.GetSession();
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetSession"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Thin alias kept alongside GetServerContextSettings; both go through the same switch.
		/// </summary>
		public virtual int GetSettings(int Setting)
        {
            return GetServerContextSettings(Setting);
        }
		/// <summary>
		/// Setting 1 reports the unique-naming flag as 1 or 0. Setting 3 reports 1 when a loaded
		/// ACL is dirty and 0 when it is clean or not loaded. Setting 2 and every other value throw
		/// with the requested setting number in the message.
		/// </summary>
		public virtual int GetServerContextSettings(int Setting)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    switch (Setting)
                    {
                        case 1:
                            return m_bUniqueNaming? 1 : 0;

                        case 3:
                            return null != m_spACL ? (((IPTPersist) m_spACL).GetDirty() ? 1 : 0) : 0;

                        case 2:
                        default:
                            throw ThrowException("PTAdminFolder::GetServerContextSettings: Unsupported server context setting = " + Setting, -2147024809);
                    }
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.GetServerContextSettings", "Setting", Setting});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Requires edit access; the new owner ID is stored as given, and the old one is not
		/// consulted.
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
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetOwnerID", "lOwner", lOwner});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Alias that forwards to SetServerContextSettings.
		/// </summary>
		public virtual void SetSettings(int Setting, int vValue)
        {
            SetServerContextSettings(Setting, vValue);
        }
		/// <summary>
		/// Only setting 1 is handled, and any nonzero value turns unique naming on. Other settings
		/// are passed to ThrowException. SetDirty(true) runs after the switch.
		/// </summary>
		public virtual void SetServerContextSettings(int Setting, int vValue)
        {
            try
            {

                lock (GetSynchronizeLock())
                {
		    int nValue = vValue;
                    switch (Setting)
                    {
                        case 1:
			     m_bUniqueNaming = nValue == 0 ?  false : true ;
                            break;
                        default:
                            ThrowException("Unsupported server context setting.", -2147024809);
                            break;
                    }
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[5] {"PTAdminFolder.SetServerContextSettings", "Setting", Setting, "vValue", vValue});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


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
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetLastModifiedBy", "lObjectID", lObjectID});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// The ID can be written only once. A new folder with ID 0 can be set to 57, for example,
		/// but a second call with any value reaches ThrowException because the field is no longer
		/// 0. Once the ID is set, IsNewFolder is false and GetLockState no longer returns 2.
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
                    else
                    {
                        ThrowException("Cannot set the object ID more than once.", -2147467259);
                    }

                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetObjectID", "lObjectID", lObjectID});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Class 20 is also the literal used for localized-string lookups, subfolder migration
		/// references and scheduled jobs, and Import compares it with the class ID on the element.
		/// </summary>
		public virtual int GetClassID()
        {
            return 20;
        }

		/// <summary>
		/// This getter and the three setters and getters below that say "Not implemented" always
		/// end in an exception.
		/// </summary>
		public virtual int GetAdminFolderID()
        {
            try
            {
                throw ThrowException("Not implemented", -2147467263);
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetAdminFolderID"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual XPDateTime GetCreated()
        {
            try
            {
                return m_dtCreated;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetCreated"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual String GetImageUUID()
        {
            try
            {
                throw ThrowException("Not implemented", -2147467263);
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetImageUUID"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual XPDateTime GetLastModified()
        {
            try
            {
                return m_dtLastModified;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetLastModified"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Created on the first call from the session, class, ID, access level, name and
		/// description as they are then, and cached afterwards. Export and Import both go through
		/// this instance.
		/// </summary>
		public virtual IPTObjectProperties GetObjectProperties()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if(null == m_ObjectProperties)
                    {
                        m_ObjectProperties = new PTObjectProperties(GetInternalSession(), 
                            GetClassID(), 
                            GetObjectID(), 
                            GetAccessLevel(), 
                            m_LocalizedObject.GetName(),
                            m_LocalizedObject.GetDescription());
                    }

                    return m_ObjectProperties;
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetObjectProperties"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual void SetAdminFolderID(int parm1)
        {
            try
            {
                throw ThrowException("Not implemented", -2147467263);
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetAdminFolderID", "parm1", parm1});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual void SetImageUUID(string parm1)
        {
            try
            {
                throw ThrowException("Not implemented", -2147467263);
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetImageUUID", "parm1", parm1});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Edit access is required. Dates whose millisecond value is at or below
		/// Global.INVALID_DATE are passed to ThrowException.
		/// </summary>
		public virtual void SetLastModified(XPDateTime dtLastModified)
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    if (dtLastModified.GetTimeInMilliSeconds() <= Global.INVALID_DATE.GetTimeInMilliSeconds())
                    {
                        ThrowException("Invalid date value: "+dtLastModified, -2147024809);
                    }

                    m_dtLastModified = dtLastModified;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetLastModified", "dtLastModified", dtLastModified});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// The localization getters below delegate to the PTLocalizable helper under the folder
		/// lock, so they observe the helper only between complete setter calls.
		/// </summary>
		public virtual String GetDescription()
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
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetDescription"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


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
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetIsLocalized"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual String GetLocalizedDescription()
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
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetLocalizedDescription"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual object[][] GetLocalizedDescriptions()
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
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetLocalizedDescriptions"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual String GetLocalizedName()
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
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetLocalizedName"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual object[][] GetLocalizedNames()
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
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetLocalizedNames"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual String GetName()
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
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetName"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual String GetPrimaryLang()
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
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetPrimaryLang"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Always true; Export and Import decide whether to write or read translations from
		/// GetIsLocalized instead.
		/// </summary>
		public virtual bool GetSupportsLocalization()
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetSupportsLocalization"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Edit access is checked before the lock is taken; the description itself is stored by the
		/// localizable helper.
		/// </summary>
		public virtual void SetDescription(String bstrDescription)
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {
                    m_LocalizedObject.SetDescription(bstrDescription);
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetDescription", "bstrDescription", bstrDescription});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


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
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetIsLocalized", "bIsLocalized", bIsLocalized});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual void SetLocalizedDescriptions(object[][] arrLocalizedDescriptions)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_LocalizedObject.SetLocalizedDescriptions(arrLocalizedDescriptions);
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetLocalizedDescriptions", "arrLocalizedDescriptions", arrLocalizedDescriptions});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual void SetLocalizedNames(object[][] arrLocalizedNames)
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
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetLocalizedNames", "arrLocalizedNames", arrLocalizedNames});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Validates, normalises and stores a new name, then patches the cached path. The length
		/// rule applies to the untrimmed input, so anything over 255 characters is rejected even
		/// when trimming would shorten it. An unchanged name returns early without marking the
		/// folder dirty.
		/// </summary>
		public virtual void SetName(String bstrName)
        {
            try
            {
                CheckForEditAccess();

                lock (GetSynchronizeLock())
                {

                    if (bstrName == null || bstrName.Length == 0 || bstrName.Length > 255)
                    {
                        throw ThrowException("Invalid name.", -2147024809);
                    }

                    string bstrTrimmed = XPStringUtility.Trim(bstrName);
                    // Newline, tab and backslash are passed to VerifyValidName as the characters
                    // the name may not contain; the backslash also separates path segments.
                    Global.VerifyValidName(bstrTrimmed, 255, "\n\t\\");
                    //clean the denied chars
                    bstrTrimmed = Global.Replace(bstrTrimmed, '[', '(');
                    bstrTrimmed = Global.Replace(bstrTrimmed, ']', ')');
                    bstrTrimmed = Global.Replace(bstrTrimmed, '^', '\'');

                    // The comparison uses the normalised name, so input that differs only in the
                    // replaced or trimmed characters counts as unchanged.
                    if (0 == m_LocalizedObject.GetName().CompareTo(bstrTrimmed))
                    {
                        return;
                    }

                    logger.Info("PTAdminFolder::SetName: old name = {0}, new name = {1}, name is changed", 
                                m_LocalizedObject.GetName(), bstrTrimmed);

                    m_LocalizedObject.SetName(bstrTrimmed);
                    // Setting the flag tells Store to pass a rename to the catalog.
                    m_bNameChanged = true;
                    SetDirty(true);

                    //fix the path
                    if(!m_strPath.Equals(""))
                    {
                        XPArrayList arTemp = new XPArrayList();
                        PTAdminCatalog.ParseFolderPath(m_strPath, arTemp);
                        XPStringBuilder xbsTemp = new XPStringBuilder();
			int nSize = arTemp.GetSize() - 1;
                        for (int i = 0; i < nSize; i++)
                        {
                            xbsTemp.Append(arTemp.GetElement(i));
                        }
                        //replace the last one
                        xbsTemp.Append("\\").Append(bstrTrimmed);
                        m_strPath = xbsTemp.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetName", "bstrName", bstrName});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual void SetPrimaryLang(String bstrPrimaryLang)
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
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetPrimaryLang", "bstrPrimaryLang", bstrPrimaryLang});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Writes the folder into a new migration element. The BASE element carries the UUID,
		/// class, name, description, created date, localization flag, language and owner reference,
		/// plus ACLs, object properties and translations when they are requested. The PTADMINFOLDER
		/// element carries path, sort defaults, job type, folder type and contained references.
		/// Import reads the same layout, so element and field names must change in both places
		/// together.
		/// </summary>
		public virtual IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
        {
            IPTMigrationElement spME;
            bool storing = true;

            try
            {
                lock (GetSynchronizeLock())
                {
                    //Create an XML document
                    spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());

                    // If PT_MIGRATEFLAG_EXPORT_ACLS flag is 1, We export ACLs. if 0, We don't.
                    // If PT_MIGRATEFLAG_EXPORT_EOD flag is 1,  We export EOD. if 0, We don't.
                    bool bExportACLs = PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_EXPORT_ACLS", 1) == 0 ? false : true;
                    // Flags missing from the configuration bag default to 1, so ACLs and extended
                    // object data are exported unless explicitly turned off.
                    bool bExportEODA = PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_EXPORT_EOD", 1) == 0 ? false : true;

                    PTAdminFolder spAdminFolder = this;

                    // Export requires state 1: a new, unlocked folder (state 2) is refused here
                    // even though Import accepts it.
                    if(1 != spAdminFolder.GetLockState())
                    {
                        throw ThrowException("PTAdminFolder::Export(): Please lock the object before exporting it.", -2147024891);
                    }

                    spME.BeginComplexElement("BASE", storing);

                    //object Guid
                    MigrationHelpers.PXSTRING_SAVE(spME, gx_bstrAdminFolder_Prop_UUID, m_strObjectUUID);

                    //object class ID as XML attribute
                    int nClassID = GetClassID();
                    spME.SetClassID(nClassID);

                    MigrationHelpers.PXSTRING_SAVE(spME, "NAME", GetName());
                    MigrationHelpers.PXSTRING_SAVE(spME, "DESCRIPTION", GetDescription());
                    MigrationHelpers.PXDATE_SAVE(spME, "CREATED", GetCreated());
                    MigrationHelpers.PXINT_SAVE(spME, "ISLOCALIZED", GetIsLocalized() ? 1 : 0);
                    MigrationHelpers.PXSTRING_SAVE(spME, "LANG", GetPrimaryLang());

                    int lOwnerId = spAdminFolder.GetOwnerID();

                    MigrationReference oOwnerRef = new MigrationReference();
                    oOwnerRef.SetDependencyType(9);
                    oOwnerRef.SetClassID(1);
                    // The owner is written as a reference with dependency type 9 and class 1
                    // rather than as a plain integer, and Import reads it back with
                    // PXOBJECTREFERENCE_LOAD.
                    oOwnerRef.SetObjectID(lOwnerId);
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "OWNERID", oOwnerRef);

                    // The parent folder ID goes on the element itself, not into the BASE
                    // properties.
                    spME.SetFolderID(m_lParentFolderID);

                    if(bExportACLs)
                    {
                        PTAccessList spACL = (PTAccessList) GetACL();
                        spACL.Export(spME);
                    }

                    if (bExportEODA)
                    {
                        PTObjectProperties spObjProps = (PTObjectProperties) GetObjectProperties();
                        spObjProps.Export(spME);
                    }

                    // Translations are written only for a localized folder. Names and descriptions
                    // each form a two-column array with LANG and LOCALSTRING fields, and a null
                    // array is omitted rather than written empty.
                    if (GetIsLocalized())
                    {
                        object[][] arrNames = GetLocalizedNames();
                        object[][] arrDescriptions = GetLocalizedDescriptions();
                        spME.BeginComplexElement("LOCALIZATION", storing);
                        string[] arrFieldNames = new string[2]{"LANG", "LOCALSTRING"};
                        // Save localized names.
                        if (null != arrNames)
                        {
                            MigrationHelpers.PXARRAY2D_SAVE(spME, "NAMES", "ITEM", arrFieldNames, arrNames);
                        }
                        // Save localized descriptions.
                        if (null != arrDescriptions)
                        {
                            MigrationHelpers.PXARRAY2D_SAVE(spME, "DESCRIPTIONS", "ITEM", arrFieldNames, arrDescriptions);
                        }
                        spME.EndComplexElement("LOCALIZATION");
                    }

                    spME.EndComplexElement("BASE");
                    spME.BeginComplexElement("PTADMINFOLDER", storing);

                    MigrationHelpers.PXSTRING_SAVE(spME, "PATH", m_strPath);
                    MigrationHelpers.PXINT_SAVE(spME, "DEFAULTORDERBY", m_lDefaultOrderBy);
                    MigrationHelpers.PXINT_SAVE(spME, "DEFAULTORDERBYASC", m_lDefaultOrderByAsc);
                    MigrationHelpers.PXINT_SAVE(spME, "JOBTYPE", m_lJobType);
                    MigrationHelpers.PXINT_SAVE(spME, "FOLDERTYPE", m_lFolderType);

                    //ADMINFOLDER specific properties export
                    if(1 == m_lFolderType)
                    {
                        // 1. save communities
                        //query objects count and call spAdminFolder.QueryObjects() to get the comms
                        IPTQueryResult spObjectIDList = QueryObjects( false );
                        int lResultSize = spObjectIDList.RowCount();
                        
                        if (lResultSize > 0)
                        {
                            //build migration array of object references
                            MigrationReference[] rgObjects = new MigrationReference[lResultSize];
                            
                            for (int i = 0; i < lResultSize; i++)
                            {
                                rgObjects[i] = new MigrationReference();
                                rgObjects[i].SetDependencyType(33);
                                rgObjects[i].SetClassID(spObjectIDList.ItemAsInt(i, 2));
                                rgObjects[i].SetObjectID(spObjectIDList.ItemAsInt(i, 1));
                            }
                            MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "COMMOBJECTS", rgObjects);
                        }

                        // 2. save subcomms
                        IPTQueryResult spObjectQR = QuerySubfolders(1,
                                            0,                                  // depth ignored
                                            null,                               // order by
                                            0, -1,                              // skip & max rows ignored
                                            null);                              // filter ignored

                        // Each direct subfolder becomes a reference of class 20, taking its ID
                        // from column 1 of the query result. Property mask 1 is one of the IDs
                        // InternalQuerySubfolders always returns.
                        int lResultSize2 = spObjectQR.RowCount();

                        if (lResultSize2 > 0)
                        {
                            //build migration array of object references
                            MigrationReference[] rgObjects = new MigrationReference[lResultSize2];
                            
                            for (int i = 0; i < lResultSize2; i++)
                            {
                                rgObjects[i] = new MigrationReference();
                                rgObjects[i].SetDependencyType(33);
                                rgObjects[i].SetClassID(20);
                                rgObjects[i].SetObjectID(spObjectQR.ItemAsInt(i, 1));
                            }
                            MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "SUBCOMMS", rgObjects);
                        }
                    }
                    else if (0 != m_lFolderType)
                    {
                        // export the ADMINFOLDERREF's subportalid to display subportal
                        MigrationReference spMigrationRef = new MigrationReference();
                        spMigrationRef.SetDependencyType(33);
                        spMigrationRef.SetClassID(8);
                        spMigrationRef.SetObjectID(m_lFolderType);
                        MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "SUBPORTALID", spMigrationRef);
                    }

                    spME.EndComplexElement("PTADMINFOLDER");

                    return spME;
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.Export", "spMigrationConfigBag", spMigrationConfigBag});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual int GetObjectClass()
        {
            try
            {
                return 20;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetObjectClass"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		public virtual String GetObjectUUID()
        {
            try
            {
                return m_strObjectUUID;
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.GetObjectUUID"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Reads the layout Export writes. The folder must be locked by this instance or still be
		/// new. Name, description, owner, language and translations go through the public setters,
		/// so those with edit-access checks apply them here too. Path, sort defaults, job type and
		/// folder type are assigned directly to the fields, without the range and rights checks of
		/// SetJobType or SetFolderType. The folder is marked dirty at the end but not stored.
		/// </summary>
		public virtual void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    bool bStoring = false;
                    // For Deep Copy
                    //     If PT_MIGRATEFLAG_IMPORT_ACLS flag is 1, We import ACLs. if 0, We don't.
                    //     If PT_MIGRATEFLAG_IMPORT_EOD flag is 1,  We import EOD. if 0, We don't.
                    bool bImportACLs = PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_IMPORT_ACLS", 1) == 0 ? false : true;
                    // As in Export, missing flags count as 1.
                    bool bImportEODA = PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_IMPORT_EOD", 1) == 0 ? false : true;

                    PTAdminFolder spAdminFolder =  this;

                    if((1 != spAdminFolder.GetLockState() 
                         && 2 != spAdminFolder.GetLockState()))
                    {
                        throw ThrowException("PTAdminFolder::Import(): Please lock the object before importing it.", -2147024891);
                    }

                    // check ACL access rights when overwriting PT_MIGRATEFLAG_IMPORT_ACLS
                    if (bImportACLs)
                    {
                        int lAccessLevel = spAdminFolder.GetAccessLevel();
                        if (15 > lAccessLevel)
                            throw ThrowException("Error in PTAdminFolder::Import. User does not have admin access on folder id = " 
                                + GetObjectID() + " to import ACLs.)", -2147024891);
                    }

                    spME.BeginComplexElement("BASE", bStoring);

                    // The GUID is taken from the element only for a new folder; an existing folder
                    // keeps its own UUID.
                    if(2 == spAdminFolder.GetLockState())
                    {
                        // object Guid
                        m_strObjectUUID = MigrationHelpers.PXSTRING_LOAD(spME, gx_bstrAdminFolder_Prop_UUID, "");
                    }

                    //import the BASE props
                    int nClassID = GetClassID();
                    // The element's class must equal 20; otherwise the import throws before any
                    // property changes.
                    if(nClassID != spME.GetClassID())
                    {
                        throw ThrowException("PTAdminFolder::Import(): ClassID of instantiated object does not match persisted value!", -2147467259);
                    }

                    String strVal;
                    int lVal;

                    strVal = MigrationHelpers.PXSTRING_LOAD(spME, "NAME", "");
                    // SetName applies its trimming, character replacement and validation, so an
                    // exported name can be stored in normalised form.
                    SetName(strVal);

                    strVal = MigrationHelpers.PXSTRING_LOAD(spME, "DESCRIPTION", "");
                    SetDescription(strVal);

                    // The created date is assigned directly, with a fresh XPDateTime when the
                    // element has none.
                    m_dtCreated = MigrationHelpers.PXDATE_LOAD(spME, "CREATED", new XPDateTime());

                    lVal = MigrationHelpers.PXINT_LOAD(spME, "ISLOCALIZED", 0);
                    SetIsLocalized(1 == lVal);

                    strVal = MigrationHelpers.PXSTRING_LOAD(spME, "LANG", "EN");
                    SetPrimaryLang(strVal);

                    spAdminFolder = this;
                    //ownership
                    MigrationReference spMigrationRef = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "OWNERID");
                    // An owner reference with object ID 0 is replaced by the current user.
                    lVal = spMigrationRef.GetObjectID();

                    if(lVal == 0)
                    {
                        // !!Important to check for default user, Owner field should never be null!!
                        lVal = GetInternalSession().GetSessionInfo().GetCurrentUserID();
                    }
                    spAdminFolder.SetOwnerID(lVal);

                    if (bImportACLs)
                    {
                        PTAccessList spACL = (PTAccessList) spAdminFolder.GetACL();
                        spACL.Import(spME, GetInternalSession());
                    }

                    if (bImportEODA)
                    {
                        PTObjectProperties spObjProps = (PTObjectProperties) GetObjectProperties();
                        spObjProps.Import(spME);
                    }

                    // If it's localized, loading localized names and localized properties
                    if (GetIsLocalized())
                    {
                        object[][] arrNames = null;
                        object[][] arrDescriptions = null;
                        spME.BeginComplexElement("LOCALIZATION", bStoring);
                        string[] arrFieldNames = new string[2]{"LANG", "LOCALSTRING"};
                        if (spME.ChildElementExists("NAMES"))
                        {
                            arrNames = MigrationHelpers.PXARRAY2D_LOAD(spME, "NAMES", "ITEM", arrFieldNames);
                        }
                        if (spME.ChildElementExists("DESCRIPTIONS"))
                        {
                            arrDescriptions = MigrationHelpers.PXARRAY2D_LOAD(spME, "DESCRIPTIONS", "ITEM", arrFieldNames);
                        }
                        // Both setters run even when an array is absent, in which case null is
                        // passed to the localizable helper.
                        SetLocalizedNames(arrNames);
                        SetLocalizedDescriptions(arrDescriptions);
                        spME.EndComplexElement("LOCALIZATION");
                    }

                    spME.EndComplexElement("BASE");
                    spME.BeginComplexElement("PTADMINFOLDER", bStoring);

                    //import ADMINFOLDER properties
                    m_strPath = MigrationHelpers.PXSTRING_LOAD(spME, "PATH", "");
                    
                    m_lDefaultOrderBy = MigrationHelpers.PXINT_LOAD(spME, 
                        "DEFAULTORDERBY",
                        16);

                    lVal = MigrationHelpers.PXINT_LOAD(spME, "DEFAULTORDERBYASC", 1);
                    m_lDefaultOrderByAsc = lVal;

                    m_lJobType = MigrationHelpers.PXINT_LOAD(spME, 
                                    "JOBTYPE",
                                    0);

                    m_lFolderType = MigrationHelpers.PXINT_LOAD(spME,
                                    "FOLDERTYPE",
                                    0);

                    // Mirrors Export: any folder type other than 0 and 1 is replaced by the object
                    // ID from the SUBPORTALID reference.
                    if(1 != m_lFolderType && 0 != m_lFolderType)
                    {
                        // get subportal id from ADMINFOLDERREF element
                        MigrationReference spSubportalRef = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "SUBPORTALID");
                        m_lFolderType = spSubportalRef.GetObjectID();
                    }

                    spME.EndComplexElement("PTADMINFOLDER");

                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[5] {"PTAdminFolder.Import", "spME", spME, "spMigrationConfigBag", spMigrationConfigBag});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Replaces the GUID unconditionally and marks the folder dirty, with no lock-state or
		/// access check.
		/// </summary>
		public virtual void SetObjectUUID(String bstrUUID)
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
                string strDescription = Global.DescribeFuncForError(e, new object[3] {"PTAdminFolder.SetObjectUUID", "bstrUUID", bstrUUID});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		// Wrappers for IPTStorable

		public virtual void StoreObject() // DO NOT RENAME
        {
            // Locks a stored but unlocked folder when needed, stores it, then always calls
            // UnlockObject. A folder already locked by this instance stays locked through Store
            // and is unlocked afterwards, and a new folder is stored without locking first.
            IPTServerContext spCtx;

            try
            {
                lock (GetSynchronizeLock())
                {
                    spCtx = this;

                    if(0 == spCtx.GetLockState())
                    {
                        spCtx.LockObject();
                    }

                    ((IPTStorable)spCtx).Store();

                    spCtx.UnlockObject();
                }
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.StoreObject"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }



		/// <summary>
		/// The current user ID is read before impersonating user 1. The job is scheduled through
		/// the impersonated session, but with the original user, class 20 and this folder's ID.
		/// </summary>
		public virtual int ScheduleImmediateJob() // DO NOT RENAME
        {
            try
            {
                //Capsule use current user
                int lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
                //impersonate admin user
                IPTSession spgxIPTSesstionAdmin = m_InternalSession.ImpersonateUser(1);

                InternalSession internalSession = ((PTSession)spgxIPTSesstionAdmin).GetInternalSession();

                return PTScheduler.ScheduleImmediateJob(internalSession, 
                                                        20, 
                                                        m_lObjectID, 
                                                        lUserID);
            }
            catch (Exception e)
            {
                string strDescription = Global.DescribeFuncForError(e, new object[1] {"PTAdminFolder.ScheduleImmediateJob"});
                //LOG ERROR
                logger.Warn(e, strDescription);
                throw XPException.GetInstance(strDescription, e);
            }
        }


		/// <summary>
		/// Always throws, whatever its arguments.
		/// </summary>
		public virtual IXPPropertyBag PerformOperationEx(String bstrOperationUUID, IPTSession pSession) // DO NOT RENAME
        {
            throw ThrowException("PerformOperationEx is deprecated", -2147205084);
        }



		//#region Utilities/Internal Helpers

		public virtual bool IsNewFolder()
        {
            // ID 0 is the only test for a folder that has never been stored.
            return 0 == GetObjectID();
        }



		/// <summary>
		/// Builds and runs the subfolder query for depth 0 or 1. The requested mask is adjusted:
		/// fixed IDs are added first, sort columns are ORed in, and some bits are cleared. The rest
		/// is expanded into columns by ParsePropIDMask. The filter is appended with AND and its
		/// parameters are bound after the folder and user IDs. Result rows are localized, and the
		/// property ID list describes the columns in order.
		/// </summary>
		public virtual IPTQueryResult InternalQuerySubfolders(int lPropIDMask, int lDepth, object[][] vQueryFilter, int lSkipRows, long lMaxRows, object vOrderBy)
        {
            // Other depths are passed to ThrowException.
            if(lDepth != 0 && lDepth != 1)
            {
                ThrowException("PTAdminFolder::QuerySubfolders: querying subfolders is allowed only at depths 0 and 1", -2147024809);
            }

            XPStringBuilder strOrderBy = new XPStringBuilder();
            // Returns the sort property IDs ORed together; adding them to the mask makes the sort
            // columns part of the select list.
            int nExtraCols = GetOrderBy(PTAdminCatalog.GetAdminFolderSchema(), vOrderBy, m_lDefaultOrderBy, m_lDefaultOrderByAsc, strOrderBy);

            lPropIDMask |= nExtraCols;

            // Bit 65536 is removed from the mask before the columns are expanded.
            lPropIDMask &= ~65536;

            XPArrayList arParsedPropIDsColumns = new XPArrayList();
            XPArrayList arParsedPropIDsPropIDs = new XPArrayList();

            //these properties are always required by the caller (QueryFolder)
            lPropIDMask &= ~25;
            // 25 is 1|8|16, the same three IDs added here, so ParsePropIDMask does not list them
            // again. They lead the property ID list in the order 1, 16, 8, ahead of the parsed
            // properties.
            arParsedPropIDsPropIDs.Add(1);
            arParsedPropIDsPropIDs.Add(16);
            arParsedPropIDsPropIDs.Add(8);

            if(lDepth > 0)
            {
                // For depth 1, IDs 0 and 131072 are added to the ID list after the fixed three.
                // Bit 131072 is removed from the mask and bit 1048576 is set instead.
                lPropIDMask &= ~131072;
                arParsedPropIDsPropIDs.Add(0);
                arParsedPropIDsPropIDs.Add(131072);
                lPropIDMask |= 1048576;
            }

            XPArrayList arADOParams = new XPArrayList();
            // Filter parameters go into arADOParams in placeholder order; they are bound from
            // cursor index 2 onward, after the folder ID and the user ID.
            string strQueryFilter = ParseQueryFilter(PTAdminCatalog.GetAdminFolderSchema(), vQueryFilter, arADOParams);

            if(strQueryFilter.Length > 0)
            {
                //append AND to the query filter string
                strQueryFilter = "AND " + strQueryFilter;
            }

            // Bit 8192 is cleared just before the mask is expanded into columns.
            lPropIDMask &= ~8192;

            // The object ID column, if requested, gets DISTINCT, and columns outside the main
            // table are allowed.
            ParsePropIDMask(lPropIDMask, arParsedPropIDsColumns, arParsedPropIDsPropIDs, true, false);

            XPStringBuilder strColumnList = new XPStringBuilder();
            OpenCode.Assert(arParsedPropIDsColumns.GetSize() > 0 || 0 == lPropIDMask);
            for (int i = 0; i < arParsedPropIDsColumns.GetSize(); i++)
            {
                // Each column is prefixed with ", " because the templates splice the list after
                // columns they already select.
                strColumnList.Append(", ").Append(arParsedPropIDsColumns.GetElement(i));
            }

            string strSQL;
            if(lDepth > 0)
            {
                int lFolderLevel = GetFolderLevel();
                OpenCode.Assert(lFolderLevel > 0);

                XPStringBuilder strDepthFilter = new XPStringBuilder();
                // For folder level L and depth 1, this produces afip.FolderLevel = L+1 OR
                // afip.FolderLevel = L+2. For L = 2 that is levels 3 and 4.
                strDepthFilter.Append("afip.FolderLevel = ").Append(1 + lFolderLevel);
                for (int i = 1; i <= lDepth; i++)
                {
                    strDepthFilter.Append(" OR afip.FolderLevel = ").Append(i + 1 + lFolderLevel);
                }

                // Seven tokens for the depth template, in template order: L+1, the column list,
                // L+1, L, the level filter, the AND-prefixed query filter, and L+1 again.
                string[] argv = {
                    XPConvert.ToString(lFolderLevel + 1),
                        strColumnList.ToString(),
                        XPConvert.ToString(lFolderLevel + 1),
                        XPConvert.ToString(lFolderLevel),
                        strDepthFilter.ToString(),
                        strQueryFilter,
                        XPConvert.ToString(lFolderLevel + 1)};
                strSQL = Global.ReplaceTokens(AdminPkgSQL.GetQuery("QUERY_SUBFOLDERS_INCL_DEPTH"), argv);
            }
            else
            {
                // The depth-0 template takes three tokens: the column list, the query filter and
                // the ORDER BY text.
                strSQL = Global.ReplaceTokens(AdminPkgSQL.GetQuery("QUERY_SUBFOLDERS"),
                    strColumnList.ToString(),
                    strQueryFilter,
                    strOrderBy.ToString());
            }
            IOKDBCursor spCursor = GetInternalSession().CreateCursor(strSQL);
            spCursor.SetInt(0, GetObjectID());
            spCursor.SetInt(1, GetInternalSession().GetSessionInfo().GetCurrentUserID());
            for(int i=0; i<arADOParams.GetSize(); i++)
            {
                Global.AddParameterToCursor(spCursor, arADOParams.GetElement(i), i+2);
            }

            // Skip rows are applied by the cursor; lMaxRows is not passed to it.
            IOKDBResultSet spResultSet = spCursor.Open(-1, lSkipRows);

            object[][] vSA = Global.InvertToPortalResultSet(spResultSet);

            if (lDepth > 0)
            {
                // Remove returned rows which aren't children in case virtual links exist
                vSA = PTFolder.CheckForInvalidSubfoldersinQR(vSA, arParsedPropIDsPropIDs, GetObjectID());
            }
            
            // The column whose property ID is 32 is found so it can be localized as the
            // description; otherwise only the default localization columns are passed.
            if (0 != (lPropIDMask & 32))
            {
                // figure out which column has the description in it
                int nDescCol = -1;
                for(int i = 0; i <= arParsedPropIDsPropIDs.GetSize(); i++) {
                    if(32 == XPConvert.ToInteger(arParsedPropIDsPropIDs.GetElement(i))) {
                        nDescCol = i;
                        break;
                    }
                }

                if(-1 == nDescCol)
                {
                    logger.Warn("ERROR in PTAdminFolder::InternalQuerySubfolders, description col not found!  Continuing without localizing Description.");
            
                    // We should never get here
                    PTLocalizedStrings.LocalizeColumnInArray(vSA, 
                        20, 
                        0,
                        2,
                        1, 
                        GetInternalSession());
                }
                else
                {
                    PTLocalizedStrings.LocalizeColumnInArray(vSA, 
                        20, 
                        0,
                        2,
                        1, 
                        nDescCol,
                        GetInternalSession());
                }
            }
            else
            {
                PTLocalizedStrings.LocalizeColumnInArray(vSA, 
                    20, 
                    0,
                    2,
                    1, 
                    GetInternalSession());
            }
            
            // Column property IDs, the extra sort column bits and the rows are combined into the
            // result.
            IPTQueryResult spQR = (IPTQueryResult) new PTQueryResult(com.dalrilia.server.impl.core.Global.ConvertToIntArray(arParsedPropIDsPropIDs), nExtraCols, vSA, false);
            
            ((com.dalrilia.openkernel.log.IOKLogger) logger).Info("PTAdminFolder::InternalQuerySubfolders.");
            return spQR;
        }


		/// <summary>
		/// Appends the ORDER BY text and returns the property IDs it sorts by, ORed together, or 0
		/// when vPropID is null. An object[][] value must hold a 1x2 pair, property ID then
		/// direction. Any other non-null value uses the folder defaults. Suppose the caller asks
		/// for {{P}, {0}}, with P a schema ID other than 16 and the default 16 ascending. The text
		/// becomes " ORDER BY colP DESC, col16 ASC" and the return value is P|16.
		/// </summary>
		public virtual int GetOrderBy(PTAdminCatalog.AdminCatalogObjPropInfo[] pSchema, object vPropID, int lDefaultOrderBy, int lDefaultOrderByAsc, XPStringBuilder strOrderBy)
        {
            int ret = 0;

            if (null == vPropID)
            {
                return ret;
            }
            
            int lField;
            int lOrderByAsc;

            object[][] vSA = vPropID as object[][];
            if(null == vSA)
            {
                lField = lDefaultOrderBy;
                lOrderByAsc = lDefaultOrderByAsc;
            }
            else
            {
                // The messages below print the opposite length from the one each check tests.
                if(1 != vSA[0].Length)
                {
                    ThrowException("PTAdminFolder::GetOrderBy: vPropID arg doesn't have correct number of rows.  Expected 1, but was " + vSA.Length, -2147024809);
                }
                if(2 != vSA.Length)
                {
                    ThrowException("PTAdminFolder::GetOrderBy: vPropID arg doesn't have correct number of columns.  Expected 2, but was " + vSA[0].Length, -2147024809);
                }
                object oTmp0 = vSA[0][0];
                object oTmp1 = vSA[1][0];

                lField = XPConvert.ToInteger(oTmp0);
                lOrderByAsc = XPConvert.ToInteger(oTmp1);
            }
      
            int i = 0;
            // The loop stops at the first schema match because ret becomes nonzero; a property ID
            // not in the schema leaves ret at 0 and adds no text.
            while (0 == ret && i < pSchema.Length) 
            {
                if (pSchema[i].nPropID == lField)
                {
                    string pszOrderType;
                    switch(lOrderByAsc)
                    {
                        case 0:
                            pszOrderType = "DESC";
                            break;
                        default:
                            pszOrderType = "ASC";
                            break;
                    }
                    ret =  pSchema[i].nPropID;

                    string strEncapsulatorPrefix = "";
                    string strEncapsulatorSuffix = "";
                    // String columns are wrapped in the database-specific sort prefix and suffix
                    // from AdminPkgSQL; other types are written bare.
                    if(typeof(string) == pSchema[i].vtPropType)
                    {
                        strEncapsulatorPrefix = AdminPkgSQL.GetQuery("DB_FUNC_STRING_SORT_PREFIX", true);
                        strEncapsulatorSuffix = AdminPkgSQL.GetQuery("DB_FUNC_STRING_SORT_SUFFIX", true);
                    }
                    strOrderBy.Append(" ORDER BY ").Append(strEncapsulatorPrefix).Append(pSchema[i].pszTableColumn).Append(strEncapsulatorSuffix).Append(" ").Append(pszOrderType);
                    break;
                }
                i++;
            }
            
            // The folder default is added as a secondary key, or as the only key when the
            // requested one was not found. When it equals the requested property, it is not
            // repeated.
            if (0 != lDefaultOrderBy && lDefaultOrderBy != ret)
            {
                bool bFound = false;
                i = 0;
                while(!bFound && i < pSchema.Length)
                {
                    if (pSchema[i].nPropID == lDefaultOrderBy)
                    {
                        string pszOrderType;
                        switch(lDefaultOrderByAsc)
                        {
                            case 0:
                                pszOrderType = "DESC";
                                break;
                            default:
                                pszOrderType = "ASC";
                                break;
                        }
                        if (0 == ret)
                        {
                            ret = pSchema[i].nPropID;
                            strOrderBy.Append(" ORDER BY " + pSchema[i].pszTableColumn + " " + pszOrderType);
                        }
                        else
                        {
                            ret |= pSchema[i].nPropID;
                            strOrderBy.Append(", " + pSchema[i].pszTableColumn + " " + pszOrderType);
                        }
                        bFound = true;
                    }
                    i++;
                }
            }
            return ret;
        }


		/// <summary>
		/// Converts the filter array into a SQL fragment joined with AND, with a ? placeholder per
		/// value, and appends the values to arADOParams in the same order. A null filter returns an
		/// empty string, and InternalQuerySubfolders then adds no AND.
		/// </summary>
		public virtual string ParseQueryFilter(PTAdminCatalog.AdminCatalogObjPropInfo[] pSchema, object[][] vsaQueryFilter, XPArrayList arADOParams)
        {
            // QUERYFILTER ARRAY FORMAT
            //      Required to be a 2D array with 3 columns, each having the same number of rows.
            //      Row: One row per "clause".
            //      Column 0: "PropID" of column to be filtered.
            //      Column 1: "Filter Operation" to be performed on that column.
            //      Column 2: "Filter Value" to compare the data in the column.
            // arADOParams receives all filter parameters.

            // v_t        | v_t                        | v_t
            //------------|------------------------    |---------------------------
            // Int32      |  Filter Operation          | <Same as the Property being filtered> (See Note 1)
            //------------|----------------------------|---------------------------
            // 1          | PT_FILTEROP_EQUAL          | X
            // 2          | PT_FILTEROP_NOTEQUAL       | X
            // 3          | PT_FILTEROP_GREATER        | X
            // 4          | PT_FILTEROP_GREATEREQUAL   | X
            // 5          | PT_FILTEROP_LESS           | X
            // 6          | PT_FILTEROP_LESSEQUAL      | X
            // 7          | PT_FILTEROP_CONTAINS       | String
            // 8          | PT_FILTEROP_STARTSWITH     | String
            // 9          | PT_FILTEROP_ISNULL         | VT_NULL
            // 10         | PT_FILTEROP_ISNOTNULL      | VT_NULL
            // 13         | PT_FILTEROP_IN             | Array of X
            //
            // Note 1: The "Same as the Property" statement means that, if the property being filtered
            // is a string, you are required to pass in a String filter.  If the property is Datetime,
            // you are required to pass in a DateTime filter, etc.
            //
            // The filtering operations on columns are AND'ed into the final query.


            XPStringBuilder strFilter = new XPStringBuilder();
            if(null == vsaQueryFilter)
            {
                return "";
            }

            // The row count comes from column 0, so each of the three columns needs at least as
            // many entries as column 0.
            int lRows = vsaQueryFilter[0].Length;
            int lCols = vsaQueryFilter.Length;
        
            if(3 != lCols)
            {
                ThrowException("ERROR in PTAdminFolder::ParseQueryFilter: Query filters are required to be 3 column safearrays, but input is " + lCols, -2147024809);
            }
            
            for(int i = 0; i < lRows; i++)
            {
                object oTmp;
                oTmp = vsaQueryFilter[0][i];
                int lPropID = XPConvert.ToInteger(oTmp);

                oTmp = vsaQueryFilter[1][i];
                int lFilterOp = XPConvert.ToInteger(oTmp);

                // Make sure the PropID that is passed in is mapped to this Object Type
                int j = 0;
                // The property ID must be in the schema; a miss throws with the 1-based clause
                // number in the message.
                while (j < pSchema.Length)
                {
                    if (pSchema[j].nPropID == lPropID)
                    {
                        break;
                    }
                    j++;
                }

            
                if (j == pSchema.Length)
                {
                    throw ThrowException("ERROR in PTAdminFolder::ParseQueryFilter: Clause " + (i + 1) + " of the query filter contains an " 
                        + "invalid column (propid = " + lPropID + ")", -2147024809);
                }
             
                // Check to make sure that this column can be filtered by this filter op
                com.dalrilia.server.impl.core.Global.ValidateQueryFilterOp(pSchema[j].vtPropType, lFilterOp);


                object oValue = null;

                // Make sure that the value filter op pair is correct. in most cases, it should make sure 
                // that the "value" matches the vt of the column
                if (10 != lFilterOp && 9 != lFilterOp)
                {
                    oValue = vsaQueryFilter[2][i];
                    
                    if(13 != lFilterOp)
                    {
                        if(oValue != (object) pSchema[j].vtPropType)
                        {
                            if(!(oValue.GetType() == pSchema[j].vtPropType))
                            {
                                //return error
                                throw ThrowException("ERROR in PTAdminFolder::ParseQueryFilter: QueryFilter Error: incompatible comparison value (vt=" 
                                    + oValue + ") in filter statement with property ID " + lPropID + " (vt=" + pSchema[j].vtPropType + ").", -2147204347);
                            }
                        }
                    }
                }                

                XPStringBuilder strClause = new XPStringBuilder();
                switch(lFilterOp)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    {
                        strClause.Append(pSchema[j].pszTableColumn)
                                 .Append(" ")
                                 .Append(com.dalrilia.server.impl.core.Global.GetOperatorString(lFilterOp))
                                 .Append(" ?");
                        arADOParams.Add(oValue);
                        break;
                    }
                    // Ops 7 and 8 bind the value wrapped in % on both sides, so a value of abc is
                    // bound as %abc%.
                    case 7:
                    case 8:
                    {
                        OpenCode.Assert(oValue is string);

                        XPStringBuilder filterValue = new XPStringBuilder();
                        filterValue.Append("%").Append(oValue).Append("%");
                        strClause.Append(pSchema[j].pszTableColumn)
                                 .Append(" ")
                                 .Append(com.dalrilia.server.impl.core.Global.GetOperatorString(lFilterOp))
                                 .Append(" ?");
                        arADOParams.Add(filterValue.ToString());
                        break;
                    }
                    case 9:
                    case 10:
                    {
                        strClause.Append(pSchema[j].pszTableColumn)
                                 .Append(" ")
                                 .Append(com.dalrilia.server.impl.core.Global.GetOperatorString(lFilterOp));
                        break;
                    }
                    // Each element gets its own placeholder. An IN list with three values becomes
                    // "col IN (?,?,?)" and adds three parameters; an empty list or a non-array
                    // value is passed to ThrowException.
                    case 13:
                    {
                        if(! (oValue is Object[]))
                        {
                            ThrowException("Invalid value for IN operations. Must be a 1D SAFEARRAY.", -2147467259);
                        }
                        object[] vsa = (object[]) oValue;
                        if(0 == vsa.Length)
                        {
                            ThrowException("Empty IN list found.", -2147467259);
                        }

                        XPStringBuilder strInList = new XPStringBuilder();
                        for(int k = 0; k < vsa.Length; k++)
                        {
                            if(0 == strInList.GetLength())
                            {
                                strInList.Append("?");
                            }
                            else
                            {
                                strInList.Append(",?");
                            }
                            
                            object oParam = vsa[k];
                            arADOParams.Add(oParam);
                        }

                        strClause.Append(pSchema[j].pszTableColumn).Append(" IN (").Append(strInList.ToString()).Append(")");
                        break;
                    }
                    default:
                    {
                        ThrowException("ParseQueryFilter error: Filterop (" + lFilterOp + ") not supported.", -2147024809);
                        break;
                    }
                }

                // The first clause is written bare and the following ones are prefixed with " AND
                // ".
                if(strFilter.GetLength() == 0)
                    strFilter.Append(strClause.ToString());
                else
                    strFilter.Append(" AND ").Append(strClause.ToString());

            }

            return strFilter.ToString();
        }


		#region Internal Logic and Utilities

        /// <summary>
        /// Derives path, level and ancestor lists when any one of them is missing, so a folder
        /// loaded from a bag gets all three rebuilt on the first path request. A folder with parent
        /// 0 is a root: path backslash plus name, level 1, IDs {0, own ID}, names {own name}. Any
        /// other folder takes its path from column 65536 and its level from column 131072 of the
        /// catalog's path query, which also fills both lists.
        /// </summary>
        private void InitPathLevelAndParentIDs()
        {
            //Load path for folder
            lock(GetSynchronizeLock())
            {
                if((null == m_strPath || ("").Equals(m_strPath))
                    || (0 == m_lFolderLevel)
                    || (0 == m_arParentIDs.GetSize())
                    )
                {
                    if(0 == m_lParentFolderID)
                    {
                        //Root level folder
                        m_strPath = "\\"+GetName();
                        m_lFolderLevel = 1; // 1 based level
                        m_arParentIDs.Add(0);
                        m_arParentIDs.Add(GetObjectID());

                        m_saParentNames.Add(GetName());
                    }
                    else
                    {
                        IPTQueryResult spQR = m_AdminCatalog.QueryFolderIDPaths(GetObjectID(), m_arParentIDs, m_saParentNames);
                        m_strPath = spQR.ItemAsString(0, 65536);
                        m_lFolderLevel = spQR.ItemAsInt(0, 131072);
                    }
                }
            }
        }


		/// <summary>
		/// Expands a property mask into column names and a parallel list of property IDs, in schema
		/// order. When bUseOnlyMainTable is true, schema entries without bAllowIns are skipped.
		/// </summary>
		public virtual void ParsePropIDMask(int lPropIDs, XPArrayList arColumns, XPArrayList arPropIDs, bool bUniqueObjID, bool bUseOnlyMainTable)
        {
            PTAdminCatalog.AdminCatalogObjPropInfo[] pSchema = PTAdminCatalog.GetAdminFolderSchema();
            for (int i = 0; i < pSchema.Length; i++)
            {
                if (bUseOnlyMainTable && !pSchema[i].bAllowIns) 
                {
                    continue;	// We're only getting stuff from the main table
                }   
    
                if ((lPropIDs & pSchema[i].nPropID) != 0)
                {
                    // the following test implements histroical dbms behavior: all strings of max size larger 255
                    // chars are treated as lobs
                    if ((typeof(string) == pSchema[i].vtPropType) && pSchema[i].nMaxSize > 255)
                    {
                        // A string property longer than 255 is spread over numbered columns. With
                        // nMaxSize 1000, for example, cLobCols is 1 + 999/255 = 4, giving col1 to
                        // col4, each recorded with the same property ID.
                        int cLobCols = 1 + (pSchema[i].nMaxSize - 1) / 255;
                        for(int k = 1; k <= cLobCols; k++) {
                            string pszColName = pSchema[i].pszTableColumn + k;
                            arColumns.Add(pszColName);
                            arPropIDs.Add(pSchema[i].nPropID);
                        }
                    }
                    else 
                    {
                        string pszColumn;

                        // The object ID column gets DISTINCT only when bUniqueObjID is true.
                        if (pSchema[i].bIsObjectID && bUniqueObjID)
                            pszColumn = "DISTINCT " + pSchema[i].pszTableColumn;
                        else
                            pszColumn = pSchema[i].pszTableColumn;
                        arColumns.Add(pszColumn);
                        arPropIDs.Add( pSchema[i].nPropID);
                    }
                }
            }
        }


		public virtual InternalSession GetInternalSession()
        {
            return m_InternalSession;
        }


		/// <summary>
		/// The access level captured at construction must be at least 7; a lower level goes to
		/// ThrowException.
		/// </summary>
		public virtual void CheckForEditAccess()
        {
            if (7 > m_lUserAccessLevel)
            {
                ThrowException("ERROR in PTAdminFolder::CheckForEditAccess: Access denied: User does not have Edit access level to this Admin Folder.", -2147024891);
            }
        }


		#endregion
    }
}
