using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.search
{
/** Encapsulates the result of a query.
 */
public interface ISearchQueryResponse
{
   /// <summary>
   /// Total counts all hits, while Matches counts only those returned within the requested bounds.
   /// </summary>
   void Free();

   // Mandatory

   /** Results returned from query if any.
    */
   ISearchDocSet GetDocSet();

   /** Total number of hits.
    */
   int GetTotal();

   /** Total count of documents returned.
    */
   int GetMatches();

   /** Return start index, zero based, of first result returned. 
    * e.g. 0:9 will return 0 and 9
    */
   int GetFirst();

   /** Return end index, zero based, of last result return 
    * e.g. 0:9 will return 0 and 9
    */
   int GetLast();

   /** Did the query time out during it's execution. If so return true.
    */
   bool QueryTimedOut();

   /** Did the query hit the expansion limit on wildcard results, or is there another reason
    * why the query was not fully expanded.
    */
   bool MaxExpansionsExceeded();

   /** How long did this query take to execute.
    */
   float GetDuration();

   /** Who was the client.
    */
   string GetClient();

  /** How many steps were there in the query.
   */
   int GetSteps();

  /**  Get the single analysis results that were generated from the list of document ids.
   * @param analysis - the analysis request
   */
   ISearchAnalysisGroup[] GetAnalysisResults(ISearchAnalysis analysis);

  /** Get the number of documents in the doc set that were not uncategorized because they
   * were not similar enough to any other documents to stand on their own as a group.
   */
   string GetNumUncategorizedForAnalysis(ISearchAnalysis analysis);

  /** Check if analysis is partial 
   */
   bool AnalysisIsPartial(ISearchAnalysis analysis);

   /** Get the total number of docs that are printed in the group
    */
    int GetNumPrintedDocsInGroup(ISearchAnalysisGroup analysisGroup);

   /** Get the enumerator for the printed docs in the group
    */
    IXPEnumerator GetPrintedDocsInGroup(ISearchAnalysisGroup analysisGroup);

   /** Get the total number of printed docs that do not belong to any group
    */
    int GetNumPrintedDocsNotInAnyGroup();

   /** Get the enumerator having the docs that do not belong to any group
    */
    IXPEnumerator GetPrintedDocsNotInAnyGroup();


   /** Get the KWICSet for the query wrt a doc in the docset.
  */
  ISearchKWICSet GetKWICSet(ISearchDoc doc);

  /** Get the SpellingCorrection array for the given query.  Null value might be 
   * returned if no spelling corrections were sent for this query. Please refer to
   * ISearchSpellingCorrection interface for complete info on what methods are provided
   * to gather the information about the spelling correction.
   */
  ISearchSpellingCorrection[] GetSpellingCorrections();

  /** Is the query a partial query?  
    */
  bool QueryIsPartial();
}             
}
