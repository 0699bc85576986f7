using System;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openlog
{
	/// <summary>
	/// A convenient interface for OpenLog components.
	/// <p>
	/// 	This adds to the base OpenLog interface by adding code level granular APIs for manipulating components
	/// </p>
	/// </summary>
	public interface OpenLogComponent : IOKLogComponent
	{
		/// <summary>
		/// Whether this component has logging enabled for the specified level.
		/// </summary>
		/// <param name="strTraceLevel">the 'strTraceLevel' log message level to test if we have logging enabled for</param>
		/// <returns>true if the 'strTraceLevel' is enabled for logging, false otherwise</returns>
		bool IsEnabled( string strTraceLevel );

		/// <summary>
		/// Sets the 'Debug' level of this service component enabled or disabled for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableDebug ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Info' level of this service component enabled or disabled for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableInfo ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Warn' level of this service component enabled or disabled for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableWarn ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Error' level of this service component enabled or disabled for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableError ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Fatal' level of this service component enabled or disabled for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableFatal ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Action' level of this component enabled or disabled for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableAction ( bool bEnable );

		/// <summary>
		/// Sets the 'Function' level of this component enabled or disabled for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableFunction ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Performance' level of this component enabled or disabled for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnablePerformance ( bool bEnable );
	
		/// <summary>
		/// Sets the 'strTraceLevel' of this component enabled or disabled for this service.
		/// </summary>
		/// <param name="strTraceLevel">the trace level to set</param>
		/// <param name="bEnable">value to set</param>
		void Enable( String strTraceLevel, bool bEnable );

	}

	/// <summary>
	/// <p>
	/// OpenLogGroup, a highly visible way to change the configuration of a group of components
	/// </p>
	/// <p>
	/// 	OpenLogGroup collects a number of OpenLogComponents together and provides the ability to
	/// 	change the logging level configuration to all those components at once.
	/// </p>
	/// </summary>
	/// <see cref="com.dalrilia.openkernel.log.IOKLogService"/>
	/// <see cref="com.dalrilia.openkernel.log.impl.OKLogService"/>
	/// <see cref="com.dalrilia.openkernel.log.IOKLogComponent"/>
	/// <see cref="com.dalrilia.openkernel.log.impl.OKLogComponent"/>
	public interface OpenLogGroup : IOKLogGroup
	{
		/// <summary>
		///  Sets the 'Debug' level of the components of this group for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableDebug( bool bEnable );
	
		/// <summary>
		/// Sets the 'Info' level of the components of this group for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableInfo ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Warn' level of the components of this group for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableWarn ( bool bEnable );

		/// <summary>
		/// Sets the 'Error' level of the components of this group for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableError ( bool bEnable );

		/// <summary>
		/// Sets the 'Fatal' level of the components of this group for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableFatal ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Action' level of the components of this group for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableAction ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Function' level of the components of this group for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnableFunction ( bool bEnable );
	
		/// <summary>
		/// Sets the 'Performance' level of the components of this group for this service.
		/// </summary>
		/// <param name="bEnable">value to set </param>
		void EnablePerformance ( bool bEnable );
	
		/// <summary>
		/// Sets the 'strTraceLevel' of this group of components to 'on' or 'off' for this service.
		/// </summary>
		/// <param name="strTraceLevel">the strTraceLevel to set</param>
		/// <param name="bEnable">value to set</param>
		void Enable( String strTraceLevel, bool bEnable );

	}
}
