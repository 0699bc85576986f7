/*
 * Registers a rank field of integer type under FIELD_NAME. Asking it for a per-document integer
 * value is treated as an internal error.
 */
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.search
{
    public class RankField : AInternalField, IInternalField, IPTSField
    {
        public RankField() : base(FIELD_NAME, false, true, PTSFieldType.INT) {}

        /// <summary>
        /// Every call reports an internal error through PTSearchHelper.ThrowException with this
        /// class's logger. The return of 0 exists only to satisfy the int return type.
        /// </summary>
        public override int getIntValue(ISearchDoc doc, ISearchQueryResponse response)
        {
            PTSearchHelper.ThrowException(new PTSException("Internal error: RankField.getIntValue called",
                                                     -2147467259), //LINT
                                                     logger);
            return 0; //not reached
        }
        
        private static readonly OpenLogger logger =
            OpenLogService.GetLogger(PortalLogComponents.Search, typeof(RankField)); //LINT
        public static readonly string FIELD_NAME = "com.dalrilia.rank";
    }
}
