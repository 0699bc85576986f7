using System;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openlog.receiver
{

    /// <summary>
    /// Interface for objects that receive OpenLog messages.
    /// </summary>

    public interface OpenLogReceiverInterface
    {
        /// <summary>
        /// This receives a message that has already been decoded, unlike the raw-byte handler.
        /// </summary>
        void OnMessageReceived(OpenLogMessage message);
    }

	/// <summary>
	/// <p>
	/// This interface describes the object level APIs of OpenLog Server object that provides 
	/// the root group object, as well as top level methods to enable components.
	/// </p>
	/// </summary>
	public interface OpenLogServer
	{
		/// <summary>
		/// Returns the name of the application we are modeling. 
		/// </summary>
		/// <returns>the name of the application</returns>
		String GetApplicationName();
		
		/// <summary>
		/// Gets the root group of this server, all groups of components sit underneath
		/// this group, whether directly or through other groups.
		/// </summary>
		/// <returns>the root group</returns>
		OpenLogServerGroup GetServerRootGroup();
		
		/// <summary>
		/// Gets the named component of this server.
		/// </summary>
		/// <param name="strComponentName">the component's name</param>
		/// <returns>the named component or null if not found </returns>
		OpenLogServerComponent GetServerComponent( String strComponentName );
		
		/// <summary>
		/// Provides access to the underlying components of the server.
		/// </summary>
		/// <returns>an array listing all components being logged for this service.</returns>
		OpenLogServerComponent[] GetComponents();
		
		/// <summary>
		/// Enables or disables logging of all components in this service.
		/// <p>
		/// For more control of which objects get on and off and at what levels see
		/// {@link com.dalrilia.openlog.receiver.OpenLogServerComponent}
		/// and 
		/// {@link com.dalrilia.openlog.receiver.OpenLogServerGroup}.
		/// </p>
		/// </summary>
		/// <param name="enable">true to enable the components, false to disable</param>
		void Enable( bool enable );

		/// <summary>
		/// Returns whether components can log.
		/// </summary>
		/// <returns>true if all components can log, false otherwise</returns>
		bool IsEnabled();

		/// <summary>
		/// Sets the value enabled for the specified level on 
		/// all newly created components of the service.
		/// </summary>
		/// <param name="level">the level to enable</param>
		/// <param name="enabled">the value to set, true to enable, false to disable</param>
		void SetDefaultEnabled( IOKLogLevel level, bool enabled );
	}

	/// <summary>
	/// This interface describes the object level APIs of OpenLog Server component object that provides 
	/// the ability to query component information as well as enable specific levels of logging output
	/// </summary>
	public interface OpenLogServerComponent
	{
		/// <summary>
		/// Returns the OpenLog Server object that this OpenLogServerComponent belongs to.
		/// </summary>
		/// <returns>the server this component belongs to</returns>
		OpenLogServer GetServer();

		/// <summary>
		/// Gets the name of this component, useful for filtering and organizing log messages.
		/// </summary>
		/// <returns>the name of the component.</returns>
		String GetName();

		/// <summary>
		/// Whether the debug log message level (IOKLogLevel.LOGLEVEL_DEBUG) has logging enabled.
		/// </summary>
		/// <returns>true if the debug level is enabled for logging, false otherwise</returns>
		bool IsDebugEnabled();

		/// <summary>
		/// Whether the info log message level (IOKLogLevel.LOGLEVEL_INFO) has logging enabled. 
		/// </summary>
		/// <returns>true if the info level is enabled for logging, false otherwise</returns>
		bool IsInfoEnabled();

		/// <summary>
		/// Whether the warn log message level (IOKLogLevel.LOGLEVEL_WARN) has logging enabled.
		/// </summary>
		/// <returns>true if the warn level is enabled for logging, false otherwise</returns>
		bool IsWarnEnabled();

		/// <summary>
		/// Whether the error log message level (IOKLogLevel.LOGLEVEL_ERROR) has logging enabled.
		/// </summary>
		/// <returns>true if the error level is enabled for logging, false otherwise</returns>
		bool IsErrorEnabled();

		/// <summary>
		///  Whether the fatal log message level (IOKLogLevel.LOGLEVEL_FATAL) has logging enabled.
		/// </summary>
		/// <returns>true if the fatal level is enabled for logging, false otherwise</returns>
		bool IsFatalEnabled();

		/// <summary>
		/// Whether the action log message level (IOKLogLevel.LOGLEVEL_ACTION) has logging enabled.
		/// </summary>
		/// <returns>true if the action level is enabled for logging, false otherwise</returns>
		bool IsActionEnabled();

		/// <summary>
		/// Whether the function log message level (IOKLogLevel.LOGLEVEL_FUNCTION) has logging enabled.
		/// </summary>
		/// <returns>true if the function level is enabled for logging, false otherwise</returns>
		bool IsFunctionEnabled();

		/// <summary>
		/// Whether the performance log message level (IOKLogLevel.LOGLEVEL_PERFORMANCE) has logging enabled.
		/// </summary>
		/// <returns>true if the performance level is enabled for logging, false otherwise</returns>
		bool IsPerformanceEnabled();

		/// <summary>
		/// Whether the specified log message level is enabled.
		/// </summary>
		/// <param name="strTraceLevel">the 'strTraceLevel' log message level to test whether we have logging enabled for</param>
		/// <returns>true if the 'strTraceLevel' is enabled for logging, false otherwise</returns>
		bool IsEnabled( String strTraceLevel ) ;

		/// <summary>
		/// Enables or disables debug logging for this component.
		/// </summary>
		/// <param name="bEnable">true to enable debug message capturing, false to disable</param>
		void EnableDebug( bool bEnable ) ;

		/// <summary>
		/// Enables or disables info logging for this component.
		/// </summary>
		/// <param name="bEnable">true to enable info message capturing, false to disable</param>
		void EnableInfo ( bool bEnable ) ;

		/// <summary>
		/// Enables or disables warning logging for this component.
		/// </summary>
		/// <param name="bEnable">true to enable warning message capturing, false to disable</param>
		void EnableWarn ( bool bEnable ) ;

		/// <summary>
		/// Enables or disables error logging for this component.
		/// </summary>
		/// <param name="bEnable">true to enable error message capturing, false to disable</param>
		void EnableError ( bool bEnable ) ;

		/// <summary>
		/// Enables or disables fatal logging for this component.
		/// </summary>
		/// <param name="bEnable">true to enable fatal message capturing, false to disable</param>
		void EnableFatal ( bool bEnable ) ;

		/// <summary>
		/// Enables or disables action logging for this component.
		/// </summary>
		/// <param name="bEnable">true to enable action message capturing, false to disable</param>
		void EnableAction ( bool bEnable ) ;

		/// <summary>
		/// Enables or disables function logging for this component.
		/// </summary>
		/// <param name="bEnable">true to enable function message capturing, false to disable</param>
		void EnableFunction ( bool bEnable ) ;

		/// <summary>
		/// Enables or disables performance logging for this component.
		/// </summary>
		/// <param name="bEnable">true to enable performance message capturing, false to disable</param>
		void EnablePerformance ( bool bEnable ) ;

		/// <summary>
		/// Enables or disables logging at the specified level for this component.
		/// </summary>
		/// <param name="strTraceLevel">the trace level to set</param>
		/// <param name="bEnable">true to enable the specified level, false to disable the level</param>
		void Enable( String strTraceLevel, bool bEnable ) ;

		/// <summary>
		/// Enables or disables all trace levels for the component.
		/// </summary>
		/// <param name="enable">if true enables all levels, if false disables all levels</param>
		void EnableAllLevels( bool enable );
	}

	/// <summary>
	/// <p>
	/// OpenLogServerGroup, a way to change the configuration of a group of server components.
	/// </p>
	/// <p>
	/// It collects a number of server components and sub groups together and provides the ability to
	/// change the logging level configuration of all those components at once.
	/// </p>
	/// </summary>
	public interface OpenLogServerGroup
	{
	    /// <summary>
		/// Returns the name of this OpenLog Server Group.
		/// </summary>
		/// <returns>the name of the component group</returns>
		String GetName();
		
		/// <summary>
		/// Returns the OpenLog Server Components objects that belong to this group.
		/// </summary>
		/// <returns>array of server components</returns>
		OpenLogServerComponent[] GetServerComponents();

		/// <summary>
		/// Returns the OpenLog Server Group objects that belong to this group.
		/// </summary>
		/// <returns>array of server component groups</returns>
		OpenLogServerGroup[] GetServerGroups();

		/// <summary>
		/// Adds the OpenLog Server Component object to this group.
		/// </summary>
		/// <returns>whether the component was added</returns>
		bool AddServerComponent(OpenLogServerComponent objComponent);

		/// <summary>
		/// Adds the OpenLog Server Component objects in the array to this group.
		/// </summary>
		/// <returns>whether the components were added</returns>
		bool AddServerComponents(OpenLogServerComponent[] arrComponents);

		/// <summary>
		/// Adds the OpenLog Server Group object to this group.
		/// </summary>
		/// <returns>whether the group was added</returns>
		bool AddServerGroup(OpenLogServerGroup objGroup);

		/// <summary>
		/// Adds the OpenLog Server Group objects in the array to this group.
		/// </summary>
		/// <returns>whether the groups were added</returns>
		bool AddServerGroups(OpenLogServerGroup[] arrGroups);

		/// <summary>
		/// Enables or disables debugging for all configured components.
		/// </summary>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void EnableDebug( bool bEnable );
	
		/// <summary>
		/// Enables or disables info logging for all configured components.
		/// </summary>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void EnableInfo ( bool bEnable );
	
		/// <summary>
		/// Enables or disables warning messages logging for all configured components.
		/// </summary>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void EnableWarn ( bool bEnable );

		/// <summary>
		/// Enables or disables error logging for all configured components.
		/// </summary>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void EnableError ( bool bEnable );

		/// <summary>
		/// Enables or disables fatal message logging for all configured components.
		/// </summary>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void EnableFatal ( bool bEnable );
	
		/// <summary>
		/// Enables or disables all defined action messages for every service component.
		/// </summary>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void EnableAction ( bool bEnable );
	
		/// <summary>
		/// Enables or disables all defined function messages for every service component.
		/// </summary>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void EnableFunction ( bool bEnable );
	
		/// <summary>
		/// Enables or disables all defined performance messages for every service component.
		/// </summary>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void EnablePerformance ( bool bEnable );
	
		/// <summary>
		/// Enables or disables the defined log messages for every service component.
		/// </summary>
		/// <param name="strTraceLevel">the identifier for the log message level to enable</param>
		/// <param name="bEnable">one of true (enable) or false (disable)</param>
		void Enable( String strTraceLevel, bool bEnable );

        /// <summary>
        /// Returns the Openlog server object this group belongs to.
        /// </summary>
        /// <returns>this group's server</returns>
		OpenLogServer GetServer();
	}

	
}
