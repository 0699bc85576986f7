using com.dalrilia.openkernel.log.metadata;
using com.dalrilia.openkernel.log.synchronous;

namespace com.dalrilia.openkernel.log
{
	/// <summary>
	/// The logging service: hands out components, groups and loggers, and holds the synchronous
	/// receivers and metadata callbacks of its loggers.
	/// </summary>
	public interface IOKLogService
	{
		IOKLogComponent GetComponent(System.String name);
		IOKLogGroup GetGroup(System.String name);
		IOKLogGroup GetRootGroup();
		IOKLogger GetLogger(IOKLogComponent component, System.Type location);
		IOKLogger GetLogger(IOKLogComponent component, System.String location);
		System.String GetName();
		bool IsRestrictedToLocalHost();
		void Reconfigure(System.String newName, bool restrictToLocalHost);
		void EnableConsoleLogging(bool enable);
		void EnableConsoleLogging(bool enable, int debuggingMode);
		void AddSynchronousReceiver(IOKLogSynchReceiver receiver);
		void RemoveSynchronousReceiver(IOKLogSynchReceiver receiver);
		void AddMetadataCallback(IOKLogMetadataCallback callback);
		void RemoveMetadataCallback(IOKLogMetadataCallback callback);
		IOKLogMetadata GetMetadataInstance(int initialCapacity);
	}
}
