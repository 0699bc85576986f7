using IOKIPAddress						= com.dalrilia.openkernel.http.OKIPAddress						;

namespace com.dalrilia.openkernel.impl.openhttp.interfaces
{
	/// <summary>
	/// An interface to notify when there is a successful connection or a new socket
	/// needs to be made.  Intended to be able to record down status of connection and
	/// load balance between IPs
	/// </summary>

	public interface IOKIPLoadBalancer
	{
		/// <summary> For an IP address and a list of possible IP addresses that
		/// it may return, return a load balanced one.
		/// 
		/// </summary>
		/// <param name="ips"> an array of IP addresses
		/// </param>
		/// <param name="preferred"> the maybe null preferred IP that you want to return.
		/// </param>

		IOKIPAddress GetLoadBalancedIP(IOKIPAddress[] ips, IOKIPAddress preferred);

		/// <summary> Return a load balanced IP address from the range using some 
		/// unspecified criteria - this is the same as calling with a null
		/// preferred value.
		/// </summary>

		IOKIPAddress GetLoadBalancedIP(IOKIPAddress[] ips);

		/// <summary>
		/// use these values to guage the status of where you're connecting.
		/// 
		/// down will only be useful for future connections, and not for 
		/// ones in progress, since there is no way to guarantee that 
		/// a server is not going to become unavailable out from under
		/// you.
		/// </summary>

		bool MarkIPAsDOWN(IOKIPAddress ip);

		bool MarkIPAsUP(IOKIPAddress ip);

		/// <summary>
		/// the weight of an IP address can be set and read to register
		/// its performance.
		/// </summary>

		bool SetIPWeight(IOKIPAddress ip, long lWeight);

		long GetIPWeight(IOKIPAddress ip);

		/// <summary>
		///  We can also store how many connections are currently happening to an 
		///  IP address.
		/// </summary>

		long IncrementUsage(IOKIPAddress ip);

		long DecrementUsage(IOKIPAddress ip);

		/// <summary>
		/// if we don't want to change the weight, but want statistics info
		/// on how many times an IP Address had a problem...
		/// 
		/// returns the number of failures so far. (inclusive).
		/// </summary>

		long RegisterFailure(IOKIPAddress ip);

		/// <summary>
		/// reset the failures for the server!
		/// </summary>
		void ResetFailures(IOKIPAddress ip);
	}
}
