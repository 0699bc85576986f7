using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary> This exception indicates one or more of the parameters for a cipher algorithm is invalid.  
	/// It may also indicate that one or more parameters cannot be passed to the algorithm.  For example, 
	/// if the algorithm does not support parameters, and this exception is thrown.
	/// </summary>
	public class  OKInvalidAlgorithmParameterException : OKCryptoException
	{
		/// <summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKInvalidAlgorithmParameterException() : base()
		{}

		/// Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKInvalidAlgorithmParameterException(String error) : base(error)
		{}

		/// Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKInvalidAlgorithmParameterException(Exception ex) : base(ex)
		{}

		/// <summary>Construct the exception with a message and an exception.</summary>
		/// <seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKInvalidAlgorithmParameterException(String error, Exception ex) : base(error, ex)
		{}
	} 
} 
