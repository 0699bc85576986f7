//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Setting ids for a card, numbered 1 to 17 without gaps, so each id names one setting rather
   /// than a bit; INDEXONSTORE then jumps to 100, the same value PT_FOLDER_SETTINGS gives its own
   /// INDEXONSTORE.
   /// </summary>
   public sealed class PT_CARD_SETTINGS
   {
      public const int PT_CARD_TEMPORARYCARDID = 1;
      public const int PT_CARD_SEARCHENGINE = 2;
      public const int PT_CARD_PARENTFOLDERIDS = 3;
      public const int PT_CARD_INHERITPARENTFOLDERPERMISSIONS = 4;
      public const int PT_CARD_INSERTAPPROVED = 5;
      public const int PT_CARD_UPDATEFULLTEXTINDEX = 6;
      public const int PT_CARD_NEVERFULLTEXTINDEX = 7;
      public const int PT_CARD_OVERWRITEDESCRIPTION = 8;
      public const int PT_CARD_COMPLETEURLONSTORE = 9 ;
      public const int PT_CARD_PROVIDERURLINFO = 10;
      public const int PT_CARD_UNCLASSIFIEDCARD = 11;
      public const int PT_CARD_RAWDOCUMENTURL = 12;
      public const int PT_CARD_HASRELATIVEDOCUMENTURL = 13;
      public const int PT_CARD_OVERWRITENAME = 14;
      public const int PT_CARD_DESCRIPTIONALREADYSET = 15;
      public const int PT_CARD_ORIG_XML = 16;
      public const int PT_CARD_EXISTINGCARD = 17;
      /// <summary>
      /// Sits apart from the 1-17 run, so new ids appended after 17 do not collide with it until
      /// they reach 100.
      /// </summary>
      public const int PT_CARD_INDEXONSTORE = 100;
   } // PT_CARD_SETTINGS
} // namespace
