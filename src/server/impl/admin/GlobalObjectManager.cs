	/*
	 * Serves as the object manager for fixed, system-wide objects that are opened by a numeric ID
	 * rather than created, queried or deleted. Every generic manager operation except
	 * GetSchemaInfo throws E_NOTIMPL, so callers go through OpenGlobalObject. That method switches
	 * on the ID and takes one of three paths: it opens a stored map through the inherited Open and
	 * then initializes it, constructs a service object for the current internal session, or builds
	 * a query result from the static agent and class tables. Several IDs first require the current
	 * user to be in the administrator group and fail with E_ACCESSDENIED otherwise.
	 */
	using System;
	using System.Security.Principal;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openlog;
	using com.dalrilia.server.impl.core;
	using com.dalrilia.server.impl.directory;
	using com.dalrilia.server.impl.directory.providers;
	using com.dalrilia.server.impl.jobs;
	using com.dalrilia.server.impl.migration;
	using com.dalrilia.server.impl.properties;
	using com.dalrilia.server.impl.users;
	using com.dalrilia.server.impl.webservice;
	using com.dalrilia.server.marshalers;
	using com.dalrilia.openkernel.util;
	
	namespace com.dalrilia.server.impl.admin 
	{
		/// <summary>The CPTGlobalObjectManager always returns the same object from PTOpen() 
		/// and can't be destroyed.  CPTGlobalObjectManager implements weird versions of 
		/// FindPropInfo(), GetSchema(), Create(), Destroy(), SimpleQuery(), Query().</summary>
		public class GlobalObjectManager : PTBaseObjectManager {
			/// <summary>
			/// Minimal schema reported by GetSchemaInfo: managed class ID 0, no table or view, and
			/// the PTOBJECTSECURITY security name. It has two properties: OBJECTID with ID 1, added
			/// by OMCLASS_BEGIN, and an unnamed 255-character string with ID 0.
			/// </summary>
			private class OMGlobalSchema : OMSchema
			{
				public OMGlobalSchema() : base() 
				{
					OMCLASS_BEGIN(
						0,
						null,
						null,
						"PTOBJECTSECURITY");
					OM_SCHEMAPROP_STRING(0, null);
			
					OMCLASS_END();
				}
			}

			/// <summary>
			/// Signed 32-bit forms of the standard COM HRESULTs E_NOTIMPL, E_ACCESSDENIED and
			/// E_INVALIDARG, passed as error codes to ThrowException.
			/// </summary>
			private const int E_NOTIMPL = -2147467263;
			private const int E_ACCESSDENIED = -2147024891;
			private const int E_INVALIDARG = -2147024809;
			/// <summary>
			/// Group ID checked through PTUser.IsUserInGroupHierarchical for the session's current
			/// user before IDs 3, 11, 22, 57, 102 and 103 may be opened.
			/// </summary>
			private const int ADMIN_GROUP_ID = 1;
		
			private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(GlobalObjectManager));
			/// <summary>
			/// Built once and shared by every instance, since the schema holds no per-session data.
			/// </summary>
			private static readonly OMGlobalSchema GLOBAL_OMSCHEMA = new OMGlobalSchema();

			/* CPTGlobalObjectManager  */
			public GlobalObjectManager(InternalSession internalSession) : base(internalSession) 
			{
			}
		
			/// <summary>
			/// The generic property, schema, create, clone, delete and query operations all reject
			/// the call with E_NOTIMPL. ThrowException returns the exception and it is thrown here,
			/// so none of these methods returns normally.
			/// </summary>
			public override OMPropInfo FindPropInfo(int nPropID) 
			{
				throw ThrowException("FindPropInfo() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override object[][] GetSchema() 
			{
				throw ThrowException("GetSchema() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override object Create(int lAdminFolderID) 
			{
				throw ThrowException("Create() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override int Clone(int nObjectID, Object vNewNameOrNewFolderID) 
			{
				throw ThrowException("Clone() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override void Delete(int nObjectID) 
			{
				throw ThrowException("Delete() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override IPTQueryResult SimpleQuery(int lFolderID, int OrderBy) 
			{
				throw ThrowException("SimpleQuery() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override IPTQueryResult Query(
				int nPropIDMask,
				int lFolderID,
				object vOrderBy,
				int nSkipRows,
				int nMaxRows,
				object[][] vQueryFilter) 
			{
				throw ThrowException("Query() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override IPTQueryResult Query(
				int nPropIDMask,
				int lFolderID,
				int vOrderBy,
				int nSkipRows,
				int nMaxRows,
				object[][] vQueryFilter) 
			{
				throw ThrowException("Query() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override int QueryCount(int lFolderID, object[][] vQueryFilter) 
			{
				throw ThrowException("QueryCount() is not valid on GlobalObjectManager", E_NOTIMPL);
			}
		
			public override IPTQueryResult QuerySingleObject(int nObjectID) 
			{
				throw ThrowException("QuerySingleObject() is not valid on GlobalObjectManager", E_NOTIMPL);
			}

			/// <summary>
			/// The only schema call that succeeds. It returns the shared static instance rather
			/// than a copy, so callers must not change it.
			/// </summary>
			public override OMSchema GetSchemaInfo()
			{
				return GLOBAL_OMSCHEMA;
			}
		
			/// <summary>
			/// Left empty, so storing a global object performs no extra validation here.
			/// </summary>
			protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject) 
			{
			}
		
			/// <summary>
			/// Maps the CLASSID stored in the property bag to the matching map class: document type
			/// map, property map or ACL sync map. Any other class ID raises E_NOTIMPL.
			/// </summary>
			protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session) 
			{
				OpenCode.Assert(null != bag);
				int iClassId = bag.ReadAsInt("CLASSID");
				switch (iClassId) {
					case (int) PT_CLASSIDS.PT_DOCUMENTTYPEMAP_ID: 
						return new PTDocumentTypeMap(serverContext, session);
					case (int) PT_CLASSIDS.PT_PROPERTYMAP_ID:
						return new PTPropertyMap(serverContext, session);
					case (int) PT_CLASSIDS.PT_ACLSYNCMAP_ID:
						return new PTACLSyncMap(serverContext, session);
					default:
						throw ThrowException("Internal error in GlobalObjectManager::OnCreate: cannot create object with ClassID " + 
							iClassId + ". Unknown type.", E_NOTIMPL);
				}
			}
		
			/// <summary>
			/// Rejects creation, so global objects are reached only through OpenGlobalObject.
			/// </summary>
			protected override void OnCreateObject(int nObjID, PTBaseObject spSC) 
			{
				throw ThrowException("GlobalObjectManager does not create new objects.  Only use open.", E_NOTIMPL);
			}
		
			/// <summary>Opens the global object identified by nObjectID.  Parameter
			/// bLockInitially is only used when opening one of the maps.</summary>
			public virtual object OpenGlobalObject(int nObjectID, bool bLockInitially)  {
				// Holds the object chosen by the switch; cases 51 and 52 return directly instead.
				Object rObject = null;
				switch (nObjectID) {
					// Special case for Gadget Gateway
					case 104:
						PTGadgetGateway remoteServerMap = new PTGadgetGateway(GetInternalSession());							
						rObject = remoteServerMap;
						break;
					// Specific object is passed in; so no ENUM type is implied.
					// Document Type Map, Property Map and ACL Sync Map.
					case 1:
					case 2:
					case 3:
						// IDs 1, 2 and 3 are stored objects opened through the inherited Open,
						// which receives bLockInitially. Each then needs a separate Initialize
						// call with the session from GetInternalSession before it is returned.
						rObject = Open(nObjectID, bLockInitially);
						// Initialize After the Fact
						if (2 == nObjectID)  {
							// The property map's second Initialize argument is passed as null.
							IPTPropertyMap pPropMap = (IPTPropertyMap)rObject;
							pPropMap.Initialize(GetInternalSession().GetSession(), null);
						}
						if (1 == nObjectID)  {
							IPTDocumentTypeMap pPropMap = (IPTDocumentTypeMap)rObject;
							pPropMap.Initialize(GetInternalSession().GetSession());
						}
						// CHECK FOR DALRILIA ADMIN RIGHTS OR ELSE ERROR!!!
						if (3 == nObjectID)  {
							// The administrator check comes before Initialize, so a
							// non-administrator gets E_ACCESSDENIED and never receives an
							// initialized ACL sync map.
							if (! PTUser.IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo().GetCurrentUserID(), ADMIN_GROUP_ID)) {
								throw ThrowException("Error in PTGlobalObjectManager::OpenGlobalObject. Opening ACL sync map is restricted to Administrators.", E_ACCESSDENIED);
							}
							IPTACLSyncMap pACLSyncMap = (IPTACLSyncMap)rObject;
							pACLSyncMap.Initialize(GetInternalSession().GetSession());
						}
						break;
					// Special case for Agents
					case 10:
						// The card refresh agent, like IDs 4, 53, 55, 56, 58 and 104, is built for
						// the current session with no group check.
						PTCardRefreshAgent pAgent = new PTCardRefreshAgent(GetInternalSession());
						rObject = pAgent;
						break;
					// Special case for LockManager
					case 102:
						// The same administrator gate as for the ACL sync map is repeated before
						// each restricted object is constructed: lock manager, audit manager,
						// weekly housekeeping agent, search maintenance and string localization
						// manager.
						if (! PTUser.IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo().GetCurrentUserID(), ADMIN_GROUP_ID)) {
							throw ThrowException("Error in CPTGlobalObjectManager::OpenGlobalObject. Opening lock manager is restricted to Administrators.", E_ACCESSDENIED);
						}
						PTLockManager pLockMgr = new PTLockManager(GetInternalSession());
						rObject = pLockMgr;
						break;
					// Special case for AuditManager
					case 103:
						if (! PTUser.IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo().GetCurrentUserID(), ADMIN_GROUP_ID)) {
							throw ThrowException("Error in CPTGlobalObjectManager::OpenGlobalObject. Opening audit manager is restricted to Administrators.", E_ACCESSDENIED);
						}
						PTAuditManager pAuditMgr = new PTAuditManager(GetInternalSession());
						rObject = pAuditMgr;
						break;
					case 22:
						if (! PTUser.IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo().GetCurrentUserID(), ADMIN_GROUP_ID)) {
							throw ThrowException("Error in PTGlobalObjectManager::OpenGlobalObject. Opening weekly housekeeping agent is restricted to Administrators.", E_ACCESSDENIED);
						}
						PTWeeklyHousekeepingAgent pWeeklyHousekeepingAgent = new PTWeeklyHousekeepingAgent(GetInternalSession());
						rObject = pWeeklyHousekeepingAgent;
						break;
					// Special case for Search Maintenance
					case 11:
						if (! PTUser.IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo().GetCurrentUserID(), ADMIN_GROUP_ID)) {
							throw ThrowException("Error in PTGlobalObjectManager::OpenGlobalObject. Opening search update agent is restricted to Administrators.", E_ACCESSDENIED);
						}
						PTSearchMaintenance pSearchMaintenance = new PTSearchMaintenance(GetInternalSession());
						rObject = pSearchMaintenance;
						break;
					case 51:
						// IDs 51 and 52 return a freshly built PTQueryResult over the static class
						// and agent tables rather than a service object.
						return GetScheduledClassesQR();
					case 52:
						return GetScheduledAgentsQR();
					// Special case for Http User Session
					case 250:
						// Returns the session's existing HTTP user session instead of constructing
						// a new object.
						rObject = GetInternalSession().GetHttpUserSession();
						break;
					// Special case for Config Settings
					case 53:
						PTServerConfigSettings spServerConfig = new PTServerConfigSettings(GetInternalSession());
						rObject = spServerConfig;
						break;
					// Special case for Activity Security
					case 55:
						PTActivitySecurityManager sActivitySecurity = new PTActivitySecurityManager(GetInternalSession());
						rObject = sActivitySecurity;
						break;
					case 4:
						PTObjectPropertyMap oProp = new PTObjectPropertyMap(GetInternalSession());
						rObject = oProp;
						break;
					// Special case for Migration Manager
					case 56:
						PTMigrationManager sMigration = new PTMigrationManager(GetInternalSession());
						rObject = sMigration;
						break;
					// Special case for ProfileManager
					case 58:
						PTProfileManager sProfile = new PTProfileManager(GetInternalSession());
						rObject = sProfile;
						break;
					// Special case for Admin String Localization Manager
					case 57:
						if (! PTUser.IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo().GetCurrentUserID(), ADMIN_GROUP_ID)) {
							throw ThrowException("Error in PTGlobalObjectManager::OpenGlobalObject. Only the Administrator may open the String Localization Manager object.", E_ACCESSDENIED);
						}
						PTStringLocalizationManager sLocalization = new PTStringLocalizationManager(GetInternalSession());
						rObject = sLocalization;
						break;
					// Special case for Webservice service manager
					case 252:
						// IDs 252 to 254 create helpers whose constructors take no session.
						rObject = new XUIServiceManager();
						break;
					// Special case for Submit Protocol Helper
					case 253:
						rObject = new SubmitHelper();
						break;
					// Special case for WebSubmit Protocol Helper
					case 254:
						rObject = new WebSubmitHelper();
						break;
					default:
						ThrowException("Unknown global object.", E_INVALIDARG);
						break;
				}
				return rObject;		
			}

			/// <summary>
			/// Holds one row of the scheduled tables: an ID, a display name and a description.
			/// </summary>
			private class ScheduledInfo
			{
				public int itemID;
				public String itemName;
				public String itemDescription;
				public ScheduledInfo(int itemID, String itemName, String itemDescription) 
				{
					this.itemID = itemID;
					this.itemName = itemName;
					this.itemDescription = itemDescription;
				}
			}

			/// <summary>
			/// Agents listed by GetScheduledAgentsQR; IDs 10, 11, 22 and 103 also match cases in
			/// OpenGlobalObject.
			/// </summary>
			private static readonly ScheduledInfo[] g_pszAgents = 
				new ScheduledInfo[]
						{
							new ScheduledInfo(10, "Card Refresh Agent", 
								"Performs broken link checks and refreshes card information."), 
							new ScheduledInfo(11, "Search Update Agent", 
								"Performs search indexing and maintenance."),
							new ScheduledInfo(22, "Weekly Housekeeping Agent", 
								"Performs basic system cleanup."),
							new ScheduledInfo(103, "Audit Log Management Agent",
								"Performs archiving of old audit messages from the DB to the file system and deletes old archives."),		
							new ScheduledInfo(105, "Dynamic Membership Update Agent",
								"Updates dynamic Dalrilia group memberships.")
						};
				
			/// <summary>
			/// Object classes listed by GetScheduledClassesQR, in the order the rows will appear in
			/// the result.
			/// </summary>
			private static readonly ScheduledInfo[] g_pszClasses = 
				new ScheduledInfo[]
						{
							new ScheduledInfo(0, "System Agents", "System Agent"),
							new ScheduledInfo(3, "Authentication Sources", "Authentication source (for synching users and groups)"),
							new ScheduledInfo(7, "Profile Sources", "Profile source (for importing information about users)"),
							new ScheduledInfo(20, "Admin Folders", "Admin Folder"),
							new ScheduledInfo(38, "Crawlers", "Crawler"),
							new ScheduledInfo(42, "Taxonomists", "Taxonomist (performs smart sorting)"),
							new ScheduledInfo(43, "Portlets", "Portlet staged content"),
							new ScheduledInfo(58, "External Operations", "External Operation (runs an OS job)"),								
							new ScheduledInfo(56, "Page Templates", "Page Templates")
						};
		
			private PTQueryResult GetScheduledClassesQR() 
			{
				// total number of items
				int iTotal = g_pszClasses.Length;
				// number and the column ids to include in the results
				int[] arrColIDs = 
					new int[]{
						 2,
						 16,
						 32};
						
				// The result is column-major: one array per column ID, each as long as the table.
				object[][] sqr = new object[arrColIDs.Length][];
		
				for(int i=0; i < arrColIDs.Length; i++) 
				{
					sqr[i] = new object[iTotal];
				}

				// Fills column 0 with IDs, column 1 with names and column 2 with descriptions.
				// With nine classes, row 4 becomes 38, "Crawlers", "Crawler".
				for(int i=0; i < iTotal; i++) 
				{
					sqr[0][i] = g_pszClasses[i].itemID;
					sqr[1][i] = g_pszClasses[i].itemName;
					sqr[2][i] = g_pszClasses[i].itemDescription;
				}

				// Column IDs and columns are passed in the same order, so arrColIDs[k] labels
				// sqr[k].
				return new PTQueryResult(arrColIDs, sqr);
			}
		
			/// <summary>
			/// Same layout as GetScheduledClassesQR, except that the first column ID is 1 instead
			/// of 2 and the rows come from the five agents.
			/// </summary>
			private PTQueryResult GetScheduledAgentsQR() 
			{
				// total number of agents
				int iTotal = g_pszAgents.Length;
				// number and the column ids to include in the results
				int[] arrColIDs = new int[]
						{	1,
							16,
							32
						};
						
				object[][] sqr = new object[arrColIDs.Length][];
		
				for(int i=0; i < arrColIDs.Length; i++) 
				{
					sqr[i] = new object[iTotal];
				}

				for(int i=0; i < iTotal; i++) 
				{
					// With five agents, row 3 becomes 103, "Audit Log Management Agent" and its
					// archiving description.
					sqr[0][i] = g_pszAgents[i].itemID;
					sqr[1][i] = g_pszAgents[i].itemName;
					sqr[2][i] = g_pszAgents[i].itemDescription;
				}

				return new PTQueryResult(arrColIDs, sqr);
			}
		}
	}
