using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary> An OKJMXException indicates an error occurred while parsing a JMX file.</summary>
	public class  OKJMXException : OKException
	{
		/// <summary> Default constructor.  Framework for java. Creates a mostly
		/// uninitialized exception. In fact, the fields in the exception should NEVER be modified 
		/// using this constructor.  Only setting the fields to null is permitted. It exists 
		/// for use by JAX during XML and HTML parsing.</summary>
		/// <seealso cref="java.lang.Exception.Exception()"/>
		public OKJMXException() : base()
		{}

		/// <summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKJMXException(String error) : base(error)
		{}

		/// <summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKJMXException(Exception ex) : base(ex)
		{}
	}
}
