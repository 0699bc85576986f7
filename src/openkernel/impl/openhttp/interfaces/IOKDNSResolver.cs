using IOKIPAddress						= com.dalrilia.openkernel.http.OKIPAddress						;

namespace com.dalrilia.openkernel.impl.openhttp.interfaces
{
	/// <summary>
	/// This interface can be implemented for the cases
	/// that you want to simply handle yourself with respect to what names
	/// you give you IP addresses for.
	/// </summary> 

	public interface IOKDNSResolver
	{
		/// <summary>
		/// This method is supposed to return all IP addresses
		/// that a given hostname can resolve to, with no other processing. 
		/// It should not, in other words, cache names.
		/// </summary> 

		IOKIPAddress[] GetIPAddresses(string strHostname);
	}
}
