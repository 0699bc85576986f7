/*
 * Keeps one authentication source as a persisted server object: its provider, synchronization,
 * folder, group and default-profile settings. Serialize saves and loads these through a property
 * bag, and Export and Import copy them to and from migration elements, turning stored IDs into
 * object references. Setters take the object lock and mark the object dirty, and several refuse to
 * change the source whose server context ID is 1. Initialize builds the provider object from the
 * provider identifier, the config bag and an optional web service, and GetProvider rebuilds it
 * while the object is dirty. Static helpers query users, groups and web services, and two upgrade
 * steps share a static provider table: QueryParametersRequiredForUpgrade records which package
 * paths are needed, and PerformUpgrade later reads those paths back.
 */
using System;
using System.IO;

using Guid = System.Guid;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.users.providers;

namespace com.dalrilia.server.impl.users
{
	/// <summary>
	/// Array settings leave the object only as copies and enter it only as copies. The three
	/// default profile arrays and the full sync group list can therefore change only through this
	/// class's setters, Serialize and Import. The config bag is different: GetProviderInfo hands
	/// out the stored instance itself.
	/// </summary>
	public class PTAuthSource : PTBaseObject, IPTAuthSource
	{
		
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTAuthSource));
		
		/// <summary>
		/// Provider type codes. Each value is also the index of its entry in s_arrProviders, and
		/// the upgrade code relies on that when it writes expressions such as
		/// s_arrProviders[PT_AUTH_PROVIDER_NTLM].
		/// </summary>
		private const int PT_AUTH_PROVIDER_RAP = 0;
		private const int PT_AUTH_PROVIDER_NTLM = 1;
		private const int PT_AUTH_PROVIDER_AD = 2;
		private const int PT_AUTH_PROVIDER_LDAP = 3;
		private const int PT_AUTH_PROVIDER_PT = 4;
		/// <summary>
		/// Result for a stored provider identifier that matches no entry in s_arrProviders. It has
		/// no table entry of its own, so both upgrade switch statements send it to their default
		/// branch.
		/// </summary>
		private const int PT_AUTH_PROVIDER_UNKNOWN = 5;
		
		// Dependent Objects.
		private IAuthProvider m_Provider = null;
		
		// Database Stored Properties.
		private int m_AuthPartnerID = 0;
		/// <summary>
		/// Written and read under the AUTHTYPE key by Serialize, Export and Import, but no accessor
		/// in this class exposes or changes it.
		/// </summary>
		private int m_AuthType = 3;
		private System.String m_ProviderCLSID = null;
		/// <summary>
		/// Batch size. SetBulkCopyNum accepts only 10 through 1000 inclusive, and this default sits
		/// at the upper bound; Serialize and Import load the value without that range check.
		/// </summary>
		private int m_BulkCopyNum = 1000;
		/// <summary>
		/// ID of the user whose profile is copied to new users when the default profiles map is
		/// off. Export writes it as a reference with class 1, the same class it uses for the user
		/// IDs of the map.
		/// </summary>
		private int m_DefaultProfileForNewUsers = 3;
		/// <summary>
		/// The three map arrays are index-aligned: entry i of the group array selects entry i of
		/// the folder array in GetDefaultFolderGivenGroupMemberships. Serialize checks that the
		/// group and user arrays have equal lengths when it loads with the map enabled.
		/// </summary>
		private System.Object[] m_DefaultProfilesFolderIDs = null;
		private System.Object[] m_DefaultProfilesGroupIDs = null;
		private System.Object[] m_DefaultProfilesUserIDs = null;
		/// <summary>
		/// Group IDs that Export and Import carry as group references with class 2. Replacing them
		/// through either SetFullSyncGroups overload also raises m_bClearUserGroupSignatures.
		/// </summary>
		private System.Object[] m_FullSyncGroups = null;
		private int m_DeletedGroupFolderID = 0;
		/// <summary>
		/// Defaults to -1 rather than 0. Serialize uses -1 as its load default, and Import treats a
		/// loaded -1 as no value and keeps the current one.
		/// </summary>
		private int m_DeletedUserFolderID = - 1;
		private int m_EveryoneGroupID = 0;
		private int m_NewGroupFolderID = 0;
		private int m_NewUserFolderID = 0;
		/// <summary>
		/// SetPrefixString and SetProviderInfo keep this in step with the RAP_AUTH_CATEGORY entry
		/// of m_BagConfig. CreateRemoteUser puts it in front of the login name of each user it
		/// makes.
		/// </summary>
		private System.String m_PrefixString = "";
		/// <summary>
		/// Provider configuration handed to the provider in Initialize. Initialize, Export,
		/// GetProviderInfo and SetPrefixString each create an empty bag when this is null before
		/// they use it.
		/// </summary>
		private IXPPropertyBag m_BagConfig = null;
		/// <summary>
		/// SetProviderCLSID only ever lowers this to 2, when the chosen provider does not implement
		/// ISyncProvider. Other values come only from SetSupportsSync, Serialize or Import.
		/// </summary>
		private int m_SupportsSync = 1;
		private int m_SyncType = 2;
		private bool m_UseDefaultProfilesMap = false;
		private int m_WebServiceID = 0;
		/// <summary>
		/// Stored as 1 or 0 in the bag and in migration elements, and any non-zero loaded value
		/// reads back as true.
		/// </summary>
		private bool m_bImportCrossASMembers = false;
		private bool m_bClearUserGroupSignatures = false; // In case the config does not change use this to get the Job to query groups
        // Static members used for upgrade helper function.  
        private class ProvInfo
        {
            /// <summary>
            /// Same number as this entry's PT_AUTH_PROVIDER_ constant, which is also its index in
            /// s_arrProviders.
            /// </summary>
            internal int nProvID;
            /// <summary>
            /// Compared without regard to case against the PROVIDER column of each stored source
            /// during upgrade. createAuthWebService also uses the PT_AUTH_PROVIDER_RAP entry's
            /// value as the provider of the web services it creates.
            /// </summary>
            internal System.String sGUID;
            internal System.String sPackageName;
            /// <summary>
            /// The friendly name and file name serve only to build the prompt text for the package
            /// path parameter.
            /// </summary>
            internal System.String sFriendlyName;
            internal System.String sPTEFileName;
            /// <summary>
            /// Set by QueryParametersRequiredForUpgrade when at least one stored source will need
            /// this entry's package. The table is static, so the flags persist between calls and
            /// are cleared at the start of each scan.
            /// </summary>
            internal bool bFoundIt;
            /// <summary>
            /// Web service imported for this entry during PerformUpgrade. It is cached so later
            /// sources of the same type reuse it instead of importing the package again; 0 means
            /// not imported yet.
            /// </summary>
            internal int nWebServiceID;

            /// <summary>
            /// bFoundIt and nWebServiceID keep their default values here; only the upgrade methods
            /// set them.
            /// </summary>
            public ProvInfo(int _nProvID, System.String _sGUID, System.String _sPackageName, System.String _sFriendlyName, System.String _sPTEFileName)
            {
                nProvID = _nProvID;
                sGUID = _sGUID;
                sPackageName = _sPackageName;
                sFriendlyName = _sFriendlyName;
                sPTEFileName = _sPTEFileName;
            }
        }
        /// <summary>
        /// Entries must stay in the order of the PT_AUTH_PROVIDER_ constants, 0 through 4, because
        /// the upgrade code indexes this array with those constants. The scan never flags the
        /// entries whose package name is invalid, so no package path is requested for them.
        /// </summary>
        private static readonly ProvInfo[] s_arrProviders = new ProvInfo[]
                                                                   {
                                                                       new ProvInfo(PT_AUTH_PROVIDER_RAP, "{8F2AF072-EB29-42F1-9F81-EA871C95B252}", "invalid", "", "not applicable"), 
                                                                       new ProvInfo(PT_AUTH_PROVIDER_NTLM, "{D061D49F-8342-11D3-80EC-005004D6561E}", "ntlmAWSPackage", "AWS for Windows NTLM", "ntaws.pte"), 
                                                                       new ProvInfo(PT_AUTH_PROVIDER_AD, "{F0548959-8B6A-4C4D-AC26-35E8257A0830}", "adAWSPackage", "Dalrilia Identity Service for Active Directory", "DalriliaIdentityService-ActiveDirectory.pte"), 
                                                                       new ProvInfo(PT_AUTH_PROVIDER_LDAP, "{B3D7C321-6FB6-11D3-80D8-005004D6561E}", "ldapAWSPackage", "Dalrilia Identity Service for LDAP", "DalriliaIdentityService-LDAP.pte"), 
                                                                       new ProvInfo(PT_AUTH_PROVIDER_PT, "DALRILIA", "invalid", "", "")
                                                                   };

		//_________________________________________________________________________
		//COMMENT: Constructor
		//_________________________________________________________________________
        public PTAuthSource(IInternalManagedObjectServerContext sc, InternalSession internalSession)
            : base(sc, internalSession)
		{
			// New objects start with this placeholder name and an empty description until the
			// caller sets them.
			SetName("New Authentication Source");
			SetDescription("");
		}
		
		//_________________________________________________________________________
		//COMMENT: serialization
		//_________________________________________________________________________
		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			// Base class data passes through base.Serialize before the keys of this class, in both
			// the store and load directions.
			base.Serialize(spBag, bStoring);
			if (bStoring)
			{
				PTBasePersist.PXSTRING_SAVE(spBag, "PROVIDER", m_ProviderCLSID);
				PTBasePersist.PXINT_SAVE(spBag, "AUTHTYPE", m_AuthType);
				PTBasePersist.PXINT_SAVE(spBag, "SYNCTYPE", m_SyncType);
				PTBasePersist.PXINT_SAVE(spBag, "SUPPORTSSYNC", m_SupportsSync);
				PTBasePersist.PXINT_SAVE(spBag, "DEFAULTPROFILE", m_DefaultProfileForNewUsers);
				PTBasePersist.PXINT_SAVE(spBag, "EVERYONEGROUPID", m_EveryoneGroupID);
				PTBasePersist.PXINT_SAVE(spBag, "BULKCOPYNUM", m_BulkCopyNum);
				PTBasePersist.PXINT_SAVE(spBag, "AUTHPARTNER", m_AuthPartnerID);
				PTBasePersist.PXINT_SAVE(spBag, "NEWUSERFOLDERID", m_NewUserFolderID);
				PTBasePersist.PXINT_SAVE(spBag, "NEWGROUPFOLDERID", m_NewGroupFolderID);
				PTBasePersist.PXINT_SAVE(spBag, "DELETEDUSERFOLDERID", m_DeletedUserFolderID);
				PTBasePersist.PXINT_SAVE(spBag, "DELETEDGROUPFOLDERID", m_DeletedGroupFolderID);
				PTBasePersist.PXINT_SAVE(spBag, "WEBSERVICEID", m_WebServiceID);
				// Booleans are written as the integers 1 and 0 and read back by comparing with 0.
				PTBasePersist.PXINT_SAVE(spBag, "USEDEFAULTPROFILESMAP", (m_UseDefaultProfilesMap?1:0));
				PTBasePersist.PXARRAY1D_SAVE(spBag, "MAPDEFAULTPROFILESGROUPIDS", m_DefaultProfilesGroupIDs);
				PTBasePersist.PXARRAY1D_SAVE(spBag, "MAPDEFAULTPROFILESUSERIDS", m_DefaultProfilesUserIDs);
				PTBasePersist.PXARRAY1D_SAVE(spBag, "MAPDEFAULTPROFILESFOLDERIDS", m_DefaultProfilesFolderIDs);
				PTBasePersist.PXARRAY1D_SAVE(spBag, "FULLSYNCGROUPS", m_FullSyncGroups);
				// The config bag is written only when it exists. On load, a fresh empty bag is
				// passed as the default for this key.
				if (null != (System.Object) m_BagConfig)
				{
					PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "CONFIGPROPERTYBAG", m_BagConfig);
				}
				PTBasePersist.PXSTRING_SAVE(spBag, "IMAGEUUID", GetImageUUID());
				PTBasePersist.PXSTRING_SAVE(spBag, "PREFIXSTRING", m_PrefixString);
				PTBasePersist.PXINT_SAVE(spBag, "IMPORTCROSSASMEMBERS", (m_bImportCrossASMembers?1:0));
				// The key is written only while the flag is set, with the value 1. The load branch
				// never reads it back, so it reaches the stored data but not the in-memory object.
				if (m_bClearUserGroupSignatures)
				{
					PTBasePersist.PXINT_SAVE(spBag, "CLEARALLUSERGROUPSIGNATURES", 1);
				}
			}
			else
			{
				// Load defaults vary by key. Most integer keys fall back to the current field
				// value. The provider and prefix fall back to an empty string, and the folder,
				// partner and web service IDs fall back to fixed values equal to the field
				// initializers.
				m_ProviderCLSID = PTBasePersist.PXSTRING_LOAD(spBag, "PROVIDER", "");
				m_AuthType = PTBasePersist.PXINT_LOAD(spBag, "AUTHTYPE", m_AuthType);
				m_SyncType = PTBasePersist.PXINT_LOAD(spBag, "SYNCTYPE", m_SyncType);
				m_SupportsSync = PTBasePersist.PXINT_LOAD(spBag, "SUPPORTSSYNC", m_SupportsSync);
				m_DefaultProfileForNewUsers = PTBasePersist.PXINT_LOAD(spBag, "DEFAULTPROFILE", m_DefaultProfileForNewUsers);
				m_EveryoneGroupID = PTBasePersist.PXINT_LOAD(spBag, "EVERYONEGROUPID", m_EveryoneGroupID);
				m_BulkCopyNum = PTBasePersist.PXINT_LOAD(spBag, "BULKCOPYNUM", m_BulkCopyNum);
				m_AuthPartnerID = PTBasePersist.PXINT_LOAD(spBag, "AUTHPARTNER", 0);
				m_NewUserFolderID = PTBasePersist.PXINT_LOAD(spBag, "NEWUSERFOLDERID", 0);
				m_NewGroupFolderID = PTBasePersist.PXINT_LOAD(spBag, "NEWGROUPFOLDERID", 0);
				m_DeletedUserFolderID = PTBasePersist.PXINT_LOAD(spBag, "DELETEDUSERFOLDERID", - 1);
				m_DeletedGroupFolderID = PTBasePersist.PXINT_LOAD(spBag, "DELETEDGROUPFOLDERID", 0);
				m_WebServiceID = PTBasePersist.PXINT_LOAD(spBag, "WEBSERVICEID", 0);
				m_UseDefaultProfilesMap = (0 != PTBasePersist.PXINT_LOAD(spBag, "USEDEFAULTPROFILESMAP", 0));
				m_DefaultProfilesGroupIDs = PTBasePersist.PXARRAY1D_LOAD(spBag, "MAPDEFAULTPROFILESGROUPIDS", m_DefaultProfilesGroupIDs);
				m_DefaultProfilesUserIDs = PTBasePersist.PXARRAY1D_LOAD(spBag, "MAPDEFAULTPROFILESUSERIDS", m_DefaultProfilesUserIDs);
				m_DefaultProfilesFolderIDs = PTBasePersist.PXARRAY1D_LOAD(spBag, "MAPDEFAULTPROFILESFOLDERIDS", m_DefaultProfilesFolderIDs);
				if (m_UseDefaultProfilesMap)
				{
					// A null array counts as length 0, so a null group array with an empty user
					// array passes. For example, 2 group IDs with 3 user IDs fail the check.
					if ((m_DefaultProfilesGroupIDs == null ? 0 : m_DefaultProfilesGroupIDs.Length) != (m_DefaultProfilesUserIDs == null ? 0 : m_DefaultProfilesUserIDs.Length))
					{
						ThrowException("Auth source's default profiles map has been set incorrectly.  The array of user IDs must be the same length as the array of user group IDs and the array of folder IDs.", unchecked((int)0x80070057));
					}
					// A folder array that is missing or of the wrong length is rebuilt to the user
					// array's length. Example: user IDs [5, 6, 7], no folder IDs and
					// NewGroupFolderID 12 give folder IDs [12, 12, 12].
					if (m_DefaultProfilesUserIDs != null && (m_DefaultProfilesFolderIDs == null || m_DefaultProfilesFolderIDs.Length != m_DefaultProfilesUserIDs.Length))
					{
						// backwards compatibility, set all of the the folders to the newgroup folder.
						m_DefaultProfilesFolderIDs = new System.Object[m_DefaultProfilesUserIDs.Length];
						for (int i = 0; i < m_DefaultProfilesFolderIDs.Length; i++)
						{
							m_DefaultProfilesFolderIDs[i] = m_NewGroupFolderID;
						}
					}
				}
				m_FullSyncGroups = PTBasePersist.PXARRAY1D_LOAD(spBag, "FULLSYNCGROUPS", m_FullSyncGroups);
				// A new empty bag is created first and passed as the load default for
				// CONFIGPROPERTYBAG.
				m_BagConfig = PortalObjectsFactory.CreatePropertyBag();
				m_BagConfig = PTBasePersist.PXPROPERTYBAG_LOAD(spBag, "CONFIGPROPERTYBAG", m_BagConfig);
				m_PrefixString = PTBasePersist.PXSTRING_LOAD(spBag, "PREFIXSTRING", "");
                int imember = PTBasePersist.PXINT_LOAD(spBag, "IMPORTCROSSASMEMBERS", 0);
				m_bImportCrossASMembers = (imember == 0 ? false : true);
				// Initialize runs only after the provider identifier, config bag and web service
				// ID are loaded, because it builds the provider from all three. Any exception it
				// raises is not caught in Serialize.
				Initialize();
				// The image UUID is read straight from the bag. This call passes false as a second
				// argument, while SetProviderCLSID and Import use the one-argument form.
				SetImageUUID(spBag.ReadAsString("IMAGEUUID"), false);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get Auth Partner ID
		//_________________________________________________________________________
		public virtual int GetAuthPartnerID()
		{
			// Every public accessor wraps its body the same way: an exception is described with
			// the method name and arguments, logged as a warning, and rethrown as an XPException
			// that wraps the original.
			try
			{
				return m_AuthPartnerID;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetAuthPartnerID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}

		//_________________________________________________________________________
		//COMMENT: Get Bulk Copy Num
		//_________________________________________________________________________
		public virtual int GetBulkCopyNum()
		{
			try
			{
                // GetSynchronizeLock returns the same lock that the setters of this class take
                // around their changes.
                lock (GetSynchronizeLock())
				{
					return m_BulkCopyNum;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetBulkCopyNum");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get defaults profile for new users
		//_________________________________________________________________________
		public virtual int GetDefaultProfileForNewUsers()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return m_DefaultProfileForNewUsers;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetDefaultProfileForNewUsers");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get default profiles mapping for new users - return the folder ids array
		//_________________________________________________________________________
		public virtual System.Object[] GetDefaultProfilesMap_FolderIDs()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// Returns a newly allocated array, so writing into the result does not change
					// the stored map; a null field comes back as null.
					return ArrayCopy(m_DefaultProfilesFolderIDs);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetDefaultProfilesMap_FolderIDs");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get default profiles mapping for new users - return the group ids array
		//_________________________________________________________________________
		public virtual System.Object[] GetDefaultProfilesMap_GroupIDs()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return ArrayCopy(m_DefaultProfilesGroupIDs);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetDefaultProfilesMap_GroupIDs");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get default profiles mapping for new users - return the user ids array
		//_________________________________________________________________________
		public virtual System.Object[] GetDefaultProfilesMap_UserIDs()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return ArrayCopy(m_DefaultProfilesUserIDs);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetDefaultProfilesMap_UserIDs");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get DeletedGroupFolderID - folder id where deleted groups will be moved to
		//_________________________________________________________________________
		public virtual int GetDeletedGroupFolderID()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return m_DeletedGroupFolderID;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetDeletedGroupFolderID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get DeletedUserFolderID - folder id where deleted users will be moved to.  We don't use folder 0 by default.  Use -1 instead for root of repository.
		//_________________________________________________________________________
		public virtual int GetDeletedUserFolderID()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return m_DeletedUserFolderID;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetDeletedUserFolderID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get EveryoneGroupID
		//_________________________________________________________________________
		public virtual int GetEveryoneGroupID()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return m_EveryoneGroupID;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetEveryoneGroupID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: PutEveryoneGroupID
		//_________________________________________________________________________
		public virtual void PutEveryoneGroupID(int nGroupID)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// Same effect as SetEveryoneGroupID, with the error-logging wrapper added;
					// both mark the object dirty.
					m_EveryoneGroupID = nGroupID;
    				SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.PutEveryoneGroupID", "nGroupID", nGroupID);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}

		//_________________________________________________________________________
		//COMMENT: Get Full Sync Groups
		//_________________________________________________________________________
		public virtual System.Object[] GetFullSyncGroups()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// Returns a new array, so a caller cannot change the stored group list through
					// the result.
					return ArrayCopy(m_FullSyncGroups);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetFullSyncGroups");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get NewGroupFolderID - NewGroupFolderID is the common folder where auth groups are automatically added into
		//_________________________________________________________________________
		public virtual int GetNewGroupFolderID()
		{
			try
			{
				return m_NewGroupFolderID;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetNewGroupFolderID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get NewUserFolderID - NewUserFolderID is the common folder where auth users are automatically added into
		//_________________________________________________________________________
		public virtual int GetNewUserFolderID()
		{
			try
			{
				return m_NewUserFolderID;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetNewUserFolderID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get PrefixString
		//_________________________________________________________________________
		public virtual System.String GetPrefixString()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return m_PrefixString;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetPrefixString");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set PrefixString
		//_________________________________________________________________________
		public virtual void SetPrefixString(System.String sPrefixString)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// The prefix is mirrored into the config bag under RAP_AUTH_CATEGORY, and the
					// bag is created if needed. A null prefix stays null in the field but is
					// written to the bag as an empty string.
					m_PrefixString = sPrefixString;
					if (null == (System.Object) m_BagConfig)
					{
						m_BagConfig = PortalObjectsFactory.CreatePropertyBag();
					}
					m_BagConfig.Write("RAP_AUTH_CATEGORY", (m_PrefixString != null)?m_PrefixString:"");
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetPrefixString", "sPrefixString", sPrefixString);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get ProviderCLSID
		//_________________________________________________________________________
		public virtual System.String GetProviderCLSID()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return m_ProviderCLSID;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetProviderCLSID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get ProviderInfo Info
		//_________________________________________________________________________
		public virtual IXPPropertyBag GetProviderInfo()
		{
			 try
			 {
				 // The provider is built on first use, and the Initialize call in that path also
				 // creates the config bag if it is missing.
				 if (null == m_Provider)
				 {
					 Initialize();
				 }
				 if (null == (System.Object) m_BagConfig)
				 {
					 m_BagConfig = PortalObjectsFactory.CreatePropertyBag();
				 }
				 // The returned bag is the stored instance, not a copy, so changes the caller
				 // makes to it are written on the next store. Marking the object dirty here also
				 // makes the next GetProvider call rebuild the provider.
				 SetDirty(true);
				 return m_BagConfig;
			 }
			 catch (System.Exception e)
			 {
				 System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetProviderInfo");
				 logger.Warn(e, s);
				 throw XPException.GetInstance(s, e);
			 }
		}
		
		//_________________________________________________________________________
		//COMMENT: Get SupportsSync
		//_________________________________________________________________________
		public virtual int GetSupportsSync()
		{
			try
			{
				return m_SupportsSync;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetSupportsSync");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get SyncType
		//_________________________________________________________________________
		public virtual int GetSyncType()
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					return m_SyncType;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetSyncType");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get Use Default Profiles
		//_________________________________________________________________________
		public virtual bool GetUseDefaultProfilesMap()
		{
			try
			{
				return m_UseDefaultProfilesMap;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetUseDefaultProfilesMap");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get Web Service ID
		//_________________________________________________________________________
		public virtual int GetWebServiceID()
		{
			try
			{
				return m_WebServiceID;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetWebServiceID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set Auth Partner ID
		//_________________________________________________________________________
		public virtual void SetAuthPartnerID(int authPartnerID)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					m_AuthPartnerID = authPartnerID;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetAuthPartnerID", "authPartnerID", authPartnerID);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set Bulk Copy Num
		//_________________________________________________________________________
		public virtual void SetBulkCopyNum(int bulkCopyNum)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// Accepts 10 through 1000 inclusive. For example, 9 and 1001 are both rejected
					// before the field is changed or the object is marked dirty.
					if (bulkCopyNum < 10 || bulkCopyNum > 1000)
					{
						throw ThrowException("Number of items to involve in a bulk copy must be greater than 10 and less than 1000.", unchecked((int)0x80070057));
					}
					m_BulkCopyNum = bulkCopyNum;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetBulkCopyNum", "bulkCopyNum", bulkCopyNum);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set default defaults profile for new users
		//_________________________________________________________________________
		public virtual void SetDefaultProfileForNewUsers(int defaultProfileForNewUsers)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// The object whose server context ID is 1 is refused; IsValidAuthSource also
					// treats ID 1 as always present. With no server context the check is skipped.
					// SetProviderCLSID, SetSupportsSync and SetSyncType repeat the same check.
					IPTServerContext sc = GetServerContext();
					if (null != (System.Object) sc)
					{
						int nObjID = sc.GetObjectID();
						if (nObjID == 1)
						{
							throw ThrowException("Cannot modify built-in authentication source.", unchecked((int)0x80070005));
						}
					}
					
					m_DefaultProfileForNewUsers = defaultProfileForNewUsers;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetDefaultProfileForNewUsers", "defaultProfileForNewUsers", defaultProfileForNewUsers);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set defaults profiles mapping for new users
		//_________________________________________________________________________
		public virtual void SetDefaultProfilesMap(System.Object[] defaultProfilesGroupIDs, System.Object[] defaultProfilesUserIDs, System.Object[] defaultProfilesFolderIDs)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// Each array is stored as a copy, so later changes to the caller's arrays do
					// not reach this object, and a null argument clears that array. Lengths are
					// not compared here; Serialize compares the group and user lengths the next
					// time it loads with the map enabled.
					if (defaultProfilesGroupIDs == null)
					{
						m_DefaultProfilesGroupIDs = null;
					}
					else
					{
						m_DefaultProfilesGroupIDs = ArrayCopy(defaultProfilesGroupIDs);
					}
					if (defaultProfilesUserIDs == null)
					{
						m_DefaultProfilesUserIDs = null;
					}
					else
					{
						m_DefaultProfilesUserIDs = ArrayCopy(defaultProfilesUserIDs);
					}
					if (defaultProfilesFolderIDs == null) // it is possible user passed null and non-null arrays, don't copy in this case
					{
						m_DefaultProfilesFolderIDs = null;
					}
					else
					{
						m_DefaultProfilesFolderIDs = ArrayCopy(defaultProfilesFolderIDs);
					}
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetDefaultProfilesMap", "defaultProfilesGroupIDs", defaultProfilesGroupIDs, "defaultProfilesUserIDs", defaultProfilesUserIDs, "defaultProfilesFolderIDs", defaultProfilesFolderIDs);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set defaults profiles mapping for new users
		//_________________________________________________________________________
		public virtual void SetDefaultProfilesMap(int[] defaultProfilesGroupIDs, int[] defaultProfilesUserIDs, int[] defaultProfilesFolderIDs)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// Boxes each int into an object array and keeps null as null, so both
					// overloads leave the fields in the same form that Serialize and Import
					// produce.
					m_DefaultProfilesGroupIDs = ToIntegerArray(defaultProfilesGroupIDs);
					m_DefaultProfilesUserIDs = ToIntegerArray(defaultProfilesUserIDs);
					m_DefaultProfilesFolderIDs = ToIntegerArray(defaultProfilesFolderIDs);
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetDefaultProfilesMap", "defaultProfilesGroupIDs", defaultProfilesGroupIDs, "defaultProfilesUserIDs", defaultProfilesUserIDs, "defaultProfilesFolderIDs", defaultProfilesFolderIDs);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set DeletedGroupFolderID
		//_________________________________________________________________________
		public virtual void SetDeletedGroupFolderID(int deletedGroupFolderID)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					m_DeletedGroupFolderID = deletedGroupFolderID;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetDeletedGroupFolderID", "deletedGroupFolderID", deletedGroupFolderID);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set DeletedUserFolderID
		//_________________________________________________________________________
		public virtual void SetDeletedUserFolderID(int deletedUserFolderID)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					m_DeletedUserFolderID = deletedUserFolderID;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetDeletedUserFolderID", "deletedUserFolderID", deletedUserFolderID);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: SetFullSyncGroups
		//_________________________________________________________________________
		public virtual void SetFullSyncGroups(System.Object[] fullSyncGroups)
		{
			try
			{
				// The copy is made before the lock is taken, and the assignment inside the lock
				// swaps in the whole new array at once.
				System.Object[] tmp = ArrayCopy(fullSyncGroups);
                lock (GetSynchronizeLock())
				{
					m_FullSyncGroups = tmp;
					SetDirty(true);
					// Changing the full sync groups raises the flag that makes the next store
					// write CLEARALLUSERGROUPSIGNATURES.
					m_bClearUserGroupSignatures = true;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetFullSyncGroups", "fullSyncGroups", fullSyncGroups);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: SetFullSyncGroups
		//_________________________________________________________________________
		public virtual void SetFullSyncGroups(int[] fullSyncGroups)
		{
			try
			{
				// Same as the object-array overload, except the ints are first boxed by
				// ToIntegerArray.
				System.Object[] tmp = ToIntegerArray(fullSyncGroups);
                lock (GetSynchronizeLock())
				{
					m_FullSyncGroups = tmp;
					SetDirty(true);
					m_bClearUserGroupSignatures = true;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetFullSyncGroups", "fullSyncGroups", fullSyncGroups);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set NewGroupFolderID - NewGroupFolderID is the common folder where auth groups are automatically added into
		//_________________________________________________________________________
		public virtual void SetNewGroupFolderID(int newGroupFolderID)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					m_NewGroupFolderID = newGroupFolderID;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetNewGroupFolderID", "newGroupFolderID", newGroupFolderID);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set NewUserFolderID - NewUserFolderID is the common folder where auth users are automatically added into
		//_________________________________________________________________________
		public virtual void SetNewUserFolderID(int newUserFolderID)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					m_NewUserFolderID = newUserFolderID;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetNewUserFolderID", "newUserFolderID", newUserFolderID);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set ProviderCLSID
		//_________________________________________________________________________
		public virtual void SetProviderCLSID(System.String providerCLSID)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					IPTServerContext sc = GetServerContext();
					if (null != (System.Object) sc)
					{
						int nObjID = sc.GetObjectID();
						if (nObjID == 1)
						{
							throw ThrowException("Cannot modify built-in authentication source.", unchecked((int)0x80070005));
						}
					}
					
					// The image UUID is set from the identifier as passed, before upper-casing;
					// the field then holds the upper-cased identifier.
					m_ProviderCLSID = providerCLSID;
					SetImageUUID(m_ProviderCLSID);

					m_ProviderCLSID = XPStringUtility.ToUpperCase(m_ProviderCLSID);

					// A provider is created here only to test whether it supports synchronization.
					// m_Provider is not replaced; GetProvider picks up the new identifier because
					// the object is marked dirty below.
					IAuthProvider prov = ProvidersFactory.CreateAuthSourceProvider(m_ProviderCLSID);
					if (!(prov is ISyncProvider))
					{
						// A provider without ISyncProvider forces the value 2, while a syncing
						// provider leaves the current value unchanged.
						m_SupportsSync = 2;
					}
					
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetProviderCLSID", "providerCLSID", providerCLSID);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set Provider Info
		//_________________________________________________________________________
		public virtual void SetProviderInfo(IXPPropertyBag providerInfoBag)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// The incoming bag is cloned, so later changes the caller makes to it do not
					// reach the stored config.
					IXPPropertyBag bag = providerInfoBag.Clone();
					m_BagConfig = bag;
					// The prefix and the RAP_AUTH_CATEGORY entry are reconciled in both
					// directions. Example: prefix CORP with a bag lacking the key ends with the
					// key set to CORP. A bag whose key is SALES changes the prefix to SALES.
					System.String sPrefixString = m_BagConfig.ReadAsString("RAP_AUTH_CATEGORY");
					if (null == sPrefixString)
					{
						if (null != (System.Object) m_PrefixString)
						{
							m_BagConfig.Write("RAP_AUTH_CATEGORY", m_PrefixString);
						}
					}
					else
					{
						m_PrefixString = sPrefixString;
					}
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetProviderInfo", "providerInfoBag", providerInfoBag);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set Provider Info
		//_________________________________________________________________________
		public virtual void SetProviderInfo(System.String bagAsXMLString)
		{
			try
			{
				// Parses the XML into a new bag and passes it to the bag overload, which then
				// clones it, reconciles the prefix and marks the object dirty.
				IXPPropertyBag props = PortalObjectsFactory.CreatePropertyBag();
				props.LoadFromXML(bagAsXMLString);
				SetProviderInfo(props);
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetProviderInfo", "bagAsXMLString", bagAsXMLString);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Object should set itself as syncing on or off
		//_________________________________________________________________________
		public virtual void SetSupportsSync(int syncType)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					IPTServerContext sc = GetServerContext();
					if (null != (System.Object) sc)
					{
						int nObjID = sc.GetObjectID();
						if (nObjID == 1)
						{
							throw ThrowException("Cannot modify built-in authentication source.", unchecked((int)0x80070005));
						}
					}
					
					m_SupportsSync = syncType;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetSupportsSync", "syncType", syncType);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set SyncType
		//_________________________________________________________________________
		public virtual void SetSyncType(int syncType)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					IPTServerContext sc = GetServerContext();
					if (null != (System.Object) sc)
					{
						int nObjID = sc.GetObjectID();
						if (nObjID == 1)
						{
							throw ThrowException("Cannot modify built-in authentication source.", unchecked((int)0x80070005));
						}
					}
					
					m_SyncType = syncType;
					SetDirty(true);
					// Like SetFullSyncGroups and SetImportCrossASMembers, this raises the flag
					// that writes CLEARALLUSERGROUPSIGNATURES on the next store.
					m_bClearUserGroupSignatures = true;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetSyncType", "syncType", syncType);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set Use Default Profiles Map
		//_________________________________________________________________________
		public virtual void SetUseDefaultProfilesMap(bool useDefaultProfilesMap)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					m_UseDefaultProfilesMap = useDefaultProfilesMap;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetUseDefaultProfilesMap", "useDefaultProfilesMap", useDefaultProfilesMap);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set Web Service ID
		//_________________________________________________________________________
		public virtual void SetWebServiceID(int webServiceID)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					m_WebServiceID = webServiceID;
					SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetWebServiceID", "webServiceID", webServiceID);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Migration/Export
		//_________________________________________________________________________
		public override IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// ExportBasic writes the common object data before the PTAUTHSOURCE complex
					// element is opened, and Import reads them back in that same order.
					IPTMigrationElement myElem = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					bool bComplexCreate = true;
					
					ExportBasic(myElem, spMigrationConfigBag);
					
					myElem.BeginComplexElement("PTAUTHSOURCE", bComplexCreate);
					
					// The config bag is created if absent, so a CONFIGPROPERTYBAG element is
					// always written. Import reloads the bag and prefix only when that element
					// exists.
					if (null == (System.Object) m_BagConfig)
					{
						m_BagConfig = PortalObjectsFactory.CreatePropertyBag();
					}
					
					MigrationHelpers.PXSTRING_SAVE(myElem, "PROVIDER", m_ProviderCLSID);
					MigrationHelpers.PXINT_SAVE(myElem, "AUTHTYPE", m_AuthType);
					MigrationHelpers.PXINT_SAVE(myElem, "SYNCTYPE", m_SyncType);
					MigrationHelpers.PXINT_SAVE(myElem, "SUPPORTSSYNC", m_SupportsSync);
					MigrationHelpers.PXINT_SAVE(myElem, "IMPORTCROSSASMEMBERS", (m_bImportCrossASMembers?1:0));

					// IDs of other objects are exported as references carrying a dependency type
					// and class number rather than as plain integers, and Import reads them back
					// through GetObjectID. The web service reference uses dependency type 1 and
					// class 47; all the other references here use dependency type 5.
					MigrationReference objRef = new MigrationReference();
					objRef.SetDependencyType(1);
					objRef.SetClassID(47);
					objRef.SetObjectID(m_WebServiceID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(myElem, "WEBSERVICEID", objRef);
					
					objRef = new MigrationReference();
					objRef.SetDependencyType(5);
					objRef.SetClassID(1);
					// Class 1 is used here and for the map user IDs. Class 2 is used for the
					// Everyone group, the map group IDs and the full sync groups, and class 20 for
					// every folder ID.
					objRef.SetObjectID(m_DefaultProfileForNewUsers);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(myElem, "DEFAULTPROFILE", objRef);
					
					objRef = new MigrationReference();
					objRef.SetDependencyType(5);
					objRef.SetClassID(2);
					objRef.SetObjectID(m_EveryoneGroupID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(myElem, "EVERYONEGROUPID", objRef);

					MigrationHelpers.PXINT_SAVE(myElem, "BULKCOPYNUM", m_BulkCopyNum);
					
					objRef = new MigrationReference();
					objRef.SetDependencyType(5);
					objRef.SetClassID(3);
					objRef.SetObjectID(m_AuthPartnerID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(myElem, "AUTHPARTNERID", objRef);
					
					objRef = new MigrationReference();
					objRef.SetDependencyType(5);
					objRef.SetClassID(20);
					objRef.SetObjectID(m_NewUserFolderID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(myElem, "NEWUSERFOLDERID", objRef);
					
					objRef = new MigrationReference();
					objRef.SetDependencyType(5);
					objRef.SetClassID(20);
					objRef.SetObjectID(m_NewGroupFolderID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(myElem, "NEWGROUPFOLDERID", objRef);
					
					objRef = new MigrationReference();
					objRef.SetDependencyType(5);
					objRef.SetClassID(20);
					objRef.SetObjectID(m_DeletedUserFolderID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(myElem, "DELETEDUSERFOLDERID", objRef);
					
					objRef = new MigrationReference();
					objRef.SetDependencyType(5);
					objRef.SetClassID(20);
					objRef.SetObjectID(m_DeletedGroupFolderID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(myElem, "DELETEDGROUPFOLDERID", objRef);
					
					// The map arrays are exported only while the map is enabled, and each only
					// when it is non-empty. Importing an element with the map disabled therefore
					// leaves the target's arrays as they were.
					MigrationHelpers.PXINT_SAVE(myElem, "USEDEFAULTPROFILESMAP", XPConvert.ToInteger(m_UseDefaultProfilesMap));
					if (m_UseDefaultProfilesMap)
					{
						if (m_DefaultProfilesGroupIDs != null && 0 != m_DefaultProfilesGroupIDs.Length)
						{
							int len = m_DefaultProfilesGroupIDs.Length;
							MigrationReference[] savedObjRefs = new MigrationReference[len];
							for (int i = 0; i < len; i++)
							{
								MigrationReference git = new MigrationReference();
								git.SetDependencyType(5);
								git.SetClassID(2);
								// Each stored element goes through XPConvert.ToInteger, because
								// the arrays hold boxed values.
								git.SetObjectID(XPConvert.ToInteger(m_DefaultProfilesGroupIDs[i]));
								savedObjRefs[i] = git;
							}
							MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(myElem, "MAPDEFAULTPROFILESGROUPIDS", savedObjRefs);
						}
						if (m_DefaultProfilesUserIDs != null && 0 != m_DefaultProfilesUserIDs.Length)
						{
							int len = m_DefaultProfilesUserIDs.Length;
                            MigrationReference[] savedObjRefs = new MigrationReference[len];
							for (int i = 0; i < len; i++)
							{
								MigrationReference git = new MigrationReference();
								git.SetDependencyType(5);
								git.SetClassID(1);
								git.SetObjectID(XPConvert.ToInteger(m_DefaultProfilesUserIDs[i]));
								savedObjRefs[i] = git;
							}
							MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(myElem, "MAPDEFAULTPROFILESUSERIDS", savedObjRefs);
						}
						if (m_DefaultProfilesFolderIDs != null && 0 != m_DefaultProfilesFolderIDs.Length)
						{
							int len = m_DefaultProfilesFolderIDs.Length;
							MigrationReference[] savedObjRefs = new MigrationReference[len];
							for (int i = 0; i < len; i++)
							{
								// Folder entries of the map are exported with class 20, like the
								// single folder fields above.
								MigrationReference git = new MigrationReference();
								git.SetDependencyType(5);
								git.SetClassID(20);
								git.SetObjectID(XPConvert.ToInteger(m_DefaultProfilesFolderIDs[i]));
								savedObjRefs[i] = git;
							}
							MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(myElem, "MAPDEFAULTPROFILESFOLDERIDS", savedObjRefs);
						}
					}
					
					// Full sync groups are exported regardless of the map setting, again only when
					// the list is non-empty.
					if (m_FullSyncGroups != null && 0 != m_FullSyncGroups.Length)
					{
						int len = m_FullSyncGroups.Length;
						MigrationReference[] savedObjRefs = new MigrationReference[len];
						for (int i = 0; i < len; i++)
						{
							MigrationReference git = new MigrationReference();
							git.SetDependencyType(5);
							git.SetClassID(2);
							git.SetObjectID(XPConvert.ToInteger(m_FullSyncGroups[i]));
							savedObjRefs[i] = git;
						}
						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(myElem, "FULLSYNCGROUPS", savedObjRefs);
					}
					
					MigrationHelpers.PXPROPERTYBAG_SAVE(myElem, "CONFIGPROPERTYBAG", m_BagConfig);
					
					// The prefix is written after the config bag, and Import reads both only when
					// CONFIGPROPERTYBAG is present.
					MigrationHelpers.PXSTRING_SAVE(myElem, "PREFIXSTRING", m_PrefixString);
					MigrationHelpers.PXSTRING_SAVE(myElem, "IMAGEUUID", GetImageUUID());
					myElem.EndComplexElement("PTAUTHSOURCE");
					return myElem;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.Export", "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Migration/Import
		//_________________________________________________________________________
		public override void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// ImportBasic runs first and the PTAUTHSOURCE element is opened afterwards,
					// mirroring the order of Export.
					ImportBasic(spME, spMigrationConfigBag);
					
					bool bComplexEnumerate = false;
					spME.BeginComplexElement("PTAUTHSOURCE", bComplexEnumerate);
					
					m_ProviderCLSID = MigrationHelpers.PXSTRING_LOAD(spME, "PROVIDER", "");
					// ThrowException is called with the message shown when the identifier equals
					// this one value. The check comes right after the identifier is read, before
					// any remaining field is read.
					if(m_ProviderCLSID != null && m_ProviderCLSID.Equals("{0BBF2983-0825-4C6F-8D85-71681A7D2B1D}"))
					{
						ThrowException("Migration of SSO Auth Sources is not supported.", unchecked((int)0x80004005));
					}
					m_AuthType = MigrationHelpers.PXINT_LOAD(spME, "AUTHTYPE", m_AuthType);
					m_SyncType = MigrationHelpers.PXINT_LOAD(spME, "SYNCTYPE", m_SyncType);
					m_SupportsSync = MigrationHelpers.PXINT_LOAD(spME, "SUPPORTSSYNC", m_SupportsSync);
                    int nIntVal = MigrationHelpers.PXINT_LOAD(spME, "IMPORTCROSSASMEMBERS", 0);
					m_bImportCrossASMembers = (nIntVal == 0 ? false : true);
					
					int nID = 0;
					// A reference ID of 0 leaves the current field untouched. Example: an element
					// whose EVERYONEGROUPID reference carries 0 keeps this object's Everyone
					// group. The same rule applies to every reference below except the deleted
					// user folder.
					nID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "DEFAULTPROFILE").GetObjectID();
					if (nID != 0)
					{
						m_DefaultProfileForNewUsers = nID;
					}
					
					nID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "EVERYONEGROUPID").GetObjectID();
					if (nID != 0)
					{
						m_EveryoneGroupID = nID;
					}
					
					m_BulkCopyNum = MigrationHelpers.PXINT_LOAD(spME, "BULKCOPYNUM", m_BulkCopyNum);
					
					nID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "AUTHPARTNERID").GetObjectID();
					if (nID != 0)
					{
						m_AuthPartnerID = nID;
					}
					
					nID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "NEWUSERFOLDERID").GetObjectID();
					if (nID != 0)
					{
						m_NewUserFolderID = nID;
					}
					
					nID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "NEWGROUPFOLDERID").GetObjectID();
					if (nID != 0)
					{
						m_NewGroupFolderID = nID;
					}
					
					nID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "DELETEDUSERFOLDERID").GetObjectID();
					// For this field the no-value marker is -1, the field's default. An imported
					// -1 keeps the current value, while an imported 0 replaces it.
					if (nID != - 1)
					{
						m_DeletedUserFolderID = nID;
					}
					
					nID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "DELETEDGROUPFOLDERID").GetObjectID();
					if (nID != 0)
					{
						m_DeletedGroupFolderID = nID;
					}
					
					nID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "WEBSERVICEID").GetObjectID();
					if (nID != 0)
					{
						m_WebServiceID = nID;
					}
					
					// Each map array is read only when the imported flag is set and its element
					// exists; otherwise the current array remains.
					m_UseDefaultProfilesMap = XPConvert.ToBoolean(MigrationHelpers.PXINT_LOAD(spME, "USEDEFAULTPROFILESMAP", 0));
					if (m_UseDefaultProfilesMap)
					{
						if (spME.ChildElementExists("MAPDEFAULTPROFILESGROUPIDS"))
						{
							MigrationReference[] savedObjRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "MAPDEFAULTPROFILESGROUPIDS");
							System.Object[] value = new System.Object[savedObjRefs.Length];
							for (int i = 0; i < savedObjRefs.Length; i++)
							{
								// Each reference becomes its boxed object ID, the same shape
								// ToIntegerArray produces.
								value[i] = savedObjRefs[i].GetObjectID();
							}
							m_DefaultProfilesGroupIDs = value;
						}
						if (spME.ChildElementExists("MAPDEFAULTPROFILESUSERIDS"))
						{
							MigrationReference[] savedObjRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "MAPDEFAULTPROFILESUSERIDS");
							System.Object[] value = new System.Object[savedObjRefs.Length];
							for (int i = 0; i < savedObjRefs.Length; i++)
							{
								value[i] = savedObjRefs[i].GetObjectID();
							}
							m_DefaultProfilesUserIDs = value;
						}
						if (spME.ChildElementExists("MAPDEFAULTPROFILESFOLDERIDS"))
						{
							MigrationReference[] savedObjRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "MAPDEFAULTPROFILESFOLDERIDS");
							System.Object[] value = new System.Object[savedObjRefs.Length];
							for (int i = 0; i < savedObjRefs.Length; i++)
							{
								value[i] = savedObjRefs[i].GetObjectID();
							}
							m_DefaultProfilesFolderIDs = value;
						}
					}
					
					if (spME.ChildElementExists("FULLSYNCGROUPS"))
					{
						MigrationReference[] savedObjRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "FULLSYNCGROUPS");
						System.Object[] value = new System.Object[savedObjRefs.Length];
						for (int i = 0; i < savedObjRefs.Length; i++)
						{
							value[i] = savedObjRefs[i].GetObjectID();
						}
						m_FullSyncGroups = value;
					}
					
					// The bag and prefix are replaced together, and Initialize rebuilds the
					// provider from the new bag and the web service ID loaded above. Without this
					// element both keep their current values and the provider is not rebuilt here.
					if (spME.ChildElementExists("CONFIGPROPERTYBAG"))
					{
						m_BagConfig = PortalObjectsFactory.CreatePropertyBag();
						m_BagConfig = MigrationHelpers.PXPROPERTYBAG_LOAD(spME, "CONFIGPROPERTYBAG", m_BagConfig);
						m_PrefixString = MigrationHelpers.PXSTRING_LOAD(spME, "PREFIXSTRING", "");
						Initialize();
					}
					
					System.String imageUUID = MigrationHelpers.PXSTRING_LOAD(spME, "IMAGEUUID", "");
					SetImageUUID(imageUUID);
					
					spME.EndComplexElement("PTAUTHSOURCE");
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.Import", "spME", spME, "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: ClassId
		//_________________________________________________________________________
		public override int GetClassID()
		{
			try
			{
				// 3 is the same class number the upgrade code passes to LoadObjectProperties and
				// StoreObjectProperties for auth sources.
				return 3;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetClassID");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//_________________________________________________________________________
		//
		//__________________________ Static Methods ___________________________________
		//_________________________________________________________________________
		//_________________________________________________________________________
		public static bool CheckUsers(InternalSession spInternalSession, int lAuthSourceID, IOKDBTransaction vTransContext)
		{
			// Returns true if at least one user or one group carries this auth source ID. Users
			// are filtered with operand 65536 and groups with operand 131072;
			// LookupGroupByUniqueName pairs that same group operand with the auth source ID.
			OpenCode.Assert(null != spInternalSession);
			
			//_________________________________________________________________________
			//Check for any users in the AuthSource
			PTQueryFilter filterUsers = new PTQueryFilter(1);
			filterUsers.SetOperand(0, 65536);
			filterUsers.SetOperator(0, 1);
			filterUsers.SetValue(0, lAuthSourceID);
			IPTQueryResult queryResult = spInternalSession.GetSession().GetUsers().Query(1, - 1, 16, 0, - 1, filterUsers.ToArray());
			
			PTQueryFilter filterGroups = new PTQueryFilter(1);
			filterGroups.SetOperand(0, 131072);
			filterGroups.SetOperator(0, 1);
			filterGroups.SetValue(0, lAuthSourceID);
			IPTQueryResult queryGroupResult = spInternalSession.GetSession().GetUserGroups().Query(1, - 1, 16, 0, - 1, filterGroups.ToArray());
			if (queryResult.RowCount() != 0 || queryGroupResult.RowCount() != 0)
			{
				return true;
			}
			
			return false;
		}

		public static bool ClearEveryoneGroup(InternalSession spInternalSession, int nGroupID, IOKDBTransaction vTransContext)
		{
			// Runs one command bound to nGroupID inside the caller's transaction and returns true
			// when any row changed. The info line is logged only in that case.
			IOKDBCommand pCommand = spInternalSession.CreateCommand(UsersPkgSQL.GetQuery("CLEAR_EVERYONE_GROUP"));
			pCommand.SetInt(0, nGroupID);
			int numRecordsAffected = pCommand.Execute(vTransContext);
			if( numRecordsAffected > 0 )
				logger.Info("Everyone Group {0} has been removed from the AuthSources", nGroupID);
			return numRecordsAffected != 0 ? true : false;
		}

		public static bool IsValidAuthSource(IPTSession session, int AuthSourceID)
		{
			// local auth source is guaranteed to be present
			if (1 == AuthSourceID)
			{
				return true;
			}
			
			// xoas in admin mode can be negative values in proxies. normalize here.
			if (AuthSourceID < 0)
			{
				AuthSourceID = - AuthSourceID;
			}
			
			// Example: -7 is checked as 7. The ID counts as valid when the single-object query
			// returns at least one row.
			IPTObjectManager authManager = session.GetAuthSources();
			IPTQueryResult authResultSet = authManager.QuerySingleObject(AuthSourceID);
			if (authResultSet.RowCount() > 0)
			{
				return true;
			}
			
			return false;
		}

        //_________________________________________________________________________
		//COMMENT: Copies an array or returns null if it is passed null.
		//_________________________________________________________________________
		private static System.Object[] ArrayCopy(System.Object[] array)
		{
			// Returns a newly allocated array of the same length, so writes into the copy leave
			// the original array alone. Null maps to null, and an empty array maps to a new empty
			// array.
			if (array == null)
			{
				return null;
			}
			int lengthOfArray = array.Length;
			System.Object[] copyArray = new System.Object[lengthOfArray];
			XPArray.Copy(array, 0, copyArray, 0, lengthOfArray);
			return copyArray;
		}
		
		
		//_________________________________________________________________________
		//COMMENT: Converts an integer array to an object array
		//_________________________________________________________________________
		private static System.Object[] ToIntegerArray(int[] intArray)
		{
			// Example: [4, 9] becomes an object array holding boxed 4 and 9; null maps to null.
			if (intArray == null)
			{
				return null;
			}
			int lengthOfArray = intArray.Length;
			System.Object[] value = new System.Object[lengthOfArray];
			for (int i = 0; i < lengthOfArray; i++)
			{
				value[i] = intArray[i];
			}
			return value;
		}

		//_________________________________________________________________________
		//_________________________________________________________________________
		//
		//_________________________________________________ Non-public Methods ______
		//_________________________________________________________________________
		//_________________________________________________________________________
		
		//_________________________________________________________________________
		//COMMENT: create the provider and initialize it with the config bag and web service.
		//_________________________________________________________________________
		private void Initialize()
		{
			IPTWebService ws;
			lock (GetSynchronizeLock())
			{
				// Each call creates a new provider and replaces m_Provider, so the provider
				// reflects the identifier, bag and web service ID current at the time of the call.
				logger.Debug("Entering CPTAuthSource::CreateProvider, creating Provider whose CLSID is: {0}", m_ProviderCLSID);
				m_Provider = ProvidersFactory.CreateAuthSourceProvider(m_ProviderCLSID);
				// A null provider is reported through ThrowException with the message shown.
				if (null == m_Provider)
				{
					ThrowException("Auth Source not able to instantiate the Provider.", unchecked((int)0x80004005));
				}
				if (null == (System.Object) m_BagConfig)
				{
					m_BagConfig = PortalObjectsFactory.CreatePropertyBag();
				}
				// need to open the web service and pass in to Provider when we call Initialize
				ws = null;
				// Web service ID 0 means none, and the provider is then initialized with a null
				// web service.
				if (0 != m_WebServiceID)
				{
					IPTObjectManager webServices = GetInternalSession().GetSession().GetWebServices();
					ws = (IPTWebService) webServices.Open(m_WebServiceID, false);
				}
				m_Provider.Initialize(m_BagConfig, ws);
			}
		}

		//_________________________________________________________________________
		//COMMENT: Return the current provider
		//_________________________________________________________________________
		public virtual IAuthProvider GetProvider()
		{
			// The provider is rebuilt whenever the object is dirty. After any setter, the next
			// call therefore creates a new provider, even if the change did not touch provider
			// settings.
			if(m_Provider == null || GetDirty())
			{
				Initialize();
			}
			return m_Provider;
		}

		//_________________________________________________________________________
		//COMMENT: Sets the everyone group id
		//_________________________________________________________________________
		public virtual void SetEveryoneGroupID(int everyoneGroupID)
		{
            // Same as PutEveryoneGroupID without the error wrapper, so exceptions reach the caller
            // unchanged.
            lock (GetSynchronizeLock())
			{
				m_EveryoneGroupID = everyoneGroupID;
				SetDirty(true);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Update last modified for web service
		//_________________________________________________________________________
		public static void UpdateLastModifiedForWebService(int nWebServiceID, InternalSession session, IOKDBTransaction trans)
		{
			// Parameters bind in order: the current time, the current user ID, then the web
			// service ID the update is keyed on. The number of changed sources is logged but not
			// returned.
			IOKDBCommand dbCmd = session.CreateCommand(UsersPkgSQL.GetQuery("UPDATE_LAST_MODIFIED_FOR_WEB_SERVICE"));
			dbCmd.SetDate(0, new XPDateTime());
			dbCmd.SetInt(1, session.GetSessionInfo().GetCurrentUserID());
			dbCmd.SetInt(2, nWebServiceID);
			int nRowsAffected = dbCmd.Execute(trans);
			logger.Info("CPTAuthenticationSource.UpdateLastModifiedForWebService updated {0} authentication sources that use WebService {1}.", nRowsAffected, nWebServiceID);
		}
		
		//_________________________________________________________________________
		//COMMENT: True if any auth sources are using web service id.
		//_________________________________________________________________________
		public static bool AuthSourceUsesWebService(int nWebServiceID, InternalSession session, IOKDBTransaction trans)
		{
			// The result set is only tested for emptiness. Any row means the web service is in
			// use, and a warning is logged before returning true.
			IOKDBCursor cursCheck = session.CreateCursor(UsersPkgSQL.GetQuery("WEB_SERVICE_IS_USED_AUTH_SOURCE"));
			cursCheck.SetInt(0, nWebServiceID);
			IOKDBResultSet trsCheck = cursCheck.Open(trans, - 1);
			bool bIsEmpty = trsCheck.IsEmpty();
			if (!bIsEmpty)
			{
				logger.Warn("CPTAuthSource.AuthSourceUsesWebService: web service {0} can't be deleted. It is used by existing authentication sources.", nWebServiceID);
				return true;
			}
			return false;
		}

		//_________________________________________________________________________
		//COMMENT: Upgrade
		//_________________________________________________________________________
		public static void QueryParametersRequiredForUpgrade(PTUpgradeManager um)
		{
			// Both upgrade steps act only when upgrading from version 4.5 or earlier. This step
			// must run before PerformUpgrade, which reads back the package path parameters added
			// at the end of this method.
			if (um.GetVersionUpgradingFrom() <= 4.5)
			{
				logger.Info("Checking to see which types of AWS will be required for upgrade.");
				InternalSession session = um.GetInternalSession();
				IOKDBCursor cursAuthSrcs = session.CreateCursor(UsersPkgSQL.GetQuery("SELECT_AUTHSOURCES"), 7200);
				cursAuthSrcs.Open(- 1);
				// The static flags are cleared first because they survive from earlier calls.
				for (int i=0; i < s_arrProviders.Length; i++)
				{
					s_arrProviders[i].bFoundIt = false;
				}
				IOKDBResultSet rstAuthSrcs = cursAuthSrcs.Open(- 1);
				// Each stored source is matched to a table entry by comparing its PROVIDER value
				// with sGUID, ignoring case. If nothing matches, the type stays
				// PT_AUTH_PROVIDER_UNKNOWN.
				for (int i = 0; i < rstAuthSrcs.GetNumRows(); i++)
				{
					IOKDBRow row = rstAuthSrcs.GetRow(i);
					int nObjID = row.GetInt("OBJECTID");
					System.String sCLSID = row.GetString("PROVIDER");
					
					// lookup the provider type
					int nProvType = PT_AUTH_PROVIDER_UNKNOWN;
					for (int j = 0; j < s_arrProviders.Length; j++)
					{
						if (XPStringUtility.EqualsIgnoreCase(sCLSID, s_arrProviders[j].sGUID))
						{
							nProvType = s_arrProviders[j].nProvID;
							break;
						}
					}
					
					// take a peek at the auth sources, to determine which packages folks will need
					switch (nProvType) 
					{
						case PT_AUTH_PROVIDER_RAP : 
                            // Sources of the first table type are classified by their config keys
                            // in a fixed priority: NT_DOMAIN_NAME wins over LDAPSERVERADDR, which
                            // wins over ACTIVE_DIRECTORY_PAGE_SIZE. Example: a bag with both
                            // NT_DOMAIN_NAME and LDAPSERVERADDR set flags only the
                            // PT_AUTH_PROVIDER_NTLM entry.
                            IXPPropertyBag aswPropBag0 = um.LoadObjectProperties(3, nObjID);
                            IXPPropertyBag awsPropBag0 = PTBasePersist.PXPROPERTYBAG_LOAD(aswPropBag0, "CONFIGPROPERTYBAG", null);
                            System.String sDomain0 = PTBasePersist.PXSTRING_LOAD(awsPropBag0, "NT_DOMAIN_NAME", "");
                            System.String sLDAPPath0 = PTBasePersist.PXSTRING_LOAD(awsPropBag0, "LDAPSERVERADDR", "");
                            System.String sPageSize0 = PTBasePersist.PXSTRING_LOAD(awsPropBag0, "ACTIVE_DIRECTORY_PAGE_SIZE", "");
                            if (sDomain0.Length > 0)
                            {
                                s_arrProviders[PT_AUTH_PROVIDER_NTLM].bFoundIt = true;
                            }
                            else if (sLDAPPath0.Length > 0)
                            {
                                s_arrProviders[PT_AUTH_PROVIDER_LDAP].bFoundIt = true;
                            }
                            else if (sPageSize0.Length > 0)
                            {
                                s_arrProviders[PT_AUTH_PROVIDER_AD].bFoundIt = true;
                            }
                            else
                            {
                                // With none of the three keys set, no entry is flagged and the
                                // source is only logged; PerformUpgrade later gives such a source
                                // its own new web service.
                                logger.Warn("Auth Source ID {0} appears to be a Custom AWS.  This authentication source will be upgraded, and a new web service will be created.  Following the upgrade, you must correctly populate the web service object in order for the authentication source to work.", nObjID);
                            }
							break;

						case PT_AUTH_PROVIDER_LDAP : 
							s_arrProviders[PT_AUTH_PROVIDER_LDAP].bFoundIt = true;
							break;
						
						case PT_AUTH_PROVIDER_NTLM : 
							s_arrProviders[PT_AUTH_PROVIDER_NTLM].bFoundIt = true;
							break;
						
						case PT_AUTH_PROVIDER_PT : 
							logger.Info("Auth Source ID {0} does not require upgrade.", nObjID);
							break;
						
						// This provider type is only warned about and flags no package, and
						// PerformUpgrade also skips it.
						case PT_AUTH_PROVIDER_AD : 
							logger.Warn("Auth Source ID {0} uses the Active Directory provider.  You must migrate this auth source to the Dalrilia Identity Service for Active Directory before upgrading to 5.0.", nObjID);
							break;
						
						default : 
							logger.Warn("Auth Source ID {0} uses an unknown provider with CLSID: {1}.  Upgrade will skip this auth source.", XPConvert.ToString(nObjID), sCLSID);
							break;
						
					}
				}
				
				// Only flagged entries request a parameter, keyed by the entry's package name;
				// PerformUpgrade retrieves the path under the same key.
				for (int i = 0; i < s_arrProviders.Length; i++)
				{
					if (s_arrProviders[i].bFoundIt == true)
					{
						System.String sFullPathWarning = XPFormat.Format("Full path to the XML package for the {0}.  This file is usually called {1}.", new System.String[]{s_arrProviders[i].sFriendlyName, s_arrProviders[i].sPTEFileName});
						um.AddToParametersRequiredForUpgrade(s_arrProviders[i].sPackageName, sFullPathWarning, 1);
					}
				}
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Upgrade
		//_________________________________________________________________________
		public static void PerformUpgrade(PTUpgradeManager um)
		{
			if (um.GetVersionUpgradingFrom() <= 4.5)
			{
				// initialize web service id's to 0
				int i = 0;
				// Cached web service IDs are reset so that each run imports every needed package
				// at most once.
				for (i=0; i < s_arrProviders.Length; i++)
				{
					s_arrProviders[i].nWebServiceID = 0;
				}
				
				// update the provider clsid for the auth sources
				logger.Info("Upgrading Auth Sources, examine each auth source.");
				InternalSession session = um.GetInternalSession();
				IOKDBCursor cursAuthSrcs = session.CreateCursor(UsersPkgSQL.GetQuery("SELECT_AUTHSOURCES_DURING_UPGRADE"), 7200);
				cursAuthSrcs.Open(- 1);
				IOKDBResultSet rstAuthSrcs = cursAuthSrcs.Open(- 1);
				for (int j = 0; j < rstAuthSrcs.GetNumRows(); j++)
				{
					IOKDBRow row = rstAuthSrcs.GetRow(j);
					int nObjID = row.GetInt("OBJECTID");
					System.String sCLSID = row.GetString("PROVIDER");
					
					// lookup the provider type
					int nProvType = PT_AUTH_PROVIDER_UNKNOWN;
					// newProvInfo starts as the matched table entry, and each case below may
					// replace it. It stays null for an unknown provider; that branch leaves
					// bUpdateProps false, so the value is not read.
					ProvInfo newProvInfo = null;
					for (i = 0; i < s_arrProviders.Length; i++)
					{
						if (XPStringUtility.EqualsIgnoreCase(sCLSID, s_arrProviders[i].sGUID))
						{
							nProvType = s_arrProviders[i].nProvID;
							newProvInfo = s_arrProviders[i];
							break;
						}
					}
					// bUpdateProps triggers the web service assignment and the UPDATE_AUTHSOURCES
					// statement, and bUserFoldersChanged triggers the new folder IDs. The
					// first-type, NTLM and LDAP branches set both; the others set neither.
					bool bUserFoldersChanged = false;
					bool bUpdateProps = false;

					switch (nProvType) 
					{
						case PT_AUTH_PROVIDER_RAP : 
							// Uses the same key priority as QueryParametersRequiredForUpgrade, so
							// the package path requested there is the one read back here. With no
							// key set, the entry stays at PT_AUTH_PROVIDER_RAP and the source gets
							// its own new web service.
							IXPPropertyBag aswPropBag0 = um.LoadObjectProperties(3, nObjID);
							IXPPropertyBag awsPropBag0 = PTBasePersist.PXPROPERTYBAG_LOAD(aswPropBag0, "CONFIGPROPERTYBAG", null);

							// Default to the custom provider clsid
							newProvInfo = s_arrProviders[PT_AUTH_PROVIDER_RAP];

                            System.String sDomain0 = PTBasePersist.PXSTRING_LOAD(awsPropBag0, "NT_DOMAIN_NAME", "");
                            System.String sLDAPPath0 = PTBasePersist.PXSTRING_LOAD(awsPropBag0, "LDAPSERVERADDR", "");
                            System.String sPageSize0 = PTBasePersist.PXSTRING_LOAD(awsPropBag0, "ACTIVE_DIRECTORY_PAGE_SIZE", "");
                            if (sDomain0.Length > 0)
							{
								newProvInfo = s_arrProviders[PT_AUTH_PROVIDER_NTLM];
                            }
                            else if (sLDAPPath0.Length > 0)
							{
								newProvInfo = s_arrProviders[PT_AUTH_PROVIDER_LDAP];
                            }
                            else if (sPageSize0.Length > 0)
							{
								newProvInfo = s_arrProviders[PT_AUTH_PROVIDER_AD];
							}

							bUpdateProps = true;
							bUserFoldersChanged = true;
							break;

						case PT_AUTH_PROVIDER_NTLM : 
							newProvInfo = s_arrProviders[PT_AUTH_PROVIDER_NTLM];
							IXPPropertyBag aswPropBag1 = um.LoadObjectProperties(3, nObjID);
							IXPPropertyBag awsPropBag1 = PTBasePersist.PXPROPERTYBAG_LOAD(aswPropBag1, "CONFIGPROPERTYBAG", null);

                            // Old key names are renamed to the new ones and fixed values are
                            // added. The nested bag is then written back into the outer
                            // properties, which are stored under class 3 for this object ID.
                            SwapPropBagNameString("DOMAIN NAME", "NT_DOMAIN_NAME", awsPropBag1, "No domain name found for local NT auth source id: " + nObjID + "; upgraded NT AWS will not function correctly.");
							SwapPropBagNameString("AUTHENTICATION SOURCE CATEGORY", "RAP_AUTH_CATEGORY", awsPropBag1, "No auth source prefix found for local NT auth source id: " + nObjID + "; upgraded NT AWS will not function correctly.");
							awsPropBag1.Write("PTC_FLATTEN_GROUPS", 0); // always store group flattening as false.
							awsPropBag1.Write("RAP_RETRY_COUNT", 1); // New retry count, initial setting to one
							PTBasePersist.PXPROPERTYBAG_SAVE(aswPropBag1, "CONFIGPROPERTYBAG", awsPropBag1);
							um.StoreObjectProperties(3, nObjID, aswPropBag1);
							bUpdateProps = true;
							bUserFoldersChanged = true;
							break;

						case PT_AUTH_PROVIDER_LDAP : 
							newProvInfo = s_arrProviders[PT_AUTH_PROVIDER_LDAP];
							IXPPropertyBag aswPropBag = um.LoadObjectProperties(3, nObjID);
							IXPPropertyBag awsPropBag = PTBasePersist.PXPROPERTYBAG_LOAD(aswPropBag, "CONFIGPROPERTYBAG", null);

							// The LDAP settings go through the same renaming. Entries passed a
							// null warning are renamed silently even when they are empty.
							SwapPropBagNameString("AUTHENTICATION SOURCE CATEGORY", "RAP_AUTH_CATEGORY", awsPropBag, "No Authentication Source Category found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP will not function correctly.");
							SwapPropBagNameString("LDAP PROTOCOL VERSION", "LDAPPROTOCOL", awsPropBag, "No LDAP Protocol Version found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("NORMALIZE DN MODE", "LDAPNORMDNMODE", awsPropBag, "No LDAP Normalize DN Setting found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("ALTERNATE LDAP PORT", "LDAPALTPORT", awsPropBag, null);
                            SwapPropBagNameString("DALRILIA LDAP USER'S AUTHENTICATION NAME", "LDAPAUTHNAME", awsPropBag, null);
                            SwapPropBagNameString("DALRILIA LDAP USER'S AUTHENTICATION PASSWORD", "LDAPAUTHPASSWORD", awsPropBag, null);
                            SwapPropBagNameString("SECURITY MODE", "LDAPSECMODE", awsPropBag, "No LDAP Security Mode Setting found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("SERVER ADDRESS", "LDAPSERVERADDR", awsPropBag, "No LDAP Server Address found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            awsPropBag.Remove("SSL CERTIFICATE DATABASE PATH"); // This property should be removed if it exists
                            SwapPropBagNameString("USER AUTHENTICATION NAME ATTRIBUTE", "LDAPUSERAUTHNAMEATTR", awsPropBag, "No LDAP User Authentication Name Attribute found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("USER NAME ATTRIBUTE", "LDAPUSERLOGIN", awsPropBag, "No LDAP User Name Attribute found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("USER QUERY BASE", "LDAPUSERSBASE", awsPropBag, "No LDAP User Query Base found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("USER QUERY FILTER", "LDAPUSERSFILTER", awsPropBag, "No LDAP User Query Filter found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("USER UNIQUE NAME ATTRIBUTE", "LDAPUSERUNIQUENAME", awsPropBag, "No LDAP User Unique Name Attribute found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("GROUP MEMBERSHIP ATTRIBUTE", "LDAPGROUPMEMATTR", awsPropBag, "No Group Membership Attribute found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("GROUP NAME ATTRIBUTE", "LDAPGROUPNAMEATTR", awsPropBag, "No Group Name Attribute found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("GROUP QUERY BASE", "LDAPGROUPSBASE", awsPropBag, "No Group Query Base found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("GROUP QUERY FILTER", "LDAPGROUPSFILTER", awsPropBag, "No Group Query Filter found for local LDAP auth source id: " + nObjID + "; upgraded Dalrilia Identity Service for LDAP may not function correctly.");
                            SwapPropBagNameString("DYNAMIC GROUP NAME ATTRIBUTE", "LDAPDGROUPSNAME", awsPropBag, null);
                            SwapPropBagNameString("DYNAMIC GROUP QUERY BASE", "LDAPDGROUPSBASE", awsPropBag, null);
                            SwapPropBagNameString("DYNAMIC GROUP QUERY FILTER", "LDAPDGROUPSFILTER", awsPropBag, null);
                            SwapPropBagNameString("DYNAMIC GROUP URL ATTRIBUTE", "LDAPDGROUPSURL", awsPropBag, null);
                            
							// Template fields are set to the same fixed values for every upgraded
							// source of this type.
							PTBasePersist.PXSTRING_SAVE(awsPropBag, "LDAPSELECTEDTEMPLATE", "Do not use a template");
							PTBasePersist.PXSTRING_SAVE(awsPropBag, "LDAPTEMPLATENAME", "");
							// Initialized the RAP_RETRY count Prop bag to one
							PTBasePersist.PXINT_SAVE(awsPropBag, "RAP_RETRY_COUNT", 1);

							awsPropBag.Write("PTC_FLATTEN_GROUPS", 0); // always store group flattening as false.
							PTBasePersist.PXPROPERTYBAG_SAVE(aswPropBag, "CONFIGPROPERTYBAG", awsPropBag);
							um.StoreObjectProperties(3, nObjID, aswPropBag);
							bUpdateProps = true;
							bUserFoldersChanged = true;
							break;
						
						case PT_AUTH_PROVIDER_PT : 
							newProvInfo = s_arrProviders[PT_AUTH_PROVIDER_PT];
							logger.Info("Auth Source ID {0} does not require upgrade.", nObjID);
							break;
						
						case PT_AUTH_PROVIDER_AD : 
							newProvInfo = s_arrProviders[PT_AUTH_PROVIDER_AD];
							System.String wrn0 = "Auth Source ID {0} uses the Active Directory provider.  You must migrate this auth source to the Dalrilia Identity Service for Active Directory before upgrading to 5.0.";
							System.String[] errs0 = new System.String[]{XPConvert.ToString(nObjID)};
							System.String wrnStr0 = XPFormat.Format(wrn0, errs0);
							logger.Warn(wrnStr0);
							// RecordErrorAndContinue lets the upgrade go on with the next source,
							// and this source gets no web service or folder changes.
							um.RecordErrorAndContinue(wrnStr0);
							break;
						
						default : 
							System.String wrn = "Auth Source ID {0} uses an unknown provider with CLSID: {1}.  Upgrade will skip this auth source.";
							System.String[] errs = new System.String[]{XPConvert.ToString(nObjID), sCLSID};
							System.String wrnStr = XPFormat.Format(wrn, errs);
							logger.Warn(wrnStr);
							um.RecordErrorAndContinue(wrnStr);
							break;
						
					}

					if (bUpdateProps)
					{
						int nWebServiceID;
						// This is a reference comparison against the PT_AUTH_PROVIDER_RAP entry.
						// Every other entry is served by an imported package, and that entry by a
						// newly created web service.
						if (newProvInfo != s_arrProviders[PT_AUTH_PROVIDER_RAP])
						{
							if (0 == newProvInfo.nWebServiceID)
							{
								// find the path to the ws, import it, now update the auth source to point to this new web service.
								System.String sPath = um.RetrieveParameterRequiredForUpgrade(newProvInfo.sPackageName);
								logger.Info("Upgrading Auth Sources, import the {0} from {1}.", newProvInfo.sFriendlyName, sPath);
								// The global object opened here is cast to a migration manager and
								// prepared to import from the package path; EndImport closes it
								// after the web service ID is taken.
								IPTMigrationManager pmgr1 = (IPTMigrationManager)session.GetSession().OpenGlobalObject(56, false);
								pmgr1.InitializeForImport(sPath);
								XPArrayList handles = new XPArrayList();
								um.ImportAllObjectsOfClassFromPackage(pmgr1, 48, handles);
								// Exactly one object of class 48 is expected in the package. Any
								// other count is recorded as an error, but the import continues.
								if (1 != handles.GetSize())
								{
									System.String wrn = "Warning: upgrading Auth Sources, expected 1 remote server but found {0} in package: {1}";
									System.String[] errs = new System.String[]{XPConvert.ToString(handles.GetSize()), sPath};
									System.String wrnStr = XPFormat.Format(wrn, errs);
									logger.Warn(wrnStr);
									um.RecordErrorAndContinue(wrnStr);
								}

								// if more than one webservice, we will only use the first one, print info message
								um.ImportAllObjectsOfClassFromPackage(pmgr1, 47, handles);
								if (1 != handles.GetSize())
								{
									System.String wrn = "Upgrading Auth Sources, found {0} web services in package: {1}.  We will assume the first service in the package is the one we want.";
									System.String[] errs = new System.String[]{XPConvert.ToString(handles.GetSize()), sPath};
									System.String wrnStr = XPFormat.Format(wrn, errs);
									logger.Info(wrnStr);
								}
								// Element 0 of the handle list becomes this entry's cached web
								// service ID, so later sources of the same type skip the import
								// and reuse it.
								newProvInfo.nWebServiceID = XPConvert.ToInteger(handles.GetElement(0));

								pmgr1.EndImport();
							}
							// else already imported and set web service id correctly for this provider.
							nWebServiceID = newProvInfo.nWebServiceID;
						}
						else
						{
							// Custom AWS, create a new web service in the auth source's folder, then store it.
							InternalSession sessionWSCreate = um.GetInternalSession();
							IPTSession localSession = sessionWSCreate.GetSession();
							// The new web service goes into the source's own folder and is named
							// from its prefix. Example: prefix HR gives the name HR Auth Web
							// Service.
							int nFolderID = row.GetInt("FOLDERID");
							System.String sName = row.GetString("PREFIXSTRING") + " Auth Web Service";
							nWebServiceID = createAuthWebService(sName, nFolderID, localSession);
							logger.Warn("Upgrading Auth Source ID {0}, creating new web service for custom AWS.  Web Service is named {1}, with id {2}.  Please modify this web service after the Upgrade is complete.", XPConvert.ToString(nObjID), sName, XPConvert.ToString(nWebServiceID));
						}

						// The stored statement text is filled in through XPFormat with the current
						// date string, the web service ID and the source ID, then run directly.
						System.String sSQLCommand = UsersPkgSQL.GetQuery("UPDATE_AUTHSOURCES");
						System.String[] arrErrs = new System.String[]{um.GetDateNowString(), XPConvert.ToString(nWebServiceID), XPConvert.ToString(nObjID)};
						System.String sSQLCommandFinal = XPFormat.Format(sSQLCommand, arrErrs); 
						um.PerformSQLCommand(sSQLCommandFinal);
					}

					if (bUserFoldersChanged)
					{
						System.String sAuthCategory = row.GetString("PREFIXSTRING");
						// Folders are looked up by the source's prefix: 1 for the user folder and
						// 2 for the group folder. A missing user folder (-1) falls back to the
						// source's FOLDERID, and a missing group folder to the resolved user
						// folder. Example: user lookup -1, FOLDERID 40 and group lookup -1 give 40
						// for both.
						int newUserFolderID = um.GetAdminFolderID(1, sAuthCategory);

						if (newUserFolderID == - 1)
						{
							newUserFolderID = row.GetInt("FOLDERID");
						}
						int newGroupFolderID = um.GetAdminFolderID(2, sAuthCategory);

						if (-1 == newGroupFolderID)
						{
							newGroupFolderID = newUserFolderID;
						}

						// The properties are loaded again here, so the folder IDs are added on top
						// of whatever the provider branch already stored.
						IXPPropertyBag spBag2 = um.LoadObjectProperties(3, nObjID);
						spBag2.Write("NEWUSERFOLDERID", newUserFolderID);
						spBag2.Write("NEWGROUPFOLDERID", newGroupFolderID);
						um.StoreObjectProperties(3, nObjID, spBag2);
					}
				}
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: helper function for conversions, takes a string value and swap it from the key's name to another, adds blank if it can't find this key
		//_________________________________________________________________________
		private static void SwapPropBagNameString(System.String sOriginalName, System.String sNewName, IXPPropertyBag pBag, System.String sWarning)
		{
			// Example: SERVER ADDRESS = ldap1 becomes LDAPSERVERADDR = ldap1, and the old key is
			// removed. A missing key still writes the new key with an empty string and logs the
			// warning when one is given.
			System.String sStr = PTBasePersist.PXSTRING_LOAD(pBag, sOriginalName, "");
			if ((sStr.Length == 0) && (null != sWarning))
			{
				logger.Warn(sWarning);
			}
			PTBasePersist.PXSTRING_SAVE(pBag, sNewName, sStr);
			pBag.Remove(sOriginalName);
		}
		
		//_________________________________________________________________________
		//COMMENT: Helper function for PerformUpgrade, creates a new web service
		//_________________________________________________________________________
		private static int createAuthWebService(System.String sName, int nFolderID, IPTSession pSession)
		{
			IPTObjectManager wsManager = pSession.GetWebServices();
			// The web service is created in the given folder with the PT_AUTH_PROVIDER_RAP
			// identifier and the given name. It is stored and unlocked before its ID is read.
			IPTWebService localWS = (IPTWebService) wsManager.Create(nFolderID);
			localWS.SetProviderCLSID(s_arrProviders[PT_AUTH_PROVIDER_RAP].sGUID);
			localWS.SetName(sName);
			localWS.Store();
			localWS.UnlockObject();
			int nID = localWS.GetObjectID();
			return nID;
		}
		
		//_________________________________________________________________________
		//COMMENT: This semi-private method notifies the Auth Source to reset all of it's agent-disabled users to active.
		//_________________________________________________________________________
		public virtual int EnableAgentDisabledUsers()
		{
			try
			{
				IOKDBTransaction trans = null;
				int rowsModified = - 1;
				try
				{
					// The re-enable runs in its own transaction. On any failure the transaction is
					// rolled back and the error built by ThrowException is thrown; the outer
					// handler then logs it and wraps it again.
					trans = GetInternalSession().BeginTrans();
					logger.Info("PTAuthSource::EnableAgentDisabledUsers is bulk re-enabling users on Auth Source id {0}, {1}", GetObjectID(), GetName());
					IOKDBCommand cmd = GetInternalSession().CreateCommand(UsersPkgSQL.GetQuery("BULK_REENABLE_AGENT_DISABLED_USERS"));
					cmd.SetInt(0, GetObjectID());
					// This message text must match the one in GetAgentDisabledUsersCount, because
					// both statements select the users by it.
					cmd.SetString(1, "This user has been locked by a User Synchronization Job.");
					rowsModified = cmd.Execute(trans);
					GetInternalSession().CommitTrans(trans);
					logger.Info("PTAuthSource::EnableAgentDisabledUsers successfully re-enabled {0} users on Auth Source {1}", rowsModified, GetName());
				}
				catch (System.Exception e)
				{
					if (null != trans)
						GetInternalSession().RollbackTrans(trans);
					logger.Error(e, "PTAuthSource::EnableAgentDisabledUsers failed to re-enable all users, rolling back any changes made on Auth Source id " + GetObjectID() + "");
					throw ThrowException(e, "PTAuthSource::EnableAgentDisabledUsers was unable to process the request to re-enable all users, this is probably caused by a database error.  Any changes were rolledback.", unchecked((int)0x80004005));
				}
				// Returns the number of rows the update changed.
				return rowsModified;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.EnableAgentDisabledUsers");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Returns the number of agent-disabled users.
		//_________________________________________________________________________
		public virtual int GetAgentDisabledUsersCount()
		{
			try
			{
				IOKDBCursor cursor = GetInternalSession().CreateCursor(UsersPkgSQL.GetQuery("COUNT_AGENT_DISABLED_USERS"));
				cursor.SetInt(0, GetObjectID());
				cursor.SetString(1, "This user has been locked by a User Synchronization Job.");
				// An empty result is treated as an error rather than a count of zero. Otherwise
				// the first column of the first row is returned.
				IOKDBResultSet rs = cursor.Open(1);
				if (rs.IsEmpty())
				{
					throw ThrowException("PTAuthSource::NumAgentDisabledUsers got no results back from it's query of agent-disabled users.", unchecked((int)0x80004005));
				}
				int count = rs.GetRow(0).GetInt(0);
				return count;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetAgentDisabledUsersCount");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Get flag to import members of groups in other authentication sources
		//_________________________________________________________________________
		public virtual bool GetImportCrossASMembers()
		{
			try
			{
                return m_bImportCrossASMembers;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.GetImportCrossASMembers");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}
		
		//_________________________________________________________________________
		//COMMENT: Set flag to import members of groups in other authentication sources
		//_________________________________________________________________________
		public virtual void SetImportCrossASMembers(bool bImportMembers)
		{
			try
			{
                lock (GetSynchronizeLock())
				{
					// Changing this flag also raises m_bClearUserGroupSignatures, so the next
					// store writes CLEARALLUSERGROUPSIGNATURES.
					m_bImportCrossASMembers = bImportMembers;
					SetDirty(true);
					m_bClearUserGroupSignatures = true;
				}
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "PTAuthSource.SetImportCrossASMembers", "bImportMembers", XPConvert.ToString(bImportMembers));
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}

		/// This function is called by the User Synchronization job to create a user remotely using RAP0.
		/// <param name="nAdminFolderID">The folder to create the user into,can be -1</param>
		/// <param name="sUniqueName">The auth unique name for the user</param>
		/// <param name="sAuthenticationName">The auth user name used to pass RAP authentication</param>
		/// <param name="sLoginName">The user name used by applications to authenticate with the remote system</param>
		/// <param name="sDisplayName">A common name usually used for registering users</param>
		/// <param name="arrGroupUniqueNames">an array of auth unique names of their groups</param>
		/// <Return>The new user's id number</Return>
		///
		public virtual int CreateRemoteUser(int nAdminFolderID, System.String sUniqueName, System.String sAuthenticationName, System.String sLoginName, System.String sDisplayName, System.Object[] arrGroupUniqueNames)
		{
			try
			{
				IPTSession session = GetSession();
				IPTAuthSource authSrc = this;
				// Group unique names are resolved first, because both the folder choice and the
				// memberships added below use the resolved IDs.
				int[] groupIDArray = ResolveGroupUniqueNamesToPortalGroups(arrGroupUniqueNames);
				int nAuthProfileFolder;
				
				// A negative folder argument means choose automatically: the default profiles map
				// is consulted first, and any result that is not positive falls back to the new
				// user folder. Example: the map yields -1 and NewUserFolderID is 15, so the user
				// goes into folder 15. An argument of 8 is used as given.
				if (nAdminFolderID < 0)
				{
					nAuthProfileFolder = GetDefaultFolderGivenGroupMemberships(groupIDArray);
					if (!(0 < nAuthProfileFolder))
					{
						nAuthProfileFolder = authSrc.GetNewUserFolderID();
						logger.Debug("PTAuthSource.CreateRemoteUser() - Unable to find the a folder to insert the user into based on the default profiles map, will go to default folder: {0}", nAuthProfileFolder);
					}
				}
				else
				{
					nAuthProfileFolder = nAdminFolderID;
				}
				
				logger.Info("PTAuthSource.CreateRemoteUser() - User '{0}' will be created in folder {1}.", sUniqueName, nAuthProfileFolder);
				
				IPTObjectManager users = session.GetUsers();
				IPTUser newUser = (IPTUser) users.Create(nAuthProfileFolder);
				IPTServerContext userSC = (IPTServerContext) newUser;
				
				// The plain login name is kept as the mapping name, while the login name becomes
				// the prefix, a backslash and the login name.
				System.String sAuthenticationNameTemp = sLoginName;
				System.String loginName = GetDalriliaName(sLoginName, authSrc);

				// The auth source ID is stored negated, a form IsValidAuthSource accepts by
				// flipping the sign back.
				newUser.SetAuthenticationSourceID(-1 * GetObjectID());
				newUser.SetAuthenticationUser(sAuthenticationName);
				newUser.SetLoginName(loginName);
				newUser.SetName(sDisplayName);
				newUser.SetDescription(sUniqueName);
				newUser.SetMappingAuthName(sAuthenticationNameTemp);
				newUser.SetUniqueAuthName(sUniqueName);
				userSC.SetServerContextSettings(1, 0);
				userSC.Store();
				userSC.UnlockObject();
				int userID = userSC.GetObjectID();

				logger.Info("PTAuthSource.CreateRemoteUser() - create portal user with id={0}, login name='{1}' and unique id '{2}'.", XPConvert.ToString(userID), loginName, sUniqueName);

				// Failure to join the Everyone group or any resolved group is only logged; the
				// user is kept and creation continues.
				if (!PTUserGroup.InternalAddUser(GetInternalSession(), userID, GetEveryoneGroupID(), null, true))
				{
					logger.Warn("PTAuthSource.CreateRemoteUser() - Unable to add user '{0}' to everyone group {1}.", sUniqueName, GetEveryoneGroupID());
				}
				if (groupIDArray != null && groupIDArray.Length > 0)
				{
					for (int i = 0; i < groupIDArray.Length; i++)
					{
						if (!PTUserGroup.InternalAddUser(GetInternalSession(), userID, groupIDArray[i], null, false))
						{
							logger.Warn("PTAuthSource.CreateRemoteUser() - Unable to add user '{0}' to group {1}.", sUniqueName, groupIDArray[i]);
						}
					}
				}

				IOKDBTransaction pTrans = null;
				try
				{
					// Profile copying runs in its own transaction after the user exists. Only
					// XPException is caught: the transaction is rolled back, the failure is logged
					// and the new user ID is still returned. Other exceptions reach the outer
					// handler.
					pTrans = GetInternalSession().BeginTrans();

					if (this.GetUseDefaultProfilesMap())
					{
						// copy group's profile instead of the default profiles profile
						PTMyPages.BulkCopyDefaultGroupMemberships(GetInternalSession(), ((IPTServerContext) this).GetObjectID(), pTrans);
					}
					else
					{
						// use default profiles profile
						PTMyPages.BulkCopyUserProfile(GetInternalSession(), GetDefaultProfileForNewUsers(), ((IPTServerContext) this).GetObjectID(), pTrans, true);
					}
					GetInternalSession().CommitTrans(pTrans);
				}
				catch (XPException e)
				{
					if ((null != (System.Object) pTrans))
						GetInternalSession().RollbackTrans(pTrans);
					logger.Error(e, "PTAuthSource.CreateRemoteUser() - unable to copy the default profile to user '{0}'.  The user may not have been imported correctly.", loginName);
				}

				return userID;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "CreateRemoteUser", "nAdminFolderID", nAdminFolderID, "sUniqueName", sUniqueName, "sAuthenticationName", sAuthenticationName, "sLoginName", sLoginName, "sDisplayName", sDisplayName, "arrGroupUniqueNames", arrGroupUniqueNames);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, e);
			}
		}

		//_________________________________________________________________________
		//COMMENT: Build the name a user should have given a name from a provider, and an Authentication Source
		//_________________________________________________________________________
		private static System.String GetDalriliaName(System.String sLoginName, IPTAuthSource pAuthSource)
		{
			// Example: prefix CORP and login jdoe give CORP\jdoe. sLoginName must not be null,
			// because its Length sizes the builder.
			XPStringBuilder sb = new XPStringBuilder(sLoginName.Length + 16);
			sb.Append(pAuthSource.GetPrefixString());
			sb.Append('\\');
			sb.Append(sLoginName);
			return sb.ToString();
		}
		
		//_________________________________________________________________________
		//COMMENT: Examines a user's group membership and looks for the first non-Everyone group in the default profiles map.
		//The ordering of the map is important, the first group must be the group the user will be added.
		//The ordering of groups providers a "heiarchy" of groups, where the user will default to the group with the highest priority.
		//group that maps to a folder to put the new user into.
		//_________________________________________________________________________
		private int GetDefaultFolderGivenGroupMemberships(int[] arPTGroupIDs)
		{
			IPTAuthSource pAuthSrc = this;
			IPTSession pSess = GetSession();
			// arPTGroupIDs must not be null. CreateRemoteUser passes the result of
			// ResolveGroupUniqueNamesToPortalGroups, which returns an empty array instead, and an
			// empty array leads to -1.
			int nGroupsCount = arPTGroupIDs.Length;
			int nAuthSrcID = ((IPTServerContext) pAuthSrc).GetObjectID();

			// The map is read through the public getters, which return copies, so the loops below
			// work on a snapshot.
			System.Object[] arrDefaultGroupIDs = pAuthSrc.GetDefaultProfilesMap_GroupIDs();
			if (null == arrDefaultGroupIDs)
			{
				logger.Warn("PTAuthSource.GetDefaultFolderGivenGroupMemberships() - Auth source does not have default profiles group list.");
				return - 1;
			}
			int nGroupIndex = - 1;

			// The outer loop walks the map from last to first, and each match overwrites
			// nGroupIndex, so the final value is the lowest matched index and earlier map entries
			// win. Example: map groups [10, 20, 30] and memberships [30, 20] give index 1, so
			// folder entry 1 is used.
			for (int i = arrDefaultGroupIDs.Length - 1; 0 <= i; i--)
			{
				int nGroupID = XPConvert.ToInteger(arrDefaultGroupIDs[i]);
				// The inner break only ends the search for the current map entry; the outer loop
				// still goes on to lower indexes.
				for (int j = 0; j < nGroupsCount; j++)
				{
					try
					{
						if (nGroupID == arPTGroupIDs[j])
						{
							logger.Debug("PTAuthSource.GetDefaultFolderGivenGroupMemberships() - matched membership in group {0} to folder index {1}.", nGroupID, i);
							nGroupIndex = i;
							break;
						}
					}
					catch (XPException xpe)
					{
						logger.Warn(xpe, "PTAuthSource.GetDefaultFolderGivenGroupMemberships() - caught exception processing default group {0}", XPConvert.ToString(nGroupID));
					}
				}
			}

			System.Object[] arrDefaultFolderIDs = pAuthSrc.GetDefaultProfilesMap_FolderIDs();
			// No match, no folder array, or a folder array too short for the matched index each
			// return -1, which CreateRemoteUser replaces with the new user folder.
			if (nGroupIndex == - 1 || arrDefaultFolderIDs == null || arrDefaultFolderIDs.Length <= nGroupIndex)
			{
				logger.Warn("PTAuthSource.GetDefaultFolderGivenGroupMemberships() - Auth source does not have a default folders list, or the list does not contain the index {0}.", XPConvert.ToString(nGroupIndex));
				return - 1;
			}

			try
			{
				int nFolderID = XPConvert.ToInteger(arrDefaultFolderIDs[nGroupIndex]);
				return nFolderID;
			}
			catch (XPException xpe)
			{
				logger.Warn(xpe, "PTAuthSource.GetDefaultFolderGivenGroupMemberships() - caught exception processing folder index {0}", XPConvert.ToString(nGroupIndex));
			}
			return - 1;
		}
		
		//_________________________________________________________________________
		//COMMENT: Resolve all the auth unique names to portal groups
		//_________________________________________________________________________
		private int[] ResolveGroupUniqueNamesToPortalGroups(System.Object[] arrGroupUniqueNames)
		{
			// Null and empty input both yield an empty array rather than null, so callers can read
			// Length directly.
			if (arrGroupUniqueNames == null || arrGroupUniqueNames.Length == 0)
			{
				// sometimes passed in as null.
				return new int[0];
			}
			
			IPTSession pSession = GetSession();
			int nAuthSrcID = ((IPTServerContext) this).GetObjectID();
			int nNames = arrGroupUniqueNames.Length;
			int[] arrGroupIDs = new int[nNames];
			int nObjectsResolved = 0;
			// Names that cannot be resolved come back as -1 and are not counted.
			for (int i = 0; i < nNames; i++)
			{
				arrGroupIDs[i] = LookupGroupByUniqueName(XPConvert.ToString(arrGroupUniqueNames[i]));
				if (arrGroupIDs[i] != - 1)
				{
					nObjectsResolved++;
				}
			}
			
			// When any name failed, the array is rebuilt without the -1 entries, keeping the
			// original order. Example: names a, b, c with b unresolved and a, c mapping to 4 and 9
			// give [4, 9].
			if (nNames != nObjectsResolved)
			{
				logger.Debug("PTAuthSource.ResolveGroupUniqueNamesToPortalGroups() - resizing array of groups to {0} from expected {1}.  One or more group unique names could not be resolved to portal groups.", nObjectsResolved, nNames);
				int[] arrReducedGroupIDs = new int[nObjectsResolved];
				int k = 0;
				for (int i = 0; i < nNames; i++)
				{
					if (arrGroupIDs[i] != - 1)
					{
						arrReducedGroupIDs[k] = arrGroupIDs[i];
						k++;
					}
				}
				arrGroupIDs = arrReducedGroupIDs;
			}
			return arrGroupIDs;
		}
		
		//_________________________________________________________________________
		//COMMENT: Lookup the a group id given a group unique name.
		//_________________________________________________________________________
		private int LookupGroupByUniqueName(System.String sGroupUniqueName)
		{
			int nAuthSrcID = ((IPTServerContext) this).GetObjectID();
			// A null, empty or whitespace-only name returns -1 without running a query.
			if (sGroupUniqueName == null || XPStringUtility.Trim(sGroupUniqueName).Equals(""))
			{
				return - 1;
			}
			IPTObjectManager userGroupManager = GetSession().GetUserGroups();
			
			// 1 Expression+ 
			int nExpressions = 1;
			
			// Initialize expressions
			// 2 Subexpressions
			object[][] vFilter = new object[3][];
			// The filter is laid out as three rows (operands, operators, values) with one column
			// per condition. Both conditions use operator 1; one pairs operand 131072 with this
			// auth source's ID, the other pairs operand 1048576 with the unique name.
			for (int i = 0; i < 3; i++)
				vFilter[i] = new object[2];
			vFilter[0][0] = 131072;
			vFilter[1][0] = 1;
			vFilter[2][0] = nAuthSrcID;
			vFilter[0][1] = 1048576;
			vFilter[1][1] = 1;
			vFilter[2][1] = sGroupUniqueName;
			
			// Execute query
			IPTQueryResult ptUserQRes = userGroupManager.Query(nExpressions, - 1, 1, 0, - 1, vFilter);
			int nRowCount = ptUserQRes.RowCount();
			// Only exactly one match resolves. Zero or several matching groups both log a warning
			// and return -1, so an ambiguous name is dropped.
			if (nRowCount != 1)
			{
				if (nRowCount > 0)
				{
					logger.Warn("IPTAuthSource.LookupGroupByUniqueName() could not resolve unique name '{0}' to a portal group.  {1} total groups matched this unique name.", sGroupUniqueName, nRowCount);
				}
				else
				{
					logger.Warn("IPTAuthSource.LookupGroupByUniqueName() could not resolve unique name '{0}' to a portal group.  No groups matched this unique name.", sGroupUniqueName);
				}
				return - 1;
			}
			
			// The group ID is read from column 1 of the first row.
			int groupID = ptUserQRes.ItemAsInt(0, 1);
			logger.Debug("IPTAuthSource.LookupGroupByUniqueName() resolved unique name '{0}' to portal group id: {1}.", sGroupUniqueName, groupID);
			
			return groupID;
		}
	}
}
