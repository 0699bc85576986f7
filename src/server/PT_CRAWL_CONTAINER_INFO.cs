/*
 * Crawl container info keys, folder name 1 and description 2; INVALID, 3, marks the end.
 */
namespace com.dalrilia.server
{
   public sealed class PT_CRAWL_CONTAINER_INFO
   {
      public const int PT_CRAWL_CONTAINER_INFO_FOLDER_NAME = 1;
      public const int PT_CRAWL_CONTAINER_INFO_FOLDER_DESC = 2;
      public const int PT_CRAWL_CONTAINER_INFO_INVALID = 3;
   }
}
