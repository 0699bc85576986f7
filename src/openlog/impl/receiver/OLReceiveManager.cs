using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog.receiver;

using com.dalrilia.openlog.impl.util;
using com.dalrilia.openlog.impl.util.cache;
using com.dalrilia.openlog.impl.messages;

namespace com.dalrilia.openlog.impl.receiver
{
	public class OLReceiveManager
	{
		/// <summary>
		/// Runs forever, sending every application its enabled flags every 3 seconds unless paused.
		/// An exception only logs and the loop goes on.
		/// </summary>
		private class FlagBroadcastThread : IXPRunnable
		{
			public virtual void  run()
			{
				while (true)
				{
					try
					{
						XPThread.Sleep(FLAG_BROADCAST_LOOP_SLEEP_MILLIS);
						// Holds the same lock as the pause methods, so a pause cannot take effect
						// partway through a broadcast.
						System.Threading.Monitor.Enter((System.Object) (m_flagBroadcastThread)); try
						{
							if (!m_isFlagBroadCastThreadPaused)
							{
								OLReceiveManager.sendFlagSetMessages();
							}
							else
							{
								LogLogger.logMessage(LogLogger.VERBOSITY_LEVEL_NORMAL, "Flag broadcast thread is paused.");
							}
						}
						finally { System.Threading.Monitor.Exit((System.Object) (m_flagBroadcastThread)); }
					}
					catch (System.Exception exc)
					{
						LogLogger.printStackTrace(LogLogger.VERBOSITY_LEVEL_NORMAL, exc);
					}
				}
			}
		}

		private class ReceiveManagerHandle : IAppManagerHandle
		{
			public virtual bool isRunningOnSender()
			{
				// Marks applications created through this manager as running on the receiving
				// side.
				return false;
			}
		}

		public static SenderApplication getDisabledApplicationInstance()
		{
			// A time-based name keeps this instance apart from named applications. It is not added
			// to the application cache and has messaging switched off.
			string tmpName = "Disabled-" + XPSystem.GetCurrentTimeMilliSec();
			SenderApplication app = null;
			app = new SenderApplication(tmpName, new ReceiveManagerHandle());
			app.setMessagingEnabled(false);
			return app;
		}

		/// <summary>
		/// Define an application which represents a sender application.  An application
		///  object is per JVM, but may be run for multiple customers.
		/// An application is a root element.  There are no parents.
		/// All direct children of the application are components.
		/// As new components are created, the application is notified and is informed
		/// of the component's name. The components automatically construct it's children,
		/// using a dot notation.  (ex: app.prt.exchange.action).   All children
		/// of the component share the same log flag settings.  This allows multiple threads
		/// to log without crossing or blending one anothers settings.
		/// 
		/// Children can be enabled individually.  
		/// </summary>
		public static SenderApplication defineApplication(string applicationName, bool messagingEnabled, bool restrictedToLocal)
		{
			// Validate inputs.
			bool noSlashInName = (-1 == XPStringUtility.IndexOf(applicationName, '/'));
			if (!noSlashInName) 
			{
				// Slashes become dots so a path-style name maps onto the dot-separated naming used
				// for applications.
				applicationName = StringUtils.replaceChar(applicationName, '/', '.');
			}

			ObjectBooleanPair pair = m_applicationCache.defineApplication(applicationName);
			SenderApplication app = (SenderApplication) pair.getObject();
			bool created = pair.getBoolean();
			bool prevMessagingEnabled = app.isMessagingEnabled();
			// Settings are reapplied even when the application already existed, so a later call
			// can change them.
			app.setMessagingEnabled(messagingEnabled);
			app.setRestrictedToLocal(restrictedToLocal);
			// A newly created application, or an existing one whose messaging was disabled before,
			// is registered here; otherwise an existing one is registered again only through
			// setReceiverInterface or globalOverrideEnable.
			if ((created || !prevMessagingEnabled) && messagingEnabled)
			{
				// Cannot register app until we know if the app is enabled for messaging...
				// Bug #217136 fix.
				try
				{
					registerApplication(app);
				}
				catch (System.Exception exc1)
				{
					LogLogger.printStackTrace(LogLogger.VERBOSITY_LEVEL_NORMAL, exc1);
				}
			}
			return app;
		}

		public static void  registerApplication(string applicationName)
		{
			SenderApplication app = getApplication(applicationName);
			if (null != app)
			{
				registerApplication(app);
			}
		}

		private static void  registerApplication(SenderApplication application)
		{
			// Registration is silently skipped until a receiver interface is set, while global
			// messaging is off, or when the application has messaging disabled.
			if (m_isReceiverInterfaceSet && m_globallyEnabled && application.isMessagingEnabled())
			{
				ReceiverMessageManager.registerSenderApplication(application);
				// The result is discarded; the call is made only for whatever it does on the
				// application.
				application.GetComponents();
				// Starts the broadcast thread at most once; later registrations see that it is
				// already alive.
				startFlagBroadcastThread();
			}
		}

