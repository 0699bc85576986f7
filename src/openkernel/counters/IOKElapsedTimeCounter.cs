namespace com.dalrilia.openkernel.counters
{
	/// <summary> Handler for the ElapsedTimeCounter dynamic MBean.
	/// Included in this class are all the operations to handle interaction.</summary>
	
	public interface IOKElapsedTimeCounter
	{
		/// <summary>
		/// Adds one duration sample; min, max, average and total derive from these.
		/// </summary>
		void catalogElapsedTime(long elapsedTime);
		
		void  reset();
	}
}
