/*
 * Counts unapproved cards, removes cards, changes approval state and rank, and creates folders and
 * cards for the catalog; static helpers delete ACL entries, check folders, and turn query filters
 * and sort requests into SQL fragments. Each operation fetches named SQL from DirPkgSQL, fills
 * template tokens with Global.ReplaceTokens where table names, levels or status values vary, and
 * binds the remaining values by position on a cursor or command from the session. Where an
 * operation checks folder permissions, it does so before its writes. Methods with a catch block
 * log the failure as a warning and rethrow it wrapped by XPException.GetInstance, with arguments
 * described by Global.DescribeFuncForError. Several SQL strings are built once and kept in static
 * fields for later calls.
 */
namespace com.dalrilia.server.impl.directory
{
	using System;
	using IOKDBCursor                             = com.dalrilia.openkernel.db.IOKDBCursor;
	using IOKDBRow                                = com.dalrilia.openkernel.db.IOKDBRow;
	using IOKDBResultSet                          = com.dalrilia.openkernel.db.IOKDBResultSet;
	using IOKDBCommand                            = com.dalrilia.openkernel.db.IOKDBCommand;
	using IOKDBTransaction                        = com.dalrilia.openkernel.db.IOKDBTransaction;
	using IOKLogger                               = com.dalrilia.openkernel.log.IOKLogger;
	using OpenCode                                = com.dalrilia.openkernel.util.OpenCode;
	using XPArrayList                             = com.dalrilia.openfoundation.util.XPArrayList;
	using XPConvert                               = com.dalrilia.openfoundation.util.XPConvert;
	using XPDateTime                              = com.dalrilia.openfoundation.util.XPDateTime;
	using XPException                             = com.dalrilia.openfoundation.util.XPException;
	using XPStringBuilder                         = com.dalrilia.openfoundation.util.XPStringBuilder;
	using PTException                             = com.dalrilia.server.marshalers.PTException;
	using Global                                  = com.dalrilia.server.impl.core.Global;
	using PTBase                                  = com.dalrilia.server.impl.core.PTBase;
	using InternalSession                         = com.dalrilia.server.impl.core.InternalSession;
	using IPTUnknown                              = com.dalrilia.server.IPTUnknown;
	using IPTCatalog                              = com.dalrilia.server.IPTCatalog;

