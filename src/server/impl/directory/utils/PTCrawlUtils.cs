/*
 * Moves crawled cards into the portal: card rows, XML, ACLs and bookkeeping rows go to the
 * database inside transactions, cards are fed to two indexers, and the crawler's taxonomist sorts
 * cards into folders. StoreCardsCompletely is the core path: it gives each card a class from its
 * creator flags, keeps that class on the card through PTCardChooser masks, stores and indexes
 * cards whose folders are known, commits both indexers, then taxonomizes the rest and stores or
 * relinks them before a final index update. FullySerializeCards wraps that path with failure
 * counting and temp-file cleanup, and SubmitSingleCard takes either a database-only route or the
 * full route for one card. BulkOpenCards and BulkOpenFolders rebuild many cards or folders from a
 * few set-based queries. State kept between calls includes the crawl view of this object itself,
 * the indexing language, refresh info from PrepareCardRefreshInfo and a static SQL column list.
 */
using System;
using System.Diagnostics;

using com.dalrilia.openkernel.config;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.log;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.crawlers;

namespace com.dalrilia.server.impl.directory.utils
{
	///	<summary>
	///	This object is a one-stop, central place for crawlers to call for special getCrawler-related methods 
	///	regarding high-performance data movement into the portal. The object contains lots of optimization
	///	that utilize the fact that card storage and indexing comes before taxonomization (information that is
	///	usually not known until the end of a crawl).
	///	</summary>
	/// 	<since>5.0</since>
	public class PTCrawlUtils : PTBase, IPTCrawlUtils
	{
		///	<summary>
		/// 	<code>PT_CS_COUNT_CARDS_IMPORTED</code> is the index of an element in a
		/// 	counter array that holds the number of native cards imported during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_CARDS_IMPORTED = 0;
		///	<summary>
		/// 	<code>PT_CS_COUNT_RECRAWLED_DOCUMENTS</code> is the index of an element in a
		/// 	counter array that holds the number of documents recrawled during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_RECRAWLED_DOCUMENTS = 1;
		///	<summary>
		/// 	<code>PT_CS_COUNT_RECRAWLED_DELETED_DOCUMENTS</code> is the index of an element in a
		/// 	counter array that holds the number of deleted documents recrawled during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_RECRAWLED_DELETED_DOCUMENTS = 2;
		///	<summary>
		/// 	<code>PT_CS_COUNT_RECRAWLED_CARDS</code> is the index of an element in a
		/// 	counter array that holds the number of cards recrawled during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_RECRAWLED_CARDS = 3;
		///	<summary>
		/// 	<code>PT_CS_COUNT_REJECTED_DOCUMENTS</code> is the index of an element in a
		/// 	counter array that holds the number of documents that did not match any filter 
		/// 	requirements during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_REJECTED_DOCUMENTS = 4;
		///	<summary>
		/// 	<code>PT_CS_COUNT_PREVIOUSLY_REJECTED_DOCUMENTS</code> is the index of an element in a
		/// 	counter array that holds the number of documents that did not match any filter 
		/// 	requirements during a previous crawl and were hence in the ignore-future-documents-with-similar-paths
		/// 	cache.
		/// </summary>
		public const int PT_CS_COUNT_PREVIOUSLY_REJECTED_DOCUMENTS = 5;
		///	<summary>
		/// 	<code>PT_CS_COUNT_DOCUMENT_IMPORT_ERRORS</code> is the index of an element in a
		/// 	counter array that holds the number of documents that could not not be imported 
		/// 	into the portal during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_DOCUMENT_IMPORT_ERRORS = 6;
		///	<summary>
		/// 	<code>PT_CS_COUNT_CARD_STORE_ERRORS</code> is the index of an element in a
		/// 	counter array that holds the number of cards that could not not be stored in the portal
		/// 	database during a crawl crawl.
		/// </summary>
		public const int PT_CS_COUNT_CARD_STORE_ERRORS = 7;
		///	<summary>
		/// 	<code>PT_CS_COUNT_NODES_ENQUEUED</code> is the index of an element in a
		/// 	counter array that holds the number of Weblink child links and URL discovery
		/// 	folder child links added to the crawl queue during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_NODES_ENQUEUED = 8;
		///	<summary>
		/// 	<code>PT_CS_COUNT_FOLDERS_NEWLY_MIRRORED</code> is the index of an element in a
		/// 	counter array that holds the number of Discovery folders created during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_FOLDERS_NEWLY_MIRRORED = 9;
		///	<summary>
		/// 	<code>PT_CS_COUNT_CARDS_SUBMITTED</code> is the index of an element in a
		/// 	counter array that holds the number of cards submitted by the crawler to a 
		/// 	PTCardBulkSubmit object. Different from PT_CS_COUNT_CARDS_IMPORTED which
		/// 	generally holds a smaller number.
		/// </summary>
		public const int PT_CS_COUNT_CARDS_SUBMITTED = 10;
		///	<summary>
		/// 	<code>PT_CS_COUNT_BULK_IMPORTS</code> is the index of an element in a
		/// 	counter array that holds the number of times the PTCardBulkSubmit's commit method
		/// 	was called during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_BULK_IMPORTS = 11;
		///	<summary>
		/// 	<code>PT_CS_COUNT_RECRAWLED_FOLDERS</code> is the index of an element in a
		/// 	counter array that holds the number of Discovery Folders recrawled during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_RECRAWLED_FOLDERS = 12;
		///	<summary>
		/// 	<code>PT_CS_COUNT_CRAWLER_DELETED_FOLDERS</code> is the index of an element in a
		/// 	counter array that holds the number of UDF folders delete by the crawler/dirnav-rule
		/// 	because the documents were delete (and card deletion is off) during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_CRAWLER_DELETED_FOLDERS = 13;
		///	<summary>
		/// 	<code>PT_CS_COUNT_CRAWLER_FOLDER_DELETE_FAILURES</code> is the index of an element in a
		/// 	counter array that holds the number of times a crawler failed to delete a UDF 
		/// 	folder that the documents were deleted (and card deletion is off) during a 
		/// 	crawl.
		/// </summary>
		public const int PT_CS_COUNT_CRAWLER_FOLDER_DELETE_FAILURES = 14;
		///	<summary>
		/// 	<code>PT_CS_COUNT_TOTAL_COUNTERS</code> is the number of crawler counter
		/// 	elements in a counter array during a crawl.
		/// </summary>
		public const int PT_CS_COUNT_TOTAL_COUNTERS = 15;

        /// <summary>
        /// Comma-separated folder column list for the QUERY_FOLDER_ROW query, built on first use by
        /// BulkOpenFolders under GetSynchronizeLock and then shared by every instance because the
        /// field is static.
        /// </summary>
        private static string sqlBulkOpenFolders_Props;

		public const string CRAWLERS_CONFIG_TYPE = "http://www.dalrilia.com/config/component/types/crawlers";
		public const string SEARCH_CONFIG_TYPE = "http://www.dalrilia.com/config/component/types/search";
        /// <summary>
        /// Setting key read in StoreCardsCompletely for the timeout passed to the profile indexer's
        /// CommitAll; DEFAULT_SEARCHABLE_TIMEOUT is the fallback value handed to getSettingValue
        /// with it.
        /// </summary>
        public const string SEARCHABLE_TIMEOUT = "crawlers:searchable-timeout";
		protected const int DEFAULT_SEARCHABLE_TIMEOUT = 600;

		/// <summary>
		/// Low 12 bits of a card's class word (4095 has bits 0 to 11 set); the card class values
		/// below start at 4096 so they stay clear of these bits.
		/// </summary>
		public const int ITEM_USEDBYBULKSUBMIT_MASK = 4095;

		/// <summary>
		/// The five card classes are 4096 times 1 to 5 and all lie within the bits that 28672
		/// selects, so a class is a value inside the mask rather than a set of independent bits:
		/// ITEM_NEWLYTAXONOMIZED_CARD, 12288, equals ITEM_TAXONOMIZED_CARD plus
		/// ITEM_UNTAXONOMIZED_CARD.
		/// </summary>
		public const int ITEM_CARDCLASS_MASK = 28672;				// mask including ITEM_TAXONOMIZED_CARD -> ITEM_FAILED_CARD
		public const int ITEM_TAXONOMIZED_CARD = 4096;				// card has already been taxonomized. Expects only an index updation
		public const int ITEM_UNTAXONOMIZED_CARD = 8192;			// card is previously unknown. Expects index updation and taxonomization
		public const int ITEM_NEWLYTAXONOMIZED_CARD = 12288;		// card has been crawled fresh and index updation is successful. Expects taxonomization.
		public const int ITEM_EXISTINGUNTAXONOMIZED_CARD = 16384;	// card has already been indexed. Expects taxonomization.
		public const int ITEM_FAILED_CARD = 20480;					// card has failed store or index update.

		/// <summary>
		/// The rejection result is a single bit above the class field, so it is tracked apart from
		/// the class; choosers built on this mask pick rejected cards, and their invert() is used
		/// below to pick all the others.
		/// </summary>
		public const int ITEM_TAXRESULT_MASK = ITEM_REJECTED_CARD;	
		public const int ITEM_REJECTED_CARD = 32768;				// card taxonomized but rejected.

		/// <summary>
		/// Cards carrying this bit keep their stored description when the index returns a summary;
		/// StoreCardsCompletely sets it on cards whose content is not indexed.
		/// </summary>
		public const int ITEM_DONTOVERRIDEDESC_MASK =  ITEM_DONTOVERRIDEDESC_CARD;
		public const int ITEM_DONTOVERRIDEDESC_CARD =  65536;        // card's index description must not be modified.

		// error codes
		private const int HRESULT_FAIL = unchecked((int)0x80004005);
		private const int HRESULT_UNEXPECTED = unchecked((int)0x8000FFFF);
		private const int HRESULT_INDEX_SERVER_UNAVAILABLE = unchecked((int)0x80044303);

		// card settings
		private const int SETTING_INDEX_FAILED = 2;
		/// <summary>
		/// Keys into the card's settings bag, read with GetCardSettingsAs... and written with
		/// SetCardSettings; SETTING_CREATOR_CARD_FLAGS holds the FLAG_ bit set declared below.
		/// </summary>
		private const int SETTING_FOLDER_IDS = 3;
		private const int SETTING_INHERIT_FOLDER_ACL = 4;
		private const int SETTING_KEEP_MULTI_FOLDER = 5;
		private const int SETTING_FORCE_INDEX = 6;
		private const int SETTING_NOT_FULLTEXT_INDEXABLE = 7;
		private const int SETTING_INDEX_CONTENT = 8;
		private const int SETTING_DEFAULT_URL = 9;
		private const int SETTING_SUGGEST_EXTENSION = 10;
		private const int SETTING_SKIP_INDEX = 15;
		private const int SETTING_DOC_XML = 16;
		private const int SETTING_EXISTING_CARD = 17;
		private const int SETTING_SUBMIT_WITH_INDEXING = 100;
		private const int SETTING_CREATOR_CARD_FLAGS = 199;

		// creator card flags
		private const int FLAG_NEW_CARD = 1;
		/// <summary>
		/// Creator flags are single bits and are combined; StoreCardsInDB tests cardFlags &amp; 44,
		/// which is FLAG_REIMPORT | FLAG_RESORT | FLAG_EXISTING (4 + 8 + 32).
		/// </summary>
		private const int FLAG_REJECTED_OR_EMPTY = 2;
		private const int FLAG_REIMPORT = 4;
		private const int FLAG_RESORT = 8;
		private const int FLAG_PRESORTED = 16;
		private const int FLAG_EXISTING = 32;

		// server context settings
		private const int CONTEXT_SETTING_RENAME_ON_CONFLICT = 1;
		private const int CONTEXT_SETTING_REMEMBER_CLASSIFICATION = 1;
		private const int CONTEXT_SETTING_ACL_CLEARED = 3;

		private const int OBJECT_TYPE_CARD = 18;

		// card indexing status
		private const int INDEX_STATUS_CURRENT = 0;
		/// <summary>
		/// Indexing-status values written per card: CURRENT after a successful store or index
		/// update, DIRTY when the card still has to be indexed and CLEAN when it does not.
		/// </summary>
		private const int INDEX_STATUS_CLEAN = 1;
		private const int INDEX_STATUS_DIRTY = 4;

		// bulk submit errors
		private const int SUBMIT_ERROR_INDEXING = 2;
		/// <summary>
		/// Error kinds passed to PTCardBulkSubmitResult.SetError; SubmitSingleCard chooses
		/// SUBMIT_ERROR_INDEXING only when the failure happened inside FullySerializeCards.
		/// </summary>
		private const int SUBMIT_ERROR_OTHER = 4;

		/// <summary>
		/// Entry types for PTAccessList.Add; BulkOpenCards tells them apart by the sign of the
		/// stored GroupID.
		/// </summary>
		private const int ACL_ENTRY_GROUP = 1;
		private const int ACL_ENTRY_USER = 2;

		private const int CARD_OPEN_ACCESS_LEVEL = 1;
		/// <summary>
		/// BulkOpenFolders returns only folders whose highest access level for the current user
		/// reaches this value.
		/// </summary>
		private const int FOLDER_MIN_READ_ACCESS_LEVEL = 7;
		/// <summary>
		/// Applied with PTAccessList.SetMaxAccessLevel to a card ACL before it is inserted.
		/// </summary>
		private const int CARD_OWNER_ACCESS_LEVEL = 15;

		/// <summary>
		/// Link types for card-to-folder references in StoreNewCardInDB; folders from the second
		/// culled list get the secondary type only when the card keeps multiple folders.
		/// </summary>
		private const int CARD_LINK_PRIMARY = 1;
		private const int CARD_LINK_SECONDARY = 2;

		private const int PROP_ID_CREATED = 104;
		private const int PROP_ID_CRAWLER = 109;
		/// <summary>
		/// Folder schema property IDs that BulkOpenFolders leaves out both when building the column
		/// list and when reading rows, so the two loops stay aligned.
		/// </summary>
		private const int FOLDER_PROP_ID_CHILDCOUNT = 33554432;
		private const int FOLDER_PROP_ID_OWNER = 8192;

		/// <summary>
		/// Card XML is split across this many columns, Properties1 to Properties4, which
		/// BulkOpenCards concatenates in order.
		/// </summary>
		private const int NUMBER_OF_PROPERTY_COLUMNS = 4;
		/// <summary>
		/// Upper length for generated card names in AppendSuffixToName.
		/// </summary>
		private const int CARD_NAME_MAX_LENGTH = 255;

		private const int INDEXER_SETTING_LANGUAGE = 5;
		private const int SORT_MODE_BROAD = 2;
		/// <summary>
		/// Taxonomist settings bit; when set, TaxonomizeList sends cards that get no folders to an
		/// unclassified folder instead of rejecting them.
		/// </summary>
		private const int TAXONOMIST_ALLOW_UNCLASSIFIED = 16;
		private const int CACHE_DOCUMENT_TYPE_BY_ID = 37;
		private const int CONFIG_PARAM_INDEXING_LANGUAGE = 39;
		/// <summary>
		/// Index result code that UpdateDatabaseForIndexFailuresAndDescriptions treats like success
		/// when updating descriptions.
		/// </summary>
		private const int SEARCH_RESULT_SYSTEM_ERROR = 3;
		private const int SEARCH_STATUS_NOT_FULLTEXT_INDEXABLE = 1;

		/// <summary>
		/// Trace levels passed to JobLogMsg by LogLow, LogMed and LogHi.
		/// </summary>
		private const int JOB_TRACE_LOW = 0;
		private const int JOB_TRACE_MED = 1;
		private const int JOB_TRACE_HIGH = 2;

		private const string COLUMN_OBJECT_ID = "ObjectID";
		private const string COLUMN_GROUP_ID = "GroupID";
		private const string COLUMN_ACCESS_LEVEL = "AccessLevel";
		private const string COLUMN_PROPERTIES_PREFIX = "Properties";
		/// <summary>
		/// Key of the document-location property whose string value identifies the document; it is
		/// logged and hashed with CRC64 for rejected-document records and PTInternalCardInfo rows.
		/// </summary>
		private const string DOCUMENT_LOCATION_KEY = "PTC_UNIQUE";
		private const string PROP_NAME_KEY = "Name";
		private const string PROP_NUM_PARENTS_KEY = "NumParents";
		private const string PROP_ACCESS_LEVEL_KEY = "AccessLevel";

