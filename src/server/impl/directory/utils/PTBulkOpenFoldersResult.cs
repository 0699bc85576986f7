/*
 * Holds one folder's data from a bulk open: its ID, access list and folder object.
 */
namespace com.dalrilia.server.impl.directory.utils
{
	using IPTAccessList = com.dalrilia.server.IPTAccessList;
	
	public class PTBulkOpenFoldersResult
	{
		public int folderID;
		public IPTAccessList folderACL;
		public IPTFolder folder;
		
		public PTBulkOpenFoldersResult()
		{
		}
	}
}
