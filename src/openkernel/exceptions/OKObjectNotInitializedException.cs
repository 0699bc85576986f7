using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating that an object has not been initialized.</summary>
	public class  OKObjectNotInitializedException : OKException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKObjectNotInitializedException() : base()
		{}

		///<summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKObjectNotInitializedException(String error) : base(error)
		{}
	
		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKObjectNotInitializedException(Exception ex)  : base(ex)
		{}
	}
}
