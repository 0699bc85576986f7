/*
 * Sends a mapping document set to define or delete mappings, with a completion timeout in seconds.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchMappingIndexRequest
{
  void Free();

  ISearchIndexResponse Define(ISearchMappingDocSet docset);

  ISearchIndexResponse Delete(ISearchMappingDocSet docset);

  void SetTimeToWaitUntilCompleted(int seconds);

  int GetTimeToWaitUntilCompleted();
}             
}
