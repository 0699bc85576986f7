using System;

namespace com.dalrilia.openkernel.exceptions
{
/**
 * This class allows there to be a more generic exception than the 
 * requestrejected exception that may occur just from a bad request
 * (OKServerFatalException), not just from the search server itself
 * rejecting the request (OKRequestRejectedException).
 * 
 * If a request is rejected from a the search server, then this exception
 * should be thrown with whatever message was originally passed in the
 * OKRequestRejectedException.
 * 
 * This class is the base class for search request exceptions, which
 * are unrecoverable.
*/

public class OpenSearchRequestException : OpenSearchException
{
/**
 * This constructor takes a message and passes no chained exception.
 */
	public OpenSearchRequestException(string mesg) : this(mesg, null)
	{
	}
/**
 * This constructor will accept a message and a base to the base exception.
 * @param mesg A description of the cause of the exception.
 * @param chainedException The exception that caused this to be thrown.
 */
	public OpenSearchRequestException(string mesg, Exception chainedException) : base(mesg,chainedException)
	{
	}
}
}
