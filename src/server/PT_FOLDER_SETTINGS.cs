//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Folder bit flags, each a distinct power of two so they can be ORed, e.g. AND_FILTERS (4096) |
   /// DONT_INDEX (65536) = 69632.
   /// </summary>
   public sealed class PT_FOLDER_SETTINGS
   {
      public const int PT_FOLDER_CLASSFN_PASS_ALL_CARDS = 1;
      public const int PT_FOLDER_CLASSFN_PASS_NO_CARDS = 2;
      public const int PT_FOLDER_CLASSFN_PUT_CARDS_HERE = 4;
      public const int PT_FOLDER_CLASSFN_DEFAULT_SUBFOLDERID = 8;
      public const int PT_FOLDER_CLASSFN_AND_FILTERS = 4096;
      public const int PT_FOLDER_CLASSFN_OR_FILTERS = 8192;
      public const int PT_FOLDER_CLASSFN_DONT_INDEX = 65536;
      public const int PT_FOLDER_SEMIO_ENHANCED = 131072;
      /// <summary>
      /// Unlike the flags above, 100 is not a power of two; it matches the value of
      /// PT_CARD_SETTINGS.PT_CARD_INDEXONSTORE.
      /// </summary>
      public const int PT_FOLDER_INDEXONSTORE = 100;
   } // PT_FOLDER_SETTINGS
} // namespace
