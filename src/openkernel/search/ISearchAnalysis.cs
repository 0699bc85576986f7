/*
 * Passed to a query request's AddAnalysis, then used as the key for GetAnalysisResults.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchAnalysis
{
   string GetAnalysisString();

   void Free();
}             
}
