namespace com.dalrilia.openkernel.search
{
/** Interesting place to start.  This interface provides the means by which one 
 * can open connections to OpenSearch servers, and send search queries.
 */
public interface ISearchService
{
   /** Return a connection factory any connections to a particular host and port allowed.
    */
   ISearchConnectionFactory GetSingleHostConFactory(string host, int port);

   /** Get a connection factory that automatically fails over between servers.
   */
   ISearchPooledConnectionFactory GetClusterFailoverConFactory();

   /** retreive a mapping doc set */
   ISearchMappingDocSet CreateMappingDocSet();

   /// <summary>
   /// Request objects are bound to the connection they are given when they are created.
   /// </summary>
   ISearchMappingIndexRequest CreateMappingIndexRequest(ISearchConnection con);

   ISearchMappingQueryRequest CreateMappingQueryRequest(ISearchConnection con);

   ISearchDocSet CreateDocSet();

   ISearchIndexRequest CreateIndexRequest(ISearchConnection con);

   ISearchProfileQuery CreateProfileQuery();

   /// <summary>
   /// A null queryLanguage means the default language is used.
   /// </summary>
   ISearchSearchBoxQuery CreateSearchBoxQuery(string userQuery, string searchField, string queryLanguage);

   ISearchFallbackQuery CreateFallbackQuery(string userQuery, string searchField, string queryLanguage);

   /** Create a query which looks for documents with the word value in the field searchField.
    * @param value The thing we are trying to match
    * @param searchField The field to search.
    * @param queryLanguage The langauge of value...if null then we use the default. */
   ISearchQuery CreateTermQuery(string searchField, string value, string queryLanguage);

   /// <summary>
   /// Wraps an existing query to add spelling correction, normalisation or thesaurus expansion.
   /// </summary>
   ISearchQuery CreateSpellCorrectedQuery(ISearchQuery query);

   ISearchQuery CreateNormQuery(ISearchQuery query);

   ISearchQuery CreateThesaurusQuery(ISearchQuery query);

   /// <summary>
   /// Matches the best bets defined for this input in the given namespace.
   /// </summary>
   ISearchQuery CreateBestBetQuery(string input, string nameSpace);

   /// <summary>
   /// Matches a single document by its id and type.
   /// </summary>
   ISearchQuery CreateKeyQuery(string id, string type, string queryLanguage);

   /** Create a query that matches a field against the entire contents of value (even
    * if value has spaces in it).
    */
   ISearchQuery CreateEntireFieldQuery(string fieldName, string value, string queryLanguage);

   /// <summary>
   /// Matches documents that have the named field.
   /// </summary>
   ISearchQuery CreateFieldNameQuery(string fieldName);

   /// <summary>
   /// Clauses are added later through AddClause.
   /// </summary>
   ISearchBooleanQuery CreateAndQuery();

   ISearchBooleanQuery CreateOrQuery();

   /// <summary>
   /// A NOT query has no scoring method of its own; join it with a query that has one.
   /// </summary>
   ISearchQuery CreateNotQuery(ISearchQuery q);

   ISearchTaggedOrQuery CreateTaggedOrQuery();

  /** Create a query which knows how to evaluate a less than function.
   * @param orEqualTo If true then we allow values == to value.
   * @param searchField The field to search.
   */
   ISearchQuery CreateLessThanQuery(string searchField, float value, bool orEqualTo);

   /// <summary>
   /// Int overloads are for Int32 fields; float overloads are for float numeric fields.
   /// </summary>
   ISearchQuery CreateLessThanQuery(string searchField, int value, bool orEqualTo);

  /** Create a query which knows how to evaluate a greater than function.
   * @param searchField The field to search.
   * @param orEqualTo If true then we allow values == to value.  */
   ISearchQuery CreateGreaterThanQuery(string searchField, float value, bool orEqualTo);

   ISearchQuery CreateGreaterThanQuery(string searchField, int value, bool orEqualTo);

   ISearchQuery CreateEqualsQuery(string searchField, float value);

   ISearchQuery CreateEqualsQuery(string searchField, int value);

   /// <summary>
   /// Each bound is inclusive unless its exclusive flag is true.
   /// </summary>
   ISearchQuery CreateRangeQuery(string searchField, float lowerBound, bool lowerBoundExclusive, float upperBound, bool upperBoundExclusive);

   ISearchQuery CreateRangeQuery(string searchField, int lowerBound, bool lowerBoundExclusive, int upperBound, bool upperBoundExclusive);

