/*
 * Drives one non-blocking TCP socket with an SSL channel for one request at a time, under a
 * selector that raises connect, read and write events. AddRequest attaches a request in one of
 * three ways: it reuses a cached socket, takes over a socket tunnelled through a proxy and runs
 * the handshake on a thread-pool thread, or opens a new connection and registers it for connect
 * events. The selector then calls Connected, Readable and Writable, which move bytes between the
 * request's buffers and either the raw socket (while a proxy tunnel is being set up) or the SSL
 * channel. RemoveRequest detaches the request, closing the socket or keeping it for reuse, and
 * sets _removed, which the event handlers check before touching _request. Failures go through
 * NotifyError, which unregisters and closes the socket and then reports to the request.
 */
using System;
using System.Net;
using System.Net.Sockets;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core.network;
using opensslchannel;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
    /// <summary>
    /// Represents a tcp socket in OpenHttp.
    /// </summary>
    public class PTSSLSocket : PTOpenHttpBaseObject, IOKSelector, IPTAsyncSocketEvent
    {
        /// <summary>
        /// Passed to GetByteBuffer to ask the request for a buffer to receive into.
        /// </summary>
        private const bool FOR_READ = true;
        private PTSocketSelector _selector;
        private SSLChannel _sslChannel;
        private Socket _socket;
        private IOKNetworkEventProcessor _request;
        /// <summary>
        /// Cached at attach time so log lines can name the request without dereferencing _request.
        /// </summary>
        private int _requestHashCode;
        /// <summary>
        /// Volatile because RemoveRequest sets it while handlers, including the thread-pool
        /// handshake, may be reading it; once set, _request is about to become null.
        /// </summary>
        private volatile bool _removed;
        /// <summary>
        /// Track whether read and write interest is registered, so TurnOn calls add the socket to
        /// the selector only once.
        /// </summary>
        private volatile bool _read, _write;

        public PTSSLSocket(PTOpenHttpService service, PTSocketSelector selector, SSLChannel sslChannel)
            : base(service, "OpenKernel.OpenHttp.Network")
        {
            // No socket is created here; AddRequest supplies or creates it for each request.
            _selector = selector;
            _sslChannel = sslChannel;
            _read = _write = false;
        }

        ///
        /// <summary>Handles the event for async socket connecting.
        ///      When SSL is used, we need to handle the SSL handshake.
        /// </summary>
        /// <returns> true on success, false otherwise.</returns>
        ///
        public bool Connected()
        {
            // if we have a proxy, send connect request
            if (_request.IsSettingUpTunnel())
            {
                // While tunnelling, the socket still speaks plain TCP to the proxy, so the SSL
                // handshake waits until AuthenticateSSLThroughProxy runs.
                Logger.Debug("connected event to proxy. SSL request {0} socket {1}. ",
                    _requestHashCode, _socket.Handle);
                _request.OnConnect(true);
                return true;
            }

            // otherwise, we need to do SSL auth
            Logger.Debug("connected event. SSL request {0}. Start SSL authentication.", _requestHashCode);
            // Handshake runs on the calling thread; AuthenticateSSL reports success or failure to
            // the request itself.
            return AuthenticateSSL();

        }
        
        ///
        /// <summary>Read left over data enqueued by SSL. This call will generate a new
        ///     readable event.</summary>
        /// 
        private void ReadAfterRemove()
        {
            Logger.Debug("Readable event after request removed.");
            // Drains into a scratch 1024-byte buffer and discards the bytes, looping while the
            // channel reports more data and stopping on the first receive failure.
            byte[] buffer = new byte[1024];
            do
            {
                int receivedLen = 0;
                Logger.Debug("receiving {0} bytes", buffer.Length);
                bool bReceiveStatus = _sslChannel.Receive(_socket, buffer, 0, buffer.Length, ref receivedLen);
                if (!bReceiveStatus)
                {
                    Logger.Debug("SSL receive failure.");
                    break;
                }
                Logger.Debug("{0} bytes received.", receivedLen);
            }
            while (_sslChannel.IsDataWaiting());
        }
        

        ///
        /// <summary>
        /// Makes a Readable event.
        /// </summary>
        /// 
        public void Readable()
        {
        
            Logger.Debug("readable event SSL request {0} socket {1}.", _requestHashCode, _socket.Handle);
            OKBuffer recvBytes = null;
            // After RemoveRequest, _request is null, so the event must stop here.
            if (_removed)
                return;
            // Starts true so the plain-socket tunnel path runs the loop once; only the SSL path
            // can set it false.
            bool doneReading = true;
            try
            {
                // issue 1606: if there is more data, read anyway
                do
                {
                    Logger.Debug("getting receive buffer for request {0}", _requestHashCode);
                    recvBytes = _request.GetByteBuffer(FOR_READ);
                    // A null buffer means the request has no room, so the data stays in the socket
                    // until a later event.
                    if (recvBytes == null)
                        return;
                    int length = recvBytes.GetLength();
                    Logger.Debug("reading {0} bytes.", length);
                    if (_request.IsSettingUpTunnel())
                    {
                        length = _socket.Receive(recvBytes.GetData(), recvBytes.GetStartIndex(), length, SocketFlags.None);
                        // A zero-byte receive on a stream socket is the peer's orderly close;
                        // mapping it to -1 sends it down the shared close path below.
                        if (length == 0)
                        {
                            // non-blocking socket. This is.. a bit questionable, but work
                            // just fine on .Net server
                            length = -1;
                        }
                    }
                    else
                    {
                        // The received count comes back through the ref argument; on entry length
                        // holds the buffer size.
                        bool bReceiveStatus = _sslChannel.Receive(_socket, recvBytes.GetData(), recvBytes.GetStartIndex(),recvBytes.GetLength(), ref length);
                        if (!bReceiveStatus)
                        {
                            // A failed receive with no bytes is treated as a close by the server,
                            // while any other failure throws and ends in NotifyError through the
                            // catch below.
                            if (length == 0) //server side closed the connection
                            {
                                length = -1;
                            }
                            else
                            {
                                Logger.Error("SSL_Receive failure with ssl channel {0}", _sslChannel.GetHashCode());
                                throw new Exception("SSL_Receive failure.");
                            }
                        }

                        // Keep looping while the channel still holds data, so that data is
                        // delivered in this event instead of waiting for more socket traffic.
                        doneReading = !_sslChannel.IsDataWaiting();
                        if (doneReading)
                        {
                            Logger.Debug("no data waiting for request {0}", _requestHashCode);
                        }
                    }
            
                    // The close path unregisters the socket and clears the cache info before
                    // closing, so a later RemoveRequest finds no cache info and returns at once.
                    if (length == -1)
                    {
                        // socket closed. Cancel read notification.
                        Logger.Debug("server closes socket.");
                        _selector.RemoveSocket(_socket);
                        _request.SetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.cache.info", null);
                        closeSocket();
                        _request.OnClose();
                    }
                    else
                    {
                        Logger.Debug("{0} bytes read.", length);
                        // Counted per remote host, before the request sees the data.
                        AddCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_BYTES_RECEIVED_SSL, length);
                        // Trims the buffer to what arrived: a 4096-byte buffer that received 300
                        // bytes is passed on with length 300.
                        recvBytes.SetLength(length);
                        _request.OnReadData(recvBytes);
                    }

                }
                // A request that OnReadData finished or failed has been removed, and _request with it.
                while (!doneReading && !_removed);
            }
            catch (Exception e)
            {
                // Any failure in the loop, including the thrown SSL_Receive failure, is reported
                // to the request through NotifyError.
                Logger.Debug(e, "error reading from socket.");
                // socket error
                NotifyError(e);
            }
        }

        ///
        /// <summary>Makes a Writable event.
        /// </summary>
        /// 
        public void Writable()
        {
            
            Logger.Debug("writable event SSL request {0} socket {1}.", _requestHashCode, _socket.Handle);
            OKBuffer sendBytes = null;

            // A removed socket has no request to ask for data.
            if (_removed)
                return;
            // The request supplies the next buffer to send; null means it has nothing pending.
            sendBytes = _request.OnWriteData();
            if (sendBytes == null)
                return;
            try
            {
                if (_request.IsSettingUpTunnel())
                {
                    int sentBytes = _socket.Send(sendBytes.GetData(), sendBytes.GetStartIndex(), sendBytes.GetLength(), SocketFlags.None);
                    // A short plain send is not retried; it counts as an error and ends in
                    // NotifyError.
                    if (sentBytes < sendBytes.GetLength())
                    {
                        Logger.Error("{0} bytes sent.", sentBytes);
                        throw new Exception("failure to send the all data request.");
                    }
                }
                else
                {
                    Logger.Debug("writing {0} bytes request {1} socket {2}.", 
                        sendBytes.GetLength(), _requestHashCode, _socket.Handle);
                    // The SSL send reports only success or failure, so on success the whole buffer
                    // length is counted as written.
                    bool bWriteStatus = _sslChannel.Send(_socket, sendBytes.GetData(), sendBytes.GetStartIndex(), sendBytes.GetLength());
                    if (!bWriteStatus)
                    {
                        Logger.Debug("error sending on request {0} socket {1}",
                            _requestHashCode, _socket.Handle);
                        throw new Exception("SSL_Send failure.");
                    }
                }
                // Re-checked because RemoveRequest may have cleared _request while the send was
                // running; the write is then not reported.
                if (_removed)
                    return;
                Logger.Debug("{0} bytes written request {1} socket {2}.",
                    sendBytes.GetLength(), _requestHashCode, _socket.Handle);
                AddCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_BYTES_SENT_SSL, sendBytes.GetLength());
                _request.OnDataWritten(sendBytes, sendBytes.GetLength());
            }
            catch (Exception)
            {
                // Whatever the original exception, the request receives the same SSL_Send failure.
                NotifyError(new Exception("SSL_Send failure."));
            }
        }
        

        ///
        /// <summary>Handles connection failure event.
        /// </summary>
        /// 
        public void ConnectFailure()
        {
            Logger.Debug("connect failure event SSL request {0}.", _requestHashCode);
            if (_removed)
                return;
            // Reaches the request only while it is still attached.
            NotifyError(new Exception("Connect failure"));
        }
        
        ///
        /// <summary>Handles Exception event.
        /// </summary>
        /// 
        public void Exception(Exception e)
        {
            // Any exception the selector reports goes to the request through NotifyError.
            Logger.Debug(e, "Exception on SSL request {0}.", _requestHashCode);
            NotifyError(e);
        }

        ///
        /// <summary>Authenticates SSL connection.
        /// </summary>
        /// 
        ///
        public bool AuthenticateSSL()
        {
            // Runs the handshake on _socket, passing the request's remote host name; called from
            // Connected and from the proxy work item.
            bool bAuth = _sslChannel.Authenticate(_socket, _request.GetRemoteHostName());
            // If the request was removed during the handshake, the result is still returned but
            // nobody is notified.
            if (!_removed)
            {
                if (bAuth)
                {
                    _request.OnConnect(true);
                }
                else
                {
                    Logger.Debug("server authentication failed.");
                    NotifyError(new Exception("SSL authentication failure."));
                }
            }
            return bAuth;
        }
        
        /// <summary>
        /// Matches WaitCallback so AddRequest can queue it; the state argument is not used.
        /// </summary>
        public void AuthenticateSSLThroughProxy(Object state)
        {
            Logger.Debug("Authenticating a proxy SSL connection.");
            // A request cancelled before this work item ran has been removed, and _request with it.
            if (_removed)
                return;
            // A failed handshake has closed the socket already (NotifyError).
            if (AuthenticateSSL())
            {
                Logger.Debug("Adding read/write event to proxy SSL.");
                // Read and write interest is registered only after a successful handshake, so the
                // request's first write goes through the SSL channel.
                _selector.AddReadWrite(_socket, this);
            }
        }

        ///
        /// <summary>Adds request to this socket.
        /// </summary>
        /// 
        public bool AddRequest(IOKNetworkEventProcessor request)
        {
            // Resets the per-request state, because the same socket object is reused across
            // requests on a cached connection.
            _removed = false;
            this._read = this._write = true;
            _request = request;
            _requestHashCode = request.GetHashCode();
            Logger.Debug("Adding SSL request {0}.", _requestHashCode);
            // This attachment marks the request as holding a live socket; the close paths clear
            // it, and RemoveRequest treats its absence as already closed.
            PTSelectorCacheInfo cacheInfo = new PTSelectorCacheInfo(GetParentService(), this);
            request.SetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.cache.info", cacheInfo);
            try
            {
                if (_socket == null)
                {
                    // A socket handed back by RemoveRequest after tunnel setup (SetTunnelData)
                    // comes back here, and the SSL handshake now runs over it.
                    _socket = (Socket)request.GetTunnelData();
                    if (_socket != null)
                    {
                        Logger.Debug("SSL authentication through proxy.");
                        // initiating SSL authentication through proxy
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(AuthenticateSSLThroughProxy));
                        // Returns before the handshake ends; its outcome reaches the request
                        // through OnConnect or OnError.
                        return true;
                    }
                    Logger.Debug("creating a new SSL socket.");
                    // Only IPv4 stream sockets are opened here, and in non-blocking mode.
                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    _socket.Blocking = false;

                    OKIPAddress ipaddr = _request.GetRemoteIPAddress();
                    // Keeps only the text before the first colon, so any port suffix in the
                    // address string is dropped and the port comes from GetRemotePort.
                    string[] ipl = ipaddr.ToString().Split(':');
                    IPAddress ipad = IPAddress.Parse(ipl[0]);
                    EndPoint sockaddr = new IPEndPoint(ipad, _request.GetRemotePort());
                    Logger.Debug("connecting to {0}:{1} request {2} socket {3}.",
                        ipaddr, _request.GetRemotePort(), _requestHashCode, _socket.Handle);
                    // We want to throw an exception if it's impossible to contact the given server.
                    try
                    {
                        // A non-blocking connect normally throws WSAEWOULDBLOCK at once; the
                        // handler below treats that as "in progress".
                        _socket.Connect(sockaddr);
                    }
                    finally
                    {
                        // Registered once Connect has started: a socket polled before that shows
                        // as failed on Linux.
                        _selector.AddConnect(_socket, this);
                    }
                }
                else
                {
                    // A kept socket reuses its finished SSL session, so no handshake is needed.
                    Logger.Debug("cache connection request {0} socket {1}.", _requestHashCode, _socket.Handle);
                    // A closed cached socket is torn down and the caller receives
                    // PTCachedConnectionClosedException.
                    if (isCachedConnectionClosed())
                    {
                        _selector.RemoveSocket(_socket);
                        closeSocket();
                        _request.SetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.cache.info", null);
                        throw new PTCachedConnectionClosedException();
                    }
                    Logger.Debug("enabling IO on request {0} socket {1}.", _requestHashCode, _socket.Handle);
                    _selector.AddReadWrite(_socket, this);
                }
            }
            catch (PTCachedConnectionClosedException cce)
            {
                // Passed to the caller instead of being reported through NotifyError.
                throw cce;
            }
            catch (SocketException se)
            {
                // calling non-blocking connect, ignore the error
                if (se.ErrorCode != PTWinsockError.WSAEWOULDBLOCK)
                {
                    NotifyError(se);
                    return false;
                }
            }
            catch (Exception e)
            {
                Console.Out.WriteLine(e.StackTrace);
                NotifyError(e);
                return false;
            }
            // Also reached after WSAEWOULDBLOCK; the selector later calls Connected or
            // ConnectFailure.
            return true;
        }
        
        /// <summary>Removes request from this socket.
        /// </summary>
        /// 
        /// <param name="request">
        /// </param>
        /// <param name="bCloseConnection">
        /// </param>
        public virtual bool RemoveRequest(IOKNetworkEventProcessor request, bool bCloseConnection)
        {
            Logger.Debug("Removing SSL request {0}.", request.GetHashCode());
            // save the SSL channel so next time we know we have a SSL cached connection
            request.SetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.ssl.channel", _sslChannel);

            // A null value means a close path already ran (server close, NotifyError or an earlier
            // close), so there is nothing to unregister.
            PTSelectorCacheInfo cacheInfo = 
                (PTSelectorCacheInfo)request.GetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.cache.info");

            // occassionally the socket was closed somewhere I can not track down.			
            if (cacheInfo == null)
            {
                Logger.Debug("socket was closed.");
                // already closed.
                return true;
            }
            // Set before unregistering so handlers racing with this call stop before using
            // _request.
            _removed = true;
            _selector.RemoveSocket(_socket);
            // When the connection is kept, _socket stays set, so the next AddRequest takes the
            // cached-connection branch.
            if (bCloseConnection)
            {
                Logger.Debug("closing socket.");
                request.SetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.cache.info", null);
                closeSocket();
            }
            else
            {
                if (request.IsSettingUpTunnel())
                {
                    Logger.Debug("setting proxy connection on request object.");
                    // During tunnel setup the socket is stored on the request and cleared from
                    // cache info, so AddRequest can pick it up later for the proxy handshake.
                    request.SetTunnelData(_socket);
                    request.SetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.cache.info", null);
                }
                else
                {
                    // On a plain keep-alive the channel attachment set above is cleared again; it
                    // remains only when closing or tunnelling.
                    request.SetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.ssl.channel", null);
                }
            }
            // Clearing these makes the TurnOn calls register interest afresh for the next request.
            _request = null;
            _read = _write = false;
            Logger.Debug("Done removing SSL socket.");
            return true;
        }
        
        /// <summary>Removes Requests write notification.
        /// </summary>
        /// 
        /// <param name="request">
        /// </param>
        public bool TurnOffWriteNotification(IOKNetworkEventProcessor request)
        {
            Logger.Debug("TurnOffWrite SSL request {0}.", request.GetHashCode());
            // Interest is removed whatever the flag held; only the TurnOn calls check the flag.
            this._write = false;
            _selector.RemoveWrite(_socket);
            return true;
        }
        
        /// <summary>Removes Requests read notification.
        /// </summary>
        /// 
        /// <param name="request">
        /// </param>
        public bool TurnOffReadNotification(IOKNetworkEventProcessor request)
        {
            Logger.Debug("TurnOffRead SSL request {0}.", request.GetHashCode());
            this._read = false;
            _selector.RemoveRead(_socket);
            return true;
        }

        /// <summary>Turns on Requests write notification.
        /// </summary>
        /// 
        /// <param name="request">
        /// </param>
        public bool TurnOnWriteNotification(IOKNetworkEventProcessor request)
        {
            Logger.Debug("TurnOnWrite SSL request {0}.", request.GetHashCode());
            // Skips registration when write interest is already on.
            if (!_write)
            {
                _write = true;
                _selector.AddWrite(_socket, this);
            }

            return true;
        }
        
        /// <summary>Turns on Requests read notification.
        /// </summary>
        /// 
        /// <param name="request">
        /// </param>
        public bool TurnOnReadNotification(IOKNetworkEventProcessor request)
        {
            Logger.Debug("TurnOnRead SSL request {0}.", request.GetHashCode());
            // Same guard as write: only the first call after a TurnOff or a removal registers read
            // interest.
            if (!_read)
            {
                _read = true;
                _selector.AddRead(_socket, this);
            }
            return true;
        }

        /// <summary>Signals error to attached Requests.
        /// </summary>
        private void NotifyError(Exception e)
        {
            // Requires an attached request, since the counter and the final report both go through
            // _request.
            IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, _request.GetRemoteHostName(), COUNTER_SOCKET_ERRORS_SSL);
            if (e is SocketException)
            {
                SocketException se = (SocketException)e;
                Logger.Warn("Socket exception " + se.Message + ". Error code: " + se.ErrorCode);
            }
            // Unregisters and clears the cache info before closing, so a later RemoveRequest
            // returns early instead of unregistering again.
            _selector.RemoveSocket(_socket);
            _request.SetAttachment("com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.cache.info", null);
            closeSocket();
            // Dropped only after closeSocket, which still needs the channel.
            _sslChannel = null;
            // The request receives the cause wrapped in an XPException.
            _request.OnError(new XPException(e));
        }

        private void closeSocket()
        {
            // Closes the SSL layer first, while the socket is still open, then shuts down and
            // closes the TCP socket.
            if (!_sslChannel.IsClosed())
            {
                Logger.Debug("closing ssl channel.");
                _sslChannel.Close(_socket);
            }
            try
            {
                Logger.Debug("shutting down ssl socket.");
                _socket.Shutdown(SocketShutdown.Both);
                _socket.Close();
            }
            catch (Exception e)
            {
                // Shutdown or Close failures, such as on a socket that never connected, are only
                // logged so that the close path does not throw.
                Logger.Warn(e, "Unexpected exception closing socket.");
            }
        }

        ///
        ///
        /// <summary> 
        /// Silverlight defect: Silverlight has an undocumented connection pool. It creates
        /// an additional connection for new request, but it does not check if the
        /// 'old' cached connection is closed. This is ok, till the cached connection is re-used. 
        /// Then we have to find out whether the cached connection is closed. This 
        /// function does it. 
        /// </summary>
        /// 
        private bool isCachedConnectionClosed()
        {
            // Works only on an idle cached socket: with no request active, readability means the
            // peer closed or sent unexpected data.
            Logger.Debug("Checking if a cached connection is closed.");
            try
            {
                // read
                if (!_socket.Poll(0, SelectMode.SelectRead))
                {
                    // A zero-timeout poll returns at once, and not readable means the socket is
                    // still open.
                    return false;
                }
                Logger.Debug("Socket is closed due to poll returning true");
            }
            catch (Exception e)
            {
                Logger.Debug(e, "Cached connection is closed due to exception.");
                // if any exception then connection is lost
            }
            // Both readable and a polling exception count as closed.
            return true;
        }
    }
}
