/*
 * Keeps one shared table of up to 32 local names and uses it to filter incoming datagrams. Adding
 * a name records a name signature; if the address derived from that signature is multicast, the
 * receive socket joins that group. GetAlloc reads datagrams, checks a fixed header and extracts a
 * destination name. It returns the payload only when that name matches a stored signature. Commit
 * sends through a separate static OKPmb object. Under .NET the receive socket is created by
 * whichever of AddName, RemoveName or GetAlloc runs first; otherwise the constructor creates it.
 * Failures are caught, optionally printed, followed by a 50 ms sleep, and reported as false or
 * null.
 */
namespace com.dalrilia.pmb.impl {
    using System;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.pmb.impl;
    
    public class PMB
    {
        // Protocol constants
        private const int MAX_NUM_NAMES = 32;

        // Logging constants
        private const int LOG_FATAL    = 0;
        /// <summary>
        /// Output is gated with DebugLevel &gt;= level, so a higher DebugLevel prints more. The
        /// default LOG_FATAL (0) prints nothing, since nothing here is gated on LOG_FATAL.
        /// </summary>
        private const int LOG_ERROR    = 1;
        private const int LOG_WARN     = 2;
        private const int LOG_INFO     = 3;
        private const int LOG_DEBUG    = 4;


        //						//
        // Member data			//
        //						//
 
        // NameSig array
        namesignature[] m_NameSig;
        /// <summary>
        /// Parallel to m_NameSig: slot i of both arrays is filled together in _AddName and cleared
        /// together in _RemoveName, and a null entry here marks a free slot.
        /// </summary>
        string[] m_Name;

        PmbSendSocket _sendSocket;
        /// <summary>
        /// Under .NET this stays null until the first lazy creation; otherwise it is built in the
        /// constructor and bound before each use.
        /// </summary>
        PmbReceiveSocket _recvSocket;

        //
        // PMB configuration data
        //
        int DebugLevel;
        int UDPPort;
        int ttl;
        string DefaultName;

        /// <summary>
        /// Returns defaultValue when the variable is unset; otherwise the text is parsed by
        /// PmbUtility.parseInt, which is also given defaultValue.
        /// </summary>
        internal static int GetIntegerProperty(string propertyKey, 
                                               int defaultValue)
        {
            int serverPort = defaultValue;
            String foo = XPEnvironment.GetEnvironmentVariable(propertyKey);
            if (foo != null) {
                serverPort = PmbUtility.parseInt(foo, defaultValue);
            }
            return serverPort;
        }

        internal static string GetStringProperty(string propertyKey, 
                                            string defaultValue) 
        {
            String foo = XPEnvironment.GetEnvironmentVariable(propertyKey);
            return (foo != null) ? foo : defaultValue;
        }
 
        //						//
        // Constructors			//
        //						//

        private PMB()
        {
            // If anything here throws, the fields not yet assigned keep their defaults, so the
            // sockets may stay null. DebugLevel is read before the sockets are made, so a socket
            // failure is still reported under the configured level.
            try {
                m_NameSig = new namesignature[MAX_NUM_NAMES];
                m_Name = new string[MAX_NUM_NAMES];
                ttl = GetIntegerProperty("PT_PMB_SCOPE", MAX_NUM_NAMES);
                DefaultName = GetStringProperty("PT_PMB_NAME", "");
                UDPPort = GetIntegerProperty("PT_PMB_PORT", PmbUtility.GetEnvPort());
                DebugLevel = GetIntegerProperty("PT_PMB_DEBUG", LOG_FATAL);
                if (!XPSystem.IsRunningInDotNet()) {
                    _recvSocket = new PmbReceiveSocket(UDPPort);
                    _sendSocket = new PmbSendSocket();
                    _sendSocket.SetTTL(ttl);
                }
            }
                catch (Exception e) {
                    if (DebugLevel >= LOG_ERROR)
                        new XPException(e).PrintStackTrace();
                    XPThread.Sleep(50);
                }
        }

        /// <summary>
        /// Uses the static OKPmb rather than the singleton's sockets, so sending does not depend on
        /// PMB construction having succeeded.
        /// </summary>
        public static void Commit(pmb_message message) {
        	_okpmb.SendTo(message.GetDestinationName(), message.GetMessage());
    	}
        
        /// <summary>
        /// Static initializers run in textual order, so the PMB constructor runs before _okpmb is
        /// assigned. The constructor never touches _okpmb.
        /// </summary>
        private static PMB _singleton = new PMB();
    	private static OKPmb _okpmb = new OKPmb();

        //						//
        // Local name management		//
        //						//

        public static bool AddName(string strName)
        {
            return _singleton._AddName(strName);
        }

