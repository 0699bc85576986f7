using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.log.synchronous
{
	/// <summary>
	/// Gets each log message of the levels it enables, on the logging thread.
	/// </summary>
	public interface IOKLogSynchReceiver
	{
		void ReceiveMessage(IOKLogSynchMessage message);
		bool IsEnabled(IOKLogLevel level);
	}
}
