/*
 * Wraps a property filter as a search query. The constructor keeps a non-null filter and factory,
 * GetRFQuery asks the factory to build a property-filter query from that filter, and
 * GetContentAsIPTFilter hands the same filter back unchanged. The string form is not available, so
 * GetContentAsString always fails. Every method sends failures down the same path: it describes
 * the error under a fixed function label, logs a warning, and rethrows it wrapped in an
 * XPException.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.search;
using com.dalrilia.openlog;
namespace com.dalrilia.server.impl.search.legacy
{
    public class LegacyAdvancedQuery : PTBase, IPTSearchQuery, IPTUnknown
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(LegacyAdvancedQuery));

        public LegacyAdvancedQuery(IPTFilter filter, IPTSearchFactory factory)
        {
            if (null == filter)
            {
                ThrowException("Empty filter.", PT_RESULTCODES.PT_E_INVALIDARG);
            }
            if (null == factory)
            {
                ThrowException("Search factory is null.", PT_RESULTCODES.PT_E_INVALIDARG);
            }
            _filter = filter;
            _factory = factory;
        }

        public virtual System.Object GetRFQuery()
        {
            try
            {
                // The factory is asked for a new query object on each call, and nothing is cached
                // in this class.
                return _factory.createPropertyFilterQuery(_filter);
            }
            catch (Exception e)
            {
                string message = Global.DescribeFuncForError(e, "PTAdvancedQuery.GetRFQuery");
                logger.Warn(e, message);
                throw XPException.GetInstance(message, e);
            }
        }

        public virtual string GetContentAsString()
        {
            string message;
			try
			{
				// The PTException is thrown inside the try so that it goes through the same
				// log-and-wrap path as other failures and reaches callers as an XPException.
				throw new PTException("Not supported", -2147467259);
			}
			catch (Exception e)
            {
                message = Global.DescribeFuncForError(e, "PTAdvancedQuery.GetContentAsString");
                logger.Warn(e, message);
                throw XPException.GetInstance(message, e);
            }
        }

        public virtual IPTFilter GetContentAsIPTFilter()
        {
            try
            {
                return _filter;
            }
            catch (Exception e)
            {
                string message = Global.DescribeFuncForError(e, "PTAdvancedQuery.GetContentAsIPTFilter");
                logger.Warn(e, message);
                throw XPException.GetInstance(message, e);
            }
        }

        private IPTSearchFactory _factory;
        private IPTFilter _filter;
    }
}
