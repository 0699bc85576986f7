/*
 * A modifiable query that collects subqueries. The addSubquery overloads take an existing query or
 * a property filter, or build a text, numeric, boolean or date comparison from a field.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.search
{
    public interface IPTSBooleanQuery : IPTSModifiableQuery, IPTSQuery
    {
        void addSubquery(IPTSQuery subQuery);
        void addSubquery(IPTFilter childFilter);
        void addSubquery(IPTSField stringField, string queryString, PTSTextQueryParseMode parseMode);
        /// <summary>
        /// Numeric comparisons come in int, long and float forms, each with an integer comparison
        /// operator.
        /// </summary>
        void addSubquery(IPTSField numericField, int comparisonOperator, int comparisonValue);
        void addSubquery(IPTSField numericField, int comparisonOperator, long comparisonValue);
        void addSubquery(IPTSField numericField, int comparisonOperator, float comparisonValue);
        void addSubquery(IPTSField booleanField, bool comparisonValue);
        void addSubquery(IPTSField dateField, int comparisonOperator, XPDateTime comparisonValue);
    }
}
