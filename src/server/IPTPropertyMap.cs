/*
 * Declares a map from property IDs to field names, initialized with an IPTSession and a parent
 * map. Field names are read and written per property as jagged arrays. Properties are removed one
 * at a time or cleared, and MapFields turns a jagged field array into an untyped result.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util; 

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPropertyMap.
    /// </summary>
    public interface IPTPropertyMap : IPTUnknown {
        void Initialize(IPTSession pSession, IPTPropertyMap pParentMap);
        object[][] GetMappedFieldNames(int idProperty);
        void SetMappedFieldNames(int idProperty, object[][] pvSafeArrayFieldNames);
        object GetMappedProperties();
        void RemovePropertyFromMap(int idProperty);
        void Clear();
        object MapFields(object[][] vSafeArrayFields);
    }
}
