namespace com.dalrilia.openkernel.counters
{
	/// <summary> Lowest view of the integer counter for instantiating an MBean.</summary>
	
	public interface IOKIntegerCounterView : IOKCounterViewBase
	{
		/// <summary>
		/// Current value.
		/// </summary>
		long getValue();
	}
}
