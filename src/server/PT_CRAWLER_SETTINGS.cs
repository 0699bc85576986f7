//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Crawler option bits, each a distinct power of two, so several can be ORed into one mask and
   /// tested with bitwise AND; for example REFRESH (32) | RECRAWL_DELETED (64) gives 96.
   /// </summary>
   public sealed class PT_CRAWLER_SETTINGS
   {
      public const int PT_CRAWLER_IGNORE_PREVIOUSLY_REJECTED_CARDS = 1;
      public const int PT_CRAWLER_IMPORT_ONLY_DATA_SOURCE_NEW_CARDS = 2;
      public const int PT_CRAWLER_IMPORT_ONLY_CRAWLER_NEW_CARDS = 4;
      public const int PT_CRAWLER_IMPORT_ALL_CARDS_AS_APPROVED = 8;
      public const int PT_CRAWLER_RETAXONOMIZE_RECRAWLED_CARDS = 16 ;
      public const int PT_CRAWLER_REFRESH_RECRAWLED_CARDS = 32;
      public const int PT_CRAWLER_RECRAWL_DELETED_CARDS = 64;

      /* RESERVED for Live 65536 && 32768*/


      public const int PT_CRAWLER_MIRROR = 131072;
      /// <summary>
      /// Declared out of numeric order: 8192 is 2^13, yet it is listed after MIRROR (131072).
      /// </summary>
      public const int PT_CRAWLER_ACL_IMPORT = 8192;
      public const int PT_CRAWLER_FORCE_ACL_REFRESH = 262144 ;
      public const int PT_CRAWLER_INDEX_ONLY = 524288;
   }
} // namespace
