   //---- CONSTANT TABLES
   
   namespace com.dalrilia.server
   {
   
      /// <summary>
      /// Three mutually exclusive codes, 1 to 3, for which sync modes an authentication source
      /// supports; zero matches none of them.
      /// </summary>
      public sealed class PT_AUTHSOURCE_SUPPORTSSYNCMODES
      {
         public const int PT_AUTHSOURCESUPPORTSSYNCMODE_BOTH = 1;
         public const int PT_AUTHSOURCESUPPORTSSYNCMODE_AUTHONLY = 2;
         public const int PT_AUTHSOURCESUPPORTSSYNCMODE_SYNCONLY = 3;
      } // PT_AUTHSOURCE_SUPPORTSSYNCMODES
   } // namespace
