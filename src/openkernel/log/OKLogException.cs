using OKException = com.dalrilia.openkernel.exceptions.OKException;
namespace com.dalrilia.openkernel.log
{
	/// <summary>
	/// Base for logging errors; can wrap another exception.
	/// </summary>
	public class OKLogException : OKException
	{
		/// <summary> Default constructor
		/// 
		/// </summary>
		/// <param name="message">Exception message
		/// </param>
		public OKLogException(System.String message) : base(message)
		{
		}

		/// <summary> Copy constructor - wraps another exception
		/// 
		/// </summary>
		/// <param name="e">the throwable object to wrap
		/// </param>
		public OKLogException(System.Exception e) : base(e)
		{
		}
	}
}
