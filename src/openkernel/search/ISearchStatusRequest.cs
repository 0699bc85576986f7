namespace com.dalrilia.openkernel.search
{
/// <summary>
/// Status applies only to the node this connection reaches.
/// </summary>
public interface ISearchStatusRequest
{
   void Free();

   /** Execute the request.  Nothing can be queried after this call
    */
   ISearchStatusResponse Execute();
}             
}
