/*
 * Keeps the search-update bookkeeping that lives in the database: six named update settings,
 * per-object search status rows, and four search server connection settings that are handled
 * during upgrade. Instance methods run under an InternalSession. They resolve a setting name or
 * numeric ID through parallel static arrays, then pick the integer or date column of the query by
 * the setting's type. Static helpers mark objects dirty or read their status, sending cards and
 * folders to their own status tables and every other class to a shared table keyed by class.
 * During upgrade, QueryParametersRequiredForUpgrade must run before PerformUpgrade, which reads
 * back the answers it registered and may empty every status table listed in searchableClasses.
 */
using System;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.admin;
using com.dalrilia.openkernel.log;
namespace com.dalrilia.server.impl.jobs
{
	public class PTSearchMaintenance : PTBase, IPTSearchMaintenance
		{
		/// <summary>
		/// Static and shared by all instances, so the static helpers such as DirtySearchStatus can
		/// log without an instance.
		/// </summary>
		protected readonly static OpenLogger logger = OpenLogService.GetLogger( PortalLogComponents.Search, typeof(PTSearchMaintenance) );
		/// <summary>
		/// Setting IDs kept in the same order as g_arSUAConfigSettingNames, so index i in one array
		/// matches index i in the other. Reordering either array breaks both name lookups.
		/// </summary>
		private static readonly int[] g_arSUAConfigSettings	    = { PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_NEXTCLASSID, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_NEXTOBJECTID, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_BEGINTIME, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_NEXTREPAIRDATE, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_LASTREPAIRDATE, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_REPAIRRATE };
		/// <summary>
		/// The three IDs stored in the date column. Together with g_arSUAConfigSettingsINT it
		/// splits the six IDs of g_arSUAConfigSettings into two lists, and each ID appears in
		/// exactly one of them.
		/// </summary>
		private static readonly int[] g_arSUAConfigSettingsDATE	  = { PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_BEGINTIME, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_NEXTREPAIRDATE, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_LASTREPAIRDATE };
		private static readonly int[] g_arSUAConfigSettingsINT	  = { PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_NEXTCLASSID, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_NEXTOBJECTID, PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_REPAIRRATE };
		/// <summary>
		/// Canonical setting names. Lookups ignore case but return these exact spellings, and it is
		/// these spellings that are bound into the queries.
		/// </summary>
		private static readonly string[] g_arSUAConfigSettingNames = { "next classid", "next objectid", "search update begin time", "next repair time", "last repair time", "number of days between repair" };
		/// <summary>
		/// Set once by the constructor and used for every query and every administrator-group check
		/// in the instance methods.
		/// </summary>
		private InternalSession m_InternalSession;

    /// <summary>
    /// Key under which the clear-status answer is stored between QueryParametersRequiredForUpgrade
    /// and PerformUpgrade.
    /// </summary>
    private const string SEARCH_MAINT_UPGRADE_XML_KEY = "PTSM_Clear_Status";

