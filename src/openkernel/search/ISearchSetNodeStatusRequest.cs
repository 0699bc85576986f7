namespace com.dalrilia.openkernel.search
{
/// <summary>
/// Nothing on the request can be changed once Execute has been called.
/// </summary>
public interface ISearchSetNodeStatusRequest
{
   void Free();

   /** Execute the request.  Nothing can be changed after this call
    */
   ISearchSetNodeStatusResponse Execute();
}             
}
