/*
 * Removes cards from a folder, deletes cards, keeps card and folder indexing-status rows up to
 * date, and provides name and id lookups and an index server health check. InternalRemoveCards
 * sorts the requested cards by parent count. A card with one parent goes to InternalDeleteCards,
 * which skips locked or undeletable cards and deletes the rest in slices of 20, each in its own
 * transaction. A card with several parents is only unlinked from the folder and has its indexing
 * status reset through UpdateMultiCardIndexingStatus. Per-card result codes are gathered in
 * hashtables keyed by card id and copied out in input order, with 0 meaning success; the static
 * status helpers keep their table-specific SQL in shared static strings.
 */
using System;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.openlog;
namespace com.dalrilia.server.impl.directory
{
	public partial class PTCatalog : PTBase, IPTCatalog
	{
		/// <summary>
		/// Fills arints and arErrorStrings with one code and one message per input id, in input
		/// order, and returns true only when every code is 0. Both output lists are cleared first,
		/// so entries already in them are discarded.
		/// </summary>
		private bool InternalRemoveCards(int lFromFolderID, XPArrayList arObjectIDs, XPArrayList arints, XPArrayList arErrorStrings)
		{
			arints.Clear();
			arErrorStrings.Clear();
			// Results and messages are keyed by card id, so a card listed twice has one shared
			// entry that is reported at both of its positions.
			XPHashtable htCardResults = new XPHashtable();
			XPHashtable htCardErrors = new XPHashtable();
			XPHashtable htMultiFolderCards = new XPHashtable();
			XPArrayList arMultiFolderCards = new XPArrayList();
			XPArrayList arMultiFolderCardsToDelete = new XPArrayList();
			int iNumCards = arObjectIDs.GetSize();
			for (int i = 0; i < iNumCards; i++)
			{
				int lCardID = XPConvert.ToInteger(arObjectIDs.GetElement(i));
				// A negative parent count is handled below as a missing card. The assert requires
				// that zero never comes back, so every existing card sits in at least one folder.
				int lParents = this.GetNumParents(lCardID);
				OpenCode.Assert(!(0 == lParents));
				htMultiFolderCards.PutElement(lCardID, lParents);
				if (lParents < 0)
				{
					// A missing card gets this code and the "does not exist" message, and it takes
					// no further part in the delete or unlink steps.
					htCardResults.PutElement(lCardID, -2147205120);
					htCardErrors.PutElement(lCardID, "Card does not exist");
					logger.Error("RemoveCards: no such card with cardid = " + lCardID);
					m_InternalSession.JobLogMsg(1, "RemoveCards: no such card with cardid = " + lCardID);
				}
				else
				{
					// A card in more than one folder is only unlinked from lFromFolderID. A card
					// with exactly one parent is deleted from the system.
					if (lParents > 1)
					{
						logger.Warn("RemoveCards: card " + lCardID + " will be unlinked from folder " + lFromFolderID);
						m_InternalSession.JobLogMsg(1, "RemoveCards: card " + lCardID + " will be unlinked from folder " + lFromFolderID);
						arMultiFolderCards.Add(lCardID);
					}
					else
					{
						logger.Info("RemoveCards: card " + lCardID + " will be deleted from the system");
						m_InternalSession.JobLogMsg(1, "RemoveCards: card " + lCardID + " will be deleted from the system");
						arMultiFolderCardsToDelete.Add(lCardID);
					}
				}
			}

			// delete the cards that are present only in the current folder
			if (arMultiFolderCardsToDelete.GetSize() > 0)
			{
				try
				{
					XPArrayList deleteResults = new XPArrayList();
					// InternalDeleteCards appends one result per id in the same order it received
					// them, so element i of deleteResults belongs to element i of
					// arMultiFolderCardsToDelete.
					InternalDeleteCards(arMultiFolderCardsToDelete, deleteResults);
					for (int i = 0; i < arMultiFolderCardsToDelete.GetSize(); i++)
					{
						Object oResult = deleteResults.GetElement(i);
						Object oCardID = arMultiFolderCardsToDelete.GetElement(i);
						htCardResults.PutElement(oCardID, oResult);
						// The message is empty whenever a result object exists. The numeric code
						// alone decides success when the results are copied out below.
						htCardErrors.PutElement(oCardID, ((oResult == null) ? "Error trying to delete the card." : ""));
					}
				}
				catch (PTException e)
				{
					logger.Error(e, "RemoveCards encountered an error while trying to remove some cards from the folder." + "These cards were present only in the folder they were being removed from.");
					// If InternalDeleteCards throws a PTException, every single-delete card gets
					// that exception's code and a generic message. Other exception types are not
					// caught and leave this method without filling the output lists.
					for (int i = 0; i < arMultiFolderCardsToDelete.GetSize(); i++)
					{
						Object oCardID = arMultiFolderCardsToDelete.GetElement(i);
						htCardResults.PutElement(oCardID, e.GetErrorCode());
						htCardErrors.PutElement(oCardID, "Error trying to delete the card.");
					}
				}
			}

			// Cut the ties between the multi-folder cards and the input folder.
			if (arMultiFolderCards.GetSize() > 0)
			{
				// Passes null for the transaction, so the unlink commits on its own. No catch
				// surrounds this block, so an exception here also ends the method before the
				// outputs are filled.
				InternalDeleteCardReferences(lFromFolderID, arMultiFolderCards, null);
				// Sets status 1 on every unlinked card in slices of 20. That path does not check
				// how many rows were updated.
				UpdateMultiCardIndexingStatus(m_InternalSession, arMultiFolderCards, 1, null);
				// Indicate success to the user for the multi-folder cards.
				for (int i = 0; i < arMultiFolderCards.GetSize(); i++)
				{
					int lCardID = XPConvert.ToInteger(arMultiFolderCards.GetElement(i));
					// Each unlinked card is reported as success (0) once both calls above return
					// without throwing.
					htCardResults.PutElement(lCardID, 0);
					htCardErrors.PutElement(lCardID, "");
				}
			}

			// Copy the results out of the hashtable into the arrays the user provided.
			bool bSawError = false;
			for (int i = 0; i < iNumCards; i++)
			{
				int lCardID = XPConvert.ToInteger(arObjectIDs.GetElement(i));
				// Every input id has an entry by now, because each id was either a missing card, a
				// delete candidate or an unlink candidate.
				String sError = XPConvert.ToString(htCardErrors.GetElement(lCardID));
				int lResult = XPConvert.ToInteger(htCardResults.GetElement(lCardID));
				if (0 != lResult)
				{
					bSawError = true;
				}
				arints.Add(lResult);
				arErrorStrings.Add(sError);
			}
			// A single nonzero code in any category makes the whole call report failure.
			return !(bSawError);
		}
		//--------------------------------------------------------------------------

