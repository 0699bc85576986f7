using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating that a native (.net) exception was thrown, but
	/// we weren't prepared to deal with it, so we cast it to our own XPBaseException
	/// and rethrow it.  Note that sometimes we get XPBaseExceptions back from calls to
	/// OK components (when they pcall a JNIfied OK class up through .net).  When this happens,
	/// we preserve the underlying exception as well as the standard error type issues that
	/// would be specified by a certain type of XPBaseException.</summary>
	public class  OKUnhandledNativeException : OKException
	{
		/// <summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKUnhandledNativeException() : base()
		{}

		/// <summary>Construct the exception with an error message and an exception object (with
		/// possibly more info about the error). </summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, RuntimeException)"/>
		public OKUnhandledNativeException(String errorMsg, Exception ex) : base(errorMsg, ex)
		{}

		/// <summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKUnhandledNativeException(String error) : base(error)
		{}

		/// <summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKUnhandledNativeException(Exception ex) : base(ex)
		{}
	}
}
