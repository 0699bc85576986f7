using System;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using System.Data;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db {
	
	/// <summary>
	/// Runs update statements, either one at a time or collected with AddBatch and sent as one
	/// array-bound statement.
	/// </summary>
	public class DBCommand : DBCmdBase, IOKDBCommand {
		private IOKLogger logger = null;

		public DBCommand(DatabaseService dbMgr, String commandText, int timeout) 
			: base(dbMgr, commandText, timeout) {
			InitLogger();
		}

		/// <summary>
		/// Timeout -1 leaves the command timeout at the provider default.
		/// </summary>
		public DBCommand(DatabaseService dbMgr, String commandText) 
			: base(dbMgr, commandText, -1) {
			InitLogger();
		}

		private void InitLogger()
		{
			IOKLogService logService = GetDatabaseService().GetLogService();
			logger = logService.GetLogger(
				logService.GetComponent("OpenKernel.Database"), 
				typeof(DBCommand));
		}

		public int Execute()
		{
			return Execute((IOKDBTransaction)null);
		}
		public int Execute(IOKDBTransaction ptt) 
		{
			bool txnObjPassed = (ptt != null);
			int txnId = txnObjPassed ? ((DBTransaction)ptt).GetTxnId() : -1;


			// A transaction must already be begun; a closed one is rejected before any connection
			// is taken.
			if((ptt != null) && (!((DBTransaction)ptt).IsOpen())) 
			{
				throw new OKSQLException("IOKDBTransaction Begin() required prior to Execute()");
			}

			// After AddBatch the command can only be run through ExecuteBatch.
			if(bBatchedCmd) 
			{
				throw new OKSQLException("Batched commands require IOKDBTransaction ExecuteBatch()");
			}
			
			int rowcnt = 0;
			
			IDbConnection conn = null;
			IDbCommand command = null;

			// Started before the try so the finally block always has a start time for the
			// elapsed-time counter.
			StartDBCounterMaintenance(DatabaseService.StatTypes.UPDATE_STAT);
			try {
				
				if(ptt == null) {
					conn = GetDatabaseService().GetConnection();
				} else {
					DBTransaction DBtxn = (DBTransaction) ptt;
					conn = DBtxn.GetDBConnection();
					
					// add to query list 
					DBtxn.AddToQueryList(this.GetQueryText());
				}

				// Validation runs after the connection is taken, so a failure here still reaches
				// the finally block that closes a non-transaction connection.
				ValidateBindParameters(ptq) ;

				command = BuildDBCommand(conn, ptq, ptt, null);

				rowcnt = command.ExecuteNonQuery();
				
				DoCallbackProcessing();
		
			} catch(Exception ex) {

				// Duplicate-key errors are spotted from the provider message text (SQL0803N,
				// ORA-00001, "duplicate key") and rethrown as OKSQLDupKeyException.
				if(ex.Message.StartsWith("SQL0803N")) {
					throw new OKSQLDupKeyException("Duplicate key exception on: " + ptq.GetQueryText());
				} else if (ex.Message.IndexOf("ORA-00001") != -1) {	// Oracle
					throw new OKSQLDupKeyException("Duplicate key exception on: " + ptq.GetQueryText());
				} else if (ex.Message.IndexOf("duplicate key") != -1) {	// MS SQL Server
					throw new OKSQLDupKeyException("Duplicate key exception on: " + ptq.GetQueryText());
				} else if (ex is OKSQLException) {
					throw ex;
				}

				DBCmdBase.DumpSQLException(dbMgr, ex, this.GetQueryText(), this.GetQueryArgs());

				if (txnObjPassed)
					throw new OKSQLException(ex, txnId, this.GetQueryText());
				else
					throw new OKSQLException(ex, this.GetQueryText());
				
			} finally {
				long execTime = GetDatabaseService().DoEndDBCounterMaintenance(DatabaseService.StatTypes.UPDATE_STAT, GetStartTime(), 0);

				if(ptt != null) logger.Debug("ExecuteUpdate(), txn: {0}, updated {1} rows in {2} ms", (long)((DBTransaction)ptt).GetTxnId(), (long)rowcnt, execTime);
				else logger.Debug("ExecuteUpdate() updated {0} rows in {1} ms", (long)rowcnt, execTime);

				// for server (non-txn) connections, close the connection on exit

				if(ptt == null && conn != null) {
					try {
						conn.Close();
						conn.Dispose();
						conn = null;
					} catch(Exception) {}
				}

			}

			return rowcnt;
		}

		public void AddBatch(IOKDBTransaction ptt)
		{
			ValidateBatchedTxn((DBTransaction) ptt);

			if(batchedUpdateQueryList == null)
				batchedUpdateQueryList = new XPArrayList();

			// The filled query is kept and replaced with an empty one with the same text and
			// timeout, so the next round of setters starts fresh.
			batchedUpdateQueryList.Add(this.ptq);
			this.ptq = new DBQuery(this.GetDatabaseService(), this.ptq.GetQueryText(),
				this.ptq.GetTimeout() );
		}

		/// <summary>
		/// Returns a count for each batched statement, shared out from the provider's count for the batch.
		/// </summary>
		public int[] ExecuteBatch(IOKDBTransaction ptt)
		{
			OpenCode.Assert(ptt != null, "ExecuteBatch txn id null");

			int txnId = ((DBTransaction) ptt).GetTxnId();

			int[] retVal = null;
	
			IDbConnection conn = null;
			IDbCommand command = null;
			DBTransaction DBtxn = (DBTransaction) ptt;

			if(batchedUpdateQueryList == null || batchedUpdateQueryList.GetSize() == 0) 
			{
				throw new OKSQLException("ExecuteBatch with requested with no prior AddBatch(), sql: "
					+ this.GetQueryText());
			}

			DBQuery errorQuery = null;

			try {
				
				ValidateBatchedTxn(DBtxn);
				
				conn = DBtxn.GetDBConnection();

				int size = batchedUpdateQueryList.GetSize();
				retVal = new int[size];

				// assume that ALL queries in the batch list have the same number of
				// arguments and that the same eventual statement should be more or less 
				// constructed

				DBQuery headQuery = (DBQuery) batchedUpdateQueryList.GetElement(0);

				OpenCode.Assert(headQuery != null, "DBQuery object null");
				OpenCode.Assert(headQuery.GetQueryText() != null, "Command text null");
			
				command = conn.CreateCommand();
				command.Connection       = conn;
				command.CommandText      = headQuery.GetQueryText();

				if(null != ptt ) {
					command.Transaction = ((DBTransaction)ptt).GetUnderlyingObject() ;
				}

				if(headQuery.GetTimeout() != -1) {
					command.CommandTimeout   = headQuery.GetTimeout();
				}

				if(dbMgr.IsMSSQL()){
					// we don't need the parameters at all for this provider, just the array count
					// but if we want to keep using the same interface..
					DDTek.SQLServer.SQLServerCommand sqlCommand = (DDTek.SQLServer.SQLServerCommand) command;
					// ArrayBindCount tells the provider that each parameter value is an array of
					// this many rows.
					sqlCommand.ArrayBindCount = size;
				} else if(dbMgr.IsOracle()){
					DDTek.Oracle.OracleCommand sqlCommand = (DDTek.Oracle.OracleCommand) command;
					sqlCommand.ArrayBindCount = size;
				} else if(dbMgr.IsDB2()) {
					DDTek.DB2.DB2Command sqlCommand = (DDTek.DB2.DB2Command) command;
					sqlCommand.ArrayBindCount = size;
				} 
				
				// Argument count and order come from the first query; every batched query must
				// bind the same indices in the same positions.
				int totalParams = ((DBQuery)  headQuery).GetArgs().GetSize();				

				// each parameter value is allocated from the array of query column argument lists

				for(int i = 0; i < totalParams; i++)
				{
					IDbDataParameter parameter = command.CreateParameter();
					Object[] paramvals = new Object[size];

					for(int j = 0; j < size; j++)
					{
						DBQuery curQuery = (DBQuery) batchedUpdateQueryList.GetElement(j);
						IXPList curArgs = curQuery.GetArgs();

						QueryColumn curCol = (QueryColumn) curArgs.GetElement(i);

						// Each row is bound in turn, so the parameter type is taken from the last
						// query's column.
						dbMgr.SetCommandParam(parameter, curCol.GetColType(), null);
						Object val = curCol.GetValue();
						dbMgr.ConvertParamValue(parameter, curCol.GetColType(), val);
					
						paramvals[j] = parameter.Value;
					}

					if(dbMgr.IsOracle()) {
						DDTek.Oracle.OracleParameter oracleParam = (DDTek.Oracle.OracleParameter) parameter;
						oracleParam.Value = paramvals;
						command.Parameters.Add(oracleParam);
					} else if(dbMgr.IsMSSQL()) {
						DDTek.SQLServer.SQLServerParameter mssqlParam = (DDTek.SQLServer.SQLServerParameter) parameter;
						mssqlParam.Value = paramvals;
						command.Parameters.Add(mssqlParam);
					} else if (dbMgr.IsDB2()){
						DDTek.DB2.DB2Parameter db2Param = (DDTek.DB2.DB2Parameter) parameter;
						db2Param.Value = paramvals;
						command.Parameters.Add(db2Param);
					}
				}

				// The provider reports one count for the whole array-bound batch; it is shared out
				// over the statements (one each for a batch of single-row inserts) so that they add up.
				int nRows = command.ExecuteNonQuery();
				for (int j = 0; j < size; j++)
					retVal[j] = nRows / size + (j < nRows % size ? 1 : 0);
					
				logger.Debug("ExecuteBatch(), txn: {0}", (long)DBtxn.GetTxnId() );


			} catch (Exception ex)
			{
				// no retry for batch update

				if(ex is OKSQLException) {
					throw ex;
				} else {
					
					if(errorQuery != null) {
						DBCmdBase.DumpSQLException(dbMgr, ex, errorQuery.GetQueryText(), errorQuery.GetArgs());
					}

					throw new OKSQLException(ex, txnId, this.GetQueryText());
				}

			} finally {
				// Cleared on success and on failure, so plain Execute works again and the next
				// batch starts with an empty queued list; the pending transaction is not cleared.
				bBatchedCmd = false;
				batchedUpdateQueryList = null;
			}

			return retVal;
		}
	}
}