		// delete these cards only. error conditions are returned in pvsaDeleteResults
		internal virtual bool InternalDeleteCards(XPArrayList arObjectIDs, XPArrayList pvsaDeleteResults)
		{
			// Both passes work in slices of BSIZE ids. With 45 ids the slices are 20, 20 and 5.
			const int BSIZE = 20;
			int lSize = arObjectIDs.GetSize();
			XPHashtable htDeleteResults = new XPHashtable();
			XPHashtable htLockedCards = new XPHashtable();
			int lUpto = 0;
			int lStart = 0;
			int lSLeft = 0;
			// Find out which cards are locked
			for (lStart = 0; lStart < lSize; lStart += BSIZE)
			{
				// lSLeft is the number of ids in this slice: the remainder, capped at BSIZE.
				lSLeft = lSize - lStart;
				lSLeft =  (lSLeft > BSIZE) ? BSIZE : lSLeft;
				// Builds one "?" per id in the slice. A slice of 5 ids gives "?,?,?,?,?", which
				// replaces the token in the locked-card query.
				XPStringBuilder xvs = new XPStringBuilder("?");
				lUpto = 1;
				for(; lUpto < lSLeft; lUpto++)
				{
					xvs.Append(",?");
				}

				String sQuery = DirPkgSQL.GetQuery("QUERY_LOCKED_CARDS");
				IOKDBCursor spCursor = m_InternalSession.CreateCursor(Global.ReplaceTokens(sQuery, 18, xvs.ToString()));
				for (lUpto = 0; lUpto < lSLeft; lUpto++)
				{
					// Parameter positions are relative to the slice, while lUpto + lStart is the
					// id's absolute position in arObjectIDs.
					spCursor.SetInt(lUpto, XPConvert.ToInteger(arObjectIDs.GetElement(lUpto + lStart)));
				}
				IOKDBResultSet spCOrs = spCursor.Open(-1);
				int lCrows = spCOrs.GetNumRows();

				for (lUpto = 0; lUpto < lCrows; lUpto++)
				{
					IOKDBRow spCRow = spCOrs.GetRow(lUpto);
					int lCardid = spCRow.GetInt("ObjectID");
					// Every row the query returns counts as a locked card. Only whether its key is
					// present is used later, not the value 1.
					htLockedCards.PutElement(lCardid, 1);
					logger.Info("CPTCatalog::InternalDeleteCards: card " + lCardid + " is locked and therefore will not be deleted.");
				}

			}
			// Populate the boolean array for cards which the user has the rights to delete, and which
			// are not locked.
			XPArrayList arCanDelete = new XPArrayList();
			// Builds arCanDelete in parallel with arObjectIDs: false for a card that is locked or
			// that IsDeletableCard rejects, true otherwise.
			for (lUpto = 0; lUpto < lSize; lUpto++)
			{
				int lCardid = XPConvert.ToInteger(arObjectIDs.GetElement(lUpto));
				Object oLocked = htLockedCards.GetElement(lCardid);
				// By default we don't allow unowned cards to be deleted.
				if ((null != oLocked) || !IsDeletableCard(lCardid))
				{
					arCanDelete.Add(false);
				}
				else
				{
					arCanDelete.Add(true);
				}
			}
			OpenCode.Assert(lSize == arCanDelete.GetSize());
			int lLeft = arObjectIDs.GetSize();
			lUpto = 0;
			int lCode;
			// The delete pass walks the same list in slices. lUpto is never reset between slices,
			// so it always points at the same position in arObjectIDs and arCanDelete.
			while (lLeft > 0)
			{
				lCode = 0;
				int lCount = (lLeft > BSIZE) ? BSIZE : lLeft;
				lLeft -= lCount;
				XPArrayList arDelete = new XPArrayList();
				for (int lCurrentEntry = 0; lCurrentEntry < lCount; lCurrentEntry++)
				{
					int lCardid = XPConvert.ToInteger(arObjectIDs.GetElement(lUpto));
					if (XPConvert.ToBoolean(arCanDelete.GetElement(lUpto)))
					{
						// The audit message is written only if OpenCard returns a card. A card
						// that cannot be opened is still added to arDelete and deleted.
						IPTCard spCard = OpenCard(lCardid, false);
						if (null != spCard)
						{
							m_InternalSession.AuditMsg(18, spCard.GetObjectID(), spCard.GetName(), 16, "Card '" + spCard.GetName() + "' is being deleted.");
						}
						logger.Info("Preparing to delete cardid " + lCardid);
						arDelete.Add(lCardid);
					}
					else
					{
						logger.Info("Not allowed to delete cardid " + lCardid);
						// A rejected card gets its not-allowed code at once and never reaches the
						// SQL below.
						htDeleteResults.PutElement(lCardid, -2147024891);
					}

					lUpto++;
				}

				OpenCode.Assert(arDelete.GetSize() <= lCount);
				lCount = arDelete.GetSize();
				// A slice with nothing deletable opens no transaction and moves straight on to the
				// next slice.
				if (0 == lCount)
				{
					continue;
				}
				IOKDBTransaction spTransContext = null;
				try
				{
					// All statements for a slice run in one transaction. Any exception rolls back
					// that slice and is rethrown wrapped. Earlier slices stay committed, later
					// slices are not attempted, and pvsaDeleteResults gets no entries.
					spTransContext = m_InternalSession.BeginTrans();

					// One placeholder list sized to the deletable count is reused by every
					// per-card statement in the slice.
					String sParamList = Global.CommaSeparatedParamList(lCount);
					// The references are deleted first, then the card rows, properties, internals,
					// ACLs and statistics, and last the object UUID rows, all bound to the same
					// ids.
					String sQuery = DirPkgSQL.GetQuery("DELETE_MULTIPLE_CARDS_REFS");
					IOKDBCommand spCommand = m_InternalSession.CreateCommand(Global.ReplaceTokens(sQuery, sParamList));

					for (int lCardid = 0; lCardid < lCount; lCardid++)
					{
						spCommand.SetInt(lCardid, XPConvert.ToInteger(arDelete.GetElement(lCardid)));
					}
					spCommand.Execute(spTransContext);
					spCommand = null;


					sQuery = DirPkgSQL.GetQuery("DELETE_MULTIPLE_CARDS");
					spCommand = m_InternalSession.CreateCommand(Global.ReplaceTokens(sQuery, sParamList));

					for (int lCardid = 0; lCardid < lCount; lCardid++)
					{
						spCommand.SetInt(lCardid, XPConvert.ToInteger(arDelete.GetElement(lCardid)));
					}
					spCommand.Execute(spTransContext);

					sQuery = DirPkgSQL.GetQuery("DELETE_MULTIPLE_CARDS_PROPS");
					spCommand = m_InternalSession.CreateCommand(Global.ReplaceTokens(sQuery, sParamList));

					for (int lCardid = 0; lCardid < lCount; lCardid++)
					{
						spCommand.SetInt(lCardid, XPConvert.ToInteger(arDelete.GetElement(lCardid)));
					}
					spCommand.Execute(spTransContext);

					sQuery = DirPkgSQL.GetQuery("DELETE_MULTIPLE_CARDS_INTERNALS");
					spCommand = m_InternalSession.CreateCommand(Global.ReplaceTokens(sQuery, sParamList));

					for (int lCardid = 0; lCardid < lCount; lCardid++)
					{
						spCommand.SetInt(lCardid, XPConvert.ToInteger(arDelete.GetElement(lCardid)));
					}
					spCommand.Execute(spTransContext);

					sQuery = DirPkgSQL.GetQuery("DELETE_MULTIPLE_CARDS_ACLS");
					spCommand = m_InternalSession.CreateCommand(Global.ReplaceTokens(sQuery, sParamList));

					for (int lCardid = 0; lCardid < lCount; lCardid++)
					{
						spCommand.SetInt(lCardid, XPConvert.ToInteger(arDelete.GetElement(lCardid)));
					}
					spCommand.Execute(spTransContext);

					sQuery = DirPkgSQL.GetQuery("DELETE_MULTIPLE_CARDS_STATISTICS");
					spCommand = m_InternalSession.CreateCommand(Global.ReplaceTokens(sQuery, sParamList));

					for (int lCardid = 0; lCardid < lCount; lCardid++)
					{
						spCommand.SetInt(lCardid, XPConvert.ToInteger(arDelete.GetElement(lCardid)));
					}
					spCommand.Execute(spTransContext);
					sQuery = DirPkgSQL.GetQuery("DELETE_OBJECTUUID_BULK");
					spCommand = m_InternalSession.CreateCommand(Global.ReplaceTokens(sQuery, sParamList));

					// The bulk UUID delete takes class id 18 at position 0, so the card ids shift
					// to positions 1 through lCount.
					spCommand.SetInt(0, 18);
					for (int lCardid = 0; lCardid < lCount; lCardid++)
					{
						spCommand.SetInt(lCardid + 1, XPConvert.ToInteger(arDelete.GetElement(lCardid)));
					}
					spCommand.Execute(spTransContext);

					for (int lCardid = 0; lCardid < lCount; lCardid++)
					{
						// Status 3 is written inside the slice's transaction, so it commits or
						// rolls back with the deletes. Because the status is not 1, a card with no
						// status row makes UpdateIndexingStatus throw, and that rolls back the
						// slice.
						UpdateIndexingStatus(m_InternalSession, 18, (XPConvert.ToInteger(arDelete.GetElement(lCardid))), 3, spTransContext);
					}
				}
				catch (Exception e)
				{
					m_InternalSession.RollbackTrans(spTransContext);
					throw XPException.GetInstance(e);
				}
				try
				{
					// The commit has its own try block. A commit failure is logged at debug level
					// and rethrown, and it does not pass through the rollback above.
					m_InternalSession.CommitTrans(spTransContext);
				}
				catch (XPException x)
				{
					logger.Debug("CommitTrans failed (CPTCatalog::InternalDeleteCards). Server Error: \"" + x.GetMessage() + "\"  {crawl trace}");
					throw x;
				}

				for (int j = 0; j < lCount; j++)
				{
					// lCode is still 0 here, so every card in a committed slice is recorded as
					// deleted.
					htDeleteResults.PutElement(arDelete.GetElement(j), lCode);
				}
			}

			// Starts true and turns false on any nonzero code, so the return value is true only
			// when every input card was deleted.
			bool bSawError = true;

			for (int ii = 0; ii < lSize; ii++)
			{
				// Ids are looked up by value, so a duplicate input id repeats the code of its
				// single hashtable entry.
				lCode = XPConvert.ToInteger(htDeleteResults.GetElement(arObjectIDs.GetElement(ii)));
				if (0 != lCode)
				{
					bSawError = false;
				}

				pvsaDeleteResults.Add(lCode);
			}
			return bSawError;
		}

