/*
 * Keeps the sender process's table of applications and routes their traffic through it. All
 * definitions go through one shared sorted cache, whose new entries are SenderApplication objects
 * tied to a handle that always reports running on a sender. Registration, re-registration and
 * outgoing log and filter messages are passed to SenderMessageManager. The static constructor
 * builds the cache and starts one low-priority background thread that keeps clearing expired flags
 * from each cached application whose flags expire. Lookups and the cleanup thread see only
 * applications held in the cache, so callers normally obtain an application through
 * defineApplication.
 */
using System ;
using com.dalrilia.openlog.impl.util;
using com.dalrilia.openlog.impl.util.cache;
using com.dalrilia.openlog.impl.levels;
using com.dalrilia.openfoundation.util ;
using com.dalrilia.openlog.impl.messages;
namespace com.dalrilia.openlog.impl.sender
{
	public class OLSendManager
	{
		/// <summary>
		/// Pause between cleanup passes, in milliseconds; the first pass instead waits a separate
		/// 10 seconds after the thread starts.
		/// </summary>
		private const  int EXPIRED_FLAG_CLEANUP_LOOP_SLEEP_MILLIS = 5000;
		/// <summary>
		/// Staleness allowance, in seconds, passed to clearExpiredFlags on every cleanup pass.
		/// </summary>
		private const  int EXPIRED_FLAG_ALLOWED_STALE_SECONDS = 22;
		/// <summary>
		/// Shared by every static method here and by the cleanup thread; built with capacity 50 in
		/// the static constructor.
		/// </summary>
		private static SortedApplicationCache m_applicationCache;
        private static XPThread m_CleanUpThread;
		
		static OLSendManager()
		{
			m_applicationCache = new SortedApplicationCache(50, new SendManagerHandle());
            // The thread object is only created here; startExpiredFlagsCleanupThread must run
            // after this assignment because it locks on this object.
            m_CleanUpThread = new XPThread(new ExpiredFlagsCleanUpThread());
		    LogLogger.isDebugEnabled();
            startExpiredFlagsCleanupThread();
		}

		public static void sendLogMessage(SenderApplication application, OpenLogMessageImpl message)
		{
            // Serializes before forwarding; the local-only restriction always comes from the
            // application, not from the message.
            byte[] arrbMessage = message.Serialize();
            bool restrictToLocalHost = application.isRestrictedToLocal();
            SenderMessageManager.sendLogMessage(application, arrbMessage, restrictToLocalHost);
		}

		public static void sendFilterMessageToReceivers(SenderApplication application, byte[] arrbMessage)
		{
			bool restrictToLocalHost = application.isRestrictedToLocal();
		    // Only OpenLogException is caught and logged at level 4; any other exception reaches
		    // the caller.
		    try
			{
                SenderMessageManager.sendFilterMessage(application, arrbMessage, restrictToLocalHost);
			}
			catch (OpenLogException e)
			{
				LogLogger.printStackTrace(4, e);
			}
		}

		public static void onComponentCreated(OLComponent component)
		{
			if (null == component)
			{
				return ;
			}

			SenderApplication application = component.getOwningApplication();

			// bail out early if not Sender process
			if (!application.isRunningOnSender())
			{
				return ;
			}

			// the component is newly created in the system.  We need to do a few things:
			// 1) send a define group message to all receivers
			// 2) enable all flags on the new component
			string applicationName = application.GetName();
			// Continues only when the component's owning application is the very instance held in
			// the cache under its name; an uncached application, or a different object with the
			// same name, returns early.
			bool newApplication =  (application == m_applicationCache.getApplication(applicationName));
			if (!newApplication)
				return ;
			// With messaging disabled, no define-group message is sent and no levels are enabled.
			if (application.isMessagingEnabled())
			{
                string componentName = component.GetName();

				// Step 1)
                LogLogger.logMessage(4, "Sending DEFINE GROUP message because new component was created: ", componentName);
				FilterMessageUtilities.sendDefineGroupMessageToReceivers(application.getRootGroup());

				// Step 2)
                LogLogger.logMessage(4, "Enabling all flags on newly created component: ", componentName);
				component.EnableAllLevels(true);
			}
		}

		public static void onGroupCreated(OLGroup group)
		{
		}

		/// <summary>
		/// create a disabled application instance just to avoid null instance
		/// </summary>
		public static SenderApplication getDisabledApplicationInstance()
		{
			// The name embeds the current time in milliseconds; the instance is built directly and
			// never added to the cache, so getApplication will not find it.
			string uniqueName = "Disabled-" + XPSystem.GetCurrentTimeMilliSec();
			SenderApplication application = new SenderApplication(uniqueName, new SendManagerHandle());
			application.setMessagingEnabled(false);
			return application;
		}