	/// <summary>
	///  IDL:com/dalrilia/server/IPTCatalog:1.0
	/// </summary>
	public partial class PTCatalog : PTBase , IPTCatalog, IPTUnknown
	{
		//-----------------------------------------------
		//  public
		//-----------------------------------------------
		/// <summary>see interface </summary>
		public virtual int QueryUnapprovedCardsCountByBranch(int lFolderID, bool bShowAll)
		{
			int lUserID;
			string sSQL;

			try
			{
				lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
				sSQL = DirPkgSQL.GetQuery("SELECT_COUNT_UNAPPROVED_BRANCH");

				object[] paramsArrObj;

				// The four tokens are an extra FROM entry, the branch's folder level, an extra
				// WHERE condition and the read access level. With bShowAll both extras are empty,
				// so every folder in the branch is counted regardless of the caller's group
				// memberships.
				if (bShowAll)
				{
					paramsArrObj = new object[] {"", XPConvert.ToString(GetFolderLevel(lFolderID)), "", XPConvert.ToString((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ)};
				}
				else
				{
					//	Then only those folders are counted which the user has access to
					//	(or acc access to, or access to via a group membership).
					paramsArrObj = new object[] {", PTUserGroups ug", XPConvert.ToString(GetFolderLevel(lFolderID)), " AND fs.AccessLevel >= 15 AND fs.GroupID = ug.ObjectID", XPConvert.ToString((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ)};
				}
				// Only the text tokens are filled here; the folder ID and user ID stay as
				// positional parameters bound on the cursor below.
				sSQL = Global.ReplaceTokens(sSQL, paramsArrObj);

				IOKDBCursor vCursor;
				// The longer branch timeout is passed because this query spans every folder below
				// lFolderID.
				vCursor = m_InternalSession.CreateCursor(sSQL, PT_CATBYBRANCH_TIMEOUT);

            // The user ID is bound to two positions, so the template refers to the current user
            // twice after the folder ID.
            vCursor.SetInt(0, lFolderID);
            vCursor.SetInt(1, lUserID);
            vCursor.SetInt(2, lUserID);

				IOKDBResultSet vResultSet;
				// The count comes back as one row with column "N"; the assert expects exactly that
				// single row.
				vResultSet = vCursor.Open((int) IOKDBCursor_Fields.FO_SINGLE_ROW);
				OpenCode.Assert(1 == vResultSet.GetNumRows());

				IOKDBRow vRow;
				vRow = vResultSet.GetRow(0);

				int lCount;
				lCount = vRow.GetInt("N");

				return lCount;
			}
			catch(Exception oErr)
			{
				// Any failure, including a missing folder reported by GetFolderLevel, is logged
				// with the arguments and rethrown wrapped.
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.QueryUnapprovedCardsCountByBranch", 
					"lFolderID", lFolderID, "bShowAll", bShowAll);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-QueryUnapprovedCardsCountByBranch

		/// <summary>see interface </summary>
		public virtual int QueryUnapprovedCardsCountGlobal(bool bShowAll)
		{
			int lUserID;
			IOKDBCursor vCursor;
			string sSQL;

			try
			{
				lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
				// The template is fetched on every call but only used the first time each mode
				// needs its cached SQL.
				sSQL = DirPkgSQL.GetQuery("SELECT_COUNT_UNAPPROVED_GLOBAL");

				if (bShowAll)
				{
					// The filled SQL for each mode is kept in its own static field once built; a
					// zero length means not yet built, and later calls skip ReplaceTokens.
					if (0 == g_sQueryUnapprovedCardsCountGlobal_ShowAll.Length)
					{
						// Same tokens as the branch count minus the folder level: extra FROM
						// entry, read access level, extra WHERE condition.
						object[] paramsArrObj = new object[] {"", XPConvert.ToString((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ), ""};
						g_sQueryUnapprovedCardsCountGlobal_ShowAll = Global.ReplaceTokens(sSQL, paramsArrObj);
					}
					vCursor = m_InternalSession.CreateCursor(g_sQueryUnapprovedCardsCountGlobal_ShowAll);
				}
				else
				{
          if (0 == g_sQueryUnapprovedCardsCountGlobal_DoNotShowAll.Length)
          {
            object[] paramsArrObj = new object[] { ", PTUserGroups ug", XPConvert.ToString((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ), " AND fs.AccessLevel >= 15 AND fs.GroupID = ug.ObjectID" };
            g_sQueryUnapprovedCardsCountGlobal_DoNotShowAll = Global.ReplaceTokens(sSQL, paramsArrObj);
          }
          vCursor = m_InternalSession.CreateCursor(g_sQueryUnapprovedCardsCountGlobal_DoNotShowAll);
				}

            // No folder is bound here, only the current user in two positions.
            vCursor.SetInt(0, lUserID);
            vCursor.SetInt(1, lUserID);

				IOKDBResultSet vResultSet;
				vResultSet = vCursor.Open((int) IOKDBCursor_Fields.FO_SINGLE_ROW);
				// The result set is asserted non-null and to hold exactly one row before column
				// "N" is read.
				OpenCode.Assert(null != vResultSet);
				OpenCode.Assert(1 == vResultSet.GetNumRows());

				IOKDBRow vRow;
				vRow = vResultSet.GetRow(0);

				int lCount;
				lCount = vRow.GetInt("N");

				return lCount;
			}
			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.QueryUnapprovedCardsCountGlobal", 
					"bShowAll", bShowAll);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-QueryUnapprovedCardsCountGlobal

		/// <summary>see interface </summary>
		public virtual object [] RemoveCards(int lFromFolderID, int nCardID)
		{
			int [] vsaCardIDs;
			try
			{
				// A single card is wrapped into a one-element array so that the array overload
				// does the permission check and removal.
				vsaCardIDs    = new int[] {nCardID};
				return RemoveCards(lFromFolderID, vsaCardIDs);
			}
			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.RemoveCards", 
					"lFromFolderID", lFromFolderID, "nCardID", nCardID);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-RemoveCards

		/// <summary>see interface </summary>
		public virtual object [] RemoveCards(int lFromFolderID, int[] vsaCardIDs)
		{
			int lFolderAccessLevel;
			XPArrayList vParentFolderIDs;
			int iPos;
			XPArrayList vsaCardsMissingGone;
			XPArrayList vsaErrors;

			try
			{
				////Verify from folder permissions
				lFolderAccessLevel = GetFolderAccessLevel(lFromFolderID);
				// Removing requires at least edit access on the source folder; a lower level is
				// logged both to the logger and to the job log with the user and level, and then
				// an exception is thrown.
				if((int) PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT > lFolderAccessLevel)
				{
					logger.Error("RemoveCards: access denied: source folderid = " + lFromFolderID + ", userid = " + m_InternalSession.GetSessionInfo().GetCurrentUserID() + ", AccessLevel = " + lFolderAccessLevel);
					m_InternalSession.JobLogMsg(1, "RemoveCards: access denied: source folderid = " + lFromFolderID + ", userid = " + m_InternalSession.GetSessionInfo().GetCurrentUserID() + ", AccessLevel = " + lFolderAccessLevel);
					ThrowException("Error: Insufficient permissions on the source folder.", unchecked((int) 0x80070005));
				}

				//Remove the cards from the parent folders
				vParentFolderIDs = new XPArrayList();
				// The list named vParentFolderIDs actually holds the card IDs copied from the
				// input array.
				for(iPos=0; iPos < vsaCardIDs.Length; ++iPos)
					vParentFolderIDs.Add(vsaCardIDs[iPos]);

				vsaCardsMissingGone = new XPArrayList();
				vsaErrors       = new XPArrayList();
				// InternalRemoveCards fills vsaErrors and vsaCardsMissingGone; only the errors are
				// returned to the caller, as an object array.
				InternalRemoveCards(lFromFolderID, vParentFolderIDs, vsaCardsMissingGone, vsaErrors);
				return vsaErrors.ToArray();
			}
			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.RemoveCards", 
					"lFromFolderID", lFromFolderID, "vsaCardIDs", vsaCardIDs);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-RemoveCards

		/// <summary>see interface </summary>
		public virtual object [] SetApprovalStateByCard(int lCardID, int nApprovalState, object /*int []*/ vsaFolderIDs)
		{
			int[] vFIDs;
			bool bIndexUpdated;
			int lLength;
			int iPos;
			XPArrayList arReturn;
			int nResult;
			int nClearanceLevel;

			try
			{
				// The argument must really be an int array; any other type fails the cast, and the
				// catch block wraps the error.
				vFIDs = (int[]) vsaFolderIDs;
				lLength = vFIDs.Length;
				arReturn = new XPArrayList();
				bIndexUpdated = false;
				// One result code is added per folder in input order. Example: folders {10, 20}
				// with admin rights only on 10 and SetApprovalState returning 0 give {0,
				// access-denied code}, and the card is marked dirty once.
				for(iPos = 0; iPos < lLength; iPos++)
				{
					nResult = 0;
					nClearanceLevel = GetFolderAccessLevel(vFIDs[iPos]);
					// Changing approval needs admin access on each folder separately; folders that
					// fail the check are skipped but still get a result entry.
					if ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN <= nClearanceLevel)
					{
						nResult = SetApprovalState(vFIDs[iPos], lCardID, nApprovalState);
						//mark card index as dirty only once even if we need to
						//update more than one folder due to state transition
						if (nResult == 0)
							bIndexUpdated = true;
					}
					else
					{
						// This is the same code the access-denied throws in this class use, so
						// callers can tell a permission failure from a SetApprovalState result.
						nResult = unchecked((int) 0x80070005);
					}
					//set result in the array
					arReturn.Add(nResult);
				}

				//mark card index as dirty
				if (bIndexUpdated)
					UpdateIndexingStatus(m_InternalSession, (int)PT_CLASSIDS.PT_CATALOGCARD_ID, lCardID, (int)PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DIRTY, null);

				// The card's index status is set dirty at most once, and only when some folder
				// returned 0 from SetApprovalState.
				return arReturn.ToArray();
			}
			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.SetApprovalStateByCard", 
					"lCardID", lCardID, "nApprovalState", nApprovalState, "vsaFolderIDs", vsaFolderIDs);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-SetApprovalStateByCard

		/// <summary>see interface </summary>
		public virtual object [] SetApprovalStateByFolder(int lFolderID, int nApprovalState, object /*int []*/ vsaCards)
		{
			int nClearanceLevel;
			int[] vCardIDs;
			int     lLength;
			int     iPos;
			XPArrayList arReturn;
			int nResult;
	      
			try
			{
				nClearanceLevel = GetFolderAccessLevel(lFolderID);
				// Unlike the per-card variant, one admin check on the folder covers all cards, and
				// lacking it fails the whole call before any change.
				if((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN > nClearanceLevel)
					ThrowException("Error in CPTCatalog::SetApprovalStateByFolder. User does not have access to this folder", unchecked((int) 0x80070005));

				vCardIDs = (int[]) vsaCards;
				lLength = vCardIDs.Length;
				arReturn = new XPArrayList();
				//update state on each card
				for(iPos = 0; iPos < lLength; iPos++)
				{
					// Each card is marked dirty whatever SetApprovalState returned, so one update
					// runs per card.
					nResult = SetApprovalState(lFolderID, vCardIDs[iPos], nApprovalState);
					//mark card index as dirty
					UpdateIndexingStatus(m_InternalSession, (int)PT_CLASSIDS.PT_CATALOGCARD_ID, vCardIDs[iPos], (int)PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DIRTY, null);
					//set result in the array
					arReturn.Add(nResult);
				}

				return arReturn.ToArray();
			}
			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.SetApprovalStateByFolder", 
					"lFolderID", lFolderID, "nApprovalState", nApprovalState, "vsaCards", vsaCards);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-SetApprovalStateByFolder

		/// <summary>see interface </summary>
		public virtual void SetCardRank(int lCardID, int lFolderID, int lRank)
		{
			try
			{
				// No permission check is made here; the positions bind rank, then card ID, then
				// folder ID.
				string sSQL = DirPkgSQL.GetQuery("SET_CARD_RANK");
				IOKDBCommand vCommand = m_InternalSession.CreateCommand(sSQL);
				vCommand.SetInt(0, lRank);
				vCommand.SetInt(1, lCardID);
				vCommand.SetInt(2, lFolderID);
				vCommand.Execute();
			}
			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.SetCardRank", 
					"lCardID", lCardID, "lFolderID", lFolderID, "lRank", lRank);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-SetCardRank

		public virtual object GetSettings(int lSettingID)
		{
			try
			{
				// Every setting ID yields null.
				return null;
			}

			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.GetSettings", 
					"lSettingID", lSettingID);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-GetSettings

		/// <summary>see interface </summary>
		public virtual void SetSettings(int lSettingID, /* VARIANT */ object vValue)
		{
			try
			{
				// Every setting ID is rejected; the throw is caught below, logged and rethrown
				// wrapped.
				ThrowException("PTCatalog:SetSettings: Invalid Catalog Setting " + lSettingID, unchecked((int) 0x80070057));
			}
			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.SetSettings", 
					"lSettingID", lSettingID, "vValue", vValue);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-SetSettings

		/// <summary>see interface </summary>
		public virtual IPTFolder CreateFolder(int lParentFolderID)
		{
			try
			{
				// The general right to create folders is checked first, then edit rights on the
				// parent, except when the parent ID is 2.
				VerifyFolderCreationRight();

				if(2 != lParentFolderID)
				{
					// check parent access rights
					VerifyPermissions((int) PT_CLASSIDS.PT_CATALOGFOLDER_ID, lParentFolderID, (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT);
				}

				// The new folder starts with admin level for the creator and a copy of the parent
				// folder's ACL as returned by GetACL.
				PTFolder vFolder = CreateBlankFolder(this, (int) PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN, GetACL((int) PT_CLASSIDS.PT_CATALOGFOLDER_ID, lParentFolderID), lParentFolderID);

				// set the UUID
				String sFolderUUID = Global.PTGenerateObjectUUID();
				// Each new folder gets a freshly generated UUID before it is returned.
				vFolder.SetObjectUUID(sFolderUUID);

				return vFolder;
			}
			catch(Exception oErr)
			{
				string sMsg = Global.DescribeFuncForError(oErr, "PTCatalog.CreateFolder", 
					"lParentFolderID", lParentFolderID);

				logger.Warn(oErr, sMsg);
				throw XPException.GetInstance(sMsg, oErr);
			}
		}//end-CreateFolder

		/// <summary>see interface </summary>
		public virtual IPTCard CreateCard()
		{
			// This method has no catch block, so failures from CreateBlankCard or UUID generation
			// reach the caller unwrapped.
			PTCard vCard = CreateBlankCard((int) PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN, GetNewObjectSecurityProfile((int) PT_CLASSIDS.PT_CATALOGCARD_ID));

			// set the UUID
			String sCardUUID = Global.PTGenerateObjectUUID();
			vCard.SetObjectUUID(sCardUUID);

			return vCard;
		}//end-CreateCard

		//-----------------------------------------------
		//  public static
		//-----------------------------------------------
		/// <summary>see interface </summary>
		/// <param name="vTransContext">null if does not need to be in a transaction.  Non-NULL if this call needs to be done
		/// in the same transaction as some other related code.</param>
		public static void DeleteUserACLEntries(InternalSession m_InternalSession, int nUserID, IOKDBTransaction vTransContext)
		{
			// Users are passed as the negative of their ID, so user 42 removes ACL entries stored
			// under ID -42.
			DeleteUserGroupACLEntries(m_InternalSession, -nUserID, vTransContext);
		}//end-DeleteUserACLEntries

		/// <summary>see interface </summary>
		/// <param name="vTransContext">null if does not need to be in a transaction.  Non-NULL if this call needs to be done
		/// in the same transaction as some other related code.</param>
		public static void DeleteUserGroupACLEntries(InternalSession m_InternalSession, int nGroupID, IOKDBTransaction vTransContext)
		{
			// Folder entries are deleted before card entries; with a non-null vTransContext both
			// deletes run in the caller's transaction.
			string sSQL = DirPkgSQL.GetQuery("DELETE_FOLDER_ACL_ENTRIES");
			IOKDBCommand vCommand = m_InternalSession.CreateCommand(sSQL);
			vCommand.SetInt(0, nGroupID);
			// The number of deleted rows is only logged, never returned.
			int nrows = vCommand.Execute(vTransContext);
			logger.Info("PTCatalog::DeleteUserACLEntries- removed {0} folder ACL entries for groupid {1}",
				(long) nrows, (long) nGroupID);

			sSQL = DirPkgSQL.GetQuery("DELETE_CARD_ACL_ENTRIES");
			vCommand = m_InternalSession.CreateCommand(sSQL);
			vCommand.SetInt(0, nGroupID);
			nrows = vCommand.Execute(vTransContext);
			logger.Info("PTCatalog::DeleteUserACLEntries- removed {0} card ACL entries for groupid {1}",
				(long) nrows, (long) nGroupID);
	  
		}//end-DeleteUserGroupACLEntries

		/// <summary>see interface </summary>
		public static bool IsValidFolder(InternalSession spInternalSession, int lFolderID)
		{
			// A folder counts as valid when the query returns any row for its ID.
			bool bValid = true;
			string sQuery = DirPkgSQL.GetQuery("IS_VALID_FOLDER");
			IOKDBCursor spCursor = spInternalSession.CreateCursor(sQuery);
			spCursor.SetInt(0, lFolderID);
			IOKDBResultSet spResultSet = spCursor.Open((int) IOKDBCursor_Fields.FO_SINGLE_ROW);
			if (spResultSet.IsEmpty())
			{
				bValid = false;
			}
			return bValid;
		}//end-IsValidFolder

		/// <summary>parses a filter into a SQL where clause and sets according parameter values</summary>
		/// returns true, if the properties part of the filter contained the accesslevel properties
		public static bool ParseQueryFilter(/*in*/ CatalogObjPropInfo[] pSchema, /*in*/ object[][] vsaQueryFilter, /*out*/ XPArrayList arADOParams, /*out*/ XPStringBuilder strWhereClause)
		{
			bool bAccessLevelAllowed = false;
			// A null filter adds nothing and reports that the access level property was not used.
			if (null == vsaQueryFilter)
			{
				return bAccessLevelAllowed;
			}

			//-------- CUSTOM QUERY --------
	  		
			int nClauses = vsaQueryFilter[0].Length;
			// The filter is three parallel arrays: property IDs, filter operators and comparison
			// values, indexed by clause number. The clause count is taken from the length of the
			// first array.
			int lArraySize = vsaQueryFilter.Length;
			if(lArraySize != 3)
				throw new PTException("Query filters are required to be 3 column safearrays", unchecked((int) 0x80070057));
			
			for(int iClause = 0; iClause < nClauses; ++iClause)
			{
				//Parse the next clause
				int nPropID;
				int nFilterOp;

				// Property ID and operator are converted with XPConvert.ToInteger, so boxed
				// numbers of other numeric types are accepted.
				Object oVal = vsaQueryFilter[0][iClause];
				nPropID = XPConvert.ToInteger(oVal);
				oVal = vsaQueryFilter[1][iClause];
				nFilterOp = XPConvert.ToInteger(oVal);

				//Get the table column we're filtering on
				int iSchema;
				// The schema is searched linearly; reaching the end without a match means the
				// property is unknown and the clause is rejected with its 1-based number.
				for(iSchema=0; iSchema < pSchema.Length; ++iSchema)
				{
					if(pSchema[iSchema].nPropID == nPropID)
						break;
				}

				if(iSchema == pSchema.Length)
					throw new PTException("Clause " + (iClause + 1) + " of the query filter contains an invalid column (propid = " + nPropID + ")", unchecked((int) 0x80070057));

				Global.ValidateQueryFilterOp(pSchema[iSchema].vtPropType, nFilterOp);

				Object oFilterVal = null;

				// The empty and not-empty operators take no value, so oFilterVal stays null for
				// them.
				if((nFilterOp != ((int)PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY)) && (nFilterOp != ((int)PT_FILTEROPS.PT_FILTEROP_ISEMPTY)))
				{
					oFilterVal = vsaQueryFilter[2][iClause];

					// For all operators except IN, the value's runtime type must equal the
					// schema's property type; IN values are checked as an array below.
					if((nFilterOp != (int)PT_FILTEROPS.PT_FILTEROP_IN) && (oFilterVal != (object) pSchema[iSchema].vtPropType) && (oFilterVal.GetType() != pSchema[iSchema].vtPropType))
					{
						throw new PTException("QueryFilter Error: incompatible comparison value (vt=" + oFilterVal + ") in filter statement with property ID " + nPropID + " (vt="+pSchema[iSchema].vtPropType+").", unchecked((int) 0x80044305));
					}
				}

				// Property ID 8192 is allowed only as "greater or equal" with a value of at least
				// the select level, and using it sets the returned flag to true.
				if(8192 == pSchema[iSchema].nPropID)
				{
					bAccessLevelAllowed = true;
					if((nFilterOp != (int)PT_FILTEROPS.PT_FILTEROP_GTE) || (XPConvert.ToInteger(oFilterVal) < (int) PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT))
						throw new PTException("The AccessLevel property is allowed in queries only in the special case of AccessLevel >=PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT", unchecked((int) 0x80070057));
				}

				XPStringBuilder strClause = new XPStringBuilder();

				//Now append this clause
				switch(nFilterOp)
				{
					case (int) PT_FILTEROPS.PT_FILTEROP_EQ:
					case (int) PT_FILTEROPS.PT_FILTEROP_NE:
					case (int) PT_FILTEROPS.PT_FILTEROP_GT:
					case (int) PT_FILTEROPS.PT_FILTEROP_GTE:
					case (int) PT_FILTEROPS.PT_FILTEROP_LT:
					case (int) PT_FILTEROPS.PT_FILTEROP_LTE:
						// Comparison clauses become "column op ?" with the operator text from
						// Global.GetOperatorString, and the raw value is added as the next
						// parameter, keeping parameter order equal to placeholder order.
						strClause.Append(pSchema[iSchema].strTableColumn).Append(" ").Append(Global.GetOperatorString(nFilterOp)).Append(" ?");
						arADOParams.Add(oFilterVal);
						break;

					case (int) PT_FILTEROPS.PT_FILTEROP_CONTAINS:
					case (int) PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN:
						OpenCode.Assert(oFilterVal is String);
						XPStringBuilder strFilterVal = new XPStringBuilder();
						// The search text is wrapped in percent signs, so "abc" is bound as
						// "%abc%" and matched anywhere in the column.
						strFilterVal.Append("%").Append(oFilterVal).Append("%");

						strClause.Append(pSchema[iSchema].strTableColumn).Append(" ").Append(Global.GetOperatorString(nFilterOp)).Append(" ?");
						arADOParams.Add(((Object)strFilterVal).ToString());
						break;

					case (int) PT_FILTEROPS.PT_FILTEROP_ISEMPTY:
					case (int) PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY:
						strClause.Append(pSchema[iSchema].strTableColumn).Append(" ").Append(Global.GetOperatorString(nFilterOp));
						break;
					case (int) PT_FILTEROPS.PT_FILTEROP_IN:
					{
						// IN needs a non-empty object array. Example: {1, 2, 3} produces "column
						// IN (?,?,?)" and adds 1, 2 and 3 as parameters in that order.
						if(!(oFilterVal is object[]))
							throw new PTException("Invalid value for IN operations. Must be a 1D SAFEARRAY.", unchecked((int) 0x80004005));
						object[] aValues = (object[])oFilterVal;
						if(aValues.Length <= 0)
							throw new PTException("Empty IN list found.", unchecked((int) 0x80004005));
						//build query string for the values from the array
						XPStringBuilder strValues = new XPStringBuilder();
						for(int pos = 0; pos < aValues.Length; pos++)
						{
							if(strValues.GetLength() == 0)
								strValues.Append("?");
							else
								strValues.Append(",?");

							object oInValue = aValues[pos];
							arADOParams.Add(oInValue);

						}
						//build the actual where clause condition
						strClause.Append(pSchema[iSchema].strTableColumn).Append(" IN (").Append(((Object)strValues).ToString()).Append(")");
					}
						break;

					default:
						throw new PTException("ParseQueryFilter error: Filterop (" + nFilterOp + ") not supported.", unchecked((int) 0x80070057));
				}

				// Clauses are joined with AND in input order. Example: an equality clause and a
				// two-value IN clause give "colA op ? AND colB IN (?,?)".
				if (0 == strWhereClause.GetLength())
				{
					strWhereClause.Append(((Object)strClause).ToString());
				}
				else
				{
					strWhereClause.Append(" AND " + ((Object)strClause).ToString()); //Note: we are using AND logic for all clauses
				}
			}	// for(int iClause = 0; iClause < nClauses; ++iClause)
			return bAccessLevelAllowed;
		}//end-ParseQueryFilter

		/// <summary>parses an order by parameter into a SQL order by clause</summary>
		public static int GetOrderBy(/*in*/ CatalogObjPropInfo[] pSchema, /*in*/ Object oPropID, int lDefaultOrderBy, /*inout*/ XPStringBuilder strOrderBy)
		{
			int lPropID = 0;
			// A null sort property returns 0 and appends nothing, even when lDefaultOrderBy is
			// set.
			if (null == oPropID)
				return lPropID;

			int lConvPropID = XPConvert.ToInteger(oPropID);
			//Find the sorting criteria
			int iSchema;
			string sDir;
			// The loop stops at the first schema entry with the requested ID; if none matches,
			// lPropID stays 0 and the default sort becomes the primary one.
			for(iSchema=0; lPropID == 0 &&  iSchema < pSchema.Length; ++iSchema)
			{
				if(pSchema[iSchema].nPropID == lConvPropID)
				{
					//Sort on dates and integers descending, other values ascending
					sDir = (typeof(XPDateTime) == pSchema[iSchema].vtPropType || (com.dalrilia.server.impl.core.Global.INTEGER_CLASS) == pSchema[iSchema].vtPropType)? "DESC" : "ASC";
					// Dates and the integer class sort descending, all other types ascending.
					lPropID = pSchema[iSchema].nPropID;

					strOrderBy.Append(" ORDER BY ").Append(pSchema[iSchema].strTableColumn).Append(" ").Append(sDir);
					break;
				}
			}
				
			// The default sort is applied only when it is set and differs from the requested
			// property: as a secondary key after a matched sort, or as the only ORDER BY
			// otherwise.
			if(lDefaultOrderBy != 0 && lDefaultOrderBy != lPropID)
			{
				bool bFound = false;
				for(iSchema = 0; !bFound && iSchema < pSchema.Length; ++iSchema)
				{
					if(pSchema[iSchema].nPropID == lDefaultOrderBy)
					{
						//Sort on dates and integers descending, other values ascending
						sDir = (typeof(XPDateTime) == pSchema[iSchema].vtPropType || (com.dalrilia.server.impl.core.Global.INTEGER_CLASS) == pSchema[iSchema].vtPropType)?"DESC" : "ASC";

						if(0 == lPropID)
						{
							lPropID = pSchema[iSchema].nPropID;

							strOrderBy.Append(" ORDER BY ").Append(pSchema[iSchema].strTableColumn).Append(" ").Append(sDir);
						}
						else
						{
							// The returned value combines both IDs with bitwise OR, so requested 3
							// with default 4 returns 7 and appends ", defaultColumn dir".
							lPropID |= pSchema[iSchema].nPropID;
							strOrderBy.Append(", ").Append(pSchema[iSchema].strTableColumn).Append(" ").Append(sDir);
						}

						bFound = true;
					}
				}
			}
			
			return lPropID;
		}//end-GetOrderBy

		//-----------------------------------------------
		//  internal - utilities/support funcs
		//-----------------------------------------------
		/// <summary>see interface </summary>
		public virtual void SetBranchIndexingStatus(int lFolderID, int lFolderLevel, int lStatus, IOKDBTransaction vTransContext)
		{
			//Update the doctype folder
			string sql = DirPkgSQL.GetQuery("UPDATE_FOLDER_STATUS_BY_BRANCH");
			// Status and folder level are written into the SQL text as tokens; only the folder ID
			// is bound. Folders are updated before cards, both with the branch timeout and in
			// vTransContext when given.
			string sQuery = Global.ReplaceTokens(sql, lStatus, lFolderLevel);
			IOKDBCommand vCommand = m_InternalSession.CreateCommand(sQuery, PT_CATBYBRANCH_TIMEOUT);
			vCommand.SetInt(0, lFolderID);
			vCommand.Execute(vTransContext);
			vCommand = null;

			//Update all the cards under this folder
			// Updating for all cards in the branch
			sql = DirPkgSQL.GetQuery("UPDATE_CARD_STATUS_BY_BRANCH");
			sQuery = Global.ReplaceTokens(sql, lStatus, lFolderLevel);
			vCommand = m_InternalSession.CreateCommand(sQuery, PT_CATBYBRANCH_TIMEOUT);
			vCommand.SetInt(0, lFolderID);
			vCommand.Execute(vTransContext);
			vCommand = null;
		}//end-SetBranchIndexingStatus

		/// <summary>see interface </summary>
		public virtual void DirtyFolderContents(int lFolderID, IOKDBTransaction vTransContext)
		{
			//Update the doctype folder
			string sql = DirPkgSQL.GetQuery("UPDATE_FOLDER_STATUS");
			// The dirty status is filled into the SQL as a token, and the folder row itself is
			// updated first.
			string sQuery = Global.ReplaceTokens(sql, (int)PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DIRTY);
			IOKDBCommand vCommand = m_InternalSession.CreateCommand(sQuery);
			vCommand.SetInt(0, lFolderID);
			vCommand.Execute(vTransContext);
			vCommand = null;

			//Update all the cards under this folder
			sql = DirPkgSQL.GetQuery("UPDATE_CARD_STATUS_BY_FOLDER");
			// Only cards filed directly in this folder are marked dirty, unlike the branch-wide
			// update above.
			sQuery = Global.ReplaceTokens(sql, (int)PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DIRTY);
			vCommand = m_InternalSession.CreateCommand(sQuery);
			vCommand.SetInt(0, lFolderID);
			vCommand.Execute(vTransContext);
			vCommand = null;
		}//end-DirtyFolderContents

		/// <summary>see interface </summary>
		public virtual int GetFolderLevel(int lFolderID)
		{
			string sQuery = DirPkgSQL.GetQuery("SELECT_FOLDER_LEVEL");  
			IOKDBCursor spCursor = m_InternalSession.CreateCursor(sQuery);
			spCursor.SetInt(0, lFolderID);
			IOKDBResultSet spResultSet = spCursor.Open((int) IOKDBCursor_Fields.FO_SINGLE_ROW);
			// The lookup expects exactly one row; an empty result is reported with the
			// no-such-folder message formatted with lFolderID.
			OpenCode.Assert(1 == spResultSet.GetNumRows());

			if (spResultSet.IsEmpty())
			{
				ThrowException(Global.ReplaceTokens(IDS_ERR_NOSUCHFOLDER, lFolderID), unchecked((int) 0x80044000));
			}

			IOKDBRow spRow = spResultSet.GetRow(0);
			int nFolderLevel = spRow.GetInt("FolderLevel");
		
			return nFolderLevel;
		}//end-GetFolderLevel

		// Check that lFolderID is not a descendant of lNonDescendantFolderID
		private void CheckNotDescendant(int lFolderID, int lNonDescendantFolderID)
		{
			// The column to test is picked by the folder's level, so a folder at level 3 uses
			// "IDAtLevel3".
			string sIDAtLevel = "IDAtLevel" + GetFolderLevel(lFolderID);
			string sQuery = DirPkgSQL.GetQuery("SELECT_CHECK_DESCENDANT_FOLDER");
			string sSQL = Global.ReplaceTokens(sQuery, sIDAtLevel);
			IOKDBCursor spCursor = m_InternalSession.CreateCursor(sSQL);
			spCursor.SetInt(0, lFolderID);
			spCursor.SetInt(1, lNonDescendantFolderID);
			IOKDBResultSet spResultSet = spCursor.Open((int) IOKDBCursor_Fields.FO_SINGLE_ROW);
			// Any returned row means lNonDescendantFolderID lies in lFolderID's branch, and the
			// operation is refused.
			bool bNotEmpty = !spResultSet.IsEmpty();

			if (bNotEmpty)
			{
				ThrowException("The operation you have attempted requires that the selected folder (id = " + lNonDescendantFolderID + ") not be in the branch of the target folder (id = " + lFolderID + ")", unchecked((int) 0x80070005));
			}
		}//end-CheckNotDescendant

		// The folder identified by lFolderID is being moved.  Ensure that there are no
		// name conflicts it will have with folders in the destination folder, lTargetID
		private void CheckForFolderNamingConflicts(int lFolderID, int lTargetID)
		{
			string sQuery = DirPkgSQL.GetQuery("SELECT_DUPLICATE_FOLDER_NAME");
			IOKDBCursor spCursor = m_InternalSession.CreateCursor(sQuery);
			spCursor.SetInt(0, lFolderID);
			spCursor.SetInt(1, lTargetID);
			IOKDBResultSet spResultSet = spCursor.Open((int) IOKDBCursor_Fields.FO_SINGLE_ROW);
			// Any row returned means a subfolder of lTargetID already has the moving folder's
			// name, which fails the move.
			bool bNotEmpty = !spResultSet.IsEmpty();

			if (bNotEmpty)
			{
				ThrowException("The operation you have attempted requires that the selected folder (id = " + lFolderID + ") not share a name with a subfolder of the target folder (id = " + lTargetID + ")", unchecked((int) 0x80070005));
			}
		}//end-CheckForFolderNamingConflicts

		// Throw exception if the folder has subfolders
		private void VerifyNoSubfolders(int lFolderID)
		{
			string sQuery = DirPkgSQL.GetQuery("SELECT_COUNT_SUBFOLDERS");
			IOKDBCursor spCursor = m_InternalSession.CreateCursor(sQuery);
			spCursor.SetInt(0, lFolderID);
			IOKDBResultSet spResultSet = spCursor.Open((int) IOKDBCursor_Fields.FO_SINGLE_ROW);
			IOKDBRow spRow = spResultSet.GetRow(0);
			OpenCode.Assert(null != spRow);
			// The subfolder count comes back in column "N"; any count above zero throws.
			int lNumRowsAffected = spRow.GetInt("N");
			if (lNumRowsAffected > 0)
			{
				ThrowException("The specified folder (id=" + lFolderID + ") has subfolders.", unchecked((int) 0x80070005));
			}
		}//end-VerifyNoSubfolders

		// gets all folders that show that a card has been published, but not yet approved
		private void SecureGetFolderIDsWhereUnapproved(int lCardID, XPArrayList arFolders)
		{
			// The SQL with the pending approval state and admin access level filled in is built
			// once and cached in a static field for later calls.
			if (0 == g_sSQL_SecureGetFolderIDsWhereUnapproved.Length)
			{
				string sSQL = DirPkgSQL.GetQuery("SECURE_SELECT_FOLDERID_WHERE_UNAPPROVED");
				g_sSQL_SecureGetFolderIDsWhereUnapproved =
					Global.ReplaceTokens(
					  sSQL,
					  (int)PT_CARDREF_STATES.PT_PENDING_APPROVAL,
					  (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN);
			}

			// The card ID and current user are bound by position, so only folders where this user
			// passes the admin-level filter in the cached SQL are returned.
			IOKDBCursor vCursor = m_InternalSession.CreateCursor(g_sSQL_SecureGetFolderIDsWhereUnapproved);
			vCursor.SetInt(0, lCardID);
			vCursor.SetInt(1, m_InternalSession.GetSessionInfo().GetCurrentUserID());

			// A static cursor is opened because every row is read in turn.
			IOKDBResultSet vResultSet = vCursor.Open((int) IOKDBCursor_Fields.FO_STATIC);

			int nRows = vResultSet.GetNumRows();
			for(int iPos = 0; iPos < nRows; ++iPos)
			{
				IOKDBRow vRow = vResultSet.GetRow(iPos);

				// The folder ID is read from the first column and appended; the caller's list is
				// not cleared first.
				int lFolderID = vRow.GetInt(0);
				arFolders.Add(lFolderID);
			}
		}//end-SecureGetFolderIDsWhereUnapproved

		//------
		public static void DeleteACL(InternalSession spInternalSession, int lClassID, int lObjectID, IOKDBTransaction vTransContext)
		{
			// Only folder and card class IDs are accepted; the class picks which table name the
			// DELETE_ACL template receives.
			OpenCode.Assert((int) PT_CLASSIDS.PT_CATALOGFOLDER_ID == lClassID || (int) PT_CLASSIDS.PT_CATALOGCARD_ID == lClassID);
			string sSQL = DirPkgSQL.GetQuery("DELETE_ACL");
			// Both table-specific statements are built, and the class check below picks which one
			// runs.
			string sCardSQL = Global.ReplaceTokens(sSQL, "PTCardSecurity");
			string sFolderSQL = Global.ReplaceTokens(sSQL, "PTFolderSecurity");

			IOKDBCommand vCommand;
			if ((int) PT_CLASSIDS.PT_CATALOGFOLDER_ID == lClassID)
			{
				vCommand = spInternalSession.CreateCommand(sFolderSQL);
			}
			else
			{
				vCommand = spInternalSession.CreateCommand(sCardSQL);
			}

			vCommand.SetInt(0, lObjectID);
			vCommand.Execute(vTransContext);
			vCommand = null;
		}//end-DeleteACL

		//--
		private static int DeleteCardPageRangeGreaterThanXML(InternalSession spInternalSession, int lObjectID, int lPageNumber, IOKDBTransaction vTransContext)
		{
			string sSQL = DirPkgSQL.GetQuery("DELETE_CARD_PAGE_RANGE_XML");
			IOKDBCommand vCommand = spInternalSession.CreateCommand(sSQL);
			vCommand.SetInt(0, lObjectID);
			vCommand.SetInt(1, lPageNumber);

			// The number of deleted rows is returned; the SQL decides how the page number bounds
			// the deleted range.
			int nrows = vCommand.Execute(vTransContext);
			return nrows;
		}//end-DeleteCardPageRangeGreaterThanXML
	}
}//end-namespace
