namespace com.dalrilia.openkernel.search
{
/// <summary>
/// Nothing on the request can be changed once Execute has been called.
/// </summary>
public interface ISearchClusterStatusRequest
{
  void Free();

  /**
   *  Execute the request.  Nothing can be changed after this call
   */
  ISearchClusterStatusResponse Execute();
}             
}
