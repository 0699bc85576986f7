using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating some problem with the database.  It is usually
	/// thrown by the OpenKernel's JDBC wrapper.</summary>
	public class  OKDBException : OKException
	{
		/// Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKDBException() : base ()
		{}

		/// <summary>Construct the exception with an error message and an exception object (with
		/// possibly more info about the error). </summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String, RuntimeException)"/>
		public OKDBException(String errorMsg, Exception ex) : base(errorMsg, ex)
		{  }

		/// <summary>Construct the exception with an error message</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKDBException(String error) : base(error) 
		{}

		/// <summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKDBException(Exception ex) : base(ex) 
		{}
	}
}
