/*
 * Upgrades a database to the current schema. Connect must run first: it reads the stored schema
 * version, checks the administrator's name and password against the database, and saves the
 * session and the starting version. QueryParametersRequiredForUpgrade reports which parameters the
 * caller must supply. SetSQLLoggingFile can optionally name a file that receives the SQL
 * statements. PerformUpgrade checks the supplied parameters against the required list and then
 * runs the upgrade path for the starting version. The methods share state through the session, the
 * version code and the two parameter lists.
 */
using System;

using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.admin
{
	public partial class PTUpgradeManager : PTBase, IPTUpgradeManager
	{
		/// <summary>
		/// Passed to every cursor created in this file; 7200 seconds is two hours.
		/// </summary>
		public const int SQL_TIMEOUT_SECS  = 7200;

		/// <summary>
		/// Datatype codes for upgrade parameters; PerformUpgrade checks that a FILEPATH value names
		/// an existing file and, for XML extensions, that the file holds valid XML.
		/// </summary>
		public const int PT_UPGRADE_DATATYPES_STRING		  = 0;
		public const int PT_UPGRADE_DATATYPES_FILEPATH		  = 1;

		public const int COL_DATATYPE_STRING  		= 0;
		public const int COL_DATATYPE_NUMERIC  		= 1;
		public const int COL_DATATYPE_DATE     		= 2;
		public const int COL_DATATYPE_FIXEDWIDTHSTRING	= 3;
		public const int COL_DATATYPE_BLOB			= 4;

		public const int DB_TYPE_BOTH			= 0;

		private const  int		MAX_COLS_TABLE  	= 32;

		private const string	EN_STR	= "'EN'";

		private const string	ASPGP_CLSID = "{964FF751-D588-11D2-BF17-00104B937CE8}";
		private const string	IGP_CLSID = "{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}";

		/// <summary>
		/// Version codes that Connect sets and PerformUpgrade compares with ==; the comparison is
		/// exact because the same constant is both assigned and compared, e.g. "5.01.004" is mapped
		/// to 5.14.
		/// </summary>
		public const double  DB_VERSION_CONSTANT_4_5_WS = 4.5;
		public const double  DB_VERSION_CONSTANT_5_00_002 = 5.0;
		public const double  DB_VERSION_CONSTANT_5_01_004 = 5.14;
		public const double  DB_VERSION_CONSTANT_6_00_000 = 6.0;

		private const int	DB_OBJECT_TYPE_PACKAGE	= 0;
		private const int	DB_OBJECT_TYPE_TRIGGER	= 1;

		public const int	PT_45_ACCESS_NONE = 0;
		public const int	PT_45_ACCESS_READONLY = 1;
		public const int	PT_45_ACCESS_READWRITE = 3;
		public const int	PT_45_ACCESS_READWRITEAPPROVE = 7;
		
		public const int	DEFAULT_SECURITY_MAPPING_INDEX = 0;

		private const string	COLLAB_UPGRADE_XML_KEY = "PTCOLLAB_Upgrade_PTE_loc";
		private const string	COLLAB_MANAGE_PROJECTS_ACTIVITY_URI = "uri://uri.collaboration.dalrilia.com/activity/managecollabprojects";
		private const string	COLLAB_MANAGE_PROJECTS_PORTLET_URL = "project/communityProjects/gadget.jsp";
		private const string	COLLAB_SERVER_ADMINISTRATOR_PORTLET_URL = "admin/gadget.jsp";
		private const int		COLLAB_INTRINSIC_DATASOURCE_ID = 112;
		private const string	PT_PROPBAG_WEB_HEADERS = "PTC_WEB_HDRS";
		private const string	COLLAB_ADDL_DATA_SOURCE_HEADER = "CSP-Gateway-Type: Dalrilia\r\n";

		private static string		g_sSQL_ReadCardXML;
		private static readonly OpenLogger logger;
		private static readonly string[] ms_saXMLFileExtensions;

		/// <summary>
		/// Set by Connect and read by the dispatch near the end of PerformUpgrade.
		/// </summary>
		private double					m_dblVersionUpgradingFrom;
		/// <summary>
		/// Stays null until Connect passes both credential checks;
		/// QueryParametersRequiredForUpgrade and PerformUpgrade both refuse to run while it is
		/// null.
		/// </summary>
		private InternalSession			m_InternalSession;
		private string					m_sAdminPassword;			// password from Admin connect.
		/// <summary>
		/// Filled by SetupRequiredParameters; the supplied list is rebuilt on each PerformUpgrade
		/// call from the caller's array.
		/// </summary>
		private XPArrayList				m_arrRequiredUpgradeParameters;
		private XPArrayList				m_arrSuppliedUpgradeParameters;
		private string					m_sErrorLogFilePath;
		/// <summary>
		/// Reset by Connect; at the end of PerformUpgrade it decides whether the upgrade is
		/// reported as completed with errors.
		/// </summary>
		private bool					m_bErrorsRecorded;

		public static readonly InsertedColInfo[]             InsertedColumns;

		public static readonly DeletedColInfo[]              DeletedColumns;

		public static readonly NewTableInfo[]                NewTables;

		public static readonly NewIndexInfo[]                NewIndices;

		public static readonly ServerConfigInfo[]            ServerConfigMapping;

		public static readonly NewViewInfo[]                 ViewInfo;

		public static readonly DefunctClassInfo[]            arrDefunctClasses;

		public static readonly OracleMaterializationObjectInfo[]  arrOracleMaterializationObjects;

		public static readonly NewTableInfo                  PTVGroupMembershipTable;
		public static readonly NewIndexInfo                  PTVGroupMembershipIndex;

		//
		// Upgrade data.
		//
		public static readonly ClassInfo[] arrClasses;

		public static readonly ObjectNameChangeInfo[]  arrObjNamesChangeInfo;

		public static readonly strSecurityMapping[]  SecurityMappings;

		public static readonly DevicesInfo[]  arrDevices;

		public static readonly ColThatShouldNotBeNull[]  arrColsThatShouldNotBeNull;

		public static readonly AdminFolderInfo[]  arrAdminFolders;

		public static readonly DefunctIndexInfo[]  DefunctIndices;

		public static readonly DefunctTableInfo[]  DefunctTables;

		public static readonly DefunctColInfo[]  DefunctColumns;

		public static readonly DefunctViewInfo[]  DefunctViews;

		public static readonly CollabHelpURLInfo[]  CollabHelpURLs;

	/////////////////////////////////////////////////////////////////////////////
	// Implementation
	
	public virtual void Connect(string sAdminUserName, string sAdminPassword)
	{
			try
			{
				// Cleared first, so if any check below throws, the object is left unconnected and
				// later calls fail their session check.
				m_InternalSession = null;			// clear an already existing session
				m_arrRequiredUpgradeParameters = new XPArrayList();
				m_arrSuppliedUpgradeParameters = new XPArrayList();
				m_sSQLLogFilePath = null;
				m_bErrorsRecorded = false;

				InternalSession isTemp = new InternalSession();

				// Looks up the row keyed "schema version". "5.00.002" maps to 5.0 and "5.01.004"
				// to 5.14. "6.50.000" is rejected as already upgraded, and any other value is
				// rejected as unsupported.
				IOKDBCursor db1 = isTemp.CreateCursor(AdminPkgSQL.GetQuery("UPGRADE_SELECT_SCHEMA_VERSION"), SQL_TIMEOUT_SECS);
				db1.SetString(0, "schema version");
				IOKDBResultSet rs1 = db1.Open(-1);
				if(!rs1.IsEmpty())
				{	
					// get schema version
					IOKDBRow  row        = rs1.GetRow(0);
					string sSchemaVersion = row.GetString(0);
                    if (0 == sSchemaVersion.CompareTo("5.00.002"))
                    {
                        m_dblVersionUpgradingFrom = DB_VERSION_CONSTANT_5_00_002;
                    }
                    else if (0 == sSchemaVersion.CompareTo("5.01.004"))
                    {
                        m_dblVersionUpgradingFrom = DB_VERSION_CONSTANT_5_01_004;
                    }
                    else if (0 == sSchemaVersion.CompareTo("6.50.000"))
                    {
                        logger.Error("ERROR in CPTUpgradeManager::Connect, schema version {0} found, database seems to already be upgraded", sSchemaVersion);
                        throw ThrowException(Global.ReplaceTokens("Unable to upgrade because schema is already on latest version ({0}).  It appears that a database upgrade has already been performed.", Global.Arr((object)sSchemaVersion)), -2147467259);
                    }
					else
					{
						logger.Error("ERROR in CPTUpgradeManager::Connect, unrecognized schema version {0} found", sSchemaVersion);
						throw ThrowException(Global.ReplaceTokens("Unable to upgrade because schema is not in a supported format, schema version {0} found", Global.Arr((object)sSchemaVersion)), -2147467259);
					}
				}
				else
				{
					// When no schema version row exists, the database is treated as 4.5 Workspace.
					m_dblVersionUpgradingFrom = DB_VERSION_CONSTANT_4_5_WS;
				}

				// Get Administrator user name and password,
	
				IOKDBCursor dbAdminInfo = isTemp.CreateCursor(AdminPkgSQL.GetQuery("UPGRADE_SELECT_ADMIN_USER_INFO"), SQL_TIMEOUT_SECS);
				IOKDBResultSet rsAdminInfo = dbAdminInfo.Open(-1);
		
				// Only the first returned row is used as the administrator.
				if (rsAdminInfo.IsEmpty())
				{
					logger.Error("ERROR in CPTUpgradeManager::Connect, no rows retrieved when looking for Administrator!");
					throw ThrowException("No rows retrieved from database when looking for Administrator!", -2147467259);
				}

				IOKDBRow  rowAdminInfo = rsAdminInfo.GetRow(0);

				string sUserName = rowAdminInfo.GetString("NAME");
				string sEncryptedPassword = rowAdminInfo.GetString("PASSWORD");

				// The name is compared without regard to case, but the password below must match
				// exactly.
				if (0 != XPStringUtility.CompareIgnoreCase(sUserName, sAdminUserName))
				{
					logger.Error("ERROR in CPTUpgradeManager::Connect, incorrect Admin Name passed in.");
					throw ThrowException("Incorrect Admin name", -2147204095);
				}

				string sPassword;
				// Decrypts with the stored user name rather than the caller's, which may differ in
				// case.
				sPassword = PTUser.DecryptPassword(sEncryptedPassword, sUserName);
		
				if (0 != sPassword.CompareTo(sAdminPassword))
				{
					logger.Error("ERROR in CPTUpgradeManager::Connect, incorrect password passed in.");
					throw ThrowException("Incorrect password", -2147204094);
				}

				// The session is kept only after both checks have passed.
				m_InternalSession = isTemp;
				m_sAdminPassword = sAdminPassword;
			}
			catch(Exception e) 
			{
				// Every failure, including the ThrowException cases above, is logged and rethrown
				// as an XPException that names this method; the other methods use the same
				// pattern.
				string sMsg = Global.DescribeFuncForError(e, "PTUpgradeManager.Connect");
				logger.Warn(e, sMsg);
				throw XPException.GetInstance(sMsg, e);
			}
		}

		public virtual object[][] QueryParametersRequiredForUpgrade()
		{
			try
			{
				if(null == m_InternalSession)
				{
					throw ThrowException("ERROR in CPTUpgradeManager- you must successfully call Connect before calling this function!", -2147205111);
				}

				// Rebuilt on each call, so the result reflects the current session.
				SetupRequiredParameters();

				int iNumRows = m_arrRequiredUpgradeParameters.GetSize();
				if(0 < iNumRows)
				{
					// The array is indexed [column][row]: key, prompt, datatype, value. For
					// example, with two parameters arrReturnArray[0] holds both keys and
					// arrReturnArray[3] both values; PerformUpgrade expects the same shape back.
					object[][] arrReturnArray = new object[4][];


					for(int iCol = 0; iCol < 4; iCol++)
					{
						arrReturnArray[iCol] = new object[iNumRows];
					}

					for(int iRow = 0; iRow < iNumRows; iRow++)
					{
						PTUpgradeParameter param = (PTUpgradeParameter)m_arrRequiredUpgradeParameters.GetElement(iRow);

						arrReturnArray[0][iRow] = param.m_sKey;
						arrReturnArray[1][iRow] = param.m_sPrompt;
						arrReturnArray[2][iRow] = param.m_iDatatype;
						arrReturnArray[3][iRow] = param.m_sValue;
					}

					return arrReturnArray;
				}
				else
				{
					// Returns null instead of an empty array when nothing is required;
					// PerformUpgrade accepts null for this case.
					return null;
				}
			}
			catch(Exception e) 
			{
				string sMsg = Global.DescribeFuncForError(e, "PTUpgradeManager.QueryParametersRequiredForUpgrade");
				logger.Warn(e, sMsg);
				throw XPException.GetInstance(sMsg, e);
			}
		}

		public virtual void SetSQLLoggingFile(string sSQLLoggingFilePath)
		{
			try
			{
				// Creates the file and closes it at once, so a path that cannot be written fails
				// here rather than during the upgrade; the path is stored only if this succeeds.
				XPFile file = new XPFile(sSQLLoggingFilePath);
				XPFileWriter fWriter = file.CreateText();
				fWriter.Flush();
				fWriter.Close();
				m_sSQLLogFilePath = sSQLLoggingFilePath;
			}
			catch(Exception e) 
			{
				string sMsg = Global.DescribeFuncForError(e, "PTUpgradeManager.SetSQLLoggingFile");
				logger.Warn(e, sMsg);
				throw XPException.GetInstance(sMsg, e);
			}
		}

		public virtual void PerformUpgrade(object[][] arrUpgradeParameters, string sErrorLogFile)
		{
			PTSQLCallbackListener sqlCallbackListener = null;
			try
			{
				if (null == m_InternalSession)
					throw ThrowException("ERROR in CPTUpgradeManager- you must successfully call Connect before calling this function!", -2147205111);

				// The listener is attached to the database service so that SQL issued during the
				// upgrade is written to the chosen file.
				if (null != m_sSQLLogFilePath)
				{

					sqlCallbackListener = new PTSQLCallbackListener(m_sSQLLogFilePath);
					InternalSession.GetDatabaseService().RegisterSQLCallbackListener(sqlCallbackListener);
				}

				if(null == arrUpgradeParameters)
				{
					// Null is treated as four empty columns, which passes the row-count check only
					// when no parameters are required.
					arrUpgradeParameters = new object[4][];

					for(int iCol = 0; iCol < 4; iCol++)
					{
						arrUpgradeParameters[iCol] = new object[0];
					}
				}

				m_sErrorLogFilePath = sErrorLogFile;

				SetupRequiredParameters();
				
				// Cleared so that the duplicate check and the upgrade see only this call's values.
				m_arrSuppliedUpgradeParameters.Clear();

				// The row count is taken from column 0 and must equal the required count. The
				// four-column check runs only when there are rows, so with zero rows any array
				// that has a column 0 is accepted.
				if(arrUpgradeParameters[0].Length != m_arrRequiredUpgradeParameters.GetSize())
				{
					throw ThrowException(Global.ReplaceTokens("Error in CPTUpgradeManager::PerformUpgrade, received upgrade parameters with {0} rows, but expected {1} rows",arrUpgradeParameters[0].Length,m_arrRequiredUpgradeParameters.GetSize()), -2147024809);
				}

				if(0 != arrUpgradeParameters[0].Length)
				{
					if(4 != arrUpgradeParameters.Length)
					{
						throw ThrowException(Global.ReplaceTokens("Error in CPTUpgradeManager::PerformUpgrade, received upgrade parameters with {0} columns, but expected {1} columns",arrUpgradeParameters.Length,4), -2147024809);
					}
				}

				// From each row only the key (column 0) and value (column 3) are read; the prompt
				// and datatype come from the required definition. A key must be required and may
				// appear only once.
				for(int iRow = 0; iRow < arrUpgradeParameters[0].Length; iRow++)
				{
					string sKey = (string)arrUpgradeParameters[0][iRow];
					object oValue = arrUpgradeParameters[3][iRow];

					int iParametersIndex = FindParameter(sKey,m_arrRequiredUpgradeParameters);
					if(-1==iParametersIndex)
					{
						throw ThrowException(Global.ReplaceTokens("Error performing upgrade, received upgrade parameters with key {0}.  This value was not expected.",sKey), -2147024809);
					}

					if(-1 != FindParameter(sKey,m_arrSuppliedUpgradeParameters))
					{
						throw ThrowException(Global.ReplaceTokens("Error performing upgrade, received upgrade parameters with key {0} multiple times.", sKey), -2147024809);
					}

					PTUpgradeParameter expectedParameter = (PTUpgradeParameter)m_arrRequiredUpgradeParameters.GetElement(iParametersIndex);
				
					if(PT_UPGRADE_DATATYPES_FILEPATH == expectedParameter.m_iDatatype)
					{
						XPFile file = new XPFile((string)oValue);
						if( !file.Exists() )
						{
							throw ThrowException(Global.ReplaceTokens("Error performing upgrade, received upgrade parameters with key {0}, which is expected to be a file path.  The value {1} could not be resolved as a path to an existing file.",sKey, XPConvert.ToString(oValue)), -2147024809);
						}

						// Takes the extension after the last dot, e.g. "data.backup.xml" gives
						// "xml"; a name with no dot has no extension.
						string sFileNameExt = file.GetName();
						string sExt = "";
						int indexOfDot = sFileNameExt.LastIndexOf('.');
						if (indexOfDot != -1 )
						{
							sExt = XPStringUtility.Substring(sFileNameExt, indexOfDot + 1);
						}

						bool isValidationNeeded = false;

						// The extension is matched against ms_saXMLFileExtensions without regard
						// to case; only matching files are checked with ValidateXMLFile, and other
						// files only need to exist.
						int numFileExtns = ms_saXMLFileExtensions.Length;
						for (int i = 0; i < numFileExtns; i++)
						{
							string osXMLExt = ms_saXMLFileExtensions[i];					
							if (XPStringUtility.EqualsIgnoreCase(sExt, osXMLExt))
							{
								isValidationNeeded = true;
								break;
							}
						}

						if ( isValidationNeeded )
						{
							if (!ValidateXMLFile(file) )
							{
								throw ThrowException(Global.ReplaceTokens("Error performing upgrade, the filepath {0} does not point to a file containg valid XML.  Please choose a valid XML file.", file.GetFullPath()), -2147024809);
							}
						}
					}

					// The value is cast to string and stored with the prompt and datatype of the
					// required definition.
					PTUpgradeParameter param = new PTUpgradeParameter(sKey,expectedParameter.m_sPrompt,(string)oValue,expectedParameter.m_iDatatype);
					m_arrSuppliedUpgradeParameters.Add(param);
				}

				// dispatch upgrade based on starting point.

				if (DB_VERSION_CONSTANT_4_5_WS == m_dblVersionUpgradingFrom)
				{
					// Upgrade from 4.5 Workspace.
					PerformUpgradeFrom45();
				}
				else if (DB_VERSION_CONSTANT_5_00_002 == m_dblVersionUpgradingFrom)
				{
					// Upgrade from 5.0.2 
					PerformUpgradeFrom502();
				}
                else if (DB_VERSION_CONSTANT_5_01_004 == m_dblVersionUpgradingFrom)
                {
                    // Upgrade from 5.1.4 
                    PerformUpgradeFrom514();
                }


				// At most one upgrade path ran above; this suffix is added to the final message
				// only when SQL logging was enabled.
				string sResults = "";
				if (null != m_sSQLLogFilePath)
				{
					object [] oArgs = {m_sSQLLogFilePath};
					sResults = Global.ReplaceTokens("  SQL statements recorded to file '{0}'.", oArgs);				
				}
				
				// The log is closed and the reference cleared here, so the finally block does not
				// close it a second time after a successful run.
				if (null != sqlCallbackListener)
				{
					sqlCallbackListener.CloseLog();
					sqlCallbackListener = null;
				}

				// The completion message is passed to RecordAndContinue, and CloseErrorRecord runs
				// afterwards.
				if (m_bErrorsRecorded)
				{
					logger.Warn("Upgrade completed but there were some errors encountered during upgrade.  Please check the error log file for details.");

					RecordAndContinue(Global.ReplaceTokens("Upgrade completed with errors.{0}",sResults));
				}
				else
				{
					RecordAndContinue(Global.ReplaceTokens("Upgrade completed successfully.{0}",sResults));
				}
						
				CloseErrorRecord();
			}
			catch(Exception e) 
			{
				// Wraps any failure, including the validation throws above, in an XPException that
				// names this method.
				string sMsg = Global.DescribeFuncForError(e, "PTUpgradeManager.PerformUpgrade");
				logger.Warn(e, sMsg);
				throw XPException.GetInstance(sMsg, e);
			}
			finally
			{
				// Closes the SQL log when an exception escaped before the normal close above.
				if (null != sqlCallbackListener)
				{
					sqlCallbackListener.CloseLog();
				}
			}
		}
    }
}
