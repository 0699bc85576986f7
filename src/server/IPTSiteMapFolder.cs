/*
 * A site map folder that creates subfolders, creates, opens and deletes links by object ID,
 * queries links and subfolders, and reports its path, depth and parent.
 */
using System ;
using com.dalrilia.openfoundation.util ;

namespace com.dalrilia.server
{
	public interface IPTSiteMapFolder : IPTObject
	{
		String GetPath();
		IPTSiteMapFolder CreateSubfolder(String strName, String strDesc);
		IPTSiteMapLink CreateLink();
		IPTSiteMapLink OpenLink(int nObjectID);
		void DeleteLink(int nObjectID);
		
		IPTQueryResult QueryLinks();
		IPTQueryResult QuerySubfolders(bool bGetSubSub);
		IPTQueryResult QuerySubfoldersRecursive();
		void SetParent(IPTSiteMapFolder objParentFolder);

		String GetGID();
		int GetFolderDepth();
		int GetParentFolderID();
	}
}
