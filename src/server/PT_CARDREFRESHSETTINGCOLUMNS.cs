/*
 * Zero-based column positions for a card refresh setting row; INVALID, at 2, equals the count of
 * real columns.
 */
namespace com.dalrilia.server
{
   public sealed class PT_CARDREFRESHSETTINGCOLUMNS
   {
      public const int PT_CARDREFRESHSETTINGCOLUMN_TIMEUNITS = 0;
      public const int PT_CARDREFRESHSETTINGCOLUMN_NUMBER = 1;
      public const int PT_CARDREFRESHSETTINGCOLUMN_INVALID = 2;
   } // PT_CARDREFRESHSETTINGCOLUMNS

}
