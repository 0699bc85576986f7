namespace com.dalrilia.server.impl.directory.utils
{
	using com.dalrilia.openfoundation.util;
	using System;
	using com.dalrilia.server;
	using com.dalrilia.server.impl.core;
	
	/// <summary>
	/// Crawl utils interface!
	/// </summary>
	public interface IPTCrawlUtils
	{
		#region ${METHODS}
		#region IPTCrawlUtils.Crawl
        /// <summary>
        /// Kept only for older callers; use IPTCrawlInfo directly instead.
        /// </summary>
        [Obsolete("Deprecated - use IPTCrawlInfo to get crawl")]
		IPTCrawlInfo Crawl() ;
		#endregion
		#region IPTCrawlUtils.GetInternalSession
        /// <summary>
        /// Implements the GetInternalSession method of IPTCrawlUtils
        /// </summary>
        /// <returns></returns>
		InternalSession GetInternalSession();
		#endregion
		#region IPTCrawlUtils.CreateCardBulkSubmit
        /// <summary>
        /// Creates a card bulk submit
        /// </summary>
        /// <param name="bytesLimit"></param>
        /// <returns></returns>
		IPTCardBulkSubmit CreateCardBulkSubmit(int bytesLimit);
		#endregion
		#region IPTCrawlUtils.BulkOpenCards
        /// <summary>
        /// opens a bulk set of cards.
        /// </summary>
        /// <param name="cat">the catalog from which to open cards</param>
        /// <param name="cardIDs">the set of card IDs to open</param>
        /// <param name="skipUnviewableCards">true if this set should skip cards certain cards </param>
        /// <returns>the results array</returns>
		PTBulkOpenCardsResult [] BulkOpenCards(IPTCatalog cat, int [] cardIDs, bool skipUnviewableCards);
		#endregion
		#region IPTCrawlUtils.BulkOpenFolders
        /// <summary>
        /// opens a bulk set of folders.
        /// </summary>
        /// <param name="cat">the catalog from which to open cards</param>
        /// <param name="folderIDs">the set of folder IDs to open</param>
        /// <returns>the results array</returns>
        PTBulkOpenFoldersResult [] BulkOpenFolders(IPTCatalog cat, int [] folderIDs);
		#endregion
		#region IPTCrawlUtils.MarkCardsStatus
        /// <summary>
        /// Marks the status of the cards
        /// </summary>
        /// <param name="cardIDs"></param>
        /// <param name="status"></param>
		void MarkCardsStatus(int[] cardIDs, int status);
		#endregion
		#region IPTCrawlUtils.FullySerializeCards
        /// <summary>
        /// Sets the full serialization type on the set of cards
        /// </summary>
        /// <param name="cards"></param>
        /// <returns></returns>
		int FullySerializeCards(IPTCard[] cards);
		#endregion
		#region IPTCrawlUtils.OverrideDefaultIndexingLanguage
        /// <summary>
        /// sets the default index language - this trumps the normal indexing language 
        /// for the portal which is stored in the hosts file. 
        /// </summary>
        /// <param name="lang">the language string, which is the ISO language character for
        /// the language to use for indexing (fi, da, en, de, fr, etc.)</param>
		void OverrideDefaultIndexingLanguage(string lang);
		#endregion
		#region IPTCrawlUtils.SubmitSingleCard
        /// <summary>
        /// Submits a single card for indexing. If the user requests pending submit, then
        /// the card will not be returned as a result from the search API until a commit
        /// is made on the search service.
        /// </summary>
        /// <param name="card">the card object to submit</param>
        PTCardBulkSubmitResult SubmitSingleCard(IPTCard card);
		#endregion
		#region IPTCrawlUtils.SetCreatedProperty
        /// <summary>
        /// Sets the created-by property on the card.
        /// </summary>
        /// <param name="card"></param>
        void SetCreatedProperty(IPTCard card);
		#endregion
		#region IPTCrawlUtils.AssignObjectIDs
        /// <summary>
        /// assigns object IDs to the set of cards
        /// </summary>
        /// <param name="cards"></param>
        /// <param name="numIDs"></param>
		void AssignObjectIDs(IPTCard []cards, int numIDs);
		#endregion
		#region IPTCrawlUtils.CompleteDocURLs
        /// <summary>
        /// Completes the document URLs for the cards; sets them based on the content source type
        /// </summary>
        /// <param name="cards"></param>
		void CompleteDocURLs(IPTCard []cards);
		#endregion
		#region IPTCrawlUtils.ActOnRejectedCards
        /// <summary>
        /// Checks the CRCs of the cards and removes ones with the same CRC that have been
        /// recorded from the bulk submit. Also causes a doc CRC to be recorded if the card
        /// content cannot be indexed, thus preventing bulk storm.
        /// </summary>
        /// <param name="cards"></param>
        void ActOnRejectedCards(IPTCard[] cards);
        #endregion
        #region IPTCrawlUtils.AddRejectedDocument
        /// <summary>
        /// Causes a document CRC to be recorded if the card
        /// content cannot be indexed, thus preventing bulk storm.
        /// </summary>
        /// <param name="crc"></param>
        void AddRejectedDocument(XPCRC.XPCRCValue crc);
      #endregion
		#region IPTCrawlUtils.UpdateIndexingStatus
        /// <summary>
        /// Updates the indexing status of the cards
        /// </summary>
        /// <param name="cards"></param>
        /// <returns></returns>
		int UpdateIndexingStatus(IPTCard []cards);
		#endregion
		#region IPTCrawlUtils.FillSuccessfulResults
        /// <summary>
        /// fills the successful result object in - the successful result object should already have
        /// the submitted cards array in it.
        /// </summary>
        /// <param name="cards"></param>
        /// <param name="result"></param>
        void FillSuccessfulResults(IPTCard[] cards, PTCardBulkSubmitResult result);
		#endregion
		#region IPTCrawlUtils.LogSuccessfulCardStore
		/// <summary>
		/// Writes a log entry for a card that was stored successfully.
		/// </summary>
		void LogSuccessfulCardStore(IPTCard card);
		#endregion
		#region IPTCrawlUtils.AttachDataSourceProvider
        /// <summary>
        /// attaches the data source provider to the card
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="card"></param>
        void AttachDataSourceProvider(IPTDataSourceProvider provider, IPTCard card);
		#endregion
		#region IPTCrawlUtils.WildCardMatch
        /// <summary>
        /// Returns whether totest matches the wildcard pattern wcpattern.
        /// </summary>
        bool WildCardMatch(string totest, string wcpattern);
		#endregion
		#region IPTCrawlUtils.LogLow
		/// <summary>
		/// Low-priority crawl log message.
		/// </summary>
		void LogLow(string msg);
		#endregion
		#region IPTCrawlUtils.LogMed
		/// <summary>
		/// Medium-priority crawl log message.
		/// </summary>
		void LogMed(string msg);
		#endregion
		#region IPTCrawlUtils.LogHi
		/// <summary>
		/// High-priority crawl log message.
		/// </summary>
		void LogHi(string msg);
		#endregion
		#region IPTCrawlUtils.LogHiErr
		/// <summary>
		/// High-priority crawl log message reported as an error.
		/// </summary>
		void LogHiErr(string msg);
		#endregion
		#endregion
	}
}
