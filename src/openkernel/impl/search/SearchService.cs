using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel;
namespace com.dalrilia.openkernel.impl.search
{
	
	/// <summary> This is where we create all the service level interfaces.</summary>
	public class SearchService : ISearchService
	{
		
		/// <summary> Factory for connections that connect to a single search host.
		/// 
		/// </summary>
		/// <param name="host">hostname
		/// </param>
		/// <param name="port">portnumber
		/// </param>
		/// <returns> The connection factory.
		/// </returns>
		public virtual ISearchConnectionFactory GetSingleHostConFactory(System.String host, int port)
		{
			// Each call returns a new factory bound to the given host and port, with no pooling.
			return new PRFSingleHostConFactory(host, port);
		}
		/// <summary> Factory for connections that connect to a search host and failover to other cluster hosts as needed.
		/// 
		/// </summary>
		/// <returns> The connection factory.
		/// </returns>
		public virtual ISearchPooledConnectionFactory GetClusterFailoverConFactory()
		{
			// A new failover factory is returned on each call.
			return new PRFClusterFailoverConFactory();
		}
		
		/// <summary> Create a mapping doc set.
		/// 
		/// </summary>
		/// <returns> A mapping doc set.
		/// </returns>
		public virtual ISearchMappingDocSet CreateMappingDocSet()
		{
			return new PRFMappingDocSet();
		}
		
		/// <summary> Create an index request.
		/// 
		/// </summary>
		/// <param name="con">the connection.
		/// </param>
		/// <returns> An index request.
		/// </returns>
		public virtual ISearchMappingIndexRequest CreateMappingIndexRequest(ISearchConnection con)
		{
			return new PRFMappingIndexRequest(con);
		}
		
		/// <summary> Create a mapping query request.
		/// 
		/// </summary>
		/// <param name="con">the connection.
		/// </param>
		/// <returns> A mapping query request.
		/// </returns>
		public virtual ISearchMappingQueryRequest CreateMappingQueryRequest(ISearchConnection con)
		{
			return new PRFMappingQueryRequest(con);
		}
		
		
		/// <summary> Create a doc set.
		/// 
		/// </summary>
		/// <returns> A doc set.
		/// </returns>
		public virtual ISearchDocSet CreateDocSet()
		{
			return new PRFDocSet();
		}
		
		/// <summary> Create an index request.
		/// 
		/// </summary>
		/// <param name="con">the connection.
		/// </param>
		/// <returns> An index request.
		/// </returns>
		public virtual ISearchIndexRequest CreateIndexRequest(ISearchConnection con)
		{
			return new PRFIndexRequest(con);
		}
		
		/// <summary> Create a profile query.
		/// 
		/// </summary>
		/// <returns> A profile query.
		/// </returns>
		public virtual ISearchProfileQuery CreateProfileQuery()
		{
			return new PRFProfileQuery();
		}
		
		/// <summary> Create a search box query.
		/// 
		/// </summary>
		/// <param name="userQuery">user's query.
		/// </param>
		/// <param name="searchField">default search field.
		/// </param>
		/// <param name="queryLanguage">query language.
		/// </param>
		/// <returns> A search box query.
		/// </returns>
		public virtual ISearchSearchBoxQuery CreateSearchBoxQuery(System.String userQuery, System.String searchField, System.String queryLanguage)
		{
			return new PRFSearchBoxQuery(userQuery, searchField, queryLanguage);
		}
		
		/// <summary> Create a fallback query.
		/// 
		/// </summary>
		/// <param name="userQuery">user's query.
		/// </param>
		/// <param name="searchField">default search field.
		/// </param>
		/// <param name="queryLanguage">query language.
		/// </param>
		/// <returns> A fallback query.
		/// </returns>
		public virtual ISearchFallbackQuery CreateFallbackQuery(System.String userQuery, System.String searchField, System.String queryLanguage)
		{
			return new PRFFallbackQuery(userQuery, searchField, queryLanguage);
		}
		
		/// <summary> Create a term query.
		/// 
		/// </summary>
		/// <param name="searchField">the search field.
		/// </param>
		/// <param name="value">the term.
		/// </param>
		/// <param name="queryLanguage">query language.
		/// </param>
		/// <returns> A term query.
		/// </returns>
		public virtual ISearchQuery CreateTermQuery(System.String searchField, System.String value, System.String queryLanguage)
		{
			return new PRFTermQuery(searchField, value, queryLanguage);
		}
		
