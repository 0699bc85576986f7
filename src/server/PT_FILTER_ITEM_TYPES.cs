//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Filter item kinds: 1 for STATEMENT, 2 for CLAUSES; there is no zero value.
    /// </summary>
    public sealed class PT_FILTER_ITEM_TYPES
    {
   public const int PT_FILTER_ITEM_STATEMENT = 1;
   public const int PT_FILTER_ITEM_CLAUSES = 2;
} // PT_FILTER_ITEM_TYPES

}
