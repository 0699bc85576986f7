/*
 * The ACL import column indices are 0 to 2, and INVALID (3) equals the number of columns.
 */
namespace com.dalrilia.server
{
   public sealed class PT_ACL_IMPORT_COLS
    {
        public const int PT_ACL_IMPORT_COLS_DOMAIN = 0;
        public const int PT_ACL_IMPORT_COLS_NAME = 1;
        public const int PT_ACL_IMPORT_COLS_TYPE = 2;
        public const int PT_ACL_IMPORT_COLS_INVALID = 3;
    }
}
