/*
 * Declares a tree of IPTAdminFolder objects addressed by integer folder IDs. The root and
 * unclassified folders are fetched directly, and any other folder is opened, created, moved,
 * copied or deleted by ID. Security can be propagated from a starting folder, optionally
 * recursively.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAdminCatalog : IPTUnknown
	{
		IPTAdminFolder GetRootAdminFolder();
		
		IPTAdminFolder GetUnclassifiedObjectsAdminFolder();
		
		IPTObjectManager GetObjectManager(int lClassID);
		
		/// <summary>
		/// bLockOnOpen is the same kind of flag that IPTCatalog.OpenFolder, OpenFolderByPath and
		/// OpenCard take.
		/// </summary>
		IPTAdminFolder OpenAdminFolder(int lAdminFolderID, bool bLockOnOpen);
		
		IPTAdminFolder CreateAdminFolder(int lParentFolderID, int lFolderType);
		
		void  MoveAdminFolder(int lFolderIDToBeMoved, int lTargetFolderID);
		
		void  CopyAdminFolder(int lFolderIDToCopy, int lTargetFolderID);
		
		void  DeleteAdminFolder(int lFolderID);
		
		System.Object[] MoveObjectsBetweenAdminFolders(System.Object[][] vsaClassAndObjectIDs, int lFromFolderID, int lTargetFolderID);
		
		void  PropagateAdminFoldersSecurity(int lStartingAdminFolderID, int lPropMode, bool bRecursive);
		
		bool IsAdminFolderAccessible(int lAdminFolderID, int lMinAccessLevel);
	}
}
