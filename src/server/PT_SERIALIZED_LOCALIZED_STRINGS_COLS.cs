/*
 * Gives zero-based column positions for a serialized localized-string row: class, item and string
 * IDs, source string and language, then target strings from 5.
 */
using System;

namespace com.dalrilia.server
{
    public sealed class PT_SERIALIZED_LOCALIZED_STRINGS_COLS
    {
        public const Int32 PT_SLS_CLASSID = 0;
        public const Int32 PT_SLS_ITEMID = 1;
        public const Int32 PT_SLS_STRINGID = 2;
        public const Int32 PT_SLS_SOURCE_STRING = 3;
        public const Int32 PT_SLS_SOURCE_LANG = 4;
        public const Int32 PT_SLS_TARGET_STRING_START = 5;
    }
}
