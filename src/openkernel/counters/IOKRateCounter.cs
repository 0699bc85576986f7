namespace com.dalrilia.openkernel.counters
{
	/// <summary> Handler for the RateCounter dynamic MBean.
	/// Included in this interface are all the operations to handle interaction.
	/// </summary>
	
	public interface IOKRateCounter
	{
		/// <summary>
		/// Replaces the current count.
		/// </summary>
		void  setValue(long val);
		
		void  incr();
		
		void  reset();
	}
}
