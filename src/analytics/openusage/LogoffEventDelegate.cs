/*
 * Logoff event with only the portal properties, typed as AS_EVENT_LOGOFF at construction.
 */
namespace com.dalrilia.analytics.openusage
{
	public class LogoffEventDelegate : ASPortalEventDelegate, ILogoffEvent, IASPortalEvent, IASEvent
	{
		public LogoffEventDelegate()
		{
			init("AS_EVENT_LOGOFF");
		}
	}
}
