/*
 * Set up through its setters; Execute then returns the log analysis response.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchLogAnalysisRequest
{
  void SetLogDir(string logDir);
  void SetQueryTag(string queryTag);
  void SetNumTopQueries(int numTopQueries);
  ISearchLogAnalysisResponse Execute();
}; 
}
