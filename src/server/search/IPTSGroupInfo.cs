/*
 * One result group with a label, counts, a results enumerator and a group query; the total count
 * is a string.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.search
{
    public interface IPTSGroupInfo
    {
        string getGroupLabel();
        string getTotalCountInGroup();
        int getReturnedCountInGroup();
        IXPEnumerator getResultsInGroup();
        IPTSQuery getGroupQuery();
    }
}
