/*
 * Gives only column index 3 for the unique group name in group-membership rows.
 */
namespace com.dalrilia.server
{
    public sealed class PT_AUTHSOURCEPROV_GROUPMEMBERSHIP_COLS
    {
        public const int PT_AUTHSOURCEPROV_GROUPMEMBERSHIP_COL_GROUPUNIQUENAME = 3;
    }
}
