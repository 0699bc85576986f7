using System;

namespace com.dalrilia.openkernel.counters
{
	/// <summary> The all-important collection of counters for an object.  This is how counters
	/// data is accessed.</summary>
	
	public interface IOKCounterCategoryInstance
	{
		/// <summary> Read-only informational and/or display properties for a counter. </summary>
		
		IOKCounterCategory getCategory();
		
		/// <summary>
		/// Name of this instance within its category.
		/// </summary>
		System.String getInstanceName();

		System.String getInstanceDescription();
		
		/// <summary>
		/// Counters of mixed kinds, hence object.
		/// </summary>
		System.Object[] getCounters();
	}
}
