using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating that a method is invoked in the wrong situation.</summary>
	public class  OKInvalidMethodCallException : OKException
	{
		/// <summary>Blank constructor.</summary>
		/// <seealso cref="java.lang.Exception.Exception()"/>
		public OKInvalidMethodCallException() : base()
		{}

		/// <summary>Construct the exception with a message.</summary>
		/// <seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKInvalidMethodCallException(String error) : base(error)
		{}

		/// <summary>Construct the exception with an exception.</summary>
		/// <seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKInvalidMethodCallException(Exception ex)  : base(ex)
		{}
	}
}
