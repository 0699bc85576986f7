/*
 * Names a connection target by an IP address and port plus a destination host and port, and serves
 * as the hashtable key in the connection cache. Its text form joins the four values with colons.
 * It is built once and reused, which holds because the fields never change after construction.
 * Equality and hashing both use that text without regard to case, so endpoints differing only in
 * host case are equal and hash alike. Any object whose ToString matches also compares equal.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTIPEndPoint : PTOpenHttpBaseObject
	{
		private OKIPAddress _ipAddr;
		private int			_port;
		private String		_destinationHost;
		private int			_destinationPort;

		private String		_str;

		public PTIPEndPoint(PTOpenHttpService service, OKIPAddress ipAddr, int port, String destHost, int destPort) : base(service)
		{
			_ipAddr = ipAddr;
			_port = port;
			_destinationHost = destHost;
			_destinationPort = destPort;
		}

		public override String ToString()
		{
			if(_str == null)
			{
				XPStringBuilder sb = new XPStringBuilder(_ipAddr.ToString());
				sb.Append(':');
				sb.Append(_port);
				sb.Append(':');
				sb.Append(_destinationHost);
				sb.Append(':');
				sb.Append(_destinationPort);
				_str = sb.ToString();
			}

			return _str;
		}

		public override bool Equals(Object addr) 
		{
			if(addr == null) 
				return false;
			else
				return XPStringUtility.EqualsIgnoreCase(this.ToString(), addr.ToString());
		}

		public override int GetHashCode() 
		{
			return (ToString().ToUpperInvariant().GetHashCode());
		}
	}
}
