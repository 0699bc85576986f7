/*
 * Keeps process-wide server state in static fields: the host name, an application state object,
 * the Everyone group name, the end-user cache timeout, and a cache of server configuration values
 * keyed by machine name and setting id. InitServerConfigInfo runs once per process under the
 * shared lock. It checks the schema version, loads the cacheable configuration rows, and then
 * derives the timeout and group name. GetServerConfigParameter answers from the cache and falls
 * back to the database on a miss. SetServerConfigParameter writes to the database and then
 * refreshes an existing cache entry, and every cache access synchronizes on one lock object.
 */
namespace com.dalrilia.server.impl.core
{
    using System;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openkernel.log;
    using com.dalrilia.openlog;
    using com.dalrilia.server.marshalers;

    public class GlobalSysInfo
    {
        /// <summary>
        /// Computed once at type initialization; every cache key is prefixed with it, so this
        /// process reads and writes only its own host's entries.
        /// </summary>
        private static readonly string g_strMachineName = XPSystem.GetLocalHostName();
        private static readonly IPTState g_AppState = new PTState();
        /// <summary>
        /// Cleared by the first VerifySchemaVersion call, so later calls skip the version query.
        /// </summary>
        private static bool g_bVersionCheckRequired = true;
        /// <summary>
        /// Guards InitServerConfigInfo so the database load happens only once; read and written
        /// only inside the shared lock.
        /// </summary>
        private static bool g_bServerHasBeenInitialized = false;
        /// <summary>
        /// Stays null until InitEveryoneGroupName reads a row; a failed lookup leaves it null.
        /// </summary>
        private static string g_strEveryoneGroupName = null;
        /// <summary>
        /// Maps machine name to the time its configuration rows were last loaded.
        /// </summary>
        private static readonly XPHashtable g_mapCachedServerConfigs = new XPHashtable();
        /// <summary>
        /// Keys come from CreateCacheKey; values are already converted by
        /// Global.ConvertToObjectType.
        /// </summary>
        private static readonly XPHashtable g_mapCachedConfigParameters = new XPHashtable();
        private static readonly object g_SharedCacheLock = new object();
        public const string PT_RELEASE_VERSION = "6.50.000";
        public const string PT_RDBMS_SCHEMA_VERSION_EXPECTED = "6.50.000";
        private const string BUILD_DATE = "Apr 30, 2009 10:25:16 AM";
        /// <summary>
        /// Error codes passed to PTBase.ThrowExceptionStatic; InitEndUserObjectCacheTimeout treats
        /// RESULT_INVALID_ARGUMENT as "setting row absent".
        /// </summary>
        private const int RESULT_INVALID_ARGUMENT = -2147024809;
        private const int RESULT_OPERATION_FAILED = -2147467259;
        private const int RESULT_NOT_FOUND = -2147204093;
        /// <summary>
        /// Defaults to 900 seconds and is overwritten with a value in 0..3600 by
        /// InitEndUserObjectCacheTimeout.
        /// </summary>
        public static int g_dtEndUserObjectCacheTimeoutSeconds = 15 * 60;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(GlobalSysInfo));

        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private GlobalSysInfo()
        {
        }

        public static string GetMachineName()
        {
            return g_strMachineName;
        }

        public static XPDateTime GetBuildDate()
        {
            // Parses the constant build string on every call, returning a new date object each
            // time.
            XPDateFormat df = XPDateFormat.GetDateTimeInstance(2, 2);
            XPDateTime Date = df.Parse(BUILD_DATE);
            return Date;
        }

        public static IPTState GetAppState()
        {
            return g_AppState;
        }

        public static string GetEveryoneGroupName()
        {
            return g_strEveryoneGroupName;
        }

        private static object GetSharedCacheLock()
        {
            return g_SharedCacheLock;
        }