		public static void  unregisterApplication(string applicationName)
		{
			SenderApplication app = getApplication(applicationName);
			if (null != app)
			{
				unregisterApplication(app);
			}
		}

		private static void  unregisterApplication(SenderApplication application)
		{
			try
			{
				ReceiverMessageManager.unRegisterSenderApplication(application);
			}
			catch (OpenLogException exc1)
			{
				LogLogger.printStackTrace(LogLogger.VERBOSITY_LEVEL_NORMAL, exc1);
			}
		}

		/// <summary>
		/// Return the instance of the application with the given name, or null if no such
		/// instance exists.
		/// </summary>
		public static SenderApplication getApplication(string applicationName)
		{
			return m_applicationCache.getApplication(applicationName);
		}

		public static SenderApplication[] getApplications()
		{
			return m_applicationCache.getApplications();
		}

		public static void  removeApplication(string applicationName)
		{
			SenderApplication app = m_applicationCache.removeApplication(applicationName);
			if (null != app)
			{
				unregisterApplication(app);
			}
		}

		public static void removeAllApplications()
		{
			SenderApplication[] apps = getApplications();
		    int numApps = (null == apps ? 0 : apps.Length);
			for (int i = 0; i < numApps; i++)
			{
				SenderApplication app = apps[i];
				removeApplication(app.GetName());
			}
		}

		/// <summary>
		/// Reset the message receiver.  This will tear down all existing senders and properly
		/// re-establish any new connections to the new OpenLogReceiverInterface.
		/// </summary>
		/// <param name="receiver">Interface for receiving messages from sender applications.</param>
		public static void  setReceiverInterface(OpenLogReceiverInterface receiver)
		{
			// A null receiver is ignored and leaves the current interface and registrations as
			// they were.
			if (null == receiver) return;
			ReceiverMessageManager.setReceiverInterface(receiver);
			m_isReceiverInterfaceSet = true;

			// Messageing has been reset/reformed.  For example, a new agent has been specified and 
			//  we have new sockets to use.  Re-register all of the applications with the 
			//  ReceiverMessageManager.  This means that we need the ReceiverMessageManager handle
			//  to know about us.
			SenderApplication[] apps = getApplications();
		    int numApps = (null == apps ? 0 : apps.Length);
			for (int i = 0; i < numApps; i++)
			{
				SenderApplication app = apps[i];
				// Every cached application is registered again against the new interface, and
				// those with messaging disabled are skipped inside registerApplication.
				registerApplication(app);
			}
		}

		/// <summary>
		/// Send message back to Sender application.
		/// The specified messageHandler knows how to process the message.  
		/// </summary>
		public static void  sendFilterMessageToSender(SenderApplication application, byte[] arrbMessage)
		{
			bool noEcho = false;
			try
			{
				ReceiverMessageManager.sendFilterMessage(application, arrbMessage, noEcho);
			}
			catch (OpenLogException exc)
			{
				LogLogger.printStackTrace(LogLogger.VERBOSITY_LEVEL_NORMAL, exc);
			}
		}

		/// <summary>
		/// Load SDK receiver specific configuration data from a specified properties file.
		/// This method will cause the sender SDK to begin "sending" the flag vs filter map
		/// to receiver SDKs.  This means that if a sender SDK with the same application name
		/// connects to receiver SDK on the same VM (or another VM on the same client machine)
		/// then they will receive the configuration in the properties file.
		///
		/// Setting the bool monitorForChanges to true will cause this method to spawn
		/// a thread which will detect if the properties file changes and apply any
		/// changes and send updated flag vs filter map messages.  Using the
		/// monitoring feature is recommended to allow a user to reset including
		/// component/group/level settings.
		/// </summary>
		/// <param name="strFileName">filename of XPropertyFile to load OpenLog configuration data from</param>
		/// <param name="bMonitorForChanges">true to enable monitoring, false to turn a single configuration read.</param>
		/// <returns>true if configuration successfully read.</returns>
		public static bool loadFromConfigFile(string strFileName, bool bMonitorForChanges)
		{
			// Flags are broadcast once straight away when loading succeeds, instead of waiting up
			// to 3 seconds for the thread. Monitoring starts only after a successful load.
			bool configLoaded = ReceiverConfigFile.loadFromConfigFile(strFileName);
			if (configLoaded && bMonitorForChanges)
			{
				ReceiverConfigFile.startFileMonitoringThread(strFileName);
			}
			if (configLoaded)
			{
				OLReceiveManager.sendFlagSetMessages();
			}
			return configLoaded;
		}

		public static void saveToConfigFile(string strFileName)
		{
			ReceiverConfigFile.saveToConfigFile(strFileName);
		}

