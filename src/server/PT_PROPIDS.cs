/*
 * Names property identifiers as int constants, and almost every value is a single bit, so several
 * can be OR-ed into one mask. Unprefixed names such as PT_PROPID_NAME or PT_PROPID_OWNERID take
 * the low sixteen bits, 0x1 through 0x8000. Prefixed groups such as PT_PROPID_USER_,
 * PT_PROPID_CARD_ or PT_PROPID_FOLDER_ each reuse the bits from 0x10000 upward, so a bit's meaning
 * depends on which group the mask is for. PT_PROPID_ALL and PT_PROPID_COUNT fall outside the
 * single-bit scheme as the all-bits and no-bits values.
 */
namespace com.dalrilia.server
{
    public sealed class PT_PROPIDS
    {
        /// <summary>
        /// Bit 13 of the unprefixed range. PT_PROPID_PREFS_PREFNAME has the same value, so only the
        /// group a mask is meant for tells them apart.
        /// </summary>
        public const int PT_PROPID_ACCESSLEVEL = 0x2000;
        /// <summary>
        /// Prefixed groups begin at bit 16. The ACLSYNC and ACLSYNCUNMAPPED names together run
        /// 0x10000 through 0x100000 with no bit repeated. The constants are sorted by name, not
        /// value, so check every member of a group before picking a bit for a new one.
        /// </summary>
        public const int PT_PROPID_ACLSYNC_FROMSTRING = 0x10000;
        public const int PT_PROPID_ACLSYNC_MAPPINGTYPE = 0x40000;
        public const int PT_PROPID_ACLSYNC_TOSTRING = 0x20000;
        public const int PT_PROPID_ACLSYNCUNMAPPED_DATASOURCEID = 0x100000;
        public const int PT_PROPID_ACLSYNCUNMAPPED_EXTERNALDOMAIN = 0x80000;
        /// <summary>
        /// Same value, 0x10000, as PT_PROPID_ACLSYNC_FROMSTRING and as the first property of many
        /// other groups. A bare 0x10000 in a mask cannot be read without knowing which group it
        /// belongs to.
        /// </summary>
        public const int PT_PROPID_ACTIVITY_URI = 0x10000;
        /// <summary>
        /// In two's complement, -1 has all 32 bits set, so (PT_PROPID_ALL &amp; flag) != 0 is true
        /// for every constant here, including the sign-bit ones. It names no single property.
        /// </summary>
        public const int PT_PROPID_ALL = -1;
        /// <summary>
        /// The APREG names start at 0x100000 rather than 0x10000, whereas the similar AREG names
        /// below start at 0x10000.
        /// </summary>
        public const int PT_PROPID_APREG_CLSID = 0x100000;
        public const int PT_PROPID_APREG_DESCRIPTION = 0x400000;
        public const int PT_PROPID_APREG_IMAGEUUID = 0x800000;
        public const int PT_PROPID_APREG_NAME = 0x200000;
        public const int PT_PROPID_AREG_CLSID = 0x10000;
        public const int PT_PROPID_AREG_DESCRIPTION = 0x40000;
        public const int PT_PROPID_AREG_IMAGEUUID = 0x80000;
        public const int PT_PROPID_AREG_NAME = 0x20000;
        public const int PT_PROPID_AREG_PROPBAGFORMATID = 0x100000;
        public const int PT_PROPID_AUDIT_CLASSNAME = 0x800000;
        public const int PT_PROPID_AUDIT_MSGCONTENT = 0x80000;
        public const int PT_PROPID_AUDIT_MSGTIME = 0x40000;
        public const int PT_PROPID_AUDIT_MSGTYPE = 0x20000;
        public const int PT_PROPID_AUDIT_OBJECTNAME = 0x400000;
        public const int PT_PROPID_AUDIT_SERVERNAME = 0x10000;
        public const int PT_PROPID_AUDIT_USERID = 0x100000;
        public const int PT_PROPID_AUDIT_USERNAME = 0x200000;
        /// <summary>
        /// The authentication-source group spans 0x10000 through 0x4000000, but its members appear
        /// here in name order, not bit order.
        /// </summary>
        public const int PT_PROPID_AUTHSOURCE_AUTHPARTNER = 0x1000000;
        public const int PT_PROPID_AUTHSOURCE_AUTHTYPE = 0x80000;
        public const int PT_PROPID_AUTHSOURCE_CONFIGINFO = 0x40000;
        public const int PT_PROPID_AUTHSOURCE_EVERYONEGROUP = 0x400000;
        public const int PT_PROPID_AUTHSOURCE_PREFIXSTRING = 0x200000;
        public const int PT_PROPID_AUTHSOURCE_PROVIDER = 0x10000;
        public const int PT_PROPID_AUTHSOURCE_SERVERADDRESSS = 0x20000;
        public const int PT_PROPID_AUTHSOURCE_SUPPORTSSYNC = 0x2000000;
        public const int PT_PROPID_AUTHSOURCE_SYNCTYPE = 0x100000;
        public const int PT_PROPID_AUTHSOURCE_WEBSERVICEID = 0x4000000;
        /// <summary>
        /// The card group jumps from 0x400000 to 0x10000000, so bits 0x800000 through 0x8000000
        /// carry no card name.
        /// </summary>
        public const int PT_PROPID_CARD_ACCESSCOUNT = 0x20000000;
        public const int PT_PROPID_CARD_CONTENTLANGUAGE = 0x400000;
        public const int PT_PROPID_CARD_CRAWLERID = 0x80000;
        public const int PT_PROPID_CARD_DATASOURCEID = 0x40000;
        public const int PT_PROPID_CARD_DOCUMENTTYPEID = 0x200000;
        public const int PT_PROPID_CARD_LASTACCESS = 0x40000000;
        public const int PT_PROPID_CARD_NUMPARENTS = 0x20000;
        public const int PT_PROPID_CARD_PARENTFOLDERID = 0x40000000;
        public const int PT_PROPID_CARD_POPULARITY = 0x10000000;
        public const int PT_PROPID_CARD_URL = 0x10000;
        /// <summary>
        /// Bit 1. For example, PT_PROPID_OBJECTID | PT_PROPID_CLASSID is 1 | 2 = 3.
        /// </summary>
        public const int PT_PROPID_CLASSID = 2;
        public const int PT_PROPID_COMMONFIELD_DESC = 0x20000000;
        public const int PT_PROPID_COMMONFIELD_NAME = 0x10000000;
        public const int PT_PROPID_COMMUNITY_COMMUNITYTEMPLATEID = 0x80000;
        public const int PT_PROPID_COMMUNITY_DELETINGFOLDER = 0x1000000;
        public const int PT_PROPID_COMMUNITY_FOOTERID = 0x400000;
        public const int PT_PROPID_COMMUNITY_HEADERID = 0x200000;
        public const int PT_PROPID_COMMUNITY_INHERITCOMMUNITYTEMPLATE = 0x800000;
        public const int PT_PROPID_COMMUNITY_MANDATORYTABORDER = 0x20000;
        public const int PT_PROPID_COMMUNITY_OWNERINFO = 0x10000;
        public const int PT_PROPID_COMMUNITY_SITEMAPROOTID = 0x100000;
        public const int PT_PROPID_CONTENTSERVER_GLISTURL = 0x100000;
        public const int PT_PROPID_CONTENTSERVER_LOGIN = 0x20000;
        public const int PT_PROPID_CONTENTSERVER_PASSWORD = 0x40000;
        public const int PT_PROPID_CONTENTSERVER_PROVIDERCLSID = 0x80000;
        public const int PT_PROPID_CONTENTSERVER_URL = 0x10000;
        /// <summary>
        /// Zero has no bits set, so (mask &amp; PT_PROPID_COUNT) is always 0 and can never detect
        /// it. Compare the value with == instead.
        /// </summary>
        public const int PT_PROPID_COUNT = 0;
        public const int PT_PROPID_CRAWLER_DATASOURCEID = 0x80000;
        /// <summary>
        /// In a mask of common fields, CREATED, DESCRIPTION and NAME give 0x40 | 0x20 | 0x10 =
        /// 0x70.
        /// </summary>
        public const int PT_PROPID_CREATED = 0x40;
        public const int PT_PROPID_DESCRIPTION = 0x20;
        public const int PT_PROPID_DOCTYPE_ACCESSORCLSID = 0x10000;
        public const int PT_PROPID_DOCTYPE_ACCESSORFORMATID = 0x20000;
        public const int PT_PROPID_DMPREG_BROWSERCLSID = 0x1000000;
        public const int PT_PROPID_DMPREG_CLSID = 0x100000;
        public const int PT_PROPID_DMPREG_DESCRIPTION = 0x400000;
        public const int PT_PROPID_DMPREG_IMAGEUUID = 0x800000;
        public const int PT_PROPID_DMPREG_NAME = 0x200000;
        public const int PT_PROPID_DS_PROVIDERCLSID = 0x10000;
        public const int PT_PROPID_DS_WEBSERVICEID = 0x20000;
        public const int PT_PROPID_DTMSECTION_ACCFORMATID = 0x80000;
        public const int PT_PROPID_DTMSECTION_DESC = 0x40000;
        public const int PT_PROPID_DTMSECTION_FIXEDIDENTLIST = 0x100000;
        public const int PT_PROPID_DTMSECTION_ID = 0x10000;
        public const int PT_PROPID_DTMSECTION_NAME = 0x20000;
        public const int PT_PROPID_EXPRESSION_ACTIONTYPE = 0x100000;
        public const int PT_PROPID_EXPRESSION_ACTIONVALUE = 0x200000;
        public const int PT_PROPID_EXPRESSION_CONDITIONTYPEID = 0x10000;
        public const int PT_PROPID_EXPRESSION_CONDITIONVALUE = 0x40000;
        public const int PT_PROPID_EXPRESSION_CONDITIONVALUETYPE = 0x20000;
        public const int PT_PROPID_EXPRESSION_OPERATORID = 0x80000;
        public const int PT_PROPID_EXPRESSION_TOPICPOS = 0x400000;
        public const int PT_PROPID_EXTOPERATION_COMMANDLINE = 0x10000;
        public const int PT_PROPID_EXTOPERATION_RUNASPASSWORD = 0x40000;
        public const int PT_PROPID_EXTOPERATION_RUNASUSER = 0x20000;
        public const int PT_PROPID_FEDERATEDPORTAL_EXPIRATIONMINUTES = 0x100000;
        public const int PT_PROPID_FEDERATEDPORTAL_FEDERATEDPORTALIDENTITY = 0x80000;
        public const int PT_PROPID_FEDERATEDPORTAL_SEARCHPROVIDERCLSID = 0x10000;
        public const int PT_PROPID_FEDERATEDPORTAL_SERVERADDRESS = 0x20000;
        public const int PT_PROPID_FEDERATEDPORTAL_THISPORTALIDENTITY = 0x40000;
        public const int PT_PROPID_FEDERATEDPORTAL_WEBSERVICEID = 0x200000;
        public const int PT_PROPID_FILTER_TYPE = 0x10000;
        public const int PT_PROPID_FILTERID = 0x20000;
        public const int PT_PROPID_FOLDER_CARDAPPROVALSTATE = 0x800000;
        public const int PT_PROPID_FOLDER_CARDRANK = 0x4000000;
        public const int PT_PROPID_FOLDER_CLASSIFICATIONFILTERID = 0x400000;
        public const int PT_PROPID_FOLDER_CLASSIFICATIONSETTINGS = 0x80000;
        public const int PT_PROPID_FOLDER_DEFAULTORDERBY = 0x1000000;
        public const int PT_PROPID_FOLDER_DEFAULTORDERBYASC = 0x8000000;
        /// <summary>
        /// -2147483648 is int.MinValue, the sign bit 0x80000000. In C# the hex literal 0x80000000
        /// has type uint, so it would need an unchecked cast to fit a const int. Any mask holding
        /// this bit is negative, so test it with (mask &amp; flag) != 0, not with mask &gt; 0.
        /// </summary>
        public const int PT_PROPID_FOLDER_DEFAULTSSEARCHORDERBY = -2147483648;
        public const int PT_PROPID_FOLDER_DEFAULTSUBFOLDERID = 0x200000;
        public const int PT_PROPID_FOLDER_EXISTRR = 0x40000000;
        public const int PT_PROPID_FOLDER_FOLDERTYPE = 0x20000000;
        public const int PT_PROPID_FOLDER_HASFILTERS = 0x2000000;
        public const int PT_PROPID_FOLDER_JOBTYPE = 0x10000000;
        public const int PT_PROPID_FOLDER_LEVEL = 0x20000;
        public const int PT_PROPID_FOLDER_PARENTFOLDERID = 0x100000;
        public const int PT_PROPID_FOLDER_PATH = 0x10000;
        public const int PT_PROPID_FOLDER_PRESENTATIONHINT = 0x40000;
        /// <summary>
        /// Highest-but-four bit of the unprefixed range. It sits between UUID (0x400) and
        /// OBJECTCOUNT (0x1000).
        /// </summary>
        public const int PT_PROPID_FOLDERID = 0x800;
        public const int PT_PROPID_FPREG_CLSID = 0x100000;
        public const int PT_PROPID_FPREG_DESCRIPTION = 0x400000;
        public const int PT_PROPID_FPREG_IMAGEUUID = 0x800000;
        public const int PT_PROPID_FPREG_NAME = 0x200000;
        public const int PT_PROPID_GADGET_ALIGNMENT = 0x80000;
        public const int PT_PROPID_GADGET_COLUMN = 0x1000000;
        public const int PT_PROPID_GADGET_FLAGS = 0x800000;
        public const int PT_PROPID_GADGET_FROMPAGETEMPLATE = 0x40000000;
        public const int PT_PROPID_GADGET_GADGETTYPE = 0x400000;
        public const int PT_PROPID_GADGET_MANDATORYGADGETORDER = 0x10000000;
        public const int PT_PROPID_GADGET_PROVIDERCLSID = 0x10000;
        public const int PT_PROPID_GADGET_TEMPLATEID = 0x20000000;
        public const int PT_PROPID_GADGET_USERINTERFACES = 0x4000000;
        /// <summary>
        /// Also the sign bit. For example, PT_PROPID_GADGET_PROVIDERCLSID |
        /// PT_PROPID_GADGET_WEBSERVICEID is 0x10000 | int.MinValue = 0x80010000, which is
        /// -2147418112 as an int.
        /// </summary>
        public const int PT_PROPID_GADGET_WEBSERVICEID = -2147483648;
        public const int PT_PROPID_GPREG_BROWSERCLSID = 0x1000000;
        public const int PT_PROPID_GPREG_CAP_ALIGNMENT = 0x10000000;
        public const int PT_PROPID_GPREG_CAP_PERSONALIZATION = 0x20000000;
        public const int PT_PROPID_GPREG_CLSID = 0x100000;
        public const int PT_PROPID_GPREG_DESCRIPTION = 0x400000;
        public const int PT_PROPID_GPREG_IMAGEUUID = 0x800000;
        public const int PT_PROPID_GPREG_NAME = 0x200000;
        public const int PT_PROPID_GUESTLOGIN_GUESTUSERID = 0x10000;
        public const int PT_PROPID_GUESTLOGIN_REDIRECTONLOGOUT = 0x80000;
        public const int PT_PROPID_GUESTLOGIN_REDIRECTTOLOGIN = 0x40000;
        public const int PT_PROPID_GUESTLOGIN_SSOVENDOR = 0x20000;
        public const int PT_PROPID_GUESTLOGIN_SUBPORTALID = 0x100000;
        public const int PT_PROPID_IMAGEUUID = 0x100;
        public const int PT_PROPID_INVITATION_EXPIRATIONDATE = 0x10000;
        public const int PT_PROPID_INVITATION_INVITATIONCODE = 0x20000;
        public const int PT_PROPID_INVITATION_NUMINVITES = 0x40000;
        public const int PT_PROPID_IREG_FILENAME = 0x80000;
        public const int PT_PROPID_IREG_FORMAT = 0x40000;
        public const int PT_PROPID_IREG_IMAGE = 0x10000;
        public const int PT_PROPID_IREG_IMAGEUUID = 0x20000;
        /// <summary>
        /// Bit 3. The unprefixed range doubles from OBJECTID 1, CLASSID 2 and OWNERID 4 through to
        /// 0x8000.
        /// </summary>
        public const int PT_PROPID_ISLOCALIZED = 8;
        public const int PT_PROPID_JOB_LASTRUNTIME = 0x20000;
        public const int PT_PROPID_JOB_LASTRUNTIME_MESSAGE = 0x10000000;
        public const int PT_PROPID_JOB_LASTRUNTIME_SERVERNAME = 0x8000000;
        public const int PT_PROPID_JOB_LASTRUNTIME_STATUS = 0x20000000;
        /// <summary>
        /// The job group uses 0x10000 and 0x20000, then resumes at 0x1000000, leaving the bits
        /// between them unnamed in this group.
        /// </summary>
        public const int PT_PROPID_JOB_LISTINDEX = 0x1000000;
        public const int PT_PROPID_JOB_NEXTRUNTIME = 0x10000;
        public const int PT_PROPID_JOB_OPERATIONCLASSID = 0x4000000;
        public const int PT_PROPID_JOB_OPERATIONOBJECTID = 0x2000000;
        public const int PT_PROPID_JOBHISTORY_FINISHTIME = 0x40000;
        public const int PT_PROPID_JOBHISTORY_INSTANCEID = 0x200000;
        public const int PT_PROPID_JOBHISTORY_JOBID = 0x10000;
        public const int PT_PROPID_JOBHISTORY_JOBNAME = 0x100000;
        public const int PT_PROPID_JOBHISTORY_JOBSTATUS = 0x80000;
        public const int PT_PROPID_JOBHISTORY_MESSAGE = 0x10000000;
        public const int PT_PROPID_JOBHISTORY_NEXTRUNTIME = 0x40000000;
        public const int PT_PROPID_JOBHISTORY_OPERATIONCLASSID = 0x1000000;
        public const int PT_PROPID_JOBHISTORY_OPERATIONOBJECTID = 0x2000000;
        public const int PT_PROPID_JOBHISTORY_OPERATIONOBJECTNAME = 0x4000000;
        public const int PT_PROPID_JOBHISTORY_OPERATIONRUNTIME = 0x8000000;
        public const int PT_PROPID_JOBHISTORY_RESULT = 0x20000000;
        public const int PT_PROPID_JOBHISTORY_RUNTIME = 0x20000;
        public const int PT_PROPID_JOBHISTORY_SERVERNAME = 0x400000;
        public const int PT_PROPID_JOBSERVER_LASTUPDATE = 0x20000;
        public const int PT_PROPID_JOBSERVER_NETADDRESS = 0x40000;
        public const int PT_PROPID_JOBSERVER_SERVERNAME = 0x80000;
        public const int PT_PROPID_JOBSERVER_STATUS = 0x10000;
        public const int PT_PROPID_LANG = 0x200;
        public const int PT_PROPID_LASTMODIFIED = 0x80;
        public const int PT_PROPID_LASTMODIFIEDBY = 0x8000;
        public const int PT_PROPID_LOCKED = 0x4000;
        /// <summary>
        /// The membership names start at 0x100000, not at 0x10000 like most groups.
        /// </summary>
        public const int PT_PROPID_MEMBERSHIP_LOWERNAME = 0x200000;
        public const int PT_PROPID_MEMBERSHIP_TYPE = 0x100000;
        public const int PT_PROPID_MIGRATION_CATALOGFOLDER_ID = 0x400000;
        public const int PT_PROPID_MIGRATION_COMMENT = 0x40000;
        public const int PT_PROPID_MIGRATION_DATE = 0x100000;
        public const int PT_PROPID_MIGRATION_REQUESTOR = 0x20000;
        public const int PT_PROPID_MIGRATION_SOURCEPORTALUUID = 0x80000;
        public const int PT_PROPID_MIGRATION_STATUS = 0x10000;
        public const int PT_PROPID_MIGRATION_UUID = 0x200000;
        public const int PT_PROPID_MYPORTAL_NUMCARDS = 0x1000000;
        public const int PT_PROPID_MYPORTAL_ORDERBYPROPID = 0x2000000;
        public const int PT_PROPID_MYPORTAL_TOPICPOS = 0x4000000;
        /// <summary>
        /// Bit 4. A mask asking for name and description is 0x10 | 0x20 = 0x30.
        /// </summary>
        public const int PT_PROPID_NAME = 0x10;
        public const int PT_PROPID_OBJECTCOUNT = 0x1000;
        /// <summary>
        /// Bit 0. PT_PROPID_PAGES_PAGEID at the end of the class holds the same value, 1.
        /// </summary>
        public const int PT_PROPID_OBJECTID = 1;
        public const int PT_PROPID_OBJLOCK_ACQUIREDAT = 0x40000;
        public const int PT_PROPID_OBJLOCK_EXPIRESAT = 0x80000;
        public const int PT_PROPID_OBJLOCK_FROMMACHINENAME = 0x20000;
        public const int PT_PROPID_OBJLOCK_LOCKINGUSERID = 0x10000;
        public const int PT_PROPID_OWNERID = 4;
        public const int PT_PROPID_PAGES_FROMCOMMTEMP = 0x20000000;
        /// <summary>
        /// The third group here that uses the sign bit. A pages mask that includes it is negative,
        /// so test it with a bitwise AND rather than a sign check.
        /// </summary>
        public const int PT_PROPID_PAGES_INHERITPAGETEMPLATE = -2147483648;
        public const int PT_PROPID_PAGES_MARKEDFORDELETE = 0x40000000;
        public const int PT_PROPID_PAGES_NOTDELETABLE = 0x20000000;
        public const int PT_PROPID_PAGES_PAGETEMPLATEID = 0x8000000;
        public const int PT_PROPID_PAGES_TOPICPOS = 0x10000000;
        public const int PT_PROPID_PAGES_TYPE = 0x4000000;
        public const int PT_PROPID_PAGES_URL = 0x2000000;
        public const int PT_PROPID_PAGETEMPLATE_DEFAULTPAGEISLOCALIZED = 0x40000;
        public const int PT_PROPID_PAGETEMPLATE_DEFAULTPAGELANG = 0x80000;
        public const int PT_PROPID_PAGETEMPLATE_DEFAULTPAGENAME = 0x10000;
        public const int PT_PROPID_PAGETEMPLATE_JOBTYPE = 0x20000;
        /// <summary>
        /// The PREFS group reaches below 0x10000 into the unprefixed range. This name equals
        /// PT_PROPID_OBJECTCOUNT, and PREFNAME, PREFVALUE and PREFVALUETYPE equal ACCESSLEVEL,
        /// LOCKED and LASTMODIFIEDBY, so a mask cannot tell those pairs apart.
        /// </summary>
        public const int PT_PROPID_PREFS_GADGETID = 0x1000;
        public const int PT_PROPID_PREFS_PAGENUMBER = 0x10000;
        public const int PT_PROPID_PREFS_PREFNAME = 0x2000;
        public const int PT_PROPID_PREFS_PREFVALUE = 0x4000;
        public const int PT_PROPID_PREFS_PREFVALUETYPE = 0x8000;
        public const int PT_PROPID_PREG_BROWSERCLSID = 0x1000000;
        public const int PT_PROPID_PREG_CLSID = 0x100000;
        public const int PT_PROPID_PREG_CRAWLCAPABILITES = 0x8000000;
        public const int PT_PROPID_PREG_CRAWLSUPPORT = 0x2000000;
        public const int PT_PROPID_PREG_DESCRIPTION = 0x400000;
        public const int PT_PROPID_PREG_DISPLAYFILENAME = 0x4000000;
        public const int PT_PROPID_PREG_IMAGEUUID = 0x800000;
        public const int PT_PROPID_PREG_NAME = 0x200000;
        public const int PT_PROPID_PROFILEPAGE_ISPRIVATE = 0x20000;
        public const int PT_PROPID_PROFILEPAGE_POSITION = 0x10000;
        public const int PT_PROPID_PROFILESOURCE_AUTHPARTNER = 0x20000;
        public const int PT_PROPID_PROFILESOURCE_PROVIDER = 0x10000;
        public const int PT_PROPID_PROFILESOURCE_WEBSERVICEID = 0x40000;
        public const int PT_PROPID_PROP_CARDPROP = 0x10000000;
        public const int PT_PROPID_PROP_HREF = 0x40000;
        public const int PT_PROPID_PROP_MANDATORY = 0x800000;
        public const int PT_PROPID_PROP_MULTIVALUED = 0x200000;
        public const int PT_PROPID_PROP_PICKTABLE = 0x2000000;
        public const int PT_PROPID_PROP_PICKTYPE = 0x1000000;
        public const int PT_PROPID_PROP_READONLYVALUE = 0x80000;
        public const int PT_PROPID_PROP_REFCLASS = 0x100000;
        public const int PT_PROPID_PROP_SEARCHABLE = 0x20000;
        public const int PT_PROPID_PROP_VALUE = 0x4000000;
        public const int PT_PROPID_PROP_VALUETYPE = 0x10000;
        public const int PT_PROPID_PROP_VISIBLE = 0x400000;
        /// <summary>
        /// Same value, 0x4000, as PT_PROPID_LOCKED, PT_PROPID_USAGECOUNT and
        /// PT_PROPID_PREFS_PREFVALUE.
        /// </summary>
        public const int PT_PROPID_SEARCHSCORE = 0x4000;
        public const int PT_PROPID_SEARCHLOGREPORT_CREATED = 0x100000;
        public const int PT_PROPID_SEARCHLOGREPORT_ENDDATE = 0x20000;
        public const int PT_PROPID_SEARCHLOGREPORT_OBJECTID = 0x80000;
        public const int PT_PROPID_SEARCHLOGREPORT_STARTDATE = 0x10000;
        public const int PT_PROPID_SEARCHLOGREPORT_STATUS = 0x40000;
        public const int PT_PROPID_SITEMAP_DEFAULTORDERBY = 0x20000;
        public const int PT_PROPID_SITEMAP_GID = 0x40000;
        public const int PT_PROPID_SITEMAP_LINKCLASSID = 0x100000;
        public const int PT_PROPID_SITEMAP_LINKOBJECTID = 0x200000;
        public const int PT_PROPID_SITEMAP_LINKPAGEID = 0x400000;
        public const int PT_PROPID_SITEMAP_LINKPAGENAME = 0x1000000;
        public const int PT_PROPID_SITEMAP_LINKURL = 0x80000;
        public const int PT_PROPID_SITEMAP_PARENTFOLDERID = 0x10000;
        public const int PT_PROPID_SITEMAP_USERORGROUPID = 0x800000;
        public const int PT_PROPID_SUBPORTAL_ACCESSTYPE = 0x40000;
        public const int PT_PROPID_SUBPORTAL_DEFAULTFIRSTPAGETYPE = 0x80000;
        public const int PT_PROPID_SUBPORTAL_FIRSTPAGEID = 0x100000;
        public const int PT_PROPID_SUBPORTAL_FOOTERID = 0x20000;
        public const int PT_PROPID_SUBPORTAL_HEADERID = 0x10000;
        public const int PT_PROPID_SUBPORTAL_LAYOUTMODE = 0x2000000;
        public const int PT_PROPID_SUBPORTAL_LAYOUTOPTIONS = 0x4000000;
        public const int PT_PROPID_SUBPORTAL_MANDATORYLINKSID = 0x400000;
        public const int PT_PROPID_SUBPORTAL_NAVIGATIONSCHEME = 0x200000;
        public const int PT_PROPID_SUBPORTAL_RRACCESSTYPE = 0x800000;
        public const int PT_PROPID_SUBPORTAL_STYLESHEET = 0x1000000;
        public const int PT_PROPID_USAGECOUNT = 0x4000;
        public const int PT_PROPID_USER_AUTHNAME = 0x20000;
        public const int PT_PROPID_USER_AUTHSOURCE = 0x10000;
        /// <summary>
        /// Example of a user mask: PT_PROPID_USER_AUTHSOURCE | PT_PROPID_USER_LOGINNAME is 0x10000
        /// | 0x40000000 = 0x40010000.
        /// </summary>
        public const int PT_PROPID_USER_LOGINNAME = 0x40000000;
        public const int PT_PROPID_USER_NAMECRCA = 0x10000000;
        public const int PT_PROPID_USER_NAMECRCB = 0x20000000;
        public const int PT_PROPID_USER_NUMPASSWORD = 0x2000000;
        public const int PT_PROPID_USER_NUMUSERNAME = 0x1000000;
        public const int PT_PROPID_USER_PASSWORD = 0x40000;
        public const int PT_PROPID_USER_SIMPLENAME = 0x80000;
        public const int PT_PROPID_USER_UNIQUENAME = 0x100000;
        /// <summary>
        /// The sign bit again, so any user mask containing it is a negative int.
        /// </summary>
        public const int PT_PROPID_USER_USERTYPE = -2147483648;
        public const int PT_PROPID_USERGROUP_AUTHNAME = 0x40000;
        public const int PT_PROPID_USERGROUP_AUTHSOURCE = 0x20000;
        public const int PT_PROPID_USERGROUP_GROUPID = 0x10000;
        public const int PT_PROPID_USERGROUP_SIMPLENAME = 0x80000;
        public const int PT_PROPID_USERGROUP_UNIQUENAME = 0x100000;
        public const int PT_PROPID_USERINTERFACE_DTDURL = 0x40000;
        public const int PT_PROPID_USERINTERFACE_UNIQUEID = 0x10000;
        public const int PT_PROPID_USERINTERFACE_URL = 0x20000;
        public const int PT_PROPID_USERLOCKEDACCOUNTS_LOCKCANEXPIRE = 0x10000;
        /// <summary>
        /// Bit 10 of the unprefixed range.
        /// </summary>
        public const int PT_PROPID_UUID = 0x400;
        public const int PT_PROPID_WEBSERVICE_CARDSUBMITTYPE = 0x400000;
        public const int PT_PROPID_WEBSERVICE_DISABLEDMSG = 0x200000;
        public const int PT_PROPID_WEBSERVICE_ENABLED = 0x100000;
        public const int PT_PROPID_WEBSERVICE_PERSONALIZATION = 0x40000;
        public const int PT_PROPID_WEBSERVICE_PROVIDERCLSID = 0x10000;
        public const int PT_PROPID_WEBSERVICE_REMOTESERVERID = 0x20000;
        public const int PT_PROPID_WEBSERVICE_USERINTERFACES = 0x80000;

        /// <summary>
        /// Unlike every other member, this is static readonly rather than const. Its value 1 is
        /// read from this class at run time instead of being compiled into callers, and it cannot
        /// serve as a switch case label, an attribute argument or part of another const.
        /// </summary>
        public static readonly int PT_PROPID_PAGES_PAGEID = 1;
    }
}
