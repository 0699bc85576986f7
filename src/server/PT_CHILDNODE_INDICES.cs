/*
 * Child node row column positions; MAX_NUM_COLUMNS, 2, is the column count.
 */
namespace com.dalrilia.server
{
    public sealed class PT_CHILDNODE_INDICES
    {
   public const int PT_CHILDNODE_PBAG = 0;
   public const int PT_CHILDNODE_NAME = 1;
   public const int PT_CHILDNODE_MAX_NUM_COLUMNS = 2;
} // PT_CHILDNODE_INDICES

}
