using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.search
{
    // ####################################################################
    // FieldExistsQuery
    // ###################################################################

    public class FieldExistsQuery : IPTSQuery, IInternalQuery
    {
        private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(FieldExistsQuery));

        private IPTSField _field;
        private bool _isExists;

        /// <summary>
        /// isExists false inverts the query so it matches documents without the field.
        /// </summary>
        public FieldExistsQuery(IPTSField field, bool isExists)
        {
            _field = field;
            _isExists = isExists;
        }

        /// <summary>
        /// The core method to implementing a query. This will be called by the search manager when executing a search.
        /// </summary>
        /// <param name="searchService"> 
        /// The search service object, used to call the various query constructors.
        /// </param>
        /// <param name="language">
        /// the result of IPTSPTPolicyEvaluator.GetLanguage() at search time;
        /// this will usually be used to pick the right language-specific fields.
        /// </param>
        /// <param name="isRelevanceRanked">
        /// true if the sort order is relevance ranked. if this is not true, then the query
        /// needs to set relevancy scores for each doc. Usually this is not an issue (it will do this even if
        /// not told to in most cases).
        /// </param>
        public virtual ISearchQuery getOKQuery(ISearchService searchService, String language, bool isRelevanceRanked)
        {
            // A numeric query field name is preferred; the language-specific text field is the
            // fallback. Any exception from either lookup counts as "no name", so only when both
            // yield nothing is the argument error raised.
            IInternalField internalField = (IInternalField)_field;

            String fieldName = null;
            try
            {
                fieldName = internalField.getNumericQueryFieldName();
            }
            catch ( Exception e)
            {
                fieldName = null;
            }

            if (fieldName == null)
            {
                try
                {
                    fieldName = internalField.getPrimaryTextQueryFieldName(language);
                }
                catch ( Exception e)
                {
                    fieldName = null;
                }
            }

            if (fieldName == null)
            {
                PTSearchHelper.ThrowException(new com.dalrilia.server.search.exceptions.PTSInvalidArgumentException("Field " + internalField.getName() + " may not be used for this operation."), logger);
            }

            ISearchQuery query = searchService.CreateFieldNameQuery(fieldName);

            if (!_isExists)
            {
                query = searchService.CreateNotQuery(query);
            }

            return query;
        }

        /// <summary>
        /// Returns whether this query can return an IPTPortalObject.
        /// </summary>
        /// <returns>true if this query can return an IPTPortalObject</returns>
        public virtual bool canReturnPortalObjects()
        {
            // The query is not restricted by object type, so all three kinds may be returned.
            return true;
        }

        /// <summary>
        /// Returns whether this query can return an IPTCollaborationObject.
        /// </summary>
        /// <returns>true if this query can return an IPTCollaborationObject</returns>
        public virtual bool canReturnCollabObjects()
        {
            return true;
        }

        /// <summary>
        /// Returns whether this query can return an IPTContentObject.
        /// </summary>
        /// <returns>true if this query can return an IPTContentObject</returns>
        public virtual bool canReturnContentObjects()
        {
            return true;
        }

        public virtual bool usesTaggedOr()
        {
            return false;
        }
    }
}
