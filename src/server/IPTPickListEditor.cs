/*
 * Sets pick list items from a jagged object array, or removes them all.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPickListEditor.
    /// </summary>
    public interface IPTPickListEditor : IPTUnknown {
        void SetItems(object[][] items);
        void RemoveAll();

    }
}
