/*
 * Crawl info keys: integer ids 1 to 3 plus two string keys whose text equals their own names;
 * INVALID is 6, leaving 4 and 5 unused.
 */
namespace com.dalrilia.server
{
   public sealed class PT_CRAWL_INFO
   {
      public const int PT_CRAWL_INFO_THREADS = 1;
      public const int PT_CRAWL_INFO_CRAWL_DEPTH = 2;
      public const int PT_CRAWL_INFO_CRAWL_DESCRIPTION = 3;
      public const string MAX_NUMBER_PULLING_THREADS = "MAX_NUMBER_PULLING_THREADS";
      public const string MAX_NUMBER_PROCESSING_THREADS = "MAX_NUMBER_PROCESSING_THREADS";
      public const int PT_CRAWL_INFO_INVALID = 6;
   } // PT_CRAWL_INFO
}
