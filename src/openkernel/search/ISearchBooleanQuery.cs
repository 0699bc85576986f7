/*
 * A query built from sub-queries that are added one at a time through AddClause.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchBooleanQuery : ISearchQuery
{
   void AddClause(ISearchQuery q);
}             
}
