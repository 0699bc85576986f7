/*
 * Document-view event that starts with a flags field whose collab-doc bit is cleared.
 */
namespace com.dalrilia.usagetracker.openusage
{

	public class DocViewEvent : UTEvent
	{
		public DocViewEvent()
		{
			setEventType(UTEvent.EVENT_DOCVIEW);
			setCollabDoc(false);
		}
	}

}
