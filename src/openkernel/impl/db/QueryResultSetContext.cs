/*
 * Holds the state of one executed query: the open data reader, its connection, a transaction ID,
 * two elapsed times, the query text and the owning DatabaseService. Everything is fixed by the
 * constructor except the loaded-row count, and the getters return each value exactly as it was
 * stored.
 */
using System.Data;
namespace com.dalrilia.openkernel.impl.db
{
	/// <summary> Container for a database Query ResultSet. Works in conjunction with the 
	/// ODBC driver to implement query processing and error handling.  
	/// </summary>
	public class QueryResultSetContext
	{
		private System.Data.IDataReader reader;

		private System.Data.IDbConnection connection;

		/// <summary>
		/// Stays 0 until SetNumRowsLoaded is called, so GetNumRowsLoaded reports 0 for a context
		/// whose rows were never counted.
		/// </summary>
		private int numRowsLoaded = 0;

        private int txnID;

        /// <summary>
        /// Both elapsed times are stored exactly as passed, with no conversion or check, so their
        /// units are set by the caller.
        /// </summary>
        private long queryExecuteElapsedTime;

        private long queryTotalElapsedTime;

        private string queryText;

        private DatabaseService dbMgr;

        public QueryResultSetContext(DatabaseService dbMgr, string queryText, System.Data.IDbConnection conn,
            System.Data.IDataReader reader, int txnID, long queryExecuteElapsedTime, long queryTotalElapsedTime)
        {
            this.dbMgr = dbMgr;
            this.queryText = queryText;
            this.connection = conn;
            this.reader = reader;
            this.txnID = txnID;
            this.queryExecuteElapsedTime = queryExecuteElapsedTime;
            this.queryTotalElapsedTime = queryTotalElapsedTime;
        }

        /// <summary>
        /// The only setter; it replaces the count rather than adding to it.
        /// </summary>
        public void SetNumRowsLoaded(int numRowsLoaded) 
		{
            this.numRowsLoaded = numRowsLoaded;
        }

        public System.Data.IDbConnection GetDBConnection()
        {
            return connection;
        }

        public System.Data.IDataReader GetDataReader()
        {
            return reader;
        }

        public int GetTxnID()
        {
            return txnID;
        }

        public long GetQueryExecuteElapsedTime() 
		{
            return queryExecuteElapsedTime;
		}

        public long GetQueryTotalElapsedTime()
		{
            return queryTotalElapsedTime;
        }

        public int GetNumRowsLoaded()
		{
            return numRowsLoaded;
		}

        public string GetQueryText() 
		{
            return queryText;
        }

        public DatabaseService GetDatabaseService()
        {
            return dbMgr;
        }
	}
}
