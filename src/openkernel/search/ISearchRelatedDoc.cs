/*
 * A mapping document whose related targets are added with an optional weight.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchRelatedDoc : ISearchMappingDoc, ISearchDoc
{
  void AddRelatedTarget(string input, float weight);

  void AddRelatedTarget(string input);
}             
}
