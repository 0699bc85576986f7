/*
 * Search event contract that adds a rank, a query id, the search string and a search type string.
 * ASEventConstants holds the BASIC_SEARCH_TYPE and ADVANCED_SEARCH_TYPE strings.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public interface ISearchEvent : IASPortalEvent, IASEvent
    {
        int getSearchRank();
        
		void setSearchRank(int searchRank);
        
		String getQueryId();
        
		void setQueryId(String queryID);
        
		String getSearchString();
        
		void setSearchString(String searchString);
        
		String getSearchType();
        
		void setSearchType(String searchType);
    }
}
