//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Filter type codes: INVALID 0, SEARCH 1, CLASSIFY 2.
    /// </summary>
    public sealed class PT_FILTERTYPES
    {
   public const int PT_FILTERTYPE_INVALID = 0;
   public const int PT_FILTERTYPE_SEARCH = 1;
   public const int PT_FILTERTYPE_CLASSIFY = 2;
} // PT_FILTERTYPES

}
