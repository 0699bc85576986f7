namespace com.dalrilia.openkernel.search
{
/// <summary>
/// One group produced by an analysis of query results.
/// </summary>
public interface ISearchAnalysisGroup
{
  /** 
   *  Return a unique number which can be used to identify the group ID
   */
  int GetId();

  /**
   *  Get the total number that fit in this group 
   */
  string GetTotal();

  /**
   *  Return a search query which would scope the query to match exactly this group
   */
  ISearchQuery GetQuery();

  /**
   *  Returns the type of group (currently only supported type is 'rollup')
   */
  string GetType();

  /**
   *  Returns the group label
   */
  string GetLabel();
}             
}
