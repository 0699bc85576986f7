using com.dalrilia.openkernel.log.metadata;

namespace com.dalrilia.openlog.receiver
{
	/// <summary>
	/// A decoded log message as a receiver gets it (implemented by OpenLogMessageImpl).
	/// </summary>
	public interface OpenLogMessage
	{
		string GetComponent();
		string GetDate();
		string GetLevel();
		string GetLocation();
		string GetMessage();
		string GetServer();
		string GetThreadName();
		string GetTime();
		IOKLogMetadata GetMetadata();
	}
}
