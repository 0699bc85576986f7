/*
 * Search exception for an invalid search; both constructors use code -2147204347, and only one
 * takes an inner exception.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSInvalidSearchException:PTSException
	{
		
		public PTSInvalidSearchException(System.String message):base(message, -2147204347)
		{
		}
		
		public PTSInvalidSearchException(System.Exception e, System.String message):base(e, message, -2147204347)
		{
		}
	}
}