		/// <summary> Create a spell corrected query.
		/// 
		/// </summary>
		/// <param name="query">the query to modify.
		/// </param>
		/// <returns> A spell corrected query.
		/// </returns>
		public virtual ISearchQuery CreateSpellCorrectedQuery(ISearchQuery query)
		{
			// The wrapped query is kept as the child and changed by spelling correction.
			return new PRFModifiedQuery(query, PRFModifiedQuery.ModifiedQueryType.SPELLCORRECT);
		}
		
		/// <summary> Create a norm modified query.
		/// 
		/// </summary>
		/// <param name="query">the query to modify.
		/// </param>
		/// <returns> A normalized query.
		/// </returns>
		public virtual ISearchQuery CreateNormQuery(ISearchQuery query)
		{
			// Same wrapping as above, with normalization.
			return new PRFModifiedQuery(query, PRFModifiedQuery.ModifiedQueryType.NORM);
		}
		
		/// <summary> Create a thesaurus modified query.
		/// 
		/// </summary>
		/// <param name="query">the query to modify.
		/// </param>
		/// <returns> A thesaurus query.
		/// </returns>
		public virtual ISearchQuery CreateThesaurusQuery(ISearchQuery query)
		{
			// Same wrapping as above, with the thesaurus.
			return new PRFModifiedQuery(query, PRFModifiedQuery.ModifiedQueryType.THESAURUS);
		}
		
      /// <summary>
      /// Creates the best bet query.
      /// </summary>
      /// <param name="input">the input.</param>
      /// <param name="nameSpace">the name space.</param>
      /// <returns>The best bet query.</returns>
      public virtual ISearchQuery CreateBestBetQuery(String input, String nameSpace)
		 {
			 return new PRFBestBetQuery(input, nameSpace);
		 }

      /// <summary>
      /// Creates the key query.
      /// </summary>
      /// <param name="id">The document id.</param>
      /// <param name="type">The document type.</param>
      /// <param name="queryLanguage">The query language.</param>
      /// <returns>A key query.</returns>
		public virtual ISearchQuery CreateKeyQuery(String id, String type, String queryLanguage)
		 {
			 return new PRFKeyQuery(id, type, queryLanguage);
		 }

		/**
		 * Creates the entire field query.
		 * 
		 * @param fieldName
		 *            the field name.
		 * @param value
		 *            the value.
		 * @param queryLanguage
		 *            the query language.
		 * 
		 * @return The entire field query.
		 */
		public virtual ISearchQuery CreateEntireFieldQuery(String fieldName, String value, String queryLanguage)
		{
			return new PRFEntireFieldQuery(fieldName, value, queryLanguage);
		}
		
