using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating an error with Counters.</summary>
	public class  OKCountersException : OKException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKCountersException() 
		  : base()
		{}

		///<summary>Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKCountersException(String error) 
		  : base(error)
		{}

		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKCountersException(Exception ex)  
		  : base(ex)
		{}
	}
}
