using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.security;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.jobs;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.server.impl.admin
{
	/// <summary> The purpose of this class is to provide the infrastructure and implementation for performing upgrades from one
	/// server version to another. The infrastructure includes any functionality required to copy or otherwise persist
	/// data from an internal server object across a server upgrade. The implementation details all logic and sequence
	/// to perform a server upgrade from one version to another. The implementation uses the infrastructure contained
	/// in this class in order to accomplish the complete server upgrade. In addition, the SDK defines the intended
	/// interface for this class. Logic in the server upgrade package will be created against the public interface,
	/// therefore the implementation of the server infrastructure methods may change over time. This is mitigated by
	/// ensuring that the following implementation details are unchanged:
	/// <br><br>
	/// <b>Most likely to Change (Changes Expected):</b>
	/// <ul>
	/// <li> Specific sequence of PerformUpgrade
	/// </ul>
	/// <br>
	/// <b>More Likely to Change:</b>
	/// <ul>
	/// <li> PT object full upgrade process
	/// <li> UI upgrade process
	/// <li> Framework upgrade process
	/// </ul>
	/// <br>
	/// <b>Least Likely to Change:</b>
	/// <ul>
	/// <li> Provided specific SQL functionality, i.e. we will still need to read, update, etc. this type of information
	/// <li> Provided specific SQL functionality, i.e. still available after the upgrade at a specific point in the upgrade
	/// </ul>
	/// </summary>
	public partial class PTUpgradeManager : PTBase, IPTUpgradeManager
	{
		/// <summary> Perform upgrade from the 5.1.4 version of the portal</summary>
		private void PerformUpgradeFrom514()
		{
			// Each step below sits in its own try block, so an XPException from one step is logged
			// and the next step still runs. Any other exception type is not caught here and ends
			// the whole upgrade.
			RecordAndContinue("Beginning upgrade from 5.1.4");
			XPException ex;
			try
			{
				RemoveDefunctClasses();
			}
			catch (XPException xpe0)
			{
				ex = xpe0;
				RecordErrorAndContinue(ex, "Error removing defunct classes");
			}
			// DropMaterializationIfNeeded must be executed prior to CorrectTableName and AddNewTables
			// Drop Materialization Stored proc.  This MUST be done before changing the table names.  Otherwise will have to figure out the appropriate table to drop (what is has changed to). Drop regardless of database type.  If the stored procedures exist, they won't be used anyway.
			try
			{
				DropMaterializationIfNeeded();
			}
			catch (XPException xpe1)
			{
				ex = xpe1;
				RecordErrorAndContinue(ex, "Error dropping stored procedures");
			}
			//Upgrade the exsiting objects
			try
			{
				CorrectTableNames();
			}
			catch (XPException xpe2)
			{
				ex = xpe2;
				RecordErrorAndContinue(ex, "Error correcting table names");
			}
			//Create the new objects
			try
			{
				AddNewTables(DB_VERSION_CONSTANT_5_01_004, 6.0);
			}
			catch (XPException xpe3)
			{
				ex = xpe3;
				RecordErrorAndContinue(ex, "Error adding new tables- 6.0");
			}
			try
			{
				AddInsertedColumns(DB_VERSION_CONSTANT_5_01_004, 6.0);
			}
			catch (XPException xpe4)
			{
				ex = xpe4;
				RecordErrorAndContinue(ex, "Error adding new columns- 6.0");
			}
			try
			{
				AlterExistingColumns(DB_VERSION_CONSTANT_5_01_004, 6.0);
			}
			catch (XPException xpe5)
			{
				ex = xpe5;
				RecordErrorAndContinue(ex, "Error altering existing columns- 6.0");
			}
			try
			{
				DeleteExistingColumns(DB_VERSION_CONSTANT_5_01_004, 6.0);
			}
			catch (XPException xpe6)
			{
				ex = xpe6;
				RecordErrorAndContinue(ex, "Error deleting existing columns- 6.0");
			}
			try
			{
				AddNewIndices(DB_VERSION_CONSTANT_5_01_004, 6.0);
			}
			catch (XPException xpe7)
			{
				ex = xpe7;
				RecordErrorAndContinue(ex, "Error adding new indices- 6.0");
			}
			try
			{
				AddNewViews(DB_VERSION_CONSTANT_5_01_004, 6.0);
			}
			catch (XPException xpe8)
			{
				ex = xpe8;
				RecordErrorAndContinue(ex, "Error adding new views- 6.0");
			}
			try
			{
				AddNewClasses(DB_VERSION_CONSTANT_5_01_004);
			}
			catch (XPException xpe9)
			{
				ex = xpe9;
				RecordErrorAndContinue(ex, "Error adding new classes- 6.0");
			}
			//Fixups to the existing objects
			try
			{
				FixupPageTemplates();
			}
			catch (XPException xpe10)
			{
				ex = xpe10;
				RecordErrorAndContinue(ex, "Error fixing up Page Templates");
			}
			try
			{
				FixupPortletTemplates();
			}
			catch (XPException xpe11)
			{
				ex = xpe11;
				RecordErrorAndContinue(ex, "Error fixing up Portlet Templates");
			}
			//Fixup the Intrinsic Web Service for Portal Search Portlet 
			try
			{
				FixupPortalSerchPortletWebService();
			}
			catch (XPException xpe12)
			{
				ex = xpe12;
				RecordErrorAndContinue(ex, "Error fixing up the Intrinsic Web Service for Portal Search Portlet");
			}
			//Migrate Community/User Prefs to new tables
			try
			{
				MigratePrefs();
			}
			catch (XPException xpe13)
			{
				ex = xpe13;
				RecordErrorAndContinue(ex, "Error migrating Community and User Preferences to new Preference table");
			}
			try
			{
				LoadSeedInfo(DB_VERSION_CONSTANT_5_01_004, 6.0, PTUpgradeSeedRowInfo.GetSeedInfoSections());
				LoadSeedInfo(DB_VERSION_CONSTANT_5_01_004, 6.0, PTUpgradeSeedRowInfo.GetServerConfigSeedInfoSections(6.0, null));
			}
			catch (XPException xpe20)
			{
				ex = xpe20;
				RecordErrorAndContinue(ex, "Error adding seed info to the database- 6.0");
			}
			try
			{
				ScheduleJobs();
			}
			catch (XPException xpe21)
			{
				ex = xpe21;
				RecordErrorAndContinue(ex, "Error scheduling jobs");
			}
			try
			{
				AddMigrationInfo();
			}
			catch (XPException xpe22)
			{
				ex = xpe22;
				RecordErrorAndContinue(ex, "Error adding migration info for existing objects");
			}
			try
			{
				FixupGuestUser();
			}
			catch (XPException xpe23)
			{
				ex = xpe23;
				RecordErrorAndContinue(ex, "Error upgrading Guest user");
			}
			try
			{
				PTSearchMaintenance.PerformUpgrade(this);
			}
			catch (XPException xpe24)
			{
				ex = xpe24;
				RecordErrorAndContinue(ex, "Error upgrading Search Maintenance");
			}
			try
			{
				UpdateObjectCounters();
			}
			catch (XPException xpe25)
			{
				ex = xpe25;
				RecordErrorAndContinue(ex, "Error updating object counters");
			}
			try
			{
				DeleteObjectLocks();
			}
			catch (XPException xpe26)
			{
				ex = xpe26;
				RecordErrorAndContinue(ex, "Error deleting object locks");
			}
			//perform some additional actions
			try
			{
				ConnectDalriliaAPI();
			}
			catch (XPException xpe27)
			{
				ex = xpe27;
				RecordErrorAndContinue(ex, "Error connecting to the Dalrilia API");
			}
			//move the subportal folder
			try
			{
				MoveSubportalAdminFolder();
			}
			catch (XPException xpe28)
			{
				ex = xpe28;
				RecordErrorAndContinue(ex, "Error moving the Subportal Objects Admin Folder to be under the root Admin Folder");
			}
			try
			{
				CleanPrefs();
			}
			catch (XPException xpe29)
			{
				ex = xpe29;
				RecordErrorAndContinue(ex, "Error while cleaning preferences");
			}
			try
			{
				CleanTaxonomists();
			}
			catch (XPException xpe30)
			{
				ex = xpe30;
				RecordErrorAndContinue(ex, "Error while cleaning taxonomists");
			}
			try
			{
				PTActivitySecurityManager.PerformUpgrade(this);
			}
			catch (XPException xpe31)
			{
				ex = xpe31;
				RecordErrorAndContinue(ex, "Error upgrading Activity Security");
			}
			try
			{
				PTSnapshotQuery.PerformUpgrade(this);
			}
			catch (XPException xpe40)
			{
				ex = xpe40;
				RecordErrorAndContinue(ex, "Error upgrading Saved Searches (and creating Publications Saved Searches)");
			}
			try
			{
				PTPublicationsUpgrade.PerformUpgrade(this);
			}
			catch (XPException xpe41)
			{
				ex = xpe41;
				RecordErrorAndContinue(ex, "Error upgrading Publications Saved Searches into Gadgets");
			}
			try
			{
				PTCommunity.PerformUpgrade(this);
			}
			catch (XPException xpe51)
			{
				ex = xpe51;
				RecordErrorAndContinue(ex, "Error upgrading Communities");
			}
			//do the migration to new preference tables
			try
			{
				MigratePages();
			}
			catch (XPException xpe60)
			{
				ex = xpe60;
				RecordErrorAndContinue(ex, "Error migrating Community Pages and MyPages to new Pages tables");
			}
			//migrate community pages
			try
			{
				UpgradeCommunityPages();
			}
			catch (XPException xpe61)
			{
				ex = xpe61;
				RecordErrorAndContinue(ex, "Error upgrading Community Pages");
			}
			try
			{
				UpgradeMyPages();
			}
			catch (XPException xpe62)
			{
				ex = xpe62;
				RecordErrorAndContinue(ex, "Error upgrading MyPage pages");
			}
			//Upgrade datasources (these aren't necessarily backend datasources. It may also upgrade
			//content directories or other places that use content sources
			try
			{
				PTDataSource.PerformUpgrade(this);
			}
			catch (XPException xpe70)
			{
				ex = xpe70;
				RecordErrorAndContinue(ex, "Error upgrading Content Sources");
			}
			//Upgrade AuthSources
			try
			{
				PTAuthSource.PerformUpgrade(this);
			}
			catch (XPException xpe71)
			{
				ex = xpe71;
				RecordErrorAndContinue(ex, "Error upgrading Auth Sources");
			}
			//GS portal upgrade
			try
			{
				PTFederatedPortal.PerformUpgrade(this);
			}
			catch (XPException xpe72)
			{
				ex = xpe72;
				RecordErrorAndContinue(ex, "Error upgrading Federated Portals");
			}
			try
			{
				PTCrawler.PerformUpgrade(this);
			}
			catch (XPException xpe73)
			{
				ex = xpe73;
				RecordErrorAndContinue(ex, "Error upgrading Crawlers");
			}
			try
			{
				BestBetMaintenance.PerformUpgrade(this);
			}
			catch (XPException xpe74)
			{
				ex = xpe74;
				RecordErrorAndContinue(ex, "Error upgrading Best Bets");
			}
			try
			{
				FixupImageServerURL();
			}
			catch (XPException xpe75)
			{
				ex = xpe75;
				RecordErrorAndContinue(ex, "Error upgrading ImageServer URL");
			}
			//Check for duplicate object names
			try
			{
				CheckForDuplicateObjectNames();
			}
			catch (XPException xpe76)
			{
				ex = xpe76;
				RecordErrorAndContinue(ex, "Error checking for duplicate object names");
			}
			//Set all NOT NULL columns
			try
			{
				if (m_setNotNullColumns)
				{
					SetNotNullCols();
				}
			}
			catch (XPException xpe77)
			{
				ex = xpe77;
				RecordErrorAndContinue(ex, "Error setting value for NOT NULL columns");
			}
			try
			{
				RemoveDefunctIndices(DB_VERSION_CONSTANT_5_01_004);
			}
			catch (XPException xpe78)
			{
				ex = xpe78;
				RecordErrorAndContinue(ex, "Error removing defunct indices");
			}
			try
			{
				RemoveDefunctTables(DB_VERSION_CONSTANT_5_01_004);
			}
			catch (XPException xpe79)
			{
				ex = xpe79;
				RecordErrorAndContinue(ex, "Error removing defunct tables");
			}
			try
			{
				RemoveDefunctColumns(DB_VERSION_CONSTANT_5_01_004);
			}
			catch (XPException xpe80)
			{
				ex = xpe80;
				RecordErrorAndContinue(ex, "Error removing defunct columns from tables");
			}
			try
			{
				RemoveDefunctViews(DB_VERSION_CONSTANT_5_01_004);
			}
			catch (XPException xpe81)
			{
				ex = xpe81;
				RecordErrorAndContinue(ex, "Error removing defunct views");
			}
			try
			{
				AddPTVGroupMembershipTableIfNeeded();
			}
			catch (XPException xpe82)
			{
				ex = xpe82;
				RecordErrorAndContinue(ex, "Error adding PTVGROUPMEMBERSHIP table");
			}

		}	// PerformUpgradeFrom514

		/// <summary>
		/// Specifies what version of portal we are upgrading from. One should call this function
		/// to determine the appropriate version to use for calls to the Is_.*To_._FuncRequired() functions
		/// </summary>
		/// <returns> 
		/// Returns a double which is the closest to the version number of our product when we released it. For example,
		/// portal 6.0 would return 6.0
		/// 
		/// Some examples:
		/// 	Dalrilia Portal 5.06 .... 5.6
		/// 	Dalrilia Portal 5.07 .... 5.7
		/// 	Dalrilia Portal 5.08 .... 5.8
		/// 	Dalrilia Portal 5.09 .... 5.9
		/// 	Dalrilia Portal 6.0  .... 6.0
		/// 	Dalrilia Portal 6.1  .... 6.1
		/// </returns>
		public virtual double GetVersionUpgradingFrom()
		{
			return m_dblVersionUpgradingFrom;
		}

		/// <summary>
		/// Adds a parameter that must be supplied by the upgrading customer for the upgrade to succeed.
		/// </summary>
		/// 
		/// <param name="sKey">Internal keyname for the parameter, to be used by the internal logic</param>
		/// <param name="sPrompt">Prompt to display when asking a customer for the information</param>
		/// <param name="lDatatype">Datatype of the parameter, one of PT_STRING, PT_DOUBLE, PT_INT, PT_DATE, or PT_BLOB.</param>
		/// <param name="sDefaultValue">Default value of the parameter</param>
		/// 
		/// <returns> true on successful addition, false if the keyname is already specified</returns>
		public virtual bool AddToParametersRequiredForUpgrade(string sKey, string sPrompt, int lDatatype, string sDefaultValue)
		{
			logger.Info(Global.ReplaceTokens("Storing upgrade parameter {0} with prompt {1}", sKey, sPrompt));
			// Keys are unique. A second add with the same key leaves the first entry in place and
			// returns false.
			if (-1 != FindParameter(sKey, m_arrRequiredUpgradeParameters))
			{
				//we've already got this key
				logger.Info(Global.ReplaceTokens("Storage of upgrade parameter {0} failed, item has already been stored", sKey));
				return false;
			}
			logger.Debug(Global.ReplaceTokens("Storage of upgrade parameter {0} with prompt {1} and type {2} succeeded", sKey, sPrompt, lDatatype));
			PTUpgradeParameter spParam = new PTUpgradeParameter(sKey, sPrompt, sDefaultValue, lDatatype);
			m_arrRequiredUpgradeParameters.Add(spParam);
			return true;
		}

		/// <summary> Add a parameter required for the upgrade withouth specifying the default value.This is provided for backwards compatibility</summary>
		public virtual bool AddToParametersRequiredForUpgrade(string sKey, string sPrompt, int lDatatype)
		{
			return AddToParametersRequiredForUpgrade(sKey, sPrompt, lDatatype, "");
		}

		public virtual string RetrieveParameterRequiredForUpgrade(string sKey)
		{
			logger.Info(Global.ReplaceTokens("Looking up upgrade parameter {0}", sKey));
			// The value is looked up in the supplied parameters, not in the required list that
			// AddToParametersRequiredForUpgrade fills. A key that was never supplied gives null.
			int lIndex = FindParameter(sKey, m_arrSuppliedUpgradeParameters);
			if (-1 == lIndex)
			{
				//we don't have this key
				logger.Info(Global.ReplaceTokens("Lookup of upgrade parameter {0} failed", sKey));
				return null;
			}
			PTUpgradeParameter spParam = ((PTUpgradeParameter) m_arrSuppliedUpgradeParameters.GetElement(lIndex));
			string sVal = spParam.m_sValue;
			logger.Info(Global.ReplaceTokens("Lookup of upgrade parameter {0} succeeded, value is {1}", sKey, sVal));
			return sVal;
		}

		/// <summary> Get the upgrade's I.S. session so we can log the objects we create</summary>
		public virtual InternalSession GetInternalSession()
		{
			if (null == m_InternalSession)
			{
				throw ThrowException("ERROR in CPTUpgradeManager- you must successfully call Connect before calling this function!", -2147205111);
			}
			return m_InternalSession;
		}

		/// <summary> Retrieve a class of objects from the package</summary>
		public virtual int ImportAllObjectsOfClassFromPackage(IPTMigrationManager spMigrationManager, int nClassID, XPArrayList arrObjectIDs)
		{
			if (null == m_InternalSession)
			{
				throw ThrowException("ERROR in CPTUpgradeManager- you must successfully call Connect before calling this function!", -2147205111);
			}

			logger.Info(Global.ReplaceTokens("Loading objects of class {0} from package.", nClassID));
			// The output list is cleared first, so it holds only the IDs from this call.
			arrObjectIDs.Clear();
			int lcClasses = spMigrationManager.GetObjectCount(nClassID);
			//load each instance of the class
			for (int i = 0; i < lcClasses; i++)
			{
				//load the current object from the package
				IPTMigrationElement spMigrationElement = spMigrationManager.RetrieveObjectFromImportPackage(i, nClassID);
				//Inflate the object in the same the migration utility does
				IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
				// ACL import is always switched off for objects imported during the upgrade.
				int importAclFlag = 0;	//we don't support it so force it to 0
				bag.Write("PT_MIGRATEFLAG_IMPORT_ACLS", importAclFlag);
				IPTMigratable spMigratable = spMigrationManager.InflateObjectForImport(spMigrationElement, bag, true);
				spMigratable.StoreObject();
				//get ourselves an IPTServerContext interface so we can get the object ID
				IPTServerContext spObject = null;
				try
				{
					spObject = (IPTServerContext) spMigratable;
				}
				catch (Exception)
				{
					spObject = null;
				}
				// Objects that do not expose IPTServerContext are still stored but left out of the
				// ID list. For that reason the returned count can be larger than the number of
				// IDs.
				if (null == spObject)
				{
					continue;
				}
				int lObjectID = spObject.GetObjectID();
				//add to the output list
				arrObjectIDs.Add(lObjectID);

			}
			// This returns the package's object count for the class, not the number of IDs added.
			return lcClasses;
		}

		/// <summary> This method is used for 5.0 SP1 to porrtal 6.0 upgrade
		/// When a web service object is upgraded from 5.0 the webservice is dependent upon the location of
		/// the wsdl that is stored in a PTBlobObject. The wsdl contains the entire set of metadata about the
		/// web service. Querying the wsdl on the fly is time consuming. Hence the wsdl xml is parsed and
		/// a summary version is stored in a new table in portal 6.0. In the web service refresh step the wsdl
		/// xml is deleted
		/// </summary>
		public virtual string ReadCardXML(int lObjectID)
		{
			if (null == m_InternalSession)
			{
				throw ThrowException("ERROR in CPTUpgradeManager- you must successfully call Connect before calling this function!", -2147205111);
			}

			// The query is built once and kept in g_sSQL_ReadCardXML, so later calls reuse the
			// cached text. The column list is "Properties1, Properties2, Properties3,
			// Properties4".
			if (0 == g_sSQL_ReadCardXML.Length)
			{
				string sColumnList = "";
				XPArrayList arrColNames = new XPArrayList();
				for (int i = 0; i < 4; ++i)
				{
					string sColName = "Properties" + (i + 1);
					if (0 != i)
					{
						sColumnList += ", ";
					}
					sColumnList += sColName;

					arrColNames.Add(sColName);
				}
				string[] args ={sColumnList};
				string sTemp = DirPkgSQL.GetQuery("SELECT_CARD_XML");
				g_sSQL_ReadCardXML = Global.ReplaceTokens(sTemp, (object[]) args);
			}

			IOKDBCursor spCursor = m_InternalSession.CreateCursor(g_sSQL_ReadCardXML, SQL_TIMEOUT_SECS);
			spCursor.SetInt(0, lObjectID);
			IOKDBResultSet spResults = spCursor.Open( - 1);
			// An empty result returns an empty string, not null.
			if (spResults.IsEmpty())
			{
				//virutal file - blob is empty
				return "";
			}

			int lcRows = spResults.GetNumRows();
			XPStringBuilder sbPropsXML = new XPStringBuilder();
			for (int lcRow = 0; lcRow < lcRows; lcRow++)
			{
				IOKDBRow spRow = spResults.GetRow(lcRow);
				for (int i = 0; i < 4; i++)
				{
					string sProps1 = spRow.GetString(i);
					if (null == sProps1)
					{
						// A null column ends the reading of that row. Any later columns in the
						// same row are ignored even if they hold text.
						break;
					}
					int lPropsLen1 = sProps1.Length;
					// Each column contributes at most 255 characters. Anything longer is cut off.
					if (lPropsLen1 > 255)
					{
						sbPropsXML.Append(XPStringUtility.Substring(sProps1, 0, 255));
					}
					else
					{
						sbPropsXML.Append(sProps1);
					}
				}
			}

			return sbPropsXML.ToString();

		}

		public virtual IXPPropertyBag LoadObjectProperties(int iClassID, int iObjectID)
		{
			if (null == m_InternalSession)
			{
				throw ThrowException("ERROR in CPTUpgradeManager- you must successfully call Connect before calling this function!", -2147205111);
			}

			logger.Info(Global.ReplaceTokens("Loading properties for object ID {0} with class ID {1}", iObjectID, iClassID));
			//StringBuffer generation enhancements
			XPStringBuilder sbNames = new XPStringBuilder(100);
			sbNames.Append("PROPERTIES1");
			// This loop runs once, so the column list is "PROPERTIES1,PROPERTIES2", the two
			// columns StoreObjectProperties writes.
			for (int i = 1; i < 2; i++)
			{
				sbNames.Append(",PROPERTIES").Append(i + 1);
			}
			string sSQL = Global.ReplaceTokens(CorePkgSQL.GetQuery("SELECT_OBJECT_PROPS"), sbNames.ToString());

			IOKDBCursor spCursor = m_InternalSession.CreateCursor(sSQL, SQL_TIMEOUT_SECS);
			spCursor.SetInt(0, iObjectID);
			spCursor.SetInt(1, iClassID);

			IOKDBResultSet spResults = spCursor.Open( - 1);
			IXPPropertyBag outputBag = PortalObjectsFactory.CreatePropertyBag();
			// When no rows exist, an empty property bag is returned rather than null.
			if (false == spResults.IsEmpty())
			{
				string sPropsXML = "";
				int lcOuterRows = spResults.GetNumRows();
				for (int lcOuterRow = 0; lcOuterRow < lcOuterRows; lcOuterRow++)
				{
					IOKDBRow spRow = spResults.GetRow(lcOuterRow);
					for (int i = 0; i < 2; i++)
					{
						string sProps1 = spRow.GetString("PROPERTIES" + (i + 1));
						if (null != sProps1)
						{
							// Parts are joined in the order the rows are returned, across each
							// row's two columns. Null columns are skipped, so the XML is rebuilt
							// only if the query returns rows in sequence.
							sPropsXML += sProps1;
						}
					}
				}
				outputBag.LoadFromXML(sPropsXML);
			}
			return outputBag;
		}

		public virtual void StoreObjectProperties(int iClassID, int iObjectID, IXPPropertyBag spBag)
		{
			if (null == m_InternalSession)
			{
				throw ThrowException("ERROR in CPTUpgradeManager- you must successfully call Connect before calling this function!", -2147205111);
			}

			logger.Info(Global.ReplaceTokens("Storing properties for object ID {0} with class ID {1}", iObjectID, iClassID));

			//remove any old copies
			int lParentID = 0;
			IOKDBTransaction m_spTrans = null;

			try
			{
				m_spTrans = m_InternalSession.BeginTrans();
				// Old property rows are deleted in the same transaction as the inserts that
				// follow, so a failure rolls back to the previous rows rather than leaving a
				// partial set.
				IOKDBCommand spCommand = m_InternalSession.CreateCommand(CorePkgSQL.GetQuery("DELETE_OBJECT_PROPS"), SQL_TIMEOUT_SECS);
				spCommand.SetInt(0, iObjectID);
				spCommand.SetInt(1, iClassID);
				spCommand.Execute(m_spTrans);
				spCommand = null;

				//save the folder ID for later
				lParentID = spBag.ReadAsInt("FOLDERID");
				OpenCode.Assert(lParentID >= 0);
				//and the uuid for later
				String sUUID = spBag.ReadAsString("UUID");
				// The UUID is taken out of the bag before it is serialized, so it is never written
				// into the property rows. This also changes the caller's bag.
				spBag.Remove("UUID");

				//save properties in small parts
				if (spBag.GetCount() > 0)
				{
					string sProps = spBag.SaveToXML(0);
					int iPropsLen = sProps.Length;
					int iPropsColumnWidth = 255;
					// Each row holds two columns of 255 characters, so one row carries 510
					// characters. For example, 1200 characters gives 1200 / 510 = 2, and the
					// remainder of 180 adds a third row.
					int lcPropsRows = iPropsLen / (iPropsColumnWidth * 2);
					if (0 != iPropsLen % (iPropsColumnWidth * 2))
					{
						lcPropsRows++;
					}
					string sSQL = "";
					//Create SQL for StringBuffer
					XPStringBuilder sbNames = new XPStringBuilder(100);
					XPStringBuilder sbValues = new XPStringBuilder(100);
					// Exactly two property columns, PROPERTIES1 and PROPERTIES2, are written. This
					// matches the two columns that LoadObjectProperties reads back.
					for (int i = 0; i < 2; i++)
					{
						sbNames.Append(",PROPERTIES").Append(i + 1);
						sbValues.Append(",?");
					}
					sSQL = Global.ReplaceTokens(CorePkgSQL.GetQuery("INSERT_OBJECT_PROPS"), sbNames.ToString(), sbValues.ToString());
					//END StringBuffer Enhancement

					for (int lcRow = 0; lcRow < lcPropsRows; lcRow++)
					{
						IOKDBCommand spCommand2 = m_InternalSession.CreateCommand(sSQL, SQL_TIMEOUT_SECS);
						spCommand2.SetInt(0, iObjectID);
						spCommand2.SetInt(1, iClassID);
						// The row index is bound as the third parameter, ahead of the two property
						// parts at indexes 3 and 4.
						spCommand2.SetInt(2, lcRow);
						// Row lcRow starts at lcRow * 510. Column i then starts 255 characters
						// further on for each i, so row 1 column 1 starts at 765.
						int lcOffsetLeft = lcRow * iPropsColumnWidth * 2;
						for (int i = 0; i < 2; i++)
						{
							string sPart;
							int iOffsetStart = lcOffsetLeft + (i * iPropsColumnWidth);
							if (iOffsetStart < iPropsLen)
							{
								//Fix for the Array bounds exception that might occur while getting the substring. If the length to be copied is longer than the actual length of the string,
								//it will be cut to SUBSTR from iOffsetStart to one character before the length of the actual string
								int iOffsetEnd = iOffsetStart + iPropsColumnWidth;
								if (iOffsetEnd > (sProps.Length))
									iOffsetEnd = (sProps.Length);
								// The end offset is clamped to the string length, so the last part
								// of the XML may be shorter than 255 characters.
								sPart = XPStringUtility.Substring(sProps, iOffsetStart, iOffsetEnd);
							}
							else
							{
								// Columns past the end of the XML get a single space rather than
								// being left unbound, so every placeholder of the insert has a
								// value.
								sPart = " ";	//set it blank to defend against old values
							}
							spCommand2.SetString(i + 3, sPart);
						}
						spCommand2.Execute(m_spTrans);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception rolls back the delete and every insert made so far, then is
				// rethrown as an XPException.
				m_InternalSession.RollbackTrans(m_spTrans);
				throw XPException.GetInstance(ex);
			}
			m_InternalSession.CommitTrans(m_spTrans);

		}

		public virtual int PerformSQLCommand(string sCommand)
		{
			return PerformSQLCommand(sCommand, new String[0]);
		}

		public virtual int PerformSQLCommand(string sCommand, string sBindParam)
		{
			return PerformSQLCommand(sCommand, Global.Arr(sBindParam));
		}

		public virtual int PerformSQLCommand(string sCommand, int iBindParam)
		{
			return PerformSQLCommand(sCommand, Global.Arr(iBindParam));
		}

		public virtual int PerformSQLCommand(string sCommand, string sBindParam1, string sBindParam2)
		{
			return PerformSQLCommand(sCommand, Global.Arr(sBindParam1, sBindParam2));
		}

		public virtual int PerformSQLCommand(string sCommand, int iBindParam1, string sBindParam2)
		{
			return PerformSQLCommand(sCommand, Global.Arr(iBindParam1, sBindParam2));
		}

		public virtual int PerformSQLCommand(string sCommand, string sBindParam1, int iBindParam2)
		{
			return PerformSQLCommand(sCommand, Global.Arr(sBindParam1, iBindParam2));
		}

		public virtual int PerformSQLCommand(string sCommand, int iBindParam1, int iBindParam2)
		{
			return PerformSQLCommand(sCommand, Global.Arr(iBindParam1, iBindParam2));
		}

		public virtual int PerformSQLCommand(string sCommand, int iBindParam1, int iBindParam2, int iBindParam3)
		{
			return PerformSQLCommand(sCommand, Global.Arr(iBindParam1, iBindParam2, iBindParam3));
		}

		public virtual int PerformSQLCommand(string sCommand, string sBindParam1, int iBindParam2, string sBindParam3)
		{
			return PerformSQLCommand(sCommand, Global.Arr(sBindParam1, iBindParam2, sBindParam3));
		}

		public virtual int PerformSQLCommand(string sCommand, int iBindParam1, int iBindParam2, int iBindParam3, int iBindParam4)
		{
			return PerformSQLCommand(sCommand, Global.Arr(iBindParam1, iBindParam2, iBindParam3, iBindParam4));
		}

		public virtual int PerformSQLCommand(string sCommand, System.Object[] arrBindParams)
		{
			int lcRowsAffected = 0;
			try
			{
				// Only OKDBException is logged and swallowed. In that case the result is 0 rows
				// affected, and other exceptions still propagate.
				lcRowsAffected = PerformSQLCommandNoCatch(sCommand, arrBindParams);
			}
			catch (OKDBException ex1)
			{
				RecordErrorAndContinue(ex1, "Error executing SQL statement " + DescribeSQLStatement(sCommand, arrBindParams));
			}
			return lcRowsAffected;
		}

		public virtual string DescribeSQLStatement(string sCommand, System.Object[] arrBindParams)
		{
			XPStringBuilder sbMessage = new XPStringBuilder();
			// With no bind values, only the quoted command text is returned. Otherwise it reads as
			// "'SQL' with parameters a, b".
			for (int i = 0; i < arrBindParams.Length; i++)
			{
				if (0 == i)
				{
					sbMessage.Append(" with parameters ");
				}
				else
				{
					sbMessage.Append(", ");
				}
				sbMessage.Append(XPConvert.ToString(arrBindParams[i]));
			}   
			return Global.ReplaceTokens("'{0}'{1}", sCommand, sbMessage.ToString());
		}
		

		public virtual int PerformSQLCommandNoCatch(string sCommand, System.Object[] arrBindParams)
		{
			if (null == m_InternalSession)
			{
				throw ThrowException("ERROR in CPTUpgradeManager- you must successfully call Connect before calling this function!", -2147205111);
			}

			logger.Info(Global.ReplaceTokens("Performing SQL command {0}", sCommand));

			//perform the command
			IOKDBCommand spCommand = m_InternalSession.CreateCommand(sCommand, SQL_TIMEOUT_SECS);
			// Bind positions follow the array index. Only String, Int32 and XPDateTime are
			// accepted, and a null element or any other type throws before the command runs.
			for (int i = 0; i < arrBindParams.Length; i++)
			{
				System.Object oTemp = arrBindParams[i];
				if (oTemp is System.String)
				{
					spCommand.SetString(i, (System.String) oTemp);
				}
				else if (oTemp is System.Int32)
				{
					spCommand.SetInt(i, XPConvert.ToInteger(oTemp));
				}
				else if (oTemp is XPDateTime)
				{
					spCommand.SetDate(i, (XPDateTime) oTemp);
				}
				else
				{
					throw ThrowException(Global.ReplaceTokens("Error in PerformSQLCommand: unrecognized type for argument {0}- must be a string, date, or integer", i), -2147467259);
				}
			}
			// This runs without a transaction, so each command takes effect on its own.
			int lRowCount = spCommand.Execute();
			logger.Info(Global.ReplaceTokens("{0} rows affected by SQL command {1}", lRowCount, sCommand));
			return lRowCount;
		}

		public virtual string GetDateNowString()
		{
			return  AdminPkgSQL.GetQuery("DATE_NOW_STRING", true);
		}

		public virtual string GetISNULL_SQLFunction()
		{
			return AdminPkgSQL.GetQuery("ISNULL_STRING", true);
		}

		/// <summary> Record an error that occurred that should eventually be displayed to the user, but otherwise is okay to ignore</summary>
		public virtual void RecordErrorAndContinue(XPException ex, string sContext)
		{
			//put together the error message
			try
			{
				string sErrorMessage = Global.ReplaceTokens("{0}:{1}{2}{3}", sContext, XPSystem.NewLine(), XPSystem.NewLine(), ex.GetMessage());
				RecordErrorAndContinue(sErrorMessage);
				// The flag is set after the message is written. The string overload sets it as
				// well, so it stays true even when the log file is opened for the first time
				// during this call.
				m_bErrorsRecorded = true;
			}
			catch (Exception ex0)
			{
				string sTmpMsg = Global.DescribeFuncForError(ex0, "PTUpgradeManager.RecordErrorAndContinue", "ex", ex, "sContext", sContext);
				logger.Warn(ex0, sTmpMsg);
				throw XPException.GetInstance(sTmpMsg, ex0);
			}
		}

		/// <summary> Record an error that occurred that should eventually be displayed to the user, but otherwise is okay to ignore</summary>
		public virtual void RecordErrorAndContinue(string sErrorMessage)
		{
			logger.Error(sErrorMessage);
			RecordAndContinue(sErrorMessage);
			m_bErrorsRecorded = true;
		}

		/// <summary> Record a message in the upgrade log file</summary>
		public virtual void RecordAndContinue(string sMessage)
		{
			lock (GetSynchronizeLock())
			{
				// The log file is opened lazily on the first message, inside the lock so that only
				// one caller creates it. Creating it replaces any earlier file at that path.
				if (null == m_fileErrorLog)
				{
					//open the output file for writing
					try
					{
						XPFile fileCurrent = new XPFile(m_sErrorLogFilePath);
						m_fileErrorLog = fileCurrent.CreateText();
					}
					catch (XPException ex)
					{
						throw ThrowException(Global.ReplaceTokens("Error in CPTUpgradeManager::RecordAndContinue opening error log file {0}: {1}", m_sErrorLogFilePath, XPException.ExceptionToString(ex)), -2147024809);
					}
					// The flag is reset when the file opens, so it reflects only errors written to
					// this log file.
					m_bErrorsRecorded = false;
				}
			}

			//put together the error message
			XPDateTime spNow = new XPDateTime();
			string sNow = XPConvert.ToString(spNow);
			// Each entry is a blank line, a row of asterisks, then a new line with "timestamp:
			// message".
			string sFullMessage = Global.ReplaceTokens("{0}******************************{1}{2}: {3}{4}", Global.Arr(XPSystem.NewLine(), XPSystem.NewLine(), sNow, sMessage, XPSystem.NewLine()));

			//write it
			m_fileErrorLog.Write(sFullMessage);
			// Each message is flushed straight away, so the log stays complete even if the upgrade
			// stops.
			m_fileErrorLog.Flush();
		}

	}
}
