using System;

namespace com.dalrilia.pmb.impl
{
	
	/// <summary> 
	/// PmbReceiveSocket This class specifies extensions to PmbSocket that allows
	/// it to be easily managed by the PmbSocketManager class. We extend this object
	/// so that we can grab outstanding messages received
	/// on this socket, and prepare the message for the application layer.
	/// </summary>
	public class PmbReceiveSocket:PmbSocket
	{
		/// <summary> 
		/// <CODE>PmbReceiveSocket</CODE> Constructor for the PmbReceiveSocket class. 
		/// This takes a port as an argument, and sets the reuse address
		/// flag and the binds the socket to the appropriate port
		/// </summary>
		
		public PmbReceiveSocket(int port)
		{
			// A 512 KB receive buffer lets bursts queue up between polls without the datagrams
			// being dropped.
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, 512 * 1024); // 512kb			
			// Loopback is on here, so this host receives its own multicast sends.
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastLoopback, 1);
			Bind(port);
			_socket.Blocking = false;
			// A zero-timeout poll right after switching to non-blocking mode.
			_socket.Poll(0,System.Net.Sockets.SelectMode.SelectRead); // should fix the musked behavour of blocking in native socket interface. 
		}
		
		private int m_SocketTimeout = - 1;
		
		/// <summary> 
		/// <CODE>joinGroup</CODE> Joins a multicast group, effecitively tunning
		/// the socket to a specific multicast address
		/// </summary>
		/// <param name="pmbaddr">the group address (or group id)
		/// </param>
		public void JoinGroup(PmbIPAddress pmbaddr)
		{
			try
			{
				_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.AddMembership, new System.Net.Sockets.MulticastOption(pmbaddr.GetAddress()));
			}
			catch (System.Net.Sockets.SocketException)
			{
				// Warning: This usually means we tried to join the same group on the same interface. This 
				// is not really an error, and should be ignored for now. Since the pmb port and dalrilia 
				// port are the same, we should be sharing the same groups, and this will happen most of 
				// the time.
			}
		}
		
		/// <summary> 
		/// <CODE>leaveGroup</CODE> Leaves a multicast group.
		/// </summary>
		/// <param name="pmbaddr">the group address (or group id)
		/// </param>
		public void LeaveGroup(PmbIPAddress pmbaddr)
		{
			_socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.DropMembership, new System.Net.Sockets.MulticastOption(pmbaddr.GetAddress()));
		}
		
		/// <summary> 
		/// <CODE>receive</CODE> Waits to receive a datagram packet
		/// on whatever address the multicast socket
		/// is tuned to. The method returns a PmbReceiveDatagram
		/// object, which is a wrapper for a datagram packet 
		/// </summary>
		public PmbReceiveDatagram Receive()
		{
			PmbReceiveDatagram recv = null;

			// A timeout of -1 (the default) waits forever; setSoTimeout takes milliseconds and converts
			// them to the microseconds that Poll expects.
			if(this._socket.Poll(this.m_SocketTimeout,System.Net.Sockets.SelectMode.SelectRead)) // we got something to read
			{
				// FIONREAD tells whether a datagram is pending. Available asks it in the form Mono
				// also supports on Linux, where IOControl(DataToRead) fails with "not a socket".
				// Several threads read this socket, so the pending datagram may be another one by
				// the time it is read: the buffer takes the largest packet, so none is cut.
				uint _len = (uint)this._socket.Available;
				// An empty datagram (zero bytes pending) is read as well, so it does not block those
				// queued behind it; it comes back with length 0.
				recv = new PmbReceiveDatagram((int)_len);
				recv._recvData = new byte[OKPmbConfig.MAX_MSG_SIZE];
				System.Net.EndPoint endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
				try
				{
					recv._recvLen = _socket.ReceiveFrom(recv._recvData, ref endPoint);            
				}
				catch (System.Net.Sockets.SocketException) // some other error happened around there
				{
					// A receive error is reported as null, the same as no data.
					return null;
				};
				// In the form "address:port".
				recv._fromAddress = ((System.Net.IPEndPoint) endPoint).ToString();
			}
			return recv;
		}

		public void setSoTimeout(int timeout)
		{
			// Milliseconds are turned into microseconds, the unit Poll takes; -1 means no timeout.
			m_SocketTimeout = timeout * 1000;
		}
	}
}
