using System;
using System.Collections.Generic;
using System.IO;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.admin;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.community
{
	public class PTSiteMapFolder : PTBaseObject, IPTSiteMapFolder
	{
		#region Instance Variables
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTSiteMapFolder));
		public const int			GIDColumnNumber		= 6;
		private int					m_lParentFolderID;
		private string				m_strPath;
		private string				m_strGID;
		#endregion
		#region constructors
		public PTSiteMapFolder(IInternalManagedObjectServerContext serverContext, InternalSession session) :
			base(serverContext, session)
		{
			SetName("New Site Map Folder");
			SetDescription("");
			m_lParentFolderID = 0;
			m_strGID = "";
		}
		#endregion
		#region Serialize / Migrate

		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			base.Serialize(spBag, bStoring);
				
			if (bStoring)
			{
				int lClassID = GetClassID();
				PTBasePersist.PXINT_SAVE(spBag, "CLASSID", lClassID);
				int lDefaultOrderBy = 0; //no need to store this property since it is not meaningful anymore
				PTBasePersist.PXINT_SAVE(spBag, "PARENTFOLDERID", m_lParentFolderID);
				// DEFAULTORDERBY is still written as 0 so servers that expect the key can still
				// deserialize the bag.
				PTBasePersist.PXINT_SAVE(spBag, "DEFAULTORDERBY", lDefaultOrderBy);	//Still store the default order by so old servers can unserialize - bug 522437
				PTBasePersist.PXSTRING_SAVE(spBag, "GID", m_strGID);
			} 
			else 
			{
				int lClassID = GetClassID();
				lClassID = PTBasePersist.PXINT_LOAD(spBag, "CLASSID", lClassID);
				// A bag written by another class is rejected here, before any field is read from
				// it.
				OpenCode.Assert(lClassID == GetClassID());
				int lDefaultOrderBy = 0; //load this since it is stored but it is not used anymore
				m_lParentFolderID = PTBasePersist.PXINT_LOAD(spBag, "PARENTFOLDERID", m_lParentFolderID);
				lDefaultOrderBy = PTBasePersist.PXINT_LOAD(spBag, "DEFAULTORDERBY", lDefaultOrderBy);
				m_strGID = PTBasePersist.PXSTRING_LOAD(spBag, "GID", m_strGID);
			}
		}
		public override int GetClassID()
		{
			try
			{
				return PT_CLASSIDS.PT_SITEMAPFOLDER_ID;
			} 
			catch (Exception e) 
			{
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.GetClassID");
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		#endregion Serialize / Migrate

		#region Methods
		public virtual IPTSiteMapLink CreateLink()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();
					InternalSession ptOldIS		= GetInternalSession();

					int lSiteMapFolderID		= GetServerContext().GetObjectID();
					CheckForEditAccess(ptOldIS, lSiteMapFolderID);

					// generate the object id for our new link
					int lObjectID				= ptOldIS.GenerateObjectID(PT_CLASSIDS.PT_SITEMAPLINK_ID);

					// create the link
					PTSiteMapLink spSiteMapLink		= new PTSiteMapLink();
					spSiteMapLink.Init( lSiteMapFolderID, lObjectID, m_strGID, ptOldIS, true);

					return spSiteMapLink;
				}
			} 
			catch (Exception e) 
			{
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.CreateLink");
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		public virtual IPTSiteMapFolder CreateSubfolder(String bstrName, String bstrDesc)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();
					int lSiteMapFolderID		= GetObjectID();
					CheckForEditAccess(GetInternalSession(), lSiteMapFolderID);

					IPTSession ptSession		= GetInternalSession().GetSession();
					IPTObjectManager spSiteMapManager = ptSession.GetSiteMapFolders();

					IPTSiteMapFolder spParentSiteMapFolder = this;

					IPTSiteMapFolder folder = (IPTSiteMapFolder) spSiteMapManager.Create( spParentSiteMapFolder.GetAdminFolderID() );
					folder.SetName( bstrName );
					folder.SetDescription( bstrDesc );
					folder.SetParent( spParentSiteMapFolder );

					// The ACL must be copied before Store so the new folder is never saved without
					// the parent's rights plus the creator's full rights.
					SetACLToParentFolder( folder);

                    folder.Store();
					folder.UnlockObject();
					// The cached info for this folder is dropped so its subfolder list is
					// reloaded.
					SiteMapFolderInfoCache.CACHE_INSTANCE.RemoveObject(lSiteMapFolderID);

					return folder;
				}
			} 
			catch (Exception e) 
			{
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.CreateSubfolder", "bstrName", bstrName, "bstrDesc", bstrDesc);
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		private void SetACLToParentFolder( IPTSiteMapFolder spNewFolder)
		{
			IPTAccessList spNewACL		= spNewFolder.GetACL();

			//
			// Blow away the ACL and then copy the one for the parent folder...
			//

			spNewACL.ClearCompletely();

			IPTAccessList spParentACL	= GetACL();

			spNewACL.Merge(spParentACL);

			// Make sure to give current user UWR rights
			int nCurrentUserID			= GetInternalSession().GetSessionInfo().GetCurrentUserID();
			String cstrCurrentUserName	= GetInternalSession().GetSessionInfo().GetCurrentUserName();
			
			PTAccessList EntryBuilder = new PTAccessList();
			IPTAccessList spCurrentUserEntry	= EntryBuilder;
			// 15 is the full rights level granted to the creator, and this entry is read-only. It
			// is merged in where the inherited entry is full but editable, or is read-only but
			// lower.
			spCurrentUserEntry.Add(PT_CLASSIDS.PT_USER_ID, nCurrentUserID, 15, cstrCurrentUserName, -1, true);

			bool fFoundIt = false;
			// Only the first entry for the current user is adjusted; the loop breaks after it, so
			// any later duplicates stay as inherited.
			for (int i = 0; i < spNewACL.GetCount(); i++)
			{
				IPTAccessListEntry spEntry				= spNewACL.GetItem(i);
				if (PT_CLASSIDS.PT_USER_ID == spEntry.GetClassID() && nCurrentUserID == spEntry.GetObjectID())
				{
					//
					// Does the parent's ACL already give this user UWR rights?
					//
					if ( 15 == spEntry.GetAccessLevel() )
					{
						//
						// Is it read only?
						//
						if ( !spEntry.GetReadOnly() )
						{
							// delete it and replace with the UWR entry built above
							spNewACL.Remove(i);
							// The entry is merged after removing index i, which is only safe
							// because the loop breaks right after.
							spNewACL.Merge(spCurrentUserEntry);
						}
					}
					else
					{
						//
						// They don't have at least UWR rights.  If the entry is not read only,
						// erase it and insert a UWR entry with Read-Only false; otherwise merge
						// in the UWR entry built above.
						//
						if ( !spEntry.GetReadOnly() )
						{
							// Remove it and insert the UWR w/o readonly permision
							spNewACL.Remove(i);
							// A lower-level entry that is editable is replaced by a full-rights
							// entry that is not read-only.
							spNewACL.Add(PT_CLASSIDS.PT_USER_ID, nCurrentUserID, 15, cstrCurrentUserName, -1, false);
						}
						else
						{
							spNewACL.Merge(spCurrentUserEntry);
						}
					}

					fFoundIt = true;
					break;
				}
			}

			if (!fFoundIt)
			{
				// insert the one we just made to give the current user UWR permission.
				spNewACL.Add(PT_CLASSIDS.PT_USER_ID, nCurrentUserID, 15, cstrCurrentUserName, -1, false);
			}
		}
		// remove a link from this folder
		public virtual void DeleteLink(int lLinkObjectID)
		{
			// args: {lLinkObjectID}
			
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();
					InternalSession ptIS		= GetInternalSession();
					int lSiteMapFolderID		= GetServerContext().GetObjectID();
					CheckForEditAccess(ptIS, lSiteMapFolderID);

					IOKDBTransaction vContext = null;
					try
					{
						vContext = ptIS.BeginTrans();

						int nParam					= 0;
						String strDELETE_SITEMAP_LINK	= CommPkgSQL.GetQuery("SITEMAP_DELETE_LINK");
						IOKDBCommand command		= ptIS.CreateCommand( strDELETE_SITEMAP_LINK );
						command.SetInt(nParam++, lLinkObjectID);
						command.SetInt(nParam++, lSiteMapFolderID);
						int nRowsAffected			= command.Execute( vContext );
						ptIS.CommitTrans( vContext );
					} 
					catch (Exception)
					{
						ptIS.RollbackTrans( vContext );
						this.ThrowException("PTSiteMapFolder.DeleteLink: Unable to Delete Link.", PT_RESULTCODES.PT_E_FAIL);
					}

					SiteMapFolderInfoCache.CACHE_INSTANCE.RemoveObject(lSiteMapFolderID);
				}
			} 
			catch (Exception e) 
			{
				// Throw exception describing this error
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.DeleteLink", "lLinkObjectID", lLinkObjectID);
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		public virtual int GetFolderDepth()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					// For a GID in the form "/1/4/9/" there are four slashes, so the depth is 3.
					// An unstored folder's GID has not been completed by CheckHasBeenStored, so
					// its depth counts one less.
					return CountSlashes(m_strGID) - 1; //subtract one to account for own slash
				}
			} 
			catch (Exception e) 
			{
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.GetFolderDepth");
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		public virtual String GetGID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();
					return m_strGID;
				}
			} 
			catch (Exception e) 
			{
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.GetGID");
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		public virtual int GetParentFolderID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					// CheckHasBeenStored is skipped on purpose, so this works on objects with no
					// server context.
					return m_lParentFolderID; //Don't CheckHasBeenStored, GetServerContext fails for mobile portable objs
				}
			} 
			catch (Exception e) 
			{
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.GetParentFolderID");
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		// get the path for this folder object.
		public virtual String GetPath()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();

					// The path is computed lazily and cached; SetName keeps the cached copy up to
					// date instead of clearing it.
					if ( null == m_strPath || 0 == m_strPath.Length )
						m_strPath = QueryPath(GetInternalSession(), m_strGID);

					OpenCode.Assert( !m_strPath.Equals("") );
					return m_strPath;
				}
			} 
			catch (Exception e) 
			{
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.GetPath");
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		// get an IPTSiteMapLink by opening with the object id.
		public virtual IPTSiteMapLink OpenLink(int nObjectID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();
					InternalSession ptIS		= GetInternalSession();

					int lSiteMapFolderID		= GetServerContext().GetObjectID();
					CheckForReadAccess(ptIS, lSiteMapFolderID);

					
					String strOPEN_SITEMAP_LINK	= CommPkgSQL.GetQuery("SITEMAP_OPEN_LINK");
					IOKDBCursor cursor			= ptIS.CreateCursor( strOPEN_SITEMAP_LINK );
					cursor.SetInt(0, nObjectID);
					cursor.SetInt(1, lSiteMapFolderID);
					IOKDBResultSet resultset	= cursor.Open(-1);

					// At most one row is expected; no row means the link is not in this folder,
					// and the caller gets null rather than an exception.
					IOKDBRow row				= resultset.GetRow(0);
					String cstrGID, cstrName, cstrDesc, cstrLinkURL;
					int nLinkClassID, nLinkObjectID, nLinkPageID;
					if (null == row)
					{
						//null result to indicate no SiteMapLinks found for this folder
						return null;
					}
					else
					{
						cstrGID			= row.GetString("GID");
						cstrName		= row.GetString("Name");
						cstrDesc		= row.GetString("Description");
						cstrLinkURL		= row.GetString("LinkURL");
						nLinkClassID	= row.GetInt("LinkClassID");
						nLinkObjectID	= row.GetInt("LinkObjectID");
						nLinkPageID		= row.GetInt("LinkPageID");
					}

					PTSiteMapLink spSiteMapLink		= new PTSiteMapLink();
					// Pass false to say that we are NOT creating, but instead we are OPENING
					spSiteMapLink.Init( lSiteMapFolderID, nObjectID, cstrGID, ptIS, false);
					spSiteMapLink.SetName(cstrName);
					spSiteMapLink.SetDescription(cstrDesc);
					spSiteMapLink.SetLinkURL(cstrLinkURL);
					spSiteMapLink.SetLinkClassID(nLinkClassID);
					// Target IDs are set without verification so links can be opened while their
					// targets are still being migrated.
					spSiteMapLink.SetLinkObjectID(nLinkObjectID); //do not verify since the target may not be migrated yet 
					spSiteMapLink.SetLinkPageID(nLinkPageID);  // do not verify since the target may not be migrated yet

					return spSiteMapLink;
				}
			} 
			catch (Exception e) 
			{
				// Throw exception describing this error
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.OpenLink", "nObjectID", nObjectID);
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}

		// return all links in a folder, no ordering.
		public virtual IPTQueryResult QueryLinks()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();
					int lSiteMapFolderID		= GetServerContext().GetObjectID();

					IPTSession ptSession		= GetInternalSession().GetSession();
					// The cache entry is removed right before the cached open, so the links are
					// always re-read and never served stale.
					SiteMapFolderInfoCache.CACHE_INSTANCE.RemoveObject(lSiteMapFolderID);
					IPTSiteMapFolderManager spSiteMapFMgr = (IPTSiteMapFolderManager)ptSession.GetSiteMapFolders();

					IPTSiteMapFolderInfo folderInfo = spSiteMapFMgr.CachedOpenSiteMapFolderInfo(lSiteMapFolderID);
					IPTQueryResult spLinks = null;
					if (null != folderInfo)
						spLinks = folderInfo.QueryLinks();

					if (null == spLinks)
						return null;

					return spLinks;
				}
			} 
			catch (Exception e) 
			{
				// Throw exception describing this error
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.QueryLinks");
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		// Get all the child subfolders for this folder, get nested subfolders if bGetSubSub is true
		public virtual IPTQueryResult QuerySubfolders(bool bGetSubSub)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();
					// arguments
					// query only returns folders not bookmarks - never retrieve bookmarks
					// when you query subfolders or folders

					// spIS is valid
					IPTQueryResult spFolders	= InternalQuerySubfolders(GetInternalSession(), m_strGID, bGetSubSub, null);

					return spFolders;
				}
			} 
			catch (Exception e) 
			{
				// Throw exception describing this error
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.QuerySubfolders", "bGetSubSub", bGetSubSub);
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		// Same as above, except always query nested folders as well
		public virtual IPTQueryResult QuerySubfoldersRecursive()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CheckHasBeenStored();
					// arguments
					// query only returns folders not bookmarks.

					// spIS is valid.
					IPTQueryResult spFolders	= InternalQuerySubfoldersRecursive(GetInternalSession(), m_strGID, null);

					return spFolders;
				}
			} 
			catch (Exception e) 
			{
				// Throw exception describing this error
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.QuerySubfoldersRecursive");
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		// before initialization
		public virtual void SetParent(IPTSiteMapFolder pParentFolder)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					// The parent can be set only while m_lParentFolderID is 0; a second call
					// throws.
					CheckAlreadyInitialized();
					IPTSiteMapFolder spParentFolder	= pParentFolder;

					// Both checks test the same null value; neither adds a context check.
					if (null == spParentFolder)
						this.ThrowException("Invalid parent folder.", PT_RESULTCODES.PT_E_FAIL);

					if (null == spParentFolder)
						this.ThrowException("Invalid parent folder. Unable to get the server context", PT_RESULTCODES.PT_E_FAIL);

					m_lParentFolderID			= spParentFolder.GetObjectID();

					m_strGID					= spParentFolder.GetGID();
					// GID is of format "/objid1/objid2/objid3/" without own object id
					// this is different than GID in Process Pages
					// We Strip off that last '/' because we are going to be inserting our
					// own object id into this string and we want it to behave like a true
					// extension of the parent GID.
					m_strGID					= XPStringUtility.Substring(m_strGID, 0, m_strGID.Length - 1);
				}
			} 
			catch (Exception e) 
			{
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.SetParent", "pParentFolder", pParentFolder);
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
		public override void SetName(String bstrName)
		{
			lock (GetSynchronizeLock())
			{
				String cstrName			= XPStringUtility.Trim(bstrName);
				// The name is trimmed and limited to 63 characters, and newline, tab and backslash
				// are rejected. Brackets and '^' are then replaced, so two inputs can map to the
				// same stored name.
				Global.VerifyValidName(cstrName, 63, "\n\t\\");
				cstrName				= Global.Replace(cstrName, '[', '(');
				cstrName				= Global.Replace(cstrName, ']', ')');
				cstrName				= Global.Replace(cstrName, '^', '\'');

				// Did the name change?
				if ( 0 == GetName().CompareTo( cstrName ) )
					return;
				logger.Info("old name = {0}, new name = {1}, name is changed",GetName(), cstrName);
				base.SetName(cstrName);
    
				SetDirty(true);
    
				// if we have a cached path, then update it to reflect our new name..
				if ( null != m_strPath && !m_strPath.Equals("") )
				{
					XPArrayList spPathStringArray	= new XPArrayList();
            
					// Parse path string into array
					PTAdminCatalog.ParseFolderPath(m_strPath, spPathStringArray);
            
					XPStringBuilder sbNewPath		= new XPStringBuilder();
            
					// Every element except the last one, the old name, is kept; the new name is
					// then appended after a backslash.
					for( int i = 0; i < spPathStringArray.GetSize() - 1; i++ )
					{
						sbNewPath.Append( spPathStringArray.GetElement(i) );
					}
					sbNewPath.Append( "\\" ).Append( cstrName );
					m_strPath						= sbNewPath.ToString();
				}
			}
		}

		
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			IPTMigrationElement spME;
			bool	fMustLoadChildren = true;
			try
			{
				lock (GetSynchronizeLock())
				{
					spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					
					fMustLoadChildren = true;	// always include links
					ExportBasic(spME, pMigrationConfigBag);
					// the basic info begins a complex element, so we now add our member
					//   variables to that element.... 
					spME.BeginComplexElement("PTSITEMAPFOLDER",fMustLoadChildren);

					// FILL IN m_lParentFolderID
					MigrationReference omParentFolderRef = new MigrationReference(1, PT_CLASSIDS.PT_SITEMAPFOLDER_ID, m_lParentFolderID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "PARENTFOLDERID", omParentFolderRef);

					// FILL IN m_strGID
					String strGID			= m_strGID;
					// The exported GID replaces each numeric ID with that folder's UUID, e.g.
					// "/1/4/" becomes "/uuidA/uuidB/". Numeric IDs are not portable between
					// installations.
					XPStringBuilder sbNew	= new XPStringBuilder("/");

					XPStringTokenizer cTok	= new XPStringTokenizer(strGID,"/");
					while (cTok.HasMoreTokens())
					{
						String strTok		= cTok.GetNextToken();
						int lID				= XPConvert.ToInteger(strTok);
						String strUUID		= PTMigrationManager.RetrieveObjectUUID(GetInternalSession(), PT_CLASSIDS.PT_SITEMAPFOLDER_ID, lID);

						if (null == strUUID)
						{
							// A segment with no UUID fails the whole export, so a partly converted
							// GID is never written.
							this.ThrowException("PTSiteMapFolder.Export(): found invalid entry while trying to migrate GID.", PT_RESULTCODES.PT_E_UNEXPECTED);
						}

						sbNew.Append( strUUID );
						sbNew.Append( "/" );
					}

					MigrationHelpers.PXSTRING_SAVE(spME, "GID", sbNew.ToString());

					// Query the subfolder list
					IPTQueryResult spSubFolderList	= QuerySubfolders(false);
					int nSubFolderCount	= spSubFolderList.RowCount();
					MigrationReference[] refArray = new MigrationReference[nSubFolderCount];
					for(int i = 0; i < spSubFolderList.RowCount(); i++)
					{
						// Column 1 of the subfolder result is the object ID, after the rights
						// column at 0.
						refArray[i] = new MigrationReference(33, PT_CLASSIDS.PT_SITEMAPFOLDER_ID, spSubFolderList.ItemAsInt(i, 1));
					}
					MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "SITEMAPSUBFOLDERS", refArray);

					// Query the links list
					IPTQueryResult spSiteMapFolderLinks	= QueryLinks();
					int nLinkCount	= spSiteMapFolderLinks.RowCount();
					MigrationHelpers.PXINT_SAVE(spME, "NUMSITEMAPLINKS", nLinkCount);

					for(int i = 0; i < nLinkCount; i++)
					{
						// Open the link
						IPTSiteMapLink	spSiteMapLink	= OpenLink(spSiteMapFolderLinks.ItemAsInt(i, 1));

						// Cat up a link name
						String strLinkName	= XPFormat.Format("PTSITEMAPLINK_{0}", i);

						// Begin the nested element
						spME.BeginComplexElement(strLinkName, fMustLoadChildren);
						
						// Save the fields to the nested element
						int marClass=1;
						int linkClass=PT_CLASSIDS.PT_SITEMAPFOLDER_ID;
						int pageLinkClass=PT_CLASSIDS.PT_PAGE_ID;

						String cstrName			= "";
						String cstrDescription	= "";
						String cstrLinkURL		= "";
						int nLinkClassID		= 0;
						int nLinkObjectID		= 0;
						int nParentFolderID		= 0;
						int nLinkPageID			= 0;
						
						cstrName			= spSiteMapLink.GetName();
						MigrationHelpers.PXSTRING_SAVE(spME, "NAME", cstrName);
						
						cstrDescription		= spSiteMapLink.GetDescription();
						MigrationHelpers.PXSTRING_SAVE(spME, "DESCRIPTION", cstrDescription);

						nParentFolderID		= spSiteMapLink.GetParentFolderID();
						MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, 
							"PARENTFOLDERID", new MigrationReference(marClass, linkClass, nParentFolderID));
						
						nLinkClassID		= spSiteMapLink.GetLinkClassID();
						nLinkObjectID		= spSiteMapLink.GetLinkObjectID();
						MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, 
							"OBJECT_UUID", new MigrationReference(marClass, nLinkClassID, nLinkObjectID));

						nLinkPageID			= spSiteMapLink.GetLinkPageID();
						MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, 
							"PAGEID", new MigrationReference(marClass, pageLinkClass, nLinkPageID));

						cstrLinkURL			= spSiteMapLink.GetLinkURL();
						MigrationHelpers.PXSTRING_SAVE(spME, "LINKURL", cstrLinkURL);


						// End the nested element
						spME.EndComplexElement(strLinkName);

					}

					spME.EndComplexElement("PTSITEMAPFOLDER");
				}
			} 
			catch (Exception e) 
			{
				// Throw exception describing this error
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.Export", "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
			return spME;
		}

		public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			bool	fMustLoadChildren = false;
			try
			{
				lock (GetSynchronizeLock())
				{
					fMustLoadChildren = false;
					ImportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement("PTSITEMAPFOLDER", fMustLoadChildren);

					// IMPORT m_lParentFolderID
					// parent folder migration bug - fix Date: 6/25/2003  bug#:479490  
					// If a parent folder was migrated, reset the GID and attach this folder to it
					MigrationReference omParentFolderRef = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "PARENTFOLDERID");
					int nParentFolderID = omParentFolderRef.GetObjectID();
					// A nonzero parent reference means the parent exists here, so the GID is reset
					// and rebuilt from it. SetParent requires the parent ID to be 0 first.
					if ( ! ( 0 == nParentFolderID )	)
					{
						m_lParentFolderID			= 0;
						m_strGID					= "";

						PTSiteMapFolderManager spManager = (PTSiteMapFolderManager)GetInternalSession().GetSession().GetSiteMapFolders();
						if ( null !=  spManager )
						{
							IPTSiteMapFolder parent = (IPTSiteMapFolder)spManager.Open(nParentFolderID, false);
							SetParent( parent );
						}
						else
						{
							ThrowException("Invalid parent folder ID. Unable to open the specified sitemap folder from the sitemap folder manager.", PT_RESULTCODES.PT_E_FAIL);
						}
					}

					// With a SERVERONLY_LOCK, both the GID conversion and the link creation are
					// skipped.
					if (!( PT_LOCKSTATES.PT_NOLOCKINGREQUIRED == GetServerContext().GetLockState() )) // ignore if we are doing SERVERONLY_LOCK
					{
						// GID is complex - IMPORT m_strGID
						String strGID			= MigrationHelpers.PXSTRING_LOAD(spME, "GID", "");
						XPStringBuilder sbNew	= new XPStringBuilder("/");

						XPStringTokenizer cTok	= new XPStringTokenizer(strGID,"/");
						while (cTok.HasMoreTokens())
						{	
							try
							{
								String strTok			= cTok.GetNextToken();
								String strUUID			= strTok;
								int[] oaLookup			= PTMigrationManager.UUIDToObjectIDHelper(GetInternalSession(), strUUID);
								
								if (null == oaLookup)
								{
									logger.Warn("PTSiteMapFolder.Import(): Could not construct actual GID for migrated GID {0}", strGID);
									// If any UUID cannot be resolved, the GID becomes empty rather
									// than partial, and CheckHasBeenStored later turns it into
									// "/id/".
									sbNew				= new XPStringBuilder("");	// Reset SB
									break;
								}

								// Element 1 of the lookup result holds the local object ID.
								int lID					= oaLookup[1];
								sbNew.Append( lID );
								sbNew.Append( "/" );
							}
							catch (Exception e2)
							{
								logger.Warn(e2, "PTSiteMapFolder.Import(): Could not construct actual GID for migrated GID {0}", strGID);
								sbNew				= new XPStringBuilder("");	// Reset SB
								break;
							}
						}
						m_strGID		= sbNew.ToString();

						// CREATE LINKS - IMPORT m_boxLinks
						IPTSiteMapFolder	spSiteMapFolder	= this;
						int nLinkCount					= 0;
						if ( spME.ChildElementExists("NUMSITEMAPLINKS") )
							nLinkCount = MigrationHelpers.PXINT_LOAD(spME, "NUMSITEMAPLINKS", nLinkCount);
						for(int i = 0; i < nLinkCount; ++i)
						{
							try
							{
								// Cat up a link name
								String strLinkName	= XPFormat.Format("PTSITEMAPLINK_{0}", i);

								// Begin the nested element
								spME.BeginComplexElement(strLinkName, fMustLoadChildren);
						
								// Open the nested element
								int marClass=1;
								int linkClass=PT_CLASSIDS.PT_SITEMAPFOLDER_ID;
								int objectLinkClass=PT_CLASSIDS.PT_SITEMAPLINK_ID;
								int pageLinkClass=PT_CLASSIDS.PT_PAGE_ID;

								String cstrName			= "";
								String cstrDescription	= "";
								String cstrLinkURL		= "";
								int nLinkClassID	= 0;
								int nLinkObjectID	= 0;
								int nLinkParentFolderID	= 0;
								int nLinkPageID		= 0;

								// Create the link
								IPTSiteMapLink	spSiteMapLink = spSiteMapFolder.CreateLink();
						
									
								// Squire away the fields
								cstrName			= MigrationHelpers.PXSTRING_LOAD(spME, "NAME", cstrName);
								spSiteMapLink.SetName( cstrName );

								cstrDescription		= MigrationHelpers.PXSTRING_LOAD(spME, "DESCRIPTION", cstrDescription);
								spSiteMapLink.SetDescription( cstrDescription );

								omParentFolderRef	= MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "PARENTFOLDERID");
								marClass			= omParentFolderRef.GetDependencyType();
								linkClass			= omParentFolderRef.GetClassID();
								nLinkParentFolderID	= omParentFolderRef.GetObjectID();
								int current_folderid = (GetServerContext()).GetObjectID();
								// A parent ID of 0 means the reference did not resolve, so the
								// link is attached to this folder.
								if(nLinkParentFolderID == 0)
									nLinkParentFolderID = current_folderid;
								spSiteMapLink.SetParentFolderID( nLinkParentFolderID );

								MigrationReference omObjectLink	= MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "OBJECT_UUID");
								marClass			= omObjectLink.GetDependencyType();
								nLinkClassID		= omObjectLink.GetClassID();
								nLinkObjectID		= omObjectLink.GetObjectID();
								spSiteMapLink.SetLinkClassID( nLinkClassID );
								spSiteMapLink.SetLinkObjectID( nLinkObjectID );

								MigrationReference omPageLink	= MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "PAGEID");
								pageLinkClass		= omPageLink.GetClassID();
								nLinkPageID			= omPageLink.GetObjectID();
								spSiteMapLink.SetLinkPageID( nLinkPageID );

								cstrLinkURL			= MigrationHelpers.PXSTRING_LOAD(spME, "LINKURL", cstrLinkURL);
								spSiteMapLink.SetLinkURL( cstrLinkURL );

								spSiteMapLink.Store();
								// End the nested element
								spME.EndComplexElement(strLinkName);
							}
							catch (XPException e2)
							{
								IPTSiteMapFolder cspSiteMapFolder = (IPTSiteMapFolder)this;

								String cstrSiteMapFolderName	= cspSiteMapFolder.GetName();

								Object[] oArgs	= {i, cstrSiteMapFolderName};
								String strMsg	= XPFormat.Format("CPTSiteMapFolder::Import(): Could not create nested SiteMapLink child {0} in folder {1}", oArgs);

								logger.Error(e2, strMsg);
								// The first failing link stops the import of all later links, and
								// links already stored are kept.
								break;
							}
						}
					}

					spME.EndComplexElement("PTSITEMAPFOLDER");
				}
			} 
			catch (Exception e) 
			{
				// Throw exception describing this error
				String strErrDesc = Global.DescribeFuncForError(e, "PTSiteMapFolder.Import", "spME", spME, "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn (e, strErrDesc);
				throw XPException.GetInstance(strErrDesc, e);
			}
		}
	#endregion
		#region Internal Methods

		private void CheckHasBeenStored()
		{
			if (0 == GetObjectID())
			{
				ThrowException("The site map folder must be stored before taking this action.", PT_RESULTCODES.PT_E_FAIL);
			}

			// A GID without a trailing '/' does not yet hold this folder's own object ID,
			// so add it here. - bug 609551
			int nIndexOfLastSlash = XPStringUtility.LastIndexOf(m_strGID, '/');
			// The GID needs its own ID added when it is empty or does not end in '/'. SetParent
			// leaves it in that state, e.g. parent "/1/4/" becomes "/1/4", and the first check
			// after storing turns it into "/1/4/9/".
			if ((nIndexOfLastSlash != m_strGID.Length - 1) || (0 == m_strGID.Length))
				m_strGID = AddObjectIDToGID(m_strGID, GetObjectID());
		}

		private void CheckAlreadyInitialized()
		{
			if (m_lParentFolderID > 0)
			{
				this.ThrowException("Attempting to initialize a site map folder that has already been initialized.", PT_RESULTCODES.PT_E_FAIL);
			}
		}

		public static string AddObjectIDToGID(String strParentGID, int lObjectID)
		{
			//WARN: Detect whether lObjectID has already been added, see bug 603488
			String strInterstitial = "/" + lObjectID + "/";
			// Adding the ID is skipped when "/id/" already occurs anywhere in the GID, so calling
			// this twice cannot produce "/1/4/9/9/".
			if (0 <= XPStringUtility.IndexOf(strParentGID, strInterstitial))
			{
				logger.Info("PTSiteMapFolder::AddObjectIDToGID: already added the object ID to the GID.  Will skip adding it.");
				return strParentGID; //return without adding
			}

			String strDynamicGID;
			// An empty parent GID yields "/id/" rather than "/" + "/id/", which keeps top-level
			// GIDs in the same single-slash form.
			if ("" == strParentGID)
			{
				strDynamicGID = "/" + lObjectID + "/";
			} 
			else 
			{
				strDynamicGID = strParentGID + "/" + lObjectID + "/";
			}
			return strDynamicGID;
		}

		private static bool CheckForEditAccess(InternalSession spInternalSession, int lSiteMapFolderID)
		{
			PTSiteMapFolderManager spSMFolderManager = new PTSiteMapFolderManager( spInternalSession );
			int accessLevel = spSMFolderManager.CheckUserAccessToSingleObject(spInternalSession, lSiteMapFolderID );
			// 7 is the lowest access level accepted for edit operations, while read needs only 1.
			// The method never returns false; it either returns true or throws.
			if ( 7 <= accessLevel )
				return true;
			else
				throw PTBase.ThrowExceptionStatic("You do not have permission to edit this site map folder.", PT_RESULTCODES.PT_E_ACCESSDENIED);
		}
		private static bool CheckForReadAccess(InternalSession spInternalSession, int lSiteMapFolderID)
		{
			PTSiteMapFolderManager spSMFolderManager = new PTSiteMapFolderManager( spInternalSession );
			int accessLevel = spSMFolderManager.CheckUserAccessToSingleObject(spInternalSession, lSiteMapFolderID );
			if ( 1 <= accessLevel )
				return true;
			else
				throw PTBase.ThrowExceptionStatic("You do not have permission to read this site map folder.", PT_RESULTCODES.PT_E_ACCESSDENIED);
		}

		// internal method to do the actual query for subfolders
		public static IPTQueryResult InternalQuerySubfolders(InternalSession spIS, String cstrGID, bool bGetSubSub, IOKDBTransaction vTransContext)
		{
			int[] columnRules	= {PT_PROPIDS.PT_PROPID_ACCESSLEVEL
									 ,PT_PROPIDS.PT_PROPID_OBJECTID
									  ,PT_PROPIDS.PT_PROPID_NAME
										,PT_PROPIDS.PT_PROPID_DESCRIPTION
										  ,PT_PROPIDS.PT_PROPID_OWNERID
											,PT_PROPIDS.PT_PROPID_FOLDERID
											 ,PT_PROPIDS.PT_PROPID_SITEMAP_GID
											  ,PT_PROPIDS.PT_PROPID_CLASSID};
			XPStringBuilder sbLIKE			= new XPStringBuilder();
			// The first pattern matches GIDs at least one level below the base, and the second
			// pattern is used to exclude GIDs deeper than one level, or deeper than two levels
			// when bGetSubSub is set. In PrepareLIKEStringParam, '*' works as the wildcard.
			Global.PrepareLIKEStringParam(cstrGID + "*/*", true, sbLIKE);
			String strGID					= sbLIKE.ToString();

			sbLIKE							= new XPStringBuilder();
			if (bGetSubSub)
				Global.PrepareLIKEStringParam(cstrGID + "*/*/*/*", true, sbLIKE);
			else
				Global.PrepareLIKEStringParam(cstrGID + "*/*/*", true, sbLIKE);
			String strNotGID				= sbLIKE.ToString();
			IOKDBCursor cursor				= spIS.CreateCursor(  CommPkgSQL.GetQuery("SITEMAP_QUERY_SUB_FOLDERS"));
			cursor.SetString( 0, strGID );
			cursor.SetString( 1, strNotGID );
			cursor.SetInt( 2, spIS.GetSession().GetSessionInfo().GetCurrentUserID() );
			IOKDBResultSet resultset		= cursor.Open(vTransContext, -1);
			Object[][] arResults			= Global.InvertToPortalResultSet(resultset);
			//replace the GID column with a computed folder 'depth' value, based on 
			//the base folder GID and each subfolder GID by the count of forward slashes.
			if (null != arResults)
			{
				// Rows are read from arResults[0] because InvertToPortalResultSet returns the
				// result column-major, indexed first by column and then by row.
				int nRows				= arResults[0].Length;
				for (int i = 0; i < nRows; i++)
				{
					// Column 6 is the GID column, matching GIDColumnNumber, and it is overwritten
					// in place with a relative depth. Callers therefore get an int in that column,
					// not the GID string.
					Object wstrGID		= arResults[6][i];
					if (null != wstrGID)
					{
						wstrGID			= ComputeDepthFromGID(cstrGID, (String) wstrGID);
						arResults[6][i]	= wstrGID;
					} 
					else 
					{
						throw PTBase.ThrowExceptionStatic("PTSiteMapFolder::InternalQuerySubfolders: Invalid GID value - either null or empty.", PT_RESULTCODES.PT_E_FAIL);
					}
				}

			}
			PTLocalizedStrings.LocalizeColumnInArray(arResults, PT_CLASSIDS.PT_SITEMAPFOLDER_ID, 
				1 /*ObjectName*/, 4 /*ADMINFOLDERID*/, 2 /*ObjectDesc*/, 3 /*UserID*/, spIS);
			IPTQueryResult tRes		= new PTQueryResult(columnRules, arResults);
			return tRes;
		}

		// just call the version of InternalQuerySubfolders that returns nested folders too
		private static IPTQueryResult InternalQuerySubfoldersRecursive(InternalSession ptIS, String strGID, 
			IOKDBTransaction objTransContext)
		{
			// Here SQL's '%' is used directly rather than PrepareLIKEStringParam, so any
			// descendant at any depth matches.
			String cstrGID			= strGID + "%/%";

			//RECURSIVE FOLDER QUERY - recursively find all the subfolders that are descendants of the current folder
			String strQuery			= CommPkgSQL.GetQuery("SITEMAP_QUERY_SUBFOLDERS_RECURSIVE");
			IOKDBCursor cursor		= ptIS.CreateCursor(strQuery);
			cursor.SetString( 0, cstrGID );
			IOKDBResultSet resultSet= cursor.Open(objTransContext, -1);
			Object[][] arResults	= Global.InvertToPortalResultSet(resultSet);

			int[] columnRules		= {PT_PROPIDS.PT_PROPID_OBJECTID};
			IPTQueryResult tRes		= new PTQueryResult(columnRules, arResults);
			return tRes;
		}
		
		// Computes the depth of a subfolder relative to its base folder
		private static int ComputeDepthFromGID(String cstrBaseGID, String cstrSubGID)
		{
			int numBaseSlashes		= CountSlashes(cstrBaseGID);
			int numSubSlashes		= CountSlashes(cstrSubGID);
			// A direct child, e.g. base "/1/4/" and sub "/1/4/9/", gives 4 - 3 = 1.
			return numSubSlashes - numBaseSlashes;
		}

		// Compute the path of the site map folder object based on its GID and name 
		private string QueryPath(InternalSession ptIS, string strGID)
		{
			// Parse the GID to get IDs
			int lSlashes			= CountSlashes(strGID);
			// Two or fewer slashes means the folder has no ancestors, so the path is just its own
			// name; the root's GID "//" and a top-level GID such as "/5/" both land here.
			if (lSlashes <= 2) //the root folder's GID is just "//"
			{
				return base.GetName();
			}

			XPArrayList aIDs		= new XPArrayList();
			XPStringTokenizer st	= new XPStringTokenizer(strGID, "/");
			while(st.HasMoreTokens())
			{
				int lGID			= XPConvert.ToInteger(st.GetNextToken());
				// Tokenizing stops at this folder's own ID, so only ancestors are collected and
				// the own name is appended once at the end.
				if(lGID == GetObjectID())
                    break;
				aIDs.Add(lGID); 
			}

			XPStringBuilder sb			= new XPStringBuilder();
			for(int i=0; i < aIDs.GetSize(); i++)
			{
				sb.Append("?,");
			}

			// Drops the trailing comma so the list of "?" placeholders matches the number of
			// ancestor IDs, e.g. three IDs give "?,?,?" and not "?,?,?,".
			String strLastIndOfComma	= XPStringUtility.Substring(sb.ToString(), 0, sb.GetLength()-1);
			int lCount=0;
			String strQuery				= CommPkgSQL.GetQuery("SITEMAP_GET_PARENT_NAMES");
			strQuery					= Global.ReplaceTokens(strQuery, strLastIndOfComma);
			IOKDBCursor csr				= ptIS.CreateCursor(strQuery);

			for(int i=0; i < aIDs.GetSize(); i++)
			{
				csr.SetInt(lCount++, XPConvert.ToInteger(aIDs.GetElement(i)));
			}
			IOKDBResultSet rs			= csr.Open(-1);

			XPStringBuilder aPathBld	= new XPStringBuilder();
        
			String strLocale			= ptIS.GetIntlLanguage();
			
			// The result rows come back in no guaranteed order, so each ancestor ID is matched
			// against every row to rebuild the path in GID order, root first.
			for(int i=0; i < aIDs.GetSize(); ++i)
			{
				int lGID				= XPConvert.ToInteger(aIDs.GetElement(i));
				// loop over the results and put it in the right order to build the path
 				for (int j=0; j < rs.GetNumRows() ;++j)
				{
					IOKDBRow vRow		= rs.GetRow(j);
					String strName		= vRow.GetString(0);
					int lResGID			= vRow.GetInt(1);

					if (null != strName && !strName.Equals("") && 0 != lResGID)
					{
						String strCurName = strName;

						// Did we find the name we are looking for
						if ( lResGID == lGID )
						{
							// localize!
							String strLocName = PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(
								ptIS, PT_CLASSIDS.PT_SITEMAPFOLDER_ID, lResGID, 0, strLocale);
							if(null != strLocName && strLocName.Length != 0)
								strCurName = strLocName;

							// The first ancestor starts the path with no leading separator, so a
							// GID "/1/4/9/" for folder 9 gives "Root\Sub\Name".
							if(i == 0)
							{
								aPathBld.Append(strCurName);
							}
							else
							{
								aPathBld.Append("\\").Append(strCurName); 
							}
						
							// advance i.
							break;
						}
					}
					else
					{
						// Any row with an empty name or a zero ID aborts the whole path build,
						// even if it belongs to an ancestor that is not being matched right now.
						this.ThrowException("PTSiteMapFolder.QueryPath: Invalid parent folder name or id - either null or empty.", PT_RESULTCODES.PT_E_FAIL);
					}
				}
			}
        
			// Add our own name to the tail.
			String strName2				= base.GetName();
			String strLocName2			= PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(
				ptIS, PT_CLASSIDS.PT_SITEMAPFOLDER_ID, base.GetObjectID(), 0, strLocale);
			if (null != strLocName2 && strLocName2.Length != 0)
				strName2				= strLocName2;

			// The own name always follows a backslash, which relies on at least one ancestor
			// having been appended before it.
			aPathBld.Append("\\").Append(strName2);

			return aPathBld.ToString();
		}
		private static int CountSlashes(String cstrGID)
		{
			int count	= 0;
			// A null GID throws here; the callers rely on m_strGID being initialized to "".
			int length	= cstrGID.Length;
			for (int i=0; i < length; ++i)
			{
				char chr = XPStringUtility.CharAt(cstrGID, i);
				if (chr == '/')
					count++;
			}
			return count;
		}
	#endregion
	}
}
