using System;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.directory
{
public partial class PTCatalog : PTBase, IPTCatalog, IPTUnknown {

    public static void DeleteIndexingStatusRow(InternalSession spInternalSession,
        int lClassID, int lObjectID, IOKDBTransaction vTransContext)
    {
        // Only the folder class 17, the card class 18, or a class that PTBaseObjectManager accepts
        // as searchable may be passed.
        OpenCode.Assert((18 == lClassID || 17 == lClassID || PTBaseObjectManager.IsSearchableClassID(lClassID)));

        // The three delete statements are built once and kept in static fields; they are rebuilt
        // only while any of them is still empty.
        if (0 == g_sSQL_DeleteIndexingStatusRow_Folder.Length ||
            0 == g_sSQL_DeleteIndexingStatusRow_Card.Length ||
            0 == g_sSQL_DeleteIndexingStatusRow_SearchableObject.Length)
        {
            string sTemplateSQL = DirPkgSQL.GetQuery("DELETE_INDEXING_ROW");

			g_sSQL_DeleteIndexingStatusRow_Folder =  Global.ReplaceTokens(sTemplateSQL,"PTFolderStatus");
			g_sSQL_DeleteIndexingStatusRow_Card = Global.ReplaceTokens(sTemplateSQL, "PTCardStatus");
			// Only the shared searchable-object table holds rows for many classes, so only its
			// statement also filters on ClassID and needs a second parameter.
			g_sSQL_DeleteIndexingStatusRow_SearchableObject = Global.ReplaceTokens(sTemplateSQL, "PTSearchStatus") + " AND ClassID = ?";
        }

        IOKDBCommand spActivateCommand;
        if (17 == lClassID)
        {
            spActivateCommand = spInternalSession.CreateCommand(g_sSQL_DeleteIndexingStatusRow_Folder);
        }
        else if (18 == lClassID)
        {
            spActivateCommand = spInternalSession.CreateCommand(g_sSQL_DeleteIndexingStatusRow_Card);
        }
        else
        {
            spActivateCommand = spInternalSession.CreateCommand(g_sSQL_DeleteIndexingStatusRow_SearchableObject);
        }
        spActivateCommand.SetInt(0, lObjectID);
        // The class id is bound only for the searchable-object statement, as the folder and card
        // statements have just one parameter.
        if (18 != lClassID && 17 != lClassID)
        {
            spActivateCommand.SetInt(1, lClassID);
        }
        spActivateCommand.Execute(vTransContext);
    }

    /// <summary>
    /// Return the number of parents a cars has in the folder tree
    /// </summary>
    private int GetNumParents(int lCardID)
    {
        string sSQL = DirPkgSQL.GetQuery("SELECT_CARD_NUM_PARENTS");
        IOKDBCursor spParentsCursor = m_InternalSession.CreateCursor(sSQL);
        spParentsCursor.SetInt(0, lCardID);
        IOKDBResultSet spParentsResultSet = spParentsCursor.Open(1);

        // we should always find a card with a valid cardid, ie it's an error if we don't
        if (spParentsResultSet.IsEmpty())
        {
            // -1 signals that the card was not found; any card that is found must have at least
            // one parent.
            return -1;
        }

        // get the number of parents
        IOKDBRow spParentsRow = spParentsResultSet.GetRow(0);
        int nParents = spParentsRow.GetInt("NumParents");
        OpenCode.Assert(nParents > 0);

        return nParents;
    }
    /// <summary>
    /// sets the approval state for a folder
    /// </summary>
    public virtual int SetApprovalState(int lFolderID, int lCardID, int lApprovalState)
    {
        string sSQL = DirPkgSQL.GetQuery("UPDATE_CARD_IN_FOLDER");
        IOKDBCommand spApprovalStateCommand = m_InternalSession.CreateCommand(sSQL);

        spApprovalStateCommand.SetInt(0, lApprovalState);
        spApprovalStateCommand.SetInt(1, lFolderID);
        spApprovalStateCommand.SetInt(2, lCardID);

        int lRowCount = spApprovalStateCommand.Execute();
        // Exactly one folder-and-card row must change; none or several raises an error, and
        // otherwise 0 is returned.
        if (1 != lRowCount)
            ThrowException("PTCatalog::SetApprovalState Folder" + lFolderID +
                " and Card " + lCardID + " row not found", -2147205120);

        return 0;
    }

    /// <summary>
    /// always update the modification date for object. The sp does not do any kind of
    /// validation, and assumes object exists
    /// </summary>
    private void UpdateModificationDate(int classid, int objectid)
    {
        OpenCode.Assert(17 == classid || 18 == classid);

        string sTemplateSQL = DirPkgSQL.GetQuery("UPDATE_MODIFIED_DATE");

        // Only the cards statement is checked, because both statements are always set together in
        // this block.
        if (0 == g_sSQL_UpdateModificationDate_Cards.Length)
        {
			g_sSQL_UpdateModificationDate_Folders = Global.ReplaceTokens(sTemplateSQL, "PTFolders");
			g_sSQL_UpdateModificationDate_Cards = Global.ReplaceTokens(sTemplateSQL, "PTCards");
        }

        IOKDBCommand spUpdateCommand;

        if (17 == classid)
        {
            spUpdateCommand = m_InternalSession.CreateCommand(g_sSQL_UpdateModificationDate_Folders);
        }
        else
        {
            spUpdateCommand = m_InternalSession.CreateCommand(g_sSQL_UpdateModificationDate_Cards);
        }

        spUpdateCommand.SetDate(0, new XPDateTime());
        spUpdateCommand.SetInt(1, objectid);
        spUpdateCommand.Execute();
    }

    private void SetParentFolderID(int lFolderID, XPStringBuilder strName, int lNewParentFolderID,
        IOKDBTransaction vTransContext)
    {
        string oldname = strName.ToString();
        // initial setting of the folder name to the original name
        string folderName = oldname;

        // Do the Rename SQL here since it's possible that a subfolder
        // move could conflict with an existing subfolder name, causing a unique index
        // constrain exception, but the given name could be renamed to be something unique...
        for (int i = 0; i < gx_lMaxNameRetries; i++)
        {
            // move the folder
            string sSQL = DirPkgSQL.GetQuery("UPDATE_FOLDERS_PARENT_ID");
            IOKDBCommand spCommand = m_InternalSession.CreateCommand(sSQL);

            spCommand.SetInt(0, lNewParentFolderID);
            spCommand.SetString(1, folderName);
            spCommand.SetInt(2, lFolderID);

            try
            {
                spCommand.Execute(vTransContext);
            }
            catch (OKSQLException)
            {
                if (i == gx_lMaxNameRetries - 1)
                {
                    throw;
                }
                // A SQL failure is taken to mean a clash with a sibling's name under the new
                // parent, so a unique name based on the original is picked and used by the next
                // pass.
                folderName = GetUniqueSubfolderName(lNewParentFolderID, lFolderID, oldname,
                    vTransContext);
                // The caller's builder is emptied and refilled, so the caller sees the new name
                // through strName.
                strName.SetLength(0);
                strName.Append(folderName);
            }
            catch (PTException pte)
            {
                ThrowException("Error setting the Parent Folder ID of the folder",
                    pte.GetErrorCode());
            }
        }
    }

    private int InternalDeleteCardReferences(int lFolderID, XPArrayList arCardIDs,
                                        IOKDBTransaction vTransContext)
    {
        int lNumCardsToRemove = arCardIDs.GetSize();
        int lNumRowsAffected = 0;

        // the number of things I can put in an IN ( ) is limited, so I need to break this up into chunks
        for (int i = 0; i < lNumCardsToRemove; i += 20)
        {
            // Chunks hold at most 20 ids, so the last chunk takes the remainder; for 45 cards the
            // chunks are 20, 20 and 5.
            int lCurrChunkSize = lNumCardsToRemove - i;
            lCurrChunkSize = lCurrChunkSize > 20 ? 20 : lCurrChunkSize;

            // make a string of ?'s, sperated by ,'s, if two things are deleted, you get "?,?".
            XPStringBuilder strParameters = new XPStringBuilder("?");
            for (int j = 1; j < lCurrChunkSize; j++)
            {
                strParameters.Append(",?");
            }

            // the number of parents have to be adjusted. Number of parents is the number of times a
            // card occurs in the folder tree, conceptually not the number of references to a card in the
            // PTFoldersTree. As a result, we need to do both things - the number of parents has to be
            // adjusted AND the reference has to be removed.

            // decrement the number of parents
            string sTemplateSQL = DirPkgSQL.GetQuery("UPDATE_CARD_NUM_PARENTS_DECR");
            // The template's token is replaced by one placeholder per id in this chunk, so the
            // placeholder count always matches the parameters bound below.
            string sSQL = Global.ReplaceTokens(sTemplateSQL, strParameters.ToString());
            IOKDBCommand spCommand = m_InternalSession.CreateCommand(sSQL);

            // add the cardids to the command
            for (int j = 0; j < lCurrChunkSize; j++)
            {
                // Parameters are zero-based within a chunk, while j + i indexes the whole list.
                spCommand.SetInt(j, XPConvert.ToInteger(arCardIDs.GetElement(j + i)));
            }

            // Only rows changed by the parent-count decrement are added to the returned total;
            // rows removed by the reference delete are not counted.
            int lNumRows = spCommand.Execute(vTransContext);

            lNumRowsAffected += lNumRows;

            // remove the reference
            sTemplateSQL = DirPkgSQL.GetQuery("DELETE_CARD_REFERENCE");
            sSQL = Global.ReplaceTokens(sTemplateSQL, strParameters.ToString());
            spCommand = m_InternalSession.CreateCommand(sSQL);

            // firstly add a foldderid to delet a card reference out of a card
            spCommand.SetInt(0, lFolderID);

            // add the cardids to the command
            for (int j = 0; j < lCurrChunkSize; j++)
            {
                spCommand.SetInt(1 + j, XPConvert.ToInteger(arCardIDs.GetElement(j + i)));
            }

            // This count is overwritten and never added to the result.
            lNumRows = spCommand.Execute(vTransContext);
        }

        return (lNumRowsAffected);
    }

    /// <summary>
    /// Adds a reference to a card in a folder.
    /// </summary>
    /// <returns>False if the insert failed due to the card already
    /// existing in the folder, true otherwise.</returns>
    public static bool InsertCardReference(InternalSession spInternalSession,
                           int lFolderID, int lCardID, int lLinkState, IOKDBTransaction vTransContext)
    {
        string sSQL = DirPkgSQL.GetQuery("INSERT_CARD_REFERENCE");
        IOKDBCommand spInsertCommand = spInternalSession.CreateCommand(sSQL);
        spInsertCommand.SetInt(0, lFolderID);
        spInsertCommand.SetInt(1, lCardID);
        spInsertCommand.SetInt(2, lLinkState);

        try
        {
            spInsertCommand.Execute(vTransContext);
        }
        catch (OKSQLException sqle)
        {
            logger.Debug("Attempt to InsertCardReference for card id=" + lCardID + " failed (PT_E_DBEXECUTESQL). Error:  \"" + ((XPException)sqle).GetMessage() + "\" {crawl trace}");
            // This exception happens because we are catching PT_E_DBEXECUTESQL and we assume
            // this happens when adding two cards with the same id to a folder. So this function
            // should return false.
            return false;
        }
        catch (Exception e)
        {
            logger.Debug(e, "Attempt to InsertCardReference for card id=" + lCardID + " failed (not PT_E_DBEXECUTESQL). {crawl trace}");
            throw new XPException("Error while trying to add a reference to card " + lCardID
                + " in folder " + lFolderID, e);
        }
        return true;
    }

    private bool InsertCardReferenceWithRank(InternalSession spInternalSession,
                                                    int lFolderID, int lCardID, int lRank, int lLinkState, IOKDBTransaction vTransContext)
    {
        string sSQL = DirPkgSQL.GetQuery("INSERT_CARD_REFERENCE_WITH_RANK");
        IOKDBCommand spInsertCommand;

        spInsertCommand = spInternalSession.CreateCommand(sSQL);
        spInsertCommand.SetInt(0, lFolderID);
        spInsertCommand.SetInt(1, lCardID);
        spInsertCommand.SetInt(2, lRank);
        spInsertCommand.SetInt(3, lLinkState);

        bool bInsertFailed = false;

        try
        {
            spInsertCommand.Execute(vTransContext);
        }
        catch (OKSQLException)
        {
            bInsertFailed = true;
            // the card already is in this folder, this is not an error, this function
            // should just return false
        }
        catch (Exception e)
        {
            logger.Debug(e, "Error while trying to update a reference to card " + lCardID
                + " in folder " + lFolderID + " with rank " + lRank);
            throw new XPException("Error while trying to update a reference to card " + lCardID
                + " in folder " + lFolderID + " with rank " + lRank, e);
        }

        if (bInsertFailed)
        {
            sSQL = DirPkgSQL.GetQuery("UPDATE_CARD_REFERENCE_WITH_RANK");
            spInsertCommand = spInternalSession.CreateCommand(sSQL);
            spInsertCommand.SetInt(0, lRank);
            spInsertCommand.SetInt(1, lLinkState);
            spInsertCommand.SetInt(2, lFolderID);
            spInsertCommand.SetInt(3, lCardID);

            logger.Info("InsertCardReferenceWithRank: Insert failed, try an update.  For card " + lCardID + ", folder " + lFolderID + ", rank " + lRank);

            try
            {
                spInsertCommand.Execute(vTransContext);
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to update a reference to card " + lCardID
                    + " in folder " + lFolderID + " with rank " + lRank);
                throw new XPException(e);
            }
            // False means an existing link was updated; true means a new link was inserted.
            return false;
        }

        return true;
    }

    private void IncrNumParents(int lCardID, IOKDBTransaction vTransContext)
    {
        string sSQL = DirPkgSQL.GetQuery("UPDATE_CARD_NUM_PARENTS_INCR");
        IOKDBCommand spParentsCommand = m_InternalSession.CreateCommand(sSQL);

        spParentsCommand.SetInt(0, lCardID);
        spParentsCommand.Execute(vTransContext);
    }

    private int GetFolderAccessLevel(int lFolderID)
    {
        // Members of group 1, checked through the group hierarchy, skip the access-level query
        // entirely.
        if (PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), 1))
        {
            if (IsExistentObject((int)PT_CLASSIDS.PT_CATALOGFOLDER_ID, lFolderID))
            {
                // In this special case, it is an admin and it is trying to get the access level
                // of an existing folder, so he should have full access to that folder.
                // Therefore 15 = 0x0000000F has to be returned as the access level.
                return 15;
            }
            else
            {
                // In this special case, it is an admin and it is trying to get the access level
                // of an nonexisting folder, this should be ok, therefore 0 has to be returned
                // for the access level.
                return 0;
            }
        }

        int nUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

        string sSQL = DirPkgSQL.GetQuery("SELECT_FOLDER_ACCESS_LEVEL");
        IOKDBCursor spCursor = m_InternalSession.CreateCursor(sSQL);
        spCursor.SetInt(0, lFolderID);
        spCursor.SetInt(1, nUserID);

        // The user can get access levels through several rows; the highest one wins, and with no
        // rows the level is 0.
        IOKDBResultSet spResultSet = spCursor.Open(-1);
        int lHighestAccessLevel = 0;

        for (int i = 0; i < spResultSet.GetNumRows(); ++i)
        {
            IOKDBRow spAccessLevelRow = spResultSet.GetRow(i);

            int lAccessLevel = spAccessLevelRow.GetInt("ACCESSLEVEL");

            if (lHighestAccessLevel < lAccessLevel)
            {
                lHighestAccessLevel = lAccessLevel;
            }

            logger.Info("GetFolderAccessLevel: folderid = " + lFolderID + ", this AccessLevel = " + lAccessLevel + ", AccessLevel = " + lHighestAccessLevel);
        }

        logger.Info("GetFolderAccessLevel: folderid = " + lFolderID + ", AccessLevel = " + lHighestAccessLevel);
        return (lHighestAccessLevel);
    }

    /// <summary>
    /// Different from GetFolderAccessLevel, the user gets view permission on a card
    /// only as long as a containing folder can be browsed by the user.
    /// </summary>
    private int GetCardAccessLevel(int lObjectID)
    {
        if (PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), 1))
        {
            if (IsExistentObject((int)PT_CLASSIDS.PT_CATALOGCARD_ID, lObjectID))
            {
                // In this special case, it is an admin and it is trying to get the access level
                // of an existing card, so it should having full access to that card. 15 =
                // 0x0000000F has to be returned as the access level.
                return 15;
            }
            else
            {
                // this is a special case, the admin is trying to get the access level of a
                // nonexisting card, this is ok, 0 has to be returned as the access level.
                return 0;
            }
        }


        int lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

        string sSQL = DirPkgSQL.GetQuery("SELECT_CARD_ACCESS_LEVEL");
        IOKDBCursor spCursor;

        spCursor = m_InternalSession.CreateCursor(sSQL);
        spCursor.SetInt(0, lObjectID);
        spCursor.SetInt(1, lUserID);
        // The user id is bound twice because the query takes it in two places.
        spCursor.SetInt(2, lUserID);

        int lAccessLevel = 0;
        int lBrowseAccessLevel = 0;

        IOKDBResultSet spResultSet = spCursor.Open(-1);

        // Levels are read only when exactly one row comes back; no row or several rows leave both
        // levels at 0.
        if (1 == spResultSet.GetNumRows())
        {
            IOKDBRow spAccessLevelRow = spResultSet.GetRow(0);

            lAccessLevel = spAccessLevelRow.GetInt("ACCESSLEVEL");
            lBrowseAccessLevel = spAccessLevelRow.GetInt("BROWSEACCESSLEVEL");
        }

        /*
         * Without browse access to a containing folder, the user gets no access to the card.
         */
        if (0 == lBrowseAccessLevel)
        {
            lAccessLevel = 0;
        }

        return lAccessLevel;
    }
    private bool IsExistentObject(int lClassID, int lObjectID)
    {
        IOKDBCursor spCatalogCardCheckCursor = null;
        string sSQL;
        switch (lClassID)
        {
            case (int)PT_CLASSIDS.PT_CATALOGCARD_ID:
                sSQL = DirPkgSQL.GetQuery("IS_EXISTING_CARD");
                spCatalogCardCheckCursor = m_InternalSession.CreateCursor(sSQL);
                break;
            case (int)PT_CLASSIDS.PT_CATALOGFOLDER_ID:
                sSQL = DirPkgSQL.GetQuery("IS_EXISTING_FOLDER");
                spCatalogCardCheckCursor = m_InternalSession.CreateCursor(sSQL);
                break;
            // Only cards and folders can be checked; any other class raises E_INVALIDARG.
            default:
                ThrowException("Error: unsupported argument passed to CPTCatalog::IsExistentObject.", PT_RESULTCODES.PT_E_INVALIDARG);
                break;
        }

        spCatalogCardCheckCursor.SetInt(0, lObjectID);
        IOKDBResultSet spResultSet = spCatalogCardCheckCursor.Open(1);

        bool bIsExist = false;

        if (1 == spResultSet.GetNumRows())
            bIsExist = true;

        return bIsExist;
    }

    private void VerifyExistenceOfObjects(int lClassID, int[] arObjectIDs,
    XPArrayList arObjectExists)
    {
        int n = arObjectIDs.Length;

        // to be able to set proper values in the arObjectExists we need
        // to have a mapping from objectid to the position in the array.
        // If we didn't have this, we'd have to do a linear search, and this could
        // easily be (n^2). Using a hashtable insures that the cost is n*lg(n);
        XPHashtable objectidIndexMap = new XPHashtable();

        for (int i = 0; i < n; i++)
        {
            // If an id appears twice, the later position replaces the earlier one in the map, so
            // only that position is set to true and the earlier one stays false.
            objectidIndexMap.PutElement(arObjectIDs[i], i);
            // Every position starts false, so ids missing from the results stay false without
            // further work.
            arObjectExists.Add(false); // prefil with false
        }

        // the number of things I can put in an IN ( ) is limited
        for (int k = 0; k < n; k += 20)
        {
            // Chunks hold at most 20 ids; 45 ids give chunks of 20, 20 and 5.
            int lCurrChunkSize = n - k;
            lCurrChunkSize = lCurrChunkSize > 20 ? 20 : lCurrChunkSize;

            // make a string of ?'s, sperated by ,'s, if two things are being asked about,
            // you get "?,?".
            XPStringBuilder sParameters = new XPStringBuilder("?");
            int j;
            for (j = 1; j < lCurrChunkSize; j++)
            {
                sParameters.Append(",?");
            }

            // query db to find which folders exist
            string sSQL = "";
            switch (lClassID)
            {
                case (int)PT_CLASSIDS.PT_CATALOGCARD_ID:
                    {
                        string sTemplateSQL = DirPkgSQL.GetQuery("VERIFY_EXISTENCE_OF_CARDS");
						sSQL = Global.ReplaceTokens(sTemplateSQL, sParameters.ToString());
                        break;
                    }
                case (int)PT_CLASSIDS.PT_CATALOGFOLDER_ID:
                    {
                        string sTemplateSQL = DirPkgSQL.GetQuery("VERIFY_EXISTENCE_OF_FOLDERS");
						sSQL = Global.ReplaceTokens(sTemplateSQL, sParameters.ToString());
                        break;
                    }
                default:
                    ThrowException("Error: unsupported argument passed to CPTCatalog::VerifyExistenceOfObjects.", PT_RESULTCODES.PT_E_INVALIDARG);
                    break;
            }

            // For an unsupported class ThrowException is reached first, so this line is not
            // reached with an empty query.
            IOKDBCursor spCursor = m_InternalSession.CreateCursor(sSQL);

            // one at the time since we are using an IN ( ) in the sql.
            for (j = 0; j < lCurrChunkSize; j++)
            {
                spCursor.SetInt(j, arObjectIDs[j + k]);
            }

            IOKDBResultSet spResultSet = spCursor.Open(-1);

            int nExist = spResultSet.GetNumRows();

            // setup the values in the return array at the right positions
            for (j = 0; j < nExist; j++)
            {
                IOKDBRow spRow = spResultSet.GetRow(j);
                int lObjID = spRow.GetInt("ObjectID");
                int pos;

                // need to translate the lObjID to the position in the array
                pos = XPConvert.ToInteger(objectidIndexMap.GetElement(lObjID));
                arObjectExists.SetElement(pos, true);
            }
        }
    }

    public virtual IPTAccessList GetNewObjectSecurityProfile(int lClassID)
    {
        OpenCode.Assert(17 == lClassID || 18 == lClassID);

        PTAccessList spACL = new PTAccessList();

        // Specifying NTFS-style full access for the user creating this folder
        IPTAccessList spIPTAccessList = spACL;
        int access_level = 15;

        CAT_ACLEntry[] aclEntries;

        if (lClassID == (int)PT_CLASSIDS.PT_CATALOGFOLDER_ID)
        {
            aclEntries = sx_arFolderDefaultSecurity;
        }
        else
        {
            aclEntries = sx_arCardDefaultSecurity;
        }

        // The default security tables end with an entry whose group id is 0; without that entry
        // the loop would read past the end of the array.
        for (int i = 0; 0 != aclEntries[i].nGroupID; i++)
        {
            spIPTAccessList.Add((int)PT_CLASSIDS.PT_USERGROUP_ID,
                aclEntries[i].nGroupID, aclEntries[i].nAccessLevel,
                aclEntries[i].pszName, -1, aclEntries[i].bReadOnly);
        }

        // the following lines are supposed to force save to take place, so the function
        // will write to the database.
        IPTPersist spIPTPersist = spACL;
        // Marking the list dirty makes a later save write it to the database even though nothing
        // was loaded.
        spIPTPersist.SetDirty(true);

        // The creator gets its own full-access entry unless it has both the catalog override right
        // and admin status; lacking either one adds the entry.
        if (!m_InternalSession.GetSessionInfo().CheckForActivityRight((int)PT_ACTIVITY_RIGHTS.PT_ACTIVITY_RIGHT_EDIT_DOCUMENT_DIRECTORY) ||
            !m_InternalSession.GetSessionInfo().CheckCurrentUserIsAdmin())
        {
            spIPTAccessList.Add((int)PT_CLASSIDS.PT_USER_ID,
                m_InternalSession.GetSessionInfo().GetCurrentUserID(), access_level,
                m_InternalSession.GetSessionInfo().GetCurrentUserName(), -1, false);
        }

        return spIPTAccessList;
    }

    public virtual void VerifyPermissions(int classid, int objectid, int lMinAccessLevel)
    {
        int access_right;

        // Every class other than folder is checked as a card.
        if ((int)PT_CLASSIDS.PT_CATALOGFOLDER_ID == classid)
        {
            access_right = GetFolderAccessLevel(objectid);
        }
        else
        {
            access_right = GetCardAccessLevel(objectid);
        }

        // Levels are compared as plain numbers, so any level at or above the minimum passes.
        if (lMinAccessLevel > access_right)
        {
            ThrowException("Current User does not have sufficient permission (" + lMinAccessLevel
                + ") to catalog " + (((int)PT_CLASSIDS.PT_CATALOGFOLDER_ID == classid) ? "folder" : "card")
                + " with id = " + objectid, PT_RESULTCODES.PT_E_ACCESSDENIED);
        }
    }

    private void InternalCopyFolder(IPTFolder spFolderDestination, IPTFolder spFolderToCopy, bool bCopyCards, bool bRecursive)
    {
        int lFolderID;

        int lParentFolderID = spFolderDestination.GetObjectID();

        IPTFolder spNewFolder = CreateFolder(lParentFolderID);

        //
        //--  Copy the properties from the original folder to the new folder
        //
        string strName = spFolderToCopy.GetName();

        IXPPropertyBag spPropBag = PortalObjectsFactory.CreatePropertyBag();

        ((IPTPersist)spFolderToCopy).Save(spPropBag);

        //-- When loading the bag, set the new parent folder so PTBag::Item
        //-- returns the properties of the new folder.
        //--

        spPropBag.Write("ParentFolderID", lParentFolderID);

        //-- Obtain the destination's folder level and increment the value for
        //-- the copy.
        // The copy is one level below the destination, so it is the destination's level plus one.
        spPropBag.Write("FolderLevel", spFolderDestination.GetFolderLevel() + 1);

        //-- Obtain the path from the destination folder and extend it to
        //-- include this current folder.
        XPStringBuilder strPath = new XPStringBuilder();
        strPath.Append(spFolderDestination.GetPath());
        // The path is built from the destination's path plus the source folder's name, joined
        // with a backslash.
        strPath.Append("\\");
        strPath.Append(spFolderToCopy.GetName());

        spPropBag.Write("Path", strPath.ToString());

        //-- Remove the ObjectID and let the new folder set this property.
        spPropBag.Remove("ObjectID");

        ((IPTPersist)spNewFolder).Load(spPropBag);

        // A fresh UUID is given so the copy does not share the source's identity.
        string newfolderUUID = Global.PTGenerateObjectUUID();
        ((IPTMigratable)spNewFolder).SetObjectUUID(newfolderUUID);

        ((IPTPersist)spNewFolder).SetDirty(true);

        //
        //-- obey the settings of the original folder
        //
        if (0 != spFolderToCopy.GetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PUT_CARDS_HERE))
        {
            spNewFolder.SetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PUT_CARDS_HERE, 1);
            logger.Info("InternalCopyFolder: Folder [" + strName + "] is set to \"Default Here\". Copy will have the same settings");
        }
        else if (0 != spFolderToCopy.GetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS))
        {
            spNewFolder.SetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS, 1);
            logger.Info("InternalCopyFolder: Folder [" + strName + "] is set to \"Pass All Cards\". Copy will have the same settings");
        }
        else if (0 != spFolderToCopy.GetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS))
        {
            spNewFolder.SetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS, 1);
            logger.Info("InternalCopyFolder: Folder [" + strName + "] is set to \"Pass No Cards\". Copy will have the same settings");
        }

        // don't want to copy default subfolder yet, because it's ID could change when copied recursively.
        // instead, copy it after all subfolders are copied
        spNewFolder.SetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_DEFAULT_SUBFOLDERID, 0);

        //
        // localized lname/description
        //
        lFolderID = spFolderToCopy.GetObjectID();
        object[][] pExtraPropGroup = PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(m_InternalSession, (int)PT_CLASSIDS.PT_CATALOGFOLDER_ID, lFolderID, (int)0);
        if (null != pExtraPropGroup)
        {
            spNewFolder.SetLocalizedNames(pExtraPropGroup);
        }
        pExtraPropGroup = PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(m_InternalSession, (int)PT_CLASSIDS.PT_CATALOGFOLDER_ID, lFolderID, (int)1);
        if (pExtraPropGroup != null)
        {
            spNewFolder.SetLocalizedDescriptions(pExtraPropGroup);
        }

        ((IPTStorable)spNewFolder).Store();

        //
        //-- Extended Properties
        // copy extended properties
        //
        int new_folderid = ((IPTServerContext)spNewFolder).GetObjectID();
        IPTObjectProperties srcprops = ((IPTObject)spFolderToCopy).GetObjectProperties();
        IPTObjectProperties dstprops = ((IPTObject)spNewFolder).GetObjectProperties();

        IPTQueryResult sSQLQueryStr = srcprops.GetPropertyData((int)PT_PROPIDS.PT_PROPID_ALL);
        int nExtPropCount = sSQLQueryStr.RowCount();

        if (0 != nExtPropCount)
        {
            // Row 0 holds property ids and row 1 holds the values at the same positions.
            object[][] ary = new object[2][];
            for (int i = 0; i < 2; i++)
            {
                ary[i] = new object[nExtPropCount];
            }

            for (int row = 0; row < nExtPropCount; row++)
            {
                int iPropID = sSQLQueryStr.ItemAsInt(row, 1);
                ary[0][row] = iPropID;
                object pProp = sSQLQueryStr.ItemAsObject(row, 67108864);
                ary[1][row] = pProp;
            }
            dstprops.SetPropertyData(ary);
        }

        sSQLQueryStr = srcprops.GetPropertyRefData((int)PT_PROPIDS.PT_PROPID_ALL);
        nExtPropCount = sSQLQueryStr.RowCount();

        if (0 != nExtPropCount)
        {
            object[][] ary = new object[2][];
            for (int i = 0; i < 2; i++)
            {
                ary[i] = new object[nExtPropCount];
            }

            for (int row = 0; row < nExtPropCount; row++)
            {
                int iPropID = sSQLQueryStr.ItemAsInt(row, 1);
                ary[0][row] = iPropID;
                object pProp = sSQLQueryStr.ItemAsObject(row, 67108864);
                ary[1][row] = pProp;
            }
            dstprops.SetPropertyRefData(ary);
        }

        ((IPTStorable)spNewFolder).Store();

        // Copy Classification filters after ensuring that folder is valid
        IPTQueryResult pAllClassifyFilters = spFolderToCopy.QueryClassificationFilters();
        int nClassifyCount = pAllClassifyFilters.RowCount();
        for (int row = 0; row < nClassifyCount; row++)
        {
            int classifyfilterid = pAllClassifyFilters.ItemAsInt(row, 4194304);
            spNewFolder.AddClassificationFilter(classifyfilterid);
        }

        // Copy documents if specified from source folder and add these documents to the new folder
        if (bCopyCards)
        {
            IPTQueryResult pCardNodes = spFolderToCopy.QueryCards(1, true, null, 0, -1, null);
            int numCards = pCardNodes.RowCount();
            if (numCards > 0)
            {
                int[] cardIDs = new int[numCards];
                for (int row = 0; row < numCards; row++)
                {
                    int cid = pCardNodes.ItemAsInt(row, 1);
                    cardIDs[row] = cid;
                }

                // Cards are linked to the copy as already approved, whatever their state was in
                // the source.
                AddMultipleCardsToFolder(cardIDs, new_folderid, (int)PT_CARDREF_STATES.PT_APPROVED, false);
            }
        }

        // Copy children folders if specified (depth-first algorithm)
        if (bRecursive)
        {
            IPTQueryResult pFolderNodes = spFolderToCopy.QuerySubfolders(1, 0, null, 0, -1, null);
            int numSubfolders = pFolderNodes.RowCount();
            for (int row = 0; row < numSubfolders; row++)
            {
                int folderid = pFolderNodes.ItemAsInt(row, 1);
                // Each subfolder is copied depth first under the new folder, with the same
                // options.
                IPTFolder spCopyFolder = OpenFolder(folderid, false);
                InternalCopyFolder(spNewFolder, spCopyFolder, bCopyCards, bRecursive);
            }

            // copy the default subfolder setting, now that we have the name in the destination
            int  default_folderid = spFolderToCopy.GetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_DEFAULT_SUBFOLDERID);
            // A default subfolder of 0, or one that points at the source folder itself, is not
            // remapped, so the copy keeps the 0 set earlier.
            if (0 != default_folderid && ((IPTServerContext)spFolderToCopy).GetObjectID() != default_folderid)
            {
                // query the name of the defaultsubfolder. Rather than get all the folders and search for the
                // folder we want, we just ask for the one we want and grab it's objectid
                PTQueryFilter filter = new PTQueryFilter(1);
                filter.SetOperand(0, PT_PROPIDS.PT_PROPID_OBJECTID);
                filter.SetOperator(0, PT_FILTEROPS.PT_FILTEROP_EQ);
                filter.SetValue(0, default_folderid);
                IPTQueryResult subfolders = spFolderToCopy.QuerySubfolders((int)PT_CLASSIDS.PT_CATALOGFOLDER_ID, 0, null, 0, -1, filter.ToArray());
                OpenCode.Assert(1 == subfolders.RowCount());
                // our catalog userinterface jsp caches the name, but it ought to work for other clients as well.
                string defaultsubfoldername = subfolders.ItemAsString(0, 16);
                int folderid = subfolders.ItemAsInt(0, 1);

                logger.Info("InternalCopyFolder: Folder [{0} has default subfolder [{1}] (objectid={2})", strName, defaultsubfoldername, XPConvert.ToString(folderid));
                // now we have the name, look for that name in the destination folder
                filter.SetOperand(0, PT_PROPIDS.PT_PROPID_NAME);
                filter.SetValue(0, defaultsubfoldername);
                subfolders = spNewFolder.QuerySubfolders(1, 0, null, 0, -1, filter.ToArray());
                // The name must match exactly one subfolder of the copy; sibling names are unique,
                // so the copy should have one match.
                OpenCode.Assert(1 == subfolders.RowCount());
                int defaultfolderid = subfolders.ItemAsInt(0, 1);
                // set the default subfolder of the new folder to be teh correct objectid
                spNewFolder.SetSettings((int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_DEFAULT_SUBFOLDERID, defaultfolderid);
                logger.Info("InternalCopyFolder: Folder [" + strName + "] default subfolder [" + defaultsubfoldername + "] (objectid=" + folderid + "). Copy has default subfolder [" + defaultsubfoldername + "] (objectid=" + defaultfolderid + ")");
            }
            else
            {
                logger.Info("InternalCopyFolder: Folder [" + strName + "] default subfolder setting is objectid=" + default_folderid);
            }
            // The copy is locked before the final store unless its lock state is already 1.
            if (1 != spNewFolder.GetLockState())
            {
                spNewFolder.LockObject();
            }
            ((IPTStorable)spNewFolder).Store();
        }
        // The copy is unlocked after every path, including when bRecursive is false and no lock
        // was taken here.
        spNewFolder.UnlockObject();
    }
}
}
