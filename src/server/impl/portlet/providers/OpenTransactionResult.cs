namespace com.dalrilia.server.impl.portlet.providers
{
	/// <summary>
	/// This class models a closed set of types that is used for the enumeration
	/// of the different possible results of a transaction.
	/// </summary>
	public class OpenTransactionResult
	{
		/// <summary>
		/// Value that indicates a successful result.
		/// </summary>
		public const int RESULT_CODE_OK = 0;

		/// <summary>
		/// Value that indicates an error during the transaction.
		/// </summary>
		public const int RESULT_CODE_ERROR = 1;

		/// <summary>
		/// Value that indicates a timeout during the transaction.
		/// </summary>
		public const int RESULT_CODE_TIMEOUT = 2;

		/// <summary>
		/// Value that indicates that the result is not defined.
		/// </summary>
		public const int RESULT_CODE_UNDEF = 3;

		/// <summary>
		/// Constant to represent a successful result.
		/// </summary>
		public static readonly OpenTransactionResult OK = new OpenTransactionResult(RESULT_CODE_OK, "OK");

		/// <summary>
		/// Constant to represent an error during the transaction.
		/// </summary>
		public static readonly OpenTransactionResult ERROR = new OpenTransactionResult(RESULT_CODE_ERROR, "Error");

		/// <summary>
		/// Constant to represent a timeout during the transaction.
		/// </summary>
		public static readonly OpenTransactionResult TIMEOUT = new OpenTransactionResult(RESULT_CODE_TIMEOUT, "Timeout");

		/// <summary>
		/// Constant to represent an undefined result.
		/// </summary>
		public static readonly OpenTransactionResult UNDEFINED = new OpenTransactionResult(RESULT_CODE_UNDEF, "Undefined");

		/// <summary>
		/// Instances exist only as the four static fields because the constructor is private, so
		/// comparing by reference matches comparing by code.
		/// </summary>
		private string m_Name;
		private int m_ResultCode;

		private OpenTransactionResult(int resultCode, string name) 
		{
			m_Name = name;
			m_ResultCode = resultCode;
		}

		/// <summary>
		/// Gets the result code.
		/// </summary>
		public virtual int GetResultCode() 
		{
			return m_ResultCode;
		}
	}
}
