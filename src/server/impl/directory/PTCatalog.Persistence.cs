using System;

using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.search;


using com.dalrilia.openfoundation;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.utils;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.marshalers;
namespace com.dalrilia.server.impl.directory
{
 
	
	public partial class PTCatalog : PTBase, IPTCatalog, IPTUnknown
	{
									
		/// <summary>
		/// This is here simply for the DirManager to use.  
		/// NOTE!  This is not in the IPTCatalog interface.
		/// </summary>
		/// <returns></returns>
		public virtual IPTAccessList GetACL(int lClassID, int lObjectID)
		{
			OpenCode.Assert(lClassID == (int) PT_CLASSIDS.PT_CATALOGCARD_ID || lClassID == (int) PT_CLASSIDS.PT_CATALOGFOLDER_ID);
			// Both ACL queries are built once, from the same SELECT_ACL template, and differ only
			// in the security table token.
			if (0 == sl_strFolderSQL.Length)
			{
				
				string[] arReplaceToken = new string[] {XPConvert.ToString(2), "PTFolderSecurity", XPConvert.ToString((int) (PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ)), "PTFolderSecurity"};
				string sBaseFolderSQL = DirPkgSQL.GetQuery("SELECT_ACL");
				sl_strFolderSQL = Global.ReplaceTokens(sBaseFolderSQL, arReplaceToken);
				
				arReplaceToken = new string[] {XPConvert.ToString(2), "PTCardSecurity", XPConvert.ToString((int) (PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ)), "PTCardSecurity"};
				sl_strCardSQL = Global.ReplaceTokens(sBaseFolderSQL, arReplaceToken);
			}

			IOKDBCursor spCursor;
			if ((int) PT_CLASSIDS.PT_CATALOGCARD_ID == lClassID)
			{
				spCursor = m_InternalSession.CreateCursor(sl_strCardSQL);
			}
			else
			{
				spCursor = m_InternalSession.CreateCursor(sl_strFolderSQL);
			}

			// The object id is bound twice because the query has two parameters for it.
			spCursor.SetInt(0, lObjectID);
			spCursor.SetInt(1, lObjectID);
			PTAccessList spList = (PTAccessList) PTCatalogCommon.CreateBlankACL();
			IPTAccessList spIPTList = (IPTAccessList) spList;
			IOKDBResultSet spResults = spCursor.Open(- 1);
			int lEntries = spResults.GetNumRows();			
			for (int l=0; l < lEntries; l ++)
			{
				IOKDBRow spRow = spResults.GetRow(l);
				int lObj				= spRow.GetInt("OBJECTID");
				int lClass				= spRow.GetInt("CLASSID");
				int lAccess				= spRow.GetInt("ACCESSLEVEL");
				string strName			= spRow.GetString("NAME");

				bool bVirtual = false;
				// Class 2 with object id 1 is marked as virtual in the list.
				if ((1 == lObj) && (2 == lClass))
					bVirtual = true;
				spIPTList.Add(lClass, lObj, lAccess, strName, (int) PTObjACLEntryStatus.UNCHANGED, bVirtual);
			}

			// A list just loaded from the database starts clean, so saving it again writes nothing
			// unless it is changed.
			IPTPersist pers = (IPTPersist)spIPTList;
			pers.SetDirty(false);
			return spIPTList;
		}
	
									
		public static void  InsertACL(InternalSession spInternalSession, int lClassID, int lObjectID, IPTAccessList spACL, IOKDBTransaction vTransContext)
		{
			OpenCode.Assert((int) PT_CLASSIDS.PT_CATALOGCARD_ID == lClassID || (int) PT_CLASSIDS.PT_CATALOGFOLDER_ID == lClassID);

			string sBaseSQL = DirPkgSQL.GetQuery("INSERT_ACL");
			string szCardSQL = Global.ReplaceTokens(sBaseSQL, "PTCardSecurity");
			string szFolderSQL = Global.ReplaceTokens(sBaseSQL, "PTFolderSecurity");
								
			int lEntries = spACL.GetCount();
			
			for (int l = 0; l < lEntries; l ++)
			{
				IPTAccessListEntry spEntry = spACL.GetItem(l);

				int lAClassID			= spEntry.GetClassID();
				int lAObjectID			= spEntry.GetObjectID();
				
				// For greater performance, we store an object identifier for USERS as a 
				// negative number.  This saves us from having to query the Users or UserGroups
				// table to figure out if what class a given object id is.

				if ((int) PT_CLASSIDS.PT_USER_ID == lAClassID)
					lAObjectID = - lAObjectID;
				
				// One command is created per entry, and all of them run in the caller's
				// transaction.
				IOKDBCommand dbStmt;
				if ((int) PT_CLASSIDS.PT_CATALOGFOLDER_ID == lClassID)
				{
					dbStmt = spInternalSession.CreateCommand(szFolderSQL);
				}
				else
				{
					dbStmt = spInternalSession.CreateCommand(szCardSQL);
				}
				
				dbStmt.SetInt(0, lObjectID);
				dbStmt.SetInt(1, lAObjectID);
				dbStmt.SetInt(2, spEntry.GetAccessLevel());
				
				dbStmt.Execute(vTransContext);
			}
		}
		



