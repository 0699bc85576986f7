/*
 * Members shared by every counter view: counter and category names and descriptions, an object
 * name, a count, and reset.
 */
using System;
namespace com.dalrilia.openkernel.counters
{
	/// <summary> Common attributes for all counter views.</summary>
	public interface IOKCounterViewBase
	{
		System.String getName();
		
		System.String getDescription();
		
		System.String getCategoryName();
		
		System.String getCategoryDescription();
		
		System.String getObjectName();
		
		int getCount();
		
		void  reset();
	}
}
