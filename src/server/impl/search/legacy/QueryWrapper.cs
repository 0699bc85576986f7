/*
 * Adapts an IPTSQuery to the IPTSearchQuery interface. The constructor stores the query,
 * GetRFQuery hands it back unchanged, and both content accessors always fail. Every method logs
 * any exception at warning level and rethrows it wrapped in an XPException built from a
 * description of the call.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search.legacy
{
	
    /// <summary>
    /// Wraps a search query object so that it can be handed out as an IPTSearchQuery.
    /// </summary>	
    public class QueryWrapper: PTBase, IPTSearchQuery
    {
        /// <summary>
        /// Set once by the constructor and returned as is by GetRFQuery; there is no null check, so
        /// a null query is stored and later returned.
        /// </summary>
        private IPTSQuery _query;
        
        public QueryWrapper(IPTSQuery query)
        {
            this._query = query;
        }

        public virtual object GetRFQuery()
        {
            try
            {
                return this._query;
            }
            catch (System.Exception _)
            {
                System.Exception _curexception = _;
                 string _desc_4;
                 _desc_4 = Global.DescribeFuncForError(_curexception, "PTBasicQuery.GetRFQuery");
                 logger.Warn(_, _desc_4);
                 throw XPException.GetInstance(_desc_4, _);
            }
        }

        /// <summary>
        /// Always throws. The PTException raised inside the try is caught by its own catch, logged,
        /// and rethrown as an XPException, so callers see an XPException rather than the
        /// PTException.
        /// </summary>
        public virtual string GetContentAsString()
        {
            try
            {
                throw new PTException("Not supported", PT_RESULTCODES.PT_E_FAIL);
            }
            catch (System.Exception _)
            {
                System.Exception _curexception = _;
                 string _desc_1;
                 _desc_1 = Global.DescribeFuncForError(_curexception, "PTBasicQuery.GetContentAsString");
                 logger.Warn(_, _desc_1);
                 throw XPException.GetInstance(_desc_1, _);
            }
        }

        /// <summary>
        /// Fails the same way as GetContentAsString; no filter is ever returned.
        /// </summary>
        public virtual IPTFilter GetContentAsIPTFilter()
        {
            try
            {
                throw new PTException("Not supported", PT_RESULTCODES.PT_E_FAIL);
            }
            catch (System.Exception _)
            {
                System.Exception _curexception = _;
                 string _desc_0;
                 _desc_0 = Global.DescribeFuncForError(_curexception, "PTBasicQuery.GetContentAsIPTFilter");
                 logger.Warn(_, _desc_0);
                 throw XPException.GetInstance(_desc_0, _);
            }
        }


        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(QueryWrapper));
    }
}
