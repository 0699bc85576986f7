/*
 * Holds an IPv4 address and port, formatting them once in the constructor as dotted decimal text
 * and a port string; ToString joins the two with a colon. Equality and the hash code both come
 * from that text. So two instances with the same four byte values and port are equal and hash
 * alike, even when they hold different arrays.
 */
using System;
using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
namespace com.dalrilia.openkernel.http
{
	public class OKIPAddress
	{
		private byte[] _byteAddress;
		private System.String _strAddress;
		private int _siPort;
		private System.String _strPort;


		public OKIPAddress(byte[] byteAddress, int siPort)
		{
			_byteAddress = byteAddress;
			_siPort = siPort;

			XPStringBuilder buf = new XPStringBuilder();
			// Only the first four bytes are read; a shorter array throws IndexOutOfRangeException.
			for (int i = 0; i < 4; i++)
			{
				if (i > 0)
				{
					buf.Append('.');
				}
				
				int iAddressInt = ((_byteAddress[i] >= 0)?_byteAddress[i]:(256 + _byteAddress[i]));
				buf.Append("" + iAddressInt);
			}
			_strAddress = buf.ToString();
			_strPort = "" + siPort;
		}

		
		public virtual byte[] GetAddress()
		{
			return (byte[]) _byteAddress;
		}
		
		public virtual int GetPort()
		{
			return _siPort;
		}
		
		public override System.String ToString()
		{
			return _strAddress + ":" + _strPort;
		}
		
		public virtual bool Equals(OKIPAddress addr)
		{
			if (addr == null)
				return false;
			else
				return XPStringUtility.EqualsIgnoreCase(this.ToString(), addr.ToString());
		}
		
		public override bool Equals(System.Object obj)
		{
			return Equals(obj as OKIPAddress);
		}
		
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}
	}
}
