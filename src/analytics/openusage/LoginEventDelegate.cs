/*
 * Login event with only the portal properties, typed as AS_EVENT_LOGIN at construction.
 */
namespace com.dalrilia.analytics.openusage
{
	public class LoginEventDelegate : ASPortalEventDelegate, ILoginEvent, IASPortalEvent, IASEvent
	{
		public LoginEventDelegate()
		{
			init("AS_EVENT_LOGIN");
		}
	}
}
