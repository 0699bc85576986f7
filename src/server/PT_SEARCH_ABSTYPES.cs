using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// Search abstraction types, used to tag objects for use in abstraction-level searches.
	/// e.g. all objects of abstraction type "documents" are Cards, Images, Discussions, etc.
	/// </summary>
    public sealed class PT_SEARCH_ABSTYPES
    {
        /// <summary>
        /// Values are bit flags, so types can be combined by OR.
        /// </summary>
        public const Int32 PT_SEARCH_ABSTYPES_DOCUMENTS = 1;
        public const Int32 PT_SEARCH_ABSTYPES_CONTAINERS = 2;
        /// <summary>
        /// Bit 30 keeps OTHER apart from the low type bits and stays a positive Int32.
        /// </summary>
        public const Int32 PT_SEARCH_ABSTYPES_OTHER = 0x40000000;
    }
}
