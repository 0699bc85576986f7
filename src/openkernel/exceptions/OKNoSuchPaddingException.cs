using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{

	/// <summary> This exception indicates the requested padding mechanism is not available
	/// in the environment or it does not exist.
	/// </summary>
	public class  OKNoSuchPaddingException : OKCryptoException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKNoSuchPaddingException() : base()
		{}

		///<summary> Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKNoSuchPaddingException(String error) : base(error)
		{}

		/// Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKNoSuchPaddingException(Exception ex) : base(ex)
		{}

		/// <summary>Construct the exception with a message and an exception.</summary>
		/// <seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, Exception)"/>
		public OKNoSuchPaddingException(String error, Exception ex) : base(error, ex)
		{}
	} 
} 
