using System;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog.impl.sender;
using com.dalrilia.openlog.impl.messages;
using com.dalrilia.openlog.impl.util;
using com.dalrilia.openlog.impl.receiver;
using com.dalrilia.pmb.impl;

namespace com.dalrilia.openlog.impl.transport
{
	/// <summary>
	/// Maps applications to PMB groups named by the application name plus "2C" (to receiver) or
	/// "2S" (to sender). For example, app "X" on the receiver side becomes "X2C".
	/// </summary>
	public class MessageTransport
	{
		private const string STR_OPENLOG_NAMESPACE = "OpenLog";
		private const string PMB_MACHINE_NAME_TOKEN = "*";
		private const string PMB_TTL_RESTRICTION_TOKEN = "|ttl=0";

		private const string MESSAGE_SUFFIX_TO_RECEIVER = "2C";
		private const string MESSAGE_SUFFIX_TO_SENDER = "2S";

		/// <summary> This object is used by the MessageTransport class to send messages and register for messages.
		/// </summary>
		private static IOKPmbApplication m_pmb = null;

		public static void SetPMB(IOKPmbService pmbserv)
		{
			// Shares its lock with GetPMB. A failed creation leaves the previous instance in
			// place.
			lock (typeof (MessageTransport))
			{
				try
				{
					m_pmb = pmbserv.createApplication(STR_OPENLOG_NAMESPACE);
				}
				catch (System.Exception e)
				{
					LogLogger.logMessage(2, "Error while creating PMB instance.", e);
				}
			}
		}

		private static IOKPmbApplication GetPMB()
		{
			lock (typeof (MessageTransport))
			{
				// Created lazily. If creation fails, the method returns null and a later call
				// tries again.
				if (null == m_pmb)
				{
					//is thread safe as it delegates all requests to the 
					//static factory implementation.
					IOKPmbService pmbService = OKPmbFactory.getInstance();

					try
					{
						m_pmb = pmbService.createApplication(STR_OPENLOG_NAMESPACE);
					}
					catch (System.Exception e)
					{
						LogLogger.logMessage(2, "Error while creating PMB instance.", e);
					}
				}
				return m_pmb;
			}
		}

		/////////////////////////////////////////////////

		public static void registerForFilterMessages(SenderApplication application, FilterMessageHandler handler)
		{
			//if this sender is registered as an application, then listen on
			//the filter channel
			bool toSender = application.isRunningOnSender();
			// A sender joins its own "2S" group, which is where filter messages sent by receivers
			// arrive.
			registerForMessages(application, handler, toSender, "FilterMsg");
		}

		public static void registerForLogMessages(SenderApplication application, LogMessageHandler handler)
		{
			// only the reciever should ever be subscribed to this
			// otherwise we run the risk of double-logging.
			// also there is no de-registration here yet.
			//If this is a   receiver process, then listen on the
			//receiver channel on startup.
			bool toSender = false;
			// Always joins the "2C" group, whatever the application's side.
			registerForMessages(application, handler, toSender, "LogMsg");
		}

		private static void registerForMessages(SenderApplication application, IMessageHandler handler, bool toSender, string messageCategory)
		{
			string osApplicationName = application.GetApplicationName();
			string suffix = toSender ? MESSAGE_SUFFIX_TO_SENDER : MESSAGE_SUFFIX_TO_RECEIVER;
			string key = osApplicationName + suffix;

			registerWithPMB(key, handler, messageCategory);
		}

		public static void registerWithPMB(string groupName, IMessageHandler handler, string messageCategory)
		{
			// pmb.join call never blocks, whether the joined channel exists or not.
			// Which implies that this is the only call required for a client to receive
			// data on a particular group.
			// The return value may be used to check for error.
			System.Object p = GetPMB().Join(groupName);

			// A null result from Join means the join failed. It is logged and no handler is
			// registered.
			if (null == p)
			{
				System.Exception p2 = new System.Exception("pmb.join() failed for " + "group name: " + groupName);
				LogLogger.printStackTrace(2, p2);
				return ;
			}

			if (LogLogger.isDebugEnabled())
			{
                string channelName = Channel.ReceiverChannel(STR_OPENLOG_NAMESPACE, groupName);
				LogLogger.logMessage(4, "Joined PMB channel: ", channelName);
			}
			// A null handler only joins the group without listening to it.
			if (null != handler)
			{
				IOKPmbMessageListener messageListener = new PmbListener2OpenLogHandler(handler);
				GetPMB().RegisterHandler(groupName, messageCategory, messageListener);
				if (LogLogger.isDebugEnabled())
				{
					LogLogger.logMessage(4, "Registered PMB handler. Key=" + groupName + "." + messageCategory + " handler=" + handler.ToString());
				}
			}
		}

		/// <summary>
		/// Unregister for messages
		/// </summary>
		public static void unregisterForMessages(SenderApplication application)
		{
			string osApplicationName = application.GetApplicationName();
			// Leaves the group chosen from the application's own side. On a sender this is its
			// "2S" group.
			bool sender = application.isRunningOnSender();
			string suffix = sender ? MESSAGE_SUFFIX_TO_SENDER : MESSAGE_SUFFIX_TO_RECEIVER;
			string key = osApplicationName + suffix;

			GetPMB().Leave(key);

            if (LogLogger.isDebugEnabled())
            {
                string channelName = Channel.ReceiverChannel(STR_OPENLOG_NAMESPACE, key);
                LogLogger.logMessage(4, "Leaving PMB group: ", channelName);
            }
		}