		public static void  InsertCardRow(InternalSession spInternalSession, int lObjectID, IXPPropertyBag spPropertyBag, IOKDBTransaction vTransContext)
		{
			
			XPStringBuilder strbCols = new XPStringBuilder();
			XPArrayList vecParams = new XPArrayList();
			XPArrayList vecTypes = new XPArrayList();
			
			CatalogObjPropInfo[] propinfoArray = GetCardSchema();
			
			// Count sequential properties for ordering SQL parameters.
			int count = 0;
			for (int i = 0; i < propinfoArray.Length; i++)
			{
				if (!propinfoArray[i].bIsObjectID && propinfoArray[i].bAllowIns)
				{
					string name = propinfoArray[i].strPropName;
					object value = spPropertyBag.ReadAsObject(name);
					// A null string adds no column, so the database default or null applies.
					if (propinfoArray[i].vtPropType == typeof(string) && value == null)
					{
						// Leave col as NULL when string is null.
					}
					else if (propinfoArray[i].vtPropType == typeof(string) && propinfoArray[i].nMaxSize > 255)
					{
						string data = XPConvert.ToString(value);
						int len = data.Length;
						
						OpenCode.Assert(len <= propinfoArray[i].nMaxSize);
						
						// Add this large string as multiple strings of 255 chars 
						// and set column names so that values can be inserted in DB.
						// Column names are Cardproperty1, Cardproperty2, and so on.
						for (int j = 1; j <= 1+(len-1)/255; j++)
						{
							strbCols.Append(", ").Append(propinfoArray[i].strDBColumn).Append(j);
							count++;
							// Add the data to the parameter collection.
							int n1 = (j-1)*255;
							int n2 = j*255;
							String substr;
							if (n2 > len)
							{
								substr = XPStringUtility.Substring(data, n1);
							}
							else
							{
								substr = XPStringUtility.Substring(data, n1, n2);
							}
							vecParams.Add(substr);
							vecTypes.Add((int) DBSQLTypes.VARCHAR);
						}
					}
					else
					{
						if (propinfoArray[i].vtPropType == typeof(XPDateTime))
						{
							// Set column names.
							strbCols.Append(", ").Append(propinfoArray[i].strDBColumn);
							count++;
							// Add the data to the parameter collection.
							vecParams.Add(value);
							vecTypes.Add((int) DBSQLTypes.DATE);
						}
						else
						{
							// Set column names.
							strbCols.Append(", ").Append(propinfoArray[i].strDBColumn);
							count++;
							// Add the data to the parameter collection.
							vecParams.Add(value);
							vecTypes.Add((int) DBSQLTypes.VARCHAR);
						}
					}
					// Done with property
					spPropertyBag.Remove(name);
				}
			}

			// At least one column besides the object id is needed, or the insert statement would
			// be malformed.
			OpenCode.Assert(count > 0);

			// insert object id into table		
			string strBaseSQL = DirPkgSQL.GetQuery("INSERT_CARD_ROW");
			String SQLstatement = Global.ReplaceTokens(strBaseSQL, strbCols.ToString(), Global.CommaSeparatedParamList(count));
			IOKDBCommand spDBStmt = spInternalSession.CreateCommand(SQLstatement);
			int n = 0;
			// The object id is parameter 0, so the property parameters start at 1 in the order
			// their columns were appended.
			spDBStmt.SetInt(n++, lObjectID);
			// Set the remaining params.
			for (int i = 0; i < count; i++)
			{
				object param = vecParams.GetElement(i);
				int    type = XPConvert.ToInteger(vecTypes.GetElement(i));
				
				if ((int) DBSQLTypes.DATE == type)
				{
					spDBStmt.SetDate(n++, (XPDateTime) param);
				}
				else
				{					
					Global.AddParameterToCommand(spDBStmt, param, n++);
				}
			}
			
			try
			{
				spDBStmt.Execute(vTransContext);
			}
			catch (PTException spE)
			{
				// This error code is rethrown as it is so callers can recognise it; every other
				// failure is wrapped with a table-specific message.
				if (spE.GetErrorCode() == - 2147204860)
					throw spE;
				else
					throw new PTException("Failed to insert a row into the PTCards table", spE.GetErrorCode());
			}
		}
		
		
		
