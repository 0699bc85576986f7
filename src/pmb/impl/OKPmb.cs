/*
 * Implements the bus over UDP multicast. Each name, such as //app@group/host/type, is parsed into
 * a namesignature that yields the multicast address, port, TTL and zip/crypt options. Registration
 * finds or creates one OKPmbReceiver per port, publishes the name through the shared naming
 * service and passes the listener to that receiver. Sending optionally zips and then encrypts the
 * payload, frames it with a version, the destination name and its length, and writes it through a
 * socket picked by TTL and created on first use. Configuration comes from the OKPmbConfig base,
 * and the last failure is kept as text for GetErrorInfo.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.security;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.pmb;

namespace com.dalrilia.pmb.impl
{
    public class OKPmb : OKPmbConfig, IOKPmb
    {
        /// <summary>
        /// there is one sender sock per value of internal TTLs
        /// so receiving packets would not be affected by mere sending settings
        /// TTL==0 is for localhost level application - mostly used for debug
        /// </summary>
        private PmbSendSocket[] _sendSockets = new PmbSendSocket[256];

        /// <summary>
        /// Receivers keyed by port number as a string; several names on the same port share one
        /// receiver.
        /// </summary>
        private XPHashtable m_mapListeners;

        /// <summary>
        /// Text of the most recent failure. SendTo resets it on success, while the handler methods
        /// only overwrite it when they fail.
        /// </summary>
        private string m_LastError = "No Error";

        /// <summary>
        /// SendTo writes these as the first two bytes of every packet.
        /// </summary>
        private const byte VERSION_HI = 0x3E;
        private const byte VERSION_LO = 0x1C;

        public OKPmb()
        {
            try
            {
                m_mapListeners = new XPHashtable();

                _sendSockets[ttl] = new PmbSendSocket();
                _sendSockets[ttl].SetTTL(ttl);
                //Set multicast socket's outgoing interface
                if (!MCInterface.Equals(""))
                {
                    _sendSockets[ttl].SetInterface(new PmbIPAddress(MCInterface));
                }
                else
                {
                    _sendSockets[ttl].SetInterface(new PmbIPAddress("0.0.0.0"));
                }
            }
            catch (Exception ex)
            {
                if (DebugLevel >= LOG_ERROR) new XPException(ex).PrintStackTrace();
            }
        }

        //===================================================================
        // Implement OKPmb interface
        // ==================================================================

        public virtual bool RegisterHandler(string strName,
                                            IOKPmbListener handler,
                                            object param)
        {
            // Locks the instance so that two registrations cannot both create a receiver for the
            // same port.
            lock (this)
            {
                if (DebugLevel >= LOG_DEBUG)
                {
                    XPSystem.Out.WriteLine("OKPmb.RegisterHandler(" + strName + ") : ...");
                }
                try
                {
                    // Parsing the name fixes the port: the port= option if present, otherwise the
                    // configured default. A name not starting with "//" throws here and ends in
                    // the catch.
                    namesignature ns = new namesignature(strName);
                    OKPmbReceiver pmbRec =
                        (OKPmbReceiver)m_mapListeners.GetElement(
                                                 XPConvert.ToString(ns.m_Port));
                    if (pmbRec == null)
                    {
                        if (DebugLevel >= LOG_DEBUG)
                        {
                            XPSystem.Out.WriteLine("OKPmb.RegisterHandler(" + strName + ") : Creating new receiver object for port " + ns.m_Port);
                        }
                        pmbRec = new OKPmbReceiver(ns.m_Port);
                        m_mapListeners.PutElement(
                                                  XPConvert.ToString(ns.m_Port),
                                              pmbRec);
                    }

                    // Publishing goes through GetNamingService, which can block for up to about 30
                    // seconds while the naming service initializes.
                    GetNamingService().PublishName(strName);

                    return pmbRec.RegisterHandler(strName, handler,
                                                  param);
                }
                catch (Exception ex)
                {
                    if (DebugLevel >= LOG_ERROR) new XPException(ex).PrintStackTrace();
                }

                // Reached only after an exception; every other path has already returned.
                m_LastError =
                    "OKPmb.RegisterHandler(" + strName +
                    ") : Exception thrown!";
                if (DebugLevel >= LOG_ERROR)
                {
                    XPSystem.Out.WriteLine(m_LastError);
                }

                return false;
            }
        }

        public virtual bool UnRegisterHandler(string strName,
                                              IOKPmbListener handler,
                                              object param)
        {
            lock (this)
            {
                if (DebugLevel >= LOG_DEBUG)
                {
                    XPSystem.Out.WriteLine("OKPmb.UnRegisterHandler(" + strName + ") : ...");
                }

                try
                {
                    // The receiver is found by port alone, so a name whose port already has a
                    // receiver reaches that receiver, and the receiver decides the result.
                    namesignature ns = new namesignature(strName);
                    OKPmbReceiver pmbRec =
                        (OKPmbReceiver)m_mapListeners.GetElement(
                                                 XPConvert.ToString(ns.m_Port));
                    if (pmbRec == null)
                    {
                        m_LastError =
                            "OKPmb.UnRegisterHandler(" + strName +
                            ") : Name not found!";
                        if (DebugLevel >= LOG_ERROR)
                        {
                            XPSystem.Out.WriteLine(m_LastError);
                        }
                        return false;
                    }

                    // The name is recalled from the naming service before the receiver removes the
                    // handler.
                    GetNamingService().RecallName(strName);

                    return pmbRec.UnRegisterHandler(strName, handler,
                                                    param);
                }
                catch (Exception ex)
                {
                    if (DebugLevel >= LOG_ERROR) new XPException(ex).PrintStackTrace();
                }

                m_LastError =
                   "OKPmb.UnRegisterHandler(" + strName +
                   ") : Exception thrown!";
                if (DebugLevel >= LOG_ERROR)
                {
                    XPSystem.Out.WriteLine(m_LastError);
                }

                return false;
            }
        }

        public virtual bool SendTo(string strDest, byte[] arrbyteMessage)
        {
            // -1 means no override, so the TTL comes from the name's ttl= option, from "localhost"
            // (0), or from DEFAULT_TTL.
            return SendTo(strDest, arrbyteMessage, -1);
        }

        public virtual bool SendTo(string strDest, byte[] arrbyteMessage, int nTtl)
        {
            try
            {
                namesignature ns = new namesignature(strDest);
                // An explicit TTL replaces whatever the name specified.
                if (nTtl != -1)
                    ns.m_TTL = nTtl;

                // Compression runs before encryption, so the cipher sees the zipped bytes.
                if (ns.m_Zip)
                {
                    arrbyteMessage = com.dalrilia.openkernel.util.PTGZip.Zip(arrbyteMessage);
                }
                if (ns.m_Crypt)
                {
                    IXPCrypto crypto = XPCrypto.GetInstance(XPCryptoType.AES_128);
                    // Each byte goes into the cipher as one ISO-8859-1 character, so any payload
                    // (zipped bits too) comes back whole. The ciphertext string is turned back into
                    // bytes, so the payload grows after encryption.
                    arrbyteMessage =
                        XPStringUtility.GetBytes(
                            crypto.Encrypt(
                                XPEncoding.GetString(arrbyteMessage, "ISO-8859-1")
                                , CryptoKey));
                }

                // Packet layout: bytes 0-1 hold the version and bytes 2-3 the name field length,
                // high byte first. Then come the name field, the length again, and the payload.
                byte[] recvaddr =
                    XPStringUtility.GetBytes(strDest);
                // The name field holds the name bytes plus at least one zero byte, rounded up to
                // an even length. A 9-byte name gives 10; a 10-byte name gives 11, then 12.
                int sdlen = recvaddr.Length + 1;
                if ((sdlen % 2) == 1)
                {
                    sdlen++;
                }
                // Six header bytes plus payload plus name field: a 9-byte name and a 100-byte
                // payload give 6+100+10 = 116. The limit applies to the payload after zip and
                // encryption.
                int wsize = 6 + arrbyteMessage.Length + sdlen;
                if (wsize > MAX_MSG_SIZE)
                {
                    m_LastError =
                       "OKPmb.SendTo(" + strDest +
                       ", len(arrbyteMessage) = " + arrbyteMessage.Length + ") : " +
                       "network packet length (" + wsize + ") exceeds maximum allowed";
                    if (DebugLevel >= LOG_ERROR)
                    {
                        XPSystem.Out.WriteLine(m_LastError);
                    }
                    return false;
                }

                byte[] sndbuf = new byte[wsize];

                sndbuf[0] = VERSION_HI;
                sndbuf[1] = VERSION_LO;

                // Big-endian split: an sdlen of 300 is stored as 1 and 44.
                sndbuf[2] = (byte)(sdlen / 256);
                sndbuf[3] = (byte)(sdlen % 256);

                // The length is repeated right after the name field, at offsets sdlen+4 and
                // sdlen+5, just before the payload.
                sndbuf[sdlen + 4] = sndbuf[2];
                sndbuf[sdlen + 5] = sndbuf[3];

                int i;
                for (i = 0; i < recvaddr.Length; i++)
                {
                    sndbuf[i + 4] = recvaddr[i];
                }
                // sdlen exceeds the name length by one or two, so a zero always ends the name. A
                // second padding byte keeps the zero it got when the array was allocated.
                if (sdlen > recvaddr.Length)
                {
                    sndbuf[i + 4] = 0;
                }
                for (int j = 0; j < arrbyteMessage.Length; j++)
                {
                    // The payload starts at sdlen+6, right after the repeated length.
                    sndbuf[sdlen + 6 + j] = arrbyteMessage[j];
                }

                //IP Multicast addresses begin with the bits '1110',
                //i.e. 224.0.0.0 to 239.255.255.255
                PmbIPAddress addr = ns.MakeIP();

                if (DebugLevel >= LOG_DEBUG)
                {
                    XPSystem.Out.WriteLine("OKPmb.SendTo() :> sending "
                        + sndbuf.Length + " bytes to " + strDest);
                }

                // A TTL outside 0–255 throws on the array index, and the catch turns that into a
                // false return.
                int ttl = ns.TTL();
                if (_sendSockets[ttl] == null)
                {
                    _sendSockets[ttl] = new PmbSendSocket();
                    _sendSockets[ttl].SetTTL(ttl);
                    // A socket created here gets an interface only when PT_PMB_MCIF is set; the
                    // constructor instead falls back to 0.0.0.0.
                    if (!MCInterface.Equals(""))
                    {
                        _sendSockets[ttl].SetInterface(new PmbIPAddress(MCInterface));
                    }
                }
                // The destination is the resolved host address when the name gave one, otherwise
                // the multicast address derived from the name. The port comes from the name or
                // from the configured default.
                _sendSockets[ttl].Send(sndbuf, addr, ns.GetPort());

                m_LastError = "No Error";
                return true;
            }
            catch (Exception ex)
            {
                if (DebugLevel >= LOG_ERROR) new XPException(ex).PrintStackTrace();
                XPThread.Sleep(50);
            }

            // Any exception lands here, whether from a bad name, zip or crypto, or the socket. The
            // call waits 50 ms, records this message and returns false rather than throwing.
            m_LastError =
               "OKPmb.SendTo(" + strDest + ", len(arrbyteMessage) = "
               + arrbyteMessage.Length
               + ") : Exception thrown while trying to proccess message!";
            if (DebugLevel >= LOG_ERROR)
            {
                XPSystem.Out.WriteLine(m_LastError);
            }

            return false;
        }

        public virtual string GenCompName(IOKComponent cConfig,
                                          string strAppName,
                                          string strGroupName,
                                          string strMessageType)
        {
            int wsize = strAppName.Length + strGroupName.Length +
                "*".Length + strMessageType.Length + 5;

            XPStringBuilder strChannelName = new XPStringBuilder(wsize);
            strChannelName.Append("//");
            strChannelName.Append(strAppName);
            strChannelName.Append("@");
            strChannelName.Append(strGroupName);

            if (null == cConfig)
            {
                strChannelName.Append("/*/");
            }
            else
            {
                // The net part is built in its own buffer, so a setting read that throws partway
                // leaves no partial text; the catch then appends the wildcard instead.
                XPStringBuilder buf = new XPStringBuilder(256);
                try
                {
                    string netname = cConfig.getSettingValue("pmb:netname", "");
                    if (!netname.Equals(""))
                    {
                        buf.Append("/");
                        buf.Append(netname);
                        buf.Append("/");
                    }
                    else
                    {
                        string hostname = cConfig.getSettingValue("pmb:hostname", "*");
                        bool gzip = cConfig.getSettingValue("pmb:gzip", false);
                        bool encrypt = cConfig.getSettingValue("pmb:encrypt", false);
                        int port = cConfig.getSettingValue("pmb:port", -1);
                        int ttl = cConfig.getSettingValue("pmb:ttl", -1);
                        buf.Append("/");
                        buf.Append(hostname);
                        if (gzip || encrypt || port != -1 || ttl != -1)
                        {
                            // Tracks whether an option has already been written, so ';' appears
                            // only between options.
                            bool comma = false;
                            buf.Append("|");
                            if (port != -1)
                            {
                                buf.Append("port=");
                                buf.Append(port);
                                comma = true;
                            }
                            if (ttl != -1)
                            {
                                if (comma)
                                {
                                    buf.Append(";");
                                }
                                buf.Append("ttl=");
                                buf.Append(ttl);
                                comma = true;
                            }
                            if (gzip)
                            {
                                if (comma)
                                {
                                    buf.Append(";");
                                }
                                buf.Append("zip=1");
                                comma = true;
                            }
                            if (encrypt)
                            {
                                if (comma)
                                {
                                    buf.Append(";");
                                }
                                buf.Append("crypt=1");
                            }
                        }
                        buf.Append("/");
                    }
                    strChannelName.Append(buf.ToString());
                }
                catch (Exception)
                {
                    // this except is needed to catch GetSettingValue exception
                    strChannelName.Append("/*/");
                }
            }
            strChannelName.Append(strMessageType);

            return strChannelName.ToString();
        }

        public virtual string GenUniqName(string strPrefix)
        {
            return strPrefix + "/12345";
        }

        /// <summary>
        /// Creates the shared static naming service on first use. It then polls
        /// PmbNaming.m_fInitialized every 100 ms for at most 300 rounds, about 30 seconds, and
        /// returns the service even if it is still not initialized.
        /// </summary>
        public virtual IOKPmbNaming GetNamingService()
        {
            if (null == s_NamingSvc)
            {
                s_NamingSvc = new PmbNaming();
            }

            int nTimeout = 300; //wait up to 30 seconds
            while (!PmbNaming.m_fInitialized && nTimeout > 0)
            {
                XPThread.Sleep(100);
                --nTimeout;
            }

            return s_NamingSvc;
        }

        public virtual string GetErrorInfo()
        {
            return m_LastError;
        }

        public virtual void init(IOKComponent configComponent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw XPException.GetInstance(ex);
            }
        }

        public virtual void init()
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw XPException.GetInstance(ex);
            }
        }

        /// <summary>
        /// Each call creates a new PmbApplication; nothing is cached here.
        /// </summary>
        public virtual IOKPmbApplication createApplication(string strApplicationName)
        {
            IOKPmbApplication app =
                new PmbApplication(strApplicationName);
            return app;
        }

        public virtual double getVersion()
        {
            return 1.00;
        }

        //end of OKPmb implementation

        private static PmbNaming
            s_NamingSvc = null;
    }

    /// <summary>
    /// Bundles a listener, its caller-supplied parameter and the parsed name signature.
    /// </summary>
    internal class _CBGroup
    {
        public IOKPmbListener
            m_PmbL;
        public object
            m_Parm;
        public namesignature
            m_ns;

        internal _CBGroup(IOKPmbListener listener,
                          object parm, namesignature ns)
        {
            m_PmbL = listener;
            m_Parm = parm;
            m_ns = ns;
        }

        /// <summary>
        /// Two groups are equal when they hold the same listener object and the same parameter
        /// reference; m_ns is not compared. This is an overload, so code that calls Equals(object)
        /// still gets reference equality.
        /// </summary>
        public virtual bool Equals(_CBGroup other)
        {
            return (((object)other.m_PmbL == (object)this.m_PmbL) &&
                    (other.m_Parm == this.m_Parm));
        }
    }

    /// <summary>
    /// Wraps an int in an object whose field i can be changed in place.
    /// </summary>
    internal class MyStupidInt
    {
        public int i;

        public MyStupidInt(int val)
        {
            i = val;
        }
    }
}