		/////////////////////////////////////////////////
		public static void sendFilterMessage(SenderApplication application, byte[] arrbMessage, bool restrictToLocalHost)
		{
			//The way OpenLog works is that events are logged in the sender process.  Events
			//are sent across a 1-way pipe to the receiver process.  The
			//receiver needs to process those messages and do events such as write to a database
			//or file or process engine/dispatcher, etc.
			//
			//However, in order to receive messages there needs to be a receiver snapshot object
			//available.  Usually if you are getting messages you are already a receiver so that's
			//not an issue.  Either, way, the way to get messages from sender to receiver
			//is to just send those messages as if we are a sender.
			bool toSender = !application.isRunningOnSender();
			string category = "FilterMsg";

			sendMessage(application, toSender, category, arrbMessage, restrictToLocalHost);
		}

		public static void sendLogMessage(SenderApplication application, byte[] arrbMessage, bool restrictToLocalHost)
		{
			bool toSender = false; // logging is always from sender to receiver
			string category = "LogMsg";

			sendMessage(application, toSender, category, arrbMessage, restrictToLocalHost);
		}

		private static void sendMessage(SenderApplication application, bool toSender, String messageCategory, byte[] arrbMessage, bool restrictToLocalHost)
		{
			string osApplicationName = application.GetApplicationName();
			string suffix = toSender ? MESSAGE_SUFFIX_TO_SENDER : MESSAGE_SUFFIX_TO_RECEIVER;
			string destinationName = osApplicationName + suffix;

			if (!application.isMessagingEnabled())
			{
				if (LogLogger.isDebugEnabled())
				{
					int length = arrbMessage.Length;
					LogLogger.logMessage(4, "Messaging is disabled on application " + osApplicationName + ". NOT SENDING " + length + " bytes to " + destinationName);
				}
			}
			else
			{
				// A receiver-side application also sends nothing while the receiver is globally
				// disabled.
				if (application.isRunningOnReceiver() && !OLReceiveManager.isGloballyEnabled())
				{
					if (LogLogger.isDebugEnabled())
					{
						int length = arrbMessage.Length;
						LogLogger.logMessage(4, "Messaging is globally disabled on the receiver. NOT SENDING " + length + " bytes to " + destinationName);
					}
				}
				else
				{
					sendOnPMB(destinationName, restrictToLocalHost, messageCategory, arrbMessage);
				}
			}
		}

		public static void sendOnPMB(string destinationName, bool restrictToLocalHost, string messageCategory, byte[] arrbMessage)
		{
			string machineName = PMB_MACHINE_NAME_TOKEN;
			// "*" addresses every machine. With a local restriction it becomes "*|ttl=0", which
			// keeps the message on this host.
			if (restrictToLocalHost) //need restriction.
			{
				machineName = machineName + PMB_TTL_RESTRICTION_TOKEN;
			}

			GetPMB().SendToMachine(destinationName, machineName, messageCategory, arrbMessage);

			if (LogLogger.isDebugEnabled())
			{
				int length = arrbMessage.Length;

	            Channel channel = new Channel(STR_OPENLOG_NAMESPACE, destinationName, machineName, messageCategory);
			    string channelName = channel.GetChannelName();
			    string threadName = XPUtils.GetThreadName();
				string message = "(thread " + threadName + ") Sent " + length + " bytes to " + channelName;
				LogLogger.logMessage(4, message);
			}
		}
	} // Messagetransport
}

/// <summary>
/// PmbListener2OpenLogHandler is an adaptor class to forward messages from PMB communications
/// layer to the appropriate OpenLog message handler.
/// </summary>
namespace com.dalrilia.openlog.impl.transport
{
	using System;
	using com.dalrilia.openlog.impl.util;
	using com.dalrilia.openkernel.pmb;
	using com.dalrilia.openlog.impl.messages;

	/// <summary>
	/// Forwards the raw bytes and the source name of each PMB message to the OpenLog handler.
	/// </summary>
	internal class PmbListener2OpenLogHandler : IOKPmbMessageListener
	{
		private IMessageHandler m_openLogHandler;

		public PmbListener2OpenLogHandler(IMessageHandler openLogHandler)
		{
			// Fails at construction, so OnMessageReceived never runs with a null handler.
			if (null == openLogHandler)
			{
				OpenLogException e = new OpenLogException("parameter openLogHandler is null");
				throw e;
			}
			m_openLogHandler = openLogHandler;
		}

		public virtual void OnMessageReceived(IOKPmbMessage message)
		{
			byte[] arrbMessage = message.GetMessage();
			string sourceAddress = message.GetSourceName();

			if (LogLogger.isDebugEnabled())
			{
				int length = arrbMessage.Length;

				LogLogger.logMessage(4, "Received " + length + " bytes for " + m_openLogHandler.ToString() + " from source address " + sourceAddress);
			}
			m_openLogHandler.OnMessageReceived(arrbMessage, sourceAddress);
		} // onMessageReceived
	}
}
