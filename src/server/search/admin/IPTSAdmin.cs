/*
 * Search administration: status bags, waiting up to a timeout for documents to become searchable,
 * the last transaction ID, card counts, searchable IDs of a class in a range, and best-bet
 * maintenance.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.search.admin
{
    public interface IPTSAdmin
    {
        IXPPropertyBag retrieveStatus();
        IXPPropertyBag retrieveClusterStatus();
        string waitForDocsToBecomeSearchable(int timeout);
        string getLastSearchTransactionIDAsString();
        int getCardCount(bool bFulltextOnly);
        int[] getSearchableObjectIDsInRange(int lClassID, int nLowerBound, bool bLowerBoundExclusive, int nHigherBound, bool bHigherBoundExclusive, bool bOnlyApplyLowerBound);
        IPTSearchBestBetMaintenance createBestBetMaintenance();
    }
}
