/*
 * Manages site map folders as stored objects, hooking into the base object manager's validate,
 * store, delete and clone steps to keep each folder's GID path, its links and the shared info
 * cache consistent. OnValidateStore saves the incoming GID in m_bstrGID for OnStore, which
 * rewrites it through AddObjectIDToGID unless m_bNewlyCreatedByCloning, set in OnClone and cleared
 * in OnCloneAfterStore, is true. MoveFolder and RecursiveDelete work through the session's site
 * map folder object manager. ReplaceOriginalSMFolderIDsInGIDs rewrites the GIDs and parent IDs of
 * cloned folders from an original-to-clone ID table. A GID is a slash-delimited path of folder
 * IDs, so moves rewrite GIDs by string prefix in SQL.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;

namespace com.dalrilia.server.impl.community
{
    /// <summary>
    /// Object manager for site map folders; lifecycle hooks are called by PTBaseObjectManager, and
    /// the public methods add folder-specific operations.
    /// </summary>
    public class PTSiteMapFolderManager : PTBaseObjectManager, IPTSiteMapFolderManager
	{
        private const int E_FAIL = -2147467259;

        /// <summary>
        /// Written by OnValidateStore and read by the following OnStore, so these two calls must
        /// run in that order on the same instance.
        /// </summary>
        private string m_bstrGID;
        /// <summary>
        /// True only between OnClone and OnCloneAfterStore; while set, OnStore leaves the GID
        /// alone.
        /// </summary>
        private bool m_bNewlyCreatedByCloning = false;

        /// <summary>
        /// One schema instance shared by every manager and returned by GetSchemaInfo.
        /// </summary>
        private static readonly OMSiteMapFolderSchema OMSCHEMA = new OMSiteMapFolderSchema();
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(com.dalrilia.server.impl.community.PTSiteMapFolderManager));

        public PTSiteMapFolderManager(InternalSession internalSession) : base(internalSession) {}
        
        //This function instantiates a SiteMapFolder which is derived from IXPDispatch     
        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, com.dalrilia.server.impl.core.InternalSession session)
        {
            // The property bag is ignored; every managed instance is a new PTSiteMapFolder bound
            // to the given context and session.
            return new PTSiteMapFolder(serverContext, session);
        }

        protected override void OnCreateObject(int nObjID, PTBaseObject spSC) 
        {
        }

        /// <summary>
        /// Deletes the folder's link rows inside the caller's transaction; on failure the whole
        /// transaction is rolled back and E_FAIL is raised, then the folder is evicted from the
        /// info cache.
        /// </summary>
        protected override void OnDelete(int nSiteMapFolderID, IOKDBTransaction vTransContext)
        {
            try
            {
                int sliParamFolderID = 0;
                IOKDBCommand sqlcmd;
                string strQuery = CommPkgSQL.GetQuery("SITEMAP_OM_DELETE_FOLDER_LINKS");
                sqlcmd = GetInternalSession().CreateCommand(strQuery);
                // The query takes the folder ID as its only parameter, at index 0.
                sqlcmd.SetInt(sliParamFolderID++, nSiteMapFolderID);
                sqlcmd.Execute(vTransContext);
            }
            catch (Exception)
            {
                GetInternalSession().RollbackTrans(vTransContext);
                ThrowException("PTSiteMapFolderManager::OnDelete: Unable to delete Site Map Folder Links.", E_FAIL);
            }

            //Remove the folder of the object from the sitemapfoldercache
            SiteMapFolderInfoCache.CACHE_INSTANCE.RemoveObject(nSiteMapFolderID);
        }

        protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
        {
            spBag.ReadAsInt("PARENTFOLDERID");
            spBag.ReadAsString("NAME");
            // A missing GID becomes "" so OnStore can call CompareTo on it.
            m_bstrGID = spBag.ReadAsString("GID");
            if (null == m_bstrGID)
            {
                m_bstrGID = "";
            }

            // Base validation runs after the GID has been captured.
            base.OnValidateStore(nObjectID, spBag, bNewObject);
        }

        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            //get the setProperty parameter -- update the GID.
            //only need to update the GID of a new object or of a moved object
            if (!m_bNewlyCreatedByCloning)
            {
                try
                {
                    // Compares the GID from validation with the one returned by AddObjectIDToGID
                    // for this object ID, and writes only when they differ.
                    string strNewGID = m_bstrGID;

                    //get the new GID
                    string strGID = PTSiteMapFolder.AddObjectIDToGID(strNewGID, nObjectID);

                    //if the gid changed, update
                    if (strNewGID.CompareTo(strGID) != 0)
                    {
                        logger.Info("PTSiteMapFolderManager::OnStore: " +
                            "Updating the GID because it is a new site map folder, or it was moved.");

                        //call the update query
                        int i = 0;
                        IOKDBCommand sqlCommand;
                        string combo = CommPkgSQL.GetQuery("SITEMAP_OM_UPDATE_SITEMAP_GID");
                        sqlCommand = GetInternalSession().CreateCommand(combo);
                        sqlCommand.SetString(i++, strGID);
                        sqlCommand.SetInt(i++, nObjectID);
                        int sliRowcount = sqlCommand.Execute(vTransContext);
                        // The update targets this object's own row, so exactly one row is
                        // expected.
                        OpenCode.Assert(sliRowcount == 1);
                    }
                }
                catch (Exception)
                {
                    // A failure rolls back the caller's whole transaction, including the object
                    // store it belongs to.
                    GetInternalSession().RollbackTrans(vTransContext);
                    ThrowException("PTSiteMapFolderManager::OnStore: Unable to update the GID for the new site map folder.  Did not create the new folder.", E_FAIL);
                }
            }

            //after the sitemapfolder modified, need to remove the sitemapfolder from the cache
            if (false == bNewObject)
            {
                // Only existing folders are evicted, so the next PTSiteMapFolderInfo read reloads
                // changed values.
                SiteMapFolderInfoCache.CACHE_INSTANCE.RemoveObject(nObjectID);
            }
        }

        //	No override for OnCreateShortcut needed (copy behavior from PTObjectCommon)

        public virtual object[] RecursiveDelete(int lSiteMapFolderID)
        {
            try
            {

                IPTObjectManager sitemapfolders = GetInternalSession().GetSession().GetSiteMapFolders();

                if (null == sitemapfolders)
                {
                    ThrowException("PTSiteMapFolderManager::RecursiveDelete: Unable to get the object manager.", E_FAIL);
                }

                //1. open the object and do recursive query to get all the id of sitemapfolder and subsitemapfolders.
                IPTSiteMapFolder smfParent = null;
                // Opened with false, and no UnlockObject follows here, whereas MoveFolder opens
                // with true and unlocks both folders on every path.
                smfParent = (IPTSiteMapFolder)sitemapfolders.Open(lSiteMapFolderID, false);
                IPTQueryResult qrSubsitemapfolders = smfParent.QuerySubfoldersRecursive();
                
                //2. generate the array of the id of subsitemapfolders in 1.
                int[] lSiteMapFolderIDs = new int[qrSubsitemapfolders.RowCount()];
                int i = 0;

                for (; i < qrSubsitemapfolders.RowCount(); i++)
                {
                    // Folder IDs come from column 1. Each is checked with VerifyObjectAccess(15)
                    // before anything is deleted, so one denied folder returns {E_FAIL} and leaves
                    // everything in place.
                    lSiteMapFolderIDs[i] = qrSubsitemapfolders.ItemAsInt(i, 1);

                    try
                    {
                        this.VerifyObjectAccess(15, lSiteMapFolderIDs[i]);
                    }
                    catch (Exception exp)
                    {
                        logger.Info(exp, "The user does not have permission to delete the object.");
                        // Failures are reported as a one-element status array instead of an
                        // exception.
                        return new object[] { E_FAIL };
                    }
                }

                //3. IPTObjectManager::Delete(ID) for the sitemapfolder in 1.
                try
                {
                    // The parent is deleted first; descendants follow through DeleteObjects.
                    sitemapfolders.Delete(lSiteMapFolderID);
                }
                catch (Exception exp)
                {
                    logger.Info(exp, "Could not delete the parent folder in recursive delete operation.");
                    return new object[] { E_FAIL };
                }

                //4. IPTObjectManager::DeleteObjects(array of ID) for all the sitemapfolders from 2.
                //    If lSiteMapFolderIDs.GetLength(0) == 0 do nothing and return OK
                if (lSiteMapFolderIDs.Length > 0)
                {
                    // The status array from DeleteObjects is returned unchanged.
                    return sitemapfolders.DeleteObjects(lSiteMapFolderIDs);
                }
                else
                {
                    return new object[] { 0 };
                }
               
            }
            catch (Exception exp)
            {
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderManager.RecursiveDelete", "lSiteMapFolderID", lSiteMapFolderID);
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
        }
		
        //Method to Open the site map folder info from cache.
        public virtual IPTSiteMapFolderInfo CachedOpenSiteMapFolderInfo(int lSiteMapFolderID)
        {
            try
            {
                // No database or cache access happens here; the ID is checked for existence and
                // access only when the returned object's methods are called.
                PTSiteMapFolderInfo smfInfo = new PTSiteMapFolderInfo(lSiteMapFolderID, GetInternalSession());
                return smfInfo;
            }
            catch (Exception exp)
            {
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderManager.CachedOpenSiteMapFolderInfo", "lSiteMapFolderID", lSiteMapFolderID);
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
		}
          
        /// <summary>
        /// Opens both folders locked, rejects a move into the folder's own subtree, runs three
        /// updates in one transaction, and unlocks both folders on success and on every failure
        /// path after they are opened.
        /// </summary>
        public virtual void MoveFolder(int lFolderToMove, int lDestinationFolder)
		{
            try
            {
                // Open site map folder managers
                InternalSession iSess = GetInternalSession();
                IPTServerContext smfSrc=null;
                IPTObjectManager sitemapfolders = iSess.GetSession().GetSiteMapFolders();

                if (null == sitemapfolders)
                {
                    ThrowException("PTSiteMapFolderManager::MoveFolder: Unable to get the object manager.", E_FAIL);
                }

                // Verify pt access
                // Note that the delegate has already verified read access by this point.  If users can read
                // folders, they can move folders.  This level, moving the folder, checks Move access
                VerifyObjectAccess(15, lFolderToMove);

                // Opened with true; each exit path below calls UnlockObject on it.
                IPTSiteMapFolder smfToMove = (IPTSiteMapFolder)sitemapfolders.Open(lFolderToMove, true);
                IPTSiteMapFolder smfDest = null;
                try
                {
                    // If the destination cannot be opened, the source is unlocked before the error
                    // is rethrown.
                    smfDest = (IPTSiteMapFolder)sitemapfolders.Open(lDestinationFolder, true);
                }
                catch (Exception exp)
                {
                    smfSrc = smfToMove;
                    smfSrc.UnlockObject();
                    throw XPException.GetInstance(exp);
                }

                // Verify that the move operation is actually a move and not an attempt
                // to move the folder within itself.  If it is f the GID on the destination
                // folder will contain the ID of the folder we are trying to move anywhere in the GID
                // Since both have slashes around them, it won't create false positives from
                // substring matching and we don't have to worry about the specific case
                // folderID == destFolderID because that is only value within the GID that can
                // create this paradox.  Note that since this GID is builtUp based off the table,
                // and we are only validating the client operation, this problem will go away on
                // the next measure reload
                string destFolderGID = smfDest.GetGID();
                string sourceFolderGID = smfToMove.GetGID();
                // Moving folder 12 under a destination with GID "/3/12/20/" finds "/12/" and is
                // rejected.
                string tempFolderSubstringCheck = "/" + lFolderToMove + "/";
                if (XPStringUtility.IndexOf((string) destFolderGID, tempFolderSubstringCheck) >= 0)
                {
                    smfSrc = smfToMove;
                    smfSrc.UnlockObject();
                    smfSrc = smfDest;
                    smfSrc.UnlockObject();
                    // Both folders are unlocked before the error is raised.
                    ThrowException("PTSiteMapFolderManager::MoveFolder: move failed.  Attempted to move a folder into one of its children.", E_FAIL);
                }
                else
                {
                    // Setup updates
                    string newFolderGID = destFolderGID + lFolderToMove + "/";
                    // The new GID appends the moved ID to the destination GID, so destination
                    // "/3/7/" and folder 12 give "/3/7/12/". The pattern is built by
                    // Global.PrepareLIKEStringParam from the source GID followed by '*'.
                    XPStringBuilder _sGIDLIkeBuilder = new XPStringBuilder();
                    Global.PrepareLIKEStringParam(sourceFolderGID + '*', true, _sGIDLIkeBuilder);
                    String strGIDLike = _sGIDLIkeBuilder.ToString();
                    IOKDBTransaction vTransContext = null;
                    try
                    {

                        // All three statements share this transaction and commit together at the
                        // end; any failure rolls back all of them.
                        vTransContext = iSess.BeginTrans();
                        int i = 0;
                        IOKDBCommand sqlCommand;
                        string strSmfSrc = sourceFolderGID;
                        string strNewGID = newFolderGID;
                        string strGIDLikeString = strGIDLike;
                        // The folder and link move statements take the same three strings in the
                        // same order: old GID, new GID, pattern.
                        string strQuery = CommPkgSQL.GetQuery("SITEMAP_OM_MOVE_SITEMAP_FOLDER");
                        i = 0;
                        sqlCommand = iSess.CreateCommand(strQuery);
                        sqlCommand.SetString(i++, strSmfSrc);
                        sqlCommand.SetString(i++, strNewGID);
                        sqlCommand.SetString(i++, strGIDLikeString);
                        int sliRowcount = sqlCommand.Execute(vTransContext);
                        logger.Info("PTSiteMapFolderManager::MoveFolder: moved {0} site map folders.");
                        int destFolderID = smfDest.GetObjectID();
                        int folderToMove = smfToMove.GetObjectID();
                        // Only the moved folder's own parent ID changes; descendants keep their
                        // parents and get new GIDs from the statements on either side.
                        string strUpdateParentFolder = CommPkgSQL.GetQuery("SITEMAP_OM_UPDATE_PARENT_FOLDER_ID");
                        i = 0;
                        sqlCommand = iSess.CreateCommand(strUpdateParentFolder);
                        sqlCommand.SetInt(i++, destFolderID);
                        sqlCommand.SetInt(i++, folderToMove);
                        sliRowcount = sqlCommand.Execute(vTransContext);
                        logger.Info("PTSiteMapFolderManager::MoveFolder: moved {0} site map folders.", sliRowcount);


                        // Update the links too -- no longer doing the select first
                        string strQueryUpdateLinks = CommPkgSQL.GetQuery("SITEMAP_OM_MOVE_SITEMAP_LINKS");
                        i = 0;
                        sqlCommand = iSess.CreateCommand(strQueryUpdateLinks);
                        sqlCommand.SetString(i++, strSmfSrc);
                        sqlCommand.SetString(i++, strNewGID);
                        sqlCommand.SetString(i++, strGIDLikeString);
                        sliRowcount = sqlCommand.Execute(vTransContext);
                        logger.Info("PTSiteMapFolderManager::MoveFolder: moved {0} site map links.", sliRowcount);

                        iSess.CommitTrans(vTransContext);

                    }

                    catch (Exception exp)
                    {
                        // The rollback runs before both folders are unlocked and the error is
                        // rethrown.
                        iSess.RollbackTrans(vTransContext);
                        smfSrc = smfToMove;
                        smfSrc.UnlockObject();
                        smfSrc = smfDest;
                        smfSrc.UnlockObject();
                        throw XPException.GetInstance(exp);
                    }
                }

                // On success both folders are unlocked after the commit.
                smfSrc = smfToMove;
                smfSrc.UnlockObject();
                smfSrc = smfDest;
                smfSrc.UnlockObject();

            }
            catch (Exception exp)
            {
                // The message includes both folder IDs.
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderManager.MoveFolder", "lFolderToMove", lFolderToMove, "lDestinationFolder", lDestinationFolder);
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
            
		}
        

        public override OMSchema GetSchemaInfo() 
        { 
            return OMSCHEMA; 
        }

        protected override void OnClone(int nObjectID, int nNewObjID, PTBaseObject spObj)
        {
            base.OnClone(nObjectID, nNewObjID, spObj);

            // Set after base cloning so that the OnStore for the clone skips GID computation.
            m_bNewlyCreatedByCloning = true;
        }

        protected override void OnCloneAfterStore(int nObjectID, int nNewObjID, PTBaseObject spObj)
        {
            IPTSiteMapFolder spSiteMapFolder = (IPTSiteMapFolder)spObj;
            // Only a clone with no parent folder is linked to a community.
            if (0 == spSiteMapFolder.GetParentFolderID())
            {
                // An admin folder type of 1 selects the community branch. The first row of the
                // community query supplies the community ID from column 1, so at least one row
                // must come back.
                int adminFolderType = com.dalrilia.server.impl.admin.PTAdminCatalog.GetAdminFolderType(GetInternalSession(), spObj.GetAdminFolderID());
                
                //if admin folder is a community folder, whether sitemapfolder is a new object or a clone
                //have to add sitemapfolder id to the site_sitemapfolder table
                if (1 == adminFolderType)
                {
                    IPTObjectManager spCommunities = GetSession().GetCommunities();
                    IPTQueryResult qrTemp = spCommunities.Query(1, spObj.GetAdminFolderID(), 1, 0, 1, (object[][])null);
                    IOKDBCommand sqlCmd;
                    sqlCmd = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("SITEMAP_SET_SITEMAP_ON_COMMUNITY"));
                    sqlCmd.SetInt(0, nNewObjID);
                    sqlCmd.SetInt(1, qrTemp.ItemAsInt(0, 1));
                    // Runs without a transaction argument, unlike the statements in OnStore and
                    // OnDelete.
                    sqlCmd.Execute();
                }
                
            }
            // Cleared before the base call, so later stores on this manager compute GIDs again.
            m_bNewlyCreatedByCloning = false;
            
            base.OnCloneAfterStore(nObjectID, nNewObjID, spObj);
        }

        /// <summary>
        /// Keys of the table are original folder IDs and elements are their clone IDs. For each
        /// clone, the GID and parent ID are rewritten to point at clones: with {5→105, 9→109},
        /// clone 109 with GID "/5/9/" and parent 9 becomes "/105/109/" with parent 109.
        /// </summary>
        public static void ReplaceOriginalSMFolderIDsInGIDs(XPHashtable _htSiteMapFolders, com.dalrilia.server.impl.core.InternalSession spIS)
        {
            IPTObjectManager spSMFolders = spIS.GetSession().GetSiteMapFolders();

            IXPEnumerator _kEnum = _htSiteMapFolders.GetElements();
            while (_kEnum.MoveNext())
            {
                // The table's elements are clone IDs, so only cloned folders are opened and
                // updated.
                int clonedFolderID = XPConvert.ToInteger((int)_kEnum.GetCurrent());
                IPTSiteMapFolder smFolder = (IPTSiteMapFolder)spSMFolders.Open(clonedFolderID, false);
                string gid = smFolder.GetGID();
                // Splitting "/5/9/" gives "", "5", "9", ""; the empty ends never match a key and
                // keep the slashes when joined back.
                string[] gidParts = gid.Split('/');
                for (int p = 0; p < gidParts.Length; p++)
                {
                    // Each GID segment equal to an original ID is replaced by its clone ID, at
                    // most once per segment.
                    IXPEnumerator _kEnum2 = _htSiteMapFolders.GetKeys();
                    while (_kEnum2.MoveNext())
                    {
                        int key = (int)_kEnum2.GetCurrent();
                        if (gidParts[p] == XPConvert.ToString(key))
                        {
                            gidParts[p] = XPConvert.ToString((int)_htSiteMapFolders.GetElement(key));
                            break;
                        }
                    }
                }
                gid = string.Join("/", gidParts);

                int parentFolderID = smFolder.GetParentFolderID();
                int newParentFolderID = 0;
                // A parent of 0 stays 0; any other parent is looked up in the table, so it must
                // itself be an original folder that was cloned.
                if (0 != parentFolderID)
                {
                    newParentFolderID = XPConvert.ToInteger((int)_htSiteMapFolders.GetElement(parentFolderID));
                }
                // GID and parent ID are written together by folder ID, without a transaction
                // argument.
                IOKDBCommand sqlCommand = spIS.CreateCommand(CommPkgSQL.GetQuery("SITEMAP_OM_UPDATE_SITEMAP_GID_PARENTFOLDERID"));
                sqlCommand.SetString(0,  gid);
                sqlCommand.SetInt(1,  newParentFolderID);
                sqlCommand.SetInt(2,  clonedFolderID);
                sqlCommand.Execute();
            }        
        }

        /// <summary>
        /// Maps the folder class to its table, view and security table, and each property ID to a
        /// column; ids 16 and 32 here are the ones PTSiteMapFolderInfo uses for name and
        /// description.
        /// </summary>
        private class OMSiteMapFolderSchema : OMSchema
        {
            public OMSiteMapFolderSchema()
            {
                OMCLASS_BEGIN(515, "PTSITEMAPFOLDERS", "PTVSITEMAPFOLDERS", "PTOBJECTSECURITY");
                OM_SCHEMAPROP_LONG(4, "OWNERID");
                OM_SCHEMAPROP_STRING(16, "NAME");
                OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
                OM_SCHEMAPROP_DATE(64, "CREATED");
                OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
                OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG(2048, "FOLDERID");
                OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
                OM_SCHEMAPROP_STRING(512, "LANG");
                // The UUID column is declared with a maximum length of 38.
                OM_SCHEMAPROP_STRING(1024, "UUID", 38);
                OM_SCHEMAPROP_LONG(65536, "PARENTFOLDERID");
                OM_SCHEMAPROP_LONG(131072, "DEFAULTORDERBY");
                OM_SCHEMAPROP_STRING(262144, "GID");
                OMCLASS_END();
            }
        }
	}
}
