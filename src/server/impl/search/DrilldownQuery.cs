using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.openfoundation;
using com.dalrilia.openlog;

//UTF-8 marker
namespace com.dalrilia.server.impl.search
{
    /// <summary> 
    /// A basic query type which can be used with the standard collabation ontology.  This query constructs a raw query expression string that
    /// can be used to represent arbitrary search operators related to content in 'standard' query syntax.  It does not support all of the fields
    /// in the PTSAPI (e.g. score), but is expressive enough that the UI does not disable any features when using this construct.
    /// </summary>
    public class DrilldownQuery : IPTSQuery, IInternalQuery
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(DrilldownQuery));
        private ISearchQuery _query;

        public DrilldownQuery(ISearchQuery query)
        {
            if (null == query)
            {
                // Fails at construction, so getOKQuery never returns null.
                PTSearchHelper.ThrowException(new PTSException("Drilldown query returned by search server was null.", -2147467259), logger);
            }
            _query = query;
        }

        public virtual ISearchQuery getOKQuery(ISearchService searchService,
            String language, bool isRelevanceRanked)
        {
            // Returns the stored query unchanged; the search service, language and ranking
            // arguments are ignored.
            return _query;
        }

        public virtual bool canReturnPortalObjects()
        {
            return true;
        }

        public virtual bool canReturnCollabObjects()
        {
            return true;
        }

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
