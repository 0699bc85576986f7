/*
 * Holds the key strings and integer codes that server code shares when it reads and writes named
 * settings and request data. Apart from the PT_USERINFO_ALL array, every member is a compile-time
 * constant. The string constants fall into groups by prefix: user-info field names, PTC_
 * property-bag keys for federated search, HTTP gadget, web-service and form-login settings, and
 * upper-case gateway request keys. The integer constants number the options within a setting or
 * name a format. C# copies const values into calling assemblies when they are compiled, so a
 * changed value reaches other assemblies only after they are rebuilt.
 */
namespace com.dalrilia.server
{
    /// <summary>
    /// Sealed and made only of const and static members, so its members are read through the type
    /// name.
    /// </summary>
    public sealed class DalriliaExtensibility
    {
        /// <summary>
        /// An instance carries no state, because every member is const or static.
        /// </summary>
        public DalriliaExtensibility() {}

        /// <summary>
        /// These seventeen user-info keys, down to PT_USERINFO_HOSTPAGEQUERYSTRING, also appear in
        /// the same order in PT_USERINFO_ALL. A key added here is not in that array unless it is
        /// added there as well.
        /// </summary>
        public const string PT_USERINFO_FULLNAME = "FullName";
        public const string PT_USERINFO_EMAIL = "Email";
        public const string PT_USERINFO_IMUSER = "IMUser";
        public const string PT_USERINFO_PHONE = "Phone";
        public const string PT_USERINFO_EMPLOYEEID = "EmployeeID";
        public const string PT_USERINFO_DEPARTMENT = "Department";
        public const string PT_USERINFO_TITLE = "Title";
        public const string PT_USERINFO_ZIPCODE = "ZipCode";
        public const string PT_USERINFO_MANAGER = "Manager";
        /// <summary>
        /// The keys from here to PT_USERINFO_PROFILEAUTHNAME begin with an underscore, and the
        /// underscore is part of the key text that has to match.
        /// </summary>
        public const string PT_USERINFO_PROFILEUSERID = "_ProfileUserID";
        public const string PT_USERINFO_PROFILEUSERNAME = "_ProfileUserName";
        public const string PT_USERINFO_PROFILEDESCRIPTION = "_ProfileDescription";
        public const string PT_USERINFO_PROFILELOGINNAME = "_ProfileLoginName";
        public const string PT_USERINFO_PROFILEUNIQUENAME = "_ProfileUniqueName";
        public const string PT_USERINFO_PROFILEAUTHNAME = "_ProfileAuthName";
        public const string PT_USERINFO_ACCESSINGFROMINTRANET = "AccessingFromIntranet";
        public const string PT_USERINFO_HOSTPAGEQUERYSTRING = "HostPageQueryString";

        /// <summary>
        /// Property-bag keys carry the PTC_ prefix. The integer format codes declared further down
        /// (7000, 7001, 8000 to 8002 and 9000) are all distinct, so no two formats share a number.
        /// </summary>
        public const string PT_PROPBAG_FORMAT = "PTC_PBAGFORMAT";
        public const string PT_SERVER_ID = "PTC_SID";
        public const string PT_SERVICE_UUID = "PTC_SUUID";
        public const string PT_UDDI_SERVICE_NAME = "PTC_UDDI_NAME";
        public const string PT_CRAWLER_DEFAULT_LANGAUGE = "PTC_CDLANG";

        public const string PT_PROPBAG_DOC_TYPE_MAP_SECTION_ID = "PTC_DTM_SECT";
        public const string PT_PROPBAG_DOC_IDENTIFIER = "PTC_DOC_ID";
        public const string PT_PROPBAG_UNIQUE_ID = "PTC_UNIQUE";
        public const string PT_PROPBAG_SIGNATURE = "PTC_SIGNATURE";
        public const string PT_PROPBAG_CONTAINER_NODE_FOLDER_NAME = "PTC_FOLDER_NAME";