   ISearchQueryRequest CreateQueryRequest(ISearchConnection con, ISearchQuery query);

   ISearchCheckpointRequest CreateCheckpointRequest(ISearchConnection con);

   ISearchStatusRequest CreateStatusRequest(ISearchConnection con);

   ISearchClusterStatusRequest CreateClusterStatusRequest(ISearchConnection con);

   /// <summary>
   /// The state and durability take the NODE_ string constants.
   /// </summary>
   ISearchSetNodeStatusRequest CreateSetNodeStatusRequest(ISearchConnection con, string state, string durability);

   /// <summary>
   /// The start and end dates select which log days are analysed.
   /// </summary>
   ISearchLogAnalysisRequest CreateLogAnalysisRequest(ISearchConnection con, int startYear, int startMonth, int startDay, int endYear, int endMonth, int endDay);

  /**
   * Creates an ISearchPingRequest object that can be used to determine if the 
   * search server is running on a machine.
   */
   ISearchPingRequest CreatePingRequest(ISearchConnection con);

   /**
    * Create an analyzer that should do a good job of classifying documents.
    */
   ISearchGroupingAnalysis CreateRollupAnalysis(string field, int numGroups);

   /// <summary>
   /// metric names the distance measure the analysis uses.
   /// </summary>
   ISearchGroupingAnalysis CreateRollupAnalysis(string field, int numGroups, bool useTermFrequency, bool normalizeScore, bool useIDFWeighting, string metric);
   
   ISearchGroupingAnalysis CreateRollupAnalysis(string[] fields, int numGroups);

   ISearchGroupingAnalysis CreateRollupAnalysis(string[] fields, int numGroups, bool useTermFrequency, bool normalizeScore, bool useIDFWeighting, string metric);
   
   /**
    * Create an analyzer that should do a good job of classifying documents matching the specified tokens.
    */
   ISearchGroupingAnalysis CreateRestrictedRollupAnalysis(string field, string[] restrictTokens, bool doInclude, int numGroups);

   /// <summary>
   /// doInclude chooses whether the restrict tokens are included or excluded.
   /// </summary>
   ISearchGroupingAnalysis CreateRestrictedRollupAnalysis(string field, string[] restrictTokens, bool doInclude, int numGroups, bool normalizeScore, bool useIDFWeighting);

   ISearchGroupingAnalysis CreateRestrictedRollupAnalysis(string[] fields, string[] restrictTokens, bool doInclude, int numGroups);

   ISearchGroupingAnalysis CreateRestrictedRollupAnalysis(string[] fields, string[] restrictTokens, bool doInclude, int numGroups, bool normalizeScore, bool useIDFWeighting);

   /**
    * Create an analyzer that classifies documents that are coherent only within their particular partition. This method
    * creates an analyzer that should do a good job of grouping together documents that are similar only within
    * its own partition.
    */
   ISearchGroupingAnalysis CreatePartitionAnalysis(string field, int numGroups);

   /// <summary>
   /// Groups are only coherent within a single partition.
   /// </summary>
   ISearchGroupingAnalysis CreatePartitionAnalysis(string[] fields, int numGroups);

   /**
    * Create an analyzer that dynamically clusters the results of a query into categories.  This method
    * creates an analyzer that should do a good job of grouping together documents based on similarity to one another.
    * Each document will only be assigned to a single category.  All documents which didn't have a "close" neighbor are
    * placed in the uncategorized category.
    */
   ISearchGroupingAnalysis CreateClusterAnalysis(string[] fields, int numGroups);

   ISearchGroupingAnalysis CreateClusterAnalysis(string field, int numGroups);

   ISearchGroupingAnalysis CreateClusterAnalysis(string[] fields, int numGroups, float backgroundProb, float maxFrequency);

   ISearchGroupingAnalysis CreateClusterAnalysis(string field, int numGroups, float backgroundProb, float maxFrequency);

   /** 
    * This method creates an extractor object to which you can supply a file and it will fetch all known properties
    * about the file.
    */
   ISearchPropertyExtractor CreatePropertyExtractor();

   /// <summary>
   /// Size limit in bytes for fields filled from external files.
   /// </summary>
   int GetMaxExternalFieldBytes();

   void SetMaxExternalFieldBytes(int maxNumBytes);

   /// <summary>
   /// Default wait in seconds used when checking whether a change is searchable.
   /// </summary>
   int GetSearchableTimeout();

   void SetSearchableTimeout(int timeoutSeconds);
}
}
