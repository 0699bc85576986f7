using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{
    /// <summary>
    /// A string pseudo-field that is not indexed; it always returns the same value for every search result.
    /// </summary>
    public class ConstantPseudoField : AInternalField, IInternalField, IPTSField
    {
        /// <summary>
        /// Returned for every document; there is no indexed value behind it.
        /// </summary>
        private String _constantValue;

        /// <summary>
        /// Creates a pseudo-field with the given printable name that always yields the given value.
        /// </summary>
        /// <param name="printableName">the name of the field</param>
        /// <param name="constantValue">the value returned for every document</param>
        public ConstantPseudoField(String printableName, String constantValue)
            : base(printableName, false, true, PTSFieldType.STRING)
        {
            _constantValue = constantValue;
        }

        /// <summary>
        /// Returns the constant value, regardless of the document.
        /// </summary>
        public override String getStringValue(ISearchDoc doc, ISearchQueryResponse response, String language)
        {
            return _constantValue;
        }
    }
}
