/*
 * Names of the keys read from database configuration. They cover host, credentials, pooling,
 * tracing, Kerberos, TNS names files, isolation options, SSL trust and key stores, and JNDI,
 * followed by the allowed ranges for the two pool sizes.
 */
using System;
using System.Runtime.InteropServices;

namespace com.dalrilia.openkernel.db
{
    [ComVisible(false)]
    public class OKDBConfigConstants
	{
		public const System.String CFG_LOGIN_TIMEOUT = "login-timeout";
		public const System.String CFG_DBHOST = "dbhost";
		public const System.String CFG_DBNAME = "dbname";
		public const System.String CFG_DBTYPE = "dbtype";
		/// <summary>
		/// Pool size keys; their values are checked against the bounds at the end of this class.
		/// </summary>
		public const System.String CFG_MAX_POOLED_CONNECTIONS = "max-pooled-connections";
		public const System.String CFG_MIN_POOLED_CONNECTIONS = "min-pooled-connections";
		public const System.String CFG_ORACLE_SERVICENAME = "oracle-servicename";
		public const System.String CFG_ORACLE_SID = "oracle-sid";
		/// <summary>
		/// Plain and encrypted forms come in pairs; the same pairing repeats for the trust store
		/// and key store passwords.
		/// </summary>
		public const System.String CFG_PASSWORD =  "password";
		public const System.String CFG_ENCRYPTED_PASSWORD =  "encrypted-password";
		public const System.String CFG_PORT = "port";
		public const System.String CFG_TRACE_ENABLE = "trace-enable";
		public const System.String CFG_TRACE_FILE = "trace-file";
		public const System.String CFG_KERBEROS_AUTHENTICATION = "kerberos-authentication";
		/// <summary>
		/// Key for the value DBConfig stores with SetURLOverrideValue; GetIsURLOverride reports
		/// true whenever that value is non-null.
		/// </summary>
		public const System.String CFG_URL_OVERRIDE = "url-override";
		public const System.String CFG_USERNAME = "username";
		public const System.String CFG_ADONET_LICENSE_DIR = "adonet-license-file-directory";
		public const System.String CFG_RAC_TNSNAMES_FILE = "rac-tnsnames-file"; //RAC URL
        public const System.String CFG_RAC_TNSNAMES_DATA_SOURCE = "rac-tnsnames-data-source"; //RAC URL data source
		/// <summary>
		/// Read-committed switches for these two databases; DBConfig holds them in
		/// SetIsSQLServerReadCommitted and SetIsDB2ReadCommitted, and DBSQLTypes lists
		/// READ_UNCOMMITTED as the default level for both.
		/// </summary>
		public const System.String CFG_SQLSERVER_READ_COMMITTED = "sqlserver-read-committed";
		public const System.String CFG_DB2_READ_COMMITTED = "db2-read-committed";
		public const System.String CFG_DB2_SCHEMA = "db2-schema-name";
		public const System.String CFG_DB2_PATH = "db2-path";
		public const System.String CFG_SS2005_SNAPSHOT_ISO = "ss2005-snapshot-isolation";
		public const System.String CFG_DB_SETTINGS_MISC = "misc-db-connect-settings";
		public const System.String CFG_JDBC_DRIVER_CLASS_OVERRIDE = "jdbc-driver-override";
		/// <summary>
		/// DBConfig keeps this flag through SetIsSSL, separately from the trust store and key store
		/// locations and passwords below.
		/// </summary>
		public const System.String CFG_SSL = "ssl-enable";
		
		public const System.String CFG_TRUSTSTORE_LOC="truststore-location";
		public const System.String CFG_TRUSTSTORE_PWD="truststore-password";
		public const System.String CFG_TRUSTSTORE_ENCRYPTED_PWD="encrypted-truststore-password";
		
		public const System.String CFG_KEYSTORE_LOC="keystore-location";
		public const System.String CFG_KEYSTORE_PWD="keystore-password";
		public const System.String CFG_KEYSTORE_ENCRYPTED_PWD="encrypted-keystore-password";
		
		// Internal use only: do not document
		public const System.String CFG_TNSNAMES_FILE = "tnsnames-file";
        /// <summary>
        /// DBConfig has matching TNSNamesFile and TNSNamesDS fields for this key and the file key
        /// above.
        /// </summary>
        public const System.String CFG_TNSNAMES_DATA_SOURCE = "tnsnames-data-source";
		
		// Setting this property causes the jndi to be enabled. Otherwise it is disabled
		public const System.String CFG_JNDI_DATA_SOURCE_NAME="jndi-data-source-name";
		
		// For OC4J use only - OC4J will need its own datasource.xml so these values
		// are really just for development time.
		
		public const System.String CFG_JNDI_PROVIDER_URL="jndi-provider-url";
		/// <summary>
		/// Provider URL and context factory keys accompany CFG_JNDI_DATA_SOURCE_NAME above.
		/// </summary>
		public const System.String CFG_JNDI_INITIAL_CONTEXT_FACTORY="jndi-initial-context-factory";
		
		/// <summary>
		/// The minimum pool setting ranges from 0 to 30 and the maximum from 1 to 100. DBConfig's
		/// defaults of 1 and 40 fall inside these ranges.
		/// </summary>
		public const int MIN_MIN_POOLED_CONNECTIONS = 0;
		public const int MIN_MAX_POOLED_CONNECTIONS = 1;
		public const int MAX_MIN_POOLED_CONNECTIONS = 30;
		public const int MAX_MAX_POOLED_CONNECTIONS = 100;
	}
}