        /// <summary>
        /// The federated-search formats are numbered one after another from 8000: simple request
        /// 8000, search result 8001, open-document token 8002.
        /// </summary>
        public const int PT_PROPBAG_FORMAT_FEDSEARCH_SIMPLEREQUEST = 8000;
        public const int PT_PROPBAG_FORMAT_FEDSEARCH_SEARCHRESULT = 8001;
        public const int PT_PROPBAG_FORMAT_FEDSEARCH_OPENDOCTOKEN = 8002;
        /// <summary>
        /// This has the same text as PT_PROPBAG_FEDSEARCH_OPENDOC_REQUESTINGPORTAL. The two
        /// constants cannot both be case labels in one switch, and an entry stored under one is
        /// found under the other.
        /// </summary>
        public const string PT_PROPBAG_FEDSEARCH_SIMPLEREQUEST_REQUESTINGPORTAL = "PTC_FEDSEARCH_REQUESTINGPORTAL";
        public const string PT_PROPBAG_FEDSEARCH_SIMPLEREQUEST_ENCRYPTEDINNERBAG = "PTC_FEDSEARCH_ENCRYPTEDINNERBAG";
        /// <summary>
        /// The inner-bag keys from here to the timestamp key share the PTC_FEDSEARCH_ prefix with
        /// the outer keys. Only the remaining words keep them apart.
        /// </summary>
        public const string PT_PROPBAG_FEDSEARCH_SIMPLEREQUEST_INNERBAG_SKIP = "PTC_FEDSEARCH_SKIP";
        public const string PT_PROPBAG_FEDSEARCH_SIMPLEREQUEST_INNERBAG_MAX = "PTC_FEDSEARCH_MAX";
        public const string PT_PROPBAG_FEDSEARCH_SIMPLEREQUEST_INNERBAG_REQUESTSTRING = "PTC_FEDSEARCH_REQUESTSTRING";
        /// <summary>
        /// This has the same text as PT_PROPBAG_FEDSEARCH_OPENDOC_INNERBAG_REQUESTINGUSER, so the
        /// same switch and lookup overlap applies to those two.
        /// </summary>
        public const string PT_PROPBAG_FEDSEARCH_SIMPLEREQUEST_INNERBAG_REQUESTINGUSER = "PTC_FEDSEARCH_REQUESTINGUSER";
        public const string PT_PROPBAG_FEDSEARCH_SIMPLEREQUEST_INNERBAG_TIMESTAMP = "PTC_FEDSEARCH_TIMESTAMP";
        public const string PT_PROPBAG_FEDSEARCH_RESULT_MATCHESRETURNED = "PTC_FEDSEARCH_MATCHESRETURNED";
        public const string PT_PROPBAG_FEDSEARCH_RESULT_SKIPPED = "PTC_FEDSEARCH_SKIPPED";
        public const string PT_PROPBAG_FEDSEARCH_RESULT_TOTALMATCHES = "PTC_FEDSEARCH_TOTALMATCHES";
        public const string PT_PROPBAG_FEDSEARCH_RESULT_CARDPROPERTYIDS = "PTC_FEDSEARCH_CARDPROPERTYIDS";
        public const string PT_PROPBAG_FEDSEARCH_RESULT_FAILEDMESSAGE = "PTC_FEDSEARCH_FAILEDMESSAGE";
        public const string PT_PROPBAG_FEDSEARCH_RESULT_CARDPROPERTYVALUES = "PTC_FEDSEARCH_CARDPROPERTYVALUES";
        public const string PT_PROPBAG_FEDSEARCH_OPENDOC_REQUESTINGPORTAL = "PTC_FEDSEARCH_REQUESTINGPORTAL";
        public const string PT_PROPBAG_FEDSEARCH_OPENDOC_INNERBAG = "PTC_FEDSEARCH_INNERBAG";
        public const string PT_PROPBAG_FEDSEARCH_OPENDOC_INNERBAG_CARDID = "PTC_FEDSEARCH_CARDID";
        public const string PT_PROPBAG_FEDSEARCH_OPENDOC_INNERBAG_EXPIRES = "PTC_FEDSEARCH_EXPIRES";
        /// <summary>
        /// This key has its own INNERBAG_ text, so the requesting-portal entry inside the inner bag
        /// stays separate from the outer one declared above.
        /// </summary>
        public const string PT_PROPBAG_FEDSEARCH_OPENDOC_INNERBAG_REQUESTINGPORTAL = "PTC_FEDSEARCH_INNERBAG_REQUESTINGPORTAL";
        public const string PT_PROPBAG_FEDSEARCH_OPENDOC_INNERBAG_REQUESTINGUSER = "PTC_FEDSEARCH_REQUESTINGUSER";

