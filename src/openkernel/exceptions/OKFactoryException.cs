using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating an error occurred while creating an object.</summary>
	public class OKFactoryException : OKException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKFactoryException() : base()
		{}

		
		///<summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKFactoryException(String error) : base(error)
		{}
		  
		
		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(Exception)"/>
		public OKFactoryException(Exception ex) : base(ex)
		{}

		///<summary>Construct the exception with an error message and an exception.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKFactoryException(String error, Exception ex) : base(error, ex)
		{}
	}
}
