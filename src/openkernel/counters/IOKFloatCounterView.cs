namespace com.dalrilia.openkernel.counters
{
	/// <summary> Lowest view of the float counter for instantiating an MBean.</summary>
	
	public interface IOKFloatCounterView : IOKCounterViewBase
	{
		/// <summary>
		/// Current value.
		/// </summary>
		float getFloatValue();
	}
}
