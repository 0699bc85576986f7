/*
 * Reads the current user's identity, groups, community memberships, pages, rights and subportal;
 * several of these have matching Clear methods for their caches. It also stores personal settings,
 * preferences scoped by portlet ID, and session preferences. Changes to session preferences can be
 * reported to a registered IPTSessionPrefChangeNotification callback.
 */
using System;
using com.dalrilia.openfoundation.util ;
namespace com.dalrilia.server
{
	public interface IPTSessionInfo
	{
		int GetCurrentUserID();
		String GetCurrentUserName();
		Object GetCurrentUserGroupIDs();
		IPTQueryResult GetCurrentCommunityMembership();
		/// <summary>
		/// Pairs with GetCurrentCommunityMembership above, whose result is held in a cache.
		/// </summary>
		void ClearCurrentCommunityMembershipCache();
		IPTQueryResult GetCurrentMyPages();
		void ClearCurrentMyPagesCache();
		/// <summary>
		/// Looks up a single page of the current user by ID, beside the full list that
		/// GetCurrentMyPages returns.
		/// </summary>
		IPTPageInfo GetCurrentMyPage(int _nPageID);
		// NOTE:
		// Returns the referenced gadgetID if cache already contains the gadget, otherwise returns 0;
		int CheckGadgetAccess(int nGadgetID);
		String GetCurrentAuthUniqueName();
		/// <summary>
		/// Reads all personal settings at once; AddPersonalSetting has one overload per value type,
		/// including float and double.
		/// </summary>
		Object[][] LookupPersonalSettings();
		void AddPersonalSetting(String strPersonalSetting, int iValue);
		void AddPersonalSetting(String strPersonalSetting, String strValue);
		void AddPersonalSetting(String strPersonalSetting, XPDateTime ptdtValue);
		void AddPersonalSetting(String strPersonalSetting, float fValue);
		void AddPersonalSetting(String strPersonalSetting, double dValue);
		void AddPersonalSetting(String strPersonalSetting, Object oValue);
		void RemovePersonalSetting(String strPersonalSetting);
		/// <summary>
		/// Every preference call here takes a portlet ID that scopes it, and both lookups return
		/// jagged arrays.
		/// </summary>
		Object[][] LookupPreferences(String[] astrPreferenceNames, int nPortletID);
		Object[][] LookupPreference(String strPreferenceName, int nPortletID);
		void AddPreference(String strPreferenceName, int nPreferenceValue, int nPortletID);
		void AddPreference(String strPreferenceName, String strPreferenceValue, int nPortletID);
		void AddPreference(String strPreferenceName, XPDateTime xpdtPreferenceValue, int nPortletID);
		void AddPreference(String strPreferenceName, double dPreferenceValue, int nPortletID);
		void AddPreference(String strPreferenceName, Object oPreferenceValue, int nPortletID);
		/// <summary>
		/// Sets many preferences at once from a jagged name and value array, with a flag for
		/// deleting the portlet's existing preferences.
		/// </summary>
		void AssignPreferences(Object[][] aoPreferenceNameValuePairs, bool bDeleteOldPreferences, int nPortletID);
		void RemovePreference(String strPreferenceName, int nPortletID);
		void RemovePreferences(String[] astrPreferenceNames, int nPortletID);
		IPTQueryResult QueryActivityRights();
		/// <summary>
		/// Activity rights can be checked by numeric ID or by URI string.
		/// </summary>
		bool CheckForActivityRight(int iActivityID);
		bool CheckForActivityRight(String strActivityURI);
		IPTMyPortalGadgetContent QueryHeaderAndFooter(Object AppDataStateObject, String strUserInterfaceID, int iMode, bool bReturnAllGadgets);
		IPTSubPortalInfo GetCurrentUserCachedSubPortalInfo();
		String GetCurrentUserLoginName();
		void ClearCurrentActivityRightsCache();
		/// <summary>
		/// Returns an int, as CheckGadgetAccess does, rather than a bool.
		/// </summary>
		int CheckWebServiceAccess(int nWebServiceID);
		IPTQueryResult GetCurrentUserCachedPluggablePages();
		bool CheckPropertySearchRight(int nPropertyID);
		void ClearSearchablePropertyCache();
		Object GetCurrentCollabRoleMemberships();
		int GetCurrentUserAdminFolderID();
		bool CheckCurrentUserIsAdmin();
		bool CheckCurrentUserIsGuest();
		void SetOverrideSubportal(int nSubportalID);
		
		// NOTE: Session pref APIs
		bool AddSessionPreference(String strSessionPreference, String strValue);
		/// <summary>
		/// Adds a flag for CSP encoding; the remove and plural lookup calls also have overloads
		/// with this flag, while the singular lookup does not.
		/// </summary>
		bool AddSessionPreference(String strSessionPreference, String strValue, bool bCSPEncode);
		bool AddSessionPreferences(String[][] arrPrefNameValues, bool bCSPEncode);	// array of 2 element arrays: pref name is element 0, value as 1

		void RemoveSessionPreference(String strSessionPreference);
		void RemoveSessionPreference(String strSessionPreference, bool bCSPEncode);
		/// <summary>
		/// Unlike the Object[][] preference lookups, session preferences are strings on the way in
		/// and on the way out.
		/// </summary>
		String[][] LookupSessionPreferences(String[] astrPreferenceNames);
		String[][] LookupSessionPreferences(String[] astrPreferenceNames, bool bCSPEncode);
		String[][] LookupSessionPreference(String strSessionPreferenceName);
		/// <summary>
		/// Registers the object whose OnSessionPrefAdd and OnSessionPrefRemove methods receive
		/// session preference changes.
		/// </summary>
		void SetSessionPreferenceChangeCallback(IPTSessionPrefChangeNotification ptSessionPrefChangeNotification);
	}
}
