/*
 * Wraps one parameterized query (ptq) whose bind values are set by index, builds ADO.NET
 * IDbCommand objects from it or from a single LOB value, and turns an IDataReader into DBResultSet
 * rows by mapping each column's provider type name to a typed DBRow add call. It also checks bind
 * ordinals against '?' placeholders, reports the query to an optional callback listener, records
 * an operation start time, and keeps batching state for subclasses. Only the constructor taking
 * command text creates ptq; with the other constructor, the query accessors assert until ptq is
 * assigned.
 */
using System;
using System.Text;
using System.Data;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db {
	public abstract class DBCmdBase {
		/// <summary>
		/// BuildDBResultSet tests this before adding a row, so the single warning fires as the
		/// 1002nd kept row is added (actualRowCnt is 1001 then).
		/// </summary>
		public const  int ROWCNT_WARNING = 1000 ;
		/// <summary>
		/// Enforced both when binding (chars or bytes) and when reading rows back in BuildDBRow; a
		/// value of exactly this length is accepted.
		/// </summary>
		public const int MAX_CLOB_LEN = 100000000;
		public const int MAX_BLOB_LEN = 100000000;

		protected DatabaseService dbMgr;
		private IOKLogger logger = null;
		
		private long opStartTime = 0;

		internal DBQuery ptq = null ;
		/// <summary>
		/// Set by ValidateBatchedTxn; batchedUpdateQueryList holds queued queries and
		/// pendingBatchTxn the first transaction a batch was tied to.
		/// </summary>
		internal bool bBatchedCmd = false ;
		internal IXPList batchedUpdateQueryList = null ;
		internal DBTransaction pendingBatchTxn = null;

		public DBCmdBase(DatabaseService dbMgr) {
			this.dbMgr = dbMgr;
			InitLogger();
		}
		
		public  DBCmdBase(DatabaseService dbMgr, String commandText,
				int timeout) {
			this.dbMgr = dbMgr;
			InitLogger();
			ptq = new DBQuery(this.dbMgr, commandText, timeout);
		}

		/// <summary>
		/// The logger is used for out-parameter registration and row-count warnings, so it must
		/// exist before any command is built.
		/// </summary>
		private void InitLogger(){
			IOKLogService logService = dbMgr.GetLogService();
			logger = logService.GetLogger(logService.GetComponent("OpenKernel.Database"), typeof(DBCmdBase));
		}

		/// <summary>
		/// NCLOB is rejected here, before ptq sees the call.
		/// </summary>
		public virtual void SetNull(int index, int sqlType) {
			// NCLOB columns cannot be bound to null.
			if(sqlType == OKDBConstants.NCLOB) {
				throw new OKDBException("setNull not supported on NCLOB column types");
			}
			
			ptq.SetNull(index, sqlType);
		}
	
		public virtual void SetInt(int index, int x) {
			ptq.SetInt(index, x);
		}
	
		public virtual void SetFloat(int index, float x) {
			ptq.SetFloat(index, x);
		}
		
		public virtual void SetString(int index, String x) {
			ptq.SetString(index, x);
		}
	
		/// <summary>
		/// The size check runs before binding, so an oversized array never reaches ptq.
		/// </summary>
		public virtual void SetBlob(int index, byte[] x) {
			if(x.Length > MAX_BLOB_LEN) {
				throw new OKSQLException("Maximum blob length (" + MAX_BLOB_LEN + ") exceeded");
			}
			ptq.SetBlob(index, x);
		}
	
		public virtual void SetClob(int index, char[] x) {
			if(x.Length > MAX_CLOB_LEN) {
				throw new OKSQLException("Maximum clob length (" + MAX_CLOB_LEN + ") exceeded");
			}
			ptq.SetClob(index, x);
		}
		
		public virtual void SetNClob(int index, char[] x) {
			if(x.Length > MAX_CLOB_LEN) {
				throw new OKSQLException("Maximum nclob length (" + MAX_CLOB_LEN + ") exceeded");
			}
			ptq.SetNClob(index, x);
		}
	
		public virtual void SetDate(int index, XPDateTime x) {
			ptq.SetDate(index, x);
		}
		
		public virtual String GetQueryText() {
			OpenCode.Assert(ptq != null, "No query text.");
			return ptq.GetQueryText();
		}

		public virtual IXPList GetQueryArgs() {
			OpenCode.Assert(ptq != null, "No query text.");
			return ptq.GetArgs();
		}

		/// <summary>
		/// Builds a command with a single LOB input at position 0; the timeout is unlimited, and
		/// the parameter type code is chosen from the runtime type of lobData.
		/// </summary>
		protected IDbCommand BuildDBCommand(IDbConnection conn, String commandText,
				Object lobData, IOKDBTransaction txn)
		{
			IDbCommand command = null;
			
			OpenCode.Assert(commandText != null, "Command text null");
			
			command = conn.CreateCommand();
			command.Connection       = conn;
			command.CommandText      = commandText;
			command.CommandTimeout   = 0;   // zero indicates unlimited in .NET 

			if((null != txn)) {
				// Any transaction that is not a DBTransaction fails this cast with
				// InvalidCastException.
				command.Transaction = ((DBTransaction)txn).GetUnderlyingObject() ;
			}
			
			int index = 0;
			IDataParameter param = command.CreateParameter();
			command.Parameters.Add(param);
			if(lobData is char[]) {
				dbMgr.SetCommandParam(command.Parameters, index++, 11, ParameterDirection.Input, (char[])lobData);
			} else if( lobData is byte[]) {
				dbMgr.SetCommandParam(command.Parameters, index++, 10, ParameterDirection.Input, (byte[])lobData);
			} else {
				throw new OKSQLException( "Invalid argument of type " + lobData.GetType() + 
					" passed to BuildDBCommand.");
			}
			return command;
		}

		/// <summary>
		/// Builds a command from a DBQuery; a query timeout of -1 leaves the provider's default
		/// timeout in place.
		/// </summary>
		protected IDbCommand BuildDBCommand(IDbConnection connection,
				DBQuery ptquery, IOKDBTransaction txn, DBSPOutParamRegistry outParamReg)
		{
			IDbCommand command = null;
			
			OpenCode.Assert(ptquery != null, "DBQuery object null");
			OpenCode.Assert(ptquery.GetQueryText() != null, "Command text null");
			
			command = connection.CreateCommand();
			command.Connection       = connection;
			command.CommandText      = ptquery.GetQueryText();

			if((null != txn)) {
				command.Transaction = ((DBTransaction)txn).GetUnderlyingObject();
			}

			if(ptquery.GetTimeout() != -1) {
				command.CommandTimeout   = ptquery.GetTimeout();
			}

			SetCommandParams(command, ptquery, outParamReg);
			return command;
		}
		
		

		/// <summary>
		/// Creates one empty parameter per input arg plus one per registered out param, so
		/// SetCommandParam can address slots by position. For example, two inputs at 0 and 1 plus
		/// one out param give three slots. i is never advanced, so each out param lands at its own
		/// registered index, and each input at its QueryColumn index.
		/// </summary>
		internal void SetCommandParams(IDbCommand command, DBQuery ptquery, DBSPOutParamRegistry outParamReg)
		{
			XPArrayList args= (XPArrayList)ptquery.GetArgs(); 
			int totalParams = args.GetSize();
			if(null != outParamReg) {
				totalParams += outParamReg.Size();
			}
	
			// reserve space in the parameters collection
			// a little sloppy because we don't know whether the parameters 
			// have been initialized to NULL or not.., but this is faster than
			// depending on the references to be recorded.
			for (int i = 0; i < totalParams; i++)
			{
				IDataParameter parameter = command.CreateParameter();
				command.Parameters.Add(parameter);
			}

			// register the remaining output parameters if this is a stored procedure call			
			if(null != outParamReg) {
				int i = 0;
				IXPEnumerator iter = outParamReg.GetIterator();
				while(iter.MoveNext()){
					DBSPOutParamRegEntry curEntry = (DBSPOutParamRegEntry)iter.GetCurrent();
					int curIndex = i + curEntry.GetIndex();
					logger.Debug("Register out param: {0}, type {1}.", (long)curIndex, (long)curEntry.GetSQLType());
					dbMgr.SetCommandParam(command.Parameters, curIndex, curEntry.GetSQLType(), ParameterDirection.Output, null);
				}
			}

			for (int i = 0, curCount = args.GetSize(); i < curCount; i++)
			{
				QueryColumn item = (QueryColumn)args.GetElement(i);
				dbMgr.SetCommandParam(command.Parameters, item.GetIndex(), item.GetColType(), ParameterDirection.Input, item.GetValue() );
			}
			
		}
	
		/// <summary>
		/// Skips the first rowsToSkip rows, then keeps rows until maxRows are kept. Example:
		/// rowsToSkip 2, maxRows 3, ten rows: rows 1–2 are skipped, rows 3–5 are kept, and 3 is
		/// recorded as loaded. Because actualRowCnt is at least 1 when compared, a maxRows of 0 or
		/// less keeps every remaining row.
		/// </summary>
		public DBResultSet BuildDBResultSet(QueryResultSetContext rsc, int maxRows, int rowsToSkip) {

			DBResultSet resultSet = new DBResultSet();
			
			try {
				
			
				int totalRowCnt = 0;
				int actualRowCnt = 0;
				bool issueWarning = false;

				IDataReader rs = rsc.GetDataReader();
				DataTable dt = rs.GetSchemaTable();
				// Without the schema table, BuildDBRow cannot read column names, so this fails
				// early.
				if(null == dt) {
					logger.Fatal("Unable to retrieve schema table from ADO.Net data reader.");
					throw new OKSQLException("Unable to retrieve schema table from data reader.");
				}
				
				
				int columns = rs.FieldCount;
				
				while (rs.Read())
				{
					if(totalRowCnt++ < rowsToSkip) {
						continue;
					}
					
					//hard-coded warning threshold
					if(actualRowCnt > ROWCNT_WARNING && !issueWarning) {
						if (logger.IsWarnEnabled())
						{
							logger.Warn("Warning: more than " + ROWCNT_WARNING + " rows returned.");
						}
						issueWarning = true;  // issue warning only once.
					}

					DBRow dbrow = BuildDBRow(dbMgr, rs);

					resultSet.AddRow(dbrow);
					actualRowCnt++;

					if(actualRowCnt == maxRows) {
						break;
					}

				}
			
				// Only reached when reading finished without error; the caller learns how many
				// rows were actually kept.
				rsc.SetNumRowsLoaded(actualRowCnt);
			} catch(Exception e){		
				// OKSQLExceptions pass through unchanged, while anything else is wrapped with
				// ptq's query text, which requires ptq to be set.
				resultSet = null;

				if(e is OKSQLException) {
					throw e;
				} else {
					throw new OKSQLException(e, ptq.GetQueryText());
				}
			}
			
			return resultSet;
		}

		/// <summary>
		/// Reads the schema table again for each call, so once per row, and dispatches on the
		/// lower-cased provider type name. Null columns are passed as the reader's DBNull value to
		/// the same typed add method.
		/// </summary>
		public static DBRow BuildDBRow(DatabaseService dbsvr, IDataReader reader) {

			DBRow dbrow = new DBRow(dbsvr);
			try {
				DataTable schemaTable = reader.GetSchemaTable();
			
				int columns = reader.FieldCount;
				for(int i = 0; i < columns; i++) {
					DataRow schemaRow = schemaTable.Rows[i];
					String columnName = schemaRow["ColumnName"].ToString();
					String colType = reader.GetDataTypeName(i);
					switch(colType.ToLower()) {
						case "int" :		// discovered with IQ 5.5.
							if(!(reader.IsDBNull(i))) {
								dbrow.AddInt(i, columnName, (object)reader.GetInt32(i)); 
							} else {
								dbrow.AddInt(i, columnName, reader.GetValue(i));
							}
							break;
						case "integer": 
							if(!(reader.IsDBNull(i))) {
								dbrow.AddInt(i, columnName, (object)reader.GetInt32(i)); 
							} else {
								dbrow.AddInt(i, columnName, reader.GetValue(i));
							}
							break;
						// Examples: 2.5 gives a remainder of 0.5 and is stored as a float; 3 gives
						// 0 and is stored as a decimal using the original object. Because C# %
						// keeps the sign, -2.5 gives -0.5 and is also stored as a decimal, and
						// null goes to AddDecimal as DBNull.
						case "number" :
				
							// unfortunately, this is the number type for both ints and floats
							// so we need to inspect the values..

							bool looksLikeFloat = false;

							Object numObj = reader.GetValue(i);
							if(!(numObj is DBNull)) {
								float floatNum = Convert.ToSingle(numObj);
								float mod = floatNum % 1;
								if(mod > 0) { // if there is something after the decimal point
									looksLikeFloat = true;
									dbrow.AddFloat(i, columnName, floatNum);
								} 
							}
							
							if(!looksLikeFloat) {
								dbrow.AddDecimal(i, columnName, numObj);
							}

							break;
						case "numeric":
							if(!(reader.IsDBNull(i))) {
								dbrow.AddDecimal(i, columnName, (object)reader.GetDecimal(i)); 
							} else {
								dbrow.AddDecimal(i, columnName, reader.GetValue(i));
							}
							break;
						case "varchar" : 
						case "nchar" : 
						case "char" : 
						case "nvarchar" : 
						case "varchar2" :
						case "nvarchar2":
						case "graphic" :
						case "vargraphic" :
							if(!(reader.IsDBNull(i))) {
								dbrow.AddString(i, columnName, reader.GetString(i)); 
							} else {
								dbrow.AddString(i, columnName, reader.GetValue(i));
							}						
							break;
						// Both types are narrowed from double to float before storing.
						case "float" :
						case "double" : 
							if(!(reader.IsDBNull(i))) {
								double doub = reader.GetDouble(i);
								dbrow.AddFloat(i, columnName, (float)doub); 
							} else {
								dbrow.AddFloat(i, columnName, reader.GetValue(i));
							}
							break;
						case "date" :
						case "datetime" :
						case "timestamp":
							if(!(reader.IsDBNull(i))) {
								dbrow.AddDate(i, columnName, reader.GetDateTime(i)); 
							} else {
								dbrow.AddDate(i, columnName, reader.GetValue(i));
							}
							break;
						// Character LOBs are length-checked as strings and then stored through
						// AddBlob, the same as binary LOBs.
						case "text" :
						case "ntext" :
						case "clob" :
						case "nclob" :
							Object value = reader.GetValue(i);
							if(!(value is DBNull)) {
								long length = ((String)value).Length;
								if(length > MAX_CLOB_LEN) {
									throw new OKException("Maximum Clob length (" + MAX_CLOB_LEN + ") exceeded");
								}
							}
							dbrow.AddBlob(i, columnName, value);
							break;
						case "image" :
						case "blob":
							Object val = reader.GetValue(i);
							if(!(val is DBNull)) {
								long blobLength = ((byte[])val).Length;
								if(blobLength > MAX_BLOB_LEN) {
									throw new OKException("Maximum Blob length (" + MAX_BLOB_LEN + ") exceeded");
								}
							}
							dbrow.AddBlob(i, columnName, val);
						
							break;
						// Any type name not listed above aborts the whole row.
						default:
							throw new OKException("Unrecognized sql type: " + colType + ", column name: " + columnName);
						}
					}
				} catch(Exception e) {
					throw e;
				}
				return dbrow;
		}
	
		/// <summary>
		/// Does nothing when no listener is registered. DATE args must hold a DateTime and are
		/// converted to XPDateTime; other values are passed unchanged.
		/// </summary>
		internal virtual void DoCallbackProcessing() {
			IOKSQLCallbackListener cbl = dbMgr.GetCallbackListener();
			if(cbl == null) {
				return;
			}

			IXPList curargs = new XPArrayList();
			for (int j = 0, curcount = ptq.GetArgs().GetSize(); j < curcount; j++)
			{
				QueryColumn item = (QueryColumn)ptq.GetArgs().GetElement(j);
				Object val = item.GetValue();
				if(OKDBConstants.DATE == item.GetColType()) {
					val = new XPDateTime((DateTime)val);
				}
				curargs.Add(val);
			}
			cbl.SetQueryInfo( ptq.GetQueryText(), curargs);
		}
	
		/// <summary>
		/// Stores the millisecond start time that GetStartTime later returns to subclasses for
		/// elapsed-time statistics.
		/// </summary>
		internal long StartDBCounterMaintenance(DatabaseService.StatTypes operationType) {
			
 			// provide lower resolution than system counters for consistency with adminsvr.
 			this.opStartTime = XPSystem.GetCurrentTimeMilliSec();
 
			return opStartTime;
		}//StartDBCounterMaintenance()	
		
		internal DatabaseService GetDatabaseService() {
			return dbMgr;
		}

		internal long GetStartTime() {
			return opStartTime;
		}
		
		/// <summary>
		/// The first call ties the batch to txn, and later calls must pass the same instance by
		/// reference. The batched flag is set even when the check throws.
		/// </summary>
		internal virtual void ValidateBatchedTxn(DBTransaction txn) 
		{
			this.bBatchedCmd = true;

			if(pendingBatchTxn == null)
				pendingBatchTxn = txn;
			else 
			{
				if(!Object.ReferenceEquals(pendingBatchTxn, txn))
					throw new OKDBTxnInconsistent("Batched update transaction inconsistent " +
						"with prior statement invocations");
			}
		}

		/// <summary>
		/// Builds a bit mask from argument indices and requires bits 0..n-1 all set. Example:
		/// indices 0,1,2 give 0b111 and pass; 1,2 give 0b110 and fail the start-at-zero check; 0,2
		/// give 0b101 and fail as a gap; duplicate 0,0 give 0b1, and the second loop pass finds a
		/// gap. Only the count check applies to more than 32 args.
		/// </summary>
		protected static void ValidateBindParameters(DBQuery ptquery)
		{
			IXPList qargs = ptquery.GetArgs();
			uint qlen = (uint) qargs.GetSize();

			// no need to verify non-parameterized queries
			if(qlen == 0) {
				return;
			}

			int qmarks = CountQuestionMarks(ptquery.GetQueryText());
			
			// for a long time, it appeared that we could get away with having the
			// parameters list smaller than the number of question marks
			// however, there's no reliable way to tell which question mark is missing
			if(qlen > qmarks)
			{
				throw new OKSQLBindParamInconsistent("Error validating bind parameters for query "
					+ ptquery.GetQueryText() + ", number of user bind parameters greater than "
					+ "number of question marks");
			}

			// treat the optimization that we deal with for statements with
			// fewer than 32 parameters
			if (qlen > 32) {
				return;
			}

			uint validation = 0;	// bit mask counter

			for(int i = 0; i < qlen; i++)
			{
				QueryColumn item = (QueryColumn) qargs.GetElement(i);

				int idx = item.GetIndex();

				uint idxBit = ((uint) 1) << idx;

				validation = validation | idxBit;		    
			}

			// if bit 0 is zero, then we didn't start at the beginning
			if((validation & 1) != 1) {
				throw new OKSQLBindParamInconsistent("Error validating bind parameters for query "
					+ ptquery.GetQueryText() + ", argument list must start at zero");
			}

			// ensure that the bits are successively have a "1" populated in each
			// subsequent position.
			for(int i = 0; i < qlen; i++)
			{
				if((validation & ((uint) 1)) != 1) {
					throw new OKSQLBindParamInconsistent("Error validating bind parameters for query "
						+ ptquery.GetQueryText() + ", gap in list of ordinal argument identifiers");
				}

				validation >>= 1;
			}
		}

		/// <summary>
		/// Counts every '?' character in the text, including any inside string literals or
		/// comments.
		/// </summary>
		private static int CountQuestionMarks(string queryText)
		{
			int retVal = 0;

			foreach(char c in queryText)
			{
				if(c == '?')  retVal++;
			}

			return retVal;
		}

		/// <summary>
		/// Logs at debug level only, and nothing is logged when queryText is null. A failure while
		/// logging any single argument is ignored so the remaining arguments are still logged.
		/// </summary>
		public static void DumpSQLException(DatabaseService dbMgr, Exception ex, String queryText, IXPList args)
		{
			IOKLogService logService = dbMgr.GetLogService();
			IOKLogger logger = logService.GetLogger(logService.GetComponent("OpenKernel.Database"), typeof(DBCmdBase));
			// judgment call as to whether this should be considered info or debug
			if(queryText != null) {
				logger.Debug(ex, "SQL Exception on: {0} ", queryText);
				
				for(int i = 0; i < args.GetSize(); i++) {
					try {
						QueryColumn qc = (QueryColumn) args.GetElement(i);
						logger.Debug("\t SQL Exception Query arg[" + i + "]: " + qc.GetValue());
					} catch(Exception) {
						; // ignore
					}
				}
			}
		}
	}

}
