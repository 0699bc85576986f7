/*
 * Declares a bag of per-user settings. Named values are added through overloads typed int, string,
 * date or double, looked up in batches, and merged from another instance. Common profile fields
 * such as name, email, phone and manager have their own string accessors, and the profile user ID
 * is the only integer one.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server
{
    public interface IPTUserInfo
    {
        string GetSetting(string name);
        /// <summary>
        /// Lookups return a jagged object array, and the names can be passed as a string array, a
        /// single string or an untyped object.
        /// </summary>
        object[][] LookupUserInfoSettings(string[] vsaUserInfoSettings);
        object[][] LookupUserInfoSettings(string vsaUserInfoSettings);
        object[][] LookupUserInfoSettings(object vsaUserInfoSettings);
        void AddUserInfoSetting(string bstrName, int vValue);
        void AddUserInfoSetting(string bstrName, string vValue);
        void AddUserInfoSetting(string bstrName, XPDateTime vValue);
        void AddUserInfoSetting(string bstrName, double vValue);
        void Merge(IPTUserInfo pUserInfo);
        void SetFullName(string Value);
        string GetFullName();
        void SetEmail(string Value);
        string GetEmail();
        void SetPhone(string Value);
        string GetPhone();
        void SetEmployeeID(string Value);
        string GetEmployeeID();
        void SetDepartment(string Value);
        string GetDepartment();
        void SetTitle(string Value);
        string GetTitle();
        void SetZipCode(string Value);
        string GetZipCode();
        void SetManager(string Value);
        string GetManager();
        void SetAccessingFromIntranet(string Value);
        string GetAccessingFromIntranet();
        void SetProfileUserID(int Value);
        int GetProfileUserID();
        void SetHostPageQueryString(string Value);
        string GetHostPageQueryString();
    }
}
