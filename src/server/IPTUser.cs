using System;
using com.dalrilia.openfoundation.util ;
namespace com.dalrilia.server
{
	/// <summary>
	/// A portal user account, with its authentication identity, passwords, lock flag and group
	/// membership.
	/// </summary>
	public interface IPTUser : IPTObject
	{
		IXPPropertyBag GetPersonalInformation();
		IPTQueryResult QueryUserGroups();

		int GetAuthenticationSourceID();
		void SetAuthenticationSourceID(int iAuthSourceID);

		String GetAuthenticationUser();
		void SetAuthenticationUser(String strAuthUserName);

		/// <summary>
		/// Stores the password already encrypted; SetPassword takes it unencrypted.
		/// </summary>
		String GetEncryptedPassword();
		void SetEncryptedPassword(String strEncryptedPassword);

		// NOTE
		// Provided for backward compatibility with Portal 4.5.
		void SetPassword(String strPassword);

		/// <summary>
		/// Reads and sets whether the account is locked.
		/// </summary>
		bool GetLockedStatus();
		void SetLockedStatus(bool bLocked);

		String GetMappingAuthName();
		void SetMappingAuthName(String strMappingAuthName);

		String GetUniqueAuthName();
		void SetUniqueAuthName(String strAuthUniqueName);

		int GetDefaultProfile();
		void SetDefaultProfile(int iDefaultProfileID);

		String GetNumericUserName();
		void SetNumericUserName(String strNumericUserName);

		/// <summary>
		/// The numeric password can be set directly or already encrypted, like the main password.
		/// </summary>
		void SetNumericPassword(String strNumericPassword);
		String GetEncryptedNumericPassword();
		void SetEncryptedNumericPassword(String strEncryptedNumericPassword);

		// NOTE :
		// Returns recursively derived usergroup about the user's usergroup
		IPTQueryResult QueryFlattenedGroups();
		
		// NOTE :
		// Returns non-recusively derived usergroup about the user's usergroups
		IPTQueryResult QueryDirectGroups();
		
		// REMARKS:
		// Returns specified types of usergroup
		// Parameters:
		//	bIncludeDynamicMemberships: if true, include dynamic memberships
		//	bIncludeStaticMemberships: if true, include static memberships
		IPTQueryResult QueryDirectGroups(bool bIncludeDynamicMemberships, bool bIncludeStaticMemberships);

		/// <summary>
		/// The login name is stored apart from the user name used for authentication.
		/// </summary>
		String GetLoginName();
		void SetLoginName(String strLoginName);

		/// <summary>
		/// IsGuestUser is also based on the user type.
		/// </summary>
		int GetUserType();
		bool IsGuestUser();
		void SetUserType(int nUserType);
	}
}
