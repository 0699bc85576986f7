using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>An exception indicating that an error occurred while
	/// accessing the database.</summary>
	public class  OKSQLException : OKDBException
	{
		///<summary>Blank constructor.</summary>
		///<seealso cref="java.lang.Exception.Exception()"/>
		public OKSQLException() : base()
		{}
		 
		///<summary>Construct the exception with a message.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKSQLException(String error) : base(error)
		{}
		/// <summary>Construct the exception with an exception.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKSQLException(Exception ex) : base(ex)
		{}

		/// <summary>Construct the exception with an exception and the (possibly modified) text of the query.</summary>
		///<seealso cref="java.lang.Exception.Exception(Exception)"/>
		public OKSQLException(Exception ex, String queryText) : base("Exception: " + ex.Message + " SQL: '" + queryText + "'", ex)
		{}

		/// <summary>Construct the exception with an exception, txn id, and the (possibly modified) text of the query.</summary>
		///<seealso cref="com.dalrilia.openfoundation.util.XPBaseException.XPBaseException(String)"/>
		public OKSQLException(Exception ex, int txnId, String queryText) : base("Exception: " + ex.Message + ", Txn id: " + txnId + ", SQL: '" + queryText + "'", ex)
		{} 
	} 
} 
