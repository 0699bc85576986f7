namespace com.dalrilia.server
{
   // This is the set of picklist actions used in the
   // s_bulkEditProp and s_writePicklistData stored procedure parameters which describe the picklist editing an
   // operation to be performed.
   public sealed class PT_EDIT_PICKLIST_ACTIONS
   {
      /// <summary>
      /// Value 0 is ADD, so a zeroed action field means add.
      /// </summary>
      public const int PT_EDIT_PICKLIST_ACTION_ADD = 0;
      public const int PT_EDIT_PICKLIST_ACTION_REMOVE = 1;
      public const int PT_EDIT_PICKLIST_ACTION_INVALID = 2;
   }
}
