using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>This exception indicates that the cipher text passed to Decrypt has been corrupted.</summary>
	public class  OKInvalidCipherTextException : OKCryptoException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKInvalidCipherTextException() : base()
		{}

		/// Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKInvalidCipherTextException(String error) : base(error)
		{}

		/// Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKInvalidCipherTextException(Exception ex) : base(ex)
		{}

		/// <summary>Construct the exception with a message and an exception.</summary>
		/// <seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKInvalidCipherTextException(String error, Exception ex) : base(error, ex)
		{}
	} 
} 
