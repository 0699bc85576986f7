namespace com.dalrilia.pmb.impl
{
	/// <summary> 
	/// PmbSendSocket This class specifies extensions to PmbSocket that allows
	/// it to be easily managed by the PmbSocketManager class. The class acts as a 
	/// wrapper for the send part of the socket, and can only do sends.
	/// </summary>
	/// <seealso cref="PmbSocket">
	/// </seealso>
	/// <seealso cref="PmbReceiveSocket">
	/// </seealso>
	public class PmbSendSocket:PmbSocket
	{
		/// <summary> 
		/// <CODE>PmbSendSocket</CODE> Constructor that creates a PmbSendSocket that is available
		/// on an ephemeral port. 
		/// </summary>

		public PmbSendSocket()
		{
			// Loopback stays on: on Linux the option acts on the sending socket, and off it would
			// keep every other process on this host from receiving the send.
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastLoopback, 1);
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastInterface, (int)System.Net.IPAddress.Any.Address);
		}

		/// <summary> 
		/// <CODE>PmbSendSocket</CODE> Constructor that creates a PmbSendSocket that is setup on a particular port. 
		/// </summary>
		/// <param name="port">the port that you want to setup the socket on.
		/// </param>
		public PmbSendSocket(int port)
		{
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastLoopback, 1);
			
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastInterface, (int)System.Net.IPAddress.Any.Address);
			
			// Bound to a fixed port, unlike the parameterless form, which sends from an ephemeral
			// port.
			Bind(port);
		}
	}
}
