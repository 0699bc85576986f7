/*
 * An integer counter that keeps a float value alongside the inherited count. Every setter and
 * increment also bumps count, so count records how many updates were made.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.counters;

using com.dalrilia.openfoundation;
namespace com.dalrilia.openkernel.counters
{
	[ComVisible(false)]
	public class OKFloatCounter:OKIntegerCounter, IOKFloatCounter,IOKFloatCounterView, IOKCounterViewBase
    {
		
        private volatile float floatValue;
		
		public OKFloatCounter(IOKCounterCategoryInstance catInst, String name):base(catInst, name)
		{
		}
		
		public virtual void  setFloatValue(float val)
		{
			floatValue = val;
			count++;
		}
		
		public virtual void  addToVal(float increment)
		{
			lock (this)
			{
				floatValue = floatValue + increment;
				count++;
			}
		}
		
		public virtual float getFloatValue()
		{
			return floatValue;
		}
		
		/// <summary>
		/// Clears only the float value and the count; the inherited long value is left unchanged.
		/// </summary>
		public override void  reset()
		{
			lock (this)
			{
				floatValue = 0;
				count = 0;
			}
		}
		
		/// <summary>
		/// Overrides the base incr so that a plain increment adds 1 to the float value instead of
		/// the long value.
		/// </summary>
		public override void  incr()
		{
			lock (this)
			{
				floatValue = floatValue + 1;
				count++;
			}
		}
	}
}
