using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating a null name or value was passed to Config's set.  The Config
	/// system does not support null names or values.</summary>
	public class  OKConfigNullValueException : OKConfigException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKConfigNullValueException() : base()
		{}

		///<summary>Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKConfigNullValueException(String error) : base(error)
		{}

		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKConfigNullValueException(Exception ex) : base(ex)
		{} 
	} 
} 
