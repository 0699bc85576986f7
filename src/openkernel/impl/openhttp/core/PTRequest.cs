using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.interfaces;
using com.dalrilia.openkernel.impl.openhttp.processors;
using com.dalrilia.openkernel.impl.openhttp.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.xp;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
    public class PTRequest : PTOpenHttpBaseObject, IOKNetworkEventProcessor, IHttpParsingCallbacks, IOKNameResolutionResult, IHttpStreamingCallback
    {
        public const string SESSION_SCOPE_DATA_ATTACHMENT_NAME = "SessionScopeData";
        public const string REQUEST_CSP_PREFERENCES_CRC = "RequestCSPPreferencesCRC";
        /// <summary>
        /// Upper bound, 65,536 bytes, on response body bytes buffered in the pass-through stream.
        /// Above it OnBodyDataReceived turns off read notification, and OnStreamSpaceAvailable
        /// turns it back on only once the buffer drops below half, 32,768 bytes. The gap between
        /// the two thresholds keeps reading from switching on and off at every chunk.
        /// </summary>
        public const int MAX_BUFFERED_STREAM_BYTES = 64 * 1024;

        /// <summary>
        /// Event ids passed to InvokePlugins. Each id selects one IHttpCallback method and also
        /// indexes PTBaseProcessor.EVENT_HANDLER_NAMES for the log line, so every id must stay
        /// within that array.
        /// </summary>
        private const int EVENT_REQUEST_SUBMITTED = 1;
        private const int EVENT_REQUEST_HEADERS_SENT = 2;
        private const int EVENT_REQUEST_BODY_SENT = 3;
        private const int EVENT_RESPONSE_HEADERS_RECEIVED = 4;
        private const int EVENT_RESPONSE_BODY_RECEIVED = 5;
        private const int EVENT_TIMEOUT = 6;
        private const int EVENT_REQUEST_FINISHED = 7;

        /// <summary>
        /// Parses the string into a PTUrl and delegates to the IOKUrl constructor, so both
        /// constructors end in the same state.
        /// </summary>
        public PTRequest(PTOpenHttpService service, string strURL, IOKSelector selector) : this(service, new PTUrl(service, strURL), selector)
        {
        }

        /// <summary>
        /// Obtained once in the constructor; Submit uses it only when no remote address was set
        /// beforehand.
        /// </summary>
        private PTDNSResolver DNSRESOLVER = null;

        private IOKHttpHeaders m_responseHeaders = null;
        private IOKHttpHeaders m_requestHeaders = null;
        private IOKUrl m_url = null;

        private XPArrayList m_arrCallbacks = null;
        private PTRequest m_childRequest = null;
        private HttpStreamParser m_HttpParser = null;
        /// <summary>
        /// Current lifecycle state; change it only through SetState so the per-host counters and
        /// the rule that STREAMING is not left for a non-terminal state stay consistent. LINKED
        /// means this request has handed its work to m_childRequest.
        /// </summary>
        private OKHttpRequestState m_objRequestState = OKHttpRequestState.INITIALIZING;

        private IOKSelector m_ptselector = null;

        /// <summary>
        /// Semaphores of waiters registered through RegisterForWait, each holding one permit taken
        /// on the waiter's behalf. Guarded by m_lockSemaphoreList, not by this object.
        /// </summary>
        private XPArrayList m_listSemaphores = null;
        private object m_lockSemaphoreList = null;

        /// <summary>
        /// Retries spent by OnClose when the server closes before headers arrive, bounded by
        /// Config.MaxRetryCount. OnError's single retry is tracked separately in
        /// m_bHaveTriedToRetry.
        /// </summary>
        private int m_iRetryCount = 0;

        private PTRequestStatistics m_statRequest = null;
        private PTResponse m_response = null;

        private PTRequestData m_requestdata = null;

        private HttpRequestTimingInfo m_timinginfo = null;

        /// <summary>
        /// Clock time in ms when Submit started DNS resolution, 0 until then. Together with
        /// m_lTimeoutMs it gives the deadline used by GetTimeLeftForExecution and
        /// CreateLinkedRequest.
        /// </summary>
        private long m_lSubmitTime = 0;
        /// <summary>
        /// Time budget in ms counted from submission, 5000 by default; SetTimeout changes it only
        /// while INITIALIZING.
        /// </summary>
        private long m_lTimeoutMs = 5000;
        private OKHttpException m_objException = null;
        private bool m_bHaveTriedToRetry = false;


        /// <summary>
        /// Scratch array of 10 KB lent to the selector by GetByteBuffer.
        /// </summary>
        private byte[] m_arrByteBuffer = null;
        private OKIPAddress m_addrRemoteIP = null;
        private int m_iRemotePort = 0;
        private XPHashtable m_htAttachments = null;
        /// <summary>
        /// True when no buffer handed out by OnWriteData is still waiting for its OnDataWritten. It
        /// starts true so the first write is allowed, and both retry paths reset it to true before
        /// re-adding the request to the selector.
        /// </summary>
        private bool m_bWriteConfirmed = true;
        private object m_objTunnelData = null;
        private bool m_bShouldBeTunneled = false;

        private bool m_bCanBeStreamed = false;
        /// <summary>
        /// Response body stream created by StartStreaming. Once it exists, GetResponse builds a
        /// response backed by it instead of a buffered body.
        /// </summary>
        private PTPassThroughStream m_streamedResponseBody = null;
        /// <summary>
        /// Optional request body given as a stream. It is written after the buffered headers and
        /// body, and while it stays open the request does not count as fully sent.
        /// </summary>
        private PTPassThroughStream m_streamedRequestBody = null;
        private PTOpenHttpService m_Service = null;

        /// <summary>
        /// Builds a request in INITIALIZING state, bound to the given URL and selector. The stream
        /// parser is given this object as its callback target together with the URL, which is why
        /// SetURL has to rebuild it.
        /// </summary>
        public PTRequest(PTOpenHttpService service, IOKUrl url, IOKSelector selector) : base(service)
        {
            m_Service = service;
            DNSRESOLVER = GetDNSResolver();
            Logger.Info("PTRequest() - creating new internal HTTP request object for url [{0}]", url.ToString());

            m_objRequestState = OKHttpRequestState.INITIALIZING;
            m_bWriteConfirmed = true;
            m_url = url;
            m_ptselector = selector;
            m_HttpParser = new HttpStreamParser(service, this, m_url);
            m_statRequest = new PTRequestStatistics(service);

            // Request headers are bound to the url of the request
            m_requestHeaders = new PTHttpHeaders(service, true);
            m_requestHeaders.SetURL(m_url);

            m_listSemaphores = new XPArrayList();
            m_lockSemaphoreList = new object();
            m_responseHeaders = null;
            m_arrCallbacks = new XPArrayList();
            m_childRequest = null;
            m_arrByteBuffer = new byte[10 * 1024];
            m_addrRemoteIP = null;
            m_htAttachments = new XPHashtable();
            m_response = null;
            m_requestdata = new PTRequestData(service);
            m_timinginfo = new HttpRequestTimingInfo(service);
        }

        #region Generic Accessors

        /*
         * SetURL - only allowed while the request is initializing
         */
        public virtual bool SetURL(IOKUrl url)
        {
            if (m_objRequestState != OKHttpRequestState.INITIALIZING)
            {
                Logger.Warn("SetURL() - called when the state is NOT initializing [{0} - {1}].", m_objRequestState.GetStatusID(), m_objRequestState.GetStatusDescription());
                return false;
            }

            Logger.Debug("SetURL() - setting url of the request to [{0}]", url.ToString());
            // Replacing the URL also replaces the parser, because the parser was built with the
            // old URL, and rebinds the request headers to the new one.
            m_url = url;
            m_HttpParser = new HttpStreamParser(GetParentService(), this, m_url);
            m_requestHeaders.SetURL(m_url);
            return true;
        }

        /// <summary>
        /// Holds the exception recorded by OnError, or null. It is stored even when the following
        /// cancel to ERROR is refused because the request had already finished.
        /// </summary>
        public virtual OKHttpException GetException()
        {
            return m_objException;
        }

        /*
         * GetSetResponse
         */
        public virtual PTResponse GetResponse()
        {
            // Streaming takes precedence over completion: once a response stream exists, the
            // response carries only the headers and that stream, with a null body. The PTResponse
            // is built once and cached, so later calls return the same object.
            if (OKHttpRequestState.STREAMING == m_objRequestState || null != m_streamedResponseBody)
            {
                if (null == m_response)
                {
                    Logger.Debug("GetResponse() - Creating streaming response object for URL [{0}]", m_url);
                    m_response = new PTResponse(GetParentService(), m_responseHeaders, m_HttpParser.GetHeadersAsString(), null, m_url, m_streamedResponseBody);
                }
            }
            else if (m_objRequestState == OKHttpRequestState.DONE || m_objRequestState == OKHttpRequestState.LINKED)
            {
                if (null == m_response)
                {
                    Logger.Debug("GetResponse() - Creating response complete response object for URL [{0}]", m_url);
                    m_response = new PTResponse(GetParentService(), m_responseHeaders, m_HttpParser.GetHeadersAsString(), m_HttpParser.GetBody(), m_url, null);
                    // The parser's buffered body moves into the response and is then cleared from
                    // the parser, so afterwards the body lives only in the cached response.
                    m_HttpParser.ClearBody();
                }
            }
            else
            {
                Logger.Debug("GetResponse() - called when state is not LINKED, DONE or STREAMING. ");
            }
            // Outside those states this returns whatever was cached, which is null unless a
            // response was built or set earlier.
            return m_response;
        }

        public virtual bool SetResponse(PTResponse response, bool bResponseIsFromCache)
        {
            // Accepted before submission or in a terminal state other than LINKED, and refused
            // while the request is in flight. Example: a callback that answers from a cache during
            // the submitted event calls this with true. The cache hit is marked, the state moves
            // from INITIALIZING to DONE through Cancel, and Submit then returns true without
            // touching the network.
            if (m_objRequestState == OKHttpRequestState.INITIALIZING
                || (m_objRequestState.IsTerminalState() && m_objRequestState != OKHttpRequestState.LINKED))
            {
                m_response = response;
                if (bResponseIsFromCache)
                {
                    m_timinginfo.MarkCacheHit();
                }

                // A response set before submission finishes the request
                if (m_objRequestState == OKHttpRequestState.INITIALIZING)
                {
                    // Cancel(DONE) also releases any waiters that registered before submission.
                    Cancel(OKHttpRequestState.DONE);
                }
                return true;
            }
            return false;
        }

        public virtual IOKUrl GetRequestURL()
        {
            return m_url;
        }

        public virtual HttpRequestTimingInfo GetTimings()
        {
            return m_timinginfo;
        }

        /*
         * GetSetHttpCallback
         */
        public virtual bool SetHttpCallback(IHttpCallback callback)
        {
            // Callbacks can only be added before Submit. Each one is initialized with a null
            // argument before it joins the list, and InvokePlugins later calls them in list order.
            lock (this)
            {
                if (m_objRequestState != OKHttpRequestState.INITIALIZING)
                {
                    // Can't set callback when request has been submitted
                    return false;
                }
                callback.OnInitialize(null);
                m_arrCallbacks.Add(callback);
                return true;
            }
        }

        /*
         * GetSetSelector
         */
        public virtual bool SetSelector(IOKSelector sel)
        {
            lock (this)
            {
                if (m_objRequestState != OKHttpRequestState.INITIALIZING)
                {
                    // Can't set selector when request has been submitted
                    return false;
                }
                m_ptselector = sel;
                return true;
            }
        }

        public virtual IOKSelector GetSelector()
        {
            lock (this)
            {
                return m_ptselector;
            }
        }

        /*
         * GetSetRequestHeaders
         */
        public virtual IOKHttpHeaders GetRequestHeaders()
        {
            lock (this)
            {
                return m_requestHeaders;
            }
        }



        /*
         * GetSetStream
         */
        public virtual void StreamingEnabled(bool bStreaming)
        {
            // Ignored without notice after submission, unlike the other setters, which report
            // false.
            if (OKHttpRequestState.INITIALIZING == m_objRequestState)
            {
                m_bCanBeStreamed = bStreaming;
            }
        }

        public virtual bool StreamingEnabled() { return m_bCanBeStreamed; }


        /// <summary>
        /// Must be set before Submit; OnWriteData reads from this stream only after the buffered
        /// headers and body have all been sent.
        /// </summary>
        public virtual bool SetRequestStream(PTPassThroughStream requestStream)
        {
            if (OKHttpRequestState.INITIALIZING == m_objRequestState)
            {
                m_streamedRequestBody = requestStream;
                return true;
            }
            else
            {
                return false;
            }
        }


        public virtual PTPassThroughStream GetRequestStream()
        {
            return m_streamedRequestBody;
        }

        public virtual IOKHttpInputStream GetInputStream()
        {
            return m_streamedResponseBody;
        }

        #endregion

        /*
         * Submit
         */
        public virtual bool Submit()
        {
            lock (this)
            {
                // Check state
                if (m_objRequestState != OKHttpRequestState.INITIALIZING)
                {
                    Logger.Warn("Submit() - State of the request is not INITIALIZING.");
                    // A second Submit on a request that is already in flight also fails that
                    // request, because OnError cancels it with ERROR.
                    OnError(new OKHttpInvalidStateException(OKHttpRequestState.INITIALIZING, m_objRequestState, "Exception occured in Submit()"));
                    return false;
                }

                Logger.Info("Submit() - Submitting request for URL [{0}].", m_url.ToString());

                // Exceptions thrown from here on, including those from callbacks and the
                // attachment cast, go to OnError and make Submit return false.
                try
                {
                    // Mark time when the request is submitted
                    m_timinginfo.MarkRequestStartTime();

                    // Invoke plug-ins interested in notification
                    InvokePlugins(EVENT_REQUEST_SUBMITTED);

                    // If the state is LINKED or DONE, then one of the plug-ins already processed the request.
                    if (m_objRequestState == OKHttpRequestState.LINKED)
                    {
                        // A submitted callback can finish the request on its own, either by
                        // linking it to a child or by calling SetResponse, which moves it to DONE.
                        // In both cases nothing goes to the network.
                        Logger.Info("Submit() - Request was processed by one of the plug-ins. New state is LINKED. Request is not submitted to the network.");
                        return true;
                    }
                    else if (m_objRequestState == OKHttpRequestState.DONE)
                    {
                        Logger.Info("Submit() - Request was processed by one of the plug-ins. New state is DONE. Request is not submitted to the network.");
                        return true;
                    }
                    else if (m_objRequestState != OKHttpRequestState.INITIALIZING)
                    {
                        // Any other state that a callback leaves behind is treated as an error and
                        // handled by the catch below.
                        throw new XPException("Submit() - Invalid request state [" + m_objRequestState.GetStatusID() + " - " + m_objRequestState.GetStatusDescription() + "]");
                    }

                    /* Prepare Request Buffer to be sent */
                    m_requestdata.SetHeaders(m_requestHeaders.ToByteArray());

                    /* Resolve hostname */
                    m_lSubmitTime = XPSystem.GetCurrentTimeMilliSec();
                    // The headers were serialized into the request data just above, so header
                    // edits made after this point only take effect if a retry rebuilds the data.
                    // The submit time recorded just before starts the timeout clock.
                    SetState(OKHttpRequestState.RESOLVING_HOSTNAME);
                    m_timinginfo.MarkDNSResolutionStartTime();
                    // An address set through SetRemoteIPAddress skips DNS. OnResolve then runs on
                    // this thread with the URL authority and a null state, moving the request to
                    // CONNECTING_TO_HOST and into the selector before Submit returns.
                    if (m_addrRemoteIP != null)
                    {
                        OnResolve(m_url.GetAuthority(), null, m_addrRemoteIP);
                    }
                    else
                    {
                        // Session-scope data stored under SESSION_SCOPE_DATA_ATTACHMENT_NAME is
                        // passed to the resolver. The attachment must be an XPHashtable or null,
                        // otherwise the cast throws and the catch fails the request. The result
                        // arrives later through one of the OnResolve overloads.
                        XPHashtable htSessionScopeData = (XPHashtable)GetAttachment(SESSION_SCOPE_DATA_ATTACHMENT_NAME);
                        DNSRESOLVER.Resolve(m_url.GetAuthority(), htSessionScopeData, this);
                    }
                }

                catch (Exception e)
                {
                    Logger.Warn(e, "Submit() - Error while submitting request for URL [{0}].", m_url != null ? m_url.ToString() : "null");
                    OnError(new OKHttpException(m_objRequestState, e));
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Only before submission; CreateLinkedRequest relies on this to give the new child, which
        /// is still INITIALIZING, its time budget.
        /// </summary>
        public virtual bool SetTimeout(long lTimeoutMS)
        {
            lock (this)
            {
                if (m_objRequestState != OKHttpRequestState.INITIALIZING)
                {
                    return false;
                }
                m_lTimeoutMs = lTimeoutMS;
                return true;
            }
        }

        public virtual long GetTimeout()
        {
            lock (this)
            {
                return m_lTimeoutMs;
            }
        }

        /// <summary>
        /// Milliseconds left before the deadline, computed as timeout plus submit time minus now:
        /// 5000 + 1000 - 3500 = 2500. A terminal request gives -1, which WaitForRequests treats as
        /// finished. A LINKED request reports its child's value, following the whole chain of
        /// links.
        /// </summary>
        public virtual long GetTimeLeftForExecution()
        {
            lock (this)
            {
                if (m_objRequestState == OKHttpRequestState.LINKED)
                {
                    return m_childRequest.GetTimeLeftForExecution();
                }
                else if (m_objRequestState.IsTerminalState())
                {
                    return -1;
                }
                else
                {
                    return (m_lTimeoutMs + m_lSubmitTime - XPSystem.GetCurrentTimeMilliSec());
                }
            }
        }

        public virtual long GetSubmitTime()
        {
            lock (this)
            {
                return m_lSubmitTime;
            }
        }

        /// <summary>
        /// Cancels into CANCELED; the overload decides what happens for each current state.
        /// </summary>
        public virtual bool Cancel()
        {
            lock (this)
            {
                return Cancel(OKHttpRequestState.CANCELED);
            }
        }

        /// <summary>
        /// Moves the request into the given terminal state; non-terminal targets are refused. A
        /// request already DONE, ERROR or CANCELED returns false, and a LINKED request passes the
        /// cancel on to its child. In-flight network states are first removed from the selector
        /// with the close-socket flag set. Any other state, such as STREAMING, keeps its state but
        /// still releases waiters and returns true.
        /// </summary>
        public virtual bool Cancel(OKHttpRequestState state)
        {
            lock (this)
            {
                if (!state.IsTerminalState())
                {
                    return false;
                }

                if (m_objRequestState == OKHttpRequestState.INITIALIZING)
                {
                    // Mark request state
                    SetState(state);
                }

                    // Check state of the request
                // Can't cancel if the request has been processed
                else if (m_objRequestState == OKHttpRequestState.DONE)
                {
                    return false;
                }
                else if (m_objRequestState == OKHttpRequestState.ERROR)
                {
                    return false;
                }
                else if (m_objRequestState == OKHttpRequestState.CANCELED)
                {
                    return false;
                }
                else if (m_objRequestState == OKHttpRequestState.LINKED)
                {
                    return m_childRequest.Cancel(state);
                }
                else if (m_objRequestState == OKHttpRequestState.RESOLVING_HOSTNAME)
                {
                    // While resolving, only the state changes. A later successful OnResolve sees
                    // CANCELED and returns, while a cancel into DONE or ERROR reaches OnResolve's
                    // invalid-state check and goes through OnError.
                    SetState(state);
                }
                else if (m_objRequestState == OKHttpRequestState.CONNECTING_TO_HOST
                    || m_objRequestState == OKHttpRequestState.SENDING_REQUEST_HEADERS
                    || m_objRequestState == OKHttpRequestState.SENDING_REQUEST_BODY
                    || m_objRequestState == OKHttpRequestState.WAITING_FOR_RESPONSE
                    || m_objRequestState == OKHttpRequestState.RECEIVING_RESPONSE_HEADERS
                    || m_objRequestState == OKHttpRequestState.RECEIVING_RESPONSE_BODY)
                {
                    Logger.Debug("Cancel() - finishing request processing.");
                    m_ptselector.RemoveRequest(this, true);
                    SetState(state);
                }

                // Reached for every accepted cancel except the LINKED branch, which returns the
                // child's result; the waiters were moved to the child when the link was made.
                ReleaseSemaphore();
                return true;
            }
        }

        /***************************************************************************************
         *                                                                                     *
         *   Request may or may not be secured, but we don't treat requests that set up tunnels*
         *   as secured.                                                                       *
         *                                                                                     *
         ***************************************************************************************/

        public virtual bool IsSecure()
        {
            bool bIsSecure = m_url.IsSecure() && !IsSettingUpTunnel();
            Logger.Debug("IsSecure() - returning [{0}]", bIsSecure ? "TRUE" : "FALSE");

            return bIsSecure;
        }

        public virtual bool IsSettingUpTunnel()
        {
            // Tunnel setup is recognized only by the request method being CONNECT, compared
            // without regard to case.
            return XPStringUtility.CompareIgnoreCase("CONNECT", GetRequestHeaders().GetMethod()) == 0;
        }

        /// <summary>
        /// Set by callers through ShouldBeTunneled. OnError checks it to decide whether a
        /// NoCachedSelectorException is answered with a proxy CONNECT request.
        /// </summary>
        public virtual bool ShouldBeTunnelled()
        {
            Logger.Debug("ShouldBeTunneled() - returning {0}", m_bShouldBeTunneled ? "TRUE" : "FALSE");
            return m_bShouldBeTunneled;
        }

        public virtual void ShouldBeTunneled(bool bShould)
        {
            m_bShouldBeTunneled = bShould;
        }

        public virtual OKIPAddress GetRemoteIPAddress()
        {
            return m_addrRemoteIP;
        }

        /// <summary>
        /// An address set before Submit makes Submit skip DNS resolution and connect to this
        /// address.
        /// </summary>
        public virtual void SetRemoteIPAddress(OKIPAddress address)
        {
            m_addrRemoteIP = address;
        }

        public virtual string GetRemoteHostName()
        {
            return m_url.GetAuthorityWithoutPort();
        }

        public virtual int GetRemotePort()
        {
            // Zero means no override, so the port comes from the URL.
            if (m_iRemotePort != 0)
            {
                return m_iRemotePort;
            }
            return GetURLPort();
        }

        public virtual void SetRemotePort(int remotePort)
        {
            m_iRemotePort = remotePort;
        }

        public virtual int GetURLPort()
        {
            return m_url.GetPort();
        }

        /*
         * GetSetAttachment - generic key/value store for attachment. 
         * GetAttachment returns the value stored with the key
         */
        public virtual object GetAttachment(object key)
        {
            // Attachments are guarded by locking the table itself, independent of the request's
            // own lock.
            lock (m_htAttachments)
            {
                return m_htAttachments.GetElement(key);
            }
        }

        public virtual void SetAttachment(object key, object sc)
        {
            lock (m_htAttachments)
            {
                // A null value is passed to the table as it is; this method only logs it.
                m_htAttachments.PutElement(key, sc);
                if (sc == null)
                {
                    Logger.Debug("SetAttachment() - Storing null with the key [{0}]", key);
                }
            }
        }

        /*
         * GetTunnelData/SetTunnelData
         */
        public virtual object GetTunnelData()
        {
            return m_objTunnelData;
        }

        public virtual void SetTunnelData(object data)
        {
            m_objTunnelData = data;
        }

        /***************************************************************************
         *   Implementation of the IOKNetworkEventProcessor interface               *
         *                                                                          *
         ***************************************************************************/
        public virtual OKBuffer GetByteBuffer(bool bForReading)
        {
            // The bForReading flag is ignored: reads and writes share the one 10 KB array, which
            // is why OnReadData copies the received bytes out before parsing.
            return OKBuffer.wrap(m_arrByteBuffer);
        }

        /// <summary>
        /// Handles bytes read from the socket. It copies them, records the first-byte time when
        /// nothing was received before, feeds them to the parser, whose return value becomes the
        /// new state, then applies the completion rules for responses without Content-Length. It
        /// returns true only when that leaves a terminal state other than STREAMING, after
        /// OnRequestFinished has run without forcing the socket closed.
        /// </summary>
        public virtual bool OnReadData(OKBuffer byteBuffer)
        {
            lock (this)
            {
                Logger.FunctionBegin("OnReadData");

                int iBytesRead = byteBuffer.GetLength();
                byte[] data = new byte[iBytesRead];
                XPArray.Copy(byteBuffer.GetData(), 0, data, 0, iBytesRead);

                if (m_statRequest.GetBytesReceived() == 0)
                {
                    m_timinginfo.MarkResponseReceiveStart();
                }

                m_statRequest.AddBytesReceived(iBytesRead);

                Logger.PerformanceEnd("OnReadData() - Received [" + m_statRequest.GetBytesReceived() + "] bytes.", m_timinginfo.GetResponseReceiveStartTime());
                // SetState refuses to leave STREAMING for a non-terminal state, so once streaming
                // has started the parser's states do not overwrite it.
                SetState(m_HttpParser.Parse(data));
                // Applied after parsing because responses such as 204 or 304 without
                // Content-Length give the parser no length that tells it the body is over.
                SetState(CheckForResponsesWithNoContentLength());


                if (m_objRequestState.IsTerminalState() && OKHttpRequestState.STREAMING != m_objRequestState)
                {
                    m_timinginfo.MarkResponseReceiveEnd();
                    Logger.Debug("OnReadData() - Got full response. Calling OnRequestFinished()...");
                    OnRequestFinished(false);
                    Logger.FunctionEnd("OnReadData");
                    return true;
                }

                Logger.FunctionEnd("OnReadData");
                return false;
            }
        }

        /// <summary>
        /// Supplies the next buffer for the selector to write. Buffered headers and body go first,
        /// from the current send offset, and an open request stream is read only once they are
        /// exhausted. It returns null when nothing is ready, and throws if called again before
        /// OnDataWritten confirmed the previous buffer, since the send offset only moves on
        /// confirmation.
        /// </summary>
        public virtual OKBuffer OnWriteData()
        {
            lock (this)
            {
                if (!m_bWriteConfirmed)
                {
                    throw new XPException("OnWriteData() was called second time in a row before calling OnDataWritten().");
                }

                if (0 == m_statRequest.GetBytesSent())
                {
                    m_timinginfo.MarkRequestSendStartTime();
                }


                if (m_requestdata.HaveDataToSend())
                {
                    // The request data reports whether it is still sending headers or already the
                    // body, and the request state follows it; OnDataWritten relies on this to
                    // detect the switch to the body.
                    SetState(m_requestdata.GetSendingState());

                    byte[] data = m_requestdata.GetData();
                    // Example: 300 bytes of data with 120 already confirmed gives offset 120 and a
                    // buffer of 180 bytes.
                    int iSendLength = data.Length - m_requestdata.GetDataOffset();

                    m_bWriteConfirmed = false;
                    return OKBuffer.wrap(data, m_requestdata.GetDataOffset(), iSendLength);
                }
                else if (null != m_streamedRequestBody && m_streamedRequestBody.IsOpen())
                {
                    Logger.Debug("OnWriteData() - trying to read data from the stream.");
                    // A null read means the stream has nothing to offer yet; the method then
                    // returns null and the write stays confirmed.
                    byte[] data = m_streamedRequestBody.Read(1);
                    if (null != data)
                    {
                        m_bWriteConfirmed = false;
                        Logger.Debug("OnWriteData() - successfully read [{0}] bytes out of the stream.", data.Length);
                        return OKBuffer.wrap(data);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Confirms a write. It counts the bytes and advances the request data offset, fires the
        /// headers-sent event when sending crosses from headers into body, and once everything is
        /// sent turns off write notification and moves to RECEIVING_RESPONSE_HEADERS. It always
        /// returns 0.
        /// </summary>
        public virtual int OnDataWritten(OKBuffer byteBuffer, int iBytesWritten)
        {
            lock (this)
            {
                m_bWriteConfirmed = true;
                m_statRequest.AddBytesSent(iBytesWritten);
                m_requestdata.RegisterDataSent(iBytesWritten);

                if (byteBuffer.GetLength() > iBytesWritten)
                {
                    Logger.Info("OnDataWritten() - detected incomplete write. [{0}] bytes sent out of [{1}]", iBytesWritten, byteBuffer.GetLength());
                    // Stream data was read into a one-off buffer, so on a short write the unsent
                    // tail is pushed back into the stream; buffered headers and body need no such
                    // step because their offset already moved by the bytes written. Example: a
                    // 1000-byte stream chunk with 600 bytes written pushes back 400 bytes.
                    if (m_streamedRequestBody != null && !m_requestdata.HaveDataToSend())
                    {
                        byte[] dataLeft = new byte[byteBuffer.GetLength() - iBytesWritten];
                        Logger.Info("OnDataWritten() - pushing [{0}] bytes back into the stream. ", dataLeft.Length);
                        XPArray.Copy(byteBuffer.GetData(), iBytesWritten, dataLeft, 0, dataLeft.Length);
                        m_streamedRequestBody.Push(dataLeft);
                    }

                }
                else
                {
                    Logger.Info("OnDataWritten() - sent [{0}] bytes to [{1}].", iBytesWritten, m_url);
                }

                // The request data switches its sending state to body once all header bytes are
                // confirmed, while the request state still shows headers until the next
                // OnWriteData. That difference marks the exact write that finished the headers.
                if (m_objRequestState == OKHttpRequestState.SENDING_REQUEST_HEADERS && m_requestdata.GetSendingState() == OKHttpRequestState.SENDING_REQUEST_BODY)
                {
                    InvokePlugins(EVENT_REQUEST_HEADERS_SENT);
                }

                // Sending ends when the buffered data is exhausted and there is no request stream,
                // or when the request stream has been closed. An open stream keeps the write side
                // active even when nothing is buffered.
                if ((!m_requestdata.HaveDataToSend() && m_streamedRequestBody == null)
                    || (m_streamedRequestBody != null && !m_streamedRequestBody.IsOpen()))
                {
                    m_timinginfo.MarkRequestSendEndTime();
                    m_ptselector.TurnOffWriteNotification(this);
                    InvokePlugins(EVENT_REQUEST_BODY_SENT);
                    SetState(OKHttpRequestState.RECEIVING_RESPONSE_HEADERS);
                }

                return 0;
            }
        }

        /// <summary>
        /// A failed connect is reported as an OKHttpException, so it skips OnError's retry. The
        /// request fails with ERROR, and its address is registered as failed with the load
        /// balancer.
        /// </summary>
        public virtual int OnConnect(bool bSuccessful)
        {
            lock (this)
            {
                if (!bSuccessful)
                {
                    // Failed to connect
                    string strError = "Connection to the host [" + GetRemoteHostName() + ":" + GetRemotePort() + "] failed.";
                    Logger.Warn("OnConnect() - {0}", strError);
                    OnError(new OKHttpException(m_objRequestState, strError));
                }

                return 0;
            }
        }

        /// <summary>
        /// Central failure path. A NoCachedSelectorException on a tunnelled secure request is
        /// answered with a proxy CONNECT request instead of failing. HTTP exceptions, given
        /// directly or as the inner exception, are recorded as they are. Other exceptions get one
        /// retry if no response byte has arrived, and are otherwise wrapped together with the byte
        /// counts. Every case that is not retried cancels with ERROR and reports the remote address
        /// as failed.
        /// </summary>
        public virtual void OnError(XPException e)
        {
            lock (this)
            {
                if (e is NoCachedSelectorException && ShouldBeTunnelled() && IsSecure())
                {
                    PTRequest ptReq = CreateConnectRequestForProxy();
                    // CreateConnectRequestForProxy links this request to the new CONNECT request,
                    // so from now on this request is LINKED and its state, waiters and
                    // cancellation follow the CONNECT request.
                    ptReq.Submit();
                    return;
                }
                else if (e is OKHttpException)
                {
                    m_objException = (OKHttpException)e;
                }
                else
                {
                    if (e.GetInnerException() != null && e.GetInnerException() is OKHttpException)
                    {
                        m_objException = (OKHttpException)e.GetInnerException();
                    }
                    else
                    {
                        // Allowed once per request, and only while no response byte has arrived,
                        // so a request that already produced response data is not resent by this
                        // path.
                        if (m_statRequest.GetBytesReceived() == 0 && !m_bHaveTriedToRetry)
                        {
                            // We will assume here that the request did not get to the remote host, and try sending it again.    
                            m_bHaveTriedToRetry = true;
                            Logger.Info(e, "OnError() - Got exception before receiveing any data for URL [{0}]. Will re-try.", GetRequestURL().ToString());

                            // Create a copy of the request
                            m_requestdata = new PTRequestData(GetParentService(), GetRequestHeaders(), GetRequestBody());

                            // Channel is already open, we will just stop listening. Don't close the channel.
                            m_ptselector.RemoveRequest(this, true);

                            // Submit the request
                            m_bWriteConfirmed = true;
                            // Re-adding the request to the selector restarts writing from the
                            // rebuilt request data, beginning with the first header byte; the
                            // request state is left as it was.
                            m_ptselector.AddRequest(this);
                            return;
                        }


                        // The byte counts travel with the exception to record how far the exchange
                        // got before it failed.
                        m_objException = new OKHttpException(m_objRequestState, m_statRequest.GetBytesReceived(), m_statRequest.GetBytesSent(), (Exception)e);
                    }
                }

                Logger.Warn(e, "OnError() - Cancelling request to [{0}] because of exception.", GetRequestURL().ToString());
                // Cancel refuses requests already DONE, ERROR or CANCELED, so an error after
                // completion records the exception without changing the state.
                Cancel(OKHttpRequestState.ERROR);

                OKIPAddress ipaddr = GetRemoteIPAddress();
                if (null != ipaddr)
                {
                    // The address is registered as failed whenever one is set, even when Cancel
                    // refused the change.
                    GetLoadBalancer().RegisterFailure(ipaddr);
                }
            }
        }

        /// <summary>
        /// Builds the CONNECT request that opens a tunnel through a proxy: a child linked to this
        /// request for the same URL, carrying this request's headers without cookies or body, with
        /// the method CONNECT and the authority as the path. Creating it makes this request LINKED
        /// and moves its waiters to the child.
        /// </summary>
        public virtual PTRequest CreateConnectRequestForProxy()
        {
            PTRequest connect = CreateLinkedRequest(GetRequestURL());
            connect.GetRequestHeaders().RemoveHeader("Host");
            connect.GetRequestHeaders().SetRawHeader(GetRequestHeaders().TOString());
            connect.GetRequestHeaders().ClearCookies();
            connect.ClearRequestBody(); // clear the request body
            connect.GetRequestHeaders().SetMethod("CONNECT"); // change the request method to CONNECT
            connect.GetRequestHeaders().SetPath(GetRequestURL().GetAuthority()); // Path is host:port

            return connect;
        }

        /// <summary>
        /// Handles the server closing the connection. With no byte or no complete headers yet, the
        /// request is resent up to Config.MaxRetryCount times in the same way OnError retries.
        /// After that OnError receives a plain XPException, which allows one more retry if no byte
        /// arrived and OnError's own retry is still unused. With headers in hand, the close ends
        /// the response: the state becomes DONE and the socket is closed.
        /// </summary>
        public virtual void OnClose()
        {
            lock (this)
            {
                if (m_statRequest.GetBytesReceived() == 0 || null == m_responseHeaders)
                {
                    if (m_iRetryCount < Config.MaxRetryCount())
                    {
                        Logger.Info("OnClose() - Socket was closed before we got back complete headers. Data read from the network - [{0}] bytes. Will re-try url [{1}].", m_statRequest.GetBytesReceived(), GetRequestURL().ToString());
                        m_requestdata = new PTRequestData(GetParentService(), GetRequestHeaders(), GetRequestBody());
                        m_ptselector.RemoveRequest(this, true);
                        m_bWriteConfirmed = true;
                        m_iRetryCount++;
                        m_ptselector.AddRequest(this);
                    }
                    else
                    {
                        Logger.Warn("OnClose() - Socket was closed before we got back complete headers. Data read from the network - [{1}] bytes. Number of retries - [{2}]. Registerring error for URL [{0}].", GetRequestURL().ToString(), m_statRequest.GetBytesReceived(), m_iRetryCount);
                        OnError(new XPException("No data received from the remote server!"));
                    }
                }
                else
                {
                    Logger.Debug("OnClose() - Socket was closed by the remote server. Finalizing the request [{0}]", GetRequestURL().ToString());
                    // Covers bodies delimited by the connection closing: whatever the parser has
                    // buffered up to this point is the body.
                    SetState(OKHttpRequestState.DONE);
                    OnRequestFinished(true);
                }
            }
        }

        /// <summary>
        /// Parser callback for complete response headers. It stores them for GetResponse, for the
        /// checks on responses without Content-Length and for the keep-alive decision, then fires
        /// the headers-received event to the callbacks.
        /// </summary>
        public virtual bool OnResponseHeadersReceived(IOKHttpHeaders headers)
        {
            m_responseHeaders = headers;

            if (Config.HttpTraceBodyAndHeaders())
            {
                Logger.Debug("OnResponseHeadersReceived() - Got complete headers from the remote server for URL [{0}]\r\n[{1}]", GetRequestURL().ToString(), headers.TOString());
            }
            InvokePlugins(EVENT_RESPONSE_HEADERS_RECEIVED);
            return true;
        }

        /// <summary>
        /// Without streaming this only records that body bytes are arriving. In STREAMING, SetState
        /// refuses the non-terminal change, so the state stays STREAMING and the chunk goes into
        /// the response stream. A refused Put returns false, and a stream closed by its reader ends
        /// the request with DONE and a closed socket.
        /// </summary>
        public virtual bool OnBodyDataReceived(byte[] arrBodyData)
        {
            SetState(OKHttpRequestState.RECEIVING_RESPONSE_BODY);
            if (OKHttpRequestState.STREAMING == m_objRequestState && m_streamedResponseBody != null)
            {
                try
                {
                    if (!m_streamedResponseBody.Put(arrBodyData))
                    {
                        Logger.Warn("OnBodyDataReceived() - could not write data into the stream.");
                        return false;
                    }
                }
                catch (XPException)
                {
                    Logger.Info("OnBodyDataReceived() - stream was closed by the client (most likely a user just stopped the download.");
                    SetState(OKHttpRequestState.DONE);
                    OnRequestFinished(true);
                    return false;
                }
                // Reading pauses here and resumes from OnStreamSpaceAvailable once the consumer
                // has drained the buffer.
                if (m_streamedResponseBody.GetStreamBytesBuffered() > MAX_BUFFERED_STREAM_BYTES)
                {
                    Logger.Debug("OnBodyDataReceived() - stream buffer reached limit, turning off read notification.");
                    m_ptselector.TurnOffReadNotification(this);
                }
            }
            return true;
        }

        /***************************************************************************
         *   Implementation of the IOKNetworkEventProcessor interface               *
         *                                                                          *
         ***************************************************************************/

        /***************************************************************************
         *   Implementation of the IOKNameResolutionResult interface                *
         ***************************************************************************/


        public virtual void OnResolve(string hostName, object state, OKIPAddress address)
        {
            // Handles a successful resolution. A request cancelled while resolving is dropped
            // quietly, and any other unexpected state fails through OnError. Otherwise the address
            // is stored and the request is handed to the selector. Exceptions from the selector go
            // to OnError, wrapped in XPException when they are not one already.
            m_timinginfo.MarkDNSResolutionEndTime();

            // Only CANCELED is ignored; a cancel into DONE or ERROR during resolution reaches the
            // state check below.
            if (m_objRequestState == OKHttpRequestState.CANCELED)
            {
                Logger.Debug("OnResolve() - Event was called after the request has been cancelled.");
                return;
            }

            // Check state
            if (m_objRequestState != OKHttpRequestState.RESOLVING_HOSTNAME)
            {
                OnError(new OKHttpInvalidStateException(OKHttpRequestState.RESOLVING_HOSTNAME, m_objRequestState, "Exception occured in OnResolve()"));
                Logger.Warn("OnResolve() - State of the request is not RESOLVING_HOSTNAME.");
                return;
            }

            try
            {
                // Set before AddRequest, so the request is already in CONNECTING_TO_HOST when the
                // selector takes it over; a Cancel from then on removes it from the selector.
                SetState(OKHttpRequestState.CONNECTING_TO_HOST);

                m_addrRemoteIP = address;


                // Pass the request to the network layer
                Logger.Debug("OnResolve() - Successfully resolved host for URL [{0}]. Passing request to the network layer.", GetRequestURL().ToString());
                m_ptselector.AddRequest(this);
            }
            catch (Exception e)
            {
                if (e is XPException)
                {
                    OnError((XPException)e);
                }
                else
                {
                    OnError(new XPException(e));
                }
            }
        }

        public virtual void OnResolve(String hostName, object state, XPException e)
        {
            // Resolution failed: the cause is wrapped in a host-resolution exception and the
            // request fails through OnError.
            m_timinginfo.MarkDNSResolutionEndTime();
            Logger.Warn(e, "OnResolve() - Failed to resolve hostname [{0}]. Cancelling request.", GetRemoteHostName());
            OnError(new OKHttpHostResolutionException(hostName, e));
        }

        /***************************************************************************
         *   Implementation of the IOKNameResolutionResult interface                *
         ***************************************************************************/
        private void OnRequestFinished(bool bShouldCloseSocket)
        {
            // Completes a request. For a non-streaming request it closes any response stream,
            // decides whether the socket may be reused, removes the request from the selector,
            // fires the finished event and records the end time. For a STREAMING request it leaves
            // the request in the selector so body data keeps flowing. Both paths then reset the
            // address's failure record and release the waiters unless the request is LINKED.
            if (OKHttpRequestState.STREAMING != m_objRequestState)
            {
                Logger.Debug("OnRequestFinished() - Received full response.");
                if (m_streamedResponseBody != null)
                {
                    Logger.Debug("OnRequestFinished() - closing the stream.");
                    m_streamedResponseBody.Close();
                }
                // Missing response headers count as Connection: close. Example: with the flag
                // passed as false and no other condition, an HTTP/1.1 request answered with
                // Connection: keep-alive keeps its socket, while the same answer to an HTTP/1.0
                // request closes it.
                String strConnectionHeader = m_responseHeaders != null ? m_responseHeaders.GetHeader("Connection") : "close";

                // Do not attempt to keep 1.0 connections alive
                String protUrl = m_requestHeaders.GetProtocolVersion();
                Boolean is_10 = protUrl != null && XPStringUtility.EqualsIgnoreCase(protUrl, "HTTP/1.0");

                Boolean connection_close = strConnectionHeader != null && XPStringUtility.EqualsIgnoreCase(strConnectionHeader, "close");
                bShouldCloseSocket |= connection_close | is_10;

                // If we're forecting content into the stream don't reuse a socket.
                // Server topology may say otherwise!
                if (null != m_streamedRequestBody && m_streamedRequestBody.IsOpen())
                {
                    m_streamedRequestBody.Close();
                    bShouldCloseSocket = true;
                }

                // If we get an Authorization header in the connection, we can't reuse the connection.
                // The end server may be using connection authorization which would cross session
                // boundaries.  So, don't pool connections using auth.
                String strAuthHeader = m_requestHeaders.GetHeader("Authorization");
                // The Authorization rule applies only to authorities listed in the service's
                // global cache-override table. That global must hold an XPHashtable whenever an
                // Authorization header is present.
                XPHashtable htCacheOverride = (XPHashtable)m_Service.GetGlobalVar(PTOpenHttpBaseObject.GLOBAL_CACHE_OVERRIDE);
                if (strAuthHeader != null && htCacheOverride.ContainsKey(m_url.GetAuthority()))
                {
                    Logger.Debug("OnRequestFinished() - detected request that was using Authorization header." +
                        "Connection will be closed for security reasons. (IIS Authorizes connections, not user sessions.");
                    bShouldCloseSocket = true;
                }

                // Remove the request from the selector
                Logger.Debug("OnRequestFinished() - removing request and {0}", bShouldCloseSocket ? "closing the socket." : "leaving the socket open.");
                m_ptselector.RemoveRequest(this, bShouldCloseSocket);

                // Notify all the listeners
                try
                {
                    // Exceptions from the finished callbacks go to OnError. Since every caller has
                    // already put the request in a terminal state, this records the exception and
                    // reports the address without changing the state.
                    InvokePlugins(EVENT_REQUEST_FINISHED);
                }
                catch (Exception e)
                {
                    if (e is XPException)
                    {
                        OnError((XPException)e);
                    }
                    else
                    {
                        OnError(new XPException(e));
                    }
                }
                m_timinginfo.MarkRequestEndTime();
            }
            else
            {
                Logger.Debug("OnRequestFinished() - called on streaming requests. Not going to remove request from the selector.");
            }
            // Runs when streaming starts as well, so the address's failure record is reset as soon
            // as a response begins streaming.
            GetLoadBalancer().ResetFailures(GetRemoteIPAddress());

            // A LINKED request's waiters were moved to its child, which releases them when it
            // finishes.
            if (m_objRequestState != OKHttpRequestState.LINKED)
            {
                Logger.Debug("OnRequestFinished() - Releasing semaphore to signal waiters that we are done.");
                ReleaseSemaphore();
            }
            else
            {
                Logger.Debug("OnRequestFinished() - Semaphore is not released for LINKED request. LINKED request will be accessing URL [{0}]", GetChildRequest().GetRequestURL());
            }
        }

        /// <summary>
        /// Releases each registered waiter's permit once and empties the list, so repeated calls,
        /// for example from Cancel and then OnRequestFinished, release nothing twice.
        /// </summary>
        protected virtual void ReleaseSemaphore()
        {
            lock (m_lockSemaphoreList)
            {
                IXPEnumerator semas_enum = m_listSemaphores.GetEnumerator();
                while (semas_enum.MoveNext())
                {
                    PTSemaphore sema = (PTSemaphore)semas_enum.GetCurrent();
                    if (null != sema)
                    {
                        sema.release();
                    }
                }
                m_listSemaphores.Clear();
            }
        }

        /// <summary>
        /// Takes one permit from the waiter's semaphore on behalf of this request and keeps it
        /// until ReleaseSemaphore gives it back. A finished request takes nothing, leaving the
        /// permit free. A LINKED request, which reaches only the terminal branch here, passes the
        /// registration on to its child. Returns false only if acquiring throws. Locks are taken in
        /// this order: this object, then the semaphore list.
        /// </summary>
        public virtual bool RegisterForWait(PTSemaphore sema)
        {
            lock (this)
            {
                lock (m_lockSemaphoreList)
                {
                    // if request is in a terminal state, then we have to release here.
                    if (!m_objRequestState.IsTerminalState())
                    {
                        try
                        {
                            sema.acquire();
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                        m_listSemaphores.Add(sema);
                    }
                    else if (OKHttpRequestState.LINKED == m_objRequestState)
                    {
                        m_childRequest.RegisterForWait(sema);
                    }
                }
                return true;
            }
        }

        public virtual IXPCollection GetSemaphores()
        {
            lock (m_lockSemaphoreList)
            {
                // Returns a copy so the caller can walk it while the original list changes.
                return (XPArrayList)m_listSemaphores.Clone();
            }
        }

        public virtual bool ClearSemaphores()
        {
            lock (m_lockSemaphoreList)
            {
                m_listSemaphores.Clear();
            }
            return true;
        }

        /// <summary>
        /// Moves the waiters registered on req to this request and returns how many moved. The
        /// permits they hold come along, so those waiters are now released when this request
        /// finishes. The source list is copied and then cleared, and the source releases nothing.
        /// </summary>
        public virtual int TransferSemaphoresFrom(PTRequest req)
        {
            lock (this)
            {
                int iCount = 0;
                IXPCollection list = req.GetSemaphores();
                IXPEnumerator iter = list.GetEnumerator();
                req.ClearSemaphores();
                for (; iter.MoveNext(); iCount++)
                {
                    PTSemaphore sema = (PTSemaphore)iter.GetCurrent();
                    lock (m_lockSemaphoreList)
                    {
                        m_listSemaphores.Add(sema);
                    }
                }
                return iCount;
            }
        }

        /// <summary>
        /// Creates a child request for the given URL on the same selector and gives it what is left
        /// of this request's time budget. It then links this request to the child and hands over
        /// the waiters and the callbacks. Example: a request submitted at 10,000 ms with a 5000 ms
        /// timeout and linked at 12,000 ms gives the child 3000 ms.
        /// </summary>
        public virtual PTRequest CreateLinkedRequest(IOKUrl url)
        {
            // Create request object that would process actual headers
            PTRequest request = new PTRequest(GetParentService(), url, m_ptselector);
            long lTimeout = GetSubmitTime() + GetTimeout() - XPSystem.GetCurrentTimeMilliSec();
            request.SetTimeout(lTimeout);

            // Link 2 requests.
            LinkToChild(request);

            // LinkToChild has already made this request LINKED, so any RegisterForWait arriving
            // from now on goes straight to the child.
            request.TransferSemaphoresFrom(this);
            // The callback list is shared as the same object, not copied, so callbacks added to
            // the child later are also in this request's list.
            request.m_arrCallbacks = m_arrCallbacks;
            return request;
        }

        /// <summary>
        /// Blocks until every request in the collection has finished or iTimeout ms have passed,
        /// returns the finished ones, and cancels the rest while reporting their addresses as
        /// failed. The semaphore starts with one permit per request; each unfinished request takes
        /// one through RegisterForWait and gives it back when it finishes, so acquiring all permits
        /// at once succeeds only when every request is done. Example: with three requests, one
        /// already finished, two permits are taken and tryAcquire(3) succeeds once the other two
        /// complete.
        /// </summary>
        public static IXPCollection WaitForRequests(IOKLogger Logger, IXPCollection requests, int iTimeout)
        {

            if (iTimeout < 0)
            {
                throw new XPIllegalArgumentException("Timeout cannot be less than 0.");
            }

            int numRequests = requests.GetSize();
            PTSemaphore sema = new PTSemaphore(numRequests);
            bool cancelOutstanding = true;

            /* Register for every requests in the list */
            long current = XPSystem.GetCurrentTimeMilliSec();
            IXPEnumerator iter = requests.GetEnumerator();
            PTRequest req = null;
            while (iter.MoveNext())
            {
                req = (PTRequest)iter.GetCurrent();
                req.RegisterForWait(sema);
            }

            /* Wait for all the requests to come back or timeout expires */
            long remain;
            long nextTimeout;
            long maxTimeout;

            // Each pass waits no longer than the shortest positive time left among the requests,
            // capped by the caller's remaining time, then checks again. Example: 4000 ms remaining
            // and requests with 1500 and 3000 ms left give a 1500 ms wait. The loop ends when the
            // caller's time runs out or no request has positive time left, which covers both all
            // finished, since finished requests report -1, and all past their own deadlines.
            while (true)
            {
                remain = (int)(current + iTimeout - XPSystem.GetCurrentTimeMilliSec());
                if (remain < 0)
                {
                    Logger.Debug("Reached timeout for the waiter - returning. Unfinished requests will be cancelled.");
                    break;
                }

                Logger.Debug("WaitForRequests() - Going through the list to find the request with smallest timeout.");
                IXPEnumerator requestIt = requests.GetEnumerator();

                nextTimeout = remain;
                maxTimeout = 0;

                // Find out the request with the smallest timeout left.
                while (requestIt.MoveNext())
                {
                    req = (PTRequest)requestIt.GetCurrent();
                    long currTimeout = req.GetTimeLeftForExecution();
                    Logger.Debug("WaitForRequests() - [{0}] - [{1}] ms", req.GetRequestURL(), currTimeout);
                    if (currTimeout > 0)
                    {
                        if (currTimeout < nextTimeout)
                        {
                            nextTimeout = currTimeout;
                        }
                        if (currTimeout > maxTimeout)
                        {
                            maxTimeout = currTimeout;
                        }
                    }
                }

                if (maxTimeout <= 0)
                {
                    // All requests are terminated
                    break;
                }

                try
                {
                    Logger.Debug("WaitForRequests() - Calling tryAcquire with [{0}] ms.", nextTimeout);
                    // Acquiring the permits does not end the loop by itself; the next pass finds
                    // every request terminal and breaks. Exceptions from the wait are ignored, and
                    // the loop simply checks again.
                    sema.tryAcquire(numRequests, (int)nextTimeout);
                }
                catch (Exception)
                {
                }
            }

            /* Make a collection of all the completed responses */
            XPArrayList responses = new XPArrayList();
            IXPEnumerator riter = requests.GetEnumerator();
            while (riter.MoveNext())
            {
                req = (PTRequest)riter.GetCurrent();
                // A LINKED request reports its child's state here, so it is returned once its
                // child finishes.
                if (req != null && req.GetRequestState().IsTerminalState())
                {
                    responses.Add(req);
                }
                else if (cancelOutstanding)
                {
                    Logger.Debug("Cancelling request for [{0}]", req.GetRequestURL());
                    req.Cancel();

                    // Register IP failure on cancellation
                    OKIPAddress ipaddr = req.GetRemoteIPAddress();
                    if (null != ipaddr)
                    {
                        req.GetLoadBalancer().RegisterFailure(ipaddr);
                    }
                }
            }

            return responses;
        }

        /* Set/Clear/Get request body - return true if successful, false if not.
         * If the body has zero (0) length, body will be cleared */
        public virtual bool SetRequestBody(byte[] arrbBody)
        {
            if (arrbBody == null || arrbBody.Length < 1)
            {
                return ClearRequestBody();
            }

            // The old Content-Length is removed before the new one is set, so the headers carry a
            // single value matching the body; a 42-byte body gives Content-Length: 42.
            m_requestHeaders.RemoveHeader("Content-Length");
            m_requestHeaders.SetHeader("Content-Length", "" + arrbBody.Length, false);

            return m_requestdata.SetBody(arrbBody);
        }

        public virtual bool ClearRequestBody()
        {
            // Clearing the body also drops Content-Length, so the headers never announce a body
            // that is not there.
            m_requestHeaders.RemoveHeader("Content-Length");
            return m_requestdata.SetBody(null);
        }

        public virtual byte[] GetRequestBody()
        {
            return m_requestdata.GetBody();
        }


        /// <summary>
        /// Follows LINKED to the child, and again for each further link, so a chain of linked
        /// requests reports the state of its last member.
        /// </summary>
        public virtual OKHttpRequestState GetRequestState()
        {
            lock (this)
            {
                if (m_objRequestState == OKHttpRequestState.LINKED)
                {
                    return m_childRequest.GetRequestState();
                }
                return m_objRequestState;
            }
        }

        protected virtual void LinkToChild(PTRequest child)
        {
            // The state changes and the child is stored under one lock on this object, so readers
            // that lock this object never see LINKED without a child.
            lock (this)
            {
                SetState(OKHttpRequestState.LINKED);
                m_childRequest = child;
            }
        }

        public virtual PTRequest GetChildRequest()
        {
            lock (this)
            {
                return m_childRequest;
            }
        }

        /// <summary>
        /// Calls the method matching iEventID on every registered callback, in list order, on the
        /// current thread and under whatever lock the caller holds. An exception from a callback
        /// stops the loop and reaches the caller; an unknown id throws XPException.
        /// </summary>
        private void InvokePlugins(int iEventID)
        {
            if (m_arrCallbacks.GetSize() > 0)
            {
                IXPEnumerator iter = m_arrCallbacks.GetEnumerator();
                while (iter.MoveNext())
                {
                    IHttpCallback callback = (IHttpCallback)iter.GetCurrent();
                    string handler = PTBaseProcessor.EVENT_HANDLER_NAMES[iEventID];
                    Logger.Debug("InvokePlugins() - Calling {0}() callback on [{1}]", handler, callback.GetName());
                    switch (iEventID)
                    {
                        case EVENT_REQUEST_SUBMITTED: callback.OnRequestSubmitted(this);
                            break;
                        case EVENT_REQUEST_HEADERS_SENT: callback.OnRequestHeadersSent();
                            break;
                        case EVENT_REQUEST_BODY_SENT: callback.OnRequestBodySent();
                            break;
                        case EVENT_RESPONSE_HEADERS_RECEIVED: callback.OnResponseHeadersReceived(this, m_responseHeaders);
                            break;
                        case EVENT_RESPONSE_BODY_RECEIVED: callback.OnResponseBodyReceived();
                            break;
                        case EVENT_TIMEOUT: callback.OnTimeout();
                            break;
                        case EVENT_REQUEST_FINISHED: callback.OnRequestFinished(this);
                            break;
                        default: throw new XPException("Unknown callback");
                    }
                }
            }
            else
            {
                Logger.Debug("InvokePlugins() - No callbacks specified.");
            }
        }

        /// <summary>
        /// Completes responses that carry no body, which the parser cannot recognize from a length.
        /// It applies only in RECEIVING_RESPONSE_BODY. With no Content-Length, reported as -1, a
        /// 200 answer to CONNECT or a 304, 205 or 204 status is DONE, and an answer to HEAD is DONE
        /// whatever its Content-Length. Otherwise the current state is returned unchanged, so
        /// passing it to SetState changes nothing.
        /// </summary>
        private OKHttpRequestState CheckForResponsesWithNoContentLength()
        {
            if (OKHttpRequestState.RECEIVING_RESPONSE_BODY == m_objRequestState)
            {
                if (-1 == m_responseHeaders.GetContentLength())
                {
                    // Do special checks for CONNECT 
                    if (IsSettingUpTunnel() && 200 == m_responseHeaders.GetStatusCode())
                    {
                        // A 200 answer to CONNECT means the tunnel is open; the bytes that follow
                        // belong to the tunnel, not to this response.
                        return OKHttpRequestState.DONE;
                    }
                    else if (304 == m_responseHeaders.GetStatusCode())
                    {
                        return OKHttpRequestState.DONE;
                    }
                    else if (205 == m_responseHeaders.GetStatusCode())
                    {
                        return OKHttpRequestState.DONE;
                    }
                    else if (204 == m_responseHeaders.GetStatusCode())
                    {
                        return OKHttpRequestState.DONE;
                    }
                }

                if (XPStringUtility.CompareIgnoreCase("HEAD", m_requestHeaders.GetMethod()) == 0)
                {
                    return OKHttpRequestState.DONE;
                }
            }
            return m_objRequestState;
        }

        /// <summary>
        /// Returns false only when leaving STREAMING for a non-terminal state, which is refused;
        /// every other change is applied. Example: INITIALIZING to CANCELED first counts the
        /// request as active and then moves it to processed, so the active count nets to zero.
        /// Every change into ERROR counts a failure, even one made from a state that is already
        /// terminal.
        /// </summary>
        private bool SetState(OKHttpRequestState newState)
        {
            // Leaving INITIALIZING counts the request as active for its host; entering a terminal
            // state from a non-terminal one (INITIALIZING too) counts it as processed and no longer
            // active.
            if (OKHttpRequestState.INITIALIZING == m_objRequestState)
            {
                IncrementCounter(CATEGORY_NETWORK_HTTP_LEVEL, GetRemoteHostName(), COUNTER_REQUESTS_ACTIVE);
            }
            if (!m_objRequestState.IsTerminalState() && newState.IsTerminalState())
            {
                IncrementCounter(CATEGORY_NETWORK_HTTP_LEVEL, GetRemoteHostName(), COUNTER_REQUESTS_PROCESSED);
                DecrementCounter(CATEGORY_NETWORK_HTTP_LEVEL, GetRemoteHostName(), COUNTER_REQUESTS_ACTIVE);
            }

            if (OKHttpRequestState.ERROR == newState)
            {
                IncrementCounter(CATEGORY_NETWORK_HTTP_LEVEL, GetRemoteHostName(), COUNTER_REQUESTS_FAILED);
            }
            // Once streaming, later states from the parser and the body callback are refused, so
            // the request stays STREAMING until a terminal state ends it.
            if (OKHttpRequestState.STREAMING == m_objRequestState && !newState.IsTerminalState())
            {
                return false;
            }
            m_objRequestState = newState;
            return true;
        }

        /*
         * IHttpStreamingCallback.OnStreamSpaceAvailable.  When this is called, then there is space 
         * that can be used in the stream from the execution producer.
         */
        public virtual void OnStreamSpaceAvailable(IOKHttpOutputStream stream)
        {
            // Called as the consumer drains the response stream. An abandoned stream removes the
            // request from the selector with the socket closed. Otherwise reading resumes once
            // fewer than 32,768 bytes remain buffered, half the limit at which OnBodyDataReceived
            // paused it. Outside STREAMING this does nothing.
            lock (this)
            {
                if (OKHttpRequestState.STREAMING == m_objRequestState)
                {
                    if (!stream.IsOpen())
                    {
                        // We are doing this for the case of an abandoned stream - if the consumer abandons the stream, 
                        // remove the entire request
                        Logger.Debug("OnStreamSpaceAvailable() - Stream was closed by the reading side. Removing request from the selector and closing the socket.");
                        m_ptselector.RemoveRequest(this, true);
                    }
                    else
                    {
                        if (stream.GetStreamBytesBuffered() < PTRequest.MAX_BUFFERED_STREAM_BYTES / 2)
                        {
                            m_ptselector.TurnOnReadNotification(this);
                        }
                    }
                }
            }
        }

        public virtual bool StartStreaming()
        {
            // Switches the request to streaming its response body: creates the pass-through
            // stream, moves to STREAMING, clears the parser's buffered body and runs
            // OnRequestFinished. In STREAMING that keeps the request in the selector but releases
            // the waiters, so they wake when streaming starts rather than when the body ends.
            // Calling it again does nothing, and it always returns false.
            if (null == m_streamedResponseBody)
            {
                m_streamedResponseBody = new PTPassThroughStream(GetParentService(), this);
                SetState(OKHttpRequestState.STREAMING);
                m_HttpParser.ClearBody();
                OnRequestFinished(false);
            }
            return false;    //don't close the connection
        }
    }
}
