namespace com.dalrilia.server.impl.portlet
{
	using System;
	using IPTUnknown = com.dalrilia.server.IPTUnknown;
	using PTBaseObject = com.dalrilia.server.impl.core.PTBaseObject;
	using IPTStorable = com.dalrilia.server.IPTStorable;
	using IPTObject = com.dalrilia.server.IPTObject;
	using IPTServerContext = com.dalrilia.server.IPTServerContext;
	using IPTLocalizable = com.dalrilia.server.IPTLocalizable;
	using PTBasePersist = com.dalrilia.server.impl.core.PTBasePersist;
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using XPFormat = com.dalrilia.openfoundation.util.XPFormat;
	using XPArray = com.dalrilia.openfoundation.util.XPArray;
	using XPArrayList = com.dalrilia.openfoundation.util.XPArrayList;
	using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
	using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
	using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
	using IXPEnumerator = com.dalrilia.openfoundation.util.IXPEnumerator;
	using IPTWebService = com.dalrilia.server.IPTWebService;
	using IPTAsyncGadgetProvider = com.dalrilia.server.IPTAsyncGadgetProvider;
	using IPTUserInterface = com.dalrilia.server.IPTUserInterface;
	using IPTGadget = com.dalrilia.server.IPTGadget;
	using IPTGadgetInfo = com.dalrilia.server.IPTGadgetInfo;
	using IPTSession = com.dalrilia.server.IPTSession;
	using IPTQueryResult = com.dalrilia.server.IPTQueryResult;
	using IPTStates = com.dalrilia.server.IPTStates;
	using PTMyPortalGadgetInfo = com.dalrilia.server.impl.community.PTMyPortalGadgetInfo;
	using CommPkgSQL = com.dalrilia.server.impl.community.CommPkgSQL;
	using PTLocalizedStrings = com.dalrilia.server.impl.core.PTLocalizedStrings;
	using PTQueryResult = com.dalrilia.server.impl.core.PTQueryResult;
	using Global = com.dalrilia.server.impl.core.Global;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using IInternalManagedObjectServerContext = com.dalrilia.server.impl.core.IInternalManagedObjectServerContext;
	using PTUserGroupManager = com.dalrilia.server.impl.users.PTUserGroupManager;
	using PTRemoteMigrationContext = com.dalrilia.server.impl.migration.PTRemoteMigrationContext;
	using MigrationHelpers = com.dalrilia.server.impl.migration.MigrationHelpers;
	using MigrationReference = com.dalrilia.server.impl.migration.MigrationReference;
	using XPDirectory = com.dalrilia.openfoundation.io.XPDirectory;
	using XPFileSystemObject = com.dalrilia.openfoundation.io.XPFileSystemObject;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using IOKDBCommand = com.dalrilia.openkernel.db.IOKDBCommand;
	using IOKDBCursor = com.dalrilia.openkernel.db.IOKDBCursor;
	using IOKDBResultSet = com.dalrilia.openkernel.db.IOKDBResultSet;
	using IOKDBRow = com.dalrilia.openkernel.db.IOKDBRow;
	using IOKDBTransaction = com.dalrilia.openkernel.db.IOKDBTransaction;
	
	public class PTGadget:PTBaseObject, IPTGadget, IPTAdminSettings
	{
		/// <summary>
		/// Provider identifier compared in GetHTMLTextInternal; a gadget that uses this provider
		/// and has type 1 is refused there before any rendering work starts.
		/// </summary>
		private const string g_szIntrinsicGadgetProviderCLSID = "{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}";
		
		/// <summary>
		/// Set by Initialize to the same value as the provider identifier; after that only a
		/// Serialize load or ImportHelper changes it.
		/// </summary>
		private System.String m_bstrGadgetBrowserCLSID;
        /// <summary>
        /// Stays null until Initialize, a Serialize load or ImportHelper sets it, and
        /// GetHTMLTextInternal calls Equals on it, so rendering needs one of those to have run
        /// first.
        /// </summary>
        private System.String m_bstrGadgetProviderCLSID;
        /// <summary>
        /// Empty in the constructor; Initialize overwrites it with the provider identifier, and it
        /// is saved, loaded and exported like the other fields.
        /// </summary>
        private System.String m_bstrImageUUID;
		/// <summary>
		/// Constructor default is 1; SetAlignment accepts only values greater than zero, while
		/// loads and imports take whatever value is stored.
		/// </summary>
		private int m_nAlignment;
		/// <summary>
		/// SetGadgetType accepts only 0 and 1, SetGadgetTypeTemplate writes 3 directly, and loaded
		/// or imported values are taken as stored without checks.
		/// </summary>
		private int m_nGadgetType;
		/// <summary>
		/// Bit field whose bit 0 is read and changed by GetSuppressTitleBar and
		/// SetSuppressTitleBar; the other bits are saved, loaded and exported unchanged.
		/// </summary>
		private int m_nGadgetFlags;
		/// <summary>
		/// The remote migration steps in Export and Import run only when this is greater than zero,
		/// so zero or a negative value skips them.
		/// </summary>
		private int m_nWebServiceID;
		private IXPPropertyBag m_spConfiguration; // the object owning the data in this property bag should be managing the data (executing functions in gadget provider site interfaces and such when the gadget is moved or added to the page or such)
		/// <summary>
		/// Stored form of the admin settings: PTC_PBAGFORMAT set to 9000, a
		/// PTC_ADMINGADGETSETTINGS_NUMPREFS count and NAMEi/VALUEi pairs. It is read once into the
		/// cache by CacheMyPrefs and replaced whole by WritePrefsToPropertyBag.
		/// </summary>
		private IXPPropertyBag m_spAdminGadgetSettings;
		/// <summary>
		/// True once Initialize, a Serialize load or ImportHelper has run; CheckInitialized and the
		/// storing branch of Serialize refuse to go on while it is false.
		/// </summary>
		private bool m_bInitialized;
		/// <summary>
		/// Returned by GetReadOnly and set by SetReadOnly.
		/// </summary>
		private bool m_bReadOnly;
		/// <summary>
		/// Set once CacheMyPrefs has filled the cache, so later calls skip reading the bag; no
		/// shown code sets it back to false.
		/// </summary>
		private bool m_bMyPrefsCached;
		/// <summary>
		/// Constructor and ImportHelper default it to 4; SetMandatoryGadgetOrder stores any value
		/// without initialization or read-only checks.
		/// </summary>
		private int m_lMandatoryGadgetOrder;
		/// <summary>
		/// Zero is the constructor default; SetGadgetTemplateID rejects negatives, and Export
		/// writes it as a reference of class 61.
		/// </summary>
		private int m_lGadgetTemplateID;
		/// <summary>
		/// Name-to-value map that every admin-setting read and write goes through;
		/// WritePrefsToPropertyBag turns it back into the stored bag in sorted name order.
		/// </summary>
		private XPHashtable m_mapAdminGadgetSettingsCache = new XPHashtable();
		
		// this is a workaround to remove entries added by the function
		// WorkaroundForCapitalizedUUEncodedStrings so they're removed when the
		// cache is cleared
		private XPArrayList m_arTempCacheSettingsTrackingList = new XPArrayList(3);
		
