namespace com.dalrilia.openkernel.search
{
/** Pure virtual interface that defines a query.
 *
 *  Every query that is submitted to the OpenSearch server has a number of fields that it supports
 * regardless of the type of query.  These are the weight, and scoring methods.  
 *
 * <p> Weight is a multiplier applied to every scoring method that belongs to a 
 * query.  This weight applies to everything equally, i.e. all scoring methods 
 * will be multiplied by this weight.
 *
 * <p> The scoring methods allow more granular control over the scores that are
 * generated for the query, and queries that are constructed from one another.
 * Normally, a single scoring method exists by default (DEFAULT_SCORING_METHOD), 
 * and by default this query weights the tf*idf lookup on a given field if no 
 * field is specified. By reasons outside the scope of this discussion, negative
 * queries do NOT have a default scoring method, unless a sub-query supplies one!
 * 
 * <p> Consider the search request, "-spam cheese"? (Do not return any pages with spam, but
 * return lots of pages with "cheese").  Let's assume this is implemented as a boolean AND 
 * and not (ie AndQuery(NotQuery(spam), cheese)). This request gets interesting
 * because the "cheese" query operator, TermQuery, weights each page by a default scoring method,
 * but the NotQuery returns only results which are not in any of it's scoring
 * methods (there are none).
 *
 * <p> Given this two queries will need to be constructed:
 *
 * i.e. andquery = new AndQuery(), tq = TermQuery("cheese"), nq= NotQuery(tq);
 *
 * <p> 1) Give the NQ a scoring method that will expand to the same results as the TQ,
 * i.e. nq.AddScoringMethod(TQ) ... which sucks! Wouldn't it be better to have the 
 * andquery figure that out?
 *
 * <p> 2) Give the AQ an initial (DEFAULT) scoring method, i.e. aq.Add(q, DEFAULT_SCORING_METHOD)
 * 
 * <p> 3) Give the AQ a user supplied  scoring method that will return the same results as the TQ
 * i.e. aq.Add(tq, TFIDF)
 *
 * <p> 4) A method that allows a new scoring method to be named based on an existing scoring method
 * i.e. tq.NameScoringMethod(tq, "Cheese Search");
 * i.e. aq.Add(nq, "Cheese Search");
 *
 * @see OpenSearchConstants .
 * @see ISearchBooleanQuery
 */
public interface ISearchQuery
{
   /// <summary>
   /// A query's scoring method codes are the _METHOD constants in OpenSearchConstants.
   /// </summary>
   void Free();

   // THE PUBLIC INTERFACE

   /** Is the query string for this query.
    */
   string GetQueryString();

   /** This commands the query to "overwrite" any previously assigned weights
    * and to apply the provided weight.  If no weight is supplied, then a default
    * weight is used which is overridden by the search server should no weight be 
    * provided.  This does not affect existing AddScoringMethod weights, and is 
    * unaffected by those weights, occuring only AFTER the other weights have been
    * applied.
    */
   void SetWeight(float weight);

  /** Set the scoring method for a query. For boolean queries, only valid scoring
   * methods are default, bool_count and log bool count. For non boolean queries
   * the scoring methods are used to override the default scoring that the query
   * operator performs. For example, TF_SCORING would set a query to return query
   * results scored by just the term frequency of the terms in the query.
   */
   void SetScoringMethod(int scoringMethod);

  /**
   * Set the ordering of a query.  The orderBy fieldname must be a 
   * agr fast or numeric field. 
   * <p>
   * The caller is responsible for
   * making sure the query has restricted itself to documents which
   * have this field or that ordering won't be possible.
   */
   void SetOrderBy(string field, bool ascending);

  /** This is the same as setOrderBy(field, ascending), only it allows a user to
   * set a default value if any of the web pages does not have a value for this
   * field.  Be careful when using a string field, because a default score applies
   * to all languages, and that is normally not desired.
   */
   void SetOrderBy(string field, bool ascending, float defaultScore);

  /** Append the scoring method of another thingy to the current query.
  */
   void AddScoringMethod(int scoringMethod);

  /** Append the scoring method of another thingy to the current query and increase the
   * weight.
  */
   void AddScoringMethod(int scoringMethod, float weight);

  /** Append the scoring method of another thingy to the current query and increase the
   * weight.  If multiplied is supplied, then the scoring method will be a multiplier
   * applied to the resulting product of the aggregate scores.
  */
   void AddScoringMethod(int scoringMethod, float weight, bool multiplied);

  /** Add a scoring method using a special field.  This scoring method will apply
   * the scoring method to the field specified, and return the resulting tf*idf
   * on that field.  
   */
   void AddScoringMethod(string field);

   /// <summary>
   /// Field scoring methods; defaultScore is used for documents that have no value in the field.
   /// </summary>
   void AddScoringMethod(string field, float weight);

   void AddScoringMethod(string field, float weight, float defaultScore);

   void AddScoringMethod(string field, float weight, float defaultScore, bool multiplied);
}             
}
