/*
 * Wraps an SSL_MS channel and forwards authentication, send, receive and close on a
 * caller-supplied socket, each with the same timeout field. It also records whether Close was
 * called.
 */
using System.Net.Sockets;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.openhttp.core.network;
using opensslchannel;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	/// <summary>
	/// Wrapper for SSL_MS
	/// </summary>
	public class SSLChannel : PTOpenHttpBaseObject, IPTConnectionCacheItem
	{
		private uint _timeout = 300000; //5 min
		private SSL_MS _channel;
		private bool _isClosed;

		public SSLChannel(PTOpenHttpService service)
			: base(service, "OpenKernel.OpenHttp.Network")
		{
			_channel = new SSL_MS(Logger);
		}

		~SSLChannel()
		{
			_channel = null;
		}

		public bool Authenticate(Socket socket, string serverName)
		{
			return _channel.Authenticate(socket, serverName, _timeout);
		}

		public bool Send(Socket socket, byte[] data, int index, int len)
		{
			return _channel.Send(socket, data, index, len, _timeout);
		}

		/// <summary>
		/// The receive buffer wraps the caller's array range, and the byte count it reports is
		/// copied out to recvdLen.
		/// </summary>
		public bool Receive(Socket socket, byte[] data, int index, int len, ref int recvdLen)
		{
			SSL_Recv_Buffer buf = new SSL_Recv_Buffer(data, index, len);
			bool bResult = _channel.Recv(socket, buf, _timeout);
			recvdLen = buf.m_receivedLen;
			return bResult;
		}

		public bool Close(Socket socket)
		{
			// The flag is set before the close call, so IsClosed reports true even when closing
			// returns false.
			_isClosed = true;
			return _channel.Close(socket, true);
		}

		public bool IsClosed()
		{
			return _isClosed;
		}

		public bool IsDataWaiting()
		{
			return _channel.IsDataWaiting();
		}

		#region IPTConnectionCacheItem Members

		/// <summary>
		/// Drops the wrapped channel, which every forwarding method goes through, so none of them
		/// should be called afterwards.
		/// </summary>
		public void RemoveFromCache()
		{
			_channel = null;
		}

		#endregion

	}

}
