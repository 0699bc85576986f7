/*
 * Static hook that CounterSystem.doInit calls to add built-in adaptors, just before it initializes
 * its adaptor list.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.counters;

namespace com.dalrilia.openkernel.impl.counters.adaptor
{
	public class RegisterNativeAdaptors
	{
		protected static IXPDictionary adaptorList;
		public RegisterNativeAdaptors()
		{
		}
		public static void  addAllAdaptors(CounterSystem system)
		{
        }
		
		public static IOKCounterAdaptor[] GetAdaptors(CounterSystem system)
		{
			return null;
		}
	}
}
