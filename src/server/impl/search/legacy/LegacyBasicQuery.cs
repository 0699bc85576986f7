/*
 * Wraps a free-text search string as a search query. The constructor rejects a null or empty
 * string and a null factory. It then keeps both, along with a flag that chooses the parse mode.
 * GetRFQuery builds a text query using the default text-query settings of the factory's portal
 * collection. GetContentAsString returns the stored string, and GetContentAsIPTFilter always
 * fails. In every method, failures are described under a fixed label, logged as warnings, and
 * rethrown wrapped in an XPException.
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
    public class LegacyBasicQuery : PTBase, IPTSearchQuery, IPTUnknown
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(LegacyBasicQuery));

        public LegacyBasicQuery(string searchString, IPTSearchFactory factory, bool usePreferProximity)
        {
            // An empty string such as "" is rejected the same way as null, because a Length of 0
            // fails this check.
            if (searchString == null || 0 == searchString.Length)
            {
                ThrowException("Empty search string.", PT_RESULTCODES.PT_E_INVALIDARG);
            }
            if (null == factory)
            {
                ThrowException("Search factory is null.", PT_RESULTCODES.PT_E_INVALIDARG);
            }
            _searchString = searchString;
            _factory = factory;
            _usePreferProximity = usePreferProximity;
        }

        
        public virtual System.Object GetRFQuery()
        {
            try
            {
                // When usePreferProximity is true, the text is parsed in PREFER_PROXIMITY mode,
                // and otherwise in SEARCHBOX mode. The default text-query settings are fetched
                // from the portal collection on every call.
                return _factory.createTextQuery(_factory.PortalCollection().TextQueryDefault(), _searchString, _usePreferProximity ? PTSTextQueryParseMode.PREFER_PROXIMITY : PTSTextQueryParseMode.SEARCHBOX);
            }
            catch (Exception e)
            {
                string message = Global.DescribeFuncForError(e, "PTBasicQuery.GetRFQuery");
                logger.Warn(e, message);
                throw XPException.GetInstance(message, e);
            }
        }

        public virtual string GetContentAsString()
        {
            try
            {
                return _searchString;
            }
            catch (Exception e)
            {
                string message = Global.DescribeFuncForError(e, "PTBasicQuery.GetContentAsString");
                logger.Warn(e, message);
                throw XPException.GetInstance(message, e);
            }
        }

        public virtual IPTFilter GetContentAsIPTFilter()
        {
            string message;
            try
            {
                throw new PTException("Not supported", -2147467259);
            }
            catch (Exception e)
            {
                message = Global.DescribeFuncForError(e, "PTBasicQuery.GetContentAsIPTFilter");
                logger.Warn(e, message);
                throw XPException.GetInstance(message, e);
            }
        }

        private IPTSearchFactory _factory;
        private string _searchString;
        private bool _usePreferProximity;
    }
}
