/*
 * Reads and writes the catalog's folder and card rows, including the path tables that map a folder
 * to its chain of names and of ancestor IDs. Folder deletion works depth-first: subfolders first,
 * then the folder's cards, then the folder's own rows in one transaction, then optional removal
 * from the search index. Reads build property bags from rows, with long strings split over
 * numbered columns and joined back in order. The column lists for the folder-row and card-XML
 * queries are built on first use and kept in shared fields, so later calls reuse the same SQL
 * text. Insert and update methods take a caller's transaction so they can join a larger unit of
 * work.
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
	using com.dalrilia.server.impl.migration;
	using com.dalrilia.server.impl.properties;
	using com.dalrilia.server.marshalers;

	public partial class PTCatalog : com.dalrilia.server.impl.core.PTBase, IPTCatalog
	{
		/// <summary>
		/// Only builds the in-memory card for this catalog and session; nothing is written to the
		/// database here.
		/// </summary>
		public virtual PTCard CreateBlankCard(int nAccessLevel, IPTAccessList ptACL)
		{
			PTCard spCard = new PTCard(m_InternalSession, this, nAccessLevel, ptACL);

			return spCard;
		} // CreateBlankCard

		/// <summary>
		/// Builds the in-memory folder under the given parent ID without touching the database.
		/// </summary>
		private PTFolder CreateBlankFolder(PTCatalog pCatalog, int lAccessLevel, IPTAccessList spACL, int lParentFolderID)
		{
			PTFolder spFolderOut = new PTFolder(m_InternalSession, pCatalog, lAccessLevel, spACL, lParentFolderID);

			return spFolderOut;
		}

		/// <summary>
		/// Requires the folder to be locked (lock state 1) by the caller. Each folder, including
		/// each subfolder reached by recursion, commits its own transaction, so if a parent later
		/// fails, subfolders deleted before it stay deleted.
		/// </summary>
		private void RecursiveDeleteFolder(IPTFolder spFolder)
		{
			int lFolderID = ((IPTServerContext)spFolder).GetObjectID();
			OpenCode.Assert(1 == ((IPTServerContext)spFolder).GetLockState());

			/***********************
             * First, delete subfolders
             */
			IPTQueryResult spQRSubFolders = spFolder.QuerySubfolders(1, 0, null, 0, -1, null);
			// Children are opened with the second argument true before recursing, which meets the
			// lock precondition checked at the top of the recursive call.
			int rowCount = spQRSubFolders.RowCount();
			for (int i = 0; i < rowCount; ++i)
			{
				int lChildFolderID = spQRSubFolders.ItemAsInt(i, 1);
				IPTFolder spFolder2 = this.OpenFolder(lChildFolderID, true);
				OpenCode.Assert(null != (object)spFolder2);
				RecursiveDeleteFolder(spFolder2);
			}

			spQRSubFolders = null;

			// Now query all cards in this folder, get their ids, and
			// remove this card from the folder (will delete card itself
			// if it is the last reference):
			IPTQueryResult spQRCards = spFolder.QueryCards(1, true, null, 0, -1, null);
			// Card IDs are gathered first and removed in one call; the new-ID and new-level lists
			// are filled by InternalRemoveCards and not read afterwards.
			rowCount = spQRCards.RowCount();
			if (rowCount > 0)
			{
				XPArrayList spCardIDs = new XPArrayList();
				for (int i = 0; i < rowCount; ++i)
				{
					spCardIDs.Add(spQRCards.ItemAsInt(i, 1));
				}
				XPArrayList spResultNewCardIDs = new XPArrayList();
				XPArrayList spResultNewCardLevels = new XPArrayList();
				InternalRemoveCards(lFolderID, spCardIDs, spResultNewCardIDs, spResultNewCardLevels);
			}

			// The folder ID is bound twice; any child the count still finds after the card and
			// subfolder removals above makes the deletion fail before any row of this folder is
			// touched.
			String sql = DirPkgSQL.GetQuery("SELECT_COUNT_CHILDREN");

			IOKDBCursor spCursor2 = m_InternalSession.CreateCursor(sql);
			spCursor2.SetInt(0, lFolderID);
			spCursor2.SetInt(1, lFolderID);
			IOKDBResultSet spRS2 = spCursor2.Open((int)IOKDBCursor_Fields.FO_SINGLE_ROW);
			IOKDBRow spRow2 = spRS2.GetRow(0);
			int n = spRow2.GetInt("N");
			if (0 != n)
			{
				ThrowException("Folder '" + spFolder.GetName() +
					"' cannot be deleted as it has cards that the current user does not have access to.", unchecked((int)0x80070005));
			}

			// The audit entry and log line are written before the transaction, so they exist even
			// if the deletes below roll back.
			m_InternalSession.AuditMsg((int)PT_CLASSIDS.PT_CATALOGFOLDER_ID, lFolderID, spFolder.GetName(), (int)PT_AUDIT_TYPES.PT_AUDIT_OBJECT_DELETION, "Folder '" + spFolder.GetName() + "' is being deleted.");

			logger.Info("RecursiveDeleteFolder: Deleting folder with id " + lFolderID);

			IOKDBTransaction txn = null;
			try
			{
				// All row deletions below share this transaction; an exception in any step rolls
				// back every one of them and is rethrown wrapped as an XPException.
				txn = m_InternalSession.BeginTrans();
				// First, delete this folder from PTFolderPaths table and
				// the PTFolderNamePaths table:
				sql = DirPkgSQL.GetQuery("DELETE_FOLDER_ID_PATH");
				IOKDBCommand spCommand = m_InternalSession.CreateCommand(sql);
				spCommand.SetInt(0, lFolderID);
				// Exactly one ID-path row and one name-path row are expected per folder.
				int result = spCommand.Execute(txn);
				OpenCode.Assert(1 == result);
				spCommand = null;
				sql = DirPkgSQL.GetQuery("DELETE_FOLDER_NAME_PATH");
				spCommand = m_InternalSession.CreateCommand(sql);
				spCommand.SetInt(0, lFolderID);
				result = spCommand.Execute(txn);
				OpenCode.Assert(1 == result);
				spCommand = null;

				// Also, delete this folder from PTFolderFilters table
				// if it was a filtered folder:
				sql = DirPkgSQL.GetQuery("DELETE_FOLDER_FILTERS");
				spCommand = m_InternalSession.CreateCommand(sql);
				spCommand.SetInt(0, lFolderID);
				// The filters delete has no row-count check because only filtered folders have
				// rows there; zero is a normal result.
				result = spCommand.Execute(txn);
				spCommand = null;

				// Also, delete ACLs:
				if (0 == strDelACL.Length)
				{
					sql = DirPkgSQL.GetQuery("DELETE_ACL");
					strDelACL = Global.ReplaceTokens(sql, "PTFolderSecurity");
				}
				spCommand = m_InternalSession.CreateCommand(strDelACL);
				spCommand.SetInt(0, lFolderID);
				result = spCommand.Execute(txn);
				// At least one ACL row is expected, and more than one is allowed, since inherited
				// entries are deleted as well.
				OpenCode.Assert(0 < result); // could delete with inheritance

				spCommand = null;
				sql = DirPkgSQL.GetQuery("DELETE_FOLDER_ROW");
				spCommand = m_InternalSession.CreateCommand(sql);
				spCommand.SetInt(0, lFolderID);
				result = spCommand.Execute(txn);
				OpenCode.Assert(1 == result);

				spCommand = null;
				sql = DirPkgSQL.GetQuery("DELETE_FOLDER_LOCK_ROW");
				spCommand = m_InternalSession.CreateCommand(sql);
				spCommand.SetInt(0, lFolderID);
				result = spCommand.Execute(txn);
				OpenCode.Assert(1 == result);

				spCommand = null;

				// UUID, property data and the indexing status are removed in the same transaction
				// so they cannot outlive the folder row.
				PTMigrationManager.DeleteObjectUUID(m_InternalSession, txn, (int)PT_CLASSIDS.PT_CATALOGFOLDER_ID, lFolderID);

				PTObjectProperties.DeleteObjectPropertyData(m_InternalSession, (int)lFolderID, (int)PT_CLASSIDS.PT_CATALOGFOLDER_ID, txn);

				UpdateIndexingStatus(m_InternalSession, (int)PT_CLASSIDS.PT_CATALOGFOLDER_ID, (int)lFolderID, (int)PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DELETED, txn);

				logger.Debug(Global.ReplaceTokens("RecursiveDeleteFolder is committing the transaction for deleting folder '{0}'", spFolder.GetName()));

			}
			catch (Exception e)
			{
				m_InternalSession.RollbackTrans(txn);
				throw XPException.GetInstance(e);
			}
			// Commit happens only when the try block finished without throwing; the rollback path
			// never reaches this line.
			m_InternalSession.CommitTrans(txn);


			// also un-index folder if search enabled
			if (0 != (XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter
				(PT_SERVER_CONFIG_SETTINGNAME.PT_ADMIN_SYNCHRONOUS_INDEXING))))
			{
				bool unindexOK = false;
				int[] deletedItems = { lFolderID };
				try
				{
					logger.Info("Attempting to delete objectID " + lFolderID + ", classid " +
						(int)PT_CLASSIDS.PT_CATALOGFOLDER_ID + ", from search index");
					IPTIndexer spIdex = m_InternalSession.GetSession().GetSearchFactory().createIndexer();
					spIdex.UnindexFolders(deletedItems);
					spIdex.CommitAll();
					unindexOK = true;
				}
				catch (PTException e)
				{
					logger.Error("*** Server exception during object unindexing: " + e.GetMessage() +
						" (" + e.GetErrorCode() + ")");
					unindexOK = false;
				}
				catch (Exception e)
				{
					logger.Error("Unknown error during object unindexing");
					unindexOK = false;
				}
				if (unindexOK == true)
				{ // delete unindex status flag since folder was deleted from both DB and index
					// This delete runs without a transaction and only after the indexer call and
					// its CommitAll both succeeded.
					sql = DirPkgSQL.GetQuery("DELETE_SEARCHABLE_STATUS_ROW");
					IOKDBCommand spCommand = m_InternalSession.CreateCommand(sql);
					spCommand.SetInt(0, lFolderID);
					spCommand.Execute();
				}
			} // if search isn't enabled, no need to update search status
			// The counter grows once per folder, so a folder with two subfolders adds three.
			++m_recentlyDeletedFolders;
		}

		/// <summary>
		/// Looks up classification settings by parent and deleted folder ID, sets the
		/// put-cards-here flag in them and writes the result to the parent folder. OR-ing keeps
		/// other flags; if the flag is already set the value is unchanged. The update runs without
		/// a transaction.
		/// </summary>
		private void AdjustForDeletedFolder(InternalSession spInternalSession, int lFolderID, int lParentFolderID)
		{
			String sql = DirPkgSQL.GetQuery("SELECT_CLASSIFICATION_SETTINGS");
			IOKDBCursor spCursor = spInternalSession.CreateCursor(sql);
			spCursor.SetInt(0, (int)lParentFolderID);
			spCursor.SetInt(1, (int)lFolderID);
			IOKDBResultSet spRS = spCursor.Open((int)IOKDBCursor_Fields.FO_SINGLE_ROW);
			// An empty result leaves the parent's settings untouched.
			if (spRS.IsEmpty())
			{
				// no deleted folder record?
				return;
			}
			IOKDBRow spRow = spRS.GetRow(0);
			int lCurSettings = spRow.GetInt("ClassfnSettings");
			lCurSettings |= (int)PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PUT_CARDS_HERE;
			sql = DirPkgSQL.GetQuery("UPDATE_FOLDER_CLASSIFICATION_SETTINGS");
			IOKDBCommand spCmd = spInternalSession.CreateCommand(sql);
			spCmd.SetInt(0, lCurSettings);
			spCmd.SetInt(1, lParentFolderID);
			int result = spCmd.Execute();
			OpenCode.Assert(1 == result);
		}

		/// <summary>
		/// Fills the bag with the folder's row columns and an AccessLevel entry for the current
		/// user.
		/// </summary>
		private void ReadFolderRow(int lFolderID, IXPPropertyBag spPropertyBag)
		{

			CatalogObjPropInfo[] arlSchema = GetFolderSchema();
			int lCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

			// The column list is built only when the shared query text is empty, then reused by
			// every later call.
			if (0 == g_sSQL_ReadFolderRow.Length)
			{
				XPStringBuilder spColumns = new XPStringBuilder();
				for (int i = 0; i < arlSchema.Length; ++i)
				{
					// Object ID and ranking are not columns of the folder row, nor are the filter
					// flag and the access level (the query adds its own), so they are skipped here
					// and again when reading.
					if ((int)PT_PROPIDS.PT_PROPID_OBJECTID == arlSchema[i].nPropID ||
						(int)PT_PROPIDS.PT_PROPID_FOLDER_CARDRANK == arlSchema[i].nPropID ||
						(int)PT_PROPIDS.PT_PROPID_FOLDER_HASFILTERS == arlSchema[i].nPropID ||
						(int)PT_PROPIDS.PT_PROPID_ACCESSLEVEL == arlSchema[i].nPropID)
					{
						continue;
					}

					XPStringBuilder strColumn = new XPStringBuilder();
					// use '1' for string types to get decoding of indexes taken care of;
					if (typeof(String) == arlSchema[i].vtPropType && arlSchema[i].nColumns > 1)
					{
						String bstrColumnName = arlSchema[i].strTableColumn;
						strColumn.Append(bstrColumnName).Append(1);
						for (int nIndex = 2; nIndex <= arlSchema[i].nColumns; ++nIndex)
						{
							strColumn.Append(", ").Append(bstrColumnName).Append(nIndex);
						}
					}
					else
					{
						strColumn.Append(arlSchema[i].strTableColumn);
					}
					// The first column piece is added without a leading comma, each later one with
					// ", ".
					if (0 == spColumns.GetLength())
					{
						spColumns.Append(strColumn.ToString());
					}
					else
					{
						spColumns.Append(", ").Append(strColumn.ToString());
					}
				} // for each property

				String query = DirPkgSQL.GetQuery("SELECT_FOLDER_ROW");
				g_sSQL_ReadFolderRow = Global.ReplaceTokens(query, spColumns.ToString());
			}
			IOKDBCursor spCursor = m_InternalSession.CreateCursor(g_sSQL_ReadFolderRow);
			spCursor.SetInt(0, lFolderID);
			// The query is bound to the folder ID and current user ID; it may return several rows,
			// one per access grant.
			spCursor.SetInt(1, lCurrentUserID);
			IOKDBResultSet spRS = spCursor.Open((int)IOKDBCursor_Fields.FO_ZERO_SIZE_VARYING);
			int numRows = spRS.GetNumRows();
			// No rows means the user has no grant on the folder, so only AccessLevel NONE is
			// written and no other property is set.
			if (0 == numRows)
			{
				// no access to folder
				spPropertyBag.Write("AccessLevel", (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_NONE);
			}
			else

			{
				// Property columns are read from the first row only; the remaining rows differ
				// only in their access level.
				IOKDBRow spRow = spRS.GetRow(0);
				String strFolderName = "";
				for (int i = 0; i < arlSchema.Length; ++i)
				{
					if ((int)PT_PROPIDS.PT_PROPID_OBJECTID == arlSchema[i].nPropID ||
						(int)PT_PROPIDS.PT_PROPID_FOLDER_CARDRANK == arlSchema[i].nPropID ||
						(int)PT_PROPIDS.PT_PROPID_FOLDER_HASFILTERS == arlSchema[i].nPropID ||
						(int)PT_PROPIDS.PT_PROPID_ACCESSLEVEL == arlSchema[i].nPropID)
					{
						continue;
					}
					// read the appropriate columns.
					if (1 == arlSchema[i].nColumns)
					{
						Object pvRetVal = spRow.GetColumn(arlSchema[i].strDBColumn);
						if (null != pvRetVal)
						{
							spPropertyBag.Write(arlSchema[i].strPropName, pvRetVal);
							if ((int)PT_PROPIDS.PT_PROPID_NAME == arlSchema[i].nPropID)
							{
								strFolderName = XPConvert.ToString(pvRetVal);
							}
						}
					}
					else
					{
						OpenCode.Assert(typeof(String) == arlSchema[i].vtPropType);
						XPStringBuilder spRetVal = new XPStringBuilder();
						// Pieces are joined in order 1..nColumns and reading stops at the first
						// null piece, so a value stored in two of four columns reads back from
						// pieces 1 and 2.
						for (int j = 1; j <= arlSchema[i].nColumns; ++j)
						{
							String strColumnName = arlSchema[i].strDBColumn + XPConvert.ToString(j);
							String strVal = spRow.GetString(strColumnName);
							if (null != strVal)
							{
								spRetVal.Append(strVal);
							}
							else
							{
								OpenCode.Assert(null == strVal);
								break;
							}
						}
						spPropertyBag.Write(arlSchema[i].strPropName, spRetVal.ToString());
					}
				}
				// The loop keeps the highest level across all rows, never going below READ; for
				// example rows with levels 1 and 3 give the larger of READ and 3.
				int lAccessLevel = (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ; //start with read at worst access level

				for (int i = 0; i < numRows; ++i)
				{
					spRow = spRS.GetRow(i);
					int theAccessLevel = spRow.GetInt("accesslevel");
					if (theAccessLevel > lAccessLevel)
					{
						lAccessLevel = theAccessLevel;
					}
					if (logger.IsDebugEnabled())
					{
						logger.Debug("ReadFolderRow: folder = " + strFolderName + " this AccessLevel = "
							+ theAccessLevel + " AccessLevel = " + lAccessLevel);
					}
				}
				spPropertyBag.Write("AccessLevel", lAccessLevel);
				if (logger.IsDebugEnabled())
				{
					logger.Debug("ReadFolderRow: folder = " + strFolderName + " (id = " + lFolderID + "), AccessLevel = "
						+ lAccessLevel);
				}
			}
		} // ReadFolderRow

		/// <summary>
		/// Resolves a backslash-prefixed folder path to its object ID by matching each name level
		/// in the path table.
		/// </summary>
		private int FolderIDFromPath(String strPath)
		{
			// Only the first character is checked; a path not starting with a backslash is
			// rejected before parsing.
			if ('\\' != XPStringUtility.CharAt(strPath, 0))
			{ // consider making this readers requirement that it will handle
				// '\pathiscool' as a path, but that '\ path' won't make it; for now
				// we'll use the first char
				ThrowException("No '\\' at the beginning. Invalid Path: " + strPath, PT_RESULTCODES.PT_E_INVALIDARG);
			}
			XPArrayList spPath = new XPArrayList();
			PTCatalogCommon.ParseFolderPath(strPath, spPath);

			String sql = DirPkgSQL.GetQuery("SELECT_FOLDERID_FROM_PATH_PREFIX");
			XPStringBuilder spSQL = new XPStringBuilder(sql);
			int lLen = spPath.GetSize();
			// Paths deeper than 28 levels are rejected because the path tables hold at most 28
			// name columns.
			if (lLen > 28)
			{
				ThrowException("Too many folders. Invalid path: " + strPath +
					", The maximum allowed depth of folders is "
					+ 28 + ".", PT_RESULTCODES.PT_E_INVALIDARG);
			}
			// The base query handles level 1; each further level adds one condition. A path parsed
			// into three names appends conditions for NameAtLevel2 and NameAtLevel3.
			for (int i = 2; i <= lLen; ++i)
			{//start at '2' for param 2
				spSQL.Append(" AND NameAtLevel").Append(i).Append(" = ?");
			}

			IOKDBCursor spCursor = m_InternalSession.CreateCursor(spSQL.ToString());
			((IOKDBCursor)spCursor).SetInt(0, lLen);
			for (int i = 1; i <= lLen; ++i)
			{
				((IOKDBCursor)spCursor).SetString(i, XPConvert.ToString(spPath.GetElement(i - 1)));
			}

			IOKDBResultSet spRS = ((IOKDBCursor)spCursor).Open(
				(int)IOKDBCursor_Fields.FO_SINGLE_ROW);
			// No matching row throws an invalid-argument error rather than returning a sentinel
			// ID.
			if (((IOKDBResultSet)spRS).IsEmpty())
			{
				ThrowException("Catalog::FolderIDFromPath: No folder found with path " + strPath, PT_RESULTCODES.PT_E_INVALIDARG);
			}

			IOKDBRow spRow = ((IOKDBResultSet)spRS).GetRow(0);
			int lRetVal = spRow.GetInt("ObjectID");
			return lRetVal;
		}

		/// <summary>
		/// Reads only columns that can be inserted, plus content type and the UUID (a stored card
		/// writes it back). Strings over 255 characters
		/// are stored in 255-wide column pieces; for example a max size of 1020 gives four columns,
		/// 1 through 4, concatenated.
		/// </summary>
		public static void InternalReadCardRow(IOKDBRow spRow, int lCardID,
			IXPPropertyBag spPropertyBag)
		{
			CatalogObjPropInfo[] arSchema = PTCatalog.GetCardSchema();
			for (int i = 0; i < arSchema.Length; i++)
			{
				// Only insertable properties, the document type ID and the UUID are copied; other
				// schema entries are skipped even if the row has them.
				if (arSchema[i].bAllowIns || (int)PT_PROPIDS.PT_PROPID_CARD_DOCUMENTTYPEID == arSchema[i].nPropID ||
					(int)PT_PROPIDS.PT_PROPID_UUID == arSchema[i].nPropID)
				{
					if (typeof(String) == arSchema[i].vtPropType && arSchema[i].nMaxSize > 255)
					{
						XPStringBuilder bstrPropCat = new XPStringBuilder();
						// The piece count uses integer division, so a max size of 600 reads two
						// columns and any remainder has no column of its own.
						for (int j = 1; j <= (arSchema[i].nMaxSize / 255); ++j)
						{
							String bstrCol = arSchema[i].strDBColumn + j;
							Object column = spRow.GetColumn(bstrCol);
							// A non-string column value, such as a database null, adds nothing, so
							// missing pieces shorten the result instead of stopping it.
							if (column is String)
							{
								String coltext = XPConvert.ToString(column);
								bstrPropCat.Append(coltext);
							}
						}
						String strPropName = arSchema[i].strPropName;
						spPropertyBag.Write(strPropName, bstrPropCat.ToString());
					}
					else
					{
						String strDBColumn = arSchema[i].strDBColumn;
						String strPropName = arSchema[i].strPropName;
						Object pvValue = spRow.GetColumn(strDBColumn);
						// Null single-column values are not written, leaving any prior bag entry
						// for that name in place.
						if (null != pvValue)
						{
							spPropertyBag.Write(strPropName, pvValue);
						}
					}
				}
			}

		} // InternalReadCardRow

		private void ReadCardRow(int lCardID, IXPPropertyBag spPropertyBag)
		{
			String sql = DirPkgSQL.GetQuery("SELECT_CARD_ROW");
			IOKDBCursor spCursor = m_InternalSession.CreateCursor(sql);
			spCursor.SetInt(0, lCardID);
			IOKDBResultSet spRS = spCursor.Open((int)IOKDBCursor_Fields.FO_SINGLE_ROW);
			// A missing card raises an invalid-argument error instead of leaving the bag empty.
			if (spRS.IsEmpty())
			{
				ThrowException("CPTCatalog::ReadCardRow failed - card with id " + lCardID + " does not exist", PT_RESULTCODES.PT_E_INVALIDARG);
			}

			IOKDBRow spRow = spRS.GetRow(0);
			InternalReadCardRow(spRow, lCardID, spPropertyBag);
		} // ReadCardRow

		/// <summary>
		/// Loads the card's stored XML properties into the bag and keeps the same text as the
		/// card's original-XML setting.
		/// </summary>
		private void ReadCardXML(int lObjectID, IXPPropertyBag spPropertyBag, IPTCard spCard)
		{
			XPStringBuilder strProps = new XPStringBuilder();
			const int NUM_PROP_COLUMNS = 4;

			// The select for Properties1 through Properties4 is built once and kept in the shared
			// field for later calls.
			if (0 == g_sSQL_ReadCardXML.Length)
			{

				XPStringBuilder strCols = new XPStringBuilder();
				XPArrayList arColNames = new XPArrayList();
				for (int i = 0; i < NUM_PROP_COLUMNS; ++i)
				{
					String strColName = "Properties" + (i + 1);
					if (0 != i)
					{
						strCols.Append(", ");
					}
					strCols.Append(strColName);
					arColNames.Add(strColName);
				}

				String query = DirPkgSQL.GetQuery("SELECT_CARD_XML");
				g_sSQL_ReadCardXML = Global.ReplaceTokens(query, strCols.ToString());
			}

			IOKDBCursor spCursor = m_InternalSession.CreateCursor(g_sSQL_ReadCardXML);
			spCursor.SetInt(0, lObjectID);
			IOKDBResultSet spRS = spCursor.Open((int)IOKDBCursor_Fields.FO_ZERO_SIZE_VARYING);
			// With no rows the bag and the card settings are left unchanged.
			if (!spRS.IsEmpty())
			{
				int numrows = spRS.GetNumRows();
				// Every returned row is read in order and its pieces appended, so the XML is the
				// concatenation of all rows' columns.
				for (int i = 0; i < numrows; ++i)
				{
					IOKDBRow spRow = spRS.GetRow(i);
					for (int j = 0; j < NUM_PROP_COLUMNS; ++j)
					{
						String bstrTemp = spRow.GetString(j);
						if (null == bstrTemp)
						{
							// A null column ends that row's pieces; the next row still starts at
							// column 0.
							break;
						}

						int nLen = bstrTemp.Length;

						// Each piece contributes at most its first 255 characters.
						if (nLen > 255)
						{
							strProps.Append(XPStringUtility.Substring(bstrTemp, 0, 255));
						}
						else
						{
							strProps.Append((String)bstrTemp);
						}
					}
				}

				String bstrXML = strProps.ToString();
				spPropertyBag.LoadFromXML(bstrXML);
				spCard.SetCardSettings((int)PT_CARD_SETTINGS.PT_CARD_ORIG_XML, strProps.ToString());
			}

		} // ReadCardXML

		/// <summary>
		/// Returns whether the current user may delete the card, meaning every folder reference to
		/// it is one the user can edit.
		/// </summary>
		private bool IsDeletableCard(int lCardID)
		{
			// Admins have full access to every existing card (GetCardAccessLevel), which is why a
			// card they create gets no ACL entry of their own (GetNewObjectSecurityProfile).
			if (com.dalrilia.server.impl.users.PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), 1))
			{
				return IsExistentObject((int)PT_CLASSIDS.PT_CATALOGCARD_ID, lCardID);
			}

			// The card ID is bound twice and the user ID four times; the query yields up to two
			// counts.
			String sql = DirPkgSQL.GetQuery("SELECT_COUNT_EDIT_CARD_REFERENCES");

			IOKDBCursor spCursor = m_InternalSession.CreateCursor(sql);
			spCursor.SetInt(0, (int)lCardID);
			spCursor.SetInt(1, (int)lCardID);
			int lCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
			spCursor.SetInt(2, (int)lCurrentUserID);
			spCursor.SetInt(3, (int)lCurrentUserID);
			spCursor.SetInt(4, (int)lCurrentUserID);
			spCursor.SetInt(5, (int)lCurrentUserID);
			IOKDBResultSet spRS = spCursor.Open((int)IOKDBCursor_Fields.FO_STATIC);

			int f2 = 0;
			int f1 = 0;
			if (!spRS.IsEmpty())
			{
				IOKDBRow spRow = spRS.GetRow(0);
				f2 = spRow.GetInt("N");
				if (2 == spRS.GetNumRows())
				{ // use lowest number of either count, because if the folder counts as
					// one reference, there's a reference somewhere
					spRow = spRS.GetRow(1);
					f1 = spRow.GetInt("N");
					// The larger count goes to f2 (all references) and the smaller to f1 (editable
					// ones), whatever order the rows come in.
					if (f1 > f2)
					{
						int tmp = f2;
						f2 = f1;
						f1 = tmp;
					}
				}
			}
			logger.Info("CPTCatalog::IsDeletableCard: cardid = " + lCardID + ", number of folders its in = " + f2 + ", number accessible to delete = " + f1);

			// For counts 3 and 2 the result is false; for 2 and 2 it is true; with only one row f1
			// stays 0 and the result is false, as it is with no rows.
			return (0 < f2 && f2 == f1) ? true : false;
		}

		/// <summary>
		/// Builds a SET list from updatable properties present in the bag; for one non-empty and
		/// one empty string property it becomes "a=?,b=null", binding the non-empty value at 0 and
		/// the object ID at 1.
		/// </summary>
		public virtual bool UpdateFolderRow(int lObjectID, IXPPropertyBag spPropertyBag, IOKDBTransaction vTransContext)
		{
			XPStringBuilder strCols = new XPStringBuilder();
			XPArrayList arValues = new XPArrayList();
			CatalogObjPropInfo[] arlSchema = GetFolderSchema();
			for (int i = 0; i < arlSchema.Length; ++i)
			{
				if (arlSchema[i].bAllowUpd)
				{
					String strPropName = arlSchema[i].strPropName;
					Object value = spPropertyBag.ReadAsObject(strPropName);
					if (null != value)
					{
						if (0 != strCols.GetLength())
						{
							strCols.Append(",");
						}
						if (typeof(String) == arlSchema[i].vtPropType && (((String)value)).Length == 0)
						{
							strCols.Append(arlSchema[i].strDBColumn).Append("=null");
						}
						else
						{
							strCols.Append(arlSchema[i].strDBColumn).Append("=?");
							arValues.Add(value);
						}
					}
				}
				// Every schema property is removed from the bag whether or not it was used, so
				// only non-row properties remain for the log loop below.
				spPropertyBag.Remove(arlSchema[i].strPropName);
			}

			String sql = DirPkgSQL.GetQuery("UPDATE_FOLDER_ROW");
			String strSQL = Global.ReplaceTokens(sql, strCols.ToString());
			IOKDBCommand spCommand = m_InternalSession.CreateCommand(strSQL);
			int nIndex = 0;
			int i2;
			for (i2 = 0; i2 < arValues.GetSize(); ++i2)
			{
				Global.AddParameterToCommand(spCommand, arValues.GetElement(i2), nIndex++);
			}
			// The object ID is always the last parameter, after all values, matching the WHERE
			// clause placed after the SET list.
			spCommand.SetInt(nIndex++, lObjectID);
			//execute
			try
			{
				int result = spCommand.Execute(vTransContext);
				OpenCode.Assert(1 == result);
			}
			catch (XPException e)
			{
				return false;
			}
			spCommand = null;
			IXPEnumerator spEnum = spPropertyBag.GetEnumerator();
			while (spEnum.MoveNext())
			{
				String strDbgPropName = (String) spEnum.GetCurrent();
				logger.Info("Catalog::UpdateFolderRow: property {0} not in ptfolders row", strDbgPropName);
			}
			return true;
		} // UpdateFolderRow

		/// <summary>
		/// Builds an insert from insertable, non-ID properties with a value; null and empty strings
		/// are left out so their columns take the table's default.
		/// </summary>
		public virtual bool InsertFolderRow(int lObjectID, IXPPropertyBag spPropertyBag, IOKDBTransaction vTransContext)
		{
			XPStringBuilder strCols = new XPStringBuilder();
			XPArrayList arValues = new XPArrayList();
			CatalogObjPropInfo[] arlSchema = GetFolderSchema();
			int i = 0;
			int nCntAttributesToInsert = 0;
			for (; i < arlSchema.Length; ++i)
			{
				String strPropName = arlSchema[i].strPropName;
				if (!arlSchema[i].bIsObjectID && arlSchema[i].bAllowIns)
				{
					Object value = spPropertyBag.ReadAsObject(strPropName);
					if (value == null || (value is String && ((String)value).Length == 0))
					{
						// don't insert
					}
					else
					{
						arValues.Add(value);
						++nCntAttributesToInsert;
							// Each column is prefixed with ", " because the query's column list
							// already starts with the object ID column.
							strCols.Append(", ").Append(arlSchema[i].strDBColumn);
					}
				}
				spPropertyBag.Remove(strPropName);
			}

			// At least one property must be present to insert.
			OpenCode.Assert(nCntAttributesToInsert > 0);

			String query = DirPkgSQL.GetQuery("INSERT_FOLDER_ROW");
			// Placeholders for the values come from CommaSeparatedParamList with the same count as
			// the column list, so the two stay in step.
			String strSQL = Global.ReplaceTokens(query, strCols.ToString(), Global.CommaSeparatedParamList(nCntAttributesToInsert));
			IOKDBCommand spCmd = m_InternalSession.CreateCommand(strSQL);

			int nIndex = 0;

			// Parameter 0 is the object ID, followed by the values in schema order.
			spCmd.SetInt(nIndex++, lObjectID);

			for (int i1 = 0; i1 < nCntAttributesToInsert; ++i1)
			{
				Global.AddParameterToCommand(spCmd, arValues.GetElement(i1), nIndex++);
			}
			//execute
			try
			{
				spCmd.Execute(vTransContext);
				return true;
			}
			catch (XPException e)
			{
				return false;
			}
		} // InsertFolderRow

		/// <summary>
		/// Stores the new folder's name path, built from its parent's path plus its own name, and
		/// returns that full path.
		/// </summary>
		public virtual String InsertFolderPathRow(int lObjectID, String bstrFolderName, int lParentFolderID,
			IOKDBTransaction vTransContext)
		{
			IPTCatalog spIPTCatalog = this;
			IPTQueryResult spIPTQueryResult = spIPTCatalog.QueryFolderPaths(lParentFolderID);
			// The parent must already have a path row; otherwise the insert is refused with an
			// error.
			if (spIPTQueryResult.RowCount() == 0)
			{
				ThrowException("Folder path of parent folder id " + (int)lParentFolderID +
					" not found when storing folder \"" + bstrFolderName + "\" id " + (int)lObjectID, unchecked((int)0x80044000));
			}
			// start with the parent path.
			XPStringBuilder spFolderPath = new XPStringBuilder();
			spFolderPath.Append(spIPTQueryResult.ItemAsString(0, (int)PT_PROPIDS.PT_PROPID_FOLDER_PATH));
			spFolderPath.Append("\\").Append(bstrFolderName); // adjust path with new folder

			XPArrayList spFolderNamePath = new XPArrayList();
			PTCatalogCommon.ParseFolderPath(spFolderPath.ToString(), spFolderNamePath);

			// The new folder's level is the parent's level plus one; for a parent path "\A" at
			// level 1 and name "B", the path becomes "\A\B" and the level token is 2.
			int nLink = spIPTQueryResult.ItemAsInt(0, (int)PT_PROPIDS.PT_PROPID_FOLDER_LEVEL); // get root folder of path
			XPStringBuilder spColNameList = new XPStringBuilder();
			XPStringBuilder spParamList = new XPStringBuilder();
			int nCnt = spFolderNamePath.GetSize();
			OpenCode.Assert(nCnt <= 28);
			// One NameAtLevel column and one placeholder are added per parsed name, each with a
			// leading comma after the ObjectID column.
			for (int i = 1; i <= nCnt; ++i)
			{
				spColNameList.Append(", ").Append("NameAtLevel").Append(i);
				spParamList.Append(", ?");
			}

			String query = DirPkgSQL.GetQuery("INSERT_FOLDER_PATHS");
			String strSQL = Global.ReplaceTokens(query, spColNameList.ToString(), nLink + 1, spParamList.ToString());
			IOKDBCommand spCommand = m_InternalSession.CreateCommand(strSQL);
			spCommand.SetInt(0, lObjectID); // ObjectID

			for (int i = 1; i <= nCnt; ++i)
			{
				// Names bind to parameters 1..nCnt in path order, after the object ID at 0.
				Global.AddParameterToCommand(spCommand, spFolderNamePath.GetElement(i - 1), i);
			}
			spCommand.Execute(vTransContext);
			return spFolderPath.ToString();
		} // InsertFolderPathRow

		/// <summary>
		/// Copies the parent's ancestor IDs into arIDPath, adds the new ID, and inserts the new
		/// folder's ID path row.
		/// </summary>
		public virtual void InsertFolderIDsPathRow(int lObjectID, int lParentFolderID, IOKDBTransaction vTransContext,
			XPArrayList arIDPath)
		{
			String sql = DirPkgSQL.GetQuery("SELECT_FOLDER_ID_PATH");
			IOKDBCursor spCursor = m_InternalSession.CreateCursor(sql);
			spCursor.SetInt(0, (int)lParentFolderID);
			IOKDBResultSet spRS = spCursor.Open((int)IOKDBCursor_Fields.FO_SINGLE_ROW);
			IOKDBRow spRow = spRS.GetRow(0);
			if (null == spRow)
			{
				ThrowException("Catalog::InsertFolderIDPathsRow: Failed to fetch ID path for folder " + lParentFolderID, PT_RESULTCODES.PT_E_FAIL);
			}
			int nLink = spRow.GetInt("FolderLevel"); // get the root path for this folder
			// get all the parent instances out of the parent row
			for (int i = 1; i <= nLink; ++i)
			{
				String strCol = "IDAtLevel" + (i);
				// arIDPath should arrive empty, since only its first nLink entries are bound after
				// the new ID is added.
				arIDPath.Add(spRow.GetColumn(strCol));
			}
			arIDPath.Add(lObjectID); // add on the id of the new folder
			// For a parent at level 2 with IDs 1 and 5 and a new ID 9, arIDPath becomes 1, 5, 9
			// and the new level is 3.
			++nLink; // add one more place for the new folder (it starts with 1 level)
			XPStringBuilder spColNemeList = new XPStringBuilder("IDAtLevel1");
			XPStringBuilder spParamList = new XPStringBuilder("?");
			for (int i = 2; i <= nLink; ++i)
			{
				spColNemeList.Append(", IDAtLevel").Append(i);
				spParamList.Append(", ?");
			}

			String query = DirPkgSQL.GetQuery("INSERT_FOLDER_ID_PATHS");
			String strSQL = Global.ReplaceTokens(query, spColNemeList.ToString(), spParamList.ToString());
			IOKDBCommand spCommand = m_InternalSession.CreateCommand(strSQL);
			// Parameter 0 is the new ID and 1 the new level, followed by the IDs from level 1
			// downward; for the example above that is 9, 3, 1, 5, 9.
			spCommand.SetInt(0, lObjectID);
			spCommand.SetInt(1, nLink);
			for (int i = 0; i < nLink; ++i)
			{
				spCommand.SetInt(i + 2, XPConvert.ToInteger(arIDPath.GetElement(i)));
			}

			spCommand.Execute(vTransContext);

		} // InsertFolderIDsPathRow
	}
}
