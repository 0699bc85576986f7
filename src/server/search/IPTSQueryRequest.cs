/*
 * Builds a search request through a series of calls and runs it with execute, which returns a
 * response. The query is set from text, a property filter or a query object. It can then be
 * restricted, paged, ordered, grouped, and tuned with the language, default text fields, excerpts,
 * timeouts, log info and a required access level. Several of these settings have matching getters.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.search
{
    public interface IPTSQueryRequest
    {
        void setQuery(string textQuery);
        /// <summary>
        /// This text form also turns on best bets, spell correction and the thesaurus in one call.
        /// </summary>
        void setQuery(string textQuery, bool useBestBets, bool useSpellCorrection, bool useThesaurus);
        void setQuery(IPTFilter propertyFilter);
        void setQuery(IPTSQuery query);
        IPTSQuery getQuery();
        void restrictTo(IPTSQuery restriction);
        /// <summary>
        /// This form takes several restrictions as one array, unlike the single restriction above.
        /// </summary>
        void restrictToAnyOf(IPTSQuery[] restrictions);
        void setFieldsToReturn(IPTSField[] fields);
        IPTSField[] getFieldsToReturn();
        IPTSQueryResponse execute();
        /// <summary>
        /// Paging takes a first index and a maximum count.
        /// </summary>
        void setResultsCount(int firstResult, int maxResults);
        int getReturnedCount();
        int getFirstResultIndex();
        void setResultsOrderBy(IPTSField field, bool isAscending);
        IPTSField getResultsOrderByField();
        bool getResultsOrderByAscending();
        void setResultsGroupBy(IPTSField field);
        void setResultsGroupBy(IPTSField field, int maxGroupCount);
        IPTSField getResultsGroupByField();
        int getMaxGroupCount();
        void setTextQueryDefaultFields(IPTSWeightedFieldList fieldList);
        void setLanguage(string language);
        string getLanguage();
        void useIndexServerForQueries();
        void setReturnMatchingExcerpts(bool returnMatchingExcerpts);
        bool getReturnMatchingExcerpts();
        void setQueryTimeout(int timeoutInSecs);
        int getQueryTimeout();
        void setSearchServerLogInfo(IXPDictionary logInfo);
        void setUseShortConnectionTimeout(bool shortConnectionTimeout);
        bool getUseShortConnectionTimeout();
        void setRequiredAccessLevel(int accessLevel);
        int getRequiredAccessLevel();
    }
}
