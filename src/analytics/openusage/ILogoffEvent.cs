namespace com.dalrilia.analytics.openusage
{
	/// <summary>
	/// Logoff event: only the shared portal properties.
	/// </summary>
	public interface ILogoffEvent : IASPortalEvent, IASEvent
	{
	}
}
