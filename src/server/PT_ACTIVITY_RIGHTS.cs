/*
 * Numbers the activity rights as plain codes, not bits: 3 is its own right and not 1 combined with
 * 2, so rights are compared with equality rather than masks. The creation rights run from 1 to 23
 * one after another. The remaining rights start at 30 and leave 24 to 29, 32 and 36 unused.
 */
namespace com.dalrilia.server
{
    public sealed class PT_ACTIVITY_RIGHTS
    {
        /// <summary>
        /// Zero means no right and sits below every other code.
        /// </summary>
        public const int PT_ACTIVITY_RIGHT_NONE = 0;   

        /// <summary>
        /// Each of the twenty-three CREATE_ rights from here to CREATE_USERS takes the next
        /// integer, so a CREATE_ code c satisfies 1 &lt;= c &lt;= 23.
        /// </summary>
        public const int PT_ACTIVITY_RIGHT_CREATE_ACTIVITIES = 1;
        public const int PT_ACTIVITY_RIGHT_CREATE_ADMINFOLDERS = 2;
        public const int PT_ACTIVITY_RIGHT_CREATE_AUTHSOURCES = 3;
        public const int PT_ACTIVITY_RIGHT_CREATE_COMMUNITIES = 4;
        public const int PT_ACTIVITY_RIGHT_CREATE_COMMUNITY_INFRASTRUCTURE = 5;
        public const int PT_ACTIVITY_RIGHT_CREATE_CRAWLERS = 6;
        public const int PT_ACTIVITY_RIGHT_CREATE_DATASOURCES = 7;
        public const int PT_ACTIVITY_RIGHT_CREATE_DOCTYPES = 8;
        public const int PT_ACTIVITY_RIGHT_CREATE_EXTOPERATIONS = 9;
        public const int PT_ACTIVITY_RIGHT_CREATE_FILTERS = 10;
        public const int PT_ACTIVITY_RIGHT_CREATE_FOLDERS = 11;
        public const int PT_ACTIVITY_RIGHT_CREATE_GROUPS = 12;
        public const int PT_ACTIVITY_RIGHT_CREATE_INVITATIONS = 13;
        public const int PT_ACTIVITY_RIGHT_CREATE_JOBS = 14;
        public const int PT_ACTIVITY_RIGHT_CREATE_NETWORKSEARCHES = 15;
        public const int PT_ACTIVITY_RIGHT_CREATE_PORTLETS = 16;
        public const int PT_ACTIVITY_RIGHT_CREATE_WEBSERVICE_INFRASTRUCTURE = 17;
        public const int PT_ACTIVITY_RIGHT_CREATE_PROFILESOURCES = 18;
        public const int PT_ACTIVITY_RIGHT_CREATE_PROPERTIES = 19;
        public const int PT_ACTIVITY_RIGHT_CREATE_SAVEDSEARCHES = 20;
        public const int PT_ACTIVITY_RIGHT_CREATE_SUBPORTALS = 21;
        public const int PT_ACTIVITY_RIGHT_CREATE_TAXONOMISTS = 22;
        public const int PT_ACTIVITY_RIGHT_CREATE_USERS = 23;
        /// <summary>
        /// Access and editing rights continue from 30. The gaps mean that counting the rights does
        /// not give their highest code: 44 is the top code, but fewer rights exist.
        /// </summary>
        public const int PT_ACTIVITY_RIGHT_ACCESS_ADMINISTRATION = 30;

        public const int PT_ACTIVITY_RIGHT_ACCESS_UTILITIES = 31;
        public const int PT_ACTIVITY_RIGHT_EDIT_DOCUMENT_DIRECTORY = 33;
        public const int PT_ACTIVITY_RIGHT_DELEGATE_RIGHTS = 34;
        public const int PT_ACTIVITY_RIGHT_SELFSELECTING_EXPERTS = 35;
        public const int PT_ACTIVITY_RIGHT_USE_ADVANCEDDOCSUBMISSION = 37;
        public const int PT_ACTIVITY_RIGHT_EDIT_USERINFO_MAP = 38;
        public const int PT_ACTIVITY_RIGHT_EDIT_PROFILE_LAYOUT = 39;
        public const int PT_ACTIVITY_RIGHT_EDIT_OWN_PROFILE = 40;
        public const int PT_ACTIVITY_RIGHT_ACCESS_UNCLASSIFIED_FOLDER = 41;
        public const int PT_ACTIVITY_RIGHT_ACCESS_SEARCH_SERVER_TUNING = 42;
        public const int PT_ACTIVITY_RIGHT_ACCESS_SUBPORTAL_RULES_MANAGER = 43;
        public const int PT_ACTIVITY_RIGHT_PROPAGATE_SECURITY = 44;
    }
}
