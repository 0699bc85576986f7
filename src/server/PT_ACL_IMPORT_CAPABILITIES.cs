/*
 * Import capabilities are bits 1 and 2. INVALID is 3, which equals USERACLS | GROUPACLS, so a mask
 * with both set compares equal to it.
 */
namespace com.dalrilia.server
{
   public sealed class PT_ACL_IMPORT_CAPABILITIES
    {
        public const int PT_ACL_IMPORT_CAPABILITY_USERACLS = 0x0001;
        public const int PT_ACL_IMPORT_CAPABILITY_GROUPACLS = 0x0002;
        public const int PT_ACL_IMPORT_CAPABILITY_INVALID = 0x0003;
    }
}
