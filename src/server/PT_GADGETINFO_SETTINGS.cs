   
   /*
    * Gadget info setting keys numbered 0 to 7 with no gaps, so an array indexed by them needs
    * eight slots; each key is a plain index, not a bit.
    */
   namespace com.dalrilia.server
   {
   
      public sealed class PT_GADGETINFO_SETTINGS
      {
         public const int PT_GADGETINFO_WEBSERVERADDRESS = 0;
         public const int PT_GADGETINFO_DIRECTORY = 1;
         public const int PT_GADGETINFO_USERID = 2;
         public const int PT_GADGETINFO_APPLICATIONURL = 3;
         public const int PT_GADGETINFO_GADGETID = 4;
         public const int PT_GADGETINFO_GADGETURL = 5;
         public const int PT_GADGETINFO_GADGETASPDIRECTORY = 6;
         public const int PT_GADGETINFO_SENDBASICAUTH = 7;
      } // PT_GADGETINFO_SETTINGS
      
   } // namespace
