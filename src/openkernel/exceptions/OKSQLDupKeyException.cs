using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating that an error occurred while
	/// accessing the database. It is most likely a primary key violation
	/// or a foreign key constraint violation and it may or may not be rolled back.</summary>
	public class  OKSQLDupKeyException : OKSQLException
	{
		/// <summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKSQLDupKeyException() : base()
		{}

		/// <summary>Construct the exception with an error message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKSQLDupKeyException(String error) : base(error)
		{}

		/// <summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKSQLDupKeyException(Exception ex) : base(ex)
		{}

		/// <summary>Construct the exception with an exception and the (possibly modified) text of the query.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKSQLDupKeyException(Exception ex, String queryText) : base(ex, queryText) 
		{}

		/// <summary>Construct the exception with an exception, a txn id, and the (possibly modified) text of the query.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKSQLDupKeyException(Exception ex, int txnId, String queryText) : base(ex, txnId, queryText) 
		{}
	} 
} 
