/*
 * Numbers six search update settings 0 to 5; the next class and object IDs are marked read-only,
 * the rest cover begin time and repair scheduling.
 */
using System;

namespace com.dalrilia.server
{
    public sealed class PT_SEARCHUPDATE_SETTINGS
    {
        public const Int32 PT_SUACONFIG_NEXTCLASSID = 0; //READ
        public const Int32 PT_SUACONFIG_NEXTOBJECTID = 1; //READ
        public const Int32 PT_SUACONFIG_BEGINTIME = 2;
        public const Int32 PT_SUACONFIG_NEXTREPAIRDATE = 3;
        public const Int32 PT_SUACONFIG_LASTREPAIRDATE = 4;
        public const Int32 PT_SUACONFIG_REPAIRRATE = 5;
    }
}
