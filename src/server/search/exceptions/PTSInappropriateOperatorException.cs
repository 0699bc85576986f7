/*
 * Syntax error for an inappropriate operator, reported under the general syntax code -2147204313.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSInappropriateOperatorException:PTSSyntaxException
	{
		
		public PTSInappropriateOperatorException(System.Exception e, System.String message):base(e, message, -2147204313)
		{
		}
	}
}
