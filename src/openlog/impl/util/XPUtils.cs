using System;
using com.dalrilia.openfoundation.io;

namespace com.dalrilia.openlog.impl.util
{
	public class XPUtils
	{

		// This function returns the current time.

		public static OLCalendar getNow()
		{
			System.DateTime now = System.DateTime.Now;

			int year = now.Year;
			// OLCalendar takes a zero-based month, so March (3) is passed as 2.
			int month = now.Month - 1;
			int day = now.Day;
			int hour = now.Hour;
			int minute = now.Minute;
			int second = now.Second;
			int millisec = now.Millisecond;

			OLCalendar rc = new OLCalendar(year, month, day, hour, minute, second, millisec);
			return rc;
		}

		// This function returns a string representing the name of the currently running thread.

		public static String GetThreadName()
		{
			System.Threading.Thread myThread = System.Threading.Thread.CurrentThread;
			String name = myThread.Name;

			if (null == name)
			{
				// An unnamed thread gets a name built from its hash code, which is not stable from
				// run to run.
				name = ".NET #" + myThread.GetHashCode();
			}

			return name;
		}

		// This function returns the native name for the user (as a string) under which the current program 
		// is running.

		public static string GetUserNameProcessIsRunningUnder()
		{
			string rc = System.Environment.UserName;
			// The name is lowercased, so users who differ only in case get the same value.
			rc = rc.ToLower();
			return rc;
		}

		// This function returns a new byte array output stream.

		public static XPOutputStream newByteArrayOutputStream(int size)
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream(size);
			XPOutputStream rc = new XPOutputStream(ms);
			return rc;
		}

		// This function returns a byte array backing a given XPOutputStream.

		public static byte[] toByteArray(XPOutputStream stream)
		{
			System.IO.Stream iostream = stream.GetUnderlyingObject();
			System.IO.MemoryStream bao = null;

			try
			{
				// The cast throws if the stream is not a MemoryStream; the exception is caught and
				// null is returned.
				bao = (System.IO.MemoryStream) iostream;
			}
			catch (Exception)
			{
				// Ignore this.
			}

			if (null != bao)
			{
				return bao.ToArray();
			}

			return null;
		}

		// This function returns a display string describing an exception and its current stack trace.

		public static System.String getStackTrace(System.Exception e)
		{
			String rc = e.GetType().FullName + ": " + e.Message;

			if (null != e.StackTrace)
			{
				rc += "\r\n" + e.StackTrace;
			}

			return rc;
		}

		// Returns the local IP addresses of a host machine.

		public static System.String[] getLocalIPAddresses()
		{
			try
			{
				System.Collections.ArrayList addressList = new System.Collections.ArrayList(5);

				String machineName = System.Net.Dns.GetHostName();
				LogLogger.logMessage(TraceLevels.DEBUG, "Local machine name is ", machineName);
				System.Net.IPHostEntry ip = System.Net.Dns.GetHostByName(machineName);
				System.Net.IPAddress[] addr = ip.AddressList;

				int arrayLen = (null == addr) ? 0 : addr.Length;
				for (int i = 0; i < arrayLen; i++)
				{
					System.Net.IPAddress address = addr[i];
					String ipString = address.ToString();
					if (null != ipString)
					{
						// Any leading "/" is removed before the dotted-quad test.
						if (ipString.StartsWith("/"))
						{
							ipString = ipString.Substring(1);
						}

						// Only dotted-quad addresses outside 127.x are kept, so loopback and
						// non-dotted-quad addresses are dropped. The result is an empty array when
						// nothing qualifies and null on error.
						if (StringUtils.isDottedQuad(ipString) && !ipString.StartsWith("127."))
						{
							addressList.Add(ipString);
						}
					}
				}

				int len = addressList.Count;
				String[] rc = new String[len];
				for (int i = 0; i < len; i++)
				{
					rc[i] = (String)addressList[i];
				}

				return rc;
			}
			catch (Exception e)
			{
				LogLogger.logMessage(TraceLevels.ERROR, "Unable to get local machine network interfaces.", e);
				return null;
			}
		}
	}
}
