/*
 * Declares preference storage on an object, with every call scoped by a portlet ID and a
 * PT_PREF_TYPES value. Preferences are looked up by one name or a name array, returning jagged
 * object arrays, and removed either way.
 */
using com.dalrilia.openfoundation.util;
using System;


namespace com.dalrilia.server {
	/// <summary>
	/// Summary description for IPTPreferencesContext.
	/// </summary>
    public interface IPTPreferencesContext : IPTObject{
        object[][] LookupPreference(string _strPreferenceName, int _nPortletID, PT_PREF_TYPES _prefType);
        object[][] LookupPreferences(string[] _astrPreferenceNames, int _nPortletID, PT_PREF_TYPES _prefType);
        /// <summary>
        /// AddPreference has overloads for int, string, XPDateTime, double and Object values, all
        /// sharing the portlet and type scope.
        /// </summary>
        void AddPreference(string _strPreferenceName, int _nPreferenceValue, int _nPortletID, PT_PREF_TYPES _prefType);
        void AddPreference(string _strPreferenceName, string _strPreferenceValue, int _nPortletID, PT_PREF_TYPES _prefType);
        void AddPreference(string _strPreferenceName, XPDateTime _xpdtPreferenceValue, int _nPortletID, PT_PREF_TYPES _prefType);
        void AddPreference(string _strPreferenceName, double _dPreferenceValue, int _nPortletID, PT_PREF_TYPES _prefType);
        void AddPreference(string _strPreferenceName, Object _oPreferenceValue, int _nPortletID, PT_PREF_TYPES _prefType);
        /// <summary>
        /// Assigns name-value pairs from a jagged array within the scope, with a
        /// _bDeleteOldPreferences flag.
        /// </summary>
        void AssignPreferences(object[][] _aoPreferenceNameValuePairs, bool _bDeleteOldPreferences, int _nPortletID, PT_PREF_TYPES _prefType);
        void RemovePreference(string _strPreferenceName, int _nPortletID, PT_PREF_TYPES _prefType);
        void RemovePreferences(string[] _astrPreferenceNames, int _nPortletID, PT_PREF_TYPES _prefType);
    }
}
