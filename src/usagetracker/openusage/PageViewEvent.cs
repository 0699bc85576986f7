/*
 * Page-view event; utDeserialize builds one when the type equals EVENT_PAGEVIEW.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class PageViewEvent : UTEvent
	{
		public PageViewEvent()
		{
			setEventType(UTEvent.EVENT_PAGEVIEW);
		}
	}

}
