using System;
using System.Data;
using DDTek.DB2;
using DDTek.Oracle;
using DDTek.SQLServer;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{
	
	/// <summary>   Transaction class that operates on the PTDB instance it is created with.
	/// Since it handles all the actual IDbTransaction internal RDBMS commands,
	/// the implementation is in this class.
	/// </summary>
	public class DBTransaction:IOKDBTransaction
	{        
        /// <summary>
        /// SQL Server and DB2 default to dirty reads; Oracle does not support READ_UNCOMMITTED.
        /// </summary>
        internal static readonly int SQLSERVER_DEFAULT_ISOLATION_LEVEL = OKDBConstants.READ_UNCOMMITTED;
        internal static readonly int ORACLE_DEFAULT_ISOLATION_LEVEL = OKDBConstants.READ_COMMITTED;
        internal static readonly int DB2_DEFAULT_ISOLATION_LEVEL = OKDBConstants.READ_UNCOMMITTED;
        
        /// <summary>
        /// TXN_CHECK_FREQUENCY and MAX_CONCURRENT_TXNS are not used in this class.
        /// </summary>
        public const int TXN_CHECK_FREQUENCY = 50;  // Check # open txns after this many (50) txns have been executed
        public const int MAX_CONCURRENT_TXNS = 5;   // Micro Long-Running Txn frequency checker
        private static readonly bool queryDumpEnabled = true;

		// members

        private System.Data.IDbConnection conn;
        private System.Data.IDbTransaction dbTrans;
        private int thisTxnId;
        private DatabaseService dbSrv;
        private XPArrayList queryList;
        private static int txnIdCount = 1;

		/// <summary>
		/// The increment is not thread-safe: concurrent constructions can produce duplicate IDs.
		/// The first ID issued is 2.
		/// </summary>
		public DBTransaction(DatabaseService dbMgr):this(dbMgr, txnIdCount = txnIdCount + 1)
		{
		}
		
		/// <summary>   Logger for a connection.
		/// </summary>
		private IOKLogger logger = null;
		
		/// <summary> flag indicating whether txn is open or not
		/// </summary>
		private bool opened = false;
		
		/// <summary> start time of the transaction, used to calculate Txn timings.
		/// </summary>
		private long txnStartTime = - 1;
		
		/// <summary>   Constructor - sets the ptdb and opens a connection to use
		/// </summary>
		/// <param name="dbMgr">datasource that contains all connection info.
		/// </param>
		/// <seealso cref="begin"></seealso>
		/// <seealso cref="commit"></seealso>
		/// <seealso cref="abort"></seealso>
		public DBTransaction(DatabaseService dbMgr, int id)
		{
			dbSrv = dbMgr;
			InitLogger();
            // The connection is taken at construction, so a transaction that is never committed or
            // aborted holds it.
            conn = dbSrv.GetConnection();
			queryList = new XPArrayList();
			thisTxnId = id;
		}
		
		/// <summary> init helper
		/// 
		/// </summary>
		private void  InitLogger()
		{
			IOKLogService logService = dbSrv.GetLogService();
			logger = logService.GetLogger(logService.GetComponent("OpenKernel.Database"), typeof(DBTransaction));
		}

		/// <summary>    Begins a transaction.  Should be called before any pooled connection
		/// can be executed using XPStatement.execute(ptt).  Implementation uses an
		/// IDbCommand to connect to our SQL db.  IDbCommand's, like
		/// connections, should be wrapped in _try-catches() and finally will clean
		/// up the opened connection.  (although it is better to have try-catch
		/// blocks surrounding the entire used-code-fragment.
		/// </summary>
		/// <seealso cref="commit"></seealso>
		/// <seealso cref="abort"></seealso>
		/// <returns> whether connection open succeded or not
		/// </returns>
		public bool Begin()
		{
            int iso;
            if (dbSrv.IsMSSQL())
            {
                // -2 matches no isolation constant, so it falls through to Unspecified and SQL
                // Server's own default.
                iso = -2;
            }
            else if (dbSrv.IsOracle())
            {
                iso = DBTransaction.ORACLE_DEFAULT_ISOLATION_LEVEL;
            }
            else
            {
                iso = DB2_DEFAULT_ISOLATION_LEVEL;
            }
			return Begin(iso);
		}

		/// <summary> Begins a transaction.  Should be called before any pooled connection
		/// can be executed using XPStatement.execute(ptt).  Implementation uses an
		/// IDbCommand to connect to our SQL db.  IDbCommand's, like
		/// connections, should be wrapped in _try-catches() and finally will clean
		/// up the opened connection.  (although it is better to have try-catch
		/// blocks surrounding the entire used-code-fragment.
		/// </summary>
		/// <param name="isolationLevel">isolation leve of the transaction
		/// @return whether connection open succeded or not
		///
		/// </param>
        /// <seealso cref="commit"></seealso>
		/// <seealso cref="abort"></seealso>
		public bool Begin(int isolationLevel)  // start_transaction
		{
			OpenCode.Assert(conn != null, "Connection null");
			
			try
			{
				// A second Begin() is only logged and returns true without starting a new
				// transaction.
				if (opened)
				{
					logger.Error("Transaction Begin() called when txn: {0} already in progress.", this.thisTxnId);
				}
				else
				{
                    System.Data.IsolationLevel iso = IsolationLevel.Unspecified;
					if (isolationLevel == OKDBConstants.READ_COMMITTED)
					{
                        iso = IsolationLevel.ReadCommitted;
					}
					else if (isolationLevel == OKDBConstants.READ_UNCOMMITTED)
					{
                        // Oracle is upgraded to ReadCommitted rather than failing.
                        if (dbSrv.IsOracle())
                        {
                            // READ_UNCOMMITTED is not supported for Oracle
                            iso = IsolationLevel.ReadCommitted;
                        }
                        else
                        {
                            iso = System.Data.IsolationLevel.ReadUncommitted;
                        }
					}
                    else if (isolationLevel == OKDBConstants.SERIALIZABLE)
                    {
                        iso = System.Data.IsolationLevel.Serializable;
                    }
                    else
                    {
                        // Unspecified
                        iso = System.Data.IsolationLevel.Unspecified;
                    }

                    if (iso == System.Data.IsolationLevel.Unspecified)
                    {
                        if (dbSrv.IsMSSQL())
                        {
                            logger.Debug("exec IDbConnection.BeginTransaction(no arg)");
                            dbTrans = conn.BeginTransaction();
                        }
                        else if (dbSrv.IsOracle())
                        {
                            logger.Debug("exec IDbConnection.BeginTransaction(ReadCommitted)");
                            dbTrans = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                        }
                        else
                        {
                            logger.Debug("exec IDbConnection.BeginTransaction(ReadUncommitted)");
                            dbTrans = conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                        }
                    }
                    else
                    {
                        String isoStr = null;
                        if (logger.IsDebugEnabled())
                        {
                            switch (iso)
                            {
                                case IsolationLevel.ReadCommitted:
                                    isoStr = "Read committed";
                                    break;
                                case IsolationLevel.ReadUncommitted:
                                    isoStr = "Read uncommitted";
                                    break;
                                case IsolationLevel.Serializable:
                                    isoStr = "Read serializable";
                                    break;
                            }

                            logger.Debug("exec IDbConnection.BeginTransaction(" + isoStr + ")");
                        }
                        dbTrans = conn.BeginTransaction(iso);
                    }
					// Start time must be set only on a real begin; Commit and Abort use -1 to skip
					// the statistics.
					txnStartTime = XPSystem.GetCurrentTimeMilliSec();
					
					opened = true;		// notify connection opened
					logger.Debug("Begin txn: {0} ", this.thisTxnId);
				}
			}
			catch (DDTek.SQLServer.SQLServerException sse)
			{
				logger.Error(sse, "Begin transaction SQL Server exception, id: " + thisTxnId);
				OKDBException e = new OKDBException("Begin transaction exception, id: " + thisTxnId, sse);
				throw e;
			}
			catch (DDTek.Oracle.OracleException oe)
			{
				logger.Error(oe, "Begin transaction Oracle exception, id: " + thisTxnId);
				OKDBException e = new OKDBException("Begin transaction exception, id: " + thisTxnId, oe);
				throw e;
			}
			catch (DDTek.DB2.DB2Exception db2e)
			{
				logger.Error(db2e, "Begin transaction DB2 exception, id: " + thisTxnId);
				OKDBException e = new OKDBException("Begin transaction exception, id: " + thisTxnId, db2e);
				throw e;
			}
			catch (System.Exception se)
			{
				logger.Error(se, "Begin transaction exception, id: " + thisTxnId);
				OKDBException e = new OKDBException("Begin transaction exception, id: " + thisTxnId, se);
				throw e;
			}
			return opened;
		}

		public int GetIsolationLevel()
		{
            int level = 0;
            // Throws NullReferenceException if called before Begin() or after Commit/Abort.
            switch (dbTrans.IsolationLevel)
            {
                case System.Data.IsolationLevel.ReadCommitted:
                    level = OKDBConstants.READ_COMMITTED;
                    break;
                case System.Data.IsolationLevel.ReadUncommitted:
                    level = OKDBConstants.READ_UNCOMMITTED;
                    break;
                case System.Data.IsolationLevel.Serializable :
                    level = OKDBConstants.SERIALIZABLE;
                    break;
                default :
                    // -1 means a level not represented in OKDBConstants.
                    level = -1;
                    break;
            }
			return level;
		}

		/// <summary>  Commits a pending transaction.
		/// Implementation uses an IDbCommand to connect to our SQL db.
		/// IDbCommand's, like connections, should be wrapped in _try-catches()
		/// and finally will clean up the opened connection.  (although it is better to have
		/// try-catch blocks surrounding the entire used-code-fragment.
		/// </summary>
		/// <seealso cref="begin"></seealso>
		/// <seealso cref="abort"></seealso>
		public void Commit()
		{
			try
			{
				OpenCode.Assert(dbTrans != null, "db transaction null");                
                dbTrans.Commit();
                
				// The query dump runs only after a successful commit; on failure the rollback
				// below runs instead.
				DumpQueryList(true);                
			}

            catch (DDTek.SQLServer.SQLServerException e)
            {
                try
                {
                    // Rollback errors are swallowed so the commit exception is the one reported.
                    dbTrans.Rollback();
                }
                catch (SQLServerException)
                {
                }

                OKDBException ke = new OKDBException("Commit() exception, txn: " + thisTxnId, e);
                throw ke;
            }
			catch (DDTek.Oracle.OracleException oe)
            {
                try
                {
                    dbTrans.Rollback();
                }
                catch (OracleException)
                {
                }

                OKDBException ke = new OKDBException("Commit() exception, txn: " + thisTxnId, oe);
                throw ke;
            }
            catch (DDTek.DB2.DB2Exception db2e)
            {
                try
                {
                    dbTrans.Rollback();
                }
                catch (DB2Exception)
                {
                }

                OKDBException ke = new OKDBException("Commit() exception, txn: " + thisTxnId, db2e);
                throw ke;
            }
            finally
            {
                // The connection is always released, so a DBTransaction cannot be reused after
                // Commit; a new one is needed.
                if (conn != null) 
                {
                    conn.Close();
                    conn.Dispose();
                }

                dbTrans = null;
                conn = null;
                
                // connection closed, indicator
                opened = false;
                
                queryList = null;
                
                if (txnStartTime != - 1)
                {
                    long execTimeSec = dbSrv.DoEndDBCounterMaintenance(DatabaseService.StatTypes.TXN_STAT,
                        txnStartTime, 0);
                    if (logger.IsDebugEnabled())
                    {
                        logger.Debug("Commit txn: {0}, elapsed time: {1} ms", thisTxnId, execTimeSec);
                    }
                    txnStartTime = -1;
                }
            }
		}

		/// <summary> Aborts a pending transaction.  Implementation uses an IDbCommand to
		/// connect to our SQL db.  IDbCommand's, like connections,
		/// should be wrapped in _try-catches() and finally will clean up the
		/// opened connection.  (although it is better to have try-catch blocks
		/// surrounding the entire used-code-fragment.
		/// 
		/// NOTE on rollbacks.  DDCT actually rolls back all open transactions with an exec
		/// "ROLLBACK TRAN" command, even though we don't (and dont want/actually can't)
		/// explicitly access the explicit transaction used for our session.  I know of
		/// no deleterious affects from this difference (explicit vs. just rollback call to db).
		/// </summary>
		/// <seealso cref="begin"></seealso>
		/// <seealso cref="commit"></seealso>
		public void Abort()
		{
			try
			{
                // Only an open connection is rolled back; a transaction that never began just has
                // its connection closed.
                if (conn != null && conn.State != ConnectionState.Closed)
				{
					DumpQueryList(false);
                    if (opened)
                    {
                        dbTrans.Rollback();
                    }
				}
				
				if (logger.IsDebugEnabled())
				{
					logger.Debug("Abort txn: " + thisTxnId);
				}
			}
            catch (DDTek.SQLServer.SQLServerException sse)
            {
                OKDBException ke = new OKDBException("Abort() exception, txn: " + thisTxnId, sse);
                throw ke;
            }
            catch (DDTek.Oracle.OracleException oe)
            {
                OKDBException ke = new OKDBException("Abort() exception, txn: " + thisTxnId, oe);
                throw ke;
            }
            catch (DDTek.DB2.DB2Exception db2e)
            {
                OKDBException ke = new OKDBException("Abort() exception, txn: " + thisTxnId, db2e);
                throw ke;
            }
			finally
			{
				if (txnStartTime != - 1)
				{					
					dbSrv.DoEndDBCounterMaintenance(DatabaseService.StatTypes.TXN_STAT, txnStartTime, 0);
					txnStartTime = - 1;
				}
				
				// Close errors are ignored so cleanup always finishes and resets the state below.
				if (conn != null)
				{
					try 
					{
						conn.Close();
					}
                    catch (System.Exception)
                    {
					}
				}

                dbTrans = null;
                conn = null;

                // connection closed, indicator
                opened = false;
                queryList = null;
			}
		}
		
		/// <summary> Used by other PT classes (eg. Database.CommandBase) to execute commands
		/// in the scope of a transaction (and the connection it has open upon
		/// construction)
		/// 
		/// </summary>
		/// <returns> SQL connection associated to the transaction
		/// </returns>
		internal virtual System.Data.IDbConnection GetDBConnection()
		{
			OpenCode.Assert(conn != null, "Connection null");
			return conn;
		}
		
		/// <summary> tells whether the transaction is open for use or not
		/// 
		/// </summary>
		/// <returns> whether the transaction is open or not
		/// </returns>
		public virtual bool IsOpen()
		{			
			return opened;
		}
		
		/// <summary> cheesy accessor method returns the ID of the transaction
		/// 
		/// </summary>
		/// <returns> the ID of the transaction
		/// </returns>
		internal virtual int GetTxnId()
		{			
			return thisTxnId;
		}
		
		/// <summary> inserts the queryText into the query list if flags requires it.
		/// Purely for debugging purposes only.
		/// 
		/// </summary>
		/// <param name="queryText">query text to insert into the query list
		/// </param>
		internal virtual void  AddToQueryList(System.String queryText)
		{			
			// Called after Commit or Abort this throws, since queryList is then null.
			if (queryDumpEnabled)
				queryList.Add(queryText);
		}
		
		/// <summary> prints the contents of the queryList.
		/// Purely for debugging purposes only.
		/// 
		/// </summary>
		/// <param name="commitFlag">printed along with statemnt.  True indicates ran a commt.
		/// </param>
		internal virtual void  DumpQueryList(bool commitFlag)
		{			
			if (queryDumpEnabled && logger.IsDebugEnabled())
			{
				for (int ct = 0; ct < queryList.GetSize(); ct++)
				{
					System.String tranType = commitFlag?" Commit() ":" Abort() ";
                    logger.Debug(tranType + "txn: " + thisTxnId + ", Query Dump " + ct + ": " + queryList.GetElement(ct));
				}
			}
		}
		
		/// <summary> Used by other PT classes (eg. Database.CommandBase) to execute commands
		/// in the scope of a transaction
		/// 
		/// </summary>
		/// <returns> IDbTransaction backing our PT implementation
		/// </returns>
        public System.Data.IDbTransaction GetUnderlyingObject()
		{			
            return dbTrans;
		}

		/// <summary>    Query the number of transactions.
		/// </summary>
		/// <returns> number of txns
		/// </returns>
        public static int GetTxnIDCnt()
        {
            // Returns the last ID issued, not the number of open transactions.
            return DBTransaction.txnIdCount;
        }
    }
}
