   //---- CONSTANT TABLES
   
   namespace com.dalrilia.server
   {
   
      /// <summary>
      /// Community membership type codes 1 to 3, each a distinct value rather than a bit flag.
      /// </summary>
      public sealed class PT_COMMUNITY_MEMBERSHIPTYPE
      {
         public const int PT_COMMUNITYMEMBER_FREE = 1;
         public const int PT_COMMUNITYMEMBER_MANDATORY = 2;
         public const int PT_COMMUNITYMEMBER_TAB = 3;
      } // PT_COMMUNITY_MEMBERSHIPTYPE
   } // namespace
