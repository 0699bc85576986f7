/*
 * Search-result event; check2send drops it when the source is the portal.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class SearchResultEvent : UTEvent
	{
		public SearchResultEvent()
		{
			setEventType(UTEvent.EVENT_SEARCH_RESULT);
		}
	}

}
