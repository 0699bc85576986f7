/*
 * Represents one named instance of a counter category and tracks which of the category's counters
 * have been attached to it. The constructor preregisters every counter name from the category's
 * element info with the marker "FALSE". addCounter switches a name to "TRUE" and stores the
 * counter, so each defined name can be added once and undefined names never. Both addCounter and
 * getCounters lock on the instance.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.exceptions;

using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.counters
{
	[ComVisible(false)]
	public class OKCounterCategoryInstance : IOKCounterCategoryInstance
	{
		
		private IOKCounterCategory category;
		private string instanceName;
		private string instanceDescription;
		/// <summary>
		/// Counters in the order addCounter accepted them.
		/// </summary>
		private IXPList counters = new XPArrayList();
		/// <summary>
		/// Maps each defined counter name to "FALSE" until a counter with that name is added, then
		/// to "TRUE".
		/// </summary>
		private XPHashtable regInfo = new XPHashtable();
		
		public OKCounterCategoryInstance(IOKCounterCategory category, string instName, string instDescription)
		{
			this.category = category;
			instanceName = instName;
			instanceDescription = instDescription;
			CounterInfo[] info = category.getElementInfo();
			if (info == null)
			{
				throw new OKCountersException("Null counnter element info for category: " + category.getCategoryName());
			}
			for (int i = 0; i < info.Length; i++)
			{
				CounterInfo ci = info[i];
				regInfo.PutElement(ci.getCounterName(), "FALSE");
			}
		}
		
		public virtual IOKCounterCategory getCategory()
		{
			return category;
		}
		
		public virtual string getInstanceName()
		{
			return instanceName;
		}
		
		public virtual string getInstanceDescription()
		{
			return instanceDescription;
		}
		
		public virtual void  addCounter(OKIntegerCounter counter)
		{
			System.Object tempObject;
			// Check and update happen under one lock, so two threads cannot both add the same
			// name.
			lock (this)
			{
				tempObject = regInfo.GetElement(counter.getName());
				if (tempObject == null)
				{
					throw new OKCountersException("Counter name: " + counter.getName() + " not preregistered");
				}
				// A second counter with a name already added is refused; for example, adding two
				// counters named "hits" throws on the second.
				if (!((System.String) tempObject).Equals("FALSE"))
				{
					throw new OKCountersException("Counter name: " + counter.getName() + " already registered");
				}
				regInfo.PutElement(counter.getName(), "TRUE");
				counters.Add(counter);
			}
		}
		
		public virtual object[] getCounters()
		{
			lock (this)
			{
				return counters.ToArray();
			}
		}
	}
}
