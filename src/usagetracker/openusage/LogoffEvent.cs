/*
 * Logoff event; utDeserialize builds one when the type equals EVENT_LOGOFF.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class LogoffEvent : UTEvent
	{
		public LogoffEvent()
		{
			setEventType(UTEvent.EVENT_LOGOFF);
		}
	}

}
