/*
 * Event whose type string is supplied by the caller; utDeserialize builds one for unknown types.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class CustomEvent : UTEvent
	{
		public CustomEvent(string eventType)
		{
			setEventType(eventType);
		}
	}

}
