/*
 * Receives PMB datagrams on one port and dispatches them to listeners registered by destination
 * name. The OKPmbReceiver constructor opens the receive socket and starts four background
 * WorkThread instances, each calling Run in an endless loop. All four share the socket, the
 * callback table and the per-address multicast join counts. RegisterHandler and UnRegisterHandler
 * edit the callback table under the receiver's lock, joining or leaving a multicast group when the
 * name's address is multicast. Run checks each datagram's header and extracts the destination
 * name, then copies the matching callbacks under the same lock, decrypts and unzips the payload as
 * the name requires, and calls the listeners outside the lock.
 */
namespace com.dalrilia.pmb.impl {
    using System;
    using com.dalrilia.openfoundation.security;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.pmb;
    using com.dalrilia.openkernel.util;
    
    //A generic exception type that represents "socket timeout"
    public class OKSocketTimeoutException : com.dalrilia.openfoundation.util.XPException {
        public OKSocketTimeoutException() {}
        /// <summary>
        /// Wraps an underlying exception so that Run can treat a receive timeout separately from
        /// every other failure.
        /// </summary>
        public OKSocketTimeoutException(System.Exception e) : base(e) {}
    }
    
    /// <summary>
    /// Drives one receiver thread, which is created in the constructor but only runs after Start;
    /// run calls Run with a 10000 ms window again and again with no exit, so each return from Run
    /// just starts the next wait.
    /// </summary>
    class WorkThread : IXPRunnable {
        public WorkThread(OKPmbReceiver rcvr) {
            m_rcvr = rcvr;
            _myThread = new XPThread(this);
            _myThread.SetName("PMB Message Processor");
            // Background status means these threads do not keep the process alive on their own.
            _myThread.SetBackground(true);
        }
        
        public virtual void Start() {
            _myThread.Start();
        }
        
        public virtual void run() {
            for (;;) {
                m_rcvr.Run(10000);
            }
        }
        XPThread _myThread;
        private OKPmbReceiver m_rcvr;
        
    }
    
    internal class OKPmbReceiver : OKPmbConfig {
        
