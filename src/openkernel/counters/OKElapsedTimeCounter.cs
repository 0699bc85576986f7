/*
 * An integer counter that also records durations. Each catalogElapsedTime call bumps the base
 * value and count through incr, then adds the duration to a running total, minimum and maximum.
 * The average is the total divided by the count.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.counters;

using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.counters
{
	[ComVisible(false)]
	public class OKElapsedTimeCounter:OKIntegerCounter, IOKElapsedTimeCounter,IOKElapsedTimeCounterView, IOKCounterViewBase
    {
        private long totalElapsed = 0;
        private long maxTime = 0;
        /// <summary>
        /// Starts at Int64.MaxValue so the first catalogued time always becomes the minimum;
        /// getMinTimeMS reports 0 while nothing has been catalogued.
        /// </summary>
        private long minTime = Int64.MaxValue;
		
		public OKElapsedTimeCounter(IOKCounterCategoryInstance catInst, String name):base(catInst, name)
		{
		}
		
		public virtual void  catalogElapsedTime(long elapsedTime)
		{
			lock (this)
			{
				incr();
				totalElapsed = totalElapsed + elapsedTime;
				if (elapsedTime < minTime)
					minTime = elapsedTime;
				if (elapsedTime > maxTime)
					maxTime = elapsedTime;
			}
		}
		public virtual float getAvgTimeMS()
		{
			if (totalElapsed == 0)
				return 0;
			try
			{
				// Example: times of 10 and 30 ms give a total of 40 over a count of 2, so the
				// average is 20. A zero total returns 0 before any division.
				return ((float) totalElapsed)/((float) getCount());
			}
			catch (System.Exception)
			{
				return 0;
			}
		}
		public virtual long getMinTimeMS()
		{
			lock (this)
			{
				return (minTime == Int64.MaxValue)?0:minTime;
			}
		}
		public virtual long getMaxTimeMS()
		{
			lock (this)
			{
				return maxTime;
			}
		}
		public virtual long getTotalTimeMS()
		{
			lock (this)
			{
				return totalElapsed;
			}
		}
		public override void  reset()
		{
			lock (this)
			{
				base.reset();
				// Restores the same starting value as the field initializer, so the next
				// catalogued time becomes the minimum again.
				minTime = Int64.MaxValue;
				maxTime = 0;
				totalElapsed = 0;
			}
		}
	}
}
