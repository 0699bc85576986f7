using System;
using IOKLogService = com.dalrilia.openkernel.log.IOKLogService;
using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;

namespace com.dalrilia.openkernel.counters
{

	/// <summary> Defines an IOKCounterSystem, which provides the methods for registering counters
	/// and MBeans.
	/// </summary>
	public interface IOKCounterSystem
	{
		
		/// <summary> Registers a named counter with this IOKMonitorableService. </summary>
		void registerCounter(IOKIntegerCounter counter);
		
		/// <summary> Registers a named counter with this IOKMonitorableService. </summary>
		void registerCounter(IOKFloatCounter counter);
		
		/// <summary> Registers a named counter with this IOKMonitorableService. </summary>
		void registerCounter(IOKRateCounter counter);
		
		/// <summary> Registers a named counter with this IOKMonitorableService. </summary>
		void registerCounter(IOKElapsedTimeCounter counter);
		
		/// <summary> Registers a JMX MBean with this IOKMonitorableService. 
		/// 
		/// </summary>
		/// <param name="implementation">an instance of the MBean implementation.
		/// </param>
		/// <param name="mbeanInterface">the type of the MBean interface.
		/// </param>
		/// <param name="props">a prop=value string array.
		/// </param>
		void registerObject(System.Object implementation, System.Type mbeanInterface, System.String[] props);
		
		/// <summary> Gets the IOKLogService for this IOKCounterSystem. </summary>
		IOKLogService getLoggerService();
		
		/// <summary> Gets the IOKLogger for this IOKCounterSystem. </summary>
		IOKLogger getLogger();
		
		/// <summary> Gets the service name for 7.x.  Naming within a process space (see NSPROP_SERVICE_NAME). </summary>
		System.String getServiceName();
		
		/// <summary> Gets the process ("location" for 7.x) (see NSPROP_LOCATION). </summary>
		System.String getLocation();
		
		/// <summary> Is JMX enabled for this service?
		/// 
		/// </summary>
		/// <returns> <code>true</code> if JMX is enabled.
		/// </returns>
		bool isJMXEnabled();
	}
}
