using System;
using System.Runtime.InteropServices;

namespace com.dalrilia.openkernel.exceptions
{
	
	
	/// <summary> Base checked exception class for OpenKernel.
	/// </summary>
	[ComVisible(false)]
	public class OKException : com.dalrilia.openfoundation.util.XPException
	{
		/// <summary> This constructor is useful for when there is no error
		/// message or informational object, which is unusual.
		/// </summary>
		
		public OKException()
		{
		}
		
		/// <summary> This constructor is for cases where there is no
		/// exception whose message is to be wrapped, only a new one
		/// being created.  For example, if there is an error in the
		/// OpenKernel system where there is no exception already,
		/// this would be used for throwing a new exception to indicate
		/// the problem.
		/// 
		/// </summary>
		/// <param name="error">a descriptive String
		/// </param>
		public OKException(System.String error):base(error)
		{
		}
		
		/// <summary> Variant of constructor for cases where there is an
		/// already existing exception and the goal is to catch it,
		/// and wrap a subsystem-specific exception around it.
		/// 
		/// </summary>
		/// <param name="ex">the exception to wrap
		/// </param>
		public OKException(System.Exception ex):base(ex)
		{
		}

		/// <summary>
		/// A descriptive message together with the exception being wrapped.
		/// </summary>
		public OKException(System.String error, System.Exception ex):base(error, ex)
		{
		}
	}
}
