//---- CONSTANT TABLES used by the portlet objects and the remote portlet (CSP) provider

namespace com.dalrilia.server
{
   /// <summary>
   /// Tables, views and columns of the portlet and portlet bundle object managers.
   /// </summary>
   public sealed class CommPkgT
   {
      public const string PTGADGETS_TABLE = "PTGADGETS";
      public const string PTGADGETS_TABLE_VIEW = "PTVGADGETS";
      public const string PTGADGETSECURITY_TABLE = "PTGADGETSECURITY";
      public const string PTGADGETS_OWNERID = "OWNERID";
      public const string PTGADGETS_NAME = "NAME";
      public const string PTGADGETS_DESCRIPTION = "DESCRIPTION";
      public const string PTGADGETS_CREATED = "CREATED";
      public const string PTGADGETS_LASTMODIFIED = "LASTMODIFIED";
      public const string PTGADGETS_LASTMODIFIEDBY = "LASTMODIFIEDBY";
      public const string PTGADGETS_FOLDERID = "FOLDERID";
      public const string PTGADGETS_ISLOCALIZED = "ISLOCALIZED";
      public const string PTGADGETS_LANG = "LANG";
      public const string PTGADGETS_UUID = "UUID";
      public const string PTGADGETS_IMAGEUUID = "IMAGEUUID";
      public const string PTGADGETS_PROVIDERCLSID = "PROVIDERCLSID";
      public const string PTGADGETS_ALIGNMENT = "ALIGNMENT";
      public const string PTGADGETS_FLAGS = "FLAGS";
      public const string PTGADGETS_MANDATORYORDER = "MANDATORYORDER";
      public const string PTGADGETS_GADGETTYPE = "GADGETTYPE";
      public const string PTGADGETS_WEBSERVICEID = "WEBSERVICEID";
      public const string PTGADGETS_USERINTERFACES = "USERINTERFACES";
      public const string PTGADGETBUNDLES_TABLE = "PTGADGETBUNDLES";
      public const string PTGADGETBUNDLES_TABLE_VIEW = "PTVGADGETBUNDLES";
      public const string PTOBJECTSECURITY_TABLE = "PTOBJECTSECURITY";
      public const string PTGADGETBUNDLES_OWNERID = "OWNERID";
      public const string PTGADGETBUNDLES_NAME = "NAME";
      public const string PTGADGETBUNDLES_DESCRIPTION = "DESCRIPTION";
      public const string PTGADGETBUNDLES_CREATED = "CREATED";
      public const string PTGADGETBUNDLES_LASTMODIFIED = "LASTMODIFIED";
      public const string PTGADGETBUNDLES_LASTMODIFIEDBY = "LASTMODIFIEDBY";
      public const string PTGADGETBUNDLES_FOLDERID = "FOLDERID";
      public const string PTGADGETBUNDLES_ISLOCALIZED = "ISLOCALIZED";
      public const string PTGADGETBUNDLES_LANG = "LANG";
      public const string PTGADGETBUNDLES_UUID = "UUID";
   } // CommPkgT

   /// <summary>
   /// Length of a UUID string such as "{XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}", braces included.
   /// </summary>
   public sealed class UUIDUtil
   {
      public const int STRING_UUID_LENGHT = 38;
   } // UUIDUtil

   /// <summary>
   /// Length of a CLSID string, braces included; CLSIDs have the UUID form.
   /// </summary>
   public sealed class CLSIDUtil30
   {
      public const int STRING_CLSID_LENGTH = 38;
   } // CLSIDUtil30

   /// <summary>
   /// Content a remote portlet is asked for; the values are the PT_ASSOCIATEDCONTENT pages.
   /// </summary>
   public sealed class ContentRequest
   {
      public const int PREFERENCE = PT_ASSOCIATEDCONTENT.PT_ASSOCIATEDCONTENT_PREFSPAGE;
      public const int COMMUNITY_PREFERENCE = PT_ASSOCIATEDCONTENT.PT_ASSOCIATEDCONTENT_COMMUNITYPREFSPAGE;
      public const int ADMIN_PREFERENCE = PT_ASSOCIATEDCONTENT.PT_ASSOCIATEDCONTENT_ADMINPREFSPAGE;
      public const int HELP = PT_ASSOCIATEDCONTENT.PT_ASSOCIATEDCONTENT_HELPPAGE;
      public const int PLUGGABLE_PREFERENCE = PT_ASSOCIATEDCONTENT.PT_ASSOCIATEDCONTENT_PERSONAL_PLUG;
      public const int DEFAULT_CONTENT = PT_ASSOCIATEDCONTENT.PT_ASSOCIATEDCONTENT_PORTLETCONTENT;
      public const int ADMIN_PLUGGABLE_PREFERENCE = PT_ASSOCIATEDCONTENT.PT_ASSOCIATEDCONTENT_ADMIN_PLUG;
   } // ContentRequest

   /// <summary>
   /// Credentials a remote portlet server gets (web service setting PTC_FORM_CRED_TYPE).
   /// </summary>
   public sealed class CSPCredentialType
   {
      public const int NONE = DalriliaExtensibility.FORM_LOGIN_TYPE_NONE;
      public const int PORTAL_USER = DalriliaExtensibility.FORM_LOGIN_TYPE_PORTAL_AUTH;
      public const int LOCKBOX = DalriliaExtensibility.FORM_LOGIN_TYPE_LOCKBOX_AUTH;
   } // CSPCredentialType

   /// <summary>
   /// HTTP session kind of a remote portlet server (web service setting PTC_HTTP_SESSION) whose
   /// portlets share one session through the gateway.
   /// </summary>
   public sealed class CSPSessionType
   {
      public const int CSP_Gateway = DalriliaExtensibility.HTTP_SESSION_TYPE_SHARED;
   } // CSPSessionType

   /// <summary>
   /// Capability flags a portlet provider reports (see the intrinsic provider's answers).
   /// </summary>
   public sealed class IPTGadgetProvider_Capabilities
   {
      public const int PT_CAP_NONE = 0;
      public const int PT_CAP_NO_SUMMARY = 1;
      public const int PT_CAP_NO_MAXIMIZE = 2;
   } // IPTGadgetProvider_Capabilities

   /// <summary>
   /// Default reply timeout of a portlet request chain: no limit, so it is not shortened.
   /// </summary>
   public sealed class IPTHTTPRequest_Techniques
   {
      public const int CONNECT_REPLY_TIMEOUT_DEFAULT = int.MaxValue;
   } // IPTHTTPRequest_Techniques
} // namespace
