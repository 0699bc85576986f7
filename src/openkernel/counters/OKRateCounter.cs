/*
 * An integer counter whose value is reported as a rate per second, measured from creation or from
 * the last reset.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.counters;

using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.counters
{
	
	[ComVisible(false)]
	public class OKRateCounter:OKIntegerCounter, IOKRateCounter, IOKRateCounterView, IOKCounterViewBase
    {
        internal long startTime = XPSystem.GetCurrentTimeMilliSec();
		
		
		public OKRateCounter(IOKCounterCategoryInstance catInst, String name):base(catInst, name)
		{
		}
		
		public virtual long getStartTime()
		{
			return startTime;
		}
		
		public virtual float getRatePerSec()
		{
			lock (this)
			{
				long elapsed = XPSystem.GetCurrentTimeMilliSec() - startTime;
				if (elapsed > 0)
				{
					// Example: a value of 50 after 10000 ms gives 50 / 10000 * 1000 = 5 per
					// second; zero elapsed time returns 0 instead of dividing.
					return (((float) getValue()) / ((float) elapsed)) * 1000;
				}
				return 0;
			}
		}
		
		public override void  reset()
		{
			lock (this)
			{
				base.reset();
				// Restarting the clock at the moment the value is cleared keeps old counts from
				// being spread over a new interval.
				startTime = XPSystem.GetCurrentTimeMilliSec();
			}
		}
	}
}
