/*
 * The result of index and mapping requests: a transaction ID, plus a searchability check that
 * takes a connection and a timeout.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchIndexResponse
{
   void Free();

   string GetRequestType();

   int GetNumDocuments();

   ISearchTransactionID GetTransactionID();

   bool isSearchable(ISearchConnection con, int timeoutSeconds);
}             
}
