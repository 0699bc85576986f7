namespace com.dalrilia.analytics.openusage
{
	/// <summary>
	/// Page view event: only the shared portal properties.
	/// </summary>
	public interface IPageViewEvent : IASPortalEvent, IASEvent
	{
	}
}
