/*
 * Directory-view event that takes the type name AS_EVENT_DIRVIEW at construction and adds an int
 * folder id stored under PROPERTY_FOLDERID.
 */
namespace com.dalrilia.analytics.openusage
{
	public class DirViewEventDelegate : ASPortalEventDelegate, IDirViewEvent, IASPortalEvent, IASEvent
	{
		public DirViewEventDelegate()
		{
			init("AS_EVENT_DIRVIEW");
		}
		public virtual int getFolderId()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_FOLDERID"));
		}
		public virtual void setFolderId(int id)
		{
			eventDelegator.setValue("PROPERTY_FOLDERID", id);
		}
	}
}
