using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.exceptions;
namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>
	/// OKConfigIllegalAccessException.
	/// </summary>
	[ComVisible(false)]
	public class OKConfigIllegalAccessException:OKConfigException
	{
		/// <summary>
		/// Default constructor with no arguments
		/// </summary>
		public OKConfigIllegalAccessException():base()
		{
		}
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="error">a descriptive error message object</param>
        public OKConfigIllegalAccessException(System.String error):base(error)
		{
		}
		
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="ex">a descriptive error message object</param>
		public OKConfigIllegalAccessException(System.Exception ex):base(ex)
		{
		}
	}
}
