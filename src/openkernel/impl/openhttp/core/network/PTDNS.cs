using System;
using System.Net;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.openkernel.impl.openhttp.interfaces;




namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	/// <summary>This DNS client uses the native DNS client that uses the underlying
	/// native DNS cache and performs lookup.
	/// </summary>
	public class PTDNS : PTOpenHttpBaseObject, IOKDNSResolver
	{
		public PTDNS(PTOpenHttpService service) : base(service)	{ }


		/// <param name="hostName">Could be either a host name or a dotted IP address. Port is embedded in the host name
		/// using a host:port syntax. e.g. localhost:8088.</param>
		public OKIPAddress[] GetIPAddresses(String hostName)
		{
			try
			{
				// The port is taken from the text after the only colon, e.g. "localhost:8088"
				// gives port 8088; a name with no colon or several colons, such as an IPv6
				// literal, is rejected.
				string[] hosts = hostName.Split(new char[]{':'});
				if (hosts.Length != 2) throw new Exception("Invalid host name (" + hostName+ "). Must be in 'host:port' form.." );
				IPHostEntry host = System.Net.Dns.GetHostByName(hosts[0]);
				IPAddress[] addr =host.AddressList;
				OKIPAddress[] res = new OKIPAddress[addr.Length];
				for (int i = 0;i<res.Length;i++)
				{
					// Every address resolved for the host gets the same port.
					res[i] = new OKIPAddress(addr[i].GetAddressBytes(),Int32.Parse(hosts[1]));
				}
				return res;
			}
			catch (System.Net.Sockets.SocketException e)
			{
				throw e;
			}
		}


		/// <summary>
		/// Only the first character of splitChar is used; an empty splitChar throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static String[] SplitString(String str, String splitChar)
		{
			return str.Split(new char[]{splitChar[0]});
		}

	}
}
