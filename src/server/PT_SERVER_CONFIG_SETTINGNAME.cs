/*
 * Assigns integer IDs to server configuration setting names, grouped by area: install paths and
 * URLs, audit archive, search collection paths, centralized indexing, search cluster and tuning,
 * globalization, security, account locking, directory display and general options. The IDs do not
 * follow source order: groups interleave, for example 5–9 sits between 1–4 and 16–19, so a new ID
 * must be checked against the whole class rather than its neighbors. The const IDs take 1 to 81,
 * leaving only 26–29, 51 and 52 free. Six search host and port aliases are static readonly fields
 * that reuse the cluster IDs 79 and 80.
 */
using System;

namespace com.dalrilia.server
{
	public sealed class PT_SERVER_CONFIG_SETTINGNAME
	{
		// Dalrilia Install Settings
		public const Int32 PT_SETTINGNAME_DALRILIA_INSTALL_PATH = 1;
		public const Int32 PT_SETTINGNAME_DALRILIA_WEBSERVER_URL = 2;
		public const Int32 PT_SETTINGNAME_DALRILIA_DISPLAYFILESDIRECTORY_URL = 3;
		public const Int32 PT_SETTINGNAME_DALRILIA_OPENFEDERATEDSEARCH_URL = 4;

		// Audit Archive Settings
		public const Int32 PT_SETTINGNAME_AUDIT_CONFIG  = 16;
		public const Int32 PT_SETTINGNAME_AUDIT_ARCHIVE_PATH  = 17;
		public const Int32 PT_SETTINGNAME_AUDIT_DAYS_IN_DB  = 18;
		public const Int32 PT_SETTINGNAME_AUDIT_DAYS_IN_ARCHIVE  = 19;

		// Search Collection-level settings
		public const Int32 PT_SETTINGNAME_CARDS_FULLTEXT_COLLECTION_PATH = 5;
		public const Int32 PT_SETTINGNAME_CARDS_PROPSRCH_COLLECTION_PATH = 6;
		public const Int32 PT_SETTINGNAME_FOLDERS_PROPSRCH_COLLECTION_PATH = 7;
		public const Int32 PT_SETTINGNAME_IMAGE_FILES_PATH = 8;
		public const Int32 PT_SETTINGNAME_ISSUES_PATH = 9;
		public const Int32 PT_SETTINGNAME_PROPBAG_FILES_PATH = 50;
		/// <summary>
		/// This ID, 49, lacks the SETTINGNAME prefix and sits just below the property-bag path at
		/// 50.
		/// </summary>
		public const Int32 PT_STATE_FILES_PATH = 49;

		// Centralized Indexing
		public const Int32 PT_SETTINGNAME_ENABLE_CENTRALIZED_INDEXING = 21;
		public const Int32 PT_SETTINGNAME_CENTRALIZED_INDEXING_UNC_TEMP_PATH = 22;
		public const Int32 PT_SETTINGNAME_CENTRALIZED_INDEXING_LOCAL_TEMP_PATH = 23;
		public const Int32 PT_SETTINGNAME_CENTRALIZED_INDEXING_INDEX_TIMEOUT = 24;
		public const Int32 PT_SETTINGNAME_CENTRALIZED_INDEXING_DELETE_TIMEOUT = 25;

		// Search Cluster settings
		public const Int32 PT_SEARCH_CLUSTER_HOST_NAME = 79;
		public const Int32 PT_SEARCH_CLUSTER_HOST_PORT = 80;
		/// <summary>
		/// These aliases take 79 and 80 at type initialization, so query, indexing and failover
		/// host and port lookups all use the same cluster IDs. Being static readonly rather than
		/// const, they are read at run time and can't appear in switch case labels or attribute
		/// arguments.
		/// </summary>
		public static readonly Int32 PT_SEARCH_QUERY_HOST_NAME = PT_SEARCH_CLUSTER_HOST_NAME;
		public static readonly Int32 PT_SEARCH_QUERY_PORT_NUMBER = PT_SEARCH_CLUSTER_HOST_PORT;
		public static readonly Int32 PT_SEARCH_INDEXING_HOST_NAME = PT_SEARCH_CLUSTER_HOST_NAME;
		public static readonly Int32 PT_SEARCH_INDEXING_PORT_NUMBER = PT_SEARCH_CLUSTER_HOST_PORT;
		public static readonly Int32 PT_SEARCH_FAILOVER_QUERY_HOST_NAME = PT_SEARCH_CLUSTER_HOST_NAME;
		public static readonly Int32 PT_SEARCH_FAILOVER_QUERY_PORT_NUMBER = PT_SEARCH_CLUSTER_HOST_PORT;

		/// <summary>
		/// Search tuning IDs run consecutively from 30 to 38; the update request size at 53 lies
		/// outside that run.
		/// </summary>
		public const Int32 PT_SEARCH_DEFAULT_FIELD_ALIAS = 30;
		public const Int32 PT_SEARCH_ALLOW_THESAURUS = 31;
		public const Int32 PT_SEARCH_BULK_IMPORT_SIZE = 32;
		public const Int32 PT_SEARCH_DOCUMENT_SUMMARY_SIZE = 33;
		public const Int32 PT_SEARCH_KWIC_WINDOW_SIZE = 34;
		public const Int32 PT_SEARCH_MAX_NUM_KWICS = 35;
		public const Int32 PT_SEARCH_BULK_IMPORT_BYTE_LIMIT = 36;
		public const Int32 PT_SEARCH_ENCODED_DOCUMENT_BYTE_LIMIT = 37;
		public const Int32 PT_SEARCH_CONTENT_TERM_LIMIT = 38;
		public const Int32 PT_SEARCH_UPDATE_REQUEST_SIZE = 53;

