using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>
	/// This exception indicates that a particular cipher algorithm does not exist.
	/// </summary>
	public class  OKNoSuchAlgorithmException : OKCryptoException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKNoSuchAlgorithmException() : base () 
		{}

		/// Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKNoSuchAlgorithmException(String error) : base(error)
		{}

		/// Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKNoSuchAlgorithmException(Exception ex) : base(ex)
		{}

		/// <summary>Construct the exception with a message and an exception.</summary>
		/// <seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKNoSuchAlgorithmException(String error, Exception ex) : base(error, ex)
		{}
	} 
} 
