/*
 * Declares a dirty flag, plus save and load through an IXPPropertyBag or an XML string; SaveToXML
 * takes an int format.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPersist.
    /// </summary>
    public interface IPTPersist {
        void SetDirty(bool Value);
        bool GetDirty();
        void Save(IXPPropertyBag pBag);
        void Load(IXPPropertyBag pBag);
        string SaveToXML(int nXMLFormat);
        void LoadFromXML(string bstrXML);
    }
}
