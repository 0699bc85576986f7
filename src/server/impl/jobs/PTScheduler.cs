/*
 * Reads and writes scheduler data for one session: job history rows, per-operation history rows,
 * job server registrations and job-folder-to-server assignments, each through SQL text fetched by
 * key from JobsPkgSQL and run on the session's cursors and commands. Most public methods share one
 * error path: a failure is logged as a warning and rethrown as an XPException describing the call
 * and its arguments. Methods that change rows first check hierarchical membership in group 1
 * through PTUser, and the job-history writers also check an access level on the job through
 * PTJobManager. CreateJobHistoryEntry returns a token of job id and start time, and
 * UpdateJobHistoryEntry, LogOperationToJobHistory and KillRunningJob pass that pair back to find
 * the same history row. Log paging keeps state between calls: OpenLogForRead or OpenLogForSearch
 * must run first to set the instance, page size and mode that GetPage reads.
 */
namespace com.dalrilia.server.impl.jobs
{
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openfoundation.web;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openkernel.log;
    using com.dalrilia.openkernel.util;
    using com.dalrilia.openlog;
    using com.dalrilia.server.impl.admin;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.users;
    using System;
    /// <summary>
    /// Holds the session and the log-paging fields that are shared across calls. Each Open call
    /// overwrites those fields, so two readers on one instance cannot page through two logs at the
    /// same time.
    /// </summary>
    public class PTScheduler : PTBase, IPTScheduler, IPTUnknown
    {
        /// <summary>
        /// Static, so every instance writes to one logger under the Job log component.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Job, typeof(PTScheduler));
        private const int MAX_LOGMSG_LENGTH = 255;
        /// <summary>
        /// Log instance chosen by the last Open call; GetPage treats 0 as "no log opened" and
        /// returns null.
        /// </summary>
        private int m_nInstanceID = 0;
        /// <summary>
        /// Page size from the last Open call; both Open methods reject values below 1, so 0 here
        /// also means "not opened".
        /// </summary>
        private int m_nLinesPerPage = 0;
        /// <summary>
        /// True after OpenLogForSearch and false after OpenLogForRead; GetPage uses it to choose
        /// the query, the page bounds and whether to highlight text.
        /// </summary>
        private bool m_bSearchMode = false;
        /// <summary>
        /// Search text kept for GetPage, which builds the LIKE pattern again from it for each page;
        /// in search mode an empty value makes GetPage return null.
        /// </summary>
        private string m_strTargetText = "";
        /// <summary>
        /// Search page bounds: one SEQID for the first match of each page, then a final sentinel,
        /// so N pages give N+1 elements. Example: matches at SEQIDs 3, 7, 9, 12 and 20 with 2 lines
        /// per page give [3, 9, 20, 22].
        /// </summary>
        private XPArrayList m_arSearchPageStartSeqIDs = null;
        /// <summary>
        /// Session used for every query, transaction, audit message and user lookup; KillRunningJob
        /// is the only method that checks it for null.
        /// </summary>
        private InternalSession m_InternalSession = null;
        /// <summary>
        /// Creates the page-bounds list here so the Clear calls in the Open methods never see null.
        /// </summary>
        public PTScheduler(InternalSession session)
        {
            this.m_arSearchPageStartSeqIDs = new XPArrayList();
            this.m_InternalSession = session;
            return;
        }

