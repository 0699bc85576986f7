/*
 * Syntax error for a query that ends in an operator, using the general syntax code -2147204313.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSEndsInOperatorException:PTSSyntaxException
	{
		
		public PTSEndsInOperatorException(System.Exception e, System.String message):base(e, message, -2147204313)
		{
		}
	}
}
