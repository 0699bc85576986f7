using System ;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.log.impl;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openlog.impl.util;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;

namespace com.dalrilia.openlog
{
	/// <summary>
	/// OpenLog Service API.
	/// Allows access to the OpenLog service components and allows runtime configuration of components and groups.
	/// </summary>
	public abstract class OpenLogService
	{
		//The singleton OpenLogService instance
		private static IOKLogService m_serviceInstance = null;

		//Returns the singleton OpenLogService instance
		private static IOKLogService getServiceInstance()
		{
			// The first caller to reach this point with no instance gets the do-nothing service,
			// so logging before initialize is silently discarded rather than failing.
			if( null == m_serviceInstance )
			{
				// There is no locking here, so two threads arriving together can each build an
				// instance and the last assignment wins.
				defaultConfigureServiceInstance();
			}

			return m_serviceInstance;
		}

		// Configure the singleton instance with the default settings.
		private static void defaultConfigureServiceInstance()
		{		
			// Any failure while building the default is printed and swallowed, which can leave the
			// instance null and make the callers below throw on dereference.
			try
			{
				configureServiceInstance( null );
			}
			catch( Exception e)
			{
                LogLogger.printStackTrace(2, e);
			}
		}

		/// <summary>
		/// Configure the singleton instance with current environment.
		/// </summary>
		/// <param name="context">the environment context</param>
		private static void configureServiceInstance( IOKContext context )
		{
			// With a context the factory builds the service; without one a do-nothing service is
			// created.
			if( null == m_serviceInstance ) 
			{
                if (null != context)
                {
                    m_serviceInstance = OKLogFactory.getInstance(context);
                }
                else
                {
                    OKLogService tmpService = new OKLogService();
                    // The instance is published before initAsDoNothing runs, so another thread may
                    // briefly see an uninitialised service.
                    m_serviceInstance = tmpService;
                    tmpService.initAsDoNothing();
                }
			}
			else
			{
                // An existing instance is kept and re-initialised in place, so components and
                // loggers already handed out stay attached to the same object.
                if (null != context)
                {
                    try
                    {
                        IOKComponent cfg = context.getComponentByType(OKLogFactory.COMPONENT_TYPE);
                        // This cast assumes the existing instance is an OKLogService; one set up
                        // by another path of another type would throw InvalidCastException here.
                        OKLogService tmpService = (OKLogService)m_serviceInstance;
                        IOKPmbService pmb = OKPmbFactory.getInstance(context);
                        tmpService.init(cfg, pmb);
                    }
                    catch (OKConfigItemNotFoundException)
                    {
                        // When the log configuration item is missing, this recursive call takes
                        // the null-context branch and reconfigures the existing instance instead
                        // of failing.
                        configureServiceInstance(null);
                    }
                }
                else
                {
                    // A null name and false restriction are passed, so a reconfigure without
                    // context always drops any local-machine restriction set earlier.
                    m_serviceInstance.Reconfigure(null, false);
                }
			}
		}

		// Configure the singleton instance with a name and restriction according
		// to the older "Reconfigure" API.
		private static void deprecatedConfigureServiceInstance(string appName, bool restrictToLocalMachine)
		{
			// The first call creates and fully initialises the service before publishing it; later
			// calls only reconfigure the existing one.
			if( null == m_serviceInstance ) 
			{
				OKLogService tmpService = new OKLogService();
				tmpService.init( appName, restrictToLocalMachine );

				m_serviceInstance = tmpService;
			}
			else
			{
				m_serviceInstance.Reconfigure( appName, restrictToLocalMachine );
			}
		}

		/// <summary>
		/// Removes the singleton OpenLogService (for unit tests only, not for applications)
		/// </summary>
		public static void forTestingOnlyRemoveServiceInstance()
		{
			// After this the next access lazily rebuilds the do-nothing default, so tests must
			// call initialize again to get real logging.
			m_serviceInstance = null;
		}

		/// <summary>
		/// Initialize the service using the context.
		/// </summary>
		/// <param name="context">the environment context</param>
		public static void initialize( IOKContext context )
		{
			configureServiceInstance( context );
		}