        /// <summary>
        /// Builds a new PTJobManager on the session each time it is called; nothing is cached, so a
        /// method that calls it twice gets two managers.
        /// </summary>
        public virtual IPTObjectManager GetScheduledJobs()
        {
            try
            {
                return new PTJobManager(this.m_InternalSession);
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.GetScheduledJobs");
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Returns the schedule rows for one job server, with one column localized before the rows
        /// are wrapped in a PTQueryResult.
        /// </summary>
        public virtual IPTQueryResult QueryServerSchedule(string strServerName)
        {
            try
            {
                // Registration stores server names in upper case, so the lookup name is
                // upper-cased to match any input case.
                string machine = XPStringUtility.ToUpperCase(strServerName);
                string getQuery = JobsPkgSQL.GetQuery("GET_SERVER_SCHEDULE");
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                cursor.SetString(0, machine);
                // The second parameter is Global.INVALID_DATE, the same sentinel that
                // UpdateJobHistoryEntry uses to decide whether an end time is real.
                cursor.SetDate(1, Global.INVALID_DATE);
                IOKDBResultSet resultSet = cursor.Open(-1);
                // InvertToPortalResultSet returns column-major arrays: the first index is the
                // column and the second the row, as GetPage shows when it reads
                // logLineResults[0].Length as the row count.
                object[][] dbResSet = Global.InvertToPortalResultSet(resultSet);
                // One tag for each result column, in order. PTQueryResult uses these tags to find
                // columns, as in ItemAsString(0, 0x10) in CreateJobHistoryEntry.
                int[] iaMetadata = new int[] { 1, 0x10, 8, 0x40, 0x4000, 0x20000, 0x10000 };
                // Runs before PTQueryResult is built and its return value is not used, so any
                // localization has to take effect in dbResSet itself.
                PTLocalizedStrings.LocalizeColumnInArray(dbResSet, 0x100, 0, 2, 1, this.m_InternalSession);
                return new PTQueryResult(iaMetadata, dbResSet);
            }
            catch (Exception ex)
            {
                // The server name is passed through to the error text so a failed lookup names the
                // server it was asked for.
                string strErrMsg = Global.DescribeFuncForError(ex, "PTScheduler.QueryServerSchedule"
                    , "strServerName", strServerName);
                logger.Warn(ex, strErrMsg);
                throw XPException.GetInstance(strErrMsg, ex);
            }
        }

        /// <summary>
        /// Returns job history rows between two dates. A jobID of 0 or less means all jobs; a
        /// positive jobID limits the rows to that job.
        /// </summary>
        public virtual IPTQueryResult QueryJobHistory(XPDateTime fromDate, XPDateTime toDate, int jobID)
        {
            try
            {
                string strQuery = null;
                // Example: jobID 0 selects QUERY_ALL_JOBS_HISTORY with two date parameters, and
                // jobID 42 selects QUERY_JOB_HISTORY with a third parameter.
                if (jobID <= 0)
                {
                    strQuery = JobsPkgSQL.GetQuery("QUERY_ALL_JOBS_HISTORY");
                }
                else
                {
                    strQuery = JobsPkgSQL.GetQuery("QUERY_JOB_HISTORY");
                }
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(strQuery);
                cursor.SetDate(0, fromDate);
                cursor.SetDate(1, toDate);
                // This test must match the one above. Binding index 2 for the all-jobs query, or
                // leaving it out for the single-job query, would not fit that query's
                // placeholders.
                if (jobID > 0)
                {
                    cursor.SetInt(2, jobID);
                }
                IOKDBResultSet dbrsJobHistory = cursor.Open(-1);
                // Nine column tags, one for each column the history queries return, in order.
                int[] resultSetMetadata = new int[] { 
                    0x10000, 0x20000, 0x40000, 0x80000, 0x200000, 0x100000, 0x10000000, 0x400000, 0x40000000
                 };
                IPTQueryResult result = new PTQueryResult(resultSetMetadata, Global.InvertToPortalResultSet(dbrsJobHistory));
                return result;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.QueryJobHistory"
                    , "fromDate", fromDate, "toDate", toDate, "jobID", jobID);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Returns operation history rows between two dates for one object class. An objectID of 0
        /// or less selects every object of that class.
        /// </summary>
        public virtual IPTQueryResult QueryOperationHistoryByObject(XPDateTime fromDate, XPDateTime toDate, int classID, int objectID)
        {
            try
            {
                string getQuery = null;
                if (objectID <= 0)
                {
                    getQuery = JobsPkgSQL.GetQuery("QUERY_OPS_HISTORY_BY_CLASS");
                }
                else
                {
                    getQuery = JobsPkgSQL.GetQuery("QUERY_OPS_HISTORY_BY_OBJECT");
                }
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                cursor.SetDate(0, fromDate);
                cursor.SetDate(1, toDate);
                // classID is bound for both queries; only the objectID parameter depends on the
                // branch above.
                cursor.SetInt(2, classID);
                // Matches the objectID test above so the fourth parameter is bound only for
                // QUERY_OPS_HISTORY_BY_OBJECT.
                if (objectID > 0)
                {
                    cursor.SetInt(3, objectID);
                }
                IOKDBResultSet dbrsJobHistory = cursor.Open(-1);
                // Eight column tags; QueryOperationHistoryByJob uses the same list, so both views
                // return operation rows with the same layout.
                int[] resultSetMetadata = new int[] { 0x10000, 0x20000, 0x1000000, 0x2000000, 0x4000000, 0x8000000, 0x20000000, 0x10000000 };
                IPTQueryResult result = new PTQueryResult(resultSetMetadata, Global.InvertToPortalResultSet(dbrsJobHistory));
                return result;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.QueryOperationHistoryByObject"
                    , "fromDate", fromDate, "toDate", toDate, "classID", classID, "objectID", objectID);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Returns the operation rows for one run of a job. A run is found by job id and run date,
        /// the same pair that CreateJobHistoryEntry puts in its token.
        /// </summary>
        public virtual IPTQueryResult QueryOperationHistoryByJob(int jobID, XPDateTime runDate)
        {
            try
            {
                string getQuery = JobsPkgSQL.GetQuery("QUERY_OPS_HISTORY_BY_JOB");
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                cursor.SetInt(0, jobID);
                cursor.SetDate(1, runDate);
                IOKDBResultSet dbrsJobHistory = cursor.Open(-1);
                int[] resultSetMetadata = new int[] { 0x10000, 0x20000, 0x1000000, 0x2000000, 0x4000000, 0x8000000, 0x20000000, 0x10000000 };
                IPTQueryResult result = new PTQueryResult(resultSetMetadata, Global.InvertToPortalResultSet(dbrsJobHistory));
                return result;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.QueryOperationHistoryByJob"
                    , "jobID", jobID, "runDate", runDate);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Removes log lines, operation history and job history older than a date in three separate
        /// commands with no transaction around them. If a later delete fails, the earlier deletes
        /// stay done.
        /// </summary>
        public virtual void DeleteJobHistory(XPDateTime olderThen)
        {
            try
            {
                string getJobHistoryQuery;
                string strMessage;
                // The first delete is logged as removing log lines referenced by the job history
                // table, so that table is cleared only after the first two deletes.
                IOKDBCommand cmd = this.m_InternalSession.CreateCommand(getJobHistoryQuery = JobsPkgSQL.GetQuery("DELETE_FROM_JOB_LOGS"));
                cmd.SetDate(0, olderThen);
                int nDeletedLogEntries = cmd.Execute();
                logger.Info("Deleted " + nDeletedLogEntries + " log file lines referenced by the job history table.");

                cmd = this.m_InternalSession.CreateCommand(getJobHistoryQuery = JobsPkgSQL.GetQuery("DELETE_FROM_OPS_HISTORY"));
                cmd.SetDate(0, olderThen);
                int nDeletedOpEntries = cmd.Execute();
                logger.Info("Deleted " + nDeletedOpEntries + " entries from the job operation history table.");

                cmd = this.m_InternalSession.CreateCommand(getJobHistoryQuery = JobsPkgSQL.GetQuery("DELETE_FROM_JOB_HISTORY"));
                cmd.SetDate(0, olderThen);
                int nDeletedJobEntries = cmd.Execute();
                logger.Info("Deleted " + nDeletedJobEntries + " entries from the job history table.");

                // One summary of all three counts goes to both the server log and the job log, so
                // the cleanup also shows in the job's own output.
                strMessage = "SCHEDULER: DeleteJobHistory found and deleted " + nDeletedJobEntries
                     + " job history entries older than " + (((object)olderThen).ToString())
                     + ", deleted " + nDeletedLogEntries + " corresponding log file messages"
                     + ", and removed " + nDeletedOpEntries + " operation history entries.";
                logger.Info(strMessage);
                // JobLogMsg receives level argument 1 and the same summary text that was logged
                // just above.
                this.m_InternalSession.JobLogMsg(1, strMessage);
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.DeleteJobHistory"
                    , "olderThen", olderThen);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }
        /// <summary>
        /// Inserts a job history row for one run and returns the token {jobID, startTime} that
        /// later updates and operation logs use to find that row.
        /// </summary>
        public virtual object[] CreateJobHistoryEntry(int jobID, XPDateTime startTime, string jobServer, int instanceID)
        {
            try
            {
                int userID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
                // Only members of group 1, checked hierarchically, may write job history; the same
                // check guards UpdateJobHistoryEntry and LogOperationToJobHistory.
                if (!PTUser.IsUserInGroupHierarchical(this.m_InternalSession, userID, 1))
                {
                    // ThrowException returns the exception that is thrown here; the catch below
                    // then wraps it again with the call description.
                    throw this.ThrowException("User is not allowed to create job history entry.", -2147024891);
                }
                // The job must grant an access level of at least 7. KillRunningJob needs 15 for
                // the same job manager check.
                int lAccessLevel = ((PTJobManager)this.GetScheduledJobs()).CheckUserAccessToSingleObject(this.m_InternalSession, jobID);
                if (lAccessLevel < 7)
                {
                    throw this.ThrowException("Error in CPTScheduler::CreateJobHistoryEntry. User must have edit access on job (" + jobID + ") in order to create a job history entry.", -2147024891);
                }
                // The token is built now but returned only after the insert succeeds; on any
                // failure the caller gets an exception and no token.
                object[] vTransToken = new object[] { jobID, startTime };
                IPTQueryResult oJobResult = this.GetScheduledJobs().QuerySingleObject(jobID);
                // Zero rows means no job has that id, so no history row is written for it.
                if (0 == oJobResult.RowCount())
                {
                    throw this.ThrowException("Job not found. Cannot create job history entry.", -2147024809);
                }
                // The text in column 0x10 of the job row is stored as the history row's job name.
                string strJobName = oJobResult.ItemAsString(0, 0x10);
                string getQuery = JobsPkgSQL.GetQuery("INSERT_JOB_HISTORY_RECORD");
                IOKDBCommand cmd = this.m_InternalSession.CreateCommand(getQuery);
                cmd.SetInt(0, jobID);
                cmd.SetDate(1, startTime);
                // Every new history row starts with status 1. UpdateJobHistoryEntry accepts 1 to
                // 8, and KillRunningJob treats 1 as a status that may be killed.
                cmd.SetInt(2, 1);
                cmd.SetInt(3, instanceID);
                cmd.SetString(4, strJobName);
                cmd.SetString(5, jobServer);
                int nRowsAffected = cmd.Execute();
                // The insert must add exactly one row; any other count is reported through
                // OpenCode.Assert with the message below.
                OpenCode.Assert(1 == nRowsAffected, "Failed to create a job history record");
                return vTransToken;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.CreateJobHistoryEntry"
                    , "jobID", jobID, "startTime", startTime, "jobServer", jobServer, "instanceID", instanceID);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }
        /// <summary>
        /// Sets the status and message of the history row named by the token, and its end time when
        /// one is given. It chooses one of three UPDATE statements, depending on whether the run
        /// has finished and whether an instance id was given.
        /// </summary>
        public virtual void UpdateJobHistoryEntry(object[] token, XPDateTime endTime, int status, string message, int instanceID)
        {
            try
            {
                // Accepts status 1 through 8 only; for example 0 or 9 is rejected before any
                // permission check or database work.
                if ((status < 1) || (status > 8))
                {
                    throw this.ThrowException("ERROR in CPTScheduler::UpdateJobHistoryEntry, job status value is not valid.", -2147024809);
                }
                int userID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
                if (!PTUser.IsUserInGroupHierarchical(this.m_InternalSession, userID, 1))
                {
                    throw this.ThrowException("User is not allowed to create job history entry.", -2147024891);
                }
                // token[0] is read as the job id and token[1] as the start time, the order
                // CreateJobHistoryEntry uses. A token of another shape fails here and is wrapped
                // by the catch below.
                int jobID = XPConvert.ToInteger(token[0]);
                XPDateTime startTime = (XPDateTime)token[1];
                int lAccessLevel = ((PTJobManager)this.GetScheduledJobs()).CheckUserAccessToSingleObject(this.m_InternalSession, jobID);
                if (lAccessLevel < 7)
                {
                    throw this.ThrowException("Error in CPTScheduler::UpdateJobHistoryEntry. User must have edit access on job (" + jobID + ") in order to update a job history entry.", -2147024891);
                }
                // A null or empty message becomes the placeholder text, so the stored message is
                // never empty.
                if ((null == message) || (0 == message.Length))
                {
                    message = "<no message>";
                }
                // Messages are cut to their first 255 characters; a 300-character message keeps
                // characters 0 to 254.
                if (message.Length > 0xff)
                {
                    message = XPStringUtility.Substring(message, 0, 0xff);
                }
                int nParamIndex = 0;
                IOKDBCommand cmd;
                string getQuery;
                // A run counts as finished only if endTime is not null and is after INVALID_DATE.
                // KillRunningJob passes null, so a kill request updates the row as unfinished.
                bool bJobFinished = (null != endTime) && endTime.After(Global.INVALID_DATE);
                if (bJobFinished)
                {
                    getQuery = JobsPkgSQL.GetQuery("UPDATE_JOB_HISTORY_RECORD");
                    cmd = this.m_InternalSession.CreateCommand(getQuery);
                }
                else
                {
                    // For an unfinished run, instanceID 0 means no instance is recorded; a nonzero
                    // id selects the statement that also stores it.
                    if (0 == instanceID)
                    {
                        getQuery = JobsPkgSQL.GetQuery("UPDATE_JOB_HISTORY_RECORD_NOT_FINISHED");
                        cmd = this.m_InternalSession.CreateCommand(getQuery);
                    }
                    else
                    {
                        getQuery = JobsPkgSQL.GetQuery("UPDATE_JOB_HISTORY_RECORD_WITH_INSTANCE");
                        cmd = this.m_InternalSession.CreateCommand(getQuery);
                    }
                }
                // Parameters are bound in order with a running index. Finished: endTime, status,
                // message, jobID, startTime. Unfinished with instance: status, message,
                // instanceID, jobID, startTime. Unfinished without: status, message, jobID,
                // startTime.
                if (bJobFinished)
                {
                    cmd.SetDate(nParamIndex++, endTime);
                }
                cmd.SetInt(nParamIndex++, status);
                cmd.SetString(nParamIndex++, message);
                // Uses the same condition that selected UPDATE_JOB_HISTORY_RECORD_WITH_INSTANCE,
                // so only that statement receives the instance parameter.
                if ((!bJobFinished) && (0 != instanceID))
                {
                    cmd.SetInt(nParamIndex++, instanceID);
                }
                // jobID and startTime are always bound last; they identify the single history row
                // created by CreateJobHistoryEntry.
                cmd.SetInt(nParamIndex++, jobID);
                cmd.SetDate(nParamIndex++, startTime);
                int nRowsAffected = cmd.Execute();
                // Exactly one row must change. The message gives the actual count, for example 0
                // when no row matches the token's job id and start time.
                OpenCode.Assert(1 == nRowsAffected, "Update affected " + nRowsAffected + " instead of 1");
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.UpdateJobHistoryEntry"
                    , "token", token, "endTime", endTime, "status", status, "message", message, "instanceID", instanceID);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }
        /// <summary>
        /// Adds one operation record to the job run named by the token. The record holds the object
        /// acted on, its class, id and name, a timestamp, a result code and a message.
        /// </summary>
        public virtual void LogOperationToJobHistory(object[] token, int operationClassID, int operationObjectID, string operationObjectName, int resultCode, string message)
        {
            try
            {
                // Uses the same group check and job access check as UpdateJobHistoryEntry, because
                // an operation record belongs to an existing history row.
                int userID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
                if (!PTUser.IsUserInGroupHierarchical(this.m_InternalSession, userID, 1))
                {
                    throw this.ThrowException("User is not allowed to access the job history.", -2147024891);
                }
                int jobID = XPConvert.ToInteger(token[0]);
                XPDateTime startTime = (XPDateTime)token[1];
                int lAccessLevel = ((PTJobManager)this.GetScheduledJobs()).CheckUserAccessToSingleObject(this.m_InternalSession, jobID);
                if (lAccessLevel < 7)
                {
                    throw this.ThrowException("Error in CPTScheduler::UpdateJobHistoryEntry. User must have edit access on job (" + jobID + ") in order to update a job history entry.", -2147024891);
                }
                // Same message rule as UpdateJobHistoryEntry: null or empty becomes the
                // placeholder, and anything longer than 255 characters is cut to 255.
                if ((null == message) || (0 == message.Length))
                {
                    message = "<no message>";
                }
                if (message.Length > 0xff)
                {
                    message = XPStringUtility.Substring(message, 0, 0xff);
                }
                string getQuery = JobsPkgSQL.GetQuery("INSERT_JOB_OP_HISTORY");
                IOKDBCommand cmd = this.m_InternalSession.CreateCommand(getQuery);
                cmd.SetInt(0, jobID);
                cmd.SetDate(1, startTime);
                cmd.SetInt(2, operationClassID);
                cmd.SetInt(3, operationObjectID);
                cmd.SetString(4, operationObjectName);
                // The timestamp is a default-constructed XPDateTime, the same kind of value the
                // job server methods store as their time column.
                cmd.SetDate(5, new XPDateTime());
                cmd.SetInt(6, resultCode);
                cmd.SetString(7, message);
                int nRowsAffected = cmd.Execute();
                // Expects exactly one inserted row; this assert passes no message, unlike the
                // others in this class.
                OpenCode.Assert(1 == nRowsAffected);
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.LogOperationToJobHistory"
                    , "token", token, "operationClassID", operationClassID, "operationObjectID", operationObjectID
                    , "operationObjectName", operationObjectName, "resultCode", resultCode, "message", message);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Switches to search mode, finds every line of the instance's log that matches the text,
        /// records where each page of matches starts, and returns the page count. Example: 5
        /// matches at 2 lines per page return 3.
        /// </summary>
        public virtual int OpenLogForSearch(int nInstanceID, int nLinesPerPage, string searchText)
        {
            try
            {
                // An empty search text passes this check, but GetPage then returns null for it in
                // search mode.
                if ((nLinesPerPage < 1) || (null == searchText))
                {
                    throw this.ThrowException("Lines per page or search term invalid", -2147467259);
                }
                this.m_nInstanceID = nInstanceID;
                this.m_nLinesPerPage = nLinesPerPage;
                this.m_bSearchMode = true;
                this.m_strTargetText = searchText;
                // Bounds from an earlier search are cleared first, so the new list holds only this
                // search's pages.
                this.m_arSearchPageStartSeqIDs.Clear();
                string getQuery = JobsPkgSQL.GetQuery("QUERY_LOG_FOR_SEARCH");
                // Builds the LIKE pattern "%" + prepared text + "%", so the text may match
                // anywhere in a line; GetPage builds the same pattern again.
                XPStringBuilder searchTextLIKEParam = new XPStringBuilder();
                searchTextLIKEParam.Append("%");
                Global.PrepareLIKEStringParam(searchText, true, searchTextLIKEParam);
                searchTextLIKEParam.Append("%");
                string searchTextLIKE = searchTextLIKEParam.ToString();
                logger.Info("Log File Search for " + searchTextLIKE);
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                cursor.SetInt(0, nInstanceID);
                cursor.SetString(1, searchTextLIKE);
                IOKDBResultSet dbrsLogLines = cursor.Open(-1);
                int nRows = dbrsLogLines.GetNumRows();
                int count = 0;
                int seqID = 0;
                int i = 0;
                IOKDBRow row = null;
                while (i < nRows)
                {
                    row = dbrsLogLines.GetRow(i);
                    seqID = row.GetInt("SEQID");
                    // A new page starts at match counts 0, n, 2n and so on. With n = 2 and SEQIDs
                    // 3, 7, 9, 12, 20, the starts are 3, 9 and 20.
                    if (0 == (count % nLinesPerPage))
                    {
                        this.m_arSearchPageStartSeqIDs.Add(seqID);
                    }
                    count++;
                    i++;
                }
                // Adds a sentinel of the last SEQID plus the page size, which GetPage uses as the
                // end of the last page. With no matches, seqID is still 0, so the list is just
                // [nLinesPerPage] and GetPage returns null.
                this.m_arSearchPageStartSeqIDs.Add(seqID + nLinesPerPage);
                // Ceiling division: 5 matches at 2 per page gives 5 / 2 = 2, and the remainder 1
                // adds a third page; 0 matches gives 0 pages.
                int pageCount = count / nLinesPerPage;
                if (0 != (count % nLinesPerPage))
                {
                    pageCount++;
                }
                return pageCount;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.OpenLogForSearch"
                    , "nInstanceID", nInstanceID, "nLinesPerPage", nLinesPerPage, "searchText", searchText);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }
        /// <summary>
        /// Removes every job-server assignment of a folder inside the caller's transaction. The
        /// caller commits or rolls back, and errors pass through without this class's wrapping.
        /// </summary>
        public static void DeleteJobFolderAssignments(InternalSession spInternalSession, int lFolderID, IOKDBTransaction vTransContext)
        {
            string getQuery = JobsPkgSQL.GetQuery("DELETE_ALL_JOB_FOLDER_BY_ID");
            IOKDBCommand cmd = spInternalSession.CreateCommand(getQuery);
            cmd.SetInt(0, lFolderID);
            cmd.Execute(vTransContext);
        }
        /// <summary>
        /// Creates a job that runs one operation on one object as soon as possible, and returns the
        /// new job's id, or -1 if the job object cannot be created. The job is owned by the user's
        /// access entry and is deleted when done.
        /// </summary>
        public static int ScheduleImmediateJob(InternalSession spIS, int lClassID, int lObjectID, int iUserID)
        {
            int jobIdResult = -1;
            // The manager comes from the scheduler of the session that spIS wraps, since this
            // static method has no instance of its own.
            IPTObjectManager mgr = spIS.GetSession().GetScheduler().GetScheduledJobs();
            IPTJob job;
            try
            {
                job = (IPTJob)mgr.Create(6);
            }
            catch (Exception)
            {
                logger.Error("*** Critical Error in PTScheduler::ScheduleImmediateJob: User does not have sufficient access to schedule a job.  Please perform the operation synchronously.");
                return jobIdResult;
            }
            // Runs outside the try, so a failure to open the target object propagates to the
            // caller instead of returning -1.
            IPTObject opObject = GetOperationObject(spIS, lClassID, lObjectID);
            string name = "Async operation for " + ((IPTLocalizable)opObject).GetName();
            string desc = "This job performs operation on the object with the following description: " + ((IPTLocalizable)opObject).GetDescription();
            // Descriptions longer than 255 characters keep 252 characters plus "...", which is 255
            // in total; a 300-character description ends at character 251 followed by the dots.
            if (desc.Length > 0xff)
            {
                desc = XPStringUtility.Substring(desc, 0, 0xff - 3) + "...";
            }
            // Database time is used, so the job's start setting and the schedule window follow the
            // database clock.
            XPDateTime dtNow = InternalSession.GetDatabaseService().GetDatabaseTime();
            ((IPTLocalizable)job).SetName(name);
            ((IPTLocalizable)job).SetDescription(desc);
            job.SetSettings(1, dtNow);
            job.SetSettings(6, 1);
            job.SetDeleteWhenDone(true);
            IPTAccessList acl = ((IPTServerContext)job).GetACL();
            // The user's entry is given an access level of at least 3: a level of 1 is raised to
            // 3, a level of 7 is left as is, and a missing entry is added at level 3.
            IPTAccessListEntry userEntry = acl.Find(1, iUserID);
            if (null != userEntry)
            {
                if (userEntry.GetAccessLevel() < 3)
                {
                    userEntry.SetAccessLevel(3);
                }
            }
            else
            {
                acl.Add(1, iUserID, 3, "ABO owner", -1, false);
            }
            // 2,592,000,000 ms is 30 × 24 × 3600 × 1000, so the schedule runs from now until 30
            // days later.
            long lSchedDelta = 2592000000L;
            IPTSchedule sched = job.GetSchedule();
            sched.SetStartTimestamp(dtNow);
            sched.SetUntilTimestamp(new XPDateTime(dtNow.GetTimeInMilliSeconds() + lSchedDelta));
            sched.SetScheduleType(1);
            IPTServerContext job2 = (IPTServerContext)job;
            ((IPTStorable)job2).Store();
            job.AddJobListEntry(0, lClassID, lObjectID);
            job2.UnlockObject();
            jobIdResult = job2.GetObjectID();
            OpenCode.Assert(0 != jobIdResult);
            return jobIdResult;
        }
        /// <summary>
        /// Opens the target object so its name and description can go into the job. Class 20 is
        /// opened as an admin folder, class 17 as a catalog folder, and any other class through
        /// that class's object manager.
        /// </summary>
        private static IPTObject GetOperationObject(InternalSession spIS, int lClassID, int lObjectID)
        {
            IPTObject toReturn;
            IPTSession session = spIS.GetSession();
            if (20 == lClassID)
            {
                toReturn = session.GetAdminCatalog().OpenAdminFolder(lObjectID, false);
            }
            else if (17 == lClassID)
            {
                toReturn = session.GetCatalog().OpenFolder(lObjectID, false);
            }
            else
            {
                IPTObjectManager mgr = session.GetObjectManagers(lClassID);
                toReturn = (IPTObject)mgr.Open(lObjectID, false);
            }
            return toReturn;
        }
        /// <summary>
        /// Adds a job server row, with status 2 and the network address, only when no row exists
        /// for that name. An existing registration is left unchanged and no audit message is
        /// written.
        /// </summary>
        public virtual void RegisterJobServer(string serverName, string networkAddress)
        {
            try
            {
                int userID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
                if (!PTUser.IsUserInGroupHierarchical(this.m_InternalSession, userID, 1))
                {
                    throw this.ThrowException("Error in CPTScheduler::RegisterJobServer. Must be a member of the Administrators group.", -2147024891);
                }
                // "*" is reserved because QueryJobServerStatus reads it as "all servers", so it
                // can never be a server's name.
                if (serverName.Equals("*"))
                {
                    throw this.ThrowException("Illegal server name.", -2147024809);
                }
                // Names are stored in upper case, so "srv1" and "SRV1" are the same server.
                serverName = XPStringUtility.ToUpperCase(serverName);
                IOKDBTransaction spTransContext = null;
                try
                {
                    spTransContext = this.m_InternalSession.BeginTrans();
                    string getQuery2 = JobsPkgSQL.GetQuery("DELETE_AUTOMATION_SERVER");
                    IOKDBCommand cmd2 = this.m_InternalSession.CreateCommand(getQuery2);
                    cmd2.SetString(0, serverName);
                    // The delete serves as an existence test: it removes at most one row, and the
                    // transaction is aborted below when it finds one.
                    int nAffected = cmd2.Execute(spTransContext);
                    OpenCode.Assert((1 == nAffected) || (0 == nAffected));
                    if (nAffected > 0)
                    {
                        // Aborting undoes the delete, so an existing registration stays as it was;
                        // the return skips the commit and the audit.
                        spTransContext.Abort();
                        return;
                    }
                    else
                    {
                        getQuery2 = JobsPkgSQL.GetQuery("INSERT_AUTOMATION_SERVER");
                        cmd2 = this.m_InternalSession.CreateCommand(getQuery2);
                        // serverName is already upper-cased above, so upper-casing it again here
                        // does not change it.
                        cmd2.SetString(0, XPStringUtility.ToUpperCase(serverName));
                        cmd2.SetDate(1, new XPDateTime());
                        // New servers start at status 2, within the 0 to 2 range that
                        // UpdateJobServerStatus accepts.
                        cmd2.SetInt(2, 2);
                        cmd2.SetString(3, networkAddress);
                        nAffected = cmd2.Execute(spTransContext);
                        OpenCode.Assert(1 == nAffected);
                    }
                }
                catch (Exception oEx)
                {
                    // Rolls back whatever the transaction did and rethrows; the outer catch then
                    // adds the call description.
                    this.m_InternalSession.RollbackTrans(spTransContext);
                    throw XPException.GetInstance(oEx);
                }
                // Reached only on the insert path, so a commit always follows a new registration.
                this.m_InternalSession.CommitTrans(spTransContext);
                string strMsg = "RegisterJobServer: registering job server '" + serverName + "' (net address '" + networkAddress + "')";
                this.m_InternalSession.AuditMsg(0, 0, "Job Server Configuration", 2, strMsg);
            }
            catch (Exception ex2)
            {
                string strErrMsg = Global.DescribeFuncForError(ex2, "PTScheduler.RegisterJobServer"
                    , "serverName", serverName, "networkAddress", networkAddress);
                logger.Warn(ex2, strErrMsg);
                throw XPException.GetInstance(strErrMsg, ex2);
            }
        }

        /// <summary>
        /// Deletes a server's registration and then, only if a row was removed, its folder
        /// assignments. The two deletes run as separate commands with no transaction, and an audit
        /// message is written even when nothing was deleted.
        /// </summary>
        public virtual void UnregisterJobServer(string serverName)
        {
            try
            {
                int userID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
                if (!PTUser.IsUserInGroupHierarchical(this.m_InternalSession, userID, 1))
                {
                    throw this.ThrowException("Error in CPTScheduler::UnregisterJobServer. Must be a member of the Administrators group.", -2147024891);
                }
                if (serverName.Equals("*"))
                {
                    throw this.ThrowException("Illegal server name.", -2147024809);
                }
                serverName = XPStringUtility.ToUpperCase(serverName);
                string getQuery = JobsPkgSQL.GetQuery("DELETE_AUTOMATION_SERVER");
                IOKDBCommand cmd = this.m_InternalSession.CreateCommand(getQuery);
                cmd.SetString(0, serverName);
                int nAffected = cmd.Execute();
                if (nAffected > 0)
                {
                    getQuery = JobsPkgSQL.GetQuery("DELETE_ALL_JOB_FOLDER_ASSIGNMENTS");
                    cmd = this.m_InternalSession.CreateCommand(getQuery);
                    cmd.SetString(0, serverName);
                    nAffected = cmd.Execute();
                }
                string strMsg = "UnregisterJobServer: unregistering job server '" + serverName + "'";
                this.m_InternalSession.AuditMsg(0, 0, "Job Server Configuration", 2, strMsg);
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.UnregisterJobServer", "serverName", serverName);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Sets the status and time column of one registered server, for members of group 1 only.
        /// Status must be 0, 1 or 2.
        /// </summary>
        public virtual void UpdateJobServerStatus(string serverName, int status)
        {
            try
            {
                int userID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
                if (!PTUser.IsUserInGroupHierarchical(this.m_InternalSession, userID, 1))
                {
                    throw this.ThrowException("Error in CPTScheduler::UpdateJobServerStatus. Must be a member of the Administrators group.", -2147024891);
                }
                if ((status < 0) || (status > 2))
                {
                    throw this.ThrowException("ERROR in CPTScheduler::UpdateJobServerStatus, job server status value is not valid.", -2147024809);
                }
                // Here the name is upper-cased before the "*" test; "*" has no case, so the result
                // is the same as in the other methods.
                serverName = XPStringUtility.ToUpperCase(serverName);
                if (serverName.Equals("*"))
                {
                    throw this.ThrowException("Illegal server name.", -2147024809);
                }
                string getQuery = JobsPkgSQL.GetQuery("UPDATE_AUTOMATION_SERVER");
                IOKDBCommand cmd = this.m_InternalSession.CreateCommand(getQuery);
                cmd.SetDate(0, new XPDateTime());
                cmd.SetInt(1, status);
                cmd.SetString(2, serverName);
                int nAffected = cmd.Execute();
                // Exactly one row must change, so updating a server that is not registered fails
                // the assert.
                OpenCode.Assert(1 == nAffected);
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.UpdateJobServerStatus"
                    , "serverName", serverName, "status", status);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Returns the registration rows for one server, or for all servers when the name is "*".
        /// No group check is made, and AssignJobFolder calls this to see whether a server exists.
        /// </summary>
        public virtual IPTQueryResult QueryJobServerStatus(string serverName)
        {
            try
            {
                if (null == serverName)
                {
                    throw this.ThrowException("Illegal server name.", -2147024809);
                }
                serverName = XPStringUtility.ToUpperCase(serverName);
                string getQuery;
                // For "*" the statement for all servers is used, which takes no parameter, so the
                // name is bound only in the single-server case.
                bool bUseWildCard = serverName.Equals("*");
                if (bUseWildCard)
                {
                    getQuery = JobsPkgSQL.GetQuery("GET_AUTOMATION_SERVERS");
                }
                else
                {
                    getQuery = JobsPkgSQL.GetQuery("GET_AUTOMATION_SERVER");
                }
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                if (!bUseWildCard)
                {
                    cursor.SetString(0, serverName);
                }
                IOKDBResultSet dbrs = cursor.Open(-1);
                // Four column tags, in the order the server queries return their columns.
                int[] metadata = new int[] { 0x80000, 0x20000, 0x10000, 0x40000 };
                IPTQueryResult result = new PTQueryResult(metadata, Global.InvertToPortalResultSet(dbrs));
                return result;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.QueryJobServerStatus", "serverName", serverName);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Returns the folders assigned to one server, with one column localized; "*" is rejected
        /// because no wildcard query exists here.
        /// </summary>
        public virtual IPTQueryResult QueryJobAssignmentsByServer(string serverName)
        {
            try
            {
                if (serverName.Equals("*"))
                {
                    throw this.ThrowException("Illegal server name.", -2147024809);
                }
                serverName = XPStringUtility.ToUpperCase(serverName);
                string getQuery = JobsPkgSQL.GetQuery("QUERY_JOB_ASSIGNMENTS_BY_SERVER");
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                cursor.SetString(0, serverName);
                IOKDBResultSet dbrsTmp = cursor.Open(-1);
                object[][] res = Global.InvertToPortalResultSet(dbrsTmp);
                int[] metadata = new int[] { 0x800, 0x10, 8, 0x80000, 0x10000 };
                // Called with the same arguments as in QueryJobAssignmentsByFolder and
                // QueryJobsByOperation, on the array before it is wrapped.
                PTLocalizedStrings.LocalizeColumnInArray(res, 20, 0, 2, 1, this.m_InternalSession);
                PTQueryResult result = new PTQueryResult(metadata, res);
                return result;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.QueryJobAssignmentsByServer", "serverName", serverName);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Returns the server assignments of one job folder, in the same five-column layout as
        /// QueryJobAssignmentsByServer.
        /// </summary>
        public virtual IPTQueryResult QueryJobAssignmentsByFolder(int jobFolderID)
        {
            try
            {
                string getQuery = JobsPkgSQL.GetQuery("QUERY_JOB_ASSIGNMENTS_BY_FOLDER");
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                cursor.SetInt(0, jobFolderID);
                IOKDBResultSet dbrsTmp = cursor.Open(-1);
                object[][] res = Global.InvertToPortalResultSet(dbrsTmp);
                int[] metadata = new int[] { 0x800, 0x10, 8, 0x80000, 0x10000 };
                PTLocalizedStrings.LocalizeColumnInArray(res, 20, 0, 2, 1, this.m_InternalSession);
                PTQueryResult result = new PTQueryResult(metadata, res);
                return result;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.QueryJobAssignmentsByFolder", "jobFolderID", jobFolderID);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Assigns a folder to a server after checking group membership, that the server exists,
        /// that the folder exists, and that the user has folder access of at least 3. An assignment
        /// that already exists is left unchanged and not audited.
        /// </summary>
        public virtual void AssignJobFolder(string serverName, int jobFolderID)
        {
            try
            {
                int userID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
                if (!PTUser.IsUserInGroupHierarchical(this.m_InternalSession, userID, 1))
                {
                    throw this.ThrowException("User is not allowed to assign job folders", -2147024891);
                }
                if (serverName.Equals("*"))
                {
                    throw this.ThrowException("Illegal server name.", -2147024809);
                }
                serverName = XPStringUtility.ToUpperCase(serverName);
                // The name is already upper-case and cannot be "*", so the single-server query
                // runs; zero rows means the server is not registered.
                IPTQueryResult serverResult = this.QueryJobServerStatus(serverName);
                if (serverResult.RowCount() == 0)
                {
                    throw this.ThrowException("Unknown job server.", -2147024809);
                }
                if (!PTBaseObjectManager.AdminFolderExists(this.m_InternalSession, jobFolderID))
                {
                    throw this.ThrowException("Error in CPTScheduler::AssignJobFolder. Job folder " + jobFolderID + " does not exist.", -2147024809);
                }
                int lAccessLevel = PTAdminCatalog.GetAdminFolderAccessLevel(this.m_InternalSession, jobFolderID);
                if (lAccessLevel < 3)
                {
                    throw this.ThrowException("Error in CPTScheduler::AssignJobFolder. User must have edit access on job (" + jobFolderID + ") in order to update a job history entry.", -2147024891);
                }
                IOKDBTransaction spTransContext = null;
                try
                {
                    spTransContext = this.m_InternalSession.BeginTrans();
                    string getQuery2 = JobsPkgSQL.GetQuery("DELETE_JOB_FOLDER_ASSIGNMENT");
                    IOKDBCommand cmd2 = this.m_InternalSession.CreateCommand(getQuery2);
                    cmd2.SetString(0, serverName);
                    cmd2.SetInt(1, jobFolderID);
                    // Same existence test as in RegisterJobServer: the delete is aborted below
                    // whenever it finds an existing assignment.
                    int nAffected = cmd2.Execute(spTransContext);
                    if (nAffected > 0)
                    {
                        spTransContext.Abort();
                        return;
                    }
                    else
                    {
                        getQuery2 = JobsPkgSQL.GetQuery("INSERT_JOB_FOLDER_ASSIGNMENT");
                        cmd2 = this.m_InternalSession.CreateCommand(getQuery2);
                        cmd2.SetString(0, serverName);
                        cmd2.SetInt(1, jobFolderID);
                        nAffected = cmd2.Execute(spTransContext);
                        // If the insert does not add exactly one row, the transaction is rolled
                        // back and the method returns without error or audit.
                        if (1 != nAffected)
                        {
                            this.m_InternalSession.RollbackTrans(spTransContext);
                            return;
                        }
                    }
                }
                catch (Exception oEx)
                {
                    this.m_InternalSession.RollbackTrans(spTransContext);
                    throw XPException.GetInstance(oEx);
                }
                // Commits only after a new assignment was inserted, and the audit message follows
                // the commit.
                this.m_InternalSession.CommitTrans(spTransContext);
                string strMsg = "AssignJobFolder: registering folder id = " + jobFolderID + " with job server '" + serverName + "'";
                this.m_InternalSession.AuditMsg(0, 0, "Job Server Configuration", 2, strMsg);
            }
            catch (Exception ex2)
            {
                string strErrMsg = Global.DescribeFuncForError(ex2, "PTScheduler.AssignJobFolder", "serverName", serverName, "jobFolderID", jobFolderID);
                logger.Warn(ex2, strErrMsg);
                throw XPException.GetInstance(strErrMsg, ex2);
            }
        }
        /// <summary>
        /// Removes one folder-to-server assignment. The permission test here is activity right 30
        /// instead of group membership, and an audit message is written whether or not a row was
        /// deleted.
        /// </summary>
        public virtual void UnassignJobFolder(string serverName, int folderID)
        {
            try
            {
                if (!this.m_InternalSession.GetSessionInfo().CheckForActivityRight(30))
                {
                    throw this.ThrowException("User is not allowed to Unassign Job Folders", -2147024891);
                }
                if (serverName.Equals("*"))
                {
                    throw this.ThrowException("Illegal server name", -2147024809);
                }
                serverName = XPStringUtility.ToUpperCase(serverName);
                string getQuery = JobsPkgSQL.GetQuery("DELETE_JOB_FOLDER_ASSIGNMENT");
                IOKDBCommand cmd = this.m_InternalSession.CreateCommand(getQuery);
                cmd.SetString(0, serverName);
                cmd.SetInt(1, folderID);
                cmd.Execute();
                string strMsg = "UnassignJobFolder: unregistering folder id = " + folderID + " with job server '" + serverName + "'";
                this.m_InternalSession.AuditMsg(0, 0, "Job Server Configuration", 2, strMsg);
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.UnassignJobFolder", "serverName", serverName, "folderID", folderID);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Marks a running job for killing by setting status 8 with "Job kill requested" on the
        /// history row of its last run. The caller needs job access of at least 15, and the job's
        /// status must be 1, 5, 7 or 8.
        /// </summary>
        public virtual void KillRunningJob(int jobID, int softKillTimeout)
        {
            try
            {
                // softKillTimeout only has to be 0 or more; for example -1 is rejected here.
                if ((jobID <= 0) || (softKillTimeout < 0))
                {
                    throw this.ThrowException("JobID must be positive and Timeout cannot be negative", -2147024809);
                }
                if (null == this.m_InternalSession)
                {
                    throw this.ThrowException("Scheduler is not initialized.", -2147205117);
                }
                int lAccessLevel = ((PTJobManager)this.GetScheduledJobs()).CheckUserAccessToSingleObject(this.m_InternalSession, jobID);
                if (lAccessLevel < 15)
                {
                    throw this.ThrowException("User does not have admin permissions to kill job " + jobID + ". Access is denied.", -2147024891);
                }
                bool bValidStatus = false;
                IPTQueryResult result = ((PTJobManager)this.GetScheduledJobs()).QuerySingleObject(jobID);
                if (result.RowCount() == 0)
                {
                    throw this.ThrowException("Attempt to kill job " + jobID + " failed. Job not found.", -2147024809);
                }
                // The last run date becomes the token's start time below. It must equal the start
                // time stored by CreateJobHistoryEntry, or the update finds no row.
                XPDateTime lastRunDate = result.ItemAsXPDateTime(0, 0x20000);
                int jobStatus = result.ItemAsInt(0, 0x20000000);
                // Statuses 1, 5, 7 and 8 allow a kill. Status 6 and any status not listed leave
                // bValidStatus false.
                switch (jobStatus)
                {
                    case 1:
                    case 5:
                    case 7:
                    case 8:
                        bValidStatus = true;
                        break;

                    case 6:
                        break;
                }
                if (!bValidStatus)
                {
                    throw this.ThrowException("Attempt to kill job " + jobID + " failed. Job status " + jobStatus + " does not permit killing.", -2147467259);
                }
                // A null end time and instance id 0 select UPDATE_JOB_HISTORY_RECORD_NOT_FINISHED.
                // UpdateJobHistoryEntry repeats its own group and access checks, and its errors
                // are wrapped a second time here.
                this.UpdateJobHistoryEntry(new object[] { jobID, lastRunDate }, null, 8, "Job kill requested", 0);
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.KillRunningJob", "jobID", jobID, "softKillTimeout", softKillTimeout);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Returns the jobs that contain an operation on one object. The current user's id is bound
        /// first, before class and object, so the query can use it.
        /// </summary>
        public virtual IPTQueryResult QueryJobsByOperation(int classID, int objectID)
        {
            try
            {
                string getQuery = JobsPkgSQL.GetQuery("QUERY_JOBS_BY_OPERATION");
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                cursor.SetInt(0, this.m_InternalSession.GetSessionInfo().GetCurrentUserID());
                cursor.SetInt(1, classID);
                cursor.SetInt(2, objectID);
                IOKDBResultSet rs = cursor.Open(-1);
                object[][] res = Global.InvertToPortalResultSet(rs);
                int[] metadata = new int[] { 1, 0x10, 8, 0x800, 0x20000, 0x10000 };
                PTLocalizedStrings.LocalizeColumnInArray(res, 20, 0, 2, 1, this.m_InternalSession);
                PTQueryResult result = new PTQueryResult(metadata, res);
                return result;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.QueryJobsByOperation"
                    , "classID", classID, "objectID", objectID);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Returns one page of the opened log as rows of [page number, line within page, text]. In
        /// search mode the matched text is HTML-encoded and wrapped in &lt;B&gt; tags. Returns null
        /// if no log is opened, the page is out of range, or no lines are found.
        /// </summary>
        public virtual object[][] GetPage(int lPageNumber)
        {
            try
            {
                // Either Open method sets these fields; OpenLogForSearch also sets the search text
                // tested in the third condition.
                if ((0 == this.m_nInstanceID)
                     || (this.m_nLinesPerPage < 1)
                     || ((this.m_bSearchMode) && (0 == this.m_strTargetText.Length)))
                {
                    logger.Info("Error in CPTScheduler::GetPage, OpenLogForRead must be called with valid values first.");
                    return null;
                }
                // With bounds [3, 9, 20, 22] the size is 4, so pages 1 to 3 are valid and page 4
                // returns null; fewer than two elements means there is nothing to page.
                if ((this.m_bSearchMode) && ((this.m_arSearchPageStartSeqIDs.GetSize() < 2) || (lPageNumber > (this.m_arSearchPageStartSeqIDs.GetSize() - 1))))
                {
                    return null;
                }
                int startSeq = 0;
                int endSeq = 0;
                if (this.m_bSearchMode)
                {
                    // Page p runs from bound[p-1] - 1 to bound[p]. With [3, 9, 20, 22], page 2
                    // uses 8 and 20, and page 3 uses 19 and 22.
                    startSeq = XPConvert.ToInteger(this.m_arSearchPageStartSeqIDs.GetElement(lPageNumber - 1)) - 1;
                    endSeq = XPConvert.ToInteger(this.m_arSearchPageStartSeqIDs.GetElement(lPageNumber));
                }
                else
                {
                    // In plain mode the bounds come straight from the page size: page 3 at 50
                    // lines per page uses 100 and 150.
                    startSeq = (lPageNumber - 1) * this.m_nLinesPerPage;
                    endSeq = lPageNumber * this.m_nLinesPerPage;
                }
                string getQueryLogLines = JobsPkgSQL.GetQuery("QUERY_LOG_LINES");
                string getQueryLogTextSearch = JobsPkgSQL.GetQuery("QUERY_LOG_FIND_TEXT");
                // Both query texts are fetched but only the one for the current mode is used.
                // Parameters are start, end and instance, plus the pattern in search mode.
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(this.m_bSearchMode ? getQueryLogTextSearch : getQueryLogLines);
                cursor.SetInt(0, startSeq);
                cursor.SetInt(1, endSeq);
                cursor.SetInt(2, this.m_nInstanceID);
                if (this.m_bSearchMode)
                {
                    XPStringBuilder searchTextLIKEParam = new XPStringBuilder();
                    searchTextLIKEParam.Append("%");
                    Global.PrepareLIKEStringParam(this.m_strTargetText, true, searchTextLIKEParam);
                    searchTextLIKEParam.Append("%");
                    string searchTextLIKE = searchTextLIKEParam.ToString();
                    logger.Info("Log File Search for " + searchTextLIKE);
                    cursor.SetString(3, searchTextLIKE);
                }
                IOKDBResultSet dbrsLogLines = cursor.Open(-1);
                // Column-major result: logLineResults[0] holds the SEQIDs and logLineResults[1]
                // holds the line texts, each indexed by row.
                object[][] logLineResults = Global.InvertToPortalResultSet(dbrsLogLines);
                // Lower-cased once for case-insensitive matching; in plain mode it is computed but
                // the loop below never uses it.
                string sTmpSrchText = XPStringUtility.ToLowerCase(this.m_strTargetText);
                object[][] res = null;
                // When no rows come back, res stays null, so an empty page and an unopened log
                // both return null.
                if (!dbrsLogLines.IsEmpty())
                {
                    int nRows = logLineResults[0].Length;
                    res = new object[nRows][];
                    for (int rloop = 0; rloop < nRows; rloop++)
                    {
                        res[rloop] = new object[3];
                    }
                    for (int i = 0; i < nRows; i++)
                    {
                        int nSeq = XPConvert.ToInteger(logLineResults[0][i]);
                        string strText = XPConvert.ToString(logLineResults[1][i]);
                        if (this.m_bSearchMode)
                        {
                            // The line is encoded before tags are added, so the <B> and </B> added
                            // below are not escaped. The search runs on a lower-cased copy of the
                            // encoded text.
                            strText = XPHttpUtility.HtmlEncode(strText);
                            string strSrchInto = XPStringUtility.ToLowerCase(strText);
                            int nIdx = 0;
                            int nCounter = 0;
                            int nKeywordCount = 0;
                            // Scans left to right from nCounter. It stops when no match is left,
                            // when nCounter passes the line's end, or when nCounter reaches the
                            // fixed bound 0x53b.
                            while ((nIdx != -1) && (nCounter < 0x53b))
                            {
                                if (nCounter >= strSrchInto.Length)
                                {
                                    nIdx = -1;
                                }
                                else
                                {
                                    nIdx = XPStringUtility.IndexOf(strSrchInto, sTmpSrchText, nCounter);
                                }
                                if (nIdx != -1)
                                {
                                    // nIdx is an index in the unmarked lower-case copy. Each
                                    // earlier match added 7 characters ("<B>" plus "</B>"), so the
                                    // insert point moves by 7 per match. For "ab ab" and "ab": 0
                                    // gives "<B>ab</B> ab", then 3 becomes 10.
                                    int nNIdx = nIdx + (nKeywordCount * 7);
                                    strText = XPStringUtility.Substring(strText, 0, nNIdx) + "<B>" + XPStringUtility.Substring(strText, nNIdx);
                                    // The closing tag goes after the 3-character "<B>" and the
                                    // match; in the example 10 + 3 + 2 = 15 gives "<B>ab</B>
                                    // <B>ab</B>".
                                    int nNIdx2 = ((nNIdx + 3) + sTmpSrchText.Length);
                                    strText = XPStringUtility.Substring(strText, 0, nNIdx2) + "</B>" + XPStringUtility.Substring(strText, nNIdx2);
                                    nKeywordCount++;
                                    // Searching resumes after the whole match, so matches never
                                    // overlap: "aaaa" searched for "aa" marks two matches, not
                                    // three.
                                    nCounter = nIdx + sTmpSrchText.Length;
                                }
                            }
                        }
                        int nRemInLine = nSeq % this.m_nLinesPerPage;
                        res[i][0] = (nSeq - 1) / this.m_nLinesPerPage + 1;
                        res[i][1] = (nRemInLine == 0) ? this.m_nLinesPerPage : nRemInLine;
                        res[i][2] = strText;
                    }
                }
                return res;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.GetPage", "lPageNumber", lPageNumber);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }

        /// <summary>
        /// Switches to plain reading of one instance's log and returns its page count, rounded up
        /// from the line count: 101 lines at 50 per page give 3, and no count row gives 0.
        /// </summary>
        public virtual int OpenLogForRead(int lInstanceID, int lLinesPerPage)
        {
            try
            {
                if (lLinesPerPage < 1)
                {
                    throw this.ThrowException("Must request at least one line per page", -2147467259);
                }
                // Only the mode, instance and page size are reset; the search text stays but is
                // ignored while search mode is off.
                this.m_bSearchMode = false;
                this.m_nInstanceID = lInstanceID;
                this.m_nLinesPerPage = lLinesPerPage;
                // Bounds from a previous search are dropped so they cannot leak into a later
                // switch back to search mode.
                this.m_arSearchPageStartSeqIDs.Clear();
                string getQuery = JobsPkgSQL.GetQuery("QUERY_LOG_COUNT_LINES");
                IOKDBCursor cursor = this.m_InternalSession.CreateCursor(getQuery);
                cursor.SetInt(0, lInstanceID);
                IOKDBResultSet dbrsRowCount = cursor.Open(1);
                if (dbrsRowCount.IsEmpty())
                {
                    return 0;
                }
                IOKDBRow row = dbrsRowCount.GetRow(0);
                // The count query returns its total in a column named TALLY, read from the first
                // and only row used.
                int nTotalCount = row.GetInt("TALLY");
                int nPageCount = nTotalCount / lLinesPerPage;
                if (0 != (nTotalCount % lLinesPerPage))
                {
                    nPageCount++;
                }
                return nPageCount;
            }
            catch (Exception oEx)
            {
                string strErrMsg = Global.DescribeFuncForError(oEx, "PTScheduler.OpenLogForRead", "lInstanceID", lInstanceID, "lLinesPerPage", lLinesPerPage);
                logger.Warn(oEx, strErrMsg);
                throw XPException.GetInstance(strErrMsg, oEx);
            }
        }
    }
}
