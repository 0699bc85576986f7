/*
 * Setting ids 1 to 3 for card refresh, one rate and two delays, each a distinct code.
 */
namespace com.dalrilia.server
{
   public sealed class PT_CARDREFRESHSETTING
   {
      public const int PT_CARDREFRESHSETTING_REFRESHRATE = 1;
      public const int PT_CARDREFRESHSETTING_EXIRATIONDELAY = 2;
      public const int PT_CARDREFRESHSETTING_DELETIONDELAY = 3;

   } // PT_CARDREFRESHSETTING

}
