using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating that a method must be overridden.</summary> 
	public class  OKMustBeOverriddenException : OKException
	{
		/// <summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKMustBeOverriddenException() : base()
		{}

		/// <summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKMustBeOverriddenException(String error) : base(error)
		{}

		/// <summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKMustBeOverriddenException(Exception ex)  : base(ex)
		{}
	}
}
