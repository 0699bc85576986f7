using System;

namespace com.dalrilia.openkernel.config
{
	/// <summary> A COM interface to represent mapped persistence objects for the OpenKernel
	/// IOKConfigProvider</summary>
	public interface IOKMappedPersistence
	{
		
		// getters
		System.String getSource();
		
		// setters
		void  setSource(System.String sURI);
		
		/// <summary> Sets the "source" to the default for objects that implement this interface.</summary>
		void  setSourceToDefault();
		
		/// <summary>
		/// True when the source is the default rather than an explicit URI.
		/// </summary>
		bool getUseDefaultSource();
		
		void  setPersist(bool bPerist);
		
		bool getPersist();
		
		System.String getName();
		
		/// <summary>
		/// Tells contexts from components.
		/// </summary>
		bool isContext();
	}
}
