using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;

namespace com.dalrilia.server.impl.community
{
	//=========================================================================
	// CLASS:		PTCommunityManager
	// PACKAGE:		server.impl.community
	// EXTENDS:		PTBaseObjectManager
	// IMPLEMENTS:	IPTCommunityManager
	//=========================================================================
	/// <summary>
	/// PTCommunityManager acts as a broker for the communities cataloged in the underlying communities information store, by returning references
	/// to specific(open) PTCommunity objects and performing queries that evaluate to  PTQueryResult.
	/// </summary>
	public class PTCommunityManager : PTBaseObjectManager, IPTCommunityManager
	{
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTCommunityManager));
		//----------------------------------------------------------------------
		// Constructor
		//----------------------------------------------------------------------
        /// <summary>
        ///  Constructor for PTCommunityManager that sets the object creation rights.
        ///  We only need to do this in the constructor.  The private flags are basically static.
        /// </summary>
        /// <param name="internalSession"></param>
		public PTCommunityManager ( InternalSession internalSession )
			: base(internalSession)
		{
			SetCreationRight(4);
		}

        /// <summary>
        /// Create a new PT Community object for use by this manager.
        /// </summary>
        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext,
            InternalSession session)
        {
            return new PTCommunity(serverContext, session);
        }

		//----------------------------------------------------------------------
		// Public methods from PTBaseObjectManager
		//----------------------------------------------------------------------
        // see PTBaseObjectManager for header info
		public override void Delete ( int nObjectID )
		{
            IOKDBCursor ptCursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery(CommPkgSQL.COMMUNITYMANSQL_QUERY_DELETING_FOLDER));
	
			ptCursor.SetInt(0,nObjectID);

			IOKDBResultSet ptResultSet = ptCursor.Open(1);

			// While the community's DeletingFolder flag is 0, the community is not removed
			// directly. Its admin folder is deleted instead. Otherwise the base delete runs, which
			// covers a delete reached from the folder removal itself.
			if ( ! ptResultSet.IsEmpty() &&
                   ptResultSet.GetRow(0).GetInt("DeletingFolder") == 0)
			{
				PTAdminCatalog ptCatalog = new PTAdminCatalog(GetInternalSession());

				ptCatalog.DeleteAdminFolder(ptResultSet.GetRow(0).GetInt("FolderID"));
			}
			else
			{
				base.Delete(nObjectID);
			}
		}


        // see PTBaseObjectManager for header info
		override protected void OnDelete (int nCommunityID, IOKDBTransaction ptTransContext)
		{
            //set all pages in the community to deletable
            IOKDBCommand ptDBCommandSetPages = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery(CommPkgSQL.COMMUNITYSQL_SET_PAGES_TO_DELETABLE));
            ptDBCommandSetPages.SetInt(0, nCommunityID);
            ptDBCommandSetPages.Execute(ptTransContext);

            DeleteAllConceptOfCommunity(nCommunityID, GetInternalSession(), ptTransContext);

            PTBasePreferencesContext.DeleteAllConceptOfObject(PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, GetInternalSession(), ptTransContext);

            // We need to clear the membership cache in session info for current user.
            GetInternalSession().GetSessionInfo().ClearCurrentCommunityMembershipCache();

            //need to get rid of the cache before database admin page deletes the object
            //so it can go get it while secured before it gets deleted from the database.
            CommunityInfoCache.CACHE_INSTANCE.RemoveObject(nCommunityID);
	    }


        /// <summary>
        /// OnValidateStore hook
        /// Store an association between this community and an "invisible" admin folder.
        /// </summary>
        /// <param name="nObjectID"></param>
        /// <param name="spBag">REQUIRED: FOLDERID</param>
        /// <param name="bNewObject"></param>
        protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
        {
            IPTAdminCatalog ptAdmin = GetInternalSession().GetSession().GetAdminCatalog();

            int nAdminFolderID = spBag.ReadAsInt("FOLDERID");
            string strCommName = spBag.ReadAsString("NAME");
            string strDesc = spBag.ReadAsString("DESCRIPTION");

            if (null==strDesc)
                strDesc = "";

            // Template and flag values are kept in fields so that OnStore and OnAfterStore, which
            // run after this hook, can use them.
            m_nCommunityTemplateID = spBag.ReadAsInt("COMMTEMPID");
            m_bCommTempIDChanged = (spBag.ReadAsInt("COMMTEMPCHANGED") != 0);
            // The change and migration flags are only signals to this hook. They are removed from
            // the bag so they are not stored as properties.
            spBag.Remove("COMMTEMPCHANGED");
            m_bInheritCommunityTemplate = (spBag.ReadAsInt("INHERITCOMMTEMP") != 0);

            m_nAdminFolderID = nAdminFolderID;

            int nNewlyCreatedByMigration = spBag.ReadAsInt("NEWLYCREATEDBYMIGRATION");

            spBag.Remove("NEWLYCREATEDBYMIGRATION");

            if (bNewObject)
            {
                m_nCommunityTemplateID = spBag.ReadAsInt("COMMTEMPID");

                //create an "invisible" admin folder corresponding to this community
                if (nNewlyCreatedByMigration == 0)
                {
                    IPTAdminFolder ptFolder = ptAdmin.CreateAdminFolder(
                        nAdminFolderID,
                        PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER);

                    ((IPTLocalizable)ptFolder).SetName(strCommName);
                    ((IPTLocalizable)ptFolder).SetDescription(strDesc);
                    ptFolder.SetFolderType(PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER);
                    IPTStorable ptxtFolder = (IPTStorable)ptFolder;
                    ptxtFolder.Store();
                    ((IPTServerContext)ptxtFolder).UnlockObject();

                    // The bag is rewritten with the folder's stored name, so the community and its
                    // folder names match.
                    spBag.Write("NAME", ((IPTLocalizable)ptFolder).GetName());

                    // From here on, m_nAdminFolderID is the new folder's ID, not the parent ID
                    // read from the bag. Later steps, such as the site map root and page creation,
                    // must use this folder.
                    m_nAdminFolderID = ((IPTServerContext)ptxtFolder).GetObjectID();
                    spBag.Write("FOLDERID", m_nAdminFolderID);
                }

                // Clones and migrated communities keep the site map root given in the bag, so a
                // new root is created only for a plain new community.
                if (nNewlyCreatedByMigration == 0 && !m_bNewlyCreatedByCloning)
                {
                    // Automatically generate a top-level navigation (knowledge directory) folder for the community
                    IPTObjectManager ptFolderOM = GetInternalSession().GetSession().GetSiteMapFolders();
                    IPTSiteMapFolder ptFolder = (IPTSiteMapFolder) ptFolderOM.Create(m_nAdminFolderID);
                    ((IPTLocalizable)ptFolder).SetName("Community Knowledge Directory");
                    ((IPTLocalizable)ptFolder).SetDescription("The root of this community's knowledge directory.");
                    ptFolder.Store();
                    ptFolder.UnlockObject();

                    int nFolderID = ptFolder.GetObjectID();
                    spBag.Write("SITEMAPROOTID", nFolderID);
                    m_nSiteMapRootID = nFolderID;
                }
                else // The site map root folder is a part of the community's core tab
                {
                    m_nSiteMapRootID = spBag.ReadAsInt("SITEMAPROOTID");
                }
            }
            else
            {
                // bNewObject == false //
                IPTAdminFolder ptFolder = ptAdmin.OpenAdminFolder(nAdminFolderID, false);

                //what happens if this is a non-comm folder?
                OpenCode.Assert(PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER == ptFolder.GetFolderType());

                string strFolderDesc = ((IPTLocalizable)ptFolder).GetDescription();
                if (null == strFolderDesc)
                    strFolderDesc = "";

                // The folder is stored only if its name or description differs, ignoring case. A
                // null folder description counts as empty.
                if (!(XPStringUtility.EqualsIgnoreCase(((IPTLocalizable)ptFolder).GetName(), strCommName) &&
                      XPStringUtility.EqualsIgnoreCase(strFolderDesc, strDesc)))
                {
                    ((IPTLocalizable)ptFolder).SetName(strCommName);
                    ((IPTLocalizable)ptFolder).SetDescription(strDesc);
                    IPTStorable ptxtFolder = (IPTStorable)ptFolder;
                    // The lock is always released by the finally block, even when Store throws.
                    ((IPTServerContext)ptxtFolder).LockObject();
                    try
                    {
                        ptxtFolder.Store();
                    }
                    finally
                    {
                        ((IPTServerContext)ptxtFolder).UnlockObject();
                    }
                    spBag.Write("NAME", ((IPTLocalizable)ptFolder).GetName());
                }

                int nSiteMapRootID = spBag.ReadAsInt("SITEMAPROOTID");
                // If the bag carries no site map root (0), the known value is written back so an
                // update cannot clear it.
                if (nSiteMapRootID == 0 && m_nSiteMapRootID != 0)
                {
                    spBag.Write("SITEMAPROOTID", m_nSiteMapRootID);
                }
                else
                {
                    m_nSiteMapRootID = nSiteMapRootID;
                }

            }

            //this must be last!
            base.OnValidateStore(nObjectID, spBag, bNewObject);
        }

        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction ptTransContext, bool bNewObject)
        {
            if (bNewObject)
            {
                // A new community must have a community template. A template ID of 0 rejects the
                // store.
                if (m_nCommunityTemplateID == 0)
                {
                    ThrowException("PTCommunityManager::OnStore: Community Template ID cannot be 0.", PT_RESULTCODES.PT_E_INVALIDARG);
                }
                // The creator joins as a single member. Member IDs are negated user IDs; the same
                // sign is used in JoinCommunity and in the membership deletes.
                PTCommunity.InternalJoinCommunity(
                    -GetInternalSession().GetSessionInfo().GetCurrentUserID(), nObjectID, PT_COMMUNITY_MEMBERSHIPTYPE.PT_COMMUNITYMEMBER_FREE, GetInternalSession()
                    );
            }
            // The membership cache is cleared on every store, so the session sees the new or
            // changed membership.
            GetInternalSession().GetSessionInfo().ClearCurrentCommunityMembershipCache();
        }


        /// <summary>
        /// Handle the details of storing the community and creating pages.
        /// This happens after the community has been stored so that that
        /// the pages cascade correctly as a result of community deletion.
        /// </summary>
        /// <param name="nObjectID">Provides ObjectID of the passed in PT Community object.</param>
        /// <param name="spBag">This object does not aggregate any properties</param>
        /// <param name="bNewObject">true if the object was just created, false otherwise.</param>
        protected override void OnAfterStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
        {
            //community created in the community directory
            if (bNewObject && m_nCommunityTemplateID != 0 && (!m_bNewlyCreatedByCloning || m_bInheritCommunityTemplate))
            {
                PTCommunity.CreatePagesFromCommTempPageTemps(nObjectID, m_nCommunityTemplateID, m_nAdminFolderID, m_bInheritCommunityTemplate, GetInternalSession());
            }

            if ( ! bNewObject && m_bCommTempIDChanged )
            {
                PTCommunity.ResetCommunityTemplateID(nObjectID, m_nCommunityTemplateID, m_nAdminFolderID, m_bInheritCommunityTemplate, GetInternalSession());
            }

            //need to remove from cache since it may have already been created after store of community but
            //before this was called
            if ( !bNewObject )
            {
                CommunityInfoCache.CACHE_INSTANCE.RemoveObject(nObjectID);
            }
        }
	
		// see PTBaseObjectManager for header info
		override protected void OnClone ( int nObjectID, int nNewObjID, PTBaseObject spObj )
		{
            // This stored procedure will copy preferences of the old community (comment1) to the new one (comment2).

            IOKDBCommand  dbCommand_1 = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery(CommPkgSQL.COMMUNITYSQL_COPY_PREFS_FROM_COMM1_TO_COMM2));

            dbCommand_1.SetInt(0, nNewObjID);

            // Arguments are the new community ID, the current time, then the source ID.
            dbCommand_1.SetDate(1, new XPDateTime());

            dbCommand_1.SetInt(2, nObjectID);

            dbCommand_1.Execute();

            // A clone under a new name keeps the source's FOLDERID, the source community's own folder;
            // its folder is made beside the source's, not inside it (where its clone would clone it again).
            if (spObj.GetAdminFolderID() == ((IPTCommunity)GetSession().GetCommunities().Open(nObjectID, false)).GetAdminFolderID())
                spObj.SetAdminFolderID(GetSession().GetAdminCatalog().OpenAdminFolder(spObj.GetAdminFolderID(), false).GetParentFolderID());

            // Set the cloning flag.
            m_bNewlyCreatedByCloning = true;
        }

		// see PTBaseObjectManager for header info
		override protected void OnCloneAfterStore ( int nObjectID, int nNewObjID, PTBaseObject spObj )
		{
            // Now that the new communities are created, fix up security information
            // for portlets.

            IPTCommunity ptCommunity = (IPTCommunity) GetSession().GetCommunities().Open(nObjectID, false);
            int nSourceFolderId = ptCommunity.GetAdminFolderID();

            IPTAdminFolder sourceFolder = GetSession().GetAdminCatalog().OpenAdminFolder(nSourceFolderId, false);
            int nTargetFolderID = spObj.GetAdminFolderID();

            // These maps are fresh for each clone. They record old-to-new IDs for portlets, groups
            // and site map folders, and are used by the fix-up calls after copying.
            m_htPortlets = new XPHashtable();
            m_htGroups = new XPHashtable();
            m_htSiteMapFolders = new XPHashtable();

            // Now clone all of the folder's objects.
            IPTQueryResult ptResults = sourceFolder.QueryObjects(false);
            int numRows = ptResults.RowCount();
            if ( numRows > 0 )
            {
                // The object manager is fetched again only when the class ID changes, so rows
                // grouped by class reuse it.
                int nCurClassID = -1;
                IPTObjectManager ptOM = null;
                for ( int iRow = 0; iRow < numRows; iRow++ )
                {
                    // Get class id and object id from result set object.
                    int nClassID = ptResults.ItemAsInt(iRow, PT_PROPIDS.PT_PROPID_CLASSID);

                    // Don't touch Communities or events. Communities are handled separately.
                    // Event notifications aren't cloned right.
                    if (PT_CLASSIDS.PT_COMMUNITY_ID == nClassID ||
                        PT_CLASSIDS.PT_GLOBALOBJECT_ID == nClassID)
                    {
                        continue;
                    }

                    int nThingToCopyID = 0;
                    try
                    {
                        // Get om if class id has changed.
                        if ( nCurClassID != nClassID )
                        {
                            nCurClassID = nClassID;
                            ptOM = GetSession().GetObjectManagers(nClassID);
                        }

                        // Get id of object to copy.
                        nThingToCopyID = ptResults.ItemAsInt(iRow, PT_PROPIDS.PT_PROPID_OBJECTID);
                        if (SkipClone(nClassID, nThingToCopyID, nTargetFolderID))
                        {
                            continue;
                        }

                        // Clone the thing.
                        int nNewObjectID = ptOM.Clone(nThingToCopyID, nTargetFolderID);
                        
                        OnAfterClone(nClassID, nThingToCopyID, nNewObjectID);
                    }
                    catch (Exception e)
                    {
                        logger.Warn(
                            "PTCommunityManager::OnCloneAfterStore: " +
                            "Cannot copy object of classid = {0} and objectid = {1}.  User may not have sufficient access.",
                            nClassID,
                            nThingToCopyID);
                        // Silently fail otherwise.
                    }
                }
            }


            // Clone subfolders.
            ptResults =  sourceFolder.QuerySubfolders(
                1,
                0,
                null,
                0,
                -1,
                null);
            numRows = ptResults.RowCount();
            for ( int iRow = 0; iRow < numRows; iRow++ )
            {
                int nSubFolderID = ptResults.ItemAsInt(iRow, 1);
                try
                {
                    // Clone the folder.
                    PTAdminFolder ptSubFolder =
                        (PTAdminFolder)GetSession().GetAdminCatalog().OpenAdminFolder(nSubFolderID, false);
                    // A community-type subfolder is cloned as a community, found by its folder ID.
                    // Any other folder is copied directly.
                    if (ptSubFolder.GetFolderType() != PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER)
                    {
                        ((PTAdminCatalog) GetSession().GetAdminCatalog()).InternalCopyAdminFolder(nTargetFolderID, ptSubFolder);
                    }
                    else
                    {
                        IPTObjectManager ptppOM = GetSession().GetCommunities();
                        IPTQueryResult ptpp = ptppOM.Query(
                            PT_PROPIDS.PT_PROPID_OBJECTID,
                            nSubFolderID,
                            PT_PROPIDS.PT_PROPID_OBJECTID,
                            0,
                            1,
                            null);
                         // This assumes the query returns a row; if none does, the exception is
                         // caught and logged below.
                         GetSession().GetCommunities().Clone(ptpp.ItemAsInt(0, 1), nTargetFolderID);
                    }
                }
                catch(Exception e)
                {
                    logger.Warn(
                        "PTCommunityManager::OnCloneAfterStore: " +
                        "Cannot copy folder of id={0}. User may not have sufficient access. ",
                        nSubFolderID);
                    // Silently fail anyway.
                }
            }

            // Fix up records: pages -> portlets.
            PTCommunity.ReplacePortletsOnCommunityPages(m_htPortlets, nTargetFolderID, GetInternalSession());  // mapping from old portlet object ID to new one

            // Fix up records: security -> groups.
            PTCommunity.ReplaceGroupsOnSecurity(m_htGroups, GetSession().GetAdminCatalog().OpenAdminFolder(nTargetFolderID, false));

            // Fix up records: internal gids of portlets and smfs
            PTSiteMapFolderManager.ReplaceOriginalSMFolderIDsInGIDs(m_htSiteMapFolders, GetInternalSession());

            base.OnCloneAfterStore(nObjectID, nNewObjID, spObj);

            // Turn the cloning flag off
            m_bNewlyCreatedByCloning = false;
        }

        /// <summary>
        /// Returns whether or not the thing to clone should not be cloned again
        /// </summary>
        private bool SkipClone(int nClassID, int nObjectToCopyID, int nFolderID)
        {
            // Do not make a new copy of the community template pages.
            // Search for a copy of page in target folder and set the target folder's copy's settings to match the source.
            if (PT_CLASSIDS.PT_PAGE_ID == nClassID)
            {
                IPTObjectManager ptOM = GetSession().GetObjectManagers(nClassID);
                IPTPage ptPage = (IPTPage) ptOM.Open(nObjectToCopyID, false);
                if (ptPage.GetNotDeletable())
                {
                    IOKDBCursor ptCursor =
                        GetInternalSession().CreateCursor(CommPkgSQL.GetQuery(CommPkgSQL.COMMUNITYSQL_GET_COMM_TEMP_PAGE_FROM_PAGE_TEMP));
                    ptCursor.SetInt(0, nFolderID);
                    ptCursor.SetInt(1, ptPage.GetPageTemplateID());

                    IOKDBResultSet ptResultSet = ptCursor.Open(1);

                    // This assumes a target page exists for the template; if none does, the error
                    // is caught by the caller and the object is skipped.
                    PTPage.CopySettingsFromPage1ToPage2(ptPage, ptResultSet.GetRow(0).GetInt("ObjectID"), GetInternalSession());

                    return true;
                }
            }

            return false;
        }

        private void OnAfterClone(int nClassID, int nObjectToCopyID, int nNewObjectID)
        {
            if (PT_CLASSIDS.PT_GADGET_ID == nClassID)
            {
                // Only these three classes need ID fix-ups afterwards; other classes are not
                // recorded.
                m_htPortlets.PutElement(nObjectToCopyID, nNewObjectID);
            }
            else if (PT_CLASSIDS.PT_USERGROUP_ID == nClassID)
            {
                m_htGroups.PutElement(nObjectToCopyID, nNewObjectID);
            }
            else if (PT_CLASSIDS.PT_SITEMAPFOLDER_ID == nClassID)
            {
                m_htSiteMapFolders.PutElement(nObjectToCopyID, nNewObjectID);
            }
        }

        //----------------------------------------------------------------------
		// Public methods IPTCommunityManager
		//----------------------------------------------------------------------

        public virtual IPTCommunityInfo CachedOpenCommunityInfo(int nCommunityID, bool bCheckLastModified)
		{
			try
			{
				XPDateTime ptDTLastModified = null;
                if (bCheckLastModified)
                {
                    IPTQueryResult ptQResult = (GetInternalSession().GetSession().GetCommunities())
                        .QuerySingleObject(nCommunityID); 
			    
                    // No row means the community is missing or cannot be seen by this user.
                    if ( null == ptQResult || ptQResult.RowCount() < 1)
                        ThrowException("*** ERROR *** Could not access the community.", PT_RESULTCODES.PT_E_UNEXPECTED);

                    ptDTLastModified = ptQResult.ItemAsXPDateTime(0, PT_PROPIDS.PT_PROPID_LASTMODIFIED);
                }
                else
                {
                    // INVALID_DATE is used as the last-modified value when no check was asked for.
                    ptDTLastModified = Global.INVALID_DATE;
                }

				PTCommunityInfo ptInfo = new PTCommunityInfo(nCommunityID, GetInternalSession(), ptDTLastModified);

				return ptInfo;
			}
			catch(Exception e)
			{
				String errText = Global.DescribeFuncForError(e, "PTCommunityManager.CachedOpenCommunityInfo", "nCommunityID", nCommunityID, "bCheckLastModified", bCheckLastModified); 

				logger.Warn(e, errText);
				throw XPException.GetInstance(errText, e);
			}

		}


        /// <summary>
        /// Returns a page id for the page with the given name in the specified community.
        /// </summary>
        /// <param name="pageName">the page name to lookup</param>
        /// <param name="commId">the community id to search for the page in</param>
        /// <returns>Integer page id</returns>
        public virtual int LookupPageIdFromCommunityPageName(int commId, string pageName) {
            
            // make sure we got a non-null value for the page name
            if (pageName == null || "".Equals(pageName)) {
                ThrowException("Invalid page name argument provided, null or empty.", PT_RESULTCODES.PT_E_INVALIDARG);
            }
            
            // open the community via the community information object
            IPTCommunityInfo ptCommInfo = CachedOpenCommunityInfo(commId, true);
            
            // get the result set of page information for the pages in the community.
            // NOTE: this returns a darn list of all the pages with a big list of the fields,
            // so we should try to come up with a better way in the future since we don't need the 
            // return as an IPTQueryResult object. But for now, it's not performance critical.
            IPTQueryResult ptRes = ptCommInfo.GetPages();
            
            int pageId = 0;
            
            // now actually lookup the page matching the specified page name.
            for (int i = 0; i < ptRes.RowCount(); i++) {
                string rowPageName = ptRes.ItemAsString(i, PT_PROPIDS.PT_PROPID_NAME);
                if(XPStringUtility.EqualsIgnoreCase(pageName, ObjectIdFromNameCache.DeNormalizeObjectName(rowPageName)))
                {
                    pageId = ptRes.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID);
                    // This call only loads the page into the cache with security applied. Its
                    // result is not used, but any access error it raises stops the lookup.
                    PageInfoCache.CACHE_INSTANCE.FindPageSecured(pageId, GetInternalSession(), new XPDateTime());
                }
            }
            
            // if the id is still 0 at the bottom of the list, then we know that we didn't
            // find the page we want, so throw the not found exception.
            if (pageId == 0) {
                ThrowException("No page with the specified name was found.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
            }
            
            return pageId;
        }
        
        public virtual void FlushObjectIdLookupCache() {
            ObjectIdFromNameCache.ClearCacheForAutomatedTestingOnly();
        }

		// PTCommunityManager.QueryCommunitiesForGadget
		public virtual IPTQueryResult QueryCommunitiesForGadget(int lGadgetID)
		{
			try
			{
                int nUserID = GetInternalSession().GetSessionInfo().GetCurrentUserID();
				// The read right on the portlet is checked first, so the list cannot reveal where
				// a portlet the user cannot read is used.
				bool bAccessible = GetInternalSession().GetSession().GetGadgets().IsObjectAccessible(lGadgetID, nUserID, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ);
				if(!bAccessible)
				{
					ThrowException("User does not have read access on gadget " + lGadgetID, PT_RESULTCODES.PT_E_ACCESSDENIED);
				}

				IOKDBCursor dbCursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery(CommPkgSQL.COMMUNITYMANSQL_QUERY_COMMUNITIES_FOR_GADGET));

				// The same portlet ID fills each slot position the query checks.
				dbCursor.SetInt(0,lGadgetID); // Content Slot
				dbCursor.SetInt(1,lGadgetID); // 1nd Navbar Slot
				dbCursor.SetInt(2,lGadgetID); // 2nd Navbar Slot
				dbCursor.SetInt(3,lGadgetID); // 3rd Navbar Slot
				dbCursor.SetInt(4,lGadgetID); // UserBar Slot
				dbCursor.SetInt(5,lGadgetID); // CornerBar Slot
				dbCursor.SetInt(6,nUserID);   // Predicate: User ID

				IOKDBResultSet dbResultSet = dbCursor.Open(-1);
				PTQueryResult retResults = new PTQueryResult(new int[] {PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME}, Global.InvertToPortalResultSet (dbResultSet));
				return retResults;
			}
			catch(Exception e)
			{
				String errText = Global.DescribeFuncForError(e, "PTCommunityManager.QueryCommunitiesForGadget", "lGadgetID", lGadgetID); 

				logger.Warn(e, errText);
				throw XPException.GetInstance(errText, e);
			}
		}

        public virtual int GetCommunityIDGivenPageID(int nPageID)
        {
            try
            {
                IOKDBCursor ptCursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery(CommPkgSQL.COMMUNITYMANSQL_QUERY_COMMUNITY_ID_FROM_PAGE_ID));

                ptCursor.SetInt(0, nPageID);

                IOKDBResultSet ptResultSet = ptCursor.Open(1);
                int nCommunityID = 0;

                // ThrowException is assumed to throw, so nCommunityID is not returned as 0.
                if(ptResultSet.IsEmpty())
                {
                    ThrowException ("Invalid Page ID.  Page does not exist or has been deleted.", PT_RESULTCODES.PT_E_FAIL);
                }
                else
                {
                    IOKDBRow row = ptResultSet.GetRow(0);
                    nCommunityID = row.GetInt("ObjectID");
                }
                
                return nCommunityID;
            }
            catch(Exception e)
            {
                String errText = Global.DescribeFuncForError(e, "PTCommunityManager.GetCommunityIDGivenPageID" ,  "nPageID", nPageID); 

                logger.Warn (e, errText);
                throw XPException.GetInstance(errText, e);
            }
        }

		// PTCommunityManager::QueryMemberships
		public virtual IPTQueryResult QueryMemberships()
		{
            try
            {
                string sqlText = CommPkgSQL.GetQuery(CommPkgSQL.MYPAGES_COMMUNITY_QUERY_MEMBERSHIPS);
                lock (GetSynchronizeLock())
                {
                    IOKDBCursor dbCursor = GetInternalSession().CreateCursor(sqlText);
                    dbCursor.SetInt(0, GetInternalSession().GetSessionInfo().GetCurrentUserID());
                    dbCursor.SetInt(1, GetInternalSession().GetSessionInfo().GetCurrentUserID());

                    IOKDBResultSet dbResultSet = dbCursor.Open(-1);

                    object[][] objArr = Global.InvertToPortalResultSet(dbResultSet);

                    int[] intCols = new int[]{PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_DESCRIPTION, PT_PROPIDS.PT_PROPID_ISLOCALIZED, PT_PROPIDS.PT_PROPID_MEMBERSHIP_TYPE};
                    // Arguments are the ID, localized-flag, name and description column indexes in
                    // the inverted array.
                    PTLocalizedStrings.LocalizeColumnInArray(objArr, PT_CLASSIDS.PT_COMMUNITY_ID, 0, 3, 1, 2, GetInternalSession());
                    return new PTQueryResult(intCols, objArr);
                }
            }
            catch(Exception e)
            {
                String errText = Global.DescribeFuncForError(e, "PTCommunityManager.QueryMemberships");
                logger.Warn (e, errText);
                throw XPException.GetInstance(errText, e);
            }
		}

		// PTCommunityManager::QueryAvailableCommunities
		public virtual IPTQueryResult QueryAvailableCommunities()
		{
            try
            {
                string sqlText = CommPkgSQL.GetQuery(CommPkgSQL.MYPAGES_COMMUNITY_QUERY_AVAILABLE);
                lock (GetSynchronizeLock())
                {
                    InternalSession spIS = GetInternalSession();

                    int nCurrentUid = spIS.GetSessionInfo().GetCurrentUserID();

                    IOKDBCursor dbCursor = spIS.CreateCursor(sqlText);
                    // The query compares user membership by the negated ID and other columns by
                    // the plain ID.
                    dbCursor.SetInt(0, -nCurrentUid);
                    dbCursor.SetInt(1, nCurrentUid);
                    dbCursor.SetInt(2, -nCurrentUid);
                    dbCursor.SetInt(3, nCurrentUid);
                    IOKDBResultSet dbResultSet = dbCursor.Open(-1);
                    object[][] objArr = Global.InvertToPortalResultSet(dbResultSet);
                    PTLocalizedStrings.LocalizeColumnInArray(objArr, PT_CLASSIDS.PT_COMMUNITY_ID, 2, 1, 0, spIS);
                    int[] intCols = new int[] { PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_ISLOCALIZED, PT_PROPIDS.PT_PROPID_OBJECTID };
                    return new PTQueryResult(intCols, objArr);
                }
            }
            catch (Exception e)
            {
                String errText = Global.DescribeFuncForError(e, "PTCommunityManager.QueryAvailableCommunities");
                logger.Warn(e, errText);
                throw XPException.GetInstance(errText, e);
            }
		}

		// see PTCommunity.JoinCommunity for header info
		public virtual void JoinCommunity(int communityID, int membershipType)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					PTCommunity.CheckIndividualCanJoinCommunity(communityID, GetInternalSession());
					// membershipType is ignored here; the join is always a single membership. It
					// is only logged when an error occurs.
					PTCommunity.InternalJoinCommunity(-GetInternalSession().GetSessionInfo().GetCurrentUserID(), communityID, PT_COMMUNITY_MEMBERSHIPTYPE.PT_COMMUNITYMEMBER_FREE, GetInternalSession());
				}
			}
			catch(Exception e)
			{

				String errText = Global.DescribeFuncForError(e, "PTCommunityManager.JoinCommunity", "communityID", communityID, "membershipType", membershipType); 

				logger.Warn(e, errText);
				throw XPException.GetInstance(errText, e);
			}    
		}

		// see PTCommunity.QuitCommunity for header info
		public virtual void QuitCommunity(int communityID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					PTCommunity.CheckIndividualCanQuitCommunity(communityID, GetInternalSession());
					PTCommunity.InternalQuitCommunity(-GetInternalSession().GetSessionInfo().GetCurrentUserID(), communityID, GetInternalSession());
				}
			}
			catch(Exception e)
			{
				String errText = Global.DescribeFuncForError(e, "PTCommunityManager.QuitCommunity", "communityID", communityID); 

				logger.Warn(e, errText);
				throw XPException.GetInstance(errText, e);
			}    
		}

        public virtual IPTQueryResult QueryMandatoryTabs()
        {
            try
            {
                // make sure you're not looking for tabs to the point where
                // you're stressing out your cache

                // The next few lines of code determine the age of the
                // mandatory tab cache
                XPDateTime xpdtCachedAge;

                // Reads of the timestamp and of the list reference are made under
                // s_objMandatoryTabsCache so they pair with the writes in BuildMandatoryTabsMap.
                lock (s_objMandatoryTabsCache)
                {
                    xpdtCachedAge = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() -
                        s_xpdtMandatoryTabsLastUpdated.GetTimeInMilliSeconds());
                }

                // The cache is reloaded only when its age is over
                // PT_OBJECTMANAGER_MAXBULKALLOCATEIDS times the end-user object cache timeout in
                // seconds. The product is compared against milliseconds. FlushMandatoryTabsCache
                // sets the timestamp to INVALID_DATE, and the initial value is ten days old; both
                // make the first check reload.
                if (xpdtCachedAge.GetTimeInMilliSeconds() >
                    PT_OBJECTMANAGER_MAXBULKALLOCATEIDS * GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds)
                {
                    // if the mandatory tab cache has not been referenced
                    // for a very long time, it is possible for the cache
                    // to be stale, thus very little if any checking will have
                    // been done by this bad boy before reloading

                    BuildMandatoryTabsMap();
                }

                object[] arrGroupsOfUser = (object[])GetInternalSession().GetSessionInfo().GetCurrentUserGroupIDs();

                int i = arrGroupsOfUser.Length;

                XPArrayList arrLocalTabsMap;

                // The list reference is copied under the lock and then walked outside it. This is
                // valid because BuildMandatoryTabsMap always swaps in a new list and never changes
                // the old one.
                lock (s_objMandatoryTabsCache)
                {
                    arrLocalTabsMap = s_arrGroupsWithMandatoryTabs;
                }

                IXPEnumerator ptEnum = arrLocalTabsMap.GetEnumerator();
                int y = 0;

                XPArrayList arrTabsInOrder = new XPArrayList();

                // XPHashtable is used to save some time
                // and space during the sort
                XPHashtable htCommunitiesHashed = new XPHashtable();

                // The user's group IDs must be sorted ascending, and the cached map must be sorted
                // by group ID ascending as well. Both lists are then walked together like a merge:
                // the side with the smaller group ID moves forward. The loop stops when either
                // list runs out.
                for (bool bMoreGroups = ptEnum.MoveNext(); bMoreGroups && (y < i); )
                {
                    // Each time this routine is called we are going to
                    // need to see which tabs the user belongs to

                    MandatoryTabsObject xpmto = (MandatoryTabsObject)ptEnum.GetCurrent();

                    int nCurrentGroupOfUser = XPConvert.ToInteger(arrGroupsOfUser[y]);

                    // The current map entry's group is above the user's current group. In this
                    // branch, only the map enumerator moves forward.
                    if (xpmto.m_nGroupID > nCurrentGroupOfUser)
                    {
                        //move onto the next group of the user
                        bMoreGroups = ptEnum.MoveNext();
                    }
                    else if (nCurrentGroupOfUser > xpmto.m_nGroupID)
                    {
                        // advacne the bit, the user group's IDs are SORTED
                        bMoreGroups = true;
                        y++;
                    }
                    else
                    {
                        // it would appear that the user may need this tab
                        // but first we need to make sure the user has not
                        // already encountered this tab
                        if (!htCommunitiesHashed.ContainsKey(xpmto.m_nCommunityID))
                        {
                            // okay, so the user has not yet seen this tab,
                            // now we must insert this tab in its proper
                            // order

                            IXPEnumerator ptEnum2 = arrTabsInOrder.GetEnumerator();
                            MandatoryTabsObject mtdo = null;
                            int nIndex = -1;

                            // Fun with LOOPS here is a simple algorithm to sort
                            // an arraylist in groups smaller than a chunk (this arraylist
                            // still has the order of groups in order as well)

                            while (ptEnum2.MoveNext())
                            {
                                nIndex++;
                                mtdo = (MandatoryTabsObject)ptEnum2.GetCurrent();

                                if (mtdo.m_nMandatoryTabOrder >= xpmto.m_nMandatoryTabOrder)
                                {
                                    break;
                                }
                            }

                            // mtdo is still null only when arrTabsInOrder is empty.
                            if (null == mtdo)
                            {
                                arrTabsInOrder.Add(xpmto);
                            }
                            else
                            {
                                // If the scan finished without breaking, every existing order is
                                // lower than the new one, so the tab is appended at the end.
                                if (mtdo.m_nMandatoryTabOrder < xpmto.m_nMandatoryTabOrder)
                                {
                                    // add this thing to the end
                                    arrTabsInOrder.Add(xpmto);
                                }
                                else
                                {
                                    // add this thing to the right place
                                    arrTabsInOrder.Insert(nIndex, xpmto);
                                }
                            }

                            htCommunitiesHashed.PutElement(xpmto.m_nCommunityID, "");
                        }

                        bMoreGroups = ptEnum.MoveNext();
                    }
                }

                int nNumTabs = arrTabsInOrder.GetSize();

                object[][] objResult = new object[3][];

                // the new reshiny IPTQueryResult
                objResult[0] = new object[nNumTabs];
                objResult[1] = new object[nNumTabs];
                objResult[2] = new object[nNumTabs];

                IXPEnumerator ptEnum3 = arrTabsInOrder.GetEnumerator();
                int z = 0;

                while (ptEnum3.MoveNext())
                {
                    // Organize the results into a structure that can
                    // then be built into an IPTQueryResult and returned

                    MandatoryTabsObject xpmtoD = (MandatoryTabsObject)ptEnum3.GetCurrent();

                    objResult[0][z] = xpmtoD.m_nCommunityID;
                    objResult[1][z] = xpmtoD.m_strCommunityName;
                    objResult[2][z] = xpmtoD.m_nIsLocalized;

                    z++;
                }

                int[] intCols = new int[] { PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_ISLOCALIZED };
                PTLocalizedStrings.LocalizeColumnInArray(objResult, PT_CLASSIDS.PT_COMMUNITY_ID, 0, 2, 1, GetInternalSession());
                return new PTQueryResult(intCols, objResult);
            }
            catch(Exception tx)
            {
                String errText = Global.DescribeFuncForError(tx, "PTCommunityManager.QueryMandatoryTabs");
                logger.Warn(tx, errText);
                throw XPException.GetInstance(errText, tx);
            }
        }

        public virtual void FlushMandatoryTabsCache()
        {
            try
            {
                // Only members of the admin group, including through nested groups, may force a
                // reload.
                if (!PTUser.IsUserInGroupHierarchical(GetInternalSession(),
                    GetInternalSession().GetSessionInfo().GetCurrentUserID(),
                    PT_INTRINSICS.PT_USERGROUP_SYSADMINS))
                {
                    ThrowException("PTCommunityManager.FlushMandatoryTabsCache: FlushMandatoryTabsCache is restricted to members of the Administrators Group.",
                        PT_RESULTCODES.PT_E_ACCESSDENIED);
                }

                lock (s_objMandatoryTabsCache)
                {
                    // INVALID_DATE makes the next age check exceed the limit, so the map is
                    // rebuilt on the next QueryMandatoryTabs call.
                    s_xpdtMandatoryTabsLastUpdated = Global.INVALID_DATE;
                }

                return;
            }
            catch(Exception p)
            {
                String errText = Global.DescribeFuncForError(p, "PTCommunityManager.FlushMandatoryTabsCache");
                logger.Warn(p, errText);
                throw XPException.GetInstance(errText, p);
            }
        }

        private void BuildMandatoryTabsMap()
        {
            // please fully nest this stuff to make sure at this
            // point only 1 thread will be doing this pseudo-expensive
            // query
            lock (s_objMandatoryTabsBeingUpdated)
            {
                if (s_bIsTabsMapBeingUpdated)
                {
                    // not a break for this case, because
                    // the map is being updated by another thread
                    return;
                }

                s_bIsTabsMapBeingUpdated = true;
            }

            try
            {
                // we're dealing with a pretty smal result set here
                XPArrayList arrMTabsBin = new XPArrayList();

                String sqlText = CommPkgSQL.GetQuery(CommPkgSQL.MYPAGES_QUERY_GROUPS_WITH_MANDATORY_TABS); 
                IOKDBCursor dbCursor = GetInternalSession().CreateCursor(sqlText);
                dbCursor.SetInt(0, 3);
            
                IOKDBResultSet dbResultSet = dbCursor.Open(-1);
                int y = 0;
            
                IOKDBRow ptRow = dbResultSet.GetRow(0);

                // GetRow returns null past the last row, and that ends the loop. An empty result
                // leaves the map empty.
                while (ptRow != null)
                {
                    MandatoryTabsObject xpmto = new MandatoryTabsObject();

                    int nGroupID = ptRow.GetInt("GroupID");
                    int nCommunityID = ptRow.GetInt("ObjectID");
                    int nOrder = ptRow.GetInt("MandatoryTabOrder");
                    int nIsLocalized = ptRow.GetInt("IsLocalized");
                    String strCommunityName = ptRow.GetString("Name");

                    xpmto.m_strCommunityName = strCommunityName;
                    xpmto.m_nGroupID = nGroupID;
                    xpmto.m_nCommunityID = nCommunityID;
                    xpmto.m_nMandatoryTabOrder = nOrder;
                    xpmto.m_nIsLocalized = nIsLocalized;

                    arrMTabsBin.Add(xpmto);

                    ptRow = dbResultSet.GetRow(++y);
                }

                // then finally set the tabs map, once this thing has been created,
                lock (s_objMandatoryTabsCache)
                {
                    s_xpdtMandatoryTabsLastUpdated = new XPDateTime();
                    s_arrGroupsWithMandatoryTabs = arrMTabsBin;
                }
            }
            finally
            {
                // unlock that bad boy for the next time, also when the query or a row throws
                lock (s_objMandatoryTabsBeingUpdated)
                {
                    s_bIsTabsMapBeingUpdated = false;
                }
            }

            logger.Info("Updated Mandatory Tabs Map");

            return;
        }

		//----------------------------------------------------------------------
		// Abstract method of OMObjectManager
		//----------------------------------------------------------------------
		// see PTObjectManager for header info
		override public OMSchema	GetSchemaInfo ( )
		{
			return OMSCHEMA;
		}

		// Schema object (singleton)
        private static readonly OMCommunitySchema OMSCHEMA = new OMCommunitySchema();

		class MandatoryTabsObject
		{
            public MandatoryTabsObject()
            {
                // this class shouldn't be used publicly, anyways
            }

            public int m_nGroupID;
            public int m_nCommunityID;
            public int m_nMandatoryTabOrder;
            public int m_nIsLocalized;
            public String m_strCommunityName;
		}
		// static members of mandatory mandatory tabs cache
		static XPArrayList s_arrGroupsWithMandatoryTabs = new XPArrayList();
		static long lTenDays = 864000000;
		static long lNow = XPSystem.GetCurrentTimeMilliSec();
		/// <summary>
		/// This starts the timestamp ten days back so that the first QueryMandatoryTabs call after
		/// load triggers BuildMandatoryTabsMap. 864000000 ms is 10 × 24 × 3600 × 1000.
		/// </summary>
		static XPDateTime s_xpdtMandatoryTabsLastUpdated = new XPDateTime(lNow - lTenDays);
		static Object s_objMandatoryTabsCache = new Object();

		static bool s_bIsTabsMapBeingUpdated = false;
		static Object s_objMandatoryTabsBeingUpdated = new Object();

		class OMCommunitySchema: OMSchema
		{
			public OMCommunitySchema()
			{
				OMCLASS_BEGIN( PT_CLASSIDS.PT_COMMUNITY_ID,	"PTCOMMUNITIES",		"PTVCOMMUNITIES",	"PTCOMMSECURITY");
					OM_SCHEMAPROP_LONG(		PT_PROPIDS.PT_PROPID_OWNERID,			"OWNERID"				);
					OM_SCHEMAPROP_STRING(	PT_PROPIDS.PT_PROPID_NAME,				"NAME"					);
					OM_SCHEMAPROP_STRING(	PT_PROPIDS.PT_PROPID_DESCRIPTION,		"DESCRIPTION"			);
					OM_SCHEMAPROP_DATE(		PT_PROPIDS.PT_PROPID_CREATED,			"CREATED"				);
					OM_SCHEMAPROP_DATE(		PT_PROPIDS.PT_PROPID_LASTMODIFIED,		"LASTMODIFIED"			);
					OM_SCHEMAPROP_LONG(		PT_PROPIDS.PT_PROPID_LASTMODIFIEDBY,		"LASTMODIFIEDBY"		); 
					OM_SCHEMAPROP_LONG(		PT_PROPIDS.PT_PROPID_FOLDERID,			"FOLDERID"				);
					OM_SCHEMAPROP_LONG(		PT_PROPIDS.PT_PROPID_ISLOCALIZED,		"ISLOCALIZED"			);
					OM_SCHEMAPROP_STRING(	PT_PROPIDS.PT_PROPID_LANG,			"LANG"					);
					OM_SCHEMAPROP_STRING(	PT_PROPIDS.PT_PROPID_UUID,				"UUID", 38				); 
					OM_SCHEMAPROP_STRING(	PT_PROPIDS.PT_PROPID_COMMUNITY_OWNERINFO,    "OWNERINFO"				);
					OM_SCHEMAPROP_LONG(		PT_PROPIDS.PT_PROPID_COMMUNITY_COMMUNITYTEMPLATEID,	"COMMTEMPID"			);
                    OM_SCHEMAPROP_LONG(		PT_PROPIDS.PT_PROPID_COMMUNITY_INHERITCOMMUNITYTEMPLATE, "INHERITCOMMTEMP"		);
					OM_SCHEMAPROP_LONG(		PT_PROPIDS.PT_PROPID_COMMUNITY_DELETINGFOLDER,"DELETINGFOLDER"		);
                    OM_SCHEMAPROP_LONG(     PT_PROPIDS.PT_PROPID_COMMUNITY_MANDATORYTABORDER, "MANDATORYTABORDER"	);
                    OM_SCHEMAPROP_LONG(     PT_PROPIDS.PT_PROPID_COMMUNITY_SITEMAPROOTID, "SITEMAPROOTID"			);

                    // Additional properities that map directly to core communitiy pages
                    OM_SCHEMAPROP_LONG(     PT_PROPIDS.PT_PROPID_COMMUNITY_FOOTERID,      "FOOTERID"				);
                    OM_SCHEMAPROP_LONG(     PT_PROPIDS.PT_PROPID_COMMUNITY_HEADERID,      "HEADERID"				);
				OMCLASS_END();
			}
		}

        public static void DeleteAllConceptOfUser(int nUserID, InternalSession spIS, IOKDBTransaction vTransContext)
        {
            // Delete the user's community memberships.
            IOKDBCommand ptCommand = spIS.CreateCommand (CommPkgSQL.GetQuery (CommPkgSQL.MYPAGES_DEL_MY_COMMUNITIES_BY_USER));

            // Membership rows store user IDs negated, as in InternalJoinCommunity.
            ptCommand.SetInt(0, -nUserID);
            int nCommRows = ptCommand.Execute(vTransContext);

            logger.Info("PTCommunityManager::DeleteAllConceptOfUser removed {0} community memberships for user {1}.", nCommRows, nUserID);
        }

        public static void DeleteAllConceptOfCommunity(int nCommID, InternalSession spIS, IOKDBTransaction vTransContext)
        {   
            // Delete the community memberships.
            IOKDBCommand ptCommand = spIS.CreateCommand(CommPkgSQL.GetQuery(CommPkgSQL.MYPAGES_DEL_MY_COMMUNITIES_BY_COMM));

            ptCommand.SetInt(0, nCommID);

            int nCommRows = ptCommand.Execute(vTransContext);
            logger.Info("PTCommunityManager::DeleteAllConceptOfCommunity removed {0} community memberships for community {1}.", nCommRows, nCommID);
        }

        public static void UpdatePortletAdminPreference(IPTGadget ptPortlet, String strPreferenceName, InternalSession spIS)
        {
            // Only style preference changes on header-aligned portlets affect how a community
            // renders. Those communities are evicted from the cache so they reload with the new
            // values.
            if(( ( "Portal%u002dStyle".Equals(strPreferenceName) ) || 
                ( "Portal%u002dDisallowCommunityStyleSheetOverride".Equals(strPreferenceName) ) ) && 
                ( ptPortlet.GetAlignment() == PT_GADGET_ALIGNMENTS.PT_GADGETALIGN_HEADER ) )
            {
                IOKDBCursor ptCursor = spIS.CreateCursor(CommPkgSQL.GetQuery(CommPkgSQL.COMMUNITYMANSQL_QUERY_COMMUNITIES_FOR_HEADER_GADGET));
                ptCursor.SetInt(0, ptPortlet.GetObjectID());
                ptCursor.SetInt(1, ptPortlet.GetObjectID());
                IOKDBResultSet ptResultSet = ptCursor.Open(-1);
                for(int i = 0; i < ptResultSet.GetNumRows(); i++)
                {
                    CommunityInfoCache.CACHE_INSTANCE.RemoveObject(ptResultSet.GetRow(i).GetInt("ObjectID"));
                }
            }
        }

        //----------------------------------------------------------------------
		// Private data members
		//----------------------------------------------------------------------
        // IDs for the attributes that the store method will need to know about
        private int m_nCommunityTemplateID;
        private int m_nAdminFolderID;
        private bool m_bCommTempIDChanged;
        private bool m_bNewlyCreatedByCloning = false;
        private bool m_bInheritCommunityTemplate;
        private int m_nSiteMapRootID;

        private XPHashtable m_htPortlets;
        private XPHashtable m_htGroups;
        private XPHashtable m_htSiteMapFolders;
	}
}
