namespace com.dalrilia.openkernel.counters
{
	/// <summary> Lowest view of the rate counter for instantiating an MBean.
	/// Included in this interface are all the operations to handle interaction.  </summary>
	
	public interface IOKRateCounterView : IOKCounterViewBase
	{
		/// <summary>
		/// Events per second derived from the count.
		/// </summary>
		float getRatePerSec();
	}
}
