/*
 * Read-only view of a subportal's ID, name and the settings that IPTSubPortal reads and writes;
 * here the first page getter is named GetDefaultFirstPageID.
 */
using System;
namespace com.dalrilia.server
{
	public interface IPTSubPortalInfo
	{
		int GetObjectID();
		
		String GetName();
		
		int GetHeaderID();
		
		int GetFooterID();
		
		int GetAccessType();
		
		int GetDefaultFirstPageType();
		
		int GetDefaultFirstPageID();
		
		int GetNavigationScheme();
		
		int GetMandatoryLinksID();
		
		int GetRelatedResourcesAccessType();
		
		String GetStyleSheet();

		bool GetLayoutEnabled();

		String GetLayoutOptions();
	}
}