		public virtual void VerifyFolderCreationRight()
		{
			// Throws the access code unless the session's user holds activity right 11. It returns
			// nothing on success.
			if (!m_InternalSession.GetSessionInfo().CheckForActivityRight(11))
			{
				ThrowException("Current user does not have the right to create a folder", -2147024891);
			}
		}

		/// <summary>
		/// Reads the browse rows for one card into a new access list. A negative GroupID is added
		/// with type 1 and the id negated, and a non-negative one with type 2 as is; for example,
		/// -7 becomes (1, 7) and 7 becomes (2, 7).
		/// </summary>
		public static IPTAccessList QueryBrowseACL(InternalSession spIS, int nCardID)
		{
			IOKDBCursor spCursor;
			String sQuery = DirPkgSQL.GetQuery("QUERY_BROWSE_ACL");
			spCursor = spIS.CreateCursor(sQuery);
			spCursor.SetInt(0, nCardID);
			IOKDBResultSet spRs = spCursor.Open(-1);

			int numrows = spRs.GetNumRows();
			IPTAccessList spAcl = PortalObjectsFactory.CreateAccessList();
			for (int i = 0; i < numrows; ++i)
			{
				IOKDBRow row = spRs.GetRow(i);
				int groupid = row.GetInt("GroupID");
				if (groupid < 0)
				{
					spAcl.Add(1, -groupid, 1, null, -1, false);
				}
				else
				{
					spAcl.Add(2, groupid, 1, null, -1, false);
				}
			}
			return spAcl;
		}
		//--------------------------------------------------------------------------

