/*
 * Numbers three search kinds 1 to 3: card property, card full-text and folder property searches.
 */
using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// IPTSearches
	/// </summary>
    public sealed class PT_SEARCHES
    {
        public const Int32 PT_SEARCH_CARD_PROPERTY = 1;
        public const Int32 PT_SEARCH_CARD_FULLTEXT = 2;
        public const Int32 PT_SEARCH_FOLDER_PROPERTY = 3;
    }
}
