using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating that a query was executed with a different
	/// number of binds parameters than were previously declared.  
	/// Typically, a Parameter was declared but value was not bound.</summary>
	public class  OKSQLBindParamInconsistent : OKSQLException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKSQLBindParamInconsistent() : base()
		{}

		///<summary>Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKSQLBindParamInconsistent(String error) : base(error)
		{}
		 
		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKSQLBindParamInconsistent(Exception ex) : base(ex)
		{}
	}
}