		/// <summary>
		/// Lowercase and uppercase forms of the same encoded prefix;
		/// WorkaroundForCapitalizedUUEncodedStrings mirrors a setting whose name starts with the
		/// uppercase form under a key that starts with the lowercase form.
		/// </summary>
		private const string PORTAL_CORRECT_UUENCODED_DASH = "Portal%u002d";
		private const string CAPITALIZED_UUENCODED_DASH = "Portal%u002D";
		/// <summary>
		/// Each segment starts with the platform path separator, so GetStagingPath can join them
		/// directly after the root without adding separators.
		/// </summary>
		private static readonly string SYNDICATEDCONTENTDIRECTORY = XPFileSystemObject.GetPathSeparator() + ("StagedContent");
		private static readonly string SYNDICATEDGADGETDIRECTORY = XPFileSystemObject.GetPathSeparator() + ("Portlets");
		
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTGadget));
		
		//SQL Queries
		internal const string strSQLQueryMandatoryGroups = "SELECT GroupID FROM PTMandGadgets WHERE GadgetID = ?";
		/// <summary>
		/// Used by ImportHelper to clear every mandatory-group row of this gadget before the
		/// migrated groups are added back; the query above lists the same rows for Export.
		/// </summary>
		internal const string strSQLDeleteAllMandatoryGroups = "DELETE FROM PTMandGadgets WHERE GadgetID = ?";
		
		/// <summary>
		/// Sets defaults for a new, uninitialized gadget. The provider identifiers stay null until
		/// Initialize runs, so most getters fail on a fresh object until then.
		/// </summary>
		public PTGadget(IInternalManagedObjectServerContext serverContext, InternalSession session):base(serverContext, session)
		{
			// Set default name and empty description
			SetName("New Portlet");
			SetDescription("");
			
			// Gadget specific initialization
			m_bstrImageUUID = "";
			// Both bags start empty, so Serialize and the preference methods do not meet a null
			// bag on a new object.
			m_spConfiguration = PortalObjectsFactory.CreatePropertyBag();
			m_bInitialized = false;
			m_nAlignment = 1;
			m_nGadgetType = 0;
			m_nGadgetFlags = 0;
			m_nWebServiceID = 0;
			m_bReadOnly = false;
			m_bMyPrefsCached = false;
			m_lMandatoryGadgetOrder = 4;
			m_lGadgetTemplateID = 0;
			
			m_spAdminGadgetSettings = PortalObjectsFactory.CreatePropertyBag();
		}
		/// <summary>
		/// Stores or loads all gadget fields under the synchronize lock, after the base class
		/// handles its own part. When storing, it first rebuilds the admin-settings bag from the
		/// in-memory cache, so settings added with AddAdminGadgetSetting reach storage only through
		/// this step.
		/// </summary>
		public override void Serialize(IXPPropertyBag bag, bool storing)
		{
			object tempObject6;
			System.Threading.Monitor.Enter(tempObject6 = GetSynchronizeLock());
			try
			{
				base.Serialize(bag, storing);
				if (storing)
				{
					// A gadget never set up by Initialize, a load or an import has no provider
					// identifiers, so storing it is refused with the not-initialized error.
					if (!m_bInitialized)
					{
						ThrowException("Can not store a Gadget without initializing it with a Gadget Provider first.", unchecked((int) 0x80044003));
					}
					PTBasePersist.PXSTRING_SAVE(bag, "BROWSERCLSID", m_bstrGadgetBrowserCLSID);
					PTBasePersist.PXSTRING_SAVE(bag, "PROVIDERCLSID", m_bstrGadgetProviderCLSID);
					PTBasePersist.PXSTRING_SAVE(bag, "IMAGEUUID", m_bstrImageUUID);
					PTBasePersist.PXINT_SAVE(bag, "ALIGNMENT", m_nAlignment);
					PTBasePersist.PXINT_SAVE(bag, "GADGETTYPE", m_nGadgetType);
					PTBasePersist.PXINT_SAVE(bag, "FLAGS", m_nGadgetFlags);
					PTBasePersist.PXINT_SAVE(bag, "WEBSERVICEID", m_nWebServiceID);
					PTBasePersist.PXINT_SAVE(bag, "MANDATORYORDER", m_lMandatoryGadgetOrder);
					PTBasePersist.PXINT_SAVE(bag, "TEMPLATEID", m_lGadgetTemplateID);
					if (m_spConfiguration == null)
					{
						m_spConfiguration = PortalObjectsFactory.CreatePropertyBag();
					}
					// Must come before ADMINSETTINGS is saved: it replaces m_spAdminGadgetSettings
					// with a fresh bag built from the cache, and that new bag is the one written
					// on the next line.
					WritePrefsToPropertyBag();
					PTBasePersist.PXPROPERTYBAG_SAVE(bag, "PROVIDERINFO", m_spConfiguration);
					PTBasePersist.PXPROPERTYBAG_SAVE(bag, "ADMINSETTINGS", m_spAdminGadgetSettings);
				}
				else
				{
					m_bstrGadgetBrowserCLSID = PTBasePersist.PXSTRING_LOAD(bag, "BROWSERCLSID", m_bstrGadgetBrowserCLSID);
					m_bstrGadgetProviderCLSID = PTBasePersist.PXSTRING_LOAD(bag, "PROVIDERCLSID", m_bstrGadgetProviderCLSID);
					m_bstrImageUUID = PTBasePersist.PXSTRING_LOAD(bag, "IMAGEUUID", m_bstrImageUUID);
					m_nAlignment = PTBasePersist.PXINT_LOAD(bag, "ALIGNMENT", m_nAlignment);
					m_nGadgetType = PTBasePersist.PXINT_LOAD(bag, "GADGETTYPE", m_nGadgetType);
					m_nGadgetFlags = PTBasePersist.PXINT_LOAD(bag, "FLAGS", m_nGadgetFlags);
					m_nWebServiceID = PTBasePersist.PXINT_LOAD(bag, "WEBSERVICEID", m_nWebServiceID);
					m_lMandatoryGadgetOrder = PTBasePersist.PXINT_LOAD(bag, "MANDATORYORDER", m_lMandatoryGadgetOrder);
					m_lGadgetTemplateID = PTBasePersist.PXINT_LOAD(bag, "TEMPLATEID", m_lGadgetTemplateID);
					// Both bags are loaded with null as the fallback and replaced by new empty
					// bags when null comes back, so later code can read them without null checks.
					m_spConfiguration = PTBasePersist.PXPROPERTYBAG_LOAD(bag, "PROVIDERINFO", null);
					if (m_spConfiguration == null)
					{
						m_spConfiguration = PortalObjectsFactory.CreatePropertyBag();
					}
					m_spAdminGadgetSettings = PTBasePersist.PXPROPERTYBAG_LOAD(bag, "ADMINSETTINGS", null);
					if (m_spAdminGadgetSettings == null)
					{
						m_spAdminGadgetSettings = PortalObjectsFactory.CreatePropertyBag();
					}
					// A load counts as initialization: the stored provider identifiers take the
					// place of an Initialize call.
					m_bInitialized = true;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject6);
			}
		}
		/// <summary>
		/// Returns the fixed class ID 43. Export and Import compare GetClassID() with 43 before
		/// their remote migration steps, so an override that returns another value skips them.
		/// </summary>
		public override int GetClassID()
		{
			try
			{
				return 43;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetClassID"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		
		/// <summary>
		/// Puts one admin setting into the in-memory cache, loading the stored settings first if
		/// needed, then marks the object dirty and tells the community manager about the change.
		/// The stored bag is updated only later, when Serialize or ExportHelper calls
		/// WritePrefsToPropertyBag.
		/// </summary>
		public virtual void AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, System.Object vValue)
		{
			System.String strAutoDescribedMessage;
			try
			{
				object tempObject8;
				System.Threading.Monitor.Enter(tempObject8 = GetSynchronizeLock());
				try
				{
					// Unlike most setters, this path has no CheckInitialized; only the read-only
					// check applies.
					CheckReadOnly();
					AddPrefToCache(bstrAdminGadgetSetting, vValue);
					SetDirty(true); // tell the serverContext that it should persist this object when the time comes
					// update the preference in community in case this is a portlet like "PersonalPortal" that community cares about
					com.dalrilia.server.impl.community.PTCommunityManager.UpdatePortletAdminPreference(this, bstrAdminGadgetSetting, GetInternalSession());
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject8);
				}
			}
			catch (System.Exception XPEx)
			{
				// The value is logged as [NOT TRACED] rather than with its contents.
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.AddAdminGadgetSetting", "bstrAdminGadgetSetting", bstrAdminGadgetSetting, "vValue", "[NOT TRACED]"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		/// <summary>
		/// The typed overloads only box their value and forward to the object overload, adding a
		/// second layer of error description around the call.
		/// </summary>
		public virtual void AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, XPDateTime vValue)
		{
			try
			{
				AddAdminGadgetSetting(bstrAdminGadgetSetting, (System.Object) vValue);
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.AddAdminGadgetSetting", "bstrAdminGadgetSetting", bstrAdminGadgetSetting, "vValue", "[NOT TRACED]"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, System.String vValue)
		{
			try
			{
				AddAdminGadgetSetting(bstrAdminGadgetSetting, (System.Object) vValue);
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.AddAdminGadgetSetting", "bstrAdminGadgetSetting", bstrAdminGadgetSetting, "vValue", "[NOT TRACED]"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, double vValue)
		{
			try
			{
				AddAdminGadgetSetting(bstrAdminGadgetSetting, (System.Object) vValue);
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.AddAdminGadgetSetting", "bstrAdminGadgetSetting", bstrAdminGadgetSetting, "vValue", "[NOT TRACED]"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void AddAdminGadgetSetting(System.String bstrAdminGadgetSetting, int vValue)
		{
			try
			{
				AddAdminGadgetSetting(bstrAdminGadgetSetting, (System.Object) vValue);
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.AddAdminGadgetSetting", "bstrAdminGadgetSetting", bstrAdminGadgetSetting, "vValue", "[NOT TRACED]"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		
		/// <param name="lGroupID">- Group to make a mandatory member of the gadget</param>
		public virtual void AddMandatoryGroup(int lGroupID)
		{
			// Makes this gadget mandatory for a group. It rejects negative IDs, needs access level
			// 7 or more on both the gadget and the group, and inserts the PTMandGadgets row. When
			// bit 0 of server config parameter 16 is set and the ID is positive, it also writes an
			// audit message that names the group. Group ID 0 passes the checks and is inserted but
			// never audited. ImportHelper calls this for each migrated group and ignores its
			// failures.
			try
			{
				object tempObject10;
				System.Threading.Monitor.Enter(tempObject10 = GetSynchronizeLock());
				try
				{
					if (lGroupID < 0)
					{
						logger.Info("PTGadget::AddMandatoryGroupMember: Invalid group ID {0}.", (System.Int64) lGroupID);
						ThrowException("Invalid group ID.", unchecked((int) 0x80070057));
					}
					
					int nUserAccessLevel;
					// First check: the current user's access level on this gadget.
					nUserAccessLevel = GetAccessLevel();
					if (nUserAccessLevel < 7)
						ThrowException("You do not have permission to make this gadget mandatory for any groups because you do not have Edit access on the gadget.", unchecked((int) 0x80044022));
					
					//check to see if the user has permission to het access level on thegroup for which we are trying to set the gadget mandatory for
					PTUserGroupManager ptUserGroupManager = new PTUserGroupManager(GetInternalSession());
					// Second check: the same threshold, applied to the group object through a user
					// group manager for the current session.
					nUserAccessLevel = ptUserGroupManager.CheckUserAccessToSingleObject(GetInternalSession(), lGroupID);
					if (nUserAccessLevel < 7)
						ThrowException("You do not have permission to make this gadget mandatory for this group because you do not have Edit access on the group.", unchecked((int) 0x80044022));
					
					// The gadget ID comes from the server context here, while RemoveMandatoryGroup
					// uses GetObjectID directly.
					int lGadgetID = GetServerContext().GetObjectID();
					// The insert happens before the audit step; RemoveMandatoryGroup audits before
					// it deletes.
					InternalAddMandatoryGroup(lGroupID, lGadgetID, GetInternalSession());
					if (lGroupID > 0)
					{
						// lookup group name
						InternalSession spIS = GetInternalSession();
						if ((XPConvert.ToInteger(spIS.GetServerConfigParameter(16)) & 1) != 0)
						{
							System.String strQuery = CommPkgSQL.GetQuery("GET_GROUP_NAME");
							IOKDBCursor rs = spIS.CreateCursor(strQuery);
							rs.SetInt(0, lGroupID);
							IOKDBResultSet resultSet = rs.Open(-1);
							int row = 0;
							// Only the first row of the name lookup is used; if no row comes back,
							// no audit message is written.
							IOKDBRow pGroupNameRow = resultSet.GetRow(row);
							if (pGroupNameRow != null)
							{
								System.String strGroupName = pGroupNameRow.GetString("Name");
								System.String strGroupNameL = strGroupName;
								spIS.AuditMsg(43, lGadgetID, GetName(), 1,
									"Gadget '" + GetName() + "' is being made mandatory for group '" + strGroupNameL + "'.");
							}
						}
					}
					logger.Info("PTGadget::AddMandatoryGroup: added group {0} to gadget {1}.", (System.Int64) lGroupID, (System.Int64) lGadgetID);
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject10);
				}
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.AddMandatoryGroup", "lGroupID", lGroupID});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual int GetAlignment()
		{
			try
			{
				// Like the other property getters here, except GetMandatoryGadgetOrder and
				// GetReadOnly, this calls CheckInitialized first, so reading a freshly constructed
				// gadget fails until it is initialized.
				CheckInitialized();
				
				return m_nAlignment;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetAlignment"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual System.String GetGadgetBrowserCLSID()
		{
			try
			{
				CheckInitialized();
				
				return m_bstrGadgetBrowserCLSID;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetGadgetBrowserCLSID"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual System.String GetGadgetProviderCLSID()
		{
			try
			{
				CheckInitialized();
				
				return m_bstrGadgetProviderCLSID;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetGadgetProviderCLSID"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		
		/// <summary> 91575 Create personalized pages for 
		/// determining the portlets associated with the template
		/// </summary>
		public virtual int GetGadgetTemplateID()
		{
			try
			{
				CheckInitialized();
				
				return m_lGadgetTemplateID;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetGadgetTemplateID"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual int GetGadgetType()
		{
			try
			{
				CheckInitialized();
				
				return m_nGadgetType;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetGadgetType"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual System.Object[][] GetHTMLText(System.Object vApplicationDataStateObject)
		{
			try
			{
				// Renders in mode 2 through GetHTMLTextInternal, which reads the session's states
				// and session info, hence the session check before it.
				CheckInitialized();
				CheckSessionAvailable();
				
				return GetHTMLTextInternal(vApplicationDataStateObject, 2);
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetHTMLText", "vApplicationDataStateObject", vApplicationDataStateObject});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual int GetMandatoryGadgetOrder()
		{
			try
			{
				// Has no initialization check, unlike the other getters, so it returns the
				// constructor default of 4 even before Initialize.
				return m_lMandatoryGadgetOrder;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetMandatoryGadgetOrder"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual IXPPropertyBag GetProviderInfo()
		{
			try
			{
				CheckInitialized();
				
				// Returns the live configuration bag itself, not a copy, so callers edit it in
				// place; marking the object dirty here makes sure those edits are persisted even
				// though no setter runs.
				if (null == m_spConfiguration)
				{
					m_spConfiguration = PortalObjectsFactory.CreatePropertyBag();
				}
				SetDirty(true);
				return m_spConfiguration;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetProviderInfo"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual bool GetSuppressTitleBar()
		{
			try
			{
				CheckInitialized();
				
				// Tests bit 0 of the flags: flags 5 gives true, flags 4 gives false.
				return (m_nGadgetFlags & 1) > 0;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetSuppressTitleBar"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual int GetWebServiceID()
		{
			try
			{
				CheckInitialized();
				
				return m_nWebServiceID;
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.GetWebServiceID"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual IPTQueryResult QueryMandatoryGroups()
		{
			try
			{
				object tempObject12;
				System.Threading.Monitor.Enter(tempObject12 = GetSynchronizeLock());
				try
				{
					// Lists the groups this gadget is mandatory for: a packaged query bound to the
					// gadget ID, turned into portal result rows with one column localized, and
					// wrapped in a query result with column categories 16, 1 and 8.
					int gadgetID = this.GetObjectID();
					IOKDBCursor groupListCursor = GetInternalSession().CreateCursor(GadgetPkgSQL.GetQuery("GADGET_QUERY_MANDATORY_GROUPS"));
					groupListCursor.SetInt(0, gadgetID);
					IOKDBResultSet resultSet = groupListCursor.Open(-1);
					// Converts the database result into the object[][] layout that the localizer
					// and PTQueryResult take.
					object[][] assResults = com.dalrilia.server.impl.core.Global.InvertToPortalResultSet(resultSet);
					int[] anColumnCategories = new int[]{16, 1, 8};
					PTLocalizedStrings.LocalizeColumnInArray(assResults, 2, 1, 2, 0, GetInternalSession());
					IPTQueryResult queryResult = new PTQueryResult(anColumnCategories, assResults);
					return queryResult;
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject12);
				}
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.QueryMandatoryGroups"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		
		/// <param name="lGroupID">- Group to remove as mandatory member from the gadget</param>
		public virtual void RemoveMandatoryGroup(int lGroupID)
		{
			// Ends this gadget's mandatory status for one group, with the same ID and access
			// checks as AddMandatoryGroup. It then audits under the same config condition and
			// deletes the PTMandGadgets row for this gadget and group; if no such row exists, the
			// delete affects nothing.
			try
			{
				object tempObject14;
				System.Threading.Monitor.Enter(tempObject14 = GetSynchronizeLock());
				try
				{
					if (lGroupID < 0)
					{
						logger.Info("PTGadget::RemoveMandatoryGroup: Invalid group ID {0}.", (System.Int64) lGroupID);
						ThrowException("Invalid group ID.", unchecked((int) 0x80070057));
					}
					
					int nUserAccessLevel;
					nUserAccessLevel = GetAccessLevel();
					if (nUserAccessLevel < 7)
						ThrowException("You do not have permission to remove mandatory group from this gadget because you do not have Edit access to this gadget.", unchecked((int) 0x80044022));
					
					//check to see if the user has permission to het access level on thegroup for which we are trying to set the gadget mandatory for
					PTUserGroupManager ptUserGroupManager = new PTUserGroupManager(GetInternalSession());
					nUserAccessLevel = ptUserGroupManager.CheckUserAccessToSingleObject(GetInternalSession(), lGroupID);
					if (nUserAccessLevel < 7)
						ThrowException("You do not have permission to remove this mandatory group from the gadget because you do not have Edit access to this group.", unchecked((int) 0x80044022));
					
					int lGadgetID = GetObjectID();
					if (lGroupID > 0)
					{
						// lookup group name
						InternalSession spIS = GetInternalSession();
						// The audit runs before the delete, so the group name is looked up and the
						// message recorded while the row still exists.
						if ((XPConvert.ToInteger(spIS.GetServerConfigParameter(16)) & 1) != 0)
						{
							System.String strQuery = CommPkgSQL.GetQuery("GET_GROUP_NAME");
							IOKDBCursor rs = spIS.CreateCursor(strQuery);
							rs.SetInt(0, lGroupID);
							IOKDBResultSet resultSet = rs.Open(1);
							IOKDBRow pGroupNameRow = resultSet.GetRow(0);
							if (pGroupNameRow != null)
							{
								System.String strGroupName = pGroupNameRow.GetString("Name");
								System.String strGroupNameL = strGroupName;
								spIS.AuditMsg(43, lGadgetID, GetName(), 1,
									"Gadget '" + GetName() + "' is no longer mandatory for group '" + strGroupNameL + "'.");
							}
						}
					}
					InternalRemoveMandatoryGroup(lGroupID, lGadgetID, GetInternalSession());
					logger.Info("PTGadget::RemoveMandatoryGroup: removed group {0} from gadget {1}.", (System.Int64) lGroupID, (System.Int64) lGadgetID);
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject14);
				}
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.RemoveMandatoryGroup", "lGroupID", lGroupID});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void SetAlignment(int GadgetAlignment)
		{
			System.String strAutoDescribedMessage;
			try
			{
				CheckInitialized();
				CheckReadOnly();
				// Zero and negatives are rejected; any positive value is stored as is.
				if (GadgetAlignment <= 0)
				{
					ThrowException("Invalid alignment.", unchecked((int) 0x80070057));
				}
				
				m_nAlignment = GadgetAlignment;
				SetDirty(true);
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.SetAlignment", "GadgetAlignment", GadgetAlignment});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		
		/// <summary> 91575 Create personalized pages for adding the capability to tie a portlet with a template</summary>
		public virtual void SetGadgetTemplateID(int lGadgetTemplateID)
		{
			System.String strAutoDescribedMessage;
			try
			{
				CheckInitialized();
				CheckReadOnly();

				// Only negatives are rejected; zero, the constructor default, is accepted.
				if (lGadgetTemplateID < 0)
				{
					ThrowException("Invalid alignment.", unchecked((int) 0x80070057));
				}
				
				m_lGadgetTemplateID = lGadgetTemplateID;
				SetDirty(true);
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.SetGadgetTemplateID", "lGadgetTemplateID", lGadgetTemplateID});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void SetGadgetType(int nGadgetType)
		{
			System.String strAutoDescribedMessage;
			try
			{
				CheckInitialized();
				CheckReadOnly();
				// Only 0 and 1 pass; SetGadgetTypeTemplate is the only shown way to store 3.
				switch (nGadgetType)
				{
					
					case 0: 
					case 1: 
						break;
					
					default: 
						ThrowException("Invalid GadgetType. Must be 'Personal' or 'Community'.", unchecked((int) 0x80070057));
						break;
					
				}
				m_nGadgetType = nGadgetType;
				SetDirty(true);
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.SetGadgetType", "nGadgetType", nGadgetType});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void SetMandatoryGadgetOrder(int lMandatoryGadgetOrder)
		{
			System.String strAutoDescribedMessage;
			try
			{
				// Stored without CheckInitialized or CheckReadOnly, unlike the other setters, and
				// with no range check.
				m_lMandatoryGadgetOrder = lMandatoryGadgetOrder;
				SetDirty(true);
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.SetMandatoryGadgetOrder", "lMandatoryGadgetOrder", lMandatoryGadgetOrder});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void SetProviderInfo(System.Object vGadgetConfigurationBagAsXML)
		{
			System.String strAutoDescribedMessage;
			try
			{
				object tempObject16;
				System.Threading.Monitor.Enter(tempObject16 = GetSynchronizeLock());
				try
				{
					CheckInitialized();
					CheckReadOnly();
					IXPPropertyBag spConfiguration = null;
					// Accepts either a ready property bag, which becomes the live configuration
					// object itself, or an XML string, which is parsed into a new bag. Any other
					// type, including null, leaves spConfiguration null, so the
					// invalid-configuration error is raised and the current bag stays in place.
					if (vGadgetConfigurationBagAsXML is IXPPropertyBag)
					{
						spConfiguration = (IXPPropertyBag) vGadgetConfigurationBagAsXML;
					}
					else if (vGadgetConfigurationBagAsXML is System.String)
					{
						spConfiguration = PortalObjectsFactory.CreatePropertyBag();
						spConfiguration.LoadFromXML((System.String) vGadgetConfigurationBagAsXML);
					}
					if (null != spConfiguration)
					{
						m_spConfiguration = null;
						m_spConfiguration = spConfiguration;
					}
					else
					{
						ThrowException("Invalid Configuration information.", unchecked((int) 0x80070057));
					}
					SetDirty(true);
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject16);
				}
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.SetProviderInfo", "vGadgetConfigurationBagAsXML", vGadgetConfigurationBagAsXML});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void SetSuppressTitleBar(bool bSuppressTitleBar)
		{
			System.String strAutoDescribedMessage;
			try
			{
				object tempObject18;
				System.Threading.Monitor.Enter(tempObject18 = GetSynchronizeLock());
				try
				{
					CheckInitialized();
					CheckReadOnly();
					// The flag arithmetic runs only when the bit actually changes, so adding or
					// subtracting 1 sets or clears bit 0 without touching other bits: flags 6 with
					// true becomes 7, flags 7 with false becomes 6, and flags 7 with true stays 7.
					bool bOldSuppressTitleBar = (m_nGadgetFlags & 1) > 0;
					if (bOldSuppressTitleBar != bSuppressTitleBar)
					{
						if (bSuppressTitleBar)
						{
							m_nGadgetFlags += 1;
						}
						else
						{
							m_nGadgetFlags -= 1;
						}
					}
					// The object is marked dirty even when nothing changed.
					SetDirty(true);
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject18);
				}
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.SetSuppressTitleBar", "bSuppressTitleBar", bSuppressTitleBar});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void SetWebServiceID(int lWebServiceID)
		{
			System.String strAutoDescribedMessage;
			try
			{
				CheckInitialized();
				CheckReadOnly();
				// Any ID is stored, including zero or negatives; only values above zero trigger
				// the remote steps in Export and Import.
				m_nWebServiceID = lWebServiceID;
				SetDirty(true);
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.SetWebServiceID", "lWebServiceID", lWebServiceID});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		/// <summary>
		/// All three overloads forward to LookupPrefs, which returns names in row 0 and values in
		/// row 1 as a string jagged array that can be returned as object[][].
		/// </summary>
		public virtual System.Object[][] LookupAdminGadgetSettings(System.String vsaSettings)
		{
			try
			{
				return LookupPrefs(vsaSettings);
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.LookupAdminGadgetSettings", "vsaSettings", vsaSettings});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual System.Object[][] LookupAdminGadgetSettings(System.String[] vsaSettings)
		{
			try
			{
				return LookupPrefs(vsaSettings);
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.LookupAdminGadgetSettings", "vsaSettings", vsaSettings});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual System.Object[][] LookupAdminGadgetSettings(System.Object vsaSettings)
		{
			try
			{
				return LookupPrefs(vsaSettings);
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.LookupAdminGadgetSettings", "vsaSettings", vsaSettings});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public virtual void RemoveAdminGadgetSetting(System.String bstrAdminGadgetSetting)
		{
			System.String strAutoDescribedMessage;
			try
			{
				object tempObject20;
				System.Threading.Monitor.Enter(tempObject20 = GetSynchronizeLock());
				try
				{
					// Removes the setting from the cache only; the stored bag loses it when
					// WritePrefsToPropertyBag next rebuilds it during a store or export.
					CheckReadOnly();
					DeletePrefFromCache(bstrAdminGadgetSetting);
					SetDirty(true); // tell the serverContext that it should persist this object when the time comes
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject20);
				}
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.RemoveAdminGadgetSetting", "bstrAdminGadgetSetting", bstrAdminGadgetSetting});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			System.String strAutoDescribedMessage;
			try
			{
				object tempObject22;
				System.Threading.Monitor.Enter(tempObject22 = GetSynchronizeLock());
				try
				{
					// Builds a migration element: base fields first through ExportBasic, then a
					// PTPORTLET section filled by ExportHelper, which subclasses can override to
					// add their own data.
					IPTMigrationElement spME = com.dalrilia.server.impl.migration.MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					const bool bSimpleElement = true; // fake it so we don't export an extra layer of xml that is not used on import
					ExportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement("PTPORTLET", bSimpleElement);
					//child xml segments added in the next function (which is overridden by subclasses)
					ExportHelper(spME, pMigrationConfigBag);
					//end child xml segments
					spME.EndComplexElement("PTPORTLET");
					return spME;
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject22);
				}
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.Export", "pMigrationConfigBag", pMigrationConfigBag});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		
		// this method is designed to be overridden by subclasses to export the additional data associated with them
		protected virtual void ExportHelper(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			// Writes the fields under the same key names Serialize uses. The web service and
			// template IDs go out as object references with dependency type 1 and classes 47 and
			// 61, and ImportHelper reads them back through PXOBJECTREFERENCE_LOAD and GetObjectID.
			com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(spME, "BROWSERCLSID", m_bstrGadgetBrowserCLSID);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(spME, "PROVIDERCLSID", m_bstrGadgetProviderCLSID);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXSTRING_SAVE(spME, "IMAGEUUID", m_bstrImageUUID);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_SAVE(spME, "ALIGNMENT", m_nAlignment);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_SAVE(spME, "GADGETTYPE", m_nGadgetType);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_SAVE(spME, "FLAGS", m_nGadgetFlags);
			int iMigrationDependencyType_Normal = 1;
			int iWebServicesObjectID = 47;
			MigrationReference migrRefWebService = new MigrationReference(iMigrationDependencyType_Normal, iWebServicesObjectID, m_nWebServiceID);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "WEBSERVICEID", migrRefWebService);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_SAVE(spME, "MANDATORYORDER", m_lMandatoryGadgetOrder);
			int iTemplatesObjectID = 61;
			MigrationReference migrGadgetTemplateID = new MigrationReference(iMigrationDependencyType_Normal, iTemplatesObjectID, m_lGadgetTemplateID);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "TEMPLATEID", migrGadgetTemplateID);
			if (m_spConfiguration == null)
			{
				m_spConfiguration = new com.dalrilia.openfoundation.util.XPPropertyBag();
			}
			// Rebuilds the admin-settings bag from the cache, so the exported ADMINSETTINGS
			// includes settings changed since the last store.
			WritePrefsToPropertyBag();
			com.dalrilia.server.impl.migration.MigrationHelpers.PXPROPERTYBAG_SAVE(spME, "PROVIDERINFO", m_spConfiguration);
			com.dalrilia.server.impl.migration.MigrationHelpers.PXPROPERTYBAG_SAVE(spME, "ADMINSETTINGS", m_spAdminGadgetSettings);
			
			// begin migration on the remote gadget if supported
			if (m_nWebServiceID > 0)
			{
				IPTSession session = GetServerContext().GetSession();
				IPTWebService webServiceObject = null;
				try
				{
					webServiceObject = (IPTWebService) session.GetWebServices().Open(m_nWebServiceID, false);
				}
				catch (System.Exception XPEx)
				{
					System.Object[] arrParameters = new System.Object[]{m_nWebServiceID};
					ThrowException(XPEx, XPFormat.Format("Portlet was not able to open its associated web service. ID: {0}", arrParameters), unchecked((int) 0x80004005));
				}
				if (null == webServiceObject)
				{
					System.Object[] arrParameters = new System.Object[]{m_nWebServiceID};
					ThrowException(XPFormat.Format("Portlet was not able to get a reference to its associated web service. ID: {0}", arrParameters), unchecked((int) 0x80004005));
				}
				// Each remote step needs class ID 43 and a particular bit in the web service's
				// personalization value: bit value 32 for the remote migration call, bit value 64
				// for the profile page reference.
				if (GetClassID() == 43 && (webServiceObject.GetSupportsPersonalization() & 32) != 0)
				{
					    System.String szMigrationURL = webServiceObject.GetAbsoluteURL("PTC_HTTPGADGET_MIGRATIONURL");
					    System.String szAuthKey = (System.String) GetInternalSession().GetServerConfigParameter(62);
					    // Turns the NAMEi/VALUEi pairs just rebuilt into [name, value] rows; for
					    // example NUMPREFS 2 gives [[NAME0, VALUE0], [NAME1, VALUE1]].
					    int nNumPrefs = m_spAdminGadgetSettings.ReadAsInt("PTC_ADMINGADGETSETTINGS_NUMPREFS");
					    System.Object[][] assPreferences = new System.Object[nNumPrefs][];
					    for (int iPref = 0; iPref < nNumPrefs; iPref++)
					    {
					        assPreferences[iPref] = new System.Object[2];
					    }
					    for (int iPref = 0; iPref < nNumPrefs; iPref++)
					    {
					        System.String pstrNameInput = m_spAdminGadgetSettings.ReadAsString("NAME" + iPref);
					        assPreferences[iPref][0] = pstrNameInput;
					        System.String pstrValueInput = m_spAdminGadgetSettings.ReadAsString("VALUE" + iPref);
					        assPreferences[iPref][1] = pstrValueInput;
					    }
					    IPTRemoteMigrationContext remoteMigrator = new PTRemoteMigrationContext(webServiceObject);
					    // The dependency data returned by the source service is stored as
					    // REMOTEDATA, and ImportHelper passes it on to the destination. A null
					    // result is only logged, and the export goes on without REMOTEDATA, which
					    // makes ImportHelper skip its remote step.
					    System.String strRemoteDependencyData = remoteMigrator.BeginMigrationAtSource(szMigrationURL, szAuthKey, GetObjectUUID(), assPreferences);
					    if (strRemoteDependencyData != null)
					    {
					        spME.WriteSimpleElement("REMOTEDATA", strRemoteDependencyData);
					    }
					    else
					    {
					        logger.Error(Global.ReplaceTokens("PTGadget.ExportHelper received a null return value from remote portlet migration. Studio or other remote portlet with UUID {0} failed to migrate.", GetObjectUUID()));
					    }
				}
				// profile page migration
				if (GetClassID() == 43 && (webServiceObject.GetSupportsPersonalization() & 64) != 0)
				{
					// Row 1 of the lookup holds the values, so [1][0] is the value stored for
					// LAYOUTID.
					System.Object[][] assProfilePageID = LookupAdminGadgetSettings("LAYOUTID");
					if (assProfilePageID[1][0] != null)
					{
						int lProfilePageID = XPConvert.ToInteger(assProfilePageID[1][0]);
						// need to tie the gadget to profile page
						MigrationReference migrRefProfilePage = new MigrationReference(33, 59, lProfilePageID);
						com.dalrilia.server.impl.migration.MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "PROFILEPAGEID", migrRefProfilePage);
					}					
				}
			} // end special handling for remote migration
			// write out references for mandatory groups
			
			IOKDBCursor groupListCursor = GetInternalSession().CreateCursor(strSQLQueryMandatoryGroups);
			groupListCursor.SetInt(0, this.GetObjectID());
			IOKDBResultSet rsGroupList = groupListCursor.Open(-1);
			int cGroups = rsGroupList.GetNumRows();
			
			if (cGroups > 0)
			{
				// The array length matches the row count, and a null row leaves its slot null. The
				// element is written only when there is at least one row, so ImportHelper's
				// ChildElementExists check fails for gadgets without mandatory groups.
				MigrationReference[] arrGroupReferences = new MigrationReference[cGroups];
				
				for (int i = 0; i < cGroups; i++)
				{
					IOKDBRow pRow = rsGroupList.GetRow(i);
					// the row may be null, in which case it is skipped
					if (null == pRow)
						continue;
					
					int lGroupID = pRow.GetInt("GroupID");
					
					arrGroupReferences[i] = new MigrationReference();
					arrGroupReferences[i].SetDependencyType(12);
					arrGroupReferences[i].SetClassID(2);
					arrGroupReferences[i].SetObjectID(lGroupID);
				}
				com.dalrilia.server.impl.migration.MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "MANDGROUPS", arrGroupReferences);
			}
			// end write out references for mandatory groups
		}
		public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			System.String strAutoDescribedMessage;
			try
			{
				object tempObject24;
				System.Threading.Monitor.Enter(tempObject24 = GetSynchronizeLock());
				try
				{
					// Mirrors Export: base data through ImportBasic, then the PTPORTLET section
					// through ImportHelper, which subclasses can override.
					const bool bSimpleElement = false; //always a complex element for this type
					ImportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement("PTPORTLET", bSimpleElement);
					//child xml segments added in the next function (which is overridden by subclasses)
					ImportHelper(spME, pMigrationConfigBag);
					//end child xml segments
					spME.EndComplexElement("PTPORTLET");
				}
				finally
				{
					System.Threading.Monitor.Exit(tempObject24);
				}
			}
			catch (System.Exception XPEx)
			{
				strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.Import", "spME", spME, "pMigrationConfigBag", pMigrationConfigBag});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		
		// this method is designed to be overridden by subclasses to import the additional data associated with them
		protected virtual void ImportHelper(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			// Reads the fields in the layout ExportHelper writes. Reference-typed IDs are taken
			// from the object IDs of the loaded references, and MANDATORYORDER falls back to 4.
			m_bstrGadgetBrowserCLSID = spME.ReadSimpleElementAsString("BROWSERCLSID");
			m_bstrGadgetProviderCLSID = spME.ReadSimpleElementAsString("PROVIDERCLSID");
			m_bstrImageUUID = spME.ReadSimpleElementAsString("IMAGEUUID");
			
			m_nAlignment = com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_LOAD(spME, "ALIGNMENT", m_nAlignment);
			m_nGadgetType = com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_LOAD(spME, "GADGETTYPE", m_nGadgetType);
			m_nGadgetFlags = com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_LOAD(spME, "FLAGS", m_nGadgetFlags);
			MigrationReference migrRefWebService = com.dalrilia.server.impl.migration.MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "WEBSERVICEID");
			m_nWebServiceID = migrRefWebService.GetObjectID();
			m_lMandatoryGadgetOrder = com.dalrilia.server.impl.migration.MigrationHelpers.PXINT_LOAD(spME, "MANDATORYORDER", 4);
			MigrationReference migrRefGadgetTemplateID = com.dalrilia.server.impl.migration.MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "TEMPLATEID");
			m_lGadgetTemplateID = migrRefGadgetTemplateID.GetObjectID();
			
			// A missing bag is replaced by a new empty XPPropertyBag, as Serialize does when
			// loading.
			m_spConfiguration = com.dalrilia.server.impl.migration.MigrationHelpers.PXPROPERTYBAG_LOAD(spME, "PROVIDERINFO", m_spConfiguration);
			if (m_spConfiguration == null)
			{
				m_spConfiguration = new com.dalrilia.openfoundation.util.XPPropertyBag();
			}
			
			m_spAdminGadgetSettings = com.dalrilia.server.impl.migration.MigrationHelpers.PXPROPERTYBAG_LOAD(spME, "ADMINSETTINGS", m_spAdminGadgetSettings);
			if (m_spAdminGadgetSettings == null)
			{
				m_spAdminGadgetSettings = new com.dalrilia.openfoundation.util.XPPropertyBag();
			}
			
			// begin migration on the remote gadget if supported
			if (m_nWebServiceID > 0 && spME.ChildElementExists("REMOTEDATA") && GetClassID() == 43)
			{
				IPTSession session = GetServerContext().GetSession();
				IPTWebService webServiceObject = null;
				try
				{
					webServiceObject = (IPTWebService) session.GetWebServices().Open(m_nWebServiceID, false);
				}
				catch (System.Exception XPEx)
				{
					System.Object[] arrParameters = new System.Object[]{m_nWebServiceID};
					ThrowException(XPEx, XPFormat.Format("Portlet was not able to open its associated web service. ID: {0}", arrParameters), unchecked((int) 0x80004005));
				}
				if (null == webServiceObject)
				{
					System.Object[] arrParameters = new System.Object[]{m_nWebServiceID};
					ThrowException(XPFormat.Format("Portlet was not able to get a reference to its associated web service. ID: {0}", arrParameters), unchecked((int) 0x80004005));
				}
				if ((webServiceObject.GetSupportsPersonalization() & 32) != 0)
				{
					System.String szMigrationURL = webServiceObject.GetAbsoluteURL("PTC_HTTPGADGET_MIGRATIONURL");
					System.String szAuthKey = (System.String) GetInternalSession().GetServerConfigParameter(62);
					int nNumPrefs = m_spAdminGadgetSettings.ReadAsInt("PTC_ADMINGADGETSETTINGS_NUMPREFS");
					// The preferences are sent as n rows of [name, value] pairs, as on export.
					System.Object[][] assPreferences = new System.Object[nNumPrefs][];
					for (int iPref = 0; iPref < nNumPrefs; iPref++)
					{
						assPreferences[iPref] = new System.Object[2];
					}
					for (int iPref = 0; iPref < nNumPrefs; iPref++)
					{
						System.String pstrNameInput = m_spAdminGadgetSettings.ReadAsString("NAME" + iPref);
						assPreferences[iPref][0] = pstrNameInput;
						System.String pstrValueInput = m_spAdminGadgetSettings.ReadAsString("VALUE" + iPref);
						assPreferences[iPref][1] = pstrValueInput;
					}
					System.String szRemoteDependencyData = spME.ReadSimpleElementAsString("REMOTEDATA");
					IPTRemoteMigrationContext remoteMigrator = new PTRemoteMigrationContext(webServiceObject);
					// Sends the destination service the object UUID, the preference rows and the
					// dependency data recorded at the source.
					remoteMigrator.EndMigrationAtDestination(szMigrationURL, szAuthKey, GetObjectUUID(), assPreferences, szRemoteDependencyData);
				} // end special handling for remote migration
			}
			// A migrated profile page reference replaces VALUE0 in the admin-settings bag with the
			// destination page ID as a string. Only the bag is written here; the settings cache is
			// filled from the bag by CacheMyPrefs.
			if (spME.ChildElementExists("PROFILEPAGEID"))
			{
				MigrationReference migrRefProfilePage = com.dalrilia.server.impl.migration.MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "PROFILEPAGEID");
				if (null != migrRefProfilePage)
				{
					m_spAdminGadgetSettings.Remove("VALUE0");
					m_spAdminGadgetSettings.Write("VALUE0", XPConvert.ToString(migrRefProfilePage.GetObjectID()));
				}
			}
			// delete all entries in PTMandatoryGroups for this gadgetid, so that we always make it match migration source
			IOKDBCommand dbCommand = GetInternalSession().CreateCommand(strSQLDeleteAllMandatoryGroups);
			dbCommand.SetInt(0, this.GetObjectID());
			dbCommand.Execute();
			// The ACL import flag defaults to 1, and groups are re-added only when it is 1. The
			// delete above runs regardless, so any other value leaves the gadget with no mandatory
			// groups.
			int colImport = PTBasePersist.PXINT_LOAD(pMigrationConfigBag, "PT_MIGRATEFLAG_IMPORT_ACLS", 1);
			//
			// LOAD GROUPS
			//
			if (spME.ChildElementExists("MANDGROUPS") && colImport == 1)
			{
				// set user and group refs
				MigrationReference[] arrNewGroupRefs = com.dalrilia.server.impl.migration.MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "MANDGROUPS");

				if (arrNewGroupRefs != null && arrNewGroupRefs.Length > 0)
				{
					int cGroups = arrNewGroupRefs.Length;
					for (int iGroup = 0; iGroup < cGroups; iGroup++)
					{
						int iGroupID = arrNewGroupRefs[iGroup].GetObjectID();
						
						// Group references that resolve to 0 are skipped. Each other group goes
						// through AddMandatoryGroup, so the importing user's access checks apply,
						// and any failure is logged at debug level and skipped.
						if (iGroupID != 0)
						{
						    try
		                    {
								AddMandatoryGroup(iGroupID);
		                    }
		                    catch (System.Exception)
		                    {
								logger.Debug("Ignoring exception while trying to import mandatory groups for a portlet with ID {0}. The group with id {1} is probably already set to mandatory on this portlet", (System.Int64) GetObjectID(), (System.Int64) iGroupID);
		                    }
						}
						
					}
				}
			}
			// An import counts as initialization, as a Serialize load does.
			m_bInitialized = true;
		}
		private void CheckInitialized()
		{
			// Guard used by the getters and setters; it raises the not-initialized error while
			// m_bInitialized is false.
			if (!m_bInitialized)
			{
				ThrowException("Gadget has not yet been initialized.", unchecked((int) 0x80044003));
			}
		}
		public virtual bool GetReadOnly()
		{
			return m_bReadOnly;
		}
		public override void SetReadOnly(bool bReadOnly)
		{
			m_bReadOnly = bReadOnly;
		}
		
		public virtual System.Object[][] GetHTMLTextInternal(System.Object vApplicationDataStateObject, int nGadgetMode)
		{
			// Renders the gadget through its provider. It finds or creates a cache entry keyed by
			// gadget ID and last-modified time, builds gadget info for the current user, and calls
			// the provider's BeginProcessing and then GetHTMLText with the same arguments, passing
			// null for admin settings and user interface. It returns null when no cache entry is
			// available.
			IPTObject gadgetObject = this;
			IPTServerContext serverContext = this;
			int lGadgetID = serverContext.GetObjectID();
			XPDateTime lastModified = gadgetObject.GetLastModified();
			// A gadget with the intrinsic provider and type 1 cannot be previewed and is refused
			// before any cache work.
			if (m_bstrGadgetProviderCLSID.Equals(g_szIntrinsicGadgetProviderCLSID))
			{
				if (1 == m_nGadgetType)
				{
					ThrowException("ERROR: PTGadget::GetHTMLText: This function is not implemented for community gadgets, but it was called for gadget " + lGadgetID + ".  Preview functionality is not available for community gadgets.", unchecked((int) 0x80004001));
				}
			}
			InternalSession spIS = GetInternalSession();
			IPTSession session = spIS.GetSession();
			GadgetCacheEntry cacheEntry = (GadgetCacheEntry) GadgetCache.CACHE_INSTANCE.FindOrCreateObjectLastMod(lGadgetID, spIS, lastModified);
			if (null == cacheEntry)
			{
				return null;
			}
			IPTGadgetInfo gadgetInfo = new PTMyPortalGadgetInfo(cacheEntry, spIS, 0, 518, spIS.GetSessionInfo().GetCurrentUserID(), 0);
			IPTStates states = session.GetStates();
			IPTAsyncGadgetProvider gadgetProvider = cacheEntry.GetGadgetProvider(spIS);
			IPTAdminSettings noAdminSettings = null;
			IPTUserInterface noUserInterface = null;
			// BeginProcessing has to run before GetHTMLText on the same provider, and the two
			// calls get identical arguments.
			gadgetProvider.BeginProcessing(nGadgetMode, session, gadgetInfo, states, noAdminSettings, vApplicationDataStateObject, noUserInterface);
			return gadgetProvider.GetHTMLText(nGadgetMode, session, gadgetInfo, states, noAdminSettings, vApplicationDataStateObject, noUserInterface);
		}
		
		public virtual void Initialize(System.String bstrGadgetProviderCLSID)
		{
			object tempObject25;
			System.Threading.Monitor.Enter(tempObject25 = GetSynchronizeLock());
			try
			{
				// Sets up the gadget with a provider identifier and copies it into the browser and
				// image fields as well. Re-initializing an already initialized gadget is allowed
				// only when the server context lock state is 2; otherwise the already-initialized
				// error is raised. A session must be available.
				IPTServerContext serverContext = GetServerContext();
				if (m_bInitialized && 2 != serverContext.GetLockState())
				{
					ThrowException("Gadget is already initialized.", unchecked((int) 0x80070005));
				}
				CheckSessionAvailable();
				m_bstrGadgetBrowserCLSID = bstrGadgetProviderCLSID;
				m_bstrImageUUID = bstrGadgetProviderCLSID;
				m_bstrGadgetProviderCLSID = bstrGadgetProviderCLSID;
				m_bInitialized = true;
				SetDirty(true);
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject25);
			}
		}
		
		public virtual void InternalAddMandatoryGroup(int lGroupID, int lGadgetID, InternalSession spIS)
		{
			// Inserts one (GadgetID, GroupID) row without permission checks; AddMandatoryGroup
			// does those checks before calling it.
			int nVariablePosition = 0;
			
			// add the row to PTMandatoryGroups
			IOKDBCommand myStateCmd = spIS.CreateCommand("INSERT INTO PTMandGadgets(GadgetID, GroupID) VALUES(?,?)");
			
			// Set the parameters
			myStateCmd.SetInt(nVariablePosition++, lGadgetID);
			myStateCmd.SetInt(nVariablePosition++, lGroupID);
			
			// Execute the command
			myStateCmd.Execute();
			logger.Info("PTGadget::InternalAddMandatoryGroup made gadget {0} mandatory for group {1}.", (System.Int64) lGadgetID, (System.Int64) lGroupID);
		}
		public virtual void InternalRemoveMandatoryGroup(int lGroupID, int lGadgetID, InternalSession spIS)
		{
			// Deletes the row for this exact gadget and group pair without checks;
			// RemoveMandatoryGroup does those checks.
			int nVariablePosition = 0;
			
			// remove the row from PTMandatoryGroups
			IOKDBCommand myStateCmd = spIS.CreateCommand("DELETE FROM PTMandGadgets WHERE GadgetID = ? AND GroupID=?");
			
			// Set the parameters
			myStateCmd.SetInt(nVariablePosition++, lGadgetID);
			myStateCmd.SetInt(nVariablePosition++, lGroupID);
			
			// Execute the command
			myStateCmd.Execute();
			logger.Info("PTCommunity::InternalRemoveMandatoryGroup gadget {0} is no longer mandatory for group {1}.", (System.Int64) lGadgetID, (System.Int64) lGroupID);
		}
		
		public virtual void WritePrefsToPropertyBag()
		{
			object tempObject26;
			System.Threading.Monitor.Enter(tempObject26 = GetSynchronizeLock());
			try
			{
				// Rebuilds m_spAdminGadgetSettings from the cache in the stored format. The cache
				// is loaded first so settings that exist only in the old bag are still there when
				// that bag is replaced. Names come sorted from LookupPrefs, so a cache of {b:"2",
				// a:"1"} becomes NUMPREFS 2, NAME0 a, VALUE0 1, NAME1 b, VALUE1 2.
				CacheMyPrefs();
				m_spAdminGadgetSettings = null;
				m_spAdminGadgetSettings = PortalObjectsFactory.CreatePropertyBag();
				m_spAdminGadgetSettings.Write("PTC_PBAGFORMAT", 9000);
				
				// get a list of all the setting names
				System.String[][] asaResults = LookupPrefs(null);
				// no prefs to write, so leave
				if (asaResults == null)
				{
					// An empty cache makes LookupPrefs return null, which leaves a bag holding
					// only the format marker and a count of 0.
					m_spAdminGadgetSettings.Write("PTC_ADMINGADGETSETTINGS_NUMPREFS", 0);
					return ;
				}
				// Row 0 holds the names and row 1 the values, both of length cPrefs. Lowercase
				// alias keys added by the workaround are ordinary map keys, so they are written
				// too.
				int cPrefs = asaResults[0].Length;
				m_spAdminGadgetSettings.Write("PTC_ADMINGADGETSETTINGS_NUMPREFS", cPrefs);
				// loop over them and store them all in the backwards-compatible way
				for (int i = 0; i < cPrefs; i++)
				{
					System.String strNameInput = asaResults[0][i];
					m_spAdminGadgetSettings.Write("NAME" + i, strNameInput);
					System.String strValueInput = asaResults[1][i];
					m_spAdminGadgetSettings.Write("VALUE" + i, strValueInput);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject26);
			}
		}
		
		public virtual void AddPrefToCache(System.String bstrPropertyName, System.Object vValue)
		{
			
			object tempObject28;
			System.Threading.Monitor.Enter(tempObject28 = GetSynchronizeLock());
			try
			{
				// Loads the stored settings first, because CacheMyPrefs clears the map when it
				// first runs; without this, a value added now would be wiped by the next load.
				CacheMyPrefs();
				// put it in our cache
				InternalAdminGadgetSettingsCacheAddElement(bstrPropertyName, vValue);
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject28);
			}
		}
		
		public virtual void DeletePrefFromCache(System.String bstrPropertyName)
		{
			
			object tempObject30;
			System.Threading.Monitor.Enter(tempObject30 = GetSynchronizeLock());
			try
			{
				// Loads the stored settings first; otherwise a later first load would read the
				// deleted setting back from the bag into the cache.
				CacheMyPrefs();
				
				// remove it from our cache
				InternalAdminGadgetSettingsCacheRemoveElement(bstrPropertyName);
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject30);
			}
		}
		
		public virtual void CacheMyPrefs()
		{
			
			object tempObject32;
			System.Threading.Monitor.Enter(tempObject32 = GetSynchronizeLock());
			try
			{
				// Fills the cache from the stored bag once per object. It clears the map and the
				// alias tracking list, then reads NUMPREFS NAMEi/VALUEi pairs as strings. If the
				// format marker is not 9000, nothing is read, but the cache still counts as loaded
				// and stays empty.
				if (m_bMyPrefsCached)
				{
					return ;
				}
				
				// clear the copy in our cache, just in case
				InternalAdminGadgetSettingsCacheClear();
				
				int pbagformat = m_spAdminGadgetSettings.ReadAsInt("PTC_PBAGFORMAT");
				if (9000 != pbagformat)
				{
					// set to true so we don't try this preference read more than once
					m_bMyPrefsCached = true;
					return ;
				}
				
				// get the number of prefences
				int cSettings = m_spAdminGadgetSettings.ReadAsInt("PTC_ADMINGADGETSETTINGS_NUMPREFS");
				
				// now loop from zero to the number of preferences and get the name & value pairs
				for (int i = 0; i < cSettings; i++)
				{
					System.String sNameInput = m_spAdminGadgetSettings.ReadAsString("NAME" + i);
					System.String oKey = sNameInput;
					System.String sValueInput = m_spAdminGadgetSettings.ReadAsString("VALUE" + i);
					InternalAdminGadgetSettingsCacheAddElement(oKey, sValueInput);
				}
				// set to true so we don't try this preference read more than once
				m_bMyPrefsCached = true;
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject32);
			}
		}
		
		public virtual System.String[][] LookupPrefs(System.Object vsaSettings)
		{
			
			// Returns settings as two parallel rows, names in [0] and values in [1] converted with
			// XPConvert.ToString. Null selects every cached setting sorted by name, or gives null
			// when the cache is empty. A string, string array or object array selects those names
			// in the given order, listing each requested name even if the cache lacks it. Any
			// other type raises the invalid-settings error.
			bool fGetEverything = true;
			XPArrayList strlKeysToSearch = new XPArrayList();
			if (vsaSettings != null)
			{
				if (vsaSettings is System.String)
				{
					strlKeysToSearch.Add(vsaSettings);
				}
				else if (vsaSettings is System.String[])
				{
					// convert string[] to ArrayList
					System.String[] strArr = (System.String[]) vsaSettings;
					for (int i = 0; i < strArr.Length; i++)
					{
						strlKeysToSearch.Add(strArr[i]);
					}
				}
				else if (vsaSettings is System.Object[])
				{
					// An object array is converted to strings and handled by a recursive call; a
					// non-string element fails the cast in GetStringArrayFromObjectArray.
					System.String[] sSettingsArr = GetStringArrayFromObjectArray((System.Object[]) vsaSettings);
					return LookupPrefs(sSettingsArr);
				}
				else
				{
					ThrowException("Invalid requested settings data. " + vsaSettings.GetType(), unchecked((int) 0x80070057));
				}
				fGetEverything = false;
			}
			System.String[][] asaResults = null;
			object tempObject34;
			// Argument parsing happens outside the lock; only the cache access is locked.
			System.Threading.Monitor.Enter(tempObject34 = GetSynchronizeLock());
			try
			{
				CacheMyPrefs();
				
				if (fGetEverything)
				{
					// looks like we want all the data
					if (InternalAdminGadgetSettingsCacheGetSize() > 0)
					{
						// force copy our cache into an array so we can sort it
						System.Object[] asSettings = new System.Object[InternalAdminGadgetSettingsCacheGetSize()];
						int i = 0;
						IXPEnumerator oenumerator = InternalAdminGadgetSettingsCacheGetKeys();
						while (oenumerator.MoveNext())
						{
							System.Object vKey = oenumerator.GetCurrent();
							asSettings[i] = vKey;
							i++;
						}
						// Sorting the copied keys gives a fixed name order, which sets the
						// NAMEi/VALUEi numbering that WritePrefsToPropertyBag produces.
						XPArray.Sort(asSettings);
						
						asaResults = new System.String[2][];
						for (int j = 0; j < 2; j++)
						{
							asaResults[j] = new System.String[asSettings.Length];
						}
						
						for (int k = 0; k < asSettings.Length; k++)
						{
							System.String strCurrName = (System.String) asSettings[k];
							asaResults[0][k] = strCurrName;
							asaResults[1][k] = XPConvert.ToString(InternalAdminGadgetSettingsCacheGetElement(strCurrName));
						}
					}
				}
				else
				{
					// looks like we only want some of the data
					asaResults = new System.String[2][];
					for (int j = 0; j < 2; j++)
					{
						asaResults[j] = new System.String[strlKeysToSearch.GetSize()];
					}
					
					for (int k = 0; k < strlKeysToSearch.GetSize(); k++)
					{
						System.String strCurrName = (System.String) strlKeysToSearch.GetElement(k);
						asaResults[0][k] = strCurrName;
						asaResults[1][k] = XPConvert.ToString(InternalAdminGadgetSettingsCacheGetElement(strCurrName));
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject34);
			}
			
			return asaResults;
		}
		
		/// <summary> this is for delete functionality only</summary>
		/// <param name="lGadgetID">
		/// </param>
		/// <param name="spIS">
		/// </param>
		/// <param name="vTransContext">
		/// </param>
		public static void DeleteAllConceptOfGadget(int lGadgetID, InternalSession spIS, IOKDBTransaction vTransContext)
		{
			// Removes every mandatory-group row and every bundle link of one gadget; both deletes
			// are executed with the caller's transaction object.
			int nVariablePosition = 0;
			
			// remove the rows from PTMandatoryGroups
			IOKDBCommand myStateCmd = spIS.CreateCommand("DELETE FROM PTMandGadgets WHERE GadgetID=?");
			
			// Set the parameters
			myStateCmd.SetInt(nVariablePosition++, lGadgetID);
			// Execute the command
			myStateCmd.Execute(vTransContext);

			// and the links of any gadget bundle
			IOKDBCommand bundleCmd = spIS.CreateCommand("DELETE FROM PTGadgBundlGadgets WHERE GadgetID=?");
			bundleCmd.SetInt(0, lGadgetID);
			bundleCmd.Execute(vTransContext);
			logger.Info("PTGadget::DeleteAllConceptOfGadget: Deleted all groups for manadatory gadget {0}.", (System.Int64) lGadgetID);
		}

		/// <summary> this is for delete functionality only</summary>
		/// <param name="lGroupID">
		/// </param>
		/// <param name="spIS">
		/// </param>
		/// <param name="vTransContext">
		/// </param>
		public static void DeleteAllConceptOfGroup(int lGroupID, InternalSession spIS, IOKDBTransaction vTransContext)
		{
			// Removes every mandatory-gadget row of one group, executed with the caller's
			// transaction object.
			int nVariablePosition = 0;
			
			// remove the rows from PTMandatoryGroups
			IOKDBCommand myStateCmd = spIS.CreateCommand("DELETE FROM PTMandGadgets WHERE GroupID=?");
			
			// Set the parameters
			myStateCmd.SetInt(nVariablePosition++, lGroupID);
			// Execute the command
			myStateCmd.Execute(vTransContext);
			logger.Info("PTGadget::DeleteAllConceptOfGroup: Deleted all mandatory gadgets for group {0}.", (System.Int64) lGroupID);
		}
		
		public static bool GadgetUsesWebService(int nWebServiceID, InternalSession spIS, IOKDBTransaction vTransContext)
		{
			// counts gadgets with specified web service
			IOKDBCursor GadgetsWithWebServiceCursor = spIS.CreateCursor(GadgetPkgSQL.GetQuery("WEB_SERVICE_IS_USED_GADGET"));
			GadgetsWithWebServiceCursor.SetInt(0, nWebServiceID);
			IOKDBResultSet rs = GadgetsWithWebServiceCursor.Open(1);
			bool fDependentPortletExists = rs.IsEmpty() == false;
			
			if (fDependentPortletExists)
			{
				logger.Info("PTGadget::GadgetUsesWebService- web service {0} can't be deleted. It is used by existing portlet.", (System.Int64) nWebServiceID);
				return true;
			}
			return false;
		}
		
		public static void UpdateLastModifiedForWebService(int nWebServiceID, InternalSession spIS, IOKDBTransaction vTransContext)
		{
			// Binds the current time, the current user ID and the web service ID, in that order,
			// to the packaged update, then logs how many portlets were affected.
			IOKDBCommand cmdUpdateDependantGadgets = spIS.CreateCommand(GadgetPkgSQL.GetQuery("UPDATE_LAST_MODIFIED_FOR_WEB_SERVICE"));
			XPDateTime xptimeNow = new XPDateTime();
			cmdUpdateDependantGadgets.SetDate(0, xptimeNow);
			
			// Binding the parameters to the query
			cmdUpdateDependantGadgets.SetInt(1, spIS.GetSessionInfo().GetCurrentUserID());
			cmdUpdateDependantGadgets.SetInt(2, nWebServiceID);
			int cAffected = cmdUpdateDependantGadgets.Execute(vTransContext);
			logger.Info("PTGadget::UpdateLastModifiedForWebService updated {0} portlets that use WebService  {1}.", (System.Int64) cAffected, (System.Int64) nWebServiceID);
		}
		
		public virtual void SetGadgetTypeTemplate()
		{
			// Stores type 3, which SetGadgetType would reject; only the read-only check applies,
			// with no initialization check.
			this.CheckReadOnly();
			this.m_nGadgetType = 3;
			this.SetDirty(true);
			return ;
		}
		
		// if not locked, locks and stores, then unlocks
		public override void StoreObject()
		{
			try
			{
				// Locks the object only if it is unlocked, stores it, and then calls UnlockObject
				// in every case, including when the object was already locked on entry.
				if (GetLockState() == 0)
				{
					LockObject();
				}
				
				try
				{
					Store();
				}
				finally
				{
					UnlockObject();
				}
			}
			catch (System.Exception XPEx)
			{
				System.String strAutoDescribedMessage = Global.DescribeFuncForError(XPEx, new Object[]{"PTGadget.StoreObject"});
				logger.Warn(XPEx, strAutoDescribedMessage);
				throw XPException.GetInstance(strAutoDescribedMessage, XPEx);
			}
		}
		
		/// <summary> Creates directories for staging properties for web portlets</summary>
		public virtual System.String GetStagingPath(long lPortletID)
		{
			// Builds root, "StagedContent", "Portlets" and portlet ID joined by separators, with
			// the root taken from session setting 20; root "/data", separator "/" and ID 12 give
			// "/data/StagedContent/Portlets/12". When the full path is missing, each level is
			// checked and created from the top down. Creation failures are raised with the
			// directory named, and the path is returned whether or not anything was created.
			IPTSession session = GetInternalSession().GetSession();
			System.String strRoot = session.GetSettingsAsString(20);
			
			System.Object[] p = new System.Object[]{XPFileSystemObject.GetPathSeparator(), lPortletID};
			System.String sPortletPath = XPFormat.Format("{0}{1}", p);
			System.String sFullPath = strRoot + SYNDICATEDCONTENTDIRECTORY + SYNDICATEDGADGETDIRECTORY;
			sFullPath += sPortletPath;
			

			XPDirectory directory = new XPDirectory(sFullPath);
			bool exists = directory.Exists();

			if (!exists)
			{
				System.String sPath = strRoot + SYNDICATEDCONTENTDIRECTORY;

				directory = new XPDirectory(sPath);
				exists = directory.Exists();
				if (!exists)
				{
					try
					{
						directory.Create();
					}
					catch (System.Exception XPEx)
					{
						p = new System.Object[]{sPath};
						System.Object[] parameters = p;
						System.String strErrMessage = XPFormat.Format("Unable to create the directory '{0}'", parameters);
						ThrowException(XPEx, strErrMessage, unchecked((int) 0x80004005));
					}
				}
				sPath += SYNDICATEDGADGETDIRECTORY;
				directory = new XPDirectory(sPath);
				exists = directory.Exists();

				if (!exists)
				{
					try
					{
						directory.Create();
					}
					catch (System.Exception XPEx)
					{
						p = new System.Object[]{sPath};
						System.Object[] parameters = p;
						System.String strErrMessage = XPFormat.Format("Unable to create the directory '{0}'", parameters);
						ThrowException(XPEx, strErrMessage, unchecked((int) 0x80004005));
					}
				}
				
				directory = new XPDirectory(sFullPath);
				exists = directory.Exists();

				if (!exists)
				{
					try
					{
						directory.Create();
					}
					catch (System.Exception XPEx)
					{
						p = new System.Object[]{sFullPath};
						System.Object[] parameters = p;
						System.String strErrMessage = XPFormat.Format("Unable to create the directory '{0}'", parameters);
						ThrowException(XPEx, strErrMessage, unchecked((int) 0x80004005));
					}
				}
			}
			return sFullPath;
		}
		/// <summary> Converts an array of objects to a string array.
		/// It won't work if an object contained in the array is not a string!
		/// </summary>
		/// <param name="objArr">
		/// </param>
		private static System.String[] GetStringArrayFromObjectArray(System.Object[] objArr)
		{
			// Null input returns null; elements are cast one by one from the end, keeping each at
			// its index.
			if (objArr == null)
			{
				return null;
			}
			System.String[] strArr = new System.String[objArr.Length];
			for (int i = objArr.Length - 1; i >= 0; i--)
			{
				strArr[i] = (System.String) objArr[i];
			}
			return strArr;
		}
		
		private void InternalAdminGadgetSettingsCacheAddElement(System.String strSettingName, System.Object oValue)
		{
			// Every cache write goes through here, so a name containing the uppercase encoded
			// prefix also gets the lowercase alias.
			m_mapAdminGadgetSettingsCache.PutElement(strSettingName, oValue);
			if (XPStringUtility.IndexOf(strSettingName, CAPITALIZED_UUENCODED_DASH) != -1)
				WorkaroundForCapitalizedUUEncodedStrings(strSettingName, oValue);
		}
		
		private void InternalAdminGadgetSettingsCacheRemoveElement(System.String strSettingName)
		{
			// The alias is removed before the original name.
			if (XPStringUtility.IndexOf(strSettingName, CAPITALIZED_UUENCODED_DASH) != -1)
				WorkaroundForCapitalizedUUEncodedStrings(strSettingName, null);
			
			m_mapAdminGadgetSettingsCache.RemoveElement(strSettingName);
		}
		
		private System.Object InternalAdminGadgetSettingsCacheGetElement(System.String strSettingName)
		{
			return m_mapAdminGadgetSettingsCache.GetElement(strSettingName);
		}
		
		private int InternalAdminGadgetSettingsCacheGetSize()
		{
			return m_mapAdminGadgetSettingsCache.GetSize();
		}
		
		private IXPEnumerator InternalAdminGadgetSettingsCacheGetKeys()
		{
			return m_mapAdminGadgetSettingsCache.GetKeys();
		}
		
		// clears the cache and the list of workaround entries
		private void InternalAdminGadgetSettingsCacheClear()
		{
			// Also empties the alias tracking list so it stays in step with the map.
			m_mapAdminGadgetSettingsCache.Clear();
			m_arTempCacheSettingsTrackingList.Clear();
		}
		
		// works around settings saved with a capitalized U instead of a lowercase u in the encoded dash,
		// so the lowercase key also finds the value in the cache
		private void WorkaroundForCapitalizedUUEncodedStrings(System.String strSettingName, System.Object oValue)
		{
			System.String createdKeyForLowercaseU = null;
			// For a name such as "Portal%u002DTitle", this replaces the first 12 characters and
			// builds "Portal%u002dTitle". It then stores the same value under that key, or removes
			// the key when oValue is null, and records the alias in the tracking list only once.
			if (XPStringUtility.StartsWith(strSettingName, CAPITALIZED_UUENCODED_DASH))
			{
				XPStringBuilder sbCreateLocaleProblemKeyName = new XPStringBuilder(strSettingName);
				sbCreateLocaleProblemKeyName.Replace(0, CAPITALIZED_UUENCODED_DASH.Length, PORTAL_CORRECT_UUENCODED_DASH);
				createdKeyForLowercaseU = sbCreateLocaleProblemKeyName.ToString();
			}
			String strCreatedKeyForLowercaseU = createdKeyForLowercaseU;
			if (oValue != null)
			{
				// we check to see if we've already added them though, to avoid problems iterating when we remove.
				if (m_arTempCacheSettingsTrackingList.IndexOf(strCreatedKeyForLowercaseU) == -1)
					m_arTempCacheSettingsTrackingList.Add(strCreatedKeyForLowercaseU);
				
				// create the other key for lowercase, and add it
				m_mapAdminGadgetSettingsCache.PutElement(strCreatedKeyForLowercaseU, oValue);
			}
			else
			{
				//remove from the temp settings tracker
				m_arTempCacheSettingsTrackingList.Remove(strCreatedKeyForLowercaseU);
				//remove from our temp settings map
				m_mapAdminGadgetSettingsCache.RemoveElement(strCreatedKeyForLowercaseU);
			}
		}
	}
}
