/*
 * Describes one counter that a category may contain: its name, description and type code. The
 * constructor checks these against the four counter type constants in OKCounterConstants.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.exceptions;

using com.dalrilia.openfoundation;
namespace com.dalrilia.openkernel.counters
{
	[ComVisible(false)]
	public class CounterInfo
	{
		private string counterName;
		private string counterDesc;
		private int counterType;
		
		public CounterInfo(string counterName, string counterDesc, int counterType)
		{
			this.counterName = counterName;
			this.counterDesc = counterDesc;
			this.counterType = counterType;
			// Rejects a null name or any type other than INTEGER_COUNTER, RATE_COUNTER,
			// ELAPSED_TIME_COUNTER or FLOAT_COUNTER; a null description is accepted.
			if (this.counterName == null || (this.counterType != OKCounterConstants.INTEGER_COUNTER && this.counterType != OKCounterConstants.RATE_COUNTER && this.counterType != OKCounterConstants.ELAPSED_TIME_COUNTER && this.counterType != OKCounterConstants.FLOAT_COUNTER))
			{
				throw new OKCountersException("Counter name or type invalid");
			}
		}
		
		public virtual string getCounterName()
		{
			return counterName;
		}
		public virtual string getCounterDescription()
		{
			return counterDesc;
		}
		public virtual int getCounterType()
		{
			return counterType;
		}
		
		/// <summary>
		/// Compares by counter name only, so two infos with the same name but different
		/// descriptions or types count as equal.
		/// </summary>
		public virtual bool Equals(CounterInfo otherElt)
		{
			return otherElt.getCounterName().Equals(counterName);
		}
	}
}
