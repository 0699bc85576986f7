/*
 * Login event; utDeserialize builds one when the type equals EVENT_LOGIN.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class LoginEvent : UTEvent
	{
		public LoginEvent()
		{
			setEventType(UTEvent.EVENT_LOGIN);
		}
	}

}
