using System;
using System.Data;

using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{  
  /// <summary>
  /// Runs one query, fixed at construction, and returns either a fully loaded result set, column
  /// arrays or a forward-only reader. Full loads always release the reader before returning. A
  /// connection is released only when it was not supplied by a transaction.
  /// </summary>
  public class DBCursor : DBCmdBase, IOKDBCursor
  {
    /// <summary>
    /// This is the limit in ms on the gap between total time and execute time, which is the
    /// row-loading time. It is only checked when debug logging is enabled.
    /// </summary>
    private const int QUERY_LOAD_WARN = 3000;

    private IOKLogger logger = null;

    /// <summary>  Create a DB cursor.
    /// </summary>
    public DBCursor(DatabaseService dbMgr, string queryText, int timeout) :
                    base(dbMgr, queryText, timeout)
    {
      InitLogger();
    }

    /// <summary>  Create a DB cursor.
    /// </summary>
    public DBCursor(DatabaseService dbMgr, string queryText) :
                    base(dbMgr, queryText, -1)
    {
      InitLogger();
    }

    /// <summary>
    /// Both constructors call this, so the logger is set before any Open or OpenReader call uses
    /// it.
    /// </summary>
    private void InitLogger()
    {
      IOKLogService logService = GetDatabaseService().GetLogService();
      this.logger = logService.GetLogger(
                          logService.GetComponent("OpenKernel.Database"),
                          typeof(DBCursor));
    }

    /** do the query and read into an array of rows - pessimistic since we load the whole results */

    /// <summary>
    /// Execute the query initialized in the constructor and read the maximum quantity of rows
    /// into a DataSet.  Call IOKDBCursor.getRow(i) to retrieve each row.
    /// <p>Use this method to perform a query outside of a transaction.
    /// </summary>
    /// <param name="maxRows"> - number of rows to read, beginning at the start of the results. </param>
    /// <returns> IOKDBResultSet - a data set holding the query results.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if there is a database error such as an invalid SQL statement. </exception>
    public IOKDBResultSet Open(int maxRows)
    {
      QueryResultSetContext rsc = null;
      IOKDBResultSet ret = null;

      try
      {
        // A negative value becomes 1000000. Zero is passed through unchanged, and DoQuery rejects
        // it.
        maxRows = AdjustMaxRows(maxRows);

        // execute query
        rsc = DoQuery(null, maxRows, -1);

        // build result set
        long iStartRunTime = XPSystem.GetCurrentTimeMilliSec();

        // The clock starts after DoQuery returns. So SELECT_LOAD_STAT times only the building of
        // rows, while DoQuery has already recorded execution under SELECT_STAT.
        ret = BuildDBResultSet(rsc, maxRows, -1);

        GetDatabaseService().DoEndDBCounterMaintenance(
                              DatabaseService.StatTypes.SELECT_LOAD_STAT, iStartRunTime, 0);

        LogQueryPerformanceInfo(rsc);
      }
      finally
      {
        // This runs on success and on failure. The reader is always closed, but the connection is
        // closed only when no transaction owns it.
        CleanupResources(rsc);
      }

      return ret;
    }

    /// <summary>
    /// Execute the query initialized in the constructor and begin reading the data set at a given
    /// offset.  Call IOKDBCursor.getRow(i) to retrieve each row.
    /// <p>Use this method to perform a query outside of a transaction. </summary>
    /// <param name="maxRows"> - number of rows to read, beginning at the start of the results. </param>
    /// <param name="rowsToSkip"> beginning offset of rows to return in the query.
    /// </param>
    /// <returns> IOKDBResultSet - a data set holding the query results.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if there is a database error such as an invalid SQL statement. </exception>
    public IOKDBResultSet Open(int maxRows, int rowsToSkip)
    {
      QueryResultSetContext rsc = null;
      IOKDBResultSet ret = null;

      try
      {
        maxRows = AdjustMaxRows(maxRows);

        // execute query and skip first rowsToSkip rows
        rsc = DoQuery(null, maxRows, rowsToSkip);

        long iStartRunTime = XPSystem.GetCurrentTimeMilliSec();

        // build result set
        ret = BuildDBResultSet(rsc, maxRows, rowsToSkip);

        GetDatabaseService().DoEndDBCounterMaintenance(
                          DatabaseService.StatTypes.SELECT_LOAD_STAT, iStartRunTime, 0);

        LogQueryPerformanceInfo(rsc);
      }
      finally
      {
        CleanupResources(rsc);
      }

      return ret;
    }

    /// <summary>
    /// Execute the query initialized in the constructor and read the maximum quantity of rows
    /// into a DBResultSet.  Call IOKDBCursor.getRow(i) to retrieve each row.
    /// <p>Use this method to perform a query within a transaction.
    /// </summary>
    /// <param name="ptt"> - IOKDBTransaction (base type of IDBTransaction or IPTTransaction) - transaction context for query </param>
    /// <param name="maxRows"> - number of rows to read, beginning at the start of the results. </param>
    /// <returns> IOKDBResultSet - a data set holding the query results.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if an error occurred in the transaction such as DB connection failure. </exception>
    public IOKDBResultSet Open(IOKDBTransaction ptt, int maxRows)
    {
      QueryResultSetContext rsc = null;
      IOKDBResultSet ret = null;
      Object[][] vaQueryResult = null;

      try
      {
        maxRows = AdjustMaxRows(maxRows);

        // execute query
        rsc = DoQuery(ptt, maxRows, 0);

        long iStartRunTime = XPSystem.GetCurrentTimeMilliSec();

        // build result set
        ret = BuildDBResultSet(rsc, maxRows, -1);

        GetDatabaseService().DoEndDBCounterMaintenance(
                          DatabaseService.StatTypes.SELECT_LOAD_STAT, iStartRunTime, 0);

        LogQueryPerformanceInfo(rsc);
      }
      finally
      {
        CleanupResources(rsc);
      }

      return ret;
    }

    /// <summary>  Execute the query initialized in the constructor and begin reading the data
    /// set at a given offset.  Call IOKDBCursor.getRow(i) to retrieve each row.
    /// <p>Use this method to perform a query within a transaction. </summary>
    /// <param name="ptt">  - IOKDBTransaction (base type of IDBTransaction or IPTTransaction) -
    /// transaction context for query </param>
    /// <param name="maxRows"> - number of rows to read, beginning at the start of the results. </param>
    /// <param name="rowsToSkip"> beginning offset of rows to return in the query.
    /// </param>
    /// <returns> IOKDBResultSet - a data set holding the query results.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if an error occurred in the transaction such as DB connection failure. </exception>
    public IOKDBResultSet Open(IOKDBTransaction ptt, int maxRows, int rowsToSkip)
    {
      QueryResultSetContext rsc = null;
      IOKDBResultSet ret = null;

      try
      {
        maxRows = AdjustMaxRows(maxRows);

        // execute query and skip first rowsToSkip rows
        rsc = DoQuery(ptt, maxRows, rowsToSkip);

        long iStartRunTime = XPSystem.GetCurrentTimeMilliSec();

        // build result set
        ret = BuildDBResultSet(rsc, maxRows, rowsToSkip);

        GetDatabaseService().DoEndDBCounterMaintenance(
                          DatabaseService.StatTypes.SELECT_LOAD_STAT, iStartRunTime, 0);

        LogQueryPerformanceInfo(rsc);
      }
      finally
      {
        CleanupResources(rsc);
      }

      return ret;
    }          

    /// <summary>  Execute the query initialized in the constructor and read the maximum quantity of rows
    /// into a 2D Object array.  Each array is a column in the returned result.
    /// <p>Use this method to perform a query outside of a transaction.
    /// </summary>
    /// <param name="maxRows"> number of rows to read, beginning at the start of the results.
    /// </param>
    /// <returns> Object[][] - a 2D list holding the query results.  Each sub-array of the array is a column.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if there is a database error such as an invalid SQL statement. </exception>
    public Object[][] OpenAsInverted2DArray(int maxRows)
    {
      QueryResultSetContext rsc = null;
      IOKDBResultSet rs = null;
      Object[][] results = null;

      try
      {
        maxRows = AdjustMaxRows(maxRows);

        // execute query
        rsc = DoQuery(null, maxRows, -1);      

        // build result set
        long iStartRunTime = XPSystem.GetCurrentTimeMilliSec();

        rs = BuildDBResultSet(rsc, maxRows, -1);
        // The rows are built first and then transposed, so the load counter also covers the
        // transposing.
        results = ConvertRSInto2DArray(rs);

        GetDatabaseService().DoEndDBCounterMaintenance(
                          DatabaseService.StatTypes.SELECT_LOAD_STAT, iStartRunTime, 0);

        LogQueryPerformanceInfo(rsc);
      }
      finally
      {
        CleanupResources(rsc);
      }

      return results;
    }

    /// <summary>  Execute the query initialized in the constructor and read the maximum quantity of rows
    /// into a 2D Object array.  Begin reading the results at a given
    /// offset.  Each array is a column in the returned result.
    /// <p>Use this method to perform a query outside of a transaction.
    /// </summary>
    /// <param name="maxRows"> number of rows to read, beginning at the start of the results.
    /// </param>
    /// <param name="rowsToSkip"> beginning offset of rows to return in the query.
    /// </param>
    /// <returns> Object[][] - a 2D list holding the query results.  Each sub-array is a column.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if there is a database error such as an invalid SQL statement. </exception>
    public Object[][] OpenAsInverted2DArray(int maxRows, int rowsToSkip)
    {
      QueryResultSetContext rsc = null;
      IOKDBResultSet rs = null;
      Object[][] results = null;

      try
      {
        maxRows = AdjustMaxRows(maxRows);

        // execute query
        rsc = DoQuery(null, maxRows, rowsToSkip);      

        // build resultset
        long iStartRunTime = XPSystem.GetCurrentTimeMilliSec();

        rs = BuildDBResultSet(rsc, maxRows, rowsToSkip);
        results = ConvertRSInto2DArray(rs);
        
        GetDatabaseService().DoEndDBCounterMaintenance(
                          DatabaseService.StatTypes.SELECT_LOAD_STAT, iStartRunTime, 0);

        LogQueryPerformanceInfo(rsc);
      }
      finally
      {
        CleanupResources(rsc);
      }
     
      return results;
    }

    /// <summary>  Execute the query initialized in the constructor and read the maximum quantity of rows
    /// into a 2D Object array.  Each array is a column in the returned result.
    /// <p>Use this method to perform a query within a transaction. </summary>
    /// <param name="ptt"> - IOKDBTransaction (base type of IDBTransaction or IPTTransaction) - transaction context for query </param>
    /// <param name="maxRows"> number of rows to read, beginning at the start of the results.
    /// </param>
    /// <returns> Object[][] - a 2D list holding the query results.  Each sub-array is a column.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException"> if there is a database error such as an
    /// invalid SQL statement. </exception>
    public Object[][] OpenAsInverted2DArray(IOKDBTransaction ptt, int maxRows)
    {
      QueryResultSetContext rsc = null;
      IOKDBResultSet rs = null;
      Object[][] results = null;

      try
      {
        maxRows = AdjustMaxRows(maxRows);

        // execute query
        rsc = DoQuery(ptt, maxRows, -1);      

        // build resultset
        long iStartRunTime = XPSystem.GetCurrentTimeMilliSec();

        rs = BuildDBResultSet(rsc, maxRows, -1);
        results = ConvertRSInto2DArray(rs);

        GetDatabaseService().DoEndDBCounterMaintenance(
                          DatabaseService.StatTypes.SELECT_LOAD_STAT, iStartRunTime, 0);

        LogQueryPerformanceInfo(rsc);
      }
      finally
      {
        CleanupResources(rsc);
      }
      
      return results;
    }

    /// <summary>  Execute the query initialized in the constructor and read the maximum quantity of rows
    /// into a 2D Object array.  Begin reading the results at a given
    /// offset.  Each array is a column in the returned result.
    /// <p>Use this method to perform a query within a transaction.
    /// </summary>
    /// <param name="ptt"> - transaction context for query
    /// </param>
    /// <param name="maxRows"> number of rows to read, beginning at the start of the results.
    /// </param>
    /// <param name="rowsToSkip"> beginning offset of rows to return in the query.
    /// </param>
    /// <returns> Object[][] - a 2D list holding the query results.  Each sub-array is a column.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if there is a database error such as an invalid SQL statement. </exception>
    public Object[][] OpenAsInverted2DArray(IOKDBTransaction ptt, int maxRows, int rowsToSkip)
    {
      QueryResultSetContext rsc = null;
      IOKDBResultSet rs = null;
      Object[][] results = null;    

      try
      {
        maxRows = AdjustMaxRows(maxRows);

        // execute query
        rsc = DoQuery(ptt, maxRows, rowsToSkip);      

        // build result set
        long iStartRunTime = XPSystem.GetCurrentTimeMilliSec();

        rs = BuildDBResultSet(rsc, maxRows, rowsToSkip);
        results = ConvertRSInto2DArray(rs);

        GetDatabaseService().DoEndDBCounterMaintenance(
                          DatabaseService.StatTypes.SELECT_LOAD_STAT, iStartRunTime, 0);

        LogQueryPerformanceInfo(rsc);
      }
      finally
      {
        CleanupResources(rsc);
      }      
               
      return results;
    }

    /// <summary>  Execute the query and return a DBForwardOnlyResultSet, use this if you need
    /// a forward only result set for matching another forward only result set as it prevents
    /// the need to spec the max rows.  Use the DBForwardOnlyResultSet.getNextRow() call
    /// to retrieve each additional returned row.
    /// <p>Use with configured connection pool class.
    /// </summary>
    /// <param name="ptt"> - transaction context for query
    /// </param>
    /// <returns>  DBForwardOnlyResultSet - holds a forward-only result set.
    /// </returns>
    /// <exception cref="OKSQLException">
    /// if there is a database error such as an invalid SQL statement. </exception>
    public IOKDBForwardOnlyResultSet OpenReader(IOKDBTransaction ptt)
    {
      // A transaction is required because the reader stays open after this returns.
      // CleanupResources is not called here, so the transaction's connection must outlive the
      // reader. The caller reads to the end or calls Close.
      CheckNullTxn(ptt);

      // execute query
      int maxRows = 1000000;
      QueryResultSetContext rsc = DoQuery(ptt, maxRows, -1);      

      // A skip of 0 is passed here, so every row the reader yields is returned.
      IOKDBForwardOnlyResultSet rs = new DBForwardOnlyResultSet(rsc, 0);

      LogQueryOnlyPerformanceInfo(rsc);

      // Note that OutParam on DBCursor are initially empty so we don't return them
      return rs;
    }

    /// <summary>  Execute the query and return a DBForwardOnlyResultSet, use this if you need
    /// a forward only result set for matching another forward only result set as it prevents
    /// the need to spec the max rows.  Use the DBForwardOnlyResultSet.getNextRow() call
    /// to retrieve each additional returned row.
    /// <p>Use with configured connection pool class.
    /// </summary>
    /// <param name="ptt"> - transaction context for query
    /// </param>
    /// <param name="rowsToSkip"> - rows to skip
    /// </param>
    /// <returns>  DBForwardOnlyResultSet - holds a forward-only result set.
    /// </returns>
    /// <exception cref="OKSQLException">
    /// if there is a database error such as an invalid SQL statement. </exception>
    public IOKDBForwardOnlyResultSet OpenReader(IOKDBTransaction ptt, int rowsToSkip)
    {
      CheckNullTxn(ptt);

      // execute query
      int maxRows = 1000000;
      QueryResultSetContext rsc = DoQuery(ptt, maxRows, rowsToSkip);      

      // The skip count goes to the result set, which reads past the first rowsToSkip rows itself
      // before returning any row.
      IOKDBForwardOnlyResultSet rs = new DBForwardOnlyResultSet(rsc, rowsToSkip);

      LogQueryOnlyPerformanceInfo(rsc);

      // Note that OutParam on DBCursor are initially empty so we don't return them
      return rs;
    }

    /// <summary>
    /// This logs execute time only, because no rows have been loaded yet when the reader is handed
    /// out.
    /// </summary>
    private void LogQueryOnlyPerformanceInfo(QueryResultSetContext rsc)
    {
      if (logger.IsDebugEnabled())
      {
        OpenCode.Assert(rsc.GetTxnID() != -1, "OpenReader txn id null");

        logger.Debug("OpenReader() query: " + rsc.GetQueryText() + ", txn: " + 
                     rsc.GetTxnID() + ", ms: " + rsc.GetQueryExecuteElapsedTime());
      }
    }

    /// <summary>
    /// Closing the reader and closing the connection each have their own try block, so a failure in
    /// the first does not prevent the second. Errors are logged, not thrown, so the original
    /// outcome of the caller stands.
    /// </summary>
    private void CleanupResources(QueryResultSetContext rsc)
    {
      if (rsc == null)
        return;

      try
      {
        IDataReader oRS = rsc.GetDataReader();

        if (oRS != null &&
          oRS.IsClosed == false)
        {
          oRS.Close();
        }
      }
      catch (Exception e)
      {
        logger.Error(e, "Exception performing IDataReader close");
      }

      // only close connection if not within a transaction since these
      // connections were retrieved from the standard connection pool.
      if (rsc.GetTxnID() == -1)
      { // This implies that ptt was null
        try
        {
          IDbConnection oConn = rsc.GetDBConnection();

          if (oConn != null)
            oConn.Close();
        }
        catch (Exception e)
        {
          logger.Error(e, "Exception performing IDbConnection close");
        }
      }
    }

    /// <summary> do the query and set up the resultset context
    /// 
    /// </summary>
    /// <param name="ptt">
    /// </param>
    private QueryResultSetContext DoQuery(IOKDBTransaction ptt, int maxRows, int rowsToSkip)
    {
      // This opens the reader and returns a context holding the connection, the reader and the
      // timings. The caller owns the result and must pass it to CleanupResources or to a
      // forward-only result set.
      string queryText    = GetQueryText();
      bool txnAPI         = (ptt != null);
      int txnId           = (txnAPI) ? ((DBTransaction) ptt).GetTxnId() : -1;

      QueryResultSetContext rsc = null;

      // -1 means "no skip" and becomes 0. Every later check therefore sees 0 or more.
      if (rowsToSkip == -1)
        rowsToSkip = 0;

      // rowsToSkip must be between 0 and 100000, and maxRows must not be 0. For example, a skip of
      // 100001 or a maxRows of 0 throws before any connection is taken.
      if (rowsToSkip < -1 || rowsToSkip > 100000 || maxRows == 0)
      {
        throw new OKInvalidParamException("Open() invalid parameter");
      }

      // cannot run query of a closed transaction
      if (ptt != null && !((DBTransaction) ptt).IsOpen())
      {
        throw new OKSQLException("Either IOKDBTransaction.Begin() not performed prior to Open(), or " +
        "operation requested on closed transaction, sql: " + queryText);
      }

      IDbConnection oConn = null;
      IDbCommand cmd      = null;
      IDataReader rs      = null;

      // do the query saving execution time for interface
      try
      {
        long query_exec_start_time = XPSystem.GetCurrentTimeMilliSec();

        // Inside a transaction the transaction's own connection is used, so the query runs in that
        // transaction's context. Outside one, a pooled connection is taken and must be closed by
        // this class.
        if (txnAPI)
          oConn = ((DBTransaction) ptt).GetDBConnection();
        else
          oConn = GetDatabaseService().GetConnection();

        ValidateBindParameters(ptq);

        cmd = BuildDBCommand(oConn, ptq, ptt, null);

        // always get max plus the number the user wants to skip
        int totRows = maxRows;

        if (rowsToSkip != -1)
        {
          totRows += rowsToSkip; // max + num to skip
        }

        rs = cmd.ExecuteReader(); // does the query and returns a data reader

        long query_exec_elapsed_time = 
          XPSystem.GetCurrentTimeMilliSec() - query_exec_start_time;
        // The value returned by the counter update is kept in the context for later timing.
        // Execution time is measured up to ExecuteReader only.
        long timeToWaitForLongQueryCounting =  
          GetDatabaseService().DoEndDBCounterMaintenance
	  (DatabaseService.StatTypes.SELECT_STAT, 
	   query_exec_start_time, 0);
               
        
        rsc = new QueryResultSetContext(GetDatabaseService(), queryText, oConn, rs,
                          txnId, query_exec_elapsed_time, timeToWaitForLongQueryCounting);
      }
      catch (Exception e)
      {
        // If setup fails, the reader is closed here, because no context will exist to close it
        // later.
        if (rs != null)
        {
          // don't cleanup df's because probably haven't gotten any data out yet (it's a reader)
          try
          {
            rs.Close();
            rs = null;
          }
          catch (Exception)
          {
          }
        }

        if (!txnAPI && oConn != null)
        {
          // only close connection if not within a txn as txn will cleanup
          try
          {
            oConn.Close();
            oConn.Dispose();
            oConn = null;
          }
          catch (Exception)
          {
            logger.Warn(e, "Database connection close exception");
          }
        }

        // Any exception that is not an OKSQLException is first dumped with its SQL and arguments,
        // then wrapped, with the transaction id when there is one. An OKSQLException is rethrown
        // unchanged so it is not wrapped twice.
        if ((e is OKSQLException) == false)
        { 
          DumpSQLException(dbMgr, e, GetQueryText(), GetQueryArgs());

          // did this after catch of outcast base SQE because queryText could
          // have suffered exception
          if (txnAPI)
            throw new OKSQLException(e, txnId, queryText);
          else
            throw new OKSQLException(e, queryText);
        }
        else
          throw (OKSQLException) e;
      }

      return rsc;
    }

    // default max rows when input value < 0
    private int AdjustMaxRows(int maxRows)
    {
      // For example, -5 becomes 1000000, while 25 stays 25.
      return (maxRows < 0) ? 1000000 : maxRows;
    }

    /// <summary>
    /// Logs row count and timings, with the transaction id when there is one. Logging happens only
    /// at debug level, including the slow-load warning.
    /// </summary>
    public void LogQueryPerformanceInfo(QueryResultSetContext rsc)
    {
      if (logger.IsDebugEnabled())
      {
        if (rsc.GetTxnID() != -1)
        {
          // document the load information
          logger.Debug("Open() loaded " + rsc.GetNumRowsLoaded() + " rows, txn: " + rsc.GetTxnID() +
          ", query execute ms: " + rsc.GetQueryExecuteElapsedTime() + ", total ms (including load): " +
          rsc.GetQueryTotalElapsedTime());
        }
        else
        {
          // document the load information
          logger.Debug("Open() loaded " + rsc.GetNumRowsLoaded() + " rows, query execute ms: " +
          rsc.GetQueryExecuteElapsedTime() + ", total ms (including load): " + rsc.GetQueryTotalElapsedTime());
        }

        // For example, a total of 4200 ms with 1000 ms of execution leaves 3200 ms of loading.
        // That is more than 3000, so a warning is logged.
        if (rsc.GetQueryTotalElapsedTime() - rsc.GetQueryExecuteElapsedTime() > QUERY_LOAD_WARN)
        {
          logger.Warn("Query {0} required more than {1} ms to load {2} rows",
                      rsc.GetQueryText(), QUERY_LOAD_WARN, rsc.GetNumRowsLoaded());
        }
      }
    }

    /// <summary>
    /// This transposes rows into columns, so result[j][i] is column j of row i. For example, 3 rows
    /// of 2 columns give 2 arrays of 3. The column count is taken from row 0. An empty set gives a
    /// zero-length array, which holds no column count.
    /// </summary>
    private static Object[][] ConvertRSInto2DArray(IOKDBResultSet rs)
    { 
      if (rs.IsEmpty())
      {
        return new Object[0][];
      }
      else
      {
        IOKDBRow oColRow    = rs.GetRow(0);
        int      numColumns = oColRow.GetNumColumns();
        int      numRows    = rs.GetNumRows();

        Object[][] result = new Object[numColumns][];

        for (int i = 0; i < result.Length; i++)
          result[i] = new Object[numRows];

        for (int i = 0; i < numRows; i++)
        {
          oColRow = rs.GetRow(i);
          for (int j = 0; j < numColumns; j++)
          {
            Object oCol = oColRow.GetColumn(j);
            // DBNull is turned into null so callers can test for null directly.
            if (oCol is DBNull)
              oCol = null;

            result[j][i] = oCol;
          }
        }

        return result;
      }
    }

    private void CheckNullTxn(IOKDBTransaction ptt)
    {
      if (ptt == null)
        throw new OKInvalidParamException("IOKDBTransaction parameter cannot be null");
    }    
  }
}