        /// <summary>
        /// This is a plain word with no PTC_ prefix, unlike the property-bag keys around it.
        /// </summary>
        public const string PT_FEDERATEDSEARCH_SEARCHREQUEST_FORMVARIABLENAME = "SearchRequest";
        /// <summary>
        /// The four state-data keys share the PTC_FEDSEARCH_STATE_DATA_ prefix and differ only in
        /// their last word.
        /// </summary>
        public const string PT_FEDSEARCH_STATE_DATA_USERID = "PTC_FEDSEARCH_STATE_DATA_USERID";
        public const string PT_FEDSEARCH_STATE_DATA_PORTALAUTHPASSWORD = "PTC_FEDSEARCH_STATE_DATA_PORTALAUTHPASSWORD";
        public const string PT_FEDSEARCH_STATE_DATA_FEDPORTALID = "PTC_FEDSEARCH_STATE_DATA_FEDPORTALID";
        public const string PT_FEDSEARCH_STATE_DATA_GUESTPASSWORD = "PTC_FEDSEARCH_STATE_DATA_GUESTPASSWORD";

        /// <summary>
        /// The admin gadget settings format is 9000, outside the 7000 and 8000 ranges used by the
        /// other formats.
        /// </summary>
        public const int PT_PROPBAG_FORMAT_ADMINGADGETSETTINGS = 9000;
        public const string PT_PROPBAG_ADMINGADGETSETTINGS_NUMPREFS = "PTC_ADMINGADGETSETTINGS_NUMPREFS";


        /// <summary>
        /// The transformer-init formats are 7000 for XML and 7001 for HTML. The class-id key that
        /// follows is the only one in this group without the PTC_ prefix.
        /// </summary>
        public const int PT_PROPBAG_FORMAT_XML_TRANSFORMER_INIT = 7000;
        public const int PT_PROPBAG_FORMAT_HTML_TRANSFORMER_INIT = 7001;
        public const string PT_PROPBAG_TRANSFORMER_CLASSID = "TRANSCLASSID";

        public const string PT_SYNDPUB_IMPERSONATINGUSER = "IMPERSONATEUSER";
        public const string PT_PROPBAG_GCS_GADGET_LIST = "GCS_GADGET_LIST";
        public const string PT_GPAPPDATA_ON_STATE = "DalriliaCSP";
        public const string PT_SSOINFO_ON_STATE = "DalriliaSSOInfo";

