using System;
using System.Data;
using DDTek.DB2;
using DDTek.Oracle;
using DDTek.SQLServer;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{
	/// <summary> implements IOKDBStoredProcedureCommand, updates an connection
	/// while supporting out parameters.
	/// 
	/// </summary>
	public class DBStoredProcedureCommand:DBCmdBase, IOKDBStoredProcedureCommand
	{
        private IOKLogger logger = null;
        private readonly DBSPOutParamRegistry xpspReg = new DBSPOutParamRegistry();
		
		/// <summary> Constructor - takes a ptdb ptm and a proc text string
		/// </summary>
		public DBStoredProcedureCommand(DatabaseService dbMgr, System.String procedureText, int timeout):base(dbMgr, procedureText, timeout)
		{
			InitLogger();
		}
		
		/// <summary> Constructor - takes a ptdb ptm and a proc text string
		/// </summary>
		public DBStoredProcedureCommand(DatabaseService dbMgr, System.String procedureText):this(dbMgr, procedureText, - 1)
		{
			// This calls the three-argument constructor, which already ran InitLogger, so the
			// logger is fetched twice.
			InitLogger();
		}
		
		/// <summary> init helper
		/// 
		/// </summary>
		private void  InitLogger()
		{
			IOKLogService logService = GetDatabaseService().GetLogService();
			logger = logService.GetLogger(logService.GetComponent("OpenKernel.Database"), typeof(DBStoredProcedureCommand));
		}
		
		/// <summary> Implements the IOKDBStoredProcedure's Execute method.
		/// Notes: In order to take into consideration transaction time for
		/// committing/rolling back reuqests - we do a null-transaction by
		/// calling DBstoredProcCommand.execute(nullptt).
		/// 
		/// </summary>
		public void  Execute()
		{			
			Execute(null);			
		}

		/// <summary> Implements the IOKDBStoredProcedure's Execute(ptt) method.
		/// Notes: In order to take into consideration transaction time for
		/// committing/rolling back reuqests - we do a null-transaction by
		/// calling DBstoredProcCommand.execute(nullptt).
		/// 
		/// </summary>
		/// <param name="ptt">transaction in which to execute query
		/// </param>
		/// <throws>  OKSQLException if could not run stored procedure query given the
		/// arguments in or out
		/// </throws>
		public void  Execute(IOKDBTransaction ptt)
		{			
			// Passing -1 and 0 with returnRS false means no reader is opened, so the row limits
			// are unused.
			DoQuery(ptt, false, - 1, 0);
		}
		
		/// <returns>  results in a IOKDBSPResultSet
		/// </returns>
		public IOKDBSPResultSet ExecuteQuery()
		{			
			return ExecuteQuery(null);
		}
		
		/// <summary> Implements the IOKDBStoredProcedureCommand's ExecuteQuery(ptt) method.
		/// Overidden on other the Execute() method to take transaction associated
		/// to open connection.
		/// 
		/// </summary>
		/// <param name="ptt">transaction in which to execute query
		/// </param>
		/// <returns>  IOKDBSPResultSet containing the results from the query
		/// 
		/// </returns>
		/// <throws>  OKSQLException if an exception was caused by the execution </throws>
		public IOKDBSPResultSet ExecuteQuery(IOKDBTransaction ptt)
		{
			return DoQuery(ptt, false, - 1, 0);
		}
		
		/// <summary> Overidden to take transaction associated
		/// to open connection.
		/// </summary>
		/// <param name="maxRows">max number of rows the result table should contain
		/// 
		/// </param>
		/// <returns>  ResultSet containing the results returned by the DBStoredProcedureQuery
		/// </returns>
		public IOKDBSPResultSet ExecuteQueryRS(int maxRows)
		{			
			return ExecuteQueryRS(null, maxRows, 0);
		}
		
		/// <summary> Overidden to take transaction associated
		/// to open connection.
		/// </summary>
		/// <param name="ptt">transaction in which to run query
		/// 
		/// </param>
		/// <param name="maxRows">         number of rows the table should contain
		/// 
		/// </param>
		/// <returns>  XPDBTable containing the results returned by the query
		/// </returns>
		public IOKDBSPResultSet ExecuteQueryRS(IOKDBTransaction ptt, int maxRows)
		{			
			return ExecuteQueryRS(ptt, maxRows, 0);
		}
		
		
		/// <summary> Overidden to take transaction associated
		/// to open connection.
		/// </summary>
		/// <param name="maxRows">     max number of rows the result table should contain 
		/// </param>
		/// <param name="rowsToSkip">  number of rows at the start of the result table to skip
		/// 
		/// </param>
		/// <returns>  XPDBTable containing the results returned by the query
		/// </returns>
		public IOKDBSPResultSet ExecuteQueryRS(int maxRows, int rowsToSkip)
		{			
			return ExecuteQueryRS(null, maxRows, rowsToSkip);
		}

		/// <summary> Implements the IOKDBStoredProcedureCommand's ExecuteQueryRS(ptt, rowstToSkip,
		/// maxRows) method.
		/// 
		/// </summary>
		/// <param name="maxRows">     max number of rows the result table should contain
		/// 
		/// </param>
		/// <param name="rowsToSkip">  number of rows at the start of the result table to skip
		/// 
		/// </param>
		/// <param name="ptt">         transaction in which to run query
		/// 
		/// </param>
		/// <returns>  XPDBTable containing the results returned by the query
		/// 
		/// </returns>
		/// <throws>  OKSQLException if there was a transaction open problem </throws>
		public IOKDBSPResultSet ExecuteQueryRS(IOKDBTransaction ptt, int maxRows, int rowsToSkip)
		{			
			return DoQuery(ptt, true, maxRows, rowsToSkip);
		}
		
		
		/// <summary> Registers a stored procedure's out parameter.
		/// 
		/// </summary>
		/// <param name="index">   out parameter position in the stored procedure
		/// 
		/// </param>
		/// <param name="sqlType">SQL type of the out parameter
		/// </param>
		public void  RegisterOutParameter(int index, int sqlType)
		{						
			this.xpspReg.RegisterParam(index, sqlType);
		}

		/// <summary> Executes the stored procedure.  Without a transaction, the connection
		/// used is closed at the end.
		/// </summary>
		/// <param name="ptt">transaction in which to update connection
		/// 
		/// </param>
		/// <throws>  OKSQLException if execution of stored procedure failed </throws>
		///
		/// <returns>  resultset of query, may be a resultset of Database rows or an empty resultset.
		/// We aren't maintaing this resultset as an attribute of the
		/// class because then we'd have to worry about multiple thread accesses.
		/// </returns>
		private IOKDBSPResultSet DoQuery(IOKDBTransaction ptt, bool returnRS, int maxRows, int rowsToSkip)
		{
			// A transaction that is passed in must already have Begin() called; it is not opened
			// implicitly.
			if (ptt != null && !((DBTransaction) ptt).IsOpen())
				throw new OKSQLException("Transaction Begin() required prior to DBStoredProcedureCommand.Execute(), sql: " + GetQueryText());
			
			System.Data.IDbConnection conn = null;
			System.Data.IDbCommand command = null;
			DBSPResultSet xpspcmd = null;
			IDataReader reader = null;
			
			int ct;
            bool queryFailed = false;
            QueryResultSetContext queryResultContext = null;
			// A command may return either a result set or out parameters, never both: out params
			// are read only after the reader would have to be consumed.
			if (returnRS && !xpspReg.IsEmpty())
			{
				throw new OKSQLException("Returning result set AND out parameters not supported, sql: " + GetQueryText());
			}
		    
            // Starts the timing that the finally block closes, so it must come before the try.
            StartDBCounterMaintenance(DatabaseService.StatTypes.DBPROC_STAT);

            // variables for a delayed finally clause
            int txnID;
            DBTransaction xpsptt;
            
            IDbCommand commandDB2;
            DBTransaction db2Txn;
            
            String sqlSPText;
            
            DBResultSet resultSet;
            
            long executionTime;
            
            try
            {
                if (ptt == null)
                {
                    // Without a transaction the connection is owned by this call and closed in the
                    // finally block.
                    conn = GetDatabaseService().GetConnection();
                    txnID = -1;                    
                }
                else
                {
                    xpsptt = (DBTransaction) ptt;
                    txnID = xpsptt.GetTxnId();
                    conn = xpsptt.GetDBConnection();

                    xpsptt.AddToQueryList(GetQueryText());
                }

                // DB2 needs the schema on the path before the procedure name can be resolved;
                // inside a transaction the command joins that transaction.
                if (GetDatabaseService().IsDB2() && GetDatabaseService().GetDB2Schema() != null)
                {
                    commandDB2 = new DDTek.DB2.DB2Command("set path " + GetDatabaseService().GetDB2Schema(), (DDTek.DB2.DB2Connection) conn);
                    if (ptt != null)
                    {
                        db2Txn = (DBTransaction) ptt;
                        commandDB2.Transaction = db2Txn.GetUnderlyingObject();
                    }

                    commandDB2.ExecuteNonQuery();                    
                }

                ////////////////////////////////////////////////
                // DO WORK:
                // get a stored procedure context
                sqlSPText = FormatCallableStmt(this.ptq.GetQueryText());
                this.ptq.SetQueryText(sqlSPText);
                command = BuildDBCommand(conn, this.ptq, ptt, xpspReg);
                command.CommandType = CommandType.StoredProcedure;
                resultSet = null;
                if (returnRS)
                {
                    reader = command.ExecuteReader();
                    // Time taken up to the first read of the result, measured from the counter
                    // start above.
                    executionTime = XPSystem.GetCurrentTimeMilliSec() - GetStartTime();
                    queryResultContext = new QueryResultSetContext(dbMgr, this.ptq.GetQueryText(), conn, reader, txnID, executionTime, 0);
                    resultSet = BuildDBResultSet(queryResultContext, maxRows, rowsToSkip);
                }
                else
                {
                    ct = command.ExecuteNonQuery();
                }


                // note, when resultset is null, the resultset is just a blank one, but its presence will allow the caller
                // to use methods like xpsprs.IsEmpty() and xpsprs.GetNumRows() to determine if
                // there is something to look at or not.
                xpspcmd = new DBSPResultSet(GetDatabaseService(), resultSet);

                if (xpspReg.Size() != 0)
                {
                    // The registry is read after execution; the driver fills output parameter
                    // values only once the command has run.
                    xpspcmd = GetOutParams(command, xpspcmd, xpspReg, 0);
                }
            }
            catch (System.Exception e)
            {
                queryFailed = true;
                logger.Error(e, "Stored procedure execute exception");
                // All failures, including driver-specific ones, are rethrown as OKSQLException
                // carrying the query text.
                throw new OKSQLException(e, GetQueryText());
            }
            finally
            {
                // Counted as a failure when queryFailed is set so the statistics separate failed
                // calls.
                executionTime = GetDatabaseService().DoEndDBCounterMaintenance(DatabaseService.StatTypes.DBPROC_STAT,
                    GetStartTime(), (queryFailed?1:0));
                if (ptt != null)
                {
                    logger.Debug("Execute(), txn: {0}, {1} ms", 
                        ((DBTransaction)ptt).GetTxnId(), executionTime);
                }
                else
                {
                    logger.Debug("Execute(), {0} ms", executionTime);
                }

                
                // A transaction's connection is left open; only Commit or Abort closes it.
                if (ptt == null)
                {
                    if (conn != null)
                    {
                        try 
			            {
                            conn.Close();
                            conn.Dispose();
                            conn = null;
                        }
                        catch (System.Exception e2)
                        {
                            // Close errors are only logged so they cannot hide the result or the
                            // original exception.
                            logger.Debug("Unexpected connection close exception: " + e2);
                        }
                    }
                }
            }
			
			return xpspcmd;
		}

        private static String FormatCallableStmt(String stmtTxt)
        {
            // Text already in "{...}" escape form is left alone; otherwise "proc(?)" becomes
            // "{call proc(?)}".
            if (! stmtTxt.StartsWith("{"))
            {
                return ("{call " + stmtTxt + "}");
            }
            else
            {
                return (stmtTxt);
            }
        }

		/// <summary> Wraps query result in a DBSPResultSet, returning all approved
		/// registered out parameters.  This method matches up the 
		/// type of conversions needed
		/// based on the registry of out parameters.  
		/// </summary>
		private DBSPResultSet GetOutParams(IDbCommand command, DBSPResultSet xpsprs, DBSPOutParamRegistry _xpspReg, int oracleRSFudge)
		{						
			int i = 0;             // approved output param index to return
            System.Data.IDataParameter param = null;  // generic param to be cast as XP-specific param type

			
			IXPEnumerator iter = _xpspReg.GetIterator();
			while (iter.MoveNext())
			{
                DBSPOutParamRegEntry regEntry = (DBSPOutParamRegEntry)iter.GetCurrent();

				// get the current, converted param using its envisioned SQL type
				i = regEntry.GetIndex();                
                
				// The fudge offset shifts registered indexes when extra parameters precede them;
				// DoQuery passes 0.
				param = (IDataParameter) command.Parameters[i + oracleRSFudge];
                XPDateTime dateOK;
                
				// NULL out values map to defaults: 0 for ints, null for strings, XPDateTime(0) for
				// dates and 0.0f for floats.
				if (param.Value is System.DBNull)
				{
					// populate the extended result set with the param using its registry entry's data type
					switch (regEntry.GetSQLType())
					{
						
						case (int) OKDBConstants.INTEGER: 
							xpsprs.SetOPInt(i, 0);
							break;
						
						case (int) OKDBConstants.VARCHAR: 
                        xpsprs.SetOPString(i, null);
							break;

						case (int) OKDBConstants.TIMESTAMP: 
						case (int) OKDBConstants.DATE: 
						{
                                dateOK = new com.dalrilia.openfoundation.util.XPDateTime(0);
                                xpsprs.SetOPDate(i, dateOK);
						}
						break;
						
						case (int) OKDBConstants.DOUBLE:
						case (int) OKDBConstants.FLOAT:
							xpsprs.SetOPFloat(i, 0.0f);
							break;
						
						default:
							{
							logger.Error("DBProcedure output parameter SQL type {0} not supported.", regEntry.GetSQLType());
							break;
							}
						
					}
				}
				else
				{		// populate the xp resultset accordingly
					switch (regEntry.GetSQLType())
					{
						
						case (int) OKDBConstants.INTEGER: 
                            // Convert.ToInt32 accepts any numeric driver type, unlike the direct
                            // casts in DBSPResultSet.
                            xpsprs.SetOPInt(i, System.Convert.ToInt32(param.Value));
							break;
						
						case (int) OKDBConstants.VARCHAR: 
                            xpsprs.SetOPString(i, (System.String)param.Value);
							break;

						case (int) OKDBConstants.TIMESTAMP: 
						case (int) OKDBConstants.DATE: 
                        {
                                dateOK = new com.dalrilia.openfoundation.util.XPDateTime((System.DateTime)param.Value);										                                
                                xpsprs.SetOPDate(i, dateOK);
						}
						break;
						
						case (int) OKDBConstants.DOUBLE: 
						case (int) OKDBConstants.FLOAT:                         
							xpsprs.SetOPFloat(i, System.Convert.ToSingle(param.Value));
							break;
						
						default:
							{
                                logger.Error("DBProcedure output parameter SQL type {0} not supported.", regEntry.GetSQLType());
                            break;
							}
						
					}
				}
			} // end FOR each out param registered
			return xpsprs;
		}
	} // end clas StoredProcedureCommand	
}