        public static void InitServerConfigInfo(InternalSession spIS, string strServerName)
        {
            // Concurrent first callers serialize here; a caller entering after the first one
            // finished sees the flag set and does nothing.
            lock (GetSharedCacheLock())
            {
                if (!g_bServerHasBeenInitialized)
                {
                    GlobalSysInfo.logger.Info("GlobalSysInfo.InitServerConfigInfo: Initializing the server.");
                    // Runs before the parameters are loaded, so on first start its lookup finds an
                    // empty cache and reads the database.
                    VerifySchemaVersion(spIS);
                    InitServerConfigParams(spIS);
                    GlobalSysInfo.logger.Info("GlobalSysInfo.InitServerConfigInfo: Initialized the server config params.");
                    // Its setting lookup can be answered from the cache just filled by
                    // InitServerConfigParams.
                    InitEndUserObjectCacheTimeout(spIS);
                    GlobalSysInfo.logger.Info("GlobalSysInfo.InitServerConfigInfo: Initialized the end user object cache timeout.");
                    InitEveryoneGroupName(spIS);
                    GlobalSysInfo.logger.Info("GlobalSysInfo.InitServerConfigInfo: Initialized the Everyone group name for this system.");
                    GlobalSysInfo.logger.Info("GlobalSysInfo.InitServerConfigInfo: Finished initializing the server.");
                }
                // Reached only when every step above returned; an exception from the schema check
                // or parameter load leaves the flag false, so a later call retries the whole
                // sequence.
                g_bServerHasBeenInitialized = true;
            }
        }

        /// <summary>
        /// For machine "HOST" and setting 64 the key is "HOST\64".
        /// </summary>
        private static string CreateCacheKey(string serverName, int setting)
        {
            return serverName + "\\" + setting;
        }

        private static void InitServerConfigParams(InternalSession spIS)
        {
            try
            {
                // Refresh our cached list of server params
                IOKDBCursor cur = spIS.CreateCursor(CorePkgSQL.GetQuery("GET_CACHEABLE_SERVER_CONFIG"));

                IOKDBResultSet rs = cur.Open(-1);
                // Each row overwrites any existing entry with the same key, so a reload replaces
                // values but never removes settings the query no longer returns.
                for (int i = 0; i < rs.GetNumRows(); i++)
                {
                    IOKDBRow row = rs.GetRow(i);
                    // we want to cache this info
                    int settingId = row.GetInt("SettingID");
                    int valueType = row.GetInt("ValueType");
                    string strValue = row.GetString("Value");
                    object val = Global.ConvertToObjectType(valueType, strValue);
                    string strKey = CreateCacheKey(GlobalSysInfo.GetMachineName(), settingId);
                    g_mapCachedConfigParameters.PutElement(strKey, val);
                }
                // since we refreshed it, the timestamp is now
                g_mapCachedServerConfigs.PutElement(GlobalSysInfo.GetMachineName(), new XPDateTime());
            }
            catch (Exception ex)
            {
                GlobalSysInfo.logger.Fatal("GlobalSysInfo.InitServerConfigParams(): Could not initialize Server Config Params from the database.  Check your database connectivity and postinst.sql script.");
                // Any database or conversion failure is logged as fatal and rethrown wrapped,
                // which aborts InitServerConfigInfo before the flag is set.
                throw XPException.GetInstance(ex);
            }
        }

        private static void InitEndUserObjectCacheTimeout(InternalSession spIS)
        {
            // Kept when the setting row is missing, since that case is swallowed below.
            int timeoutSeconds = 15 * 60;
            try
            {
                object settingVal = GetServerConfigParameter(spIS, 64);
                timeoutSeconds = XPConvert.ToInteger(settingVal);
            }
            catch (PTException ex)
            {
                // Only the not-found code that GetServerConfigParameter raises for a missing row
                // is ignored; other PTExceptions propagate, and non-PTException failures are not
                // caught here.
                if (RESULT_INVALID_ARGUMENT != ex.GetErrorCode())
                {
                    throw ex;
                }
            }

            // Inclusive range check: a stored 7200 is logged and replaced by 900, while 0 and 3600
            // are accepted as given.
            if (0 > timeoutSeconds || 3600 < timeoutSeconds)
            {
                GlobalSysInfo.logger.Info("GlobalSysInfo.InitEndUserObjectCacheTimeout(): Invalid value for End User Object Timeout Seconds {0} found in PTServerConfig.  Value must be between 0 and 3600 seconds, inclusive.", (long)timeoutSeconds);
                GlobalSysInfo.logger.Info("GlobalSysInfo.InitEndUserObjectCacheTimeout(): Will use default of 15 minutes.");
                g_dtEndUserObjectCacheTimeoutSeconds = 15 * 60;
            }
            else
            {
                GlobalSysInfo.logger.Info("GlobalSysInfo.InitEndUserObjectCacheTimeout(): Setting End User Object Timeout Seconds to {0}.", (long)timeoutSeconds);
                g_dtEndUserObjectCacheTimeoutSeconds = timeoutSeconds;
            }

            // Zero passes the range check and is stored, so it only produces warnings.
            if (0 == timeoutSeconds)
            {
                GlobalSysInfo.logger.Warn("WARNING: The timeout for end user object caches has been set to 0 seconds.  This essentially turns off most of the caching in the server.");
                GlobalSysInfo.logger.Warn("WARNING: If you are testing, you can ignore this warning.");
                GlobalSysInfo.logger.Warn("WARNING: To increase the timeout, change the value for 'end user object cache timeout seconds' in the PTServerConfig table.");
            }
        }