		/**
		 * Creates the field name query.
		 * 
		 * @param fieldName
		 *            the field name.
		 * 
		 * @return The field name query.
		 */
		public virtual ISearchQuery CreateFieldNameQuery(String fieldName)
		{
			return new PRFFieldNameQuery(fieldName);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createAndQuery()
		*/
		public virtual ISearchBooleanQuery CreateAndQuery()
		{
			return new PRFBooleanQuery(PRFBooleanQuery.BooleanQueryType.AND_QUERY);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createOrQuery()
		*/
		public virtual ISearchBooleanQuery CreateOrQuery()
		{
			return new PRFBooleanQuery(PRFBooleanQuery.BooleanQueryType.OR_QUERY);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createNotQuery(com.dalrilia.openkernel.search.ISearchQuery)
		*/
		public virtual ISearchQuery CreateNotQuery(ISearchQuery q)
		{
			return new PRFNotQuery(q);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createTaggedOrQuery()
		*/
		public virtual ISearchTaggedOrQuery CreateTaggedOrQuery()
		{
			return new PRFTaggedOrQuery();
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#lessThanQuery(com.dalrilia.openkernel.utils.StrVector,
		*      int, boolean)
		*/
		public virtual ISearchQuery CreateLessThanQuery(System.String searchField, int value, bool orEqualTo)
		{
			// The third argument false makes this an upper bound; orEqualTo decides whether the
			// value itself matches.
			return new PRFInt32RangeQuery(searchField, value, false, orEqualTo);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#lessThanQuery(com.dalrilia.openkernel.utils.StrVector,
		*      float, boolean)
		*/
		public virtual ISearchQuery CreateLessThanQuery(System.String searchField, float value, bool orEqualTo)
		{
			// Float version of the bound above; false again marks an upper bound.
			return new PRFFloatRangeQuery(searchField, value, false, orEqualTo);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#greaterThanQuery(com.dalrilia.openkernel.utils.StrVector,
		*      int, boolean)
		*/
		public virtual ISearchQuery CreateGreaterThanQuery(System.String searchField, int value, bool orEqualTo)
		{
			// True makes this a lower bound; for example value 5 with orEqualTo false matches only
			// values above 5.
			return new PRFInt32RangeQuery(searchField, value, true, orEqualTo);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#greaterThanQuery(com.dalrilia.openkernel.utils.StrVector,
		*      float, boolean)
		*/
		public virtual ISearchQuery CreateGreaterThanQuery(System.String searchField, float value, bool orEqualTo)
		{
			// Float version of the lower bound.
			return new PRFFloatRangeQuery(searchField, value, true, orEqualTo);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#equalsQuery(com.dalrilia.openkernel.utils.StrVector,
		*      int)
		*/
		public virtual ISearchQuery CreateEqualsQuery(System.String searchField, int value)
		{
			// Equality is a range with both ends set to the value and neither end exclusive, so 7
			// matches exactly [7,7].
			return new PRFInt32RangeQuery(searchField, value, false, value, false);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#equalsQuery(com.dalrilia.openkernel.utils.StrVector,
		*      float)
		*/
		public virtual ISearchQuery CreateEqualsQuery(System.String searchField, float value)
		{
			// Float equality uses the same closed range, so it matches only values exactly equal
			// to the given float.
			return new PRFFloatRangeQuery(searchField, value, false, value, false);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#rangeQuery(com.dalrilia.openkernel.utils.StrVector,
		*      int, boolean, int, boolean)
		*/
		public virtual ISearchQuery CreateRangeQuery(System.String searchField, int lowerBound, bool lowerBoundExclusive, int upperBound, bool upperBoundExclusive)
		{
			// Both bounds are passed on as given; nothing here checks that the lower bound is not
			// above the upper.
			return new PRFInt32RangeQuery(searchField, lowerBound, lowerBoundExclusive, upperBound, upperBoundExclusive);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#rangeQuery(com.dalrilia.openkernel.utils.StrVector,
		*      float, boolean, float, boolean)
		*/
		public virtual ISearchQuery CreateRangeQuery(System.String searchField, float lowerBound, bool lowerBoundExclusive, float upperBound, bool upperBoundExclusive)
		{
			return new PRFFloatRangeQuery(searchField, lowerBound, lowerBoundExclusive, upperBound, upperBoundExclusive);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createQueryRequest(com.dalrilia.openkernel.search.ISearchConnection,
		*      com.dalrilia.openkernel.search.ISearchQuery)
		*/
		public virtual ISearchQueryRequest CreateQueryRequest(ISearchConnection con, ISearchQuery query)
		{
			return new PRFQueryRequest(con, query);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createStatusRequest(com.dalrilia.openkernel.search.ISearchConnection)
		*/
		public virtual ISearchStatusRequest CreateStatusRequest(ISearchConnection con)
		{
			return new PRFStatusRequest(con);
		}

		public virtual ISearchClusterStatusRequest CreateClusterStatusRequest(ISearchConnection con)
		{
			return new PRFClusterStatusRequest(con);
		}

		public virtual ISearchSetNodeStatusRequest CreateSetNodeStatusRequest(ISearchConnection con, String state, String durability)
		{
			// State and durability are passed through without any check.
			return new PRFSetNodeStatusRequest(con, state, durability);
		}
		
		public virtual ISearchCheckpointRequest CreateCheckpointRequest(ISearchConnection con)
		{
			return new PRFCheckpointRequest (con);
		}
		
		public virtual ISearchLogAnalysisRequest CreateLogAnalysisRequest(ISearchConnection con, int startYear, int startMonth, int startDay, int endYear, int endMonth, int endDay)
		{
			// Date parts are passed on as separate ints; nothing here checks them.
			return new PRFLogAnalysisRequest (con, startYear, startMonth, startDay, endYear, endMonth, endDay);
		}

		public virtual ISearchPingRequest CreatePingRequest(ISearchConnection con)
		{
			return new PRFPingRequest(con);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createRollupAnalysis(com.dalrilia.openkernel.utils.StrVector,
		*      int, boolean, boolean, boolean, java.lang.String)
		*/
		public virtual ISearchGroupingAnalysis CreateRollupAnalysis(System.String[] fields, int numGroups, bool useTermFrequency, bool normalizeScore, bool useIDFWeighting, System.String metric)
		{
			return new PRFRollupAnalysis(fields, numGroups, useTermFrequency, normalizeScore, useIDFWeighting, metric);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createRollupAnalysis(com.dalrilia.openkernel.utils.StrVector,
		*      int)
		*/
		public virtual ISearchGroupingAnalysis CreateRollupAnalysis(System.String[] fields, int numGroups)
		{
			return new PRFRollupAnalysis(fields, numGroups);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createRollupAnalysis(java.lang.String, int,
		*      boolean, boolean, boolean, java.lang.String)
		*/
		public virtual ISearchGroupingAnalysis CreateRollupAnalysis(System.String field, int numGroups, bool useTermFrequency, bool normalizeScore, bool useIDFWeighting, System.String metric)
		{
			return new PRFRollupAnalysis(field, numGroups, useTermFrequency, normalizeScore, useIDFWeighting, metric);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createRollupAnalysis(java.lang.String, int)
		*/
		public virtual ISearchGroupingAnalysis CreateRollupAnalysis(System.String field, int numGroups)
		{
			return new PRFRollupAnalysis(field, numGroups);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createRestrictedRollupAnalysis(com.dalrilia.openkernel.utils.StrVector,
		*      com.dalrilia.openkernel.utils.StrVector, boolean, int, boolean, boolean)
		*/
		public virtual ISearchGroupingAnalysis CreateRestrictedRollupAnalysis(System.String[] fields, System.String[] restrictTokens, bool doInclude, int numGroups, bool normalizeScore, bool useIDFWeighting)
		{
			// The constructor takes numGroups before the tokens, unlike this method's order, so
			// keep the mapping when editing.
			return new PRFRestrictedRollupAnalysis(fields, numGroups, restrictTokens, doInclude, normalizeScore, useIDFWeighting);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createRestrictedRollupAnalysis(com.dalrilia.openkernel.utils.StrVector,
		*      com.dalrilia.openkernel.utils.StrVector, boolean, int)
		*/
		public virtual ISearchGroupingAnalysis CreateRestrictedRollupAnalysis(System.String[] fields, System.String[] restrictTokens, bool doInclude, int numGroups)
		{
			// The argument order changes here in the same way.
			return new PRFRestrictedRollupAnalysis(fields, numGroups, restrictTokens, doInclude);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createRestrictedRollupAnalysis(java.lang.String,
		*      com.dalrilia.openkernel.utils.StrVector, boolean, int, boolean,
		*      boolean)
		*/
		public virtual ISearchGroupingAnalysis CreateRestrictedRollupAnalysis(System.String field, System.String[] restrictTokens, bool doInclude, int numGroups, bool normalizeScore, bool useIDFWeighting)
		{
			// The argument order changes here in the same way.
			return new PRFRestrictedRollupAnalysis(field, numGroups, restrictTokens, doInclude, normalizeScore, useIDFWeighting);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createRestrictedRollupAnalysis(java.lang.String,
		*      com.dalrilia.openkernel.utils.Strvector, boolean, int)
		*/
		public virtual ISearchGroupingAnalysis CreateRestrictedRollupAnalysis(System.String field, System.String[] restrictTokens, bool doInclude, int numGroups)
		{
			// The argument order changes here in the same way.
			return new PRFRestrictedRollupAnalysis(field, numGroups, restrictTokens, doInclude);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createPartitionAnalysis(com.dalrilia.openkernel.utils.StrVector,
		*      int)
		*/
		public virtual ISearchGroupingAnalysis CreatePartitionAnalysis(System.String[] fields, int numGroups)
		{
			return new PRFPartitionAnalysis(fields, numGroups);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createPartitionAnalysis(java.lang.String, int)
		*/
		public virtual ISearchGroupingAnalysis CreatePartitionAnalysis(System.String field, int numGroups)
		{
			return new PRFPartitionAnalysis(field, numGroups);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createClusterAnalysis(java.lang.String, int,
		*      float, float)
		*/
      public virtual ISearchGroupingAnalysis CreateClusterAnalysis(String field, int numGroups, float backgroundProb, float maxFrequency)
		 {
			 // Builds the plain analysis first, then sets the extra parameters; the cast relies on
			 // the two-argument overload returning a PRFClusterAnalysis.
			 PRFClusterAnalysis prfCA = CreateClusterAnalysis(field, numGroups) as PRFClusterAnalysis;
			 // Applied after construction because the two-argument constructor does not take these
			 // values.
			 prfCA.SetBackgroundProb(backgroundProb);
			 prfCA.SetMaxFrequency(maxFrequency);
			 return prfCA;
		 }
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createClusterAnalysis(com.dalrilia.openkernel.utils.StrVector,
		*      int, float, float)
		*/
      public virtual ISearchGroupingAnalysis CreateClusterAnalysis(System.String[] fields, int numGroups, float backgroundProb, float maxFrequency)
		  {
			  // Same pattern as the single field version, for several fields.
			  PRFClusterAnalysis prfCA = CreateClusterAnalysis(fields, numGroups) as PRFClusterAnalysis;
			  prfCA.SetBackgroundProb(backgroundProb);
			  prfCA.SetMaxFrequency(maxFrequency);
			  return prfCA;
		  }
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createClusterAnalysis(java.lang.String, int)
		*/
		public virtual ISearchGroupingAnalysis CreateClusterAnalysis(System.String field, int numGroups)
		{
			// A single field is wrapped in a one-item array so all cluster analyses take the array
			// path.
			System.String[] fields = new System.String[1];
			fields[0] = field;
			return CreateClusterAnalysis(fields, numGroups);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchService#createClusterAnalysis(com.dalrilia.openkernel.utils.StrVector,
		*      int)
		*/
		public virtual ISearchGroupingAnalysis CreateClusterAnalysis(System.String[] fields, int numGroups)
		{
			return new PRFClusterAnalysis(fields, numGroups);
		}
		
      /// <summary>
      /// Creates the property extractor.
      /// </summary>
      /// <returns>The property extractor.</returns>
      public virtual ISearchPropertyExtractor CreatePropertyExtractor()
		  {
			  return new PRFPropertyExtractor();
		  }

      /// <summary>
      /// Size limit in bytes of the text read from a file for an external field; 0 means no limit.
      /// </summary>
      public virtual int GetMaxExternalFieldBytes()
      {
         return IRFGlobals.MaxExternalFieldBytes;
      }

      public virtual void SetMaxExternalFieldBytes(int maxNumBytes)
      {
         IRFGlobals.MaxExternalFieldBytes = maxNumBytes;
      }

      /// <summary>
      /// Seconds an index response waits for its transaction to become searchable when it is given no time.
      /// </summary>
      public virtual int GetSearchableTimeout()
      {
         return IRFGlobals.SearchableTimeout;
      }

      public virtual void SetSearchableTimeout(int timeoutSeconds)
      {
         IRFGlobals.SearchableTimeout = timeoutSeconds;
      }

      // singleton implementation
      private static SearchService SEARCH_SERVICE_INSTANCE = null;

      private SearchService()
      {
      }

      /// <summary>
      /// Sets up the search client once per process: the languages directory, the document-to-text command and
      /// the log the client writes to. Later calls keep the one service.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      public static void Init(String languagesDirectory, String docToTextCommand, bool initLanguages, String logName, bool logRestrictedToLocalHost)
      {
         IRFGlobals.Init(languagesDirectory, docToTextCommand, logName, logRestrictedToLocalHost);
         if (SEARCH_SERVICE_INSTANCE == null)
            SEARCH_SERVICE_INSTANCE = new SearchService();
      }

      /// <summary>
      /// The service set up by Init; null before Init and after ShutDown.
      /// </summary>
      public static ISearchService GetInstance()
      {
         return SEARCH_SERVICE_INSTANCE;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      public static void ShutDown()
      {
         IRFGlobals.ShutDown();
         SEARCH_SERVICE_INSTANCE = null;
      }
	}
}
