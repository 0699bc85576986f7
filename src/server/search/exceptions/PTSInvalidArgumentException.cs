/*
 * Search exception for a bad argument; both constructors use code -2147024809, one with and one
 * without an inner exception.
 */
using System;
using com.dalrilia.openfoundation;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSInvalidArgumentException:PTSException
	{
		
		public PTSInvalidArgumentException(System.String message):base(message, -2147024809)
		{
		}
		
		public PTSInvalidArgumentException(System.Exception e, System.String message):base(e, message, -2147024809)
		{
		}
	}
}
