using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>  An OKJMXConfigException indicates an error occurred while parsing a JMX file.</summary>
	public class  OKJMXConfigException : OKJMXException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKJMXConfigException() : base()
		{}

		///<summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKJMXConfigException(String error) : base(error)
		{}

		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKJMXConfigException(Exception ex) : base(ex)
		{}
	}
}
