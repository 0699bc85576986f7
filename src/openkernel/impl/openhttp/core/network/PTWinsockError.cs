namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	/// <summary>
	/// Represents Winsock error codes
	/// </summary>	
	public class PTWinsockError
	{
		/// <summary>
		/// Numbers match the Windows Sockets error codes of the same names.
		/// </summary>
		public const int WSAEWOULDBLOCK = 10035;
		public const int WSAENOBUFS     = 10055;
		public const int WSAENOTSOCK     = 10038;
	}
}
