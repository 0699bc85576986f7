namespace com.dalrilia.openkernel.search
{
public interface ISearchSearchBoxQuery : ISearchQuery
{
   /// <summary>
   /// Parse mode is one of the _MODE constants in OpenSearchConstants.
   /// </summary>
   void SetParseMode(int parseMode);

   int GetParseMode();

   /// <summary>
   /// Clears the searchable fields so that a new set can be built up.
   /// </summary>
   void ClearSearchableFields();

   /** Get the list of the allowable searchable fields for this query.
    */
   string[] GetSearchableFields();

   /** Use this to set which field should be searched is someone searches
    * for the fieldName.  This arrangement is bi-directional, so you can't
    * search for "Author" when the bible refers to "Editor".
    */
   void SetFieldAliases(string field, string[] aliases);

   /** Retrieve the aliaes of a specific field.
    */
   string[] GetFieldAliases(string field);

   /*
    * This can be used to set the list of query strings for this
    * query, which signifies those queries which will be matched
    * exactly under the Internet style parsing.
    */
   void SetExactMatchAliases(string[] aliases);

   /*
    * This can be used to get the list of query strings for this
    * query, which signifies those queries which will be matched
    * exactly under the Internet style parsing.
    */
   string[] GetExactMatchAliases();

  /**
   * This method can be used to set the default distance that is
   * used between two words in a NEAR query (which is the default
   * operator in Internet Style Mode).
   */
  void SetDefaultNearSpacing(int defaultNearSpacing);
}             
}
