namespace com.dalrilia.openkernel.search
{
/// <summary>
/// MatchedQuery tells whether a document matched the numbered clause of the profile query.
/// </summary>
public interface ISearchProfileResponse
{
   void Free();

  /**
    * Retrieve the total number of profile objects in this profile result.
    */
   int GetTotal();

   bool MatchedQuery(string id, string type, int queryNum);
}             
}
