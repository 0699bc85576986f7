/*
 * Lists locked object classes and locked objects per class. It can query or unlock one object by
 * class and object ID, and clears expired locks.
 */
namespace com.dalrilia.server
{
	public interface IPTLockManager : IPTUnknown
	{
		IPTQueryResult QueryForLockedObjectClasses();
		IPTQueryResult QueryLockedObjects(int classID);
		void UnlockObject(int classID, int objectID);
		void ClearAllExpiredLocks();
		IPTQueryResult QuerySingleObject(int classID, int objectID);
	}
}
