
/*
 * Declares object management bound to an IPTSession and one managed class ID. Objects are created
 * in an admin folder, then cloned, deleted, or opened with an optional initial lock. They are
 * queried with a property mask, folder, ordering, paging and filter, counted, and read or written
 * through untyped data streams.
 */
namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTObjectManager.
    /// </summary>
	public interface IPTObjectManager : IPTUnknown {
        IPTSession GetSession();
        int GetManagedClassID();
        object[][] GetSchema();
        object Create(int lAdminFolderID);
        int Clone(int nObjectID, int iFolderID);
        int Clone(int nObjectID, string sNewName);
        /// <summary>
        /// Clone takes a folder ID, a new name, or an untyped object carrying either, and returns
        /// an int.
        /// </summary>
        int Clone(int nObjectID, object vNewNameOrNewFolderID);
        void Delete(int nObjectID);
        object[] DeleteObjects(int[] ObjectIDs);
        object[] DeleteObjects(int ObjectIDs);
        object Open(int nObjectID, bool bLockInitially);
        IPTQueryResult SimpleQuery(int lFolderID, int OrderBy);
        /// <summary>
        /// These overloads differ only in the type of vOrderBy: a jagged int array, an int array, a
        /// single int, or an untyped object.
        /// </summary>
        IPTQueryResult Query(int nPropIDMask, int lFolderID, int[][] vOrderBy, int nSkipRows, int nMaxRows, object[][] vQueryFilter);
        IPTQueryResult Query(int nPropIDMask, int lFolderID, int[] vOrderBy, int nSkipRows, int nMaxRows, object[][] vQueryFilter);
        IPTQueryResult Query(int nPropIDMask, int lFolderID, int vOrderBy, int nSkipRows, int nMaxRows, object[][] vQueryFilter);
        IPTQueryResult Query(int nPropIDMask, int lFolderID, object vOrderBy, int nSkipRows, int nMaxRows, object[][] vQueryFilter);
        int QueryCount(int lFolderID, object[][] vQueryFilter);
        IPTQueryResult QuerySingleObject(int nObjectID);
        object GetReadDataStream(int nObjectID, object pbstrNote);
        object GetWriteDataStream(int objId, string bstrNote);
        void ClearData(int objId);
        bool IsObjectAccessible(int lObjectID, int lUserID, int lMinAccessLevel);
        int GetCreationRight();
        int[] LookupObjectIdFromName(string objectName);
	}
}
