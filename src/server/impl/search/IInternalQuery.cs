/*
 * Internal query contract: it builds the search-kernel query for a service, language and ranking
 * choice, and reports which object kinds it can return.
 */
using System;
using com.dalrilia.openkernel.search;

namespace com.dalrilia.server.impl.search
{
    internal interface IInternalQuery
    {
        #region ${METHODS}
        ISearchQuery getOKQuery(ISearchService searchService, String language, bool isRelevanceRanked);
        bool canReturnPortalObjects();
        bool canReturnCollabObjects();
        bool canReturnContentObjects();
        bool usesTaggedOr();
        #endregion
    }
}
