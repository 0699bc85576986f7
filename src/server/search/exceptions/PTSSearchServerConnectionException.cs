/*
 * Search exception for a failed search server connection, coded -2147204312, which passes the
 * given inner exception on to the base.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSSearchServerConnectionException:PTSException
	{
		
		public PTSSearchServerConnectionException(System.Exception e, System.String message):base(e, message, -2147204312)
		{
		}
	}
}