		public static void  UpdateCardRow(InternalSession spInternalSession, int lObjectID, IXPPropertyBag spPropertyBag, IOKDBTransaction vTransContext)
		{
			bool bSkipName = false;
			string sName = "";
			
			XPStringBuilder strbCols = new XPStringBuilder();
			XPArrayList vecParams = new XPArrayList();
			XPArrayList vecTypes = new XPArrayList();

			CatalogObjPropInfo[] propinfoArray = GetCardSchema();
			
			for (int i = 0; i < propinfoArray.Length; i++)
			{
				
				if (propinfoArray[i].bAllowUpd)
				{
					
					string name = propinfoArray[i].strPropName;
					object value = spPropertyBag.ReadAsObject(name);
					
					if (propinfoArray[i].vtPropType == typeof(string) 
						&& propinfoArray[i].nMaxSize > 255)
					{
						string data = XPConvert.ToString(value);
						int len = (null == data) ? 0 : data.Length;
						
						// The update asserts a strictly smaller length than the maximum, while the
						// insert allows a length equal to it.
						OpenCode.Assert(len < propinfoArray[i].nMaxSize);
						
						// Add this large string as multiple strings of 255 chars 
						// and set column names so that values can be inserted in DB.
						// Column names are Cardproperty1, Cardproperty2, and so on.
						int j;
						// Chunk count rounds up: 600 characters give 1+599/255 = 3 columns,
						// holding 255, 255 and 90 characters; an empty string gives 1+(-1)/255 = 1
						// column, and a null none, so all its columns are set to null.
						for (j = 1; null != data && j <= 1+(len-1)/255; j++)
						{
							strbCols.Append(", ").Append(propinfoArray[i].strDBColumn).Append(j).Append(" = ?");
							// Add the data to the parameter collection.
							int n1 = (j-1)*255;
							int n2 = j*255;
							String substr;
							if (n2 > data.Length)
							{
								substr = XPStringUtility.Substring(data, n1);
							}
							else
							{
								substr = XPStringUtility.Substring(data, n1, n2);
							}
							vecParams.Add(substr);
							vecTypes.Add((int) DBSQLTypes.VARCHAR);
						}
						// Columns past the new length up to the schema maximum are set to null, so
						// a shorter value does not leave chunks of the earlier, longer one; a
						// 1000-character maximum spans 4 columns.
						for (; j <= 1+(propinfoArray[i].nMaxSize-1)/255; j++)
						{
							// Set the extra extra property (# chars in data smaller than previous inserts) to null.
							strbCols.Append(", ").Append(propinfoArray[i].strDBColumn).Append(j).Append(" = null");
						}
					}
					else if (propinfoArray[i].nPropID == PT_PROPIDS.PT_PROPID_NAME)
					{
						// if the card name is empty, we just need to ignore it and proceed.
						if (value == null || 0 == XPConvert.ToString(value).Length)
						{
							bSkipName = true;
						}
						else
						{
							sName = XPConvert.ToString(value);
						}

					}
					else if (propinfoArray[i].vtPropType == typeof(string) && value == null)
					{
						strbCols.Append(",").Append(propinfoArray[i].strDBColumn).Append("=null");
					}
					else if (propinfoArray[i].vtPropType == typeof(XPDateTime))
					{
						// Set column name.
						strbCols.Append(",").Append(propinfoArray[i].strDBColumn).Append("=?");
						// Add the data to the parameter collection.
						vecParams.Add(value);
						vecTypes.Add((int) DBSQLTypes.DATE);
					}
					else
					{
						// Set column name.
						strbCols.Append(",").Append(propinfoArray[i].strDBColumn).Append("=?");
						// Add the data to the parameter collection.
						vecParams.Add(value);
						vecTypes.Add((int) DBSQLTypes.VARCHAR);

					}
					// Done with this property, remove it.
					spPropertyBag.Remove(name);
				}
				else
				{
					// remove it if it's non updateable
					spPropertyBag.Remove(propinfoArray[i].strPropName);
				}
			}
			// Build update statement.
			string strBaseSQL = DirPkgSQL.GetQuery("UPDATE_CARD_ROW");
			String SQLstatement = Global.ReplaceTokens(strBaseSQL, 
													        		(bSkipName ? "null" : "?"),
																	strbCols.ToString());
			
			// Create the statement for updating.
			IOKDBCommand spDBStmt = spInternalSession.CreateCommand(SQLstatement);
			
			int n = 0;
			// The name parameter comes first, since the name slot precedes the column list in the
			// template.
			if (!bSkipName)
			{
				// Don't forget to set the first #Sort parameter. It won't otherwise be set.
				spDBStmt.SetString(n++, sName);
			}
			
			// Set the remaining params.
			for (int i = 0; i < vecParams.GetSize(); i++)
			{
				object param = vecParams.GetElement(i);
				int    type = XPConvert.ToInteger(vecTypes.GetElement(i));
				
				if ((int) DBSQLTypes.DATE == type){
					
					spDBStmt.SetDate(n++, (XPDateTime) param);
				}
				else{
					
					Global.AddParameterToCommand(spDBStmt, param, n++);
				}
			}

			// Lastly set the object id where param.
			spDBStmt.SetInt(n++, lObjectID);
												
			try
			{
				spDBStmt.Execute(vTransContext);
			}
			catch (PTException spE)
			{
				if (spE.GetErrorCode() == - 2147204860)
					throw spE;
				else
					throw new PTException("Failed to update row in PTCards", spE.GetErrorCode());
			}
			spDBStmt = null;
		}
		
		

