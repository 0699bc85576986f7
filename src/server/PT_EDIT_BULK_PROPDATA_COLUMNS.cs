namespace com.dalrilia.server
{
   // This is the set of columns used in the s_parseXMLStreamForBulkPropData procedure's 
   // output row set that describes the list of properties to be modified in an XML stream
   // representing a transaction.
   public sealed class PT_EDIT_BULK_PROPDATA_COLUMNS
   {
      /// <summary>
      /// Column indexes must match the order of the procedure's output columns; INVALID (3) equals
      /// the column count.
      /// </summary>
      public const int PT_EDIT_BULK_PROPDATA_CLASSID = 0;
      public const int PT_EDIT_BULK_PROPDATA_OLDVALUE = 1;
      public const int PT_EDIT_BULK_PROPDATA_NEWVALUE = 2;
      public const int PT_EDIT_BULK_PROPDATA_INVALID = 3;
   }
}
