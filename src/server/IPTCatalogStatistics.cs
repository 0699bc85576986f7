/*
 * Declares card popularity statistics: a sampling rate, reporting a card access, lowering a card's
 * weight by a percentage, per-card statistics, and paged lists of popular or unpopular cards by
 * folder or branch. It also returns most or least popular content per class.
 */
using System;

namespace com.dalrilia.server
{
	using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
	
	public interface IPTCatalogStatistics : IPTUnknown
	{
		int GetPopularitySamplingRate();
		
		void  SetPopularitySamplingRate(int Value);
		
		void  ReportCardAccess(int lCard);
		
		/// <summary>
		/// The decrease is given as a double percentage for a single card ID.
		/// </summary>
		void  DecreaseCardPopularityWeight(double dblPercentDecreaseInWeight, int nCardID);
		
		IPTQueryResult QueryCardPopularityStatistics(int nCardID);
		
		/// <summary>
		/// Each Folder query has a Branch twin with the same parameters, so only the method name
		/// chooses between them.
		/// </summary>
		IPTQueryResult QueryPopularCardsByFolder(int nFolderID, int lSkipRows, int lMaxRows, int lPropIDMask, System.Object[][] vQueryFilter);
		
		IPTQueryResult QueryPopularCardsByBranch(int nFolderID, int lSkipRows, int lMaxRows, int lPropIDMask, System.Object[][] vQueryFilter);
		
		/// <summary>
		/// A card is selected here by two criteria: a last-access cutoff date and an int popularity
		/// threshold.
		/// </summary>
		IPTQueryResult QueryUnpopularCardsByFolder(int nFolderID, XPDateTime dtNotAccessedSince, int nPopularityThreshold, int lSkipRows, int lMaxRows, int lPropIDMask, System.Object[][] vQueryFilter);
		
		IPTQueryResult QueryUnpopularCardsByBranch(int nFolderID, XPDateTime dtNotAccessedSince, int nPopularityThreshold, int lSkipRows, int lMaxRows, int lPropIDMask, System.Object[][] vQueryFilter);
		
		/// <summary>
		/// These four take a class ID and a count nCount of items to return, with no paging or
		/// filter.
		/// </summary>
		IPTQueryResult QueryMostPopularContent(int nClassID, int nCount);
		
		IPTQueryResult QueryLeastPopularContent(int nClassID, int nCount);
		
		IPTQueryResult QueryMostPopularCommunityContent(int nClassID, int nCount);
		
		IPTQueryResult QueryLeastPopularCommunityContent(int nClassID, int nCount);
	}
}