		public static void InsertCardXML(InternalSession spInternalSession, int lObjectID, IXPPropertyBag spPropertyBag, IOKDBTransaction vTransContext)
		{
			String strXML = spPropertyBag.SaveToXML(0);
			OpenCode.Assert(strXML != null && (strXML.Length != 0));

			int length = strXML.Length;

			// This is the number of "rows" of length 255 that we need to store the XML.
			int numProperties = 1+(length-1)/255;

			// This is the number of "rows" of four properties that we need to store the XML.
			int numRows = 1+(numProperties-1)/4;
			
			// The insert statement is built once and kept in a static field for later calls.
			if (0 == g_sSQL_InsertCardXML.Length)
			{
				XPStringBuilder strnames = new XPStringBuilder("Properties1");
				XPStringBuilder strparams = new XPStringBuilder("?");
				for (int i = 1; i < 4; i++)
				{
					strnames.Append(", Properties").Append(i+1);
					strparams.Append(", ?");
				}
				string strInsertCardXML = DirPkgSQL.GetQuery("INSERT_CARD_XML");
				g_sSQL_InsertCardXML = Global.ReplaceTokens(strInsertCardXML, strnames.ToString(), strparams.ToString());
			}

			int i2 = 0;
			for (int i1 = 0; i1 < numRows; i1++)
			{
				IOKDBCommand spStmt = spInternalSession.CreateCommand(g_sSQL_InsertCardXML);
				spStmt.SetInt(0, lObjectID);
				// Row numbers are 1-based and match the row numbers used by the update and the
				// delete of surplus rows.
				spStmt.SetInt(1, 1+i1);
				int i3 = 0;
				// The chunk index i2 carries over between rows, so row k holds chunks 4k to 4k+3.
				for (; i3 < 4 && i2 < numProperties; i3++, i2++)
				{
					int n1 = i2*255;
					int n2 = (i2+1)*255;
					if (n2 > strXML.Length)
					{
						n2 = strXML.Length;
					}
					spStmt.SetString(2 + i3, XPStringUtility.Substring(strXML, n1, n2));
				}
				// Unused slots in the last row get a single space, not null.
				for (; i3 < 4; i3++)
				{
					spStmt.SetString(2 + i3, " ");
				}
				spStmt.Execute(vTransContext);
			}
		}


		public static void UpdateCardXML(InternalSession spInternalSession, int lObjectID, IXPPropertyBag spPropertyBag, string bstrOldXML, IOKDBTransaction vTransContext)
		{
			String strXML = spPropertyBag.SaveToXML(0);
			OpenCode.Assert(strXML != null && (strXML.Length != 0));

			String oldXML = bstrOldXML;
			OpenCode.Assert(oldXML != null && (oldXML.Length != 0));

			// An unchanged XML string causes no database writes.
			if (0 == (XPStringUtility.Compare(strXML, oldXML)))
			{
				logger.Info("PTCatalog::UpdateCardXML. ObjectID " + lObjectID + " update skipped, no xml change");
				return;
			}

			int len = oldXML.Length;

			// This is the number of "rows" of length 255 that we need to store the XML.
			int propertyCount = 1+(len-1)/255;

			// This is the number of "rows" of four properties that we need to store the XML.
			int oldRows = 1+(propertyCount-1)/4;

			// The old row count must stay below MAX_PTCARD_PROPERTY_ROWS.
			OpenCode.Assert(oldRows > 0 && oldRows < MAX_PTCARD_PROPERTY_ROWS);

			// Length of the NEW XML.
			int newPropertyCount = strXML.Length;

			// This is the number of "rows" of length 255 that we need to store the NEW XML.
			propertyCount = 1+(newPropertyCount-1)/255;

			// This is the number of "rows" of four properties that we need to store the NEW XML.
			int newRows = 1+(propertyCount-1)/4;

			int rowsToUpdate = 0;
			int rowsPlusOneToUpdate = 0;
			int rowsMinusOneToUpdate = 0;

			// Equal counts update in place; fewer new rows update the first newRows rows and
			// delete the rest; more new rows update the old rows and insert the extra ones.
			if (newRows == oldRows)
			{
				rowsToUpdate = newRows;
			}
			// The storage requirements have shrunk. The card previously needed more space. This is rare.
			else if (newRows < oldRows)
			{
				rowsToUpdate = newRows;
				// This value is passed on as the row-number limit: stored rows numbered above it
				// are deleted.
				rowsMinusOneToUpdate = newRows;
			}
			// The storage requirements have increased. (The card never needed more space). This is common.
			else
			{
				rowsToUpdate = oldRows;
				rowsPlusOneToUpdate = newRows - rowsToUpdate;
			}
			logger.Debug("Catalog::UpdateCardXML. ObjectID " + lObjectID 
				+ ", new rows " + newRows + ", old rows " + oldRows);
			if (0 == g_sSQL_UpdateCardXML_Insert.Length)
			{
				XPStringBuilder strnames = new XPStringBuilder("Properties1");
				XPStringBuilder strparams = new XPStringBuilder("?");
				XPStringBuilder strupdates = new XPStringBuilder("Properties1 = ?");
				for (int i = 1; i < 4; i++)
				{
					strnames.Append(", Properties").Append(i+1);
					strparams.Append(", ?");
					strupdates.Append(", Properties").Append(i+1).Append(" = ?");
				}
				
				string strInsertCardXML = DirPkgSQL.GetQuery("INSERT_CARD_XML");
				g_sSQL_UpdateCardXML_Insert = Global.ReplaceTokens(strInsertCardXML, strnames.ToString(), strparams.ToString());
				strInsertCardXML = DirPkgSQL.GetQuery("UPDATE_CARD_XML");
				g_sSQL_UpdateCardXML_Update = Global.ReplaceTokens(strInsertCardXML, strupdates.ToString());
			}
			int nprops = 0;

			int n0 = 0;
			// propertyCount now holds the chunk count of the new XML, so chunks continue where the
			// update loop stops and go into the inserted rows.
			for (int i0 = 0; i0 < rowsToUpdate; i0++)
			{
				IOKDBCommand spStmt = spInternalSession.CreateCommand(g_sSQL_UpdateCardXML_Update);
				int n1 = 0;
				for (; n1 < 4 && nprops < propertyCount; n1++, nprops++)
				{
					int n2 = nprops*255;
					int n3 = (nprops+1)*255;
					string val;
					if (n3 > strXML.Length)
					{
						val = XPStringUtility.Substring(strXML, n2);
					}
					else
					{
						val = XPStringUtility.Substring(strXML, n2, n3);
					}
					spStmt.SetString(n1, val);
				}
				// Padding only happens in the last row of the new XML, so no inserted rows can
				// follow it; the assert checks this.
				for (; n1 < 4; n1++)
				{
					spStmt.SetString(n1, " ");
					OpenCode.Assert(0 == rowsPlusOneToUpdate);
				}
				spStmt.SetInt(4, lObjectID);
				spStmt.SetInt(5, 1+i0);
				int n4 = spStmt.Execute(vTransContext);
				// Each updated row must already exist.
				OpenCode.Assert(0 < n4);
			}

			int i1;
			for (i1 = rowsToUpdate; i1 < rowsToUpdate + rowsPlusOneToUpdate; i1++)
			{
				IOKDBCommand spStmt = spInternalSession.CreateCommand(g_sSQL_UpdateCardXML_Insert);
				spStmt.SetInt(0, lObjectID);
				spStmt.SetInt(1, i1+1);
				int n1 = 0;
				for (; n1 < 4 && nprops < propertyCount; n1++, nprops++)
				{
					int n2 = nprops*255;
					int n3 = (nprops+1)*255;
					string val = null;
					if (n3 > strXML.Length)
					{
						val = XPStringUtility.Substring(strXML, n2);
					}
					else
					{
						val = XPStringUtility.Substring(strXML, n2, n3);
					}
					spStmt.SetString(2+n1, val);
				}
				for (; n1 < 4; n1++)
				{
					spStmt.SetString(2+n1, " ");
				}
				int n = spStmt.Execute(vTransContext);
				OpenCode.Assert(1 == n);
			}

			// Deletion comes after the updates and must remove at least one row.
			if (rowsMinusOneToUpdate > 0)
			{
				i1 = DeleteCardPageRangeGreaterThanXML(spInternalSession, lObjectID, rowsMinusOneToUpdate, vTransContext);
				OpenCode.Assert(i1 > 0);
			}
}


