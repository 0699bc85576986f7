/*
 * Search event; check2send drops it when the source is the portal.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class SearchEvent : UTEvent
	{
		public SearchEvent()
		{
			setEventType(UTEvent.EVENT_SEARCH);
		}
	}

}
