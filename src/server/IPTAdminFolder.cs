/*
 * Declares one folder in the admin tree, exposing its path, parent IDs, level, default ordering,
 * job and folder types, and the IPTAdminCatalog that owns it. Queries of subfolders and contained
 * objects return IPTQueryResult.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAdminFolder : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		System.String GetPath();
		
		System.Object[] GetParentIDs();
		
		int GetFolderLevel();
		
		System.Object[][] GetDefaultOrderBy();
		
		void  SetDefaultOrderBy(System.Object[][] Value);
		
		IPTAdminCatalog GetAdminCatalog();
		
		int GetParentFolderID();
		
		int QuerySubfoldersCount();
		
		/// <summary>
		/// The two QuerySubfolders overloads differ only in the order-by argument, which is either
		/// an object or a single int.
		/// </summary>
		IPTQueryResult QuerySubfolders(int lPropIDMask, int lDepth, System.Object vOrderBy, int lSkipRows, int lMaxRows, System.Object[][] vQueryFilter);
		
		IPTQueryResult QuerySubfolders(int lPropIDMask, int lDepth, int vOrderBy, int lSkipRows, int lMaxRows, System.Object[][] vQueryFilter);
		
		/// <summary>
		/// QueryObjectsCount and QueryObjects take the same bSecureCountOnly flag, and both return
		/// an IPTQueryResult rather than a plain number.
		/// </summary>
		IPTQueryResult QueryObjectsCount(bool bSecureCountOnly);
		
		IPTQueryResult QueryObjects(bool bSecureCountOnly);
		
		int GetJobType();
		
		void  SetJobType(int Value);
		
		int GetFolderType();
		
		void  SetFolderType(int Value);
		
		IPTQueryResult GetPathAsQueryResult();
	}
}