		public static int GetFolderAncestors(InternalSession spInternalSession, int lFolderID, XPArrayList arParentFolders)
		{
			// The list is cleared first; the return value is the stored depth of the folder.
			arParentFolders.Clear();
			string strBaseSQL = DirPkgSQL.GetQuery("SELECT_FOLDER_ID_PATH");
			
			// Create the statement for fetching the folder's ancestors
			IOKDBCursor spDBStmt = spInternalSession.CreateCursor(strBaseSQL);
			spDBStmt.SetInt(0, lFolderID);
			
			IOKDBResultSet spResults = spDBStmt.Open(1); // Fetch one row
			int lLevels = 0;
			IOKDBRow spRow = spResults.GetRow(0);
			if (null != spRow)
			{
				int lDepth = spRow.GetInt("FolderLevel");

				lLevels = lDepth;
				// Levels 1 to depth-1 are added, so the folder itself is left out and only its
				// ancestors are returned.
				for (int l = 1; l < lDepth; l ++)
				{
					string strIDAtLevel = (String.Concat("IDAtLevel", (String.Concat("", (l))))); 
					int lFolderAtLevelID = spRow.GetInt(strIDAtLevel);
					arParentFolders.Add(lFolderAtLevelID);
				}
			}
			return lLevels;
		}
		
		

