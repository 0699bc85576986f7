namespace com.dalrilia.server
{
   // Must appear in the same order as establishIconCacheStructures()
   public sealed class PT_IMAGE_FORMATS
   {
      public const int PT_IMAGE_ICON = 0;
      public const int PT_IMAGE_SMALL_GIF = 1;
      public const int PT_IMAGE_LARGE_GIF = 2;
      public const int PT_IMAGE_SMALL_JPEG = 3;
      public const int PT_IMAGE_LARGE_JPEG = 4;
   } // PT_IMAGE_FORMATS

}
