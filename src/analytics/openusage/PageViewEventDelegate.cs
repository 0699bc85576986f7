/*
 * Page-view event with only the portal properties, typed as AS_EVENT_PAGEVIEW at construction.
 */
namespace com.dalrilia.analytics.openusage
{
	public class PageViewEventDelegate : ASPortalEventDelegate, IPageViewEvent, IASPortalEvent, IASEvent
	{
		public PageViewEventDelegate()
		{
			init("AS_EVENT_PAGEVIEW");
		}
	}
}
