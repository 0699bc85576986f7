/*
 * Uses code -2147467259; the field name goes into the message, so "title" gives "No value was
 * found for field title in this result".
 */
using System;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.search.exceptions
{
	
	public class PTSNoFieldValueException:PTSException
	{
		
		public PTSNoFieldValueException(System.String fieldname):base("No value was found for field " + fieldname + " in this result", -2147467259)
		{
		}
	}
}
