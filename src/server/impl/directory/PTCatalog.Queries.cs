/*
 * Builds and runs the catalog's read queries for cards and folder paths on behalf of the session's
 * current user. Each method takes a named SQL template from DirPkgSQL and fills its tokens through
 * Global.ReplaceTokens with column lists, join text, access conditions, filter and ordering. It
 * then binds integer parameters to an IOKDBCursor created from m_InternalSession and opens it. The
 * card queries share one pipeline: GetOrderBy may widen the property mask,
 * PTFolder.ParsePropIDMask splits the mask into SQL column entries and result labels, and
 * ParseQueryFilter adds filter SQL plus values bound after the first three parameters. Results
 * come back as a PTQueryResult that pairs an array of property IDs with the matrix from
 * Global.InvertToPortalResultSet. Every public method catches any exception, logs it with its
 * arguments at warning level and rethrows it wrapped in an XPException.
 */
namespace com.dalrilia.server.impl.directory
{
	using System;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openkernel.db;
	using com.dalrilia.openkernel.log;
	using com.dalrilia.openkernel.util;
	using com.dalrilia.openlog;
	using com.dalrilia.server.impl.core;

	/// <summary>
	/// Catalog query interface </summary>
	/// <seealso cref= DirPkgSQL </seealso>
	public partial class PTCatalog : PTBase, IPTCatalog, IPTUnknown
	{
		/// <summary>
		/// Queries the cards that a DataSource, DocumentType, or Crawler is bound to. How many
		/// properties are returned with a Card depends on the property mask.
		/// </summary>
		/// <seealso cref= #QueryUnapprovedCards </seealso>
		/// <seealso cref= com.dalrilia.server.impl.core.PTFolder#ParsePropIDMask(boolean, int, XPArrayList, XPArrayList,
		/// 		boolean, boolean) </seealso>
		public virtual IPTQueryResult QueryCards(int nQueryByClassID, int lQueryByObjectID, bool bShowUnapproved, bool bShowAllUnapproved, int lPropIDMask, int vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter)
		{
			try
			{
				XPStringBuilder strOrderByExpr = new XPStringBuilder();
				// GetOrderBy writes the ORDER BY text into strOrderByExpr and returns bits that
				// are merged into the requested mask, so the mask also covers what the ordering
				// adds.
				int lAddedProps = GetOrderBy(GetCardSchema(), vOrderBy, 0, strOrderByExpr);
				lPropIDMask |= lAddedProps;

				string strOrderBy = strOrderByExpr.ToString();

				// The value-1 bit is always set and the 1024 bit always cleared, whatever the
				// caller passed; e.g. a mask of 1030 becomes 1031 and then 7.
				lPropIDMask |= 1;
				lPropIDMask &= ~1024;

				XPArrayList vCmdResultIDs = new XPArrayList();
				XPArrayList vSQLPropIDs = new XPArrayList();
				// ParsePropIDMask fills vSQLPropIDs with the entries joined into the SELECT column
				// list and vCmdResultIDs with the IDs that label the result columns; the first
				// list goes into the SQL text, the second into the PTQueryResult.
				PTFolder.ParsePropIDMask(false, lPropIDMask, vSQLPropIDs, vCmdResultIDs, true, false);
				OpenCode.Assert(vSQLPropIDs.GetSize() > 0);

				XPStringBuilder strPropIDs = new XPStringBuilder();
				// Joins the entries with ", " and no trailing separator, e.g. entries A, B, C give
				// "A, B, C"; reading element 0 relies on the assert above that at least one entry
				// exists.
				strPropIDs.Append(XPConvert.ToString(vSQLPropIDs.GetElement(0)));

				int lPropCount = vSQLPropIDs.GetSize();
				for (int i = 1; i < lPropCount; i++)
				{
					strPropIDs.Append(", ").Append(XPConvert.ToString(vSQLPropIDs.GetElement(i)));
				}

				string strSQL;
				string strJoinCol = "";
				// Chooses the card column joined to the queried object: class ID 35 joins on
				// DataSourceID, 38 on CrawlerID and 37 on DocumentTypeID.
				switch (nQueryByClassID)
				{
					case 35:
						strJoinCol = "DataSourceID";
						break;
					case 38:
						strJoinCol = "CrawlerID";
						break;
					case 37:
						strJoinCol = "DocumentTypeID";
						break;
					default:
						OpenCode.Assert(false);
						break;
				}

				XPArrayList vSQLParams = new XPArrayList(); // holds params for filter
				XPStringBuilder strFilter = new XPStringBuilder();
				// ParseQueryFilter appends the filter condition to strFilter and its values to
				// vSQLParams, in the order they are bound further down.
				ParseQueryFilter(GetCardSchema(), vQueryFilter, vSQLParams, strFilter);

				string strCardPropFilter;
				// An empty filter adds nothing; otherwise the condition is prefixed with AND so it
				// can follow the template's other conditions.
				if (0 == strFilter.GetLength())
				{
					strCardPropFilter = "";
				}
				else
				{
					strCardPropFilter = "AND " + strFilter.ToString();
				}

				// The seven tokens of QUERY_CARDS are filled by position: column list, extra FROM
				// table, join column, card-state condition, group-access condition, card filter
				// and ORDER BY text.
				string strBaseSQL = DirPkgSQL.GetQuery("QUERY_CARDS");
				if (!bShowUnapproved)
				{
						// Without unapproved cards only rows with fc.CardState = 2 are kept, and
						// no group join or access condition is added.
						strSQL = Global.ReplaceTokens(strBaseSQL, strPropIDs.ToString(), "", strJoinCol, "AND fc.CardState = 2", "", strCardPropFilter, strOrderBy);
				}
				else
				{
					if (bShowAllUnapproved)
					{
						// Showing all unapproved cards drops both the card-state condition and the
						// group-access condition.
						strSQL = Global.ReplaceTokens(strBaseSQL, strPropIDs.ToString(), "", strJoinCol, "", "", strCardPropFilter, strOrderBy);
					}
					else
					{
						// Otherwise PTUserGroups is joined and a card is kept only where an fs row
						// gives one of those groups an access level of at least 15; no card-state
						// condition applies.
						strSQL = Global.ReplaceTokens(strBaseSQL, strPropIDs.ToString(), ", PTUserGroups ug", strJoinCol, "", " AND fs.AccessLevel >= 15 AND fs.GroupID = ug.ObjectID", strCardPropFilter, strOrderBy);
					}
				}

				int lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

				IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL);
				// Parameters 0 to 2 are fixed as the queried object ID, then the current user ID
				// twice; filter values therefore start at index 3, which is why each is bound at i
				// + 3.
				cursor.SetInt(0, lQueryByObjectID);
				cursor.SetInt(1, lUserID);
				cursor.SetInt(2, lUserID);

				for (int i = 0; i < vSQLParams.GetSize(); i++)
				{
					Global.AddParameterToCursor(cursor, vSQLParams.GetElement(i), i + 3);
				}

				// The row limit and the skip count are both handed to the cursor, so paging
				// happens in the query rather than in this method.
				IOKDBResultSet resultSet = cursor.Open(lMaxRows, lSkipRows);
				// Pairs the labels from ParsePropIDMask with the inverted result set.
				IPTQueryResult queryResult = new PTQueryResult(Global.ConvertToIntArray(vCmdResultIDs), Global.InvertToPortalResultSet(resultSet));
				return queryResult;
			}
			catch (Exception @ex)
			{
				// Arguments are listed as name and value pairs after the method name, so
				// DescribeFuncForError can put them in the logged and rethrown message.
				object[] tempObject = new object[] {"PTCatalog.QueryCards", "nQueryByClassID", nQueryByClassID, "lQueryByObjectID", lQueryByObjectID, "bShowUnapproved", bShowUnapproved, "bShowAllUnapproved", bShowAllUnapproved, "lPropIDMask", lPropIDMask, "vOrderBy", vOrderBy, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "vQueryFilter", vQueryFilter};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Lets you find the path for a folder when given its object ID
		/// </summary>
		public virtual IPTQueryResult QueryFolderPaths(int vsaFolderIDs)
		{
			try
			{
				// Wraps the single ID in a one-element array and delegates, so the array
				// overload's count check and query apply; a failure there is logged by both
				// methods before it reaches the caller.
				return QueryFolderPaths(new int[] {vsaFolderIDs});
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryFolderPaths", "vsaFolderIDs", vsaFolderIDs};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Lets you find the paths for a list of folders when given their object ID
		/// </summary>
		public virtual IPTQueryResult QueryFolderPaths(int[] arFolderObjIDs)
		{
			try
			{
				int lIDCount = arFolderObjIDs.Length;

				// Accepts 1 to 255 IDs; an empty array or one with 256 or more IDs goes to
				// ThrowException before any SQL is built.
				if (0 == lIDCount || 255 < lIDCount)
				{
					ThrowException("Catalog::QueryFolderPaths: Maximum number of items in this query is " + 255 + ". " + lIDCount + " items specified", -2147024809);
				}

				// The query takes the user ID after the folder IDs
				XPStringBuilder strPathLevels = new XPStringBuilder("fp.NameAtLevel1");
				// Builds the 28 columns fp.NameAtLevel1 through fp.NameAtLevel28; the loop starts
				// at 2 because level 1 is the builder's initial text.
				for (int i = 2; i <= 28; i++)
				{
					strPathLevels.Append(", fp.NameAtLevel").Append(i);
				}

				string strBaseSQL = DirPkgSQL.GetQuery("SELECT_FOLDER_PATHS");
				// The second token becomes one parameter placeholder per folder ID from
				// Global.CommaSeparatedParamList, so the ID count decides how many parameters the
				// SQL expects.
				string strSQL = Global.ReplaceTokens(strBaseSQL, strPathLevels.ToString(), Global.CommaSeparatedParamList(lIDCount));

				// retrieve the chain of folders
				int lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

				IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL);

				// pass ids in
				for (int i = 0; i < lIDCount; i++)
				{
					// Folder IDs take indexes 0 to lIDCount - 1 in array order; e.g. three IDs
					// bind at 0, 1 and 2, and the user ID then goes to index 3.
					cursor.SetInt(i, arFolderObjIDs[i]);
				}

				// pass user ID in
				cursor.SetInt(lIDCount, lUserID);

				IOKDBResultSet oResultSet = cursor.Open(-1);

				// Return all columns
				int[] arPropIDs = new int[30];
				// The 30 labels are one for each of two leading columns and then one, 65536, for
				// each of the 28 level columns, matching the 28 names built above.
				arPropIDs[0] = 1;
				arPropIDs[1] = 131072;
				for (int i = 0; i < 28; i++)
				{
					arPropIDs[i + 2] = 65536;
				}

				IPTQueryResult queryResult = new PTQueryResult(arPropIDs, Global.InvertToPortalResultSet(oResultSet));
				return queryResult;
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryFolderPaths", "arFolderObjIDs", arFolderObjIDs};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Lets you display the list of folders when given a filter object id </summary>
		public virtual IPTQueryResult QueryFoldersByFilter(int nFilterID)
		{
			try
			{
				// Same 28 name-level column list as QueryFolderPaths, passed as the only
				// replacement for QUERY_FOLDERS_BY_FILTER.
				XPStringBuilder strPathLevels = new XPStringBuilder("fp.NameAtLevel1");
				for (int i = 2; i <= 28; i++)
				{
					strPathLevels.Append(", fp.NameAtLevel").Append(i);
				}

				string strBaseSQL = DirPkgSQL.GetQuery("QUERY_FOLDERS_BY_FILTER");
				string strSQL = Global.ReplaceTokens(strBaseSQL, strPathLevels.ToString());

				// retrieve the folders
				IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL);
				// Parameter 0 is the filter ID and parameter 1 the current user ID.
				cursor.SetInt(0, nFilterID);
				cursor.SetInt(1, m_InternalSession.GetSessionInfo().GetCurrentUserID());

				IOKDBResultSet oResultSet = cursor.Open(-1);
				// The result set is inverted to a matrix here so the localization step below can
				// work on the same matrix that is returned.
				object[][] matrix = Global.InvertToPortalResultSet(oResultSet);

				// 32 labels: four leading columns labelled 1, 16, 32 and 8, then 28 level columns
				// labelled 65536, i.e. 4 + 28.
				int[] arPropIDs = new int[32];
				arPropIDs[0] = 1;
				arPropIDs[1] = 16;
				arPropIDs[2] = 32;
				arPropIDs[3] = 8;
				for (int i = 0; i < 28; i++)
				{
					arPropIDs[i + 4] = 65536;
				}

				// localize the folder names
				PTLocalizedStrings.LocalizeColumnInArray(matrix, 17, 0, 3, 1, 2, m_InternalSession);

				IPTQueryResult queryResult = new PTQueryResult(arPropIDs, matrix);
				return queryResult;
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryFoldersByFilter", "nFilterID", nFilterID};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Queries the parents of a folder, includes System Folder
		/// </summary>
		public virtual IPTQueryResult QueryParentFolderIDs(int nFolderID)
		{
			try
			{
				// validate the parameters

				if (nFolderID <= 0)
				{
					ThrowException("Invalid Folder ID.", -2147024809); // throw E_INVALIDARG
				}

				// Selects the 28 ancestor-ID columns fip.IDAtLevel1 to fip.IDAtLevel28 instead of
				// the name columns the other folder queries use.
				XPStringBuilder strPathLevels = new XPStringBuilder("fip.IDAtLevel1");
				for (int i = 2; i <= 28; i++)
				{
					strPathLevels.Append(", fip.IDAtLevel").Append(i);
				}

				string strBaseSQL = DirPkgSQL.GetQuery("QUERY_PARENT_FOLDERIDS");
				string strSQL = Global.ReplaceTokens(strBaseSQL, strPathLevels.ToString());

				// Retrieve the chain of folders
				IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL);
				cursor.SetInt(0, nFolderID);
				cursor.SetInt(1, m_InternalSession.GetSessionInfo().GetCurrentUserID());

				// Only one row is requested, and an empty result goes to ThrowException before
				// GetRow(0) is reached.
				IOKDBResultSet resultSet = cursor.Open(1);
				if (resultSet.IsEmpty())
				{
					ThrowException("Folder not found or access denied.", -2147467259); // throw E_FAIL
				}

				IOKDBRow row = resultSet.GetRow(0);

				XPArrayList objArray = new XPArrayList();
				bool bListEnded = false;
				// Reads level columns in order up to the first null and stops there; e.g. a row of
				// 1, 7, 42, null, ... yields 1, 7, 42, and a row with all 28 columns filled yields
				// 28 IDs.
				for (int i = 0; !bListEnded && i < 28; i++)
				{
					object id = row.GetColumn(i);
					if (null == id)
					{
						bListEnded = true;
					}
					else
					{
						// add the id to the list
						objArray.Add(id);
					}
				}

				// Copy the XPArrayList into the object[][] we're going to return.
				object[][] objResultSet = new object[1][];
				// The result is a single row whose columns are the collected IDs, so its width
				// follows the folder's depth.
				for (int i = 0; i < 1; i++)
				{
					objResultSet[i] = new object[objArray.GetSize()];
				}
				for (int i = 0; i < objArray.GetSize(); i++)
				{
					objResultSet[0][i] = objArray.GetElement(i);
				}

				int[] arPropIDs = new int[] {1};

				IPTQueryResult queryResult = new PTQueryResult(arPropIDs, objResultSet);
				return queryResult;
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryParentFolderIDs", "nFolderID", nFolderID};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Queries the unapproved cards bound to a document type, data source or crawler. How many
		/// properties are returned with a Card depends on the property mask.
		/// </summary>
		/// <seealso cref= #QueryCards </seealso>
		public virtual IPTQueryResult QueryUnapprovedCards(int lClassID, int lObjectID, bool bShowAll, int lPropIDMask, object vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter)
		{
			try
			{
				XPStringBuilder strOrderByExpr = new XPStringBuilder();
				// Same pipeline as QueryCards, except that vOrderBy arrives as an object and the
				// 1024 bit is left in the mask.
				int lAddedProps = GetOrderBy(GetCardSchema(), vOrderBy, 0, strOrderByExpr);
				lPropIDMask |= lAddedProps;

				string strOrderBy = strOrderByExpr.ToString();

				lPropIDMask |= 1;

				XPArrayList vCmdResultIDs = new XPArrayList();
				XPArrayList vSQLPropIDs = new XPArrayList();
				PTFolder.ParsePropIDMask(false, lPropIDMask, vSQLPropIDs, vCmdResultIDs, true, false);
				OpenCode.Assert(vSQLPropIDs.GetSize() > 0);

				XPStringBuilder strPropIDs = new XPStringBuilder();
				strPropIDs.Append(XPConvert.ToString(vSQLPropIDs.GetElement(0)));

				int lPropCount = vSQLPropIDs.GetSize();
				for (int i = 1; i < lPropCount; i++)
				{
					strPropIDs.Append(", ").Append(vSQLPropIDs.GetElement(i));
				}

				string strSQL;
				string strJoinCol = "";

				switch (lClassID)
				{
					case 35:
						strJoinCol = "DataSourceID";
						break;
					case 38:
						strJoinCol = "CrawlerID";
						break;
					case 37:
						strJoinCol = "DocumentTypeID";
						break;
					default:
						OpenCode.Assert(false);
						break;
				}

				XPArrayList vSQLParams = new XPArrayList(); // holds params for filter
				XPStringBuilder strFilter = new XPStringBuilder();
				ParseQueryFilter(GetCardSchema(), vQueryFilter, vSQLParams, strFilter);

				string strCardPropFilter;
				if (0 == strFilter.GetLength())
				{
					strCardPropFilter = "";
				}
				else
				{
					strCardPropFilter = "AND " + strFilter.ToString();
				}

				// Unlike QueryCards, the fourth token of SELECT_UNAPPROVED_CARDS is the literal 1
				// in both branches, and bShowAll alone decides whether the PTUserGroups join and
				// the access-level condition of at least 15 are added.
				string strBaseSQL = DirPkgSQL.GetQuery("SELECT_UNAPPROVED_CARDS");
				if (bShowAll)
				{
					strSQL = Global.ReplaceTokens(strBaseSQL, strPropIDs.ToString(), "", strJoinCol, XPConvert.ToString(1), "", strCardPropFilter, strOrderBy);
				}
				else
				{
					strSQL = Global.ReplaceTokens(strBaseSQL, strPropIDs.ToString(), ", PTUserGroups ug", strJoinCol, XPConvert.ToString(1), " AND fs.AccessLevel >= 15 AND fs.GroupID = ug.ObjectID", strCardPropFilter, strOrderBy);
				}

				int lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

				IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL);
				// Same parameter layout as QueryCards: object ID, then the user ID twice, then
				// filter values from index 3.
				cursor.SetInt(0, lObjectID);
				cursor.SetInt(1, lUserID);
				cursor.SetInt(2, lUserID);

				for (int i = 0; i < vSQLParams.GetSize(); i++)
				{
					Global.AddParameterToCursor(cursor, vSQLParams.GetElement(i), i + 3);
				}

				IOKDBResultSet resultSet = cursor.Open(lMaxRows, lSkipRows);
				IPTQueryResult queryResult = new PTQueryResult(Global.ConvertToIntArray(vCmdResultIDs), Global.InvertToPortalResultSet(resultSet));
				return queryResult;
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryUnapprovedCards", "lClassID", lClassID, "lObjectID", lObjectID, "bShowAll", bShowAll, "lPropIDMask", lPropIDMask, "vOrderBy", vOrderBy, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "vQueryFilter", vQueryFilter};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Alternate method for QueryUnapprovedCards - use order by flags instead of raw Order by expressions </summary>
		public virtual IPTQueryResult QueryUnapprovedCards(int lClassID, int lObjectID, bool bShowAll, int lPropIDMask, int vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter)
		{
			try
			{
				// Storing the int in an object makes overload resolution pick the object overload
				// instead of calling this method again, and the value reaches GetOrderBy as an
				// order flag.
				object lAlternateOrder = vOrderBy;
				return QueryUnapprovedCards(lClassID, lObjectID, bShowAll, lPropIDMask, lAlternateOrder, lSkipRows, lMaxRows, vQueryFilter);
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryUnapprovedCards", "lClassID", lClassID, "lObjectID", lObjectID, "bShowAll", bShowAll, "lPropIDMask", lPropIDMask, "vOrderBy", vOrderBy, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "vQueryFilter", vQueryFilter};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Queries cards that are from a given folder and below. How many properties are returned with a
		/// Card depends on the property mask.
		/// </summary>
		/// <seealso cref= #QueryUnapprovedCards </seealso>
		/// <seealso cref= com.dalrilia.server.impl.core.PTFolder#ParsePropIDMask(boolean, int, XPArrayList, XPArrayList, boolean,
		/// 		boolean) </seealso>
		public virtual IPTQueryResult QueryUnapprovedCardsByBranch(int lFolderID, bool bShowAll, int lPropIDMask, object vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter)
		{
			try
			{
				XPArrayList vCmdResultProps = new XPArrayList();
				XPArrayList vSQLPropIDs = new XPArrayList();
				XPStringBuilder strOrderByExpr = new XPStringBuilder();
				int lAddedProps = GetOrderBy(GetCardSchema(), vOrderBy, 0, strOrderByExpr);
				lPropIDMask |= lAddedProps;

				string strOrderBy = strOrderByExpr.ToString();

				// if no order by, add a generic one
				if (0 == strOrderBy.Length)
				{
					strOrderBy = " ORDER BY fc.FolderID ASC, c.ObjectID ASC";
					// 1073741825 is 1073741824 plus 1, so the default ordering turns on the
					// 1073741824 bit that the check below turns into the fc.FolderID column.
					lPropIDMask |= 1073741825;
				}

				XPStringBuilder strPropIDs = new XPStringBuilder();
				// If the mask shares any bit with 1082130432, the 1073741824 bit is cleared and
				// fc.FolderID becomes the first column, labelled 1073741824 ahead of the
				// ParsePropIDMask labels; the default ordering always takes this path, since
				// 1082130432 is 1073741824 plus 8388608.
				if (0 != (lPropIDMask & 1082130432))
				{
					lPropIDMask &= ~1073741824;
					strPropIDs.Append("fc.FolderID, ");
					vCmdResultProps.Add(1073741824);
				}
				lPropIDMask |= 1;

				// Passes false as the fifth argument where the other card queries pass true; the
				// labels it appends come after any folder-ID label already in vCmdResultProps.
				PTFolder.ParsePropIDMask(false, lPropIDMask, vSQLPropIDs, vCmdResultProps, false, false);

				int lPropCount = vSQLPropIDs.GetSize();
				OpenCode.Assert(lPropCount >= 1);

				// strPropIDs may already hold "fc.FolderID, ", so the first ParsePropIDMask entry
				// is appended right after it.
				strPropIDs.Append(vSQLPropIDs.GetElement(0));
				for (int i = 1; i < lPropCount; i++)
				{
					strPropIDs.Append(", ").Append(vSQLPropIDs.GetElement(i));
				}

				XPArrayList vSQLParams = new XPArrayList(); // holds params for filter
				XPStringBuilder strFilter = new XPStringBuilder();
				ParseQueryFilter(GetCardSchema(), vQueryFilter, vSQLParams, strFilter);

				string strCardPropFilter;

				if (0 == strFilter.GetLength())
				{
					strCardPropFilter = "";
				}
				else
				{
					strCardPropFilter = "AND " + strFilter.ToString();
				}

				string strSQL;

				string strBaseSQL = DirPkgSQL.GetQuery("SELECT_UNAPPROVED_BRANCH");
				if (bShowAll)
				{
					// The third token is the level returned by GetFolderLevel(lFolderID), inserted
					// as text, with the access condition in the fourth token and the literal 1 in
					// the fifth.
					strSQL = Global.ReplaceTokens(strBaseSQL, strPropIDs.ToString(), "", XPConvert.ToString(GetFolderLevel(lFolderID)), "", XPConvert.ToString(1), strCardPropFilter, strOrderBy);
				}
				else
				{
					strSQL = Global.ReplaceTokens(strBaseSQL, strPropIDs.ToString(), ", PTUserGroups ug", XPConvert.ToString(GetFolderLevel(lFolderID)), " AND fs.AccessLevel >= 15 AND fs.GroupID = ug.ObjectID", XPConvert.ToString(1), strCardPropFilter, strOrderBy);
				}

				int lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

				// Unlike the other cursors here, this one is created with the
				// PT_CATBYBRANCH_TIMEOUT timeout; parameters are the folder ID, the user ID twice,
				// then filter values from index 3.
				IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL, PT_CATBYBRANCH_TIMEOUT); // use custom timeout
				cursor.SetInt(0, lFolderID);
				cursor.SetInt(1, lUserID);
				cursor.SetInt(2, lUserID);
				for (int i = 0; i < vSQLParams.GetSize(); i++)
				{
					Global.AddParameterToCursor(cursor, vSQLParams.GetElement(i), i + 3);
				}

				IOKDBResultSet resultSet = cursor.Open(lMaxRows, lSkipRows);
				IPTQueryResult queryResult = new PTQueryResult(Global.ConvertToIntArray(vCmdResultProps), Global.InvertToPortalResultSet(resultSet));
				return queryResult;
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryUnapprovedCardsByBranch", "lFolderID", lFolderID, "bShowAll", bShowAll, "lPropIDMask", lPropIDMask, "vOrderBy", vOrderBy, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "vQueryFilter", vQueryFilter};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Alternate method for QueryUnapprovedCardsByBranch - use order by flags instead of raw Order by expressions </summary>
		public virtual IPTQueryResult QueryUnapprovedCardsByBranch(int lFolderID, bool bShowAll, int lPropIDMask, int vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter)
		{
			try
			{
				// As in the other order-flag overload, holding the value in an object routes the
				// call to the object overload instead of back into this method.
				object lAlternateOrder = vOrderBy;
				return QueryUnapprovedCardsByBranch(lFolderID, bShowAll, lPropIDMask, lAlternateOrder, lSkipRows, lMaxRows, vQueryFilter);
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryUnapprovedCardsByBranch", "lFolderID", lFolderID, "bShowAll", bShowAll, "lPropIDMask", lPropIDMask, "vOrderBy", vOrderBy, "lSkipRows", lSkipRows, "lMaxRows", lMaxRows, "vQueryFilter", vQueryFilter};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}

		/// <summary>
		/// Returns count of unapproved cards of given type
		/// </summary>
		public virtual int QueryUnapprovedCardsCount(int nQueryByClassID, int lQueryByObjectID, bool bShowAll)
		{
			try
			{
				// Class IDs other than 35, 38 and 37 return -2147024809 at once, before any SQL is
				// built.
				if (nQueryByClassID != 35 && nQueryByClassID != 38 && nQueryByClassID != 37)
				{
					return -2147024809; // invalid arg E_INVALIDARG
				}

				// Get users ID
				int lUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

				string strJoinCol = "";
				switch (nQueryByClassID)
				{
					case 35:
						strJoinCol = "DataSourceID";
						break;
					case 38:
						strJoinCol = "CrawlerID";
						break;
					case 37:
						strJoinCol = "DocumentTypeID";
						break;
					default:
						OpenCode.Assert(false);
						break;
				}

				string strBaseSQL = DirPkgSQL.GetQuery("SELECT_UNAPPROVED_CARDS_COUNT");

				string strSQL;
				if (bShowAll)
				{
					// Four tokens: extra FROM table, join column, the literal 1 and the access
					// condition; bShowAll leaves out both the PTUserGroups join and the
					// access-level test.
					strSQL = Global.ReplaceTokens(strBaseSQL, "", strJoinCol, XPConvert.ToString(1), "");
				}
				else
				{
					strSQL = Global.ReplaceTokens(strBaseSQL, ", PTUserGroups ug", strJoinCol, XPConvert.ToString(1), " AND fs.AccessLevel >= 15 AND fs.GroupID = ug.ObjectID");
				}

				IOKDBCursor cursor = m_InternalSession.CreateCursor(strSQL);
				cursor.SetInt(0, lQueryByObjectID);
				cursor.SetInt(1, lUserID);
				cursor.SetInt(2, lUserID);
				IOKDBResultSet resultSet = cursor.Open(1);
				OpenCode.Assert(!resultSet.IsEmpty());

				IOKDBRow row = resultSet.GetRow(0);
				// The count is read from the column named N in the single row requested.
				int lCount = row.GetInt("N");

				return lCount;
			}
			catch (Exception @ex)
			{
				object[] tempObject = new object[] {"PTCatalog.QueryUnapprovedCardsCount", "nQueryByClassID", nQueryByClassID, "lQueryByObjectID", lQueryByObjectID, "bShowAll", bShowAll};
				string strMsg = Global.DescribeFuncForError(@ex, tempObject);
				logger.Warn(@ex, strMsg);
				throw XPException.GetInstance(strMsg, @ex);
			}
		}
	}
}
