namespace com.dalrilia.openkernel.exceptions
{
/**
 * This class allows there to be a more specific exception that indicates
 * that the search server rejected the search request.
 *
 * This can occur when the server has too many pending requests and
 * it wants to tell the client that it cannot accept the request.
 *
 * This class can be caught by the user whenever a search query or request is made
 * so that they know the server has rejected the request.
*/

public class OpenSearchRequestRejectedException : OpenSearchRequestException
{
  /**
   * This constructor will accept a message.
   * @param mesg A description of the cause of the exception.
   */
   public OpenSearchRequestRejectedException(string mesg) : base(mesg, null)
   {
   }
}
}
