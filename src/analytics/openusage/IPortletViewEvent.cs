/*
 * Portlet-view event contract that adds the GwPage and ErrPage flags to the portal properties.
 */
namespace com.dalrilia.analytics.openusage
{
	public interface IPortletViewEvent : IASPortalEvent, IASEvent
	{
		bool isGwPage();
		void setGwPage(bool bGwPage);
		bool isErrPage();
		void setErrPage(bool bErrPage);
	}
}