    /// <summary>
    /// This gathers together the classes that can be searched by the Dalrilia 
    /// Search Server along with various details about them.
    /// 
    /// This list is used for jobs such as the search repair job which goes through 
    /// all objects and find out whether or not they are in the search index.
    /// </summary>
    public static SearchableClass[] searchableClasses =
      {
        // tableName, objectIdColumn, classId, statusTable, statusTableHasClassIDColumn
        new SearchableClass("PTUSERS", "OBJECTID", 1, "PTSEARCHSTATUS", true),
        new SearchableClass("PTUSERGROUPS", "OBJECTID", 2, "PTSEARCHSTATUS", true),
        new SearchableClass("PTAUTHSOURCES", "OBJECTID", 3, "PTSEARCHSTATUS", true),
        new SearchableClass("PTPROFILESOURCES", "OBJECTID", 7, "PTSEARCHSTATUS", true),
        new SearchableClass("PTFOLDERS", "OBJECTID", 17, "PTFOLDERSTATUS", false),
        new SearchableClass("PTADMINFOLDERS", "FOLDERID", 20, "PTSEARCHSTATUS", true),
        new SearchableClass("PTFILTERS", "OBJECTID", 32, "PTSEARCHSTATUS", true),
        new SearchableClass("PTSAVEDSEARCHES", "OBJECTID", 33, "PTSEARCHSTATUS", true),
        new SearchableClass("PTDATASOURCES", "OBJECTID", 35, "PTSEARCHSTATUS", true),
        new SearchableClass("PTPROPERTIES", "OBJECTID", 36, "PTSEARCHSTATUS", true),
        new SearchableClass("PTDOCUMENTTYPES", "OBJECTID", 37, "PTSEARCHSTATUS", true),
        new SearchableClass("PTCRAWLERS", "OBJECTID", 38, "PTSEARCHSTATUS", true),
        new SearchableClass("PTGADGETS", "OBJECTID", 43, "PTSEARCHSTATUS", true),
        new SearchableClass("PTINVITATIONS", "OBJECTID", 44, "PTSEARCHSTATUS", true),
        new SearchableClass("PTFEDPORTALS", "OBJECTID", 46, "PTSEARCHSTATUS", true),
        new SearchableClass("PTWEBSERVICES", "OBJECTID", 47, "PTSEARCHSTATUS", true),
        new SearchableClass("PTGCSERVERS", "OBJECTID", 48, "PTSEARCHSTATUS", true),
        new SearchableClass("PTCOMMTEMPLATES", "OBJECTID", 54, "PTSEARCHSTATUS", true),
        new SearchableClass("PTGADGETBUNDLES", "OBJECTID", 55, "PTSEARCHSTATUS", true),
        new SearchableClass("PTPAGETEMPLATES", "OBJECTID", 56, "PTSEARCHSTATUS", true),
        new SearchableClass("PTEXTOPERATIONS", "OBJECTID", 58, "PTSEARCHSTATUS", true),
        new SearchableClass("PTGADGETS", "OBJECTID", 61, "PTSEARCHSTATUS", true),
        new SearchableClass("PTJOBS", "OBJECTID", 256, "PTSEARCHSTATUS", true),
        new SearchableClass("PTCOMMUNITIES", "OBJECTID", 512, "PTSEARCHSTATUS", true),
        new SearchableClass("PTPAGES", "OBJECTID", 514, "PTSEARCHSTATUS", true),
		new SearchableClass("PTCARDS", "OBJECTID", 18, "PTCARDSTATUS", false)
      };

    /// <summary>
    /// Plain record with public, mutable fields. In this file only strStatusTable is read, by
    /// PerformUpgrade.
    /// </summary>
    public sealed class SearchableClass
    {
      public string strTableName;
      public string strObjectIDColName;
      public int nClassID;
      public string strStatusTable;
      public bool bStatusTableHasClassIDCol;

      public SearchableClass(
        string _strTableName, 
        string _strObjectIDColName, 
        int _nClassID, 
        string _strStatusTable, 
        bool _bStatusTableHasClassIDCol)
      {
        strTableName = _strTableName;
        strObjectIDColName = _strObjectIDColName;
        nClassID = _nClassID;
        strStatusTable = _strStatusTable;
        bStatusTableHasClassIDCol = _bStatusTableHasClassIDCol;
      }
    }

    /// <summary>
    /// A server config setting that is prompted for during upgrade: its numeric ID, the parameter
    /// key, the prompt text, and a database name filled in lazily.
    /// </summary>
    public sealed class ServerConfigSearchSetting
    {
      public int m_iSettingID;
      public string m_sKey;
      public string m_sPrompt;
      /// <summary>
      /// Null until CacheSettingName finds a mapping. It stays null if no entry of
      /// PTUpgradeManager.ServerConfigMapping has a matching ID.
      /// </summary>
      public string m_sSettingNameInDB = null;

      public ServerConfigSearchSetting(int iSettingID, string sKey, string sPrompt)
      {
        m_iSettingID = iSettingID;
        m_sKey = sKey;
        m_sPrompt = sPrompt;
      }