		public virtual void  StoreFolder(IPTFolder pIPTFolder, bool bNameChanged)
		{
			bool bNewCopy = false;
										
			IPTFolder spIPTFolder = pIPTFolder;
			IPTServerContext spIPTServerContext = pIPTFolder;

			int lObjectID;
			// Conflict resolution is controlled by server context setting 1.
			bool bResolveConflicts = (0 != spIPTServerContext.GetServerContextSettings(1));
			// You shouldn't be able to store a folder unless you request special permissions
			int nLockState = spIPTServerContext.GetLockState();

			// The folder must be locked before it is stored; the SY_LOCKED state means a new
			// folder that needs an id.
			OpenCode.Assert((int) PT_LOCKSTATES.PT_UNLOCKED != nLockState);
			if ((int)PT_LOCKSTATES.PT_NEWLYCREATED == nLockState)
			{
				lObjectID = spIPTServerContext.GetObjectID();
				if (lObjectID == 0)
				{
					lObjectID = m_InternalSession.GenerateObjectID(PT_CLASSIDS.PT_CATALOGFOLDER_ID);
					spIPTServerContext.SetObjectID(lObjectID);
				}
				PTCatalogCommon.LockAndVerify(spIPTServerContext);
				bNewCopy = true;
			}
			else
			{
				lObjectID = spIPTServerContext.GetObjectID();
				bNewCopy = false;
			}
			string sFolderName = spIPTFolder.GetName();

			IXPPropertyBag spPropertyBag = PortalObjectsFactory.CreatePropertyBag();
			IPTPersist spIPTPersist = (IPTPersist) pIPTFolder;
			spIPTPersist.Save(spPropertyBag);

			// This second property bag is for the edit event later on
			IXPPropertyBag spPreSaveEditPropertyBag = spPropertyBag.Clone();

			int lTrimmedPathLength = spIPTFolder.GetSettings(65536);
			bool bAncestorPermissionRemoved = 0 != lTrimmedPathLength;
													 
			string sstrPath;
			XPArrayList arParentFolderIDs = new XPArrayList();
			XPArrayList arAncestors = new XPArrayList();
			
			int lParentFolderID = 0;
			int lLevel = 1;
			
			// Ids below 100 keep parent 0 and level 1.
			if (lObjectID >= 100 && !bAncestorPermissionRemoved)
			{					
				lParentFolderID = spIPTFolder.GetParentFolderID();	// Needed later for MoveFolder
				

				try
				{
					// Without ancestor permission to the parent we must do getfolderidpath on the parents
					lLevel = PTCatalog.GetFolderAncestors(m_InternalSession, lParentFolderID, arAncestors);
				}
				catch (PTException)
				{
					ThrowException("Error getting ancestors when storing folder \"" + sFolderName + "\" id " + lObjectID, - 2147205120);
				}
				// Add the parent to the list of Ancestors for this folder
				arAncestors.Add(lParentFolderID);
				lLevel++;
			}
			else if (lObjectID >= 100)	// Built in folders are all top-level
			{
				lParentFolderID = spIPTFolder.GetParentFolderID();	// Needed later for MoveFolder
				lLevel = 1;
			}
			
			// These are the FolderIDPath operations
			m_InternalSession.AuditMsg(PT_CLASSIDS.PT_CATALOGFOLDER_ID, lObjectID, sFolderName, (int) PT_AUDIT_TYPES.PT_AUDIT_OBJECT_CHANGE, "Folder '" + sFolderName + "' is being stored.");
			IOKDBTransaction vTransContext = null;
			try
			{
			vTransContext = m_InternalSession.BeginTrans();
			
			bool bFolderRowUpdated = false;
			if (bNewCopy)
			{
				// insert card object id into table only
				bool bFolderRowInserted = true;

				bool bInsertedFolder = false;
				String sName = spIPTFolder.GetName();
				String sRenamed = sName;
				spPropertyBag.Write("ParentFolderID", lParentFolderID);
				
				if (bResolveConflicts)
				{
					int i;
					// Up to 10 inserts are tried; each failure restores the bag from a backup and
					// writes a unique sibling name.
					for (i = 0; !bInsertedFolder && i < 10; ++i)
					{
						IXPPropertyBag spBackupPropertyBag = spPropertyBag.Clone();
						bFolderRowInserted = InsertFolderRow(lObjectID, spPropertyBag, vTransContext);
						if (!bFolderRowInserted)
						{
							sRenamed = GetUniqueSubfolderName(lParentFolderID, lObjectID, sName, vTransContext);
							spPropertyBag = spBackupPropertyBag.Clone();
							spPropertyBag.Write("Name", sRenamed);
						}
						else
						{
							bInsertedFolder = true;
							spIPTFolder.SetName(sRenamed);
							spPreSaveEditPropertyBag.Write("Name", sRenamed);
						}
					}
					sFolderName = sRenamed;
				}
				else
				{
					bFolderRowInserted = InsertFolderRow(lObjectID, spPropertyBag, vTransContext);
					if (bFolderRowInserted)
						bInsertedFolder = true;
				}
				// Without conflict resolution, a single failed insert is reported here.
				if (!bInsertedFolder)
					ThrowException("Unable to store the folder (possibly rename failure) due to failure in inserting a row into the PTFolders table", - 2147467259);
				
				sstrPath = InsertFolderPathRow(lObjectID, spIPTFolder.GetName(), lParentFolderID, vTransContext);
								
				InsertFolderIDsPathRow(lObjectID, lParentFolderID, vTransContext, arParentFolderIDs);
				
				// put folder into index-queue
				if (!bAncestorPermissionRemoved)
				{	
					InsertIndexingStatusRow(m_InternalSession, PT_CLASSIDS.PT_CATALOGFOLDER_ID, lObjectID, (int) PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DIRTY, vTransContext);
				}
			}


			else
			{
				sstrPath = spIPTFolder.GetPath();
				if (bNameChanged)
				{
					bool bUpdatedFolderRow = false;
					bFolderRowUpdated = true;
					
					String sRenamed = spIPTFolder.GetName();
					String sName = sRenamed;

					int i;
					for (i = 0; !bUpdatedFolderRow && i < 10; ++i)
					{
						IXPPropertyBag spBackupPropertyBag = spPropertyBag.Clone();
						bFolderRowUpdated = UpdateFolderRow(lObjectID, spPropertyBag, vTransContext);
						if (!bFolderRowUpdated)
						{
							sRenamed = GetUniqueSubfolderName(lParentFolderID, lObjectID, sName, vTransContext);
							spPropertyBag = spBackupPropertyBag.Clone();
							spPropertyBag.Write("Name", sRenamed);
						}
						else
						{
							bUpdatedFolderRow = true;
							spIPTFolder.SetName(sRenamed);
							spPreSaveEditPropertyBag.Write("Name", sRenamed);
						}
					}
					if (!bUpdatedFolderRow)
						ThrowException("Error while attempting to update the name of the folder being stored", - 2147467259);

					// Current path has to change when name has been changed.
					// Get correct paths for this and all child folders.						
					string strBaseSQL = DirPkgSQL.GetQuery("STORE_FOLDER_UPDATE_FOLDER_PATHS");
					// The level fills both tokens so the path segment at this depth is replaced
					// for this folder and all its descendants.
					strBaseSQL = Global.ReplaceTokens(strBaseSQL, lLevel, lLevel);
					
					// Create the statement for fetching the folder's children folders
					IOKDBCommand spDBStmt = m_InternalSession.CreateCommand(strBaseSQL);
					spDBStmt.SetString(0, ("\\" + spIPTFolder.GetName()));
					spDBStmt.SetInt(1, lObjectID);
					spDBStmt.Execute(vTransContext);
				}								
				else
				{
					// Don't ever change the stored name of a folder in this case.
					spPropertyBag.Remove("Name");
					UpdateFolderRow(lObjectID, spPropertyBag, vTransContext);
				}

			}
			IPTAccessList spIPTCardACL;
			
			spIPTCardACL = spIPTServerContext.GetACL();

			// Store ACL
			IPTPersist pAclPer = (IPTPersist) spIPTCardACL;
			bool bACLChanged = pAclPer.GetDirty();
			// An existing folder has its ACL replaced by deleting and reinserting it; a new folder
			// only gets an insert.
			if (bACLChanged && false == bNewCopy)
				DeleteACL(m_InternalSession, PT_CLASSIDS.PT_CATALOGFOLDER_ID, lObjectID, vTransContext);
			if (bACLChanged || bNewCopy)
				InsertACL(m_InternalSession, PT_CLASSIDS.PT_CATALOGFOLDER_ID, lObjectID, spIPTCardACL, vTransContext);
			PTAccessList.AuditACL(m_InternalSession, spIPTCardACL, PT_CLASSIDS.PT_CATALOGFOLDER_ID, lObjectID, sFolderName);

				
			if (false == bAncestorPermissionRemoved && false == bNewCopy)
			{
				// Update the indexing bits on this object and all children
				if (bFolderRowUpdated)
				{
					// A renamed folder marks its whole branch for reindexing, because the paths of
					// descendants change.
					SetBranchIndexingStatus(lObjectID, lLevel, (int) PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_DIRTY, vTransContext);
				}
				else if (bACLChanged)
				{
					// Here we need to dirty the folder (and folder contents in full text index)
					DirtyFolderContents(lObjectID, vTransContext);
				}
			}


			IPTMigratable spIPTMigratable = (IPTMigratable) spIPTFolder;
			PTMigrationManager.AddObjectUUID(m_InternalSession, vTransContext, PT_CLASSIDS.PT_CATALOGFOLDER_ID, lObjectID, spIPTMigratable.GetObjectUUID(), bNewCopy);
			}//try block
			catch(Exception e)
			{
				// Any failure rolls back the whole transaction, covering folder rows, paths, ACL
				// and UUID.
				m_InternalSession.RollbackTrans(vTransContext);
				//Convert it to a PTException ,"XPException.GetInstance((Exception)e)" would check whether the exception is a PTException instance ,if it's a PTException object it returns e without conversion.  
				throw XPException.GetInstance(e);
			}//catch block
			m_InternalSession.CommitTrans(vTransContext);

			// Indexing runs after commit, so an indexing failure does not undo the stored folder.
			if (lObjectID >= 100 && !bAncestorPermissionRemoved && 0 != spIPTFolder.GetSettings(100))
			{
				logger.Info("PTCatalog::StoreFolder- updating property search index for folder {0}", lObjectID);

				spPreSaveEditPropertyBag.Write("PATH", sstrPath);
				
				int[] pvsaFolderIDs = ToIntArray(arAncestors);

				IPTIndexer iptIndexer = m_InternalSession.GetSession().GetSearchFactory().createIndexer();
				iptIndexer.IndexFolder(lObjectID, spPreSaveEditPropertyBag, spIPTServerContext.GetACL(), pvsaFolderIDs);
				iptIndexer.CommitAll();

				// Set the indexing status to 0 (i.e. indexed) to stay consistent with the indexing queue.
				XPDateTime lastIndexed = new XPDateTime();
				logger.Info("Catalog: updating indexing status for folder " + lObjectID + " to status = " + 0 + ", lastindexed = " + lastIndexed.ToString());
				
				// The status is set to up to date after the direct index, so the queue does not
				// index the folder again.
				UpdateIndexingStatusEx(m_InternalSession, PT_CLASSIDS.PT_CATALOGFOLDER_ID, lObjectID, (int) PT_CATALOGOBJ_STATUS.PT_CATALOGOBJ_CLEAN, lastIndexed, null);

			}
			spIPTPersist.SetDirty(false);
		}