		// Update indexing status.  Typically called outside of a transactional context
		public static int UpdateIndexingStatus(InternalSession spInternalSession, int classid, int objectid, int status, IOKDBTransaction vTransContext)
		{
			// Class 17 writes to the folder status table and class 18 to the card status table.
			// Any other class fails the assert.
			XPStringBuilder sql = new XPStringBuilder();
			bool bOnlyUnlocked = false;

			String s = DirPkgSQL.GetQuery("UPDATE_INDEXING_STATUS");
						
			switch (classid)
			{
				case 17:
					// The token-replaced SQL is built once per table and kept in a static string.
					// Later calls reuse it while its length is nonzero.
					if (0 == g_sSQL_UpdateIndexingStatus_Folders.Length)
					{
						g_sSQL_UpdateIndexingStatus_Folders = Global.ReplaceTokens(s, "PTFolderStatus");
					}
					sql.Append(g_sSQL_UpdateIndexingStatus_Folders);
					break;
				case 18:
					if (0 == g_sSQL_UpdateIndexingStatus_Cards.Length)
					{
						g_sSQL_UpdateIndexingStatus_Cards = Global.ReplaceTokens(s, "PTCardStatus");
					}

					sql.Append(g_sSQL_UpdateIndexingStatus_Cards);
					// Only for cards set to status 1 does the extra clause skip locked rows.
					// Updating zero rows is then accepted instead of treated as an error.
					if (status == 1)
					{
						sql.Append(" AND status <> 4");
						bOnlyUnlocked = true;
					}
					break;
				default:
					OpenCode.Assert(false);
					break;
			}

			IOKDBCommand spCommand = spInternalSession.CreateCommand(sql.ToString());
			// Binds the new status at position 0 and the object id at position 1. For example,
			// card 42 set to status 1 binds (1, 42).
			spCommand.SetInt(0, status);
			spCommand.SetInt(1, objectid);
			int rc = spCommand.Execute(vTransContext);
			logger.Info("UpdateIndexingStatus: set status entry for object " + objectid + " class " + classid + " to status = " + status);
			if (0 == rc && !bOnlyUnlocked)
			//	^^ not a bug
			//	`-- no rows updated is not an error when bOnlyUnlocked is true.
			// the reason being: the query includes a condition that avoids updating locked rows.
			// An update that arrives during a crawl that is already in progress, after the row
			// is locked, is ignored because of that clause; raising an exception then would
			// cascade into unwarranted errors elsewhere.
			// By having this special check we avoid the cascading in this case while retaining it for real
			// errors.
			{
				ThrowExceptionStatic("UpdateIndexingStatus: No rows updated for object " + objectid + " class " + classid + " to status = " + status, -2147467259);
			}

			// Returns 0 whenever it does not throw. Failures are reported only by exception.
			return (0);
		}

