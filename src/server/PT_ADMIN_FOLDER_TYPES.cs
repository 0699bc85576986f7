/*
 * Folder types are 0 and 1, with the default subportal folder set apart at 100.
 */
namespace com.dalrilia.server
{
    public sealed class PT_ADMIN_FOLDER_TYPES
    {
        public const int PT_ADMIN_FOLDER_TYPE_REGULARFOLDER = 0;
        public const int PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER = 1;
        public const int PT_ADMIN_FOLDER_TYPE_DEFAULTSUBPORTALFOLDER = 100; 
    }
}
