/*
 * Upgrades an existing Collaboration installation while the portal is being upgraded.
 * PerformCollabUpgrade first checks for the Collaboration intrinsic data source. It then imports
 * activities, web services, user groups and admin folders from a migration package. It finds the
 * existing projects selector gadget, whose remote server anchors the rest: the server
 * administrator gadget and its web service are deleted, and imported web services and the data
 * source are pointed at existing objects. Finally the provider settings of every web service on
 * that remote server are rewritten. Problems are recorded through RecordErrorAndContinue instead
 * of reaching the caller.
 */
using System;

using com.dalrilia.server.impl.core;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;

namespace com.dalrilia.server.impl.admin
{
	public partial class PTUpgradeManager : PTBase, IPTUpgradeManager
	{
		private void PerformCollabUpgrade(PTUpgradeManager pUpgradeManager)
		{
			// We only do this if Collaboration is installed
			try
			{
				if (true == IsCollabInstalled(pUpgradeManager))
				{
					// Hooray!?!  Collaboration is installed.  Time to do some real work.
					//
					// Step #1: Load the PT Relative URI to the package file,
					//		(should be migration/upgrade/collab46/collab46ToPTE50.xml)		
					string sXMLPackagePath = pUpgradeManager.RetrieveParameterRequiredForUpgrade(COLLAB_UPGRADE_XML_KEY);
					// A missing package path is fatal for this step, and the exception thrown here
					// is handled by the catch blocks at the bottom of the method.
					if (null == sXMLPackagePath)
					{
						throw ThrowException(Global.ReplaceTokens(
							"Error retrieving path to Collaboration upgrade PTE file- parameter required, but not supplied (parameter ID is {0})", 
							COLLAB_UPGRADE_XML_KEY), PT_RESULTCODES.PT_E_INVALIDFORMAT);
					}

					logger.Info(Global.ReplaceTokens("Upgrading Collaboration, import from file {0}", sXMLPackagePath));

					// Step #2: import the package file
					InternalSession pISession = pUpgradeManager.GetInternalSession();
					IPTMigrationManager pMigrationMgr = (IPTMigrationManager)pISession.GetSession().OpenGlobalObject(
							PT_GLOBALOBJECTS.PT_GLOBAL_MIGRATION_MANAGER, false);

					pMigrationMgr.InitializeForImport(sXMLPackagePath);

					// This is the part where we really clobber data

					XPArrayList privoMexObjectIds = new XPArrayList();

					// The four imports run in a fixed order: activities, web services, user
					// groups, admin folders. Each fills its own list with the imported object IDs,
					// and only the web service list is used later. A count of zero or less records
					// a warning, closes the import with EndImport and abandons the rest of the
					// upgrade. Classes already imported stay imported.
					int iNumActivitiesImported = pUpgradeManager.ImportAllObjectsOfClassFromPackage(
						pMigrationMgr, PT_CLASSIDS.PT_ACTIVITY_ID, privoMexObjectIds);
					if (0 >= iNumActivitiesImported)
					{
						pUpgradeManager.RecordErrorAndContinue(Global.ReplaceTokens(
							"Warning: upgrading Collaboration, expected multiple Activities, but found none in package: {0}", sXMLPackagePath));
						pMigrationMgr.EndImport();
						return;
					}

					XPArrayList privoMexObjectIds2 = new XPArrayList();

					iNumActivitiesImported = pUpgradeManager.ImportAllObjectsOfClassFromPackage(
						pMigrationMgr, PT_CLASSIDS.PT_WEBSERVICE_ID, privoMexObjectIds2);
					if (0 >= iNumActivitiesImported)
					{
						pUpgradeManager.RecordErrorAndContinue(Global.ReplaceTokens(
							"Warning: upgrading Collaboration, expected multiple Web Services, but found none in package: {0}", sXMLPackagePath));
						pMigrationMgr.EndImport();
						return;
					}

					XPArrayList pUserGroupIds = new XPArrayList();

					iNumActivitiesImported = pUpgradeManager.ImportAllObjectsOfClassFromPackage(
						pMigrationMgr, PT_CLASSIDS.PT_USERGROUP_ID, pUserGroupIds);
					if (0 >= iNumActivitiesImported)
					{
						pUpgradeManager.RecordErrorAndContinue(Global.ReplaceTokens(
							"Warning: upgrading Collaboration, expected multiple User Groups, but found none in package: {0}", sXMLPackagePath));
						pMigrationMgr.EndImport();
						return;
					}

					XPArrayList pNewAdminFolders = new XPArrayList();

					iNumActivitiesImported = pUpgradeManager.ImportAllObjectsOfClassFromPackage(
						pMigrationMgr, PT_CLASSIDS.PT_ADMIN_FOLDER_ID, pNewAdminFolders);
					if (0 >= iNumActivitiesImported)
					{
						pUpgradeManager.RecordErrorAndContinue(Global.ReplaceTokens(
							"Warning: upgrading Collaboration, expected one Admin Folder, but found none in package: {0}", sXMLPackagePath));
						pMigrationMgr.EndImport();
						return;
					}

					// The import is closed before any existing gadget, web service or data source
					// is opened for editing.
					pMigrationMgr.EndImport();

					// All we really need to do is update the production projects selector
					// and delete the old collaboration server administrator gadget

					// From the portalURL/providerName in the UI, we can find the WebServiceObjID
					// using PTWebServices and Gadgets.
					// We can assume that only one web service (endpoint) is defined since
					// the provider name is required
					int iProjSelGadgetObjID = FindIDOfGadgetFromURL(pUpgradeManager, COLLAB_MANAGE_PROJECTS_PORTLET_URL);
					// A negative ID is the "not found" result of the gadget search. Returning here
					// skips the admin gadget cleanup, the data source change and the provider
					// updates, but keeps everything already imported.
					if (0 > iProjSelGadgetObjID)
					{
						pUpgradeManager.RecordErrorAndContinue("Warning: upgrading Collaboration, unable to find pre-existing Collaboration Projects Selector Gadget");
						return;
					}

					IPTObjectManager pGadgetMgrOM = pISession.GetSession().GetObjectManagers(PT_CLASSIDS.PT_GADGET_ID);
					IPTGadget pExistingPS = (IPTGadget) pGadgetMgrOM.Open(iProjSelGadgetObjID, false);
					// The selector's web service ID is later assigned to the data source. The
					// remote server ID read from that web service scopes the admin gadget search,
					// the reassignment of imported web services and the provider query.
					int iProjSelWSObjID = pExistingPS.GetWebServiceID();

					IPTObjectManager privoMexMgrOM = pISession.GetSession().GetObjectManagers(PT_CLASSIDS.PT_WEBSERVICE_ID);
					IPTWebService pTheWS = (IPTWebService)privoMexMgrOM.Open(iProjSelWSObjID, false);
					int iRSObjID = pTheWS.GetRemoteServerID();

					// Collaboration also used a SERVERADMIN gadget (gadget.jsp?server=collaboration).
					// 
					// Delete the 2 associated gadgets/webservices, so we dont
					// ugly up the UI
					int iAdminGadgetObjID = FindIDOfGadgetFromURLAndRSID(pUpgradeManager, COLLAB_SERVER_ADMINISTRATOR_PORTLET_URL, iRSObjID);
					if (0 > iAdminGadgetObjID)
					{
						pUpgradeManager.RecordErrorAndContinue("Warning: upgrading Collaboration, unable to find pre-existing Collaboration Server Administrator Gadget");
					}
					else
					{
						// The web service ID must be read before the gadget is deleted, because it
						// is only reachable through the gadget.
						IPTGadget pExistingAdmin = (IPTGadget) pGadgetMgrOM.Open(iAdminGadgetObjID, false);
						int iAdminWSObjID = pExistingAdmin.GetWebServiceID();
						pExistingAdmin = null;
						pGadgetMgrOM.Delete(iAdminGadgetObjID);
						privoMexMgrOM.Delete(iAdminWSObjID);
					}

					// NOW no REMOTESERVER seconary to worry about... (10.3)
					// We now reference gadgets/ws/providers directly

					int apply_reorder_index=0;
					// Each imported web service is opened with the second argument true, given the
					// selector's remote server, stored and then unlocked. Without this they would
					// not match the remote server query further down.
					while (apply_reorder_index<privoMexObjectIds2.GetSize())
					{	
						int _ws_obj_id = XPConvert.ToInteger(privoMexObjectIds2.GetElement(apply_reorder_index));

						IPTWebService the_ws_reorder = (IPTWebService)privoMexMgrOM.Open(_ws_obj_id, true);
						the_ws_reorder.SetRemoteServerID(iRSObjID);
						IPTServerContext the_context1 = (IPTServerContext) the_ws_reorder;						
						the_context1.Store();
						the_context1.UnlockObject();
						apply_reorder_index++;
					}

					//      STEP 2.5:  REPUNT COLLABORATION DATASOURCE

					IPTObjectManager pDSOM = pISession.GetSession().GetObjectManagers(PT_CLASSIDS.PT_DATASOURCE_ID);
					// Opened with true, like the web services, so it ends with Store and
					// UnlockObject.
					IPTDataSource pDS = (IPTDataSource) pDSOM.Open(COLLAB_INTRINSIC_DATASOURCE_ID, true);

					pDS.SetWebServiceID(iProjSelWSObjID);

					IXPPropertyBag pRIPB = pDS.GetRepositoryInfo();
					string sWebHeaders = "";
					// A failed read is ignored and leaves sWebHeaders empty, which then counts as
					// having no headers.
					try
					{
						sWebHeaders = pRIPB.ReadAsString(PT_PROPBAG_WEB_HEADERS);
					}
					catch (Exception)
					{
					}
					// Empty headers become just the Collaboration header. Otherwise a CRLF
					// separator is ensured before appending. For example, "A: 1" becomes "A:
					// 1\r\n" followed by the header, and "A: 1\r\n" gets only the header appended.
					if (0 == sWebHeaders.Length)
					{
						sWebHeaders = COLLAB_ADDL_DATA_SOURCE_HEADER;
					}
					else
					{
						if (false == XPStringUtility.EndsWith(sWebHeaders, "\r\n"))
						{
							sWebHeaders += "\r\n";
						}
						sWebHeaders += COLLAB_ADDL_DATA_SOURCE_HEADER;
					}

					pRIPB.Write(PT_PROPBAG_WEB_HEADERS, sWebHeaders);
					string sNewDSRepositoryInfo = pRIPB.SaveToXML(0);
					pDS.SetRepositoryInfo(sNewDSRepositoryInfo);
					IPTServerContext pNewContext4 = (IPTServerContext) pDS;						
					pNewContext4.Store();
					pNewContext4.UnlockObject();

					//      STEP 2.6:  UPDATE PCM

					Object[][] vQueryFilter = new object[3][];
					int iIndex = 0;
					while (iIndex < 3)
					{
						vQueryFilter[iIndex] = new object[1];
						iIndex++;
					}

					vQueryFilter[0][0] = PT_PROPIDS.PT_PROPID_WEBSERVICE_REMOTESERVERID;
					vQueryFilter[1][0] = PT_FILTEROPS.PT_FILTEROP_EQ;
					vQueryFilter[2][0] = iRSObjID;
					int iSortOrder = PT_PROPIDS.PT_PROPID_OBJECTID;
					IPTQueryResult pRs = privoMexMgrOM.Query(PT_PROPIDS.PT_PROPID_ALL, -1, iSortOrder, 0, -1, vQueryFilter);

					// This matches both the selector's own web service and the imported web
					// services just moved to this remote server.
					for (int i = 0; i < pRs.RowCount(); i++)
					{
						int iWSObjId = pRs.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID);
						IPTWebService pTmpWS1 = (IPTWebService) privoMexMgrOM.Open(iWSObjId, true);

						IXPPropertyBag pProviderInfo = pTmpWS1.GetProviderInfo();

						object sCollabAR = COLLAB_MANAGE_PROJECTS_ACTIVITY_URI;
						object[] sActivityRights = pProviderInfo.ReadAsObject1DArray(
							"PTC_HTTPGADGET_ACTIVITYRIGHTS");
						// The Collaboration activity right is added only if absent, compared
						// case-insensitively. For example, null becomes [uri], ["x"] becomes ["x",
						// uri], and ["X", URI] stays unchanged.
						if (null == sActivityRights)
						{
							sActivityRights = new object[1];
							sActivityRights[0] = sCollabAR;
						}
						else
						{
							int iActivityCount = sActivityRights.Length;
							bool bFound = false;
							for (int iActivityIndex = 0; iActivityIndex < iActivityCount; iActivityIndex++)
							{
								string sExistingActivityRight = (string) sActivityRights[iActivityIndex];
								if (0 == XPStringUtility.CompareIgnoreCase(sExistingActivityRight, COLLAB_MANAGE_PROJECTS_ACTIVITY_URI))
								{
									bFound = true;
									break;
								}
							}

							if (false == bFound)
							{
								// Resize the array
								Object[] sNewRights = new object[iActivityCount+1];
								for (int iActivityIndex = 0; iActivityIndex < iActivityCount; iActivityIndex++)
								{
									sNewRights[iActivityIndex] = sActivityRights[iActivityIndex];
								}
								sNewRights[iActivityCount] = sCollabAR;
								sActivityRights = sNewRights;
							}
						}
						pProviderInfo.Write("PTC_HTTPGADGET_ACTIVITYRIGHTS", sActivityRights);
						pProviderInfo.Write("PTC_HTTPGADGET_PROXYSPACE", ".");
						Object[] sUISettings = new object[2];
						sUISettings[0] = "FullName";
						sUISettings[1] = "Email";

						pProviderInfo.Write("PTC_HTTPGADGET_USERINFOSETTINGS", sUISettings);
						// The value 1 is written to the login token flag and to the page ID, time
						// zone and community ACL settings. The token validity is written as 5.
						int iPostCache = 1;
						pProviderInfo.Write("PTC_HTTPGADGET_SENDLOGINTOKEN", iPostCache);
						int iLoginTokenValid = 5;
						pProviderInfo.Write("PTC_HTTPGADGET_LOGINTOKENVALID", iLoginTokenValid);
						pProviderInfo.Write("PTC_HTTPGADGET_SENDPAGEID", iPostCache);
						pProviderInfo.Write("PTC_HTTPGADGET_SENDTIMEZONE", iPostCache);
						pProviderInfo.Write("PTC_HTTPGADGET_SENDCOMMUNITYACL", iPostCache);
						
						// now update the helpurl
						string sMainURL = pProviderInfo.ReadAsString("PTC_HTTPGADGET_URL");
						// The help URL is overwritten only when the main URL has an entry in the
						// help table. Otherwise the stored help URL is left as it was.
						string sHelpURL = FixupHelpURL(sMainURL);
						if (null != sHelpURL)
						{
							pProviderInfo.Write("PTC_HTTPGADGET_HELPURL", sHelpURL);
						}

						// The changed bag is serialized back to XML and set on the web service
						// before Store, so that the edits are saved.
						string sNewProviderInfo = pProviderInfo.SaveToXML(0); 

						pTmpWS1.SetProviderInfo(sNewProviderInfo);
						IPTServerContext pNewContext5 = (IPTServerContext) pTmpWS1;						
						pNewContext5.Store();
						pNewContext5.UnlockObject();
					}
				}
			}
			catch (XPException pe)
			{
				// Framework exceptions are logged with their details and any other exception with
				// a generic message. Neither is rethrown, so the rest of the upgrade continues
				// after a Collaboration failure.
				RecordErrorAndContinue(pe, "Error upgrade Collaboration server info");
			}
			catch (Exception)
			{
				RecordErrorAndContinue("Unknown error upgrade Collaboration server info");
			}
		}

