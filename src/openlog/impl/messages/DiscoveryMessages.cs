/*
 * Lets a receiving process learn which sender applications exist by exchanging messages over PMB.
 * broadcastDiscoveryMessage registers this process for announcements and sends GET SENDERS to the
 * sender-side name. A process that called registerAsSender answers with one ANNOUNCE APPLICATION
 * message per eligible application. Each announced name is stored with its arrival time in a
 * shared cache, which getDiscoveredNames reads, filtered by age, returning only announcements
 * already handled when it is called.
 */
namespace com.dalrilia.openlog.impl.messages {
	
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openlog.impl.util;
	using MessageTransport = com.dalrilia.openlog.impl.transport.MessageTransport;
	
	
	public abstract class DiscoveryMessages {
		/// <summary>
		/// One handler class serves both registrations: it picks an action by message prefix and
		/// acts only if that role's static flag is set.
		/// </summary>
		private class DiscoveryMessageHandler : IMessageHandler {

            public DiscoveryMessageHandler()
            {
            }
			
			public virtual void  OnMessageReceived(byte[] arrbMessage, string sourceAddress) {
				string message = XPEncoding.GetString(arrbMessage, "UTF-8");
				
				if (null == message)
					return ;
				
				if (0 == message.Length)
					return ;
				
				if (XPStringUtility.StartsWith(message, MESSAGE_GET_SENDERS)) {
					if (!registeredAsSender)
						return ;
					
					// A null list counts as zero applications; sendAnnounceApplicationMessage
					// skips any application that is null, not running on the sender, or has
					// messaging disabled.
					SenderApplication[] apps = com.dalrilia.openlog.impl.sender.OLSendManager.getApplications();
					int count = ((apps == null)?0:apps.Length);
					for (int i = 0; i < count; i++) {
						sendAnnounceApplicationMessage(apps[i]);
					}
				}
				else if (XPStringUtility.StartsWith(message, MESSAGE_ANNOUNCE_APPLICATION)) {
					if (!registeredAsReceiver)
						return ;
					
					// The body starts after the title and its one-character newline: for "ANNOUNCE
					// APPLICATION\nAppA\r" the offset is 21 and the body is "AppA\r"; anything
					// shorter than 22 characters carries no name and is dropped.
					int offset = MESSAGE_ANNOUNCE_APPLICATION.Length + 1;
					if (message.Length < (offset + 1))
						return ;
					string body = XPStringUtility.Substring(message, offset);
					string[] fields = StringUtils.splitOnOneDelimiter(body, DELIMITER_CR, false);
					if ((fields == null) || (fields.Length < 1))
						return ;
					
					string appName = fields[0];
					
					ms_discoveredNameCache.add(appName);
				}
			}
		}
		
		/// <summary>
		/// A repeated announcement overwrites the name's timestamp, and no entry is ever removed.
		/// </summary>
		private class DiscoveredNameCache {
			private XPHashtable m_map = new XPHashtable(100);

            public DiscoveredNameCache()
            {
            }
			
			public virtual void  add(string applicatioName) {
				long now = XPSystem.GetCurrentTimeMilliSec();
				lock (this) {
                    m_map.PutElement(applicatioName, now);
				}
			}
			
			/// <summary>
			/// Keeps names seen at or after now minus allowedStaleMillis: with now 10000 and 3000
			/// allowed, an entry at 7000 is kept and one at 6999 dropped; a negative allowance
			/// returns every name.
			/// </summary>
			public virtual XPArrayList getEntries(long allowedStaleMillis) {
				long now = XPSystem.GetCurrentTimeMilliSec();
				long oldestAllowedTime = now - allowedStaleMillis;
                XPArrayList namesWithinTime;
				lock (this) {
					int size = m_map.GetSize();
					namesWithinTime = new XPArrayList(size);
                    IXPDictionaryEnumerator enumerator = m_map.GetEnumerator();
                    while (enumerator.MoveNext()) {
						 IXPDictionaryEntry entry = enumerator.GetCurrentDictionaryEntry();
						string name = (string) entry.GetKey();
						object obj = entry.GetValue();
						long time = XPConvert.ToLong(obj);
						if (!((allowedStaleMillis >= 0L) && (time < oldestAllowedTime))) {
							namesWithinTime.Add(name);
						}
					}
				}
				return namesWithinTime;
			}
		}
		private const string DISCOVERY_APP_NAME_TO_SENDER = "OpenLog.Name.Discovery.2s";
		private const string DISCOVERY_APP_NAME_TO_RECEIVER = "OpenLog.Name.Discovery.2r";
		private const string DISCOVERY_MESSAGE_CATEGORY = "DiscoveryMsg";
		private static string MESSAGE_GET_SENDERS = "GET SENDERS";
		private static string MESSAGE_ANNOUNCE_APPLICATION = "ANNOUNCE APPLICATION";
		private const string TITLE_DELIMITER = "\n";
		private const string DELIMITER_CR = "\r";
		private const int LOG_ERROR = 2;
		
