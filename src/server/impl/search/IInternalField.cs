/*
 * Extends a search field with what the search layer needs internally. It maps the field to the
 * index field names used for querying and for returned values: text names per language and numeric
 * names without one. It reads the field's typed value out of a search document plus its query
 * response, and builds grouping analyses and turns them into group info.
 */
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{
    public interface IInternalField : IPTSField
    {
        #region ${METHODS}
        #region IPTSField.getPrimaryTextQueryFieldName
        /// <summary>
        /// Text names depend on the language, so one field can map to different index fields per
        /// language. A secondary name is also offered alongside the primary one.
        /// </summary>
        string getPrimaryTextQueryFieldName(string language);
        #endregion

        #region IPTSField.getSecondaryTextQueryFieldName
        string getSecondaryTextQueryFieldName(string language);
        #endregion

        #region IPTSField.getNumericQueryFieldName
        /// <summary>
        /// Numeric names take no language and are the same for every locale.
        /// </summary>
        string getNumericQueryFieldName();

        #endregion

        #region IPTSField.getPrimaryReturnedTextFieldName
        string getPrimaryReturnedTextFieldName(string language);
        #endregion

        #region IPTSField.getSecondaryReturnedTextFieldName
        string getSecondaryReturnedTextFieldName(string language);
        #endregion

        #region IPTSField.getReturnedNumericFieldName
        string getReturnedNumericFieldName();
        #endregion

        #region IPTSField.getValueExists
        /// <summary>
        /// Only the existence and string reads take a language; the boolean, int, double and date
        /// reads below do not.
        /// </summary>
        bool getValueExists(ISearchDoc doc
            , ISearchQueryResponse response
            , string language);
        #endregion

        #region IPTSField.getStringValue
        string getStringValue(ISearchDoc doc
            , ISearchQueryResponse response
            , string language);
        #endregion

        #region IPTSField.getBooleanValue
        bool getBooleanValue(ISearchDoc doc
            , ISearchQueryResponse response);
        #endregion

        #region IPTSField.getIntValue
        int getIntValue(ISearchDoc doc
            , ISearchQueryResponse response);
        #endregion

        #region IPTSField.getDoubleValue
        double getDoubleValue(ISearchDoc doc
            , ISearchQueryResponse response);
        #endregion

        #region IPTSField.getXPDateTimeValue
        openfoundation.util.XPDateTime getXPDateTimeValue(ISearchDoc doc
            , ISearchQueryResponse response);
        #endregion

        #region IPTSField.supportsAnalysis
        /// <summary>
        /// Reports whether getAnalysis and extractGroups apply to this field.
        /// </summary>
        bool supportsAnalysis();
        #endregion

        #region IPTSField.getAnalysis
        /// <summary>
        /// Builds a grouping analysis against the given service, capped at maxGroups groups.
        /// </summary>
        ISearchGroupingAnalysis getAnalysis(
            ISearchService okSearch
            , int maxGroups);
        #endregion

        /// <summary>
        /// Turns an analysis from getAnalysis, together with the query response it ran with, into
        /// group info for the session and language.
        /// </summary>
        IPTSGroupInfo[] extractGroups(IPTSession session,
            ISearchService okSearch,
            string language,
            ISearchQueryResponse response,
            ISearchGroupingAnalysis analysis);
        #endregion
    }
}
