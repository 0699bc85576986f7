namespace com.dalrilia.openkernel.counters
{
	/// <summary> Handler for the IntegerCounter dynamic MBean.
	/// Included in this class are all the operations to handle interaction.</summary>
	
	public interface IOKIntegerCounter
	{
		/// <summary>
		/// Replaces the current value.
		/// </summary>
		void  setValue(long val);
		
		/// <summary>
		/// Adds one.
		/// </summary>
		void  incr();
		
		void  addToVal(long increment);
		
		void  reset();
	}
}
