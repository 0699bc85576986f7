//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Values for the crawling capability: 0 not supported, 1 supported; 2 is outside both and
   /// marked INVALID.
   /// </summary>
   public sealed class PT_DSPROVIDER_CAPABILITY_VALUES
   {
      public const int PT_DSPCV_CRAWLING_NOT_SUPPORTED = 0;
      public const int PT_DSPCV_SUPPORTS_CRAWLING = 1;
      public const int PT_DSPCV_INVALID = 2;
   } // PT_DSPROVIDER_CAPABILITY_VALUES
} // namespace
