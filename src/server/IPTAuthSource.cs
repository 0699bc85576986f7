/*
 * Declares an authentication source: its provider CLSID and prefix, sync type and support, groups
 * for full sync, default profile and profile map, folders that receive new or deleted users and
 * groups, provider info, partner and web service IDs, and creation of a remote user.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAuthSource : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		System.String GetProviderCLSID();
		
		void  SetProviderCLSID(System.String Value);
		
		System.String GetPrefixString();
		
		int GetSyncType();
		
		void  SetSyncType(int Value);
		
		int GetEveryoneGroupID();
		
		/// <summary>
		/// PutEveryoneGroupID is the setter paired with GetEveryoneGroupID, despite the different
		/// prefix.
		/// </summary>
		void  PutEveryoneGroupID(int Value);
		
		System.Object[] GetFullSyncGroups();
		
		/// <summary>
		/// The full-sync group IDs can be set from an int array or an object array, but they are
		/// always read back as an object array.
		/// </summary>
		void  SetFullSyncGroups(int[] Value);
		
		void  SetFullSyncGroups(System.Object[] Value);
		
		int GetDefaultProfileForNewUsers();
		
		void  SetDefaultProfileForNewUsers(int Value);
		
		int GetBulkCopyNum();
		
		void  SetBulkCopyNum(int Value);
		
		com.dalrilia.openfoundation.util.IXPPropertyBag GetProviderInfo();
		
		/// <summary>
		/// Provider info is set from a property bag or from a string and is read back as a property
		/// bag.
		/// </summary>
		void  SetProviderInfo(com.dalrilia.openfoundation.util.IXPPropertyBag Value);
		
		void  SetProviderInfo(System.String Value);
		
		int GetAuthPartnerID();
		
		void  SetAuthPartnerID(int Value);
		
		bool GetUseDefaultProfilesMap();
		
		void  SetUseDefaultProfilesMap(bool Value);
		
		/// <summary>
		/// The profile map is set from three arrays given together, as int arrays or object arrays.
		/// It is read back through three separate getters, one per array.
		/// </summary>
		void  SetDefaultProfilesMap(int[] vsaUserGroupIDs, int[] vsaUserIDs, int[] vsaFolderIDs);
		
		void  SetDefaultProfilesMap(System.Object[] vsaUserGroupIDs, System.Object[] vsaUserIDs, System.Object[] vsaFolderIDs);
		
		System.Object[] GetDefaultProfilesMap_GroupIDs();
		
		System.Object[] GetDefaultProfilesMap_UserIDs();
		
		System.Object[] GetDefaultProfilesMap_FolderIDs();
		
		int GetSupportsSync();
		
		void  SetSupportsSync(int Value);
		
		int GetNewUserFolderID();
		
		void  SetNewUserFolderID(int Value);
		
		int GetNewGroupFolderID();
		
		void  SetNewGroupFolderID(int Value);
		
		int GetDeletedUserFolderID();
		
		void  SetDeletedUserFolderID(int Value);
		
		int GetDeletedGroupFolderID();
		
		void  SetDeletedGroupFolderID(int Value);
		
		int GetWebServiceID();
		
		void  SetWebServiceID(int Value);
		
		/// <summary>
		/// EnableAgentDisabledUsers returns an int, as does GetAgentDisabledUsersCount.
		/// </summary>
		int EnableAgentDisabledUsers();
		
		int GetAgentDisabledUsersCount();
		
		void  SetImportCrossASMembers(bool bImportMembers);
		
		bool GetImportCrossASMembers();
		
		/// <summary>
		/// The new user is placed in the admin folder given by nAdminFolderID. Group membership is
		/// passed by unique name in an object array, and the result is an int.
		/// </summary>
		int CreateRemoteUser(int nAdminFolderID, System.String sUniqueName, System.String sAuthenticationName, System.String sLoginName, System.String sDisplayName, System.Object[] arrGroupUniqueNames);
	}
}
