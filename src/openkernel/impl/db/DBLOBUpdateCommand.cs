using System;
using System.Data;
using System.Data.Common;
using System.IO;

using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;

using com.dalrilia.openfoundation.util;

using DBConnection = System.Data.Common.DbConnection;

using System.Data.SqlClient;

namespace com.dalrilia.openkernel.impl.db
{
  /// <summary>
  /// Updates one large binary or text column by building UPDATE table SET column = ? WHERE
  /// keyClause and binding the data as the single parameter.
  /// </summary>
  public class DBLOBUpdateCommand : DBCmdBase, IOKDBLOBUpdateCommand
  {
    private string tableName;
    private string keyClause;
    private string lobColumnName;
    private Object lobData;
    private bool   isBlob;
    private bool   isClob;

    private IOKLogger logger = null;

    /// <summary>  Create a handle to execute a blob/clob update
    /// 
    /// </summary>
    /// <param name="dbMgr">
    /// </param>
    public DBLOBUpdateCommand(DatabaseService dbMgr, string tableName, string keyClause,
                            string lobColumnName, Object lobData, bool isBlob)
      : base(dbMgr)
    {
      this.tableName    = tableName;
      this.keyClause    = keyClause;
      this.lobColumnName= lobColumnName;
      this.lobData      = lobData;
      this.isBlob       = isBlob;
      // Blob and clob are mutually exclusive. Anything that is not a blob is treated as a clob.
      this.isClob       = !isBlob;

      IOKLogService logService = dbMgr.GetLogService();
      this.logger = logService.GetLogger(
                          logService.GetComponent("OpenKernel.Database"),
                          typeof(DBLOBUpdateCommand));
    }

    /// <summary>
    /// Executes special blob/clob update logic.
    /// </summary>
    /// <returns> int - number of rows updated.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if there is a database error such as an invalid SQL statement. </exception>
    /// <seealso cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// </seealso>
    public int Execute()
    {
      return Execute(null);
    }

    /// <summary>
    /// Executes special blob/clob update logic.
    /// <p>Use this method when you have a transaction active and wish to pass in the context.  The update will occur
    /// within the context of the specified transaction.
    /// <p>Assume no manual commit (get txn, do update) is performed within this method. </summary>
    /// <param name="existingTxn">
    /// an existing <seealso cref="com.dalrilia.objectModel.repository.db.IDBTransaction">IDBTransaction</seealso> or <seealso cref="com.dalrilia.objectModel.repository.db.IPTTransaction">IPTTransaction</seealso> to participate in.
    /// </param>
    /// <returns> int - number of rows updated.
    /// </returns>
    /// <exception cref="com.dalrilia.openkernel.exceptions.OKSQLException">
    /// if there is a database error such as an invalid SQL statement or the existing txn was not Begin
    /// or was committed. </exception>
    /// <seealso cref="com.dalrilia.objectModel.repository.db.IPTTransaction">
    /// </seealso>    
    public int Execute(IOKDBTransaction existingTxn)
    {
      if (existingTxn != null && 
          !((DBTransaction) existingTxn).IsOpen())
      {
        throw new OKSQLException("IOKDBTransaction Begin() required prior to Execute()");
      }

      // The data type is checked before any transaction is opened, so a wrong type costs no
      // database work. A clob needs char[] and a blob needs byte[].
      if (isClob)
      { // Data must be char[] for LONG/CLOB updates
        if ((lobData is char[]) == false)
          throw new OKInvalidParamException("Clob update requires char[]");
      }
      else
      { // Data must be byte[] for RAW/BLOB updates
        if ((lobData is byte[]) == false)
          throw new OKInvalidParamException("Blob update requires byte[]");
      }

      IDbConnection oConn = null;
      IDbCommand    oCmd = null;

      int     rowsUpdated = 0;      
      string  statement = null;
      DBTransaction t   = null;

      long Start = XPSystem.GetCurrentTimeMilliSec();
      try
      {
        // With no transaction passed in, this method owns the transaction: it begins it, commits
        // it, and closes its connection.
        if (existingTxn == null)
        {
          t = (DBTransaction) GetDatabaseService().CreatePTTransaction();              
                        
          t.Begin(); // open a tx context
        }
        else
        {
          t = (DBTransaction) existingTxn;

          if (t.IsOpen() == false)
          { // can't do the update if the txn is closed or never opened
            throw new OKSQLException("Transaction Begin() required prior to Execute() of blob update");
          }
        }

        oConn = t.GetDBConnection();

        // The table name, column name and key clause are concatenated as given. Only the data is
        // bound as a parameter.
        statement = "UPDATE " + tableName + " SET " +
                    lobColumnName +
                    " = ? WHERE " + keyClause;
        // The statement is recorded on the transaction's query list before it runs.
        t.AddToQueryList(statement);

        oCmd = BuildDBCommand(oConn, statement, lobData, t);

        rowsUpdated = oCmd.ExecuteNonQuery();

        long iElapsedTime = XPSystem.GetCurrentTimeMilliSec() - Start;
        // A transaction passed in by the caller is neither committed nor closed here. The caller
        // decides its outcome.
        if (existingTxn != null)
        { // if called within an explicit IPTTransaction, don't close or commit the transaction
          if (logger.IsDebugEnabled())
          {
            logger.Debug("ExecuteUpdate(), txn: " + t.GetTxnId() + 
                         ", " + iElapsedTime + " ms");
          }
        }
        else
        {        
          t.Commit(); // commit the txn                   

          if (logger.IsDebugEnabled())
            logger.Debug("ExecuteUpdate(), " + iElapsedTime + " ms");
        }
      }
      catch (Exception e)
      {
        // The exception is wrapped with the statement text only, not the data, because the data
        // can be very large.
        logger.Debug(e, "ExecuteUpdate() exception");
        // Note that we don't print whole query for DB2 blob/clob updates
        // because very large
        throw new OKSQLException(e, statement); // operation will be rolled back
      }
      finally
      {
        try
        {            
          for (int i = 0; i < oCmd.Parameters.Count; i++)
          {
            if (oCmd.Parameters[i] is StringReader)
            {
              ((StringReader) oCmd.Parameters[i]).Close();
            }
          } 
        }
        catch (Exception) {}

        // if this is a DBTransaction and the user didn't pass an IDBTransaction, close it
        // otherwise, don't close since we didn't open it
        if (existingTxn == null && oConn != null)
        {
          try
          {              
            oConn.Close();
            oConn = null;
          }
          catch (Exception) {}
        }
      }

      return rowsUpdated;
    }
  }
}
