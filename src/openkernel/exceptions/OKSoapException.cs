using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An OKSoapException indicates an error occurred while marshalling or unmarshalling 
	/// SOAP data.</summary>
	public class  OKSoapException : OKException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKSoapException() : base()
		{}

		/// <summary>Construct the exception with an error message and an exception object (with
		/// possibly more info about the error). </summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, RuntimeException)"/>
		public OKSoapException(String errorMsg, Exception ex) : base(errorMsg, ex) 
		{}

		///<summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKSoapException(String error) : base(error)
		{}

		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKSoapException(Exception ex) : base(ex)
		{}
	} 
} 