		// check for the collab intrinsic data source
		// 
		private bool IsCollabInstalled(PTUpgradeManager pUpgradeManager)
		{
			// Open the intrinsic data source
			InternalSession pInternalSession = pUpgradeManager.GetInternalSession();
			// The query counts data source rows for the Collaboration intrinsic ID, which is bound
			// as the first parameter.
			IOKDBCursor pStmt = pInternalSession.CreateCursor(AdminPkgSQL.GetQuery("UPGRADE_COUNT_COLLAB_DS"), SQL_TIMEOUT_SECS);
			pStmt.SetInt(0, COLLAB_INTRINSIC_DATASOURCE_ID);
			IOKDBResultSet pResult = pStmt.Open(-1);

			// A count query should always return one row. An empty result is treated as a database
			// error rather than as "not installed".
			if (true == pResult.IsEmpty())
			{
				logger.Error("ERROR in CPTUpgradeCollab::IsCollabInstalled, no rows retrieved when counting rows in PTDataSources table");
				throw ThrowException("No rows retrieved from database when counting rows in PTDataSources table", 
					PT_RESULTCODES.PT_E_DBERROR);
			}

			IOKDBRow pFirstRow = pResult.GetRow(0);
			int iCount = pFirstRow.GetInt(0);
			// Any non-zero count means the intrinsic data source exists.
			if (0 != iCount)
			{
				// This is a Collaboration 4.5/4.6 installation, we should upgrade
				return true;
			}

			return false;
		}

