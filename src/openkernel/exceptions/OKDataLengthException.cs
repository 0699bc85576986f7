using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{

	/// <summary>An OKDataLengthException indicates an error while encrypting or decrypting data.</summary>
	public class  OKDataLengthException : OKCryptoException
	{

		/// <summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKDataLengthException() : base() 
		{}

		/// Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKDataLengthException(String error) : base(error)
		{}

		/// Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKDataLengthException(Exception ex) : base(ex)
		{}

		/// Construct the exception with a message and an exception.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKDataLengthException(String error, Exception ex) : base(error, ex)
		{}
	} 
} 
