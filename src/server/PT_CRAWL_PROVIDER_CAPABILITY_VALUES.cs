/*
 * Values for the backlink check capability: 0 required, 1 not required, 2 invalid.
 */
namespace com.dalrilia.server
{
   public sealed class PT_CRAWL_PROVIDER_CAPABILITY_VALUES
   {
      public const int PT_CPCV_BACKLINK_CHECK_REQUIRED = 0;
      public const int PT_CPCV_BACKLINK_CHECK_NOT_REQUIRED = 1;
      public const int PT_CPCV_INVALID = 2;
   } // PT_CRAWL_PROVIDER_CAPABILITY_VALUES
}
