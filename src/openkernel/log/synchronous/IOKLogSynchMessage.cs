using com.dalrilia.openkernel.log.metadata;

namespace com.dalrilia.openkernel.log.synchronous
{
	/// <summary>
	/// One log message as handed to synchronous receivers.
	/// </summary>
	public interface IOKLogSynchMessage
	{
		string GetServer();
		string GetDate();
		string GetTime();
		string GetThreadName();
		string GetLocation();
		string GetComponent();
		string GetLevel();
		string GetMessage();
		IOKLogMetadata GetMetadata();
	}
}
