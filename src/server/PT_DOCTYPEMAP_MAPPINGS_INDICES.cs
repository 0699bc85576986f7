/*
 * Column positions in a document type mapping row: identifier 0, document type id 1.
 */
namespace com.dalrilia.server
{
    public sealed class PT_DOCTYPEMAP_MAPPINGS_INDICES
    {
   public const int PT_DTM_IDENTIFIER = 0;
   public const int PT_DTM_DOCTYPEID = 1;
} // PT_DOCTYPEMAP_MAPPINGS_INDICES

}
