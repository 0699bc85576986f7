/*
 * Search-result event typed AS_EVENT_SEARCHRESULT that stores the start and end of the result
 * range, the total match count, a query id and a category filter as separate named values in the
 * inner event.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public class SearchResultEventDelegate : ASPortalEventDelegate, ISearchResultEvent, IASPortalEvent, IASEvent
	{
		public SearchResultEventDelegate()
		{
			init("AS_EVENT_SEARCHRESULT");
		}
		public virtual int getEndRange()
		{
			// Each of the three int getters unboxes directly and throws if its value was never set
			// or holds another type.
			return (int)((int)eventDelegator.getValue("PROPERTY_ENDRANGE"));
		}
		public virtual void setEndRange(int endRange)
		{
			eventDelegator.setValue("PROPERTY_ENDRANGE", endRange);
		}
		public virtual int getStartRange()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_STARTRANGE"));
		}
		public virtual void setStartRange(int startRange)
		{
			eventDelegator.setValue("PROPERTY_STARTRANGE", startRange);
		}
		public virtual int getTotalMatches()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_TOTALMATCHES"));
		}
		public virtual void setTotalMatches(int totalMatches)
		{
			eventDelegator.setValue("PROPERTY_TOTALMATCHES", totalMatches);
		}
		public virtual String getQueryId()
		{
			return (String)eventDelegator.getValue("PROPERTY_QUERYID");
		}
		public virtual void setQueryId(String str)
		{
			eventDelegator.setValue("PROPERTY_QUERYID", str);
		}
		public virtual String getCategoryFilter()
		{
			// The string cast passes a stored null through unchanged.
			return (String)eventDelegator.getValue("PROPERTY_CATEGORYFILTER");
		}
		public virtual void setCategoryFilter(String categoryFilter)
		{
			eventDelegator.setValue("PROPERTY_CATEGORYFILTER", categoryFilter);
		}
	}
}
