using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.search
{
    // ####################################################################
    // GenericContainerQuery
    // ###################################################################

    internal class GenericContainerQuery : IPTSQuery, IInternalQuery
    {
        /// <summary>
        /// Exact-term match of _field against _value, with no effect on relevance because the
        /// weight is 0.
        /// </summary>
        private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof (GenericContainerQuery));

        private string _field;
        private string _value;
        private bool _isPortalContainer;
        private bool _isCollabContainer;
        private bool _isContentContainer;

        private bool _wrapWithNot;

        public GenericContainerQuery(string field, string value, bool isPortalContainer, bool isCollabContainer, bool isContentContainer)
        {
            _field = field;
            _value = value;
            _isPortalContainer = isPortalContainer;
            _isCollabContainer = isCollabContainer;
            _isContentContainer = isContentContainer;
        }

        /// <summary>
        /// Sets all three type flags so the negated query excludes no object type from the mix.
        /// </summary>
        public virtual void wrapWithNot()
        {
            // When proxy searching, we don't want the not query to affect the search results that match the
            // internal query, so pretend the query returns all object types so the server independant of the query
            // servers results in the same mix of object types from the DR
            _wrapWithNot = true;
            _isPortalContainer = true;
            _isCollabContainer = true;
            _isContentContainer = true;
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
        public virtual ISearchQuery getOKQuery(ISearchService searchService, string language, bool isRelevanceRanked)
        {
            // "--" is passed as the term query's third argument as it stands. Weight 0 keeps this
            // filter from changing scores.
            ISearchQuery query = searchService.CreateTermQuery(_field, _value, "--");
            query.SetWeight(0f);

            if (_wrapWithNot)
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
            // These report the flags given at construction unless wrapWithNot has set them all
            // true.
            return _isPortalContainer;
        }

        /// <summary>
        /// Returns whether this query can return an IPTCollaborationObject.
        /// </summary>
        /// <returns>true if this query can return an IPTCollaborationObject</returns>
        public virtual bool canReturnCollabObjects()
        {
            return _isCollabContainer;
        }

        /// <summary>
        /// Returns whether this query can return an IPTContentObject.
        /// </summary>
        /// <returns>true if this query can return an IPTContentObject</returns>
        public virtual bool canReturnContentObjects()
        {
            return _isContentContainer;
        }
       
        public virtual bool usesTaggedOr()
        {
            return false;
        }
    }
}
