/*
 * Declares one portal page that reports its community ID and name, page ID, name, URL and type. It
 * manages gadgets placed in columns. Name-value settings are kept at four scopes: per gadget,
 * personal, community and community gadget. At each scope, lookups take a string array, a single
 * string or an untyped object and return a jagged object array, and settings are removed by name.
 * Session preferences form a separate string-only store.
 */
using System;

using openfoundation = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTMyPortal.
    /// </summary>
    public interface IPTMyPortal : IPTUnknown{
        int GetCommunityID();
        String GetCommunityName();
        IPTQueryResult QueryGadgets();
        void AddGadget(int nGadgetID);
        void RemoveGadget(int nGadgetID);
        /// <summary>
        /// Takes an application state object, a user interface ID, an int mode and a return-all
        /// flag, and returns content indexed per gadget.
        /// </summary>
        IPTMyPortalGadgetContent QueryGadgetContent(object objAppDataStateObject, string strUserInterfaceID, int nMode, bool bReturnAllGadgets);
        int GetPageID();
        string GetPageName();
        String GetURL();
        int GetPageType();
        /// <summary>
        /// AssignGadgetsEx takes an ID array or one ID for a column; AddGadgetEx places one gadget
        /// in a column, while AddGadget takes no column.
        /// </summary>
        void AssignGadgetsEx(int[] arrGadgetIDs, int nColumnID);
        void AssignGadgetsEx(int nGadgetID, int nColumnID);
        void AddGadgetEx(int nGadgetID, int nColumnID);
        object[][] LookupGadgetSettings(int nGadgetID, string[] arrSettings);
        object[][] LookupGadgetSettings(int nGadgetID, string strSetting);
        object[][] LookupGadgetSettings(int nGadgetID, Object arrSettings);
        void AssignGadgetSettings(int nGadgetID, object[][] arrSettings);
        /// <summary>
        /// The Ex form adds a bDeletePrefs flag that AssignGadgetSettings lacks; the community
        /// gadget pair follows the same split.
        /// </summary>
        void AssignGadgetSettingsEx(int nGadgetID, object[][] arrSettings, bool bDeletePrefs);
        void RemoveGadgetSetting(int nGadgetID, string strSetting);
        object[][] LookupPersonalSettings(string[] arrSettings);
        object[][] LookupPersonalSettings(string strSetting);
        object[][] LookupPersonalSettings(Object arrSettings);
        /// <summary>
        /// Personal and community settings each have Add overloads for int, string, XPDateTime,
        /// double and Object values.
        /// </summary>
        void AddPersonalSetting(string strPersonalSetting, int nValue);
        void AddPersonalSetting(string strPersonalSetting, string strValue);
        void AddPersonalSetting(string strPersonalSetting, com.dalrilia.openfoundation.util.XPDateTime dtValue);
        void AddPersonalSetting(string strPersonalSetting, double dValue);
        void AddPersonalSetting(string strPersonalSetting, Object objValue);
        void RemovePersonalSetting(string strPersonalSetting);
        object[][] LookupCommunitySettings(string[] arrSettings);
        object[][] LookupCommunitySettings(string strSetting);
        object[][] LookupCommunitySettings(Object arrSettings);
        void AddCommunitySetting(string strCommunitySetting, int nValue);
        void AddCommunitySetting(string strCommunitySetting, string strValue);
        void AddCommunitySetting(string strCommunitySetting, com.dalrilia.openfoundation.util.XPDateTime dtValue);
        void AddCommunitySetting(string strCommunitySetting, double dValue);
        void AddCommunitySetting(string strCommunitySetting, Object objValue);
        void RemoveCommunitySetting(string strCommunitySetting);
        object[][] LookupCommunityGadgetSettings(int nGadgetID, string[] arrSettings);
        object[][] LookupCommunityGadgetSettings(int nGadgetID, string strSetting);
        object[][] LookupCommunityGadgetSettings(int nGadgetID, Object arrSettings);
        void AssignCommunityGadgetSettings(int nGadgetID, object[][] arrSettings);
        void AssignCommunityGadgetSettingsEx(int nGadgetID, object[][] arrSettings, bool bDeletePrefs);
        void RemoveCommunityGadgetSetting(int nGadgetID, string strCommunitySetting);
        void AddSessionPreference(string strSessionPreference, String strValue);
        void RemoveSessionPreference(string strSessionPreference);
        /// <summary>
        /// Looks up by a name array or a single name, returning a jagged string array rather than
        /// objects.
        /// </summary>
        string[][] LookupSessionPreferences(string[] astrPreferenceNames);
        string[][] LookupSessionPreference(string strSessionPreferenceName);
    }
}
