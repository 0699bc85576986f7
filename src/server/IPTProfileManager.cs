/*
 * Declares user profile access by user ID: properties with a request-edit flag, an IPTUserInfo,
 * managed communities and the user name as an object. It also covers a jagged user info map and
 * setup and cleanup of a profile community.
 */
using com.dalrilia.openfoundation.util;


namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTProfileManager.
    /// </summary>
    public interface IPTProfileManager : IPTUnknown {
        IPTObjectProperties GetUserProperties(int nUserID, bool bRequestEdit);
        IPTUserInfo GetUserInfo(int nUserID);
        void SetUserInfoMap(object[][] Value);

        object[][] GetUserInfoMap();

        IPTQueryResult GetManagedCommunities(int nUserID);

        object GetUserName(int nUserID);
        void SetupProfileCommunity(int nUserID);
        void CleanupProfileCommunity();


    }
}
