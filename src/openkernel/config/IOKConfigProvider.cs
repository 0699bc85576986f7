using System;

namespace com.dalrilia.openkernel.config
{
	/// <summary> The provider interface describing the actual persistence mechanism.</summary>
	public interface IOKConfigProvider
	{
		/// <summary> This function will populate the given config object with the
		/// data from the source URI.
		/// </summary>
		/// <param name="config">is the IOKConfig object that needs to be loaded
		/// </param>
		/// <param name="sRoot">is the full URI for the source
		/// </param>
		void  load(IOKConfig config, System.String sRoot);
		
		/// <summary> This method persists the config object at the source URI</summary>
		/// <param name="config">is the IOKConfig object that needs to be saved
		/// </param>
		/// <param name="sRoot">is the full URI for the source
		/// </param>
		void  save(IOKConfig config, System.String sRoot);
	}
}
