//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Internal setting ids numbered 101 to 112 without gaps: 101-104 for logging, 105-108 for
    /// locale, language, time zone and character set, and 109-112 for job identifiers.
    /// </summary>
    public sealed class PT_INTERNAL_SETTINGS
    {
   public const int PT_INTERNAL_LOG_FILEPATH = 101;
   public const int PT_INTERNAL_LOG_SINGLEFILEMODE = 102;
   public const int PT_INTERNAL_LOG_MAXFILESIZE = 103;
   public const int PT_INTERNAL_LOG_MAXFILES = 104;
   public const int PT_INTERNAL_INTL_LOCALE = 105;
   public const int PT_INTERNAL_INTL_LANGUAGE = 106;
   public const int PT_INTERNAL_INTL_TIMEZONE = 107;
   public const int PT_INTERNAL_INTL_CHARSET = 108;
   /// <summary>
   /// The job ids continue straight after the locale settings, starting at 109.
   /// </summary>
   public const int PT_INTERNAL_JOBINSTANCEID = 109;
   public const int PT_INTERNAL_JOBOPID = 110;
   public const int PT_INTERNAL_JOBOPCLASSID = 111;
   public const int PT_INTERNAL_CURRENTJOBID = 112;
} // PT_INTERNAL_SETTINGS

}
