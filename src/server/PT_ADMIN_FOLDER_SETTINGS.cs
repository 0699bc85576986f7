/*
 * Gives 1 as the first value of the admin folder settings numbering.
 */
namespace com.dalrilia.server
{
   public sealed class PT_ADMIN_FOLDER_SETTINGS
    {
        public const int PT_ADMIN_FOLDER_FIRST_ENUM = 1;
    }
}