		public static SenderApplication defineApplication(string applicationName, bool messagingEnabled, bool restrictedToLocal)
		{
			// Slashes become dots before lookup, so "a/b/c" and "a.b.c" resolve to the same cache
			// entry.
			bool constructed = -1 != XPStringUtility.IndexOf(applicationName, '/');
			if (constructed)
				applicationName = StringUtils.replaceChar(applicationName, '/', '.');

			ObjectBooleanPair pair = m_applicationCache.defineApplication(applicationName);
			SenderApplication application = (SenderApplication) pair.getObject();
			// True when the cache had no entry under this name and created one.
			bool newObject = pair.getBoolean();

			// Captured before the setters below overwrite them, so the branches can compare the
			// old settings with the new ones.
			bool prevMessagingEnabled = application.isMessagingEnabled();
			bool prevRestrictedToLocal = application.isRestrictedToLocal();

			application.setMessagingEnabled(messagingEnabled);
			application.setRestrictedToLocal(restrictedToLocal);

			// When messagingEnabled is false nothing is unregistered; the flag is only stored.
			// Failures in either branch are logged at level 2, and the application is still
			// returned.
			if (messagingEnabled)
			{
				// A newly created entry, or an existing entry whose messaging was disabled before,
				// is registered. An existing entry is re-registered only if messaging was already
				// enabled.
				if (newObject || !prevMessagingEnabled)
				{
					try
					{
						registerApplication(application);
					}
					catch (System.Exception e)
					{
						LogLogger.printStackTrace(2, e);
					}
				}
				else if (prevMessagingEnabled)
				{
					try
					{
						// Example: an application first defined with restrictedToLocal false and
						// now redefined with true passes false here; because the values differ,
						// the re-register step logs the local-only change.
						SenderMessageManager.reRegisterSenderApplication(application, prevRestrictedToLocal);
					}
					catch (System.Exception e)
					{
						LogLogger.printStackTrace(2, e);
					}
				}
			}
			return application;
		}

		/// <summary>
		/// API methods to register and unregister applications in this sender process.
		/// </summary>
		public static void registerApplication(string applicationName)
		{
			// Names not in the cache are ignored without error.
			SenderApplication application = getApplication(applicationName);
			if (null != application)
				registerApplication(application);
		}

		private static void registerApplication(SenderApplication application)
		{
			SenderMessageManager.registerSenderApplication(application);
		}

		public static void unregisterApplication(string applicationName)
		{
			SenderApplication application = getApplication(applicationName);
			if (null != application)
				unregisterApplication(application);
		}

		private static void unregisterApplication(SenderApplication application)
		{
			SenderMessageManager.unRegisterSenderApplication(application);
		}

		private static void removeApplication(SenderApplication application)
		{
			// Unregisters only when the removed entry is this same object. If the cache held a
			// different object under the name, that object is still removed, but no unregister
			// call is made.
			System.Object prevApplication = m_applicationCache.removeApplication(application.GetName());
			if (application == prevApplication)
			{
				try
				{
					unregisterApplication(application);
				}
				catch (System.Exception e)
				{
					LogLogger.printStackTrace(4, e);
				}
			}
		}

		public static SenderApplication getApplication(string applicationName)
		{
			return m_applicationCache.getApplication(applicationName);
		}

		public static SenderApplication[] getApplications()
		{
			return m_applicationCache.getApplications();
		}

		/////////////////////////////////////////////////

		private class ExpiredFlagsCleanUpThread : IXPRunnable
		{
			virtual public void run()
			{
                // Initial 10-second delay before the first pass.
                XPThread.Sleep(10000);
				while (true)
				{
					// Any exception in a pass is discarded, so the thread keeps looping for the
					// life of the process.
					try
					{
						SenderApplication[] apps = getApplications();
						// A null result is treated as having no applications.
						int appCount = apps == null ? 0 : apps.Length;
						for (int i = 0; i < appCount; i++)
						{
							SenderApplication app = apps [i];
							if (app.doFlagsExpire())
							{
								int numCleaned = app.clearExpiredFlags(EXPIRED_FLAG_ALLOWED_STALE_SECONDS);
								if (LogLogger.isDebugEnabled())
								{
									LogLogger.logMessage(4, "Cleared " + numCleaned + " flags in " + app.GetName());
								}
							}
						}
						XPThread.Sleep(EXPIRED_FLAG_CLEANUP_LOOP_SLEEP_MILLIS);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}

		/////////////////////////////////////////////////

		private class SendManagerHandle : IAppManagerHandle
		{
			/// <summary>
			/// Every application created through this manager's cache or through
			/// getDisabledApplicationInstance reports running on a sender, which is what the
			/// SenderMessageManager checks require.
			/// </summary>
			virtual public bool isRunningOnSender()
			{
				return true;
			}
		}

		private static void  startExpiredFlagsCleanupThread()
		{
			System.Object tempObject;
		    tempObject = m_CleanUpThread;
            // Holding the thread object's lock while testing IsAlive keeps two callers from both
            // starting the thread.
            System.Threading.Monitor.Enter(tempObject);
            try
            {
			if (!m_CleanUpThread.IsAlive())
			{
				m_CleanUpThread.SetBackground(true);
				m_CleanUpThread.SetName("Expired flag clean-up thread");
#pragma warning disable 618
				m_CleanUpThread.SetPriority(XPThreadPriority.LOWEST);
#pragma warning restore 618
				m_CleanUpThread.Start();
			}
            }
            finally
		    {
                System.Threading.Monitor.Exit(tempObject);
            }
		}
	}
}
