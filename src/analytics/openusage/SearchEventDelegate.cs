/*
 * Search event typed AS_EVENT_SEARCH that stores an int rank and three strings (query id, search
 * string and search type) as named values in the inner event.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public class SearchEventDelegate : ASPortalEventDelegate, ISearchEvent, IASPortalEvent, IASEvent
	{
		public SearchEventDelegate()
		{
			init("AS_EVENT_SEARCH");
		}
		public virtual int getSearchRank()
		{
			// Unboxes directly, so reading the rank before setSearchRank throws unless the store
			// already holds an int.
			return (int)((int)eventDelegator.getValue("PROPERTY_SEARCHRANK"));
		}
		public virtual void setSearchRank(int searchRank)
		{
			eventDelegator.setValue("PROPERTY_SEARCHRANK", searchRank);
		}
		/// <summary>
		/// Uses PROPERTY_QUERYID, the same key DocViewEventDelegate and SearchResultEventDelegate
		/// use for their query ids.
		/// </summary>
		public virtual String getQueryId()
		{
			return (String)eventDelegator.getValue("PROPERTY_QUERYID");
		}
		public virtual void setQueryId(String str)
		{
			eventDelegator.setValue("PROPERTY_QUERYID", str);
		}
		public virtual String getSearchString()
		{
			return (String)eventDelegator.getValue("PROPERTY_SEARCHSTRING");
		}
		public virtual void setSearchString(String str)
		{
			eventDelegator.setValue("PROPERTY_SEARCHSTRING", str);
		}
		public virtual String getSearchType()
		{
			return (String)eventDelegator.getValue("PROPERTY_SEARCHTYPE");
		}
		public virtual void setSearchType(String searchType)
		{
			eventDelegator.setValue("PROPERTY_SEARCHTYPE", searchType);
		}
	}
}