        /// <summary>
        /// An already present name returns true without a second join. Otherwise the first free
        /// slot is used, including slots freed by RemoveName. Returns false when all 32 slots are
        /// taken or an exception occurs.
        /// </summary>
        private bool _AddName(string strName)
        {
            try {
                if (DebugLevel >= LOG_DEBUG)
                    XPSystem.Out.WriteLine("AddName(\"" + strName + "\") :> ...");
                // check if we already have this name
                for (int i = 0; i < m_Name.Length; i++) {
                    if (m_Name[i] != null && m_Name[i].Equals(strName)) {
                        return true;
                    }
                }

                // find a slot to put the name
                for (int i = 0; i < m_Name.Length; i++) {
                    if (m_Name[i] == null) {
                        m_Name[i] = strName;
                        m_NameSig[i] = new namesignature(strName);
                        PmbIPAddress addr = m_NameSig[i].MakeIP();
                        // Only multicast addresses are joined. A non-multicast name still occupies
                        // its slot and still takes part in matching incoming messages.
                        if (addr.IsMulticastAddress()) {
                            // Outside .NET the socket made by the constructor is bound to UDPPort
                            // again before every join.
                            if (XPSystem.IsRunningInDotNet()) {
                                if (_recvSocket == null) {
                                    _recvSocket = new PmbReceiveSocket(UDPPort);
                                }
                            }
                            else
                                _recvSocket.Bind(UDPPort);
                            _recvSocket.JoinGroup(addr);
                        }
                        return true;
                    }
                }
                if (DebugLevel >= LOG_DEBUG)
                    XPSystem.Out.WriteLine("WARNING: NOT JOINING GROUP " + strName +
                                  ". All " + m_Name.Length + " PMB name slots are full.");
            }
                catch (Exception e) {
                    if (DebugLevel >= LOG_ERROR)
                        new XPException(e).PrintStackTrace();
                    XPThread.Sleep(50);
                }
            return false;
        }

        public static bool RemoveName(string strName)
        {
            return _singleton._RemoveName(strName);
        }

        /// <summary>
        /// Returns false when the name is not present. If LeaveGroup throws, the slot is not
        /// cleared and the exception path returns false.
        /// </summary>
        private bool _RemoveName(string strName)
        {
            try {
                if (DebugLevel >= LOG_DEBUG)
                    XPSystem.Out.WriteLine("RemoveName(\"" + strName + "\") :> ...");
                // check if we already have this name
                for (int i = 0; i < m_Name.Length; i++) {
                    if (m_Name[i] != null && m_Name[i].Equals(strName)) {
                        if (DebugLevel >= LOG_DEBUG)
                            XPSystem.Out.WriteLine("RemoveName(\"" + strName + "\") :> leaving multicast group " + m_NameSig[i].MakeIP());
                        if (XPSystem.IsRunningInDotNet()) {
                            if (_recvSocket == null) {
                                _recvSocket = new PmbReceiveSocket(UDPPort);
                            }
                        }
                        PmbIPAddress addr = m_NameSig[i].MakeIP();
                        _recvSocket.LeaveGroup(addr);
                        m_Name[i] = null;
                        m_NameSig[i] = null;
                        return true;
                    }
                }

            }
                catch (Exception e) {
                    if (DebugLevel >= LOG_ERROR)
                        new XPException(e).PrintStackTrace();
                    XPThread.Sleep(50);
                }
            return false;
        }

        //						//
        // send/receive methods			//
        //						//

