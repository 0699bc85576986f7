/*
 * Tests of the database service against a live database: the static Db class builds one service
 * from a generated config folder and offers helpers that run a statement or count a table's rows.
 * The tests cover parameter markers and escapes in queries, column arrays, forward-only readers,
 * updates, batches, duplicate keys, stored procedures with out parameters, large binary and text
 * columns, transaction commit, abort and isolation levels, and the SQL catalog that picks query
 * text per database type. Each test creates tables with names of its own, so the tests do not
 * touch each other's rows.
 */
using System;
using System.IO;
using System.Text;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.db.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.impl.db;
using com.dalrilia.openkernel.util;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// The opendb service as the server gets it: a config folder with an opendb component of dbtype
	/// db2 (password in its encrypted form), loaded by OKConfigFactory and handed to OKDBFactory. It
	/// talks to the PostgreSQL that ./netns-run starts.
	/// </summary>
	public static class Db
	{
		/// <summary>
		/// Lazy builds the service on first use of Service and then hands the same instance to
		/// every test; the default Lazy mode lets only one thread run Create.
		/// </summary>
		private static readonly Lazy<IOKDatabaseService> service = new Lazy<IOKDatabaseService>(Create);

		public static IOKDatabaseService Service { get { return service.Value; } }

		private static IOKDatabaseService Create()
		{
			// A fresh temp folder with a single configuration.xml; the service reads its settings
			// from this file.
			string dir = Path.Combine(Path.GetTempPath(), "dbtest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The database host comes from PT_DB_HOST and falls back to the loopback address when
			// the variable is unset.
			string host = Environment.GetEnvironmentVariable("PT_DB_HOST") ?? "127.0.0.1";
			// The password is written in the form GetPasswordForConfig produces, which is the form
			// the component expects for encrypted-password.
			File.WriteAllText(Path.Combine(dir, "configuration.xml"),
				"<OpenConfig xmlns=\"http://www.dalrilia.com/xmlschemas/config/1.0\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
				" <context name=\"dbtest\"/>\n" +
				" <component name=\"dbtest-db\" type=\"http://www.dalrilia.com/config/component/types/opendb\">\n" +
				Setting("dbtype", "string", "db2") + Setting("dbhost", "string", host) + Setting("port", "integer", "5432") +
				Setting("dbname", "string", "dalrilia") + Setting("username", "string", "postgres") +
				Setting("encrypted-password", "string", OKCryptoUtils.GetPasswordForConfig("postgres")) +
				Setting("db2-schema-name", "string", "public") + Setting("max-pooled-connections", "integer", "10") +
				"  <clients><client name=\"dbtest\"/></clients>\n </component>\n</OpenConfig>\n");
			// The config is loaded for the dbtest context, the only client of the opendb
			// component, and OKDBFactory builds the service from it.
			return OKDBFactory.getInstance(OKConfigFactory.createInstance(dir, "dbtest"));
		}

		/// <summary>
		/// Unlike ConfigFolder.Setting, this prefixes every name with "database-connection:".
		/// </summary>
		private static string Setting(string name, string type, string value)
		{
			return "  <setting name=\"database-connection:" + name + "\"><value xsi:type=\"xsd:" + type + "\">" + value + "</value></setting>\n";
		}

		/// <summary>
		/// Binds args by position from index 0: an int through SetInt, anything else cast to
		/// string; returns Execute's result.
		/// </summary>
		public static int Exec(string sql, params object[] args)
		{
			IOKDBCommand cmd = Service.CreatePTCommand(sql);
			for (int i = 0; i < args.Length; i++)
				if (args[i] is int) cmd.SetInt(i, (int)args[i]); else cmd.SetString(i, (string)args[i]);
			return cmd.Execute();
		}

		public static int Count(string table)
		{
			// Open(1) fetches at most one row; the count is the first column of that row.
			return Service.CreatePTCursor("SELECT COUNT(*) FROM " + table).Open(1).GetRow(0).GetInt(0);
		}
	}

	public class DbTests
	{
		private readonly IOKDatabaseService db = Db.Service;

		[Fact]
		public void QueryWithParameters()
		{
			Db.Exec("CREATE TABLE DBT_QUERY (ID INTEGER PRIMARY KEY, NAME VARCHAR(40), AMOUNT NUMERIC(10,2), RATE DOUBLE PRECISION, CREATED TIMESTAMP, NOTES TEXT, OWNER INTEGER)");
			Db.Exec("CREATE TABLE DBT_OWNER (ID INTEGER PRIMARY KEY, LABEL VARCHAR(20))");
			Db.Exec("INSERT INTO DBT_OWNER VALUES (?, ?)", 1, "first");
			XPDateTime when = new XPDateTime(new DateTime(2024, 5, 6, 7, 8, 9));
			// Rows 1 to 4: AMOUNT is i + 0.25 and RATE is i * 1.5, so row 3 holds 3.25 and 4.5.
			for (int i = 1; i <= 4; i++)
			{
				IOKDBCommand ins = db.CreatePTCommand("INSERT INTO DBT_QUERY (ID, NAME, AMOUNT, RATE, CREATED, NOTES, OWNER) VALUES (?, ?, ?, ?, ?, ?, ?)");
				ins.SetInt(0, i);
				ins.SetString(1, "name_" + i);
				ins.SetFloat(2, i + 0.25f);
				ins.SetFloat(3, i * 1.5f);
				ins.SetDate(4, when);
				ins.SetString(5, "notes " + i);
				// Only row 1 has an owner; the other rows get a NULL typed as INTEGER.
				if (i == 1) ins.SetInt(6, 1); else ins.SetNull(6, OKDBConstants.INTEGER);
				Assert.Equal(1, ins.Execute());
			}

			// Markers, an outer-join escape and a LIKE escape; rows 2..4, skip the first of them.
			string sql = "SELECT q.ID, q.NAME, q.AMOUNT, q.RATE, q.CREATED, q.NOTES, o.LABEL, q.OWNER FROM {oj DBT_QUERY q LEFT OUTER JOIN DBT_OWNER o ON q.OWNER = o.ID} "
				+ "WHERE q.ID >= ? AND q.NAME LIKE ? {ESCAPE N'~'} ORDER BY q.ID";
			IOKDBCursor cur = db.CreatePTCursor(sql);
			cur.SetInt(0, 2);
			// With ~ as the LIKE escape, "name~_%" matches a literal "name_" followed by anything,
			// so the underscore does not match an arbitrary character.
			cur.SetString(1, "name~_%");
			// The ID filter leaves rows 2, 3 and 4; Open(10, 1) skips the first of them, so rows 3
			// and 4 come back.
			IOKDBResultSet rs = cur.Open(10, 1);
			Assert.Equal(2, rs.GetNumRows());
			IOKDBRow row = rs.GetRow(0);
			// The test looks up columns by name in both lower and upper case.
			Assert.Equal(3, row.GetInt("id"));
			Assert.Equal("name_3", row.GetString("NAME"));
			Assert.Equal(3.25f, row.GetFloat("amount"));
			Assert.Equal(4.5f, row.GetFloat("RATE"));
			Assert.Equal(when.GetTimeInMilliSeconds(), row.GetDate("CREATED").GetTimeInMilliSeconds());
			Assert.Equal("notes 3", new string(row.GetClob("NOTES")));
			// Row 3 has no owner, so the outer join leaves LABEL NULL, which is read as null; the
			// NULL OWNER reads as 0 through GetInt.
			Assert.Null(row.GetString("LABEL"));
			Assert.Equal(0, row.GetInt("OWNER"));

			// Column arrays: one array per column, each of maxRows rows.
			cur = db.CreatePTCursor("SELECT ID, NAME FROM DBT_QUERY ORDER BY ID");
			// Two columns, each an array of three rows; IDs 1 to 3 in ID order.
			object[][] cols = cur.OpenAsInverted2DArray(3);
			Assert.Equal(2, cols.Length);
			Assert.Equal(new object[] { 1, 2, 3 }, cols[0]);
			Assert.Equal("name_1", cols[1][0]);

			// Forward-only reader inside a transaction, with a count bound as a parameter.
			IOKDBTransaction txn = db.CreatePTTransaction();
			txn.Begin();
			// The subquery's count is bound to 4, so the join returns only row 1, the one row with
			// an owner.
			cur = db.CreatePTCursor("SELECT q.ID, o.LABEL FROM DBT_QUERY q, DBT_OWNER o WHERE q.OWNER = o.ID AND (SELECT COUNT(*) FROM DBT_QUERY) = ?");
			cur.SetInt(0, 4);
			IOKDBForwardOnlyResultSet fwd = cur.OpenReader(txn);
			IOKDBRow only = fwd.GetNextRow();
			Assert.Equal("first", only.GetString(1));
			// The reader gives null past the last row and closes itself.
			Assert.Null(fwd.GetNextRow());
			Assert.True(fwd.IsClosed());
			txn.Commit();

			// OpenReader needs a transaction; with null it throws instead of opening a reader.
			Assert.Throws<OKInvalidParamException>(() => db.CreatePTCursor("SELECT ID FROM DBT_QUERY").OpenReader(null));
			// The SQL error is wrapped in OKSQLException with the server's message, which names
			// the bad column.
			OKSQLException bad = Assert.Throws<OKSQLException>(() => db.CreatePTCursor("SELECT NOSUCHCOLUMN FROM DBT_QUERY").Open(1));
			Assert.Contains("NOSUCHCOLUMN", bad.Message);
			// The database clock must be within one minute of the local clock.
			Assert.True(Math.Abs(db.GetDatabaseTime().GetTimeInMilliSeconds() - new XPDateTime(DateTime.Now).GetTimeInMilliSeconds()) < 60000);
		}

		/// <summary>
		/// Keeps the SQL and arguments of the last statement that names DBT_UPDATE and ignores all
		/// other statements.
		/// </summary>
		private class Listener : IOKSQLCallbackListener
		{
			public string sql;
			public IXPList args;

			public void SetQueryInfo(string sSQL, IXPList queryArgs)
			{
				if (sSQL.Contains("DBT_UPDATE")) { sql = sSQL; args = queryArgs; }
			}
		}

		[Fact]
		public void UpdateAndBatch()
		{
			Db.Exec("CREATE TABLE DBT_UPDATE (ID INTEGER PRIMARY KEY, NAME VARCHAR(40), DOC TEXT)");
			Listener listener = new Listener();
			// Registered only around the first insert and removed again by registering null.
			db.RegisterSQLCallbackListener(listener);
			IOKDBCommand ins = db.CreatePTCommand("insert into DBT_UPDATE (ID, NAME) values (?, ?)");
			ins.SetInt(0, 1);
			ins.SetString(1, "one");
			Assert.Equal(1, ins.Execute());
			db.RegisterSQLCallbackListener(null);
			// The statement is passed in lower case but reported with its keywords in upper case.
			Assert.Equal("INSERT INTO DBT_UPDATE (ID, NAME) VALUES (?, ?)", listener.sql);
			Assert.Equal("one", listener.args.GetElement(1));

			IOKDBCommand dup = db.CreatePTCommand("INSERT INTO DBT_UPDATE (ID, NAME) VALUES (?, ?)");
			dup.SetInt(0, 1);
			dup.SetString(1, "again");
			// A primary key violation surfaces as the more specific OKSQLDupKeyException.
			Assert.Throws<OKSQLDupKeyException>(() => dup.Execute());

			IOKDBCommand upd = db.CreatePTCommand("UPDATE DBT_UPDATE SET NAME = ? WHERE ID = ?");
			upd.SetString(0, "uno");
			upd.SetInt(1, 1);
			Assert.Equal(1, upd.Execute());

			// A batch of three rows in one transaction; a duplicate key inside the same transaction
			// is reported and the transaction goes on.
			IOKDBTransaction txn = db.CreatePTTransaction();
			txn.Begin();
			IOKDBCommand batch = db.CreatePTCommand("INSERT INTO DBT_UPDATE (ID, NAME, DOC) VALUES (?, ?, ?)");
			for (int i = 10; i < 13; i++)
			{
				batch.SetInt(0, i);
				// Row 11 gets a NULL NAME typed as VARCHAR; it is read back as null below.
				if (i == 11) batch.SetNull(1, OKDBConstants.VARCHAR); else batch.SetString(1, "b" + i);
				batch.SetClob(2, ("doc " + i).ToCharArray());
				// AddBatch queues the current parameter values, so the next pass of the loop can
				// set new ones.
				batch.AddBatch(txn);
			}
			// With rows queued, a plain Execute on the same command throws; the batch still runs
			// afterwards.
			Assert.Throws<OKSQLException>(() => batch.Execute(txn));
			// One count per queued row, each 1 because each insert adds one row.
			Assert.Equal(new[] { 1, 1, 1 }, batch.ExecuteBatch(txn));
			Assert.Throws<OKSQLDupKeyException>(() => dup.Execute(txn));
			upd = db.CreatePTCommand("UPDATE DBT_UPDATE SET NAME = ? WHERE ID = ?");
			upd.SetString(0, "twelve");
			upd.SetInt(1, 12);
			Assert.Equal(1, upd.Execute(txn));
			txn.Commit();

			// Row 1 plus rows 10, 11 and 12 make four.
			Assert.Equal(4, Db.Count("DBT_UPDATE"));
			IOKDBCursor cur = db.CreatePTCursor("SELECT NAME, DOC FROM DBT_UPDATE WHERE ID >= ? ORDER BY ID");
			cur.SetInt(0, 11);
			IOKDBResultSet rs = cur.Open(5);
			Assert.Null(rs.GetRow(0).GetString(0));
			// The TEXT column reads back as a string through GetString.
			Assert.Equal("doc 11", rs.GetRow(0).GetString(1));
			Assert.Equal("twelve", rs.GetRow(1).GetString(0));
		}

		[Fact]
		public void BatchRunsAgainOnTheSameCommand()
		{
			Db.Exec("CREATE TABLE DBT_REBATCH (ID INTEGER PRIMARY KEY)");
			IOKDBTransaction txn = db.CreatePTTransaction();
			txn.Begin();
			IOKDBCommand batch = db.CreatePTCommand("INSERT INTO DBT_REBATCH (ID) VALUES (?)");
			for (int i = 1; i <= 2; i++)
			{
				batch.SetInt(0, i);
				batch.AddBatch(txn);
				// Each ExecuteBatch runs only the rows queued since the previous one: the second
				// pass returns one count, not two, and the table ends with two rows.
				Assert.Equal(new[] { 1 }, batch.ExecuteBatch(txn));
			}
			txn.Commit();
			Assert.Equal(2, Db.Count("DBT_REBATCH"));
		}

		[Fact]
		public void StoredProcedureWithOutParameters()
		{
			Db.Exec("CREATE TABLE DBT_PROC_LOG (A INTEGER)");
			// The procedure logs its input A, sets B to A * 2 and C to 'X' followed by A, and
			// leaves D NULL.
			Db.Exec("CREATE PROCEDURE DBT_DOUBLE(IN A INTEGER, OUT B INTEGER, OUT C VARCHAR, OUT D TIMESTAMP) LANGUAGE PLPGSQL AS $$ "
				+ "BEGIN INSERT INTO DBT_PROC_LOG VALUES (A); B := A * 2; C := 'X' || A; D := NULL; END $$");

			// The call text has four markers: index 0 is the input and indexes 1 to 3 are
			// registered as outputs.
			IOKDBStoredProcedureCommand sp = db.CreatePTStoredProcedureCommand("DBT_DOUBLE(?, ?, ?, ?)");
			sp.SetInt(0, 21);
			sp.RegisterOutParameter(1, OKDBConstants.INTEGER);
			sp.RegisterOutParameter(2, OKDBConstants.VARCHAR);
			sp.RegisterOutParameter(3, OKDBConstants.TIMESTAMP);
			IOKDBSPResultSet res = sp.ExecuteQuery();
			// Input 21 gives 42 and "X21"; the NULL timestamp reads as 0 milliseconds.
			Assert.Equal(42, res.GetOPInt(1));
			Assert.Equal("X21", res.GetOPString(2));
			Assert.Equal(0, res.GetOPDate(3).GetTimeInMilliSeconds());
			// The procedure returns no result rows, only out parameters.
			Assert.True(res.IsEmpty());

			// Inside a transaction that aborts, the procedure's insert goes too.
			IOKDBTransaction txn = db.CreatePTTransaction();
			txn.Begin();
			sp = db.CreatePTStoredProcedureCommand("DBT_DOUBLE(?, ?, ?, ?)");
			sp.SetInt(0, 5);
			sp.RegisterOutParameter(1, OKDBConstants.INTEGER);
			sp.RegisterOutParameter(2, OKDBConstants.VARCHAR);
			sp.RegisterOutParameter(3, OKDBConstants.TIMESTAMP);
			Assert.Equal(10, sp.ExecuteQuery(txn).GetOPInt(1));
			txn.Abort();
			// Only the first call's log row is left; the insert made by the call inside the
			// aborted transaction is undone.
			Assert.Equal(1, Db.Count("DBT_PROC_LOG"));

			// The input parameter is never set, and the test expects the call to throw
			// OKSQLException.
			sp = db.CreatePTStoredProcedureCommand("DBT_DOUBLE(?, ?, ?, ?)");
			sp.RegisterOutParameter(1, OKDBConstants.INTEGER);
			Assert.Throws<OKSQLException>(() => sp.ExecuteQueryRS(5));
		}

		[Fact]
		public void LobUpdate()
		{
			Db.Exec("CREATE TABLE DBT_LOB (ID INTEGER PRIMARY KEY, DATA BYTEA, DOC TEXT)");
			Db.Exec("INSERT INTO DBT_LOB (ID) VALUES (?)", 1);
			// DBLOBUpdateCommand takes the concrete service class, so the interface is cast.
			DatabaseService svc = (DatabaseService) db;
			// 70000 bytes from a Random seeded with 5, so the content is the same on every run.
			byte[] data = new byte[70000];
			new Random(5).NextBytes(data);
			// The arguments are the table, the WHERE clause, the column, the data and a flag that
			// is true here with byte data for the BYTEA column and false below with char data for
			// the TEXT column.
			Assert.Equal(1, new DBLOBUpdateCommand(svc, "DBT_LOB", "ID = 1", "DATA", data, true).Execute());

			IOKDBTransaction txn = db.CreatePTTransaction();
			txn.Begin();
			// 50000 characters followed by a non-ASCII character check that long text keeps its
			// characters.
			string doc = new string('d', 50000) + " ü";
			Assert.Equal(1, new DBLOBUpdateCommand(svc, "DBT_LOB", "ID = 1", "DOC", doc.ToCharArray(), false).Execute(txn));
			txn.Commit();

			IOKDBCursor cur = db.CreatePTCursor("SELECT DATA, DOC FROM DBT_LOB WHERE ID = ?");
			cur.SetInt(0, 1);
			IOKDBRow row = cur.Open(1).GetRow(0);
			Assert.Equal(data, row.GetBlob("DATA"));
			Assert.Equal(doc, new string(row.GetClob("DOC")));

			// Byte data with the flag false is refused with OKInvalidParamException.
			Assert.Throws<OKInvalidParamException>(() => new DBLOBUpdateCommand(svc, "DBT_LOB", "ID = 1", "DOC", data, false).Execute());
		}

		[Fact]
		public void TransactionsCommitAndAbort()
		{
			Db.Exec("CREATE TABLE DBT_TXN (ID INTEGER PRIMARY KEY)");
			IOKDBTransaction txn = db.CreatePTTransaction();
			IOKDBCommand ins = db.CreatePTCommand("INSERT INTO DBT_TXN VALUES (?)");
			ins.SetInt(0, 1);
			// A transaction that has not begun cannot run a command.
			Assert.Throws<OKSQLException>(() => ins.Execute(txn));
			Assert.True(txn.Begin());
			// Begin without an argument gives READ_UNCOMMITTED.
			Assert.Equal(OKDBConstants.READ_UNCOMMITTED, txn.GetIsolationLevel());
			ins.Execute(txn);
			// The count inside the transaction sees the row that has not yet been committed.
			Assert.Equal(1, db.CreatePTCursor("SELECT COUNT(*) FROM DBT_TXN").Open(txn, 1).GetRow(0).GetInt(0));
			txn.Commit();
			Assert.Equal(1, Db.Count("DBT_TXN"));

			txn = db.CreatePTTransaction();
			txn.Begin(OKDBConstants.SERIALIZABLE);
			Assert.Equal(OKDBConstants.SERIALIZABLE, txn.GetIsolationLevel());
			ins = db.CreatePTCommand("INSERT INTO DBT_TXN VALUES (?)");
			ins.SetInt(0, 2);
			ins.Execute(txn);
			txn.Abort();
			Assert.Equal(1, Db.Count("DBT_TXN"));
			// After Abort the transaction can no longer run commands.
			Assert.Throws<OKSQLException>(() => ins.Execute(txn));
		}

		[Fact]
		public void SqlCatalog()
		{
			// The package name ties the external query rows inserted below to this helper.
			const string pkg = "com.dalrilia.tests.catalog";
			// Each row holds a flag, a database type, a query name and the SQL; PICK has ANSI, DB2
			// and ORCL variants, and the service's dbtype db2 selects the DB2 one.
			string[][] queries = {
				new string[] { "T", "ANSI", "PICK", "SELECT 'ANSI' AS SRC FROM DBT_CAT WHERE ID = ?" },
				new string[] { "T", "DB2", "PICK", "SELECT 'DB2' AS SRC FROM DBT_CAT WHERE ID = ?" },
				new string[] { "T", "ORCL", "PICK", "SELECT 'ORCL' AS SRC FROM DUAL" },
				new string[] { "T", "ANSI", "OVERRIDDEN", "SELECT 'BUILT-IN' AS SRC" },
				new string[] { "F", "ANSI", "FIXED", "SELECT 'FIXED' AS SRC" },
				new string[] { "F", "DB2", "ONLYDB2", "SELECT 'ONLY' AS SRC" },
			};
			Db.Exec("CREATE TABLE DBT_CAT (ID INTEGER)");
			Db.Exec("INSERT INTO DBT_CAT VALUES (?)", 7);
			// Rows of an external query are pages numbered 0 and 1 that are joined in order:
			// OVERRIDDEN becomes "SELECT 'EXTERNAL' AS SRC, ID AS NUM FROM DBT_CAT".
			foreach (string[] ext in new string[][] {
				new string[] { "OVERRIDDEN", "SELECT 'EXTERNAL' AS SRC,", "0" },
				new string[] { "OVERRIDDEN", " ID AS NUM FROM DBT_CAT", "1" },
				new string[] { "FIXED", "SELECT 'EXTERNAL' AS SRC", "0" },
				new string[] { "FIXED", " FROM DBT_CAT", "1" } })
			{
				IOKDBCommand ins = db.CreatePTCommand("INSERT INTO PTEXTDBQUERIES (QUERYNAME, QUERYSTRING, PAGENUM, PACKAGENAME, DBTYPE) VALUES (?, ?, ?, ?, ?)");
				ins.SetString(0, ext[0]);
				ins.SetString(1, ext[1]);
				ins.SetInt(2, int.Parse(ext[2]));
				ins.SetString(3, pkg);
				ins.SetString(4, OKDBConstants.DB2);
				ins.Execute();
			}

			OpenQueryHelper helper = new OpenQueryHelper(db, queries, pkg);
			helper.Init();
			// The chosen text starts with a comment that holds the name and where the text came
			// from: DB-DB2 for the DB2 variant, EXT for the external override.
			Assert.Equal("/* PICK:DB-DB2 */ SELECT 'DB2' AS SRC FROM DBT_CAT WHERE ID = ?", helper.GetQuery("PICK"));
			Assert.Equal("/* OVERRIDDEN:EXT */ SELECT 'EXTERNAL' AS SRC, ID AS NUM FROM DBT_CAT", helper.GetQuery("OVERRIDDEN"));
			// FIXED comes back as its built-in text, without the comment, although external rows
			// exist for it; ONLYDB2 is found with no ANSI variant present.
			Assert.Equal("SELECT 'FIXED' AS SRC", helper.GetQuery("FIXED", true));
			Assert.Equal("SELECT 'ONLY' AS SRC", helper.GetQuery("ONLYDB2", true));
			// An unknown name throws.
			Assert.ThrowsAny<Exception>(() => helper.GetQuery("MISSING"));

			IOKDBCursor cur = db.CreatePTCursor(helper.GetQuery("PICK"));
			cur.SetInt(0, 7);
			Assert.Equal("DB2", cur.Open(1).GetRow(0).GetString("SRC"));
			// The external OVERRIDDEN text runs and returns ID 7 as NUM.
			Assert.Equal(7, db.CreatePTCursor(helper.GetQuery("OVERRIDDEN")).Open(1).GetRow(0).GetInt("NUM"));
		}
	}
}
