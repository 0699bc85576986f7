using System;

namespace com.dalrilia.pmb.impl
{
	
	/// <summary> 
	/// This class codifies a PMB Socket. We still encapsulate the sockets within the PmbSocket class, even though
	/// we are using the .NET frameworks Socket wrapper class. 
	/// We implement two classes that extend PmbSocket. One is for a multicast receiver socket
	/// and the other for a multicast sender socket. This allows us to prevent programming errors
	/// by constraining the functionality that we expose within each.
	/// 
	/// </summary>
	public class PmbSocket
	{
		protected System.Net.Sockets.Socket _socket;
		
		/// <summary> 
		/// Default constructor for this class. 
		/// </summary>
		public PmbSocket()
		{
			_socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
			// Exclusive use is turned off and reuse turned on before any Bind, so several sockets
			// and processes can share one multicast port; set after Bind, these options have no
			// effect.
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ExclusiveAddressUse, 0);
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
		}
		
		/// <summary> 
		/// Sets the time-to-live value
		/// </summary>
		/// <param name="ttl"> 
		/// </param>
		/// <seealso cref="System.Net.Sockets.Socket#SetSocketOption(SocketOptionLevel, SocketOptionName, int)">
		/// 
		/// </seealso>
		public void SetTTL(int ttl)
		{
			// The multicast TTL limits how many router hops a group datagram can cross.
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastTimeToLive, ttl);
		}
		
		/// <summary> 
		/// Sets the interface on which to send Multicast datagrams
		/// </summary>
		/// <param name="addr">The IP address of the Network Interface Card</param>
		/// <seealso cref="System.Net.Sockets.Socket#SetSocketOption(SocketOptionLevel, SocketOptionName, int)">
		/// </seealso>
		public void SetInterface(PmbIPAddress addr)
		{
			// The address is passed as raw bytes to select the outgoing network card.
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastInterface, addr.GetAddress().GetAddressBytes());
		}
		
		/// <param name="buf">Byte array of datagram</param>
		/// <param name="destIP">IPAddress of the recipient</param>
		/// <param name="destPort">UDP port of the recipient</param>
		/// <returns>Number of bytes actually sent</returns>
		/// <seealso cref="System.Net.Sockets.Socket#SendTo(byte[], int, int, SocketFlags, EndPoint)">
		/// </seealso>
		public int Send(byte[] buf, PmbIPAddress destIP, int destPort)
		{
			return _socket.SendTo(buf, 0, buf.Length, System.Net.Sockets.SocketFlags.None, new System.Net.IPEndPoint(destIP.GetAddress(), destPort));
		}
		
		/// <summary>
		/// Binds the Socket to a specific port
		/// </summary>
		/// <param name="port">UDP Port</param>
		public void Bind(int port)
		{
			System.Net.IPEndPoint ep = new System.Net.IPEndPoint(System.Net.IPAddress.Any, port);
			_socket.Bind(ep);
		}
	}
}
