/*
 * Search exception for incompatible restrictions, built from a message alone with the fixed code
 * -2147467259.
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSIncompatibleRestrictionException:PTSException
	{
		
		public PTSIncompatibleRestrictionException(System.String message):base(message, -2147467259)
		{
		}
	}
}
