namespace com.dalrilia.openkernel.search
{

/// <summary>
/// A ping returns nothing; an exception is the only sign that something is wrong.
/// </summary>
public interface ISearchPingRequest
{
  /**
   * Upon Free it is not safe for the caller to attempt to use the allocated
   * memory any further.
   */
  void Free();

  /**
   * Sends a simple request to the server, just to see if it's alive.
   * If there is a problem reaching the server, or if it does not respond
   * to the request, then an exception will be thrown.  Otherwise, it is assumed
   * that the server is running.
   * @throws OpenSearchException
   */
  void Execute();
}
}
