using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.exceptions;
namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>
	/// OKConfigIntegrityException.
	/// </summary>
	[ComVisible(false)]
    public class OKConfigIntegrityException:OKConfigException
	{
		/// <summary>
		/// Default constructor with no arguments
		/// </summary>
		public OKConfigIntegrityException():base()
		{
		}
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="error">a descriptive error message object</param>
        public OKConfigIntegrityException(System.String error):base(error)
		{
		}
		
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="ex">a descriptive error message object</param>
        public OKConfigIntegrityException(System.Exception ex):base(ex)
		{
		}
	}
}
