
/*
 * Declares a preference-holding object that owns pages. Pages are queried by ID, assigned as an
 * array or one ID, and read back as IPTPageInfo.
 */
using openfoundation = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPageContainer.
    /// </summary>
    public interface IPTPageContainer : IPTPreferencesContext, IPTObject{
        IPTQueryResult QueryPages(int nPageID);
        void AssignPages(int[] arPageIDs);
        void AssignPages(int nPageID);
        IPTPageInfo GetPage(int nPageID);
    }
}
