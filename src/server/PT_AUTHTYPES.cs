//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Authentication type codes numbered 1 to 3; no member uses zero.
   /// </summary>
   public sealed class PT_AUTHTYPES
   {
      public const int PT_AUTHTYPE_DALRILIA = 1;
      public const int PT_AUTHTYPE_LEGACYNT = 2;
      public const int PT_AUTHTYPE_EXTENSIBLE = 3;
   } // PT_AUTHTYPES
}
