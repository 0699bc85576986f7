namespace com.dalrilia.openkernel.exceptions
{
/** 
 * This exception is thrown when we are told not to index a document,
 * instead of silently throwing away the document.
 */
public class OpenSearchDoNotIndexException : OpenSearchException
{
  /**
   * Constructs an OpenSearchDoNotIndexException with the specified detail message.
   *
   * @param mesg the detailed message.
   */
   public OpenSearchDoNotIndexException(string mesg) : base(mesg)
   {
   }
}
}
