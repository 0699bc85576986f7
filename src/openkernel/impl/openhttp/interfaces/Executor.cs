using	IXPRunnable	= com.dalrilia.openfoundation.util.IXPRunnable						;


namespace com.dalrilia.openkernel.impl.openhttp.interfaces
{
	/// <summary>
	/// A pool-like interface that can execute a runnable.
	/// </summary>

	public interface Executor
	{
		/// <summary>
		/// Whether the command runs at once or later, and on which thread, is left to the
		/// implementation.
		/// </summary>
		void execute(IXPRunnable command)					;
	}
}
