namespace com.dalrilia.analytics.openusage
{
	/// <summary>
	/// Login event: only the shared portal properties.
	/// </summary>
	public interface ILoginEvent : IASPortalEvent, IASEvent
	{
	}
}
