/*
 * A boolean query that is passed to ProfileExisting and reports its tag count.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchProfileQuery : ISearchBooleanQuery
{
   int GetTagCount();
}             
}
