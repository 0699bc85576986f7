/*
 * Column positions of a field name/value pair; MAX_NUM_COLUMNS, 2, is the column count.
 */
namespace com.dalrilia.server
{
    public sealed class PT_FIELDARRAY_INDICES
    {
   public const int PT_FIELDARRAY_NAME = 0;
   public const int PT_FIELDARRAY_VALUE = 1;
   public const int PT_FIELDARRAY_MAX_NUM_COLUMNS = 2;
} // PT_FIELDARRAY_INDICES

}