		/// <summary>
		/// Each flag is set only after its registration succeeds; it stops repeat registration and
		/// decides which messages the handler answers.
		/// </summary>
		private static bool registeredAsSender = false;
		private static bool registeredAsReceiver = false;
		
		private static DiscoveredNameCache ms_discoveredNameCache = new DiscoveredNameCache();

        public static void broadcastDiscoveryMessage()
        {
			// Registers for replies before broadcasting. A failed registration is only logged, and
			// the broadcast is still sent.
			registerAsReceiver();
				
			bool isLocal = false;
			byte[] msgAsBytes = XPEncoding.GetBytes(MESSAGE_GET_SENDERS, "UTF-8");
			MessageTransport.sendOnPMB(DISCOVERY_APP_NAME_TO_SENDER, isLocal, DISCOVERY_MESSAGE_CATEGORY, msgAsBytes);
		}
		
		public static  string[] getDiscoveredNames(long allowedStaleMillis) {
			XPArrayList namesInRecentTimes = ms_discoveredNameCache.getEntries(allowedStaleMillis);
			
			int numNamesInRecentTimes = ((namesInRecentTimes == null)?0:namesInRecentTimes.GetSize());
            string[] names = new string[numNamesInRecentTimes];
			
			if (numNamesInRecentTimes > 0)
				namesInRecentTimes.ToArray(names);
			
			return names;
		}
		
		public static  void  registerAsSender() {
			if (registeredAsSender)
				return ;
            try
            {
                MessageTransport.registerWithPMB(DISCOVERY_APP_NAME_TO_SENDER, new DiscoveryMessageHandler(), DISCOVERY_MESSAGE_CATEGORY);
                // The receiver-side name is registered here with no handler. The flag is set only
                // if both calls succeed, so after a failure a later call retries both.
                MessageTransport.registerWithPMB(DISCOVERY_APP_NAME_TO_RECEIVER, null, null);
            }
            catch (System.Exception e)
            {
				LogLogger.logMessage(LOG_ERROR, "Error while registering Discovery Message Handler", e);
				return ;
			}
			registeredAsSender = true;
		}
		protected DiscoveryMessages() {
		}
		
		private static void  registerAsReceiver() {
			if (registeredAsReceiver)
				return ;

			try {
				MessageTransport.registerWithPMB(DISCOVERY_APP_NAME_TO_RECEIVER, new DiscoveryMessageHandler(), DISCOVERY_MESSAGE_CATEGORY);
			}
			catch (System.Exception e) {
				LogLogger.logMessage(LOG_ERROR, "Error while registering Discovery Message Handler", e);
				return ;
			}
			registeredAsReceiver = true;
            // The 100 ms pause happens only on the first successful registration; later calls
            // return at once.
            XPThread.Sleep(100);
		}
		private static void  sendAnnounceApplicationMessage(SenderApplication application) {
			if (null == application)
				return ;
			if (!application.isRunningOnSender())
				return ;
			if (!application.isMessagingEnabled())
				return ;

            XPStringBuilder message = new XPStringBuilder(500);
			message.Append(MESSAGE_ANNOUNCE_APPLICATION);
			message.Append(TITLE_DELIMITER);
			message.Append(application.GetApplicationName());
			message.Append(DELIMITER_CR);
			
            string messageString = message.ToString();
			
			byte[] msgAsBytes = XPEncoding.GetBytes(messageString, "UTF-8");
			// Announcements follow the application's local restriction, while the GET SENDERS
			// broadcast always goes out with isLocal false.
			bool isLocal = application.isRestrictedToLocal();
			MessageTransport.sendOnPMB(DISCOVERY_APP_NAME_TO_RECEIVER, isLocal, DISCOVERY_MESSAGE_CATEGORY, msgAsBytes);
		}
	}
}
