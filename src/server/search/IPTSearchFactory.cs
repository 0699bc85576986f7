/*
 * Serves as the entry point of the search API. It creates query requests, admin and indexer
 * objects, weighted field lists and each query kind declared here: text, boolean, property filter,
 * comparison and best-bet target. It also hands out the portal, collaboration and content
 * collections, whose accessors return the IPTSField values these query methods take. The number of
 * search nodes is set separately.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.search
{
    public interface IPTSearchFactory
    {
        void setNumberSearchNodes(int numNodes);
        IPTSQueryRequest createQueryRequest();
        admin.IPTSAdmin createAdmin();
        IPTIndexer createIndexer();
        IPTSModifiableQuery createTextQuery(IPTSField field, string queryString);
        IPTSModifiableQuery createTextQuery(IPTSField field, string queryString, PTSTextQueryParseMode parseMode);
        /// <summary>
        /// The boolean operator is an integer code, and subqueries are added afterward on the
        /// returned query through addSubquery.
        /// </summary>
        IPTSBooleanQuery createBooleanQuery(int booleanOperator);
        IPTSModifiableQuery createPropertyFilterQuery(IPTFilter filter);
        IPTSQuery createComparisonQuery(IPTSField booleanField, bool comparisonValue);
        IPTSQuery createComparisonQuery(IPTSField numericField, int comparisonOperator, int comparisonValue);
        IPTSQuery createComparisonQuery(IPTSField numericField, int comparisonOperator, long comparisonValue);
        IPTSQuery createComparisonQuery(IPTSField numericField, int comparisonOperator, float comparisonValue);
        IPTSQuery createComparisonQuery(IPTSField dateField, int comparisonOperator, XPDateTime comparisonValue);
        IPTSQuery createBestBetTargetQuery(string trigger);
        ptapps.IPTSPortalCollection PortalCollection();
        ptapps.IPTSCollabCollection CollabCollection();
        ptapps.IPTSContentCollection ContentCollection();
        IPTSWeightedFieldList createWeightedFieldList();
    }
}
