using System;

namespace com.dalrilia.openkernel.exceptions
{
/// <summary>
/// Base for failures in moving data to or from the server; connection and conversion failures
/// derive from it.
/// </summary>
public class OpenSearchIOException : OpenSearchException
{
   /**
    * Constructs an OpenSearchIOException with no specified detail message.
    */
   public OpenSearchIOException() 
   {
   }

   /**
    * Constructs an OpenSearchIOException with the specified detail message.
    *
    * @param error the detailed message.
    */
   public OpenSearchIOException(string error) : base(error)
   {
   }

   /**
    * Constructs a new OpenSearchIOException by wrapping an existing Exception (called chained Exception).
    *
    * @param ex System.Exception.
    */
   public OpenSearchIOException(Exception ex) : base(ex)
   {
   }
   /**
    * Constructs a new OpenSearchIOException by wrapping an existing Exception (called chained Exception)
    * and assigns a string to describe this exception.
    *
    * @param error the detailed message.
    * @param ex System.Exception.
    */
   public OpenSearchIOException(string error, Exception ex) : base(error, ex)
   {
   }   
}
}