        public static pmb_message GetAlloc(int nTimeoutMs)
        {
            // ReceiverThread treats this exception type as its signal to stop its loop.
            if (_singleton == null) 
                throw new XPNullPointerException();
            return _singleton._GetAlloc(nTimeoutMs);
        }
        private pmb_message _GetAlloc(int nTimeoutMs)
        {
            try {
                if (XPSystem.IsRunningInDotNet()) {
                    if (_recvSocket == null) {
                        _recvSocket = new PmbReceiveSocket(UDPPort);
                    }
                }
                else
                    _recvSocket.Bind(UDPPort);
                if (DebugLevel >= LOG_DEBUG)
                    XPSystem.Out.WriteLine("GetAlloc(" + nTimeoutMs + ") :> ...");
                // A timeout of -1 means wait indefinitely; any other value fixes an absolute
                // deadline, endtime.
                long endtime = -1;
                if (nTimeoutMs != -1)
                    endtime = XPSystem.GetCurrentTimeMilliSec() + nTimeoutMs;
                do {
                    // Work out how many milliseconds are left to wait
                    int timeoutMs = -1;
                    if (nTimeoutMs != -1) {
                        // The wait is recomputed from the deadline on each pass. For example, with
                        // a 200 ms timeout and 150 ms already spent on unmatched datagrams, the
                        // next receive waits 50 ms, and the wait is clamped to 0 once the deadline
                        // has passed.
                        timeoutMs = (int)(endtime - XPSystem.GetCurrentTimeMilliSec());
                        if (timeoutMs < 0)
                            timeoutMs = 0;
                        // don't bother resetting the socket if its the same as the last time.
                    }
                    // DefaultRecvTo caches the last value given to setSoTimeout, starting at 0, so
                    // the socket is only reconfigured when the wait changes.
                    if (DefaultRecvTo != timeoutMs) {
                        DefaultRecvTo = timeoutMs;
                        _recvSocket.setSoTimeout(timeoutMs);
                    }
                    //
                    // Receive a message
                    //
                    PmbReceiveDatagram ref0 = _recvSocket.Receive();
                    // A null receive ends the whole call at once, even if time remains.
                    if (ref0 == null)
                        return null;
                    byte[] recvData = ref0._recvData;
                    int recvLen = ref0._recvLen;
                    string fromAddress = ref0._fromAddress;
                    if (DebugLevel >= LOG_DEBUG)
                        XPSystem.Out.WriteLine("GetAlloc() :> Received message " + recvLen + " bytes long from " + fromAddress);
                    //
                    // Get the PMB version and names from the message
                    //
                    if (recvLen < 8 || 
                        recvData[0] != 62 ||
                        recvData[1] != 28) {
                        if (DebugLevel >= LOG_DEBUG)
                            XPSystem.Out.WriteLine("GetAlloc() :> Received corrupt message");
                        return null;
                    }
                    // The checks above require at least 8 bytes, with bytes 0 and 1 equal to 62
                    // and 28. Bytes 2 and 3 give a big-endian length from 0 to 65535. With length
                    // 12, the name field is bytes 4 to 14, trimmed to bytes 4 to 13 when byte 14
                    // is 0, and the payload starts at byte 18.
                    int nameHeaderLen = 256 * recvData[2] + recvData[3];
                    // The check that length + 6 <= recvLen keeps the payload offset inside the
                    // datagram, and the check that length >= 1 keeps the name length from going
                    // negative.
                    if (nameHeaderLen < 1 || nameHeaderLen + 6 > recvLen) {
                        if (DebugLevel >= LOG_DEBUG)
                            XPSystem.Out.WriteLine("GetAlloc() :> Received corrupt message");
                        return null;
                    }
                    int nameDataOff = 2 + nameHeaderLen;
                    int targetNameLen = nameHeaderLen-1;
                    if (recvData[nameDataOff] == 0)	//get rid of the NUL termination
                        targetNameLen--;
                    byte[] hisString = new byte[targetNameLen];
                    XPArray.Copy(recvData, 4, hisString, 0, targetNameLen);
                    String destinationName = XPEncoding.GetString(hisString, null);
                    // Matching uses namesignature.Match against each stored signature rather than
                    // string equality, and the first matching slot wins.
                    namesignature ns = new namesignature(destinationName);
                    // 
                    // Chop up the message
                    //
                    for (int i = 0; i < m_NameSig.Length; i++) {
                        if (m_NameSig[i] != null && m_NameSig[i].Match(ns)) {
                            byte[] xferData = new byte[recvLen - (nameHeaderLen + 6)];
                            XPArray.Copy(recvData, nameHeaderLen + 6, xferData, 0, xferData.Length);
                            if (DebugLevel >= LOG_DEBUG)
                                XPSystem.Out.WriteLine("GetAlloc() :> Received matched message from " + fromAddress + " to " + destinationName);
                            return new pmb_message(xferData, fromAddress, destinationName);
                        }
                    }
                    // An unmatched datagram is dropped and the loop receives again until the
                    // deadline; with -1 it loops forever.
                    if (DebugLevel >= LOG_DEBUG)
                        XPSystem.Out.WriteLine("GetAlloc() :> Received unmatched message from " + fromAddress + " to " + destinationName);
                }
                while (nTimeoutMs == -1 || XPSystem.GetCurrentTimeMilliSec() < endtime);
            }
                catch (OKSocketTimeoutException) {
                    if (DebugLevel >= LOG_DEBUG)
                        XPSystem.Out.WriteLine("GetAlloc() :> Timed out waiting for message");
                    return null;
                }
            catch(Exception e) {
                if (DebugLevel >= LOG_ERROR)
                    new XPException(e).PrintStackTrace();
                XPThread.Sleep(50);
            }
            return null;
        }


        //							//
        // private variables				//
        //							//
        int DefaultRecvTo = 0;
    }
}
