namespace com.dalrilia.openkernel.search
{
/** 
 * A purge request is used to signal to the search cluster
 * that all index data should be cleared.  All of the options related
 * to purges will be set here, but a response object must be obtained
 * (warning that this will remove any data) in order to signal to 
 * the cluster that a purge is desired.
 */
public interface ISearchPurgeRequest
{
   /// <summary>
   /// Execute clears all index data in the cluster, and it cannot be undone.
   /// </summary>
   void Free();

   /** 
    * Execute the request.  Nothing can be changed after this call
    */
   ISearchPurgeResponse Execute();
}             
}
