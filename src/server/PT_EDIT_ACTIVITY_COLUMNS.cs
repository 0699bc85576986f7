/*
 * Column positions of a property name/value row; INVALID, 2, equals the column count.
 */
namespace com.dalrilia.server
{
   public sealed class PT_EDIT_ACTIVITY_COLUMNS
   {
      public const int PT_EDIT_ACTIVITY_PROP_NAME = 0;
      public const int PT_EDIT_ACTIVITY_PROP_VALUE = 1;
      public const int PT_EDIT_ACTIVITY_INVALID = 2;
   } // PT_EDIT_ACTIVITY_COLUMNS
}
