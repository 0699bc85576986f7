//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Personalization role bits, each a power of two so roles combine with OR; 256 to 4096 are
    /// unassigned between REFRESH (128) and the web service roles starting at 8192.
    /// </summary>
    public sealed class PT_GADGETPERSONALIZATION_ROLES
    {
   public const int PT_GADGETPERSONALIZATION_ENDUSER = 1;
   public const int PT_GADGETPERSONALIZATION_COMMUNITYOWNER = 2;
   public const int PT_GADGETPERSONALIZATION_ADMINISTRATOR = 4;
   public const int PT_GADGETPERSONALIZATION_HELPPAGE = 8;
   public const int PT_GADGETPERSONALIZATION_ADMINTEMPLATE = 16;
   public const int PT_WEBSERVICEPERSONALIZATION_MIGRATION = 32;
   public const int PT_WEBSERVICEPERSONALIZATION_PROFILE = 64;
   public const int PT_GADGETPERSONALIZATION_REFRESH = 128;
   /// <summary>
   /// For example ADMIN | COMMUNITY | PERSONAL = 8192 + 16384 + 32768 = 57344.
   /// </summary>
   public const int PT_WEBSERVICEPERSONALIZATION_ADMIN = 8192;
   public const int PT_WEBSERVICEPERSONALIZATION_COMMUNITY = 16384;
   public const int PT_WEBSERVICEPERSONALIZATION_PERSONAL = 32768;
} // PT_GADGETPERSONALIZATION_ROLES

}