        /// <summary>
        /// m_session is the public session obtained from m_internalSession in the constructor; both
        /// stay fixed for the object's life.
        /// </summary>
        protected IPTSession m_session;
		protected InternalSession m_internalSession;
		/// <summary>
		/// Set by PrepareCardRefreshInfo; while it is null, InsertCardInternalInfo writes no
		/// refresh or expiration columns and CheckLinkOnly 0.
		/// </summary>
		protected PTCardRefreshInfo m_refreshInfo;
		/// <summary>
		/// Language handed to every indexer created in StoreCardsCompletely; it starts from the
		/// server config and OverrideDefaultIndexingLanguage can replace it.
		/// </summary>
		protected string m_indexingLanguage;
		protected string lastSearchTransactionID;
        private OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCrawlUtils));
        #region IPTCrawlUtils Members

        #region Crawl, CreateCardBulkSubmit

        /// <summary>
        /// This object viewed as an IPTCrawlInfo, or null when the runtime type does not implement
        /// it; null switches off crawl counters, makes Crawl() raise an error, makes
        /// AssignObjectIDs lock new cards and makes GetDataSourceProviderCLSID return an empty
        /// string.
        /// </summary>
        private IPTCrawlInfo m_crawl = null;
		public PTCrawlUtils(InternalSession internalSession)
		{
			try
			{
				// The double cast throws InvalidCastException when this instance is not an
				// IPTCrawlInfo; the catch leaves m_crawl null, so the same class serves crawl and
				// non-crawl callers.
				m_crawl = (IPTCrawlInfo)(object)this;
			}
			catch (Exception)
			{ //This will catch the case we're not a IPTCrawlInfo
			}
			m_internalSession = internalSession;
			m_session = internalSession.GetSession();
			// The default indexing language comes from the server config;
			// OverrideDefaultIndexingLanguage can replace it later.
			m_indexingLanguage = (string)m_internalSession.GetServerConfigParameter(CONFIG_PARAM_INDEXING_LANGUAGE);
		}

		/// <summary>
		/// Returns the crawl or raises an error through ThrowException; methods that need crawler
		/// data, such as ActOnRejectedCards, TaxonomizeList and AddRejectedDocument, call this
		/// instead of reading m_crawl directly.
		/// </summary>
		public virtual IPTCrawlInfo Crawl()
		{
			if (m_crawl == null) 
			{
				ThrowException("PTCrawlUtils requires a crawl for this operation", HRESULT_FAIL);		
			}
			return m_crawl;
		}

		public virtual InternalSession GetInternalSession()
		{
			return m_internalSession;
		}

		/// <summary>
		/// The bulk submitter is built around this object and the given byte limit.
		/// </summary>
		public virtual IPTCardBulkSubmit CreateCardBulkSubmit(int bytesLimit)
		{
			return new PTCardBulkSubmit(this, bytesLimit);
		}
		#endregion

		#region SubmitSingleCard, BulkOpenCards, BulkOpenFolders

        /// <summary>
        /// Stores one card and reports the outcome in a PTCardBulkSubmitResult instead of throwing:
        /// any exception inside is logged and recorded with SetError. IDs are assigned before URLs
        /// because CompleteDocURLs embeds the object ID in the URL.
        /// </summary>
        public virtual PTCardBulkSubmitResult SubmitSingleCard(IPTCard card)
        {
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.SubmitSingleCard");

                // Set only around FullySerializeCards so the catch can report
                // SUBMIT_ERROR_INDEXING for failures during indexing and SUBMIT_ERROR_OTHER for
                // everything else.
                bool indexing = false;

                PTCardBulkSubmitResult result = new PTCardBulkSubmitResult();

                try
                {
                    // One ID is requested for the single card; AssignObjectIDs applies it only if
                    // the card's object ID is still 0.
                    IPTCard[] cards = new IPTCard[1] {card};

                    // Assign a new objid if needed
                    AssignObjectIDs(cards, 1);

                    // Create urls for cards that want them.
                    CompleteDocURLs(cards);

                    // If there's no store hook, and if this is publishing with virus scan off, we will do it all in db
                    if (card.GetCardSettingsAsInt(SETTING_SUBMIT_WITH_INDEXING) == 0)
                    {
                        // Database-only route: the card is stored without indexing, and its status
                        // row is then set so the indexing state is known.
                        StoreSingleCardInDB(card, result);
                        // StoreSingleCardInDB sets numCardsSuccessfullyStored to 1 only when the
                        // store did not class the card ITEM_FAILED_CARD.
                        if (1 == result.numCardsSuccessfullyStored)
                        {
                            IOKDBTransaction transIfAny = null;

                            try
                            {
                                transIfAny = InternalSession.GetDatabaseService().CreatePTTransaction();
                                transIfAny.Begin();

                                // A card flagged FLAG_EXISTING (StoreCardsInDB adds that flag on
                                // its update path) is marked CLEAN unless SETTING_FORCE_INDEX is
                                // set; new and forced cards are marked DIRTY. E.g. flags 32 with
                                // no force give CLEAN. This overwrites any DIRTY status
                                // StoreSingleCardInDB set for SETTING_INDEX_FAILED.
                                int flags = card.GetCardSettingsAsInt(SETTING_CREATOR_CARD_FLAGS);
                                bool mayBeIndexedToo = ((flags & FLAG_EXISTING) == 0) ||
                                                        (0 != card.GetCardSettingsAsInt(SETTING_FORCE_INDEX));

                                PTCatalog.UpdateIndexingStatus(m_internalSession, OBJECT_TYPE_CARD, ((IPTServerContext)card).GetObjectID(),
                                                                (mayBeIndexedToo ? INDEX_STATUS_DIRTY : INDEX_STATUS_CLEAN),
                                                                transIfAny);

                                transIfAny.Commit();
                            }
                            catch (XPException e)
                            {
                                logger.Warn(e, "SubmitSingleCard(): failure when marking card {0} as dirty",
                                    card.GetName());
                                if (transIfAny != null)
                                {
                                    try
                                    {
                                        transIfAny.Abort();
                                        logger.Warn(e, "SubmitSingleCard(): Transaction aborting");
                                    }
                                    catch (XPException ee)
                                    {
                                        logger.Warn(ee, "SubmitSingleCard(): : Transaction was not properly aborted");
                                    }
                                }
                                // Whatever ThrowException raises here is caught by the outer catch
                                // below and recorded as SUBMIT_ERROR_OTHER, since indexing is
                                // still false.
                                ThrowException(e, "SubmitSingleCard: failure when marking card as dirty in PTCardStatus",
                                    HRESULT_FAIL);
                            }
                        }
                    }
                    else
                    {
                        indexing = true;
                        // Full route: FullySerializeCards returns the number of cards with index
                        // problems, which is reported as the full-text failure count.
                        result.numCardsWithFullTextIndexingFailure = FullySerializeCards(cards);
                        indexing = false;

                        // Non-rejected cards are set to INDEX_STATUS_CURRENT and counted; that
                        // count sizes the ID array FillSuccessfulResults fills, so these two calls
                        // must stay in this order.
                        result.numCardsSuccessfullyStored = UpdateIndexingStatus(cards);
                        FillSuccessfulResults(cards, result);
                    }
                }
                catch (Exception ex)
                {
                    LogHiErr("Exception caught in SubmitSingleCard" + ex);

                    result.SetError(indexing ? SUBMIT_ERROR_INDEXING : SUBMIT_ERROR_OTHER,
                                    "error committing single card", ex);
                }

                return result;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.SubmitSingleCard");
            }
        }


		/// <summary>
		/// Opens many cards with three set-based queries (card rows, XML chunks, ACL rows) instead
		/// of one query set per card, then merges them by walking the result sets side by side. A
		/// null ID array gives an empty result.
		/// </summary>
		public virtual PTBulkOpenCardsResult[] BulkOpenCards(IPTCatalog catalog, int[] cardIDs, bool skipUnviewableCards)
		{
			if (cardIDs == null)
			{
				return new PTBulkOpenCardsResult[0];
			}
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.BulkOpenCards");

                // Sorting changes the caller's array in place; the merge below only works if each
                // query returns its rows in ascending ObjectID order.
                XPArray.Sort(cardIDs);

                // Builds one placeholder per ID, for example "?,?,?" for three IDs, and the same
                // list is substituted into all three queries before the IDs are bound at indexes 0
                // upward.
                XPStringBuilder objIDListBuilder = new XPStringBuilder("?");
                int j = 1;
                while (j < cardIDs.Length)
                {
                    objIDListBuilder.Append(",?");
                    j++;
                }

                string query = DirPkgSQL.GetQuery("QUERY_CARD_ROWS");
                string replaceQuery = Global.ReplaceTokens(query, objIDListBuilder.ToString());
                IOKDBCursor cardRowsCursor = InternalSession.GetDatabaseService().CreatePTCursor(replaceQuery);
                for (j = 0; j < cardIDs.Length; j++)
                {
                    cardRowsCursor.SetInt(j, cardIDs[j]);
                }

                IOKDBResultSet cardRows = cardRowsCursor.Open(-1);

                query = DirPkgSQL.GetQuery("QUERY_CARD_XML");
                replaceQuery = Global.ReplaceTokens(query, objIDListBuilder.ToString());
                IOKDBCursor cardXmlsCursor = InternalSession.GetDatabaseService().CreatePTCursor(replaceQuery);
                for (j = 0; j < cardIDs.Length; j++)
                {
                    cardXmlsCursor.SetInt(j, cardIDs[j]);
                }

                IOKDBResultSet cardXmls = cardXmlsCursor.Open(-1);

                query = DirPkgSQL.GetQuery("QUERY_CARD_ACLS");
                replaceQuery = Global.ReplaceTokens(query, objIDListBuilder.ToString());
                IOKDBCursor cardAclsCursor = InternalSession.GetDatabaseService().CreatePTCursor(replaceQuery);
                for (j = 0; j < cardIDs.Length; j++)
                {
                    cardAclsCursor.SetInt(j, cardIDs[j]);
                }

                IOKDBResultSet cardAcls = cardAclsCursor.Open(-1);

                XPArrayList resultsList = new XPArrayList();

                // Positions in the XML and ACL result sets; they only move forward, so each row is
                // visited once across all cards.
                int xmlRowPos = 0;
                int aclRowPos = 0;
                int numCardRows = cardRows.GetNumRows();
                for (int i = 0; i < numCardRows; i++)
                {
                    IOKDBRow cardRow = cardRows.GetRow(i);
                    int lastCardID = cardRow.GetInt(COLUMN_OBJECT_ID);
                    XPStringBuilder combinedXML = new XPStringBuilder();
                    // Rows for smaller IDs are passed over, rows for this card are consumed, and
                    // the loop stops at the first larger ID, leaving xmlRowPos there for the next
                    // card.
                    for (; xmlRowPos < cardXmls.GetNumRows(); xmlRowPos++)
                    {
                        IOKDBRow cardXmlRow = cardXmls.GetRow(xmlRowPos);
                        if (cardXmlRow.GetInt(COLUMN_OBJECT_ID) > lastCardID)
                        {
                            break;
                        }
                        if (cardXmlRow.GetInt(COLUMN_OBJECT_ID) == lastCardID)
                        {
                            // A card's XML can span Properties1 to Properties4 in one row; chunks
                            // are appended until the first null column.
                            for (int kk = 1; kk <= NUMBER_OF_PROPERTY_COLUMNS; kk++)
                            {
                                string s = cardXmlRow.GetString(COLUMN_PROPERTIES_PREFIX + kk);
                                if (null == s)
                                {
                                    break;
                                }
                                combinedXML.Append(s);
                            }
                        }
                    }

                    IPTAccessList cardAcl = new PTAccessList();
                    for (; aclRowPos < cardAcls.GetNumRows(); aclRowPos++)
                    {
                        IOKDBRow cardAclRow = cardAcls.GetRow(aclRowPos);
                        if (cardAclRow.GetInt(COLUMN_OBJECT_ID) > lastCardID)
                        {
                            break;
                        }
                        if (cardAclRow.GetInt(COLUMN_OBJECT_ID) == lastCardID)
                        {
                            // A negative GroupID stands for a group entry: -5 becomes group 5,
                            // while 12 stays user 12.
                            int id = cardAclRow.GetInt(COLUMN_GROUP_ID);
                            int type = ACL_ENTRY_USER;
                            int accessLevel = cardAclRow.GetInt(COLUMN_ACCESS_LEVEL);
                            if (id < 0)
                            {
                                type = ACL_ENTRY_GROUP;
                                id = -id;
                            }
                            cardAcl.Add(type, id, accessLevel, "", -1, false);
                        }
                    }

                    // Every opened card is expected to have at least one ACL row.
                    OpenCode.Assert(cardAcl.GetCount() > 0);

                    IPTAccessList catalogConfiguredCardAcl =
                        PTCatalog.QueryBrowseACL(m_internalSession, lastCardID);

                    // With skipUnviewableCards false every card row is kept; with it true a card
                    // is kept only when both its own ACL and the catalog browse ACL have entries.
                    if (!skipUnviewableCards || (catalogConfiguredCardAcl.GetCount() > 0 && cardAcl.GetCount() > 0))
                    {
                        IXPPropertyBag combo = PortalObjectsFactory.CreatePropertyBag();
                        // Cards with no XML rows load from an empty bag plus the card-row columns
                        // written next; XML that fails to parse raises an error for the whole
                        // call.
                        if (0 != combinedXML.GetLength())
                        {
                            try
                            {
                                combo.LoadFromXML(combinedXML.ToString());
                            }
                            catch (Exception e)
                            {
                                ThrowException(e,
                                    "Error parsing XML for card " + lastCardID, HRESULT_FAIL);
                            }
                        }

                        // Columns from the card row go into the same bag, so Load sees XML and row
                        // properties together.
                        PTCatalog.InternalReadCardRow(cardRow, lastCardID, combo);

                        // The card is opened at CARD_OPEN_ACCESS_LEVEL with the ACL assembled
                        // above.
                        IPTCard card = new PTCard(m_internalSession, (PTCatalog) catalog, CARD_OPEN_ACCESS_LEVEL,
                                                    cardAcl);
                        IPTPersist cardPersist = (IPTPersist) card;
                        cardPersist.Load(combo);

                        PTBulkOpenCardsResult res = new PTBulkOpenCardsResult();
                        res.cardID = lastCardID;
                        res.card = card;
                        res.propertyValues = card.GetPropertyValues();
                        res.cardACL = cardAcl;
                        res.catalogACL = catalogConfiguredCardAcl;
                        res.approvedInAtLeastOneFolder = false;
                        resultsList.Add(res);
                    }
                }

                // Copies the kept results into a typed array in card-row order.
                PTBulkOpenCardsResult[] results = new PTBulkOpenCardsResult[resultsList.GetSize()];
                for (j = 0; j < results.Length; j++)
                {
                    results[j] = (PTBulkOpenCardsResult) resultsList.GetElement(j);
                }

                return results;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.BulkOpenCards");
            }
		}

		/// <summary>
		/// Opens many folders with one query that may return several consecutive rows per folder
		/// for the current user; those rows collapse to the highest access level, and only folders
		/// at FOLDER_MIN_READ_ACCESS_LEVEL or above are returned. A null ID array gives an empty
		/// result.
		/// </summary>
		public virtual PTBulkOpenFoldersResult[] BulkOpenFolders(IPTCatalog catalog, int[] folderIDs) 
		{
			if (folderIDs == null)
			{
				return new PTBulkOpenFoldersResult[0];
			}
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.BulkOpenFolders");

			    XPArray.Sort(folderIDs);

			    // ok now we want to convert the input array into a list of integers for use
			    // in folder ids.
			    XPStringBuilder objIDListBuilder = new XPStringBuilder("?");
			    int j = 1;
			    while (j < folderIDs.Length) 
			    {
				    objIDListBuilder.Append(",?");
				    j++;
			    }

			    // The current user's ID is bound after all folder IDs, as the last query
			    // parameter.
			    int userID = m_session.GetSessionInfo().GetCurrentUserID();
			    PTCatalog.CatalogObjPropInfo[] colInfos = PTCatalog.GetFolderSchema();

                // The static column list is built at most once; the lock keeps two threads from
                // both appending to it.
                lock (GetSynchronizeLock())
                {
                    if (sqlBulkOpenFolders_Props == null)
                    {
				        for (int i = 0; i < colInfos.Length; i++)
				        {
					        if (FOLDER_PROP_ID_CHILDCOUNT == colInfos[i].nPropID)
					        {
						        continue; //this was synthetically selected above. We simply cannot ignore it.
					        }
					        if (FOLDER_PROP_ID_OWNER == colInfos[i].nPropID)
					        {
						        continue;	
					        }
					        XPStringBuilder value = new XPStringBuilder();

					        // A string property stored across several columns expands to numbered
					        // columns: column Title with nColumns 3 gives "Title1, Title2,
					        // Title3".
					        if (typeof (string) == colInfos[i].vtPropType && colInfos[i].nColumns > 1)
					        {
						        String column = colInfos[i].strTableColumn;
						        value.Append(column).Append(1);
						        for (j = 2; j <= colInfos[i].nColumns; j++)
						        {
							        value.Append(", ").Append(column).Append(j);
						        }
					        }
					        else
					        {
						        value.Append(colInfos[i].strTableColumn);
					        }
					        // The first column starts the list and later ones are joined with ",
					        // ".
					        if (null == sqlBulkOpenFolders_Props)
					        {
						        sqlBulkOpenFolders_Props = value.ToString();
					        }
					        else
					        {
						        sqlBulkOpenFolders_Props = sqlBulkOpenFolders_Props + ", " + value.ToString();
					        }
				        }
                    }
                }

			    String sql = DirPkgSQL.GetQuery("QUERY_FOLDER_ROW");
			    // Both the column list and the placeholder list are substituted into the query
			    // template.
			    String sql2 = Global.ReplaceTokens(sql, sqlBulkOpenFolders_Props, objIDListBuilder.ToString());

			    IOKDBCursor folderCursor = InternalSession.GetDatabaseService().CreatePTCursor(sql2);

			    for (j = 0; j < folderIDs.Length; j++)
			    {
				    folderCursor.SetInt(j, folderIDs[j]);
			    }
				folderCursor.SetInt(folderIDs.Length,userID);

			    IOKDBResultSet results = folderCursor.Open(-1);
			    int numResults = results.GetNumRows();
			    XPArrayList folderResults = new XPArrayList();

                for (int i = 0; i < numResults; i++)
                {
                    IOKDBRow row = results.GetRow(i);
                    int folderID = row.GetInt(COLUMN_OBJECT_ID);

                    IXPPropertyBag folderPropBag 
						= PortalObjectsFactory.CreatePropertyBag();
					j = 0;

					// Walks the schema in the same order and with the same skips as the column
					// list, writing each non-null single-column value, or the joined multi-column
					// string, into the bag under its property name.
					while (j < colInfos.Length) 
					{
						if (FOLDER_PROP_ID_CHILDCOUNT == colInfos[j].nPropID)
						{
							j++;
							continue; //this was synthetically selected above. We simply cannot ignore it.

						}
						if (FOLDER_PROP_ID_OWNER == colInfos[j].nPropID)
						{
							j++;
							continue;	
						}
						if (1 == colInfos[j].nColumns) 
						{
							Object value = row.GetColumn(colInfos[j].strDBColumn);
							if (null == value)
							{
								j++;
								continue;
							}
							folderPropBag.Write(colInfos[j].strPropName, value);
						}
						else
						{
							OpenCode.Assert(typeof (String) == colInfos[j].vtPropType);
							XPStringBuilder value = new XPStringBuilder();
							// Multi-column strings are joined in column order until the first null
							// part; an empty result writes nothing.
							for (int k = 1; k <= colInfos[j].nColumns; k++)
							{
								String prop = colInfos[j].strDBColumn + k;
								String val = row.GetString(prop);
								if (null != val) 
								{
									value.Append(val);
								}
								else
								{
									break;
								}
							}
							if (0 != value.GetLength())
							{
								folderPropBag.Write(colInfos[j].strPropName, value.ToString());
							}
						}
						j++;
					}

					// Collapses this folder's consecutive rows: i advances while the ObjectID
					// matches and accessLevel keeps the maximum, starting from 1. On reaching
					// another folder's row i steps back one so the outer i++ lands on it; e.g.
					// rows 10, 10, 11 with levels 3 and 7 give folder 10 level 7 and resume at
					// folder 11.
					int accessLevel = 1;
					while (true)
					{
						int curAccessLevel = row.GetInt("accesslevel");
						if (curAccessLevel > accessLevel)
						{
							accessLevel = curAccessLevel;
						};
						i++;
						if (i == numResults)
						{
							break;
						};
						row = results.GetRow(i);
						if (folderID != row.GetInt(COLUMN_OBJECT_ID))
						{
							i--;
							break;
						}
					}
					// The combined level is written to the bag before Load and also passed to the
					// PTFolder constructor.
					folderPropBag.Write(PROP_ACCESS_LEVEL_KEY, accessLevel);

					if (accessLevel >= FOLDER_MIN_READ_ACCESS_LEVEL)
					{
						IPTFolder openedFolder = new PTFolder(m_internalSession, (PTCatalog) catalog, accessLevel, null, 0);
						IPTPersist folderPersist = (IPTPersist) openedFolder;
                        IPTServerContext folderAsSContext = (IPTServerContext) folderPersist;
						folderAsSContext.SetObjectID(folderID);

						folderPersist.Load(folderPropBag);
						PTBulkOpenFoldersResult folder = new PTBulkOpenFoldersResult();
						folder.folderID = folderID;
						folder.folder = openedFolder;

						// The ACL reported is whatever the folder holds after Load.
						folder.folderACL = folderAsSContext.GetACL();

						folderResults.Add(folder);
					}
                }
			    int size = folderResults.GetSize();
			    PTBulkOpenFoldersResult[] res = new PTBulkOpenFoldersResult[size];
			    for (j = 0; j < size; j++)
			    {
				    res[j] = (PTBulkOpenFoldersResult) folderResults.GetElement(j);
			    }
			    return res;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.BulkOpenFolders");
            }
		}
		#endregion

		#region AttachDataSourceProvider

		/// <summary>
		/// Attaches the provider to the card's document location, using the accessor CLSID of the
		/// card's document type looked up through the global document-type cache.
		/// </summary>
		public virtual void AttachDataSourceProvider(IPTDataSourceProvider provider, IPTCard card)
		{
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.AttachDataSourceProvider");
			    int docTypeID = card.GetDocumentTypeID();

			    string accessorCLSID = ((PTDocumentTypeCacheEntry)Global.GetCache(CACHE_DOCUMENT_TYPE_BY_ID)
														.FindOrCreateObjectInsecure(docTypeID, GetInternalSession())
														).GetAccessorCLSID();
                provider.AttachToDocument(card.GetDocumentLocation(), accessorCLSID);
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.AttachDataSourceProvider");
            }
		}
		#endregion
		#region Convenience List Converters

		/// <summary>
		/// Converts each element with XPConvert.ToInteger; null in gives null out, and every
		/// element must be convertible.
		/// </summary>
		public virtual int[] XPArrayListToIntArray(XPArrayList xa) 
		{
			if (xa == null) 
			{
				return null;		
			}
			int count = xa.GetSize();
			int[] toRet = new int[count];
			for (int i = 0; i < count; i++)
			{
				toRet[i] = XPConvert.ToInteger(xa.GetElement(i));
			}
			return toRet;
		}

		/// <summary>
		/// Boxes each int into a new list; null in gives null out.
		/// </summary>
		public virtual XPArrayList IntArrayToXPArrayList(int[] ia) 
		{
			if (ia == null) 
			{
				return null;		
			}
			int count = ia.Length;
			XPArrayList toRet = new XPArrayList();
			for (int i = 0; i < count; i++)
			{
				toRet.Add(ia[i]);
			}
			return toRet;
		}

		/// <summary>
		/// Copies elements unconverted; StoreNewCardInDB uses it to turn the object[] of folder IDs
		/// into a list for CullFolders.
		/// </summary>
		public virtual XPArrayList IntegerArrayToXPArrayList(object[] ia) 
		{
			if (ia == null) 
			{
				return null;		
			}
			int count = ia.Length;
			XPArrayList toRet = new XPArrayList();
			for (int i = 0; i < count; i++)
			{
				toRet.Add(ia[i]);
			}
			return toRet;
		}

		/// <summary>
		/// Casts each element to IPTCard, so a list holding anything else throws
		/// InvalidCastException.
		/// </summary>
		public virtual IPTCard[] XPArrayListToCardArray(XPArrayList xa) 
		{
			if (xa == null) 
			{
				return null;		
			}
			int count = xa.GetSize();
			IPTCard[] toRet = new IPTCard[count];
			for (int i = 0; i < count; i++)
			{
				toRet[i] = (IPTCard) xa.GetElement(i);
			}
			return toRet;
		}

		/// <summary>
		/// Maps cards to their object IDs in the same order, for MarkCardsStatus.
		/// </summary>
		public virtual int[] CardArrayToIdArray(IPTCard[] a) 
		{
			if (a == null) 
			{
				return null;		
			}
			int count = a.Length;
			int[] toRet = new int[count];
			for (int i = 0; i < count; i++)
			{
				toRet[i] = ((IPTServerContext)a[i]).GetObjectID();
			}
			return toRet;
		}
		#endregion
		#region MarkCardsStatus, FullySerializeCards

		/// <summary>
		/// Sets one indexing status on all given cards inside a single transaction, so after a
		/// failure and Abort none change; the failure is logged with the last ID attempted and
		/// raised again through ThrowException. Null or empty input does nothing.
		/// </summary>
		public virtual void MarkCardsStatus(int[] cardIDs, int status)
		{
			if (cardIDs == null || cardIDs.Length == 0)
				return;
			IOKDBTransaction trans = null;
			int lastID = 0;
            try
            {
			    try 
			    {
                    PTProfiler.Block.Begin("PTCrawlUtils.MarkCardsStatus");
			        trans = InternalSession.GetDatabaseService().CreatePTTransaction();
				    trans.Begin();
				    for (int i = 0; i < cardIDs.Length; i++)
				    {
					    // Held outside the loop so the catch can report which card was being
					    // updated when the failure occurred.
					    lastID = cardIDs[i];
                        PTCatalog.UpdateIndexingStatus(m_internalSession, OBJECT_TYPE_CARD,
							                            cardIDs[i], status, trans);
				    }
				    trans.Commit();
			    }
			    catch (Exception e)
			    {
				    logger.Warn(e, "MarkCardsStatus(): Failed while setting status of Card with ID {0} to \"{1}\"",
                        XPConvert.ToString(lastID), XPConvert.ToString(status));
				    if (trans != null)
				    {
					    try 
					    {
						    trans.Abort();
						    logger.Warn(e, "MarkCardsStatusz():  Transaction aborting");
					    }
					    catch (XPException ee)
					    {
						    logger.Warn(ee, " MarkCardsStatus(): Transaction was not properly aborted");
					    }
				    }
				    ThrowException(e, "MarkCardsStatus failed", HRESULT_FAIL);
			    }
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.MarkCardsStatus");
            }
		}

		/// <summary>
		/// Runs the full store-and-index path, then appends every card with the rejected bit to
		/// rejectedCards, which must be non-null whenever cards is. Returns the same failure count
		/// as the other overload.
		/// </summary>
		public virtual int FullySerializeCards(IPTCard[] cards, XPArrayList rejectedCards) 
		{
			int failureCount = FullySerializeCards(cards);
			if (cards != null)
			{
				IPTCardChooser m_rejectionChooser = new PTCardChooser(ITEM_TAXRESULT_MASK);
				for (int i = 0; i < cards.Length; i++) 
				{
					if (m_rejectionChooser.match(cards[i])) 
					{
						rejectedCards.Add(cards[i]);
					}
				}
			}
            return failureCount;
        }

		
		/// <summary>
		/// Wraps StoreCardsCompletely: each failure bumps counter index 7, the value of
		/// PT_CS_COUNT_CARD_STORE_ERRORS, and temp index files are deleted before any captured
		/// XPException is raised again.
		/// </summary>
		public virtual int FullySerializeCards(IPTCard[] cards) 
		{
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.FullySerializeCards");
			    Exception handledException = null;
			    int failureCount = 0;

			    try
			    {
				    failureCount = StoreCardsCompletely(cards);
				    // Without a crawl there are no counters to update.
				    if (null != m_crawl)
				    {
					    for (int i = 0; i < failureCount; i++)
					    {
						    m_crawl.IncrementCounter(7);
					    }
				    }
			    }
			    catch(XPException e)
			    {
					// Only XPException is held back until after cleanup; any other exception
					// leaves at once and skips temp-file deletion.
					handledException = e;
			    }

			    // The crawler manager's config decides whether temp index files are deleted; when
			    // it says yes, Delete(true) is called on every card's file.
			    IPTCrawlerConfig config = ((IPTCrawlerManager)(object)m_session.GetCrawlers()).GetCrawlerConfig();
			    if (config.shouldDeleteTempFiles()) 
			    {
				    for (int i = 0; i < cards.Length; i++) 
				    {
					    IPTTempfile file = (IPTTempfile) cards[i].GetIndexFile();
					    file.Delete(true);
				    }
			    }
			    else
			    {
					logger.Warn("DeleteTempFiles setting in serverconfig.xml is False.  Temporary files are NOT being removed.");
			    }

			    // moved below the file deletion so that we delete temp files even when
			    // handlers fail
			    if (null != handledException)
			    {
				    // ThrowExceptionStatic returns the exception, and it is thrown here.
				    throw ThrowExceptionStatic(handledException, 
					    "Unrecoverable error while commiting bulk card import", 
					    HRESULT_FAIL);
			    }
			    return failureCount;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.FullySerializeCards");
            }
		}

		/// <summary>
		/// Stores and indexes a batch in steps: give each card a class from its creator flags,
		/// store and index cards with known folders while queuing the rest for profiling, commit
		/// both indexers, then taxonomize the remaining cards and store or relink them before
		/// updating the index. Returns the number of cards with index problems; a failed commit
		/// marks all cards DIRTY and counts the whole batch.
		/// </summary>
		public virtual int StoreCardsCompletely(IPTCard[] cards) 
		{
			if (cards == null)
				return 0;

			logger.Debug("FullySerializeCards count=" + cards.Length + " {crawl trace}");

			int nFailures = 0;
			// One chooser over ITEM_CARDCLASS_MASK carries each card's class from step 1 to the
			// later steps; filter and enumerator calls pick cards by that class.
			IPTCardChooser m_rejectionChooser = new PTCardChooser(ITEM_CARDCLASS_MASK);
			IPTCatalog catalog = m_session.GetCatalog();

            // Two indexers with the same language: nonProfileIndexer for cards whose folders are
            // known, profileIndexer for cards indexed as input to the taxonomist's bulk profile.
            IPTIndexer nonProfileIndexer = m_internalSession.GetSession()
											.GetSearchFactory().createIndexer();
			nonProfileIndexer.SetSettings(INDEXER_SETTING_LANGUAGE,
											m_indexingLanguage);
            IPTIndexer profileIndexer = m_internalSession.GetSession()
											.GetSearchFactory().createIndexer();
			profileIndexer.SetSettings(INDEXER_SETTING_LANGUAGE,
											m_indexingLanguage);

			int numTaxonomizedCards = 0;
			int numUnTaxonomizedCards = 0;
			int numExistingUnTaxonomizedCards = 0;

            #region STEP 1 obtain handles to indexer and taxnomist and mark cards as: previously taxonomized, existing cards and new cards

            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.StoreCardsCompletely_STEP_1");
			    for (int i = 0; i < cards.Length; i++)
			    {
				    IPTCard card = cards[i];
				    int docid = ((IPTServerContext)card).GetObjectID();

				    int cardFlags = card.GetCardSettingsAsInt(SETTING_CREATOR_CARD_FLAGS);
				    // REIMPORT marks a card already in the portal, RESORT one to be sorted again,
				    // NEW_CARD a new one and PRESORTED one whose folders are given.
				    bool existingCard = 	(0 != ((cardFlags & FLAG_REIMPORT)));
				    bool alreadyTaxonomized = (0 != ((cardFlags & FLAG_RESORT)));
				    bool newCard = (0 != ((cardFlags & FLAG_NEW_CARD)));
				    bool presorted = (0 != ((cardFlags & FLAG_PRESORTED)));

				    // Cards needing the taxonomist are reimported-and-resorted cards (flags 4 + 8)
				    // and new cards without PRESORTED; e.g. flags 17 (NEW_CARD and PRESORTED)
				    // reach the final else and are stored as they are, while flag 8 alone goes to
				    // the re-taxonomization branch.
				    if ((existingCard && alreadyTaxonomized) || (newCard && !presorted))
				    {
					    IPTTaxonomist taxonomist = Crawl().Crawler().GetTaxonomist();

					    // With filters the taxonomy depends on indexing, so the card is queued in
					    // profileIndexer and the bulk profile and classed ITEM_UNTAXONOMIZED_CARD;
					    // without filters it is taxonomized now in memory.
					    if (taxonomist.GetFilterCount() > 0)
					    {
						    LogLow("FullySerializeCards: Adding card to list of cards which will be indexed and taxonomized: " + 
							    card.GetName());
						    m_rejectionChooser.mark(card, ITEM_UNTAXONOMIZED_CARD);
						
						    string filePath = "";
						    // Cards flagged not full-text indexable are indexed with an empty file
						    // path.
						    if (card.GetCardSettingsAsInt(SETTING_NOT_FULLTEXT_INDEXABLE) == 0)
						    {
							    filePath = ((IPTTempfile)card.GetIndexFile()).GetFullPath();
						    }

						    bool bShouldIndex = 
								((card.GetCardSettingsAsInt(SETTING_INDEX_CONTENT) != 0) &&
								 (card.GetCardSettingsAsInt(SETTING_SKIP_INDEX) == 0));

						    bool addedCrawlerProperty = false;
						    // A card without a crawler ID gets a temporary crawler property
						    // holding its owner ID, present only for the IndexCard call and
						    // removed right after so it does not stay on the card.
						    if (card.GetCrawlerID() == 0)
						    {
							    IPTCardPropertyValues propertyValues = card.GetPropertyValues();
							    IPTCardPropertyValue crawlerPropertyValue = propertyValues.Add(PROP_ID_CRAWLER);
							    string id = XPConvert.ToString(((IPTServerContext)card).GetOwnerID());
							    crawlerPropertyValue.SetFieldValue(id);
							    addedCrawlerProperty = true;
						    }
						    // An existing card's old index entry is deleted first; CommitAll runs
						    // deletes before inserts.
						    if (existingCard)
						    {
							    profileIndexer.UnindexCards(new int[] {docid});
						    }
						    profileIndexer.IndexCard(docid, card.GetPropertyValues(), null, null, null, filePath, GetDataSourceProviderCLSID(), bShouldIndex);
						    if (addedCrawlerProperty)
						    {
							    IPTCardPropertyValues propertyValues = card.GetPropertyValues();
							    propertyValues.Remove(PROP_ID_CRAWLER);
						    }
						    taxonomist.AddToBulkProfile(card, GetDataSourceProviderCLSID());
					    }
					    else
					    {
						    // if this is a portal crawler, we can taxonomize "for free" now.  Otherwise
						    // we taxonomize later by crawling the list of cards (which, erm, could be an
						    // i/o hit depending on the data source provider)
						    int[] taxonomicRepresentation = taxonomist.TaxonomizeCard(card);
						    // A null result marks nothing, so the card keeps whatever class bits
						    // it had and no folder IDs are set.
						    if (null != taxonomicRepresentation)
						    {
							    logger.Info("Card ID " + docid + " will be represented in " + taxonomicRepresentation.Length + " folder(s)");
							    // The folder IDs go into SETTING_FOLDER_IDS, where StoreCardsInDB
							    // reads them for the card's folder links.
							    card.SetCardSettings(SETTING_FOLDER_IDS, taxonomicRepresentation);
							    LogLow("FullySerializeCards: Adding card to list of cards taxonomized without filters and ready to be stored: " + 
								    card.GetName());
							    logger.Info("Adding card to profile request");
							    m_rejectionChooser.mark(card, ITEM_TAXONOMIZED_CARD);
						    }
						    else
						    {
							    logger.Info("Card ID " + docid + " will be represented in 0 folders");
						    }
					    }
				    }
				    else if (alreadyTaxonomized)
				    {
					    // Resorted cards that are not reimported have been indexed before and only
					    // need taxonomy, done in the last step.
					    LogLow("FullySerializeCards: Adding card to list of existing cards requiring re-taxonomization: " + 
						    card.GetName());
					    m_rejectionChooser.mark(card, ITEM_EXISTINGUNTAXONOMIZED_CARD);
				    }
				    else
				    {
					    // Everything else, such as presorted new cards and plain reimports,
					    // already has its folders and is stored and indexed in step 2.
					    LogLow("FullySerializeCards: Adding card to list of cards ready to be stored without taxonomization: " + 
						    card.GetName());
					    m_rejectionChooser.mark(card, ITEM_TAXONOMIZED_CARD);
				    }
			    }

			    // The group sizes decide which commits and later steps run.
			    numTaxonomizedCards = m_rejectionChooser.count(cards, ITEM_TAXONOMIZED_CARD);
			    numUnTaxonomizedCards = m_rejectionChooser.count(cards, ITEM_UNTAXONOMIZED_CARD);
			    numExistingUnTaxonomizedCards = m_rejectionChooser.count(cards, ITEM_EXISTINGUNTAXONOMIZED_CARD);

			    LogMed("FullySerializeCards: Of " + cards.Length + " cards, " + numTaxonomizedCards
				    + " have been previously taxonomized and will be indexed only, " +
				    numExistingUnTaxonomizedCards + " have been previously indexed and will be taxonomized only, and "
				    + numUnTaxonomizedCards + " will be both indexed and taxonomized");
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.StoreCardsCompletely_STEP_1");
            }
            #endregion

			// STEP1 completed

            #region STEP 2 add cards to indexing (OR update them in the index) and store cards to portal database

            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.StoreCardsCompletely_STEP_2");
			    LogMed("FullySerializeCards: STEP 2: add " + (numTaxonomizedCards + numUnTaxonomizedCards)
					    + " unindexed cards to index (or update their non-taxonomization-related properties");
			
			    // Cards with known folders are stored first, so the browse ACL and ancestor
			    // queries below read their new rows.
			    StoreCardsInDB(m_rejectionChooser.filter(cards, ITEM_TAXONOMIZED_CARD));
			    LogMed("FullySerializeCards: Stored " + numTaxonomizedCards + " previously taxonomized cards in database");
			
			    // Marks cards whose description must not be replaced by an index summary; here
			    // that is every card whose content is not indexed.
			    IPTCardChooser indexFailureChooser = new PTCardChooser(ITEM_DONTOVERRIDEDESC_MASK);
			
			    #region first, update index for previously taxonomized cards (they come prepopulated with folders)

			    for (IXPEnumerator nextCardToIndex = m_rejectionChooser.enumerator(
				    cards, ITEM_TAXONOMIZED_CARD);
				    nextCardToIndex.MoveNext(); )
			    {
				    IPTCard card = (IPTCard)nextCardToIndex.GetCurrent();
				    int docid = ((IPTServerContext)card).GetObjectID();

				    int cardFlags = card.GetCardSettingsAsInt(SETTING_CREATOR_CARD_FLAGS);

				    bool shouldIndex = card.GetCardSettingsAsInt(SETTING_INDEX_CONTENT) != 0 
					    && card.GetCardSettingsAsInt(SETTING_SKIP_INDEX) == 0;

				    // mark(card, true) sets the do-not-override bit and mark(card, false) clears
				    // it, so each card ends with the bit matching !shouldIndex.
				    indexFailureChooser.mark(card, !shouldIndex);
				    IPTAccessList effectiveACL = null;
				    effectiveACL = PTCatalog.QueryBrowseACL(m_internalSession, docid);

				    // populate cardparents
				    XPArrayList folderIDs = new XPArrayList();
				    PTCatalog.QueryCardAncestors(m_internalSession, docid, folderIDs);

				    IPTCardPropertyValues propertyValues = card.GetPropertyValues();

				    bool forceIndex = (0 != card.GetCardSettingsAsInt(SETTING_FORCE_INDEX));
				    bool isExisting = (0 != (cardFlags & FLAG_EXISTING));

				    bool addedCrawlerProperty = false;
				    if (card.GetCrawlerID() == 0)
				    {
					    IPTCardPropertyValue crawlerPropertyValue = propertyValues.Add(PROP_ID_CRAWLER);
					    string id = XPConvert.ToString(((IPTServerContext)card).GetOwnerID());
					    crawlerPropertyValue.SetFieldValue(id);
					    addedCrawlerProperty = true;
				    }
				    // New cards and forced reindexes are fully indexed, content included; other
				    // existing cards only get properties, ACLs and folders refreshed with
				    // UpdateCard.
				    if(!isExisting || forceIndex)
				    {
					    // An existing card may or may not have an index entry. Any entry is deleted
					    // first, since CommitAll runs deletes before inserts, so the add finds none.
					    if (isExisting)
					    {
						    nonProfileIndexer.UnindexCards(new int[] {docid});
					    }
					    string filePath = "";
					    if (card.GetCardSettingsAsInt(SETTING_NOT_FULLTEXT_INDEXABLE) == 0)
					    {
						    filePath = ((IPTTempfile)card.GetIndexFile()).GetFullPath();
					    }
					    logger.Info("Adding card to non-profiled index request");

					    nonProfileIndexer.IndexCard(docid, propertyValues, ((IPTServerContext)card).GetACL(), effectiveACL,
						    XPArrayListToIntArray(folderIDs), 
						    filePath,
						    GetDataSourceProviderCLSID(),
						    shouldIndex);
				    }
				    else
				    {
					    nonProfileIndexer.UpdateCard(docid, propertyValues, ((IPTServerContext)card).GetACL(), effectiveACL,
						    XPArrayListToIntArray(folderIDs));
				    }
				    if (addedCrawlerProperty)
				    {
					    propertyValues.Remove(PROP_ID_CRAWLER);
				    }
				    LogLow("FullySerializeCards has added card " + card.GetName() + " (objectid=" + docid + ") to the bulk index file");

			    }

			    #endregion

			    #region commit them to the index and update their status accordingly

			    try
			    {
				    // The non-profile commit returns a result matrix; descriptions and
				    // not-full-text flags are then written to the database, skipping description
				    // changes for the cards marked do-not-override.
				    if (numTaxonomizedCards > 0) 
				    {
					    logger.Info("Committing all " + numTaxonomizedCards + " previously taxonomized, unindexed cards to index");
					
                        object[][] resultMatrix =
                            (object[][]) nonProfileIndexer.CommitAll();
					    nFailures += UpdateDatabaseForIndexFailuresAndDescriptions(
						    resultMatrix, indexFailureChooser.filter(cards));
				    }
				    // For untaxonomized cards the profile index commit waits up to the searchable
				    // timeout from the crawlers config component, then the taxonomist's bulk
				    // profile commit returns the matrix used to update these cards in memory,
				    // replacing the one from CommitAll.
				    if (numUnTaxonomizedCards > 0) 
				    {
					    logger.Info("Committing all " + numUnTaxonomizedCards + " untaxonomized, unindexed cards to index (and returning taxonomization information)");
					    IPTTaxonomist taxonomist = Crawl().Crawler().GetTaxonomist();
					
					    if (null == taxonomist)
					    {
						    ThrowException("FullySerializeCards requires taxonomist for this operation", 
							    HRESULT_FAIL);
					    }
					
						IOKComponent crawlersConfigComponent = InternalSession.GetConfigContext().getComponentByType(CRAWLERS_CONFIG_TYPE);
						int searchableTimeout = crawlersConfigComponent.getSettingValue(SEARCHABLE_TIMEOUT, DEFAULT_SEARCHABLE_TIMEOUT);
                        object[][] resultMatrix = (object[][]) profileIndexer.CommitAll(searchableTimeout);
                        resultMatrix = taxonomist.CommitBulkProfile(SORT_MODE_BROAD);
					    nFailures += UpdateCardListForIndexFailuresAndDescriptions(resultMatrix, 
						    m_rejectionChooser.filter(cards, ITEM_UNTAXONOMIZED_CARD));
				    }					
			    } 
			    catch (Exception e) 
			    {
				    logger.Warn(e, "FullySerializeCards failed (1): " + e + " {crawl trace}.");

				    // We were unable to commit the indexes.
				    // In the exception cases where we try to get the search results even in 
				    // case of indexing "Failure", we want to update the cards with appropriate status.
				    try
				    {
					    // Any failure in either commit or in the matrix updates marks every card
					    // in the batch DIRTY; an error from that marking is only logged.
					    MarkCardsStatus(CardArrayToIdArray(cards), INDEX_STATUS_DIRTY);
				    }
				    catch (Exception err)
				    {
					    logger.Error(err, "Error while Updating Card status.");
				    }

				    // The whole batch counts as failed, and the return below skips the remaining
				    // steps unless the index server check raises an error first.
				    nFailures = cards.Length;
				    LogHiErr("FullySerializeCards: Error encountered while indexing cards: " 
					    + e + ".");

				    // The indexer is potentially an asynchronous process, so a successful commit
				    // does not guarantee that the index server is reachable.
                    // Use PTCatalog.VerifyIndexServerStatusAndLogErrors() result instead
				    if(!PTCatalog.VerifyIndexServerStatusAndLogErrors(m_internalSession.GetSession()))
					{
                        ThrowException("Unrecoverable Error connecting to index server.",
                            HRESULT_INDEX_SERVER_UNAVAILABLE);
                    }

                    //If the index server goes down, the code will never get beyond this point.
				    return nFailures;
			    }
			    #endregion
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.StoreCardsCompletely_STEP_2");
            }
			#endregion

            //we cannot continue any further with folder update the entire bulk (because some cards have been 
            // taxonomized to tree root for the search scope fp1 crawlers)
            #region STEP 3 taxonomize existing cards and STEP 4 taxonomize previously indexed cards

            try
			{
                PTProfiler.Block.Begin("PTCrawlUtils.StoreCardsCompletely_STEP_3/4");
                LogMed("FullySerializeCards: STEPS 3&4/4: taxonomize "
                        + (numUnTaxonomizedCards + numExistingUnTaxonomizedCards)
                        + " previously indexed and newly indexed cards");
                // bExistingCards tells TaxonomizeList whether to write folder links to the catalog
                // itself (existing cards) or only set folder IDs on the card for StoreCardsInDB
                // (new cards).
                bool bExistingCards = false;
                bool bReturnVal = true;
                if (numUnTaxonomizedCards > 0)
                {
                    IPTTaxonomist taxonomist = Crawl().Crawler().GetTaxonomist();

                    // Untaxonomized cards are taxonomized in memory; those classed
                    // ITEM_NEWLYTAXONOMIZED_CARD are then stored and their index entries updated,
                    // while rejected ones keep their old class and are not stored.
                    bReturnVal = TaxonomizeList(m_rejectionChooser.filter(cards, ITEM_UNTAXONOMIZED_CARD),
                                                taxonomist, catalog, nonProfileIndexer, bExistingCards);

                    LogMed("FullySerializeCards: Updated cards' folder associations (in memory)");

                    // At this point only the untaxonomized group can hold
                    // ITEM_NEWLYTAXONOMIZED_CARD, so the filter yields just the cards sorted by
                    // the call above.
                    IPTCard[] unTaxonomizedCards = m_rejectionChooser.filter(cards, ITEM_NEWLYTAXONOMIZED_CARD);
                    StoreCardsInDB(unTaxonomizedCards);
                    LogMed("FullySerializeCards: Stored " + unTaxonomizedCards.Length +
                            " newly taxonomized cards in database");

                    UpdateIndexWithList(unTaxonomizedCards, nonProfileIndexer);
                    LogMed("FullySerializeCards: Updated " + unTaxonomizedCards.Length +
                            " newly taxonomized cards in index");
                }
                // Previously indexed cards are profiled first; if that commit fails they are
                // marked CLEAN and taxonomy still runs on them.
                if (numExistingUnTaxonomizedCards > 0)
                {
                    IPTTaxonomist taxonomist = Crawl().Crawler().GetTaxonomist();

                    // Get the newly taxonomized docs that have already been indexed
                    for (IXPEnumerator nextCardToTaxonomize =
                        m_rejectionChooser.enumerator(cards, ITEM_EXISTINGUNTAXONOMIZED_CARD);
                        nextCardToTaxonomize.MoveNext();)
                    {
                        IPTCard card = (IPTCard) nextCardToTaxonomize.GetCurrent();
                        taxonomist.AddToBulkProfile(card, GetDataSourceProviderCLSID());
                    }

                    try
                    {
                        logger.Info("FullySerializeCards Profile " +
                                     numExistingUnTaxonomizedCards + " previously existing cards");
                        taxonomist.CommitBulkProfile(SORT_MODE_BROAD);
                    }
                    catch (Exception e)
                    {
                        logger.Debug("FullySerializeCards failed (2): " + e + " {crawl trace}");
                        LogHiErr("FullySerializeCards error profiling pre-existing Docs");
                        MarkCardsStatus(
                            CardArrayToIdArray(m_rejectionChooser.filter(
                                cards, ITEM_EXISTINGUNTAXONOMIZED_CARD)), INDEX_STATUS_CLEAN);
                    }
                    bExistingCards = true;
                    // With bExistingCards true, TaxonomizeList links these cards to folders in the
                    // catalog directly; the && keeps a false from the first group.
                    bReturnVal = TaxonomizeList(m_rejectionChooser.filter(cards, ITEM_EXISTINGUNTAXONOMIZED_CARD),
                                                taxonomist, catalog,
                                                nonProfileIndexer, bExistingCards) && bReturnVal;

                    LogMed("FullySerializeCards: Updated cards' folder associations (in DB)");

                    // we have to update index for the cards that are NOT rejected
                    IPTCardChooser rejRevAlgorithm =
                        (new PTCardChooser(ITEM_TAXRESULT_MASK)).invert();
                    // This index update covers every non-rejected card in the batch, including
                    // cards already updated in earlier steps.
                    UpdateIndexWithList(rejRevAlgorithm.filter(cards), nonProfileIndexer);
                }

                LogMed("FullySerializeCards DONE");

                // bReturnVal is false if any TaxonomizeList call failed. An earlier false result
                // is kept when both groups are present.
                if (!bReturnVal)
                {
                    ThrowException("Fatal Bulk Import Error", HRESULT_FAIL);
                }
            }
			finally
			{
                PTProfiler.Block.End("PTCrawlUtils.StoreCardsCompletely_STEP_3/4");
			}

			return nFailures;
			#endregion
		}


		/// <summary>
		/// Stores the cards, then adds the object ID of each card classed ITEM_FAILED_CARD to
		/// failedCards, which must be non-null whenever cards is.
		/// </summary>
		public virtual void StoreCardsInDB(IPTCard[] cards, XPArrayList failedCards)
		{
			StoreCardsInDB (cards);
			if (cards != null)
			{
				IPTCardChooser m_failureChooser = new PTCardChooser(ITEM_CARDCLASS_MASK);
				for (int i = 0; i < cards.Length; i++)
				{
					if (m_failureChooser.match(cards[i], ITEM_FAILED_CARD))
					{
						failedCards.Add(((IPTServerContext)cards[i]).GetObjectID());
					}
				}
			}
		}

		#endregion

        #region StoreCardsInDB, SetCreatedProperty, AssignObjectIDs, CompleteDocURLS, OverrideDefaultIndexingLanguage, ActOnRejectedCards, AddRejectedDocument, UpdateIndexingStatus
		/// <summary>
		/// Stores each card separately: new cards with folders are inserted with one retry, all
		/// others are updated as existing. A failed card is classed ITEM_FAILED_CARD; an exception
		/// ends the loop and is only logged, and the import counter still gets one increment per
		/// card stored before it.
		/// </summary>
		public virtual void StoreCardsInDB(IPTCard[] cards) 
		{
			if (cards == null)
				return;
			int nStored = 0;
			try
			{
			    try 
			    {
                    PTProfiler.Block.Begin("PTCrawlUtils.StoreCardsInDB");
				    IPTCardChooser markFailures = new PTCardChooser(ITEM_CARDCLASS_MASK);

				    for (int i = 0; i < cards.Length; i++)
				    {
					    IPTCard card = cards[i];
					    int cardid = ((IPTServerContext)card).GetObjectID();
					    int cardFlags = card.GetCardSettingsAsInt(SETTING_CREATOR_CARD_FLAGS);
					    object[] folderIDs = card.GetCardSettingsAsObject1DArray(SETTING_FOLDER_IDS);
					
					    bool existingCard = !(card.GetCardSettingsAsInt(SETTING_EXISTING_CARD) == 0);
					
					    // The insert path needs SETTING_EXISTING_CARD at 0, at least one folder
					    // and none of REIMPORT, RESORT or EXISTING; e.g. flags 1 with folders {12}
					    // are inserted, while flags 8 take the update path.
					    if (!existingCard && folderIDs != null && folderIDs.Length > 0 && ((cardFlags & 44) == 0))
					    {
						    // see if should take the ACL from the folders
						    bool setCardAclFromFolders = !(0 == card.GetCardSettingsAsInt(SETTING_INHERIT_FOLDER_ACL));
						    if (setCardAclFromFolders)
						    {
							    // The card's ACL is cleared and rebuilt as the merge of each
							    // target folder's ACL; if opening a folder fails, the card keeps
							    // whatever was merged up to that point and the store goes on.
							    try 
							    {
								    IPTAccessList cardACL = ((IPTServerContext)card).GetACL();
								    cardACL.Clear();
								    logger.Info("StoreCardsInDB: card " + cardid + " wants to inherit permissions from it's parent folders.");
								    IPTCatalog catalog = m_session.GetCatalog();
								    for (int j = 0; j < folderIDs.Length; j++)
								    {
									    IPTFolder folder = catalog.OpenFolder(XPConvert.ToInteger(folderIDs[j]), false);
									    IPTAccessList folderACL = ((IPTServerContext)folder).GetACL();
									    cardACL.Merge(folderACL);
								    }
							    }
							    catch (Exception e)
							    {
								    logger.Warn(e, "Exception in StoreCardsInDB while attempting to give card the same permissions as it's parent folders");
							    }
						    }
		
						    // A failed insert is retried once; a second failure logs it and
						    // classes the card ITEM_FAILED_CARD.
						    if (!StoreNewCardInDB(card, folderIDs)) 
						    {
							    //Initial store failed: retry it. If
							    //the error was not optimistic, the retry will fail 
							    //too.
							    if (!StoreNewCardInDB(card, folderIDs)) 
							    {
								    LogFailedCardStore(card);
								    markFailures.mark(card, ITEM_FAILED_CARD);
							    }
							    else //retry Succeeded
							    {
								    LogHi("Retry succeeded for new card " + cardid);
								    nStored++;
							    }
						    } 
						    else //regular insert succeeded
						    {
							    nStored++;
						    }
					    }
					    else
					    {
    					
						    // we mark the card as existing one, so that, the store method can
						    // take appropriate actions when there's no folder associated with the card.
						    // a re-publishing can make a card have no folder association.
						    // we need to update the card so that the old folder card is not
						    // still associated with the card.
						    card.SetCardSettings(SETTING_CREATOR_CARD_FLAGS, (cardFlags | FLAG_EXISTING));
	    
						    if (!StoreExistingCardInDB(card)) 
						    {
							    //Initial store failed.
							    LogFailedCardStore(card);
							    markFailures.mark(card, ITEM_FAILED_CARD);
						    }
						    else //regular update succeeded
						    {
							    nStored++;
						    }
					    }
				    }
			    }
			    catch (Exception e) 
			    {
				    logger.Error(e, "Error in bulk store during a crawl.");	
				    LogHi("ERROR IN BULK STORE: " + e.Message);
			    }
			}
			finally
			{
				// Runs even after an exception, so cards stored before it are still counted; the
				// loop runs nStored times.
				while (m_crawl != null && 0 < nStored--)
				{
					m_crawl.IncrementCounter(PT_CS_COUNT_CARDS_IMPORTED);
				}
                PTProfiler.Block.End("PTCrawlUtils.StoreCardsInDB");
			}
		}

		/// <summary>
		/// Adds the created-date property from the card's own creation time, and only when the card
		/// has no such property yet.
		/// </summary>
		public virtual void SetCreatedProperty(IPTCard card)
		{
            IPTCardPropertyValue p;
            int prop_id = PROP_ID_CREATED;
            p = card.GetPropertyValues().GetItem(prop_id);

            if (p == null)
            {
                p = card.GetPropertyValues().Add(prop_id);
                p.SetFieldValue(((IPTObject)card).GetCreated());
            }

		}
		/// <summary>
		/// Gives each card whose object ID is 0 the next ID from a block of numIDs generated in one
		/// call; cards with IDs are skipped. E.g. numIDs 2, block start 1000 and IDs {0, 500, 0}
		/// give 1000, 500 and 1001. More zero-ID cards than numIDs raises an internal error; numIDs
		/// of 0 or less does nothing.
		/// </summary>
		public virtual void AssignObjectIDs(IPTCard[] cards, int numIDs) 
		{
			if (numIDs <= 0)
				return;
			int id = m_internalSession.BulkGenerateObjectIDs(OBJECT_TYPE_CARD, numIDs);
			for (int i = 0; i < cards.Length; i++)
			{
				IPTCard card = cards[i];
				int objectid = ((IPTServerContext)card).GetObjectID();
				if (objectid == 0)
				{
					if (numIDs-- == 0)
						ThrowException("Internal error in PTCardBulkSubmit ID generation", HRESULT_UNEXPECTED);
					((IPTServerContext)card).SetObjectID(id);
					id++;

					// Without a crawl the card is locked right after receiving its ID.
					if (null == m_crawl)
					{
						((IPTServerContext)card).LockObject();
					}
				}
			}
		}

		/// <summary>
		/// For cards asking for a default URL, builds a gateway URI from the object ID, card object
		/// type and suggested extension; the ID must already be assigned, which SubmitSingleCard
		/// ensures by calling AssignObjectIDs first.
		/// </summary>
		public virtual void CompleteDocURLs(IPTCard[] cards) 
		{
			for (int i = 0; i < cards.Length; i++)
			{
				IPTCard card = cards[i];
				if (card.GetCardSettingsAsInt(SETTING_DEFAULT_URL) != 0)
				{
					string extension = card.GetCardSettingsAsString(SETTING_SUGGEST_EXTENSION);
					string docURL = Global.AssembleGatewayURI("_", ((IPTServerContext)card).GetObjectID(), OBJECT_TYPE_CARD, 0, 0, extension);
					card.SetDocumentURL(docURL);
				}
			}
		}

		//impl for interface navdocument accessor interface and others.
		public virtual void OverrideDefaultIndexingLanguage(String lang)
		{
			// Affects only indexers created after this call, in later StoreCardsCompletely runs.
			m_indexingLanguage = lang;
		}

		/// <summary>
		/// For every card with the rejected bit, logs it, counts it as rejected and, when the
		/// crawler remembers classifications, records the CRC64 of its document location. A
		/// rejected card must therefore have a PTC_UNIQUE
		/// location, and a crawl must be present because Crawl() throws otherwise.
		/// </summary>
		public virtual void ActOnRejectedCards(IPTCard[] cards)
		{
			PTCardChooser m_failureChooser = new PTCardChooser(ITEM_TAXRESULT_MASK);
			for (IXPEnumerator e = m_failureChooser.enumerator(cards);
				e.MoveNext(); )
			{
				IPTCard card = (IPTCard) e.GetCurrent();
				
				String docloc = card.GetDocumentLocation().ReadAsString(DOCUMENT_LOCATION_KEY);
				OpenCode.Assert(null != docloc);
				
				LogMed("Card for document \" " + docloc + " \" will not be imported because it has been rejected by the taxonomist.");

				// Counted once per rejected card, whether or not the crawler remembers it.
				Crawl().IncrementCounter(PT_CS_COUNT_REJECTED_DOCUMENTS);

				int rememberCrawler = ((IPTServerContext)Crawl().Crawler()).GetServerContextSettings(
						CONTEXT_SETTING_REMEMBER_CLASSIFICATION);

				if (0 != rememberCrawler)
				{
					logger.Info("PTCardBulkSubmit.Commit, remembering rejected document " + card.GetName() + 
						" so it can be ignored in the future.");
				}


				// The CRC is computed for every rejected card but stored only when the crawler's
				// setting is non-zero.
				XPCRC.XPCRCValue crc = XPCRC.GenerateCRC64(docloc);
				if (0 != rememberCrawler)
				{
					AddRejectedDocument(crc);
				}
			}
		}

		/// <summary>
		/// Records a rejected document as the crawler's object ID plus the two 32-bit halves of its
		/// location CRC64; a failure is logged and not rethrown, so rejection handling continues.
		/// </summary>
		public virtual void AddRejectedDocument(XPCRC.XPCRCValue crc)
		{
			try
			{
				String sql = DirPkgSQL.GetQuery("ADD_REJECTED_DOCUMENT");

				IOKDBCommand command = 
                    InternalSession.GetDatabaseService().CreatePTCommand(sql);
				command.SetInt(0, ((IPTServerContext)Crawl().Crawler()).GetObjectID());
				command.SetInt(1, crc.m_crcA);
				command.SetInt(2, crc.m_crcB);
				command.Execute();
			}
			catch (Exception e)
			{
				logger.Warn(e, "CPTCrawlerState::AddRejectedDocument - failed, unexpected exception");
			}
		}

		/// <summary>
		/// Sets INDEX_STATUS_CURRENT with one shared timestamp on every non-rejected card, each
		/// update passing a null transaction, and returns how many were set; the count grows after
		/// each loop body.
		/// </summary>
		public virtual int UpdateIndexingStatus(IPTCard[] cards)
		{
			PTCardChooser cardChooser = new PTCardChooser(ITEM_TAXRESULT_MASK);
			
			// clean cards get the current time.
			XPDateTime cardTime = XPCalendar.GetInstance().GetTime();
			

			int numClean = 0;
			for (IXPEnumerator e = cardChooser.invert().enumerator(cards);
				e.MoveNext();numClean++)
			{
				IPTCard item = (IPTCard) e.GetCurrent();
				int id = ((IPTServerContext)item).GetObjectID();
                PTCatalog.UpdateIndexingStatusEx(m_internalSession, OBJECT_TYPE_CARD,
											id, INDEX_STATUS_CURRENT,
											cardTime, null);
			}
			return numClean;
		}

		/// <summary>
		/// Fills cardIDsStored with the IDs of non-rejected cards in enumeration order; the array
		/// length comes from numCardsSuccessfullyStored, so that value must equal the number of
		/// non-rejected cards.
		/// </summary>
		public virtual void FillSuccessfulResults(IPTCard[] cards, PTCardBulkSubmitResult result)
		{
			PTCardChooser cardChooser = new PTCardChooser(ITEM_TAXRESULT_MASK);
			
			result.cardIDsStored = new int[result.numCardsSuccessfullyStored];
			int k = 0;
			
			for (IXPEnumerator e = cardChooser.invert().enumerator(cards);
				e.MoveNext(); k++)
			{
				IPTCard card = (IPTCard) e.GetCurrent();
				result.cardIDsStored[k] = ((IPTServerContext)card).GetObjectID();
				LogSuccessfulCardStore(card);
			}
		}
		#endregion

		#region WildCardMatch and logging

		public virtual bool WildCardMatch(string d, string w)
		{
			return wildCardMatch(d,w);
		}

		/// <summary>
		/// Matches d against pattern w, where '*' matches any run of characters and '?' any one
		/// character; null for either gives false. STAR and Q keep the pattern index of the last
		/// literal after a '*' and the text index just past its match, so a later mismatch resumes
		/// there. Trace: d "abc", w "a*c" matches a, scans to the 'c' at index 2, and ends with id
		/// 3, so true.
		/// </summary>
		public static bool wildCardMatch(string d, string w)
		{
			if (w == null || d == null)
				return false;

			int dlength = d.Length;
			int wlength = w.Length;

			int wCur = 0;
			int STAR = -1;
			int Q = -1;
			int iw = 0;
			int id = 0;

			while (id < dlength)
			{
				while (iw < wlength)
				{
					int wnext = XPStringUtility.CharAt(w, iw);
					// A '*' undoes the id++ at the bottom of the loop, so it consumes no text by
					// itself.
					if (wnext == '*')
						id--;
					else if (wnext == '?')
					{
						// A '?' consumes one character; right after '*' it also keeps wCur as '*'
						// so the star stays in effect.
						if (wCur == '*')
							wnext = '*';
					}
					else if (wCur == '*')
					{
						// A literal after '*' scans d forward to its next occurrence and records
						// where to resume; after a mismatch the rescan starts from that match and
						// finds the following occurrence.
						id--;
						while (++id < dlength && wnext != XPStringUtility.CharAt(d, id));
						STAR = iw;
						Q = id;
						Q++;
					}
					else if (id < dlength)
					{
						if (wnext != XPStringUtility.CharAt(d, id))
						{
							if (STAR >= 0)
							{
								iw = STAR;
								id = Q;
								wCur = '*';
								continue;
							}
							return false;
						}
					}
					else
						return false;
					iw++;
					id++;
					wCur = wnext;
				}
				// Pattern used up with text left: a trailing '*' accepts the rest, otherwise
				// matching resumes at the last star or fails when there is none.
				if (id < dlength)
				{
					if (wCur == '*')
						return true;
					if (STAR < 0)
						return false;
					iw = STAR;
					id = Q;
					wCur = '*';
				}
			}
			return id == dlength;
		}


		// the functions below are here because currently the methods on PTCrawlJob are not
		// rich enough to provide logging at different traces
		public virtual void LogLow (string s) 
		{
			// Each level writes to the server log and to the job log at its own trace level.
			logger.Info (s);
			m_internalSession.JobLogMsg(JOB_TRACE_LOW, s);
		}

		public virtual void LogMed (string s) 
		{
			logger.Info (s);
			m_internalSession.JobLogMsg(JOB_TRACE_MED, s);
		}

		public virtual void LogHi (string s) 
		{
			logger.Info (s);
			m_internalSession.JobLogMsg(JOB_TRACE_HIGH, s);
		}

		public virtual void LogHiErr (string s) 
		{
			// Same job-log level as LogHi, but written to the server log as an error.
			logger.Error (s);
			m_internalSession.JobLogMsg(JOB_TRACE_HIGH, s);
		}
		#endregion
		#endregion

		#region Publicly Private API

		/// <summary>
		/// Taxonomizes each card: with no result the card goes to an unclassified folder when the
		/// taxonomist allows it, otherwise it is unindexed and its rejected bit is set; with a
		/// result SETTING_FOLDER_IDS is set and existing cards are linked to folders in the catalog
		/// at once. Any exception ends the loop and returns false, leaving later cards untouched.
		/// </summary>
		private bool TaxonomizeList(IPTCard[] cards, IPTTaxonomist taxonomist, IPTCatalog spCatalog,
						IPTIndexer indexer, bool bExistingCards)
		{
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.TaxonomizeList");
			    bool bReturnVal = true;
			    try
			    {
				    IPTCardChooser m_taxonomizedChooser = new PTCardChooser(ITEM_CARDCLASS_MASK);
				    IPTCardChooser m_rejChooser = new PTCardChooser(ITEM_TAXRESULT_MASK);

				    for (int i = 0; i < cards.Length; i++)
				    {
					    IPTCard card = cards[i];
					    int docid = ((IPTServerContext)card).GetObjectID();

					    int[] taxonomicRepresentation = taxonomist.TaxonomizeCard(card);
					    if (null == taxonomicRepresentation)
					    {
						    // If the taxonomist tells us to that we should "live with" people we 
						    // reject, go ahead and make an unclassified card
						    if (
							    (0 != (TAXONOMIST_ALLOW_UNCLASSIFIED & 
							    taxonomist.GetSettings())))
						    {
							    // The crawl's own unclassified folder wins when its ID is
							    // positive; otherwise the taxonomist's unclassified subfolder is
							    // used.
							    int unclassifiedCard = 
								    (Crawl().UnclassifiedFolderID() > 0) ?
								    Crawl().UnclassifiedFolderID() : 
								    taxonomist.GetUnclassifiedSubFolderID();
						
							    card.SetCardSettings(SETTING_FOLDER_IDS, unclassifiedCard);
							    card.SetCardSettings(PT_CS_COUNT_BULK_IMPORTS, 1);

							    m_taxonomizedChooser.mark(card, ITEM_NEWLYTAXONOMIZED_CARD);
							    m_rejChooser.mark(card, false); // It is a clear mark method on a rejection chooser
						    }
						    else
						    {
							    // A rejected card is removed from the index it was queued into;
							    // its class is not changed to ITEM_NEWLYTAXONOMIZED_CARD, so
							    // StoreCardsCompletely does not store it.
							    indexer.UnindexCards(new int[] {docid});
							    m_rejChooser.mark(card, true);
						    }
					    }
					    else
					    {
						    if (bExistingCards == true)
						    {	
							    // maxSortLimit is 1, or 2 when SETTING_KEEP_MULTI_FOLDER is set,
							    // and is passed to AddCardToMultipleFolders.
							    int maxSortLimit = 1;

							    // If we need multi-folder mode (ie. the card is a high-level notification)
							    // we raise the limit on the number of secondary folder references higher than 1
							    if (card.GetCardSettingsAsInt(SETTING_KEEP_MULTI_FOLDER) != 0)
								    maxSortLimit = 2;

							    spCatalog.AddCardToMultipleFolders(docid, 
								    taxonomicRepresentation, maxSortLimit, false);
						    }

						    m_taxonomizedChooser.mark(card, ITEM_NEWLYTAXONOMIZED_CARD);
						    m_rejChooser.mark(card, false); // It is a clear mark method on a rejection chooser

						    int cardLocations = taxonomicRepresentation.Length;
						    logger.Info("CPTHCardBulkIndex::FullySerializeCards, the card for this document has been taxonomized into " + cardLocations + " folders.");
						    // A non-null taxonomic result is expected to list at least one folder.
						    OpenCode.Assert(cardLocations > 0);
						    card.SetCardSettings(SETTING_FOLDER_IDS, taxonomicRepresentation);
					    }
				    }
			    }
			    catch (Exception )
			    {
				    bReturnVal = false;
			    }

			    return bReturnVal;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.TaxonomizeList");
            }
		}

		/// <summary>
		/// Sends property, ACL and ancestor-folder data for each card with UpdateCard and commits
		/// once; returns false only when the commit throws, which is logged. An empty array commits
		/// nothing and returns true.
		/// </summary>
		private bool UpdateIndexWithList (IPTCard[] cards, IPTIndexer indexer)
		{
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.UpdateIndexWithList");
			    bool indexWasUpdated = true;
			    for (int i = 0; i < cards.Length; i++)
			    {
				    IPTCard card = cards[i];
				    int docid = ((IPTServerContext)card).GetObjectID();
				
				    IPTAccessList effectiveACL = PTCatalog.QueryBrowseACL(m_internalSession, docid);

				    // populate cardparents
				    XPArrayList folderIDs = new XPArrayList();
				    PTCatalog.QueryCardAncestors(m_internalSession, docid, folderIDs);

				    int[] fids = new int[folderIDs.GetSize()];
				    for (int j = 0; j < folderIDs.GetSize(); j++)
				    {
					    fids[j] = XPConvert.ToInteger(folderIDs.GetElement(j));
				    }

				    // The browse ACL is passed only for cards that keep multiple folders; the
				    // others send null as the effective ACL.
				    if (0 == card.GetCardSettingsAsInt(SETTING_KEEP_MULTI_FOLDER))
				    {
					    effectiveACL = null;
				    }

				    bool addedCrawlerProperty = false;
				    if (card.GetCrawlerID() == 0)
				    {
						IPTCardPropertyValues propertyValues = card.GetPropertyValues();
					    IPTCardPropertyValue crawlerPropertyValue = propertyValues.Add(PROP_ID_CRAWLER);
					    string id = XPConvert.ToString(((IPTServerContext)card).GetOwnerID());
					    crawlerPropertyValue.SetFieldValue(id);
					    addedCrawlerProperty = true;
				    }
				    indexer.UpdateCard(docid, card.GetPropertyValues(), ((IPTServerContext)card).GetACL(), effectiveACL, fids);

				    if (addedCrawlerProperty)
				    {
						IPTCardPropertyValues propertyValues = card.GetPropertyValues();
					    propertyValues.Remove(PROP_ID_CRAWLER);
				    }

			    }

			    if (0 < cards.Length)
			    {
				    try
				    {
					    indexer.CommitAll();
				    }
				    catch (Exception e)
				    {
					    LogHiErr("FullySerializeCards caught an exception indexing cards in the property search collection: " 
						    + e + ".");
					    indexWasUpdated = false;
				    }
				    finally
				    {
				    }
			    }
			    return indexWasUpdated;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.UpdateIndexWithList");
            }

		}

		/// <summary>
		/// Applies a non-profile index result matrix to the database, one transaction per row. Each
		/// row holds status, result code, an ID string and a summary; the card ID is the text after
		/// the first '.', so "7.1234" gives 1234. Returns how many rows had the
		/// not-full-text-indexable status.
		/// </summary>
		private int UpdateDatabaseForIndexFailuresAndDescriptions( object[][] resultMatrix, 
																		IPTCard[] cardsDoNotOverride)
		{
			if (resultMatrix == null || resultMatrix.Length == 0)
				return 0;
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.UpdateDatabaseForIndexFailuresAndDescriptions");
			    int numProblemCards = 0;
			    for (int i = 0; i < resultMatrix.Length; i++) 
			    {
				    int status = XPConvert.ToInteger(resultMatrix[i][0]);
				    int resultCode = XPConvert.ToInteger(resultMatrix[i][1]);
				    string descriptionStr = (string) resultMatrix[i][3];
				    int docId = 0;
				    try 
				    {
					    string objId = (string) resultMatrix[i][2];
					    int pos = XPStringUtility.IndexOf(objId,'.');
					    string temp = XPStringUtility.Substring(objId, pos+1);
					    docId = XPConvert.ToInteger(temp);
				    }
				    catch (Exception)
				    {
					    ThrowException("Invalid ID in search result matrix: " + docId, HRESULT_UNEXPECTED);
				    }
				    // Success (status and code both 0) and system-error results update the stored
				    // description, unless the card is in cardsDoNotOverride.
				    if ((0 == status && 0 == resultCode) || 
						    SEARCH_RESULT_SYSTEM_ERROR == resultCode)
				    {
					    // Though... the index server won't be able to index the summary for 
					    // the system error case.
					
					    bool ignoreStrSummary = false;
					    // Linear search of the do-not-override cards for this ID.
					    for (int j = 0; !ignoreStrSummary && j < cardsDoNotOverride.Length; j++)
					    {
						    ignoreStrSummary = (((IPTServerContext)cardsDoNotOverride[j]).GetObjectID() == docId);
					    }
                    
					    if (!ignoreStrSummary) 
					    {
						    IOKDBTransaction trans = null;
						    try 
						    {
							    trans = InternalSession.GetDatabaseService().CreatePTTransaction();
							    trans.Begin();
							
							    // A null or empty summary writes SQL NULL with only the ID bound
							    // at index 0; otherwise the summary, cut to 255 characters, is
							    // bound at 0 and the ID at 1.
							    bool nullString = (null == descriptionStr || 0 == descriptionStr.Length);

							    String sql = null;
							    String strUpdateCardDescription = DirPkgSQL.GetQuery("UPDATE_CARD_DESCRIPTION");
							    if (nullString)
							    {
								    sql = Global.ReplaceTokens(strUpdateCardDescription, "NULL");
							    }
							    else
							    {
								    sql = Global.ReplaceTokens(strUpdateCardDescription, "?");
							    }

							    IOKDBCommand command = 
                                    InternalSession.GetDatabaseService().CreatePTCommand(sql);
							    if (nullString)
							    {
								    logger.Debug("UpdateDatabaseForIndexFailuresAndDescriptions overrides card " + 
									    docId + " description with null {crawl trace}");
								    command.SetInt(0, docId);
							    }
							    else
							    {
								    descriptionStr = CleanSummary(descriptionStr);
								    logger.Debug("UpdateDatabaseForIndexFailuresAndDescriptions overrides card " + 
									    docId + " description with \"" + descriptionStr + "\" {crawl trace}");
								    command.SetString(0, descriptionStr);
								    command.SetInt(1, docId);
							    }
							    command.Execute();
							
							    trans.Commit();
						    }
						    catch (XPException e) 
						    {
							    logger.Warn(e, "UpdateDatabaseForIndexFailuresAndDescriptions: failed");
							    if (trans != null)
							    {
								    try 
								    {
									    trans.Abort();
									    logger.Warn(e, "UpdateDatabaseForIndexFailuresAndDescriptions:  Transaction aborting");
								    }
								    catch (XPException ee)
								    {
									    logger.Warn(ee, "UpdateDatabaseForIndexFailuresAndDescriptions:  Transaction was not properly aborted");
								    }
							    }
							    // Database errors are rethrown after the abort and end the loop;
							    // StoreCardsCompletely's catch then marks the whole batch DIRTY.
							    throw e;
						    }
					    }
				    } 
				    else if (SEARCH_STATUS_NOT_FULLTEXT_INDEXABLE == status)
				    {
					    // The card is reopened from the catalog, flagged
					    // SETTING_NOT_FULLTEXT_INDEXABLE and stored only if locking it succeeds;
					    // any error here is logged at info level and the row is still counted.
					    numProblemCards++;
					    // Mark that this card is non-full-text indexable. We will skip it next time.
					    try
					    {
						    IPTCard card = 
							    m_session.GetCatalog().OpenCard(docId, false);
						    String docLoc = 
							    card.GetDocumentLocation().ReadAsString(
							    DOCUMENT_LOCATION_KEY);
						    LogMed("Fulltext extraction failed for card " + card.GetName() + 
							    " [id: " + docId + "], from location: " + docLoc);

						    bool editable = ((IPTServerContext)card).LockObject();
						    if (editable) 
						    {
							    card.SetCardSettings(SETTING_NOT_FULLTEXT_INDEXABLE, 1);
							    ((IPTStorable)card).Store();
							    logger.Info("UpdateDatabaseForIndexFailuresAndDescriptions NON-FULLTEXT INDEXABLE card marked");
						    }
						    else 
						    {
							    logger.Info("UpdateDatabaseForIndexFailuresAndDescriptions Failed to lock card for marking as non-fulltext indexable");
						    }
						    if (editable)
						    {
							    ((IPTServerContext)card).UnlockObject();
						    }
					    }
					    catch (Exception e)
					    {
						    logger.Info("Error updating card for failed indexing:  " + e);
					    }
				    }
			    }
			    return numProblemCards;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.UpdateDatabaseForIndexFailuresAndDescriptions");
            }
		}

		/// <summary>
		/// Applies the bulk-profile result matrix to the untaxonomized cards in memory; nothing is
		/// written to the database here. Each card is searched for circularly from where the last
		/// match ended, so matching orders cost one probe per card. Cards not found are skipped and
		/// not counted.
		/// </summary>
		private int UpdateCardListForIndexFailuresAndDescriptions( object[][] resultMatrix, 
																		IPTCard[] cards)
		{
			if (cards == null)
				return 0;
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.UpdateCardListForIndexFailuresAndDescriptions");
			    int numProblemCards = 0;

			    int cur_card_position = 0;
			    if (resultMatrix != null && resultMatrix.Length > 0)
			    {
				    int maxCardsInResultMatrix = resultMatrix.Length;

				    // Iterate "cards" because this card list has only and all the 
				    // unTaxonomized index committed docs.
				    for (int i = 0; i < cards.Length; i++) 
				    {
					    IPTCard card = cards[i];
					    int docId = ((IPTServerContext)card).GetObjectID();

					    // Iterate "resultMatrix"
					    int iitr = cur_card_position;
					    int curDocId = 0;
					    bool found = false;

					    // Trace: matrix IDs [5, 7, 9] and cards [7, 9, 5]. Card 7 starts at row 0,
					    // misses 5, matches row 1 and leaves iitr 2; card 9 matches row 2, iitr
					    // becomes 3 and the next start wraps to 0; card 5 matches row 0. At most
					    // one full cycle of rows is tried per card.
					    for (int k = 0; k < maxCardsInResultMatrix; k++)
					    {
						    string objId = (string) resultMatrix[iitr++][2];

						    // CardId is now objectID pair , ie. objectid.versionid
						    int pos = XPStringUtility.IndexOf(objId,".");
						    string temp = XPStringUtility.Substring(objId,pos+1,objId.Length);
						    curDocId = XPConvert.ToInteger(temp);

						    // The order of cards in both the cards array and 
						    // resultMatrix may differ if cards have been resubmitted
						    // for taxonomization and hence reindexed. Iterate down both
						    // the lists from the current point, cycling 
						    // around into the beginning till you exhaust 
						    // one circle.
						    if (docId == curDocId) 
						    {
							    found = true;
							    break;
						    }
						    if (iitr == maxCardsInResultMatrix)
						    {
							    iitr = 0;
						    }
					    }

					    if (found)
					    {
						    cur_card_position = iitr;
						    if (cur_card_position == maxCardsInResultMatrix)
						    {
							    cur_card_position = 0;
						    }
						    
						    // After incrementing, decrement if to point to the start
						    // of the current tuple.
						    --iitr;

						    // iitr was incremented past the match, so the decrement above points
						    // back at the matched row.
						    int status = XPConvert.ToInteger(resultMatrix[iitr][0]);
						    if (0 == status)
						    {
							    //resultMatrix[iitr][3] contains the summary for the current card
							    string strSummary = (string) resultMatrix[iitr][3];
                    
							    // A summary replaces the description only for cards whose content
							    // is indexed and not skipped.
							    if (card.GetCardSettingsAsInt(SETTING_INDEX_CONTENT) != 0
								    && card.GetCardSettingsAsInt(SETTING_SKIP_INDEX) == 0) 
							    {
								    card.SetDescription(strSummary);
							    }
						    }
						    else
						    {
							    // Any non-zero status flags the card not full-text indexable in
							    // memory and counts it as a problem card.
							    String docLoc = card.GetDocumentLocation().ReadAsString(DOCUMENT_LOCATION_KEY);
							    LogMed("Fulltext extraction failed for card " + card.GetName() + " [id: " + docId 
								    + "], from location: " + docLoc);
							    logger.Info("Marking card as non-indexable for fulltext searching");
							    card.SetCardSettings(SETTING_NOT_FULLTEXT_INDEXABLE,1);

							    numProblemCards++;
						    }
					    }
				    }
			    }
			    return numProblemCards;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.UpdateCardListForIndexFailuresAndDescriptions");
            }
		}

		/// <summary>
		/// Cuts summaries longer than 255 characters to their first 255, e.g. a 300-character
		/// summary keeps characters 0 to 254; the input must be non-null.
		/// </summary>
		private string CleanSummary(string strSummary)
		{
			int maximumSummaryLength = 255;
			if (strSummary.Length > maximumSummaryLength)
			{
                return XPStringUtility.Substring(strSummary, 0, maximumSummaryLength);
			}
			else
			{
				return strSummary;
			}
		}

		/// <summary>
		/// Inserts a new card and all its rows in one transaction and returns false on any failure
		/// after aborting it, so StoreCardsInDB can retry. No transaction is opened when
		/// CullFolders keeps no folders; that case logs a privileges error and returns false.
		/// </summary>
		private bool StoreNewCardInDB(IPTCard card, object[] folderIDs)
		{
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.StoreNewCardInDB");
			    bool bReturnVal = false;
			    int cardid = ((IPTServerContext)card).GetObjectID();
			    IOKDBTransaction trans = null;
			    try 
			    {
				    XPArrayList validFolderList = new XPArrayList();
				    XPArrayList untaxonomizedFolderList = new XPArrayList();
				    // CullFolders splits the requested folder IDs into two lists; only IDs in
				    // either list are linked to the card.
				    PTCatalog.CullFolders(m_internalSession, IntegerArrayToXPArrayList(folderIDs), 
											    validFolderList, untaxonomizedFolderList);

				    if (0 == validFolderList.GetSize() + untaxonomizedFolderList.GetSize() )
				    {
					    LogHiErr("Because of insufficient privileges on the folder(s) this card has sorted into, card storage has failed. Please check the permissions on the target folders for this crawler, or change the owner of the crawler.");
				    } 
				    else
				    {
					    trans = InternalSession.GetDatabaseService().CreatePTTransaction();
					    trans.Begin();

					    // Folders in the first list always get primary links; folders in the
					    // second list get secondary links only for cards keeping multiple folders.
					    int linkType = CARD_LINK_PRIMARY;
					    int folderCount = 0;
					    for (int i = 0; i < validFolderList.GetSize(); i++) 
					    {					
						    if (PTCatalog.InsertCardReference(m_internalSession, 
						    XPConvert.ToInteger(validFolderList.GetElement(i)), cardid, linkType, trans))
							    folderCount++;
					    }

					    if (card.GetCardSettingsAsInt(SETTING_KEEP_MULTI_FOLDER) != 0)
						    linkType = CARD_LINK_SECONDARY;
					    else
						    linkType = CARD_LINK_PRIMARY;
					
					    for (int i = 0; i < untaxonomizedFolderList.GetSize(); i++) 
					    {					
						    if (PTCatalog.InsertCardReference(m_internalSession, 
						    XPConvert.ToInteger(untaxonomizedFolderList.GetElement(i)), cardid, linkType, trans))
							    folderCount++;
					    }

					    if (folderCount == 0)
					    {
						    logger.Debug("Attempt to store card " + cardid + " failed, no folders reference the card");
					    }

					    // Every InsertCardReference call is expected to succeed, so folderCount
					    // equals the total of both lists.
					    OpenCode.Assert(folderCount == (validFolderList.GetSize() + untaxonomizedFolderList.GetSize()));

					    // When the card's rename-on-conflict context setting is non-zero, a name
					    // clash is handled by renaming instead of failing.
					    bool getPropertyRetry = (0 != ((IPTServerContext)card).GetServerContextSettings(CONTEXT_SETTING_RENAME_ON_CONFLICT));
					    
					    bool cardRowInserted = false;
					    IXPPropertyBag propertyBag = GetCardProperties(card);

						// NumParents records how many folder links were inserted.
						propertyBag.Write(PROP_NUM_PARENTS_KEY, folderCount);


					    if (getPropertyRetry)
					    {
						    XPStringBuilder newName = new XPStringBuilder();
						    PropBagHolder propBagHolder = new PropBagHolder(propertyBag);
						    string cardName = card.GetName();

						    if (StoreCardRowWithAutoRename(true, cardid, propBagHolder, trans, newName))
						    {
							    // The bag used for the successful insert, holding the final name,
							    // replaces the original so the card XML written below matches the
							    // row.
							    propertyBag = propBagHolder.bag;

							    cardRowInserted = true;
							    if (!cardName.Equals(newName.ToString()))
							    {
								    // A changed name is copied to the card and card setting
								    // PT_CS_COUNT_CRAWLER_FOLDER_DELETE_FAILURES is set to 1;
								    // StoreExistingCardInDB reads that same setting back.
								    card.SetName(newName.ToString());
                                    card.SetCardSettings(PT_CS_COUNT_CRAWLER_FOLDER_DELETE_FAILURES, 1);
							    }
						    }
					    }
					    else
					    {
						     PTCatalog.InsertCardRow(m_internalSession, cardid, propertyBag, trans);
						     cardRowInserted = true;
					    }

					    if (!cardRowInserted)
					    {					
						    ThrowException("Failed to store card. Error inserting a row into the PTCards table", 
							    HRESULT_FAIL);
					    }

					    PTCatalog.InsertCardXML(m_internalSession, cardid, propertyBag, trans);
					
					    IPTAccessList acl = ((IPTServerContext)card).GetACL();
					    PTAccessList.SetMaxAccessLevel(acl, CARD_OWNER_ACCESS_LEVEL);
					
					    PTCatalog.InsertACL(m_internalSession, OBJECT_TYPE_CARD, cardid, acl, trans);
					
					    // New cards start as INDEX_STATUS_CURRENT; SubmitSingleCard and
					    // StoreSingleCardInDB may change the status afterwards.
					    PTCatalog.InsertIndexingStatusRow(m_internalSession, OBJECT_TYPE_CARD, cardid, INDEX_STATUS_CURRENT, trans);

					    // The internal-info row uses m_refreshInfo, which only
					    // PrepareCardRefreshInfo fills.
					    InsertCardInternalInfo(cardid, card, trans);
					
					    PTCatalogStatistics.StartTrackingThisCard(m_internalSession, cardid, trans);

					    try
					    {
						    PTMigrationManager.AddObjectUUID(
							    m_internalSession, trans,
							    OBJECT_TYPE_CARD,
							    cardid,
							    ((IPTMigratable)card).GetObjectUUID(),
							    true);
					    }
					    catch (Exception dupErr)
					    {
						    // A UUID insert failure is written to the error stream with the UUID
						    // and card ID, then rethrown so the outer catch aborts the
						    // transaction.
						    XPSystem.Error.Write("DUPLICATE UUID " +
							    ((IPTMigratable)card).GetObjectUUID() +
							    " card id " + cardid + "\n");
						    throw dupErr;
					    }

					    trans.Commit();
					    // The ACL is audited only after the commit succeeds.
					    PTAccessList.AuditACL(m_internalSession, acl, OBJECT_TYPE_CARD, cardid, card.GetName());
					    logger.Debug("Stored card \"" + card.GetName() + "\" id=" + cardid +" {crawl trace}");
					    bReturnVal = true;
				    }
			    } 
			    catch (Exception e) 
			    {
				    logger.Debug("Attempt to store card \"" + card.GetName() + "\" id=" + cardid +" failed {crawl trace}");;
				    LogMed("Non-fatal Error in storing new card in the database: "+ e);
				    if (trans != null)
				    {
					    try 
					    {
						    trans.Abort();
						    logger.Warn(e, " Transaction aborting");
					    }
					    catch (XPException ee)
					    {
						    logger.Warn(ee, " Transaction was not properly aborted");
					    }
				    }
			    }

			    return bReturnVal;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.StoreNewCardInDB");
            }
		}

		/// <summary>
		/// Updates an existing card's row and XML, replaces its ACL when the card's ACL-cleared
		/// context setting is non-zero, and records its UUID, all in one transaction. Any failure
		/// aborts and returns false; StoreCardsInDB does not retry existing cards.
		/// </summary>
		private bool StoreExistingCardInDB(IPTCard card)
		{
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.StoreExistingCardInDB");
			    bool bReturnVal = false;
			
			    IOKDBTransaction trans = null;
			    try 
			    {
				    int cardid = ((IPTServerContext)card).GetObjectID();
				    IPTAccessList acl = null;
				
				    if (0 != ((IPTServerContext)card).GetServerContextSettings(CONTEXT_SETTING_ACL_CLEARED))
				    {
					    acl = ((IPTServerContext)card).GetACL();
				    }
				
				    trans = InternalSession.GetDatabaseService().CreatePTTransaction();
				    trans.Begin();
				
				    // insertDebug reads the same rename-on-conflict context setting as
				    // StoreNewCardInDB.
				    bool insertDebug = (0 != ((IPTServerContext)card).GetServerContextSettings(CONTEXT_SETTING_RENAME_ON_CONFLICT));
				
				    bool updated = false;
				
				    IXPPropertyBag propertyBag = GetCardProperties(card);
				
				    if (insertDebug)
				    {
					    PropBagHolder propBagHolder = new PropBagHolder(propertyBag);
					    string cardName = card.GetName();
					    XPStringBuilder newName = new XPStringBuilder();

					    if (StoreCardRowWithAutoRename(false, cardid, propBagHolder, trans, newName))
					    {
						    propertyBag = propBagHolder.bag;
						    updated = true;
						    if (!cardName.Equals(newName.ToString()))
						    {
							    // On rename the setting is rewritten with its previous value
							    // normalized to 1 or 0, while the new-card path always sets 1.
							    bool cardRenameFailed = !(card.GetCardSettingsAsInt(PT_CS_COUNT_CRAWLER_FOLDER_DELETE_FAILURES) == 0);
							    card.SetName(newName.ToString());
							    card.SetCardSettings(PT_CS_COUNT_CRAWLER_FOLDER_DELETE_FAILURES, cardRenameFailed ? 1:0);
						    }
					    }
				    }
				    else
				    {
						PTCatalog.UpdateCardRow(m_internalSession, cardid, propertyBag, trans);
					    updated = true;
				    }

				    if (!updated)
				    {
					    ThrowException("Failed to store card. Error updating the row into the PTCards table", 
						    HRESULT_FAIL);
				    }

				    // The XML update passes the card's SETTING_DOC_XML string alongside the
				    // property bag.
				    String docXML = card.GetCardSettingsAsString(SETTING_DOC_XML);
				    PTCatalog.UpdateCardXML(m_internalSession, cardid, propertyBag, docXML, trans);
				
				    // Without the ACL-cleared setting acl stays null and the stored ACL is left as
				    // it is.
				    if (null != acl)
				    {
					    PTCatalog.DeleteACL(m_internalSession, OBJECT_TYPE_CARD, cardid, trans);
					    PTAccessList.SetMaxAccessLevel(acl, CARD_OWNER_ACCESS_LEVEL);
					    PTCatalog.InsertACL(m_internalSession, OBJECT_TYPE_CARD, cardid, acl, trans);
					
					    PTAccessList.AuditACL(m_internalSession, acl, OBJECT_TYPE_CARD, cardid, card.GetName());
				    }

				    PTMigrationManager.AddObjectUUID(
					    m_internalSession, trans,
					    OBJECT_TYPE_CARD,
					    cardid,
					    ((IPTMigratable)card).GetObjectUUID(),
					    false);

				    trans.Commit();
				    logger.Debug("Stored new card " + card.GetName() + " id=" + cardid + " as existing - unexpected (unless it's jpeg) {crawl trace}");
				    bReturnVal = true;
			    } 
			    catch (Exception e) 
			    {
				    LogMed("Non-fatal Error in storing existing card in the database: " + e);
				    if (trans != null)
					    trans.Abort();
			    }
			
			    return bReturnVal;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.StoreExistingCardInDB");
            }
		}

		/// <summary>
		/// Snapshots the card's current state into a fresh property bag through IPTPersist.Save.
		/// </summary>
		private IXPPropertyBag GetCardProperties(IPTCard card)
		{
			IXPPropertyBag propertyBag = PortalObjectsFactory.CreatePropertyBag();
			((IPTPersist) card).Save(propertyBag);
			return propertyBag;
		}

		// try inserting the card row, backing off in cases where inserting it 
		// would violate the unique constraint on [catalogPath + Name]
		private bool StoreCardRowWithAutoRename( 
			bool isNewCard,
			int objectID, 
			PropBagHolder propBagHolder, 
			IOKDBTransaction trans, 
			XPStringBuilder finalName )
		{			
            // Works on clones of the bag in three tiers: the name as given, then a unique name
            // from PTCatalog.GetUniqueCardName, then up to PT_CS_COUNT_CARDS_SUBMITTED (10) names
            // built by AppendSuffixToName. p tracks the bag of the last success and is handed back
            // through propBagHolder; finalName holds the last name tried.
            try
            {
                PTProfiler.Block.Begin("PTCrawlUtils.StoreCardRowWithAutoRename");
			    bool result = false;
			    IXPPropertyBag p = propBagHolder.bag;
			    IXPPropertyBag newP = p.Clone();
			    string cname = newP.ReadAsString( PROP_NAME_KEY );

			    finalName.SetLength( 0 );
			    finalName.Append( cname );

			    // Optimistically insert the row 
			    // Then back off as necessary
			    if (!result)
			    {
				    try
				    {
					    if(isNewCard)
					    {
						    PTCatalog.InsertCardRow(m_internalSession, objectID, 
													    newP, trans);
					    } 
					    else
					    {
						    PTCatalog.UpdateCardRow(m_internalSession, objectID, 
													    newP, trans);
					    }
					    // Any exception from the insert or update is taken as a clash and moves on
					    // to the next tier without logging.
					    p = newP.Clone();
					    result = true;
				    }
				    catch(Exception)
				    {
				    }
			    }

			    if (!result)
			    {
				    try
				    {
                        finalName.SetLength(0);
                        finalName.Append(PTCatalog.GetUniqueCardName(m_internalSession, objectID, cname, trans));
                        newP = p.Clone();
					    newP.Write(PROP_NAME_KEY, finalName );

					    if(isNewCard)
					    {
						    PTCatalog.InsertCardRow(m_internalSession, objectID, 
													    newP, trans);
					    } 
					    else
					    {
						    PTCatalog.UpdateCardRow(m_internalSession, objectID, 
													    newP, trans);
					    }
					    logger.Info("StoreCardRowWithAutoRename found a unique name " + finalName + 
						    " for card " + cname + " by querying the database" );				
					    p = newP.Clone();
					    result = true;
				    }
				    catch(Exception e)
				    {
					    // This is the correct behavior for this case, a database exception because the 
					    // name is not unique
					    logger.Debug(e, "Non-fatal error while trying to generate a unique name from the database (original name = " 
										    + cname + ")");
				    }
			    }

			    if(!result)
			    {
				    finalName.SetLength(0);
                    // Each retry appends another suffix to the previous candidate: "Report" with
                    // ID 42 becomes "Report (42)", then "Report (42) (42)", each kept within
                    // CARD_NAME_MAX_LENGTH.
                    finalName.Append(AppendSuffixToName(cname, CARD_NAME_MAX_LENGTH, objectID));

				    // ok, now try this no more than CARDS_SUBMITTED times
				    for (int i = 0; !result && i <
					    PT_CS_COUNT_CARDS_SUBMITTED; ++i)
				    {
					    newP = p.Clone();
					    newP.Write(PROP_NAME_KEY, finalName );
					    // and get back if it is ok...
					    try
					    {
						    if(isNewCard)
						    {
							    PTCatalog.InsertCardRow(m_internalSession, objectID, 
														    newP, trans);
						    } 
						    else
						    {
							    PTCatalog.UpdateCardRow(m_internalSession, objectID, 
														    newP, trans);
						    }
						    logger.Info("StoreCardRowWithAutoRename found a unique name " + finalName + 
							    " for card " + cname + " by appending the objectid to the cardname");					
						    p = newP.Clone();
						    result = true;
					    }
					    catch(Exception)
					    {
						    // find another one
						    string previousName = finalName.ToString();
						    finalName.SetLength(0);
                            finalName.Append(AppendSuffixToName(previousName, CARD_NAME_MAX_LENGTH, objectID));
					    }
				    }
			    }
			    // if we couldn't solve this, return, which will cause false to be returned
			    // to the caller, which will also log the failed card - 
			    if (!result)
			    {
				    logger.Debug("Attempt to rename card " + cname + " id=" + objectID + " failed {crawl trace}");
			    }

			    // When every tier fails, p is still the caller's original bag.
			    propBagHolder.bag = p;
			    return result;
            }
            finally
            {
                PTProfiler.Block.End("PTCrawlUtils.StoreCardRowWithAutoRename");
            }
		}

		/**
		* This method has the responsibility of giving a truncated name with the appended suffix to
		* the card. 
		* Please note that, this will have to be changed if the suffix is to be represented by a different
		* character type than 'char' (1-byte type, ASCII character set). The length currently must evaluate
		* the same as a byte count.
		
		* @returns The name with the suffix appended to it.
		*/
		private string AppendSuffixToName(string name, int maxLength, int objectID)
		{
		    // Builds "name (N)" within maxLength: N is objectID when positive, otherwise a
		    // time-seeded random number made non-negative. For a 250-character name and ID 1234
		    // the suffix " (1234)" has 7 characters; 257 exceeds 255, so the name is cut to 248
		    // characters and the result is exactly 255.
		    int newObjectId = 0;
		
		    // If we get the object ID as valid, then use it to form the suffix ...
		    if (objectID > 0)
		    {
			    newObjectId = objectID;
		    }
		    // ... else, generate a random suffix.
		    else
		    {
			    XPRandom random = new XPRandom((int)XPSystem.GetCurrentTimeMilliSec());
			    newObjectId = random.NextInt();
		    }

            String suffix = " (" + ((newObjectId > 0) ? newObjectId : (-newObjectId)) + ")";


		    // Create a dynamic string buffer and add our name to it.
		    XPStringBuilder sb = new XPStringBuilder();
		
		    // If name.length() + suffix.length() runs longer than maxLength chars, we need
		    // to truncate name

		    if(name.Length + suffix.Length > maxLength)
		    {
			    // Truncate name by 'length(suffix)'.
			    // Appending this to the dynamic string buffer, so that
			    // we have a valid name (sQ)
			    sb.Append(XPStringUtility.Substring(name, 0, maxLength - suffix.Length));
		    } 
		    else 
		    {
			    // No need for any truncation. Appending this
			    // name to the dynamic string buffer.
                sb.Append(name);
		    }

		    // Finally, appending the suffix to finish with the 
		    // final and valid name to be returned.
		    sb.Append(suffix);
		
		    logger.Info("AppendSuffixToName : " + name + " --> " + sb.ToString() );
		    return sb.ToString();
		}

		/// <summary>
		/// Logs at medium trace that the card could not be stored.
		/// </summary>
		private void LogFailedCardStore(IPTCard card)
		{
		    String name = card.GetName();
		    LogMed("Card \"" + name + "\" for document could not be added to the catalog due to store errors.");
		}

		/// <summary>
		/// Builds the job-log message from the creator flags; later checks overwrite earlier ones,
		/// so resort or reimport wins over rejected-or-empty, which wins over new. E.g. flags 3
		/// (NEW_CARD and REJECTED_OR_EMPTY) log the unclassified message, and flags 12 log the
		/// reimported-and-resorted message.
		/// </summary>
		public virtual void LogSuccessfulCardStore(IPTCard card)
		{
			String cardName = card.GetName();
			String docLocation = card.GetDocumentLocation().ReadAsString( DOCUMENT_LOCATION_KEY);;
            int cardFlags = card.GetCardSettingsAsInt(SETTING_CREATOR_CARD_FLAGS);

			logger.Info("LogSuccessfulCardStore, Card Name = " + cardName + ", Location = " + docLocation );

			String message;

			message = "Card \"" + cardName + "\" for document \"" + docLocation + "\" has been imported.";

			if( (cardFlags & FLAG_NEW_CARD) != 0 )
			{
				message = "Card \"" + cardName + "\" for document \"" + docLocation + "\" has been created.";
			}

			if( (cardFlags & FLAG_REJECTED_OR_EMPTY) != 0 )
			{
				message = "Card \"" + cardName + "\" for document \"" + docLocation + "\" has been created and placed in this Crawler's sub folder in Unclassified Cards because it was rejected by the smart sorter.";
			}

			if( ((cardFlags & FLAG_RESORT) != 0) || ((cardFlags & FLAG_REIMPORT) != 0) )
			{
				if( ((cardFlags & FLAG_RESORT) != 0) && ((cardFlags & FLAG_REIMPORT) != 0) )
				{
						message = "The card \"" + cardName + "\" for document \"" + docLocation + "\" has been reimported and smart sorted again.";
				}
				else
				{
					if( (cardFlags & FLAG_RESORT) != 0 ) 
					{
						message = "The card \"" + cardName + "\" for document \"" + docLocation + "\" has been smart sorted again.";
					}
					else
					{
						message = "The card \"" + cardName + "\" for document \"" + docLocation + "\" has been reimported.";
					}
				}
			}
			LogMed(message); // send on to the crawl
		}

		/// <summary>
		/// Inserts the PTInternalCardInfo row inside the caller's transaction with six fixed values
		/// plus optional columns: CrawlerID when non-zero, five refresh columns when a refresh date
		/// exists and ExpirationDate when an expiration date exists. One placeholder is added per
		/// optional column, and values are bound in the order the columns were appended.
		/// </summary>
		private void InsertCardInternalInfo(int cardID, IPTCard card, IOKDBTransaction trans)
		{
			try
			{
                PTProfiler.Block.Begin("PTCrawlUtils.InsertCardInternalInfo");
		        int crawlerID = card.GetCrawlerID();
		        string cardDocLocation = card.GetDocumentLocation().ReadAsString(DOCUMENT_LOCATION_KEY);
		        OpenCode.Assert(!(null == cardDocLocation));
		        // The location is hashed to a CRC64 that is stored as two integer halves.
		        XPCRC.XPCRCValue crcOfDocLocation = XPCRC.GenerateCRC64(cardDocLocation);
		        XPStringBuilder columnsToInsert = new XPStringBuilder();
		        int numColumns = 0;
		        if ( 0 != crawlerID)
		        {
			        columnsToInsert.Append(", CrawlerID"); 
			        ++numColumns;
		        }

		        bool bHasRefreshInfo = !(m_refreshInfo == null);
		        bool bRefreshDate = false;
		        bool bExpirationDate = false;
		        XPDateTime refreshDate = null;
		        XPDateTime expirationDate = null;
		        if (bHasRefreshInfo)
		        {
			        logger.Info("InsertCardInternalInfo - valid refresh info, getting refresh and expiration dates.");
			        refreshDate = m_refreshInfo.refreshDate;
			        expirationDate = m_refreshInfo.expirationDate;
			
			        if (refreshDate != null)
			        {
				        columnsToInsert.Append(", RefreshDate, RefreshRateUnits, RefreshRateNum, MissingDeleteUnits, MissingDeleteNum"); 
				        bRefreshDate = true;
				        numColumns+=5;
			        }

			        if (expirationDate != null)
			        {
				        columnsToInsert.Append(", ExpirationDate"); 
				        bExpirationDate = true;
				        ++numColumns;
			        }
		        }
		            			
		        XPStringBuilder insertClause = new XPStringBuilder();
		        insertClause.Append(sqlInsertInternalCardInfo_COLUMNS1).Append(columnsToInsert);
		    
		        XPStringBuilder valuesClause = new XPStringBuilder();
		        // E.g. crawler ID 0 and refresh info with both dates give 6 optional columns, so 6
		        // extra placeholders follow the 6 fixed ones.
		        for (int i = 0; i < numColumns; i++)
		        {
			        valuesClause.Append(", ?");
		        }
		        insertClause.Append(sqlInsertInternalCardInfo_COLUMNS2);
		        insertClause.Append(sqlInsertInternalCardInfo_VALUES1).Append(valuesClause).Append(sqlInsertInternalCardInfo_VALUES2);
		
		        logger.Info("InsertCardInternalInfo - using the following SQL: " + insertClause.ToString());
		    
		        int i__1 = 0;
                IOKDBCommand cmd = InternalSession.GetDatabaseService().CreatePTCommand(insertClause.ToString());
		        cmd.SetInt(i__1++, cardID);
		        cmd.SetInt(i__1++, card.GetDataSourceID());
		        cmd.SetDate(i__1++, XPCalendar.GetInstance().GetTime());
		        cmd.SetInt(i__1++, crcOfDocLocation.m_crcA);
		        cmd.SetInt(i__1++, crcOfDocLocation.m_crcB);
		        // CheckLinkOnly is 0 when there is no refresh info.
		        cmd.SetInt(i__1++, (null == m_refreshInfo) ? 0 : (m_refreshInfo.checkLinkOnly ? 1 : 0));
		        if (0 != crawlerID)
		        {
			        cmd.SetInt(i__1++, crawlerID);
		        }
		        if (bHasRefreshInfo)
		        {
			        if (bRefreshDate)
			        {
				        cmd.SetDate(i__1++, m_refreshInfo.refreshDate);
				        cmd.SetInt(i__1++, m_refreshInfo.refreshRateUnits);
				        cmd.SetInt(i__1++, m_refreshInfo.refreshRateNum);
				        cmd.SetInt(i__1++, m_refreshInfo.deletionDelayUnits);
				        cmd.SetInt(i__1++, m_refreshInfo.deletionDelayNum);
			        }
			        if (bExpirationDate)
			        {
				        cmd.SetDate(i__1++, expirationDate);
			        }
		        }

		        cmd.Execute(trans);
			}
			finally
			{
                PTProfiler.Block.End("PTCrawlUtils.InsertCardInternalInfo");
			}
		}

		/// <summary>
		/// Fills m_refreshInfo from the crawler's settings: refresh and expiration dates are the
		/// next time after now for their unit and number, or null when either is 0. m_refreshInfo
		/// is assigned before the first Crawl() call, so without a crawl the error is swallowed and
		/// the field holds a PTCardRefreshInfo with only its default values.
		/// </summary>
		protected virtual void PrepareCardRefreshInfo()
		{
			// for the non-crawler case, crawl is null
			try
			{
				m_refreshInfo = new PTCardRefreshInfo();
				m_refreshInfo.deletionDelayUnits = Crawl().Crawler().GetCardMissingDocumentDeletionDelayUnits();
				m_refreshInfo.deletionDelayNum = Crawl().Crawler().GetCardMissingDocumentDeletionDelayValue();
				m_refreshInfo.checkLinkOnly = Crawl().Crawler().GetCheckLinkOnly();
				XPDateTime now = XPCalendar.GetInstance().GetTime();
				m_refreshInfo.refreshRateUnits = Crawl().Crawler().GetCardRefreshRateUnits();
				m_refreshInfo.refreshRateNum = Crawl().Crawler().GetCardRefreshRateValue();

				if(m_refreshInfo.refreshRateUnits == 0 || 0 == m_refreshInfo.refreshRateNum)
				{
					m_refreshInfo.refreshDate = null;
				}			
				else
				{
					m_refreshInfo.refreshDate = Global.CalculateNextTime(
						m_refreshInfo.refreshRateUnits, 
						m_refreshInfo.refreshRateNum, 
						now);
				}

				int expirationDelayUnits = Crawl().Crawler().GetCardExpirationDelayUnits();
				int expirationDelayNum = Crawl().Crawler().GetCardExpirationDelayValue();
				if (expirationDelayUnits == 0 || 0 == expirationDelayNum)
				{
					m_refreshInfo.expirationDate = null;
				}
				else
				{
					m_refreshInfo.expirationDate = Global.CalculateNextTime(
						expirationDelayUnits, 
						expirationDelayNum, 
						now);
				}
			}
			catch (Exception )
			{
			}
		}

		#endregion

		#region StoreSingleCardInDB
		/// <summary>
		/// Fixed parts of the PTInternalCardInfo insert; InsertCardInternalInfo places optional
		/// column names between COLUMNS1 and COLUMNS2 and their placeholders between VALUES1 and
		/// VALUES2.
		/// </summary>
		private const string sqlInsertInternalCardInfo_COLUMNS1 = "INSERT INTO PTInternalCardInfo(CardID, " + 
			"DataSourceID, LastRefreshed, LocationCRC_A, LocationCRC_B, " +
			"CheckLinkOnly";
		private const string sqlInsertInternalCardInfo_COLUMNS2 = ")";

		private const string sqlInsertInternalCardInfo_VALUES1 = " VALUES(?, ?, ?, ?, ?, ?";
		private const string sqlInsertInternalCardInfo_VALUES2 = ")";

		/// <summary>
		/// Stores one card through StoreCardsInDB and records the outcome: a failed store reports
		/// SUBMIT_ERROR_OTHER with numCardsWithFullTextIndexingFailure set to 1; a success counts
		/// one card stored and marks it DIRTY when SETTING_INDEX_FAILED is non-zero.
		/// </summary>
		private void StoreSingleCardInDB(IPTCard card, PTCardBulkSubmitResult result)
		{
			IPTCard[] cards = new IPTCard[1] {card};

			StoreCardsInDB(cards);
			IPTCardChooser cardChooser = new PTCardChooser(ITEM_CARDCLASS_MASK);

			if (cardChooser.match(card, ITEM_FAILED_CARD))
			{
				result.numCardsWithFullTextIndexingFailure = 1;
				result.SetError(SUBMIT_ERROR_OTHER, "storing cards in DB failed", null);
			}
			else
			{
				// Exactly 1
				result.numCardsSuccessfullyStored = 1;

				int status = INDEX_STATUS_CLEAN;
				bool mustSetPortalIndexingFailed = (0 != card.GetCardSettingsAsInt(SETTING_INDEX_FAILED));
				if (mustSetPortalIndexingFailed)
				{
					status = INDEX_STATUS_DIRTY;
					
					int cardID = ((IPTServerContext)card).GetObjectID();
					
					int[] cards1 = new int [1];
					cards1[0] = cardID;

					MarkCardsStatus(cards1, status);
				}
			}
		}
		#endregion

		#region inner classes
		
		/// <summary>
		/// Lets StoreCardRowWithAutoRename hand back the property bag it finally used, since it
		/// replaces the bag reference internally.
		/// </summary>
		private class PropBagHolder
		{
			internal IXPPropertyBag bag;
			internal PropBagHolder( IXPPropertyBag b )
			{
				bag = b;
			}
		}

		#endregion

		#region Convenience PTHCrawlUtils methods

		/// <summary>
		/// Without a crawl this returns an empty string instead of calling Crawl(), which raises an
		/// error for non-crawl callers.
		/// </summary>
		private string GetDataSourceProviderCLSID()
		{
			if (m_crawl == null)
			{
				return "";
			}
			return Crawl().DataSource().GetDataSourceProviderCLSID();
		}				
		#endregion
	}
}
