namespace com.dalrilia.server.impl.directory
{
	using System;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openkernel.db;
	using com.dalrilia.openkernel.util;
	using com.dalrilia.openlog;
	using com.dalrilia.server;
	using com.dalrilia.server.impl.core;
	using com.dalrilia.server.impl.users;

	/// <summary>Class <code>PTCatalogStatistics</code> lets clients take advantage of the
	/// Catalog's tracking capabilities (i.e. which cards are popular, document
	/// popularity, related hits, etc.).
	/// 
	/// </summary>
	public class PTCatalogStatistics : PTBase, IPTCatalogStatistics, IPTUnknown
	{
		private static readonly OpenLogger logger = 
			OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCatalogStatistics));

		// Card statistics property IDs; these are not part of the card schema.
		private const int STAT_POPULARITY = 268435456;
		/// <summary>
		/// These three IDs are the single bits 2^28, 2^29 and 2^30, so they can be ORed into a
		/// property mask next to the schema bits and tested one at a time in ParsePropIDMask.
		/// </summary>
		private const int STAT_ACCESS_COUNT = 536870912;
		private const int STAT_LAST_ACCESS = 1073741824;

		private PTCatalog m_pCatalog;
		private InternalSession m_InternalSession;
		/// <summary>
		/// Used as the divisor in ReportCardAccess, so it must stay above zero.
		/// SetPopularitySamplingRate rejects zero and negative values.
		/// </summary>
		private int m_lPopularitySamplingRate = 10;
		
		private static string g_sSQL_QueryCardPopularityStatistics_SQL = "";
		private static int[] g_arPropIDs_QueryCardPopularityStatistics;
		
		
		public PTCatalogStatistics(InternalSession session, PTCatalog pCatalog) 
		{
			m_InternalSession = session;
			m_pCatalog = pCatalog;
		}

		/// <summary>
		/// Gets the popularity sampling rate.
		/// The counter determines to track only every nth access.
		/// Determines how often a newly created or modified card is tracked.
		/// </summary>
		/// <returns>returns the popularity sampling rate.</returns>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual int GetPopularitySamplingRate()
		{
			try
			{
				return m_lPopularitySamplingRate;
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.GetPopularitySamplingRate"});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}


		/// <summary>
		/// Sets the popularity sampling rate.
		/// The counter determines to track only every nth access.
		/// Determines how often a newly created or modified card is tracked.
		/// </summary>
		/// <param name="lCount">integer: Counter to keep track of how many times Resource Discovery Server visits a newly created or modified card.  Counter must be greater than zero.  Default is 10.</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual void SetPopularitySamplingRate(int lCount)
		{
			try
			{
				// Zero would make the remainder in ReportCardAccess divide by zero. A negative
				// rate would also break the sampling.
				if (lCount <= 0)
					ThrowException("Count must be greater than zero", unchecked((int) (0x80070057)));
				m_lPopularitySamplingRate = lCount;
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.SetPopularitySamplingRate", "lCount", lCount});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Reports access to the popularity statistics for a card.
		/// </summary>
		/// <param name="lCard">integer: The ID of the card's popularity is to be refreshed.</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual void ReportCardAccess(int lCard)
		{
			try
			{
				XPRandom rand = new XPRandom();
				int value = rand.NextInt();
				// Only accesses whose random value is a multiple of the rate are recorded, about
				// one in every rate accesses. Each recorded hit then adds the rate to the
				// counters, so the totals approximate the true count. For example, with a rate of
				// 10, about 1 in 10 accesses writes to the database, and each of those adds 10.
				int rem = value % m_lPopularitySamplingRate;
				if (0 == rem)
				{
					// The sampling rate is passed as the increment so the sampled counts scale
					// back up to roughly the real number of accesses.
					UpdateCardStats(lCard, m_lPopularitySamplingRate);
				}
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.ReportCardAccess", "lCard", lCard});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Age a card's popularity by a percentage.  This method can be invoked on any card
		/// because popularity is invariant to element protection.  Clients must be a member
		/// of the administrators group in order to age a card.</summary>
		/// <param name="dblPercentDecreaseInWeight">float, expressed as a number between 0 and 100 exclusive, that indicates how much to decrease the card's popularity</param>
		/// <param name="nCardID">integer, the ID of the card in Resource Discovery Server index.</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual void DecreaseCardPopularityWeight(double dblPercentDecreaseInWeight, int nCardID)
		{
			try
			{
				// The bounds are exclusive. 0 would leave the card unchanged and 100 would zero
				// its popularity, so neither is accepted.
				OpenCode.Assert(0 < dblPercentDecreaseInWeight && dblPercentDecreaseInWeight < 100);
	            
				// Membership in group 1 is checked through nested groups, so an indirect member
				// also passes.
				bool bInAdminGroup = PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), 1);
	            
				if (!bInAdminGroup)
					ThrowException("Error in CPTCatalogStatistics::DecreaseCardPopularityWeight. Must be a member of the Administrators group in order to adjust card populatiry.", unchecked((int) (0x80070005)));
	            
				// This turns a percentage decrease into a multiplier. For example, 25 becomes 1 -
				// 25/100 = 0.75. The value is always nonzero here, so AgeCard never takes its
				// all-cards path from this call.
				AgeCard(nCardID, 1 - dblPercentDecreaseInWeight / 100);
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.DecreaseCardPopularityWeight", "dblPercentDecreaseInWeight", dblPercentDecreaseInWeight, "nCardID", nCardID});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Obtain card popularity statistics
		/// </summary>
		/// <param name="nCardID">integer, ID of the card for which statistics are desired.</param>
		/// <returns> this method returns the card schema columns followed by the card statistics columns.</returns>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryCardPopularityStatistics(int nCardID)
		{
			try
			{
				// The SQL and the property ID array are built once and kept in statics shared by
				// every instance. An empty string means they have not been built yet. Both statics
				// must be filled together, because later calls use the array without checking it.
				if (0 == g_sSQL_QueryCardPopularityStatistics_SQL.Length)
				{
					XPArrayList schemaPropIDsSelected = new XPArrayList();
					XPArrayList columnDescriptors = new XPArrayList();
					// A mask of -1 has every bit set, so all schema columns are selected whatever
					// the caller asks for elsewhere.
					PTFolder.ParsePropIDMask(false, - 1, schemaPropIDsSelected, columnDescriptors, true, true);
	                
					XPStringBuilder strSchemaColumns = new XPStringBuilder();
					int size = schemaPropIDsSelected.GetSize();
					for (int i = 0; i < size; i++)
					{
						if (0 == strSchemaColumns.GetLength())
						{
							strSchemaColumns.Append(schemaPropIDsSelected.GetElement(i));
						}
						else
						{
							strSchemaColumns.Append(", ").Append(schemaPropIDsSelected.GetElement(i));
						}
					}
	                
					// Last 3 properties are cardstat properties
					// Should match order of selects in query below
					columnDescriptors.Add(STAT_POPULARITY);
					columnDescriptors.Add(STAT_ACCESS_COUNT);
					columnDescriptors.Add(STAT_LAST_ACCESS);
	                
					// The order of IDs here must match the order of columns the query returns: the
					// schema columns first, then popularity, access count and last access.
					g_arPropIDs_QueryCardPopularityStatistics = new int[columnDescriptors.GetSize()];
	                
					for (int j = 0; j < columnDescriptors.GetSize(); j++)
					{
						g_arPropIDs_QueryCardPopularityStatistics[j] = XPConvert.ToInteger(columnDescriptors.GetElement(j));
					}
	                
					string sql_text = DirPkgSQL.GetQuery("QUERY_CARD_POPULARITY_STATISTICS");
	                
					g_sSQL_QueryCardPopularityStatistics_SQL = Global.ReplaceTokens(sql_text, strSchemaColumns.ToString());
				}
	            
				IOKDBCursor cursor = m_InternalSession.CreateCursor(g_sSQL_QueryCardPopularityStatistics_SQL);
				// Parameter 0 is the card and parameter 1 is the current user, in the order of the
				// placeholders in the query template.
				cursor.SetInt(0, nCardID);
				cursor.SetInt(1, m_InternalSession.GetSessionInfo().GetCurrentUserID());
	            
				IOKDBResultSet resultset = cursor.Open(1);
	            
				// An empty result covers both a missing card and a card the user cannot see. Both
				// cases report the same access-denied code, so the caller cannot tell them apart.
				if (resultset.IsEmpty())
					ThrowException("Card not found or access denied", unchecked((int) (0x80070005)));
	            
				IPTQueryResult result = new PTQueryResult(g_arPropIDs_QueryCardPopularityStatistics, Global.InvertToPortalResultSet(resultset));
	            
				return result;
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryCardPopularityStatistics", "nCardID", nCardID});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Most popular content in the folder.
		/// </summary>
		/// <param name="nFolderID">container ID.</param>
		/// <param name="lSkipRows">integer, defines search results offset to begin returns.</param>
		/// <param name="lMaxRows">integer, specifies the maximum number of resources to be returned. zero means no max.</param>
		/// <param name="lPropIDMask">a bitmask of the card schema column types to return.  The following can be ORed together</param>
		/// <param name="vQueryFilter">[optional] object array that describes a custom filter to apply to the query result.</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryPopularCardsByFolder(int nFolderID, int lSkipRows, int lMaxRows, int lPropIDMask, object[][] vQueryFilter)
		{
			try
			{
				XPArrayList arPropIDs = new XPArrayList();
				XPArrayList arADOParams = new XPArrayList();
				XPStringBuilder strColumns = new XPStringBuilder();
				ParsePropIDMask(lPropIDMask, strColumns, arPropIDs);
				string pszColumns = strColumns.ToString();
	            
				XPStringBuilder strWhere = new XPStringBuilder();
				StatsParseQueryFilter(vQueryFilter, strWhere, arADOParams);
				string pszWhere = strWhere.ToString();
	            
				string pszSQL = DirPkgSQL.GetQuery("QUERY_POPULAR_CARDS_BY_FOLDER");
				string pszFullSQL = Global.ReplaceTokens(pszSQL, pszColumns, pszWhere);
	            
				int nCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
	            
				IOKDBCursor pCursor = m_InternalSession.CreateCursor(pszFullSQL);
				// Parameters 0 to 2 are fixed: the folder, then the current user twice. Filter
				// values from StatsParseQueryFilter therefore start at index 3.
				pCursor.SetInt(0, nFolderID);
				pCursor.SetInt(1, nCurrentUserID);
				pCursor.SetInt(2, nCurrentUserID);
	            
				for (int i = 0; i < arADOParams.GetSize(); i++)
				{
					Global.AddParameterToCursor(pCursor, arADOParams.GetElement(i), 3 + i);
				}
	            
				IOKDBResultSet rs = pCursor.Open(lMaxRows, lSkipRows);
	            
				// Results are marked as sorted by popularity, direction 0. The unpopular queries
				// use direction 1 for the same column.
				int[] plaOrderBy = new int[]{STAT_POPULARITY};
				int[] plaOrderDir = new int[]{0};
	            
				IPTQueryResult qrsRet = new PTQueryResult(Global.ConvertToIntArray(arPropIDs), plaOrderBy, plaOrderDir, Global.InvertToPortalResultSet(rs), true);
				return qrsRet;
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryPopularCardsByFolder", "nFolderID", nFolderID, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "lPropIDMask", lPropIDMask, "vQueryFilter", vQueryFilter});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Most popular content in the hierarchy.
		/// </summary>
		/// <param name="nFolderID">container ID.</param>
		/// <param name="lSkipRows">integer, defines search results offset to begin returns.</param>
		/// <param name="lMaxRows">integer, specifies the maximum number of resources to be returned. zero means no max.</param>
		/// <param name="lPropIDMask">bit mask of the card schema column types to return.  The following can be ORed together</param>
		/// <param name="vQueryFilter">[optional] object array that describes a custom filter to apply to the query result.</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryPopularCardsByBranch(int nFolderID, int lSkipRows, int lMaxRows, int lPropIDMask, object[][] vQueryFilter)
		{
			try
			{
				XPArrayList arPropIDs = new XPArrayList();
				XPArrayList arADOParams = new XPArrayList();
				XPStringBuilder strColumns = new XPStringBuilder();
				
				ParsePropIDMask(lPropIDMask, strColumns, arPropIDs);
				string pszColumns = strColumns.ToString();
				
				XPStringBuilder strWhere = new XPStringBuilder();
				StatsParseQueryFilter(vQueryFilter, strWhere, arADOParams);
				string pszWhere = strWhere.ToString();
				
				string pszSQL = DirPkgSQL.GetQuery("QUERY_POPULAR_CARDS_BY_BRANCH");
				// The branch template takes the folder's level as an extra token between the
				// columns and the filter. The token order must match the template.
				string pszFullSQL = Global.ReplaceTokens(pszSQL, pszColumns, m_pCatalog.GetFolderLevel(nFolderID), pszWhere);
				
				int nCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
				
				// Only the branch queries pass 90 when creating the cursor; the folder queries use
				// the default.
				IOKDBCursor pCursor = m_InternalSession.CreateCursor(pszFullSQL, 90);
				pCursor.SetInt(0, nFolderID);
				pCursor.SetInt(1, nCurrentUserID);
				pCursor.SetInt(2, nCurrentUserID);
				
				for (int i = 0; i < arADOParams.GetSize(); i++)
				{
					Global.AddParameterToCursor(pCursor, arADOParams.GetElement(i), 3 + i);
				}
				
				IOKDBResultSet rs = pCursor.Open(lMaxRows, lSkipRows);
				
				int[] plaOrderBy = new int[]{STAT_POPULARITY};
				int[] plaOrderDir = new int[]{0};
				IPTQueryResult qrsRet = new PTQueryResult(Global.ConvertToIntArray(arPropIDs), plaOrderBy, plaOrderDir, Global.InvertToPortalResultSet(rs), true);
				return qrsRet;
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryPopularCardsByBranch", "nFolderID", nFolderID, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "lPropIDMask", lPropIDMask, "vQueryFilter", vQueryFilter});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Less managed content in a parent folder.
		/// </summary>
		/// <param name="nFolderID">Portal folder id of parent folder.</param>
		/// <param name="dtNotAccessedSince">YYYY-MM-DD HH24:MI:SS</param>
		/// <param name="nPopularityThreshold">weight less than this is considered non-popular.  Has no units in particular, only comparison.</param>
		/// <param name="lSkipRows">integer, defines search results offset to begin returns.</param>
		/// <param name="lMaxRows">integer, specifies the maximum number of resources to be returned. zero means no max.</param>
		/// <param name="lPropIDMask">bit mask of the card schema column types to return.  The following can be ORed together</param>
		/// <param name="vQueryFilter">[optional] object array that describes a custom filter to apply to the query result.</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryUnpopularCardsByFolder(int nFolderID, XPDateTime dtNotAccessedSince, int nPopularityThreshold, int lSkipRows, int lMaxRows, int lPropIDMask, object[][] vQueryFilter)
		{
			try
			{
				XPArrayList arPropIDs = new XPArrayList();
				XPArrayList arADOParams = new XPArrayList();
				XPStringBuilder strColumns = new XPStringBuilder();
	            
				ParsePropIDMask(lPropIDMask, strColumns, arPropIDs);
				string pszColumns = strColumns.ToString();
	            
				XPStringBuilder strWhere = new XPStringBuilder();
				StatsParseQueryFilter(vQueryFilter, strWhere, arADOParams);
				string pszWhere = strWhere.ToString();
	            
				string pszSQL = DirPkgSQL.GetQuery("QUERY_UNPOPULAR_CARDS_BY_FOLDER");
				string pszFullSQL = Global.ReplaceTokens(pszSQL, pszColumns, pszWhere);
				
				int nCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
				
				IOKDBCursor pCursor = m_InternalSession.CreateCursor(pszFullSQL);
				pCursor.SetInt(0, nFolderID);
				pCursor.SetInt(1, nCurrentUserID);
				pCursor.SetInt(2, nCurrentUserID);
				// The date and the popularity threshold sit at indexes 3 and 4, after the folder
				// and user parameters. This moves the first filter value to index 5.
				pCursor.SetDate(3, dtNotAccessedSince);
				pCursor.SetInt(4, nPopularityThreshold);
				
				for (int i = 0; i < arADOParams.GetSize(); i++)
				{
					// The index starts at 5 because parameters 0 to 4 are already bound above.
					// Changing the fixed parameters means changing this offset as well.
					Global.AddParameterToCursor(pCursor, arADOParams.GetElement(i), 5 + i);
				}
				
				IOKDBResultSet rs = pCursor.Open(lMaxRows, lSkipRows);
				
				int[] plaOrderBy = new int[]{STAT_POPULARITY};
				int[] plaOrderDir = new int[]{1};
				IPTQueryResult qrsRet = new PTQueryResult(Global.ConvertToIntArray(arPropIDs), plaOrderBy, plaOrderDir, Global.InvertToPortalResultSet(rs), true);
				return qrsRet;
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryUnpopularCardsByFolder", "nFolderID", nFolderID, "dtNotAccessedSince", dtNotAccessedSince, "nPopularityThreshold", nPopularityThreshold, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "lPropIDMask", lPropIDMask, "vQueryFilter", vQueryFilter});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Less managed content in the hierarchy.
		/// </summary>
		/// <param name="nFolderID">Portal parent folder id.</param>
		/// <param name="dtNotAccessedSince">YYYY-MM-DD HH24:MI:SS </param>
		/// <param name="nPopularityThreshold">weight less than this is considered non-popular.  Has no units in particular, only comparison.</param>
		/// <param name="lSkipRows">integer, defines search results offset to begin returns.</param>
		/// <param name="lMaxRows">integer, specifies the maximum number of resources to be returned. zero means no max.</param>
		/// <param name="lPropIDMask">bit mask of the card schema column types to return.  The following can be ORed together</param>
		/// <param name="vQueryFilter">[optional] object array that describes a custom filter to apply to the query result.</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryUnpopularCardsByBranch(int nFolderID, XPDateTime dtNotAccessedSince, int nPopularityThreshold, int lSkipRows, int lMaxRows, int lPropIDMask, object[][] vQueryFilter)
		{
			try
			{
				XPArrayList arPropIDs = new XPArrayList();
				XPArrayList arADOParams = new XPArrayList();
				XPStringBuilder strColumns = new XPStringBuilder();
				
				ParsePropIDMask(lPropIDMask, strColumns, arPropIDs);
				string pszColumns = strColumns.ToString();
				
				XPStringBuilder strWhere = new XPStringBuilder();
				StatsParseQueryFilter(vQueryFilter, strWhere, arADOParams);
				string pszWhere = strWhere.ToString();
				
				string pszSQL = DirPkgSQL.GetQuery("QUERY_UNPOPULAR_CARDS_BY_BRANCH");
				string pszFullSQL = Global.ReplaceTokens(pszSQL, pszColumns, m_pCatalog.GetFolderLevel(nFolderID), pszWhere);
				
				int nCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
				
				IOKDBCursor pCursor = m_InternalSession.CreateCursor(pszFullSQL, 90);
				pCursor.SetInt(0, nFolderID);
				pCursor.SetInt(1, nCurrentUserID);
				pCursor.SetInt(2, nCurrentUserID);
				pCursor.SetDate(3, dtNotAccessedSince);
				pCursor.SetInt(4, nPopularityThreshold);
				
				for (int i = 0; i < arADOParams.GetSize(); i++)
				{
					Global.AddParameterToCursor(pCursor, arADOParams.GetElement(i), 5 + i);
				}
				
				IOKDBResultSet rs = pCursor.Open(lMaxRows, lSkipRows);
				
				int[] plaOrderBy = new int[]{STAT_POPULARITY};
				int[] plaOrderDir = new int[]{1};
				IPTQueryResult qrsRet = new PTQueryResult(Global.ConvertToIntArray(arPropIDs), plaOrderBy, plaOrderDir, Global.InvertToPortalResultSet(rs), true);
				return qrsRet;
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryUnpopularCardsByBranch", "nFolderID", nFolderID, "dtNotAccessedSince", dtNotAccessedSince, "nPopularityThreshold", nPopularityThreshold, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "lPropIDMask", lPropIDMask, "vQueryFilter", vQueryFilter});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Query card popularity
		/// </summary>
		/// <param name="nClassID">positive integer, see ResourceMapper for the class ID value.</param>
		/// <param name="nCount">integer, upper bound for the query</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryMostPopularContent(int nClassID, int nCount)
		{
			try
			{
				if (nCount <= 0)
					ThrowException("Count must be greater than zero", unchecked((int) (0x80070057)));
	            
				string pszDocumentTemplate = DirPkgSQL.GetQuery("QUERY_MOST_POPULAR_CONTENT");
				string pszSQL = null;
	            
				// Only class 43 has a query. Any other class throws here, before the helper runs,
				// so pszSQL is never null when it reaches the helper.
				if (nClassID == 43)
					pszSQL = pszDocumentTemplate;
				else
					ThrowException("Unsupported query for given class id (" + nClassID + ")", unchecked((int) (0x80070057)));
	            
				// Rows are sorted by property 16384, then property 1. Both IDs appear in the fixed
				// column list in QueryPopularContentHelper, which is what makes the sort keys
				// valid.
				int[] plaOrderBy = new int[]{16384, 1};
				int[] plaOrderDir = new int[]{0, 0};
	            
				return QueryPopularContentHelper(pszSQL, nClassID, nCount, plaOrderBy, plaOrderDir);
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryMostPopularContent", "nClassID", nClassID, "nCount", nCount});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Query card popularity
		/// </summary>
		/// <param name="nClassID">positive integer, see ResourceMapper for the class ID value.</param>
		/// <param name="nCount">integer, upper bound for the query</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryLeastPopularContent(int nClassID, int nCount)
		{
			try
			{
				if (nCount <= 0)
					ThrowException("Count must be greater than zero", unchecked((int) (0x80070057)));
	            
				string pszDocumentTemplate = DirPkgSQL.GetQuery("QUERY_LEAST_POPULAR_CONTENT");
				string pszSQL = null;
	            
				if (nClassID == 43)
					pszSQL = pszDocumentTemplate;
				else
					ThrowException("Unsupported query for given class id (" + nClassID + ")", unchecked((int) (0x80070057)));
	            
	            
				int[] plaOrderBy = new int[]{16384, 1};
				// The least-popular queries use direction 1 on both keys, the reverse of the
				// most-popular ones.
				int[] plaOrderDir = new int[]{1, 1};
	            
				return QueryPopularContentHelper(pszSQL, nClassID, nCount, plaOrderBy, plaOrderDir);
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryLeastPopularContent", "nClassID", nClassID, "nCount", nCount});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Query card popularity
		/// </summary>
		/// <param name="nClassID">positive integer, see ResourceMapper for the class ID value.</param>
		/// <param name="nCount">integer, upper bound for the query</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryMostPopularCommunityContent(int nClassID, int nCount)
		{
			try
			{
				if (nCount <= 0)
					ThrowException("Count must be greater than zero", unchecked((int) (0x80070057)));
	            
				string pszDocumentTemplate = DirPkgSQL.GetQuery("QUERY_MOST_POPULAR_COMMUNITY_CONTENT");
				string pszSQL = null;
	            
				if (nClassID == 43)
					pszSQL = pszDocumentTemplate;
				else
					ThrowException("Unsupported query for given class id (" + nClassID + ")", unchecked((int) (0x80070057)));
	            
				int[] plaOrderBy = new int[]{16384, 1};
				int[] plaOrderDir = new int[]{0, 0};
	            
				return QueryPopularContentHelper(pszSQL, nClassID, nCount, plaOrderBy, plaOrderDir);
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryMostPopularCommunityContent", "nClassID", nClassID, "nCount", nCount});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary>
		/// Query card popularity
		/// </summary>
		/// <param name="nClassID">positive integer, see ResourceMapper for the class ID value.</param>
		/// <param name="nCount">integer, upper bound for the query</param>
		/// <exception cref="XPException">Thrown when an error occurs.</exception>
		public virtual IPTQueryResult QueryLeastPopularCommunityContent(int nClassID, int nCount)
		{
			try
			{
				if (nCount <= 0)
					ThrowException("Count must be greater than zero", unchecked((int) (0x80070057)));
	            
				string pszDocumentTemplate = DirPkgSQL.GetQuery("QUERY_LEAST_POPULAR_COMMUNITY_CONTENT");
				string pszSQL = null;
	            
				if (nClassID == 43)
					pszSQL = pszDocumentTemplate;
				else
					ThrowException("Unsupported query for given class id (" + nClassID + ")", unchecked((int) (0x80070057)));
	            
				int[] plaOrderBy = new int[]{16384, 1};
				int[] plaOrderDir = new int[]{1, 1};
	            
				return QueryPopularContentHelper(pszSQL, nClassID, nCount, plaOrderBy, plaOrderDir);
			}
			catch (Exception e)
			{
				string strDetails = Global.DescribeFuncForError(e, new object[]{"PTCatalogStatistics.QueryLeastPopularCommunityContent", "nClassID", nClassID, "nCount", nCount});
				logger.Warn(e, strDetails);
				throw XPException.GetInstance(strDetails, e);
			}
		}

		/// <summary> This method is intended for internal use only.  Clients should use methods above
		/// for obtaining and managing popularity.
		/// 
		/// Used to track the stats of a resource.  It allows us to manipulate given one ResourceID and
		/// the Database Transaction object.</summary>
		/// <param name="lCardID">The resource to track the stats on.</param>
		/// <param name="vTransContext">The database transaction.</param>
		public static void StartTrackingThisCard(InternalSession spInternalSession, int lCardID, IOKDBTransaction vTransContext)
		{
			string pszSQL = DirPkgSQL.GetQuery("START_TRACKING");
			
			IOKDBCommand pCommand = spInternalSession.CreateCommand(pszSQL);
			
			pCommand.SetInt(0, lCardID);
			// The tracking row starts with the current time. The insert runs in the caller's
			// transaction, so it commits or rolls back along with the caller's other work.
			pCommand.SetDate(1, new XPDateTime());
			
			int nRowsInserted = pCommand.Execute(vTransContext);
			// Exactly one row must be inserted for each card. Tracking a card twice would trip
			// this assertion.
			OpenCode.Assert(1 == nRowsInserted);
		}

		/// <summary>
		/// Used to track the stats of a resource.  It allows us to manipulate given one ResourceID and
		/// the Database Transaction object.</summary>
		/// <param name="lCardID">The resource to track the stats on.</param>
		/// <param name="vTransContext">The database transaction.</param>
		public static void StopTrackingThisCard(InternalSession spInternalSession, int lCardID, IOKDBTransaction vTransContext)
		{
			string pszSQL = DirPkgSQL.GetQuery("STOP_TRACKING");
			
			IOKDBCommand pCommand = spInternalSession.CreateCommand(pszSQL);
			
			pCommand.SetInt(0, lCardID);
			
			int nRowsDeleted = pCommand.Execute(vTransContext);
			// Exactly one tracking row is expected. Stopping a card that was never tracked would
			// trip this assertion.
			OpenCode.Assert(1 == nRowsDeleted);
		}

		/// <summary>
		/// Internal method not intended for use by clients.
		/// Updates statistics for card
		/// </summary>
		/// <param name="lCardID">integer: CardID of the card to update</param>
		/// <param name="nChangeBy">integer: The value to increment the counters by</param>
		private void UpdateCardStats(int lCardID, int nChangeBy)
		{
			string pszSQL = DirPkgSQL.GetQuery("UPDATE_CARD_STATS");
			
			IOKDBCommand pCommand = m_InternalSession.CreateCommand(pszSQL);
			// The same increment is bound twice, once for each counter in the update statement.
			pCommand.SetInt(0, nChangeBy);
			pCommand.SetInt(1, nChangeBy);
			pCommand.SetDate(2, new XPDateTime());
			pCommand.SetInt(3, lCardID);
			
			int nRowsUpdated = pCommand.Execute();
			// The card must already have a tracking row from StartTrackingThisCard; otherwise no
			// row is updated.
			OpenCode.Assert(1 == nRowsUpdated);
		}

		/// <summary>Internal method not intended for use by clients.
		/// 
		/// Ages the popularity of a particular card, or of all cards when the card ID is zero.</summary>
		/// <param name="lCardID">integer: CardID of the card to update, or zero for all cards</param>
		/// <param name="dblPercentChange">double: The factor the popularity is multiplied by</param>
		private void AgeCard(int lCardID, double dblPercentChange)
		{
			string pszSQL = DirPkgSQL.GetQuery("AGE_CARD");
			XPStringBuilder strBuilder = new XPStringBuilder(pszSQL);
			// A card ID of zero leaves out the filter, so the update ages every card. The
			// placeholder is added only when a card is given.
			if (0 != lCardID)
			{
				strBuilder.Append(" WHERE CardID = ?");
			}
			
			IOKDBCommand pCommand = m_InternalSession.CreateCommand(strBuilder.ToString());
			// The factor is narrowed from double to float before binding, so it can lose
			// precision. For example, 0.75 is exact, but 0.9 is not.
			pCommand.SetFloat(0, XPConvert.ToFloat(dblPercentChange));
			// This check must match the one above. Binding parameter 1 without the appended
			// placeholder, or the reverse, would leave the statement and its parameters out of
			// step.
			if (0 != lCardID)
			{
				pCommand.SetInt(1, lCardID);
			}
			
			pCommand.Execute();
			
			if (0 != lCardID)
				logger.Info("CatalogStatistics aged card " + lCardID + " by a factor of " + dblPercentChange);
			else
				logger.Info("CatalogStatistics aged all cards by a factor of " + dblPercentChange);
		}

		/// <summary>
		/// Common helper function for query popular content stuff
		/// </summary>
		/// <param name="pszSQL"></param>
		/// <param name="nClassID"></param>
		/// <param name="nCount"></param>
		/// <param name="plaOrderBy"></param>
		/// <param name="plaOrderDir"></param>
		private IPTQueryResult QueryPopularContentHelper(string pszSQL, int nClassID, int nCount, int[] plaOrderBy, int[] plaOrderDir)
		{
			IOKDBCursor pCursor = m_InternalSession.CreateCursor(pszSQL);
			IOKDBResultSet rs = pCursor.Open(nCount);
			
			object[][] vData = Global.InvertToPortalResultSet(rs);
			// These fixed IDs name the columns of the popular-content templates, in their select
			// order. The localization call below uses the same column positions.
			int[] arPropIDs = new int[]{16384, 1, 16, 8};
			
			//We are serializing PTVals, so we want to run this stuff through our String localization, so you look in the 
			//right portal database for your localized string
			
			PTLocalizedStrings.LocalizeColumnInArray(vData, nClassID, 1, 3, 2, m_InternalSession);
			
			IPTQueryResult qrsResult = new PTQueryResult(arPropIDs, plaOrderBy, plaOrderDir, vData, true);
			
			return qrsResult;
		}

		/// <summary>
		/// Takes in the propID Mask, and parses into the arrays when managed result type
		/// flags.
		/// </summary>
		/// <param name="lPropIDMask"></param>
		/// <param name="strColumns"></param>
		/// <param name="arPropIDs"></param>
		private void ParsePropIDMask(int lPropIDMask, XPStringBuilder strColumns, XPArrayList arPropIDs)
		{
			XPArrayList arSchemaPropIDsSelected = new XPArrayList();
			
			PTFolder.ParsePropIDMask(false, lPropIDMask, arSchemaPropIDsSelected, arPropIDs, true, true);
			
			for (int i = 0; i < arSchemaPropIDsSelected.GetSize(); i++)
			{
				if (0 == strColumns.GetLength())
				{
					strColumns.Append(arSchemaPropIDsSelected.GetElement(i));
				}
				else
				{
					strColumns.Append(", " + arSchemaPropIDsSelected.GetElement(i));
				}
			}
			
			// At least one schema column must be selected, because each statistics column below is
			// appended with a leading comma.
			OpenCode.Assert(0 != strColumns.GetLength());
			
			//popularity stats NOT PART OF SCHEMA
			if (0 != (lPropIDMask & STAT_POPULARITY))
			{
				arPropIDs.Add(STAT_POPULARITY);
				strColumns.Append(", cst.Popularity");
			}
			
			if (0 != (lPropIDMask & STAT_LAST_ACCESS))
			{
				arPropIDs.Add(STAT_LAST_ACCESS);
				strColumns.Append(", cst.LastHit LastAccess");
			}
			
			if (0 != (lPropIDMask & STAT_ACCESS_COUNT))
			{
				arPropIDs.Add(STAT_ACCESS_COUNT);
				strColumns.Append(", cst.HitCount AccessCount");
			}
		}

		/// <summary>
		/// Custom parser for the Category/Popularity/Property statistics function QueryBy*
		/// </summary>
		/// <param name="vQueryFilter"></param>
		/// <param name="strWhere"></param>
		/// <param name="arADOParams"></param>
		private void StatsParseQueryFilter(object[][] vQueryFilter, XPStringBuilder strWhere, XPArrayList arADOParams)
		{
			XPStringBuilder strFilter = new XPStringBuilder();
			PTCatalog.ParseQueryFilter(PTCatalog.GetCardSchema(), vQueryFilter, arADOParams, strFilter);
	       
			// The filter is prefixed with AND so it can follow the fixed conditions already in the
			// query templates. An empty filter adds nothing.
			if (0 != strFilter.GetLength())
			{
				string strTmp = strFilter.ToString();
				strWhere.Append(" AND ").Append(strTmp);
			}
		}
	}
}
