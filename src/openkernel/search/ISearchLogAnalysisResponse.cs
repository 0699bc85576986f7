/*
 * Log analysis results: ranked common and zero-result queries, names of missing logs, and stat
 * collections for daily query counts and durations.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchLogAnalysisResponse
{
  OpenSearchRankedQuery[] GetMostCommonQueries();
  
  OpenSearchRankedQuery[] GetMostCommonZeroResultsQueries();

  string[] GetMissingLogs();

  OpenSearchStatCollection GetQueriesPerDayStats();

  OpenSearchStatCollection GetQueryDurationsStats();
};
}
