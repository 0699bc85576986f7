/*
 * Result columns are indexed 0 to 2, and PT_AUTHSOURCEPROV_RETURN_COL_MAX (3) equals the column
 * count, so valid indices are below it.
 */
namespace com.dalrilia.server
{
    public sealed class PT_AUTHSOURCEPROV_USERGROUP_COLS
    {
        public const int PT_AUTHSOURCEPROV_RETURN_COL_NAME = 0;
        public const int PT_AUTHSOURCEPROV_RETURN_COL_AUTHNAME = 1;
        public const int PT_AUTHSOURCEPROV_RETURN_COL_UNIQUENAME = 2;
        public const int PT_AUTHSOURCEPROV_RETURN_COL_MAX = 3;
    }
}
