/*
 * Implements the catalog's getters and its card and folder moves. Each one runs a named SQL
 * template from DirPkgSQL through the internal session, or hands off to other catalog members such
 * as OpenFolder, GetFolderAccessLevel and MoveFolderInternal. Queries are built by filling the
 * template's tokens with Global.ReplaceTokens and then binding positional parameters, so the order
 * of SetInt calls must match the template. Results pass through Global.InvertToPortalResultSet,
 * which is indexed column first, and are wrapped in PTQueryResult with one type code per column.
 * Every public method here catches any exception, logs a warning with its arguments and rethrows
 * it wrapped by XPException.GetInstance.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.marshalers;
namespace com.dalrilia.server.impl.directory
{
    /// <summary>
    /// Class PTCatalog. <br/>
    /// </summary>
	public partial class PTCatalog : PTBase, IPTCatalog, IPTUnknown
	{
        #region Interface Implementations.
        #region IPTCatalog Members
		/// <summary>Gets the card submit data sources.</summary>
		/// <param name="lCardSubmitType">Type of the l card submit.</param>
		/// <returns>IPTQueryResult.</returns>
		public virtual IPTQueryResult GetCardSubmitDataSources(int lCardSubmitType)
		{
			try
			{
				// Collects the user's group IDs into a comma-separated list that is spliced into
				// the query text rather than bound as a parameter. For groups 10 and 20 and user
				// 5, the list ends as "10, 20, -5".
				XPStringBuilder pwGroupIDs = new XPStringBuilder();
				object[] vaGroupIDs = (Object[])m_InternalSession.GetSessionInfo().GetCurrentUserGroupIDs();
				for (int lIndex = 0; lIndex < vaGroupIDs.Length; ++lIndex)
				{
					// The first ID goes in without a leading separator, and every later ID is
					// preceded by ", ".
					if (0 == lIndex)
					{
                        pwGroupIDs.Append(XPConvert.ToString(vaGroupIDs[lIndex]));
					}
					else
					{
                        pwGroupIDs.Append(", ").Append(XPConvert.ToString(vaGroupIDs[lIndex]));
					}
				}
                // The current user ID is appended negated, after the loop, so it always comes last
                // in the list.
                pwGroupIDs.Append(", ").Append(-m_InternalSession.GetSessionInfo().GetCurrentUserID());

                // Each case lists every value from 1 to 7 whose bits include all bits of the
                // requested type. For example, 3 gives 3 and 7, and 4 gives 4, 5, 6 and 7. Any
                // other input, including 0 or values above 7, gives just 0.
                string m_TypeClause;
                switch (lCardSubmitType)
                {
                    case 1:
                        m_TypeClause = XPConvert.ToString(1) + "," + XPConvert.ToString(3) + "," + XPConvert.ToString(5) + "," + XPConvert.ToString(7);
                        break;
                    case 3:
                        m_TypeClause = XPConvert.ToString(3) + "," + XPConvert.ToString(7);
                        break;
                    case 5:
                        m_TypeClause = XPConvert.ToString(5) + "," + XPConvert.ToString(7);
                        break;
                    case 7:
                        m_TypeClause = XPConvert.ToString(7);
                        break;
                    case 2:
                        m_TypeClause = XPConvert.ToString(2) + "," + XPConvert.ToString(3) + "," + XPConvert.ToString(6) + "," + XPConvert.ToString(7);
                        break;
                    case 6:
                        m_TypeClause = XPConvert.ToString(6) + "," + XPConvert.ToString(7);
                        break;
                    case 4:
                        m_TypeClause = XPConvert.ToString(4) + "," + XPConvert.ToString(5) + "," + XPConvert.ToString(6) + "," + XPConvert.ToString(7);
                        break;
                    default:
                        m_TypeClause = XPConvert.ToString(0);
                        break;
                }

                string sWSFlag;

                // Only type 1 adds an extra OR condition on the data source's web service ID. All
                // other types leave that token empty.
                if (1 == lCardSubmitType)
                    sWSFlag = " OR DS.WEBSERVICEID = " + 0;
                else
                    sWSFlag = "";


                string query = DirPkgSQL.GetQuery("GET_CARD_SUBMIT_DATASOURCES");
                // The three values fill the template's tokens in this order: type list, web
                // service condition, group list.
                string cSQL = Global.ReplaceTokens(query, m_TypeClause, sWSFlag , pwGroupIDs.ToString());

				IOKDBCursor pCursor = m_InternalSession.CreateCursor(cSQL);
				// Binds the template's first positional parameter to 3.
				pCursor.SetInt(0, 3);
				IOKDBResultSet pResultSet = pCursor.Open(-1); // no particular maximum
				// The result is described as a single column with type code 1.
				int[] aiColumnTypes = new int[1];
				aiColumnTypes[0] = 1;
				IPTQueryResult pRes = new PTQueryResult(aiColumnTypes, Global.InvertToPortalResultSet(pResultSet));
				return pRes;
			}
			catch (Exception e)
			{
				// Builds the error detail from the method name and argument name/value pairs, logs
				// it as a warning and rethrows it wrapped, keeping the original as the inner
				// exception.
				string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.GetCardSubmitDataSources", "lCardSubmitType", lCardSubmitType);
                logger.Warn(e,cErrorDetails);
				throw XPException.GetInstance(cErrorDetails, e);
			}
		}

		/// <summary>
		/// Method GetOrderByProperties. <br/>
		/// </summary>
		/// <returns>IPTQueryResult</returns>
        
		public virtual IPTQueryResult GetOrderByProperties()
		{
			try
			{
				// Results come back column first: column 0 holds property IDs, column 1 a name
				// that may be replaced below, and column 2 a value checked for each row.
				string cSQL = DirPkgSQL.GetQuery("QUERY_ORDERBY_CARD_PROPERTIES");
				IOKDBCursor pCursor = m_InternalSession.CreateCursor(cSQL);
				IOKDBResultSet pResultSet = pCursor.Open(-1);
				object[][] paResults = Global.InvertToPortalResultSet(pResultSet);
				// Localization runs only when rows were returned. paResults[0].Length serves as
				// the row count.
				if (!pResultSet.IsEmpty())
				{
					string intlLang = m_InternalSession.GetIntlLanguage();
                    for (int i = 0; i < paResults[0].Length; i++)
					{
                        int varResultType = XPConvert.ToInteger(paResults[2][i]);
						// Rows whose third column is 0 keep their name as read from the database.
						if (0 == varResultType)
							continue;
                        int propID = XPConvert.ToInteger(paResults[0][i]);

						// When the cache has a string for this property ID in the session's
						// language, it replaces column 1. A null lookup leaves the database value
						// in place.
						string localizedString = PTLocalizedStrings.g_cacheLocalizedStrings.LookupString
							                                        (m_InternalSession, 36, 
							                                         propID, 0, intlLang);
						if (localizedString != null)
						{
                            paResults[1][i] = localizedString;
						}
					}
				}
				// Three type codes, one for each column in paResults, in the same order.
				int[] aiColumnTypes = new int[3];
				aiColumnTypes[0] = 1;
                aiColumnTypes[1] = 16;
                aiColumnTypes[2] = 8;
				IPTQueryResult pRes = new PTQueryResult(aiColumnTypes, paResults);
				return pRes;
			}
			catch (Exception e)
			{
				string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.GetOrderByProperties");
                logger.Warn(e,cErrorDetails);
				throw XPException.GetInstance(cErrorDetails, e);
			}
		}
		
		/// <summary>
		/// Method GetRootFolder. <br/>
		/// </summary>
		/// <returns>IPTFolder</returns>
		public virtual IPTFolder GetRootFolder()
		{
			try
			{
				// Passes folder ID 1 to OpenFolder. MoveFolder refuses folder IDs below 100, so
				// this folder cannot be moved through it.
				IPTFolder pFolder = OpenFolder(1 /* root folder! */, false);
				return pFolder;
			}
			catch (Exception e)
			{
				string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.GetRootFolder");
                logger.Warn(e,cErrorDetails);
				throw XPException.GetInstance(cErrorDetails, e);
			}
		}
		
		/// <summary>
		/// Method GetSearchServerStatus. <br/>
		/// </summary>
		/// <returns>IXPPropertyBag</returns>
		public virtual IXPPropertyBag GetSearchServerStatus()
		{  
          		try
  			  {  
			    // A new admin object is created on each call. If the returned status is not an
			    // IXPPropertyBag, the cast throws and is wrapped like any other error.
			    com.dalrilia.server.search.IPTSearchFactory pFactory = m_InternalSession.GetSession().GetSearchFactory();	
			    com.dalrilia.server.search.admin.IPTSAdmin  pAdmin   = pFactory.createAdmin();
			    IXPPropertyBag pIXPPropertyBag = (IXPPropertyBag)pAdmin.retrieveStatus(); 
				return pIXPPropertyBag;
			  }
		      catch (Exception e)
			  {
				  string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.GetSearchServerStatus");
                  logger.Warn(e,cErrorDetails);
				  throw XPException.GetInstance(cErrorDetails, e);
			  }

		}
		
		/// <summary>
		/// Method GetStatistics. <br/>
		/// </summary>
		/// <returns>IPTCatalogStatistics</returns>
		public virtual IPTCatalogStatistics GetStatistics()
		{  
		  
			try
			{
				// Each call builds a new statistics object tied to the session and to this
				// catalog.
				PTCatalogStatistics pStats = new PTCatalogStatistics(m_InternalSession, this);
				return pStats;
			}
			catch (Exception e)
			{
				string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.GetStatistics");
                logger.Warn(e,cErrorDetails);
				throw XPException.GetInstance(cErrorDetails, e);
			}
		}
		
		/// <summary>
		/// Method GetUnclassifiedCardsFolder. <br/>
		/// </summary>
		/// <returns>IPTFolder</returns>
		public virtual IPTFolder GetUnclassifiedCardsFolder()
		{
			try
			{
				// Same path as GetRootFolder, but with folder ID 2.
				IPTFolder pFolder = OpenFolder(2 /* unclass root folder */, false);
				return pFolder;
			}
			catch (Exception e)
			{
				string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.GetUnclassifiedCardsFolder");
                logger.Warn(e, cErrorDetails);
				throw XPException.GetInstance(cErrorDetails, e);
			}
		}
		
		/// <summary>
		/// Method IsCatalogObjectAccessible. <br/>
		/// </summary>
		/// <param name="lClassID">Type: int</param>
		/// <param name="lObjectID">Type: int</param>
		/// <param name="lMinAccessLevel">Type: int</param>
		/// <returns>bool</returns>
		public virtual bool IsCatalogObjectAccessible(int lClassID, int lObjectID, int lMinAccessLevel)
		{
			try
			{
				string[] aszTokenValues = new string[1];
				// Class 18 selects the PTCardSecurity token and class 17 selects PTFolderSecurity.
				// The token is substituted into the flat-groups query.
				if (18 == lClassID)
				{
					aszTokenValues[0] = "PTCardSecurity";
				}
				else if (17 == lClassID)
				{
					aszTokenValues[0] = "PTFolderSecurity";
				}
				else // invalid class for this API
				{
					// Any other class ID goes to ThrowException with its own message and code.
					// Because this runs inside the try, whatever it throws is logged and wrapped
					// by the catch below.
					ThrowException("CPTCatalog::IsCatalogObjectAccessible, Invalid classid. This method only accepts card of folder queries", -2147024809);
				}
				string query = DirPkgSQL.GetQuery("IS_CATALOG_OBJECT_ACCESSIBLE_FLAT_GROUPS");
				string cSQL = Global.ReplaceTokens(query, aszTokenValues);
				IOKDBCursor pCursor = m_InternalSession.CreateCursor(cSQL);
				// Parameters are bound by position: object ID, current user ID, then minimum
				// access level.
				pCursor.SetInt(0, lObjectID);  
				pCursor.SetInt(1, m_InternalSession.GetSessionInfo().GetCurrentUserID());
				pCursor.SetInt(2, lMinAccessLevel);
				IOKDBResultSet pResultSet = pCursor.Open(1); // max of one row
				// At most one row is fetched. Any row gives true and an empty set gives false.
				bool bReturn = ! pResultSet.IsEmpty();
				return bReturn;
			}
			catch (Exception e)
			{
				string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.IsCatalogObjectAccessible", "lClassID", lClassID, "lObjectID", lObjectID, "lMinAccessLevel", lMinAccessLevel);
                logger.Warn(e,cErrorDetails);
				throw XPException.GetInstance(cErrorDetails, e);
			}
		}
		
		/// <summary>
		/// Method MoveCards. <br/>
		/// </summary>
		/// <param name="lFromFolderID">Type: int</param>
		/// <param name="nCardID">Type: int</param>
		/// <param name="lTargetFolderID">Type: int</param>
		/// <param name="lRequestedApprovalState">Type: int</param>
		/// <param name="bAddOnlyAtSpecifiedApprovalState">Type: bool</param>
		/// <returns>Object[]</returns>
		public virtual object[] MoveCards(int lFromFolderID, int nCardID, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState)
		{
			try
			{
				// forward to the multi-id move
				int[] vsaCardIDs = new int[1];
				// Wraps the single ID in a one-element array, so the result holds one error code.
				// Errors from the array overload are already wrapped once and get wrapped again
				// here.
				vsaCardIDs[0] = nCardID;
				return MoveCards(lFromFolderID, vsaCardIDs, lTargetFolderID, lRequestedApprovalState, bAddOnlyAtSpecifiedApprovalState);
			}
			catch (Exception e)
			{
				string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.MoveCards", "lFromFolderID", lFromFolderID, "nCardID", nCardID, "lTargetFolderID", lTargetFolderID, "lRequestedApprovalState", lRequestedApprovalState, "bAddOnlyAtSpecifiedApprovalState", bAddOnlyAtSpecifiedApprovalState);
                logger.Warn(e,cErrorDetails);
				throw XPException.GetInstance(cErrorDetails, e);
			}
		}

		/// <summary>
		/// Checks access on both folders first, then issues one update per card. It returns one
		/// error code per input ID, in input order. An empty array still runs both access checks
		/// and returns an empty array.
		/// </summary>
		public virtual object[] MoveCards(int lFromFolderID, int[] vsaCardIDs, int lTargetFolderID,int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState)
        {
            try
            {
                // The user needs level 7 or more on the source folder. A lower level is written to
                // both the log and the job log before ThrowException.
                int lAccessLevel = GetFolderAccessLevel(lFromFolderID);
                if (lAccessLevel < 7) // insufficient permissions
                {
                    logger.Error("MoveCards: access denied: source folderid = " + lFromFolderID + ", userid = "
                                        + m_InternalSession.GetSessionInfo().GetCurrentUserID()
                                        + ", AccessLevel = " + lAccessLevel);
                    m_InternalSession.JobLogMsg(1, "MoveCards: access denied: source folderid = " + lFromFolderID + ", userid = "
                                        + m_InternalSession.GetSessionInfo().GetCurrentUserID()
                                        + ", AccessLevel = " + lAccessLevel);
                    ThrowException("Error in MoveCards: Insufficient permissions on the source folder.", -2147024891);
                }

                // lAccessLevel now holds the target folder's level, which is also used to choose
                // the approval state. For example, requested state 2 with level 10 is rejected
                // only when bAddOnlyAtSpecifiedApprovalState is true; otherwise it passes and the
                // cards land in state 1.
                lAccessLevel = GetFolderAccessLevel(lTargetFolderID);
                if (lAccessLevel < 7 ||                   // insufficient permissions
                    ((lAccessLevel < 15) && (bAddOnlyAtSpecifiedApprovalState)
                     && (2 == lRequestedApprovalState))) // and we need to be able to add objects in the pending state
                {
                    logger.Error("MoveCards: access denied: target folderid = " + lTargetFolderID + ", userid = "
                                        + m_InternalSession.GetSessionInfo().GetCurrentUserID()
                                        + ", lAccessLevel = " + lAccessLevel);
                    m_InternalSession.JobLogMsg(1, "MoveCards: access denied: target folderid = " + lTargetFolderID + ", userid = "
                                        + m_InternalSession.GetSessionInfo().GetCurrentUserID()
                                        + ", lAccessLevel = " + lAccessLevel);
                    ThrowException("Error in MoveCards: Insufficient permissions on the destination folder.", -2147024891);
                }

                int approvalState;
                // State 2 is kept only when it was requested and the target level is at least 15.
                // Every other case stores state 1.
                if (2 == lRequestedApprovalState &&
                    15 <= lAccessLevel) // can actually "approve" into the folder directly
                {
                    approvalState = 2;
                }
                else
                {
                    approvalState = 1;
                }

                int c = vsaCardIDs.Length;

               
                XPArrayList vsaErrorCodes = new XPArrayList();
                

                for (int i = 0; i < c; i++)
                {
                    int errorCode = 0;
                    
                    
                    // The query and command are created anew for each card. Parameters bind target
                    // folder, approval state, source folder and card ID, in that order.
                    string query = DirPkgSQL.GetQuery("UPDATE_FOLDER_CARDS");
                    IOKDBCommand pCommand = m_InternalSession.CreateCommand(query);
                    pCommand.SetInt(0, (Int32)lTargetFolderID);
                    pCommand.SetInt(1, approvalState);
                    pCommand.SetInt(2, (Int32)lFromFolderID);
                    pCommand.SetInt(3, vsaCardIDs[i]);
                    int nChanges = 0;
                    try
                    {
                        // The update is keyed on both source folder and card, so a card that is
                        // not in the source folder changes no rows. The info line is written
                        // whenever Execute returns, whatever the row count.
                        nChanges = pCommand.Execute();
                        logger.Info(
                            "MoveCards: moved card " + vsaCardIDs[i] + " from folder " + lFromFolderID + " to " +
                            lTargetFolderID);

                    }
                    catch (OKSQLException)
                    {
                        // A SQL failure marks this card with code 1, and the loop goes on to the
                        // next card.
                        errorCode = 1;
                    }
                    catch (PTException ex)
                    {
                        // A PTException goes to ThrowException with the exception's own error code
                        // instead of being recorded as a per-card code.
                        ThrowException("Error moving card " + vsaCardIDs[i] + " from folder " + lFromFolderID + " to folder " + lTargetFolderID + ".", ex.GetErrorCode());
                    }
                    // Indexing status is updated only when exactly one row changed, and its return
                    // value becomes the card's code. A card that changed zero rows still reports
                    // 0.
                    if (0 == errorCode && 1 == nChanges)
                    {
                        errorCode = UpdateIndexingStatus(m_InternalSession, 18, vsaCardIDs[i], 1, null);
                    }
                    vsaErrorCodes.Add(errorCode);
                }

                return vsaErrorCodes.ToArray();
            }
            catch (Exception e)
            {
                string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.MoveCards", "lFromFolderID", lFromFolderID, "vsaCardIDs", vsaCardIDs, "lTargetFolderID", lTargetFolderID, "lRequestedApprovalState", lRequestedApprovalState, "bAddOnlyAtSpecifiedApprovalState", bAddOnlyAtSpecifiedApprovalState);
                logger.Warn(e,cErrorDetails);
                throw XPException.GetInstance(cErrorDetails, e);
            }
		}
		
		/// <summary>
		/// Method MoveFolder. <br/>
		/// </summary>
		/// <param name="lFolderID">Type: int</param>
		/// <param name="lTargetFolderID">Type: int</param>
        public virtual void MoveFolder(int lFolderID, int lTargetFolderID)
        {
            try
            {
                // Folder IDs below 100 are refused, which covers the root folder (1) and the
                // unclassified folder (2) opened above.
                if (100 > lFolderID)
                {
                    ThrowException("MoveFolder: Intrinsic Folders cannot be moved", -2147024891);
                }
                MoveFolderInternal(lFolderID, lTargetFolderID);
            }
            catch (Exception e)
            {
                string cErrorDetails = Global.DescribeFuncForError(e, "PTCatalog.MoveFolder", "lFolderID", lFolderID, "lTargetFolderID", lTargetFolderID);
                logger.Warn(e,cErrorDetails);
                throw XPException.GetInstance(cErrorDetails, e);
            }
		}
		#endregion
		#endregion
	}
}
