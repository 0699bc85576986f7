/*
 * Moves a folder under a new parent, opens cards and folders after checking access, and reports
 * card access and card parent paths. MoveFolderInternal checks the move first, then locks the
 * source and the target through OpenFolder. In one database transaction it rewrites FolderLevel
 * and the per-level NameAtLevel and IDAtLevel columns of the affected rows, for levels 1 to 28.
 * OpenCard and OpenFolder fill a property bag and refuse access level 0, or a lock request below
 * level 7; they then load the object and can lock it. QueryCardIsVisible, QueryCardAccess and
 * OpenCard all depend on QueryCardAccessInternal. Every public method here logs a failure with a
 * description of the call and rethrows it wrapped in XPException, so nested calls log the same
 * failure more than once.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;

using db = com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;

namespace com.dalrilia.server.impl.directory
{
    /// <summary>
    ///  This class exposes the methods to manipulate: Card, Folder and Path components
    /// </summary>
    public partial class PTCatalog : PTBase, IPTCatalog
    {
        /// <summary>
        /// Checks that need no locks run first. Then the source is locked, then the target, and
        /// both locks are held until after commit and AdjustForDeletedFolder. Moving a folder to
        /// the parent it already has releases the source lock and returns without touching the
        /// database.
        /// </summary>
        public virtual void MoveFolderInternal(int lFolderID, int lTargetFolderID)
        {
            // These are declared outside the try so the outer handler can release only the locks
            // actually taken. A null here means OpenFolder never returned for that folder, so no
            // unlock is tried.
            IPTServerContext sourceFolderAsRIC = null;
            IPTServerContext targetFolderAsRIC = null;
            try
            {

                //first validations that dont involve locking

                CheckNotDescendant(lFolderID, lTargetFolderID);
                // If either check throws, the outer handler sees both context references still
                // null and unlocks nothing.
                CheckForFolderNamingConflicts(lFolderID, lTargetFolderID);

                //now validations that involve locking
                // always lock in the same order to avoid deadlock

                IPTFolder sourceFolder = OpenFolder(lFolderID, true);
                // OpenFolder with true has already refused a level below 7 and locked the folder.
                // The cast exposes UnlockObject, which the early return, the success path and the
                // outer handler each call.
                sourceFolderAsRIC = (IPTServerContext)sourceFolder;

                // The current parent serves two purposes: the no-op check below, and
                // AdjustForDeletedFolder after commit, which is given the parent the folder
                // leaves.
                int parentFolderID = sourceFolder.GetParentFolderID();

                // With the same parent there is nothing to move. The target was never opened, so
                // only the source lock is released.
                if ((parentFolderID == lTargetFolderID))
                {
                    sourceFolderAsRIC.UnlockObject();
                    return;
                }

                // The target is opened after the source, in the lock order the comment above
                // requires. If this throws, the outer handler unlocks only the source.
                IPTFolder targetFolder = OpenFolder(lTargetFolderID, true);
                targetFolderAsRIC = (IPTServerContext)targetFolder;

                //make sure I have write on all
                VerifyPermissions(17, lFolderID, 7);
                // Both folders are checked with identical arguments, and both must pass before any
                // modification date is updated.
                VerifyPermissions(17, lTargetFolderID, 7);

                // These calls run before BeginTrans and receive no transaction object.
                UpdateModificationDate(17, lFolderID);
                UpdateModificationDate(17, lTargetFolderID);
                
                db.IOKDBTransaction transaction = null;

                try
                {

                    // SetParentFolderID and all of the UPDATE statements below get this
                    // transaction, so an exception in any of them rolls them back together.
                    transaction = m_InternalSession.BeginTrans();

                    // The builder starts as the current name. SetParentFolderID receives it and
                    // may change it, and the comparison below detects that change.
                    XPStringBuilder name = new XPStringBuilder();

                    name.Append(sourceFolder.GetName());
                  
                    bool renameFolder = false;

                    // Called inside the transaction with the folder, the name builder and the new
                    // parent, before any path rows are rewritten.
                    SetParentFolderID(lFolderID, name, lTargetFolderID, transaction);

                    // A changed name sets renameFolder. In each branch this adds a NameAtLevel
                    // placeholder at the folder's new level, bound to the new name with a leading
                    // backslash.
                    if (0 != XPStringUtility.Compare(name.ToString(), sourceFolder.GetName()))
                    {
                        sourceFolder.SetName(name.ToString());
                        renameFolder = true;
                    }


                    //---- now update all descendants
                    string queryStr;
                    IOKDBCommand updateCmd;
                    IOKDBCursor findCursor;
                    IOKDBRow row;
                    // This is the level before the move. Compared with targetFolderLevel it
                    // selects one of three branches and gives levelDelta.
                    int sourceFolderLevel = sourceFolder.GetFolderLevel();

                    queryStr = DirPkgSQL.GetQuery("SELECT_FOLDER_ID_PATH");
                    findCursor = m_InternalSession.CreateCursor(queryStr);
                    // Reads the target's own row. Its FolderLevel and IDAtLevel columns give the
                    // target's chain of ancestor IDs.
                    findCursor.SetInt(0, lTargetFolderID);
                    IOKDBResultSet rs = findCursor.Open(1);

                    XPArrayList parentFolderIDs = new XPArrayList();

                    // The target was just opened and locked, so its row is expected to exist.
                    OpenCode.Assert(!rs.IsEmpty());
                    row = rs.GetRow(0);
                    // The moved folder sits one level below the target: a target at level 3 gives
                    // 4.
                    int targetFolderLevel = 1 + row.GetInt("FolderLevel");

                    //this is guaranteed
                    OpenCode.Assert((targetFolder.GetFolderLevel() == targetFolderLevel-1));

                    int nix = 0;
                    // Element k-1 of parentFolderIDs holds the ID at level k of the new path. For
                    // a target A\C\D at level 3 with IDs 10, 20 and 30, targetFolderLevel is 4 and
                    // the list becomes 10, 20, 30, then lFolderID.
                    for (nix = 1; nix < targetFolderLevel; nix++)
                    {
                        string IDAtLevel = "IDAtLevel" + nix;
                        int folderID = row.GetInt(IDAtLevel);
                        
                        parentFolderIDs.Add(folderID);
                    }
                    // The folder's own ID fills the last position, level targetFolderLevel.
                    parentFolderIDs.Add(lFolderID);
                   
                    // This runs before any path row changes and is given the folder's old level.
                    SetBranchIndexingStatus(lFolderID, sourceFolderLevel, 1, null);

                    // create the parsed source path
                    string sourcePath = sourceFolder.GetPath();
                    XPArrayList sourceNames = new XPArrayList();
                    // One element per level. The first sourceFolderLevel elements are read, both
                    // to find where the old and new paths diverge and as WHERE bind values.
                    PTCatalogCommon.ParseFolderPath(sourcePath, sourceNames);

                    // create the parsed target path
                    string targetPath = targetFolder.GetPath() + "\\" + sourceFolder.GetName();
                    XPArrayList targetNames = new XPArrayList();
                    // The new path is the target path plus the folder's name, so its element count
                    // must equal targetFolderLevel, as the assert checks.
                    PTCatalogCommon.ParseFolderPath(targetPath, targetNames);

                    OpenCode.Assert(targetFolderLevel == targetNames.GetSize());

                 
                    // we need to do this in 3 parts:
                    // 1) replace the suffix of the old target with the suffix
                    // of the source path
                    // 2) fixup each folder path by replacing the 
                    // prefix of folder path destination with the
                    // prefix of the source path
                    // 3) fix the folderids that have changed with parentFolderIDs

                    if (targetFolderLevel > sourceFolderLevel)
                    {
                        // its a move DOWN the tree


                        // we need to update the new folder path names
                        // so for example if folderA/folderB/folderC/newFolder
                        // becomes folderA/folderB/folderC/folderD
                        // then we need to set the old names make the new names
                        // (the new name suffix - the old name suffix)
                        // so we set levels 3 4 and 5 to be what they should
                        // be in the first row, 
                        // then we set the other occurrencses of 3 4 and 5 to be
                        // the last three items of the new source path

                        // we need to update the group access to the new
                        // source path since new folders have been inserted
                        int levelDelta = targetFolderLevel - sourceFolderLevel;

                        // Both SET lists start by shifting FolderLevel by levelDelta. Example:
                        // moving A\B\X, level 3, under A\C\D gives targetFolderLevel 4 and
                        // levelDelta 1.
                        XPStringBuilder pathSet = new XPStringBuilder("FolderLevel = FolderLevel + ?");
                        XPStringBuilder folderIdSet = new XPStringBuilder("FolderLevel = FolderLevel + ?");

                        // set the last level to the new name (i.e.levels with no match targetPath)
                        for (nix = targetFolderLevel; nix <= 28; nix++ )
                        {
                            // Each level from the new folder level to 28 takes the value
                            // levelDelta levels higher; under standard SQL the right-hand side
                            // reads the row's values from before the update. With levelDelta 1
                            // this gives NameAtLevel4 = NameAtLevel3 through NameAtLevel28 =
                            // NameAtLevel27. A renamed folder gets a placeholder at its own level
                            // instead.
                            if (renameFolder && nix == targetFolderLevel)
                            {
                                pathSet.Append(", NameAtLevel").Append(targetFolderLevel).Append(" = ?");
                            }
                            else
                            {
                                pathSet.Append(", NameAtLevel").Append(nix).Append(" = NameAtLevel").Append(nix - levelDelta);
                            }

                            // ID columns shift the same way but never take the rename placeholder.
                            folderIdSet.Append(", IDAtLevel").Append(nix).Append(" = IDAtLevel").Append(nix - levelDelta);
                        }

                        // this is the location of folders in the hierarchy that stays the same
                        int stableAtLevel = 1;
                        // Stops at the first 0-based index, among the first sourceFolderLevel
                        // entries, where the new and old names differ. In the example A matches
                        // and C differs from B at index 1.
                        for (nix = 0; nix < sourceFolderLevel; nix++)
                        {
                            if (0 != XPStringUtility.Compare(XPConvert.ToString(targetNames.GetElement(nix)),
                                                                 XPConvert.ToString(sourceNames.GetElement(nix)))) break;
                        }

                        // Converts that index to the first 1-based level to overwrite, 2 in the
                        // example. If no name differs, it becomes sourceFolderLevel + 1.
                        stableAtLevel = nix + 1;

                        // Levels from stableAtLevel up to just above the new folder level take the
                        // new ancestors: NameAtLevel2 = C and NameAtLevel3 = D in the example.
                        // These placeholders come after the rename one in the text.
                        for (nix = stableAtLevel; nix < targetFolderLevel; nix++)
                        {
                            pathSet.Append(", NameAtLevel").Append(nix).Append(" = ?");
                            folderIdSet.Append(", IDAtLevel").Append(nix).Append(" = ?");
                        }

                        // Matches rows whose names at levels 1 to sourceFolderLevel equal the old
                        // path, comparing against values from before the move.
                        XPStringBuilder pathWhere = new XPStringBuilder("NameAtLevel1 = ?");

                        for (nix = 2; nix <= sourceFolderLevel; nix++)
                        {
                            pathWhere.Append(" AND NameAtLevel").Append(nix).Append("= ?");
                        }

                        // The ID statement selects rows by the folder's own ID at its old level, a
                        // single condition.
                        XPStringBuilder folderIdWhere = new XPStringBuilder();
                        folderIdWhere.Append("IDAtLevel").
                            Append(sourceFolderLevel).Append(" = ?");

                        queryStr = DirPkgSQL.GetQuery("UPDATE_FOLDER_PATHS");

                        // Puts the generated SET and WHERE text into the stored
                        // UPDATE_FOLDER_PATHS template.
                        queryStr = Global.ReplaceTokens(queryStr,
                                                               pathSet.ToString(),
                                                               pathWhere.ToString());

                        updateCmd = m_InternalSession.CreateCommand(queryStr);

                        // Bind order must follow the text: levelDelta, the optional new name, the
                        // new ancestor names, then the old path names for the WHERE. For the
                        // example this is 1, C, D, A, B, X.
                        int bindNum = 0;
                        updateCmd.SetInt(bindNum++, levelDelta);

                        if (renameFolder)
                        {
                            updateCmd.SetString(bindNum++, "\\" + name);
                        }

                        // set the bind names for the newly assigned path
                        for (nix = stableAtLevel; nix < targetFolderLevel; nix++)
                        {
                            // targetNames is 0-based, so level nix reads element nix - 1.
                            updateCmd.SetString(bindNum++, XPConvert.ToString(targetNames.GetElement(nix - 1)));
                        }

                        for (nix = 1; nix <= sourceFolderLevel; nix++)
                        {
                            updateCmd.SetString(bindNum++, XPConvert.ToString(sourceNames.GetElement(nix - 1)));
                        }

                        updateCmd.Execute(transaction);

                        // The ID rewrite runs second, with the same levelDelta and the same level
                        // range as the name rewrite.
                        queryStr = DirPkgSQL.GetQuery("UPDATE_FOLDERID_PATHS");
                        queryStr = Global.ReplaceTokens(queryStr,
                                                               folderIdSet.ToString(),
                                                               folderIdWhere.ToString());

                        updateCmd = m_InternalSession.CreateCommand(queryStr);

                        bindNum = 0;
                        // Binds levelDelta, then the IDs from parentFolderIDs for levels
                        // stableAtLevel to targetFolderLevel-1, then lFolderID for the WHERE. In
                        // the example these are 1, 20, 30 and lFolderID.
                        updateCmd.SetInt(bindNum++, levelDelta);
                        for (nix = stableAtLevel; nix < targetFolderLevel; nix++, bindNum++)
                        {
                            updateCmd.SetInt(bindNum, XPConvert.ToInteger(parentFolderIDs.GetElement(nix - 1)));
                        }
                        // bindNum already points past the loop, because the for statement
                        // increments it on each pass.
                        updateCmd.SetInt(bindNum++, lFolderID);
                        updateCmd.Execute(transaction);
                    }
                    else if (targetFolderLevel == sourceFolderLevel)
                    {
                        // At the same depth no column changes position and no levelDelta is bound;
                        // only the ancestor levels that differ are overwritten.
                        XPStringBuilder pathSet = new XPStringBuilder();
                        XPStringBuilder folderIdSet = new XPStringBuilder();

                        // we need to do this in 3 parts:
                        // 1) replace the suffix of the new target path
                        // with the suffix of the source path
                        // 2) fixup the folder path prefix to match the path
                        // prefix of the new folder path
                        // 3) fix the folderids

                        // first determine the starting position of the non matching group
                        int stableAtLevel = 1;
                        for (nix = 0; nix < sourceFolderLevel; nix++)
                        {
                            if (0 != XPStringUtility.Compare(XPConvert.ToString(targetNames.GetElement(nix)),
                                                                 XPConvert.ToString(sourceNames.GetElement(nix)))) break;
                        }

                        // Level 1 must match, and the paths must diverge above the folder's own
                        // level. For A\B\X moved under A\C, index 1 differs, so stableAtLevel is
                        // 2.
                        OpenCode.Assert((nix > 0) && (nix < sourceFolderLevel));
                        stableAtLevel = nix + 1;

                        // 1) update the names of destination path since they are no longer the same - basically replace the
                        //    suffix of this names on the path with the ending path of the new target
                        pathSet.Append("NameAtLevel").Append(stableAtLevel).Append(" = ?");
                        // The first assignment has no leading comma, because no FolderLevel clause
                        // comes before it in this branch.
                        folderIdSet.Append("IDAtLevel").Append(stableAtLevel).Append(" = ?");

                        for (nix = stableAtLevel + 1; nix < targetFolderLevel; nix++)
                        {
                            pathSet.Append(", NameAtLevel").Append(nix).Append(" = ?");
                            folderIdSet.Append(", IDAtLevel").Append(nix).Append(" = ?");
                        }

                        // Here the rename placeholder comes after the ancestor names, so its value
                        // is bound after them.
                        if (renameFolder)
                            pathSet.Append(", NameAtLevel").Append(targetFolderLevel).Append(" = ?");

                        // 2) update the where clause since it might have some matching 
                        // prefix components we have skipped over in part 1
                        XPStringBuilder pathWhere = new XPStringBuilder("NameAtLevel1 = ?");

                        for (nix = 2; nix <= sourceFolderLevel; nix++)
                        {
                            pathWhere.Append(" AND NameAtLevel").Append(nix).Append(" = ?");
                        }

                        XPStringBuilder folderIdWhere = new XPStringBuilder();
                        folderIdWhere.Append("IDAtLevel").
                            Append(sourceFolderLevel).Append(" = ?");


                        queryStr = DirPkgSQL.GetQuery("UPDATE_FOLDER_PATHS");
                        queryStr = Global.ReplaceTokens(queryStr,
                                                               pathSet.ToString(),
                                                               pathWhere.ToString());

                        updateCmd = m_InternalSession.CreateCommand(queryStr);

                        int bindNum = 0;
                        // Binds the new ancestor names, then the optional new name, then the old
                        // names for the WHERE. For the example this is C, A, B, X.
                        for (nix = stableAtLevel; nix < targetFolderLevel; nix++)
                        {
                            updateCmd.SetString(bindNum++, XPConvert.ToString(targetNames.GetElement(nix - 1)));
                        }
                        if (renameFolder)
                        {
                            updateCmd.SetString(bindNum++, "\\" + name);
                        }
                        for (nix = 1; nix <= sourceFolderLevel; nix++, bindNum++)
                        {
                            updateCmd.SetString(bindNum, XPConvert.ToString(sourceNames.GetElement(nix - 1)));
                        }

                        updateCmd.Execute(transaction);

                        queryStr = DirPkgSQL.GetQuery("UPDATE_FOLDERID_PATHS");
                        queryStr = Global.ReplaceTokens(queryStr,
                                                               folderIdSet.ToString(),
                                                               folderIdWhere.ToString());

                        updateCmd = m_InternalSession.CreateCommand(queryStr);

                        bindNum = 0;
                        // For a target A\C with IDs 10 and 20, this binds 20 for IDAtLevel2 and
                        // then lFolderID against IDAtLevel3.
                        for (nix = stableAtLevel; nix < targetFolderLevel; nix++, bindNum++)
                        {
                            updateCmd.SetInt(bindNum, XPConvert.ToInteger(parentFolderIDs.GetElement(nix - 1)));
                        }
                        updateCmd.SetInt(bindNum++, lFolderID);
                        updateCmd.Execute(transaction);
                    }
                    else //lTargetFolderLevel < lSourceFolderLevel
                    {
                        // its a move UP the tree

                        // we need to update the folder path names
                        // so for example if folderA/folderB/folderC/newFolder
                        // becomes folderA/folderD
                        // then we need to shift the old names upwards
                        // (the new name suffix - the old name suffix)
                        // so we set levels 3 4 and 5 to be what they should
                        // be in the first row, 
                        // then we set the other occurrencses of 3 4 and 5 to be
                        // the last three items of the new source path 
                        // and we need to NULL out the rest since our folder
                        // path prefix has gotten shorter
                        int levelDelta = targetFolderLevel - sourceFolderLevel;

                        
                        // levelDelta is negative here. Moving A\B\C\X, level 4, under A\D gives
                        // targetFolderLevel 3 and levelDelta -1.
                        XPStringBuilder pathSet = new XPStringBuilder();
                        XPStringBuilder folderIdSet = new XPStringBuilder();
                        

                        // first determine the starting position of the non matching group
                        int stableAtLevel = 1;
                        // Compares only targetFolderLevel entries, the length of the shorter list.
                        // In the example index 1, D against B, differs, so stableAtLevel is 2.
                        for (nix = 0; nix < targetFolderLevel; nix++)
                        {
                            if (0 != XPStringUtility.Compare(XPConvert.ToString(targetNames.GetElement(nix)),
                                                                 XPConvert.ToString(sourceNames.GetElement(nix)))) break;
                        }

                        // Level 1 must match, and the divergence must lie above the folder's new
                        // level.
                        OpenCode.Assert((nix > 0) && (nix < targetFolderLevel));
                        stableAtLevel = nix + 1;

                        // 1) set the levels of the non matching group appropriately 
                        pathSet.Append("FolderLevel = FolderLevel + ?");
                        // FolderLevel is shifted by the negative levelDelta. The ancestor
                        // placeholders follow, before the shifted levels, which is the order the
                        // binds below use.
                        folderIdSet.Append("FolderLevel = FolderLevel + ?");
                        for (nix = stableAtLevel; nix < targetFolderLevel; nix++)
                        {
                            pathSet.Append(", NameAtLevel").Append(nix).Append(" = ?");
                            folderIdSet.Append(", IDAtLevel").Append(nix).Append(" = ?");
                        }
                        // Each level from the new one takes the value -levelDelta levels deeper,
                        // stopping once the source level would pass 28. With levelDelta -1 this
                        // gives NameAtLevel3 = NameAtLevel4 through NameAtLevel27 = NameAtLevel28.
                        // A renamed folder gets a placeholder at targetFolderLevel instead.
                        for (nix = targetFolderLevel; (nix - levelDelta) <= 28; nix++)
                        {
                            if (renameFolder && nix == targetFolderLevel)
                            {
                                pathSet.Append(", NameAtLevel").Append(nix).Append(" = ?");
                            }
                            else
                            {
                                pathSet.Append(", NameAtLevel").Append(nix).Append(" = NameAtLevel").Append(nix-levelDelta);
                            }
                            folderIdSet.Append(", IDAtLevel").Append(nix).Append(" = IDAtLevel").Append(nix - levelDelta);
                        }

                        // finally, since our path has gotten shorter, 
                        // get rid of the old value using NULLs
                        for (nix = 29 + levelDelta; nix <= 28; nix++)
                        {
                            // The top -levelDelta levels have no deeper level to copy from. The
                            // loop starts at 29 + levelDelta, so with levelDelta -1 only level 28
                            // becomes NULL.
                            pathSet.Append(", NameAtLevel").Append(nix).Append(" = NULL");
                            folderIdSet.Append(", IDAtLevel").Append(nix).Append(" = NULL");
                        }

                        // 2) update the where clause since it might have some matching 
                        // prefix components we have skipped over in part 1
                        XPStringBuilder pathWhere = new XPStringBuilder("NameAtLevel1 = ?");

                        // As in the other branches, the WHERE matches all sourceFolderLevel names
                        // of the old path.
                        for (nix = 2; nix <= sourceFolderLevel; nix++)
                        {
                            pathWhere.Append(" AND NameAtLevel").Append(nix).Append(" = ?");
                        }

                        XPStringBuilder folderIdWhere = new XPStringBuilder();
                        folderIdWhere.Append("IDAtLevel").
                            Append(sourceFolderLevel).Append(" = ?");


                        queryStr = DirPkgSQL.GetQuery("UPDATE_FOLDER_PATHS");
                        queryStr = Global.ReplaceTokens(queryStr,
                                                               pathSet.ToString(),
                                                               pathWhere.ToString());

                        updateCmd = m_InternalSession.CreateCommand(queryStr);

                        // Binds levelDelta at position 0, then the new ancestor names, the
                        // optional new name, and the old names. For the example this is -1, D, A,
                        // B, C, X.
                        updateCmd.SetInt(0, levelDelta);
                        int bindNum = 1;
                        for (nix = stableAtLevel; nix < targetFolderLevel; nix++)
                        {
                            updateCmd.SetString(bindNum++, XPConvert.ToString(targetNames.GetElement(nix - 1)));
                        }
                        if (renameFolder)
                        {
                            updateCmd.SetString(bindNum++, "\\" + name);
                        }

                        for (nix = 1; nix <= sourceFolderLevel; nix++, bindNum++)
                        {
                            updateCmd.SetString(bindNum, (string)sourceNames.GetElement(nix - 1));
                        }

                        updateCmd.Execute(transaction);

                        queryStr = DirPkgSQL.GetQuery("UPDATE_FOLDERID_PATHS");
                        queryStr = Global.ReplaceTokens(queryStr,
                                                               folderIdSet.ToString(),
                                                               folderIdWhere.ToString());

                        updateCmd = m_InternalSession.CreateCommand(queryStr);

                        // For a target A\D with IDs 10 and 40, this binds -1, then 40 for
                        // IDAtLevel2, then lFolderID against IDAtLevel4.
                        updateCmd.SetInt(0, levelDelta);
                        bindNum = 1;
                        for (nix = stableAtLevel; nix < targetFolderLevel; nix++, bindNum++)
                        {
                            updateCmd.SetInt(bindNum, XPConvert.ToInteger(parentFolderIDs.GetElement(nix - 1)));
                        }
                        updateCmd.SetInt(bindNum++, lFolderID);
                        updateCmd.Execute(transaction);
                    }
                }
                catch (Exception e)
                {
                    // Any failure inside the transaction rolls back all path updates. The locks on
                    // both folders are released by the outer handler.
                    m_InternalSession.RollbackTrans(transaction);

                    throw XPException.GetInstance(e);
                }

                // Commit runs only after the inner try completes. An exception thrown by the
                // commit itself reaches the outer handler, which releases both locks.
                m_InternalSession.CommitTrans(transaction);
                
                // Runs after commit with the folder's former parent ID, and is given the session
                // rather than the transaction.
                AdjustForDeletedFolder (m_InternalSession, lFolderID, parentFolderID);

                // Locks are released in the order they were taken: source, then target.
                sourceFolderAsRIC.UnlockObject();
                targetFolderAsRIC.UnlockObject();
            }
            catch (Exception e)
            {
                // The handler unlocks the target first, then the source. Exceptions from unlocking
                // are swallowed so that the original exception is the one wrapped and rethrown.
                if (targetFolderAsRIC != null)
                {
                    try { targetFolderAsRIC.UnlockObject(); } catch (Exception) { }
                }
                if (sourceFolderAsRIC != null)
                {
                    try { sourceFolderAsRIC.UnlockObject(); } catch (Exception) { }
                }
                Exception full = e;
                 // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.MoveFolderInternal",
                        "lFolderID", lFolderID,
                        "lTargetFolderID", lTargetFolderID
                        );
                // Logs a warning with the method name and both IDs, then throws the description
                // wrapped around the cause.
                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }


        /// <summary>
        /// Loads the card from its stored XML and its row. With bLockOnOpen true it also locks the
        /// card through PTCatalogCommon.LockAndVerify before returning it.
        /// </summary>
        public virtual IPTCard OpenCard(int lCardID, bool bLockOnOpen)
        {
            try
            {
                // Administrators get 15 for an existing card. Other users get the highest level
                // returned by SELECT_MAX_ACCESS_LEVEL, where 0 means no access.
                int nAccessLevel = QueryCardAccess(lCardID);

                // CreateBlankCard receives the access level before anything is loaded.
                PTCard card = CreateBlankCard(nAccessLevel, null);
                IPTCard result = (IPTCard)card;
                card.SetObjectID(lCardID);

                IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();

                IPTServerContext cardWithRIC = (IPTServerContext)result;

                // Both reads fill the same bag, XML first and then the row, and both run before
                // the access level is checked.
                ReadCardXML(lCardID, bag, result);
                ReadCardRow(lCardID, bag);

                // Level 0 covers both a card that does not exist and a card the user cannot see,
                // so the message names both.
                if (0 == nAccessLevel)
                    ThrowException("Card not found or Current User does not have permission to access this card.", -2147024891);

                // Levels below 7 lack write access. Locking needs write access, so it is refused here.
                if ((nAccessLevel < 7) && (bLockOnOpen == true))
                    ThrowException("Card cannot be open in Locked mode as Current User does not have write access to it.", -2147024891);


                IPTPersist persist = (IPTPersist)result;

                // Load runs only after both checks pass.
                persist.Load(bag);

                if (bLockOnOpen)
                {
                    // Locking comes last, on the fully loaded card, through its server-context
                    // view.
                    PTCatalogCommon.LockAndVerify(cardWithRIC);
                }

                return result;
            }
            catch (Exception e)
            {
                Exception full = e;
                // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.OpenCard",
                        "lCardID", lCardID,
                        "bLockOnOpen", bLockOnOpen
                        );

                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }


        /// <summary>
        /// Builds the folder from its row alone. The row supplies AccessLevel, plus the Name and
        /// ObjectID used in error text, and the bag that Load reads.
        /// </summary>
        public virtual IPTFolder OpenFolder(int lFolderID, bool bLockOnOpen)
        {
            try
            {
                IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();

                ReadFolderRow(lFolderID, bag);

                // Unlike OpenCard, no separate access query runs: the level comes from the same
                // row that loads the folder.
                int accessLevel = bag.ReadAsInt("AccessLevel");

                // Level 0 is reported as a missing folder, using the requested ID.
                if (0 == accessLevel)
                    ThrowException(Global.ReplaceTokens(IDS_ERR_NOSUCHFOLDER, lFolderID), -2147024891);

                if ((accessLevel < 7) && (bLockOnOpen == true))
                {
                    // user does not have write access on folder.
                    string folderName = bag.ReadAsString("Name");
                    // The error text uses the name and ID read from the row.
                    int folderID = bag.ReadAsInt("ObjectID");

                    ThrowException(Global.ReplaceTokens(IDS_ERR_NOWRITEACCESS,
                                                                                folderName, folderID),
                                                                     -2147024891);
                }

                // The folder object is created only after both checks pass, with this catalog and
                // the access level.
                PTFolder folder = CreateBlankFolder(this, accessLevel, null, 0);
                IPTPersist persist = (IPTPersist)folder;


                IPTServerContext froot = (IPTServerContext)persist;
                                    
                // The ID is set before Load, so the object is loaded with its ID already known.
                froot.SetObjectID(lFolderID);

                persist.Load(bag);

                if (bLockOnOpen)
                {
                    // MoveFolderInternal relies on this lock being held when OpenFolder returns
                    // with true.
                    PTCatalogCommon.LockAndVerify(froot);
                }

                return folder;
            }
            catch (Exception e)
            {
                Exception full = e;
                // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.OpenFolder",
                        "lFolderID", lFolderID,
                        "bLockOnOpen", bLockOnOpen
                        );
                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }


        public virtual IPTFolder OpenFolderByPath(string bstrFolderPath, bool bLockOnOpen)
        {
            try
            {
                // The path is resolved to an ID first. A failure inside OpenFolder is logged and
                // wrapped there, then logged and wrapped again here.
                int folderID = FolderIDFromPath(bstrFolderPath);

                return OpenFolder(folderID, bLockOnOpen);

            }
            catch (Exception e)
            {
                Exception full = e;
                // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.OpenFolderByPath",
                        "bstrFolderPath", bstrFolderPath,
                        "bLockOnOpen", bLockOnOpen
                        );
                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }


        public virtual bool QueryCardIsVisible(int nCardID)
        {
            try
            {
                // Passing false makes a card with no row return 0 rather than reach the assert, so
                // a missing card is simply reported as not visible.
                int nAccessLevel = QueryCardAccessInternal(nCardID, false);

                return (nAccessLevel != 0);
               
            }
            catch (Exception e)
            {
                Exception full = e;
                // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.QueryCardIsVisible",
                        "nCardID", nCardID
                        );
                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }


        public virtual int QueryCardAccess(int nCardID)
        {
            try
            {
                // Passing true sends a card with no row to OpenCode.Assert(false) inside
                // QueryCardAccessInternal.
                int result = QueryCardAccessInternal(nCardID, true);

                return result;
            }
            catch (Exception e)
            {
                Exception full = e;
                // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.QueryCardAccess",
                        "nCardID", nCardID
                        );
                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }


        /// <summary>
        /// Helper function to QueryCardAccess
        /// </summary>
        private int QueryCardAccessInternal(int nCardID, bool bThrowException)
        {
            int nAccessLevel = 0;

            // admins always have rights to update cards
            if (PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), 1))
            {
                // if the card exists admins get full access,
                // otherwise the card is treated as not found
                if (IsExistentObject(18, nCardID))
                {
                    // Administrators get 15 on any existing card, above the 7 that OpenCard and
                    // OpenFolder require for locking.
                    nAccessLevel = 15;
                }
                else
                {
                    nAccessLevel = 0;
                }
                return nAccessLevel;
            }

            // Non-administrators: the card ID and then the user ID twice fill the three
            // placeholders of SELECT_MAX_ACCESS_LEVEL, in that order.
            int userID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

            string queryStr = DirPkgSQL.GetQuery("SELECT_MAX_ACCESS_LEVEL");

            IOKDBCursor cursor = m_InternalSession.CreateCursor(queryStr);

            cursor.SetInt(0, nCardID);
            cursor.SetInt(1, userID);
            cursor.SetInt(2, userID);

            IOKDBResultSet rs = cursor.Open(1);

            if (!rs.IsEmpty())
            {
                IOKDBRow row = rs.GetRow(0);

                //the column will be null if the card exists but the
                //user does not have access
                object obj = row.GetColumn("AccessLevel");

                if (null == obj)
                {
                    nAccessLevel = 0;
                }
                else
                {
                    nAccessLevel = XPConvert.ToInteger(obj);
                }
            }
            else
            {
                // No row came back for the card. With bThrowException set, the assert is called;
                // if it returns, nAccessLevel stays 0 and is returned.
                if (bThrowException)
                {
                    OpenCode.Assert(false);
                }
                else
                {
                    return 0;
                }
            }

            return nAccessLevel;
        }


        public virtual IPTQueryResult QueryCardPaths(int nCardID, bool bShowUnapproved, bool bShowAllUnapproved)
        {
            try
            {
                // Wraps the single ID in an array so the array overload does the work. A failure
                // is logged by both overloads.
                int[] nCardIDs = {nCardID};

                return QueryCardPaths(nCardIDs, bShowUnapproved, bShowAllUnapproved);
            }
            catch (Exception e)
            {
                Exception full = e;
                // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.QueryCardPaths",
                        "nCardID", nCardID,
                        "bShowUnapproved", bShowUnapproved,
                        "bShowAllUnapproved", bShowAllUnapproved
                        );
                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }


        public virtual IPTQueryResult QueryCardPaths(int[] vsaCardIDs, bool bShowUnapproved, bool bShowAllUnapproved)
        {
            try
            {
                int nCards = vsaCardIDs.Length;

                // Accepts 1 to 255 IDs; an empty or larger array throws before any SQL is built. A
                // null array throws on Length, and the catch wraps that.
                if (0 == nCards || 255 < nCards)
                {
                    ThrowException("Catalog::QueryCardPaths: Maximum number of items in this query is " + 255 + ". " + nCards + " items specified", -2147024809);
                }


              
                string queryStr = DirPkgSQL.GetQuery("SELECT_CARD_PARENT_FOLDER_PATHS");

                // These are the four tokens of SELECT_CARD_PARENT_FOLDER_PATHS, in order: an extra
                // table entry, the placeholder list for the card IDs, an approval filter and a
                // group access filter. An empty string inserts nothing.
                string[] replaceParams = {
                                         "",
                                         Global.CommaSeparatedParamList(nCards),
                                          "",
                                         ""
                                     };

                // There are three cases. Hiding unapproved cards adds only the CardState = 2
                // filter. Showing unapproved cards but not all of them joins PTUserGroups and
                // requires AccessLevel 15 or more. Showing all unapproved cards adds neither
                // filter.
                if (!bShowUnapproved)
                {
                    replaceParams[2] = " AND fc.CardState = 2";
                }
                else
                {
                    if (!bShowAllUnapproved)
                    {
                        replaceParams[0] = ", PTUserGroups ug";
                        replaceParams[3] = " AND fs.AccessLevel >= 15 AND fs.GroupID = ug.ObjectID";
                    }
                }

                queryStr = Global.ReplaceTokens(queryStr, (object[])replaceParams);

                IOKDBCursor cursor = m_InternalSession.CreateCursor(queryStr);

                int userID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

                int i = 0;
                // Card IDs fill placeholders 0 to nCards-1, and the user ID fills the next two.
                for (; i < nCards; i++)
                {
                    cursor.SetInt(i, vsaCardIDs[i]);
                }

                cursor.SetInt(i++, userID);
                cursor.SetInt(i++, userID);

                IOKDBResultSet rs = cursor.Open(-1);

                // The inverted result is column-major: output[column][row].
                object[][] output = Global.InvertToPortalResultSet(rs);

                // For an empty result the duplicate removal is skipped, and the inverted output is
                // returned unchanged.
                if (!rs.IsEmpty())
                {
                    XPArrayList rowIdxs = new XPArrayList();

                    int numRows = output[0].Length;

                    rowIdxs.Add(0);

                    // A row is dropped when its column 0 and column 2 values both equal those of
                    // the row just before it, so repeats that are not adjacent stay. Rows (5,1),
                    // (5,1), (5,2), (7,1) keep indices 0, 2 and 3.
                    for (i = 1; i < numRows; i++)
                    {
                        int thisCardID = XPConvert.ToInteger(output[0][i]);
                        int thisRowNum = XPConvert.ToInteger(output[2][i]);
                        int prevCardID = XPConvert.ToInteger(output[0][i - 1]);
                        int prevRowNum = XPConvert.ToInteger(output[2][i - 1]);

                        if (thisCardID == prevCardID &&
                             thisRowNum == prevRowNum)
                        {
                            continue;
                        }

                        rowIdxs.Add(i);
                    }

                    // now create a new output that only contains rows above
                    int nCols = output.Length;
                    // Copies only the kept rows, column by column, into arrays sized to the number
                    // of kept rows.
                    object[][] newOutput = new object[nCols][];

                    for (int c = 0; c < nCols; c++)
                    {
                        // we know size wont change so set the length statically rather!
                        newOutput[c] = new object[rowIdxs.GetSize()];
                    }


                    for (i = 0; i < rowIdxs.GetSize(); i++)
                    {
                        int nRowIdx = XPConvert.ToInteger(rowIdxs.GetElement(i));

                        for (int j = 0; j < nCols; j++)
                        {
                            object value;

                            value = output[j][nRowIdx];

                            newOutput[j][i] = value;
                        }
                    }

                    output = newOutput;
                }

                // There are 32 type codes: one each for the four leading columns and one shared
                // code for the 28 columns after them, matching the 28 levels that
                // MoveFolderInternal rewrites.
                int[] piResultColTypes = new int[32];
                piResultColTypes[0] = 1;
                piResultColTypes[1] = 8388608;
                piResultColTypes[2] = 1073741824;
                piResultColTypes[3] = 131072;
                for (i = 0; i < 28; i++)
                {
                    piResultColTypes[i + 4] = 65536;
                }

                IPTQueryResult result = new PTQueryResult(piResultColTypes, output);

                return result;

            }
            catch (Exception e)
            {
                Exception full = e;
                // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.QueryCardPaths",
                        "vsaCardIDs", vsaCardIDs,
                        "bShowUnapproved", bShowUnapproved,
                        "bShowAllUnapproved", bShowAllUnapproved
                        );
                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }



        /// <summary>
        /// Converts vOrderBy with XPConvert.ToInteger and passes every other argument through
        /// unchanged. A failure is logged with all nine arguments.
        /// </summary>
        public virtual IPTQueryResult QueryCards(int nQueryByClassID, 
                                                                            int lQueryByObjectID, 
                                                                            bool bShowUnapproved, 
                                                                            bool bShowAllUnapproved, 
                                                                            int lPropIDMask, 
                                                                            object vOrderBy, 
                                                                            int lSkipRows, 
                                                                            int lMaxRows, 
                                                                            object[][] vQueryFilter)
        {
            try
            {
                return QueryCards(
                    nQueryByClassID,
                    lQueryByObjectID,
                    bShowUnapproved,
                    bShowAllUnapproved,
                    lPropIDMask,
                    XPConvert.ToInteger(vOrderBy),
                    lSkipRows,
                    lMaxRows,
                    vQueryFilter);
            }
            catch (Exception e)
            {
                Exception full = e;
                // wrap and rethrow the exception
                string s = Global.DescribeFuncForError(
                        full,
                        "PTCatalog.QueryCards",
                        "nQueryByClassID", nQueryByClassID,
                        "lQueryByObjectID", lQueryByObjectID,
                        "bShowUnapproved", bShowUnapproved,
                        "bShowAllUnapproved", bShowAllUnapproved,
                        "lPropIDMask", lPropIDMask,
                        "vOrderBy", vOrderBy,
                        "lSkipRows", lSkipRows,
                        "lMaxRows", lMaxRows,
                        "vQueryFilter", vQueryFilter
                        );
                logger.Warn(e, s);
                throw XPException.GetInstance(s,e);
            }
        }

    }

}
