using System;
namespace com.dalrilia.server.impl.directory.providers
{
	/// <summary>
	/// Provider configuration keys and format codes. The string values are stored in property bags,
	/// so renaming a value breaks bags that were already saved.
	/// </summary>
	public class DirectoryProviderConstants
	{
        // GUIDLENGTH is the number of characters in a guid including the {},
        // computed like this: _tcslen(_T("{E48227A0-0A2C-11d3-8C8E-00C04F71DD70}"));
        public const int GUIDLENGTH = 38;
        
        // =========================================================================
        // Property Bag formats
        // These are used to ensure that incompatible providers can not be
        // initialized with each other's configurations
        // =========================================================================
        public const int PT_PROPBAG_FORMAT_FILE_PROVIDER_INIT = 1000;
        /// <summary>
        /// Format codes follow one pattern: 1000s for provider init, 2000s for provider documents
        /// and 3000s for crawler init. The last digit names the provider the same way in each
        /// range, for example 1001, 2001 and 3001 for Notes.
        /// </summary>
        public const int PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT = 1001;
        public const int PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT = 1002;
        public const int PT_PROPBAG_FORMAT_EXCHANGE_PROVIDER_INIT = 1003;
        public const int PT_PROPBAG_FORMAT_DOCS_PROVIDER_INIT = 1004;
        public const int PT_PROPBAG_FORMAT_NOTES_PROVIDER_INIT_2 = 1005;
        public const int PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_INIT = 1006;
        public const int PT_PROPBAG_FORMAT_SOAP_PROVIDER_INIT = 1007;
        public const int PT_PROPBAG_FORMAT_DUMMY_PROVIDER_INIT = 1008;
        public const int PT_PROPBAG_FORMAT_FILE_PROVIDER_DOC = 2000;
        public const int PT_PROPBAG_FORMAT_NOTES_PROVIDER_DOC = 2001;
        public const int PT_PROPBAG_FORMAT_WEB_PROVIDER_DOC = 2002;
        public const int PT_PROPBAG_FORMAT_EXCHANGE_PROVIDER_DOC = 2003;
        public const int PT_PROPBAG_FORMAT_DOCS_PROVIDER_DOC = 2004;
        public const int PT_PROPBAG_FORMAT_NOTES_PROVIDER_DOC_2 = 2005;
        public const int PT_PROPBAG_FORMAT_DOCUMENTUM_PROVIDER_DOC = 2006;
        public const int PT_PROPBAG_FORMAT_SOAP_PROVIDER_DOC = 2007;
        public const int PT_PROPBAG_FORMAT_DUMMY_PROVIDER_DOC = 2008;
        public const int PT_PROPBAG_FORMAT_FILE_CRAWLER_INIT = 3000;
        public const int PT_PROPBAG_FORMAT_NOTES_CRAWLER_INIT = 3001;
        public const int PT_PROPBAG_FORMAT_WEB_CRAWLER_INIT = 3002;
        public const int PT_PROPBAG_FORMAT_EXCHANGE_CRAWLER_INIT = 3003;
        public const int PT_PROPBAG_FORMAT_DOCS_CRAWLER_INIT = 3004;
        public const int PT_PROPBAG_FORMAT_NOTES_CRAWLER_INIT_2 = 3005;
        public const int PT_PROPBAG_FORMAT_DOCUMENTUM_CRAWLER_INIT = 3006;
        public const int PT_PROPBAG_FORMAT_SOAP_CRAWLER_INIT = 3007;
        public const int PT_PROPBAG_FORMAT_DUMMY_CRAWLER_INIT = 3008;

        // =========================================================================
        // Types of Document Idents
        // =========================================================================
        public const int PT_DOC_IDENTIFIER_TYPE_FILE = 1000;
        /// <summary>
        /// Same numbering as the c_DTM_Map_ID_URI order in CWSConstants, offset by 1000.
        /// </summary>
        public const int PT_DOC_IDENTIFIER_TYPE_MIME = 1001;
        public const int PT_DOC_IDENTIFIER_TYPE_NOTES = 1002;
        public const int PT_DOC_IDENTIFIER_TYPE_EXCHANGE = 1003;
        public const int PT_DOC_IDENTIFIER_TYPE_DOCUMENTUM = 1004;
        public const int PT_DOC_IDENTIFIER_TYPE_URI = 1005;

        /// <summary>a place to store the folder description</summary>
        public const String PT_PROPBAG_CONTAINER_NODE_FOLDER_DESCRIPTION = "PTC_FOLDER_DESC";

        /// <summary>stores the flag that tells MANAGER if it should perform a
        /// mirror crawl or to treat the crawl as a new crawl.  This reduces the number
        /// of cards that p5 creates because of duplicate checks.</summary>
        public const String PT_PROPBAG_PERFORM_MIRROR_CRAWL = "PTC_MIRROR";