		/// <summary>
		/// Allows override of local client runtime configuration.  Parameter "enable"
		/// overrides all local configuration, allows enable (or disable) of messaging to
		/// sender.
		/// </summary>
		public static void globalOverrideEnable(bool enable)
		{
			System.Threading.Monitor.Enter(m_globalEnableLock); try
			{
				// Asking for the current state does nothing, so registrations and the pause flag
				// change only on a real transition.
				if (m_globallyEnabled && enable) return;
				if (!m_globallyEnabled && !enable) return;
				m_globallyEnabled = enable;
				SenderApplication[] apps = getApplications();
			    int numApps = (null == apps ? 0 : apps.Length);
				if (enable)
				{
					for (int i = 0; i < numApps; i++)
					{
						SenderApplication app = apps[i];
						if (app.isMessagingEnabled())
						{
							// Cannot register app until we know if the app is enabled for messaging...
							// Bug #217136 fix.
							try
							{
								registerApplication(app);
							}
							catch (System.Exception exc1)
							{
								LogLogger.printStackTrace(LogLogger.VERBOSITY_LEVEL_NORMAL, exc1);
							}
						}
					}
					// Unpausing does not start the thread. It runs only if some registration has
					// already started it.
					unPauseFlagBroadcastThread();
				}
				else
				{
					for (int i = 0; i < numApps; i++)
					{
						unregisterApplication(apps[i]);
					}
					// The thread keeps running while paused and logs a warning on every 3-second
					// cycle.
					pauseFlagBroadcastThread();
				}
			}
			finally { System.Threading.Monitor.Exit(m_globalEnableLock); }
		}

		public static bool isGloballyEnabled()
		{
			System.Threading.Monitor.Enter(m_globalEnableLock); try
			{
				return m_globallyEnabled;
			}
			finally { System.Threading.Monitor.Exit(m_globalEnableLock); }
		}

		private static void  sendFlagSetMessages()
		{
			// One failure stops the remaining applications for this cycle; the exception is
			// logged, not thrown.
			try
			{
				SenderApplication[] apps = getApplications();
			    int numApps = (null == apps ? 0 : apps.Length);
				for (int i = 0; i < numApps; i++)
				{
					SenderApplication application = apps[i];
					FilterMessageUtilities.sendAllFlagsMessageToSender(application);
				}
			}
			catch (System.Exception exc1)
			{
				LogLogger.printStackTrace(LogLogger.VERBOSITY_LEVEL_NORMAL, exc1);
			}
		}

		private static void  startFlagBroadcastThread()
		{
		    System.Threading.Monitor.Enter((System.Object) (m_flagBroadcastThread)); try
			{
				// Background so it does not keep the process alive, and below normal priority so
				// the 3-second broadcast does not compete with logging work.
				if (!m_flagBroadcastThread.IsAlive())
				{
					m_flagBroadcastThread.SetBackground(true);
					m_flagBroadcastThread.SetPriority(XPThreadPriority.BELOW_NORMAL);
					m_flagBroadcastThread.SetName("Flag Broadcast Thread");
					m_flagBroadcastThread.Start();
				}
			}
			finally { System.Threading.Monitor.Exit((System.Object) (m_flagBroadcastThread)); }
		}

		public static void  pauseFlagBroadcastThread()
		{
		    System.Threading.Monitor.Enter((System.Object) (m_flagBroadcastThread)); try
			{
				m_isFlagBroadCastThreadPaused = true;
			}
			finally { System.Threading.Monitor.Exit((System.Object) (m_flagBroadcastThread)); }
		}

		public static void  unPauseFlagBroadcastThread()
		{
		    System.Threading.Monitor.Enter((System.Object) (m_flagBroadcastThread)); try
			{
				m_isFlagBroadCastThreadPaused = false;
			}
			finally { System.Threading.Monitor.Exit((System.Object) (m_flagBroadcastThread)); }
		}

		private const int FLAG_BROADCAST_LOOP_SLEEP_MILLIS = 3000;

		/// <summary>
		/// The thread object also serves as the lock for the pause flag and for every broadcast
		/// cycle.
		/// </summary>
		private static XPThread m_flagBroadcastThread = new XPThread(new FlagBroadcastThread());
		private static bool m_isFlagBroadCastThreadPaused = false;
		private static SortedApplicationCache m_applicationCache = new SortedApplicationCache(50, new ReceiveManagerHandle());
		private static bool m_isReceiverInterfaceSet = false;
		/// <summary>
		/// Messaging starts enabled, so registration depends only on a receiver interface being set
		/// and the application's own setting.
		/// </summary>
		private static bool m_globallyEnabled = true;
		private static System.Object m_globalEnableLock = new System.Object();

		static OLReceiveManager()
		{
			LogLogger.isDebugEnabled();
		}
	}
}
