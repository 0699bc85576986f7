namespace com.dalrilia.openkernel.search
{
/** Encapsulates a task that insulates clients from the form and format of the 
 * query object and result set.  It also allows us to pass queries across
 * process boundaries.
 * <p> In the next version of the api we will want to 
 * implement a task pooling scheme to reduce connection and thread setup overhead
 */
public interface ISearchQueryRequest
{
   /// <summary>
   /// Bounds, result fields and options must be set before Execute is called.
   /// </summary>
   void Free();

   void AddResultField(string fieldName);

   ISearchQueryResponse Execute();

   /// <summary>
   /// Result bounds are zero based; 0 and 9 ask for the first ten results.
   /// </summary>
   void SetResultLowerBound(int v);

   void SetResultUpperBound(int v);

   void SetMaxTermsPerField(int v);

   void ShowKWICs();

   /// <summary>
   /// Turns on keyword-in-context output; the window size sets how much text is returned around
   /// each hit.
   /// </summary>
   void ShowKWICs(int contextWindowSize);

  /** Add an analysis to this query -- a document grouping into coherent sets for the purposes
   * of providing a browse by category interface.  A query can have multiple analysis associated
   * with it.
   * @param analysis -- The analysis request
   */
   void AddAnalysis(ISearchAnalysis analysis);

   /// <summary>
   /// Key and value pairs written to the server's query log with this query.
   /// </summary>
   void AddLogInfo(string key, string value);

   void ClearLogInfo();

   /// <summary>
   /// Server side time limit in seconds; when it runs out, QueryTimedOut on the response returns
   /// true.
   /// </summary>
   void SetServerTimeout(int seconds);

   /** Set the field alias name for this query.
    */
   void SetFieldAlias(string aliasName);
   /** Add a field alias entry to a query. For instance, if a query is after the word
    *  'computer' in any of it's variants, we could call AddFieldAlias('computer', 2.0);
    *  to ensure that the searching system evaluates that word as 'computer' with a 
    *  weight of 2.0, 'comput' with a weight of 2.0, and every other variant with 
    *  a weight of two.  To have larger control over which entries are matched, 
    *  this function can be called multiple times.
    *  
    *  Note that in order to use these entries, SetFieldAlias will need to be called.
    */
   void AddFieldAliasEntry(string name, float weight);

   /// <summary>
   /// Orders results by the text of the field under the rules of the given locale.
   /// </summary>
   void SetLexicographicalOrderBy(string field, string locale, int numTokens, bool ascending);
}             
}
