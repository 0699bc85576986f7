namespace com.dalrilia.openkernel.search
{
/** 
 * This operator tries to apply supplied tags against clauses.
 * Failing that, it will implicitly tag untagged clauses with
 * the last tag tagged.
 */
public interface ISearchTaggedOrQuery : ISearchBooleanQuery
{
   /// <summary>
   /// An untagged clause takes the last tag used before it.
   /// </summary>
   void AddClause(ISearchQuery q, string tag);
}             
}