		///
		/// <summary>
		/// <para>
		///  This initialization uses the older "Reconfigure" API to configure
		///  the OpenLog singleton.  This is now a deprecated
		///  approach.  Applications should use "initialize" instead.
		/// </para>
		/// <para>
		///  If the singleton already exists, the call reconfigures it with the
		///  given name and restriction.
		/// </para>
		/// </summary>
		/// <param name="applicationName">the service/application name</param>
		/// <param name="localMachineOnly">if true only allow log calls from the same host as is running the service</param>
		public static void deprecatedInitialize(string applicationName, bool localMachineOnly)
		{
			deprecatedConfigureServiceInstance(applicationName, localMachineOnly);
		}


		/// <summary>
		/// Gets the component with the specified name.
		/// </summary>
		/// <param name="componentName">the component name</param>
		/// <returns>the component with the name specified, or null if the name is invalid</returns>
		public static OpenLogComponent GetComponent( string componentName )
		{
			try
			{
				// Only an invalid name is turned into null; any other exception from the service
				// propagates to the caller.
				return (OpenLogComponent)getServiceInstance().GetComponent( componentName );
			}
			catch( OKLogInvalidNameException exbig )
			{
                LogLogger.printStackTrace(2, exbig);
				return null;
			}
		}

		/// <summary>
		/// Gets the group with the specified name.
		/// </summary>
		/// <param name="groupName">the group name</param>
		/// <returns>the group with the specified name, or null if the name is invalid</returns>
		public static OpenLogGroup GetGroup( string groupName )
		{
			try
			{
				return (OpenLogGroup)getServiceInstance().GetGroup( groupName );
			}
			catch( OKLogInvalidNameException exbig )
			{
                LogLogger.printStackTrace(2, exbig);
				return null;
			}
		}

		/// <summary>
		/// Gets the root group.
		/// </summary>
		/// <returns>the root group</returns>
		public static OpenLogGroup GetRootGroup()
		{
			return (OpenLogGroup)getServiceInstance().GetRootGroup();
		}

		/// <summary>
		/// Gets the 'logger' that can log from the specified component.
		/// <p>
		/// The location string is defined by the application, (typically it is a classname),
		/// and appears in the log output only.  The 'logger' uses the OpenLog component, when logging.
		/// </p>
		/// </summary>
		/// <param name="component">the component to log from</param>
		/// <param name="strLocation">the location where the log message come from</param>
		/// <returns>the logger that logs from the component specified</returns>
		public static OpenLogger GetLogger( OpenLogComponent component, String strLocation )
		{
			// A null component, such as the one GetComponent returns for an invalid name, is
			// passed straight through to the service.
			return (OpenLogger)getServiceInstance().GetLogger( (IOKLogComponent)component, strLocation );
		}

		/// <summary>
		/// Gets the logger that can log from the specified component name.
		/// </summary>
		/// <param name="strComponentName">the component name.</param>
		/// <param name="strLocation">the location where the log message comes from</param>
		public static OpenLogger GetLogger( String strComponentName, String strLocation )
		{
			// An invalid component name yields a null component here, which is then handed on to
			// GetLogger.
			return GetLogger( GetComponent( strComponentName ), strLocation );
		}

		/// <summary>
		/// Gets the logger that can log from the specified component.
		/// </summary>
		/// <param name="component">the component</param>
		/// <param name="classLocation">the type where the log messages comes from</param>
		public static OpenLogger GetLogger( OpenLogComponent component, Type classLocation )
		{
			// classLocation must not be null, because FullName is read without a check.
			return GetLogger( component, classLocation.FullName );
		}

		/// <summary>
		/// Gets the logger that can log from the specified component name.
		/// </summary>
		/// <param name="strComponentName">the component name.</param>
		/// <param name="classLocation">the type where the log messages comes from</param>
		public static OpenLogger GetLogger( String strComponentName, Type classLocation )
		{
			// classLocation must not be null; an invalid component name still passes a null
			// component on.
			return GetLogger( GetComponent( strComponentName ), classLocation.FullName );
		}

        /// <summary>
        /// This exposes the raw service and triggers lazy default creation just like the typed
        /// accessors.
        /// </summary>
        public static IOKLogService GetInternalInstance()
        {
            return getServiceInstance();
        }
	}
}
