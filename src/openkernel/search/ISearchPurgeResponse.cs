namespace com.dalrilia.openkernel.search
{
/** 
 * Response object that is returned from a purge request.
 */
public interface ISearchPurgeResponse
{
   /// <summary>
   /// Read ErrorMessage only when WasSuccessful returns false.
   /// </summary>
   void Free();

   /** Was the action taken by the purge request/response
    * a successful one?
    */
   bool WasSuccessful();

   /** Get the reason why the purge was posted unsuccessfully.
    */
   string ErrorMessage();
}             
}
