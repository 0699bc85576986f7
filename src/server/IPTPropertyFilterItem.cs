/*
 * Declares the base of filter clauses and statements: an int type, a clone, and export to or
 * import from a named sub-element of an IPTMigrationElement.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;


namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPropertyFilterItem.
    /// </summary>
    public interface IPTPropertyFilterItem : IPTUnknown {

        int GetType();
        IPTPropertyFilterItem Clone();
        void Export(IPTMigrationElement pMigrationElement, string bstrSubElementName);
        void Import(IPTMigrationElement pMigrationElement, string bstrSubElementName);


 

    }
}
