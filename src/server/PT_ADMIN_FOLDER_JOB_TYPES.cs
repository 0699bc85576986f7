/*
 * Numbers the admin folder jobs, with 0 meaning no job and 1 to 3 naming the jobs.
 */
namespace com.dalrilia.server
{
    public sealed class PT_ADMIN_FOLDER_JOB_TYPES
    {
        public const int PT_ADMIN_FOLDER_JOB_NONE = 0;
        public const int PT_ADMIN_FOLDER_JOB_PROPAGATEACL_REPLACE = 1;
        public const int PT_ADMIN_FOLDER_JOB_DELETEFOLDER = 2;
        public const int PT_ADMIN_FOLDER_JOB_PROPAGATEACL_ADMINSONLY = 3;
    }
}