      /// <summary>
      /// Scans the mapping linearly and takes the first entry with a matching ID. It locks the
      /// instance because instances in the static array are shared. If nothing matches, the name
      /// stays null and the next call scans again.
      /// </summary>
      public void CacheSettingName()
      {
        lock(this) 
        {
          // do nothing if it's cached already
          if (null != m_sSettingNameInDB)
            return;

          for (int i = 0; i < PTUpgradeManager.ServerConfigMapping.Length; i++) 
          {
            PTUpgradeManager.ServerConfigInfo info = 
              PTUpgradeManager.ServerConfigMapping[i];
            if (info.lSettingID == m_iSettingID)
            {
              m_sSettingNameInDB = info.pchSettingName;
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// The four settings offered at upgrade. Their order here sets the order of the prompts and of
    /// the writes in PerformUpgrade.
    /// </summary>
    public static ServerConfigSearchSetting[] arrServerConfigSearchSettings = 
      {
        new ServerConfigSearchSetting(
          PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME,
          "PT_SEARCH_QUERY_HOST_NAME",
          "Name of the machine hosting your Dalrilia Search Query Server"),
        new ServerConfigSearchSetting(
          PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER,
          "PT_SEARCH_QUERY_PORT_NUMBER",
          "The port number on which your Dalrilia Search Query Server is running"),
        new ServerConfigSearchSetting(
          PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_HOST_NAME,
          "PT_SEARCH_INDEXING_HOST_NAME",
          "Name of the machine hosting your Dalrilia Search Indexing Server"),
        new ServerConfigSearchSetting(
          PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_PORT_NUMBER,
          "PT_SEARCH_INDEXING_PORT_NUMBER",
          "The port number on which your Dalrilia Search Indexing Server is running")
      };

    public PTSearchMaintenance(InternalSession session) 
		{
			// Rejects a null session up front, since every instance method dereferences
			// m_InternalSession.
			OpenCode.Assert(null != session);
			m_InternalSession = session;
		}
				
		/// <summary>
		/// Returns a property bag that maps a class ID string to the number of objects of that
		/// class in status lStatus. For lStatus 4 it holds only the card count. For any other
		/// status it also holds the folder count and one key per class that GET_SEARCH_STATUS_COUNT
		/// returns.
		/// </summary>
		public virtual IXPPropertyBag GetSearchUpdateStatus(int lStatus) 
		{
			try
			{
				// Only members of the system administrators group may read these counts.
				if (!PTUser.IsUserInGroupHierarchical(m_InternalSession,m_InternalSession.GetSessionInfo().GetCurrentUserID(),PT_INTRINSICS.PT_USERGROUP_SYSADMINS))
				{
					ThrowException("User is not allowed to check search update status.",unchecked((int)0x80070005));
				}

				IXPPropertyBag oXPPropBag = PortalObjectsFactory.CreatePropertyBag();

				//get number of updated cards
				String sSQL;
				sSQL = JobsPkgSQL.GetQuery("GET_CARD_STATUS_COUNT");
				IOKDBCursor cCount = m_InternalSession.CreateCursor(sSQL);
				cCount.SetInt(0, lStatus);
				// Open(1) fetches a single row; each count query must return exactly one row.
				IOKDBResultSet cResult = cCount.Open(1);
				OpenCode.Assert(1 == cResult.GetNumRows());
				int nCount = cResult.GetRow(0).GetInt("N");
				oXPPropBag.Write( XPConvert.ToString(PT_CLASSIDS.PT_CATALOGCARD_ID), nCount);

						//get number of updated folders		
				if( 4 != lStatus)
				{
					// Reached only when lStatus is not 4; for status 4 the folder and per-class
					// counts are skipped.
					sSQL = JobsPkgSQL.GetQuery("GET_FOLDER_STATUS_COUNT");
					cCount = m_InternalSession.CreateCursor(sSQL);
					cCount.SetInt(0, lStatus);
					cResult = cCount.Open(1);
					OpenCode.Assert(1 == cResult.GetNumRows());
					nCount = cResult.GetRow(0).GetInt("N");
					oXPPropBag.Write( XPConvert.ToString(PT_CLASSIDS.PT_CATALOGFOLDER_ID), nCount);

					//get number of objects (non-jobs) with statuses		
					sSQL = JobsPkgSQL.GetQuery("GET_SEARCH_STATUS_COUNT");
					cCount = m_InternalSession.CreateCursor(sSQL);
					cCount.SetInt(0, lStatus);
					// Open(-1) fetches every row, one per class. A class with no rows in this
					// status gets no key in the bag.
					cResult = cCount.Open(-1);
					for(int i=0; i<cResult.GetNumRows(); i++)
					{
						IOKDBRow row = cResult.GetRow(i);
						String sClassId = XPConvert.ToString(row.GetInt("CLASSID"));
						nCount = row.GetInt("N");
						oXPPropBag.Write( sClassId, nCount );
					}
				}
				return oXPPropBag;
			}
			catch (Exception e)
			{
				// The error is logged here and rethrown wrapped. Callers that wrap again, such as
				// the overloads below, log the same failure again.
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.GetSearchUpdateStatus",
					"lStatus", lStatus);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public virtual object GetSettingAsObject(object oSettingID) 
		{
			try
			{
				// Stays empty when oSettingID is neither a string nor an int, or names no known
				// setting, and the length check below then rejects it.
				string strSettingName = "";

				if (oSettingID is string) 
					strSettingName = GetSUASettingName((string) oSettingID);
				else if (oSettingID is int) 
					strSettingName = GetSUASettingName(XPConvert.ToInteger(oSettingID));

				if (0 == strSettingName.Length) {
					throw ThrowException("Invalid oSettingID " + XPConvert.ToString(oSettingID), unchecked((int)0x80070057));
				}
				
				//get the type of the settingID
				int nSettingType = GetSUASettingType(strSettingName);
				IOKDBCursor cCount;
				// The query's column token is replaced with VALUE_TIME or VALUE_INT by setting
				// type, and the same column is read back below. For example, "next repair time" is
				// a date setting, so VALUE_TIME is read and a date is returned. "number of days
				// between repair" reads VALUE_INT and returns a boxed int.
				String sSQL = JobsPkgSQL.GetQuery("GET_SETTINGS_AS_OBJECT");
				String sSQLEx;

				if (DBSQLTypes.DATE == nSettingType)
				{
					sSQLEx = Global.ReplaceTokens(sSQL, "VALUE_TIME");
					cCount = m_InternalSession.CreateCursor(sSQLEx);
				}
				else
				{
					sSQLEx = Global.ReplaceTokens(sSQL, "VALUE_INT");
					cCount = m_InternalSession.CreateCursor(sSQLEx);
				}

				cCount.SetString(0, strSettingName);
				IOKDBResultSet cResult = cCount.Open(1);
				// Exactly one row must exist for each setting name.
				OpenCode.Assert(1 == cResult.GetNumRows());
				IOKDBRow row = cResult.GetRow(0);

				object oTemp = null;
				if (DBSQLTypes.DATE == nSettingType)
					oTemp = row.GetDate("VALUE_TIME");
				else
					oTemp = row.GetInt("VALUE_INT");

				return oTemp;
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.GetSettingAsObject",
					"oSettingID", oSettingID);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Converts the object form of the setting to int. On failure, the error is logged and
		/// wrapped once inside GetSettingAsObject and once more here.
		/// </summary>
		public virtual int GetSettingAsInt(string strSettingName) 
		{
			try
			{
				return Global.GetAPIMethodValueAsInt(GetSettingAsObject(strSettingName));
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.GetSettingAsInt",
					"strSettingName", strSettingName);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public virtual int GetSettingAsInt(int nSettingID) 
		{
			try
			{
				return Global.GetAPIMethodValueAsInt(GetSettingAsObject(nSettingID));
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.GetSettingAsInt",
					"nSettingID", nSettingID);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}
		
		/// <summary>
		/// Converts the object form of the setting to XPDateTime, with the same double log-and-wrap
		/// on failure.
		/// </summary>
		public virtual XPDateTime GetSettingAsXPDateTime(string strSettindName) 
		{
			try
			{
				return Global.GetAPIMethodValueAsXPDateTime(GetSettingAsObject(strSettindName));
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.GetSettingAsXPDateTime",
					"strSettindName", strSettindName);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public virtual XPDateTime GetSettingAsXPDateTime(int nSettingID) 
		{
			try
			{
				return Global.GetAPIMethodValueAsXPDateTime(GetSettingAsObject(nSettingID));
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.GetSettingAsXPDateTime",
					"nSettingID", nSettingID);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Writes a setting. It requires administrator group membership, then resolves the name and
		/// type exactly as GetSettingAsObject does.
		/// </summary>
		public virtual void SetSetting(object oSettingID, object oValue) 
		{
			try
			{
				if (!PTUser.IsUserInGroupHierarchical(m_InternalSession,m_InternalSession.GetSessionInfo().GetCurrentUserID(),PT_INTRINSICS.PT_USERGROUP_SYSADMINS))
				{
				    throw ThrowException("Error in PTSearchMaintenance.SetSetting. You must be a member of the Administrators group to set settings.",unchecked((int)0x80070005));
				}
				string strSettingName = "";

				if (oSettingID is string) 
					strSettingName = GetSUASettingName((string) oSettingID);
				else if (oSettingID is int) 
					strSettingName = GetSUASettingName(XPConvert.ToInteger(oSettingID));

				if (0 == strSettingName.Length) {
					throw ThrowException("Invalid oSettingID " + XPConvert.ToString(oSettingID), unchecked((int)0x80070057));
				}


				int nSettingType = GetSUASettingType(strSettingName);
				IOKDBCommand cSetSettings;
				String sSQL = JobsPkgSQL.GetQuery("SET_SETTING");
				String sSQLEx;

				if (DBSQLTypes.DATE == nSettingType)
				{
					sSQLEx = Global.ReplaceTokens(sSQL, "VALUE_TIME");
					cSetSettings = m_InternalSession.CreateCommand(sSQLEx);
				}
				else
				{
					sSQLEx = Global.ReplaceTokens(sSQL, "VALUE_INT");
					cSetSettings = m_InternalSession.CreateCommand(sSQLEx);
				}
				
				// A date setting needs an XPDateTime value, otherwise the cast throws and the
				// catch reports it. An integer setting goes through XPConvert.ToInteger.
				if (DBSQLTypes.DATE == nSettingType)
					cSetSettings.SetDate(0, (XPDateTime)oValue);
				else
					cSetSettings.SetInt(0, XPConvert.ToInteger(oValue));

				// The name binds to parameter 1 after the value at parameter 0, matching the
				// parameter order of SET_SETTING.
				cSetSettings.SetString(1, strSettingName);
				cSetSettings.Execute();
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.SetSetting",
					"oSettingID", oSettingID, "oValue", oValue);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public virtual void SetSetting(string strSettingName, XPDateTime dateValue) 
		{
			try
			{
				// The cast to object sends the call to the object overload. Without it, overload
				// resolution picks this same method and the call recurses.
				SetSetting(strSettingName, (object)dateValue);
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.SetSetting",
					"strSettingName", strSettingName, "dateValue", dateValue);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public virtual void SetSetting(string strSettingName, int nValue) 
		{
			try
			{
				// Boxed to reach the object overload; an unboxed int would resolve back to this
				// method.
				SetSetting(strSettingName, (object)nValue);
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.SetSetting",
					"strSettingName", strSettingName, "nValue", nValue);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public virtual void SetSetting(int nSettingID, XPDateTime dateValue) 
		{
			try
			{
				// Boxed so the call reaches SetSetting(object, object) and not this overload.
				SetSetting(nSettingID, (object)dateValue);
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.SetSetting",
					"nSettingID", nSettingID, "dateValue", dateValue);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		public virtual void SetSetting(int nSettingID, int nValue) 
		{
			try
			{
				// Boxed so the call reaches SetSetting(object, object) and not this overload.
				SetSetting(nSettingID, (object)nValue);
			}
			catch (Exception e)
			{
			    string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.SetSetting", 
					"nSettingID", nSettingID, "nValue", nValue);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Marks an object's search status as 1 in the table for its class. It has no catch, so
		/// database errors reach the caller directly.
		/// </summary>
		public static void DirtySearchStatus(InternalSession spIS, int nClassID, int nObjectID)
		{			
			if( PT_CLASSIDS.PT_CATALOGCARD_ID != nClassID && PT_CLASSIDS.PT_CATALOGFOLDER_ID != nClassID)
			{
				// Objects that are neither cards nor folders are matched by both object ID and
				// class ID in the shared status table.
				String sSQL = JobsPkgSQL.GetQuery("DIRTY_SEARCH_STATUS");
				IOKDBCommand cUpdateSearchStatusCommand =	spIS.CreateCommand(sSQL);
				cUpdateSearchStatusCommand.SetInt(0, nObjectID);
				cUpdateSearchStatusCommand.SetInt(1, nClassID);
				int nRows = cUpdateSearchStatusCommand.Execute();
				// Zero updated rows means no status row matched, and the method returns without
				// logging.
				if (nRows == 0)
				{
					return;
				}
				logger.Info("PTSearchMaintenance::DirtySearchStatus: set status = 1 for object {0} class {1}", nObjectID, nClassID);
			}
			else
			{
				String strCardsOrFolders = "";
				if( PT_CLASSIDS.PT_CATALOGCARD_ID == nClassID)
					strCardsOrFolders = "PTCardStatus";
				else if(PT_CLASSIDS.PT_CATALOGFOLDER_ID == nClassID)
					strCardsOrFolders = "PTFolderStatus";

				//check to determine if this card/folder is 'deleted'.
				int nSearchStatus;
				// Only cards are checked before the update: a card whose status is 4 is left as it
				// is. Folders are always updated.
				if(PT_CLASSIDS.PT_CATALOGCARD_ID == nClassID)
				{
					nSearchStatus = PTSearchMaintenance.GetSearchStatus(spIS,nClassID,nObjectID);
					if( 4 == nSearchStatus)
						return;
				}

				String sSQL = JobsPkgSQL.GetQuery("DIRTY_CARD_OR_FOLDER_STATUS");
				// The table name replaces the query's token, and these tables are keyed by object
				// ID alone.
				String sSQLEx = Global.ReplaceTokens(sSQL,strCardsOrFolders);
				IOKDBCommand cUpdateSearchStatusCommand =	spIS.CreateCommand(sSQLEx);
				cUpdateSearchStatusCommand.SetInt(0, nObjectID);
				int nRows = cUpdateSearchStatusCommand.Execute();
				if (nRows == 0)
				{
					return;
				} 
				logger.Info("PTSearchMaintenance::DirtySearchStatus: set status = 1 for object {0} class {1}", nObjectID, nClassID);
			}
		}

		/**
		 * Looks up a PTSearchStatus or PTFolderStatus or PTCardStatus record to get the current status of the object  
		 */
		public static int GetSearchStatus(InternalSession spIS, int nClassID, int nObjectID)
		{
			// Uses the same table routing as DirtySearchStatus and returns the status column of
			// the first row fetched.
			try
			{
				int nSearchStatus = -1;

				if( PT_CLASSIDS.PT_CATALOGCARD_ID != nClassID && PT_CLASSIDS.PT_CATALOGFOLDER_ID != nClassID)
				{
					String sSQL = JobsPkgSQL.GetQuery("GET_SEARCH_STATUS");
					IOKDBCursor cSearchStatus = spIS.CreateCursor(sSQL);
					cSearchStatus.SetInt(0, nObjectID);
					cSearchStatus.SetInt(1, nClassID);
					IOKDBResultSet cStatusResult = cSearchStatus.Open(1);
					nSearchStatus = cStatusResult.GetRow(0).GetInt("status");
				}
				else
				{
					String sCardsOrFolders = "";
					if( PT_CLASSIDS.PT_CATALOGCARD_ID == nClassID)
						sCardsOrFolders = "PTCardStatus";
					else if(PT_CLASSIDS.PT_CATALOGFOLDER_ID == nClassID)
						sCardsOrFolders = "PTFolderStatus";

					String sSQL = JobsPkgSQL.GetQuery("GET_CARD_OR_FOLDER_STATUS");
					String sSQLEx = Global.ReplaceTokens(sSQL,sCardsOrFolders);
					IOKDBCursor cSearchStatus = spIS.CreateCursor(sSQLEx);
					cSearchStatus.SetInt(0, nObjectID);
					IOKDBResultSet cStatusResult = cSearchStatus.Open(1);
					nSearchStatus = cStatusResult.GetRow(0).GetInt("status");
				}

				return nSearchStatus;
			}
			catch (Exception e)
			{
				string strError = Global.DescribeFuncForError(e, "PTSearchMaintenance.GetSearchStatus",
					"spIS", spIS, "nClassID", nClassID, "nObjectID", nObjectID);
                logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}

		}

		/// <summary>
		/// Looks up the ID in the parallel arrays. For example, PT_SUACONFIG_REPAIRRATE sits at
		/// index 5 and yields "number of days between repair". An unknown ID yields "", which the
		/// callers reject.
		/// </summary>
		private String GetSUASettingName(int nSettingID)
		{
			for (int i = 0; i < g_arSUAConfigSettings.Length; ++i)
			{
				if (nSettingID == g_arSUAConfigSettings[i]) 
					return g_arSUAConfigSettingNames[i];
			}

			return "";
		}

		/// <summary>
		/// Matches ignoring case and returns the canonical spelling, so "NEXT CLASSID" yields "next
		/// classid". It returns "" when nothing matches.
		/// </summary>
		private String GetSUASettingName(String strSettingName)
		{
			string strReturnName = "";
			for (int i=0; i < g_arSUAConfigSettingNames.Length; i++)
			{
				if (0 == XPStringUtility.CompareIgnoreCase(strSettingName,g_arSUAConfigSettingNames[i]))
				{
					strReturnName = g_arSUAConfigSettingNames[i];
					break;
				}
			}
			return strReturnName;
		}

		/// <summary>
		/// Returns -1 when nothing matches. The loop does not stop at a match and keeps the last
		/// one, which is the same result because the names are distinct.
		/// </summary>
		private int GetSUASettingID(String strSettingName)
		{
			int nSettingID = -1;
			for (int i=0; i < g_arSUAConfigSettingNames.Length; i++)
			{
				if (0 == XPStringUtility.CompareIgnoreCase(strSettingName, g_arSUAConfigSettingNames[i]))
				{
					nSettingID = g_arSUAConfigSettings[i];
				}
			}

			return nSettingID;
		}

		//default type is 0
		private int GetSUASettingType(String strSettingName)
		{
			// Checks the integer list before the date list. "last repair time" maps to
			// PT_SUACONFIG_LASTREPAIRDATE, misses the integer list, and returns DBSQLTypes.DATE.
			int nSettingID = GetSUASettingID(strSettingName);
			int nSettingType = 0;

			for (int i = 0; i < g_arSUAConfigSettingsINT.Length; i++)
			{
				if (nSettingID == g_arSUAConfigSettingsINT[i]) 
					return DBSQLTypes.INTEGER;
			}

			for (int i = 0; i < g_arSUAConfigSettingsDATE.Length; i++)
			{
				if (nSettingID == g_arSUAConfigSettingsDATE[i]) 
					return DBSQLTypes.DATE;
			}
			// Returns 0 when the ID is in neither list. The callers treat any type other than DATE
			// as the integer column.
			return nSettingType;
		}

		/// <summary>
		/// Keeps IDs from 100 through Int32.MaxValue - 15 inclusive, in their original order, and
		/// drops all others. For example, [5, 100, 250] becomes [100, 250].
		/// </summary>
		public static XPArrayList RemoveSystemObjects(XPArrayList arAllObjectIDs) 
		{
			XPArrayList arNonSystemObjectIDs = new XPArrayList();

			int nNumObjects = arAllObjectIDs.GetSize();

			for (int i = 0; i < nNumObjects; i++) 
			{
				int nObjectID = XPConvert.ToInteger(arAllObjectIDs.GetElement(i));

				// Any object with ID less than 100 is guaranteed to be a special 
				// system object
				if ((nObjectID >= 100) && (nObjectID <= Int32.MaxValue - 15)) 
					arNonSystemObjectIDs.Add(nObjectID);
			}
			return arNonSystemObjectIDs;
		}

		/// <summary>
		/// Copies the array into an XPArrayList so the same filter applies.
		/// </summary>
		public static XPArrayList GetNonSystemObjectIDs(int[] pvsaObjectIDs)
		{
			XPArrayList arAllObjectIDs = new XPArrayList();
			for (int i = 0; i < pvsaObjectIDs.Length; i++) 
			{
				arAllObjectIDs.Add(pvsaObjectIDs[i]);
			}
			return RemoveSystemObjects(arAllObjectIDs);
		}

		/// <summary>
		/// Returns up to lBatchSize elements starting at lStartIndex, and indexes past the end are
		/// skipped. With 7 elements, start 5 and batch 4, only elements 5 and 6 are returned.
		/// </summary>
		public static XPArrayList GetObjectIDsBatch(XPArrayList arObjectIDs, int lStartIndex, int lBatchSize)
		{
			XPArrayList arBatch = new XPArrayList();
			for( int i=0;i<lBatchSize;i++)
			{
				if( i+lStartIndex < arObjectIDs.GetSize())
					arBatch.Add(arObjectIDs.GetElement(i+lStartIndex));
			}
			return arBatch;
		}

    public static void QueryParametersRequiredForUpgrade(PTUpgradeManager um)
    {
      // Clear Status dialog
      for( int i = 0; i < arrServerConfigSearchSettings.Length; i++) 
      {
        ServerConfigSearchSetting info = arrServerConfigSearchSettings[i];
        info.CacheSettingName();

        string strCurrentValue = "";
        {
          // Reads the setting's current value. Only the first column of the first row is used, and
          // an empty result leaves the default as "".
          IOKDBCursor cursor = um.GetInternalSession().CreateCursor(
            JobsPkgSQL.GetQuery("UPGRADE_SELECT_SERVERCONFIG_VALUE"));
          cursor.SetString(0, info.m_sSettingNameInDB);
          IOKDBResultSet resultSet = cursor.Open(-1);
          if (false == resultSet.IsEmpty())
          {
            IOKDBRow row = resultSet.GetRow(0);
            strCurrentValue = row.GetString(0);
          }
        }
        // Registers the key and prompt with the current database value as the suggested answer.
        um.AddToParametersRequiredForUpgrade(info.m_sKey, info.m_sPrompt, 0, strCurrentValue);
      }

      // The clear-status question is registered last and defaults to "Y".
      um.AddToParametersRequiredForUpgrade(
        SEARCH_MAINT_UPGRADE_XML_KEY,"Do you want clear the status of any currently indexed items (Y or N):",0,"Y");
    }

    public static void PerformUpgrade(PTUpgradeManager um)
    {
      // Clear Status dialog
      for( int i = 0; i < arrServerConfigSearchSettings.Length; i++) 
      {
        ServerConfigSearchSetting info = arrServerConfigSearchSettings[i];
        string strValue = um.RetrieveParameterRequiredForUpgrade(info.m_sKey);
        // Writes each answer back by numeric setting ID, using keys that
        // QueryParametersRequiredForUpgrade registered earlier.
        um.PerformSQLCommand(
          JobsPkgSQL.GetQuery("UPGRADE_UPDATE_SERVERCONFIG_VALUE"), 
          strValue, info.m_iSettingID);
      }

      // Only "N" or "n" skips clearing. Any other answer, including an empty one, clears the
      // tables.
      string strXMLSearchClearStatus = um.RetrieveParameterRequiredForUpgrade(SEARCH_MAINT_UPGRADE_XML_KEY);

			// Clear the table of searchable objects for a complete rebuild.
      
      if (0 == XPStringUtility.CompareIgnoreCase(strXMLSearchClearStatus,"N"))
      {
        logger.Info("Skipping the clearing of search status during upgrade");
      }
      else
      {
        logger.Info("Clearing all search status tables");
        // Records the tables already emptied so that a shared table is deleted from once. The list
        // names three distinct tables, so three DELETE commands run.
        XPHashtable htClearedTables = new XPHashtable();
        for ( int i = 0, iCt = PTSearchMaintenance.searchableClasses.Length;
              i < iCt; 
              i ++ )
          {
            PTSearchMaintenance.SearchableClass curClass = 
              PTSearchMaintenance.searchableClasses[i];

            string dummy = "";

            if ( false == htClearedTables.ContainsKey(curClass.strStatusTable) )
            {
              logger.Info("Clearing search status information from table " + curClass.strStatusTable);
              // Deletes every row in the table, with no condition.
              string strCommand = "DELETE FROM " + curClass.strStatusTable;
              um.PerformSQLCommand(strCommand);
              htClearedTables.PutElement(curClass.strStatusTable, dummy);
            }
          }
      }
    }
  }
}
