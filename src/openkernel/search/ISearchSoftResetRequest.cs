namespace com.dalrilia.openkernel.search
{
/// <summary>
/// Nothing on the request can be queried once Execute has been called.
/// </summary>
public interface ISearchSoftResetRequest
{
   void Free();

   /** Execute the request.  Nothing can be queried after this call
    */
   ISearchSoftResetResponse Execute();
}             
}
