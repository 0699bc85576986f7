/*
 * Declares a page collection built on IPTPageContainer and IPTObject. Pages are added by name and
 * type, then removed, opened and reset by ID. Community memberships are queried, joined and quit.
 * Mandatory tabs and gadgets are queried, and caches can be flushed.
 */
using com.dalrilia.openfoundation.util;

using openfoundation = com.dalrilia.openfoundation.util;


namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTMyPages.
    /// </summary>
    public interface IPTMyPages : IPTPageContainer, IPTObject{

        int AddPage(string strPageName, int nPageType);
        void RemovePage(int nPageID);
        /// <summary>
        /// Returns an IPTMyPortal for the page ID, which carries that page's gadget and setting
        /// calls.
        /// </summary>
        IPTMyPortal OpenPage(int nPageID);
        IPTQueryResult QueryMemberships();
        IPTQueryResult QueryAvailableCommunities();
        void JoinCommunity(int nCommunityID, int nMembershipType);
        void QuitCommunity(int nCommunityID);
        IPTQueryResult QueryMandatoryTabs();
        void ResetPageName(int nPageID, string strPageName);
        void ResetPageURL(int nPageID, string strURL);
        void ResetPageType(int nPageID, int nPageType);
        IPTQueryResult QueryMandatoryGadgets();
        void FlushCaches();
        void FlushMandatoryGadgetsCache();
    }
}
