/*
 * Column positions of a property-id/value row; INVALID, 2, equals the number of real columns.
 */
namespace com.dalrilia.server
{
   public sealed class PT_EDIT_PROPDATA_COLUMNS
   {
      public const int PT_EDIT_PROPDATA_PROPERTYID = 0 ;
      public const int PT_EDIT_PROPDATA_VALUE = 1;
      public const int PT_EDIT_PROPDATA_INVALID = 2;
   } // PT_EDIT_PROPDATA_COLUMNS
}
