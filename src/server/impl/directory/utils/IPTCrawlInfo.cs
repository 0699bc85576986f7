using System;

namespace com.dalrilia.server.impl.directory.utils
{
	/// <summary>
	/// Crawl info object - allows crawl object to retrieve information about the
	/// crawler being used to do this crawl operation
	/// </summary>
	[System.CLSCompliant(false)]
	public interface IPTCrawlInfo : IPTCrawlUtils
	{
		#region ${METHODS}
		#region IPTCrawlInfo.Crawler
		/// <summary>
		/// The crawler that is running this crawl operation.
		/// </summary>
		IPTCrawler Crawler();
		#endregion
		#region IPTCrawlInfo.DataSource
		/// <summary>
		/// The data source being crawled.
		/// </summary>
		IPTDataSource DataSource();
		#endregion
		#region IPTCrawlInfo.UnclassifiedFolderID
		/// <summary>
		/// ID of the folder that receives cards no other rule places.
		/// </summary>
		int UnclassifiedFolderID();
		#endregion
		#region IPTCrawlInfo.IncrementCounter
		/// <summary>
		/// Adds one to the crawl counter identified by counterID.
		/// </summary>
		void IncrementCounter(int counterID);
        #endregion
        #endregion
	}
}
