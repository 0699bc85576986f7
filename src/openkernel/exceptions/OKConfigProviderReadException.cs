using System;
using com.dalrilia.openfoundation.util;


namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An OKConfigProviderReadException indicates an error reading the provider configuration.</summary>
	public class OKConfigProviderReadException : OKConfigException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKConfigProviderReadException() : base() {}

		///<summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKConfigProviderReadException(string error) : base(error) {}

		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKConfigProviderReadException(Exception ex) : base(ex) {}

		///<summary>Construct the exception with an error message and an exception.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKConfigProviderReadException(string error, Exception ex) : base(error, ex) {}
	} 
} 
