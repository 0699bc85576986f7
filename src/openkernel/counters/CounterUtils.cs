/*
 * Builds colon-and-comma object name strings for counters from a counter system's location and
 * service name and, for a specific counter, its category instance and name. getCommonONPrefix
 * builds the domain and type part, getCommonObjectNameComponents appends the Instance key when a
 * counter is given, and the two public builders finish with a Counter key.
 */
using System;
using System.Runtime.InteropServices;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.counters
{
	
	/// <summary>Creates JMX compatible object names</summary>
	[ComVisible(false)]
	public class CounterUtils
	{
		public static string makeCounterObjectName(IOKCounterSystem ocs, IOKIntegerCounterView counter)
		{
			string retVal = getCommonObjectNameComponents(ocs, counter);
			retVal = retVal + ",Counter=" + counter.getName();
			return retVal;
		}
		
		public static string getAllCategoriesObjectName(IOKCounterSystem ocs, object allCategoriesObject)
		{
			// Passes no counter, so the prefix leaves out the Instance type segment and no
			// Instance key is added.
			string retVal = getCommonObjectNameComponents(ocs, null);
			return retVal + ",Counter=" + getSimple(allCategoriesObject);
		}
		private static string getCommonObjectNameComponents(IOKCounterSystem ocs, IOKIntegerCounterView counter)
		{
			string retVal = getCommonONPrefix(ocs, counter);
			if (counter != null)
			{
				// Casts to OKIntegerCounter to reach the category instance, so the view passed in
				// must be that class or a subclass.
				retVal = retVal + ",Instance=" + ((OKIntegerCounter) counter).getCategoryInstance().getInstanceName();
			}
			return retVal;
		}
		
		/// <summary>
		/// Example: with location "L", service "S" and a counter, this gives
		/// "com.example.portal:type=Location.Service.Instance.Counter,Location=L,Service=S"; with
		/// both empty and no counter it is just "com.example.portal:type=".
		/// </summary>
		public static string getCommonONPrefix(IOKCounterSystem ocs, IOKIntegerCounterView counter)
		{
			string retVal = OKCounterConstants.OC_DOMAIN_NAME + OKCounterConstants.NAMING_DELIMITER;
			retVal += "type=";
			if (ocs.getLocation() != "")
				retVal += "Location.";
			if (ocs.getServiceName() != "")
				retVal += "Service";
			if (counter != null)
				retVal += ".Instance.Counter";
			if (ocs.getLocation() != "")
				retVal = retVal + ",Location=" + ocs.getLocation();
			if (ocs.getServiceName() != "")
				retVal = retVal + ",Service=" + ocs.getServiceName();
			return retVal;
		}
        /// <summary>
        /// Returns the part of the object's full type name after its last dot.
        /// </summary>
        public static string getSimple(object obj)
        {
            return XPStringUtility.Substring(obj.GetType().FullName, XPStringUtility.LastIndexOf(obj.GetType().FullName, '.') + 1);
        }
	}
}
