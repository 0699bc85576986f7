using System;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;

namespace com.dalrilia.pmb
{

	/// <summary> 
	/// PmbService implements the IOKPmbService interface, so that PMB can be managed
	/// by the Kernel runtime.
	/// </summary>
	public class PmbService:IOKPmbService
	{
		/// <summary> 
		/// <CODE>init</CODE> implements initialization as an Okkernel service.
		/// </summary>
		/// <param name="configComponent"> 
		/// </param>
		/// <seealso cref="IOKPmbApplication">
		/// 
		/// </seealso>

		public virtual void  init(IOKComponent configComponent)
		{
			  // There is no set-up to do here; wrapping it in try keeps failures as XPException,
			  // which is what the kernel expects.
			  try
				{
					// we do not even need to manage satellites.
					// satellites do this job.					
				}
			catch(System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

		/// <summary> 
		/// <CODE>init</CODE> specialized initialization function,
		/// without a component.
		/// </summary>
        /// <seealso cref="IOKPmbApplication">
		/// 
		/// </seealso>
		
		public virtual void  init()
		{
			try
			{
			}
			catch(System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

		/// <summary> 
		/// <CODE>createApplication</CODE> creates a IOKPmbApplication. This method is preferred
		/// method for creating a PmbApplication.
		/// </summary>
		/// <param name="strApplicationName">the PMB service name
		/// </param>
		/// <returns>The configured PMB Application object
		/// </returns>
		/// <seealso cref="IOKPmbApplication">
		/// 
		/// </seealso>
		public virtual IOKPmbApplication createApplication(System.String strApplicationName)
		{
			// Every call returns a new application for the given name.
			IOKPmbApplication pmbApp = new com.dalrilia.pmb.impl.PmbApplication(strApplicationName);
			return pmbApp;
		}
		
		/// <summary> 
		/// <CODE>getVersion</CODE> gets the PMB version information.
		/// </summary>
		/// <returns>Version Number
		/// </returns>
		/// <seealso cref="IOKPmbApplication">
		/// 
		/// </seealso>
		public virtual double getVersion()
		{
			// A fixed version number is reported.
			return 1.0;
		}

	}
}
