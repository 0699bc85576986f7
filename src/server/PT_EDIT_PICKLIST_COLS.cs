namespace com.dalrilia.server
{
   // This is the set of columns used in the tvp_picklistAddRemList table-valued parameter and the 
   // s_parseXMLStreamForBulkPropData stored procedure output row set. These row sets describe the
   // list of picklist editing operations to be performed in an XML stream representing a transaction.
   public sealed class PT_EDIT_PICKLIST_COLS
   {
      /// <summary>
      /// Column positions must match both the table-valued parameter and the procedure output;
      /// INVALID (3) equals the column count.
      /// </summary>
      public const int PT_EDIT_PICKLIST_ACTION = 0;
      public const int PT_EDIT_PICKLIST_DATA = 1;
      public const int PT_EDIT_PICKLIST_SORTDATA = 2;
      public const int PT_EDIT_PICKLIST_INVALID = 3;
   }
}
