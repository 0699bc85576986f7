/*
 * Holds the SenderApplication that the kernel's logging currently uses, and hands out components,
 * groups and loggers through caches that are bound to this service. The service starts on the
 * disabled application. The init overloads and Reconfigure go through configure, which swaps in a
 * named application and moves the registered metadata callbacks over to it. Synchronous receivers,
 * including an optional console receiver, are kept in a list and passed to the logger cache. Each
 * newly created logger is given all of them. Every change to the receiver list or the console
 * receiver happens while this instance's monitor is held.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.log.impl.cache;
using com.dalrilia.openkernel.log.metadata;
using com.dalrilia.openkernel.log.synchronous;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openlog.impl;
using com.dalrilia.openlog.impl.metadata;
using com.dalrilia.openlog.impl.sender;
using com.dalrilia.openlog.impl.transport;
using com.dalrilia.openlog.impl.util;
using com.dalrilia.openlog.impl.util.cache;

namespace com.dalrilia.openkernel.log.impl
{
	
	public class OKLogService:IOKLogService
	{
		/// <summary>
		/// OKLogGroup compares its cached application with this value by reference on every call,
		/// and re-resolves its group when they differ.
		/// </summary>
		public virtual SenderApplication getApplication()
		{
			return m_application;
		}
		/// <summary>
		/// Setting key read by init(IOKComponent, IOKPmbService) for the application name.
		/// </summary>
		public static System.String SETTING_APPLICATION_NAME = "logging:server-name";
		/// <summary>
		/// Boolean setting key read by init(IOKComponent, IOKPmbService). When the setting is
		/// absent, the service is restricted to the local host.
		/// </summary>
		public static System.String SETTING_RESTRICT_TO_LOCAL = "logging:local-only";
		/// <summary>
		/// Replaced by configure. It starts as the disabled application.
		/// </summary>
		private SenderApplication m_application;
		private OKLogRootGroup m_rootGroup;
		private OKLogComponentCache m_componentCache;
		private OKLogGroupCache m_groupCache;
		private OKLoggerCache m_loggerCache;
		/// <summary>
		/// Null whenever console logging is off.
		/// </summary>
		private IOKLogSynchReceiver m_consoleReceiver = null;
		/// <summary>
		/// Mirrors the callbacks registered on m_application, so that transferMetadataCallbacks can
		/// move them when the application changes.
		/// </summary>
		private XPArrayList m_metadataCallbackList;
		/// <summary>
		/// Every new logger receives each entry of this list in GetLogger.
		/// </summary>
		private XPArrayList m_synchronousReceiverList;
		
		/// <summary> Default constructor. Initializes application to a DisabledApplication
		/// and log levels to default settings.
		/// 
		/// </summary>
		public OKLogService()
		{
			m_application = OLSendManager.getDisabledApplicationInstance();
			m_componentCache = new OKLogComponentCache(50, this);
			m_groupCache = new OKLogGroupCache(50, this);
			m_loggerCache = new OKLoggerCache(200, this);
			m_metadataCallbackList = new XPArrayList(10);
			m_synchronousReceiverList = new XPArrayList(100);
			// A positive debugging mode from the environment turns console logging on at that
			// mode. Zero or a negative value leaves it off.
			int debugModeValue = EnvironmentUtil.getDebuggingMode();
			if (debugModeValue > 0)
			{
				EnableConsoleLogging(true, debugModeValue);
			}
			
		}
		
		/// <summary>
		/// Deliberately empty. The service keeps whatever application it already has, which is the
		/// disabled one unless configure has run before.
		/// </summary>
		public virtual void  initAsDoNothing()
		{
		}
		
		/// <summary>
		/// Reads the logging settings from the component. An empty settings list, a missing
		/// application-name setting or an empty name each log a message and leave the service
		/// unchanged through initAsDoNothing.
		/// </summary>
		public virtual void  init(IOKComponent component, IOKPmbService pmb)
		{
			if (null == component)
			{
				throw new OKLogBadParameterException("component is null");
			}
			
			IOKSetting[] config = component.querySettings();
			int numSettings = (null == config)?0:config.Length;
			bool restrictToLocalHost = true;
			
			if (0 == numSettings)
			{
				LogLogger.logMessage(2, "Configuration component contained no logging settings. Creating disabled log service.");
				initAsDoNothing();
				return ;
			}
			
			IOKSetting appNameSetting = component.getSetting(SETTING_APPLICATION_NAME);
			if (null == appNameSetting)
			{
				LogLogger.logMessage(2, "Configuration component contained no logging application name setting. Creating disabled log service.");
				initAsDoNothing();
				return ;
			}
			
			System.String appName = appNameSetting.getStringValue();
			if (null == appName || 0 == appName.Length)
			{
				LogLogger.logMessage(2, "Configuration component contained empty logging application name setting. Creating disabled log service.");
				initAsDoNothing();
				return ;
			}

			IOKSetting restrictToLocalHostSetting = component.getSetting(SETTING_RESTRICT_TO_LOCAL);
			if (null != restrictToLocalHostSetting)
			{
				restrictToLocalHost = restrictToLocalHostSetting.getBooleanValue();
			}
			
			configure(appName, restrictToLocalHost, pmb);
		}
		
		/// <summary> Completes initialization of the OKLogService instance with a specific application
		/// name. The app name won't change if an instance of an OKLogService is already
		/// initialized with this name.
		/// 
		/// </summary>
		public virtual void  init(System.String applicationName, bool restrictToLocalHost)
		{
			// Unlike the three-argument overload, this one does not check for an empty name. An
			// empty name reaches configure, which switches to the disabled application. No PMB is
			// passed, so the transport's PMB stays as it was.
			configure(applicationName, XPConvert.ToBoolean(restrictToLocalHost), null);
		}
		
		/// <summary> Completes initialization of the OKLogService instance with a specific application
		/// name. The app name won't change if an instance of an OKLogService is already
		/// initialized with this name.
		/// 
		/// </summary>
		public virtual void  init(System.String applicationName, bool restrictToLocalHost, IOKPmbService pmb)
		{
			if (null == applicationName || 0 == applicationName.Length)
			{
				LogLogger.logMessage(2, "Initialized with an empty logging application name. Creating disabled log service.");
				initAsDoNothing();
				return ;
			}
			configure(applicationName, XPConvert.ToBoolean(restrictToLocalHost), pmb);
		}
		
		/// <summary>
		/// OKLog exceptions are rethrown unchanged, and any other exception is wrapped in
		/// OKLogException.
		/// </summary>
		public virtual void  Reconfigure(System.String newName, bool restrictToLocalHost)
		{
			try
			{
				configure(newName, restrictToLocalHost, null);
			}
			catch (OKLogInvalidNameException e)
			{
				throw e;
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		/// <summary>
		/// A null or empty name selects the disabled application. A notice is logged only if the
		/// previous application had messaging enabled. Any other name defines a queued application
		/// under that name with the given local-only flag.
		/// </summary>
		private void  configure(System.String applicationName, bool restrictToLocalHost, IOKPmbService pmb)
		{
			SenderApplication previousApp = m_application;
			if (null == applicationName || 0 == applicationName.Length)
			{
				if (previousApp != null && previousApp.isMessagingEnabled())
				{
					LogLogger.logMessage(2, "Service " + previousApp.GetName() + " has been reconfigured with an empty name. Switching to disabled log service.");
				}
				m_application = OLSendManager.getDisabledApplicationInstance();
			}
			else
			{
				bool queueEnabled = true;
				
				m_application = OLSendManager.defineApplication(applicationName, queueEnabled, restrictToLocalHost);
			}
			
			// The applications are compared by reference. Callbacks move only when a different
			// application object was obtained and at least one callback is registered.
			if ((m_application != previousApp) && (m_metadataCallbackList.GetSize() > 0))
			{
				transferMetadataCallbacks(previousApp);
			}
			
			// A null pmb leaves the MessageTransport PMB as it was.
			if (null != pmb)
			{
				MessageTransport.SetPMB(pmb);
			}
		}
		
		/// <seealso cref="com.dalrilia.openkernel.log.IOKLogService.GetComponent">
		/// </seealso>
		public virtual IOKLogComponent GetComponent(System.String name)
		{
			
			// An empty name is rejected here as well, even though the message only mentions null.
			if (null == name || "".Equals(name))
			{
				throw new OKLogInvalidNameException("name is null");
			}
			
			try
			{
				return m_componentCache.defineComponent(name);
			}
			catch (OKLogInvalidNameException e)
			{
				throw e;
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		/// <seealso cref="com.dalrilia.openkernel.log.IOKLogService.GetGroup">
		/// </seealso>
		public virtual IOKLogGroup GetGroup(System.String name)
		{
			
			// Rather than failing, a null or empty name yields the root group.
			if (null == name || "".Equals(name))
			{
				return GetRootGroup();
			}
			
			try
			{
				return m_groupCache.defineGroup(name);
			}
			catch (OKLogInvalidNameException e)
			{
				throw e;
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		public virtual IOKLogGroup GetRootGroup()
		{
			try
			{
				// The root group is created on the first call and the same instance is reused
				// afterwards.
				if (null == m_rootGroup)
				{
					m_rootGroup = new OKLogRootGroup(this);
				}
				return m_rootGroup;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		/// <seealso cref="com.dalrilia.openkernel.log.IOKLogService.GetLogger">
		/// </seealso>
		public virtual IOKLogger GetLogger(IOKLogComponent component, System.Type location)
		{
			if (null == location)
			{
				throw new OKLogBadParameterException("location is null");
			}
			
			// A Type location is reduced to its full name, so GetLogger(c, typeof(T)) and
			// GetLogger(c, typeof(T).FullName) share one cached logger.
			return GetLogger(component, location.FullName);
		}

		public virtual IOKLogger GetLogger(IOKLogComponent component, System.String location)
		{
			if (null == component)
			{
				throw new OKLogBadParameterException("component is null");
			}
			
			if (null == location)
			{
				throw new OKLogBadParameterException("location is null");
			}
			
			try
			{
				// The pair holds the logger and a flag that is true only when the cache has just
				// created this logger.
				ObjectBooleanPair loggerPair = m_loggerCache.defineLogger(component.GetName(), location);
				IOKLogger logger = (IOKLogger) loggerPair.getObject();
				bool isNewLogger = loggerPair.getBoolean();
				// Receivers are attached only to a newly created logger. A cached logger is
				// returned without being changed here.
				if (isNewLogger)
				{
					OKLogService enter;
					// Takes the same lock as AddSynchronousReceiver and EnableConsoleLogging, so
					// the console receiver and the list cannot change while they are being copied
					// onto the logger.
					System.Threading.Monitor.Enter(enter = this);
					try
					{
						if (null != m_consoleReceiver)
						{
							logger.AddSynchronousReceiver(m_consoleReceiver);
						}
						addAllSynchronousReceivers(logger);
					}
					finally
					{
						System.Threading.Monitor.Exit((System.Object) this);
					}
				}
				return logger;
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		/// <summary>
		/// Must be called with this instance's monitor held, because the list is enumerated without
		/// any further locking.
		/// </summary>
		private void  addAllSynchronousReceivers(IOKLogger logger)
		{
			IXPEnumerator enumerator = m_synchronousReceiverList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IOKLogSynchReceiver receiver = (IOKLogSynchReceiver) enumerator.GetCurrent();
				logger.AddSynchronousReceiver(receiver);
			}		}
		
		public virtual System.String GetName()
		{
			System.String name = m_application.GetName();
			return name;
		}
		
		public virtual bool IsRestrictedToLocalHost()
		{
			bool restrictToLocal = m_application.isRestrictedToLocal();
			return restrictToLocal;
		}
		
		public virtual void  EnableConsoleLogging(bool enable)
		{
			// Mode 3 is the default used when no mode is given.
			int mode = 3;
			EnableConsoleLogging(enable, mode);
		}
		
		public virtual void  AddSynchronousReceiver(IOKLogSynchReceiver receiver)
		{
			if (null == receiver)
			{
				throw new OKLogBadParameterException("receiver is null");
			}
			
			try
			{
				OKLogService enter;
				System.Threading.Monitor.Enter(enter = this);
				try
				{
					// A receiver that is already present is ignored after a message is logged.
					// Returning from inside the try still releases the monitor through finally.
					if (m_synchronousReceiverList.Contains(receiver))
					{
						LogLogger.logMessage(4, " An attempt was made to re-add a synchronous receiver to a log service. Doing nothing.");
						return ;
					}
					m_synchronousReceiverList.Add(receiver);
					m_loggerCache.addSynchronousReceiver(receiver);
				}
				finally
				{
					System.Threading.Monitor.Exit((System.Object) this);
				}
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(4, e);
			}
		}
		
		public virtual void  RemoveSynchronousReceiver(IOKLogSynchReceiver receiver)
		{
			if (null == receiver)
			{
				throw new OKLogBadParameterException("receiver is null");
			}
			
			try
			{
				OKLogService enter;
				System.Threading.Monitor.Enter(enter = this);
				try
				{
					m_synchronousReceiverList.Remove(receiver);
					m_loggerCache.removeSynchronousReceiver(receiver);
				}
				finally
				{
					System.Threading.Monitor.Exit((System.Object) this);
				}
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(4, e);
			}
		}
		
		/// <summary>
		/// A mode below 1 forces disabling. For example, (true, 0) removes any existing console
		/// receiver instead of adding one.
		/// </summary>
		public virtual void  EnableConsoleLogging(bool enable, int debuggingMode)
		{
			if (debuggingMode < 1)
			{
				enable = false;
			}
			
			try
			{
				OKLogService enter;
				System.Threading.Monitor.Enter(enter = this);
				try
				{
					if (enable)
					{
						// With a receiver already present, the mode can only be raised. If the
						// existing mode is 3, a request for 2 keeps 3, while a request for 5 sets
						// 5. Calling with enable true never creates a second receiver.
						if (null != m_consoleReceiver)
						{
							//tweak the console receiver's debug mode
							DebugSynchronousReceiver existingReceiver = null;
							try
							{
								// If the console receiver is of another type, the cast exception
								// is swallowed and its mode is left unchanged.
								existingReceiver = (DebugSynchronousReceiver) m_consoleReceiver;
							}
							catch (System.Exception)
							{
							}
							if (null != existingReceiver)
							{
								int existingMode = existingReceiver.getDebuggingMode();
								if (debuggingMode > existingMode)
								{
									existingReceiver.setDebuggingMode(debuggingMode);
								}
							}
						}
						else
						{
							DebugSynchronousReceiver receiver = new DebugSynchronousReceiver(null, debuggingMode);
							receiver.setFull(true);
							// The receiver is stored before it is passed to the logger cache, so
							// GetLogger also gives it to loggers that are created later.
							m_consoleReceiver = receiver;
							m_loggerCache.addSynchronousReceiver(m_consoleReceiver);
						}
					}
					else
					{
						if (null == m_consoleReceiver)
						{
							// Disabling when no console receiver exists does nothing. The finally
							// block still releases the monitor.
							return ;
						}
						m_loggerCache.removeSynchronousReceiver(m_consoleReceiver);
						m_consoleReceiver = null;
					}
				}
				finally
				{
					System.Threading.Monitor.Exit((System.Object) this);
				}
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(4, e);
			}
		}
		
		/// <summary>
		/// Registers the callback on the current application and remembers it, so that configure
		/// can move it to a later application.
		/// </summary>
		public virtual void  AddMetadataCallback(IOKLogMetadataCallback callback)
		{
			if (null == callback)
			{
				throw new OKLogBadParameterException("callback is null");
			}
			m_application.addMetadataCallback(callback);
			m_metadataCallbackList.Add(callback);
		}
		
		public virtual void  RemoveMetadataCallback(IOKLogMetadataCallback callback)
		{
			if (null == callback)
			{
				throw new OKLogBadParameterException("callback is null");
			}
			m_application.removeMetadataCallback(callback);
			m_metadataCallbackList.Remove(callback);
		}
		
		/// <summary>
		/// Runs after m_application has already been replaced. Each remembered callback is removed
		/// from previousApp and then added to the new application, in list order.
		/// </summary>
		private void  transferMetadataCallbacks(SenderApplication previousApp)
		{
			int numCallBacks = m_metadataCallbackList.GetSize();
			for (int i = 0; i < numCallBacks; i++)
			{
				IOKLogMetadataCallback callback = (IOKLogMetadataCallback) m_metadataCallbackList.GetElement(i);
				previousApp.removeMetadataCallback(callback);
				m_application.addMetadataCallback(callback);
			}
		}
		
		public virtual IOKLogMetadata GetMetadataInstance(int initialCapacity)
		{
			// Returns a fresh metadata object on each call. Nothing is cached.
			return new OLMetadata(initialCapacity);
		}
		
		public virtual int getNumCachedLoggers()
		{
			return m_loggerCache.getCacheSize();
		}
	}
}
