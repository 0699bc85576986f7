using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating that we tried to used a Counter that wasn't initialized
	/// or lazily initialized.</summary>
	public class OKCounterInitException : OKException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKCounterInitException() : base()
		{}

		///<summary>Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKCounterInitException(String error) : base(error)
		{}
		/// <summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKCounterInitException(Exception ex)  : base(ex)
		{}
	}
}
