namespace com.dalrilia.openkernel.search
{
public interface ISearchGroupingAnalysis : ISearchAnalysis
{
  /// <summary>
  /// The number of groups the analysis should try to produce.
  /// </summary>
  void SetNumGroups(int numGroups);

  /** Only applicable for cluster analysis */
  void SetNumSamples(int numSamples);

  /** Only applicable for cluster analysis */
  void SetUseAllData(bool tf);

  void SetFieldName(string fieldName);

  /** 
   * Set the stopword list filename to use during cluster analysis.
   */
  void SetStopwordList(string stopwordList);
  
  /** The caller can allow tokens appearing in the query that matches the selected
   * field to be used for cluster analysis.  Doing so can result in very interesting
   * analysis, but may take longer and may not always be of more value than documents
   * matching other terms.
   */
  void SetAllowSearchTokens(bool tf);

  string GetAnalysisString();
}             
}