        /// <summary>
        /// The four threads start at the end of construction, so datagrams can arrive before any
        /// handler is registered; those are logged as unmatched and skipped.
        /// </summary>
        public OKPmbReceiver(int Port) {
            m_mapCallbacks =  new XPHashtable();
            m_mapMulticast = new XPHashtable();
            if (!(BNDInterface.Equals("")))
                _recvSocket = new PmbReceiveSocket((int) Port);
            else
                _recvSocket = new PmbReceiveSocket((int) Port);
            // When MCInterface is non-empty, the socket's multicast interface is set here, before
            // any group can be joined by RegisterHandler.
            if (!(MCInterface.Equals("")))
                _recvSocket.SetInterface(new PmbIPAddress(MCInterface));
            // Start the threads
            ms_receiverThread = new WorkThread[4];
            for (int i = 0; i < 4; i++) {
                ms_receiverThread[i] = new WorkThread(this);
                ms_receiverThread[i].Start();
            }
        }
        /// <summary>
        /// Returns false if the name cannot be parsed into a namesignature, if an equal callback is
        /// already registered for it, or if joining a new multicast group throws; otherwise true.
        /// The whole body holds the receiver lock, which Run also takes while reading the table.
        /// </summary>
        public virtual bool RegisterHandler(string strName, IOKPmbListener handler, object param) {
            lock(this) {
                if (DebugLevel >= 4)
                    XPSystem.Out.WriteLine("OKPmbReceiver.RegisterHandler(" + strName + ") : ...");
                //
                // Create a NameSignature
                //
                namesignature ns;
                try {
                    ns = new namesignature(strName);
                }
                    catch(Exception e) {
                        if (DebugLevel >= 1)
                            new XPException(e).PrintStackTrace();
                        return false;
                    }
                //
                // Find or create the hashmap entry for this name
                //
                XPArrayList list = (XPArrayList)(m_mapCallbacks.GetElement(ns));
                if (list == null) {
                    if (DebugLevel >= 4)
                        XPSystem.Out.WriteLine("OKPmbReceiver.RegisterHandler(" + strName + ") : Creating a new name entry...");
                    list =  new XPArrayList();
                    m_mapCallbacks.PutElement(ns, list);
                }
                //
                // See if this is a duplicately registered callback
                //
                IXPEnumerator enum_ = list.GetEnumerator();
                // Duplicates are judged by _CBGroup.Equals against every existing entry for this
                // name.
                _CBGroup cb = new _CBGroup(handler, param, ns);
                while (enum_.MoveNext()) {
                    if (cb.Equals((_CBGroup)(enum_.GetCurrent()))) {
                        if (DebugLevel > 1)
                            XPSystem.Out.WriteLine("OKPmbReceiver.RegisterHandler(" + strName + ") : ERROR: attempt to register duplicate callback!");
                        return false;
                    }
                }
                //
                // Create the callback entry and append to the list
                //
                if (DebugLevel >= 4)
                    XPSystem.Out.WriteLine("OKPmbReceiver.RegisterHandler(" + strName + ") : Creating a new callback entry...");
                list.Add(cb);
                //
                // Now see if we need to join a multicast group
                //
                PmbIPAddress addr = ns.MakeIP();
                // m_mapMulticast counts registrations per multicast address string, so the socket
                // joins each group once; for example, a second handler on the same group raises
                // the count from 1 to 2 without another JoinGroup.
                if (addr.IsMulticastAddress()) {
                    // before we try to join the same group twice.....
                    String addrStr = addr.ToString();
                    MyStupidInt ref0 = (MyStupidInt)(m_mapMulticast.GetElement(addrStr));
                    if (ref0 != null) {
                        // we're already in it.
                        int noGroups = ref0.i + 1;
                        // The count is replaced with a new entry rather than changed in place.
                        m_mapMulticast.RemoveElement(addrStr);
                        m_mapMulticast.PutElement(addrStr, new MyStupidInt(noGroups));
                        return true;
                        
                    }
                    try {
                        if (DebugLevel >= 4)
                            XPSystem.Out.WriteLine("OKPmbReceiver.RegisterHandler(" + strName + ") : joining group " + addr.GetAddress().ToString());
                        _recvSocket.JoinGroup(addr);
                        m_mapMulticast.PutElement(addrStr, new MyStupidInt(1));
                    }
                        catch(Exception e) {
                            if (DebugLevel >= 1)
                                new XPException(e).PrintStackTrace();
                            return false;
                        }
                }
                return true;
            }
        }
        /// <summary>
        /// Returns false when the name fails to parse, when no list exists for it, or when no equal
        /// callback is found. The name entry is dropped with its last callback, so Run then finds
        /// null and logs the message as unmatched.
        /// </summary>
        public virtual bool UnRegisterHandler(string strName, IOKPmbListener handler, object param) {
            lock(this) {
                if (DebugLevel >= 4)
                    XPSystem.Out.WriteLine("OKPmbReceiver.UnRegisterHandler(" + strName + ") : ...");
                //
                // Create a NameSignature
                //
                namesignature ns;
                try {
                    ns = new namesignature(strName);
                }
                    catch(Exception e) {
                        if (DebugLevel >= 1)
                            new XPException(e).PrintStackTrace();
                        return false;
                    }
                //
                // Find the hashmap entry for this name
                //
                XPArrayList list = (XPArrayList)(m_mapCallbacks.GetElement(ns));
                if (list == null) {
                    if (DebugLevel >= 1)
                        XPSystem.Out.WriteLine("OKPmbReceiver.UnRegisterHandler(" + strName + ") : ERROR attempting to remove non-registered callback!");
                    return false;
                }
                //
                // See if this is a registered callback
                //
                IXPEnumerator enum_ = list.GetEnumerator();
                _CBGroup cb = new _CBGroup(handler, param, ns);
                while (enum_.MoveNext()) {
                    if (cb.Equals((_CBGroup)(enum_.GetCurrent()))) {
                        //
                        // Remove the callback
                        //
                        if (DebugLevel >= 4)
                            XPSystem.Out.WriteLine("OKPmbReceiver.UnRegisterHandler(" + strName + ") : Removing callback entry...");
                        // The method returns inside the loop after this removal, so the enumerator
                        // is never advanced over the changed list.
                        list.Remove(enum_.GetCurrent());
                        if (list.GetSize() == 0) {
                            if (DebugLevel >= 4)
                                XPSystem.Out.WriteLine("OKPmbReceiver.UnRegisterHandler(" + strName + ") : Removing name entry...");
                            m_mapCallbacks.RemoveElement(ns);
                        }
                        //
                        // And if needed, leave the group
                        //
                        PmbIPAddress addr = ns.MakeIP();
                        if (addr.IsMulticastAddress()) {
                            // for multicast groups, count how many times a group is
                            // joined, and only leave if there are no more callbacks.
                            String addrStr = addr.ToString();
                            // The join count drops by one: 2 to 1 keeps membership, while 1 to 0
                            // removes the entry and calls LeaveGroup. The result is false if no
                            // count was recorded or LeaveGroup throws, even though the callback
                            // has already been removed.
                            MyStupidInt ref0 = (MyStupidInt)(m_mapMulticast.GetElement(addrStr));
                            if (ref0 != null) {
                                int noGroups = ref0.i - 1;
                                m_mapMulticast.RemoveElement(addrStr);
                                if (noGroups > 0) {
                                    m_mapMulticast.PutElement(addrStr, new MyStupidInt(noGroups));
                                    return true;
                                }
                                try {
                                    if (DebugLevel >= 4)
                                        XPSystem.Out.WriteLine("OKPmbReceiver.UnRegisterHandler(" + strName + ") : leaving group " + addr.GetAddress().ToString());
                                    _recvSocket.LeaveGroup(addr);
                                }
                                    catch(Exception e) {
                                        if (DebugLevel >= 1)
                                            new XPException(e).PrintStackTrace();
                                        return false;
                                    }
                                return true;
                            }
                            return false;
                        }
                        return true;
                    }
                
                }
                return false;
            }
        }
        /// <summary>
        /// Waits up to nTimeoutMs, or without limit when it is -1, and returns after delivering the
        /// first datagram whose name is registered. It also returns on a corrupt packet, a null
        /// Receive result, a timeout or any exception. Unmatched datagrams are skipped and waiting
        /// continues until the deadline.
        /// </summary>
        public virtual void Run(int nTimeoutMs) {
            try {
                if (DebugLevel >= 4)
                    XPSystem.Out.WriteLine("OKPmbReceiver.Run(" + nTimeoutMs + ") :> ...");
                long endtime = -1;
                if (nTimeoutMs != -1)
                    endtime = XPSystem.GetCurrentTimeMilliSec() + nTimeoutMs;
                do {
                    // Work out how many milliseconds are left to wait
                    int timeoutMs = -1;
                    if (nTimeoutMs != -1) {
                        // The remaining time is recomputed on each pass; with a 10000 ms window
                        // and 3500 ms elapsed it is 6500, and it is clamped to 0 once the deadline
                        // has passed.
                        timeoutMs = (int)(endtime - XPSystem.GetCurrentTimeMilliSec());
                        if (timeoutMs < 0)
                            timeoutMs = 0;
                        // don't bother resetting the socket if its the same as the last time.
                    }
                    // DefaultRecvTo holds the last timeout given to the socket, so setSoTimeout is
                    // only called when the value changes; -1 is passed through when there is no
                    // deadline.
                    if (DefaultRecvTo != timeoutMs) {
                        DefaultRecvTo = timeoutMs;
                        _recvSocket.setSoTimeout(timeoutMs);
                    }
                    //
                    // Receive a message
                    //
                    PmbReceiveDatagram ref0 = _recvSocket.Receive();
                    if (ref0 == null)
                        return;
                    byte[] recvData = ref0._recvData;
                    int recvLen = ref0._recvLen;
                    string fromAddress = ref0._fromAddress;
                    // A valid packet is at least 8 bytes long and starts with two fixed marker
                    // bytes; anything else ends this Run call without waiting further.
                    if (DebugLevel >= 4)
                        XPSystem.Out.WriteLine("OKPmbReceiver.Run() :> Received message " + recvLen + " bytes long from " + fromAddress);
                    //
                    // Get the PMB version and names from the message
                    //
                    if (recvLen < 8 ||
                        recvData[0] != 62 ||
                        recvData[1] != 28) {
                        if (DebugLevel >= 4)
                            XPSystem.Out.WriteLine("OKPmbReceiver.Run() :> Received corrupt message");
                        return;
                    }
                    // Bytes 2 and 3 hold the name header length, high byte first, so it ranges
                    // from 0 to 65535. The name starts at offset 4 and the payload at
                    // nameHeaderLen + 6. For example, bytes 0 and 10 give 10, the payload starts
                    // at offset 16, and recvLen must be at least 16.
                    int nameHeaderLen = 256 * recvData[2] + recvData[3];
                    if (nameHeaderLen < 1 || nameHeaderLen + 6 > recvLen) {
                        if (DebugLevel >= 4)
                            XPSystem.Out.WriteLine("OKPmbReceiver.Run() :> Received corrupt message");
                        return;
                    }
                    int nameDataOff = 2 + nameHeaderLen;
                    // The name is nameHeaderLen - 1 bytes copied from offset 4, one fewer when the
                    // byte at nameDataOff is zero; with a length of 10 that is 9 or 8 bytes.
                    int targetNameLen = nameHeaderLen-1;
                    if (recvData[nameDataOff] == 0)	//get rid of the NUL termination
                        targetNameLen--;
                    byte[] hisString = new byte[targetNameLen];
                    XPArray.Copy(recvData, 4, hisString, 0, targetNameLen);
                    string destinationName = XPEncoding.GetString(hisString, null);
                    // If the name cannot be parsed, the exception reaches the general catch, which
                    // ends this Run call.
                    namesignature ns = new namesignature(destinationName);
                    //
                    // Use the destination name to find the callback and invoke it
                    //
                    XPArrayList list;
                    // Callbacks are copied under the lock and invoked after it is released.
                    // Handler code therefore does not hold the lock that registration needs, and
                    // concurrent Register or UnRegister calls cannot change the list being walked.
                    lock(this) {
                        list = (XPArrayList)(m_mapCallbacks.GetElement(ns));
                        if (list != null) {
                            XPArrayList snapshot = new XPArrayList();
                            IXPEnumerator copyEnum = list.GetEnumerator();
                            while (copyEnum.MoveNext())
                                snapshot.Add(copyEnum.GetCurrent());
                            list = snapshot;
                        }
                    }
                    if (list != null) {
                        //
                        // get the message bits
                        //
                        byte[] msgdata = new byte[recvLen - (nameHeaderLen + 6)];
                        XPArray.Copy(recvData, nameHeaderLen+6, msgdata, 0, msgdata.Length);
                        if (DebugLevel >= 4)
                            XPSystem.Out.WriteLine("OKPmbReceiver.Run() :> Received matched message from " + fromAddress + " to " + destinationName);
                        //
                        // decrypt and unzip the bits as the name requires (the sender zips first)
                        //
                        IXPEnumerator enum_ = list.GetEnumerator();
                        // Decryption comes before unzipping, which undoes the sender's
                        // zip-then-encrypt order. AES-128 with the configured CryptoKey is used,
                        // the payload is read as UTF-8 text, and the result is turned back into
                        // ISO-8859-1 bytes.
                        if (ns.m_Crypt) {
                            IXPCrypto crypt = XPCrypto.GetInstance(XPCryptoType.AES_128);
                            msgdata = XPEncoding.GetBytes(crypt.Decrypt(XPEncoding.GetString(msgdata, "UTF-8"), CryptoKey), "ISO-8859-1");
                        }
                        if (ns.m_Zip) {
                            msgdata = PTGZip.Unzip(msgdata);
                        }
                        // One PmbMessage instance is shared by every listener invoked for this
                        // datagram.
                        PmbMessage msg = new PmbMessage(null, null, null, msgdata, fromAddress, destinationName);
                        while (enum_.MoveNext()) {
                            _CBGroup cb = (_CBGroup)(enum_.GetCurrent());
                            // Each copied entry is also checked with ns.Match against its own
                            // registered signature before delivery.
                            if (ns.Match(cb.m_ns)) {
                                //
                                // Deliver the message
                                //
                                if (DebugLevel >= 4)
                                    XPSystem.Out.WriteLine("OKPmbReceiver.Run() for " + destinationName + " : Invoking callback...");
                                // An exception thrown by a listener reaches the general catch, so
                                // the remaining listeners in the copy do not receive this message.
                                cb.m_PmbL.OnMessageReceived(msg, cb.m_Parm);
                            }
                        }
                        return;
                        
                    } else {
                        if (DebugLevel >= 4)
                            XPSystem.Out.WriteLine("OKPmbReceiver.Run() :> Received unmatched message from " + fromAddress + " to " + destinationName);
                    }
                } while (nTimeoutMs == -1 || XPSystem.GetCurrentTimeMilliSec() < endtime);
            }
                catch (OKSocketTimeoutException) {
                    // A receive timeout is the normal end of an idle window; the WorkThread loop
                    // simply calls Run again.
                    if (DebugLevel >= 4)
                        XPSystem.Out.WriteLine("OKPmbReceiver.GetAlloc() :> Timed out waiting for message");
                }
            catch(Exception e) {
                if (DebugLevel >= 1)
                    new XPException(e).PrintStackTrace();
                // The short pause keeps the WorkThread loop from spinning when the same failure
                // repeats at once.
                XPThread.Sleep(50);
            }
        }
        PmbReceiveSocket _recvSocket;
        /// <summary>
        /// Maps each namesignature to a list of _CBGroup entries; no list is ever empty, because
        /// the key is removed along with its last callback.
        /// </summary>
        private XPHashtable m_mapCallbacks;
        /// <summary>
        /// Maps a multicast address string to a MyStupidInt holding the number of registrations
        /// that joined it.
        /// </summary>
        private XPHashtable m_mapMulticast;
        WorkThread[] ms_receiverThread;
    }
}
