/*
 * A site map link with a name, description, URL, target class, object and page IDs, and a parent
 * folder ID. Each of these has a getter and a setter, the link's own object ID is read-only, and
 * Store saves the link.
 */
using System ;
using com.dalrilia.openfoundation.util ;
 

namespace com.dalrilia.server
{
	public interface IPTSiteMapLink
	{
		int GetObjectID();
		
		String GetName();
		void SetName(String strValue);
		
		String GetDescription();
		void SetDescription(String strValue);
		
		String GetLinkURL();
		void SetLinkURL(String strValue);
		
		int GetLinkClassID();
		void SetLinkClassID(int nValue);
		
		int GetLinkObjectID();
		void SetLinkObjectID(int nValue);
		
		int GetLinkPageID();
		void SetLinkPageID(int nValue);
		
		void Store();
		
		int GetParentFolderID();
		void SetParentFolderID(int nValue);
	}
}