        // =========================================================================
        // These are property bag definitions for the Domino Notes Directory 
        // Provider.  Other providers should prefix all the constants below with their
        // own provider name.
        // =========================================================================
        public const String PT_PROPBAG_NOTES_SERVER_NAME = "PTC_NOTES_SERVER_NAME";
        /// <summary>
        /// Notes keys use the "PTC_NOTES_" prefix so they cannot clash with other providers in a
        /// shared bag.
        /// </summary>
        public const String PT_PROPBAG_NOTES_DATABASE_FILE = "PTC_NOTES_DB_FILE";
        public const String PT_PROPBAG_NOTES_USERID = "PTC_NOTES_USER";
        /// <summary>
        /// Holds the password as a plain string key in the property bag.
        /// </summary>
        public const String PT_PROPBAG_NOTES_PASSWORD = "PTC_NOTES_PASS";
        public const String PT_PROPBAG_NOTES_REMOTEMACHINENAME = "PTC_NOTES_MACH";
        public const String PT_PROPBAG_NOTES_SHARED_FOLDER = "PTC_NOTES_SHARE";
        public const String PT_PROPBAG_NOTES_NOTEID = "PTC_NOTES_NOTEID";
        public const String PT_PROPBAG_NOTES_SUGGESTEDNAME = "PTC_NOTES_SUGGNAME";
        public const String PT_PROPBAG_NOTES_ISATTACHMENT = "PTC_NOTES_ISATTACH";
        // ; used only during writeback to determine schtype
        public const String PT_PROPBAG_NOTES_ATTACHMENTNAME = "PTC_NOTES_ATTACHNAME";
        public const String PT_PROPBAG_NOTES_DOMINOSERVERURL = "PTC_NOTES_DOMURL";
        public const String PT_PROPBAG_NOTES_VIEWFOLDER_UNID = "PTC_NOTES_VF_UNID";
        public const String PT_PROPBAG_NOTES_VIEWFOLDER_ID = "PTC_NOTES_VF_ID";
        public const String PT_PROPBAG_NOTES_CRAWL_TEXTCONSTRAINT = "PTC_NOTES_SEARCH";
        public const String PT_PROPBAG_NOTES_CRAWL_THROTTLE = "PTC_NOTES_THROTTLE";
        public const String PT_PROPBAG_NOTES_CRAWL_CREATE_CARDS_FOR_NOTES = "PTC_NOTES_CRAWL_NOTES";
        public const String PT_PROPBAG_NOTES_CRAWL_CREATE_CARDS_FOR_ATTACHMENTS = "PTC_NOTES_CRAWL_ATTACH";
        public const String PT_PROPBAG_NOTES_CRAWL_STARTLOC_CONSTRAINED = "PTC_NOTES_START_CONSTRAINED";
        public const String PT_PROPBAG_NOTES_CRAWL_STARTLOC = "PTC_NOTES_START";
        public const String PT_PROPBAG_NOTES_CRAWL_STARTLOC_NAME = "PTC_NOTES_START_NAME";
        public const String PT_PROPBAG_NOTES_VIEWFOLDER_NAME = "PTC_NOTES_VF_NAME";
        public const String PT_PROPBAG_NOTES_DATABASE_NAME = "PTC_NOTES_DB_NAME";

        // =========================================================================
        // These are property bag definitions for the Exchange Directory Provider.
        // Other providers should prefix all the constants below with their
        // own provider name.
        // =========================================================================
        /// <summary>property bag definitions for the Exchange Directory Provider</summary>
        public const String PT_PROPBAG_EXCHANGE_DOCUMENT_ID_ARRAY = "PTC_EXCHANGE_DOCUMENT_ID_ARRAY";
        /// <summary>property bag definitions for the Exchange Directory Provider</summary>
        public const String PT_PROPBAG_EXCHANGE_DISPLAY_PATH = "PTC_PROPBAG_EXCHANGE_DISPLAY_PATH";
        /// <summary>property bag definitions for the Exchange Directory Provider</summary>
        public const String PT_PROPBAG_EXCHANGE_FILTER_MASK = "PTC_PROPBAG_EXCHANGE_FILTER_MASK";

		// =========================================================================
        // These are property bag definitions for the Documentum Directory Provider.
        // Other providers should prefix all the constants below with their
        // own provider name.
        // =========================================================================
		public const String PT_PROPBAG_DOCUMENTUM_DOMAIN = "PTC_DOCUMENTUM_DOMAIN";
		/// <summary>
		/// Documentum keys use the "PTC_DOCUMENTUM_" prefix in the same way.
		/// </summary>
		public const String PT_PROPBAG_DOCUMENTUM_DOCBASE = "PTC_DOCUMENTUM_DOCBASE";
		public const String PT_PROPBAG_DOCUMENTUM_USER = "PTC_DOCUMENTUM_USER";
		/// <summary>
		/// Like the Notes password, this holds the password under a plain string key.
		/// </summary>
		public const String PT_PROPBAG_DOCUMENTUM_PASSWORD = "PTC_DOCUMENTUM_PASS";
		public const String PT_PROPBAG_DOCUMENTUM_DQL_CLAUSE = "PTC_DOCUMENTUM_DQL_CLAUSE";
		public const String PT_PROPBAG_DOCUMENTUM_FOLDER_PATH = "PTC_DOCUMENTUM_FOLDER_PATH";

		// =========================================================================
		// Throttle constants
		// =========================================================================
		/// <summary>  Number of threads used by the crawler</summary>
		public const String PT_PROPBAG_THREADS = "PTC_NUM_THREADS";

		/// <summary>  Crawl depth of the crawler</summary>
		public const String PT_PROPBAG_DEPTH = "PTC_CRAWL_DEPTH";

		/// <summary> Unlimited crawl depth </summary>
		public const int DSP_CAP_DEPTH_UNLIMITED = - 1;

		/// <summary> Unlimited allowed number of threads </summary>
		public const int DSP_CAP_THREADS_UNLIMITED = - 1;

		/// <summary> Click-through for MediaTransceivers </summary>
		public const String CLICK_THROUGH = "CLICK_THROUGH";
    }
}
