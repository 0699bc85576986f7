

/*
 * Queries property mappings for one class or all classes under a mask, and sets one class's
 * mappings from a property ID array.
 */
namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTObjectPropertyMap.
    /// </summary>
    public interface IPTObjectPropertyMap {
        IPTQueryResult QueryClassPropertyMappings(int classID, int propIDMask);
        IPTQueryResult QueryAllClassPropertyMappings(int propIDMask);
        void SetClassPropertyMappings(int classID, int[] propertyIDs);
    }
}
