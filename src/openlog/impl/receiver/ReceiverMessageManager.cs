using com.dalrilia.openlog.impl.messages;
using com.dalrilia.openlog.impl.transport;
using com.dalrilia.openlog.receiver;

namespace com.dalrilia.openlog.impl.receiver
{
	/**
	 * Contains methods to manage the handling of log and server
	 * filter messages on the receiver for specific senders.
	 */
	public class ReceiverMessageManager
	{
		/**
		 * Contains the global LogMessageHandler for all receiving for applications on a
		 * receiver.
		 */
		private static LogMessageHandler	m_logMessageHandler;

		/**
		 * Registers a receiving application such that is may receive messages from a remote
		 * sender application.
		 * To call this method, the application must be running on a receiver and
		 * setReceiverInterface() must have been called with a non-null instance.
		 *
		 * @param application
		 */
		public static void registerSenderApplication(SenderApplication application)
		{
			// Both checks run before any registration, so a failed call leaves the transport
			// unchanged.
			if (!application.isRunningOnReceiver())
			{
				throw new OpenLogException(
						"This method may only be called with an applicaiton that is running on a receiver.");
			}

			if (null == m_logMessageHandler)
			{
				throw new OpenLogException(
						"Before this method is called, the method setReceiverInterface() must be called with a non-null instance.");
			}

			// Each application gets its own filter handler, while all applications share the
			// single log message handler.
			FilterMessageHandler filterMessageHandler =
					new FilterMessageHandler(application);

			MessageTransport.registerForFilterMessages(
					application, filterMessageHandler);
			MessageTransport.registerForLogMessages
					(application, m_logMessageHandler);
		}

		/**
		 * Unregisters a receiving application such that it no longer receives messages
		 * from a remote sender application.
		 * To call this method, the application must be running on a receiver.
		 *
		 * @param application
		 */
		public static void unRegisterSenderApplication(SenderApplication application)
		{
			if (!application.isRunningOnReceiver())
			{
				throw new OpenLogException(
						"This method may only be called with an applicaiton that is running on a receiver.");
			}
			MessageTransport.unregisterForMessages(application);
		}

		/**
		 * This method sets the instance of the OpenLog Receiver Interface which
		 * should be used.  If the Interface instance is non-null, then log message handler instance
		 * will be created.
		 *
		 * @param receiverInterface
		 */
		public static void setReceiverInterface(
				OpenLogReceiverInterface receiverInterface)
		{
			// A null interface is ignored, so any handler set earlier stays in place.
			if(receiverInterface == null)
			{
				return;
			}

			m_logMessageHandler = new LogMessageHandler(receiverInterface);
		}

		/**
		 * Sends a server filter message to the sending application for execution.
		 * This method may only be called when the client's mode is set as a receiver.
		 *
		 * @param arrbMessage					The byte message that will be sent to the sender.
		 */
		public static void sendFilterMessage(
				SenderApplication application,
				byte[] arrbMessage,
				bool restrictToLocalMachine)
		{
			if (!application.isRunningOnReceiver())
			{
				throw new OpenLogException(
						"This method may only be called with an applicaiton that is running on a receiver.");
			}

			MessageTransport.sendFilterMessage(
					application, arrbMessage, restrictToLocalMachine);
		}
	}
}
