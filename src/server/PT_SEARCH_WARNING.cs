using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// Search query information and warnings, which don't cause the search to fail.
	/// Retrieve from IPTSearchResultPars::GetWarning.
	/// </summary>
    public sealed class PT_SEARCH_WARNING
    {
        /// <summary>
        /// A warning does not stop the search, and zero means no warning.
        /// </summary>
        public const Int32 PT_SEARCHWARNING_NONE = 0;
        public const Int32 PT_SEARCHWARNING_QUERY_TIMED_OUT = 1;
        public const Int32 PT_SEARCHWARNING_WILDCARD_TOO_GENERAL = 2;
        /// <summary>
        /// The results may be incomplete, as with a timeout.
        /// </summary>
        public const Int32 PT_SEARCHWARNING_QUERY_IS_PARTIAL = 3;
    }
}
