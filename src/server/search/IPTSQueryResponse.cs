/*
 * Holds a search outcome: paging counts and a total, the complete query, flags for a timeout,
 * partial results and incomplete wildcard expansion, the results, spelling corrections, groups,
 * and a catch-all group.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.search
{
    public interface IPTSQueryResponse
    {
        int getFirstResultIndex();
        int getReturnedCount();
        int getTotalCount();
        IPTSQuery getCompleteQuery();
        bool queryTimedOut();
        bool queryIsPartial();
        bool wildcardExpansionIncomplete();
        IXPEnumerator getResults();
        IPTSSpellingCorrection[] getSpellingCorrections();
        IPTSGroupInfo[] getGroups();
        IPTSGroupInfo getAllOthersGroup();
        void clear();
    }
}
