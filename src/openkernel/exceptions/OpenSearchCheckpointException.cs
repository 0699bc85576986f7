using System;

namespace com.dalrilia.openkernel.exceptions
{
/**
 * OpenSearchCheckpointException is the base class for all OpenSearch checkpoint exceptions.
*/

public class OpenSearchCheckpointException : OpenSearchException
{
   /**
   * This constructor takes a message and passes no chained exception.
   */
   public OpenSearchCheckpointException(string mesg) : this(mesg, null)
   {
   }
   /**
   * This constructor will accept a message and a base to the base exception.
   * @param mesg A description of the cause of the exception.
   * @param chainedException The exception that caused this to be thrown.
   */
   public OpenSearchCheckpointException(string mesg, Exception chainedException) : base(mesg,chainedException)
   {
   }
}
}
