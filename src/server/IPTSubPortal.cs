/*
 * A subportal with getters and setters for its header and footer, its access types, default first
 * page and that page's type, navigation scheme, mandatory links, style sheet and layout settings.
 * It also provides a query for its admin folders.
 */
using System ;
using com.dalrilia.openfoundation.util ;
 

namespace com.dalrilia.server
{
	public interface IPTSubPortal : IPTObject
	{
		int GetHeaderID();
		void SetHeaderID(int nHeaderID);
		
		int GetFooterID();
		void SetFooterID(int nFooterID);
		
		int GetAccessType();
		void SetAccessType(int nAccessType);
		
		int GetDefaultFirstPageType();
		void SetDefaultFirstPageType(int nDefaultFirstPageType);
		
		int GetDefaultFirstPage();
		void SetDefaultFirstPage(int nDefaultFirstPage);
		
		int GetNavigationScheme();
		void SetNavigationScheme(int nNavigationScheme);
		
		int GetMandatoryLinksID();
		void SetMandatoryLinksID(int nMandatoryLinksID);
		
		int GetRelatedResourcesAccessType();
		void SetRelatedResourcesAccessType(int nRRAccessType);
		
		String GetStyleSheet();
		void SetStyleSheet(String sStyleSheet);

		IPTQueryResult QueryAdminFolders();

		bool GetLayoutEnabled();
		void SetLayoutEnabled(bool bEnabled);

		String GetLayoutOptions();
		void SetLayoutOptions(String strOptions);
	}
}
