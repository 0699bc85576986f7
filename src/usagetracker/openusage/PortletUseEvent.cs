/*
 * Portlet-use event; check2send drops it when the source is the portal.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class PortletUseEvent : UTEvent
	{
		public PortletUseEvent()
		{
			setEventType(UTEvent.EVENT_PORTLETUSE);
		}
	}

}
