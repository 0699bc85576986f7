/*
 * Adds cards to a folder at an approval state, optionally with a per-card rank. It also approves
 * or discards a card where it is unapproved, reads and clears folder ranks, copies and deletes
 * folders, deletes cards, and builds a card status report. Single-value overloads wrap their
 * arguments into one-element arrays and delegate to the array overloads. The rank overloads first
 * call AddMultipleCardsToFolder and then call SetCardRank for each card. Per-card inserts and the
 * partial discard each run in a transaction from m_InternalSession, rolled back on any exception
 * and committed only after every step succeeds. Each public instance method logs any failure with
 * its arguments and rethrows it as an XPException.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.search;
using com.dalrilia.server.search.admin;
namespace com.dalrilia.server.impl.directory
{
  public partial class PTCatalog : PTBase, IPTCatalog
  {
    /// <summary>
    /// Puts the single card ID into a one-element array, so the result is a one-entry status array
    /// from the array overload.
    /// </summary>
    public virtual object[] AddMultipleCardsToFolder(int nCardID, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState)
    {
      try
      {
        int[] arrAIDs = new int[1];
        arrAIDs[0] = nCardID;
        return this.AddMultipleCardsToFolder(arrAIDs, lTargetFolderID, lRequestedApprovalState, bAddOnlyAtSpecifiedApprovalState);
      }
      catch (Exception error)
      {
        // DescribeFuncForError receives the method name followed by name/value pairs of the
        // arguments, and the built message is both logged and carried by the rethrown XPException.
        // Every method here except the static report formatter repeats this handler.
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.AddMultipleCardsToFolder", "nCardID", nCardID, "lTargetFolderID", lTargetFolderID, "lRequestedApprovalState", lRequestedApprovalState, "bAddOnlyAtSpecifiedApprovalState", bAddOnlyAtSpecifiedApprovalState });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Returns one status per input card ID, in input order. A card that was added gets 0, a card
    /// that is missing gets a fixed negative code, and a card whose insert failed with a
    /// PTException gets that exception's code. Folder-level checks run once before the loop, and a
    /// failure there aborts the whole call instead of producing statuses.
    /// </summary>
    public virtual object[] AddMultipleCardsToFolder(int[] vsaCardIDs, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState)
    {
      try
      {
        // check for access
        int lAccessLevel = this.GetFolderAccessLevel(lTargetFolderID);
        // Write access means a folder access level of at least 7. A lower level is logged both to
        // the logger and to the job log before ThrowException is called.
        if (lAccessLevel < 7)
        {
          logger.Error("AddMultipleCardsToFolder: no WRITE access: folderid = " + lTargetFolderID + ", userid = " + this.m_InternalSession.GetSessionInfo().GetCurrentUserID() + ", AccessLevel = " + lAccessLevel);
          this.m_InternalSession.JobLogMsg(1, "AddMultipleCardsToFolder: no WRITE access: folderid = " + lTargetFolderID + ", userid = " + this.m_InternalSession.GetSessionInfo().GetCurrentUserID() + ", AccessLevel = " + lAccessLevel);
          this.ThrowException("Error: You do not have edit permissions on this folder.", -2147024891);
        }
        // Calculate state based on requested state and user access level
        int lState;
        // Worked cases for a requested state of 2: level 7 with bAddOnlyAtSpecifiedApprovalState
        // false gives state 1. Level 7 with the flag true is rejected. Level 15 or higher gives
        // state 2 whatever the flag. Any other requested value always gives state 1.
        if (2 == lRequestedApprovalState)
        {
          // if folder will not accept approved cards
          if (bAddOnlyAtSpecifiedApprovalState && lAccessLevel < 15)
          {
            logger.Error("AddMultipleCardsToFolder: no APPROVE access: folderid = " + lTargetFolderID + ", userid = " + m_InternalSession.GetSessionInfo().GetCurrentUserID() + ", AccessLevel = " + lAccessLevel);
            m_InternalSession.JobLogMsg(1, "AddMultipleCardsToFolder: no APPROVE access: folderid = " + lTargetFolderID + ", userid = " + m_InternalSession.GetSessionInfo().GetCurrentUserID() + ", AccessLevel = " + lAccessLevel);
            ThrowException("Error: You cannot add a card as approved to this folder.", -2147024891);
          }
          lState = lAccessLevel < 15 ? 1 : 2;
        }
        else
        {
          lState = 1;
        }

        // Now loop through the card IDs and perform inserts, deduping when these cards exist
        int numCards = vsaCardIDs.Length;
        XPArrayList retStatus = new XPArrayList();
        XPArrayList cardExistsArray = new XPArrayList();
        // The loop reads cardExistsArray by index i for each ID, so this call is relied on to fill
        // it with one existence flag per ID, in the same order as vsaCardIDs.
        VerifyExistenceOfObjects(18, vsaCardIDs, cardExistsArray);
        for (int i = 0; i < numCards; i++)
        {
          // Stays 0 unless a later step changes it, so 0 in the status array marks a card that was
          // inserted and committed.
          int error = 0;
          if (XPConvert.ToBoolean(cardExistsArray.GetElement(i)))
          {
            try
            {
              IOKDBTransaction spTran = null;
              try
              {
                // Each card gets its own transaction. A failure on one card rolls back only that
                // card's reference, counter and indexing changes, and cards handled earlier in the
                // loop stay committed.
                spTran = m_InternalSession.BeginTrans();
                bool isInserted = InsertCardReference(m_InternalSession, lTargetFolderID, vsaCardIDs[i], lState, spTran);
                if (isInserted)
                {
                  // The parent counter is raised only when a new reference row was inserted, so a
                  // duplicate add leaves the count that DiscardCardWhereUnapproved later reads
                  // through GetNumParents unchanged.
                  IncrNumParents(vsaCardIDs[i], spTran);
                }
                else
                {
                  // Since card is already in this folder, make a note of it as reporting an 'AlreadyExists' error.
                  error = 1;
                  // If the exception rethrown by the handler below reaches the PTException
                  // handler, that exception's code replaces the 1 set here as the card's status.
                  ThrowException("Error: AddMultipleCardsToFolder: card already exists in this folder.", -2147024891);
                }
                // Update the indexing status for the card.
                UpdateIndexingStatus(m_InternalSession, 18, vsaCardIDs[i], 1, spTran);
              }
              catch (Exception e)
              {
                // Rolls back everything done for this card in the transaction, then rethrows
                // wrapped. The commit below is therefore reached only when no step threw.
                m_InternalSession.RollbackTrans(spTran);
                throw XPException.GetInstance(e);
              }
              m_InternalSession.CommitTrans(spTran);
              logger.Info("Catalog::AddMultipleCardsToFolder added one card: folderid = " + lTargetFolderID + ", cardid = " + vsaCardIDs[i] + ", state = " + lState + ", folder submitAccessLevel = " + lAccessLevel);
            }
            catch (PTException ptError)
            {
              // Catching PTException here keeps the loop going for the remaining cards. Any other
              // exception type leaves the loop and goes to the method's outer handler.
              error = ptError.GetErrorCode();
              logger.Warn("Catalog::AddMultipleCardsToFolder failed to add card: folderid = " + lTargetFolderID + ", cardid = " + vsaCardIDs[i] + ", state = " + lState + ", error = " + ptError.GetErrorCode() + ", description = " + ptError.GetMessage());
            }
          }
          else
          {
            // Card does not exist
            error = -2147205120;
            logger.Info("Catalog::AddMultipleCardsToFolder failed to add card: folderid = " + lTargetFolderID + ", cardid = " + vsaCardIDs[i] + ", card does not exist");
          }
          // Exactly one entry is added per loop pass, so the status at position i always matches
          // vsaCardIDs[i].
          retStatus.Add(error);
        }

        return retStatus.ToArray();
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.AddMultipleCardsToFolder", "vsaCardIDs", vsaCardIDs, "lTargetFolderID", lTargetFolderID, "lRequestedApprovalState", lRequestedApprovalState, "bAddOnlyAtSpecifiedApprovalState", bAddOnlyAtSpecifiedApprovalState });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// This method adds a card to a folder with an existing rank subject to a number of validations:
    /// 
    /// A card can always be added as "unapproved", but the right to add a card as "approved" is subject to the 
    /// folder enforcing this right and the user categorisation approval state.
    /// </summary>
    public virtual object[] AddMultipleCardsToFolderWithRank(int nCardID, int nRankForEachCard, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState)
    {
      // Builds matching one-element ID and rank arrays, so the length check in the full overload
      // always passes.
      try
      {
        int[] arrAIDs = new int[1];
        arrAIDs[0] = nCardID;
        int[] arrAFolderRanks = new int[1];
        arrAFolderRanks[0] = nRankForEachCard;
        return this.AddMultipleCardsToFolderWithRank(arrAIDs, arrAFolderRanks, lTargetFolderID, lRequestedApprovalState, bAddOnlyAtSpecifiedApprovalState);
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.AddMultipleCardsToFolderWithRank", "nCardID", nCardID, "nRankForEachCard", nRankForEachCard, "lTargetFolderID", lTargetFolderID, "lRequestedApprovalState", lRequestedApprovalState, "bAddOnlyAtSpecifiedApprovalState", bAddOnlyAtSpecifiedApprovalState });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Only the ID is wrapped here. Unless vsaRankForEachCard has exactly one element, the array
    /// overload rejects the call.
    /// </summary>
    public virtual object[] AddMultipleCardsToFolderWithRank(int nCardID, int[] vsaRankForEachCard, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState)
    {
      try
      {
        int[] arrAIDs = new int[1];
        arrAIDs[0] = nCardID;
        return this.AddMultipleCardsToFolderWithRank(arrAIDs, vsaRankForEachCard, lTargetFolderID, lRequestedApprovalState, bAddOnlyAtSpecifiedApprovalState);
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.AddMultipleCardsToFolderWithRank", "nCardID", nCardID, "vsaRankForEachCard", vsaRankForEachCard, "lTargetFolderID", lTargetFolderID, "lRequestedApprovalState", lRequestedApprovalState, "bAddOnlyAtSpecifiedApprovalState", bAddOnlyAtSpecifiedApprovalState });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// For example, IDs {10, 11, 12} with rank 5 become ranks {5, 5, 5}, which always passes the
    /// length check.
    /// </summary>
    public virtual object[] AddMultipleCardsToFolderWithRank(int[] vsaCardIDs, int nRankForEachCard, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState)
    {
      try
      {
        // The one rank is repeated once per card. The array overload compares its length
        // against the number of card IDs.
        int[] arrAFolderRanks = new int[vsaCardIDs.Length];
        for (int i = 0; i < arrAFolderRanks.Length; i++)
        {
          arrAFolderRanks[i] = nRankForEachCard;
        }
        return this.AddMultipleCardsToFolderWithRank(vsaCardIDs, arrAFolderRanks, lTargetFolderID, lRequestedApprovalState, bAddOnlyAtSpecifiedApprovalState);
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.AddMultipleCardsToFolderWithRank", "vsaCardIDs", vsaCardIDs, "nRankForEachCard", nRankForEachCard, "lTargetFolderID", lTargetFolderID, "lRequestedApprovalState", lRequestedApprovalState, "bAddOnlyAtSpecifiedApprovalState", bAddOnlyAtSpecifiedApprovalState });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Checks the lengths first, so no card is added when the arrays differ. The ranks are then set
    /// after the adds have committed, outside their transactions.
    /// </summary>
    public virtual object[] AddMultipleCardsToFolderWithRank(int[] vsaCardIDs, int[] vsaRankForEachCard, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState)
    {
      try
      {
        int numCards = vsaCardIDs.Length;
        int numRanks = vsaRankForEachCard.Length;
        if (numRanks != numCards)
        {
          ThrowException("Error: rank values need to be provided for each card.", -2147024809);
        }

        // SetCardRank runs for every ID whatever its status in this array, and setting the ranks
        // does not change the returned statuses.
        object[] returnStatusArray = this.AddMultipleCardsToFolder(vsaCardIDs, lTargetFolderID, lRequestedApprovalState, bAddOnlyAtSpecifiedApprovalState);
        for (int i = 0; i < numCards; i++)
        {
          this.SetCardRank(vsaCardIDs[i], lTargetFolderID, vsaRankForEachCard[i]);
        }

        return returnStatusArray;        
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.AddMultipleCardsToFolderWithRank", "vsaCardIDs", vsaCardIDs, "vsaRankForEachCard", vsaRankForEachCard, "lTargetFolderID", lTargetFolderID, "lRequestedApprovalState", lRequestedApprovalState, "bAddOnlyAtSpecifiedApprovalState", bAddOnlyAtSpecifiedApprovalState });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Sets approval state 2 in each folder returned by SecureGetFolderIDsWhereUnapproved. The
    /// card's indexing status is then updated once, and only if at least one folder was found. No
    /// transaction is passed, so each SetApprovalState call stands on its own.
    /// </summary>
    public virtual void ApproveCardWhereUnapproved(int lCardID)
    {
      try
      {
        // For the specified card, find all the folders where it is not approved and the current user
        // has 'Approve' permission. We don't need to verify user permissions in the Approve operation.
        XPArrayList alFolders = new XPArrayList();
        this.SecureGetFolderIDsWhereUnapproved(lCardID, alFolders);
        bool bApprovals = false;
        for (int lSize = alFolders.GetSize(), lCount = 0; lCount < lSize; lCount++)
        {
          bApprovals = true;
          this.SetApprovalState(XPConvert.ToInteger(alFolders.GetElement(lCount)), lCardID, 2);
        }
        if (bApprovals)
        {
          UpdateIndexingStatus(m_InternalSession, 18, lCardID, 1, null);
        }
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.ApproveCardWhereUnapproved", "lCardID", lCardID });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Runs a single statement with the folder ID bound at parameter 0. No transaction argument is
    /// passed to Execute.
    /// </summary>
    public virtual void ClearRankFromAllCardsInFolder(int lFolderID)
    {
      try
      {
        String strQuery = DirPkgSQL.GetQuery("CLEAR_RANK_FROM_ALL_CARDS_IN_FOLDER");
        IOKDBCommand sqlCommand = m_InternalSession.CreateCommand(strQuery);
        sqlCommand.SetInt(0, lFolderID);
        sqlCommand.Execute();
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.ClearRankFromAllCardsInFolder", "lFolderID", lFolderID });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Checks run in this order: the descendant check (recursive copies only), the folder creation
    /// right, opening both folders, and write access (level 7) on the target. Only after all of
    /// these pass are the target's modification date and indexing status updated and the copy
    /// performed.
    /// </summary>
    public virtual void CopyFolder(int lFolderID, int lTargetFolderID, bool bRecursive, bool bCopyCards)
    {
      // Throws exceptions if we don't pass the preliminary checks, so no return value.
      try
      {
        if (bRecursive)
        {
          this.CheckNotDescendant(lFolderID, lTargetFolderID);
        }

        this.VerifyFolderCreationRight();

        IPTFolder sourceFolder = this.OpenFolder(lFolderID, false);
        IPTFolder targetFolder = this.OpenFolder(lTargetFolderID, false);
        this.VerifyPermissions(17, lTargetFolderID, 7);
        this.UpdateModificationDate(17, lTargetFolderID);
        UpdateIndexingStatus(m_InternalSession, 17, lTargetFolderID, 1, null);
        this.InternalCopyFolder(targetFolder, sourceFolder, bCopyCards, bRecursive);
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.CopyFolder", "lFolderID", lFolderID, "lTargetFolderID", lTargetFolderID, "bRecursive", bRecursive, "bCopyCards", bCopyCards });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Wraps the ID into a one-element array, so the returned status array has a single entry.
    /// </summary>
    public virtual object[] DeleteCards(int nCardID)
    {
      try
      {
        int[] arrAIDs = new int[1];
        arrAIDs[0] = nCardID;
        return this.DeleteCards(arrAIDs);
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.DeleteCards", "nCardID", nCardID });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Copies the IDs into an XPArrayList because InternalDeleteCards takes list arguments.
    /// InternalDeleteCards fills retStatus, and that list becomes the returned array.
    /// </summary>
    public virtual object[] DeleteCards(int[] arObjectIDs)
    {
      try
      {
        XPArrayList tempArray = new XPArrayList();
        for (int i = 0; i < arObjectIDs.Length; i++)
        {
          tempArray.Add(arObjectIDs[i]);
        }
        XPArrayList retStatus = new XPArrayList();
        InternalDeleteCards(tempArray, retStatus);
        return retStatus.ToArray();
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.DeleteCards", "arObjectIDs", arObjectIDs });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// The sign of lFolderID carries a logging flag. For example, -250 turns on delete logging and
    /// deletes folder 250, while -50 becomes 50 and is rejected as built-in. The folder needs
    /// access level 15. A non-recursive delete also requires that the folder has no subfolders.
    /// </summary>
    public virtual void DeleteFolder(int lFolderID, bool bRecursive)
    {
      // Throws exceptions if we don't pass the preliminary checks, so no return value.
      try
      {
        // Due to the structure of this function and the way it is called, we need to initialize this
        // variable once at the beginning of a folder delete operation.
        this.m_recentlyDeletedFolders = 0;

        // A negative folder id requests that the delete activity be logged.
        if (lFolderID < 0)
        {
          // This field is only ever set to true in this method. Once set, the "Starting Folder
          // Removal" messages below are written for this call.
          this.m_bLogDeleteActivity = true;
          lFolderID = -lFolderID;
        }

        // Don't let them delete built-in folders.
        if (lFolderID < 100)
        {
          // The ID check runs after the sign flip, so any folder ID whose absolute value is below
          // 100 is refused before any permission check or folder open.
          throw this.ThrowException("Cannot delete built-in folder (id = " + lFolderID + ")", -2147205087);
        }

        this.VerifyPermissions(17, lFolderID, 15);
        if (!bRecursive)
        {
          this.VerifyNoSubfolders(lFolderID);
        }
        IPTFolder deleteFolder = this.OpenFolder(lFolderID, true);
        string folderName = ((IPTLocalizable)deleteFolder).GetName();
        if (true == m_bLogDeleteActivity)
        {
          logger.Info("Starting Folder Removal \"" + folderName + "\" at " + new XPDateTime() + ".");
          this.m_InternalSession.JobLogMsg(2, "Starting Folder Removal \"" + folderName + "\" at " + new XPDateTime() + ".");
        }
        // The parent ID is read from the opened folder before RecursiveDeleteFolder runs, and is
        // passed with the folder ID to AdjustForDeletedFolder ahead of the delete itself.
        int lParentFolderID = deleteFolder.GetParentFolderID();
        this.AdjustForDeletedFolder(m_InternalSession, lFolderID, lParentFolderID);
        this.RecursiveDeleteFolder(deleteFolder);
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.DeleteFolder", "lFolderID", lFolderID, "bRecursive", bRecursive });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Compares the folders where the user may act on the unapproved card with the card's total
    /// parent count, then picks one of three paths. With 3 parents and 2 selectable folders, only
    /// those 2 references are removed. With 2 parents and 2 selectable folders, the whole card is
    /// deleted. With 0 parents and 0 folders, the early return is skipped and DeleteCards runs.
    /// </summary>
    public virtual void DiscardCardWhereUnapproved(int lCardID)
    {
      try
      {
        // For the specified card, find all the folders where it is not approved and the current user
        // has 'Approve' permission.
        XPArrayList alFolders = new XPArrayList();
        this.SecureGetFolderIDsWhereUnapproved(lCardID, alFolders);

        // Check to see if we are dealing with a primary instance. If the folders we just gathered above are all of the
        // instances of the object, then this is a primary instance, and we need to perform delete operations to discard this card.
        int lFolderSize = alFolders.GetSize();
        int lTotalCount = this.GetNumParents(lCardID);
        // No folder where the user may discard it: there is nothing to do.
        if (0 == lFolderSize && lTotalCount > 0)
        {
          return;
        }

        // This branch is reached only with at least one selectable folder. Zero folders with a
        // positive total has already returned, so the IN list built below is never empty.
        if (lTotalCount > lFolderSize)
        {
          // The card is also in other folders, so we cannot delete this card, and instead need to
          // delete the instances of the card in the folders selected above within a transaction.
          int i = 0;
          XPStringBuilder strFoldersToDelete = new XPStringBuilder();
          // For each folder, we need to create a ? for the in terms of binding them. Let's do that here.
          for (i = 0; i < lFolderSize; i++)
          {
            // For 3 folders this builds "?, ?, ?, ", and the trim below turns it into "?, ?, ?".
            strFoldersToDelete.Append("?, ");
          } 
          // Next we need to chop off the last ", " to eliminate a SQL compile error.
          int iPrefix = 0;
          String strInList = strFoldersToDelete.ToString();
          if (-1 != (iPrefix = strInList.LastIndexOf(", ")))
          {
            strInList = strInList.Substring(0, iPrefix);
          }
          IOKDBTransaction spTran = null;
          try
          {
            spTran = m_InternalSession.BeginTrans();
            // Do the delete of the secure instances in the selected folders.
            string strQuery = DirPkgSQL.GetQuery("DISCARD_CARD_WHERE_UNAPPROVED_DELETE");
            // The placeholder list is spliced into the query text by ReplaceTokens. The folder IDs
            // themselves are bound as parameters, not written into the SQL.
            string strPreparedQuery = Global.ReplaceTokens(strQuery, strInList);
            IOKDBCommand sqlCommand = m_InternalSession.CreateCommand(strPreparedQuery);
            // Bind the values of the folder into the in list.
            for (i = 0; i < lFolderSize; i++)
            {
              Global.AddParameterToCommand(sqlCommand, alFolders.GetElement(i), i);
            }
            // After the binding loop, i equals lFolderSize, so the card ID is bound to the
            // parameter right after the last folder placeholder.
            sqlCommand.SetInt(i, lCardID);
            int iRowCount = sqlCommand.Execute(spTran);

            // Now update the REF_COUNT value.
            strQuery = DirPkgSQL.GetQuery("DISCARD_CARD_WHERE_UNAPPROVED_UPDATE");
            sqlCommand = m_InternalSession.CreateCommand(strQuery);
            // The number of reference rows the delete removed is passed to the update, so the
            // stored count drops by exactly the number of references deleted in this transaction.
            sqlCommand.SetInt(0, iRowCount);
            sqlCommand.SetInt(1, lCardID);
            iRowCount = sqlCommand.Execute(spTran);
          }
          catch (Exception e)
          {
            m_InternalSession.RollbackTrans(spTran);
            throw XPException.GetInstance(e);
          }
          // Commit is reached only if both statements succeeded. Otherwise the rollback above
          // undoes the delete as well as the count update.
          m_InternalSession.CommitTrans(spTran);
          // We've deleted 1 or more references to the card, so mark it as dirty to have it re-indexed.
          UpdateIndexingStatus(m_InternalSession, 18, lCardID, 1, null);
        }
        // A simple delete operation will suffice.
        else
        {
          this.DeleteCards(lCardID);
        }
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.DiscardCardWhereUnapproved", "lCardID", lCardID });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Gathers two counts from the search index and seven tallies from SQL, and returns them all in
    /// a property bag. Each SQL query opens one row, asserts that the result set is not empty, and
    /// reads its TALLY column.
    /// </summary>
    public virtual IXPPropertyBag GenerateCardStatusReport()
    {
      try
      {
        IPTSearchFactory searchFactory = m_InternalSession.GetSession().GetSearchFactory();
        IPTSAdmin searchAdmin = searchFactory.createAdmin();

        // The fulltext count is later stored under STREAMFAIL, and the total count under INDEXED.
        int cardCount = searchAdmin.getCardCount(true);  // get number of fulltext searchable cards
        logger.Debug("CPTCatalog::GenerateCardStatusReport executed search for number of fulltext searchable cards");
        int totalSearchCount = searchAdmin.getCardCount(false);    // get total number of cards in index
        logger.Info("CPTCatalog::GenerateCardStatusReport executed search for total number of searchable cards");

        // Setup an array of queries to complete.
        XPArrayList queries = new XPArrayList();
        String strStatusQuery = DirPkgSQL.GetQuery("CARD_STATUS_PTCARDS");
        queries.Add(strStatusQuery);
        strStatusQuery = DirPkgSQL.GetQuery("CARD_STATUS_ZERO");
        queries.Add(strStatusQuery);
        strStatusQuery = DirPkgSQL.GetQuery("CARD_STATUS_ONE");
        queries.Add(strStatusQuery);
        strStatusQuery = DirPkgSQL.GetQuery("CARD_STATUS_THREE");
        queries.Add(strStatusQuery);
        strStatusQuery = DirPkgSQL.GetQuery("CARD_STATUS_FOUR");
        queries.Add(strStatusQuery);
        strStatusQuery = DirPkgSQL.GetQuery("CARD_STATUS_FOLDERCARDS");
        queries.Add(strStatusQuery);
        strStatusQuery = DirPkgSQL.GetQuery("CARD_STATUS_FOLDERCARDS_TWO");
        queries.Add(strStatusQuery);

        // The result list is filled in the order the queries were added. The bag keys below are
        // assigned by position, so reordering or inserting a query changes which key gets which
        // tally.
        XPArrayList result = new XPArrayList();
        for (int i = 0; i < queries.GetSize(); i++)
        {
          IOKDBCursor cursor = m_InternalSession.CreateCursor((String)queries.GetElement(i));
          IOKDBResultSet set = cursor.Open(1);
          OpenCode.Assert(!set.IsEmpty());
          IOKDBRow row = set.GetRow(0);
          result.Add(row.GetInt("TALLY"));
        }

        IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
        bag.Write("TOTALCARDS", result.GetElement(0));
        bag.Write("CLEAN", result.GetElement(1));
        bag.Write("DIRTY", result.GetElement(2));
        bag.Write("DELETED", result.GetElement(3));
        bag.Write("ASYNC", result.GetElement(4));
        bag.Write("REFERENCES", result.GetElement(5));
        bag.Write("APPROVED", result.GetElement(6));
        bag.Write("INDEXED", totalSearchCount);
        bag.Write("STREAMFAIL", cardCount);

        return bag;
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.GenerateCardStatusReport" });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }

    /// <summary>
    /// Calls GenerateCardStatusReport through the catalog of the session passed in, not through an
    /// instance of this class, and formats each count on its own line. The last line is INDEXED
    /// minus STREAMFAIL: for example, 100 indexed and 8 in STREAMFAIL print 92.
    /// </summary>
    public static string GenerateCardStatusReportLog(InternalSession spSession)
    {
      IXPPropertyBag spBag = spSession.GetSession().GetCatalog().GenerateCardStatusReport();
      int totalCards = spBag.ReadAsInt("TOTALCARDS");
      int clean = spBag.ReadAsInt("CLEAN");
      int dirty = spBag.ReadAsInt("DIRTY");
      int deleted = spBag.ReadAsInt("DELETED");
      int asyncs = spBag.ReadAsInt("ASYNC");
      int approved = spBag.ReadAsInt("APPROVED");
      int references = spBag.ReadAsInt("REFERENCES");
      int indexedCards = spBag.ReadAsInt("INDEXED");
      int streamfails = spBag.ReadAsInt("STREAMFAIL");

      XPStringBuilder strResult = new XPStringBuilder("Card Status Report found:\n");
      strResult.Append(XPConvert.ToString(totalCards)).Append(" total cards in the database\n");
      strResult.Append(XPConvert.ToString(clean)).Append(" clean cards in the database\n");
      strResult.Append(XPConvert.ToString(dirty)).Append(" cards in the database pending property update\n");
      strResult.Append(XPConvert.ToString(deleted)).Append(" cards in the database pending deletion\n");
      strResult.Append(XPConvert.ToString(asyncs)).Append(" cards in the database pending initial indexing\n");
      strResult.Append(XPConvert.ToString(references)).Append(" total card references\n");
      strResult.Append(XPConvert.ToString(approved)).Append(" approved cards\n");
      strResult.Append(XPConvert.ToString(indexedCards)).Append(" total cards in search index\n");
      strResult.Append(XPConvert.ToString(indexedCards - streamfails)).Append(" cards expected to be full-text searchable in the search index\n");

      return strResult.ToString();
    }

    /// <summary>
    /// Binds the card ID at parameter 0 and the folder ID at parameter 1. It opens at most one row
    /// and returns that row's first column as the rank. Any failure, including a missing row,
    /// leaves through the handler as an XPException.
    /// </summary>
    public virtual int GetCardRank(int lCardID, int lFolderID)
    {
      try
      {
        String strQuery = DirPkgSQL.GetQuery("GET_CARD_RANK");
        IOKDBCursor sqlCursor = m_InternalSession.CreateCursor(strQuery);
        sqlCursor.SetInt(0, lCardID);
        sqlCursor.SetInt(1, lFolderID);
        IOKDBResultSet rowSet = sqlCursor.Open(1);
        IOKDBRow row = rowSet.GetRow(0);

        int result = row.GetInt(0);
        return result;
      }
      catch (Exception error)
      {
        string msg = Global.DescribeFuncForError(error, new object[] { "PTCatalog.GetCardRank", "lCardID", lCardID, "lFolderID", lFolderID });
        logger.Warn(error, msg);
        throw XPException.GetInstance(msg, error);
      }
    }
  }
}
