/*
 * Describes a storable server object with its session, ID, owner, access list and access level. It
 * also exposes a lock and its state, integer settings, and who last modified it.
 */
using com.dalrilia.openfoundation.util ;
 
namespace com.dalrilia.server
{
	public interface IPTServerContext : IPTStorable
	{
		IPTSession GetSession();
		int GetObjectID();
		void SetObjectID(int iObjectID);
		int GetOwnerID();
		void SetOwnerID(int iOwnerID);
		IPTAccessList GetACL();
		int GetAccessLevel();
		void UnlockObject();
		bool LockObject()  ;
		int GetLockState();
		int GetSettings(int iSetting);
		int GetServerContextSettings(int iSetting);
		void SetSettings(int iSetting, int iValue);
		void SetServerContextSettings(int iSetting, int iValue);
		int GetLastModifiedBy();
		void SetLastModifiedBy(int iUser);
	}
}
