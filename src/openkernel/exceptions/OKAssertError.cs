using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.exceptions;
namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>
	/// OKAssertError class
	/// </summary>
	[ComVisible(false)]
	public class OKAssertError:OKException
	{
		/// <summary>
		/// Assertion error with no message.
		/// </summary>
		public OKAssertError():base()
		{
		}
		
		/// <summary>
		/// OpenKernel assertion error.
		/// </summary>
		/// <param name="error"></param>
		public OKAssertError(System.String error):base(error)
		{
		}
		
		
		/// <summary>
		/// OpenKernel exception.
		/// </summary>
		/// <param name="ex">a descriptive error message object</param>
		public OKAssertError(System.Exception ex):base(ex)
		{
		}
	}
}
