   //---- CONSTANT TABLES
   
   namespace com.dalrilia.server
   {
   
      /// <summary>
      /// Status codes for a catalog object; CLEAN is 0 and value 2 is unused, so DELETED is 3 and
      /// INDEX_PENDING 4.
      /// </summary>
      public sealed class PT_CATALOGOBJ_STATUS
      {
         public const int PT_CATALOGOBJ_CLEAN = 0;
         public const int PT_CATALOGOBJ_DIRTY = 1;
         public const int PT_CATALOGOBJ_DELETED = 3;
         public const int PT_CATALOGOBJ_INDEX_PENDING = 4;
      } // PT_CATALOGOBJ_STATUS
   } // namespace
