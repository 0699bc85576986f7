using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.exceptions;
namespace com.dalrilia.openkernel.exceptions
{
	/// <summary>
	/// OKConfigItemNotFoundException.
	/// </summary>
    [ComVisible(false)]
    public class OKConfigItemNotFoundException:OKConfigException
	{
		/// <summary>
		/// Default constructor with no arguments
		/// </summary>
        public OKConfigItemNotFoundException():base()
		{
		}
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="error">a descriptive error message object</param>
        public OKConfigItemNotFoundException(System.String error):base(error)
		{
		}
		
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="ex">a descriptive error message object</param>
        public OKConfigItemNotFoundException(System.Exception ex):base(ex)
		{
		}
	}
}
