
/*
 * Declares a profile source with a provider CLSID string, provider info set from a property bag or
 * a string, and a group list set from int or object arrays. It also holds an auth source partner,
 * a property map, a web service ID and a portal unique key. It offers calls that clear history and
 * update one user's profile.
 */
using openfoundation = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTProfileSource.
    /// </summary>
    public interface IPTProfileSource : IPTObject{
        string GetProviderCLSID();
        void SetProviderCLSID(string Value);
        com.dalrilia.openfoundation.util.IXPPropertyBag GetProviderInfo();
        void SetProviderInfo(com.dalrilia.openfoundation.util.IXPPropertyBag Value);
        void SetProviderInfo(string Value);
        object[] GetGroupList();
        void SetGroupList(int[] Value);
        void SetGroupList(object[] Value);
        int GetAuthSourcePartner();
        void SetAuthSourcePartner(int Value);
        object[][] GetPropertyMap();
        void SetPropertyMap(object[][] Value);
        int GetWebServiceID();
        void SetWebServiceID(int Value);
        void ClearHistory();
        void SetPortalUniqueKey(int nUniqueKeyID);
        int GetPortalUniqueKey();
        void UpdateUserProfile(int nUserID);
    }
}
