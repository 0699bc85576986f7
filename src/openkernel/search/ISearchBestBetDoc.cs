/*
 * A mapping document whose best-bet targets each carry an id, a type and a weight.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchBestBetDoc : ISearchMappingDoc, ISearchDoc
{
    void AddBestBetTarget(string id, string type, float weight);
}             
}
