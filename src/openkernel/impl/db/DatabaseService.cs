/*
 * Turns the component's database-connection settings into a DBConfig, opens connections to SQL
 * Server, Oracle or DB2 through the DDTek providers, and keeps elapsed-time, rate and failure
 * counters. init must run first: it sets the logger, the config and the counters that every later
 * call reads. GetConnection is where a connection is opened. DoEndDBCounterMaintenance records the
 * result of each timed operation. The Create* methods hand this service to the cursor, command,
 * procedure and transaction objects, and the parameter methods convert values for the provider.
 */
using System;
using System.Data;

using DDTek.DB2;
using DDTek.Oracle;
using DDTek.SQLServer;

using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.db.util;
using com.dalrilia.openkernel.dbutils.impl;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{
	/// <summary>
	/// The opendb service: reads the database-connection settings of its config component into a
	/// DBConfig, opens pooled connections of the provider that dbtype names, binds parameters,
	/// keeps the DB counters and creates the cursor, command, stored procedure and transaction
	/// objects that run on its connections.
	/// </summary>
	public class DatabaseService : IOKDatabaseService
	{
		/// <summary>The timed operations, numbered as OKDBConstants' *_STAT codes.</summary>
		public enum StatTypes
		{
			/// <summary>
			/// Each value indexes statCounters, so each code must equal the position of its name in
			/// STAT_NAMES.
			/// </summary>
			SELECT_STAT = OKDBConstants.SELECT_STAT,
			SELECT_LOAD_STAT = OKDBConstants.SELECT_LOAD_STAT,
			UPDATE_STAT = OKDBConstants.UPDATE_STAT,
			DBPROC_STAT = OKDBConstants.DBPROC_STAT,
			TXN_STAT = OKDBConstants.TXN_STAT
		}

		private const string SETTING_PREFIX = "database-connection:";
		private const string COUNTER_CATEGORY = "OpenKernel: Database";

		/// <summary>
		/// Slot 0 is null and gets no counter; names at 1..5 line up with the StatTypes codes.
		/// </summary>
		private static readonly string[] STAT_NAMES = { null, "Select", "Select Load", "Update", "DB Procedure", "Transaction" };

		private IOKLogService logService;
		private IOKLogger logger;
		private DBConfig cfg;
		private IOKSQLCallbackListener callbackListener;

		/// <summary>
		/// Sized like STAT_NAMES so a StatTypes code indexes it directly; element 0 stays null.
		/// </summary>
		private readonly IOKElapsedTimeCounter[] statCounters = new IOKElapsedTimeCounter[STAT_NAMES.Length];
		private IOKRateCounter selectRate, updateRate;
		private IOKIntegerCounter failures;

		public DatabaseService()
		{
		}

		/// <summary>
		/// Reads the settings, checks them by opening one connection, then logs where it is connected.
		/// </summary>
		public virtual void init(IOKComponent configComponent, IOKLogService logService, IOKCounterSystem counterSystem)
		{
			// The logger is set before ReadConfig because Limited logs through it when a value is
			// out of range.
			this.logService = logService;
			logger = logService.GetLogger(logService.GetComponent(OKDBConstants.LOG_COMPONENT_DATABASE), typeof(DatabaseService));

			cfg = ReadConfig(configComponent);
			DBConfigHelper helper = new DBConfigHelper(logService);
			helper.SetupADONetLogging(cfg);

			InitCounters(configComponent.getName(), counterSystem);

			// Opening and closing one connection checks the settings at startup. A bad host or
			// login throws OKSQLException out of init.
			IDbConnection conn = GetConnection();
			conn.Close();
			helper.LogConnectionInfo(cfg);
		}

		private DBConfig ReadConfig(IOKComponent c)
		{
			DBConfig dbc = new DBConfig();
			// dbtype has no default; without it the service cannot choose a provider.
			string dbType = Setting(c, OKDBConfigConstants.CFG_DBTYPE, null);
			if (dbType == null)
			{
				throw new OKConfigException("Setting " + SETTING_PREFIX + OKDBConfigConstants.CFG_DBTYPE + " missing");
			}
			dbc.SetDbType(dbType);
			int defaultPort;
			// The stored type is compared with the lower-case form of each constant, and the match
			// also picks the port used when no port is set.
			if (dbc.GetDbType().Equals(OKDBConstants.MSSQL.ToLower()))
			{
				dbc.SetIsMSSQL();
				defaultPort = DBConfig.DEFAULT_SQLSERVER_PORT;
			}
			else if (dbc.GetDbType().Equals(OKDBConstants.ORACLE.ToLower()))
			{
				dbc.SetIsOracle();
				defaultPort = DBConfig.DEFAULT_ORACLE_PORT;
			}
			else if (dbc.GetDbType().Equals(OKDBConstants.DB2.ToLower()))
			{
				dbc.SetIsDB2();
				defaultPort = DBConfig.DEFAULT_DB2_PORT;
			}
			else
			{
				throw new OKConfigException("Unknown database type '" + dbType + "', expected "
					+ OKDBConstants.MSSQL + ", " + OKDBConstants.ORACLE + " or " + OKDBConstants.DB2);
			}

			dbc.SetDbHost(Setting(c, OKDBConfigConstants.CFG_DBHOST, null));
			// For example, a SQL Server config without a port setting gets
			// DBConfig.DEFAULT_SQLSERVER_PORT.
			dbc.SetPort(c.getSettingValue(SETTING_PREFIX + OKDBConfigConstants.CFG_PORT, defaultPort));
			dbc.SetDBName(Setting(c, OKDBConfigConstants.CFG_DBNAME, null));
			dbc.SetOracleSID(Setting(c, OKDBConfigConstants.CFG_ORACLE_SID, null));
			dbc.SetOracleServiceName(Setting(c, OKDBConfigConstants.CFG_ORACLE_SERVICENAME, null));
			dbc.SetUsername(Setting(c, OKDBConfigConstants.CFG_USERNAME, null));
			dbc.SetPassword(Setting(c, OKDBConfigConstants.CFG_PASSWORD, null));
			dbc.SetEncryptedPassword(Setting(c, OKDBConfigConstants.CFG_ENCRYPTED_PASSWORD, null));
			// An encrypted password, when present, replaces any plain password read just before.
			if (dbc.GetEncryptedPassword() != null)
			{
				dbc.SetPassword(OKCryptoUtils.GetPasswordFromConfig(dbc.GetEncryptedPassword()));
			}

			// A login timeout of 0 is accepted; anything below 0 or above MAX_LOGIN_TIMEOUT falls
			// back to the default.
			dbc.SetLoginTimeout(Limited(c, OKDBConfigConstants.CFG_LOGIN_TIMEOUT, DBConfig.DEFAULT_LOGIN_TIMEOUT, 0, DBConfig.MAX_LOGIN_TIMEOUT));
			dbc.SetMinPoolConnections(Limited(c, OKDBConfigConstants.CFG_MIN_POOLED_CONNECTIONS, DBConfig.DEFAULT_MIN_POOLED_CONNECTIONS,
				OKDBConfigConstants.MIN_MIN_POOLED_CONNECTIONS, OKDBConfigConstants.MAX_MIN_POOLED_CONNECTIONS));
			dbc.SetMaxPoolConnections(Limited(c, OKDBConfigConstants.CFG_MAX_POOLED_CONNECTIONS, DBConfig.DEFAULT_MAX_POOLED_CONNECTIONS,
				OKDBConfigConstants.MIN_MAX_POOLED_CONNECTIONS, OKDBConfigConstants.MAX_MAX_POOLED_CONNECTIONS));

			dbc.SetURLOverrideValue(Setting(c, OKDBConfigConstants.CFG_URL_OVERRIDE, null));
			dbc.SetDBSettingsMisc(Setting(c, OKDBConfigConstants.CFG_DB_SETTINGS_MISC, null));
			dbc.SetIsKerberosConnection(c.getSettingValue(SETTING_PREFIX + OKDBConfigConstants.CFG_KERBEROS_AUTHENTICATION, false));
			dbc.SetIsSQLServerReadCommitted(c.getSettingValue(SETTING_PREFIX + OKDBConfigConstants.CFG_SQLSERVER_READ_COMMITTED, false));
			dbc.SetIsSSSnapshotIso(c.getSettingValue(SETTING_PREFIX + OKDBConfigConstants.CFG_SS2005_SNAPSHOT_ISO, false));
			dbc.SetIsDB2ReadCommitted(c.getSettingValue(SETTING_PREFIX + OKDBConfigConstants.CFG_DB2_READ_COMMITTED, false));
			dbc.SetDB2Schema(Setting(c, OKDBConfigConstants.CFG_DB2_SCHEMA, null));
			dbc.SetIsLoggingEnabled(c.getSettingValue(SETTING_PREFIX + OKDBConfigConstants.CFG_TRACE_ENABLE, false));
			dbc.SetTraceFile(Setting(c, OKDBConfigConstants.CFG_TRACE_FILE, null));

			// Built last, because it reads the host, port, credentials and pool sizes set above.
			dbc.SetConnectString(BuildConnectString(dbc));
			return dbc;
		}

		private static string Setting(IOKComponent c, string name, string defaultValue)
		{
			return c.getSettingValue(SETTING_PREFIX + name, defaultValue);
		}

		/// <summary>A value outside min..max is logged and replaced by the default.</summary>
		private int Limited(IOKComponent c, string name, int defaultValue, int min, int max)
		{
			int val = c.getSettingValue(SETTING_PREFIX + name, defaultValue);
			// The default itself is not range-checked. For a range of 1..10 and a default of 5, a
			// setting of 12 logs a warning and returns 5.
			if (val < min || val > max)
			{
				logger.Warn("Setting {0}{1} value {2} outside " + min + ".." + max + ", using " + defaultValue, SETTING_PREFIX, name, val);
				return defaultValue;
			}
			return val;
		}

		/// <summary>
		/// url-override replaces the whole string; misc-db-connect-settings is appended to the built one.
		/// </summary>
		private static string BuildConnectString(DBConfig dbc)
		{
			if (dbc.GetIsURLOverride())
			{
				return dbc.GetURLOverrideValue();
			}
			// Oracle uses the service name when one is set, else the SID. The other types use the
			// database name, and a null value leaves out the Database part.
			string database = dbc.IsOracle()
				? (dbc.GetOracleServiceName() != null ? dbc.GetOracleServiceName() : dbc.GetOracleSID())
				: dbc.GetDBName();
			XPStringBuilder sb = new XPStringBuilder();
			// For example: "Host=h;Port=1433;Database=d;User ID=u;Password=p;Timeout=…;Minimum
			// Pool Size=…;Maximum Pool Size=…".
			sb.Append("Host=").Append(dbc.GetDbHost()).Append(";Port=").Append(dbc.GetPort().ToString());
			if (database != null)
			{
				sb.Append(";Database=").Append(database);
			}
			sb.Append(";User ID=").Append(dbc.GetUsername()).Append(";Password=").Append(dbc.GetPassword());
			sb.Append(";Timeout=").Append(dbc.GetLoginTimeout().ToString());
			sb.Append(";Minimum Pool Size=").Append(dbc.GetMinPoolConnections().ToString());
			sb.Append(";Maximum Pool Size=").Append(dbc.GetMaxPoolConnections().ToString());
			// The misc settings are appended after a ';' as they stand, so they sit after the
			// built pairs.
			if (dbc.GetDBSettingsMisc() != null)
			{
				sb.Append(";").Append(dbc.GetDBSettingsMisc());
			}
			return sb.ToString();
		}

		private void InitCounters(string instanceName, IOKCounterSystem counterSystem)
		{
			// There are 5 elapsed-time entries, 2 rates and 1 failure count, which is 8 entries,
			// so info has STAT_NAMES.Length + 2 slots.
			CounterInfo[] info = new CounterInfo[STAT_NAMES.Length + 2];
			for (int i = 1; i < STAT_NAMES.Length; i++)
			{
				info[i - 1] = new CounterInfo(STAT_NAMES[i] + " Time", STAT_NAMES[i] + " elapsed time (ms)", OKCounterConstants.ELAPSED_TIME_COUNTER);
			}
			// With 6 names, the loop above fills info[0..4], so the rates go to info[5] and
			// info[6] and the failure count to info[7].
			info[STAT_NAMES.Length - 1] = new CounterInfo("Select Rate", "Selects per second", OKCounterConstants.RATE_COUNTER);
			info[STAT_NAMES.Length] = new CounterInfo("Update Rate", "Updates per second", OKCounterConstants.RATE_COUNTER);
			info[STAT_NAMES.Length + 1] = new CounterInfo("DB Procedure Failures", "Failed stored procedure calls", OKCounterConstants.INTEGER_COUNTER);
			OKCounterCategoryInstance inst = new OKCounterCategoryInstance(
				new OKCounterCategory(COUNTER_CATEGORY, "Database operations", info), instanceName, "Database service " + instanceName);

			// These counter names must equal the names in info; the loop stores each counter at
			// its stat code.
			for (int i = 1; i < STAT_NAMES.Length; i++)
			{
				OKElapsedTimeCounter ctr = new OKElapsedTimeCounter(inst, STAT_NAMES[i] + " Time");
				statCounters[i] = ctr;
				if (counterSystem != null) counterSystem.registerCounter((IOKElapsedTimeCounter) ctr);
			}
			OKRateCounter sel = new OKRateCounter(inst, "Select Rate");
			OKRateCounter upd = new OKRateCounter(inst, "Update Rate");
			OKIntegerCounter fail = new OKIntegerCounter(inst, "DB Procedure Failures");
			// With no counter system the counters are still created and work; they are only not
			// registered.
			if (counterSystem != null)
			{
				counterSystem.registerCounter((IOKRateCounter) sel);
				counterSystem.registerCounter((IOKRateCounter) upd);
				counterSystem.registerCounter((IOKIntegerCounter) fail);
			}
			selectRate = sel;
			updateRate = upd;
			failures = fail;
		}

		/// <summary>
		/// Catalogs the time since startTime under the operation's counter; returns it in ms.
		/// </summary>
		public virtual long DoEndDBCounterMaintenance(StatTypes operationType, long startTime, int failed)
		{
			// startTime must come from XPSystem.GetCurrentTimeMilliSec. For example, a start of
			// 1000 and a current time of 1250 catalog 250.
			long elapsed = XPSystem.GetCurrentTimeMilliSec() - startTime;
			statCounters[(int) operationType].catalogElapsedTime(elapsed);
			if (operationType == StatTypes.SELECT_STAT)
				selectRate.incr();
			else if (operationType == StatTypes.UPDATE_STAT)
				updateRate.incr();
			// Any nonzero failed adds to the failure counter, whatever the operation type.
			if (failed != 0)
				failures.incr();
			return elapsed;
		}

		public virtual IOKLogService GetLogService()
		{
			return logService;
		}

		/// <summary>
		/// An open connection from the provider's pool; closing it hands it back. SQL Server
		/// connections read uncommitted unless sqlserver-read-committed is set.
		/// </summary>
		public virtual IDbConnection GetConnection()
		{
			IDbConnection conn;
			// Any type other than SQL Server or Oracle gets a DB2 connection; ReadConfig allows
			// only these three.
			if (cfg.IsMSSQL())
				conn = new SQLServerConnection(cfg.GetConnectString());
			else if (cfg.IsOracle())
				conn = new OracleConnection(cfg.GetConnectString());
			else
				conn = new DB2Connection(cfg.GetConnectString());
			// Every call opens a new connection object, and the caller owns it and must close it.
			try
			{
				conn.Open();
			}
			catch (Exception e)
			{
				conn.Dispose();
				throw new OKSQLException("Unable to open a connection to the " + cfg.GetDbType() + " database on "
					+ cfg.GetDbHost() + ": " + e.Message);
			}
			// The isolation change is applied after Open, since it works on an open connection.
			if (cfg.IsMSSQL() && !cfg.GetIsSQLServerReadCommitted())
			{
				DBConfigHelper.SetDDAdoReadUncommitted(cfg, (SQLServerConnection) conn, logger);
			}
			return conn;
		}

		public virtual bool IsMSSQL()
		{
			return cfg.IsMSSQL();
		}

		public virtual bool IsOracle()
		{
			return cfg.IsOracle();
		}

		public virtual bool IsDB2()
		{
			return cfg.IsDB2();
		}

		public virtual string GetDB2Schema()
		{
			return cfg.GetDB2Schema();
		}

		public virtual int GetDatabaseType()
		{
			if (cfg.IsOracle())
				return OKDBConstants.DB_TYPE_ORACLE;
			if (cfg.IsMSSQL())
				return OKDBConstants.DB_TYPE_SQL_SERVER;
			return OKDBConstants.DB_TYPE_DB2;
		}

		/// <summary>The database server's clock, to the second.</summary>
		public virtual XPDateTime GetDatabaseTime()
		{
			string sql;
			// The query that reads the server clock differs for each database type.
			if (cfg.IsOracle())
				sql = "SELECT SYSDATE FROM DUAL";
			else if (cfg.IsMSSQL())
				sql = "SELECT GETDATE()";
			else
				sql = "VALUES (CURRENT TIMESTAMP)";
			// Reads the first column of the first row of the result.
			return CreatePTCursor(sql).Open(1).GetRow(0).GetDate(0);
		}

		/// <summary>Sets the type, direction and value of the parameter at index idx.</summary>
		public virtual void SetCommandParam(IDataParameterCollection parameters, int idx, int sqlType, ParameterDirection direction, Object value)
		{
			// The direction is set here; the overload below sets only the type and the value.
			IDbDataParameter param = (IDbDataParameter) parameters[idx];
			param.Direction = direction;
			SetCommandParam(param, sqlType, value);
		}

		public virtual void SetCommandParam(IDbDataParameter param, int sqlType, Object value)
		{
			// A NULL type leaves DbType to ConvertParamValue, which takes it from an int value.
			if (sqlType != DBSQLTypes.NULL)
			{
				param.DbType = ToDbType(sqlType);
			}
			ConvertParamValue(param, sqlType, value);
		}

		/// <summary>
		/// Stores value in the parameter in the provider's form: char[] as string, null as DBNull.
		/// A NULL argument (SetNull) holds the column's own type code as its value.
		/// </summary>
		public virtual void ConvertParamValue(IDbDataParameter param, int sqlType, Object value)
		{
			if (sqlType == DBSQLTypes.NULL)
			{
				// For example, SetNull on an INTEGER column passes DBSQLTypes.NULL with the value
				// DBSQLTypes.INTEGER, which gives DbType.Int32 and DBNull.
				if (value is int)
					param.DbType = ToDbType((int) value);
				param.Value = DBNull.Value;
			}
			else if (value == null)
				param.Value = DBNull.Value;
			else if (value is char[])
				param.Value = new string((char[]) value);
			else
				param.Value = value;
		}

		private static DbType ToDbType(int sqlType)
		{
			// Several SQL types share one DbType: BLOB is sent as Binary and CLOB or NCLOB as
			// String.
			switch (sqlType)
			{
				case DBSQLTypes.BINARY:
				case DBSQLTypes.BLOB:
					return DbType.Binary;
				case DBSQLTypes.CHAR:
				case DBSQLTypes.VARCHAR:
				case DBSQLTypes.CLOB:
				case DBSQLTypes.NCLOB:
					return DbType.String;
				case DBSQLTypes.DATE:
				case DBSQLTypes.TIMESTAMP:
					return DbType.DateTime;
				case DBSQLTypes.DECIMAL:
				case DBSQLTypes.NUMERIC:
					return DbType.Decimal;
				case DBSQLTypes.DOUBLE:
					return DbType.Double;
				// FLOAT maps to the single-precision DbType, and DOUBLE above to the
				// double-precision one.
				case DBSQLTypes.FLOAT:
					return DbType.Single;
				case DBSQLTypes.INTEGER:
					return DbType.Int32;
				// Type codes not listed, NULL among them, map to DbType.Object.
				default:
					return DbType.Object;
			}
		}

		public virtual IOKSQLCallbackListener GetCallbackListener()
		{
			return callbackListener;
		}

		public virtual void RegisterSQLCallbackListener(IOKSQLCallbackListener listener)
		{
			// Only one listener is held; registering another replaces the previous one, and null
			// clears it.
			callbackListener = listener;
		}

		public virtual IOKDBCursor CreatePTCursor(string queryText)
		{
			// Each object gets this service; the overloads with a timeout pass it on to the object
			// unchanged.
			return new DBCursor(this, queryText);
		}

		public virtual IOKDBCursor CreatePTCursor(string queryText, int timeout)
		{
			return new DBCursor(this, queryText, timeout);
		}

		public virtual IOKDBCommand CreatePTCommand(string commandText)
		{
			return new DBCommand(this, commandText);
		}

		public virtual IOKDBCommand CreatePTCommand(string commandText, int timeout)
		{
			return new DBCommand(this, commandText, timeout);
		}

		public virtual IOKDBStoredProcedureCommand CreatePTStoredProcedureCommand(string procedureText)
		{
			return new DBStoredProcedureCommand(this, procedureText);
		}

		public virtual IOKDBTransaction CreatePTTransaction()
		{
			return new DBTransaction(this);
		}
	}
}
