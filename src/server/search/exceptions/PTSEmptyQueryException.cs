/*
 * Syntax error for an empty query, with its own code -2147204320 instead of the general syntax
 * code.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSEmptyQueryException:PTSSyntaxException
	{
		
		public PTSEmptyQueryException(System.Exception e, System.String message):base(e, message, -2147204320)
		{
		}
	}
}
