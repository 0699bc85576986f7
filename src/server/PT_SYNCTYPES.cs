/*
 * Numbers five synchronization types 1 to 5: full, partial, none, partial groups, and partial
 * users with partial groups.
 */
using System;

namespace com.dalrilia.server
{
    public sealed class PT_SYNCTYPES
    {
        public const Int32 PT_SYNCTYPE_FULL = 1;
        public const Int32 PT_SYNCTYPE_PARTIAL = 2;
        public const Int32 PT_SYNCTYPE_NONE = 3;
        public const Int32 PT_SYNCTYPE_PARTIALGROUPS = 4;
        public const Int32 PT_SYNCTYPE_PARTIALUSERSPARTIALGROUPS = 5;
    }
}