        /// <summary>
        /// These are the integers 0 and 1, not keys. The same numbers recur in other integer groups
        /// in this class, so a value alone does not show which group it belongs to.
        /// </summary>
        public const int PT_AUTHSOURCEPROV_CONFIG_CATEGORY = 0;
        public const int PT_AUTHSOURCEPROV_CONFIG_NTDOMAIN = 1;
        public const string PT_PROPBAG_HTTPGADGET_SENDALLUSERPREFS  = "PTC_HTTPGADGET_SENDALLUSERPREFS";
        public const string PT_PROPBAG_HTTPGADGET_BASICAUTHNAME = "PTC_HTTPGADGET_BASICAUTHNAME" ;
        public const string PT_PROPBAG_HTTPGADGET_BASICAUTHPASSWORD = "PTC_HTTPGADGET_BASICAUTHPASSWORD";
        public const string PT_PROPBAG_HTTPGADGET_URL = "PTC_HTTPGADGET_URL";
		public const string PT_PROPBAG_HTTPGADGET_SUMMARYURL = "PTC_HTTPGADGET_SUMMARYURL";
        public const string PT_PROPBAG_HTTPGADGET_TIMEOUT = "PTC_HTTPGADGET_TIMEOUT";
        public const string PT_PROPBAG_HTTPGADGET_PREFSURL = "PTC_HTTPGADGET_PREFSURL";
        /// <summary>
        /// This key text is the opening part of the text of
        /// PT_PROPBAG_HTTPGADGET_ADMINTEMPLATEPREFSURL. A prefix test would match both keys, and
        /// only an exact comparison keeps them apart.
        /// </summary>
        public const string PT_PROPBAG_HTTPGADGET_ADMINPREFSURL = "PTC_HTTPGADGET_ADMINPREFSURL";
        public const string PT_PROPBAG_HTTPGADGET_COMMUNITYPREFSURL = "PTC_HTTPGADGET_COMMUNITYPREFSURL";
        public const string PT_PROPBAG_HTTPGADGET_PROXYSPACE = "PTC_HTTPGADGET_PROXYSPACE";
        public const string PT_PROPBAG_HTTPGADGET_USERPREFS = "PTC_HTTPGADGET_USERPREFS";
        public const string PT_PROPBAG_HTTPGADGET_SENDALLUSERINFOSETTINGS = "PTC_HTTPGADGET_SENDALLUSERINFOSETTINGS";
        public const string PT_PROPBAG_HTTPGADGET_USERINFOSETTINGS = "PTC_HTTPGADGET_USERINFOSETTINGS";
        public const string PT_PROPBAG_HTTPGADGET_SENDALLCOMMUNITYPREFS = "PTC_HTTPGADGET_SENDALLCOMMUNITYPREFS";
        public const string PT_PROPBAG_HTTPGADGET_SENDUSERBASICAUTHENTICATION = "PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION";
        public const string PT_PROPBAG_HTTPGADGET_COMMUNITYPREFS = "PTC_HTTPGADGET_COMMUNITYPREFS";
        public const string PT_PROPBAG_HTTPGADGET_XSLFILEPATH = "PTC_HTTPGADGET_XSLFILEPATH";
        public const string PT_PROPPAG_HTTPGADGET_SENDPAGEID = "PTC_HTTPGADGET_SENDPAGEID";
        public const string PT_PROPPAG_HTTPGADGET_SENDTIMEZONE = "PTC_HTTPGADGET_SENDTIMEZONE";
        public const string PT_PROPBAG_HTTPGADGET_HELPURL = "PTC_HTTPGADGET_HELPURL";
        public const string PT_PROPBAG_HTTPGADGET_SENDLOGINTOKEN = "PTC_HTTPGADGET_SENDLOGINTOKEN";
        public const string PT_PROPBAG_HTTPGADGET_LOGINTOKENVALID = "PTC_HTTPGADGET_LOGINTOKENVALID";
        public const string PT_PROPBAG_HTTPGADGET_SENDCOMMUNITYACL = "PTC_HTTPGADGET_SENDCOMMUNITYACL";
        public const string PT_PROPBAG_HTTPGADGET_ACTIVITYRIGHTS = "PTC_HTTPGADGET_ACTIVITYRIGHTS";
        public const string PT_PROPBAG_HTTPGADGET_ADMINTEMPLATEPREFSURL = "PTC_HTTPGADGET_ADMINPREFSURL_TEMPLT";
        public const string PT_PROPBAG_HTTPGADGET_GATEWAYTIMEOUT = "PTC_HTTPGADGET_GATEWAYTIMEOUT";
        /// <summary>
        /// The key texts here say CONFIGURL_USER and CONFIGURL_ADMIN rather than the words in the
        /// constant names. Matching sees only the texts.
        /// </summary>
        public const string PT_PROPBAG_HTTPGADGET_PLUGUSERPAGEURL = "PTC_HTTPGADGET_CONFIGURL_USER";
        public const string PT_PROPBAG_HTTPGADGET_PLUGADMINPAGEURL = "PTC_HTTPGADGET_CONFIGURL_ADMIN";
        public const string PT_PROPBAG_HTTPGADGET_SESSIONPREFS = "PTC_HTTPGADGET_SESSIONPREFS";
        public const string PT_PROPBAG_HTTPGADGET_SENDSUBPORTALID = "PTC_HTTPGADGET_SENDSUBPORTALID";
        /// <summary>
        /// Matching uses this exact text, which is spelled differently from the constant name.
        /// Renaming the constant changes nothing, but editing the text changes the key.
        /// </summary>
        public const string PT_PROPBAG_HTTPGADGET_SENDALIGNMENT = "PTC_HTTPGADGET_SENDALINGMENT";
        /// <summary>
        /// The basic-auth modes are 0, 1 and 2. The FORM_LOGIN_TYPE_* values further down use the
        /// same three numbers in the same order.
        /// </summary>
        public const int BASIC_AUTH_TYPE_NONE = 0;
        public const int BASIC_AUTH_TYPE_PORTAL_AUTH = 1;
        public const int BASIC_AUTH_TYPE_LOCKBOX_AUTH = 2;
        public const string PT_PROPBAG_HTTPGADGET_MINCACHE = "PTC_HTTPGADGET_MINC";
        public const string PT_PROPBAG_HTTPGADGET_MAXCACHE = "PTC_HTTPGADGET_MAXC";
        public const string PT_PROPBAG_HTTPGADGET_HIDEERRORS = "PTC_HTTPGADGET_HIDEERR";
        /// <summary>
        /// The SOAP and web-service keys that follow name each service in the middle of the key
        /// (SOAP, AWS, PWS, CWS, SWS, MWS), after the HTTP prefix.
        /// </summary>
        public const string PT_PROPBAG_HTTPSOAP_TIMEOUT = "PTC_HTTPSOAP_TIMEOUT";
        public const string PT_PROPBAG_HTTPSOAP_ENCODED = "PTC_HTTPSOAP_ENCODED";
        public const string PT_PROPBAG_HTTPAWS_AUTHURL = "PTC_HTTPAWS_AUTHURL";
        public const string PT_PROPBAG_HTTPAWS_SYNCURL = "PTC_HTTPAWS_SYNCURL";
        public const string PT_PROPBAG_HTTPAWS_AUTH_TIMEOUT = "PTC_HTTPAWS_AUTH_TIMEOUT";
        public const string PT_PROPBAG_HTTPPWS_SYNCURL = "PTC_HTTPPWS_SYNCURL";
        public const string PT_PROPBAG_HTTPCWS_CONTAINERURL = "PTC_HTTPCWS_CONTAINERURL";
        public const string PT_PROPBAG_HTTPCWS_DOCUMENTURL = "PTC_HTTPCWS_DOCUMENTURL";
        public const string PT_PROPBAG_HTTPSWS_SEARCHURL = "PTC_HTTPSWS_SEARCHURL";
        public const string PT_PROPBAG_HTTPGADGET_XUIURL = "PTC_HTTPGADGET_XUIURL";
        public const string PT_PROPBAG_HTTPMWS_MWSURL = "PTC_HTTPMWS_MWSURL";
        public const string PT_PROPBAG_HTTP_SESSION_TYPE = "PTC_HTTP_SESSION";
        /// <summary>
        /// The session-type values are 0 and 1, so a default-initialised int reads as
        /// HTTP_SESSION_TYPE_PER_PORTLET.
        /// </summary>
        public const int HTTP_SESSION_TYPE_PER_PORTLET = 0;
        public const int HTTP_SESSION_TYPE_SHARED = 1;
        public const string PT_PROPBAG_GATEWAY_REFRESH_SPACE = "PTC_GW_REFRESHSPACE";
        public const string PT_PROPBAG_GATEWAY_FLAGS = "PTC_GW_FLAGS";
        /// <summary>
        /// Each gateway flag is a distinct bit (1, 2, 4), so flags combine with bitwise OR. For
        /// example, hosted display plus CSS transform is 1 | 4 = 5. Then (5 &amp; 4) != 0 finds
        /// CSS, and (5 &amp; 2) == 0 shows JavaScript transform is not set.
        /// </summary>
        public const int GATEWAY_FLAGS_HOSTED_DISPLAY_MODE =1;
        public const int GATEWAY_FLAGS_TRANSFORM_JAVASCRIPT = 2;
        public const int GATEWAY_FLAGS_TRANSFORM_CSS = 4;
        public const string PT_PROPBAG_LOCKBOX_ID = "PTC_LOCKBOX_ID" ;
        public const string PT_HTTP_REQUEST_TRACE_ENABLED = "PTC_REQUEST_TRACE";
        public const string PT_HTTP_RESPONSE_TRACE_ENABLED = "PTC_RESPONSE_TRACE";
        public const string PT_DEBUG_USER_ID = "PTC_DEBUG_USER_ID";
        /// <summary>
        /// The text of PT_DEBUG_PORTLET_ID is PTC_PORTLET_USER_ID, so the two debug keys differ
        /// from each other only in that wording, not by the words in their names.
        /// </summary>
        public const string PT_DEBUG_PORTLET_ID = "PTC_PORTLET_USER_ID";
        public const string PT_PROPBAG_FORM_LOGIN_URL = "PTC_FORM_LOGIN_URL";
        public const string PT_PROPBAG_FORM_POST_URL = "PTC_FORM_POST_URL";
        public const string PT_PROPBAG_FORM_CREDENTIAL_TYPE = "PTC_FORM_CRED_TYPE";
        /// <summary>
        /// The form-login modes use 0, 1 and 2 and match the BASIC_AUTH_TYPE_* values one for one.
        /// Code that converts between the two groups can therefore pass the integer through
        /// unchanged.
        /// </summary>
        public const int FORM_LOGIN_TYPE_NONE = 0;
        public const int FORM_LOGIN_TYPE_PORTAL_AUTH = 1;
        public const int FORM_LOGIN_TYPE_LOCKBOX_AUTH = 2;
        public const string PT_PROPBAG_FORM_FIELD_NAMES_ARRAY = "PTC_FORM_FIELD_NAMES_ARR";
        public const string PT_PROPBAG_FORM_FIELD_VALUES_ARRAY = "PTC_FORM_FIELD_VALUES_ARR";
        public const string PT_PROPBAG_FORM_CREDENTIAL_USERNAME_FIELD = "PTC_FORM_CRED_USER_FIELD";
        public const string PT_PROPBAG_FORM_CREDENTIAL_PASSWORD_FIELD = "PTC_FORM_CRED_PASSWORD_FIELD";

