namespace com.dalrilia.openkernel.search
{
/// <summary>
/// Changes are only searchable after a checkpoint; the transaction id in the response shows when.
/// </summary>
public interface ISearchIndexRequest
{
  void Free();

  /** Add the given set of documents to the collection
   * This will cause an exception if any of the documents already
   * exits.
   * 
   * @return The response object for this request
   */
  ISearchIndexResponse Add(ISearchDocSet docset);

  /**
   * Update allows you to update your document search  indexes and metadata on 
   * <em> part </em> of the document, without having to resend the entire document.
   * For example, if a document has changed in only one language, then there is 
   * no need to reindex the document for the other languages that have not 
   * changed.
   *
   * <p> The resulting docset will not be available to clients until after the 
   * successful completion of a checkpoint operation:
   * @see SearchService#CreateCheckpointRequest
   *
   * <p>Prior to building your docset, you must initialize it with the proper document keys.
   * Once the docset is ready, the update operation can the be called.  This follows the same pattern as 
   * the delete and add operation as shown below:
   * <code><pre>
   * try {
   *
   * Initializing the docset:
   * ISearchDocSet _docUpdateSet = service.CreateDocSet();
   *
   * Building my documents (Doc-level and Field-level transaction is shown):
   * ISearchDoc doc1 = _docUpdateSet.Add("DocumentIDone", "DocumentType");
   * doc1.AddTokens("Meta1", "Value1"+" OR "+"Value2"+" OR "+"Value3");
   * doc1.SetInt32NumericField("age", 40);
   * 
   * ISearchDoc doc2 = _docUpdateSet.Add("DocumentIDtwo", "DocumentType");
   * doc2.AddTokens("Meta1", "Value1New");
   * doc2.AppendTokens("Meta1", "Value2New");
   *
   * The update operation (where con is the connection to the search server):
   * ISearchIndexRequest indexReq = service.CreateIndexRequest(conn);
   * ISearchIndexResponse updateResponse = indexReq.Update(docs);
   *    // make changes searchable
   * service.CreateCheckpointRequest(conn).Create();
   * }
   * catch(OpenSearchException e) {
   *      // handle the error -
   * }
   * </pre></code>
   *
   * @throws OpenSearchException - This will cause an exception if any other system error condition is detected (this signals a problem with
   * NOT the submitted request).
   */
  ISearchIndexResponse Update(ISearchDocSet docset);

  /** 
   * Update the metadata and/or tokens for the given documents, replacing existing 
   * metadata/tokens.  Documents in this document set which do not exist when this 
   * request is actually processed will be added as new documents.  This method blocks 
   * until the request is complete.  The returned ISearchIndexResponse object contains 
   * transaction id which can be used to check for when the new documents will be 
   * searchable.
   */
  ISearchIndexResponse UpdateAddAll(ISearchDocSet docset);

  /** 
   * Update the metadata and/or tokens for the given documents, replacing existing 
   * metadata/tokens.  Documents in this document set which do not exist when this
   * request is actually processed will be discarded.  This method blocks until 
   * the request is complete. The returned ISearchIndexResponse object contains
   * transaction id which can be used to check for when the new documents will be 
   * searchable.
   */
  ISearchIndexResponse UpdateExisting(ISearchDocSet docset);

  /** 
   * Delete the given documents from the the index.
   * 
   * @return The response object for this request
   */
  ISearchIndexResponse Delete(ISearchDocSet docset);

  /** 
   * Delete the documents matching the given query.  Only supports term
   * queries at this time.
   * 
   * @return The response object for this request
   */
  ISearchIndexResponse DeleteByQuery(ISearchQuery q);

  /**
   *  Profiles the given documents, creating profile objects with the user-
   *  specified profile query defined within.
   *
   *  NOTE: This API only provides partitional singleton support.  The returned
   *  ISearchProfileResponse object contains profile result entries corresponding
   *  to profile query clauses that are completely within the clauses of the ISearchProfileQuery
   *  object provided, and for which there exists a document belonging to this node.
   */
  ISearchProfileResponse ProfileExisting(ISearchDocSet docset, ISearchProfileQuery profileQuery);

  /** 
   * Specifies the number of seconds that this request should wait before timing
   * out.  The default value provided to this is defined in the configuration
   * file, however it can be overwritten using this method.
   */
  void SetTimeToWaitUntilCompleted(int seconds);

  /**
   * Returns the length of time that an operation can work before
   * timing out.
   */
  int GetTimeToWaitUntilCompleted();
}             
}