        private static void InitEveryoneGroupName(InternalSession spIS)
        {
            try
            {
                string strQuery = CorePkgSQL.GetQuery("GET_GROUP_NAME");
                IOKDBCursor cursor = spIS.CreateCursor(strQuery);
                cursor.SetInt(0, 51);
                IOKDBResultSet resultSet = cursor.Open(1);
                // The not-found exception raised here is caught by the handler below along with
                // any other failure.
                if (resultSet.IsEmpty())
                {
                    PTBase.ThrowExceptionStatic("GlobalSysInfo.InitEveryoneGroupName(): Error: Everyone group information not found in database.", RESULT_NOT_FOUND);
                }
                IOKDBRow row = resultSet.GetRow(0);
                g_strEveryoneGroupName = row.GetString("NAME");
            }
            catch (Exception)
            {
                // Every failure is only logged, so initialization continues and the group name
                // remains null.
                GlobalSysInfo.logger.Warn("GlobalSysInfo.InitEveryoneGroupName(): Error initializing the Everyone group name from the database.");
            }
        }

        public static Object GetServerConfigParameter(InternalSession spIS, int iSetting)
        {
            // The lock covers only the cache lookup; the database query below runs outside it, so
            // concurrent misses each query independently.
            lock (GetSharedCacheLock())
            {
                String strCombo = CreateCacheKey(GlobalSysInfo.GetMachineName(), iSetting);
                Object cachedConfigParam = g_mapCachedConfigParameters.GetElement(strCombo);
                // A cached null counts as a miss and falls through to the database.
                if (null != cachedConfigParam)
                {
                    GlobalSysInfo.logger.Debug("GlobalSysInfo.GetServerConfigParameter(): Found param {0} in the config cache!", strCombo);
                    return cachedConfigParam;
                }
            }

            IOKDBCursor cursor = spIS.CreateCursor(CorePkgSQL.GetQuery("GET_SERVER_CONFIG_PARAM"));
            cursor.SetInt(0, iSetting);
            IOKDBResultSet resultSet = cursor.Open(1);
            // A missing row raises RESULT_INVALID_ARGUMENT, the code InitEndUserObjectCacheTimeout
            // relies on to fall back to its default.
            if (resultSet.IsEmpty())
            {
                PTBase.ThrowExceptionStatic("GetServerConfigParameter(): invalid setting id " + iSetting + ".", RESULT_INVALID_ARGUMENT);
            }
            IOKDBRow row = resultSet.GetRow(0);
            bool isCacheable = !(0 == row.GetInt("IsCacheable"));
            int valueType = row.GetInt("ValueType");
            String strValue = row.GetString("Value");
            // The value read here is returned without being added to the cache, so only rows
            // loaded by InitServerConfigParams are served from memory.
            return Global.ConvertToObjectType(valueType, strValue);
        }

