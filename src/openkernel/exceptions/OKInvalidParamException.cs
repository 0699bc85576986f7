using System;
using com.dalrilia.openfoundation.util;


namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating an invalid param was passed to an OpenKernel component.</summary> 
	public class  OKInvalidParamException : OKException
	{
		/// <summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKInvalidParamException() : base()
		{}

		/// <summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKInvalidParamException(String error) : base(error)
		{}

		/// <summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKInvalidParamException(Exception ex)  : base(ex)
		{}
	}
}
