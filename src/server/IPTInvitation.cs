/*
 * Declares an invitation object that holds a default profile ID, user group IDs and a user folder
 * ID. It creates named invitation codes from an expiry date and an invite count.
 */
using oo = com.dalrilia.openfoundation;
using xp = com.dalrilia.openfoundation.util;
using openfoundation = com.dalrilia.openfoundation.util;
namespace com.dalrilia.server
{
	public interface IPTInvitation : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		int GetDefaultProfileID();
		void SetDefaultProfileID(int nDefaultProfileID);
		object[] GetUserGroupIDs();
		void SetUserGroupIDs(int[] arUserGroupIDs);
		void SetUserGroupIDs(object[] arUserGroupIDs);
		IPTQueryResult QueryInvitationCodes();
		string CreateNewInvitationCode(string strName, xp.XPDateTime dtExpirationDate, int nNumInvites);
		int GetUserFolderID();
		void SetUserFolderID(int nUserFolderID);
	}
}
