/*
 * Declares a composite filter item: an int operator over an indexed list of child
 * IPTPropertyFilterItem entries. Children are added at an index, removed, counted and cleared.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPropertyFilterClauses.
    /// </summary>
    public interface IPTPropertyFilterClauses: IPTPropertyFilterItem {
        void SetOperator(int Value);
        int GetOperator();
        IPTPropertyFilterItem GetItem(int nIndex);
        void AddItem(IPTPropertyFilterItem pItem, int nIndex);
        void RemoveItem(int nIndex);
        int GetCount();
        void Clear();




    }
}
