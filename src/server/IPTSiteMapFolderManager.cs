/*
 * Deletes a site map folder tree, opens cached folder info, and moves one folder under another.
 */
using System;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server
{
	public interface IPTSiteMapFolderManager
	{
		Object[] RecursiveDelete(int nSiteMapFolderID);
		IPTSiteMapFolderInfo CachedOpenSiteMapFolderInfo(int nSiteMapFolderID);
		void MoveFolder(int nFolderToMove, int nDestinationFolder);
	}
}
