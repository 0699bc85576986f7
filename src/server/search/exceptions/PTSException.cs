/*
 * Search-layer exception that adds no state; both constructors pass the message, code and optional
 * inner exception straight to PTException.
 */
using System;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSException:PTException
	{
		
		public PTSException(System.String message, int code):base(message, code)
		{
		}
		
		public PTSException(System.Exception e, System.String message, int code):base(e, message, code)
		{
		}
	}
}