		private int FindIDOfGadgetFromURL(PTUpgradeManager pUpgradeManager, string sTargetURL)
		{
			// A remote server ID of -1 selects the query that covers every remote server.
			return FindIDOfGadgetFromURLAndRSID(pUpgradeManager, sTargetURL, -1);
		}

		private int FindIDOfGadgetFromURLAndRSID(PTUpgradeManager pUpgradeManager, string sTargetURL, int lRemoteServerID)
		{
			string sSql;
			// A negative ID searches all remote servers. Otherwise the ID is substituted into the
			// per-server query.
			if(0 > lRemoteServerID)
			{
				sSql = AdminPkgSQL.GetQuery( "UPGRADE_FIND_GADGET_ALL_REMOTESERVERS");
			}
			else
			{
				sSql = AdminPkgSQL.GetQuery("UPGRADE_FIND_GADGET_BY_REMOTESERVER",	Global.Arr(lRemoteServerID));
			}
			InternalSession pInternalSession = pUpgradeManager.GetInternalSession();
			IOKDBCursor pStmt = pInternalSession.CreateCursor(sSql, SQL_TIMEOUT_SECS);					
			IOKDBResultSet pResult = pStmt.Open(-1);

			// Each row's first column is a gadget object ID. The gadget's properties are loaded
			// and its PROVIDERINFO URL is compared case-insensitively. The first match in row
			// order wins, and -1 means no gadget matched.
			int iNumGadgets = pResult.GetNumRows();
			for(int i = 0; i < iNumGadgets; i++)
			{
				IOKDBRow pFirstRow = pResult.GetRow(i);
				int iObjectID = pFirstRow.GetInt(0);
					
				IXPPropertyBag pOurPropbag = pUpgradeManager.LoadObjectProperties(
					PT_CLASSIDS.PT_GADGET_ID, iObjectID);
				
				IXPPropertyBag pProviderInfo = pOurPropbag.ReadAsIXPPropertyBag(
					"PROVIDERINFO");

				string sGadgetURL = pProviderInfo.ReadAsString(
					"PTC_HTTPGADGET_URL");
	
				if (0 == XPStringUtility.CompareIgnoreCase(sTargetURL, sGadgetURL))
				{
					return iObjectID;
				}
			}

			return -1;
		}

