/*
 * Directory-view event contract that adds an int folder id to the portal properties.
 */
namespace com.dalrilia.analytics.openusage
{
	public interface IDirViewEvent : IASPortalEvent, IASEvent
	{
		int getFolderId();
		void setFolderId(int folderID);
	}
}
