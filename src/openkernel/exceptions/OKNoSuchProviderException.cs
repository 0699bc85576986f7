using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>This exception indicates the requested crypto provider (OpenCrypto, RSA, etc) does not
	/// exist or it is not installed in the environment.
	/// </summary>
	public class  OKNoSuchProviderException : OKCryptoException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKNoSuchProviderException() : base ()
		{}

		/// Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKNoSuchProviderException(String error) : base(error)
		{}

		/// Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKNoSuchProviderException(Exception ex) : base(ex) 
		{}

		/// <summary>Construct the exception with a message and an exception.</summary>
		/// <seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKNoSuchProviderException(String error, Exception ex) : base(error, ex)
		{}
	} 
} 
