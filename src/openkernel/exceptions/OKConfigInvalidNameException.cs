using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.exceptions;

using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.exceptions
{
	
	/// <summary>
    /// OKConfigInvalidNameException.
	/// </summary>
	[ComVisible(false)]
    public class OKConfigInvalidNameException:OKConfigException
	{
		/// <summary>
		/// Default constructor with no arguments
		/// </summary>
        public OKConfigInvalidNameException():base()
		{
		}
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="error">a descriptive error message object</param>
        public OKConfigInvalidNameException(System.String error):base(error)
		{
		}
		
		
		/// <summary>
		/// config system exception.
		/// </summary>
		/// <param name="ex">a descriptive error message object</param>
        public OKConfigInvalidNameException(System.Exception ex):base(ex)
		{
		}
	}
}
