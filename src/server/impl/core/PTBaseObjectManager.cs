namespace com.dalrilia.server.impl.core
{
	using System;
	using System.Data;

	using com.dalrilia.openkernel.db;
	using com.dalrilia.openkernel.log;
	using com.dalrilia.openkernel.search;
	using com.dalrilia.openkernel.util;
	using com.dalrilia.openlog;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openfoundation.io;
	using com.dalrilia.server.impl.admin;
	using com.dalrilia.server.impl.community;
	using com.dalrilia.server.impl.migration;
	using com.dalrilia.server.impl.properties;
	using com.dalrilia.server.impl.search;
	using com.dalrilia.server.impl.users;
	using com.dalrilia.server.marshalers;
	
	/*******************************************************************
	 * PTBaseObjectManager base class. Object managers are the responsible for 
	 * instantiating objects that they manage. You must subclass this
	 * class to create your own object manager.
	 *******************************************************************/
	using PTOK = com.dalrilia.openfoundation.util.FoundationHResults;

	public abstract class PTBaseObjectManager : PTBase, IPTObjectManager, IPTUnknown
	{
		static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTBaseObjectManager));

		// The result codes the object managers throw, by their PT_RESULTCODES names.
		protected const int PT_E_INVALIDARG = PT_RESULTCODES.PT_E_INVALIDARG;
		protected const int PT_E_INVALID_ARGUMENT = PT_RESULTCODES.PT_E_INVALIDARGUMENT;
		protected const int PT_E_NOACCESS = PT_RESULTCODES.PT_E_ACCESSDENIED;
		protected const int PT_E_NOTFOUND = PT_RESULTCODES.PT_E_OBJECTNOTFOUND;
		protected const int PT_E_LOCK_ERROR = PT_RESULTCODES.PT_E_OBJECTLOCKED;
		protected const int PT_E_ADMIN_BUILTIN_OBJECT = PT_RESULTCODES.PT_E_CANTDELETEINTRINSICS;
		protected const int PT_E_CONSTRAINT_VIOLATION = PT_RESULTCODES.PT_E_NAMENOTUNIQUE;
		protected const int PT_E_OBJECTMGR_NO_DBDECL = PT_RESULTCODES.PT_E_NOTINITIALIZED;
		
		/// <summary>
		/// Default ACL template. Entries are read in order until the one whose group id is 0, which
		/// acts as the terminator. Every loop over this array depends on that last entry.
		/// GetObjectACL reads index 1 as the Everyone entry. The pszName fields start as null and
		/// GetDefaultSecurityArray fills them once from the database.
		/// </summary>
		private static readonly OM_ACLEntry[] g_arDefaultSecurity = new OM_ACLEntry[]{new OM_ACLEntry(1, 15, null), new OM_ACLEntry(51, 1, null), new OM_ACLEntry(0, 0, null)};
		
		/*
		*    Object manager constants.
		*/
		public const int PT_OBJECTMANAGER_SQL_QUERYALL = 0; // no prop mask
		public const int PT_OBJECTMANAGER_SQL_QUERYALLFOLDERLEVELACLONLY = 1; // no prop mask
		public const int PT_OBJECTMANAGER_SQL_QUERYALLNONSECURE = 2; // no prop mask
		public const int PT_OBJECTMANAGER_SQL_QUERYADMINFOLDER = 3; // has prop mask
		public const int PT_OBJECTMANAGER_SQL_QUERYADMINFOLDERFOLDERLEVELACLONLY = 4; // has prop mask
		public const int PT_OBJECTMANAGER_SQL_QUERYADMINFOLDERNONSECURE = 5; // has prop mask
		public const int PT_OBJECTMANAGER_SQL_SELECTOBJECT = 6;
		public const int PT_OBJECTMANAGER_SQL_SELECTOBJECTFOLDERLEVELACLONLY = 7;
		public const int PT_OBJECTMANAGER_SQL_SELECTOBJECTPARTIALACL = 8;
		public const int PT_OBJECTMANAGER_SQL_OBJECTEXISTS = 9;
		public const int PT_OBJECTMANAGER_SQL_SELECTOBJECTACL = 10;
		public const int PT_OBJECTMANAGER_SQL_QUERYUSERACCESS = 11; // see above
		public const int PT_OBJECTMANAGER_SQL_QUERYUSERACCESSFOLDERLEVELACLONLY = 12; // see above
		public const int PT_OBJECTMANAGER_SQL_DELETEGROUPACLENTRY = 13; // args: {0: PT_OBJECTMANAGER_SQL_DELETEGROUPACLENTRY}, groupid
		public const int PT_OBJECTMANAGER_SQL_DELETEALLACLENTRIES = 14; // simple objectid. args: {0: id PT_OBJECTMANAGER_SQL_QUERYUSERACCESSFOLDERLEVELACLONLY}
		public const int PT_OBJECTMANAGER_SQL_INSERTACLENTRY = 15; // args: {0: spDBSecurityname}, id, userid, accesslevel
		public const int PT_OBJECTMANAGER_SQL_INSERTOBJECT = 16; // args: {0: spDBTablename, 1: colnames, colques]
		public const int PT_OBJECTMANAGER_SQL_DELOBJ = 17; // args: {0: spDBTablename}, id, 
		public const int PT_OBJECTMANAGER_SQL_OBJECTPROPS = 18; // args: {0: proplist }, objectid, classid
		public const int PT_OBJECTMANAGER_SQL_INSERTPROPS = 19; // args: {0: proplist array}, objectid, classid, propindex, four props
		public const int PT_OBJECTMANAGER_SQL_DELPROPS = 20; // args: {0: dbtablename}, id
		public const int PT_OBJECTMANAGER_SQL_OBJECTBLOB = 21; // simple objectid
		public const int PT_OBJECTMANAGER_SQL_INSERTBLOB = 22; // args: {0: blob, dbtablename}, id, classid
		public const int PT_OBJECTMANAGER_SQL_DELBLOB = 23; // args: {0: dbtablename}, id, classid
		public const int PT_OBJECTMANAGER_SQL_ADMINFOLDEREXISTS = 24; // args: {0: dbtablename}, id, items
		public const int PT_OBJECTMANAGER_SQL_INSERTADMINFOLDER = 25; // args: {0: dbtablename}, folderid, classID, objectID
		public const int PT_OBJECTMANAGER_SQL_INSERTSEARCHABLESTATUSROW = 26; // args: {0: dbtablename}, folderid, classID, objectID
		public const int PT_OBJECTMANAGER_SQL_SELECTSUBQUERYORDERBY = 27; // args: { 0 = inner query, 1 = order by }
		public const int PT_OBJECTMANAGER_SQL_QUERYOBJECTNAME = 28; // args: {0: DBTableName}, ObjectID
		public const int PT_OBJECTMANAGER_SQL_SELECTADMINFOLDERID = 29; // args: {0: DBTableName}, ObjectID
		public const int PT_OBJECTMANAGER_SQL_SELECTCHECKDESCENDANTLEVEL1FOLDER = 30; // args: {0: DescendantsFolderID, 1: RootFolderID}
		public const int PT_OBJECTMANAGER_SQL_UPDATEDELSEARCHABLESTATUSROW = 31; //	args: {0: classID, 1: objectID}
		public const int PT_OBJECTMANAGER_SQL_COUNTSELECT = 32;
		public const int PT_OBJECTMANAGER_SQL_COUNTSELECTNONSECURE = 33;
		public const int PT_OBJECTMANAGER_SQL_SELECTOBJECTNOSECURITYNOMIGRATION = 34;
		public const int PT_OBJECTMANAGER_SQL_QUERYADMINFOLDERFOLDERLEVELACLONLY2 = 35; // has prop mask
		public const int PT_OBJECTMANAGER_MAXBULKALLOCATEIDS = 1000;

		public const int MAX_COLWIDTH = 255;
		public const int MAX_RENAME_RETRIES = 20;
		public const int PROP_COLUMNS = 2;

		private const int USER_CLASSID = 1;
		private const int USERGROUP_CLASSID = 2;
		private const int ADMINISTRATORS_GROUPID = 1;
		private const int EVERYONE_GROUPID = 51;

		private const int ACCESS_LEVEL_NONE = 0;
		private const int ACCESS_LEVEL_VIEW = 1;
		private const int ACCESS_LEVEL_EDIT = 7;
		private const int ACCESS_LEVEL_ADMIN = 15;

		private const int PROPID_OBJECTID = 1;
		private const int PROPID_FOLDERID = 8;
		private const int PROPID_NAME = 16;
		private const int PROPID_DESCRIPTION = 32;
		private const int PROPID_UUID = 1024;
		private const int PROPID_ACCESSLEVEL = 8192;
		private const int PROPID_LOCKED = 16384;

		private const int ORDER_ASCENDING = 1;

		private InternalSession m_InternalSession = null;

		private int m_CurrentBulkID = 0;
		private int m_LastBulkID = -1;
		private int m_NumBulkIDs = 1; // consume 1 at a time by default
		private bool m_LockingEnabled = true;
		private bool m_StoreACLEnabled = true;
		private int m_CreationRight = 0;

		public abstract OMSchema GetSchemaInfo();

		protected abstract PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session);

		/*
		*    Constructor
		*/

		public PTBaseObjectManager(InternalSession internalSession)
		{
			OpenCode.Assert(null != internalSession);
			m_InternalSession = internalSession;

			// Will throw if we're initialized with an unconnected session.
			if (null == m_InternalSession.GetSessionInfo())
			{
				// A session without session info is rejected here, so every later call can assume
				// it exists.
				ThrowException("Initializing PTBaseObjectManager with unconnected internal session", PTBase.PT_E_GENERIC);
			}
		} // constructor

		public virtual IPTSession GetSession()
		{
			try
			{
				return m_InternalSession.GetSession();	
			}
			catch(System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.GetSession");
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}

		public virtual int GetManagedClassID()
		{
			try
			{
				int temp_plManagedClassID = 0;
				temp_plManagedClassID = GetSchemaInfo().GetManagedClassID();
				return temp_plManagedClassID;
			}
			catch(System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.GetManagedClassID");
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		
		public virtual int GetObjectCounterClassID()
		{
			
			int ptemp_plclassid = GetManagedClassID();
			return ptemp_plclassid;
						
		}
		
		/**
		 * Return a matrix that corresponds to the schema
		 * of this object 
		 */
		public virtual Object[][] GetSchema()
		{
			try
			{
				OMPropInfo[] rgProperties = GetPropInfo();
				
				int nFields = rgProperties.Length;
				
				IXPList pids = new XPArrayList(nFields);
				IXPList columns = new XPArrayList(nFields);
				IXPList propTypes = new XPArrayList(nFields);
				IXPList maxSizes = new XPArrayList(nFields);
				
				for (int i = 0; i < nFields; i++)
				{
					OMPropInfo pInfo = rgProperties[i];
					//we will break down this field name into multiple cols in the DB
					
					if (pInfo.vtPropType == typeof(String) && pInfo.nMaxSize > MAX_COLWIDTH)
					{
						
						// A string longer than one column is split across numbered columns. For
						// example, nMaxSize 600 gives 600 / 255 = 2 with remainder 90, so there
						// are 3 columns: NAME1 with 255, NAME2 with 255 and NAME3 with 90.
						int numCols = pInfo.nMaxSize / MAX_COLWIDTH;
						int remainder = pInfo.nMaxSize % MAX_COLWIDTH;
						if (0 < remainder)
						{
							++numCols;
						}
						
						for (int j = 1; j <= numCols; j++)
						{
							String sDBCol = "" + pInfo.pszDBColumn + j;
							columns.Add(sDBCol);
							pids.Add(pInfo.nPropID);
							propTypes.Add(typeof(String));
							// Only the last column is sized to the remainder. When the size
							// divides evenly, every column gets MAX_COLWIDTH.
							maxSizes.Add((0 < remainder && j == numCols)?remainder:MAX_COLWIDTH);
						}
					}
					else
					{
						pids.Add(pInfo.nPropID);
						columns.Add(pInfo.pszDBColumn);
						propTypes.Add(pInfo.vtPropType);
						maxSizes.Add(pInfo.nMaxSize);
					}
				}
				
				//Copy the lists to an array of arrays
				Object[][] aSchema = new Object[4][];
				// Row 0 holds prop ids, row 1 column names, row 2 types and row 3 max sizes. All
				// four rows have one entry per physical column.
				for (int i = 0; i < 4; i++)
				{
					aSchema[i] = new Object[columns.GetSize()];
				}
				for (int i = 0; i < columns.GetSize(); i++)
				{
					aSchema[0][i] = pids.GetElement(i);
					aSchema[1][i] = columns.GetElement(i);
					aSchema[2][i] = propTypes.GetElement(i);
					aSchema[3][i] = maxSizes.GetElement(i);
				}
				
				return aSchema;
			}
			catch(System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.GetSchema");
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		
		/**
		 * Create new object. Part of BaseObjectManager.
		 */
		public virtual Object Create(int lAdminFolderID)
		{
			try
			{
				// Folder 1 never holds objects. Clone applies the same rule.
				if (1 == lAdminFolderID)
				{
					ThrowException("Cannot create object in the Root Folder", PT_E_NOACCESS);
				}
				
				// Get the folder's ACL.
				PTAccessList spOACL = null;
				// With table-stored security, the folder must exist and the user needs edit access
				// on it and the creation right before an ID is used.
				if (!DoNotStoreSecurityInTable(lAdminFolderID))
				{
					if (!AdminFolderExists(m_InternalSession, lAdminFolderID))
					{
						ThrowException("Admin Folder of id = "+lAdminFolderID+" does not exist.", PT_E_INVALID_ARGUMENT);
					}
					
					PTAdminCatalog spCatalog = new PTAdminCatalog(m_InternalSession);
					spCatalog.VerifyPermission(ACCESS_LEVEL_EDIT, lAdminFolderID);
					OnCreateCheckActivityRight();
					
					spOACL = spCatalog.GetACL(lAdminFolderID);
				}
				
				// Object IDs are handed out from a reserved block. m_CurrentBulkID starts at 0 and
				// m_LastBulkID at -1, so the first Create always reserves a block. For example,
				// with m_NumBulkIDs = 5 and a returned start of 100, the last ID is 104. IDs 100
				// through 104 are then used one per Create before the database is asked again.
				if (m_CurrentBulkID > m_LastBulkID)
				{
					m_CurrentBulkID = m_InternalSession.BulkGenerateObjectIDs(GetObjectCounterClassID(), m_NumBulkIDs);
					m_LastBulkID = m_CurrentBulkID + m_NumBulkIDs - 1;
				}
				int nObjID = m_CurrentBulkID++;
				
				// Create the security object in memory (initialized with the folder's ACL)
				PTServerContext pContext = new PTServerContext(m_InternalSession, this, nObjID, ACCESS_LEVEL_ADMIN, spOACL, PTObjectLock.GetNewlyCreatedLock());
				
				// Instantiate the new managed object in memory
				PTBaseObject spBase = InstantiateManagedInstance(null, pContext, m_InternalSession);
				
				// Must set folder id to create the object in the right place.
				spBase.SetAdminFolderID(lAdminFolderID);
				
				// Modify the ACL so that the user is given full access to the object.
				if (!DoNotStoreSecurityInTable(lAdminFolderID))
				{
					IPTAccessList pACL = pContext.GetACL();
					int lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
					String strUserName = m_InternalSession.GetSessionInfo().GetCurrentUserName();
					bool bFoundUserItem = false;
					
					PTAccessList userACLEntry = new PTAccessList();
					
					IPTAccessList spTempUserList = (IPTAccessList)userACLEntry;
					// Holds a single admin entry for the current user, used when the folder's
					// entry cannot simply be replaced.
					spTempUserList.Add(USER_CLASSID, lUserID, ACCESS_LEVEL_ADMIN, strUserName, -1, true);
					
					for (int i = 0; !(i >= pACL.GetCount()); i++)
					{
						IPTAccessListEntry pItem = pACL.GetItem(i);
						
						// Only the current user's own entry is adjusted. Writable entries are
						// replaced with admin; read-only ones are kept, and an admin entry is
						// merged alongside.
						if ((USER_CLASSID == pItem.GetClassID()) && (lUserID == pItem.GetObjectID()))
						{
							if (ACCESS_LEVEL_ADMIN == pItem.GetAccessLevel())
							{
								if (!pItem.GetReadOnly())
								{
									pACL.Remove(i);
									pACL.Merge(spTempUserList);
								}
							}
							else
							{
								if (!pItem.GetReadOnly())
								{
									pACL.Remove(i);
									pACL.Add(USER_CLASSID, lUserID, ACCESS_LEVEL_ADMIN, strUserName, -1, false);
								}
								else
								{
									pACL.Merge(spTempUserList);
								}
							}
							
							bFoundUserItem = true;
							// The loop stops after the first match, so removing entries inside it
							// does not skip items.
							break;
						}
					}
					
					// A user missing from the folder ACL is added with admin access.
					if (false == bFoundUserItem)
					{
						pACL.Add(USER_CLASSID, lUserID, ACCESS_LEVEL_ADMIN, strUserName, -1, false);
					}
				}
				
				// A migration UUID is assigned whenever the folder requires one. The base class
				// requires it for every folder.
				if (NeedsMigrationUUIDFromFolderID(lAdminFolderID))
				{
					String uuid = Global.PTGenerateObjectUUID();
					spBase.SetObjectUUID(uuid);
				}
				
				OnCreateObject(nObjID, spBase);
				return spBase;
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Create", "lAdminFolderID", lAdminFolderID);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		} // Create
		
		/**
		 * 
		 * 
		 */
		public virtual int Clone(int nObjectID, int vNewNameOrNewFolderID)
		{
			try
			{
				Object tempObjectVariable = vNewNameOrNewFolderID;
				return Clone(nObjectID, tempObjectVariable);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Clone", "nObjectID", nObjectID, "vNewNameOrNewFolderID", vNewNameOrNewFolderID);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		/**
		 * 
		 * 
		 */
		public virtual int Clone(int nObjectID, String vNewNameOrNewFolderID)
		{
			try
			{
				Object tempObjectVariable = vNewNameOrNewFolderID;
				return Clone(nObjectID, tempObjectVariable);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Clone", "nObjectID", nObjectID, "vNewNameOrNewFolderID", vNewNameOrNewFolderID);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		
		public virtual int Clone(int nObjectID, Object vNewNameOrNewFolderID)
		{
			try
			{
				bool bTargetIsNewFolderID = false;
				int lNewFolderID = -1;
				String bstrNewName = "";
				
				// A string target is a new name. An int target is a new folder, in which case the
				// name is kept.
				if (vNewNameOrNewFolderID is String)
				{
					bstrNewName = (String) vNewNameOrNewFolderID;
				}
				else if (vNewNameOrNewFolderID is int)
				{
					lNewFolderID = XPConvert.ToInteger(vNewNameOrNewFolderID);
					bTargetIsNewFolderID = true;
				}
				else
				{
					ThrowException("Invalid new name.", PT_E_INVALID_ARGUMENT);
				}
				
				OpenCode.Assert(null != m_InternalSession);
				int lCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
				
				OnCreateCheckActivityRight();
				
				//Get the actual new folder of the object
				int nAccessLevel = 0;
				IXPPropertyBag pBag = PortalObjectsFactory.CreatePropertyBag();
				nAccessLevel = RetrieveObject(nObjectID, pBag);
				
				PTAccessList pNewACL = null;
				IPTPersist ppersist;
				// With no table security, the copy stays in the source folder with no ACL. A
				// rename keeps the folder and copies the object ACL. A move also merges the target
				// folder's admin entries.
				if (DoNotStoreSecurityInTable(pBag.ReadAsInt("FOLDERID")))
				{
					lNewFolderID = pBag.ReadAsInt("FOLDERID");
					
					pNewACL = null;
				}
				else if (!bTargetIsNewFolderID)
				{
					lNewFolderID = pBag.ReadAsInt("FOLDERID");
					
					pNewACL = GetObjectACL(nObjectID);
				}
				else
				{
					int n = lNewFolderID;
					pBag.Write("FOLDERID", n);
					
					pNewACL = GetObjectACL(nObjectID);
					PTAdminCatalog adminCat = new PTAdminCatalog(m_InternalSession);
					pNewACL.Merge(adminCat.GetACL(lNewFolderID, false).GetAdminACLs());
				}
				
				// The folder-1 check runs after the target folder has been resolved, so it covers
				// moves too.
				if (1 == lNewFolderID)
				{
					ThrowException("Cannot copy object to the root folder.", PT_E_INVALID_ARGUMENT);
				}
				
				// Copying requires admin access on the source object.
				if (nAccessLevel < ACCESS_LEVEL_ADMIN)
				{
					ThrowException("Error: User does not have admin access on this object and therefore is not allowed to copy it.", PT_E_NOACCESS);
				}
				
				/*
				*    Create the ACL for the new object.
				*/
				if (!DoNotStoreSecurityInTable(pBag.ReadAsInt("FOLDERID")))
				{
					PTAdminCatalog.VerifyPermission(m_InternalSession, ACCESS_LEVEL_EDIT, lNewFolderID);
					
					// give the current user admin rights on the object unless he is an administrator
					if (false == com.dalrilia.server.impl.users.PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), ADMINISTRATORS_GROUPID))
					{
						IPTAccessListEntry pCurUserEntry = pNewACL.Find(USER_CLASSID, lCurrentUserID);
						if (null != pCurUserEntry)
						{
							if (false == pCurUserEntry.GetReadOnly())
								pCurUserEntry.SetAccessLevel(ACCESS_LEVEL_ADMIN);
						}
						else
						{
							pNewACL.Add(USER_CLASSID, lCurrentUserID, ACCESS_LEVEL_ADMIN, m_InternalSession.GetSessionInfo().GetCurrentUserName(), -1, false);
						}
					}
					
					// Make sure the ACL is written back to the database.
					ppersist = (IPTPersist)pNewACL;
					// The ACL is marked dirty so that Store writes it for the new object.
					ppersist.SetDirty(true);
					ppersist = null;
				}
				int nNewObjectID = m_InternalSession.GenerateObjectID(GetObjectCounterClassID());
				IPTServerContext pNewContext;
				PTServerContext newContext = new PTServerContext(m_InternalSession, this, nNewObjectID, ACCESS_LEVEL_ADMIN, (PTAccessList)pNewACL, PTObjectLock.GetNewlyCreatedLock());
				
				/*
				*    Create the new object
				*/
				
				PTBaseObject pNew = InstantiateManagedInstance(null, newContext, m_InternalSession);
				pNewContext = pNew;
				IPTObject pObject = null;
				
				try
				{
					XPDateTime currentTime = new XPDateTime();
					pBag.Write("CREATED", currentTime);
					pBag.Write("LASTMODIFIED", currentTime);
					
					// Created and modified dates shouldn't be removed
					
					pBag.Remove("OWNERID");
					// The source identifiers are removed so the loaded copy does not keep the
					// original's id, owner or editor.
					pBag.Remove("OBJECTID");
					pBag.Remove("LASTMODIFIEDBY");
					
					pNew.Load(pBag);
					
					// clone the localized names and description if they exist
					//
					// Even if the source folder index status is whatever,
					// and the source language is multi-value or single-value,
					//
					// we always want to clone all the values, as if the
					// source language were multi-value, and the source
					// indexstatus were whatever
					
					object[][] localizedNames = PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(m_InternalSession, GetManagedClassID(), nObjectID, 0);
					if (null != localizedNames)
					{
						IPTLocalizable localizable = (IPTLocalizable) pNewContext;
						localizable.SetLocalizedNames(localizedNames);
					}
					
					
					object[][] localizedDescriptions = PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(m_InternalSession, GetManagedClassID(), nObjectID, 1);
					if (null != localizedDescriptions)
					{
						IPTLocalizable localizable = (IPTLocalizable) pNewContext;
						localizable.SetLocalizedDescriptions(localizedDescriptions);
					}
					
					// Set the name of the new object. If the new name is an empty string,
					//    then don't call SetName. SetName() cannot have an empty string
					pObject = (IPTObject)pNewContext;
					// An empty name means a default name is used: "Copy of <name>" for a rename,
					// or the unchanged name for a move.
					if (0 == bstrNewName.Length)
					{
						// If this function called on a folder or an object, then the name is xxx of xxx
						//    but in the 'rename of existing object' case, the name parameter shouldn't
						//    be appended with the words 'Copy of '
						if (false == bTargetIsNewFolderID)
						{
							bstrNewName = "Copy of " + ((IPTLocalizable)pObject).GetName();
						}
						else
						{
							bstrNewName = ((IPTLocalizable)pObject).GetName();
						}
					}
					if (bstrNewName.Length > MAX_COLWIDTH)
					{
						// Long names are cut to 252 characters plus "...", for example 300
						// characters becomes 255.
						bstrNewName = XPStringUtility.Substring(bstrNewName, 0, MAX_COLWIDTH - 3) + "...";
					}
					((IPTLocalizable)pObject).SetName(bstrNewName);
					
					if (NeedsMigrationUUIDFromFolderID(pBag.ReadAsInt("FOLDERID")))
					{
						String uuid = Global.PTGenerateObjectUUID();
						IPTMigratable perMigratable = (IPTMigratable)pObject;
						perMigratable.SetObjectUUID(uuid);
					}
					OnClone(nObjectID, nNewObjectID, (PTBaseObject)pObject);
					((IPTStorable)pNewContext).Store();
				}
				finally
				{
					// Lock state 1 is released even when storing fails.
					if (1 == pNewContext.GetLockState())
					{
						pNewContext.UnlockObject();
					}
				}
				
				// Runs only after a successful store and unlock.
				OnCloneAfterStore(nObjectID, nNewObjectID, (PTBaseObject)pObject);
				
				// Return the new ID
				return nNewObjectID;
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Clone", "nObjectID", nObjectID, "vNewNameOrNewFolderID", vNewNameOrNewFolderID);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		/*
		*    Methods - virtual
		*/
		
		/**
		 * Step 1: Initialize members
		 * Step 2: Check permissions;
		 * Step 3:  Lock the object against reads & writes if we aren't deleting
		 * Step 4: Delete each property
		 * Step 5:  Delete the main object blob and security
		 * Step 6:  Unlock and Destroy the object
		 * Step 7: Unlock theobject that that we just affected (if there was one)
		 */
		public virtual void  Delete(int nObjectID)
		{
			try
			{
				/*
				* Can't delete builtin objects. Migrations use bulk copier
				* to insert builtinobjects in the DB directly: If we want
				* to support migration + builtinobject we need to avoid
				* areas that access builtinobjects via is manager.
				*/
				if (nObjectID < 100)
				{
					ThrowException("Cannot delete a built-in object.", PT_E_ADMIN_BUILTIN_OBJECT);
				}
				
				/*
				* We need to get object folder here.
				* We need to verify either that object is bening deleted
				* by its owner or has admin access to the object
				* and edit access to the folder
				*/
				
				int nAdminFolderID = GetAdminFolderID(nObjectID);
				if(UseSecurityOnObjectOwner(nAdminFolderID) == true)
				{
					IsObjectOwnerOrVerifyAccessOnOwner(ACCESS_LEVEL_ADMIN, nAdminFolderID);
				}
				else
				{
					VerifyObjectAccess(ACCESS_LEVEL_ADMIN, nObjectID);
					
					
					PTAdminCatalog catalog = new PTAdminCatalog(m_InternalSession);
					catalog.VerifyPermission(ACCESS_LEVEL_EDIT, nAdminFolderID);
					
				}
				
				// The lock is held through the transaction and the index removal, and released in
				// the finally block.
				PTObjectLock pLock = LockObject(nObjectID, false, false);
				try
				{
					// An audit entry is written only when bit 16 of server setting 16 is set.
					if ((XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(16)) & 16) != 0)
					{
						String sql = Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_QUERYOBJECTNAME), GetDBTableName());
						IOKDBCursor cursor = m_InternalSession.CreateCursor(sql);
						cursor.SetInt(0, nObjectID);
						IOKDBResultSet result = cursor.Open(- 1);
						
						if (!result.IsEmpty())
						{
							String objectName = result.GetRow(0).GetString("Name");
							m_InternalSession.AuditMsg(GetManagedClassID(), nObjectID, objectName, 16, objectName + " is being deleted.");
						}
					}
					
					IOKDBTransaction vTransContext = null;
					try
					{
						vTransContext = m_InternalSession.BeginTrans();
						OnDelete(nObjectID, vTransContext);
						DeleteObjectData(nObjectID, vTransContext);
						DeleteObjectSecurity(nObjectID, vTransContext);
						PTObjectProperties.DeleteObjectPropertyData(m_InternalSession, nObjectID, GetManagedClassID(), vTransContext);
						
						IOKDBCommand command = m_InternalSession.CreateCommand(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_UPDATEDELSEARCHABLESTATUSROW));
						command.SetInt(0, GetManagedClassID());
						command.SetInt(1, nObjectID);
						command.Execute(vTransContext);
						PTMigrationManager.DeleteObjectUUID(m_InternalSession, vTransContext, GetManagedClassID(), nObjectID);
					}
					catch (System.Exception e)
					{
						// Any failure inside the transaction rolls back all deletes, including the
						// OnDelete work.
						m_InternalSession.RollbackTrans(vTransContext);
						throw XPException.GetInstance(e);
					}
					
					m_InternalSession.CommitTrans(vTransContext);
					
					// Delete object index if configured
					if (0 != XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(73)))
					{
						bool indexDeleted = false;
						
						try
						{
							logger.Info("Attempting to delete objectID {0}, classid {1}, from search index", nObjectID, GetManagedClassID());
							// unindex the object
							int[] unindexObjectIds =
									{
										nObjectID
									};
							IPTIndexer tempRef_searchIndexer = m_InternalSession.GetSession().GetSearchFactory().createIndexer();
							tempRef_searchIndexer.RemoveAdminObjects(GetManagedClassID(), unindexObjectIds);
							tempRef_searchIndexer.CommitAll();
							indexDeleted = true;
						}
						catch (PTException pte)
						{
							logger.Error(pte, "*** PTException exception during object unindexing: " + pte.GetMessage() + " (" + pte.GetErrorCode() + ")");
							indexDeleted = false;
						}
						catch (System.Exception e)
						{
							logger.Error(e, "Unknown error during object unindexing");
							indexDeleted = false;
						}
						// The search-status row is removed only if the index removal succeeded, so
						// a failed removal can be retried.
						if (indexDeleted)
						{
							String sql = CorePkgSQL.GetQuery("DELETE_OBJECTS_FROM_PTSEARCHSTATUS");
							IOKDBCommand command = m_InternalSession.CreateCommand(sql);
							command.SetInt(0, GetManagedClassID());
							command.SetInt(1, nObjectID);
							command.Execute();
						}
					}
				}
				finally
				{
					UnlockObject(pLock);
				}
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Delete", "nObjectID", nObjectID);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		public virtual Object[] DeleteObjects(int[] objectIDs)
		{
			try
			{
				// Each object gets its own result code, and a failed delete does not stop the
				// rest.
				Object[] aDeleteErrorCodes = new Object[objectIDs.Length];
				
				for (int i = 0; i < objectIDs.Length; i++)
				{
					try
					{
						Delete(objectIDs[i]);
						aDeleteErrorCodes[i] = PTOK.S_OK;
					}
					catch (com.dalrilia.server.marshalers.PTException e)
					{
						logger.Info(e, "Could not delete an object");
						aDeleteErrorCodes[i] = e.GetErrorCode();
					}
					catch (System.Exception e)
					{
						logger.Info(e, "Could not delete an object for an unexpected reason.");
						aDeleteErrorCodes[i] = PTOK.E_FAIL;
					}
				}
				
				return aDeleteErrorCodes;
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.DeleteObjects", "objectIDs", objectIDs);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		public virtual Object[] DeleteObjects(int id)
		{
			try
			{
				Delete(id);
				
				Object[] deletedObjectIds =
						{
							(int) id
						};
				
				return deletedObjectIds;
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.DeleteObjects", "id", id);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		/**
		 * 
		 * 
		 */
		public virtual Object Open(int nObjectID, bool bLockInitially)
		{
			try
			{
				logger.Info("Opening and querying for object with Id: {0} and Class Id: {1}", nObjectID, GetManagedClassID() + "");
				
				// A user opening their own user object skips the permission check.
				if (1 != GetManagedClassID() || nObjectID != m_InternalSession.GetSessionInfo().GetCurrentUserID())
				{
					// Check permission
					int nAdminFolderID = GetAdminFolderID(nObjectID);
					if(UseSecurityOnObjectOwner(nAdminFolderID) == true)
					{
						IsObjectOwnerOrVerifyAccessOnOwner(ACCESS_LEVEL_VIEW, nAdminFolderID);
					}
					else
					{
						VerifyObjectAccess(ACCESS_LEVEL_VIEW, nObjectID);
					}
				}
				
				// Lock the Object
				PTObjectLock pLock = null;
				try
				{
					// A lock that cannot be acquired fails the open instead of continuing without
					// one.
					if (bLockInitially)
					{
						pLock = LockObject(nObjectID, false, false);
						if (pLock == null)
						{
							throw ThrowException("Cannot open because object is locked or permission was denied.", PT_E_LOCK_ERROR);
						}
					}
					
					// Read the object data
					IXPPropertyBag spBag = PortalObjectsFactory.CreatePropertyBag();
					int lAccessLevel = 0;
					
					// My-pages objects get edit access without being read from the database, so
					// the bag stays empty.
					if (this is PTMyPagesManager)
					{
						lAccessLevel = 7;
					}
					else
					{
						lAccessLevel = RetrieveObject(nObjectID, spBag);
						if (spBag.GetCount() == 0)
						{
							throw ThrowException("Object not found.", PT_E_NOTFOUND);
						}
					}
					// Create the server context and instantiate the object
					PTServerContext pContext = new PTServerContext(m_InternalSession, this, nObjectID, lAccessLevel, null, pLock);
					PTBaseObject spBase = InstantiateManagedInstance(spBag, pContext, m_InternalSession);
					
					spBase.Load(spBag);
					
					OnOpen(nObjectID, spBase);
					
					return spBase;
				}
				catch (System.Exception ptexc)
				{
					// All objects must be destroyed before we unlock, or we could get a race condition
					UnlockObject(pLock);
					throw ptexc;
				}
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Open", "nObjectID", nObjectID, "bLockInitially", bLockInitially);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		} // Open
		
		public virtual IPTQueryResult SimpleQuery(int lFolderID, int OrderBy)
		{
			try
			{
				// Every property bit except PROPID_LOCKED is requested. Locked is added back in
				// InternalQuery.
				return QueryInternal(~PROPID_LOCKED, lFolderID, OrderBy, 0, - 1, null);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.SimpleQuery", "lFolderID", lFolderID, "OrderBy", OrderBy);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		/**
		 * 
		 * 
		 */
		public virtual IPTQueryResult Query(int nPropIDMask, int lFolderID, int vOrderBy, int nSkipRows, int nMaxRows, Object[][] vQueryFilter)
		{
			try
			{
				int[] orderBy = new int[1];
				orderBy[0] = vOrderBy;
				
				return QueryInternal(nPropIDMask, lFolderID, orderBy, nSkipRows, nMaxRows, vQueryFilter);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Query", "nPropIDMask", nPropIDMask, "lFolderID", lFolderID, "vOrderBy", vOrderBy, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows, "vQueryFilter", vQueryFilter);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		} // Query single order by
		/**
		 * 
		 * 
		 */
		public virtual IPTQueryResult Query(int nPropIDMask, int lFolderID, int[] vOrderBy, int nSkipRows, int nMaxRows, Object[][] vQueryFilter)
		{
			try
			{
				return QueryInternal(nPropIDMask, lFolderID, vOrderBy, nSkipRows, nMaxRows, vQueryFilter);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Query", "nPropIDMask", nPropIDMask, "lFolderID", lFolderID, "vOrderBy", vOrderBy, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows, "vQueryFilter", vQueryFilter);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		} // Query multiple order by without asc desc
		/**
		 * 
		 * 
		 */
		public virtual IPTQueryResult Query(int nPropIDMask, int lFolderID, int[][] vOrderBy, int nSkipRows, int nMaxRows, Object[][] vQueryFilter)
		{
			try
			{
				return QueryInternal(nPropIDMask, lFolderID, vOrderBy, nSkipRows, nMaxRows, vQueryFilter);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Query", "nPropIDMask", nPropIDMask, "lFolderID", lFolderID, "vOrderBy", vOrderBy, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows, "vQueryFilter", vQueryFilter);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		} // Query multiple order by with asc desc
		/**
		 * 
		 * 
		 */
		public virtual IPTQueryResult Query(int nPropIDMask, int lFolderID, Object vOrderBy, int nSkipRows, int nMaxRows, Object[][] vQueryFilter)
		{
			try
			{
				return QueryInternal(nPropIDMask, lFolderID, vOrderBy, nSkipRows, nMaxRows, vQueryFilter);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.Query", "nPropIDMask", nPropIDMask, "lFolderID", lFolderID, "vOrderBy", vOrderBy, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows, "vQueryFilter", vQueryFilter);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}


		/**
		 * 
		 * 
		 */
		private IPTQueryResult QueryInternal(int nPropIDMask, int lFolderID, Object vOrderBy, int nSkipRows, int nMaxRows, Object[][] vQueryFilter)
		{
			try
			{
				// A mask of 0 is rejected; -1 requests everything.
				if (nPropIDMask == 0)
				{
					throw ThrowException("Invalid properties list requested. (-1 gets everything)", PT_E_INVALIDARG);
				}
				
				IXPList idsToOrder = new XPArrayList();
				IXPList ascToOrder = new XPArrayList();
				ConstructOrderByArrays(vOrderBy, idsToOrder, ascToOrder);
				
				PTQueryFilter pQueryFilter = null;
				if (null != vQueryFilter)
				{
					pQueryFilter = new PTQueryFilter(vQueryFilter);
				}
				
				return InternalQuery(nPropIDMask, lFolderID, idsToOrder, ascToOrder, nSkipRows, nMaxRows, pQueryFilter);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.QueryInternal", "nPropIDMask", nPropIDMask, "lFolderID", lFolderID, "vOrderBy", vOrderBy, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows, "vQueryFilter", vQueryFilter);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		/**
		 * 
		 * 
		 */
		public virtual int QueryCount(int lFolderID, Object[][] vQueryFilter)
		{
			try
			{
				int nCount = 0;
				IXPList arQueryParams = new XPArrayList();
				XPStringBuilder strSQL = new XPStringBuilder(600);
				// Folder id -1 means no folder filter.
				bool bFilterOnFolder = ((int) - 1 == lFolderID)?false:true;
				PTQueryFilter pQueryFilter = null;
				
				if (null != vQueryFilter)
				{
					pQueryFilter = new PTQueryFilter(vQueryFilter);
				}
				
				IXPList trueArQueryParams = new XPArrayList();
				XPStringBuilder trueStrQueryFilter = new XPStringBuilder(100);
				bool bUsePermView = ParseQueryFilter(pQueryFilter, "a.", "b.", trueArQueryParams, trueStrQueryFilter);
				// When Everyone must have read access and no access filter is present, the
				// non-secure count query is used without per-user binds.
				bool bOnlyEveryoneGroup = EveryoneMustHaveReadAccess() && !bUsePermView;
				
				if (!bOnlyEveryoneGroup)
				{
					arQueryParams.Add(m_InternalSession.GetSessionInfo().GetCurrentUserID());
					if (!UseFolderLevelACLOnly())
					{
						arQueryParams.Add(GetPermissionedClassID());
					}
				}
				
				if (bFilterOnFolder)
				{
					arQueryParams.Add(lFolderID);
					if (bOnlyEveryoneGroup)
					{
						strSQL.Append(Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYADMINFOLDERNONSECURE), GetSQL(PT_OBJECTMANAGER_SQL_COUNTSELECTNONSECURE), GetDBTableName(), GetManagedClassID()));
					}
					else
					{
						if (!UseFolderLevelACLOnly())
						{
							strSQL.Append(Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYADMINFOLDER), GetSQL(PT_OBJECTMANAGER_SQL_COUNTSELECT), GetDBTableName(), GetPermissionedDBSecurityName()));
						}
						else
						{
							String[] saArgs = new String[]{GetSQL(PT_OBJECTMANAGER_SQL_COUNTSELECT), GetDBViewName(), GetPermissionedDBSecurityName(), XPConvert.ToString(GetManagedClassID())};
							
							strSQL.Append(Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_QUERYADMINFOLDERFOLDERLEVELACLONLY), (Object[]) saArgs));
						}
					}
				}
				else
				{
					if (bOnlyEveryoneGroup)
					{
						strSQL.Append(Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYALLNONSECURE), GetSQL(PT_OBJECTMANAGER_SQL_COUNTSELECTNONSECURE), GetDBTableName(), GetManagedClassID()));
					}
					else
					{
						if (!UseFolderLevelACLOnly())
						{
							strSQL.Append(Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_QUERYALL), GetSQL(PT_OBJECTMANAGER_SQL_COUNTSELECT), GetDBTableName(), GetPermissionedDBSecurityName()));
						}
						else
						{
							String[] saArgs = new String[]{GetSQL(PT_OBJECTMANAGER_SQL_COUNTSELECT), GetDBViewName(), GetPermissionedDBSecurityName(), XPConvert.ToString(GetManagedClassID())};
							
							strSQL.Append(Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_QUERYALLFOLDERLEVELACLONLY), (Object[]) saArgs));
						}
					}
				}
				OMQueryRestriction pQueryRestriction = GetQueryRestriction();
				while (null != pQueryRestriction)
				{
					strSQL.Append(Global.ReplaceTokens(" AND a.{0}{1}?", pQueryRestriction.pszDBColumn, Global.GetOperatorString(pQueryRestriction.nOperator)));
					arQueryParams.Add(pQueryRestriction.vPropValue);
					pQueryRestriction = pQueryRestriction.pNext;
				}
				if (0 != trueStrQueryFilter.GetLength())
				{
					strSQL.Append(" AND ");
					strSQL.Append(trueStrQueryFilter.ToString());
					for (int i = 0; i < trueArQueryParams.GetSize(); i++)
					{
						arQueryParams.Add(trueArQueryParams.GetElement(i));
					}
				}
				trueArQueryParams.Clear();
				IOKDBCursor pQuery = m_InternalSession.CreateCursor(strSQL.ToString());
				for (int i = 0; i < arQueryParams.GetSize(); i++)
				{
					Global.AddParameterToCursor(pQuery, arQueryParams.GetElement(i), i);
				}
				IOKDBResultSet pResultSet = (IOKDBResultSet) pQuery.Open(- 1);
				
				OpenCode.Assert(null != (Object) pResultSet);
				
				IOKDBRow pRow = pResultSet.GetRow(0);
				// The count SQL returns its value in the TALLY column.
				nCount = pRow.GetInt("TALLY");
				
				return nCount;
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.QueryCount", "lFolderID", lFolderID, "vQueryFilter", vQueryFilter);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}

		public virtual IPTQueryResult QuerySingleObject(int nObjectID)
		{
			try
			{
				// Negative IDs are rejected before the query.
				if (nObjectID < 0)
				{
					throw ThrowException("Object ID is invalid", PT_E_INVALID_ARGUMENT);
				}
				
				PTQueryFilter pQueryFilter = new PTQueryFilter(1);
				pQueryFilter.SetOperand(0, PROPID_OBJECTID);
				pQueryFilter.SetOperator(0, 1);
				pQueryFilter.SetValue(0, nObjectID);
				int nPropIDMask = - 1;
				int lFolderID = - 1;
				Object vOrderBy = PROPID_OBJECTID;
				int nSkipRows = 0;
				int nMaxRows = - 1;
				
				/*
				* build order bys
				*/
				IXPList idsToOrder = new XPArrayList();
				IXPList ascToOrder = new XPArrayList();
				ConstructOrderByArrays(vOrderBy, idsToOrder, ascToOrder);
				
				return InternalQuery(nPropIDMask, lFolderID, idsToOrder, ascToOrder, nSkipRows, nMaxRows, pQueryFilter);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.QuerySingleObject", "nObjectID", nObjectID);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}

		public virtual Object GetReadDataStream(int objId, Object pbstrNote)
		{
			try
			{
				// message stores should override this
				throw ThrowException("Not implemented", PTOK.E_NOTIMPL);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.GetReadDataStream", "objId", objId, "pbstrNote", pbstrNote);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		/**
		 * 
		 * 
		 */
		public virtual Object GetWriteDataStream(int objId, String bstrNote)
		{
			try
			{
				// message stores should override this
				throw ThrowException("Not implemented", PTOK.E_NOTIMPL);
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.GetWriteDataStream", "objId", objId, "bstrNote", bstrNote);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		public virtual void ClearData(int objId)
		{
			try
			{
				// This sentinel ID clears every cache instead of deleting data.
				if (objId == -19760313)
				{
					com.dalrilia.openkernel.cache.IOKCachingService cachingService = InternalSession.GetCachingService();
					cachingService.ClearAllCaches();
					return;
				}
				
				String strValue = (String) m_InternalSession.GetServerConfigParameter(49);
				XPFile fileStore = new XPFile(strValue);
				// When a file store is configured and exists, clearing is not supported.
				if (strValue.Length > 0 && fileStore.Exists())
				{
					throw ThrowException("File clear data Not implemented", PTOK.E_NOTIMPL);
				}
				else
				{
					String sSQL = GetSQL(PT_OBJECTMANAGER_SQL_DELBLOB);
					IOKDBCommand cmd = m_InternalSession.CreateCommand(sSQL);
					cmd.SetInt(0, objId);
					cmd.SetInt(1, GetManagedClassID());
					try
					{
						cmd.Execute();
					}
					catch (System.Exception e)
					{
						// A failed delete is treated as no row present and is only logged.
						logger.Debug(e, "No row found in database");
					}
				}
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.ClearData", "objId", objId);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		/**
		 * 
		 * 
		 */
		public virtual bool IsObjectAccessible(int lObjectID, int lUserID, int lMinAccessLevel)
		{
			try
			{
				// Access is granted when the user's level is at least the minimum.
				return (lMinAccessLevel > GetObjectAccessLevel(lObjectID, lUserID))?false:true;
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.IsObjectAccessible", "lObjectID", lObjectID, "lUserID", lUserID, "lMinAccessLevel", lMinAccessLevel);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		
		/**
		 * 
		 * 
		 */
		public virtual int GetCreationRight()
		{
			try
			{
				return m_CreationRight;
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.GetCreationRight");
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}
		/**
		 * 
		 * 
		 */
		public virtual void  SetCreationRight(int right)
		{
			try
			{
				m_CreationRight = right;
			}
			catch (System.Exception e)
			{
				string strResult = Global.DescribeFuncForError(e, "PTBaseObjectManager.SetCreationRight", "right", right);
				logger.Warn(e, strResult);
				throw XPException.GetInstance(strResult, e);
			}
		}

	/**
	 * The function that actually does all the queries,
	 * all other Query()'s funnel into this one.
	 * @param nPropIDMask The properties to include in the result set. Prop ID's are OR'd together.
	 * @param lFolderID Folder ID to be searched.
	 * @param plaPropIDsToOrderBy Prop ID to use for sorted results. This is one of the props used for the database column to sort on.
	 * @param plaASCorDESC One of either ORDER_ASC or ORDER_DESC.
	 * @param nSkipRows The number of rows to skip. Must be greater than or equal to 0.
	 * @param nMaxRows The max number of rows to return. Must be greater than 0, or equal to -1 which means retrieve all of the rows.
	 * @param vQueryFilter The query filter to apply, or null.
	 */
	protected virtual IPTQueryResult InternalQuery(int nPropIDMask, int lFolderID, IXPList plaPropIDsToOrderBy, IXPList plaASCorDESC, int nSkipRows, int nMaxRows, PTQueryFilter vQueryFilter)
	{

		if (nSkipRows < 0)
		{
			throw ThrowException("Skip rows", PT_E_INVALIDARG);
		}
		// nMaxRows must be -1 (all rows) or positive. Zero and other negative values are rejected.
		if (nMaxRows < - 1 || nMaxRows == 0)
		{
			throw ThrowException("Max rows", PT_E_INVALIDARG);
		}
		
		// Parse the sort by into a string and build the ID mask
		XPStringBuilder strOrderBy = new XPStringBuilder(100);
		nPropIDMask = ParseOrderBy(plaPropIDsToOrderBy, plaASCorDESC, "a.", nPropIDMask, strOrderBy);
		
		// Build the reverse mask
		IXPList columnsStrings = new XPArrayList();
		IXPList propIDsIntegers = new XPArrayList();
		nPropIDMask = ParsePropIDMask(nPropIDMask, columnsStrings, propIDsIntegers);
	
		// We always need locked property
		columnsStrings.Add("Locked");
		propIDsIntegers.Add(PROPID_LOCKED);
		// ParsePropIDMask always adds PROPID_OBJECTID. The second assert also requires it to be
		// the first property in the schema, because column 0 becomes DISTINCT (a.ObjectID).
		OpenCode.Assert((columnsStrings.GetSize() > 0));
		OpenCode.Assert(1 == XPConvert.ToInteger(propIDsIntegers.GetElement(0)));
		
		// Build DISTINCT columns
		XPStringBuilder strColumns = new XPStringBuilder(500);
		strColumns.Append("DISTINCT (a.ObjectID)");
		int nNumCols = columnsStrings.GetSize();
		// Starts at 1 because column 0 was already emitted as the DISTINCT object id.
		for (int i = 1; i < nNumCols; i++)
		{
			// PT 65811
			if (PROPID_UUID == XPConvert.ToInteger(propIDsIntegers.GetElement(i)))
			{
				// Migration UUID values come from the table aliased m, not from the object view a.
				strColumns.Append(",m.");
			}
			else
			{
				strColumns.Append(",a.");
			}
			strColumns.Append(columnsStrings.GetElement(i));
		}
		
		IXPList arQueryParams = new XPArrayList();
		XPStringBuilder strQueryFilter = new XPStringBuilder(100);
		/*
			*    Parse the query filter. The caller may not pass a query (e.g. with tree control)
			*/
		bool bUsePermView = ParseQueryFilter(vQueryFilter, "a.", "b.", arQueryParams, strQueryFilter);
		bool bOnlyEveryoneGroup = EveryoneMustHaveReadAccess() && !bUsePermView;
		
		// The bind values are added in the same order as the placeholders in the chosen SQL: user
		// id, then class id unless folder-level ACL only, then folder id, then query restrictions,
		// then filter values. Changing this order shifts every later parameter.
		IXPList klKeyList = new XPArrayList();
		/*
			*    This must match the number of params we're feeding to the select statement below.
			*    Security bind.
			*/
		
		if (!bOnlyEveryoneGroup)
		{
			// When Everyone must have read access and no access-level filter is present, the
			// non-secure query has no user or class placeholders, so none are bound.
			klKeyList.Add(m_InternalSession.GetSessionInfo().GetCurrentUserID());
			if ((!UseFolderLevelACLOnly()))
			{
				klKeyList.Add(GetPermissionedClassID());
			}
		}
		
		
		XPStringBuilder query = new XPStringBuilder(600);
		
		bool bFilterOnFolder = ((int) - 1 == lFolderID)?false:true;
		if (bFilterOnFolder)
		{
			klKeyList.Add(lFolderID);
			if (bOnlyEveryoneGroup)
			{
				query.Append(Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYADMINFOLDERNONSECURE), strColumns.ToString(), GetDBViewName(), GetManagedClassID()));
			}
			else
			{
				if (!UseFolderLevelACLOnly())
				{
					query.Append(Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYADMINFOLDER), strColumns.ToString(), GetDBViewName(), GetPermissionedDBSecurityName()));
				}
				else
				{
					String[] saArgs = new String[]{strColumns.ToString(), GetDBViewName(), GetPermissionedDBSecurityName(), XPConvert.ToString(GetManagedClassID())};
					
					query.Append(Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_QUERYADMINFOLDERFOLDERLEVELACLONLY), (Object[]) saArgs));
				}
			}
		}
		else
		{
			if (bOnlyEveryoneGroup)
			{
				query.Append(Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_QUERYALLNONSECURE), strColumns.ToString(), GetDBViewName(), GetManagedClassID()));
			}
			else
			{
				if (!UseFolderLevelACLOnly())
				{
					query.Append(Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_QUERYALL), strColumns.ToString(), GetDBViewName(), GetPermissionedDBSecurityName()));
				}
				else
				{
					String[] saArgs = new String[]{strColumns.ToString(), GetDBViewName(), GetPermissionedDBSecurityName(), XPConvert.ToString(GetManagedClassID())};
					
					query.Append(Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_QUERYALLFOLDERLEVELACLONLY), (Object[]) saArgs));
				}
			}
		}
		
		// Parse query restrictions
		OMQueryRestriction pQueryRestriction = GetQueryRestriction();
		
		while (null != pQueryRestriction)
		{
			query.Append(Global.ReplaceTokens(" AND a.{0}{1}?", pQueryRestriction.pszDBColumn, Global.GetOperatorString(pQueryRestriction.nOperator)));
			klKeyList.Add(pQueryRestriction.vPropValue);
			pQueryRestriction = pQueryRestriction.pNext;
		}
		
		if(0 != strQueryFilter.GetLength())
		{
			query.Append(" AND ");
			query.Append(strQueryFilter.ToString());
			
			for (int i = 0; i < arQueryParams.GetSize(); i++)
			{
				klKeyList.Add(arQueryParams.GetElement(i));
			}
		}
		
		arQueryParams.Clear();
		
		// Build up the string to be a subquery (ex. SELECT DISTINCT (..) FROM .. WHERE .. ORDER BY ..)
		String subQueryText = query.ToString();
		if (0 != strOrderBy.GetLength())
		{
			// When an order is requested, the whole select is wrapped with the ORDER BY clause
			// from ParseOrderBy.
			subQueryText = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_SELECTSUBQUERYORDERBY), subQueryText, strOrderBy.ToString());
		}
				
		IOKDBCursor tempQuery = m_InternalSession.CreateCursor(subQueryText);
		
		int nNumKeys = klKeyList.GetSize();
		for (int i = 0; i < nNumKeys; i++)
		{
			Global.AddParameterToCursor(tempQuery, klKeyList.GetElement(i), i);
		}
		
		// Paging is applied by the cursor. nMaxRows of -1 returns every row after the nSkipRows
		// skipped ones.
		IOKDBResultSet subQueryResultSet = tempQuery.Open(nMaxRows, nSkipRows);
		
		object[][] ptrs = Global.InvertToPortalResultSet(subQueryResultSet);
		bool ptrsDirty = false;
		
		// don't invoke post processing if we got no rows back
		if (!subQueryResultSet.IsEmpty())
		{
			// PostProcessQueryResultRows returns true iff one or more rows changed
			bool rowsChanged = PostProcessQueryResultRows(propIDsIntegers, new XPArrayList(), ptrs);
			ptrsDirty = ! rowsChanged;
		}
		else
		{
			ptrsDirty = true;
		}
		
		IPTQueryResult pResult = new PTQueryResult(Global.ConvertToIntArray(propIDsIntegers), Global.ConvertToIntArray(plaPropIDsToOrderBy), Global.ConvertToIntArray(plaASCorDESC), ptrs, ptrsDirty);
		
		return pResult;
	}
	
	/**
	 * Look at all fields in the prop matrix.  If we've requested any fields whcnoh are localized fields, we need to
	 * make sure they are properly localized before sending them back to the client.  This involves querying the
	 * index status bit to determine if the values are multi-value and then querying each of the possible translations.
	 * In PT6.5, we always returned all localized fields to the client, letting them choose which one based on session cookie
		 * language.
		 * 
		 * @param arPropIDs List of prop IDs for each column
		 * @param columnIDs List to be filled in with the prop IDs for each column in the result set.
		 * @param ptrs matrix of values
		 * @return True if any rows had changes to be localized.
		 */
	protected virtual bool PostProcessQueryResultRows(IXPList arPropIDs, IXPList columnIDs, Object[][] ptrs)
	{
		columnIDs.Clear();
		
		/*
		* Sanity check the bulk-query optmizations
		*/
		int nNumberOfProperties = arPropIDs.GetSize();
		int nFolderIDColumn = - 1;
		int nObjectIDColumn = - 1;
		int columnWithMaskForColLocalization = - 1;
		int columnWithCountForRowLocalization = - 1;
		// The matrix is column-major: ptrs[column][row]. This reads the row count from the first
		// column.
		int nNumOfResultRows = ptrs[0].Length;
		
		for (int i = 0;i < nNumberOfProperties;i++)
		{
			int propIDInt = XPConvert.ToInteger(arPropIDs.GetElement(i));
			
			// Look up this propID
			OMPropInfo pInfo = FindPropInfo(propIDInt);
			
			/*
			* Add the mapping between prop ID int i  to object manager property ID
			*/
			columnIDs.Add(propIDInt);
			
			if (null != pInfo)
			{
				if (PROPID_FOLDERID == pInfo.nPropID)
				{
					nFolderIDColumn = i; }
				else if (PROPID_OBJECTID == pInfo.nPropID)
				{
					nObjectIDColumn = i; }
				else if (PROPID_NAME == pInfo.nPropID)
				{
					columnWithMaskForColLocalization = i; }
				else if (PROPID_DESCRIPTION == pInfo.nPropID)
				{
					columnWithCountForRowLocalization = i;
				}
				
				/*
				* If the field is of type STRING_ARRAY, convert each string to a string array. Dirty
				* the flag so the ptrs are returned to the client with the correct size.
				*/
				if (typeof(System.String[]) == pInfo.vtPropType)
				{
					for (int nRow = 0; nRow < nNumOfResultRows; nRow++)
					{
						Object objStringArrayAsString = ptrs[i][nRow];
						if (null != objStringArrayAsString)
						{
							OpenCode.Assert(objStringArrayAsString is String);
							String str = (String) objStringArrayAsString;
							
							// this expands the string in ptrs to an array of strings
							Object objStringArray = Global.ConvertStringToStringArray(str);
							ptrs[i][nRow] = objStringArray;
						}
					}
				}
			}
		} // for
		
		bool localizedRowsExist = false;
		
		/*
		* If SupportsLocalization, then it's possible for this manager to have localized values
		*/
		if (SupportsLocalization() && (- 1 != columnWithMaskForColLocalization || - 1 != columnWithCountForRowLocalization))
		{
			// These asserts hold because ParsePropIDMask adds FOLDERID whenever NAME or
			// DESCRIPTION is requested, and always adds OBJECTID.
			OpenCode.Assert(- 1 != nFolderIDColumn);
			OpenCode.Assert(- 1 != nObjectIDColumn);
			String language = m_InternalSession.GetIntlLanguage();
			
			logger.Debug("In PTObjectManager::PostProcessQueryResultRows, user lang is '{0}'", language);
			
			/*
			* Do various localization padding depending on the localizable fields in the result set
			* and the lost of properties being queried for.
			*/
			int[] localizableCols;
			int[] localizableMasks;
			if (- 1 != columnWithMaskForColLocalization && - 1 != columnWithCountForRowLocalization)
			{
				localizableCols = new int[]{columnWithMaskForColLocalization,columnWithCountForRowLocalization};
				// Mask 0 selects localized names and mask 1 localized descriptions. The same
				// values are passed to LookupAllStrings in Clone.
				localizableMasks = new int[]{0,1};
			}
			else if (-1 != columnWithMaskForColLocalization)
			{
				localizableCols = new int[]{columnWithMaskForColLocalization};
				localizableMasks = new int[]{0};
			}
			else
			{
				localizableCols = new int[]{columnWithCountForRowLocalization};
				localizableMasks = new int[]{1};
			}
			
			localizedRowsExist = PTLocalizedStrings.LocalizeColumnInArray(ptrs, GetManagedClassID(), nObjectIDColumn, nFolderIDColumn, localizableCols, localizableMasks, language, m_InternalSession);
		}
		
		return localizedRowsExist;
	}
	
	/*
	*    Static
	*/
	
	/**
	 * Helper to find out whether a certain admin folder exists.
	 */
	public static bool AdminFolderExists(InternalSession spInternalSession, int lFolderID)
	{
		IOKDBCursor pFolderQuery = spInternalSession.CreateCursor(CorePkgSQL.GetQuery("SELECT_SQL_ADMIN_FOLDER_EXISTS"));
		pFolderQuery.SetInt(0, lFolderID);
		
		IOKDBResultSet pResultSet = (IOKDBResultSet) pFolderQuery.Open(- 1);
		OpenCode.Assert(null != (Object) pResultSet);
		int nCount = pResultSet.GetNumRows();
		// A folder id matches at most one row.
		OpenCode.Assert(0 == nCount || 1 == nCount);
		
		return (0 == nCount)?false:true;
	}
	
	/**
	 * Check if the current user has the minimum level of access to the specified object
	 * @param session
	 * @param nObjectID
	 * @return
	 */
	public virtual int CheckUserAccessToSingleObject(InternalSession session, int nObjectID)
	{
		// Members of the Administrators group always get admin access.
		if (com.dalrilia.server.impl.users.PTUser.IsUserInGroupHierarchical(session, session.GetSessionInfo().GetCurrentUserID(), ADMINISTRATORS_GROUPID))
		{
			return ACCESS_LEVEL_ADMIN;
		}
		
		// Don't worry about different behavior in webtop for SQL server jdbc
		IOKDBCursor pQuery;
		if (false == UseFolderLevelACLOnly())
		{
			String strSQL = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYUSERACCESS), (Object) GetDBSecurityName());
			pQuery = session.CreateCursor(strSQL);
			pQuery.SetInt(0, session.GetSessionInfo().GetCurrentUserID());
			pQuery.SetInt(1, GetManagedClassID());
			pQuery.SetInt(2, nObjectID);
		}
		else
		{
			String strSQL = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYUSERACCESSFOLDERLEVELACLONLY), GetDBTableName(), GetDBSecurityName());
			pQuery = session.CreateCursor(strSQL);
			pQuery.SetInt(0, nObjectID);
			pQuery.SetInt(1, session.GetSessionInfo().GetCurrentUserID());
		}
		
		IOKDBResultSet pResult = (IOKDBResultSet) pQuery.Open(- 1);
		
		IOKDBRow pRow = (IOKDBRow) pResult.GetRow(0);
		// With no matching row, the user gets view access if Everyone must have read access,
		// otherwise none.
		if(pRow == null && EveryoneMustHaveReadAccess())
		{
			return ACCESS_LEVEL_VIEW;
		}
		else if(null == (Object) pRow)
		{
			return ACCESS_LEVEL_NONE;
		}
		
		int nAccessLevel = pRow.GetInt(0);
		
		return nAccessLevel;
	}
	
	/**
	 * If the current user doesn't have sufficient access on the object with id = lObjectID, then we throw
	 * an error.  This function is used for checking object-level permission
	 * @param minAccessLevel
	 * @param lObjectID
	 */
	protected virtual void  VerifyObjectAccess(int minAccessLevel, int lObjectID)
	{
		int lActualAccessLevel = CheckUserAccessToSingleObject(GetInternalSession(), lObjectID);
		if (minAccessLevel > lActualAccessLevel)
		{
			throw ThrowException("Current User does not have sufficient permission to object with id = "+lObjectID, PT_E_NOACCESS);
		}
	}
	
	/**
	 * Overriden to provide additional passback query parameters.
	 * 
	 * @return nothing if there are no query restrictions. If there are query restrictions, then a string and an int to bind on.
	 */
	protected virtual OMQueryRestriction GetQueryRestriction()
	{
		return null;
	}
	
	protected virtual bool DoNotStoreSecurityInTable(int nAdminFolderID)
	{
		return false;
	}
	
	protected virtual bool NeedsMigrationUUIDFromFolderID(int nAdminFolderID)
	{
		return true;
	}
	
	protected virtual bool UseSecurityOnObjectOwner(int nAdminFolderID) 
	{
		return false;
	}
	
	protected virtual void IsObjectOwnerOrVerifyAccessOnOwner(int minAccessLevel, int nAdminFolderID)
	{
		throw ThrowException("Current User does not have sufficient permission to the user that owns this object.", PT_E_NOACCESS);
	}
	
	protected virtual int GetACLFromFolderID(int nAdminFolderID)
	{
		return 0;
	}
	
	/**
	 * Override for objects that can have a NEGATIVE folderid.
	 */
	protected virtual bool NegativeFolderIDIsOkay()
	{
		return false;
	}
	
	/*
	*    The following On* methods are intended to be overridden in subclasses.
	*/
	
	/**
	 * Called when a newly instantiated object is created. Sometimes you want to change constructed ACLs based on the
	 * object being created.
	 */
	protected virtual void  OnCreateObject(int nObjID, PTBaseObject spSC)
	{
	}
	
	/**
	 * Called when object is instantiated.
	 */
	protected virtual void  OnOpen(int nObjID, PTBaseObject spSC)
	{
	}
	
	/**
	 * Called inside the DB transaction durring the object delete.
	 */
	protected virtual void  OnDelete(int nObjectID, IOKDBTransaction vTransContext)
	{
	}
	
	/**
	 * Called durring object clone, before the new object is stored.
	 */
	protected virtual void  OnClone(int nObjectID, int nNewObjID, PTBaseObject spObj)
	{
	}
	
	/**
	 * 
	 */
	protected virtual void  OnCloneAfterStore(int nObjectID, int nNewObjID, PTBaseObject spObj)
	{
	}
	
	/**
	 * 
	 */
	public virtual void  OnCreateCheckActivityRight()
	{
		if (0 != m_CreationRight)
		{
			// Find out if the user has the rights.
			if (false == m_InternalSession.GetSessionInfo().CheckForActivityRight(m_CreationRight))
			{
				ThrowException("Error in OnCreateCheckActivityRight. Current user does not have the right to create an object of type " + GetSchemaInfo().m_ManagedClassID, PT_E_NOACCESS);
			}
		}
	}
	
	/**
	 * Must strip classid props here.
	 */
	protected virtual void  OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
	{
		spBag.Remove("CLASSID");
	}
	
	/**
	 * 
	 */
	protected virtual void  OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
	{
	}
	
	/**
	 * 
	 */
	protected virtual void  OnAfterStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
	{
	}
	
	/**
	 * 
	 */
	protected virtual int RetrieveObject(int nObjectID, IXPPropertyBag spBag)
	{
		// Look for properties in the PTObjectProperties table
		XPStringBuilder props = new XPStringBuilder(100);
		props.Append("PROPERTIES1");
		// Builds the column list "PROPERTIES1,PROPERTIES2" for PROP_COLUMNS = 2. It must match the
		// columns StoreObject writes.
		for(int i = 1; i < PROP_COLUMNS; i++)
		{
			props.Append(",PROPERTIES").Append((i + 1));
		}

		// fill in the sql string with the data
		String str = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_OBJECTPROPS),
							  props.ToString());
        
		// Create a cursor
		IOKDBCursor cursor = m_InternalSession.CreateCursor(str);
		cursor.SetInt(0, nObjectID);
		cursor.SetInt(1, GetManagedClassID());

		// Open the query as one row of strResult        
		IOKDBResultSet result = (IOKDBResultSet) cursor.Open(- 1);
		
		if (!result.IsEmpty())
		{

			// Put our entire propertyString into one string
			XPStringBuilder propertyString = new XPStringBuilder();
			
			int numRows = result.GetNumRows();
			
			// Chunks are appended in the order the rows come back, then each row's columns in
			// order. The XML is only rebuilt correctly if the rows arrive in the order StoreObject
			// numbered them.
			for(int curRow = 0; curRow < numRows; curRow ++)
			{
				IOKDBRow row = result.GetRow(curRow);

				for(int i = 0; i < PROP_COLUMNS; i++)
				{
					String s = row.GetString("PROPERTIES"+(i+1));
					if (null != s)
						propertyString.Append(s);
				}
			}
			// Pass them back into a bag to be read in
			spBag.LoadFromXML(propertyString.ToString());
		}
		
		return RetrieveObjectRow(nObjectID, spBag);
	}
	
	/**
	 * Override if you want to do something fancy to rename an object.
	 */
	public virtual String OnRenameRetry(String bstrOriginalName, String bstrOriginalLogin, int nTries, IPTServerContext spSC, IXPPropertyBag spBag)
	{
		
		int nAppended;
		// Retries 0 to 15 append 1 to 16, giving "Name (1)" to "Name (16)". Retry 16 appends the
		// object id.
		if (nTries < 16)
		{
			nAppended = nTries + 1;
		}
		else if (nTries == 16)
		{
			// We reach this point if we tried 16 times without success.
			// We now use the object id in the name to improve the chance of success.
			nAppended = spSC.GetObjectID();
		}
		else 
		{
			// Finally as a last resort, create name based on random number and current system time
			nAppended = (new XPRandom().NextInt()) & (int)XPSystem.GetCurrentTimeMilliSec() & MAX_COLWIDTH;
		}
		
		
		String bstrNewName = bstrOriginalName + " (" + nAppended + ")";
		spBag.Write("NAME", bstrNewName);
		
		logger.Info("PTObjectManager::OnRenameRetry- Retry #{0} with name '{1}'", nTries, bstrNewName);
		
		return bstrNewName;
	}
	
	public virtual bool EveryoneMustHaveReadAccess()
	{
		return false;
	}
	
	/**
	 * Can the object of this class have non empty loaliziation fields
	 */
	public virtual bool SupportsLocalization()
	{
		return true;
	}
	
	/**
	 * Store the full ACL of this object or only the special entries ?
	 */
	public virtual bool StoreFullACL()
	{
		return true;
	}
	
	/**
	 * Use FOLDER_LEVEL_ACL_ONLY option
	 */
	public virtual bool UseFolderLevelACLOnly()
	{
		return false;
	}
	
	public virtual void  InitializeBulkAllocateIDs(int lNumIDs)
	{
		// The block size must be at least 1, or Create would reserve nothing.
		if (lNumIDs < 1)
		{
			throw ThrowException("Invalid setting for InitializeBulkAllocateIDs.", PTOK.E_FAIL);
		}
		if (lNumIDs > PT_OBJECTMANAGER_MAXBULKALLOCATEIDS)
		{
			// Requests above the maximum are clamped to 1000 rather than rejected.
			m_NumBulkIDs = PT_OBJECTMANAGER_MAXBULKALLOCATEIDS;
			logger.Debug("CPTObjectManager::InitializeBulkAllocateIDs: tried to allocate {0} IDs, but the maximum number of IDs that can be allocate is {1}.", lNumIDs, PT_OBJECTMANAGER_MAXBULKALLOCATEIDS);
		}
		else
		{
			m_NumBulkIDs = lNumIDs;
		}
	}
	
	public virtual void  EnableLocking()
	{
		m_LockingEnabled = true;
	}
	
	public virtual void  DisableLocking()
	{
		m_LockingEnabled = false;
	}
	
	public virtual void  EnableStoreACL()
	{
		m_StoreACLEnabled = true;
	}
	
	public virtual void  DisableStoreACL()
	{
		m_StoreACLEnabled = false;
	}
	
	/**
	 * GetObjectACL
	 */
	public virtual PTAccessList GetObjectACL(int nObjectID)
	{
		int nAdminFolderID = GetAdminFolderID(nObjectID);
		PTAdminCatalog catalog = new PTAdminCatalog(m_InternalSession);
		PTAccessList folderACL;
		
		// For managed class 512 in folders of type 1, the parent folder's ACL is used.
		if ((512 == GetManagedClassID()) && 
			(1 == PTAdminCatalog.GetAdminFolderType(m_InternalSession, nAdminFolderID)))
		{
			int nParentFolderID = PTAdminCatalog.GetParentFolderID(m_InternalSession, nAdminFolderID);
			folderACL = catalog.GetACL(nParentFolderID, false);
		}
		else
		{
			folderACL = catalog.GetACL(nAdminFolderID, false);
		}
		
		if (UseFolderLevelACLOnly())
		{
			// When security comes from the folder only, the folder ACL is the object's ACL.
			return folderACL;
		}
		
		int nFolderSize = folderACL.GetCount();
		
		/*
		* Don't worry about different behavior in webtop for SQL Server.  
		* We're still returning a consistente objectset in both cases.
		*/
		String[] saArgs = new String[]{XPConvert.ToString(USERGROUP_CLASSID), GetPermissionedDBSecurityName(), XPConvert.ToString(USER_CLASSID), GetPermissionedDBSecurityName()};
		String query = Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_SELECTOBJECTACL), (Object[]) saArgs);
		
		IOKDBCursor pACLCursor = m_InternalSession.CreateCursor(query);
		pACLCursor.SetInt(0, nObjectID);
		pACLCursor.SetInt(1, GetPermissionedClassID());
		pACLCursor.SetInt(2, nObjectID);
		pACLCursor.SetInt(3, GetPermissionedClassID());
		
		IOKDBResultSet pRS = (IOKDBResultSet) pACLCursor.Open(- 1);
		
		PTAccessList objectAcl = new PTAccessList();
		
		IOKDBRow row = null;
		for (int i = 0; null != (row = pRS.GetRow(i)); i++)
		{
			// From here on, nObjectID holds the entry's user or group id, not the object id.
			nObjectID = row.GetInt("OBJECTID");
			int nClassID = row.GetInt("CLASSID");
			int nAccessLevel = row.GetInt("AccessLevel");
			String bstrName = row.GetString("NAME");
			
			int localized = 0;
			// A missing ISLOCALIZED column is treated as not localized.
			try
			{
				// this checks for non-multivalue localized strings
				localized = row.GetInt("ISLOCALIZED");
			}
			catch (System.Exception e)
			{
				if (logger != null && logger.IsDebugEnabled())
					logger.Debug(e, "Failed to get ISLOCALIZED data from object.");
			}
			if (0 != localized)
			{
				// this lookupstring checks for multivalue localized strings
				String lname = PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(m_InternalSession, nClassID, nObjectID, 0, m_InternalSession.GetIntlLanguage());
				if (null != lname) {
					bstrName = lname;
				}
			}
			
			bool readOnly = IsACLEntryReadOnly(nClassID, nObjectID);
			
			/* Everyone group uses READ exception for anonymous user */
			if (EveryoneMustHaveReadAccess() && (51 == nObjectID && 2 == nClassID))
			{
				readOnly = true;
			}
			
			if (!readOnly)
			{
				// Search parent folder's ACL.
				for (int j = 0; j < nFolderSize; j++)
				{
					IPTAccessListEntry pParentFolderEntry = folderACL.GetItem(j);
					if (nObjectID == pParentFolderEntry.GetObjectID() && nClassID == pParentFolderEntry.GetClassID())
					{
						// PTCW bug 16227, added the check for class ID
						if (ACCESS_LEVEL_ADMIN == pParentFolderEntry.GetAccessLevel())
						{
							readOnly = true;
							break;
						}
					}
				}
			}
			
			objectAcl.Add(nClassID, nObjectID, nAccessLevel, bstrName, -1, readOnly);
			
		} // while !eof
		
		OM_ACLEntry[] arDefaults = GetDefaultSecurityArray(m_InternalSession);
		
		// With a partial ACL, default groups that are missing are added as read-only entries.
		if(!StoreFullACL())
		{
			// For each default security entry:
			for(int i = 0; !(0 == arDefaults[i].nGroupID); i++)
			{
				IPTAccessListEntry spFind = objectAcl.Find(USERGROUP_CLASSID, arDefaults[i].nGroupID);
				
				if(null == (Object) spFind)
				{
					objectAcl.Add(USERGROUP_CLASSID, arDefaults[i].nGroupID, arDefaults[i].nAccessLevel, arDefaults[i].pszName, 0, true);
				}
			}
		}
		else if(EveryoneMustHaveReadAccess())
		{
			// If not already in list, then make sure Everyone has at least VIEW permissions
			
			PTAccessList spMerge = new PTAccessList();
			IPTAccessList spTempMerge = (IPTAccessList)spMerge;
			// With a full ACL, Everyone is merged in with the default access from entry 1.
			spTempMerge.Add(USERGROUP_CLASSID, arDefaults[1].nGroupID, arDefaults[1].nAccessLevel, arDefaults[1].pszName, 0, true);
			
			objectAcl.Merge(spTempMerge);
		}
		
		// The assembled ACL is not dirty, so reading it never causes a write.
		objectAcl.SetDirty(false);
		
		return objectAcl;
	} // GetObjectACL
	
	public virtual OM_ACLEntry[] GetDefaultSecurityArray(InternalSession spInternalSession)
	{
		IXPList tempIDList = new XPArrayList();
		
		// Lock on the runtime type so that only one thread fills the shared static
		// default-security array at a time. The null check on the first name runs inside the lock,
		// so the database query happens once and later calls return the cached names.
		lock (GetType())
		{
			// The default group names member is a static array.
			// if it hasn't been completed yet, make a query to the Database
			if (null == g_arDefaultSecurity[0].pszName)
			{
				logger.Info("Loading the Default Security Group Names");
				
				XPStringBuilder strDefSecID = new XPStringBuilder("?");
				
				// One placeholder per non-terminator entry. With two real entries before the zero
				// terminator, this builds "?,?".
				for (int i = 1; !(0 == g_arDefaultSecurity[i].nGroupID); i++)
				{
					strDefSecID.Append(",?");
				}
				
				String strSQL = Global.ReplaceTokens(CorePkgSQL.GetQuery("SELECT_DEFAULT_ACL_GROUP_IDS"), strDefSecID.ToString());
				
				IOKDBCursor cursorDefIDs = spInternalSession.CreateCursor(strSQL);
				
				for (int i = 0; !(0 == g_arDefaultSecurity[i].nGroupID); i++)
				{
					cursorDefIDs.SetInt(i, g_arDefaultSecurity[i].nGroupID);
				}
				
				IOKDBResultSet resGroupNameSets = (IOKDBResultSet) cursorDefIDs.Open(- 1);
				if (resGroupNameSets.IsEmpty())
				{
					ThrowException("Error: Administrator and Everyone group information not found.", PT_E_OBJECTMGR_NO_DBDECL);
				}
				
				for (int i = 0; i < resGroupNameSets.GetNumRows(); i++)
				{
					IOKDBRow resultRow = resGroupNameSets.GetRow(i);
					String str = resultRow.GetString("NAME");
					tempIDList.Add(str);
					// Names are written to the array in the order the result rows come back, row i
					// going to entry i.
					g_arDefaultSecurity[i].pszName = str;
				}
			}
		}
		return g_arDefaultSecurity;
	}
	
	/**
	 * Get the object user's ACCESS info.
	 */
	public virtual int GetObjectAccessLevel(int nObjectID, int nUserID)
	{
		
		
		// Super-users get admin rights.
		if (PTUser.IsUserInGroupHierarchical(GetInternalSession(), nUserID, ADMINISTRATORS_GROUPID))
		{
			return ACCESS_LEVEL_ADMIN;
		}
		// Don't worry about different behavior in webtop for SQL server jdbc
		IOKDBCursor pQuery;
		
		if (false == UseFolderLevelACLOnly())
		{
			String sql = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYUSERACCESS), (Object) GetPermissionedDBSecurityName());
			pQuery = m_InternalSession.CreateCursor(sql);
			pQuery.SetInt(0, nUserID);
			pQuery.SetInt(1, GetPermissionedClassID());
			pQuery.SetInt(2, nObjectID);
		}
		else
		{
			String sql = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_QUERYUSERACCESSFOLDERLEVELACLONLY), GetDBTableName(), GetDBSecurityName());
			pQuery = m_InternalSession.CreateCursor(sql);
			pQuery.SetInt(0, nObjectID);
			pQuery.SetInt(1, nUserID);
		}
		
		IOKDBResultSet pResult = (IOKDBResultSet) pQuery.Open(- 1);
		
		// The fallback is none for a full ACL and view for a partial one.
		int nDefaultAccess = (StoreFullACL())?ACCESS_LEVEL_NONE:ACCESS_LEVEL_VIEW;
		
		if ((null != (Object) pResult) && (!pResult.IsEmpty()))
		{
			int lAccess = pResult.GetRow(0).GetInt(0);
			// A stored value of -1 is treated as no entry, and the fallback is kept.
			if (-1 != lAccess)
			{
				nDefaultAccess = lAccess;
			}
		}
		
		return nDefaultAccess;
	}
	
	/**
	 * Stores the object's ACL.
	 */
	public virtual void  StoreObjectACL(int nObjectID, IPTAccessList spACL)
	{
		// Nothing is written when security comes from the folder only, or when ACL storing has
		// been switched off with DisableStoreACL.
		if (UseFolderLevelACLOnly())
		{
			return ;
		}
		
		if (!m_StoreACLEnabled)
		{
			return ;
		}
		
		IXPList limdVec = new XPArrayList();
		IXPList leaVec = new XPArrayList();
		int nEntries = spACL.GetCount();
		
		for (int i = 0; i < nEntries; i++)
		{
			IPTAccessListEntry spE = spACL.GetItem(i);
			OpenCode.Assert(null != (Object) spE);
			int lObjClassID = spE.GetClassID();
			int lObjID = spE.GetObjectID();
			int lAccLevel = spE.GetAccessLevel();
			
			// Only store in the ACL what's editable. We can't write to access lists that are
			// a combination of folder and readonly entries.
			if (StoreFullACL() || !IsACLEntryReadOnly(lObjClassID, lObjID))
			{
				// Only user and group entries can be stored. Any other class aborts the store
				// before the transaction starts.
				if ((lObjClassID == USERGROUP_CLASSID))
				{
					limdVec.Add(lObjID);
				}
				else if ((lObjClassID == USER_CLASSID))
				{
					// Users and groups share one id column in the security table. Groups are
					// stored as positive ids and users as negated ids, so user 7 is written as -7.
					int l = - lObjID;
					limdVec.Add(l);
				}
				else
				{
					ThrowException("Error: non-user or non-usergroup found in object ACL.", PT_E_GENERIC);
				}
				leaVec.Add(lAccLevel);
			}
		}
		
		IOKDBTransaction vTransContext = null;
		
		try
		{
			vTransContext = m_InternalSession.BeginTrans();
			
			// Remove old entries.
			String str = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_DELETEALLACLENTRIES), (Object) GetDBSecurityName());
			IOKDBCommand command = m_InternalSession.CreateCommand(str);
			command.SetInt(0, nObjectID);
			command.SetInt(1, GetManagedClassID());
			command.Execute(vTransContext);
			
			// Insert new entries.
			str = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_INSERTACLENTRY), (Object) GetDBSecurityName());
			
			int nLength = limdVec.GetSize();
			
			for (int i = 0; i < nLength; i++)
			{
				command = m_InternalSession.CreateCommand(str);
				command.SetInt(0, nObjectID);
				command.SetInt(1, GetManagedClassID());
				command.SetInt(2, XPConvert.ToInteger(limdVec.GetElement(i)));
				command.SetInt(3, XPConvert.ToInteger(leaVec.GetElement(i)));
				command.Execute(vTransContext);
			}
		}
		catch(System.Exception e)
		{
			m_InternalSession.RollbackTrans(vTransContext);
			throw XPException.GetInstance(e);
		}
		
		m_InternalSession.CommitTrans(vTransContext);
	}
	
	/**
	 * Is the specified ACL entry read-only? Yes, if the entry is the Administrators group, or the Everyone group
	 * when everyone must have read access.
	 */
	public virtual bool IsACLEntryReadOnly(int nClassID, int nObjectID)
	{
		if (USERGROUP_CLASSID == nClassID)
		{
			// Administrators is always read-only. Everyone is read-only only when everyone must
			// have read access.
			if (ADMINISTRATORS_GROUPID == nObjectID || ((EVERYONE_GROUPID == nObjectID) && EveryoneMustHaveReadAccess()))
			{
				return true;
			}
		}
		return false;
	}
	
	/**
	 * 
	 */
	public virtual int GetAdminFolderID(int lObjectID)
	{
		int nFolderID = 0;
		
		if (null != (Object) GetDBTableName())
		{
			String strSQL = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_SELECTADMINFOLDERID), (Object) GetDBTableName());
			IOKDBCursor pQuery = m_InternalSession.CreateCursor(strSQL);
			
			pQuery.SetInt(0, lObjectID);
			
			// Only the first row is needed.
			IOKDBResultSet pResultSet = (IOKDBResultSet) pQuery.Open(1);
			
			if (pResultSet.IsEmpty())
			{
				throw ThrowException("Object not found.  Could not load Admin Folder ID for object " + lObjectID, PT_E_NOTFOUND);
			}

			IOKDBRow pRow = (IOKDBRow) pResultSet.GetRow(0);
			nFolderID = pRow.GetInt(0);
		}
		
		return nFolderID;
	}

	/**
	 * 
	 */
	public virtual PTObjectLock LockObject(int nObjectID, bool bNewObject, bool bCheckIfDeleted)
	{
		/*
		* Built-in objects can't be edited. We allow editing of the Everyone Group,
		* since it stores the anonymous user's ACL.
		*/
		if (2 != GetManagedClassID() || 51 != nObjectID)
		{
			// Objects 51 to 99 cannot be edited, except object 51 when the managed class is 2.
			if (nObjectID >= 51 && nObjectID <= 99)
			{
				ThrowException("Cannot edit built-in, read-only object.", -2147205118);
			}
		}
		
		if (false == m_LockingEnabled)
		{
			// When locking is disabled no lock is returned. UnlockObject accepts null.
			return null;
		}
		
		if (false == bNewObject)
		{
			/*
			*    Verify that user has Edit rights
			*/
			int nAdminFolderID = GetAdminFolderID(nObjectID);
			if(UseSecurityOnObjectOwner(nAdminFolderID) == true)
			{
				IsObjectOwnerOrVerifyAccessOnOwner(ACCESS_LEVEL_EDIT, nAdminFolderID);
			}
			else
			{
				int lAccessLevel = GetObjectAccessLevel(nObjectID, m_InternalSession.GetSessionInfo().GetCurrentUserID());
				if (lAccessLevel < ACCESS_LEVEL_EDIT)
				{
					ThrowException("User does not have edit permission.", PT_E_NOACCESS);
				}
			}

			
			// Deletion is checked only for existing objects, and only on request.
			if (bCheckIfDeleted && !ObjectExists(nObjectID))
			{
				ThrowException("Object has been deleted.", PT_E_NOTFOUND);
			}
		}
		
		PTObjectLock pLock = PTObjectLock.LockObject(m_InternalSession, GetManagedClassID(), nObjectID);
		
		return pLock;
	}
	
	/**
	 * 
	 */
	public virtual void  UnlockObject(PTObjectLock lockToken)
	{
		if (null == lockToken)
		{
			return ;
		}
		
		lockToken.UnlockObject();
	}
	
	/**
	 * Hits the database, grabbing properties with strObjId and strClassId.
	 */
	public virtual int RetrieveObjectRow(int nObjectID, IXPPropertyBag spBag)
	{
		int nAccessLevel = ACCESS_LEVEL_VIEW;
		
		// With no object table there is no row to read, so only the user's access level is
		// checked. Level 0 is refused.
		if (null == (Object) GetDBTableName())
		{
			/*
			*    Retrieve the actual ACL entry for this user to give back to the caller
			*/
			int lAccessLevel = GetObjectAccessLevel(nObjectID, m_InternalSession.GetSessionInfo().GetCurrentUserID());
			if (ACCESS_LEVEL_NONE == lAccessLevel)
			{
				ThrowException("Permission to access object denied.", PT_E_NOACCESS);
			}
			return lAccessLevel;
		}
		// This Query calls a bunch of tables and functions to:
		// Join Objects on the supplied ObjectId
		// Outer Joins to the Props on the ObjectId
		// Joins to the ACL and folder info
		// Joins to the User who last Modified the object
		//
		//
		IXPList rgColumns = new XPArrayList();
		IXPList rgMasks = new XPArrayList();
		
		// Calculate the total property mask this subclass supports
		int nTotalMask = 0;
		OMPropInfo[] rgProps = GetPropInfo();
		
		for (int p = 0; p < rgProps.Length; p++)
		{
			nTotalMask |= rgProps[p].nPropID;
		}
		
		nTotalMask = ParsePropIDMask(nTotalMask, rgColumns, rgMasks);
		int numCols = rgColumns.GetSize();
		
		// Open the query for InternalSelectObject
		IOKDBResultSet pResultSet = InternalSelectObject(nObjectID, rgColumns, rgMasks);
		
		// An empty result means either no access or no object. ObjectExists tells the two apart,
		// so the caller gets NOACCESS or NOTFOUND.
		if (pResultSet.IsEmpty())
		{
			// if the object exists, but internalSelectObject returned no results, user doesn't have permission.
			if(ObjectExists(nObjectID))
			{
				ThrowException("Permission to open object with ID "+nObjectID+" and class ID "+GetManagedClassID()+" denied.", PT_E_NOACCESS);
			}
			else
			{
				ThrowException("Error: object with ID "+nObjectID+" and class id "+GetManagedClassID()+" does not exist.", PT_E_NOTFOUND);
			}
		}
		
		/*
		*  Only one row should ever be returned for a particular ID
		*/
		IOKDBRow pRow = (IOKDBRow) pResultSet.GetRow(0);
		
		OpenCode.Assert((null != (Object) pRow));
		
		// When security is not stored in the table, the access level comes from GetACLFromFolderID
		// instead of the row.
		if (false == DoNotStoreSecurityInTable(pRow.GetInt("FolderID")))
		{
			nAccessLevel = pRow.GetInt("AccessLevel");
		}
		else
		{
			nAccessLevel = GetACLFromFolderID(pRow.GetInt("FolderID"));
		}
		
		int i = 0;
		while (i < numCols)
		{
			int nProp = XPConvert.ToInteger(rgMasks.GetElement(i));
			
			/*
			*   Composite mask, create one output value from multiple DB columns.
			*/
			Object value;
			int j = 1;
			// Consecutive columns with the same prop id come from one property split by
			// ParsePropIDMask, such as NAME1, NAME2 and NAME3. They are joined back into one value
			// in column order.
			while ((j + i < numCols) && (XPConvert.ToInteger(rgMasks.GetElement(j + i)) == nProp))
			{
				j++;
			}
			
			if (j > 1)
			{
				/* We found a composite mask like USERINTERFACES1 and USERINTERFACES2
				* and USERINTERFACES3. These fields might be large (>4000chars) so we
				* break then into n columns to allow the Portal DB Code to work around
				* various limitss in the underlying DBMS.
				*/
				XPStringBuilder composite = new XPStringBuilder(100);
				
				for (int k = 0; k < j; k++)
				{
					String col = pRow.GetString((String) rgColumns.GetElement(i + k));
					if (null != col)
					{
						composite.Append(col);
					}
				}
				value = composite.ToString();
				// Skips every column that was just consumed for the composite value.
				i += j;
			}
			else
			{
				value = pRow.GetColumn((String) rgColumns.GetElement(i));
				i++;
			}
			
			// If it's not empty, write the value to the bag
			if (null != value)
			{
				OMPropInfo pProperty = FindPropInfo(XPConvert.ToInteger(nProp));
				OpenCode.Assert(null != pProperty);
				
				// String arrays are stored as one string and converted back before being written
				// to the bag.
				if (typeof(System.String[]) == pProperty.vtPropType)
				{
					String stringWithArrayOfStrings = XPConvert.ToString(value);
					value = Global.ConvertStringToStringArray(stringWithArrayOfStrings);
				}
				spBag.Write(pProperty.pszDBColumn, value);
			}
		}
		
		return nAccessLevel;
	}
	
				/**
				 * StoreObject() - Store properties.
				 */
				public virtual void  StoreObject(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
				{
					
					// CLASSID is stripped here so that it is not stored as an ordinary property.
					OnValidateStore(nObjectID, spBag, bNewObject);
					
					int lAdminFolderID = 0;
					IOKDBTransaction vTransContext = null;
					try
					{
						
						vTransContext = m_InternalSession.BeginTrans();
						
						if (false == bNewObject)
						{
							// An existing object is updated by deleting its data and inserting it
							// again in the same transaction. A failure rolls back to the old data.
							DeleteObjectData(nObjectID, vTransContext);
						}
						
						
						// We must store the parent folder ID
						lAdminFolderID = spBag.ReadAsInt("FOLDERID");
						// Negative folder ids are accepted only when NegativeFolderIDIsOkay is
						// overridden to return true.
						if (false == NegativeFolderIDIsOkay())
						{
							OpenCode.Assert((0 <= lAdminFolderID));
						}
						// Extract and remove the UUID from the property bag
						String inUuidJava = spBag.ReadAsString("UUID");
						// The UUID is taken out before the insert so it is not serialized with the
						// other properties. It is stored through the migration manager below.
						spBag.Remove("UUID");
						// Store the contents of bag in the database
						InsertObjectRow(nObjectID, spBag, vTransContext, true, bNewObject);
						
						// Serialize all properties into the Object Properties table
						if (0 < spBag.GetCount())
						{
							// After InsertObjectRow has stripped the schema properties, only the
							// remaining bag entries are serialized here.
							String str = spBag.SaveToXML(0);
							
							int nPropertyLength = str.Length;
							// The serialized bag is stored in rows of PROP_COLUMNS columns of
							// MAX_COLWIDTH characters each, which is 510 characters per row. For
							// example, a length of 1200 gives 1200 / 510 = 2 with remainder 180,
							// so 3 rows.
							int numRows = nPropertyLength / (PROP_COLUMNS * MAX_COLWIDTH);
							if (0 != nPropertyLength % (PROP_COLUMNS * MAX_COLWIDTH))
							{
								++ numRows;
							}
							
							String q = "";
							// Set up the String with the appropriate ? like ?,?
							XPStringBuilder strPropList = new XPStringBuilder(100);
							XPStringBuilder strParamList = new XPStringBuilder(100);
							for (int i = 0;i < PROP_COLUMNS;i++)
							{
								strPropList.Append(",PROPERTIES").Append(i + 1);
								strParamList.Append(",?");
							}
							q = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_INSERTPROPS), strPropList.ToString(), strParamList.ToString());
							
							for (int row = 0; row < numRows; row++)
							{
								IOKDBCommand pCommand = m_InternalSession.CreateCommand(q);
								pCommand.SetInt(0, nObjectID);
								pCommand.SetInt(1, GetManagedClassID());
								pCommand.SetInt(2, row);
								
								// First character of this row. Row 2 starts at 2 * 255 * 2 = 1020.
								// Its column 0 covers 1020 to 1274 and its column 1 starts at
								// 1275.
								int topIndex = row * MAX_COLWIDTH * PROP_COLUMNS;
								
								for (int i = 0; i < PROP_COLUMNS; i++)
								{
									int startIndex = topIndex + (i * MAX_COLWIDTH);
									String propString;
									
									if (startIndex < nPropertyLength)
									{
										int sIndex = startIndex + MAX_COLWIDTH;
										// The last chunk is clipped to the end of the string, so
										// it can be shorter than MAX_COLWIDTH.
										if (sIndex > str.Length)
										{
											sIndex = str.Length;
										}
										propString = XPStringUtility.Substring(str, startIndex, sIndex);
									}
									else
									{
										// Some DBMS cannot handle zero length strings. Added " ".
										propString = " ";
									}
									
									pCommand.SetString(i + 3, propString);
								}
								pCommand.Execute(vTransContext);
							}
						} // Done storing properties
						
						
						// Load up the command.
						IOKDBCommand command = m_InternalSession.CreateCommand(GetSQL(PT_OBJECTMANAGER_SQL_INSERTADMINFOLDER));
						command.SetInt(0, lAdminFolderID);
						command.SetInt(1, GetManagedClassID());
						command.SetInt(2, nObjectID);
						command.Execute(vTransContext);
						
						// Update the search status if this object is searchable
						int nObjectClassID = GetManagedClassID();						
						// A search-status row is added only for new searchable objects. Classes 17
						// and 18, unclassified objects and my pages are excluded.
						if ((IsSearchableClassID(nObjectClassID) && 
							(true == bNewObject) && 
							(nObjectClassID != 18) &&
							(nObjectClassID != 17) &&
							(false == IsUnclassifiedObject(m_InternalSession, nObjectID, nObjectClassID, lAdminFolderID))) &&
							(false == IsMyPage(nObjectID, nObjectClassID, lAdminFolderID)))
						{
							command = m_InternalSession.CreateCommand(GetSQL(PT_OBJECTMANAGER_SQL_INSERTSEARCHABLESTATUSROW));
							command.SetInt(0, nObjectClassID);
							command.SetInt(1, nObjectID);
							// The third bound value is the constant 1.
							command.SetInt(2, 1);
							command.Execute(vTransContext);
						}
						
						// Execute after store event:
						OnStore(nObjectID, spBag, vTransContext, bNewObject);
						
						// Only a non-empty UUID is registered.
						if ((null != inUuidJava) && (!inUuidJava.Equals("")))
						{
							PTMigrationManager.AddObjectUUID(m_InternalSession, vTransContext, GetManagedClassID(), nObjectID, inUuidJava, bNewObject);
						}
					} // end try
					catch (System.Exception e)
					{
						m_InternalSession.RollbackTrans(vTransContext);
						throw XPException.GetInstance(e);
					}
					
					// Commit happens only when every step succeeded. The catch above rolls back
					// and rethrows.
					m_InternalSession.CommitTrans(vTransContext);
					
					OnAfterStore(nObjectID, spBag, bNewObject);
					
					// Re-write the folder id to the bag
					spBag.Write("FOLDERID", lAdminFolderID);
				}//StoreObject
				
				/**
				 * @return true if the classID is one one of the classes marked as serachable i.e in OMSchema.m_bSearchable
				 */
				public static bool IsSearchableClassID(int lClassID)
				{
					
					String wstrTypeString = PTSearchHelper.TypeStringFromClassID(lClassID);
					
					bool bSearchable = false;
					if ((null != wstrTypeString) && (wstrTypeString.Length > 0))
					{
						bSearchable = true;
					}
					
					return bSearchable;
				}

	/**
	 * SelectObject() - Selects the row from the associated table(s) that is used in 
	 * deriving the location and permissions of the table.
	 * Basically selects all the entires from OM_Items except for Properties
	 *   which is available for each object type stored seperately
	 */
	protected virtual IOKDBResultSet InternalSelectObject(int nObjectID, IXPList arColumns, IXPList arPropIDs)
	{
		int nAdminFolderID = GetAdminFolderID(nObjectID);
		
		XPStringBuilder strColumns = new XPStringBuilder(100);
		strColumns.Append("DISTINCT (a.ObjectID)");
		int nNumCols = arColumns.GetSize();
		for (int i = 1; i < nNumCols; i++)
		{
			if (PROPID_UUID == XPConvert.ToInteger(arPropIDs.GetElement(i))	
				&& NeedsMigrationUUIDFromFolderID(nAdminFolderID))
			{
				strColumns.Append(",m.").Append(arColumns.GetElement(i));	
			}
			else
			{
				strColumns.Append(",a.").Append(arColumns.GetElement(i));
			}
		}

		if (false == UseSecurityOnObjectOwner(nAdminFolderID))
		{
			strColumns.Append(",b.AccessLevel");
			arColumns.Add("AccessLevel");
			arPropIDs.Add(PROPID_ACCESSLEVEL);
		}
		
		IXPList arQueryParams = new XPArrayList();
		XPStringBuilder query = new XPStringBuilder();
		if (StoreFullACL())
		{
			if (false == UseFolderLevelACLOnly())
			{
				// Customize columns and join the admin folder.
				if((NeedsMigrationUUIDFromFolderID(nAdminFolderID) == true) && (UseSecurityOnObjectOwner(nAdminFolderID) == false))
				{
					query.Append(Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_SELECTOBJECT), strColumns.ToString(), GetDBTableName(), GetPermissionedDBSecurityName()));
				}
				else
				{
					query.Append(Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_SELECTOBJECTNOSECURITYNOMIGRATION), strColumns.ToString(), GetDBTableName()));
				}
			}
			else
			{
				String[] saArgs = new String[]{strColumns.ToString(), GetDBTableName(), GetPermissionedDBSecurityName(), XPConvert.ToString(GetManagedClassID())};
				
				query.Append(Global.ReplaceTokens(GetSQL(PTBaseObjectManager.PT_OBJECTMANAGER_SQL_SELECTOBJECTFOLDERLEVELACLONLY), (Object[]) saArgs));
			}
		}
		else
		{
			// Under a partial ACL, the access level is put into the SQL text: admin for members of
			// the Administrators group, view for everyone else.
			int lAccessLevel = (com.dalrilia.server.impl.users.PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), ADMINISTRATORS_GROUPID))?ACCESS_LEVEL_ADMIN:ACCESS_LEVEL_VIEW;
			
			String str = GetPermissionedDBSecurityName();
			
			String[] saArgs = new String[]{strColumns.ToString(), GetDBTableName(), XPConvert.ToString(lAccessLevel), GetDBTableName(), str, XPConvert.ToString(GetManagedClassID())};
			
			query.Append(Global.ReplaceTokens(GetSQL(8), saArgs));
		}
		
		OMQueryRestriction pQueryRestriction = GetQueryRestriction();
		
		while (null != pQueryRestriction)
		{
			query.Append(Global.ReplaceTokens(" AND a.{0}{1}?", pQueryRestriction.pszDBColumn, Global.GetOperatorString(pQueryRestriction.nOperator)));
			arQueryParams.Add(pQueryRestriction.vPropValue);
			pQueryRestriction = pQueryRestriction.pNext;
		}
		
		if (false == UseSecurityOnObjectOwner(nAdminFolderID))
		{
			// Sorted by access level, highest first, so that row 0, which RetrieveObjectRow reads,
			// carries the best access level when several ACL entries match.
			query.Append(" ORDER BY b.AccessLevel DESC");
		}
		
		// Placeholders are bound in this running order, and query-restriction values go after the
		// fixed security parameters.
		int nSetParamIndex = 0;
		
		IOKDBCursor pQuery = m_InternalSession.CreateCursor(query.ToString());
		if (StoreFullACL())
		{
			/*
			*   Two ACL parameters, one for the primary key match with per-user full-access ACL's.
			*/
			int currentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
			// When a user opens their own user object, the user slot is bound to 1 instead of the
			// current user id.
			if (1 == GetManagedClassID() && nObjectID == currentUserID)
			{
				// If we're opening our own USER object, we want to access the user mailbox entry.
				// NOTE: this is hardcoded to use 1 as the mailbox id.
				pQuery.SetInt(nSetParamIndex++, 1);
			}
			else if(false == UseSecurityOnObjectOwner(nAdminFolderID))
			{
				pQuery.SetInt(nSetParamIndex++, currentUserID);
			}
			
			if ((false == UseFolderLevelACLOnly()) && (false == UseSecurityOnObjectOwner(nAdminFolderID)))
			{
				pQuery.SetInt(nSetParamIndex++, GetPermissionedClassID());
			}
			
			pQuery.SetInt(nSetParamIndex++, nObjectID);
		}
		else
		{
			// The partial-ACL query takes five fixed binds in this order: object id, user id,
			// class id, object id, object id.
			pQuery.SetInt(nSetParamIndex++, nObjectID);
			pQuery.SetInt(nSetParamIndex++, m_InternalSession.GetSessionInfo().GetCurrentUserID());
			pQuery.SetInt(nSetParamIndex++, GetPermissionedClassID());
			pQuery.SetInt(nSetParamIndex++, nObjectID);
			pQuery.SetInt(nSetParamIndex++, nObjectID);
		}
		
		int nNumberOfQueryParams = arQueryParams.GetSize();
		for (int i = 0; i < nNumberOfQueryParams; i++)
		{
			Object value = arQueryParams.GetElement(i);
			Global.AddParameterToCursor(pQuery, value, i + nSetParamIndex);
		}
		
		IOKDBResultSet pResultSet = (IOKDBResultSet) pQuery.Open(- 1);
		
		return pResultSet;
	}
	
	/**
	 * Insert the bag row into the object table specified by the datamember OBJTAB. Use the given transaction context.
	 * The object manager is responsible for deletion of tx objects.
	 */
	public virtual void  InsertObjectRow(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bStripSchemaProps, bool bNewObject)
	{
		if (null == (Object) GetDBTableName())
		{
			return ;
		}
		
		int lAdminFolderID = spBag.ReadAsInt("FOLDERID");
		
		XPStringBuilder strColumnList = new XPStringBuilder(100);
		XPStringBuilder strParamList = new XPStringBuilder(100);
		
		int nNumberOfParams = 0;
		
		IXPList valueList = new XPArrayList();
		
		OMPropInfo[] rgProps = GetPropInfo();
		
		for (int i = 0; i < rgProps.Length; i++)
		{
			OMPropInfo pProp = rgProps[i];
			
			// The migration UUID is never written to the object table.
			if (PROPID_UUID == pProp.nPropID)
			{
				// the migration uuid is not stored in the object table
				continue;
			}
			
			Object vValue = spBag.ReadAsObject(pProp.pszDBColumn);
			
			// Properties missing from the bag are left out of the INSERT, so the database default
			// applies.
			if (null == (Object) vValue)
			{
				continue;
			}
			
			// When stripping is on, schema properties are removed from the bag. What remains is
			// serialized into the properties table by StoreObject.
			if(true == bStripSchemaProps)
			{
				spBag.Remove(pProp.pszDBColumn);
			}
			
			if (pProp.vtPropType == typeof(String) && null != (Object) vValue)
			{
				int strLength = ((System.String) vValue).Length;
				// The length is checked against the declared maximum before splitting. An overlong
				// value aborts the insert.
				if (strLength > pProp.nMaxSize)
				{
					ThrowException("Invalid value for '" + pProp.pszDBColumn + "': String too long.", PT_E_GENERIC);
				}
			}
			
			if (pProp.vtPropType == typeof(String) && pProp.nMaxSize > MAX_COLWIDTH)
			{
				String value = (String) vValue;
				int len = value.Length;
				
				int numCols = pProp.nMaxSize / MAX_COLWIDTH;
				
				if (0 < (pProp.nMaxSize % MAX_COLWIDTH))
				{
					++ numCols;
				}
				
				// Stops when the value runs out, so short values fill fewer columns. For example,
				// 300 characters with nMaxSize 600 writes column 1 with 255 and column 2 with 45,
				// and column 3 is not written.
				for (int j = 0; j < numCols && j * MAX_COLWIDTH < len; j ++)
				{
					int from = j * MAX_COLWIDTH;
					int to = from + MAX_COLWIDTH;
					
					if ((to) > len)
					{
						/// The last column has the remainder of the value.
						to = len;
					}
					valueList.Add(XPStringUtility.Substring(value, from, to));
					
					if (0 < nNumberOfParams)
					{
						strColumnList.Append(",");
						strParamList.Append(",");
					}
					
					strColumnList.Append(pProp.pszDBColumn);
					String p = "" + (j + 1);
					strColumnList.Append(p);
					strParamList.Append("?");
					nNumberOfParams ++;
				}
			}
			else
			{
				// A non-empty NUMUSERNAME value must be unique among users; a duplicate aborts the
				// insert.
				if ((typeof(System.String) != vValue.GetType() || (null != (Object) vValue && ((System.String) vValue).Length > 0)) && "NUMUSERNAME".Equals(pProp.pszDBColumn))
				{
					String temp = (String) vValue;
					String userLoginName = m_InternalSession.GetSessionInfo().GetCurrentUserLoginName();
					if  (false == com.dalrilia.server.impl.users.PTUser.IsUniqueNumericUserName(m_InternalSession, temp, userLoginName, vTransContext))
					{
						ThrowException("Numeric Username is not unique", PT_E_GENERIC);
					}
				}
				
				valueList.Add(vValue);
				if (0 < nNumberOfParams)
				{
					strColumnList.Append(",");
					strParamList.Append(",");
				}
				
				strColumnList.Append(pProp.pszDBColumn);
				strParamList.Append("?");
				nNumberOfParams ++;
			}
		}
		
		String str = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_INSERTOBJECT), GetDBTableName(), strColumnList.ToString(), strParamList.ToString());
		
		IOKDBCommand pInsert = m_InternalSession.CreateCommand(str);
		for (int i = 0; i < nNumberOfParams; i++)
		{
			Object value = valueList.GetElement(i);
			Global.AddParameterToCommand(pInsert, value, i);
		}
		try
		{
			pInsert.Execute(vTransContext);
		}
		catch(System.Exception e)
		{
			// If a new object of managed class 512 fails to insert, its admin folder is deleted.
			// Any insert failure is reported as a constraint violation.
			if( (512 == GetManagedClassID()) && (true == bNewObject) )
			{
				/*
                 * delete the admin folder since it failed
                 */
				IPTAdminCatalog adminCat = m_InternalSession.GetSession().GetAdminCatalog();
				adminCat.DeleteAdminFolder(lAdminFolderID);
			}
			logger.Debug(e, "SQL statement failed");
			throw ThrowException(e, "Unique name violation.", PT_E_CONSTRAINT_VIOLATION);
			
		}
	}//InsertObjectRow
	
	/**
	 * Delete the object.
	 * <p>
	 * Deletes the object's properties, its row in the object table and its admin folder entry.
	 */
	public virtual void  DeleteObjectData(int nObjectID, IOKDBTransaction vTransContext)
	{
		/*
		*    Delete from ObjectProperties matching objectID and classID
		*/
		IOKDBCommand pCommand = m_InternalSession.CreateCommand(GetSQL(PT_OBJECTMANAGER_SQL_DELPROPS));
		pCommand.SetInt(0, nObjectID);
		pCommand.SetInt(1, GetManagedClassID());
		pCommand.Execute(vTransContext);
		pCommand = null; // one time use object
		/*
		*    Delete from the object contents table
		*/
		if (null != (Object) GetDBTableName())
		{
			String str = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_DELOBJ), GetDBTableName());
			
			pCommand = m_InternalSession.CreateCommand(str);
			pCommand.SetInt(0, nObjectID);
			pCommand.Execute(vTransContext);
		}
		
		/// Remove the admin folder entry
		pCommand = m_InternalSession.CreateCommand("DELETE FROM PTAdminFolderObjects WHERE ClassID = ? AND ObjectID = ?");
		pCommand.SetInt(0, GetManagedClassID());
		pCommand.SetInt(1, nObjectID);
		pCommand.Execute(vTransContext);
	}
	
	/**
	 * Delete the object's ACL entries from the database.
	 */
	public virtual void  DeleteObjectSecurity(int nObjectID, IOKDBTransaction vTransContext)
	{
		if (UseFolderLevelACLOnly())
		{
			return ;
		}
		
		String str = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_DELETEALLACLENTRIES), (Object) GetDBSecurityName());
		IOKDBCommand pSecurityCommand = m_InternalSession.CreateCommand(str);
		pSecurityCommand.SetInt(0, nObjectID);
		pSecurityCommand.SetInt(1, GetManagedClassID());
		pSecurityCommand.Execute(vTransContext);
	}
	
	/**
	 * Returns true if object with ID exists.
	 */
	public virtual bool ObjectExists(int nObjectID)
	{
		// With no object table, every ID is reported as existing.
		if (null == (Object) GetDBTableName())
		{
			// Properties are always there...
			return true;
		}
		
		String str = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_OBJECTEXISTS), (Object) GetDBTableName());
		IOKDBCursor pQuery = m_InternalSession.CreateCursor(str);
		pQuery.SetInt(0, nObjectID);
		IOKDBResultSet pResult = (IOKDBResultSet) pQuery.Open(- 1);
		bool bExists = pResult.IsEmpty()?false:true;
		
		return bExists;
	}
	
	/**
	 * Delete the object ACL entries owned by the specified group.
	 */
	public virtual void  DeleteACLEntries(int nGroupID, IOKDBTransaction vTransContext)
	{
		// Don't worry about different behavior in webtop for SQL server jdbc
		String str = Global.ReplaceTokens(GetSQL(PT_OBJECTMANAGER_SQL_DELETEGROUPACLENTRY), (Object) GetDBSecurityName());
		IOKDBCommand pDelete = m_InternalSession.CreateCommand(str);
		pDelete.SetInt(0, nGroupID);
		int numRows = pDelete.Execute(vTransContext);
		
		logger.Info("PTObjectManager::DeleteACLEntries- removed {0} ACL entries for groupid {1}", numRows, nGroupID);
	}
	
	protected virtual int ParsePropIDMask(int nPropIDs, IXPList columnsStrings, IXPList propIDsIntegers)
	{
		// We always need the object ID.
		nPropIDs |= PROPID_OBJECTID;
		
		// We need the parentfolderid to determine whether to display it when the type is group.
		if (0 != ((PROPID_NAME | PROPID_DESCRIPTION) & nPropIDs))
		{
			// FOLDERID is pulled in whenever NAME or DESCRIPTION is requested, because
			// localization needs the folder column.
			nPropIDs |= PROPID_FOLDERID;
		}
		
		OMPropInfo[] aPropertyArray = GetPropInfo();
		for (int i = 0; i < aPropertyArray.Length; i++)
		{
			OMPropInfo pInfo = (OMPropInfo) aPropertyArray[i];
			if (0 != (nPropIDs & pInfo.nPropID))
			{
				
				// USERINTERFACES is queried as one column even if its size exceeds MAX_COLWIDTH.
				// Every other long string is expanded into numbered columns.
				if (pInfo.vtPropType == typeof(string) && pInfo.nMaxSize > MAX_COLWIDTH && !pInfo.pszDBColumn.Equals("USERINTERFACES"))
				{
					
					// Large values are broken into several columns
					int numCols = pInfo.nMaxSize / MAX_COLWIDTH;
					// If size is not a multiple of max_value add one for the last column
					if (0 < (pInfo.nMaxSize % MAX_COLWIDTH))
						numCols ++;
					
					for (int j = 1; !(j > numCols); j++)
					{
						String sDBCol = pInfo.pszDBColumn + j;
						columnsStrings.Add(sDBCol);
						propIDsIntegers.Add(pInfo.nPropID);
					}
				}
				else
				{
					columnsStrings.Add(pInfo.pszDBColumn);
					propIDsIntegers.Add(pInfo.nPropID);
				}
			}
		}
		
		return nPropIDs;
	}
	
	/**
	 * 
	 */
	public virtual OMPropInfo[] GetPropInfo()
	{
		return GetSchemaInfo().m_SchemaProps;
	}
	
	/**
	 * 
	 */
	protected virtual bool ConstructOrderByArrays(Object vOrderByOrig, IXPList propIDIntegers, IXPList listASCorDESC)
	{
		if (null == vOrderByOrig)
		{
			// With no order given, results are sorted by name, ascending.
			propIDIntegers.Add(PROPID_NAME);
			listASCorDESC.Add(ORDER_ASCENDING);
		}
		else if (vOrderByOrig is int[][])
		{
			int[][] pvOrder = (int[][]) vOrderByOrig;
			
			for (int i = 0; i < pvOrder.Length; i++)
			{
				int[] item = pvOrder[i];
				// For two-dimensional orders, element 0 is the prop id and element 1 is the
				// direction.
				Int32 l2 = (Int32) item[0];
				int l = l2;
				propIDIntegers.Add(l);
			}
			
			for (int i = 0; i < pvOrder.Length; i++)
			{
				int[] item = pvOrder[i];
				Int32 l2 = (Int32) item[1];
				int l = l2;
				listASCorDESC.Add(l);
			}
		}
		else if (vOrderByOrig is int[])
		{
			// A flat list of prop ids sorts each one ascending.
			int[] pvOrder = (int[]) vOrderByOrig;
			
			for (int i = 0; i < pvOrder.Length; i++)
			{
				int item = pvOrder[i];
				Object l = item;
				propIDIntegers.Add(l);
				listASCorDESC.Add(ORDER_ASCENDING);
			}
		}
		else if (vOrderByOrig is Object[][])
		{
			Object[][] pvOrder = (Object[][]) vOrderByOrig;
			
			for (int i = 0; i < pvOrder.Length; i++)
			{
				Object[] item = pvOrder[i];
				Object l = item[0];
				propIDIntegers.Add(l);
			}
			
			for (int i = 0; i < pvOrder.Length; i++)
			{
				Object[] item = pvOrder[i];
				Object ascdesc = item[1];
				listASCorDESC.Add(ascdesc);
			}
		}
		else if (vOrderByOrig is Object[])
		{
			Object[] pvOrder = (Object[]) vOrderByOrig;
			
			for (int i = 0; i < pvOrder.Length; i++)
			{
				Object item = pvOrder[i];
				Object l = item;
				propIDIntegers.Add(l);
				listASCorDESC.Add(ORDER_ASCENDING);
			}
		}
		else if (vOrderByOrig is Int32)
		{
			propIDIntegers.Add(vOrderByOrig);
			listASCorDESC.Add(ORDER_ASCENDING);
		}
		else
		{
			ThrowException("Unknow sortby type: " + vOrderByOrig, PT_E_INVALIDARG);
		}
		
		return true;
	}
	
	/**
	 * 
	 * 
	 */
	protected virtual int ParseOrderBy(IXPList plaPropIDsToOrderBy, IXPList plaASCorDESC, String pszColumnPrefix, int nPropIDMask, XPStringBuilder strOrderBy)
	{
		if ((null == (Object) plaPropIDsToOrderBy) || (0 == plaPropIDsToOrderBy.GetSize()))
		{
			return nPropIDMask;
		}
		
		strOrderBy.Append(" ORDER BY ");
		
		int nCount = plaPropIDsToOrderBy.GetSize();
		for (int i = 0; i < nCount; i++)
		{
			/// Find the info associated with this value
			OMPropInfo pInfo = FindPropInfo(XPConvert.ToInteger(plaPropIDsToOrderBy.GetElement(i)));
			
			if (null == pInfo)
			{
				ThrowException("Invalid property ID for ordering.", PT_E_INVALIDARG);
			}
			
			if (0 != i)
			{
				strOrderBy.Append(",");
			}
			
			// A direction value of 0 sorts descending. Any other value sorts ascending.
			String acsdesc = (0 == XPConvert.ToInteger(plaASCorDESC.GetElement(i)))?"DESC":"ASC";
			
			// Strings are sorted case-insensitively through LOWER.
			if (pInfo.vtPropType == typeof(string))
			{
				if (PROPID_UUID == pInfo.nPropID)
				{
					// PT 65811
					strOrderBy.Append("LOWER(m.").Append(pInfo.pszDBColumn).Append(") ").Append(acsdesc);
				}
				else
				{
					strOrderBy.Append("LOWER(").Append(pszColumnPrefix).Append(pInfo.pszDBColumn).Append(") ").Append(acsdesc);
				}
			}
			else
			{
				strOrderBy.Append(pszColumnPrefix).Append(pInfo.pszDBColumn).Append(" ").Append(acsdesc);
			}
			
			// Sort columns are added to the property mask so they are always selected.
			nPropIDMask |= pInfo.nPropID;
		}
		return nPropIDMask;
	}
	
	
	
	/**
	 * 
	 */
	public virtual OMPropInfo FindPropInfo(int nPropID)
	{
		return GetSchemaInfo().GetPropInfo(nPropID);
	}
	
	/**
	 * 
	 */
	public virtual bool ParseQueryFilter(PTQueryFilter saQueryFilter, String pszColumnPrefix, String pszACLPrefx, IXPList arQueryParams, XPStringBuilder buffer)
	{
		bool bRetval = false;
		
		if (null == saQueryFilter)
		{
			return bRetval;
		}
		
		int nClauses = saQueryFilter.ClausesCount();
		for (int i = 0; i < nClauses; i++)
		{
			try
			{
				int nProp = XPConvert.ToInteger(saQueryFilter.GetOperand(i));
				int nOp = saQueryFilter.GetOperator(i);
				
				OMPropInfo pInfo = new OMPropInfo("AccessLevel", PROPID_ACCESSLEVEL, Global.INTEGER_CLASS, 4);
				OMPropInfo pProp = null;
				String szPrefix = pszColumnPrefix;
				
				if (PROPID_ACCESSLEVEL == nProp)
				{
					pProp = pInfo;
					szPrefix = pszACLPrefx;
				}
				else
				{
					pProp = FindPropInfo(nProp);
					if (null == pProp)
					{
						ThrowException("Invalid property ID specified (0x" + nProp + "x)", PT_E_INVALIDARG);
					}
				}
				
				if (typeof(System.String[]) == pProp.vtPropType)
				{
					ThrowException("PTObjectManager::ParseQueryFilter, Not allowed to have propid (0x" + nProp + "x) in query filter.", PT_E_INVALIDARG);
				}
				
				Global.ValidateQueryFilterOp(pProp.vtPropType, nOp);
				
				/*
				* These operators use default values as their operand. They never
				* get compared on anyway.
				*/
				Object vVal = null;
				// Operators 9 and 10 take no operand, so no value is read or bound for them.
				if (10 != nOp && 9 != nOp)
				{
					vVal = saQueryFilter.GetValue(i);
				}
				
				/*
				* Set the view bit.
				*/
				if (nProp == PROPID_ACCESSLEVEL)
				{
					// An access-level filter switches to the permission query. The exception is a
					// view-level filter when Everyone must have read access, which every object
					// already passes, so that clause is dropped.
					int lFolderAccess = XPConvert.ToInteger(vVal);
					if (EveryoneMustHaveReadAccess() && (ACCESS_LEVEL_VIEW == lFolderAccess))
					{
						continue;
					}
					bRetval = true;
				}
				
				XPStringBuilder filterBuf = new XPStringBuilder();
				
				switch (nOp)
				{
					case 13 : 
						// IN
						if (!(vVal is int[]) && !(vVal is Object[]))
						{
							ThrowException("Invalid value for IN operations. Must be a 1D int[] or Object[].", PT_E_GENERIC);
						}
						
						
						/*
						* Convert the input array of Objects into a int[].  
						* (PTQueryFilter may come in as object[] or int[])
						*/
						Object[] In;
						if (vVal is int[])
						{
							// int[] values are boxed into an Object[] so both accepted array forms
							// bind the same way.
							In = Global.ConvertToXPArrayList((int[]) vVal).ToArray();
						}
						else
						{
							In = (Object[]) vVal;
						}
						
						int lLength = In.Length;
						
						// IN lists must contain between 1 and 255 items.
						if (0 >= lLength)
						{
							ThrowException("Empty IN list found.", PT_E_GENERIC);
						}
						
						if (lLength > 255)
						{
							ThrowException("IN list exceeds maximum of 255 items.", PT_E_GENERIC);
						}
						
						XPStringBuilder valQuestionString = new XPStringBuilder();
						for (int j = 0; j < lLength; j++)
						{
							if (0 == valQuestionString.GetLength())
								valQuestionString.Append("?");
							else
								valQuestionString.Append(",?");
							
							Object value = In[j];
							arQueryParams.Add(value);
						}
						
						if (PROPID_UUID == nProp) // pp65811
						{
							filterBuf.Append("m.").Append(pProp.pszDBColumn).Append(" IN (").Append(valQuestionString.ToString()).Append(")");
						}
						else
						{
							filterBuf.Append(szPrefix).Append(pProp.pszDBColumn).Append(" IN (").Append(valQuestionString.ToString()).Append(")");
						}
						break;
					
					case 1 : 
					case 2 : 
					case 3 : 
					case 4 : 
					case 5 : 
					case 6 : 
					case 101 : 
					
					{
						// String properties allow only operators 1, 2 and 101. Ordering
						// comparisons on strings are rejected.
						if ((pProp.vtPropType == typeof(string)) && (2 != nOp) && (1 != nOp) && (101 != nOp))
						{
							ThrowException("Cannot do <,>,<=,>= operations with string properties and values.", PT_E_GENERIC);
						}
						
						String pszBuf = Global.GetOperatorString(nOp);
						
						if (101 == nOp && typeof(System.String) == pProp.vtPropType)
						{
							/*
								*   Case insensitive comparison of string values
								*/
							if (PROPID_UUID == nProp)
							{
								filterBuf.Append("LOWER(m.").Append(pProp.pszDBColumn).Append(") ").Append(pszBuf).Append(" ?");
							}
							else
							{
								filterBuf.Append("LOWER(").Append(szPrefix).Append(pProp.pszDBColumn).Append(") ").Append(pszBuf).Append(" ?");
							}
							
							// The value is lowercased to match the LOWER applied to the column.
							String szString = XPStringUtility.ToLowerCase((String) vVal);
							
							arQueryParams.Add(szString);
						}
						else
						{
							if (PROPID_UUID == nProp)
							{
								filterBuf.Append("m.").Append(pProp.pszDBColumn).Append(" ").Append(pszBuf).Append(" ?");
							}
							else
							{
								filterBuf.Append(szPrefix).Append(pProp.pszDBColumn).Append(" ").Append(pszBuf).Append(" ?");
							}
							
							arQueryParams.Add(vVal);
						}
						break;
					}
					
					case 7 : 
					case 8 : 
					
					{
						if ((pProp.vtPropType != typeof(System.String)) || !(vVal is String))
						{
							ThrowException("Cannot do CONTAINS operations with non-string properties and values.", PT_E_GENERIC);
						}
						
						if (PROPID_UUID == nProp)
						{
							filterBuf.Append("LOWER(m.").Append(pProp.pszDBColumn).Append(") ").Append(Global.GetOperatorString(nOp)).Append(" ?  {ESCAPE N'~'}");
						}
						else
						{
							filterBuf.Append("LOWER(").Append(szPrefix).Append(pProp.pszDBColumn).Append(") ").Append(Global.GetOperatorString(nOp)).Append(" ?  {ESCAPE N'~'}");
						}
						
						String szString;
						if (null == vVal)
						{
							szString = "";
						}
						else
						{
							String vValString = System.Convert.ToString(vVal);
							XPStringBuilder prepVal = new XPStringBuilder();
							// LIKE wildcards in the value are escaped with '~' to match the ESCAPE
							// clause before the value is wrapped in %.
							Global.PrepareLIKEStringParam(vValString, true, prepVal);
							szString = prepVal.ToString();
						}
						
						szString = XPStringUtility.ToLowerCase(szString);
						// The pattern matches the value anywhere, so "abc" becomes "%abc%".
						szString = "%" + szString + "%";
						arQueryParams.Add(szString);
						break;
					}
					
					case 9 : 
					case 10 : 
					
					{
						filterBuf.Append(szPrefix).Append(pProp.pszDBColumn).Append(" ").Append(Global.GetOperatorString(nOp));
						break;
					}
					
					default: 
						ThrowException("Filterop (" + nOp + ") not supported.", PT_E_INVALIDARG);
						break;
					} // switch
				
				// Clauses are combined with AND only; there is no OR.
				if (0 == buffer.GetLength())
				{
					buffer.Append(filterBuf.ToString());
				}
				else
				{
					buffer.Append(" AND ").Append(filterBuf.ToString());
				}
			}
			catch(XPException e)
			{
				// Only XPException is wrapped with the clause number. Other exceptions pass
				// through unchanged.
				throw ThrowException(e, "ParseQueryFilter error on clause #" + i, PT_E_GENERIC);
			}
		} // for(i = nClauses
				
		return bRetval;
	}//ParseQueryFilter
	
	/**
	 * 
	 */
	public virtual String GetDBTableName()
	{
		OpenCode.Assert(null != GetSchemaInfo());
		return GetSchemaInfo().GetDBTableName();
	}
	
	/**
	 * @return The DB view to perform security operations against.
	 */
	public virtual String GetDBViewName()
	{
		OpenCode.Assert(null != GetSchemaInfo());
		return GetSchemaInfo().GetDBViewName();
	}
	
	/**
	 * @return The name of the security database to bind against.
	 */
	public virtual String GetDBSecurityName()
	{
		OpenCode.Assert(null != GetSchemaInfo());
		return GetSchemaInfo().GetDBSecurityeName();
	}
	
	public virtual InternalSession GetInternalSession()
	{
		return m_InternalSession;
	}
	
	/*
	*    Overides that don't do anything by default -- for efficiency
	*/
	
	/**
	 * @return The class ID to match against the DB view. Subclasses may override this.
	 */
	public virtual int GetPermissionedClassID()
	{
		return GetManagedClassID();
	}
	
	/**
	 * @return The database security name to use on permission view.
	 */
	public virtual String GetPermissionedDBSecurityName()
	{
		return GetDBSecurityName();
	}
	
	
	/**
	 * This method returns the ID of the object with the supplied object name If there are multiple objects with the
	 * same name this method returns the ID of all the objects. The names are case-sensitive (i.e. "Shortcuts" is
	 * considered different from "shortcuts"). Note that this method returns object that the user has permission to
	 * access.
	 * 
	 * @param objectName The name of the object.
	 * @return An array of integers where integer represent the IDs of the objects found that match the supplied name.
	 */
	public virtual int[] LookupObjectIdFromName(String objectName)
	{
		/*
		*  Pass in our classid against which to query the names!
		*/
		int lManagedClassID = GetManagedClassID();
		
		ObjectIdFromNameCacheEntry pObjectIDFromNameEntry = ObjectIdFromNameCache.CACHE_INSTANCE.FindObjectSecure(objectName, lManagedClassID, m_InternalSession);
		
		int[] temp_ObjectIDs = pObjectIDFromNameEntry.GetObjectIds();
		return (int[]) temp_ObjectIDs;
	}


		public static String GetSQL(int nSQL)
		{

			switch (nSQL)
			{
				case 0 : 
					return CorePkgSQL.GetQuery("QUERY_ALL");

				case 1 : 
					return CorePkgSQL.GetQuery("QUERY_ALL_FOLDER_LEVEL_ACL_ONLY");
					
				case 2 : 
					return CorePkgSQL.GetQuery("QUERY_ALL_NONSECURE");
			
				case 3 : 
					return CorePkgSQL.GetQuery("QUERY_ADMIN_FOLDER");
			
				case 4 : 
					return CorePkgSQL.GetQuery("QUERY_ADMIN_FOLDER_FOLDER_LEVEL_ACL_ONLY");
				
				case 35:
					return CorePkgSQL.GetQuery("QUERY_ADMIN_FOLDER_FOLDER_LEVEL_ACL_ONLY2");
			
				case 5 : 
					return CorePkgSQL.GetQuery("QUERY_ADMIN_FOLDER_NONSECURE");
			
				case 6 : 
					return CorePkgSQL.GetQuery("SELECT_OBJECT");
				
				case 34:
					return CorePkgSQL.GetQuery("SELECT_OBJECT_NO_SECURITY_NO_MIGRATION");
			
				case 7 : 
					return CorePkgSQL.GetQuery("SELECT_OBJECT_FOLDER_LEVEL_ACL_ONLY");
			
				case 8 : 
					return CorePkgSQL.GetQuery("SELECT_OBJECT_PARTIAL_ACL");
			
				case 9 : 
					return CorePkgSQL.GetQuery("SELECT_OBJECT_EXISTS");
			
				case 10 : 
					return CorePkgSQL.GetQuery("SELECT_OBJECT_ACL");
			
				case 11 : 
					return CorePkgSQL.GetQuery("QUERY_USER_ACCESS");
			
				case 12 : 
					return CorePkgSQL.GetQuery("QUERY_USER_ACCESS_FOLDER_LEVEL_ACL_ONLY");
			
				case 13 : 
					return CorePkgSQL.GetQuery("DELETE_GROUP_ACL_ENTRY");
			
				case 14 : 
					return CorePkgSQL.GetQuery("DELETE_ALL_ACL_ENTRIES");
			
				case 15 : 
					return CorePkgSQL.GetQuery("INSERT_ACL_ENTRY");
			
				case 16 : 
					return CorePkgSQL.GetQuery("INSERT_OBJECT");
			
				case 17 : 
					return CorePkgSQL.GetQuery("DELETE_OBJECT");
			
				case 18 : 
					return CorePkgSQL.GetQuery("SELECT_OBJECT_PROPS");
			
				case 19 : 
					return CorePkgSQL.GetQuery("INSERT_OBJECT_PROPS");
			
				case 20 : 
					return CorePkgSQL.GetQuery("DELETE_OBJECT_PROPS");
			
				case 21 : 
					return CorePkgSQL.GetQuery("SELECT_OBJECT_BLOB");
			
				case 22 : 
					return CorePkgSQL.GetQuery("INSERT_OBJECT_BLOB");
			
				case 23 : 
					return CorePkgSQL.GetQuery("DELETE_OBJECT_BLOB");
			
				case 25 : 
					return CorePkgSQL.GetQuery("INSERT_ADMIN_FOLDER");
			
				case 26 : 
					return CorePkgSQL.GetQuery("INSERT_SEARCHABLE_STATUS_ROW");
			
				case 28 : 
					return CorePkgSQL.GetQuery("QUERY_OBJECT_NAME");
			
				case 27 : 
					return CorePkgSQL.GetQuery("SELECT_SUBQUERY_ORDERBY");
			
				case 29 : 
					return CorePkgSQL.GetQuery("SELECT_ADMIN_FOLDERID");
			
				case 30 : 
					return CorePkgSQL.GetQuery("SELECT_CHECK_DESCENDANT_LEVEL1_FOLDER");
			
				case 31 : 
					return CorePkgSQL.GetQuery("UPDATE_DEL_SEARCHABLE_STATUS_ROW");
			
				case 32 : 
					return CorePkgSQL.GetQuery("COUNT_SELECT");
			
				case 33 : 
					return CorePkgSQL.GetQuery("COUNT_SELECT_NON_SECURE");
			
				default : 
					// Constant 24 has no SQL and ends up here.
					throw PTBase.ThrowExceptionStatic("Internal Error: bad object manager SQL id.", PT_E_GENERIC);
			} // switch
		}

		public static bool IsMyPage(int lObjectID, int lClassID, int lParentFolderID)
	{
		if (514 != lClassID)
		{
			return false;
		}
		// Class 514 objects in negative folders are my pages.
		return 0 > lParentFolderID;
	}
	
	public static bool IsUnclassifiedObject(InternalSession spInternalSession, int lObjectID, int lClassID, int lParentFolderID)
	{
		bool bRetVal;
		
		// Verify the root folder specifically
		if (20 == lClassID && lObjectID == 2)
		{
			bRetVal = true;
		}
		else
		{
			// If the object is a direct descendent of the root folder, it's unclassified
			if (2 == lParentFolderID)
			{
				bRetVal = true;
			}
			else
			{
				// Otherwise do a recursive query to see if we have an ancestor that is a descendant of the root folder
				IOKDBCursor pCheckFolderQuery = spInternalSession.CreateCursor(GetSQL(PT_OBJECTMANAGER_SQL_SELECTCHECKDESCENDANTLEVEL1FOLDER));
				pCheckFolderQuery.SetInt(0, 2);
				pCheckFolderQuery.SetInt(1, lParentFolderID);
				
				IOKDBResultSet pCheckFolderResultSet = (IOKDBResultSet) pCheckFolderQuery.Open(1);
				bRetVal = pCheckFolderResultSet.IsEmpty()?false:true;
			}
		}
		
		return bRetVal;
	}

}//(PTBaseObjectManager)
}//(namespace)
