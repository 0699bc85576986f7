namespace com.dalrilia.server
{
    /// <summary>
    /// Only NONE is defined, as -1, outside any zero-based column index.
    /// </summary>
    public sealed class PT_GADGET_COLUMNS
    {
   public const int PT_GADGETCOLUMN_NONE = -1;
} // PT_GADGET_COLUMNS

}
