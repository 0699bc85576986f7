/*
 * Wraps a best-bet trigger string as a query node. The constructor rejects a null or empty trigger
 * and stores the trigger lowercased using the session's locale. getOKQuery passes that lowercased
 * trigger, with the best-bet namespace, to the search service. The capability methods report that
 * results may include portal, collab and content objects, and that this node is not a tagged OR.
 */
using System;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;

namespace com.dalrilia.server.impl.search
{
    public class BestBetQuery : IPTSQuery, IInternalQuery
    {
        public BestBetQuery(InternalSession session, String trigger)
        {
            if (null == trigger)
            {
			    PTSearchHelper.ThrowNullArgument("trigger", logger);
            }
            if (0 == trigger.Length)
            {
			    PTSearchHelper.ThrowException(new PTSEmptyQueryException((Exception) null, "Empty query"), logger);
            }

            // Lowercasing follows the session's locale, so case folding uses that locale's rules;
            // only the lowercased form is kept and later sent to the search service.
            XPLocale externalLocale  = new XPLocale (session.GetIntlLocale());
            _trigger = XPStringUtility.ToLowerCase(trigger, externalLocale);
        }

        /// <summary>
        /// language and isRelevanceRanked are ignored here; each call builds a fresh service query
        /// from the same stored trigger.
        /// </summary>
        public virtual ISearchQuery getOKQuery(ISearchService searchService, String language, bool isRelevanceRanked)
        {
            return searchService.CreateBestBetQuery(_trigger, BestBetMaintenance.BEST_BET_NAMESPACE);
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

        /// <summary>
        /// Returning false means a parent BooleanQuery does not count this node toward its limit of
        /// one tagged OR.
        /// </summary>
        public virtual bool usesTaggedOr()
        {
            return false;
        }

        private String _trigger;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search,typeof(BestBetQuery));
    }
}
