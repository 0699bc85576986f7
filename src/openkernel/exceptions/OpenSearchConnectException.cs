using System;

namespace com.dalrilia.openkernel.exceptions
{
/// <summary>
/// Raised when the client cannot reach the server; it is an IO failure, so a catch of
/// OpenSearchIOException also takes it.
/// </summary>
public class OpenSearchConnectException : OpenSearchIOException
{
   /**
   * Constructs an OpenSearchConnectException with no specified detail message.
   */
   public OpenSearchConnectException() 
   {
   }

   /**
   * Constructs an OpenSearchConnectException with the specified detail message.
   *
   * @param error the detailed message.
   */
   public OpenSearchConnectException(string error) : base(error)
   {
   }

   /**
   * Constructs a new OpenSearchConnectException by wrapping an existing Exception 
   * (called chained Exception).
   *
   * @param ex System.Exception.
   */
   public OpenSearchConnectException(Exception ex) : base(ex)
   {
   }
   /**
   * Constructs a new OpenSearchConnectException by wrapping an existing Exception (called chained Exception)
   * and assigns a string to describe this exception.
   *
   * @param error the detailed message.
   * @param ex System.Exception.
   */
   public OpenSearchConnectException(string error, Exception ex) : base(error, ex)
   {
   }   
}
}