        /// <summary>
        /// Lists the seventeen user-info keys in the order they are declared. readonly fixes only
        /// the reference: the one shared array's elements can still be overwritten, so callers must
        /// not write into it. C# allows the trailing comma, and it adds no element.
        /// </summary>
        public static readonly string[] PT_USERINFO_ALL = new string[] { PT_USERINFO_FULLNAME, PT_USERINFO_EMAIL,
                                                                PT_USERINFO_IMUSER, PT_USERINFO_PHONE,
                                                                 PT_USERINFO_EMPLOYEEID, PT_USERINFO_DEPARTMENT,
                                                                  PT_USERINFO_TITLE, PT_USERINFO_ZIPCODE,
                                                                    PT_USERINFO_MANAGER, PT_USERINFO_PROFILEUSERID,
                                                                        PT_USERINFO_PROFILEUSERNAME, PT_USERINFO_PROFILEDESCRIPTION,
                                                                            PT_USERINFO_PROFILELOGINNAME, PT_USERINFO_PROFILEUNIQUENAME,
                                                                                PT_USERINFO_PROFILEAUTHNAME, PT_USERINFO_ACCESSINGFROMINTRANET,
                                                                                PT_USERINFO_HOSTPAGEQUERYSTRING,
        };

        /// <summary>
        /// The gateway keys from here on are upper-case words without the PTC_ prefix.
        /// BINARY_HEADERS and HEADERS, like BINARY_BODY, differ only by the BINARY_ part.
        /// </summary>
        public const string PT_GATEWAY_URI_KEY = "GATEWAY_URI";
        public const string PT_SECURE_GATEWAY_URI_KEY = "SECURE_GATEWAY_URI";
        public const string PT_FRIENDLYGATEWAY_URI_KEY = "FRIENDLY_GATEWAY_URI";
        public const string PT_FRIENDLYSECURE_GATEWAY_URI_KEY = "SECURE_FRIENDLY_GATEWAY_URI";
        public const string PT_GATEWAYFRIENDLY_KEYWORD_KEY = "FRIENDLY_GATEWAY_KEYWORD";
        public const string PT_GATEWAY_TYPE_KEY = "GATEWAY_TYPE";
        public const string PT_SOURCE_URI_KEY = "SOURCE_URI";
        public const string PT_CAN_SET_ADMIN_KEY = "CAN_SET_ADMIN";
        public const string PT_VIA_SERVER_NAME_KEY = "VIA_SERVER_NAME";
        public const string PT_BINARY_HEADERS_KEY = "BINARY_HEADERS";
        public const string PT_HEADERS_KEY = "HEADERS";
        public const string PT_CAN_SET_COMMUNITY_KEY = "CAN_SET_COMMUNITY";
        public const string PT_HTTP_METHOD_KEY = "HTTP_METHOD";
        public const string PT_BINARY_BODY_KEY = "BINARY_BODY";
        public const string PT_TIMEOUT_KEY = "TIMEOUT";
        public const string PT_COMMUNITY_ID_KEY = "COMMUNITY_ID";
        public const string PT_GATEWAY_VERSION_KEY = "GATEWAY_VERSION";
        public const string PT_STYLESHEET_URI_KEY = "STYLESHEET_URI";
        public const string PT_LEGACY_STYLESHEET_URI_KEY = "LEGACY_STYLESHEET_URI";
        public const string PT_HOST_PAGE_URI_KEY = "HOST_PAGE_URI";
        public const string PT_IMAGESERVER_URI_KEY = "IMAGESERVER_URI";
        public const string PT_RETURN_URI_KEY = "RETURN_URI";
        public const string PT_USERNAME_KEY = "USERNAME";
        public const string PT_PAGE_ID_KEY = "PAGE_ID";
        public const string PT_CAN_SET_PERSONAL_KEY = "CAN_SET_PERSONAL";
        public const string PT_LOCALE_ID_KEY = "LOCALE_ID";
        public const string PT_TIMEZONE_KEY = "TIMEZONE";
        public const string PT_SESSION_KEY = "SESSION";
        public const string PT_TOTAL_BYTES_KEY = "TOTAL_BYTES";
        public const string PT_ADDITIONAL_COOKIE_KEY = "ADDITIONAL_COOKIE";
        public const string PT_CHARSET_KEY = "CHARSET";
        public const string PT_GATEWAY_REQUEST_KEY = "GATEWAY_REQUEST";
        public const string PT_PORTLET_TIMEOUT_KEY = "PORTLET_TIMEOUT";
        public const string PT_CLASS_ID_KEY = "CLASS_ID";
        public const string PT_OBJECT_ID_KEY = "OBJECT_ID";
        public const string PT_TRANSFORMERS_PAGE_ID = "TRANSFORMERS_PAGE_ID";
        public const string PT_ALLOW_EXTERNAL_REDIRECTS = "ALLOW_EXT_GW_REDIRECTS";
        public const string PT_FRIENDLYREFRESH_URL_KEY = "FRIENDLYREFRESH_URL";
        public const string PT_REFRESH_URL_KEY = "REFRESH_URL";
        public const string PT_REFRESH_TYPE_KEY = "REFRESH_TYPE";
        public const string PT_508_MODE_KEY = "508_MODE";

