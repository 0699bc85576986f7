using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.exceptions;
namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>
	/// OKCongigException.
	/// </summary>
	[ComVisible(false)]
	public class OKConfigException:OKException
	{
		/// <summary>
		/// Default constructor with no arguments
		/// </summary>
		public OKConfigException():base()
		{
		}
		
		/// <summary>
		/// config system exception.
        /// </summary>
        /// <param name="error">a descriptive error message object</param>
		public OKConfigException(System.String error):base(error)
		{
		}
		
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="ex">a descriptive error message object</param>
		public OKConfigException(System.Exception ex):base(ex)
		{
		}

		/// <summary>
		/// A message together with a wrapped cause.
		/// </summary>
		public OKConfigException(System.String error, System.Exception ex):base(error, ex)
		{
		}
	}
}
