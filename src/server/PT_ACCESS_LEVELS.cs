/*
 * Access levels 0, 1, 3, 7 and 15 each add one bit to the level before, so EDIT & READ = READ.
 */
namespace com.dalrilia.server
{
    public sealed class PT_ACCESS_LEVELS
    {
        public const int PT_ACCESS_LEVEL_NONE = 0;
        public const int PT_ACCESS_LEVEL_READ = 1;
        public const int PT_ACCESS_LEVEL_SELECT = 3;
        public const int PT_ACCESS_LEVEL_EDIT = 7;
        public const int PT_ACCESS_LEVEL_ADMIN = 15;
    }
}
