/*
 * Drives one TCP connection for one request at a time, using asynchronous begin/end socket calls,
 * and acts as a selector. AddRequest either starts a connect or reuses the socket kept from an
 * earlier request. The connect callback or a thread-pool work item then enters Send, which writes
 * while the request supplies buffers and then falls through to Receive. Each completed receive
 * calls Send again, so reads and writes alternate on one chain of callbacks. Every callback takes
 * the object lock and returns at once when _removed is set.
 */
using System;

using com.dalrilia.openfoundation;
using com.dalrilia.openkernel.http;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTCompletionPortSocket : PTOpenHttpBaseObject, IOKSelector
	{
		public PTCompletionPortSocket(PTOpenHttpService service) : base(service, "OpenKernel.OpenHttp.Network")
		{
			_read = _write = true;
			// These delegates are built once and reused for every BeginSend and BeginReceive,
			// across all requests this object serves.
			_sendCallback = new AsyncCallback(SendCallback);
			_recvCallback = new AsyncCallback(ReceiveCallback);
		}

		/// <summary>
		/// Binds the request to this object and resets the flags and the received-byte total. It
		/// attaches a cache info naming this object, so that PTMainSelector.RemoveRequest can later
		/// put the connection into the connection cache. Returns false only when an exception other
		/// than disposal reaches the outer catch. Disposal errors are reported and still return
		/// true, and a closed cached connection is thrown to the caller.
		/// </summary>
		public virtual bool AddRequest(IOKNetworkEventProcessor request)
		{
		    lock (this) 
		    {
                // The hash code is copied so that callbacks can still log it after RemoveRequest
                // sets _request to null.
                _requestHashCode = request.GetHashCode();
                Logger.Debug("Adding request {0}", (long)_requestHashCode);
                _request = request;
                _read = _write = true;
                _removed = false;
				_totalReceived = 0;

                PTSelectorCacheInfo cacheInfo = new PTSelectorCacheInfo(GetParentService(), this);
                _request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, cacheInfo);

                try 
                {
                    if (_socket == null) 
                    {
                        // A null socket means this object holds no connection, so a new IPv4 TCP
                        // socket is made. The remote address is turned into text and parsed back
                        // into a System.Net address.
                        _socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                        _socket.Blocking = false;
                        OKIPAddress remoteAddress = _request.GetRemoteIPAddress();
                        System.Net.IPAddress ipAddress = System.Net.IPAddress.Parse(remoteAddress.ToString());
                        System.Net.EndPoint endPoint = new System.Net.IPEndPoint(ipAddress, _request.GetRemotePort());
                        Logger.Debug("begin connect to {0}:{1}", remoteAddress, (long)_request.GetRemotePort());
                        // ConnectCallback takes the same lock, so it cannot run until this method
                        // has released it.
                        IAsyncResult ar = _socket.BeginConnect(endPoint, new AsyncCallback(ConnectCallback), null);
                        // When the connect finished inline, OnConnect runs here and the send loop
                        // is queued on the thread pool.
                        if (ar.CompletedSynchronously) 
                        {
							_request.OnConnect(true);			// to avoid http requests using this dll from hanging
                            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Send), null);
                        }
                    }
                    else 
                    {
						// to determine if a cached connection is closed or not
						if (isCachedConnectionClosed())
						{
							// A reused socket that reads as closed is shut down, and its
							// attachment is removed so it is not cached again. The exception then
							// goes up to PTMainSelector.AddRequest, which catches it and picks a
							// selector again.
							closeSocket();
							_request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, null);
							throw new PTCachedConnectionClosedException();
						}

                        // The reused socket is already connected, so OnConnect is reported at once
                        // and the send loop is started on a pool thread.
                        _request.OnConnect(true);
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Send), null);
                    }
                }
                catch (ObjectDisposedException e) 
                {
                    // Disposal after RemoveRequest has set _removed is the expected result of
                    // closing the socket, so it is not reported.
                    if (!_removed)
                    {
                        NotifyError(e);
                    }
                }
                catch (PTCachedConnectionClosedException e)
				{
                    throw e;
                }
                catch (Exception e) 
                {
                    NotifyError(e);
                    return false;
                }
            }
		    
			return true;
		}
        
		/// <summary>
		/// Sets _removed before taking the lock, so callbacks waiting on the lock see it and return
		/// on entry. A missing cache info attachment means a path that closed the socket has
		/// already cleared it, so nothing more is done. Without bCloseConnection, both the socket
		/// and the attachment stay in place, which lets PTMainSelector.RemoveRequest cache the
		/// connection.
		/// </summary>
		public virtual bool RemoveRequest(IOKNetworkEventProcessor request, bool bCloseConnection)
		{
            Logger.Debug("Removing request {0}.", (long)request.GetHashCode());
			PTSelectorCacheInfo cacheInfo = (PTSelectorCacheInfo)request.GetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO);
			if (cacheInfo == null)
			{
				Logger.Debug("socket was closed");
				return true;
			}

            _removed = true;
            if (bCloseConnection) 
            {
                Logger.Debug("closing socket.");
                // Clearing the attachment before closing keeps PTMainSelector.RemoveRequest from
                // caching a closed socket.
                request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, null);
                closeSocket();
            }
            lock (this) 
            {
                _request = null;
            }
            // These flags are cleared outside the lock; being volatile, the next callback still
            // sees the new values.
            _read = _write = false;
            Logger.Debug("Exit removing request.");
            return true;
		}

		/// <summary>
		/// Only clears the flag. A send already begun still completes, and Send checks _write
		/// before starting the next one.
		/// </summary>
		public bool TurnOffWriteNotification(IOKNetworkEventProcessor request)
		{
            Logger.Debug("TurnOffWrite request {0}.", (long)request.GetHashCode());
            _write = false;
            return true;
		}

		/// <summary>
		/// Only clears the flag. A pending receive still completes, and Receive checks _read before
		/// starting another.
		/// </summary>
		public bool TurnOffReadNotification(IOKNetworkEventProcessor request)
		{
            Logger.Debug("TurnOffRead request {0}.", (long)request.GetHashCode());
            _read = false;
            return true;
		}

		/// <summary>
		/// Starts a new send loop only when both flags are false, the state Send and Receive leave
		/// once the request has nothing to write or read. While either flag is set, it changes no
		/// flag and starts nothing.
		/// </summary>
		public bool TurnOnWriteNotification(IOKNetworkEventProcessor request)
		{
            Logger.Debug("TurnOnWrite request {0}.", (long)request.GetHashCode());
            if (!(_write || _read)) 
            {
                Logger.Debug("requesting a system thread to start write operation.");
                _write = true;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Send), null);
            }
            return true;
		}

		/// <summary>
		/// Same rule as TurnOnWriteNotification, but it sets _read and queues Receive.
		/// </summary>
		public bool TurnOnReadNotification(IOKNetworkEventProcessor request)
		{
            Logger.Debug("TurnOnRead request {0}.", (long)request.GetHashCode());
            if (!(_read || _write)) 
            {
                Logger.Debug("requesting a system thread to start read operation.");
                _read = true;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Receive), null);
            }
            return true;
		}

        /// <summary>
        /// Completes the connect begun in AddRequest. It runs on a callback thread, so failures go
        /// to NotifyError rather than being thrown.
        /// </summary>
        private void ConnectCallback(IAsyncResult aResult) 
        {
            Logger.Debug("connect call back request {0}.", (long)_requestHashCode);
            lock (this) 
            {
                if (_removed)
                {
                    Logger.Debug("request was removed");
                    return ;
                }
            
                try 
                {
                    // EndConnect throws when the connect failed, which leads to NotifyError
                    // closing the request with an error.
                    _socket.EndConnect(aResult);
                    _request.OnConnect(true);
                    Send();
                }
                catch (ObjectDisposedException e) 
                {
                    if (!_removed)
                    {
                        NotifyError(e);
                    }
                }
                catch (Exception e) 
                {
                    NotifyError(e);
                }
            }
        }

		/// <summary>
		/// Thread-pool entry matching WaitCallback. It adds the lock and the removal check that the
		/// bare Send expects its caller to provide.
		/// </summary>
		public void Send(Object state) 
		{
            Logger.Debug("send (starting of IO) request {0}.", (long)_requestHashCode);
            lock(this) 
            {
                if (_removed)
                {
                    Logger.Debug("request removed.");
                    return ;
                }
                
                try 
                {
					Send();
                }
                catch(Exception e) 
                {    
                    NotifyError(e);
                }
            }
        }

		/// <summary>
		/// Called with the lock held. If writing is on and the request returns a buffer, one
		/// asynchronous send of that buffer's range starts and SendCallback continues the loop.
		/// Otherwise writing is switched off and the loop turns to Receive.
		/// </summary>
		public void Send()
		{
			if (_removed) 
			{ 
				return; 
			} 

			try 
			{
                OKBuffer byteBuffer = null;
				if (_write && ((byteBuffer = _request.OnWriteData()) != null)) 
				{
					Logger.Debug("writing {0} bytes request {1}.", (long)byteBuffer.GetLength(), (long)_requestHashCode);
					// The buffer is passed as the async state, so SendCallback can hand the same
					// object to OnDataWritten.
					_socket.BeginSend(byteBuffer.GetData(), byteBuffer.GetStartIndex(), byteBuffer.GetLength(), System.Net.Sockets.SocketFlags.None, _sendCallback, byteBuffer);
				}
				else 
				{
					_write = false;
					Receive();
				}
			}
			catch(ObjectDisposedException e) 
			{
                if (!_removed)
                {
                    NotifyError(e);
                }
			}
			catch(System.Net.Sockets.SocketException e) 
			{
				// 10055 (no buffer space, which can occur under heavy load testing) is reported to
				// the request like any other socket error.
				NotifyError(e);
			}
		}

		/// <summary>
		/// Passes the count returned by EndSend to OnDataWritten, then calls Send to ask the
		/// request for its next buffer.
		/// </summary>
		private void SendCallback(System.IAsyncResult ar)
		{
            Logger.Debug("send callback request {0}.", (long)_requestHashCode);
            lock (this) 
            {
                if (_removed)
                {
                    Logger.Debug("request removed.");
                    return ;
                }
                try 
                {
                    OKBuffer byteBuffer = (OKBuffer)ar.AsyncState;
                    int numBytesSent = _socket.EndSend(ar);
                    Logger.Debug("{0} bytes sent.", (long)numBytesSent);
					AddCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_BYTES_SENT, numBytesSent);
                    _request.OnDataWritten(byteBuffer, numBytesSent);
                    Send();
                }
                catch(ObjectDisposedException e) 
                {
                    if (!_removed)
                    {
                        NotifyError(e);
                    }
                }
                catch(Exception e) 
                {    
                    NotifyError(e);
                }
            }
		}

        /// <summary>
        /// Thread-pool entry used by TurnOnReadNotification, with the same lock and removal check
        /// as Send(Object).
        /// </summary>
        public void Receive(Object state) 
        {
            Logger.Debug("receive (starting of IO) request {0}.", (long)_requestHashCode);
            lock(this) 
            {
                if (_removed)
                {
                    Logger.Debug("request removed.");
                    return ;
                }
                
                try 
                {
                    Receive();
                }
                catch(Exception e) 
                {    
                    NotifyError(e);
                }
            }
        }

        /// <summary>
        /// Starts one asynchronous receive into the range the request hands out. When reading is
        /// off, the request is removed or no buffer is given, it clears _read and leaves no IO
        /// pending, which ends the loop until a TurnOn call restarts it.
        /// </summary>
        public void Receive()
        {
            try 
            {
                OKBuffer byteBuffer = null;
                if (!_removed && _read && ((byteBuffer = _request.GetByteBuffer(true)) != null)) 
                {
                    Logger.Debug("begin receive {0}.", (long)_requestHashCode);
                    _socket.BeginReceive(byteBuffer.GetData(), byteBuffer.GetStartIndex(), byteBuffer.GetLength(), System.Net.Sockets.SocketFlags.Partial, _recvCallback, byteBuffer);
                }
                else 
                {
                    Logger.Debug("done receiving.");
                    _read = false;
                }
            }
            catch(ObjectDisposedException e) 
            {
                if (!_removed)
                {
                    NotifyError(e);
                }
            }
            catch (System.Net.Sockets.SocketException e)
            {
                NotifyError(e);
            }
		}

		/// <summary>
		/// A count of zero is end of stream from the peer: the attachment is cleared so the socket
		/// is not cached, the socket is closed and OnClose is called. Otherwise the buffer length
		/// is cut to the bytes read. For example, 300 bytes arriving in a 4096-byte range gives
		/// length 300. Send runs next, so a reply can be written before reading again.
		/// </summary>
		private void ReceiveCallback(System.IAsyncResult ar) 
		{
            Logger.Debug("receive callback request {0}.", (long)_requestHashCode);
            lock (this) 
            {
                if (_removed)
                {
                    Logger.Debug("request removed.");
                    return ;
                }
                try 
                {
                    OKBuffer byteBuffer = (OKBuffer)ar.AsyncState;
                    int numBytesReceived = _socket.EndReceive(ar);
                    if (0 == numBytesReceived) 
                    {
						Logger.Debug("server closes socket.");
						_request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, null);
						closeSocket();
						_request.OnClose();
						return;
                    }
					// A running total used only for logging; AddRequest resets it for each new
					// request.
					_totalReceived += numBytesReceived;
					Logger.Debug("receive len {0} total receive len {1}.", (long)numBytesReceived, _totalReceived);
					AddCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_BYTES_RECEIVED, numBytesReceived);
                    byteBuffer.SetLength(numBytesReceived);
                    _request.OnReadData(byteBuffer);
                    Send();
                }
                catch(ObjectDisposedException e) 
                {
                    if (!_removed)
                    {
                        NotifyError(e);
                    }
                }
                catch (Exception e) 
                {
                    NotifyError(e);
                }
            }
		}

        /// <summary>
        /// Does nothing once removed. Otherwise it counts and logs the error, clears the cache
        /// attachment so the failed socket is not cached, closes it and passes the error to the
        /// request. Its own failures are only logged, because it is called from catch blocks on
        /// callback threads.
        /// </summary>
        private void NotifyError(Exception e) 
        {
            if (_removed) 
            { 
                return; 
            } 

			try 
			{
				IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_ERRORS);
				if (e is System.Net.Sockets.SocketException)
				{
					System.Net.Sockets.SocketException se = (System.Net.Sockets.SocketException)e;
					// use warn instead of warnexception here to prevent an infinite loop
					Logger.Warn("Socket exception " + se.Message + ". Error code: " + se.ErrorCode);

				}
				else
				{
					Logger.Warn(e, "Exception");
				}
				_request.SetAttachment(PTMainSelector.ATTACHMENT_CACHE_INFO, null);
				closeSocket();
				_request.OnError((new XPException(e)));
			} 
			catch (Exception e2) 
			{
				Logger.Warn(e2, "Exception");
			}
        }

		/// <summary>
		/// Shuts down both directions and closes only when Connected is true. Any exception is
		/// logged and swallowed, so callers carry on with their cleanup.
		/// </summary>
		private void closeSocket() 
		{
			try 
			{
                if (_socket.Connected) 
                {
                    _socket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                    _socket.Close();
                }
			} 
			catch (Exception e) 
			{
				Logger.Warn(e, "Exception closing socket");
			}
		}

		/// <summary>
		/// Polls with a zero timeout, so it never blocks. On an idle reused socket, readable means
		/// the peer closed it or sent unrequested data, and either makes it unusable. An exception
		/// from Poll, such as on a disposed socket, also counts as closed.
		/// </summary>
		private bool isCachedConnectionClosed()
		{
			Logger.Debug("Checking if a cached connection is closed.");
			try
			{
				if (_socket.Poll(0, System.Net.Sockets.SelectMode.SelectRead))
				{
					Logger.Debug("Socket is closed due to poll returning true");
					return true;
				}
			}
			catch (Exception e)
			{
				Logger.Debug(e, "Cached connection is closed due to exception.");
				return true;
			}
			return false;
		}

        /// <summary>
        /// Kept across requests so a cached connection can be reused; this class never sets it back
        /// to null.
        /// </summary>
        private System.Net.Sockets.Socket _socket;
        private IOKNetworkEventProcessor _request;
        private System.AsyncCallback _sendCallback;
        private System.AsyncCallback _recvCallback;
        /// <summary>
        /// Volatile because the TurnOn and TurnOff methods and RemoveRequest read and write these
        /// flags without the lock.
        /// </summary>
        private volatile bool _write, _read, _removed;
        private int _requestHashCode;
		private long _totalReceived = 0;
	}
}
