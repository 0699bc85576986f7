/*
 * Holds one TCP connection serving one IOKNetworkEventProcessor at a time, driven by a
 * PTSocketSelector thread through the IPTAsyncSocketEvent callbacks. AddRequest binds a request
 * and either starts a non-blocking connect on first use or re-registers a kept socket for read and
 * write. The _read and _write flags decide whether Readable and Writable pass events to the
 * request; the TurnOn and TurnOff methods set them together with the selector registration. Errors
 * unregister and close the socket, clear the cache-info attachment and call OnError; RemoveRequest
 * unbinds the request and closes the socket only on request.
 */
using System;
using System.Net;
using System.Net.Sockets;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTSelectSocket : PTOpenHttpBaseObject, IOKSelector, IPTAsyncSocketEvent
	{
		private const bool FOR_READ = true;

		private PTSocketSelector _selector;
		private Socket _socket;

		private IOKNetworkEventProcessor _request;
		/// <summary>
		/// Kept apart from _request so log lines can name the request without dereferencing it.
		/// </summary>
		private int _requestHashCode;

		/// <summary>
		/// Volatile because Readable and Writable read these on the selector thread while
		/// AddRequest, RemoveRequest and the TurnOn/TurnOff methods change them.
		/// </summary>
		private volatile bool _read = false;
		private volatile bool _write = false;

		public PTSelectSocket(PTOpenHttpService service, PTSocketSelector selector)
			: base(service, "OpenKernel.OpenHttp.Network")
		{
			_selector = selector;
		}

		/// <summary>
		/// Returns true only when a request is bound; in that case the selector's ProcessWrites
		/// moves the socket from its connect registration to read and write.
		/// </summary>
		public bool Connected()
		{
			Logger.Debug("connected event request {0}. ", _requestHashCode);

			bool _ret = false;

			if (_request != null)
			{
				_request.OnConnect(true);
				_ret = true;
			}
			return _ret;
		}

		// AWG - Should Send and Receive possibly wrap exceptions?
		public void Readable()
		{
			Logger.Debug("readable event request {0}.", _requestHashCode);

			try
			{
				OKBuffer buf;

				// With no buffer the event is dropped and read interest stays registered; only a
				// cleared _read flag removes the socket from the read list.
				if (_read && (_request != null) && ((buf = _request.GetByteBuffer(FOR_READ)) != null))
				{
					Logger.Debug("start index {0} length {1} socket read available {2}", buf.GetStartIndex(), buf.GetLength(), _socket.Available);

					int rc = _socket.Receive(buf.GetData(), buf.GetStartIndex(), buf.GetLength(), SocketFlags.None);

					Logger.Debug("{0} bytes read.", rc);

					// A zero-byte receive is an orderly close by the peer. Clearing the cache-info
					// attachment makes a later RemoveRequest return early.
					if (rc == 0)
					{
						Logger.Debug("server closes socket.");

						_selector.RemoveSocket(_socket);
						_request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, null);

						closeSocket();
						_request.OnClose();
					}
					else
					{
						AddCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_BYTES_RECEIVED, rc);

						// Shrinks the buffer to what arrived: a 4096-byte window with rc 300
						// reaches OnReadData as 300 bytes.
						buf.SetLength(rc);

						_request.OnReadData(buf);
					}
				}
				else
				{
					if (!_read)
					{
						Logger.Debug("Not interested in read. Remove read.");

						_selector.RemoveRead(_socket);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Debug(e, "error reading from socket.");
				NotifyError(e);
			}
		}

		public void Writable()
		{
			Logger.Debug("writable event request {0}.", _requestHashCode);

			try
			{
				OKBuffer buf;

				if (_write && (_request != null) && ((buf = _request.OnWriteData()) != null))
				{
					int rc = _socket.Send(buf.GetData(), buf.GetStartIndex(), buf.GetLength(), SocketFlags.None);

					Logger.Debug("{0} bytes written.", buf.GetLength());

					AddCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_BYTES_SENT, rc);

					// A non-blocking Send may accept fewer bytes than offered, so the real count
					// rc goes to the request.
					_request.OnDataWritten(buf, rc);
				}
				else
				{
					if (!_write)
					{
						Logger.Debug("Not interested in write. Remove write.");

						_selector.RemoveWrite(_socket);
					}
				}
			}
			catch (Exception e)
			{
				NotifyError(e);
			}
		}

		public void ConnectFailure()
		{
			Logger.Debug("connect failure event request {0}.", _requestHashCode);

			NotifyError(new Exception("Connect failure"));
		}

		public void Exception(Exception e)
		{
			Logger.Debug(e, "Exception on request {0}.", _requestHashCode);

			NotifyError(e);
		}

		/// <summary>
		/// Returns false after an error has been sent through NotifyError. Throws
		/// PTCachedConnectionClosedException when a kept socket turns out to be closed.
		/// </summary>
		public bool AddRequest(IOKNetworkEventProcessor request)
		{
			Logger.Debug("Adding request {0}.", request.GetHashCode());

			// Monitonized state change.

			lock (this)
			{
				_request = request;
				_requestHashCode = request.GetHashCode();
				_write = _read = true;
			}

			PTSelectorCacheInfo ci = new PTSelectorCacheInfo(GetParentService(), this);

			request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, ci);

			try
			{
				if (_socket == null)
				{
					Logger.Debug("creating a new socket.");

					// IPv4 only, non-blocking, with the receive buffer sized from
					// Config.TCPWindow.
					_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					_socket.Blocking = false;
					_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, Config.TCPWindow());

					// Session requests don't have an IP address take care of it.
					string [] ipAddressSplitStrings = _request.GetRemoteIPAddress().ToString().Split(':');

					IPAddress ipAddress = IPAddress.Parse(ipAddressSplitStrings[0]);
					IPEndPoint endPoint = new IPEndPoint(ipAddress, _request.GetRemotePort());

					Logger.Debug("connecting to {0}:{1}.", _request.GetRemoteIPAddress(), _request.GetRemotePort());

					try
					{
						// A non-blocking Connect usually throws WSAEWOULDBLOCK; the handler below
						// treats that as a started connect and returns true.
						_socket.Connect(endPoint);
					}
					finally
					{
						// Registered once Connect has started: a socket polled before that shows
						// as failed on Linux. Select still reports the completion, as writability.
						_selector.AddConnect(_socket, this);
					}
				}
				else
				{
					// A kept socket from an earlier request is checked first, because the peer may
					// have closed it while it sat idle.
					if (isCachedConnectionClosed())
					{
						_selector.RemoveSocket(_socket);
						closeSocket();

						_request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, null);

						throw new PTCachedConnectionClosedException();
					}

					Logger.Debug("enabling IO on socket.");

					_selector.AddReadWrite(_socket, this);
				}
			}
			catch (PTCachedConnectionClosedException e)
			{
				throw e;
			}
			catch (SocketException e)
			{
				// Any other socket error is reported and fails the add; would-block falls through
				// to return true.
				if (e.ErrorCode != 10035) //WSAEWOULDBLOCK
				{
					NotifyError(e);
					return false;
				}
			}
			catch (Exception e)
			{
				Console.Out.WriteLine(e.StackTrace);
				NotifyError(e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// A null cache info means an error or close path has already shut the socket, so there is
		/// nothing to do. Otherwise the socket is always unregistered but stays open unless
		/// bCloseConnection is set, so the next AddRequest can take the cached branch.
		/// </summary>
		public virtual bool RemoveRequest(IOKNetworkEventProcessor request, bool bCloseConnection)
		{
			Logger.Debug("Removing request {0}.", request.GetHashCode());

			PTSelectorCacheInfo ci = (PTSelectorCacheInfo) request.GetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO);

			if (ci == null)
			{
				Logger.Debug("socket was closed.");
				return true;
			}

			_selector.RemoveSocket(_socket);

			if (bCloseConnection)
			{
				// Remove the cached info
				Logger.Debug("closing socket.");
				request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, null);
				closeSocket();
			}

			_request = null;
			_write = _read = false;

			Logger.Debug("Done removing socket.");

			return true;
		}

		public bool TurnOffWriteNotification(IOKNetworkEventProcessor request)
		{
			Logger.Debug("TurnOffWrite request {0}.", request.GetHashCode());

			_write = false;
			_selector.RemoveWrite(_socket);

			return true;
		}

		public bool TurnOffReadNotification(IOKNetworkEventProcessor request)
		{
			Logger.Debug("TurnOffRead request {0}.", request.GetHashCode());

			_read = false;
			_selector.RemoveRead(_socket);

			return true;
		}

		public bool TurnOnWriteNotification(IOKNetworkEventProcessor request)
		{
			Logger.Debug("TurnOnWrite request {0}.", request.GetHashCode());

			// Re-registers only when the flag was off, since AddSocket appends without checking
			// for duplicates.
			if (!_write)
			{
				_write = true;
				_selector.AddWrite(_socket, this);
			}

			return true;
		}

		public bool TurnOnReadNotification(IOKNetworkEventProcessor request)
		{
			Logger.Debug("TurnOnRead request {0}.", request.GetHashCode());

			if (!_read)
			{
				_read = true;
				_selector.AddRead(_socket, this);
			}

			return true;
		}

		/// <summary>
		/// Unregisters, clears the attachment and closes before calling OnError, so the request is
		/// told only after the socket is gone.
		/// </summary>
		private void NotifyError(Exception e)
		{
			IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_ERRORS);

			if (e is SocketException)
			{
				SocketException se = (SocketException) e;
				Logger.Debug("Socket exception " + se.Message + ". Error code: " + se.ErrorCode);
			}
			_selector.RemoveSocket(_socket);
			_request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, null);
			
			closeSocket();
			_request.OnError(new XPException(e));
		}

		/// <summary>
		/// Errors from Shutdown or Close are logged and swallowed, so closing a socket that never
		/// connected does not reach the caller.
		/// </summary>
		private void closeSocket()
		{
			try
			{
				Logger.Debug("shutting down and closing socket.");
				// Will this block? may be async
				_socket.Shutdown(SocketShutdown.Both);
				_socket.Close();
			}
			catch (Exception e)
			{
				Logger.Debug(e, "Unexpected exception closing socket.");
			}
		}

		/// <summary>
		/// A zero-timeout SelectRead poll on an idle connection is true when data is pending or the
		/// peer has closed or reset. Each of these, and any exception, counts as closed.
		/// </summary>
		private bool isCachedConnectionClosed()
		{
			Logger.Debug("Checking if a cached connection is closed.");

			try
			{
				if (_socket.Poll(0, SelectMode.SelectRead) == false)
				{
					return false;
				}

				Logger.Debug("Socket is closed due to poll returning true");
			}
			catch (Exception e)
			{
				Logger.Debug(e, "Cached connection is closed due to exception.");
			}

			return true;
		}



	}
}
