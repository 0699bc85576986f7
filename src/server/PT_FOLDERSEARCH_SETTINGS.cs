/*
 * Folder search setting ids 1 to 6, one per setting with no gaps; they are keys, not bits, since
 * 3, 5 and 6 are not powers of two.
 */
namespace com.dalrilia.server
{
   public sealed class PT_FOLDERSEARCH_SETTINGS
   {
      public const int PT_FOLDERSEARCH_PARSER = 1;
      public const int PT_FOLDERSEARCH_LANGUAGE = 2;
      public const int PT_FOLDERSEARCH_TIMEOUT = 3;
      public const int PT_FOLDERSEARCH_KWIC = 4;
      public const int PT_FOLDERSEARCH_LIMITBYLOCALE = 5;
      public const int PT_FOLDERSEARCH_QUERYTYPE = 6;
   } // PT_FOLDERSEARCH_SETTINGS
}
