using System;

namespace com.dalrilia.openkernel.exceptions
{
/// <summary>
/// Base of every exception raised by a failed search operation, so one catch of this type covers
/// all the others here.
/// </summary>
public class OpenSearchException : OKException
{
   /**
   * Constructs an OpenSearchException with no specified detail message.
   */
   public OpenSearchException() 
   {
   }

   /**
   * Constructs an OpenSearchException with the specified detail message.
   *
   * @param error the detailed message.
   */
   public OpenSearchException(string error) : base(error)
   {
   }

   /**
   * Constructs a new OpenSearchException by wrapping an existing Exception (called chained Exception).
   *
   * @param ex System.Exception.
   */
   public OpenSearchException(Exception ex) : base(ex)
   {
   }

   /**
   * Constructs a new OpenSearchException by wrapping an existing Exception (called chained Exception)
   * and assigns a string to describe this exception.
   *
   * @param error the detailed message.
   * @param ex System.Exception.
   */
   public OpenSearchException(string error, Exception ex) : base(error, ex)
   {
   }
}
}