		private string FixupHelpURL(string sMainURL)
		{ 
			// The help URL table is searched linearly with a case-insensitive match on the gadget
			// URL. The first hit returns its help URL, and null means the URL has no entry.
			int iTableSize = CollabHelpURLs.Length;
			for (int iLookup = 0; iLookup < iTableSize; iLookup++)
			{
				CollabHelpURLInfo pItem = CollabHelpURLs[iLookup];
				string sGadgetURLMain = pItem.pchGadgetURL;
				if (0 == XPStringUtility.CompareIgnoreCase(sMainURL, sGadgetURLMain))
				{
					return pItem.pchHelpURL;
				}
			}
			
			return null;
		}

		private string m_sSQLLogFilePath = null;

		private XPFileWriter m_fileErrorLog = null;

		/// <summary>
		/// Both maps are created with the instance, so they start empty and are never null.
		/// </summary>
		XPHashtable m_mapCatToAdminFolder = new XPHashtable();
		XPHashtable m_mapClassToAdminFolder = new XPHashtable();

		bool m_setNotNullColumns = false;
		/// <summary>
		/// The list is created with the instance and starts empty.
		/// </summary>
		XPArrayList m_missingServerConfigSettings = new XPArrayList();

		// bool to indicate whether or not this DB supports GM materialization
		private bool bGMMaterializationInfoCached = false;
		/// <summary>
		/// Both flags start false.
		/// </summary>
		private bool bGMIsMaterialized = false;
		
		// there are 2 indicies on [PTMigration], we're going to nuke them, and then make new ones
		private NewIndexInfo[] PTMigrationIndices = {
			new NewIndexInfo("PTMIGRATION", "PK_PTMIGRATION", "UUID", 
			true, true, false, ((double)5)), 
			new NewIndexInfo("PTMIGRATION", "IX_PTMIGRATION", "CLASSID, OBJECTID", 
			true, false, false, ((double)5)), 
		};
        
		/// <summary>
		/// This is a mutable instance field rather than a constant, so every PTUpgradeManager holds
		/// its own copy.
		/// </summary>
		private int SEARCH_GADGET_GADGETID = 4;
	}
}