		public static void UpdateIndexingStatusEx(InternalSession spInternalSession, int classid, int objectid, int status, XPDateTime dtLastIndexed, IOKDBTransaction vTransContext)
		{
			XPStringBuilder sql = new XPStringBuilder();
			bool bOnlyUnlocked = false;

			// Works like UpdateIndexingStatus but also writes a last-indexed date, and it keeps
			// its own pair of cached statements.
			String s = DirPkgSQL.GetQuery("UPDATE_INDEXING_STATUS_EX");
			switch (classid)
			{
				case 17:
					if (0 == g_sSQL_UpdateIndexingStatusEx_Folders.Length)
					{
						g_sSQL_UpdateIndexingStatusEx_Folders = Global.ReplaceTokens(s, "PTFolderStatus");
					}

					sql.Append(g_sSQL_UpdateIndexingStatusEx_Folders);
					break;
				case 18:
					if (0 == g_sSQL_UpdateIndexingStatusEx_Cards.Length)
					{
						g_sSQL_UpdateIndexingStatusEx_Cards = Global.ReplaceTokens(s, "PTCardStatus");
					}

					sql.Append(g_sSQL_UpdateIndexingStatusEx_Cards);
					if (status == 1)
					{
						sql.Append(" AND status <> 4");
						bOnlyUnlocked = true;
					}
					break;
				default:
					OpenCode.Assert(false);
					break;
			}

			IOKDBCommand spCommand = spInternalSession.CreateCommand(sql.ToString());
			// Parameter order is status, then date, then object id, so the query text must expect
			// them in that order.
			spCommand.SetInt(0, status);
			spCommand.SetDate(1, dtLastIndexed);
			spCommand.SetInt(2, objectid);
			int rc = spCommand.Execute(vTransContext);
			logger.Info("UpdateIndexingStatusEx: set status entry for object {0} class {1} to status = {2}", (long)objectid, (long)classid, (long)status);
			if ((0 == rc) && !bOnlyUnlocked)
			//	^^ not a bug
			//	`-- see comment in UpdateIndexingStatus
			{
				ThrowExceptionStatic("UpdateIndexingStatusEx: No rows updated for object " + objectid + " class " + classid + " to status = " + status, -2147467259);
			}
		}

