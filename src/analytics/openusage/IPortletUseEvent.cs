namespace com.dalrilia.analytics.openusage
{
	/// <summary>
	/// Portlet use event: only the shared portal properties.
	/// </summary>
	public interface IPortletUseEvent : IASPortalEvent, IASEvent
	{
	}
}
