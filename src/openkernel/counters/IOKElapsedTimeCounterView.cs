namespace com.dalrilia.openkernel.counters
{
	/// <summary> Lowest view of the elapsed-time counter for instantiating an MBean.</summary>
	
	public interface IOKElapsedTimeCounterView : IOKCounterViewBase
	{
		/// <summary>
		/// Smallest elapsed time recorded.
		/// </summary>
		long getMinTimeMS();
		
		long getMaxTimeMS();
		
		float getAvgTimeMS();
		
		long getTotalTimeMS();
	}
}
