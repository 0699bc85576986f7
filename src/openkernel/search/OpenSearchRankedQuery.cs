/*
 * A query string paired with its frequency in log analysis results.
 */
namespace com.dalrilia.openkernel.search
{
public class OpenSearchRankedQuery
{
  public string _queryString;
  public int _frequency;
};
}