		/// <summary>
		/// Sets one status on many cards, BSIZE ids per statement, with the status at position 0
		/// and the ids at positions 1 through n. An empty list returns before any SQL is built, and
		/// row counts are not checked.
		/// </summary>
		private void UpdateMultiCardIndexingStatus(InternalSession spInternalSession, XPArrayList arCardIDs, int status, IOKDBTransaction vTransContext)
		{
			const int BSIZE = 20;
			int lSize = arCardIDs.GetSize();
			if (0 == lSize)
			{
				return;
			}
			for (int i = 0; i < lSize; i += BSIZE)
			{
				int lSLeft = lSize - i;
				// Example: 25 ids give one statement for ids 0–19 and a second with five
				// placeholders for ids 20–24.
				lSLeft = (lSLeft > BSIZE) ? BSIZE : lSLeft;
				XPStringBuilder xvs = new XPStringBuilder("?");
				int j = 1;
				for (; j < lSLeft; j++)
				{
					xvs.Append(",?");
				}

				String sQuery = DirPkgSQL.GetQuery("UPDATE_MULTIPLE_CARD_INDEXING_STATUSES");
				IOKDBCommand spCommand = spInternalSession.CreateCommand(Global.ReplaceTokens(sQuery, xvs.ToString()));

				spCommand.SetInt(0, status);
				for (j = 0; j < lSLeft; j++)
				{
					spCommand.SetInt(1 + j, XPConvert.ToInteger(arCardIDs.GetElement(j + i)));
				}
				spCommand.Execute(vTransContext);
				logger.Info("UpdateMultiCardIndexingStatus: set status entry for batch of cards to status = " + status);
			}
		}

