namespace com.dalrilia.openkernel.counters
{
	/// <summary> Handler for the FloatCounter dynamic MBean.
	/// Included in this class are all the operations to handle interaction.</summary>
	
	public interface IOKFloatCounter
	{
		/// <summary>
		/// Replaces the current value.
		/// </summary>
		void  setFloatValue(float val);
		
		/// <summary>
		/// Adds one.
		/// </summary>
		void  incr();
		
		void  addToVal(float increment);
		
		void  reset();
	}
}
