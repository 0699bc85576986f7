/*
 * Exposes the outcome of a search: the returned, skipped and total match counts, and spelling
 * corrections indexed first by misspelling and then by correction. It also gives breakdown groups,
 * each with its own label, counts and narrowing query, and per-result fields and KWIC fields read
 * by rank and property ID. Results that fall outside every group have their own count, query and
 * rank mapping.
 */
using System;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server
{
	public interface IPTSearchResponse : IPTUnknown
	{
		// standard counts
		int GetResultsReturned();
		int GetSkipped();
		int GetTotalMatches();
		int GetWarning();

		// for misspelled words and corrections
		int GetNumMisspelledTokens();
		String GetMisspelledToken( int nIndex );
		int GetNumCorrections( int nIndex );
		/// <summary>
		/// Indexing is two-level: pick a misspelling first, then one of the
		/// GetNumCorrections(nIndex) corrections for it.
		/// </summary>
		String GetCorrectedToken( int nMisspellingIndex, int nCorrectionIndex );
		int GetCorrectionFrequency( int nMisspellingIndex, int nCorrectionIndex );

		// for breakdown counts
		int GetNumGroups();
		String GetGroupLabel( int nGroupIndex );
		/// <summary>
		/// Unlike the returned count beside it, the group total comes back as a string.
		/// </summary>
		String GetTotalResultsInGroup( int nGroupIndex );
		int GetReturnedResultsInGroup( int nGroupIndex );
		IPTSearchQuery GetQueryForGroup( int nGroupIndex );

		// Other "meta"-data
		int GetRank( int nGroup, int nRowWithinGroup );
		int GetReturnedResultsNotInAnyGroup();
		IPTSearchQuery GetQueryForAllOthers();
		/// <summary>
		/// Converts a position among the ungrouped results into a rank that the field getters
		/// accept.
		/// </summary>
		int GetRankForUncategorizedDoc( int rankWithinAllOthers );
		/// <summary>
		/// The total of ungrouped results comes back as an untyped object, not as an int.
		/// </summary>
		Object GetTotalResultsNotInAnyGroup();

		// for the actual results
		int GetFieldsAsInt( int nRank, int nPropertyID );
		String GetFieldsAsString( int nRank, int nPropertyID );
		XPDateTime GetFieldsAsXPDateTime( int nRank, int nPropertyID );
		double GetFieldsAsDouble( int nRank, int nPropertyID );
		Object GetFieldsAsObject( int nRank, int nPropertyID );

		// for the actual results 
		int GetKWICFieldsAsInt( int nRank, int nPropertyID );
		/// <summary>
		/// These mirror the plain field getters, with the same addressing by rank and property ID.
		/// </summary>
		String GetKWICFieldsAsString( int nRank, int nPropertyID );
		XPDateTime GetKWICFieldsAsXPDateTime( int nRank, int nPropertyID );
		double GetKWICFieldsAsDouble( int nRank, int nPropertyID );
		Object GetKWICFieldsAsObject( int nRank, int nPropertyID );

		// Other "meta"-data
		String GetResultPath( int nRank );
		String GetResultApp( int nRank );
		String GetResultSubType( int nRank );
		String GetResultAbsType( int nRank );
		int GetResultSize( int nRank );
		bool GetIsBestBet( int nRank );
		String GetResultACL( int nRank );
		String GetResultFolderACL( int nRank );

		// For Internal Field Values e.g. prtlsrch_bestbet
		String GetResultInternalField( int nRank, int nInternalFieldID );

		// Free up the result resources
		void Clear() ;
	}
}
