using System;

using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.resource;
using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.counters;
using com.dalrilia.server.impl.users;
using com.dalrilia.openkernel.impl.search;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;


namespace com.dalrilia.server.impl.core
{
    /// <summary>
    /// Session object for one signed-in user. All fields marked ms_ are static, so the service
    /// handles, the job identifiers, the log level and the job log batch are shared by every
    /// instance in the process.
    /// </summary>
    public class InternalSession: PTBase
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(InternalSession));

        private static readonly OpenLogger jobLogger = OpenLogService.GetLogger(PortalLogComponents.JobLog, typeof(InternalSession));

        // to save db connections, use one connection for the entire
        //  job and cache the entries
        private static IOKDBCommand ms_dbLogCommand= null;
     
        private static IOKDBTransaction ms_dbLogTransaction= null;
 
        /// <summary>
        /// Number of job log chunks added to the open batch since the last flush. It is reset to 0
        /// on every flush.
        /// </summary>
        private static int ms_TotalLinesInCache= 0;
        /// <summary>
        /// Longest piece of a job log message written to one row. Longer messages are split into
        /// several rows.
        /// </summary>
        private const int PT_MAX_LOGLINE_LENGTH = 1330;
        /// <summary>
        /// The pending batch is flushed once it holds this many chunks.
        /// </summary>
        private const int PT_MAX_CACHED_LOG_LINES=10;

        // to save db connections, use one connection for the entire
        //  batch
        private static long ms_nLastCacheFlushMillis= 0; // ms

        /// <summary>
        /// The pending batch is also flushed when a new chunk arrives more than this long after the
        /// first chunk of the batch. Nothing flushes on a timer, so FlushJobMessages is still
        /// needed at the end of a job.
        /// </summary>
        private  const long PT_MAX_CACHEFLUSH_INTERVAL_MILLIS= 10000; //ms
        private static IOKContext ms_ConfigContext = null;
        private static IOKCachingService ms_CacheService = null;
        private static IOKHttpService ms_HttpService = null;
        private static IOKResourceMgmtService ms_ResourceMgmtService = null;
        private static ISearchService ms_SearchService = null;
        private static IOKCounterSystem ms_CounterService = null;
        private static IOKDatabaseService ms_DatabaseService = null;

        /// <summary>
        /// Job context read by JobLogMsg. While the job ID or the instance ID is 0, JobLogMsg
        /// writes nothing to the database.
        /// </summary>
        private static int ms_nJobID = 0;
        private static int ms_nJobInstanceID = 0;
        private static int ms_nJobOpID = 0;	//!< current job operation id
        private static int ms_nJobOpClassID = 0;	//!< current job operation classid (kind)
        private static int ms_nLogLevel = 0;

        /// <summary>
        /// Running sequence number stamped on each job log row written by JobLogMsg. It only resets
        /// through ResetJobLogCounter.
        /// </summary>
        private static int ms_nlogcommitcounter = 0;

        private static object ms_JoblogLock = new object();

        private bool m_bUserInfoInitialized;
        private String m_strRelativeDocURLPrefix;
        private IOKHttpSession m_HttpSession = null;
        private IPTState m_SessionState = null;
        private PTSessionInfo m_SessionInfo = null;
        private IPTUserInfo m_UserInfo = null;
        private String m_strLocale;
        private String m_strLanguage;
        private int m_nCharSet;

        /// <summary>
        /// One token utility shared by all sessions, used both to issue tokens and to validate
        /// them.
        /// </summary>
        private static TokenUtility m_TokenUtility = new TokenUtility();

        public InternalSession()
        {
            m_strRelativeDocURLPrefix = "";
            m_nCharSet = 0; // default
            m_strLanguage = "";
            m_strLocale = "";
            m_UserInfo = null;
            m_bUserInfoInitialized = false;m_SessionState = new PTState();
        }

        /**
  * Initializes the DBConnection pool. Should be called by the InitServer routine of the first JVM
  * and in every subsequent JVM-port cros, like servlet filter's init method.
  *
  * @param context Dalrilia Configuration Context
  */
        public static void Init(IOKContext context)
        {
            ms_ConfigContext = context;
            // The database service is resolved first because the other lookups and all later
            // queries go through the shared static handles set here.
            ms_DatabaseService = OKDBFactory.getInstance(ms_ConfigContext);

            ms_CacheService = OKCacheFactory.getInstance(ms_ConfigContext);
            ms_HttpService = OKHttpFactory.getInstance(ms_ConfigContext);
            ms_ResourceMgmtService = OKTempFileFactory.getInstance(ms_ConfigContext);
            ms_CounterService = OKCounterFactory.getInstance(ms_ConfigContext);

            IOKLogService logService = OKLogFactory.getInstance(ms_ConfigContext);
            OpenLogService.initialize(ms_ConfigContext);
            // The search component must exist in the configuration. Its settings are read
            // directly, with no null check.
            IOKComponent retMan = context.getComponentByType("http://www.dalrilia.com/config/component/types/search");
            IOKSetting setting = retMan.getSetting("search:languages-directory");
            IOKSetting multiWord = retMan.getSetting("search:document-to-text-command");

            SearchService.Init(setting.getStringValue(), multiWord.getStringValue(), 
                true, logService.GetName(), logService.IsRestrictedToLocalHost());

            // A missing searchable-timeout setting defaults to 0.
            int searchableTimeout = retMan.getSettingValue("search:searchable-timeout", 0);
            ms_SearchService = SearchService.GetInstance();
            ms_SearchService.SetSearchableTimeout(searchableTimeout);
        }
        // Release any resources held by the master application instance
        // after the application has finished running
        public static void Shutdown()
        {
            com.dalrilia.openkernel.impl.search.SearchService.ShutDown();
        }

        public static IOKContext GetConfigContext()
        {
            return ms_ConfigContext;
        }

        public static IOKCachingService GetCachingService()
        {
            return ms_CacheService;
        }

        public static IOKHttpService GetHttpService()
        {
            return ms_HttpService;
        }

        public static IOKResourceMgmtService GetResourceMgmtService()
        {
            return ms_ResourceMgmtService;
        }

        public static IOKCounterSystem GetCounterService()
        {
            return ms_CounterService;
        }

        public static ISearchService GetSearchService()
        {
            return ms_SearchService;
        }

        public static IOKDatabaseService GetDatabaseService()
        {
            return ms_DatabaseService;
        }

        /**
         * Initialize OKCore with the specified userID.
         *
         * @param nUserID        Valid PT user ID
         * @param strPassword    Optional password to authenticate
         * @param oSecurityProviderInfo This can be one of many things, depending on the security provider
         *  certificate = The Security Provider certificate PTBASE64 encoded encrypted with the public key. 
         *  username = null
         *  password = null
         * PT_AUTHENTICATE_VIA_PROVIDER_USING_USERNAME;
         *  certificate = The Security Provider certificate PTBASE64 encoded encrypted with the public key. 
         *  username = The username resolved on acceptgateway in the format "SecurityAccessPrincipal:Username". 
         *  password = The secret message(timestamp+randomkey) PTBASE64 encoded and encrypted with the Public Key of SecurityProvider.
         * 
         // The following method will try to find a user with user id User ID.  The db connection might time out and thus throw an XPDBExceptionBase.      
         * @param strServerName
         */
        public virtual void Connect(int nUserID, String strPassword, Object oSecurityProviderInfo, String strServerName, bool bAuthenticate, bool bCheckAccountIsLocked)
        {
            GlobalSysInfo.InitServerConfigInfo(this, strServerName);

            // Looks up the user by object ID. Only the first row of the result is used.
            IOKDBCursor pCursor = CreateCursor(CorePkgSQL.GetQuery("GET_USER_AUTH_INFO_BY_ID"));

            pCursor.SetInt(0, nUserID);
            IOKDBResultSet results = pCursor.Open(-1);
            if (results.IsEmpty())
            {
                ThrowException("InternalSession.Connect(): UserID (" + nUserID + ") not found.", PT_RESULTCODES.PT_E_USERNAMENOTFOUND);
            }

            InternalConnect(results, strPassword, oSecurityProviderInfo, bAuthenticate, bCheckAccountIsLocked);
        }

        public virtual void Connect(String strUserName, String strPassword, Object oSecurityProviderInfo, String strServerName, bool bAuthenticate, bool bCheckAccountIsLocked)
        {
            GlobalSysInfo.InitServerConfigInfo(this, strServerName);

            // The name is standardized before hashing, so differently written forms of the same
            // name map to the same pair of CRC values. The query matches on both CRC halves.
            XPCRC.XPCRCValue crcValue = PTUser.GetUserNameCRC(PTUser.ConvertToStandardUserName(strUserName));
            int nCrcA = crcValue.m_crcA;
            int nCrcB = crcValue.m_crcB;

            IOKDBCursor pCursor = CreateCursor(CorePkgSQL.GetQuery("GET_USER_AUTH_INFO_BY_NAME_CRC"));

            pCursor.SetInt(0, nCrcA);
            pCursor.SetInt(1, nCrcB);

            IOKDBResultSet results = pCursor.Open(-1);

            if (results.IsEmpty())
            {
                ThrowException("InternalSession.Connect(): User '" + strUserName + "' not found.", PT_RESULTCODES.PT_E_USERNAMENOTFOUND);
            }

            InternalConnect(results, strPassword, oSecurityProviderInfo, bAuthenticate, bCheckAccountIsLocked);
        }

        /// <summary>
        /// Shared by all Connect paths. It checks the account lock, then the password, then builds
        /// the session info, checks the schema version and writes a login audit entry. If it
        /// throws, m_SessionInfo is left unchanged.
        /// </summary>
        private void InternalConnect(IOKDBResultSet results, String strPassword, Object securityProviderInfo, bool bAuthenticate, bool bCheckAccountIsLocked)
        {
            IOKDBRow row = results.GetRow(0);
            String strLoginName = row.GetString("LoginName");
            int nUserID = row.GetInt("ObjectID");
            int nUserType = row.GetInt("UserType");

            if (bCheckAccountIsLocked)
            {
                // A nonzero UserID column means a lock row exists for this account.
                int nLockedBy = row.GetInt("UserID");
                if (nLockedBy != 0)
                {
                    XPDateTime lockTimestamp = row.GetDate("LockCreated");
                    bool bCanExpire = (row.GetInt("LockCanExpire") != 0);
                    // Job-created locks are recognised only by this exact description text. Any
                    // other wording counts as a normal lock.
                    bool bLockedByJob = (row.GetString("Description").Equals("This user has been locked by a User Synchronization Job."));

                    // An expiring lock that has run out is removed, and login continues to the
                    // password check below.
                    if (bCanExpire && AccountLockHasExpired(lockTimestamp))
                    {
                        logger.Info("Found locked user account that CAN expire and HAS expired.  Unlocking UserID {0}.", nUserID);
                        PTUser.UnlockUserAccount(nUserID, this);
                    }
                    else if (bAuthenticate && bLockedByJob)
                    {
                        //  Lock was taken out by job.  Try to authenticate this user.
                        //  If successful, then unlock the account and proceed as usual.
                        if (Authenticator.Authenticate(row, strPassword, securityProviderInfo, this, true))
                        {
                            logger.Info("UserID {0} can be authenticated against the remote provider even though locked by job, unlocking account.", nUserID);
                            PTUser.UnlockUserAccount(nUserID, this);
                        }
                        else
                        {
                            logger.Info("UserID {0} failed to be authenticated against the remote provider, leaving account locked.", nUserID);
                            ThrowException("InternalSession.InternalConnect(): This user account is locked. Please contact your system administrator.",
                                PT_RESULTCODES.PT_E_ACCOUNTLOCKED);
                        }
                    }
                    else
                    {
                        ThrowException("InternalSession.InternalConnect(): This user account is locked. Please contact your system administrator.",
                            PT_RESULTCODES.PT_E_ACCOUNTLOCKED);
                    }
                }
            }

            // Users of type 1 skip password authentication even when bAuthenticate is true.
            if (bAuthenticate && 1 != nUserType)
            {
                if (!Authenticator.Authenticate(row, strPassword, securityProviderInfo, this, true))
                {
                    ThrowException("InternalSession.InternalConnect(): Invalid password.", PT_RESULTCODES.PT_E_PASSWORDINVALID);
                }
            }

            String strLoginUniqueName = row.GetString("AuthUniqueName");
            String strUserName = row.GetString("Name");

            // Session info is replaced under the shared lock so other threads never see a
            // half-built object.
            lock (GetSynchronizeLock())
            {
                m_SessionInfo = new PTSessionInfo(this, strUserName, nUserID, strLoginUniqueName, strLoginName, nUserType);
            }

            // may log a warning if schema version is bad, or throw an exception if substantial mismatch
            VerifySchemaVersion();

            // Audit type 8 is recorded only if the AUDIT_LEVEL bit mask includes it (see
            // AuditMsg).
            AuditMsg(1, GetSessionInfo().GetCurrentUserID(), GetSessionInfo().GetCurrentUserName(),
                8, "User '" + GetSessionInfo().GetCurrentUserName() + "' is logging in.");
        }

        /// <summary>
        /// Sign-in by numeric user name and password. It is refused unless ALLOW_NUMERIC_PASSWORDS
        /// is nonzero.
        /// </summary>
        public virtual void NumericConnect(String strNumericUserName, String strNumericPassword, Object oSecurityProviderInfo)
        {
            GlobalSysInfo.InitServerConfigInfo(this, GlobalSysInfo.GetMachineName());
            int iUnameAllowed = XPConvert.ToInteger(GetServerConfigParameter((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_NUMERIC_AUTH));
            if (0 == iUnameAllowed)
            {
                ThrowException("NumericConnect: Numeric Authentication is not allowed.", -2147199997);
            }

            String strQuery = CorePkgSQL.GetQuery("LOOKUP_NUMERIC_USERNAME");
            IOKDBCursor pCursor = CreateCursor(strQuery);

            pCursor.SetString(0, strNumericUserName);
            IOKDBResultSet results = pCursor.Open(-1);
            int nCount = results.GetNumRows();

            // The numeric name must match exactly one row. Zero rows and duplicate rows are both
            // rejected.
            if (0 == nCount)
            {
                ThrowException("NumericConnect: No such numeric user name", -2147200000);
            }
            if (1 < nCount)
            {
                ThrowException("NumericConnect: Numeric user name is not unique in database.", -2147200000);
            }

            IOKDBRow userAuthenticationInfo = results.GetRow(0);
            String strNumPassword = userAuthenticationInfo.GetString("NumPassword");
            // An empty stored value means no numeric password has been set. That case is rejected
            // before any decryption is tried.
            if (strNumPassword.Equals(""))
            {
                ThrowException("NumericConnect: Numeric Password hasn't yet been assigned for this user.", -2147199999);
            }

            // The stored value is decrypted with the numeric user name as input, then compared
            // with the entered value as plain text.
            String strDecryptedNumPassword = PTUser.DecryptPassword(strNumPassword, strNumericUserName);

            if (strDecryptedNumPassword.Equals(strNumericPassword))
            {
                // The numeric password is already verified here, so normal authentication is off.
                // The account lock check stays on.
                InternalConnect(results, "", oSecurityProviderInfo, false, true);
            }
            else
            {
                int nUserID = userAuthenticationInfo.GetInt("ObjectID");
                // A wrong numeric password counts toward the bad-login list, the same as other
                // failed logins.
                Authenticator.AddToBadLoginList(nUserID, this);
                ThrowException("NumericConnect: Invalid Numeric Password", -2147199999);
            }
        }

        /// <summary>
        /// Returns true only when the lock is older than LOGIN_LOCK_EXPIRATION minutes. A null
        /// creation time, or a negative setting, means the lock never expires. For example, a
        /// 30-minute setting gives 30 * 1000 * 60 = 1,800,000 ms, so a lock created at T has
        /// expired once the current time is at or past T + 1,800,000.
        /// </summary>
        private bool AccountLockHasExpired(XPDateTime xpdtLockCreated)
        {
            if (null == xpdtLockCreated)
            return false; 

            int nLockExpirationMinutes = XPConvert.ToInteger(GetServerConfigParameter((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_USERACCOUNT_LOCKMINUTES));

            if (nLockExpirationMinutes < 0)
                return false;

            long currentTimeMilliSeconds = XPSystem.GetCurrentTimeMilliSec();
            if (!(xpdtLockCreated.GetTimeInMilliSeconds() + XPConvert.ToInteger(nLockExpirationMinutes) * 1000 * 60 > currentTimeMilliSeconds))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /**
 * Check the server meta data against our schema meta data. Returns a warning if they aren't even, and
 * an exception if they are sufficiently unevene to warrant serious concern (for instance, if the server
 * is from three service packs ago).
 */
        private void VerifySchemaVersion()
        {
            GlobalSysInfo.VerifySchemaVersion(this);
        }

        public virtual IPTSession GetSession()
        {
            PTSession pts = new PTSession();
            pts.Init(this);
            return pts;
        }

        public virtual IPTSessionInfo GetSessionInfo()
        {
            return m_SessionInfo;
        }

        public virtual Object GetServerConfigParameter(int iSetting)
        {
            return GlobalSysInfo.GetServerConfigParameter(this, iSetting);
        }

        public virtual void SetServerConfigParameter(int iSetting, Object oValue)
        {
            GlobalSysInfo.SetServerConfigParameter(this, iSetting, oValue);
        }

        /// <summary>
        /// Signs in as the named user with no password and no lock check. The new session's user
        /// name is logged.
        /// </summary>
        public virtual IPTSession ImpersonateUser(String strUserName)
        {
            InternalSession pNewSession = new InternalSession();
            pNewSession.Connect(strUserName, null, null, null, false, false);
            int nUserID = pNewSession.m_SessionInfo.GetCurrentUserID();
            logger.Info("Successfully impersonated as user \"{1}\" (userid {0})", nUserID, strUserName);
            return pNewSession.GetSession();
        }

        /// <summary>
        /// Same as the name version, but by user ID. The current log level is also applied to the
        /// new session.
        /// </summary>
        public virtual IPTSession ImpersonateUser(int nUserID)
        {
            InternalSession pNewSession = new InternalSession();
            pNewSession.Connect(nUserID, null, null, null, false, false);
            pNewSession.SetLogLevel(GetLogLevel());
            String strUserName = pNewSession.m_SessionInfo.GetCurrentUserName();
            logger.Info("Successfully impersonated as user \"{1}\" (userid {0})", nUserID, strUserName);
            return pNewSession.GetSession();
        }

        // This method has two differences with ImpersonateUser (int nUserID) -
        // 1) For impersonation it does not do group/user expansions. 
        // 2) It bypasses the check for UserSearchableAttribute table.
        public virtual IPTSession DangerousImpersonateUserLight(int nUserID)
        {
            // In order to bypass the check for UserSearchableAttribute table, we need
            // to look up whether the server is a portal server or not.
            GlobalSysInfo.InitServerConfigInfo(this, GlobalSysInfo.GetMachineName());
            // No database lookup is done. The session info holds the given ID and fixed
            // placeholder names, so an unknown ID is not detected here.
            InternalSession pNewSession = new InternalSession();
            PTSessionInfo sessionInfo =
                new PTSessionInfo(this, "SystemImpersonatedUser", nUserID, "SystemImpersonatedUser", "SystemImpersonatedUser");
            pNewSession.m_SessionInfo = sessionInfo;
            pNewSession.SetLogLevel(GetLogLevel());
            VerifySchemaVersion();
            return pNewSession.GetSession();
        }

        /// <summary>
        /// Issues a token bound to the current user ID. m_SessionInfo must already be set, meaning
        /// Connect must have succeeded.
        /// </summary>
        public virtual String GetToken(int iLifeTimeMinutes)
        {
            int nUserId = m_SessionInfo.GetCurrentUserID();
            String strToken = m_TokenUtility.CreateToken(nUserId, iLifeTimeMinutes, this);
            return strToken;
        }

        public virtual void Reconnect(String strToken)
        {
            lock (GetSynchronizeLock())
            {
                GlobalSysInfo.InitServerConfigInfo(this, GlobalSysInfo.GetMachineName());
                // The token is validated before its user ID is read. An invalid token throws
                // before any connection is attempted.
                bool bStatus = m_TokenUtility.ValidateToken(strToken, this);
                if (!bStatus)
                {
                    ThrowException("InternalSession.Reconnect():  Invalid token.", -2147024809);
                }
                int nUserId = m_TokenUtility.GetTokenUserID(strToken);
                // Reconnecting by token skips the password check but still enforces the account
                // lock.
                Connect(nUserId, null, null, GlobalSysInfo.GetMachineName(), false, true);

                logger.Info("Successfully reconnected user {0}", GetSessionInfo().GetCurrentUserName());
            }
        }

        // Database helper methods...

        public virtual IOKDBCommand CreateCommand(String strSQL)
        {
            return ms_DatabaseService.CreatePTCommand(strSQL);
        }

        public virtual IOKDBCommand CreateCommand(String strSQL, int iTimeoutSecs)
        {
            return ms_DatabaseService.CreatePTCommand(strSQL, iTimeoutSecs);
        }

        /// <summary>
        /// Create a cursor that is passed to the database
        /// </summary>
        /// <param name="strSQL">The passed SQL must not have a trailing "for read only" clause. If there is one, the query will fail</param>
        /// <returns></returns>
        public virtual IOKDBCursor CreateCursor(String strSQL)
        {
            return ms_DatabaseService.CreatePTCursor(strSQL);
        }

        /// <summary>
        /// Create a cursor in the database
        /// </summary>
        /// <param name="strSQL">The passed SQL must not have a trailing "for read only" clause. If there is one, the query will fail</param>
        /// <param name="iTimeoutSecs"></param>
        /// <returns></returns>
        public virtual IOKDBCursor CreateCursor(String strSQL, int iTimeoutSecs)
        {
            return ms_DatabaseService.CreatePTCursor(strSQL, iTimeoutSecs);
        }

        /**
         * Create and begin a database transaction.
         */
        public virtual IOKDBTransaction BeginTrans()
        {
            // If Begin fails, the transaction is aborted before the exception is rethrown, so
            // callers never receive a transaction that was not started.
            IOKDBTransaction pTransaction = ms_DatabaseService.CreatePTTransaction();
            try
            {
                pTransaction.Begin();
            }
            catch (XPException xpe)
            {
                pTransaction.Abort();
                throw xpe;
            }

            return pTransaction;
        }

        /// <summary>
        /// A null transaction is ignored. The same holds for RollbackTrans.
        /// </summary>
        public virtual void CommitTrans(IOKDBTransaction transaction)
        {
            if (null != transaction)
            {
                transaction.Commit();
            }
        }

        public virtual void RollbackTrans(IOKDBTransaction transaction)
        {
            if (null != transaction)
            {
                transaction.Abort();
            }
        }

        public virtual IOKDBCommand CreateTable(String strSQL, IOKDBTransaction transaction)
        {
            IOKDBCommand pStatement = this.CreateCommand(strSQL);

            return pStatement;
        }

        public virtual IOKDBStoredProcedureCommand CreateStoredProcedureCommand(String strSQL)
        {
            return ms_DatabaseService.CreatePTStoredProcedureCommand(strSQL);
        }


        /*******************************************************************
     *
     * Utility methods
     *
     ***************************************************************************/

        /**
 * Generate a unique object ID for a certail class.
 * @param nClassID	The class ID for which to request the next new object ID.
 * @return The next unique object ID for this class.
 **/
        public virtual int GenerateObjectID(int nClassID)
        {
            return this.BulkGenerateObjectIDs(nClassID, 1);
        }

        // use one db connection for a joblogging session
        private Object GetJobLogLock()
        {
            return ms_JoblogLock;
        }

        /// <summary>
        /// Writes a job log line to the database when a job is active and the message type passes
        /// the log level filter. Rows are batched in one shared transaction. The message is always
        /// sent to jobLogger first, whatever the filter decides.
        /// </summary>
        public virtual void JobLogMsg(int nMsgType, String strMsg)
        {
            jobLogger.Debug(strMsg);
            XPAssert.AssertArgumentNotNull("InternalSession.JobLogMsg(): message string was null.", strMsg);
            bool bLog = false;
            int nLogLevel = ms_nLogLevel;
            int nJobID = ms_nJobID;
            int nJobInstanceID = ms_nJobInstanceID;

            if ((0 == nJobID) || (0 == nJobInstanceID))
            {
                // logmsgs are only inserted here during job runs; but you can have a 0 nLogLevel still during a
                // real job, so check for this first
                return;
            }

            // Filter by log level: DETAIL keeps every message, VERBOSE keeps errors and warnings,
            // SUMMARY keeps errors only. A level of 0 or any other value keeps nothing.
            if (0 != nLogLevel)
            {
                switch (nLogLevel)
                {
                    case (int)PTJOBLOGDetailLevels.DETAIL:
                        bLog = true;
                        break;
                    case (int)PTJOBLOGDetailLevels.VERBOSE:
                        if ((int)PTJOBLOGMsgTypes.ERROR == nMsgType || (int)PTJOBLOGMsgTypes.WARN == nMsgType)
                        {
                            bLog = true;
                        }
                        break;
                    case (int)PTJOBLOGDetailLevels.SUMMARY:
                        if ((int)PTJOBLOGMsgTypes.ERROR == nMsgType)
                        {
                            bLog = true;
                        }
                        break;
                    default:
                        bLog = false;
                        break;
                }
            }

            if (bLog)
            {

                // The batch, its counters and the sequence number are static. Every change to them
                // must stay inside this lock.
                lock (GetJobLogLock())
                {
                    String strDateTime = GetJobLogDateTimeStamp();
                    String strFullMsg = strDateTime + "- " + strMsg;

                    // to save db connections, use one connection for the entire
                    // batch and cache the entries
                    try
                    {

                        // The timestamped message is cut into pieces of at most 1330 characters,
                        // one row per piece. For example, a 3,000-character message becomes rows
                        // of 1330, 1330 and 340 characters.
                        int nLength = strFullMsg.Length;
                        int nOffset = 0;
                        while (nLength > 0)
                        {
                            // The first chunk after a flush, or after a failure, opens a new
                            // transaction and insert command. Later chunks join the same batch.
                            if (null == ms_dbLogTransaction)
                            {
                                ms_dbLogTransaction = BeginTrans();
                                ms_dbLogCommand = CreateTable(CorePkgSQL.GetQuery("INSERT_JOB_LOG_ENTRY"), ms_dbLogTransaction);
                            }

                            // Each chunk gets its own sequence number, including chunks of the
                            // same message.
                            ms_nlogcommitcounter++;

                            String strTemp;
                            if (nLength > PT_MAX_LOGLINE_LENGTH)
                            {
                                strTemp = XPStringUtility.Substring(strFullMsg, nOffset, nOffset + PT_MAX_LOGLINE_LENGTH);
                                nOffset += PT_MAX_LOGLINE_LENGTH;

                            }
                            else
                            {
                                strTemp = XPStringUtility.Substring(strFullMsg, nOffset);
                            }
                            nLength -= strTemp.Length;

                            ms_dbLogCommand.SetInt(0, nJobInstanceID);
                            ms_dbLogCommand.SetInt(1, nJobID);
                            ms_dbLogCommand.SetInt(2, ms_nJobOpClassID);
                            ms_dbLogCommand.SetInt(3, ms_nJobOpID);
                            ms_dbLogCommand.SetInt(4, ms_nlogcommitcounter);
                            ms_dbLogCommand.SetString(5, strTemp);
                            ms_dbLogCommand.SetInt(6, nOffset / PT_MAX_LOGLINE_LENGTH);

                            ms_dbLogCommand.AddBatch(ms_dbLogTransaction);
                            // The flush timer starts at the first chunk of a batch, not at the
                            // previous flush. Time spent before the first chunk therefore does not
                            // count toward the interval.
                            if (0 == ms_TotalLinesInCache)
                            {
                                // since it may take a while to perform the first batch insertion, lets start counting from when we added the first line.
                                ms_nLastCacheFlushMillis = XPSystem.GetCurrentTimeMilliSec();
                            }
                            long currentTime = XPSystem.GetCurrentTimeMilliSec();
                            long cacheInterval = currentTime - ms_nLastCacheFlushMillis;
                            ms_TotalLinesInCache++;
                            // The batch is flushed after 10 chunks, or when a chunk arrives more
                            // than 10 s after the batch started. Flushing runs the batch, commits
                            // it and clears all batch state.
                            if ((ms_TotalLinesInCache >= PT_MAX_CACHED_LOG_LINES) || (cacheInterval > PT_MAX_CACHEFLUSH_INTERVAL_MILLIS))
                            {
                                logger.Info("JobLogMsg(): Flushing " + ms_TotalLinesInCache + " lines from the  Cache");
                                //execute the batch
                                ms_dbLogCommand.ExecuteBatch(ms_dbLogTransaction);
                                //close the transaction
                                CommitTrans(ms_dbLogTransaction);
                                //clean up
                                ms_dbLogTransaction = null;
                                ms_dbLogCommand = null;
                                ms_TotalLinesInCache = 0;
                                // every XXX seconds flush the content of the cache
                                ms_nLastCacheFlushMillis = XPSystem.GetCurrentTimeMilliSec();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The shared transaction is rolled back and the batch state cleared, so
                        // the next call starts a fresh batch. Chunks still pending in the failed
                        // batch are lost.
                        if (null != ms_dbLogTransaction)
                        {
                            RollbackTrans(ms_dbLogTransaction);
                            // to avoid hitting an exception while trying to log that we hit an error
                            ms_dbLogTransaction = null;
                            ms_dbLogCommand = null;
                        }
                        logger.Warn("Error while writing message '" + strMsg + "' to job log for job id " + ms_nJobID);
                        // we still need to throw the exception to continue our caller's function (was previosly
                        // checking return value (true|false) and stopping job run dependiing on what we returned)
                        throw XPException.GetInstance("Error while saving joblog message: " + e.Message, e);
                    }
                }
                logger.Info("logmsg of type {0} : {1}", XPConvert.ToString(nMsgType), strMsg);
            }
            else
            {
                logger.Info("logmsg: skipping low priority message of type {0} : {1}", XPConvert.ToString(nMsgType), strMsg);
            }
        }

        private String GetJobLogDateTimeStamp()
        {
            XPDateTime dtNow = new XPDateTime();
            XPDateFormat dateFormat = XPDateFormat.GetDateTimeInstance(XPDateFormat.MEDIUM, XPDateFormat.MEDIUM);

            String result = dateFormat.Format(dtNow);
            return result;
        }

        /// <summary>
        /// Writes out and commits whatever is still cached. Call it when a job ends, because a
        /// partial batch under 10 chunks is otherwise only flushed by a later message. When nothing
        /// is pending, it does nothing.
        /// </summary>
        public virtual void FlushJobMessages()
        {
            lock (GetJobLogLock())
            {
                if (null != ms_dbLogTransaction)
                {
                    logger.Info("CommitLastJobMessages(): Flushing " + ms_TotalLinesInCache + " lines from the  Cache");
                    ms_dbLogCommand.ExecuteBatch(ms_dbLogTransaction);
                    CommitTrans(ms_dbLogTransaction);
                    ms_dbLogTransaction = null;
                    ms_dbLogCommand = null;
                    ms_TotalLinesInCache = 0;
                    // every XXX seconds flush the content of the cache
                    ms_nLastCacheFlushMillis = XPSystem.GetCurrentTimeMilliSec();
                }
            }

        }

        /*
     Log a message to the joblog at the beginning of a job run(at the time the job is registered).
    */
        public virtual void ForceJobLogMsg(int nJobID, String strMsg)
        {
            // the next two queries do not need any transaction management outside of autocommit support.
            int nJobInstanceID = GetJobInstanceID(nJobID);
            int nNextSeqID = GetNextJobSeqID(nJobID, nJobInstanceID);

            ForceJobLogMsg(nJobID, nJobInstanceID, nNextSeqID, strMsg);
        }

        /*
* Log a set of messages to the joblog at the beginning of a job run(at the time the job is registered).
*/

        public virtual void ForceJobLogMsg(int nJobID, XPArrayList xpLogMsgs)
        {
            // the next two queries do not need any transaction management outside of autocommit support.
            int nJobInstanceID = GetJobInstanceID(nJobID);
            int nNextSeqID = GetNextJobSeqID(nJobID, nJobInstanceID);

            int xpLogMsgsSize = xpLogMsgs.GetSize();
            for (int index = 0; index < xpLogMsgsSize; index++)
            {
                String logMsg = (String)xpLogMsgs.GetElement(index);
                // to make it more efficient, all the lines could be added in one transaction, but
                // it's not clear the amount of entries is going to be that large, so leaving this as is.
                nNextSeqID = ForceJobLogMsg(nJobID, nJobInstanceID, nNextSeqID, logMsg);
            }
        }

        /// <summary>
        /// Returns 0 when no instance row exists for the job.
        /// </summary>
        private int GetJobInstanceID(int nJobID)
        {
            int nJobInstanceID = 0;

            String strQuery = CorePkgSQL.GetQuery("SELECT_JOB_INSTANCE_ID");
            IOKDBCursor pCursor = CreateCursor(strQuery);

            pCursor.SetInt(0, nJobID);
            IOKDBResultSet results = pCursor.Open(1);

            if (!results.IsEmpty())
            {
                nJobInstanceID = results.GetRow(0).GetInt(0);
            }

            return nJobInstanceID;
        }

        /// <summary>
        /// Returns the highest existing sequence number plus 1, or 1 when the query returns no row.
        /// </summary>
        private int GetNextJobSeqID(int nJobID, int nJobInstanceID)
        {
            int nNextSeqID = 0;

            // Get the sequence ID to insert this message on.
            String strQuery = CorePkgSQL.GetQuery("SELECT_MAX_JOBLOG_SEQID");
            IOKDBCursor pCursor = CreateCursor(strQuery);

            pCursor.SetInt(0, nJobID);
            pCursor.SetInt(1, nJobInstanceID);
            IOKDBResultSet results = pCursor.Open(1);

            if (!results.IsEmpty())
            {
                nNextSeqID = results.GetRow(0).GetInt(0);
            }

            return nNextSeqID + 1;
        }

        /// <summary>
        /// Each chunk is inserted with its own autocommitted command, with operation class and
        /// operation ID set to 0. Returns the sequence number to use for the next row. For example,
        /// starting at 5 with a message split into 3 chunks, rows 5, 6 and 7 are written and 8 is
        /// returned.
        /// </summary>
        private int ForceJobLogMsg(int nJobID, int nJobInstanceID, int nSeqID, String strMsg)
        {
            // for debugging message, we could switch it to Info
            jobLogger.Error(strMsg);
            String strDateTime = GetJobLogDateTimeStamp();
            String strFullMsg = strDateTime + "- " + strMsg;

            int nLength = strFullMsg.Length;
            int nOffset = 0;
            while (nLength > 0)
            {
                String strQuery = CorePkgSQL.GetQuery("INSERT_JOB_LOG_ENTRY");
                IOKDBCommand pCommand = CreateCommand(strQuery);

                String strTemp;
                if (nLength > PT_MAX_LOGLINE_LENGTH)
                {
                    strTemp = XPStringUtility.Substring(strFullMsg, nOffset, nOffset + PT_MAX_LOGLINE_LENGTH);
                    nOffset += PT_MAX_LOGLINE_LENGTH;

                }
                else
                {
                    strTemp = XPStringUtility.Substring(strFullMsg, nOffset);
                }
                nLength -= strTemp.Length;

                pCommand.SetInt(0, nJobInstanceID);
                pCommand.SetInt(1, nJobID);
                pCommand.SetInt(2, 0);
                pCommand.SetInt(3, 0);
                pCommand.SetInt(4, nSeqID);
                pCommand.SetString(5, strTemp);
                pCommand.SetInt(6, nOffset / PT_MAX_LOGLINE_LENGTH);
                pCommand.Execute();
                nSeqID++;
            }
            return nSeqID;
        }

        public virtual int GetLogLevel()
        {
            return ms_nLogLevel;
        }

        public virtual void SetLogLevel(int nLevel)
        {
            ms_nLogLevel = nLevel;
        }

        public virtual int GetIntlCharSet()
        {
            return m_nCharSet;
        }

        public virtual void SetIntlCharSet(int nCharSet)
        {
            m_nCharSet = nCharSet;
        }

        public virtual void ResetJobLogCounter()
        {
            ms_nlogcommitcounter = 0;
        }

        public virtual int GetCurrentJobID()
        {
            return ms_nJobID;
        }

        public virtual void SetCurrentJobID(int nJobID)
        {
            ms_nJobID = nJobID;
        }

        /// <summary>
        /// Creates the instance ID on first use from the CLASS_JOB_LOG counter and reuses it until
        /// SetJobInstanceID changes it. This runs under the job log lock, so concurrent first calls
        /// get the same ID.
        /// </summary>
        public virtual int GetJobInstanceID()
        {
            lock (GetJobLogLock())
            {
                if (0 == ms_nJobInstanceID)
                {
                    ms_nJobInstanceID = GenerateObjectID((int)PT_CLASSIDS.PT_JOBLOGINSTANCE_ID);
                }
                return ms_nJobInstanceID;
            }
        }

        public virtual void SetJobInstanceID(int nJobInstanceID)
        {
            lock (GetJobLogLock())
            {
                ms_nJobInstanceID = nJobInstanceID;
            }
        }

        public virtual int GetJobOpID()
        {
            return ms_nJobOpID;
        }

        public virtual void SetJobOpID(int nJobOpID)
        {
            ms_nJobOpID = nJobOpID;
        }

        public virtual int GetJobOpClassID()
        {
            return ms_nJobOpClassID;
        }

        public virtual void SetJobOpClassID(int nJobOpClassID)
        {
            ms_nJobOpClassID = nJobOpClassID;
        }

        public virtual String GetIntlLocale()
        {
            return m_strLocale;
        }

        public virtual void SetIntlLocale(String strLocale)
        {
            m_strLocale = strLocale;
        }

        public virtual String GetIntlLanguage()
        {
            return m_strLanguage;
        }

        public virtual void SetIntlLanguage(String strLanguage)
        {
            m_strLanguage = strLanguage;
        }

        /**
     * Generate a bunch of unique object ids for a certain class.
     * @param nClassID	The class ID for which to request the next new object ID.
     * @param nCount	The number of object IDs to generate (must be between 1 and 10000).
     * @return The first of the unique object IDs generated for this class.
     **/
        public virtual int BulkGenerateObjectIDs(int nClassID, int nCount)
        {
            // Counts outside 1 to 10000 throw before any database work is done.
            if (nCount < 1 || nCount > 10000)
            {
                ThrowException("Error: invalid # of object ids requested.  Must be between 1 and 10000, inclusive.", PT_RESULTCODES.PT_E_INVALIDARG);
            }

            int nFirstObjectID = 0;
            IOKDBTransaction transaction = null;
            try
            {
                transaction = BeginTrans();
                IOKDBCommand pCommand = CreateCommand(CorePkgSQL.GetQuery("UPDATE_NEXT_OBJECT_ID"));
                pCommand.SetInt(0, nCount);
                pCommand.SetInt(1, nClassID);
                pCommand.Execute(transaction);

                // this is a perfectly lame way to cut down namespace pollution
                pCommand = null;

                IOKDBCursor pCursor = CreateCursor(CorePkgSQL.GetQuery("SELECT_NEXT_OBJECT_ID"));
                pCursor.SetInt(0, nClassID);
                IOKDBResultSet results = pCursor.Open(transaction, -1);
                // Every class needs a row in PTObjectCounters. A missing row is a fatal error.
                if (results == null || results.IsEmpty())
                {
                    ThrowException("Error: PTObjectCounters table missing ClassID " + nClassID, PT_RESULTCODES.PT_E_FAIL);
                }

                nFirstObjectID = results.GetRow(0).GetInt("NextObjectID");

                nFirstObjectID -= nCount;
                // A first ID below 100 or above 2147483632 is fatal. The exception reaches the
                // catch below, which rolls back the counter increment.
                if (nFirstObjectID < 100 || nFirstObjectID > 2147483632)
                {
                    ThrowException("Invalid objectID (" + nFirstObjectID + ") generated for class (" + nClassID + ").", PT_RESULTCODES.PT_E_FAIL);
                }

            }
            catch (Exception pdbe)
            {
                // Any failure, including the range check, rolls back the counter increment, so no
                // IDs are used up.
                if (null != transaction)
                    RollbackTrans(transaction);

                throw XPException.GetInstance(pdbe);
            }
            // Commits only after the ID has passed every check.
            CommitTrans(transaction);
            return nFirstObjectID;
        }

        /*
 * This call does both logging and auditing. Because of the performance cost, it is recommended that
 * this facility be enabled only for testing purposes (not production).
 *
 * @param nObjectID     The object for which this event occured.
 * @param nAuditType    The type of event that occured (see the constants above).
 * @param strAuditMsg   Free-form text describing the event.
 */
        public virtual void AuditMsg(int nClassID, int nObjectID, String strObjectName, int nAuditType, String strAuditMsg)
        {
            // AUDIT_LEVEL is a bit mask. An event is recorded only when its type bit is set in it.
            int nAuditLevel = XPConvert.ToInteger(GetServerConfigParameter((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_AUDIT_CONFIG));

            if (0 == (nAuditLevel & nAuditType))
            {
                return;
            }

            // Messages of 255 characters or more are cut to 251 characters plus "...", giving 254
            // in total.
            if (!(strAuditMsg.Length < 255))
            {
                strAuditMsg = XPStringUtility.Substring(strAuditMsg, 0, 251) + "...";
            }

            // Line breaks become spaces so each audit entry stays on one log line and one column
            // value.
            strAuditMsg = Global.Replace(strAuditMsg, '\r', ' ');
            strAuditMsg = Global.Replace(strAuditMsg, '\n', ' ');

            long nTimestamp = XPSystem.GetCurrentTimeMilliSec();

            String[] args;
            // For event type 32 with no signed-in session, the object ID is recorded as the user
            // ID. Any other type with no session info fails when the user ID is read.
            if ((32 == nAuditType) && (null == GetSessionInfo()))
            {
                args = new String[]  {
                XPConvert.ToString(nObjectID),
                XPConvert.ToString(nClassID),
                strObjectName,
                XPConvert.ToString(nObjectID),  // no user object
                strAuditMsg};
                logger.Info(Global.ReplaceTokens("***AUDIT: [objectid={0},classid={1},objname={2},userid={3}] {4}", args));
            }
            else
            {
                args = new String[]  {
                XPConvert.ToString(nObjectID),
                XPConvert.ToString(nClassID),
                strObjectName,
                XPConvert.ToString(GetSessionInfo().GetCurrentUserID()),
                strAuditMsg};
                logger.Info(Global.ReplaceTokens("***AUDIT: [objectid={0},classid={1},objname={2},userid={3}] {4}", args));
            }

            String strQuery = CorePkgSQL.GetQuery("INSERT_AUDIT_MESSAGE");
            IOKDBCommand pCommand = CreateCommand(strQuery);
            pCommand.SetInt(0, nClassID);
            pCommand.SetInt(1, nObjectID);
            pCommand.SetString(2, strObjectName);
            if ((32 == nAuditType) && (null == GetSessionInfo()))
            {
                pCommand.SetInt(3, nObjectID);        // No user session
            }
            else
            {
                pCommand.SetInt(3, GetSessionInfo().GetCurrentUserID());
            }
            pCommand.SetString(4, GlobalSysInfo.GetMachineName());
            pCommand.SetDate(5, new XPDateTime(nTimestamp));
            pCommand.SetInt(6, nAuditType);
            pCommand.SetString(7, strAuditMsg);
            pCommand.Execute();
        }

        public virtual void EditServerConfigParameter(int iSetting, Object oVal)
        {
            GlobalSysInfo.EditServerConfigParameter(this, iSetting, oVal);
        }

        /// <summary>
        /// The HTTP session is created lazily, once per InternalSession, under the shared lock.
        /// </summary>
        public virtual IOKHttpSession GetHttpUserSession()
        {
            lock (GetSynchronizeLock())
            {
                if (null == m_HttpSession)
                {
                    m_HttpSession = GetHttpService().CreateHttpSession();
                }
                return m_HttpSession;
            }
        }

        /**
 * Return a PTStates object containing the current server/session/request states.
 * This value may change dynamically, so programs should not hold onto copies of the
 * values in a PTStates object on interest, but re-query as needed. The main value of
 * the structure is that it allows one query to return all three values, and to have a
 * uniform inteface for upcoming services and resources that need to interact with state.
 */
        public virtual IPTStates GetStates()
        {
            IPTStates states = new PTStates();
            states.Add((int)PT_STATEMODES.PT_STATEMODES_APPLICATION, GetStateInternal((int)PT_STATEMODES.PT_STATEMODES_APPLICATION));
            states.Add((int)PT_STATEMODES.PT_STATEMODES_SESSION, GetStateInternal((int)PT_STATEMODES.PT_STATEMODES_SESSION));
            states.Add((int)PT_STATEMODES.PT_STATEMODES_REQUEST, GetStateInternal((int)PT_STATEMODES.PT_STATEMODES_REQUEST));
            return states;
        }

        /// <summary>
        /// The server state is shared across the application, the session state belongs to this
        /// object, and the request state is a fresh empty object on every call, so nothing stored
        /// in it persists.
        /// </summary>
        public virtual IPTState GetStateInternal(int nMode)
        {
            switch (nMode)
            {
                case (int)PT_STATEMODES.PT_STATEMODES_APPLICATION:
                    {
                        return GlobalSysInfo.GetAppState();
                    }
                case (int)PT_STATEMODES.PT_STATEMODES_SESSION:
                    {
                        return m_SessionState;
                    }
                case (int)PT_STATEMODES.PT_STATEMODES_REQUEST:
                    {
                        return new PTState();
                    }
                default:
                    {	// we check for this this during the snapshot, but don't trust our evolving code
                        throw ThrowException("InternalSession.GetStateInternal(): Invalid state ID requested.", -2147467263);
                    }
            }
        }



        /*
     * Get the URL prefix string; since the actual piece of data is stored in config space
     * in Oikos-compatiable DB, it's somewhat unwieldy to set and retrieve.
     * Note that this values can be implicitly set in PTSession
     */
        public virtual String GetRelativeDocURLPrefix()
        {
            // Loaded once from server configuration and cached. A missing or empty configured
            // value aborts the request.
            lock (GetSynchronizeLock())
            {
                if (null == m_strRelativeDocURLPrefix || 0 == m_strRelativeDocURLPrefix.Length)
                {
                    String strRelativeDocURLPrefix = (String)GetServerConfigParameter((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_DALRILIA_DISPLAYFILESDIRECTORY_URL);
                    if (null == strRelativeDocURLPrefix || 0 == strRelativeDocURLPrefix.Length)
                    {
                        // abort request entirely since this is unexpected
                        ThrowException("InternalSession.GetRelativeDocURLPrefix(): Display Files URL not set in the server configuration.",
                            PT_RESULTCODES.PT_E_BADSERVERCONFIG);
                    }
                    SetRelativeDocURLPrefix(strRelativeDocURLPrefix);
                }

                return m_strRelativeDocURLPrefix;
            }
        }

        /*
         * Set the URL prefix string; since the actual piece of data is stored in config space
         * in Oikos-compatiable DB, it's somewhat unwieldy to set and retrieve.
         * Note that this values can be implicitly set in PTSession and queried here as well (which should be faster?)
         */
        public virtual void SetRelativeDocURLPrefix(String strPrefix)
        {
            // Null or empty prefixes are rejected, so the character check below always has at
            // least one character to read.
            if (null == strPrefix || 0 == strPrefix.Length)
            {
                ThrowException("InternalSession.SetRelativeDocURLPrefix(): empty relative document URL prefix not allowed.",
                    PT_RESULTCODES.PT_E_BADSERVERCONFIG);
            }

            lock (GetSynchronizeLock())
            {
                // strip off trailing '/' just in case it's there
                XPStringBuilder url = new XPStringBuilder(strPrefix);
                int iLastCharPos = url.GetLength();
                if (XPStringUtility.CharAt(strPrefix, iLastCharPos - 1) == '/')
                {
                    m_strRelativeDocURLPrefix = url.Substring(0, iLastCharPos - 1);
                }
                else
                {
                    m_strRelativeDocURLPrefix = url.ToString();
                }
            }
        }

        /**
  * Return an IPTUserInfo object containing information about this user.
  * @return IPTUserInfo
  */
        public virtual IPTUserInfo GetUserInfo()
        {
            lock (GetSynchronizeLock())
            {
                // The initialized flag is set only after a real profile has been loaded. The
                // generic fallback is used until session info exists, so a later call can still
                // load the real profile.
                if (!m_bUserInfoInitialized)
                {
                    if (null != m_SessionInfo)
                    {
                        logger.Info("InternalSession.GetUserInfo(): initializing UserInfo from EOD.");
                        IPTProfileManager pManager = new PTProfileManager(this);
                        IPTUserInfo ui2 = pManager.GetUserInfo(m_SessionInfo.GetCurrentUserID());
                        // A user info object created earlier is merged with the loaded profile
                        // instead of replaced, so values set before sign-in are kept.
                        if (null != m_UserInfo)
                        {
                            m_UserInfo.Merge(ui2);
                        }
                        else
                        {
                            m_UserInfo = ui2;
                        }
                        // below assignment resolves issues with recursive creation of usersession.
                        m_bUserInfoInitialized = true;
                    }
                    else
                    {
                        logger.Info("InternalSession.GetUserInfo(): SessionInfo not available; returning generic UserInfo.");
                        if (null == m_UserInfo)
                        {
                            m_UserInfo = new PTUserInfo();
                        }
                    }

                }
                return m_UserInfo;
            }
        }

        /// <summary>
        /// Copy with its own session info, user info and session state, each cloned through its
        /// internal clone method. The HTTP session is not carried over, so the copy creates a new
        /// one on first use.
        /// </summary>
        public virtual InternalSession CloneInternalSession()
        {
            InternalSession is1 = new InternalSession();
            is1.m_bUserInfoInitialized = m_bUserInfoInitialized;
            is1.m_nCharSet = m_nCharSet;
            is1.m_strLanguage = m_strLanguage;
            is1.m_strLocale = m_strLocale;
            is1.m_strRelativeDocURLPrefix = m_strRelativeDocURLPrefix;
            is1.m_HttpSession = null; // Don't really want to preserve state on this one...
            is1.m_SessionInfo = (null != m_SessionInfo) ? m_SessionInfo.InternalCloneSessionInfo(is1) : null;
            is1.m_UserInfo = ((null != m_UserInfo) ? ((PTUserInfo)m_UserInfo).InternalCloneUserInfo() : null);
            is1.m_SessionState = ((null != m_SessionState) ? ((PTState)m_SessionState).InternalCloneState() : null);
            return is1;
        }
    }
}
