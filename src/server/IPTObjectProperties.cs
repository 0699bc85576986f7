
/*
 * Reads property data or reference data, either for all properties under an int mask or for one
 * property ID, returning an IPTQueryResult. It writes either kind from a jagged object array.
 */
namespace com.dalrilia.server {
	/// <summary>
	/// Summary description for IPTObjectProperties.
	/// </summary>
	public interface IPTObjectProperties {

        IPTQueryResult GetPropertyData(int propIDMask);
        IPTQueryResult GetPropertyRefData(int nPropIDMask);
        IPTQueryResult GetSinglePropertyData(int propertyID, int propIDMask);
        IPTQueryResult GetSinglePropertyRefData(int propertyID, int propIDMask);
        void SetPropertyData(object[][] propertyData);
        void SetPropertyRefData(object[][] propertyData);

	}
}
