/*
 * Holds a named category of counter definitions and answers description lookups for live counters
 * by counter name. The constructor indexes each CounterInfo by name in a hashtable. The typed
 * getCounterDescription overloads all cast their argument to IOKIntegerCounter and share one
 * lookup, which throws when the name was not defined for the category.
 */
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.exceptions;

using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.counters
{
	[ComVisible(false)]
	public class OKCounterCategory : IOKCounterCategory
	{
		private string categoryName;
		private string categoryDescription;
		private CounterInfo[] elementInfo = null;
		private XPHashtable counters = new XPHashtable();
		
		public OKCounterCategory(string name, string description, CounterInfo[] eltInfo)
		{
			
			categoryName = name;
			categoryDescription = description;
			elementInfo = eltInfo;
			// A null array is refused; an empty one is accepted and gives a category that defines
			// no counters.
			if (eltInfo == null)
			{
				throw new OKCountersException("CounterInfo array null");
			}
			for (int i = 0; i < eltInfo.Length; i++)
			{
				this.counters.PutElement(eltInfo[i].getCounterName(), eltInfo[i]);
			}
		}
		
		public virtual string getCategoryName()
		{
			return categoryName;
		}
		
		public virtual string getCategoryDescription()
		{
			return categoryDescription;
		}
		
		public virtual CounterInfo[] getElementInfo()
		{
			return elementInfo;
		}
		
		/// <summary>
		/// Casts to OKIntegerCounter to read the name, so any counter passed here must derive from
		/// that class.
		/// </summary>
		public virtual string getCounterDescription(IOKIntegerCounter ctr)
		{
			// get the name of the counter
			string ctrName = ((OKIntegerCounter) ctr).getName();
			
			// look up its description in the hashtable
			CounterInfo info = (CounterInfo) this.counters.GetElement(ctrName);
			if (info == null)
			{
				throw new OKCountersException("Counter with name: " + ctrName + " not found in instance");
			}
			return info.getCounterDescription();
		}
		
		/// <summary>
		/// The cast selects the IOKIntegerCounter overload rather than this one, so rate,
		/// elapsed-time and float counters all use the same name lookup without recursing.
		/// </summary>
		public virtual string getCounterDescription(IOKRateCounter ctr)
		{
			return (getCounterDescription((IOKIntegerCounter) ctr));
		}
		
		public virtual string getCounterDescription(IOKElapsedTimeCounter ctr)
		{
			return (getCounterDescription((IOKIntegerCounter) ctr));
		}
		
		public virtual string getCounterDescription(IOKFloatCounter ctr)
		{
			return (getCounterDescription((IOKIntegerCounter) ctr));
		}
	}
}
