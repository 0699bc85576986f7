/*
 * Portlet-view event; utDeserialize builds one when the type equals EVENT_PORTLETVIEW.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class PortletViewEvent : UTEvent
	{
		public PortletViewEvent()
		{
			setEventType(UTEvent.EVENT_PORTLETVIEW);
		}
	}

}
