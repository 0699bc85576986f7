namespace com.dalrilia.openkernel.search
{
/** Document Set
 * 
 * This is a collection of documents.  The real reason for this collection is to 
 * allow for bundling respones to queries (volume export, sort, kwic) and requests
 * (volume import, metadata import) and to allow us to implement an iterable
 * result set from a human service query.  In priciple documents in this 
 * collection can be co-mingled with documents from multiple repositories.  
 * In fact the client need not ever instatiate a document set.  When performing
 * an index operation the host service should pass in a lazily constructured 
 * ResultSetIterator, which defers downloading search results until they are 
 * actually needed.  This way result sets that exceed or approach the available
 * memory will not be an issue.
 *
 * Until we have a need to implement a complex easier to maintain a 1:1
 * correlation between search requests, responses, and their supporting
 * classes.
 */
public interface ISearchDocSet
{
   /// <summary>
   /// Documents are keyed by the id and type pair; adding the same pair again replaces the old
   /// document.
   /// </summary>
   void Free();

  /** Create an empty document and add it to this collection. Equallity is proceved
   * by comparing Document.getId() and Document.getType().
   * @return The newly created and added Document 
   */
   ISearchDoc Add(string id, string type);

   /** Remove a document from this collection.
    * @return true - The document was in the collection and it is now removed
    *          false - The document was not in the collection
    */
   bool Remove(string id, string type);

   /** Remove all documents from the collection.
    */
   void Clear();

   /** Is this document in the collection.
    * @return true - the document is in the collection
    */
   bool Contains(string id, string type);

  /** Get an iterator over all the documents in the collection.
   * @return An XPEnumerator of IDocuments.
   */
   com.dalrilia.openfoundation.util.IXPEnumerator GetEnumerator();

  /** How many Documents are in this collection.
   */
   int Size();

  /** Get the document with a specified id and type or null if it does not exist in the 
   * collection.
   */
   ISearchDoc Get(string id, string type);

  /** Get the score for a specified document.
   * @return score or -1 if none.
   */
   float GetScore(string id, string type);
}             
}
