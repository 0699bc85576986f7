using System;
namespace com.dalrilia.openkernel.counters
{
	/// <summary> The globally-known category for this set of counters.  </summary>
	public interface IOKCounterCategory
	{
		
		// obvious getters and setters
		System.String getCategoryName();
		
		/// <summary>
		/// Free-text description shown with the category.
		/// </summary>
		System.String getCategoryDescription();
		
		/// <summary>
		/// Metadata for each counter in the category.
		/// </summary>
		CounterInfo[] getElementInfo();
		
		/// <summary>
		/// Overloads resolve by counter kind.
		/// </summary>
		System.String getCounterDescription(IOKIntegerCounter ctr);
		
		System.String getCounterDescription(IOKRateCounter ctr);
		
		System.String getCounterDescription(IOKElapsedTimeCounter ctr);
		
		System.String getCounterDescription(IOKFloatCounter ctr);
	}
}