		/// <summary>
		/// At 81 this is the highest ID in the class.
		/// </summary>
		public const Int32 PT_SETTINGNAME_INVALID = 81;

		// GLOBALIZATION
		public const Int32 PT_SETTINGNAME_DEFAULT_LOCALE = 39;
		public const Int32 PT_SETTINGNAME_DEFAULT_TIMEZONE = 40;
		public const Int32 PT_SETTINGNAME_DEFAULT_CHARSET = 41;

		// SECURITY
		public const Int32 PT_SETTINGNAME_NAMING_AUTHORITY = 42;
		public const Int32 PT_SETTINGNAME_NUMERIC_AUTH = 43;
		public const Int32 PT_SETTINGNAME_AUTOASSIGNNUMERICAUTH = 44;
		public const Int32 PT_SETTINGNAME_INVITE_CIPHER_KEY = 74;

		public const Int32 PT_SCHEMA_VERSION = 45;
		public const Int32 PT_NODE_ID = 46;

		public const Int32 PT_GLOBAL_DEPLOYMENT_NODE_TYPE = 47;

		public const Int32 PT_DATABASE_TYPE = 48;

		//USER_ACCOUNT Settings
		// #1 Due to numerous security concerns this API was redesigned, see ReadMe for old values
		public const Int32  PT_SETTINGNAME_USERACCOUNT_BADLOGONMINUTES = 11;
		/// <summary>
		/// Account locking IDs 11–14 fill the gap between 10 and 15, which are used by general
		/// settings further down.
		/// </summary>
		public const Int32  PT_SETTINGNAME_USERACCOUNT_BADLOGONATTEMPTS = 12;
		public const Int32  PT_SETTINGNAME_USERACCOUNT_LOCKMINUTES = 13;
		public const Int32  PT_SETTINGNAME_USERACCOUNT_ENABLELOCKING = 14;

		//Directory Settings
		public const Int32  PT_DIRECTORY_NUM_FOLDERS_PER_PAGE = 54;
		public const Int32  PT_DIRECTORY_FOLD_DESC_TYPE = 55;
		public const Int32  PT_DIRECTORY_NUM_SUB_SUB_FOLDERS = 56;
		public const Int32  PT_DIRECTORY_NUM_FOLD_COLUMNS = 57;
		public const Int32  PT_DIRECTORY_NUM_DOCS_PER_PAGE = 58;
		public const Int32  PT_DIRECTORY_DOC_DESC_TYPE = 59;
		public const Int32  PT_DIRECTORY_NUM_DOC_COLUMNS = 60;
		public const Int32  PT_DIRECTORY_PLACE_RELATED_RESOURCE = 61;
		public const Int32  PT_DIRECTORY_PROP_COLUMNS = 68;
		public const Int32  PT_DIRECTORY_DEFAULT_DOCTYPE = 71;
		public const Int32  PT_DIRECTORY_BROWSEBY = 66;

		//General other settings
		public const Int32 PT_SETTINGNAME_ALLOW_NEW_USER_CREATION_TO_ALL = 10;
		/// <summary>
		/// General settings are scattered across the range: 10, 15, 62, 65, 63 and 64.
		/// </summary>
		public const Int32  PT_SETTINGNAME_JOB_LOG_EXPIRATION_PERIOD = 15;
		public const Int32 PT_SETTINGNAME_PORTAL_UUID = 62;
		public const Int32 PT_TOKEN_PASSWORD = 65;
		public const Int32 PT_SETTINGNAME_DALRILIA_SOAPAPI_URL = 63;

		public const Int32 PT_SETTINGNAME_DALRILIA_ENDUSEROBJECTCACHE_TIMEOUTSECONDS = 64;

		public const Int32 PT_SETTINGNAME_ENABLE_LEGACY_MYPORTAL_ACCESS = 20;
		public const Int32 PT_SEARCH_INDEX_COMMUNITY_USER_MEMBERS = 67;

		// Installed products.
		public const Int32 PT_SETTINGNAME_DALRILIA_COLLAB_SERVER_INSTALLED = 69;
		public const Int32 PT_SETTINGNAME_DALRILIA_CONTENT_SERVER_INSTALLED = 70;
		public const Int32 PT_SEARCH_ALLOW_SPELLCHECK = 72;
		public const Int32 PT_ADMIN_SYNCHRONOUS_INDEXING = 73;
		public const Int32 PT_SETTINGNAME_ENABLE_DEBUG_SUBPORTAL_RULES_MODE = 75;
		public const Int32 PT_CONTENT_SNAPSHOT_PORTLET_MODE = 76;
		public const Int32 PT_SNAPSHOT_QUERY_RESULTS_FACTOR = 77;
		public const Int32 PT_SETTINGNAME_ENABLE_DEBUG_PORTLET_ERRORS_MODE = 78;

	}
}
