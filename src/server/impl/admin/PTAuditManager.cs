/*
 * Builds and runs SQL queries over stored audit messages, deletes old messages and old archive log
 * files, and reads or writes the audit settings kept as server config parameters 16 to 19. Both
 * query methods turn a property-id bit mask into a select list through a static schema table, fill
 * a stored SQL template once per selected audit type or object, join the copies with UNION ALL,
 * and bind the same parameters again for each copy. Every public instance method logs a failure
 * with its arguments and rethrows it wrapped in an XPException. The on/off switches and
 * ShouldAuditMessageOfType share parameter 16 as a bit mask of enabled audit types.
 */
using System;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.admin
{

	/// <summary>
	/// This class contains all server auditing activities. This includes querying, discarding,
	/// archiving, and setting the turning parameters in the server config setting.
	/// </summary>
	public class PTAuditManager: PTBase,IPTAuditManager,IPTUnknown
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTAuditManager));	
		/// <summary>
		/// Session used for every cursor, command and config parameter call; it is fixed by the
		/// constructor and never replaced.
		/// </summary>
		private InternalSession m_InternalSession;
		/// <summary>
		/// DeleteFilesOlderThan only touches files whose names start with this prefix, trailing
		/// space included, and end with LOGFILE_EXT.
		/// </summary>
		public const string LOGFILE_PREFIX = "audit ";
		public const string LOGFILE_EXT = ".log";
		/// <summary>
		/// Loop bound for every scan of g_PTAuditMsgsSchema, so it must stay equal to that array's
		/// length of ten entries.
		/// </summary>
		private static int g_lNumColsInSchema = 10;
		/// <summary>
		/// Audit type bits tested against a caller's mask, in this order, when the mask is not -1;
		/// bits outside these six are ignored.
		/// </summary>
		private static int[] g_arrAuditTypes = new int[]{1, 2, 4, 8, 16, 32};
		/// <summary>
		/// One schema row: the property-id bit a caller sets in a mask or names in a filter, the
		/// qualified SQL column it selects, and the value's type.
		/// </summary>
		private class AuditMsgsPropInfo
		{
			public int nPropID;
			public string pszColumn;
			public System.Type vtPropType;

			public AuditMsgsPropInfo(int PropID, string Column, System.Type PropType)
			{
				nPropID = PropID;
				pszColumn = Column;
				vtPropType = PropType;
			}
		}

		/// <summary>
		/// Row order fixes the order of columns in the select list and of the prop ids handed to
		/// PTQueryResult, so both stay aligned.
		/// </summary>
		private static PTAuditManager.AuditMsgsPropInfo [] g_PTAuditMsgsSchema = new PTAuditManager.AuditMsgsPropInfo [] {
													 new PTAuditManager.AuditMsgsPropInfo(2,			"am.ClassID",		Global.INTEGER_CLASS),
													 new PTAuditManager.AuditMsgsPropInfo(8388608,		"cd.Description",	typeof(string)),
													 new PTAuditManager.AuditMsgsPropInfo(1,			"am.ObjectID",		Global.INTEGER_CLASS),
													 new PTAuditManager.AuditMsgsPropInfo(4194304,	"am.Name",		typeof(string)),
													 new PTAuditManager.AuditMsgsPropInfo(1048576,		"am.UserID",		Global.INTEGER_CLASS),
													 new PTAuditManager.AuditMsgsPropInfo(2097152,	"us.Name",		typeof(string)),
													 new PTAuditManager.AuditMsgsPropInfo(65536,	"am.ServerName",	typeof(string)),
													 new PTAuditManager.AuditMsgsPropInfo(131072,	"am.AuditMsgType",	Global.INTEGER_CLASS),
													 new PTAuditManager.AuditMsgsPropInfo(262144,	"am.AuditMsgTime",	typeof(XPDateTime)),
													 new PTAuditManager.AuditMsgsPropInfo(524288,"am.AuditMsgContent",	typeof(string))
												 };

		/// <summary>
		/// A query filter must have exactly this many rows: prop ids, operators and values.
		/// </summary>
		private static int g_lNumColsInQueryFilter = 3;
		public PTAuditManager(InternalSession session)
		{
			m_InternalSession = session;
		}

 
		/// <summary>
		/// Builds the select list, the filter clause and one SELECT per requested audit type, then
		/// binds parameters and returns the page of rows starting after lSkipMsgs, at most lNumMsgs
		/// long.
		/// </summary>
		public virtual IPTQueryResult QueryAuditMsgs(int lPropIDMask, int lAuditTypeMask, int lSkipMsgs, int lNumMsgs, object[][] vQueryFilter, int sortVal)
		{			
			try
			{
				// From the PropID Mask, determine the schema
				XPArrayList arPropIDs = new XPArrayList();
				XPArrayList arColumns = new XPArrayList();
				ParsePropIDMaskAndGetSchema(lPropIDMask, arPropIDs, arColumns);
				// A non-zero mask must match at least one schema bit; a zero mask leaves the
				// select list empty.
				OpenCode.Assert(arColumns.GetSize() > 0 || lPropIDMask == 0); //bug 99875

				string strSelectList = "";
				if (lPropIDMask != 0)
				{
					strSelectList = ((string) arColumns.GetElement(0));
				}
				// Joins columns with commas in schema order, e.g. mask 3 gives
				// "am.ClassID,am.ObjectID".
				for (int iSchema = 1; iSchema < arColumns.GetSize(); iSchema++)
				{
					string strTmp = "," + ((string) arColumns.GetElement(iSchema));
					strSelectList += strTmp;
				}

				// From the query filter, parse to find the Where clause
				XPArrayList arADOParams = new XPArrayList();
				string strQueryFilter = ParseQueryFilter(vQueryFilter, arADOParams);
				// A non-empty filter gets an "AND " prefix; an empty one stays empty and adds
				// nothing to the template.
				if ((strQueryFilter.Length != 0
                     || !XPStringUtility.EqualsIgnoreCase("", strQueryFilter)))
				{
					strQueryFilter = "AND " + strQueryFilter;
				}
				//[Bug:84558] Updated queries are in the resource file.
				int lNumberOfSelectStatements;
				XPStringBuilder strbuf = new XPStringBuilder();
				//Query for all audit messages				
				if (lAuditTypeMask == -1)
				{
					// For mask -1 the audit-type slot of the template is filled with an empty
					// string, so all types are returned by one SELECT.
					strbuf.Append((string) Global.ReplaceTokens(
                                            AdminPkgSQL.GetQuery("AUDITING_QUERY_AUDIT"), 
                                            strSelectList, strQueryFilter, "")); 
					lNumberOfSelectStatements = 1;
				}
				else
				{
					/*
					* The idea here is to build up a bunch of queries joined together
					* with UNION ALL operators. Joining them this way allows for easy
					* parameterization of ADO calls because the parameters can just be
					* appended to the list if the same query was used multiple 
					* (lNumberOfSelectStatements) times. If UNION was used instead of
					* UNION ALL, this would not be possible.
					*/
					lNumberOfSelectStatements = 0;

					//Build "Select" query for each applicable audit message type					
					for (int iAuditTypes = 0; iAuditTypes < g_arrAuditTypes.Length; iAuditTypes++)
					{
						// E.g. mask 5 matches types 1 and 4 and yields two SELECTs joined by UNION
						// ALL, ending in "AND am.AuditMsgType = 1" and "= 4".
						int lAuditType = g_arrAuditTypes[iAuditTypes];
						if ((lAuditTypeMask & lAuditType) != 0)
						{
							if (lNumberOfSelectStatements > 0)
							{
								//add tokens for UNION to previous query
								strbuf.Append(" UNION ALL ");
							}
							//add select statement to buffer, tokenizing first
							string strAuditType = "AND am.AuditMsgType = " + lAuditType;
							string strTokenized = (string) Global.ReplaceTokens(
                                AdminPkgSQL.GetQuery("AUDITING_QUERY_AUDIT"), 
                                strSelectList, strQueryFilter, strAuditType);
							strbuf.Append(strTokenized);
							lNumberOfSelectStatements++;
						}
					}
				}
				// sortVal 0 or 10 sorts newest first; any other value sorts oldest first.
				if (sortVal == 10 || sortVal == 0)  // Bug 130134
				{
					strbuf.Append(" ORDER BY AuditMsgTime DESC");
				}
				else
				{
					strbuf.Append(" ORDER BY AuditMsgTime ASC");
				}

				//get the result set
                IOKDBCursor cursor = ((InternalSession)m_InternalSession).CreateCursor(strbuf.ToString());
				// Each SELECT copy holds the same filter placeholders, so the filter values are
				// bound once per copy.
				int lADOParams = arADOParams.GetSize();
				//loop through all select statements
				for (int i = 0 ; i < lNumberOfSelectStatements ; i++)
				{
					//loop through query filter params
					for (int j = 0 ; j < lADOParams ; j++)
					{
						// Index is copy number times parameter count plus position; with 2 filter
						// values and 3 copies the indexes run 0,1 then 2,3 then 4,5.
						Global.AddParameterToCursor(cursor, arADOParams.GetElement(j), (lADOParams * i) + j); //index parameters properly
					}
				}
				// The cursor returns at most lNumMsgs rows after skipping lSkipMsgs.
				IOKDBResultSet rs = cursor.Open(lNumMsgs, lSkipMsgs);

                object[][] result = Global.InvertToPortalResultSet(rs);
			
				// Prop ids are passed in the same schema order as the selected columns, so each id
				// labels its column.
				IPTQueryResult qr = new PTQueryResult(Global.ConvertToIntArray(arPropIDs), result);
				return qr;
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex,
                                            "PTAuditManager.QueryAuditMsgs", "lPropIDMask", lPropIDMask, 
                                            "lAuditTypeMask", lAuditTypeMask, "lSkipMsgs", lSkipMsgs, 
                                            "lNumMsgs", lNumMsgs, "vQueryFilter", vQueryFilter, "sortVal", sortVal);
                logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		/// <summary>
		/// Deletes audit messages older than dtCutoffMsgTime, either all types at once (mask -1) or
		/// one DELETE per matching type bit, sums the row counts, then removes archive files last
		/// modified at or before dtCutoffMsgTimeLog.
		/// </summary>
		public virtual int DiscardOldAuditMsgs(int lAuditTypeMask, XPDateTime dtCutoffMsgTime, XPDateTime dtCutoffMsgTimeLog)
		{
			try
			{
				// A zero mask returns 0 with no database change and no file deletion.
				if (lAuditTypeMask == 0)
				{
					return 0;
				}
				int lDeletedMsgCount = 0;
				IOKDBCommand command;
				if (lAuditTypeMask == -1)
				{
					command = m_InternalSession.CreateCommand(
						Global.ReplaceTokens(AdminPkgSQL.GetQuery("AUDITING_DELETE_OLD_MESSAGES"), ""));
					// Parameter 0 of the delete template is the cutoff time; each command binds it
					// the same way.
					command.SetDate(0, dtCutoffMsgTime);
					lDeletedMsgCount = command.Execute();
				}
				else
				{
					for (int iAuditTypes = 0; iAuditTypes < g_arrAuditTypes.Length; iAuditTypes++)
					{
						int lAuditType = g_arrAuditTypes[iAuditTypes];
						if ((lAuditTypeMask & lAuditType) != 0)
						{
							command = m_InternalSession.CreateCommand(
								Global.ReplaceTokens(AdminPkgSQL.GetQuery("AUDITING_DELETE_OLD_MESSAGES"), " AND AuditMsgType = " + lAuditType));
							command.SetDate(0, dtCutoffMsgTime);
							lDeletedMsgCount += command.Execute();
						}
					}
				}
				// Runs only after every DELETE succeeds; if one throws, no archive files are
				// removed.
				DeleteFilesOlderThan(GetArchivePath(), dtCutoffMsgTimeLog);
				return lDeletedMsgCount;

			}
			catch (Exception ex)
			{
                String strErrorFullText = Global.DescribeFuncForError(ex,
                                            "PTAuditManager.DiscardOldAuditMsgs", "lAuditTypeMask", lAuditTypeMask,
                                            "dtCutoffMsgTime", dtCutoffMsgTime, "dtCutoffMsgTimeLog", dtCutoffMsgTimeLog);
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		/// <summary>
		/// Returns audit rows for the given objects of class lClassID, newest first, using one
		/// SELECT for a single object or one per object joined by UNION ALL.
		/// </summary>
		public virtual IPTQueryResult QueryChangedHistory(
			int lPropIDMask, int lAuditTypeMask, int lClassID,
			int[] arObjectIDs, int lSkipMsgs, int lNumMsgs)
		{
			try
			{
				// From the PropID Mask, determine the schema
				XPArrayList arPropIDs = new XPArrayList();
				XPArrayList arColumns = new XPArrayList();
				ParsePropIDMaskAndGetSchema(lPropIDMask, arPropIDs, arColumns);
				OpenCode.Assert(arColumns.GetSize() > 0 || lPropIDMask == 0); //bug 99875
				string strSelectList = "";
				if (lPropIDMask != 0)
				{
					strSelectList = XPConvert.ToString(arColumns.GetElement(0));
				}
				for (int iSchema = 1; iSchema < arColumns.GetSize(); iSchema++)
				{
					string strTmp = "," + ((string) arColumns.GetElement(iSchema));
					strSelectList += strTmp;
				}

				//We don't need auditmsgtype here
				int lNumberOfSelectStatements;
				XPStringBuilder strbuf = new XPStringBuilder();

				// With one object the loop below still runs once and binds arObjectIDs[0].
				if (arObjectIDs.Length == 1)
				{
					strbuf.Append(Global.ReplaceTokens(
                                    AdminPkgSQL.GetQuery("AUDITING_QUERY_CHANGED_HISTORY"), strSelectList));
					lNumberOfSelectStatements = 1;
				}
				else
				{
					lNumberOfSelectStatements = 0;
					//Build "Select" query for each requested object
					for (int iObjectIDs = 0; iObjectIDs < arObjectIDs.Length; iObjectIDs++)
					{
						if ((lNumberOfSelectStatements > 0))
						{
							//add tokens for UNION to previous query
							strbuf.Append(" UNION ALL ");
						}
						strbuf.Append(Global.ReplaceTokens(
                                        AdminPkgSQL.GetQuery("AUDITING_QUERY_CHANGED_HISTORY"), 
                                        strSelectList));
						lNumberOfSelectStatements++;
					}
				}
				strbuf.Append(" ORDER BY AuditMsgTime DESC");

                IOKDBCursor cursor = m_InternalSession.CreateCursor(strbuf.ToString());
				//loop through all select statements
				for (int i = 0 ; i < lNumberOfSelectStatements ; i++)
				{
					// Each SELECT takes two parameters, class id then object id; for objects [5,
					// 9] indexes 0..3 get class, 5, class, 9.
					cursor.SetInt(2 * i, lClassID);
					cursor.SetInt((2 * i) + 1, arObjectIDs[i]);			//index parameters properly
				}
				IOKDBResultSet rs = cursor.Open(lNumMsgs, lSkipMsgs);

                object[][] result = Global.InvertToPortalResultSet(rs);

				// 262144 is the schema's prop id for am.AuditMsgTime, the column the rows are
				// ordered by.
				IPTQueryResult qr = new PTQueryResult(
					Global.ConvertToIntArray(arPropIDs), 262144, result, true);
				return qr;
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex,
                    "PTAuditManager.QueryChangedHistory", "lPropIDMask", lPropIDMask, "lAuditTypeMask", lAuditTypeMask, 
                    "lClassID", lClassID, "arObjectIDs", arObjectIDs, "lSkipMsgs", lSkipMsgs, "lNumMsgs", lNumMsgs);
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		public virtual void TurnOffAuditing()
		{
			try
			{
				// Stores 0 in parameter 16, so ShouldAuditMessageOfType returns false for every
				// type.
				m_InternalSession.EditServerConfigParameter(16, 0);
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, "PTAuditManager.TurnOffAuditing");
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		public virtual void TurnOnAuditing(int lAuditMask)
		{
			try
			{
				// Stores the mask in parameter 16; each set bit enables the matching audit type.
				m_InternalSession.EditServerConfigParameter(16, lAuditMask);
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, 
                                            "PTAuditManager.TurnOnAuditing", "lAuditMask", lAuditMask);
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}

		}

 		/// <summary>
 		/// Sets parameter 16 to 2, which includes type 2 used by the AuditMsg call that records the
 		/// change, then stores 0 with SetServerConfigParameter; the order lets the change itself be
 		/// recorded before auditing stops.
 		/// </summary>
 		public virtual void TurnOffGlobalAuditing()
		{
			try
			{
				TurnOnAuditing(2);
				string strMsg = "Auditing disabled.";
				m_InternalSession.AuditMsg(0, 0, "Audit Manager", 2, strMsg);
				m_InternalSession.SetServerConfigParameter(16, 0);
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, "PTAuditManager.TurnOffGlobalAuditing");
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		/// <summary>
		/// Same sequence as TurnOffGlobalAuditing: set the mask to 2, record the new mask as a type
		/// 2 message, then store lAuditMask.
		/// </summary>
		public virtual void TurnOnGlobalAuditing(int lAuditMask)
		{
			try
			{
				TurnOnAuditing(2);
				string strMsg = "Audit level changed, lAuditMask=" + lAuditMask;
				m_InternalSession.AuditMsg(0, 0, "Audit Manager", 2, strMsg);
				m_InternalSession.SetServerConfigParameter(16, lAuditMask);
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, 
                    "PTAuditManager.TurnOnGlobalAuditing", "lAuditMask", lAuditMask);
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		/// <summary>
		/// Reads parameter 16, the enabled audit types mask, as an integer.
		/// </summary>
		public virtual int GetAuditingState()
		{
			try
			{
				return XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(16));
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, 
                                            "PTAuditManager.GetAuditingState");
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		/// <summary>
		/// Directory that DiscardOldAuditMsgs scans for archive log files, read from parameter 17.
		/// </summary>
		public virtual string GetArchivePath()
		{
			try
			{
				return XPConvert.ToString(m_InternalSession.GetServerConfigParameter(17));
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, "PTAuditManager.GetArchivePath");
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		/// <summary>
		/// Reads parameter 18 as an integer.
		/// </summary>
		public virtual int GetDaysInDB()
		{
			try
			{
				return (XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(18)));
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, "PTAuditManager.GetDaysInDB");
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		/// <summary>
		/// Reads parameter 19 as an integer.
		/// </summary>
		public virtual int GetDaysInArchive()
		{
			try
			{
				return (XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(19)));
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, "PTAuditManager.GetDaysInArchive");
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		public virtual void SetArchivePath(string strArchivePath)
		{
			try
			{
				// Writes parameter 17, the directory later passed to DeleteFilesOlderThan.
				m_InternalSession.SetServerConfigParameter(17, strArchivePath);
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, 
                    "PTAuditManager.SetArchivePath", "strArchivePath", strArchivePath);
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		public virtual void SetDaysInDB(int lDaysInDB)
		{
			try
			{
				// Writes parameter 18.
				m_InternalSession.SetServerConfigParameter(18, lDaysInDB);
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, 
                                            "PTAuditManager.SetDaysInDB", "lDaysInDB", lDaysInDB);
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		public virtual void SetDaysInArchive(int lDaysInArchive)
		{
			try
			{
				// Writes parameter 19.
				m_InternalSession.SetServerConfigParameter(19, lDaysInArchive);
			}
			catch (Exception ex)
			{
				String strErrorFullText = Global.DescribeFuncForError(ex, 
                    "PTAuditManager.SetDaysInArchive", "lDaysInArchive", lDaysInArchive);
				logger.Warn(ex, strErrorFullText);
				throw (XPException.GetInstance(strErrorFullText, ex));
			}
		}

		/// <summary>
		/// True when any bit of nAuditMsgType is set in parameter 16; with state 5, type 4 gives
		/// true and type 2 gives false.
		/// </summary>
		public static bool ShouldAuditMessageOfType(InternalSession spIS, int nAuditMsgType)
		{
			int lAuditingState = XPConvert.ToInteger(spIS.GetServerConfigParameter(16));
			if ((lAuditingState & nAuditMsgType) != 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Delete all the files in a directory whose last modified time is
		/// less than the given time.
		/// </summary>
		/// <param name="strDirectory">directory path of the directory</param>
		/// <param name="dtCutoff">time which is the cutoff time </param>
		private void DeleteFilesOlderThan(string strDirectory, XPDateTime dtCutoff) 
		{
			// Null or empty directory, a failed open and a missing directory are all logged at
			// info level and return without deleting.
			if (strDirectory == null || strDirectory.Equals("")) 
			{
				logger.Info("PTAuditManager::DeleteFilesOlderThan is not deleting any files due to a NULL directory");
				return;
			}

			XPDirectory directory = null;
			//	try to open the directory, if not, return
			try
			{
				directory = new XPDirectory(strDirectory);
			}
			catch (Exception)
			{
				logger.Info("PTAuditManager::DeleteFilesOlderThan is not deleting any files due to a nonexistent directory ("
					+ strDirectory + ")");
				return;
			}

			if (directory == null || !directory.Exists()) 
			{
				logger.Info("PTAuditManager::DeleteFilesOlderThan is not deleting any files due to a nonexistent directory ("
					+ strDirectory + ")");
				return;
			}

			//	loop thru every file
			XPFileSystemObject [] childArray = directory.GetChildren();
			// Each child is cast to XPFile; only non-directories with a matching name are checked
			// by date.
			for (int i=0; i<childArray.Length; i++) 
			{
				XPFile child = (XPFile) childArray[i];
				//delete if good filename && less than time
				if (!child.IsDirectory()) 
				{
					string strLeaf = child.GetName();
					if (XPStringUtility.StartsWith(strLeaf, LOGFILE_PREFIX) && XPStringUtility.EndsWith(strLeaf, LOGFILE_EXT))
						{
							XPDateTime dtLastModified = child.GetLastModifiedTime();
							// The cutoff is inclusive: a file modified exactly at dtCutoff is
							// deleted.
							if (dtLastModified.CompareTo(dtCutoff) <= 0) 
							{
								logger.Info("PTAuditManager::DeleteFilesOlderThan is deleting old file " + strLeaf);
								child.Delete();
							} //else file is younger than cutoff
						} //else, invalid file
				}//else, is directory
			}
		}

		/// <summary>
		/// Parse a query filter to create aSQL WHERE clause and the parameters
		/// for that clause
		/// </summary>
		/// <param name="saQueryFilter">query filter specification, matching
		/// the IPTQueryResult.queryWithFilter() specification</param>
		/// <param name="arADOParams">storage for parameters to be passed into
		/// the ADO commaand/cursor</param>
		/// <remarks> Only properties of the audit message schema are filterable.
		///
		/// following operators supported: equal, not equal, less than, greater than,
		/// less or equal, greater or equal, string contains
		/// </remarks>
		private string ParseQueryFilter(object[][] saQueryFilter, XPArrayList arADOParams)
		{
			string strWhereClause = "";
			// Null input or a filter with no clauses returns an empty clause and adds no
			// parameters.
			if (saQueryFilter == null || saQueryFilter[0].Length == 0)
			{
				return strWhereClause;
			}
			
			// make sure the size of the query filter array is at least 1 row with 3 cols
			int iClausesInQueryFilter = saQueryFilter[0].Length;
			int nColInSchema = saQueryFilter.Length;
			// Only the outer row count is checked; each clause reads index i of rows 0 and 1, and
			// of row 2 unless its operator is 9 or 10.
			if (g_lNumColsInQueryFilter != nColInSchema)
			{
				throw ThrowException("Error in PTAuditManager::ParseQueryFilter: query filters are required to have " 
					+ g_lNumColsInQueryFilter + " columns but instead col = " + nColInSchema, 
					-2147024809);
			}
			for (int iFilterClauses = 0; iFilterClauses < iClausesInQueryFilter; iFilterClauses++)
			{
				int iPropID = XPConvert.ToInteger(saQueryFilter[0][iFilterClauses]);
				int iFilterOp = XPConvert.ToInteger(saQueryFilter[1][iFilterClauses]);
				int iCorresIndexInSchema = 0;
				// Linear search for the schema row whose prop id equals the clause's prop id.
				for (iCorresIndexInSchema = 0; iCorresIndexInSchema < g_lNumColsInSchema; iCorresIndexInSchema++)
				{
					if (g_PTAuditMsgsSchema[iCorresIndexInSchema].nPropID == iPropID)
					{
						break;
					}
				}
				//Bug 110979 
				if (iCorresIndexInSchema == g_lNumColsInSchema)
				{
					throw ThrowException("Error in PTAuditManager::ParseQueryFilter: clause " 
						+ (iFilterClauses + 1) 
						+ " of the query filter contains an invalid column" 
						+ " (propid = " + iPropID + ").", -2147024809);
				}
					
				object oFilterVal=null;
				if (iFilterOp != 10 && iFilterOp != 9)
				{
					oFilterVal = saQueryFilter[2][iFilterClauses];
					
				}

				// figure out the operator
				string strExp;
				switch (iFilterOp)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
						// Operators 1 to 6 produce "column op ?" and pass the value as a bound
						// parameter rather than splicing it into the SQL.
						strExp = g_PTAuditMsgsSchema[iCorresIndexInSchema].pszColumn + " " + GetOperatorString(iFilterOp) + " ?";
						arADOParams.Add(oFilterVal);
						break;
					case 7:
						// Operator 7 needs a string value and wraps it as "%value%", so
						// {4194304},{7},{"foo"} gives "am.Name LIKE ?" with "%foo%".
						OpenCode.Assert(typeof(string) == oFilterVal.GetType());
						string strparam = "%" + oFilterVal + "%";
						strExp = g_PTAuditMsgsSchema[iCorresIndexInSchema].pszColumn + " " + GetOperatorString(iFilterOp) + " ?";
						arADOParams.Add(strparam);
						break;
					default:
						throw ThrowException("Error in PTAuditManager::ParseQueryFilter: filterop (" + iFilterOp 
							+ ") not supported.", -2147024809);
				}

				// build the clause
				if (strWhereClause.Length == 0)
				{
					strWhereClause = strExp;
				}
				else
				{
					strWhereClause = strWhereClause + " AND " + strExp;
				}
			}
			return strWhereClause;
		}

		/// <summary>
		/// Maps operator codes 1 to 7 to SQL comparison text; any other code throws.
		/// </summary>
		private string GetOperatorString(int lFilterOp)
		{
			string strOp;
			switch (lFilterOp)
			{
				case (1):
					strOp = "=";
					break;
				case (2):
					strOp = "<>";
					break;
				case (3):
					strOp = "<";
					break;
				case (4):
					strOp = ">";
					break;
				case (5):
					strOp = "<=";
					break;
				case (6):
					strOp = ">=";
					break;
				case (7):
					strOp = "LIKE";
					break;
				default:
					throw ThrowException("Error in PTAuditManager::GetOperatorStringL does not recognize filterop = " + lFilterOp, 
						-2147024809);
			}
			return strOp;
		}

		/// <summary>
		/// Appends matching prop ids and columns to the two lists in schema order; mask -1 selects
		/// all ten, e.g. mask 1048576|2097152 adds am.UserID then us.Name.
		/// </summary>
		private void ParsePropIDMaskAndGetSchema(int lPropIDMask, XPArrayList arPropIDs, XPArrayList arColumns)
		{
			// Check the bits for each column
			// add the prop id and the column name to arPropIDs and arColumns
			for (int iIndexIntoSchema = 0; iIndexIntoSchema < g_lNumColsInSchema; iIndexIntoSchema++)
			{
				// check the bit        
				if ((lPropIDMask & g_PTAuditMsgsSchema[iIndexIntoSchema].nPropID) != 0
                    || -1 == lPropIDMask)
				{
					arPropIDs.Add(g_PTAuditMsgsSchema[iIndexIntoSchema].nPropID);
					arColumns.Add(g_PTAuditMsgsSchema[iIndexIntoSchema].pszColumn);
				}
			}
		}
	}
}
