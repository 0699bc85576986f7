/*
 * Mutable holder for database connection settings: credentials, host, port, database type and
 * flags, pool sizes, timeouts, TNS names, trace and SSL store settings. Each field has a plain
 * setter and getter with no validation. The only derived values are the lower-cased database type
 * and GetIsURLOverride, which is true once an override value is set. The vendor flags start false
 * and can only be switched on, not back off.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.dbutils.impl;

using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.dbutils.impl
{
	[ComVisible(false)]
	public class DBConfig
	{
		/// <summary>
		/// Starting value of loginTimeout. MAX_LOGIN_TIMEOUT is an upper bound that SetLoginTimeout
		/// itself does not apply.
		/// </summary>
		public const int DEFAULT_LOGIN_TIMEOUT = 30;
		public const int DEFAULT_EXPIRE_TIMEOUT = 600;
		public const int MAX_LOGIN_TIMEOUT = 10800;
		/// <summary>
		/// Default ports for each database. The port field stays 0 until SetPort is called, because
		/// none of these defaults is applied here.
		/// </summary>
		public const int DEFAULT_ORACLE_PORT = 1521;
		public const int DEFAULT_SQLSERVER_PORT = 1433;
		public const int DEFAULT_DB2_PORT = 50000;
		/// <summary>
		/// Starting pool bounds, inside the ranges in OKDBConfigConstants (minimum 0 to 30, maximum
		/// 1 to 100).
		/// </summary>
		public const int DEFAULT_MIN_POOLED_CONNECTIONS = 1;
		public const int DEFAULT_MAX_POOLED_CONNECTIONS = 40;
		public const System.String DD_LICENSE_FILE = "DDplm.lic";
		public const System.String DD_ADONET_PROVIDER_PASSWORD = "<DD_ADONET_PROVIDER_PASSWORD>";
		public const System.String DEFAULT_DRIVER_TYPE = "datadirect";
		private string username;
		/// <summary>
		/// Plain and encrypted passwords are stored side by side; this class does not convert one
		/// into the other.
		/// </summary>
		private string encryptedPassword, password;
		private string urlOverride;
		private string dbType;
		private string dbHost;
		private string oracleSID;
		private string oracleServiceName;
		private string dbName;
		private string ddLicenceDir;
		/// <summary>
		/// Set and read only through SetConnectString and GetConnectString; it is not built from
		/// the other fields here.
		/// </summary>
		private string connectString;

		private string traceFile;
		private string tnsNamesFile;
		private string tnsNamesDS;
		private string dbSettingsMisc;
		private string trustStoreLocation;
		private string trustStorePassword;
		private string keyStoreLocation;
		private string keyStorePassword;
		private string db2Schema;

		/// <summary>
		/// Only these numeric settings and the flags have non-null starting values; every string
		/// field stays null until its setter runs.
		/// </summary>
		private int loginTimeout = DEFAULT_LOGIN_TIMEOUT;
		private int port = 0;
		private int minPooledConnections = DEFAULT_MIN_POOLED_CONNECTIONS;
		private int maxPooledConnections = DEFAULT_MAX_POOLED_CONNECTIONS;
		// DataDirect specific stuff
		
		// boolean
		private bool isLoggingEnabled = false;
		/// <summary>
		/// Each vendor flag is set on its own; setting one does not clear the others.
		/// </summary>
		private bool isMSSQL = false;
		private bool isOracle = false;
		private bool isDB2 = false;
		private bool isKerberosConnection = false;
		/// <summary>
		/// Default false; DBSQLTypes gives READ_UNCOMMITTED as the default isolation level for both
		/// SQL Server and DB2.
		/// </summary>
		private bool isSQLServerReadCommitted = false;
		private bool isDB2ReadCommitted = false;
		private bool isSSSnapshotIso = false;
		private bool isSSL = false;

		public DBConfig()
		{
		}

		public void  SetURLOverrideValue(string urlOverride)
		{
			this.urlOverride = urlOverride;
		}
		
		public string GetURLOverrideValue()
		{
			return urlOverride;
		}
		
		public void  SetDbHost(string dbHost)
		{
			this.dbHost = dbHost;
		}
		
		public void  SetPort(int port)
		{
			this.port = port;
		}
		
		public void  SetOracleSID(string oracleSID)
		{
			this.oracleSID = oracleSID;
		}
		
		public void  SetIsOracle()
		{
			isOracle = true;
		}
		
		/// <summary>
		/// Logging and the trace file are held separately; setting the file does not turn logging
		/// on.
		/// </summary>
		public void  SetIsLoggingEnabled(bool isLoggingEnabled)
		{
			this.isLoggingEnabled = isLoggingEnabled;
		}
		
		public void  SetDbType(string dbType)
		{
            // Stored lower-cased, so "ORACLE" and "oracle" read back the same; a null argument
            // throws NullReferenceException.
            this.dbType = dbType.ToLower();
		}
		
		public void  SetTraceFile(string traceFile)
		{
			this.traceFile = traceFile;
		}
		
		public string GetTraceFile()
		{
			return traceFile;
		}
		
		public void  SetPassword(string password)
		{
			this.password = password;
		}
		
		public void  SetEncryptedPassword(string password)
		{
			this.encryptedPassword = password;
		}
		
		public void  SetOracleServiceName(string oracleServiceName)
		{
			this.oracleServiceName = oracleServiceName;
		}
		
		public void  SetUsername(string username)
		{
			this.username = username;
		}
		
		/// <summary>
		/// Any value is stored, including values above MAX_LOGIN_TIMEOUT.
		/// </summary>
		public void  SetLoginTimeout(int loginTimeout)
		{
			this.loginTimeout = loginTimeout;
		}
		
		public void  SetIsMSSQL()
		{
			isMSSQL = true;
		}
		
		public void  SetIsDB2()
		{
			isDB2 = true;
		}
		
		public bool IsDB2()
		{
			return isDB2;
		}
		
		public void  SetDB2Schema(string val)
		{
			db2Schema = val;
		}
		
		public string GetDB2Schema()
		{
			return db2Schema;
		}
		
		public string GetDbHost()
		{
			return dbHost;
		}
		
		public int GetPort()
		{
			return port;
		}
		
		public string GetOracleSID()
		{
			return oracleSID;
		}
		
		public bool IsOracle()
		{
			return isOracle;
		}
		
		public bool IsLoggingEnabled()
		{
			return isLoggingEnabled;
		}
		
		public string GetDbType()
		{
			return dbType;
		}
		
		public string GetPassword()
		{
			return password;
		}
		
		public string GetEncryptedPassword()
		{
			return encryptedPassword;
		}
		
		public string GetOracleServiceName()
		{
			return oracleServiceName;
		}
		
		public string GetUsername()
		{
			return username;
		}
		
		public int GetLoginTimeout()
		{
			return loginTimeout;
		}
		
		public bool IsMSSQL()
		{
			return isMSSQL;
		}
		
		/// <summary>
		/// True as soon as SetURLOverrideValue has received a non-null value.
		/// </summary>
		public bool GetIsURLOverride()
		{
			return !(GetURLOverrideValue() == null);
		}
		
		public string GetDDLicenceDir()
		{
			return ddLicenceDir;
		}
		
		public void  SetDDLicenceDir(string ddLicenceDir)
		{
			this.ddLicenceDir = ddLicenceDir;
		}
		
		/// <summary>
		/// Stored as given, with no comparison against the maximum or the OKDBConfigConstants
		/// bounds.
		/// </summary>
		public void  SetMinPoolConnections(int minPool)
		{
			minPooledConnections = minPool;
		}
		
		public void  SetMaxPoolConnections(int maxPool)
		{
			maxPooledConnections = maxPool;
		}
		
		public int GetMinPoolConnections()
		{
			return minPooledConnections;
		}
		
		public int GetMaxPoolConnections()
		{
			return maxPooledConnections;
		}
		
		public void  SetConnectString(string connectString)
		{
			this.connectString = connectString;
		}
		
		public string GetConnectString()
		{
			return connectString;
		}
		
		/// <summary>
		/// The Kerberos flag sits beside the username and password; setting it does not clear them.
		/// </summary>
		public void  SetIsKerberosConnection(bool val)
		{
			isKerberosConnection = val;
		}
		
		public bool GetIsKerberosConnection()
		{
			return isKerberosConnection;
		}
		
		public void  SetTNSNamesFile(string tnsNamesFile)
		{
			this.tnsNamesFile = tnsNamesFile;
		}
		
		public string GetTNSNamesFile()
		{
			return tnsNamesFile;
		}
		
		public void  SetTNSNamesDS(string tnsNamesDS)
		{
			this.tnsNamesDS = tnsNamesDS;
		}
		
		public string GetTNSNamesDS()
		{
			return tnsNamesDS;
		}
		
		public bool GetIsSQLServerReadCommitted()
		{
			return isSQLServerReadCommitted;
		}
		
		public void  SetIsSQLServerReadCommitted(bool val)
		{
			isSQLServerReadCommitted = val;
		}
		
		public void  SetIsDB2ReadCommitted(bool val)
		{
			isDB2ReadCommitted = val;
		}
		
		public bool GetIsDB2ReadCommitted()
		{
			return isDB2ReadCommitted;
		}
		
		public void  SetIsSSSnapshotIso(bool val)
		{
			isSSSnapshotIso = val;
		}
		
		public bool GetIsSSSnapshotIso()
		{
			return isSSSnapshotIso;
		}
		
		public void  SetDBSettingsMisc(string dbSettingsMisc)
		{
			this.dbSettingsMisc = dbSettingsMisc;
		}
		
		public string GetDBSettingsMisc()
		{
			return dbSettingsMisc;
		}
		
		public void  SetDBName(string dbName)
		{
			this.dbName = dbName;
		}
		
		public string GetDBName()
		{
			return dbName;
		}

        public bool IsSSL()
		{
			return isSSL;
		}
		
        /// <summary>
        /// The SSL flag and the four trust store and key store values are stored independently of
        /// one another.
        /// </summary>
        public void SetIsSSL(bool val)
		{
			isSSL = val;
		}
		
		public string GetTrustStoreLocation()
		{
			return trustStoreLocation;
		}
		
		public void  SetTrustStoreLocation(string val)
		{
			trustStoreLocation = val;
		}
		
		public string GetTrustStorePassword()
		{
			return trustStorePassword;
		}
		
		public void  SetTrustStorePassword(string val)
		{
			trustStorePassword = val;
		}
		
		public void  SetKeyStoreLocation(string val)
		{
			keyStoreLocation = val;
		}
		
		public string GetKeyStoreLocation()
		{
			return keyStoreLocation;
		}
		
		public string GetKeyStorePassword()
		{
			return keyStorePassword;
		}
		
		public void  SetKeyStorePassword(string val)
		{
			keyStorePassword = val;
		}
	}
}
