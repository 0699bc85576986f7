/*
 * Event whose type string comes from its constructor argument.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class GenericEvent : UTEvent
	{
		public GenericEvent(string eventType)
		{
			setEventType(eventType);
		}
	}

}
