namespace com.dalrilia.server.impl.admin {
    using System;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openfoundation.io;
    using com.dalrilia.openkernel.config;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.openkernel.exceptions;

    /// <summary>
    /// Writes every executed SQL statement to a file as a replayable script, with the bound
    /// arguments substituted in place of the ? placeholders. All file access is serialized on
    /// GetSynchronizeLock.
    /// </summary>
    public class PTSQLCallbackListener : PTBase, IOKSQLCallbackListener {
	    private XPFileWriter m_fileSQLLog = null;

	    public const string PORTALDB_CONFIG_TYPE = "http://www.dalrilia.com/config/component/types/portaldb";
        public const string SQL_LOG_FILE = "portaldb:sql_log_file";
	
	    public PTSQLCallbackListener(string sSQLLogFile) {
		    lock(GetSynchronizeLock()) {
			    try {
				    // Delete the old log file. We don't want sql appended.

                    int dbType = InternalSession.GetDatabaseService().GetDatabaseType();

				    XPFile logFile = new XPFile(sSQLLogFile);
				    if(logFile.Exists())
					    logFile.Delete();

				    // If the database is oracle then write start out the
				    // sql with a couple of commands that set options
				    // such as echo and define.
				    if(OKDBConstants.DB_TYPE_ORACLE == dbType) 
                    {
					    // The Oracle script is written in UTF-8 and starts with options that
					    // disable substitution variables and stop the script at the first error.
					    this.m_fileSQLLog = new XPFileWriter(new XPOutputStreamWriter(new XPFileOutputStream(sSQLLogFile).GetUnderlyingObject(), "UTF-8").GetUnderlyingObject());
					    this.m_fileSQLLog.WriteLine("SET ECHO ON");
					    this.m_fileSQLLog.WriteLine("SET DEFINE OFF");
					    // This date format must match the pattern used for XPDateTime arguments in
					    // SetQueryInfo; the script files are also paired with DMY on SQL Server.
					    this.m_fileSQLLog.WriteLine("ALTER SESSION SET NLS_DATE_FORMAT = 'DD/MM/YYYY HH:MI:SS AM';");
					    this.m_fileSQLLog.WriteLine("SPOOL UpgradeScript.log");
					    this.m_fileSQLLog.WriteLine("WHENEVER oserror exit");
					    this.m_fileSQLLog.WriteLine("WHENEVER sqlerror exit");
				    } else if(OKDBConstants.DB_TYPE_SQL_SERVER == dbType) 
                    {
					    this.m_fileSQLLog = logFile.CreateText();
					    this.m_fileSQLLog.WriteLine("SET DATEFORMAT DMY");
				    } else {
					    this.m_fileSQLLog = logFile.CreateText();
				    }

				    this.m_fileSQLLog.WriteLine();
				    this.m_fileSQLLog.Flush();
			    } catch(XPException e) {
				    this.m_fileSQLLog = null;
				    throw this.ThrowException(Global.ReplaceTokens("Error in PTSQLCallbackListener::PTSQLCallbackListener opening SQL log file {0}: {1}", sSQLLogFile,
						    XPException.ExceptionToString(e)), PT_RESULTCODES.PT_E_INVALIDARG);
			    }
		    }
	    }

	    public virtual void CloseLog() {
            lock (GetSynchronizeLock()) {
			    // The field is cleared before flushing so a later SetQueryInfo sees null and skips
			    // logging. Calling CloseLog twice, or after a failed open, dereferences null.
			    XPFileWriter fileSQLLog = this.m_fileSQLLog;
			    this.m_fileSQLLog = null;

			    fileSQLLog.Flush();
			    fileSQLLog.Close();
		    }
	    }

	    public virtual void SetQueryInfo(string sSQL, IXPList queryArgs) {
            lock (GetSynchronizeLock()) {
			    if (null != this.m_fileSQLLog) {
				    int nArgCount = queryArgs.GetSize();
				    int index = 0;

				    // Here we just stick each argument in for the
				    // ? characters. I think this is good enough
				    // for what we need to run the query in a
				    // different utility. If we discover a need
				    // later then the arguments can be put at the
				    // bottom of the file with the name of each
				    // argument (e.g. Arg0 = ..., Arg1 = ...) and
				    // then a reference to it in the position of
				    // the ? character e.g. getInt('Arg0').

				    for(int i = 0; i < nArgCount; i++) {
					    // The search resumes after the previously substituted text, so question
					    // marks inside inserted string values are not taken as placeholders. When
					    // fewer ? remain than arguments, the surplus arguments are dropped.
					    index = XPStringUtility.IndexOf(sSQL, '?', index);
					    if (-1 != index) {
						    Object arg = queryArgs.GetElement(i);
						    string replaceString;

						    if (arg is string) {
							    // Single quotes are doubled so a value such as O'Neil becomes
							    // 'O''Neil' and stays one SQL literal.
							    replaceString = "\n\t'" + Global.StringReplace(XPConvert.ToString(arg), "'", "''") + "'";
						    } else if (arg is XPDateTime) {
							    XPDateFormat dateFormat = XPDateFormat.GetDateInstance(3);
							    dateFormat.ApplyPattern("dd/MM/yyyy hh:mm:ss a");
							    replaceString = "\n\t'" + dateFormat.Format(((XPDateTime)arg))  + "'";
						    } else {
							    replaceString = "\n\t" + XPConvert.ToString(arg);
						    }

						    sSQL = XPStringUtility.Substring(sSQL, 0, index) + replaceString + XPStringUtility.Substring(sSQL, index + 1);
						    // Moving past the replacement keeps the index on the text after the
						    // inserted argument.
						    index += replaceString.Length;
					    }
				    }

				    // Every statement is followed by the terminator and a commit, so the replayed
				    // script commits after each statement.
				    string logMessage = sSQL + AdminPkgSQL.GetQuery("SQL_COMMAND_TERMINATOR", true) + XPSystem.NewLine() + AdminPkgSQL.GetQuery("SQL_COMMIT_STMT", true) + XPSystem.NewLine();
				    this.m_fileSQLLog.Write(logMessage);
				    this.m_fileSQLLog.Flush();
			    }
		    }
	    }

	    static PTSQLCallbackListener m_statListener = null;

	    /// <summary>
	    /// Opens the log file named in the portal database configuration and registers the
	    /// listener. A missing setting or a failure to open the file leaves logging off instead of
	    /// stopping startup.
	    /// </summary>
	    public static void StaticInit() {
		    try {
                IOKComponent portaldbComponent = InternalSession.GetConfigContext().getComponentByType(PORTALDB_CONFIG_TYPE);

			    try {
                    string logFile = portaldbComponent.getSetting(SQL_LOG_FILE).getStringValue();
				    m_statListener = new PTSQLCallbackListener(logFile);

                    InternalSession.GetDatabaseService().RegisterSQLCallbackListener(m_statListener);
			    } catch (XPException) {
                    // catch this and do nothing so database transactions can continue.
			    }
            } catch (OKConfigItemNotFoundException) {
                // catch this and do nothing so database transactions can continue.
		    }
	    }
    }
}
