/*
 * A mapping document whose alias targets are added with an optional float weight.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchAliasDoc : ISearchMappingDoc, ISearchDoc
{
  void AddAliasTarget(string target, float weight);
  void AddAliasTarget(string target);
}             
}
