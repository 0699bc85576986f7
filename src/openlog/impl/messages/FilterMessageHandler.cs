namespace com.dalrilia.openlog.impl.messages {
	
	using OLSendManager = com.dalrilia.openlog.impl.sender.OLSendManager;
	using OLReceiveManager = com.dalrilia.openlog.impl.receiver.OLReceiveManager;
	using com.dalrilia.openlog.impl.util;
	using com.dalrilia.openfoundation.util;
    /// <summary>
    /// This handler will be handling the messages that are sent by the sender and receivers.
    /// </summary>
    /// <since>4.2</since>
	
	public class FilterMessageHandler:IMessageHandler {
		public const string FILTER_MESSAGE_CATEGORY = "FilterMsg";
		private const int LOG_DEBUG = 4;

        private SenderApplication m_app;
			
		/// <summary> This receivers IP address which will be exposed on the sender.
		/// This will need to be used to detect loop-backs.
		/// </summary>
		private static string[] ms_localIPAddresses = null;
		
		/// <summary> num IP addresses of the local host which will be exposed on the sender.
		/// This will need to be used to detect loop-backs.
		/// </summary>
		private static int ms_numLocalAddresses = 0;

        private bool m_runningOnReceiver;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="app">Application that uses this</param>
		
		public FilterMessageHandler(SenderApplication app) {
			m_app = app;
			m_runningOnReceiver = m_app.isRunningOnReceiver();
		}

        private static bool isAddressLocal(string ipAddress)
        {
            if (null == ipAddress)
                return true;
            if (ipAddress.Length < 7) //9.999.99.99
                return true;

            if (XPStringUtility.StartsWith(ipAddress, "/"))
                ipAddress = XPStringUtility.Substring(ipAddress, 1);

            if (XPStringUtility.StartsWith(ipAddress, "127."))
                return true;

            if ("0.0.0.0".Equals(ipAddress))
                return true;

            if (0 == ms_numLocalAddresses)
                return true;

            for (int i = 0; i < ms_numLocalAddresses; i++)
            {
                string localIpAddress = ms_localIPAddresses[i];
                if (localIpAddress.Equals(ipAddress))
                    return true;
            }

            if (!StringUtils.isDottedQuad(ipAddress))
                return true;

            return false;
        }

        /// <summary>
        /// This method implements the IMessageHandler method to handle 
        /// entries that are coming off PMB 
        /// </summary>
        /// <param name="arrbMessage">The actual PMB entry payload</param>
        /// <param name="sourceAddress">The address of the host from which data was written
        /// on PMB</param>
		public virtual void  OnMessageReceived(byte[] arrbMessage, string sourceAddress) {
			// Messages for an application with messaging disabled are dropped before any parsing.
			if (!m_app.isMessagingEnabled()) {
				LogLogger.logMessage(LOG_DEBUG, "Messaging is not enabled on applicaion ", m_app.GetApplicationName(), ". Ignoring message");
				return;
			}
			
			byte[][] messagesToForward;
			try {
				// A failure while processing is logged and the whole message is dropped; nothing
				// is forwarded.
				messagesToForward = FilterMessageUtilities.processMessage(m_app, arrbMessage);
			}
			catch (OpenLogException e) {
				LogLogger.printStackTrace(2, e);
				return ;
			}
			int size = ((messagesToForward == null)?0:messagesToForward.Length);
			
			for (int i = 0; i < size; i++) {
				byte[] bufToWrite = messagesToForward[i];
				if (null == bufToWrite)
					continue;
				
				// On a receiver every response goes back to the sender; both branches pass
				// the response buffer.
				if (m_runningOnReceiver)
				{
					//Message must be about changed flags or getting a definition .... always send to sender
					OLReceiveManager.sendFilterMessageToSender(m_app, bufToWrite);
				}
				else
				{
					//Must be changed flags 
					OLSendManager.sendFilterMessageToReceivers(m_app, bufToWrite);
				}
			}
		}
	}
}
