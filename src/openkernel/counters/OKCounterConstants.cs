/*
 * Shared counter constants: the domain and delimiter that start every object name CounterUtils
 * builds, the four type codes CounterInfo accepts, and configuration keys.
 */
using System;
using System.Runtime.InteropServices;

namespace com.dalrilia.openkernel.counters
{
    [ComVisible(false)]
    public class OKCounterConstants
	{
		
		public const System.String OC_DOMAIN_NAME = "com.example.portal";
		public const System.String NAMING_DELIMITER = ":";
		public const int INTEGER_COUNTER = 1;
		public const int FLOAT_COUNTER = 2;
		public const int RATE_COUNTER = 3;
		public const int ELAPSED_TIME_COUNTER = 4;
		public const System.String CFG_LOCATION = "opencounters:location";
		public const System.String CFG_SERVICE_NAME = "opencounters:service-name";
		public const System.String CFG_JMX_ENABLED = "opencounters:jmx-enabled";
	}
}
