using System;
using com.dalrilia.server.search;
namespace com.dalrilia.server
{
	/// <summary>
	/// A query built by IPTSearchRequest and passed back to it to run.
	/// </summary>
	public interface IPTSearchQuery : IPTUnknown
	{
		/// <summary>
		/// Returns the underlying query as an untyped object.
		/// </summary>
		Object GetRFQuery();
		
		// REMARKS: Serves the purpose of SavedSearch, where we significantly
		// rely on the m_spConsolidatedFilter
		IPTFilter GetContentAsIPTFilter();

		// REMARKS: A convenient API for user to inspect the filter in the IPTSearchQuery 
		String GetContentAsString();
	}
}
