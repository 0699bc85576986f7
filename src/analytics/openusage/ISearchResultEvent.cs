/*
 * Search-result event contract that adds the start and end of the returned range, the total match
 * count, a query id and a category filter, each stored as a separate named value.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public interface ISearchResultEvent : IASPortalEvent, IASEvent
    {
        int getEndRange();
        
		void setEndRange(int endRange);
        
		int getStartRange();
        
		void setStartRange(int startRange);
        
		int getTotalMatches();
        
		void setTotalMatches(int totalMatches);
        
		String getQueryId();
        
		void setQueryId(String str);
        
		String getCategoryFilter();
        
		void setCategoryFilter(String categoryFilter);
    }
}