		public static void InsertIndexingStatusRow(InternalSession spInternalSession, int lClassID, int lObjectID, int lStatus, IOKDBTransaction vTransContext)
		{

			// Both table variants are built on every call, and the class picks one. There is no
			// static cache here, unlike the update helpers.
			String s = DirPkgSQL.GetQuery("INSERT_INDEXING_ROW");

			String cardQuery = Global.ReplaceTokens(s, "PTCardStatus");

			String folderQuery = Global.ReplaceTokens(s, "PTFolderStatus");
			IOKDBCommand spCommand = null;
			switch (lClassID)
			{
				case 18:
					spCommand = spInternalSession.CreateCommand(cardQuery);
					break;
				case 17:
					spCommand = spInternalSession.CreateCommand(folderQuery);
					break;
				default:
					OpenCode.Assert(false);
					break;
			}

			// The row's last-indexed value is a newly constructed XPDateTime, bound after the
			// object id and status.
			XPDateTime dtLastIndexed = new XPDateTime();
			spCommand.SetInt(0, lObjectID);
			spCommand.SetInt(1, lStatus);
			spCommand.SetDate(2, dtLastIndexed);
			int rc = spCommand.Execute(vTransContext);
			logger.Info("InsertIndexingStatusRow: added indexing status entry for " + ((18 == lClassID) ? "card" : "folder") + " " + lObjectID + " with status = " + lStatus + ", lastindexed = " + dtLastIndexed);
			// The insert must add exactly one row, and the assert checks it.
			OpenCode.Assert(1 == rc);
		}

		private String GetUniqueSubfolderName(int lParentFolderID, int lSubfolderID, String szSubfolderName, IOKDBTransaction vTransContext)
		{
			XPArrayList arSuffixes = new XPArrayList();
			String szUniqueName = szSubfolderName;

			// cut off the folder name if it's longer than the max possible
			if (szUniqueName.Length >= 58)
			{
				szUniqueName = XPStringUtility.Substring(szUniqueName, 0, 58);
			}
			// get the unique suffixes that have been used so far for this folder name
			PTCatalogCommon.GetNameSuffixes(m_InternalSession, vTransContext, lParentFolderID, lSubfolderID, szUniqueName, arSuffixes, -1, false);
			int lGap = PTCatalogCommon.FindGap(arSuffixes);

			// The result is always the base name followed by a space and a parenthesized number,
			// even if the base name alone would be free.
			return (szUniqueName + " (" + lGap + ")");
		}

		public static String GetUniqueCardName(InternalSession spInternalSession, int lObjectID, String szCardName, IOKDBTransaction vTransContext)
		{

			String szUniqueName = szCardName;
			XPArrayList arSuffixes = new XPArrayList();

			// cut off the card name if it's longer than the max possible
			if (szUniqueName.Length > 248)
			{
				szUniqueName = XPStringUtility.Substring(szUniqueName, 0, 248);
			}
			// get the unique suffixes that have been used so far for this card name
			PTCatalogCommon.GetNameSuffixes(spInternalSession, vTransContext, 0, lObjectID, szUniqueName, arSuffixes, 20, false);
			long lGap = PTCatalogCommon.FindGap(arSuffixes);

			return (szUniqueName + " (" + lGap + ")");
		}
		//--------------------------------------------------------------------------
		// Method: VerifyIndexServerStatusAndLogErrors
		//--------------------------------------------------------------------------
		public static bool VerifyIndexServerStatusAndLogErrors(IPTSession spSession)
		{
			// The session must also implement IInternalPTSession, because the cast result is used
			// right away to reach the job log.
			InternalSession spIS = (spSession as IInternalPTSession).GetInternalSession();
			bool bClusterOk = false;

			// Query for the current status.
			try
			{
				// The admin call returns the status wrapped in a bag. PXPROPERTYBAG_LOAD unpacks
				// the part stored under "CLUSTERSTATUS" into a fresh bag.
				IXPPropertyBag clusterStatusBag = spSession.GetSearchFactory().createAdmin().retrieveClusterStatus();
				IXPPropertyBag serializedClusterStatusBag = PTBasePersist.PXPROPERTYBAG_LOAD(clusterStatusBag, "CLUSTERSTATUS",
						PortalObjectsFactory.CreatePropertyBag());

				String connectStatus = serializedClusterStatusBag.ReadAsString("CONNECTSTATUS");
				// Any CONNECTSTATUS other than "OK" is logged and returns false at once, before
				// the error list is read.
				if (0 != XPStringUtility.Compare(connectStatus, "OK"))
				// sth not right with the QS
				{
					logger.Error("The index server did not respond. ERROR: " + connectStatus);
					spIS.JobLogMsg(2, ("The index server did not respond. "+ "ERROR: " + connectStatus));
					return false;
				}

				// A missing or empty ERRORS array is the only way bClusterOk becomes true. Each
				// error string is written to both the logger and the job log.
				Object[] errorStrings = serializedClusterStatusBag.ReadAsObject1DArray("ERRORS");
				// only report errors (no warnings)
				if (null != errorStrings && 0 < errorStrings.Length)
				{

					for (int i = 0; i < errorStrings.Length; i++)
					{
						logger.Error((String) errorStrings[i]);
						spIS.JobLogMsg(2, (String) errorStrings[i]);
					}
				}
				else
				{
					bClusterOk = true;
				}
			}
			catch (PTException e)
			{
				logger.Warn("*** Server exception: " + e.GetMessage() + "( " + e.GetErrorCode() + ")");
				spIS.JobLogMsg(2, ("Error encountered processing Index Server status " + e.GetMessage() + "( " + e.GetErrorCode() + ")"));
			}
			catch (System.Exception)
			{
				logger.Warn("*** ERROR encountered processing Index Server status, connection error encountered " + "connecting to index or query server.");
				spIS.JobLogMsg(2, ("The index or query server did not respond."));
			}

			return bClusterOk;
		}

