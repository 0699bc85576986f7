/*
 * Declares a property initialized with a type, whose characteristics are keyed by an int. Each
 * characteristic is readable and writable as an int, a string or a jagged object array. It exposes
 * an IPTPickListEditor, updates values from a jagged array, and maps to class IDs through an int
 * array.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;


namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTProperty.
    /// </summary>
    public interface IPTProperty : IPTObject {
        void Initialize(int propType);
        int GetType();
        int GetCharacteristicsAsInt(int propertyCharacteristic);
        string GetCharacteristicsAsString(int propertyCharacteristic);
        object[][] GetCharacteristicsAsObject2DArray(int propertyCharacteristic);
        void SetCharacteristics(int propertyCharacteristic, int characteristicValue);
        void SetCharacteristics(int propertyCharacteristic, string characteristicValue);
        void SetCharacteristics(int propertyCharacteristic, object[][] characteristicValue);
        IPTPickListEditor GetPickList();
        void UpdateValues(object[][] propertyValueInfo);
        int[] GetMappings();
        void SetMappings(int[] classIDs);
    }
}