		public static void CullFolders(InternalSession spInternalSession, XPArrayList arFolderIDs, XPArrayList arFolderIDsAllowWrite, XPArrayList arFolderIDsAllowApprove)
		{	
			int lLeft = arFolderIDs.GetSize();
			int lCheckedCount = 0;

			// process the folders in blocks of 255 folderIDs to avoid 
			// generating SQL statements with too many parameters
			while(lLeft > 0)
			{
				// Ids are processed in blocks of at most 255; 600 ids run as blocks of 255, 255
				// and 90.
				int lBlockSize = ((lLeft > 255) ? 255 : lLeft);
				lLeft -= lBlockSize;

				// Determine which folders the user can edit or approve
				// note that query returns the values sorted in ascending order
				// get the query token
				string strBaseSQL = DirPkgSQL.GetQuery("SELECT_FOLDERIDS_WR_PERMS");
				string strSql = Global.ReplaceTokens(strBaseSQL, Global.CommaSeparatedParamList(lBlockSize), 7);

				IOKDBCursor spCursor = spInternalSession.CreateCursor(strSql);

				int n;
				for (n = 0; n < lBlockSize; ++n, ++lCheckedCount)
				{
					spCursor.SetInt(n, XPConvert.ToInteger(arFolderIDs.GetElement(lCheckedCount)));
				}
				// The user id comes after the folder ids in the parameter list.
				spCursor.SetInt(n, (int) spInternalSession.GetSessionInfo().GetCurrentUserID());
		
				IOKDBResultSet spResults = spCursor.Open(- 1);
				int lRowCount = spResults.GetNumRows();
				for (int l = 0 ; l < lRowCount ; l ++)
				{
					IOKDBRow spRow = spResults.GetRow(l);
					int lTempFolderID = (int) spRow.GetInt("ObjectID");
					int lAccessLevel = (int) spRow.GetInt("AccessLevel");
					
					// Only WRITE and APPROVE rows are expected; anything else fails the assert.
					if (lAccessLevel == (int) PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT)
						arFolderIDsAllowWrite.Add(lTempFolderID);
					else
					{
						OpenCode.Assert(lAccessLevel == (int) PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN);
						arFolderIDsAllowApprove.Add(lTempFolderID);
					}
				}
			}
		}



