//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// The table holds a single settings key, 1.
   /// </summary>
   public sealed class PT_FILTER_SETTINGS
   {
      public const int PT_FILTER_PASSUNINDEXED = 1;
   } // PT_FILTER_SETTINGS
} // namespace