		private static int[] ToIntArray(IXPCollection c)
		{
			// Returns null, not an empty array, for both a null and an empty collection, so
			// callers must check for null.
			if (null == c)
			{
				return null;
			}
			int size = c.GetSize();
			if (0 == size)
			{
				return null;
			}
			int[] array = new int[size];
			int ii = 0;
			IXPEnumerator enumerator = c.GetEnumerator();
			while (enumerator.MoveNext())
			{
				array[ii] = XPConvert.ToInteger(enumerator.GetCurrent());
				++ii;
			}

			return array;
		}

		public virtual int[] LookupObjectIdFromName(String objectName, int nClassId)
		{
			try
			{
				// Only card (18) and folder (17) classes are accepted. The throw lands in the
				// catch below and is rethrown wrapped with the method name and arguments.
				if (nClassId != 18 && nClassId != 17)
				{
					ThrowException("PTCatalog::LookupObjectIdFromName, Invalid classid. This method only accepts card or folder queries", -2147024809);
				}
				// The lookup goes through the shared ObjectIdFromNameCache and passes the current
				// session to FindObjectSecure.
				com.dalrilia.server.impl.core.ObjectIdFromNameCacheEntry objectCacheEntryContainter = com.dalrilia.server.impl.core.ObjectIdFromNameCache.CACHE_INSTANCE.FindObjectSecure(objectName, nClassId, m_InternalSession);
				return objectCacheEntryContainter.GetObjectIds();
			}
			catch (System.Exception e)
			{
				String sDescription;
				sDescription = Global.DescribeFuncForError(e, new Object[] {"PTCatalog.LookupObjectIdFromName", "objectName", objectName, "nClassId", (System.Int32) nClassId});
				logger.Warn(e, sDescription);
				throw XPException.GetInstance(sDescription, e);
			}
		}

		public virtual String LookupNameFromObjectId(int nObjectId, int nClassId)
		{
			try
			{
				// Unlike the name-to-id lookup, the class id is not checked here. Global.GetCache
				// picks the per-class cache, and the entry is fetched through its insecure path.
				DalriliaObjectCacheEntry cacheEntry = Global.GetCache(nClassId).FindOrCreateObjectInsecure(nObjectId, m_InternalSession);
				String sToReturn = null;
				if (null != cacheEntry)
				{
					// Cards return their file name and every other class returns its primary name.
					// A null cache entry gives null.
					if (18 == nClassId)
					{
						sToReturn = ((PTCardCacheEntry) cacheEntry).GetFileName();
					}
					else
					{
						sToReturn = cacheEntry.GetPrimaryName();
					}
				}
				return sToReturn;
			}
			catch (System.Exception e)
			{
				String sDescription;
				sDescription = Global.DescribeFuncForError(e, new Object[] {"PTCatalog.LookupNameFromObjectId", "nObjectId", (System.Int32) nObjectId, "nClassId", (System.Int32) nClassId});
				logger.Warn(e, sDescription);
				throw XPException.GetInstance(sDescription, e);
			}
		}
		//---------------------------------------------------------------------------
		// Method: FlushNameFromObjectIdLookupCache
		//
		// Syntax: virtual void FlushNameFromObjectIdLookupCache();
		//
		// Inputs:  None.
		//
		// Outputs: None.
		//
		//---------------------------------------------------------------------------
		public virtual void FlushNameFromObjectIdLookupCache()
		{
			// Clears ObjectIdFromNameCache, the cache read by LookupObjectIdFromName, and not the
			// per-class cache used by LookupNameFromObjectId.
			ObjectIdFromNameCache.ClearCacheForAutomatedTestingOnly();
		}
	}
}
