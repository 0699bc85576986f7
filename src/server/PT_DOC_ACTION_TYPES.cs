//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Document action ids starting at 0 for insert; UPDATE_ADD_ALL, 4, is an id of its own, not a
   /// flag added to update at 2.
   /// </summary>
   public sealed class PT_DOC_ACTION_TYPES
   {
      public const int PT_DOC_INSERT_ACTION_ID = 0;
      public const int PT_DOC_DELETE_ACTION_ID = 1;
      public const int PT_DOC_UPDATE_ACTION_ID = 2;
      public const int PT_DOC_PROFILE_ACTION_ID = 3;
      public const int PT_DOC_UPDATE_ADD_ALL_ACTION_ID = 4;
   } // PT_DOC_ACTION_TYPES

}