		public static void QueryCardAncestors(InternalSession spInternalSession, int lObjectID, XPArrayList pvsaAncestors)
		{
			string strBaseSQL = DirPkgSQL.GetQuery("QUERY_CARD_ANCESTORS");
			
			// Create the statement for fetching the folder's ancestors
			IOKDBCursor spDBStmt = spInternalSession.CreateCursor(strBaseSQL);
			spDBStmt.SetInt(0, lObjectID);
			
			IOKDBResultSet spResults = spDBStmt.Open( - 1);

			int n, m;
			int lRows = spResults.GetNumRows();
			for (n = 0; n < lRows; n++)
			{
				IOKDBRow spRow = spResults.GetRow(n);
				int lDepth = spRow.GetInt("FolderLevel");
				
				// Process the results as the original procedure did...
				for (m = 1; m <= lDepth; m++)
				{
					string strIDAtLevel = (String.Concat("IDAtLevel", (String.Concat("", (m)))));
					int nFolderAtLevelID = spRow.GetInt(strIDAtLevel);
					
					//	If processing the last entry, append a minus sign.
					if (m == lDepth)
					{
						nFolderAtLevelID =  - nFolderAtLevelID;
					}
					pvsaAncestors.Add(nFolderAtLevelID);
				}
			}
		}



		/// <summary>
		/// This version of the function does not build a SafeArray as before
		/// </summary>
		public virtual void  StoreCard(PTCard spCard)
		{
			IPTPersist pCardPer = (IPTPersist) spCard;			

			PTCardBulkSubmitResult result = m_crawlUtils.SubmitSingleCard(spCard);

			// auditing
			IPTServerContext spIPTServerContext = spCard;
			if (null != spIPTServerContext)
				m_InternalSession.AuditMsg(PT_CLASSIDS.PT_CATALOGCARD_ID, spIPTServerContext.GetObjectID(), spCard.GetName(), (int) PT_AUDIT_TYPES.PT_AUDIT_OBJECT_CHANGE, "Card '" + spCard.GetName() + "' is being stored.");

			// process the returned status
			if (1 != result.Code())
			{
				if (2 == result.Code())
					ThrowException("A card serialization error caused card storage to fail: " + result.Description(), -2147204349);
				else
					ThrowException("Failed to store card: " + result.Description(), -2147467259);
			}
			
			// just let this guy know, but there is nothing else to be done without transaction inconsistency
			if (0 < result.numCardsWithFullTextIndexingFailure)
			{
				logger.Info("Card has been stored and indexed, but the fulltext will not be available for search.");
			}
			
			pCardPer.SetDirty(false);
			
			return;
			
		}


	}
}
