/*
 * Contract for counter adaptors: CounterSystem calls init during its setup, then the notification
 * methods as categories, counters and objects register.
 */
using System;
using com.dalrilia.openkernel.counters;

namespace com.dalrilia.openkernel.impl.counters.adaptor
{
	public interface IOKCounterAdaptor
	{
		System.String getName();

        void init(IOKCounterSystem service);

        void notificationCategoryAdded(IOKIntegerCounter counter);

        void notificationCounterAdded(IOKIntegerCounter counter);
		
		void  notificationObjectAdded(System.Object implementation, System.Type mbeanInterface, System.String[] props);

        void shutdown();

        bool isRunning();
	}
}
