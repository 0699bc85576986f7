/*
 * An I/O search exception that also carries the array of documents that failed and the index
 * response. Its constructor is protected, so only derived classes create it. The getters hand back
 * the stored references.
 */
using com.dalrilia.openkernel.search;

namespace com.dalrilia.openkernel.exceptions
{
public class OpenSearchConvertException : OpenSearchIOException
{
   protected OpenSearchConvertException(string message, ISearchDoc[] failedDocs,
                                        ISearchIndexResponse indexResponse) : base(message)
   {
      // Only the array reference is kept, so later changes to the caller's array show through
      // GetFailedDocs.
      _failedDocs = failedDocs;
      _indexResponse = indexResponse;
   }
   
   public virtual ISearchDoc[] GetFailedDocs()
   {
      return _failedDocs;
   }
   
   public virtual ISearchIndexResponse GetIndexResponse()
   {
      return _indexResponse;
   }
   
   // internal
   
   protected ISearchDoc[] _failedDocs;
   
   protected ISearchIndexResponse _indexResponse = null;
}             
}
