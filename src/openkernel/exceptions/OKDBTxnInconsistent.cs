using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating some kind of inconsistency in the use of a database transaction.
	/// Typically, this occurs if a transaction is not committed or rolled back.</summary>
	public class OKDBTxnInconsistent : OKSQLException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKDBTxnInconsistent() : base()
		{}

		///<summary>Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(string)"/>
		public OKDBTxnInconsistent(string error) : base(error)
		{}

		///<summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKDBTxnInconsistent(Exception ex) : base(ex)
		{}
	}
}