        public static void SetServerConfigParameter(InternalSession spIS, int iSetting, Object oValue)
        {
            // For a non-null value, the stored value type is read first so the string form can be
            // converted with Global.ConvertToObjectType; the database receives the string form.
            if (null != oValue)
            {
                /*change the value type to the data type corresponding to the value*/
                IOKDBCursor cur = spIS.CreateCursor(CorePkgSQL.GetQuery("GET_SERVER_CONFIG_PARAM_VAL_AND_TYPE"));
                cur.SetInt(0, iSetting);
                IOKDBResultSet rs = cur.Open(1);
                if (rs.IsEmpty())
                {
                    // A missing setting throws before any update is issued.
                    PTBase.ThrowExceptionStatic("PTServerConfig contains no item with ID " + iSetting, RESULT_OPERATION_FAILED);
                }
                IOKDBRow curRow = rs.GetRow(0);
                int valueType = curRow.GetInt("ValueType");
                cur = null;
                String strValue = XPConvert.ToString(oValue);
                Object converted = Global.ConvertToObjectType(valueType, strValue);
                // The "?" placeholder makes the update bind the value at index 0 and the setting
                // id at index 1.
                String[] args = { "?" };
                String strQuery = CorePkgSQL.GetQuery("UPDATE_SERVER_CONFIG_PARAM", args);
                IOKDBCommand cmd = spIS.CreateCommand(strQuery);
                cmd.SetString(0, strValue);
                cmd.SetInt(1, iSetting);
                cmd.Execute();
                cmd = null;
            }
            else
            {
                // Here the template gets a literal NULL, so only the setting id is bound, at index
                // 0.
                String[] args = { "NULL" };
                String strQuery = CorePkgSQL.GetQuery("UPDATE_SERVER_CONFIG_PARAM", args);
                IOKDBCommand cmd = spIS.CreateCommand(strQuery);
                cmd.SetInt(0, iSetting);
                cmd.Execute();
                cmd = null;
            }
            // Changing any of the four search host or port settings tells a newly created indexer
            // to refresh its search connections after the database write.
            if ((iSetting == PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_HOST_NAME) ||
            (iSetting == PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_PORT_NUMBER) ||
            (iSetting == PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME) ||
            (iSetting == PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER))
            {
                GlobalSysInfo.logger.Info("SetServerConfigParameter Dirtying search connections cache");

                //signal a connection recache
                IPTIndexer indexer = spIS.GetSession().GetSearchFactory().createIndexer();
                indexer.SetSettings(7 + 1, 1);
            }
            lock (GetSharedCacheLock())
            {
                String strCombo = CreateCacheKey(GlobalSysInfo.GetMachineName(), iSetting);
                // Only entries already cached are updated, with oValue stored exactly as passed;
                // uncached settings stay uncached and are read from the database next time.
                if (null != g_mapCachedConfigParameters.GetElement(strCombo))
                {
                    g_mapCachedConfigParameters.PutElement(strCombo, oValue);
                }
            }
        }

        /// <summary>
        /// Changes only the in-memory cache, with no database write, and only for keys already
        /// present.
        /// </summary>
        public static void EditServerConfigParameter(InternalSession spIS, int iSetting, Object oVal)
        {
            lock (GetSharedCacheLock())
            {
                String strCombo = CreateCacheKey(GlobalSysInfo.GetMachineName(), iSetting);
                if (null != g_mapCachedConfigParameters.GetElement(strCombo))
                {
                    g_mapCachedConfigParameters.PutElement(strCombo, oVal);
                }
            }
        }

        /// <summary>
        /// Reads the schema version setting through GetServerConfigParameter and compares it with
        /// the expected constant. A mismatch is only logged, not thrown, and the flag is cleared
        /// either way, so the check runs at most once per process unless the read throws.
        /// </summary>
        public static void VerifySchemaVersion(InternalSession spIS)
        {
            if (g_bVersionCheckRequired)
            {
                String version = XPConvert.ToString(GetServerConfigParameter(spIS, 45));
                if (!version.Equals(PT_RDBMS_SCHEMA_VERSION_EXPECTED))
                {
                    GlobalSysInfo.logger.Error("Dalrilia Schema version mismatch.  Code version: {0}, database version: {1}.", PT_RDBMS_SCHEMA_VERSION_EXPECTED, version);
                }
                g_bVersionCheckRequired = false;
            }
        }
    }
}