        /// <summary>
        /// These are the integers 1 and 0 rather than a bool, so code has to compare with these
        /// values instead of testing truth directly.
        /// </summary>
        public const int PT_CAN_SET = 1;
        public const int PT_CAN_NOT_SET = 0;
        public const int PT_INVALID_PAGE_ID = 0;
        public const string PT_GATEWAY_CURRENT_VERSION = "2.5";
        public const string PT_IMAGESERVER_BASE_URI = "pt://images/";
        public const string PT_RETURN_URI = "pt://return";
        public const string PT_STYLESHEET_URI = "pt://styles";

        /// <summary>
        /// The refresh kinds run from 0 to 3 with no gaps, and 0 means no refresh.
        /// </summary>
        public const int PT_REFRESH_NONE = 0;
        public const int PT_REFRESH_PORTLET = 1;
        public const int PT_REFRESH_CLIENT_SIDE = 2;
        public const int PT_REFRESH_TAG = 3;

        /// <summary>
        /// C# gives % no escape meaning, so %u002d stays in the key as six literal characters and
        /// has to be matched that way.
        /// </summary>
        public const string PT_STYLESHEETPREFS_DISALLOWCOMMUNITYSTYLESHEETOVERRIDE = "Portal%u002dDisallowCommunityStyleSheetOverride";
        public const string PT_STYLESHEETPREFS_STYLESHEET = "Portal%u002dStyle";
        /// <summary>
        /// This ends with a hyphen so an identifier can be appended. For example, adding 42 gives
        /// "pt-portlet-content-42".
        /// </summary>
        public const string STR_PT_PORTLET_CONTENT = "pt-portlet-content-";

        public const string STR_NULL_PASSWORD = "********";
    }
}
