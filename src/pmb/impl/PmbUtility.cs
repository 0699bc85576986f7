using System;

namespace com.dalrilia.pmb.impl
{
	
	/// <summary> 
	/// PmbUtility utility class
	/// </summary>
	public class PmbUtility
	{
		/// <summary>
		/// Returns defaultValue when parsing fails and prints the stack trace to the console.
		/// </summary>
		internal static int parseInt(System.String str, int defaultValue)
		{
			int ret = defaultValue;
			try
			{
				ret = Int32.Parse(str);
			}
			catch (System.Exception e)
			{
				System.Console.Out.WriteLine(e.StackTrace);
			}
			return ret;
		}
		
		internal const int PMB_PORT = 31313;
		
		/// <summary> 
		/// <CODE>getEnvPort</CODE> searches for a OS environment variable called
		/// PT_PMB_PORT. This is the UDP/TCP port that all PMB machines should use, and
		/// could possibly be redundant.
		/// </summary>
		internal static int GetEnvPort()
		{
			try
			{
				// A missing or non-numeric variable falls back to PMB_PORT (31313).
				string pmb_port_string = System.Environment.GetEnvironmentVariable("PT_PMB_PORT");
				return Int32.Parse(pmb_port_string);
			}
			catch
			{
				return PMB_PORT;
			}
		}
		
		/// <summary> Stores Name records for hosts
		/// 
		/// </summary>
		internal static System.Collections.Hashtable m_sAddrMap = new System.Collections.Hashtable();
		/// <summary>
		/// Guards m_sAddrMap: many lookups can read it together, and only the cache update needs
		/// exclusive access.
		/// </summary>
		internal static System.Threading.ReaderWriterLock m_sMapLock = new System.Threading.ReaderWriterLock();
		
		/// <summary> 
		/// <CODE>resolve</CODE> does a DNS lookup on the specified machine, and if it succeeds in
		/// finding a valid IP 
		/// </summary>
		
		internal static PmbIPAddress Resolve(System.String host)
		{
			// if the host is infact an address already, the the Host should not contain an '@'!!!			
			if (host.IndexOf('@') != - 1)
				return null;

			NameRecord nr = null;
			// map the string to an ipaddress by doing a name lookup
			try
			{
				// If the lock is not obtained within 30 s, ApplicationException is thrown; that
				// path does not release, because nothing is held, and the cache is skipped.
				m_sMapLock.AcquireReaderLock(30000);
				nr = (NameRecord) m_sAddrMap[host];
				m_sMapLock.ReleaseReaderLock();
			}
			catch (System.ApplicationException e)
			{
				e.ToString();
			}
			catch (System.Exception e)
			{
				e.ToString();
				m_sMapLock.ReleaseReaderLock();
			}
			
			// Cache entries are reused for 5 minutes. A failed lookup is cached with a null
			// address, so it also returns null for 5 minutes without a new DNS query.
			if (nr != null && (System.DateTime.Now - nr.timestamp).TotalMinutes < 5)
				return nr.addr;
			
			try
			{
				// A literal IP address is returned without being cached.
				return new PmbIPAddress(System.Net.IPAddress.Parse(host));
			}
			catch(System.Exception e)
			{
				e.ToString();
			}
			PmbIPAddress addr = null;
			nr = null;
			try
			{
				System.Net.IPHostEntry He = System.Net.Dns.GetHostByName(host);
				// Only the first resolved address is used.
				if (He.AddressList.Length > 0)
					addr = new PmbIPAddress(He.AddressList[0]);

			}
			catch (System.Exception e)
			{
				e.ToString();
			}
			nr = new NameRecord(addr);
			try
			{
				// The lookup result is stored even when it is null, so repeated failures do not
				// hit DNS again.
				m_sMapLock.AcquireWriterLock(30000);
				m_sAddrMap[host] = nr;
				m_sMapLock.ReleaseWriterLock();
			}
			catch (System.ApplicationException e)
			{
				e.ToString();
			}
			catch (System.Exception e)
			{
				e.ToString();
				m_sMapLock.ReleaseWriterLock();
			}
			return addr;
			
		}
	}

	internal class NameRecord
	{
		public PmbIPAddress addr;
		public System.DateTime timestamp;
		
		public NameRecord(PmbIPAddress a)
		{
			addr = a;
			timestamp = System.DateTime.Now;
		}
	}


	/// <summary> 
	/// pmb_message class
	/// </summary>
	public class pmb_message
	{
		internal System.String Sender;
		internal System.String Destination;
		internal byte[] Message;

		public pmb_message(byte[] msg, System.String sender, System.String dest)
		{
			Destination = dest;
			Sender = sender;
			Message = msg;
		}
		
		/// <summary> 
		/// <CODE>getDestinationName</CODE> returns a string that is the name
		/// of the machine that received this message.
		/// </summary>
		/// <returns> a string with the host name of this machine.
		/// </returns>
		public virtual System.String GetDestinationName()
		{
			return Destination;
		}
		
		/// <summary> 
		/// <CODE>getSenderName</CODE> returns a string that is the name
		/// of the machine that sent this message.
		/// </summary>
		/// <returns> a string with the host name of this machine.
		/// </returns>
		public virtual System.String GetSenderName()
		{
			return Sender;
		}
		
		/// <summary> 
		/// <CODE>getMessage</CODE> returns the message body of this
		/// PMB message.
		/// </summary>
		/// <returns> a byte array comprising the body of this message.
		/// </returns>
		public virtual byte[] GetMessage()
		{
			return Message;
		}
	}
}
