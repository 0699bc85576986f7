/*
 * The base counter: a named long value tied to a category instance, plus a count of the updates it
 * has received. Description and category details are not stored here; they are fetched through the
 * instance's category, which looks up the description by this counter's name. Registration state
 * and object name are plain fields set from outside.
 */
using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.exceptions;

using com.dalrilia.openfoundation;
namespace com.dalrilia.openkernel.counters
{
	[ComVisible(false)]
	public class OKIntegerCounter : IOKIntegerCounter, IOKIntegerCounterView, IOKCounterViewBase
	{
		private string name;
		private IOKCounterCategoryInstance catInst;
		private string objectName;
		/// <summary>
		/// Counts updates, not value: setValue, incr and addToVal each add 1, so after setValue(5)
		/// then addToVal(3) the value is 8 and the count is 2. Protected so subclasses can bump it.
		/// </summary>
		protected volatile int count;
		private long longValue;
		private bool bIsRegistered = false;
		
		/// <summary>
		/// Both arguments are required; a null name or category instance throws
		/// OKCountersException.
		/// </summary>
		public OKIntegerCounter(IOKCounterCategoryInstance catInst, System.String name)
		{
			if (name == null)
			{
				throw new OKCountersException("Counter name may not be null");
			}
			if (catInst == null)
			{
				throw new OKCountersException("Counter category instance may not be null");
			}
			this.catInst = catInst;
			this.name = name;
		}
		
		public virtual IOKCounterCategoryInstance getCategoryInstance()
		{
			return catInst;
		}
		
		public virtual System.String getName()
		{
			return name;
		}
		
		protected virtual void  setName(System.String val)
		{
			this.name = val;
		}
		
		public virtual System.String getDescription()
		{
			// The cast selects the IOKIntegerCounter overload, so every subclass resolves its
			// description by name through the same lookup.
			return catInst.getCategory().getCounterDescription((IOKIntegerCounter) this);
		}
		
		public virtual System.String getCategoryDescription()
		{
			return catInst.getCategory().getCategoryDescription();
		}
		
		public virtual System.String getCategoryName()
		{
			return catInst.getCategory().getCategoryName();
		}
		/// <summary> Retrieve the value of an int counter</summary>
		/// <returns> the counter value
		/// </returns>
		
		public long getValue()
		{
			return longValue;
		}
		
		public virtual void  setValue(long val)
		{
			longValue = val;
			count++;
		}
		
		public virtual int getCount()
		{
			return count;
		}
		
		public virtual void  setIsRegistered()
		{
			bIsRegistered = true;
		}
		
		public virtual bool getIsRegistered()
		{
			return bIsRegistered;
		}
		
		public virtual System.String getObjectName()
		{
			return objectName;
		}
		
		public virtual void  setObjectName(System.String objName)
		{
			objectName = objName;
		}
		
		/// <summary>
		/// incr, addToVal and reset lock on this instance, the same monitor the subclasses use when
		/// updating their own fields.
		/// </summary>
		public virtual void  incr()
		{
			lock (this)
			{
				longValue++;
				count++;
			}
		}
		
		public virtual void  addToVal(long increment)
		{
			lock (this)
			{
				longValue = longValue + increment;
				count++;
			}
		}
		
		public virtual void  reset()
		{
			lock (this)
			{
				longValue = 0;
				count = 0;
			}
		}
	}
}
