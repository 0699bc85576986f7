namespace com.dalrilia.openlog.impl.messages {
	
	using com.dalrilia.openlog.receiver;
	using OLReceiveManager = com.dalrilia.openlog.impl.receiver.OLReceiveManager;
	using com.dalrilia.openlog.impl.util;
	using com.dalrilia.openfoundation.util;
	
    /// <summary>This class is used to as the Message Handler for registering 
    /// the application and log messages from PMB.
    /// This Handles the application log list.
    /// </summary>
	public class LogMessageHandler:IMessageHandler {
		public const string LOG_MESSAGE_CATEGORY = "LogMsg";
		private const int LOG_DEBUG = 4;
		
		private OpenLogReceiverInterface m_logMessageReceiver;
		
    /// <summary> Constructor
    /// </summary>
    /// <param name="logMsgHandler">The OpenLogReceiverInterface for receiver that 
    /// uses calls OnMessageReceived(OpenLogMessage message) method that was implemented.
    /// 
    /// </param>
		public LogMessageHandler(OpenLogReceiverInterface logMsgHandler) {
			m_logMessageReceiver = logMsgHandler;
		}
		
		private LogMessageHandler() {
		}
		
        /// <summary>This method implements the IMessageHandler method to handle 
        /// log entries that are coming off PMB
        /// </summary>
        /// <param name="arrbMessage">The actual log message payload</param>
        /// <remarks>
        /// <para> This method constructs the <see cref="com.dalrilia.openlog.receiver.OpenLogMessage"/>
        /// object using the log PMB log entry , so the log entry can be 
        /// parsed easily</para>
        /// </remarks>
		public virtual void  OnMessageReceived(byte[] arrbMessage, string sourceAddress) {
            // A null payload is logged at debug level with an exception to capture the stack, then
            // dropped.
            if (null == arrbMessage)
            {
                OpenLogException e = new OpenLogException("");
                LogLogger.logMessage(LOG_DEBUG, "Received null log message", e);
                return;
            }
            OpenLogMessageImpl message = OpenLogMessageImpl.Extract(arrbMessage);

            // Messages that fail to parse, or whose component level is not enabled, are never
            // delivered to the receiver.
            if ((message != null) && IsEnabled(message))
            {
                m_logMessageReceiver.OnMessageReceived(message);
            }
		}

        /// <summary>
        /// Enabled only if the server name maps to a known application with messaging on and the
        /// component's level enabled; an unknown application is rejected.
        /// </summary>
        private bool IsEnabled(OpenLogMessageImpl message)
        {
            bool enabled = false;
            string logServerName = message.GetServer();
            SenderApplication app = OLReceiveManager.getApplication(logServerName);
            string logComponentName = message.GetComponent();
            string levelName = message.GetLevel();

            // Debug text is concatenated only when debug logging is on, to avoid the cost
            // otherwise.
            if (LogLogger.isDebugEnabled())
            {
                LogLogger.logMessage(LOG_DEBUG, "Received log message for " + logServerName + " / " + logComponentName + " / " + levelName);
                LogLogger.logMessage(LOG_DEBUG, "Received message: ", message.GetMessage());
            }
            if (null != app)
            {
                if (app.isMessagingEnabled() == false)
                {
                    enabled = false;
                    if (LogLogger.isDebugEnabled())
                    {
                        LogLogger.logMessage(LOG_DEBUG, levelName, "Rejecting incoming log message because the corresponding app is currently not enabled.");
                    }
                }
                else
                {
                    // Assumes GetServerComponent returns a component for any name, since the
                    // result is used without a null check.
                    OpenLogServerComponent serverComponent = app.GetServerComponent(logComponentName);
                    enabled = serverComponent.IsEnabled(levelName);
                    if (LogLogger.isDebugEnabled())
                    {
                        LogLogger.logMessage(LOG_DEBUG, levelName, " enabled= ", XPConvert.ToString(enabled));
                    }
                }
            }
            else
            {
                LogLogger.logMessage(LOG_DEBUG, "Application ", logServerName, " not found.");
            }
            return enabled;
        }

        public override string ToString() {
			return "LogMessageHandler for " + m_logMessageReceiver;
		}
	}
}
