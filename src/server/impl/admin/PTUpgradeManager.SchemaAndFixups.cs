/*
 * Implements the individual steps of a database schema and data upgrade. Each step fetches SQL
 * text by key from AdminPkgSQL, fills it with Global.ReplaceTokens or bind values, logs an info
 * line and runs it through PerformSQLCommand. Table-driven steps walk arrays of new indices,
 * views, classes, defunct classes, security mappings and server-config settings. Some of them keep
 * only entries whose version lies in the half-open window (from, to]. Shared state includes the
 * cached materialization flag, the list of missing server-config setting IDs and the admin-folder
 * maps, which must be filled before the two folder lookups are used.
 */
using System;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.admin
{
	public partial class PTUpgradeManager : PTBase, IPTUpgradeManager
	{
		//routines
		#region Private

		private void AddNewTable(PTUpgradeManager.NewTableInfo pTableInfo)
		{
				//\u202b7. CREATE_NEW_TABLES
				string pchColumnDefinition = Convert.ToString("");
			// Column definitions are joined with ", ", each on a new tab-indented line, while
			// primary key columns are collected in column order in a separate comma list; columns
			// A (key), B, C (key) give the key list "A, C".
			string pchPrimaryKeyColumns = Convert.ToString("");
			int nIndex = 0;
			while (nIndex < pTableInfo.pColumns.Length)
			{
				PTUpgradeManager.NewColInfo pColumn = pTableInfo.pColumns[nIndex];
				if (0 != pchColumnDefinition.Length)
					pchColumnDefinition += ", ";
				//\u202b8a. formatting
				string pchColumnDef = Global.ReplaceTokens(
					"\n\t{0} {1}{2} {3}",
					pColumn.pchColumnName,
					CreateDatatypeStatement(pColumn.Datatype),
					CreateWidthStatement(pColumn.lWidth),
					CreateNullStatement(pColumn.bAllowNULL));
				pchColumnDefinition += pchColumnDef;
				if (pColumn.bPartOfPrimaryKey)
				{
					if (0 != pchPrimaryKeyColumns.Length)
						pchPrimaryKeyColumns += ", ";
					pchPrimaryKeyColumns += pColumn.pchColumnName;
				}
				nIndex++;
			}
			//\u202b8b. FORMAT and EXECUTE STATEMENT
			string pchStatement = "";
			// The table's key flag and the columns' key flags must agree: a key with no columns,
			// or key columns without the flag, throws before any SQL runs.
			if (pTableInfo.bHasPrimaryKey)
			{
				if (0 == pchPrimaryKeyColumns.Length)
					throw ThrowException(Global.ReplaceTokens("ERROR in CPTUpgradeManager::AddNewTables creating table {0}: primary key specified, but contains no columns",pTableInfo.pchTableName), -2147467259);
				//\u202b8b1. CREATE WITH PRIMARY KEY
				pchStatement = AdminPkgSQL.GetQuery("UPGRADE_CREATE_TABLE_PRIM_KEY", Global.Arr(pTableInfo.pchTableName, pchColumnDefinition, pTableInfo.pchPrimaryKeySuffix, pchPrimaryKeyColumns));
			}
			else
			{
				if (0 != pchPrimaryKeyColumns.Length)
					throw ThrowException(Global.ReplaceTokens("ERROR in CPTUpgradeManager::AddNewTable creating table {0}: primary key NOT specified, but contains primary key columns",pTableInfo.pchTableName), -2147467259);
				//\u202b8b2. CREATE W/O PRIMARY KEY
				pchStatement = AdminPkgSQL.GetQuery("UPGRADE_CREATE_TABLE", Global.Arr(pTableInfo.pchTableName, pchColumnDefinition));
			}
			logger.Info(Global.ReplaceTokens("Creating new table {0}",pTableInfo.pchTableName));
			PerformSQLCommand(pchStatement);
		}
		/// <summary>
		/// Adds only indices whose version lies in (from, to]; with from 4.5 and to 5.0, an index
		/// tagged 5.0 is added and one tagged 4.5 is skipped.
		/// </summary>
		private void AddNewIndices(double dblVersionFrom, double dblVersionTo)
		{
			//\u202b9. ADD_NEW_INDICES
			int nNumIndices = NewIndices.Length;
			for (int nIndex = 0; nIndex < nNumIndices; nIndex++)
			{
				PTUpgradeManager.NewIndexInfo pIndex = NewIndices[nIndex];
				if (pIndex.fDalriliaVersion > dblVersionFrom && pIndex.fDalriliaVersion <= dblVersionTo)
					AddNewIndex(pIndex);
			}
		}
		private void AddNewIndex(PTUpgradeManager.NewIndexInfo pIndexInfo)
		{
			// Primary keys are handled as ALTER TABLE constraints and return early; plain indices
			// fall through to the DROP_INDEX and UPGRADE_CREATE_INDEX path below.
			if (pIndexInfo.bPrimaryKey) 
			{
				// An existing constraint of the same name is dropped first so the following ADD
				// does not collide with it.
				if(pIndexInfo.bPrimaryKeyAlreadyExists)
				{		
					//drop specified primary key on specified table
					//\u202b9a. DROP_OLD_PRIM_KEY
					logger.Info(Global.ReplaceTokens("Dropping primary key constraint {0} on table {1}",pIndexInfo.pchIndexName,pIndexInfo.pchTableName));
					PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ALTER_TABLE_DROP_CONSTRAINT", Global.Arr(pIndexInfo.pchTableName, pIndexInfo.pchIndexName)));
				}
				logger.Info(Global.ReplaceTokens("Adding modified primary key constraint {0} on table {1}",pIndexInfo.pchIndexName,pIndexInfo.pchTableName));
				// create specified primary key on specified table
				//\u202b9b. CREATE_NEW_PRIM_KEY
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ALTER_TABLE_ADD_CONSTRAINT", Global.Arr(pIndexInfo.pchTableName, pIndexInfo.pchIndexName, pIndexInfo.pchColumnNames)));
				return;
			}
	
			// Compares against the field m_dblVersionUpgradingFrom rather than a parameter: an
			// index tagged at or below the starting version is taken to exist and is dropped
			// before being recreated, which matters for direct callers such as
			// AddPTVGroupMembershipTableIfNeeded.
			if(pIndexInfo.fDalriliaVersion <= m_dblVersionUpgradingFrom)
			{
				//drop specified index on specified table
				//\u202b9c. DROP_OLD_INDEX
				string strDropIndex = AdminPkgSQL.GetQuery("DROP_INDEX", Global.Arr(pIndexInfo.pchTableName, pIndexInfo.pchIndexName));

				logger.Info(Global.ReplaceTokens("Dropping out of date index {0} on table {1}",pIndexInfo.pchIndexName,pIndexInfo.pchTableName));
				PerformSQLCommand(strDropIndex);

			}
			// create specified index on specified table
			//\u202b9d. CREATE_NEW_INDEX
			logger.Info(Global.ReplaceTokens("Creating index {0} on table {1}",pIndexInfo.pchIndexName,pIndexInfo.pchTableName));
			// CreateUniquenessConstraint turns bUnique into the first token of the CREATE INDEX
			// statement.
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CREATE_INDEX", Global.Arr(CreateUniquenessConstraint(pIndexInfo.bUnique), pIndexInfo.pchIndexName, pIndexInfo.pchTableName, pIndexInfo.pchColumnNames)));

		}
		private void FixServerConfig()
		{
			//\u202b10a. UPGRADE_SET_SERVERCONFIG_SETTINGID
			int nSize = ServerConfigMapping.Length;
			for(int i=0; i< nSize; i++)
			{
				PTUpgradeManager.ServerConfigInfo pSettingInfo = ServerConfigMapping[i];
				logger.Info(Global.ReplaceTokens("Updating server config setting {0} to have ID {1}",pSettingInfo.pchSettingName, pSettingInfo.lSettingID));
				// The returned count is used as the number of rows updated; the setting name is
				// bound as the parameter that selects the row.
				int nRetVal = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_SET_SERVERCONFIG_SETTINGID", Global.Arr(pSettingInfo.lSettingID)), pSettingInfo.pchSettingName);
				if (nRetVal == 0) //no rows updated
				{
					// Zero rows means the setting is absent from the database; its ID is recorded
					// in m_missingServerConfigSettings instead of failing the upgrade.
					m_missingServerConfigSettings.Add(pSettingInfo.lSettingID);
					logger.Info("Unable to update server config setting {0} to have ID {1}.  The setting does not exist in the database.",pSettingInfo.pchSettingName,(long)pSettingInfo.lSettingID);
				}
			}
			logger.Info("Deleting defunct server config settings (those with ID -1)");
			// Runs only after the ID loop has finished, followed by the failover update.
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_DEFUNCT_SERVERCONFIG"));//\u202b10b. UPGRADE_DELETE_DEFUNCT_SERVERCONFIG

			logger.Info("Updating search failover settings in PTServerConfig");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_SERVERCONFIG_FAILOVER", Global.Arr(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_HOST_NAME, PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_PORT_NUMBER)));//\u202b10c. UPGRADE_SERVERCONFIG_FAILOVER
		}
		private void AddNewViews(double dblVersionFrom, double dblVersionTo)
		{
			// \u202b11. View Creation
			int nNumViews = ViewInfo.Length;
			for (int nIndex = 0; nIndex < nNumViews; nIndex++)
			{
				PTUpgradeManager.NewViewInfo pViewInfo = ViewInfo[nIndex];
				
				if (pViewInfo.fAlteredInDalriliaVersion > dblVersionFrom && pViewInfo.fAlteredInDalriliaVersion <= dblVersionTo)
				{
					// nDBType 0 marks a view for every database; any other value must equal the
					// current database type.
					if (pViewInfo.nDBType == 0 || pViewInfo.nDBType == InternalSession.GetDatabaseService().GetDatabaseType())
					{
						// A view created at or before the starting version already exists and is
						// dropped before recreation; a view new in this window is only created.
						if (pViewInfo.fCreatedInDalriliaVersion <= dblVersionFrom) 
						{
							//\u202b11b1. DROP DEPRECATED VIEWS
							// If the view exists in the current version 
							// and is slated for elimination in the version we are upgrading to, drop it
							logger.Info(Global.ReplaceTokens("Dropping pre-existing view {0}", pViewInfo.pchViewName));
							PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_VIEW", Global.Arr(pViewInfo.pchViewName)));
						}
						//\u202b11b2. CREATE VIEWS
						string pchStatement = AdminPkgSQL.GetQuery("UPGRADE_CREATE_VIEW", Global.Arr(pViewInfo.pchViewName, pViewInfo.pchViewText));
						// A second token pass fills {0} and {1} in the built statement with the
						// right-outer-join and conditional right-outer-join strings, so view text
						// can use them.
						pchStatement = Global.ReplaceTokens(pchStatement, GetRightOuterJoinString(),GetConditionalRightOuterJoinString());
						logger.Info(Global.ReplaceTokens("Creating new view {0}", pViewInfo.pchViewName));
						PerformSQLCommand(pchStatement);
					}
				}
			}
		}
		private void RemoveDefunctClasses()
		{
			//\u202b12. DELETE_DEFUNCT_CLASSES
			int nNumClasses = arrDefunctClasses.Length;
			// For each defunct class, object counter rows are deleted before class description
			// rows, both bound by the class ID.
			for (int nIndex = 0; nIndex < nNumClasses; nIndex++)
			{
				PTUpgradeManager.DefunctClassInfo pClassInfo = arrDefunctClasses[nIndex];
				int lClassID = pClassInfo.lClassID;
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_OBJCTRS_BY_CLASSID"),lClassID);
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_CLASSDESC_BY_CLASSID"),lClassID);
			}
		}

		private void DropMaterializationIfNeeded()
		{
			// Runs only when the cached check reports the table; its packages and triggers are
			// dropped first, then the table itself.
			if(IsPTVGroupMembershipMaterialized())
			{
				int iMaterializationObjectCount = arrOracleMaterializationObjects.Length;
				for(int i = 0; i < iMaterializationObjectCount; ++i)
				{
					PTUpgradeManager.OracleMaterializationObjectInfo pObjectInfo = arrOracleMaterializationObjects[i];
					string strStatement = "";
					// iObjectType selects the drop query: 0 for a package and 1 for a trigger, as
					// the inline comments mark.
					if(0 == pObjectInfo.iObjectType) // PACKAGE
					{
						strStatement = AdminPkgSQL.GetQuery("UPGRADE_DROP_PACKAGE", Global.Arr(pObjectInfo.sObjectName));
					}
					else if(1 == pObjectInfo.iObjectType) // TRIGGER
					{
						strStatement = AdminPkgSQL.GetQuery("UPGRADE_DROP_TRIGGER", Global.Arr(pObjectInfo.sObjectName));
					}
					PerformSQLCommand(strStatement);
				}

				// This is the same name the cached existence check looks up.
				string strTablePTVGroupMembership = "PTVGROUPMEMBERSHIP";
				logger.Info(Global.ReplaceTokens("Dropping pre-existing table {0}", strTablePTVGroupMembership));
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_TABLE", Global.Arr(strTablePTVGroupMembership)));
			}
		}
		private bool IsPTVGroupMembershipMaterialized()
		{
			// The result is computed once under a lock on this instance and cached; later calls
			// return the cached flag without querying, even after DropMaterializationIfNeeded has
			// dropped the table.
			lock(this)
			{
				if(bGMMaterializationInfoCached)
				{
					return bGMIsMaterialized;
				}
				bool bRetVal = false;
				// Any other database type skips the query and caches false.
				if(1 == InternalSession.GetDatabaseService().GetDatabaseType()) // ONLY ORACLE WILL RETURN TRUE AT THIS POINT
				{
					string strSql = AdminPkgSQL.GetQuery("DB_UPGRADE_SELECT_TABLE_EXISTS");
					IOKDBCursor pChecker = m_InternalSession.CreateCursor(strSql, PTUpgradeManager.SQL_TIMEOUT_SECS);
					pChecker.SetString(0, "PTVGROUPMEMBERSHIP");
					// The first column of the first row is read as a count; a value above zero
					// means the table exists, and an empty result leaves false.
					IOKDBResultSet pResults = pChecker.Open(-1);
					if(!pResults.IsEmpty())
					{
						IOKDBRow pRow = pResults.GetRow(0);
						int lExists = pRow.GetInt(0);
						if(0 < lExists)
						{
							bRetVal = true;
						}
					}
				}
				bGMIsMaterialized = bRetVal;
				bGMMaterializationInfoCached = true;
				return bGMIsMaterialized;
			}
		}
		
		private void AddPTVGroupMembershipTableIfNeeded()
		{
			if(1 == InternalSession.GetDatabaseService().GetDatabaseType()) // ONLY ORACLE WILL ADD THE TABLE AT THIS POINT
			{
				// The view is dropped first so the table can be created under the same name.
				string strViewPTVGroupMembership = "PTVGROUPMEMBERSHIP";
				// DROP IF EXISTS.  the view should not exist in 5.4+. 
				logger.Info(Global.ReplaceTokens("Dropping pre-existing view {0}", strViewPTVGroupMembership));
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_VIEW", Global.Arr(strViewPTVGroupMembership)));
				// create the table
				AddNewTable(PTVGroupMembershipTable);
				// The index goes through AddNewIndex directly, bypassing the version window that
				// AddNewIndices applies.
				AddNewIndex(PTVGroupMembershipIndex);
			}
		}

		//\u202b13. ADD_NEW_CLASSES_WITH_VOLUMES
		private void AddNewClasses(double dblVersionFrom)
		{
			// Counter and description rows have separate version thresholds, each compared with
			// dblVersionFrom; fCounterVersion 5.0, fDescVersion 4.5 and from 4.5 add only the
			// object counter row.
			int nClassSize = arrClasses.Length;
			for(int i = 0; i< nClassSize; i++)
			{
				PTUpgradeManager.ClassInfo pClassInfo = arrClasses[i];

				// add the class if needed 
				if(pClassInfo.fCounterVersion > dblVersionFrom)
				{
					logger.Info(Global.ReplaceTokens("Adding class {0} to Object Counters table",pClassInfo.pchClassDesc));
					// The date text is placed into the SQL text itself, while the class ID, and
					// for descriptions the class name, are bound values.
					PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ADD_NEW_CLASSES_OBJCTRS", Global.Arr(GetDateNowString())), pClassInfo.lClassID);
				}
				if(pClassInfo.fDescVersion > dblVersionFrom)
				{
					logger.Info(Global.ReplaceTokens("Adding class {0} to Class Description table",pClassInfo.pchClassDesc));
					PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ADD_NEW_CLASSES_CLASSDESC", Global.Arr(GetDateNowString())), pClassInfo.lClassID, pClassInfo.pchClassDesc);
				}
			}
	
		}

		private void DeleteSites()
		{
			//\u202b14. DELETE_SITES
			logger.Info("Deleting defunct Site security");
			// Security rows for sites are removed before their property rows.
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_SITES_OBJECTSECURITY"));//\u202b14a. DELETE_SITES_OBJECTSECURITY
			logger.Info("Deleting defunct Site properties");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_SITES_OBJECTPROPERTIES"));//\u202b14b. DELETE_SITES_OBJECTPROPERTIES
		}

		private void DeleteInvitations()
		{
			//\u202b15. DELETE_INVITES
			logger.Info("Deleting defunct Invitations");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_INVITES"));//\u202b15a. DELETE_INVITES
			logger.Info("Deleting defunct Invitation security");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_INVITES_OBJECTSECURITY"));//\u202b15b. DELETE_INVITES_OBJECTSECURITY
			logger.Info("Deleting defunct Invitation properties");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_INVITES_OBJECTPROPERTIES"));//\u202b15c. DELETE_INVITES_OBJECTPROPERTIES
			logger.Info("Deleting defunct Invitation locks");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_INVITES_OBJECTLOCKS"));//\u202b15d. DELETE_INVITES_OBJECTLOCKS
		}

		private void MoveNamesOfSeedItems()
		{
			int lNumNames = arrObjNamesChangeInfo.Length;
			for (int i = 0; i < lNumNames; i++)
			{
				PTUpgradeManager.ObjectNameChangeInfo pObjChangeInfo = arrObjNamesChangeInfo[i];
				//\u202b16. MOVE_SEED_ITEM_NAME
				logger.Info(Global.ReplaceTokens("Renaming existing objects named {0} in table {1} to {2} to avoid naming conflicts with new 5.0 objects",pObjChangeInfo.pchOldName,pObjChangeInfo.pchTableName, pObjChangeInfo.pchNewName));
				// The table name is a token in the SQL text, while the new and old names are bound
				// in that order.
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_MOVE_SEED_ITEM_NAME", Global.Arr(pObjChangeInfo.pchTableName)),pObjChangeInfo.pchNewName,pObjChangeInfo.pchOldName);
			}
		}
		private void AddGroupsInGroups()
		{
			//\u202b17. ADD_GROUPS_IN_GROUPS
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ADD_GROUPS_IN_GROUPS", Global.Arr(GetDateNowString())));
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ADD_USER_GROUPS_IN_GROUPS", Global.Arr(GetDateNowString())));
		}
		private void UpgradeUserLinks()
		{
			//\u202b18. UPGRADE_USERLINKS
			logger.Info("Copying data from the PTGroupMembership table to the PTUserLinks table");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_SETUP_USERLINKS", Global.Arr(GetDateNowString())));
		}
		private void FixupPageTemplates()
		{
			logger.Info("Copying data from the page template columns to the display page columns in the page templates table");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_FIXUP_PAGE_TEMPLATES"));
		}

		private void FixupPortletTemplates()
		{
			logger.Info("Updating the name of Portlet Templates to avoid naming conflicts");
			// Binds the new template name, the value 5 and the old name, in the order the query
			// expects.
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_RENAME_PORTLET_TEMPLATES"), "Community Links Portlet Template", 5, "Community Links Portlet");
		}

		private void FixupPortalSerchPortletWebService()
		{
			// The nested PROVIDERINFO bag is read from the parent bag, edited, and then the parent
			// bag is stored, so the change is saved only through the parent.
			IXPPropertyBag pParentProps = LoadObjectProperties(47, 4);
			IXPPropertyBag pPropBag = pParentProps.ReadAsIXPPropertyBag("PROVIDERINFO");
			
			string strExistingSpace = pPropBag.ReadAsString("PTC_I_GADGET_PREFS_SPACE");
			// Only an empty space name is filled; an existing value is kept and nothing is stored.
			if (0 == strExistingSpace.Length)
			{
				pPropBag.Write("PTC_I_GADGET_PREFS_SPACE", "SearchSettings");
				StoreObjectProperties(47, 4, pParentProps);
			}
		}

		// because number ->string of different types is different, we just do this explicitly
		private void UpgradeTimezonePrefs()
		{
			logger.Info("Renaming the intTimeZone preference to strTimeZone");
			// Both old preference names are mapped onto strTimeZone with the same query, binding
			// the new name first and the old name second.
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_RENAME_TIMEZONE_PREF"), "strTimeZone", "intTimeZone");
			logger.Info("Renaming the strTZTimeZone preference to strTimeZone");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_RENAME_TIMEZONE_PREF"), "strTimeZone", "strTZTimeZone");
		}


		private void DeleteASPGPGadgetsPart1()
		{
			//GM_GADGET_SECURITY_INFO (C_WS)
			//GM_GM_CMTY_GADGETS
			//GM_GM_CMTY_GADGET_PREF
			//GM_GM_GADGETS
			//GM_GM_GADGET_PREF
			//OBJECTPROPERTIES (C_SITE_OBJPROP)

			logger.Info("Deleting Object Properties for Intrinsic (ASPGP or IGP) Gadgets");
			// Object properties go first, then security, gadget rows and provider registrations,
			// each filtered by the two class IDs; the Excel Gadget Manager deletes that follow
			// take no bind values.
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_IGP_DELETE_OBJ_PROPS"), Global.Arr(43, PTUpgradeManager.ASPGP_CLSID, PTUpgradeManager.IGP_CLSID)); //\u202b91a. UPGRADE_ASPGP_IGP_DELETE_OBJ_PROPS

			logger.Info("Deleting security info for Intrinsic (ASPGP or IGP) Gadgets");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_IGP_DELETE_SECURITY"), PTUpgradeManager.ASPGP_CLSID, PTUpgradeManager.IGP_CLSID);

			logger.Info("Deleting Gadget table information for Intrinsic (ASPGP or IGP) Gadgets");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_IGP_DELETE_OBJ"), PTUpgradeManager.ASPGP_CLSID, PTUpgradeManager.IGP_CLSID);

			logger.Info("Deleting Gadget Provider information for Intrinsic (ASPGP or IGP) Gadgets");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_IGP_DELETE_REG"), PTUpgradeManager.ASPGP_CLSID, PTUpgradeManager.IGP_CLSID);

			logger.Info("Deleting security info for Excel Gadget Manager Gadgets");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_DELETE_EXCEL_SECURITY"));

			logger.Info("Deleting community info for Excel Gadget Manager Gadgets");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_DELETE_EXCEL_COMM"));

			logger.Info("Deleting community pref info for Excel Gadget Manager Gadgets");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_DELETE_EXCEL_COMMPREFS"));

			logger.Info("Deleting mypage info for Excel Gadget Manager Gadgets");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE"));

			logger.Info("Deleting mypage pref info for Excel Gadget Manager Gadgets");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ASPGP_DELETE_EXCEL_MYPAGE_PREFS"));
		}
		private void CleanDefunctJobOperations()
		{
			logger.Info("Deleting operations that belong to defunct classes");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_DEFUNCT_JOB_OPS"));
		}
		public virtual void PromoteSecurity()
		{
			int lNumSecMappings = SecurityMappings.Length;
			for(int iIndex = 0; iIndex < lNumSecMappings; iIndex++)
			{
				PTUpgradeManager.strSecurityMapping pMapping = SecurityMappings[iIndex];
				logger.Info(Global.ReplaceTokens("Updating object security in table {0}",pMapping.pchTableName));
				//\u202b\u202823. UPGRADE_UPDATE_ACCESS_LEVEL_45_TO_50 access value = 1
				string pchStatement = AdminPkgSQL.GetQuery("UPGRADE_UPDATE_ACCESS_LEVEL_45_TO_50", Global.Arr(pMapping.pchTableName));
				// The same statement is reused for the 4.5 levels 1, 3 and 7, each call binding
				// the mapped 5.0 value first and the old level second; the sign-reversal query for
				// the table runs only after all three.
				PerformSQLCommand(pchStatement, pMapping.l50ValueFor45Read, 1);

				//\u202b\u202824. UPGRADE_UPDATE_ACCESS_LEVEL_45_TO_50 access value = 3
				PerformSQLCommand(pchStatement, pMapping.l50ValueFor45Write, 3);

				//\u202b\u202825. UPGRADE_UPDATE_ACCESS_LEVEL_45_TO_50 access value = 7
				PerformSQLCommand(pchStatement, pMapping.l50ValueFor45Approve, 7);


				//\u202b\u202826. UPGRADE_UPDATE_ACCESS_LEVEL_REVERSE_SIGN
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_ACCESS_LEVEL_REVERSE_SIGN", Global.Arr(pMapping.pchTableName)));
			}
		}
		public static int Convert45SecurityTo50(int l45SecurityLevel, int lClassID)
		{
			int lNumSecMappings = PTUpgradeManager.SecurityMappings.Length;
			// If no mapping has lClassID, iTargetIndex stays 0 and the first mapping's values are
			// used.
			int iTargetIndex = 0;
			for(int i = 0; i < lNumSecMappings; i++)
			{
				PTUpgradeManager.strSecurityMapping pSecMapping = PTUpgradeManager.SecurityMappings[i];
				if(lClassID == pSecMapping.lClassID)
				{
					iTargetIndex = i;
					break;
				}
			}
			PTUpgradeManager.strSecurityMapping pMap = PTUpgradeManager.SecurityMappings[iTargetIndex];
			// Only 4.5 levels 0, 1, 3 and 7 are mapped; level 3 returns the matched mapping's
			// l50ValueFor45Write, while a level such as 2 throws.
			switch(l45SecurityLevel)
			{
				case 0:
					return pMap.l50ValueFor45None;
					
				case 1:
					return pMap.l50ValueFor45Read;
				case 3:
					return pMap.l50ValueFor45Write;
				case 7:
					return pMap.l50ValueFor45Approve;
				default:
					throw PTBase.ThrowExceptionStatic(XPFormat.Format("Error in CPTUpgradeManager::Convert45SecurityTo50: unknown 4.5 access level of {0}",Global.Arr(l45SecurityLevel)), -2147024809);
			}
		}
		public virtual int GetAdminFolderID(int lClassID, string sCategoryName)
		{
			// An empty map is taken to mean the folder setup has not run, so the lookup throws
			// instead of returning -1 for every key.
			if (0 == m_mapCatToAdminFolder.GetSize())
				throw ThrowException("Error in CPTUpgradeManager::GetAdminFolderID- unable to perform mapping because SetupAdminFolders has not been called, or failed", -2147467259);
			// The key combines class ID and category name through CreateAdminFolderHashKey; a key
			// with no entry yields -1.
			string strHashKey = CreateAdminFolderHashKey(lClassID, sCategoryName);
			Object val = m_mapCatToAdminFolder.GetElement(strHashKey);
			if (null != val)//found it
				return XPConvert.ToInteger(val);
			else
				return -1;
		}

		public virtual int GetRootAdminFolderID(int lClassID)
		{
			if (0 == m_mapClassToAdminFolder.GetSize())
				throw ThrowException("Error in CPTUpgradeManager::GetAdminFolderID- unable to perform mapping because SetupAdminFolders has not been called, or failed", -2147467259);

			// This map is keyed by the class ID converted to a string; a class with no entry gives
			// -1.
			Object val = m_mapClassToAdminFolder.GetElement(XPConvert.ToString(lClassID));
			if (null != val)//found it
				return XPConvert.ToInteger(val);
			else//didn't find it
				return -1;
		}

		private void MoveGadgetsToWebServicesPart1()
		{
			//\u202b\u202889. ASPGP / IGP -> I_REGISTRY
			logger.Info("Copying data from Gadget table to Web Service table");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES"));//\u202b91b. UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES

			logger.Info("Copying Gadget ObjectProperties to WebService ObjectProperties");
			// The number of copied property rows is kept to decide at the end whether web service
			// object counters need updating.
			int iNumGadgetPropsMovedGadgets = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES_OBJECTPROPS"), 47, 43);//\u202b91c. UPGRADE_MOVE_GADGETS_TO_WEB_SERVICES_OBJECTPROPS

			logger.Info("Dropping index on Gadget Directory");
			// The directory index on PTGADGETS is dropped before any gadget columns are removed.
			PerformSQLCommand(AdminPkgSQL.GetQuery("DROP_INDEX", Global.Arr("PTGADGETS", "IX_PTGADGETDIR")));

			// iNumColsToDrop must match the length of the array below; each column is dropped by
			// its own statement.
			int iNumColsToDrop = 6;
			string[] arrColsToDrop = new string[]{"DIRECTORYNAME", "DISABLEDMSG","ENABLED", "GADGETSERVERID","PERSONALIZATION","USERINTERFACES"};
			for(int i = 0; i < iNumColsToDrop; ++i)
			{
				//\u202b\u202890. REMOVE_OLD_COLS_P1
				logger.Info(Global.ReplaceTokens("Dropping column {0} from Gadgets table", arrColsToDrop[i]));		
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_PTGADGETS_COL", Global.Arr(arrColsToDrop[i])));
			}

			//\u202b\u202891. I_C_WS -> I_REGISTRY
			logger.Info("Updating Gadgets to point at corresponding Web Services");
			// Runs after the gadget rows have been copied into the web service table above.
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_GADGETS_UPDATE_WSID"));

			logger.Info("Copying Gadget security to Web Service security");
			PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_COPY_GADGETSEC_TO_WS", Global.Arr(GetDateNowString())));
			// Object counters are updated only when at least one property row was copied; a count
			// of zero skips the update.
			if (0 < iNumGadgetPropsMovedGadgets)
			{
				//\u202b\u202893. UPGRDATE_UPDATE_OBJECTCTRS_WS
				logger.Info("Updating IDs for Web Services");
				PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_OBJECTCTRS_WS"),47);
			}

		}

		string GetPlaceholderString(PTUpgradeSeedItemInfo infoItem, XPArrayList lstBindVariables)
		{
			// bSetToNow yields the current-date text followed by pchColumnValue, and nothing is
			// added to the bind list.
			if(true == infoItem.bSetToNow)
				return Global.ReplaceTokens("{0}{1}",GetDateNowString(), infoItem.pchColumnValue);

			//if the data type of this field is string replace with {?} and add the value to the list
			//of string parameters due to Unicode issues on oracle.  Also strip the ''.
			if(0 == infoItem.Datatype || 3 == infoItem.Datatype)
			{
				//handle seed strings; we don't need the 'Default: ' logic that seed install uses here.
				string strSeedValue = infoItem.pchColumnValue;

				//need to find out if this string was quoted.
				if((XPStringUtility.StartsWith(strSeedValue, "'") == true) && (XPStringUtility.EndsWith(strSeedValue, "'") == true))
				{					
					// The substring after the opening quote is what gets bound, not the quoted
					// literal.
					strSeedValue = XPStringUtility.Substring(strSeedValue, 1, strSeedValue.Length - 1);
					lstBindVariables.Add((object) strSeedValue);
					return "?";
				}
				else
				{
					// An unquoted string goes into the SQL text unchanged, with no bind value
					// added.
					return strSeedValue;
				}
			}
			// numbers passed in directly
			return infoItem.pchColumnValue;
		}
		/// <summary>
		/// Mirrors GetPlaceholderString for logging but never substitutes "?", so traces show the
		/// value as written, quotes included.
		/// </summary>
		string GetValueForTracing(PTUpgradeSeedItemInfo infoItem)
		{
			if(true == infoItem.bSetToNow)
				return Global.ReplaceTokens("{0}{1}",GetDateNowString(), infoItem.pchColumnValue);
			return infoItem.pchColumnValue;
		}
		#endregion
	}
}
