/*
 * Read-only view of a site map folder's name, ID, description, access level, links and subfolders.
 */
using System;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server
{
	public interface IPTSiteMapFolderInfo
	{
		IPTQueryResult QueryLinks();
		String GetName() ;
		int GetObjectID() ;
		String GetDescription() ;
		IPTQueryResult QuerySubfolders() ;
		int GetAccessLevel() ;
	}
}
