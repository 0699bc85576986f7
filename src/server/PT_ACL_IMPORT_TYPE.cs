/*
 * The import types are the distinct bits 1 and 2, and INVALID takes the next bit, 4.
 */
namespace com.dalrilia.server
{
    public sealed class PT_ACL_IMPORT_TYPE
    {
        public const int PT_ACL_IMPORT_TYPE_USERS = 0x0001;
        public const int PT_ACL_IMPORT_TYPE_GROUPS = 0x0002;
        public const int PT_ACL_IMPORT_TYPE_INVALID = 0x0004;
    }
}
