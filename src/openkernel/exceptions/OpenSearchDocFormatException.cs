namespace com.dalrilia.openkernel.exceptions
{
/// <summary>
/// Raised when a document's content does not fit the format the server expects.
/// </summary>
public class OpenSearchDocFormatException : OpenSearchException
{
   /**
   * Constructs an OpenSearchDocFormatException with no specified detail message.
   */
   public OpenSearchDocFormatException() 
   {
   }

   /**
   * Constructs an OpenSearchDocFormatException with the specified detail message.
   *
   * @param message the detailed message.
   */
   public OpenSearchDocFormatException(string message) : base(message)
   {
   }
}
}
