/*
 * Edits users through an administrator session. Each helper gets the user through the user object
 * manager and changes it; Create and SetLoginName then store and unlock it.
 */
using com.dalrilia.server;

namespace Dalrilia.Tests
{
	public static class Users
	{
		/// <summary>A new user in the Unclassified Objects admin folder with a password of its own.</summary>
		public static int Create(IPTSession admin, string name, string password)
		{
			IPTUser user = (IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)user).SetName(name);
			user.SetPassword(password);
			((IPTStorable)user).Store();
			((IPTServerContext)user).UnlockObject();
			// Returned so that callers can compare it with the user ID a session for this user
			// reports.
			return ((IPTServerContext)user).GetObjectID();
		}

		public static void SetLoginName(IPTSession admin, int id, string name)
		{
			IPTUser user = (IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(id, true);
			user.SetLoginName(name);
			((IPTStorable)user).Store();
			((IPTServerContext)user).UnlockObject();
		}

		public static void Lock(IPTSession admin, int id)
		{
			((IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(id, false)).SetLockedStatus(true);
		}
	}
}
