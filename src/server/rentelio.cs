namespace com.dalrilia.server
{
    /// <summary>
    /// Groups fixed ids under one class. Values repeat across the prefix groups; for example 51 is
    /// PT_USERGROUP_EVERYONE, PT_PROPERTY_OBJECTID and PT_PAGE_GLOBAL. So a bare number identifies
    /// nothing until the caller knows which group it belongs to. Because each member is const, its
    /// value is copied into calling assemblies at compile time, so changing one here means
    /// rebuilding every assembly that reads it.
    /// </summary>
    public sealed class PT_INTRINSICS
    {
        /// <summary>
        /// Equals the default value of an int, so an unassigned int field reads as this id.
        /// </summary>
        public const int PT_NULL_OBJECTID = 0;
        public const int PT_USERGROUP_SYSADMINS = 1;
        public const int PT_USERGROUP_EVERYONE = 51;
        /// <summary>
        /// Same value as PT_USERGROUP_SYSADMINS, so a user id and a group id can only be told apart
        /// by the context they are passed in.
        /// </summary>
        public const int PT_USER_SYSADMIN = 1;
        public const int PT_USER_GUEST = 2;
        public const int PT_USER_DEFAULTPROFILE = 3;
        public const int PT_AUTHSOURCE_DALRILIA = 1;
        public const int PT_AUTHSOURCE_LEGACYNT = 2;
        public const int PT_AUTHSOURCE_SSO = 3;
        public const int PT_PROPERTY_OBJECTNAME = 1;
        public const int PT_PROPERTY_OBJECTSUMMARY = 2;
        public const int PT_PROPERTY_OBJECTCREATED = 3;
        /// <summary>
        /// A separate value from PT_PROPERTY_OBJECTCREATED (104 against 3), so comparisons against
        /// one do not match the other.
        /// </summary>
        public const int PT_PROPERTY_OBJECTCREATED1 = 104;
        public const int PT_PROPERTY_OBJECTLASTMODIFIED = 4;
        public const int PT_PROPERTY_DOCUMENTURL = 5;
        public const int PT_PROPERTY_DOCUMENTTYPEID = 6;
        public const int PT_PROPERTY_OBJECTIMAGEUUID = 7;
        public const int PT_PROPERTY_CONTENTLANGUAGE = 8;
        public const int PT_PROPERTY_CRAWLERTAG = 9;
        public const int PT_PROPERTY_NAMEINDEX = 10;
        public const int PT_PROPERTY_FOLDERLEVEL = 11;
        /// <summary>
        /// Property ids are not contiguous: they run 1 to 11, then 26, then 50 to 62 with 55 and 59
        /// absent, plus 104. They cannot index a dense array without leaving gaps.
        /// </summary>
        public const int PT_PROPERTY_EMAIL = 26;
        public const int PT_PROPERTY_TEXTCONTENT = 50;
        public const int PT_PROPERTY_OBJECTID = 51;
        public const int PT_PROPERTY_SEARCHSCORE = 52;
        public const int PT_PROPERTY_OBJECTIMAGEURL = 53;
        public const int PT_PROPERTY_OBJECTRESULTTYPE = 54;
        public const int PT_PROPERTY_CLASSID = 56;
        public const int PT_PROPERTY_PROVIDERCLSID = 57;
        public const int PT_PROPERTY_FOLDERPATH = 58;
        public const int PT_PROPERTY_DEFAULTDATASOURCE = 60;
        public const int PT_PROPERTY_UPLOAD_DUSERVER = 61;
        public const int PT_PROPERTY_UPLOAD_DUID = 62;
        public const int PT_RELATED_RESOURCE_COMMUNITIES = 71;
        public const int PT_RELATED_RESOURCE_FOLDERS = 72;
        public const int PT_RELATED_RESOURCE_GADGETS = 73;
        public const int PT_RELATED_RESOURCE_EXPERTS = 74;
        public const int PT_RELATED_RESOURCE_CONTENT_MANAGERS = 75;
        public const int PT_SNAPSHOT_QUERY_REFERENCE = 80;
        public const int PT_GADGET_SAVEDSEARCHES = 1;
        public const int PT_GADGET_FOLDERS = 2;
        public const int PT_GADGET_LOGIN = 3;
        public const int PT_GADGET_SEARCH = 4;
        public const int PT_GADGET_COMMUNITYLINKS = 5;
        public const int PT_FOLDER_ROOTFOLDER = 1;
        public const int PT_FOLDER_UNCLASSIFIEDCARDS = 2;
        /// <summary>
        /// Each admin folder id is distinct within this group, but the ids jump from 16 to 24, 25
        /// and 29.
        /// </summary>
        public const int PT_ADMIN_FOLDER_ROOTFOLDER = 1;
        public const int PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS = 2;
        public const int PT_ADMIN_FOLDER_DEFAULTPROFILES = 3;
        public const int PT_ADMIN_FOLDER_PROFILELAYOUT = 4;
        public const int PT_ADMIN_FOLDER_SUBPORTALOBJECTS = 5;
        public const int PT_ADMIN_FOLDER_INTRINSICOPS = 6;
        public const int PT_ADMIN_FOLDER_PROFILECOMMUNITY = 7;
        public const int PT_ADMIN_FOLDER_DEFAULTSUBPORTAL = 8;
        public const int PT_ADMIN_FOLDER_PAGE_LAYOUTS = 9;
        public const int PT_ADMIN_FOLDER_BASE_PAGE_LAYOUTS = 10;
        /// <summary>
        /// Declared after the id 10 but valued 15, and 16 follows 11 below, so declaration order
        /// here is not numeric order.
        /// </summary>
        public const int PT_ADMIN_FOLDER_PROFILE_PAGE_LAYOUTS = 15;
        public const int PT_ADMIN_FOLDER_PORTLET_LAYOUTS = 11;
        public const int PT_ADMIN_FOLDER_COMMUNITY_SELECTION_LAYOUTS = 16;
        public const int PT_ADMIN_FOLDER_KNOWLEDGE_DIRECTORY_LAYOUTS = 12;
        public const int PT_ADMIN_FOLDER_SEARCH_RESULTS_LAYOUTS = 13;
        public const int PT_ADMIN_FOLDER_PORTLET_SELECTION_LAYOUTS = 14;
        public const int PT_ADMIN_FOLDER_LOGIN_PAGE_LAYOUTS = 24;
        public const int PT_ADMIN_FOLDER_MYACCOUNT_PAGE_LAYOUTS = 25;
        public const int PT_ADMIN_FOLDER_ERROR_PAGE_LAYOUTS = 29;
        public const int PT_SYSTEMMAINTENANCE_JOBID = 1;
        public const int PT_WEEKLYHOUSEKEEPING_JOBID = 2;
        public const int PT_AUDITLOGMANAGEMENT_JOBID = 3;
        /// <summary>
        /// Job ids skip from 3 to 8, so they cannot be looped as a contiguous range.
        /// </summary>
        public const int PT_BULKSUBSCRIBE_JOBID = 8;
        public const int PT_EXTOP_BULKSUBSCRIBE = 102;
        public const int PT_BLANK_COMMUNITYTEMPLATEID = 1;
        public const int PT_PROFILE_COMMUNITY = 2;
        public const int PT_BLANK_PAGETEMPLATEID = 1;
        public const int PT_PAGE_GENERALINFORMATION = 1;
        public const int PT_PAGE_GLOBAL = 51;
        public const int PT_PAGE_DIAGNOSTIC = 52;
        public const int PT_PROFILE_PAGE_CREDENTIAL_VAULT = 1;
        public const int PT_OWNER_ID = 109;
        /// <summary>
        /// Web service layout ids run 40 to 46, then 48 and 49, with 28 declared last; 47 is not
        /// used in this group.
        /// </summary>
        public const int PT_WEBSERVICE_BASE_PAGE_LAYOUT = 40;
        public const int PT_WEBSERVICE_DEFAULT_PORTLET_LAYOUT = 41;
        public const int PT_WEBSERVICE_KNOWLEDGE_DIRECTORY_LAYOUT = 42;
        public const int PT_WEBSERVICE_SEARCH_RESULTS_LAYOUT = 43;
        public const int PT_WEBSERVICE_PORTLET_SELECTION_LAYOUT = 44;
        public const int PT_WEBSERVICE_PROFILE_PAGE_LAYOUT = 45;
        public const int PT_WEBSERVICE_LOGIN_PAGE_LAYOUT = 46;
        public const int PT_WEBSERVICE_MYACCOUNT_PAGE_LAYOUT = 48;
        public const int PT_WEBSERVICE_ERROR_PAGE_LAYOUT = 49;
        public const int PT_WEBSERVICE_COMMUNITY_SELECTION_LAYOUT = 28;
        public const int PT_REMOTE_SERVER_IMAGESERVER = 30;
    }

    /// <summary>
    /// Offline is 0, so a zero-initialized status reads as offline rather than as unknown.
    /// </summary>
    public sealed class PT_JOBSERVERSTATUS
    {
        /// <summary>PT_JOBSERVERSTATUS_OFFLINE</summary>
        public const int PT_JOBSERVERSTATUS_OFFLINE = 0;
        /// <summary>PT_JOBSERVERSTATUS_ONLINE</summary>
        public const int PT_JOBSERVERSTATUS_ONLINE = 1;
        /// <summary>PT_JOBSERVERSTATUS_UNKNOWN</summary>
        public const int PT_JOBSERVERSTATUS_UNKNOWN = 2;
    }

    /// <summary>
    /// Values 0 to 8 follow declaration order. INVALID is 0, so an int left at its default compares
    /// equal to it rather than to any running or finished state.
    /// </summary>
    public sealed class PT_JOBSTATUS
    {
        public const int PT_JOBSTATUS_INVALID = 0;
        public const int PT_JOBSTATUS_INPROCESS = 1;
        public const int PT_JOBSTATUS_INTERRUPTED = 2;
        public const int PT_JOBSTATUS_SUCCEEDED = 3;
        public const int PT_JOBSTATUS_FAILED = 4;
        public const int PT_JOBSTATUS_SUSPENDING = 5;
        public const int PT_JOBSTATUS_SUSPENDED = 6;
        public const int PT_JOBSTATUS_SAVINGCHECKPOINT = 7;
        public const int PT_JOBSTATUS_KILLREQUESTED = 8;
    }

    public sealed class PT_JOB_SETTINGS
    {
        /// <summary>
        /// Setting keys start at 1, so 0 matches none of them.
        /// </summary>
        public const int PT_JOB_NEXTRUNTIME = 1;
        public const int PT_JOB_LASTRUNTIME = 2;
        public const int PT_JOB_LOGLEVEL = 3;
        public const int PT_JOB_TIMEOUT = 4;
        public const int PT_JOB_TIMEOUT_UNITS = 5;
        public const int PT_JOB_CONTINUEONERRORS = 6;
    }

    /// <summary>
    /// PT_LSINDEX_MAX_NUM_COLUMNS equals the count of the two index constants before it, so it can
    /// size a row or bound a loop over its columns.
    /// </summary>
    public sealed class PT_LOCALIZED_STRINGS_INDICES
    {
        /// <summary>PT_LSINDEX_LANG</summary>
        public const int PT_LSINDEX_LANG = 0;
        /// <summary>PT_LSINDEX_STRING</summary>
        public const int PT_LSINDEX_STRING = 1;
        /// <summary>PT_LSINDEX_MAX_NUM_COLUMNS</summary>
        public const int PT_LSINDEX_MAX_NUM_COLUMNS = 2;
    }

    /// <summary>
    /// PT_NOLOCKINGREQUIRED is 16, whose only set bit is set by none of 0, 1 or 2, so testing value
    /// &amp; 16 separates it from the other three states.
    /// </summary>
    public sealed class PT_LOCKSTATES
    {
        /// <summary>PT_UNLOCKED</summary>
        public const int PT_UNLOCKED = 0;
        /// <summary>PT_LOCKED</summary>
        public const int PT_LOCKED = 1;
        /// <summary>PT_NEWLYCREATED</summary>
        public const int PT_NEWLYCREATED = 2;
        /// <summary>PT_NOLOCKINGREQUIRED</summary>
        public const int PT_NOLOCKINGREQUIRED = 16;
    }

    /// <summary>
    /// Levels ascend from silent at 0 to verbose at 3, so a numeric test such as level &gt;=
    /// PT_LOG_NORMAL selects both normal and verbose.
    /// </summary>
    public sealed class PT_LOGLEVELS
    {
        /// <summary>PT_LOG_SILENT</summary>
        public const int PT_LOG_SILENT = 0;
        /// <summary>PT_LOG_LOW</summary>
        public const int PT_LOG_LOW = 1;
        /// <summary>PT_LOG_NORMAL</summary>
        public const int PT_LOG_NORMAL = 2;
        /// <summary>PT_LOG_VERBOSE</summary>
        public const int PT_LOG_VERBOSE = 3;
    }

    public sealed class PT_MANDATORYORDERING
    {
        /// <summary>
        /// The named order falls as the number rises: VERYHIGH is 0 and VERYLOW is 4, so an
        /// ascending numeric sort puts VERYHIGH first.
        /// </summary>
        public const int PT_MANDATORYORDER_VERYHIGH = 0;
        public const int PT_MANDATORYORDER_HIGH = 1;
        public const int PT_MANDATORYORDER_MEDIUM = 2;
        public const int PT_MANDATORYORDER_LOW = 3;
        public const int PT_MANDATORYORDER_VERYLOW = 4;
    }

    public sealed class PT_MARKUP_ARRAY_COLS
    {
        /// <summary>
        /// The type and fragment columns are positions 0 and 1; PT_MARKUP_ARRAY_NUM_COLS is 2, the
        /// count of those columns.
        /// </summary>
        public const int PT_MARKUP_ARRAY_COLS_TYPE = 0;
        public const int PT_MARKUP_ARRAY_COLS_FRAGMENT = 1;
        public const int PT_MARKUP_ARRAY_NUM_COLS = 2;
    }

    /// <summary>
    /// Fragment types run 1 to 21 in declaration order with no member at 0, so an int left at its
    /// default matches no type; INVALID holds the highest value.
    /// </summary>
    public sealed class PT_MARKUP_FRAGMENT_TYPES
    {
        public const int PT_MARKUP_FRAGMENT_TYPE_FINISHED = 1;
        public const int PT_MARKUP_FRAGMENT_TYPE_PT_XML = 2;
        public const int PT_MARKUP_FRAGMENT_TYPE_IPP = 3;
        public const int PT_MARKUP_FRAGMENT_TYPE_XUI = 4;
        public const int PT_MARKUP_FRAGMENT_TYPE_TITLE = 5;
        public const int PT_MARKUP_FRAGMENT_TYPE_GATEWAY_URL = 6;
        public const int PT_MARKUP_FRAGMENT_TYPE_FIX_FN = 7;
        public const int PT_MARKUP_FRAGMENT_TYPE_SECURE_GATEWAY_URL = 8;
        public const int PT_MARKUP_FRAGMENT_TYPE_PT_URI = 9;
        public const int PT_MARKUP_FRAGMENT_TYPE_REFRESH_URL = 10;
        public const int PT_MARKUP_FRAGMENT_TYPE_ERRORCODE = 11;
        public const int PT_MARKUP_FRAGMENT_TYPE_ERRORMESSAGE = 12;
        public const int PT_MARKUP_FRAGMENT_TYPE_RESBODY = 13;
        public const int PT_MARKUP_FRAGMENT_TYPE_RESSTATUS = 14;
        public const int PT_MARKUP_FRAGMENT_TYPE_EXCEPTIONSTACK = 15;
        public const int PT_MARKUP_FRAGMENT_TYPE_PORTLET_TIMEOUT = 16;
        public const int PT_MARKUP_FRAGMENT_TYPE_EFFECTIVE_PORTLET_TIMEOUT = 17;
        public const int PT_MARKUP_FRAGMENT_TYPE_BEGIN_HTML = 18;
        public const int PT_MARKUP_FRAGMENT_TYPE_END_HEAD = 19;
        public const int PT_MARKUP_FRAGMENT_TYPE_BEGIN_HEAD = 20;
        public const int PT_MARKUP_FRAGMENT_TYPE_INVALID = 21;
    }

    /// <summary>
    /// The lists are unsorted, so a membership test scans linearly, as Array.IndexOf does. Every
    /// value in ADMIN_OBJ_CLASSES and KD_CLASSES also appears in SUPPORTED_CLASSES, and the two
    /// smaller lists share no value. Together they hold 33 of the 36 values in SUPPORTED_CLASSES.
    /// Only 60, 59 and 519 appear in SUPPORTED_CLASSES alone.
    /// </summary>
    public class PT_MIGRATION_CLASSES
    {
        public static readonly  int[] SUPPORTED_CLASSES = new[] {6, 20, 36, 3, 60, 59, 56, 54, 515, 2, 1, 48, 47, 61, 43, 55, 514, 512, 17, 32, 37, 0, 7, 35, 42, 38, 256, 58, 18, 44, 46, 33, 8, 520, 519, 53} ;
        public static readonly  int[] ADMIN_OBJ_CLASSES = new[] {6, 20, 36, 3, 2, 1, 48, 47, 61, 43, 55, 56, 54, 514, 512, 32, 37, 0, 7, 35, 42, 38, 256, 58, 44, 46, 33, 8, 520, 53} ;
        public static readonly  int[] KD_CLASSES = new[] {515, 17, 18} ;
    }

    public sealed class PT_MIGRATION_OBJECT_COLS
    {
        /// <summary>
        /// Class id and object id are positions 0 and 1; PT_MOC_INVALID is 2, one past the last
        /// position, which equals the column count.
        /// </summary>
        public const int PT_MOC_CLASSID = 0;
        public const int PT_MOC_OBJECTID = 1;
        public const int PT_MOC_INVALID = 2;
    }

    public sealed class PT_MIGRATION_STATUS_TYPES
    {
        /// <summary>PT_MIGRATION_STATUS_NONE</summary>
        public const int PT_MIGRATION_STATUS_NONE = 0;
        /// <summary>PT_MIGRATION_STATUS_APPROVAL_REQUESTED</summary>
        public const int PT_MIGRATION_STATUS_APPROVAL_REQUESTED = 1;
        /// <summary>PT_MIGRATION_STATUS_APPROVED</summary>
        public const int PT_MIGRATION_STATUS_APPROVED = 2;
        /// <summary>PT_MIGRATION_STATUS_DENIED</summary>
        public const int PT_MIGRATION_STATUS_DENIED = 3;
        /// <summary>PT_MIGRATION_STATUS_MIGRATED</summary>
        public const int PT_MIGRATION_STATUS_MIGRATED = 4;
    }

    public sealed class PT_MSGTYPES
    {
        /// <summary>PT_LOW_PRIORITY_MSG</summary>
        public const int PT_LOW_PRIORITY_MSG = 0;
        /// <summary>PT_MEDIUM_PRIORITY_MSG</summary>
        public const int PT_MEDIUM_PRIORITY_MSG = 1;
        /// <summary>PT_HIGH_PRIORITY_MSG</summary>
        public const int PT_HIGH_PRIORITY_MSG = 2;
    }

    public sealed class PT_OBJECT_DEPENDENCY_COLS
    {
        /// <summary>
        /// Six values 0 to 5. PT_ODC_INVALID at 5 is one past the last column index, so it equals
        /// the number of columns and can bound a loop over them.
        /// </summary>
        public const int PT_ODC_DEPENDENCY_TYPE = 0;
        public const int PT_ODC_UUID = 1;
        public const int PT_ODC_NAME = 2;
        public const int PT_ODC_CLASSID = 3;
        public const int PT_ODC_ALTERNATEID = 4;
        public const int PT_ODC_INVALID = 5;
    }

    public sealed class PT_OBJECT_DEPENDENCY_TYPES
    {
        /// <summary>
        /// Each value is a distinct power of two, so flags combine with bitwise OR and are tested
        /// with AND. For example, BY_UUID | ACL is 9, and 9 &amp; PT_OBJECT_DEPENDENCY_INFOLDER is
        /// 0.
        /// </summary>
        public const int PT_OBJECT_DEPENDENCY_BY_UUID = 1;
        public const int PT_OBJECT_DEPENDENCY_INFOLDER = 2;
        public const int PT_OBJECT_DEPENDENCY_OPTIONAL = 4;
        public const int PT_OBJECT_DEPENDENCY_ACL = 8;
        public const int PT_OBJECT_DEPENDENCY_EOD = 16;
        /// <summary>
        /// ALWAYS_EXPORT (32) and NEVER_EXPORT (64) are separate bits, so the constants alone do
        /// not stop a combined value from carrying both.
        /// </summary>
        public const int PT_OBJECT_DEPENDENCY_ALWAYS_EXPORT = 32;
        public const int PT_OBJECT_DEPENDENCY_NEVER_EXPORT = 64;
    }

    /// <summary>
    /// DESCENDING is 0, so an int left at its default reads as descending.
    /// </summary>
    public sealed class PT_ORDERBY_SETTINGS
    {
        /// <summary>PT_ORDERBY_DESCENDING</summary>
        public const int PT_ORDERBY_DESCENDING = 0;
        /// <summary>PT_ORDERBY_ASCENDING</summary>
        public const int PT_ORDERBY_ASCENDING = 1;
    }

    /// <summary>
    /// The property id and value are positions 0 and 1, and MAX_NUM_COLUMNS equals their count of
    /// 2.
    /// </summary>
    public sealed class PT_OVERRIDE_DEFAULT_INDICES
    {
        /// <summary>PT_ORDFINDEX_PROPID</summary>
        public const int PT_ORDFINDEX_PROPID = 0;
        /// <summary>PT_ORDFINDEX_PROPVAL</summary>
        public const int PT_ORDFINDEX_PROPVAL = 1;
        /// <summary>PT_ORDFINDEX_MAX_NUM_COLUMNS</summary>
        public const int PT_ORDFINDEX_MAX_NUM_COLUMNS = 2;
    }

    public sealed class PT_PAGE_TEMPLATE_JOB_TYPES
    {
        /// <summary>
        /// NONE at 0 matches an int left at its default.
        /// </summary>
        public const int PT_PAGE_TEMPLATE_JOB_NONE = 0;
        public const int PT_PAGE_TEMPLATE_JOB_PROPAGATE_PAGETYPE = 1;
        public const int PT_PAGE_TEMPLATE_JOB_DELETE_PAGETEMPLATE = 2;
    }

    public sealed class PT_PAGE_TYPES
    {
        /// <summary>
        /// This is the only page type declared, with value 1, so 0 is not a named page type.
        /// </summary>
        public const int PT_PAGETYPE_REGULAR = 1;
    }

    public sealed class PT_PICKTABLE_COLUMNS
    {
        /// <summary>
        /// PICKCOL and SORTCOL are positions 0 and 1; INVALID is 2, the first position past them.
        /// </summary>
        public const int PT_PICKTABLE_COLUMN_PICKCOL = 0;
        public const int PT_PICKTABLE_COLUMN_SORTCOL = 1;
        public const int PT_PICKTABLE_COLUMN_INVALID = 2;
    }

    public sealed class PT_PICKTABLE_TYPES
    {
        /// <summary>
        /// NONE is 0 and INVALID is 4, one past PICKTREE at 3, so the check 0 &lt;= t &lt;
        /// PT_PICKTABLE_TYPE_INVALID accepts every named type.
        /// </summary>
        public const int PT_PICKTABLE_TYPE_NONE = 0;
        public const int PT_PICKTABLE_TYPE_MANAGED_PICKLIST = 1;
        public const int PT_PICKTABLE_TYPE_UNMANAGED_PICKLIST = 2;
        public const int PT_PICKTABLE_TYPE_PICKTREE = 3;
        public const int PT_PICKTABLE_TYPE_INVALID = 4;
    }

    /// <summary>
    /// Values start at 1 with no member at 0, so an int left at its default matches none of them.
    /// </summary>
    public sealed class PT_PORTALOBJECT_TYPES
    {
        /// <summary>PT_PORTALOBJECT_MYPAGES</summary>
        public const int PT_PORTALOBJECT_MYPAGES = 1;
        /// <summary>PT_PORTALOBJECT_COMMUNITY</summary>
        public const int PT_PORTALOBJECT_COMMUNITY = 2;
        /// <summary>PT_PORTALOBJECT_MYCOMMUNITY</summary>
        public const int PT_PORTALOBJECT_MYCOMMUNITY = 3;
    }

    /// <summary>
    /// Unlike the neighbouring int constants, preference types are object instances. The private
    /// constructor means PT_PREFTYPE_CURRENT_USER and PT_PREFTYPE_ALL_USERS are the only instances
    /// code outside the class can obtain. Because no equality members are defined, instances
    /// compare by reference. They cannot be case labels or be converted to int, and no member
    /// returns m_nPrefType.
    /// </summary>
    public class PT_PREF_TYPES
    {
        /// <summary>
        /// Holds the number passed to the constructor: 0 for the current-user instance and 1 for
        /// the all-users instance.
        /// </summary>
        private int m_nPrefType; 
        private PT_PREF_TYPES(int nPrefType)
        {
            m_nPrefType = nPrefType; 
        }
        public static readonly PT_PREF_TYPES PT_PREFTYPE_CURRENT_USER = new PT_PREF_TYPES(0); 
        public static readonly PT_PREF_TYPES PT_PREFTYPE_ALL_USERS = new PT_PREF_TYPES(1); 
    }

    public sealed class PT_PROFILER_MODE
    {
        /// <summary>
        /// Three modes, 0 to 2. ADD_ALL_DOCS at 0 is what an int left at its default reads as.
        /// </summary>
        public const int PT_ADD_ALL_DOCS = 0;
        public const int PT_ONLY_ADD_MATCHING_DOCS = 1;
        public const int PT_PROFILE_EXISTING_DOCS = 2;
    }

    public sealed class PT_PROFILESOURCE_STATUS
    {
        /// <summary>PT_PROFILESOURCESTATUS_OK</summary>
        public const int PT_PROFILESOURCESTATUS_OK = 0;
        /// <summary>PT_PROFILESOURCESTATUS_UNAVAILABLE</summary>
        public const int PT_PROFILESOURCESTATUS_UNAVAILABLE = 1;
        /// <summary>PT_PROFILESOURCESTATUS_USERNOTFOUND</summary>
        public const int PT_PROFILESOURCESTATUS_USERNOTFOUND = 2;
    }

    public sealed class PT_PROFILE_UNIQUE_KEYS
    {
        /// <summary>
        /// Both keys are negative, unlike every other constant in these classes, so neither can
        /// equal a non-negative id listed here.
        /// </summary>
        public const int USER_UNIQUE_NAME = -1;
        public const int USER_AUTHENTICATION_NAME = -2;
    }

    public sealed class PT_PROPAGATE_SECURITY_MODES
    {
        /// <summary>PT_PROPAGATE_SECURITY_REPLACE</summary>
        public const int PT_PROPAGATE_SECURITY_REPLACE = 1;
        /// <summary>PT_PROPAGATE_SECURITY_ADMINS_ONLY</summary>
        public const int PT_PROPAGATE_SECURITY_ADMINS_ONLY = 2;
    }

    public sealed class PT_PROPERTYARRAY_INDICES
    {
        /// <summary>
        /// ID and VALUE are positions 0 and 1; MAX_NUM_COLUMNS is 2, the number of columns.
        /// </summary>
        public const int PT_PROPERTYARRAY_ID = 0;
        public const int PT_PROPERTYARRAY_VALUE = 1;
        public const int PT_PROPERTYARRAY_MAX_NUM_COLUMNS = 2;
    }

    public sealed class PT_PROPERTY_CHARACTERISTICS
    {
        /// <summary>
        /// Characteristics run 1 to 11 with INVALID at 12, one past the last, so the check 1 &lt;=
        /// c &lt; PT_PROPCHAR_INVALID accepts each named characteristic.
        /// </summary>
        public const int PT_PROPCHAR_HREF = 1;
        public const int PT_PROPCHAR_SEARCHABLE = 2;
        public const int PT_PROPCHAR_READONLYVALUE = 3;
        public const int PT_PROPCHAR_REFCLASS = 4;
        public const int PT_PROPCHAR_MULTIVALUED = 5;
        public const int PT_PROPCHAR_VISIBLE = 6;
        public const int PT_PROPCHAR_MANDATORY = 7;
        public const int PT_PROPCHAR_PICKTYPE = 8;
        public const int PT_PROPCHAR_PICKTABLE = 9;
        public const int PT_PROPCHAR_PICKTABLECOLS = 10;
        public const int PT_PROPCHAR_ISCARDPROP = 11;
        public const int PT_PROPCHAR_INVALID = 12;
    }

    public sealed class PT_PROPERTY_TYPES
    {
        /// <summary>
        /// Type codes are sparse (0, 3, 5, 7, 8, 9, 72, 73), so validating a value means comparing
        /// it against the listed constants rather than checking a range. INVALID at 0 matches an
        /// int left at its default.
        /// </summary>
        public const int PT_PROPTYPE_INVALID = 0;
        public const int PT_PROPTYPE_LONG = 3;
        public const int PT_PROPTYPE_DOUBLE = 5;
        public const int PT_PROPTYPE_DATE = 7;
        public const int PT_PROPTYPE_STRING = 8;
        public const int PT_PROPTYPE_ENCRYPTED = 9;
        public const int PT_PROPTYPE_REF = 72;
        public const int PT_PROPTYPE_MEMBERSHIP = 73;
    }

}
