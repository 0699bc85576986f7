/*
 * Syntax error for an unsupported wildcard, passing its own code -2147204319 through the protected
 * base constructor.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSUnsupportedWildcardException:PTSSyntaxException
	{
		
		public PTSUnsupportedWildcardException(System.Exception e, System.String message):base(e, message, -2147204319)
		{
		}
	}
}
