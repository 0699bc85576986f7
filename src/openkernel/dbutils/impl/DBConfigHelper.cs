/*
 * Sets up driver tracing from a DBConfig, logs connection details and switches SQL Server
 * connections to read-uncommitted isolation. SetupADONetLogging checks the trace-file setting and
 * passes it to VerifyTraceFile, which returns a full path that exists or could be created, or
 * null. It then points the driver trace class that matches the database type at that path and
 * writes the path back into the config. The instance methods share the logger built in the
 * constructor; the static methods need no instance.
 */
using System;


using System.Data;

using com.dalrilia.openfoundation.io;
using com.dalrilia.openkernel.log;
using DDTek.DB2;
using DDTek.Oracle;
using DDTek.SQLServer;

namespace com.dalrilia.openkernel.dbutils.impl
{
	public class DBConfigHelper
	{
        private IOKLogger logger = null;
        private const string SET_SQL_SERVER_READ_UNCOMMITTED = "set transaction isolation level read uncommitted";

		public DBConfigHelper(IOKLogService logService)
		{
            // The logger is created once, under the "OpenKernel.Database" component, and every
            // instance method writes to it.
            this.logger = logService.GetLogger(logService.GetComponent("OpenKernel.Database"), typeof(DBConfigHelper));
		}

        public void SetupADONetLogging(DBConfig cfg)
        {
            // A null or empty trace-file setting counts as no trace file.
            bool hasTraceFile = cfg.GetTraceFile() != null && !(cfg.GetTraceFile()).Equals("");
            bool useLogging = cfg.IsLoggingEnabled() && hasTraceFile;
            if (cfg.IsLoggingEnabled() && !hasTraceFile)
            {
                // user requested logging but no trace file ... logging disabled
                logger.Warn("ADO.Net logging request ignored, no trace file ({0} config param) specified", "trace-file");
                // Turns logging off in the config itself, so later IsLoggingEnabled calls return
                // false.
                cfg.SetIsLoggingEnabled(false);
            }
            else if (useLogging)
            {
                // A null result, for a name that is not a full path or a file that could not be
                // created, enables no trace and leaves the config unchanged.
                string traceFile = VerifyTraceFile(cfg);

                // we only have one trace file, each db config type registers its own trace file
                if (traceFile != null && cfg.IsMSSQL())
                {
                    // These trace settings are set through the class, not an instance, so they
                    // apply to the whole process and the last config set up for this driver takes
                    // effect.
                    SQLServerTrace.TraceFile = traceFile;
                    SQLServerTrace.RecreateTrace = 1;
                    SQLServerTrace.EnableTrace = 1;
                    // Replaces the configured name with the resolved full path.
                    cfg.SetTraceFile(traceFile);
                }
                else if (traceFile != null && cfg.IsOracle())
                {
                    OracleTrace.TraceFile = traceFile;
                    OracleTrace.RecreateTrace = 1;
                    OracleTrace.EnableTrace = 1;
                    cfg.SetTraceFile(traceFile);
                }
                else if (traceFile != null && cfg.IsDB2())
                {
                    DB2Trace.TraceFile = traceFile;
                    DB2Trace.RecreateTrace = 1;
                    DB2Trace.EnableTrace = 1;
                    cfg.SetTraceFile(traceFile);
                }
            }
        }

        /* Verifies the trace file, only returns the file if the specified directory
         * exists and the file could be written, if the file does not exist, then attempt
         * to create it
         */
        private string VerifyTraceFile(DBConfig cfg)
        {
            XPFile traceFile = new XPFile(cfg.GetTraceFile());
            if (traceFile.Exists())
                return traceFile.GetFullPath(); // file exists, good to go
            else
            {
                // only continue if full file path was specified, because otherwise
                // we'll write wherever dir happens to be cd'ed
                string fullTracePath = traceFile.GetFullPath();
                // If resolving the name changed it, the name was not already a full path, so it is
                // rejected rather than being written relative to the working directory.
                if (!fullTracePath.Equals(cfg.GetTraceFile()))
                {
                    logger.Error("Error in trace file name specification ({0}), full path required", cfg.GetTraceFile());
                    return null;
                }

                // create specified file
                XPFile marketadeTraceFile = new XPFile(fullTracePath);
                // Creates an empty file and closes the writer at once; a null writer or any
                // exception is logged and yields null.
                if (!marketadeTraceFile.Exists())
                {
                    // create file and then close it
                    try
                    {
                        XPFileWriter w = marketadeTraceFile.CreateText();
                        if (w == null)
                        {
                            logger.Error("Error creating opendb ADO.Net trace file {0}", fullTracePath);
                            return null;
                        }

                        w.Close();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Exception creating opendb ADO.Net trace file {0}", fullTracePath);
                        return null;
                    }
                }

                return fullTracePath;
            }
        }

        public static bool IsValidDBName(String dbName)
        {
            // Only null or a leading space make a name invalid; an empty string is accepted.
            if (dbName == null || dbName.StartsWith(" "))
                return false;

            return true;
        }

		public void LogConnectionInfo(DBConfig cfg)
		{
            // Any config that is neither SQL Server nor Oracle is reported as DB2.
            string dbType = null;
            if (cfg.IsMSSQL())
                dbType = "SQL Server";
            else if (cfg.IsOracle())
                dbType = "Oracle";
            else
                dbType = "DB2";

            String msg = "Connnected to "+dbType+" database, username: "+cfg.GetUsername();
			if (cfg.GetDbHost() != null)
			{
                msg = msg + ", host: " +cfg.GetDbHost();
			}
			// The database name is logged only for SQL Server and DB2, never for Oracle.
			if ((cfg.IsMSSQL() || cfg.IsDB2()) && IsValidDBName(cfg.GetDBName()))
			{
				msg = msg+", database name="+cfg.GetDBName();
			}
			logger.Info(msg);

            // min and max
            logger.Info("Database Connection pool configured to use minimum {0}, maximum {1} connections", cfg.GetMinPoolConnections(), cfg.GetMaxPoolConnections());
		}

        /// <summary>
        /// Runs the isolation statement on the given connection; any failure is logged and
        /// swallowed, so the caller gets no exception.
        /// </summary>
        public static void SetDDAdoReadUncommitted(DBConfig cfg, SQLServerConnection conn, IOKLogger logger)
        {
            IDbCommand cmd = new SQLServerCommand(SET_SQL_SERVER_READ_UNCOMMITTED, conn);
            try
            {
                cmd.ExecuteNonQuery();
            } catch (Exception e) {
                logger.Error(e, "Exception setting ADO.Net sql server read uncommitted transaction isolation level");
            }
                                    
        }
	}
}
