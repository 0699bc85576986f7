/*
 * Base for query syntax errors: the public constructor uses code -2147204313, while the protected
 * one lets subclasses supply their own code.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSSyntaxException:PTSException
	{				
		
		public PTSSyntaxException(System.Exception e, System.String message):base(e, message, -2147204313)
		{
		}
		
		protected PTSSyntaxException(System.Exception e, System.String message, int resultCode):base(e, message, resultCode)
		{
		}
	}
}
