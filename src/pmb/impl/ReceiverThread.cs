using System;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.pmb.impl {
    class ReceiverThread : IXPRunnable {
        public ReceiverThread() {
            _myThread = new XPThread(this);
            _myThread.SetName("PMB Message Receiver");
            _myThread.SetBackground(true);
        }
        public virtual void Start() {
            _myThread.Start();
        }
        
        public virtual void run() {
            try {
                while (true) {
                    // do a blocking call to get a message
                    pmb_message m = PMB.GetAlloc(200);
                    if (m != null) {
                        try {
                        // parse the destination name
                        String dst = m.GetDestinationName();
                        Channel cinfo = new Channel(dst);
                        ProcessMessage(cinfo.GetApplicationName(),
                            cinfo.GetGroupName(),
                            cinfo.GetUserSpecified(),
                            m.GetMessage(),
                            m.GetSenderName(),
                            dst);
                        }
                        catch(XPNullPointerException) {
                            throw;
                        }
                        catch(Exception e) {
                            XPSystem.Out.WriteLine("WARNING: PmbApplication.run() failed to process a message: " + e);
                        }
                    }
                }
            }
                catch(XPNullPointerException) {
                    XPSystem.Out.WriteLine("INFO: PmbApplication.run() exiting forcefully... Releasing one worker thread.");
                }
        }
        
        //
        // 
        // args: strApplicationName - name of application enqueuing the message
        // strGroupName - name of group
        // strMessageType - type of message
        // arrbMessage - the message body
        // strSrcName - name of the node sending the original message
        // strDstName - group for which message is being sent (should be the same as this worker thread's group)
        //
        // Logic:
        //   Find all message handlers registered for this group and message type, 
        //   and invoke each registered callback, passing in all the method arguments
        //
        private void ProcessMessage(string strApplicationName, string strGroupName,
            string strMessageType, byte[] arrbMessage,
            string strSrcName, string strDstName) {
            //
            // find the handler and invoke it
            //
            IOKPmbMessageListener l = HandlerMap.LookupHandler(strApplicationName, strGroupName, strMessageType);
            if (l != null) {
                PmbMessage m = new PmbMessage(strApplicationName,
                    strGroupName,
                    strMessageType,
                    arrbMessage,
                    strSrcName,
                    strDstName);
                l.OnMessageReceived(m);
            }
        }
        //
        // member variables
        //
        XPThread _myThread;
    }
}
