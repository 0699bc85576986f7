/*
 * Portlet-use event with only the portal properties, typed as AS_EVENT_PORTLETUSE at construction.
 */
namespace com.dalrilia.analytics.openusage
{
	public class PortletUseEventDelegate : ASPortalEventDelegate, IPortletUseEvent, IASPortalEvent, IASEvent
	{
		public PortletUseEventDelegate()
		{
			init("AS_EVENT_PORTLETUSE");
		}
	}
}
