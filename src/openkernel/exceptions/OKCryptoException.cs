using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An OKCryptoException indicates an error while encrypting or decrypting data.</summary>
	public class  OKCryptoException : OKException
	{
		///<summary>Blank constructor.</summary>
		/// <seealso cref="java.lang.Exception.Exception()"/>
		public OKCryptoException() : base()
		{}

		/// Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKCryptoException(String error) : base(error)
		{}

		/// Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKCryptoException(Exception ex)  : base(ex)
		{}

		/// <summary>Construct the exception with a message and an exception.</summary>
		/// <seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKCryptoException(String error, Exception ex) : base(error, ex)
		{}
	} 
} 
