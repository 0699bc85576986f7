using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.sharedcache.serialization;
using com.dalrilia.openkernel.sharedcache.transport;

namespace com.dalrilia.openkernel.sharedcache
{
	/// <summary>
	/// Creates caches that are replicated to the other members of a group.
	/// </summary>
	public interface IOKSharedCachingService
	{
		IOKSharedCache CreateCache(System.String groupName);
		IOKLogService GetLogService();
		IOKCounterSystem GetCounterSystem();
		IOKSerializer GetSerializer();
		IOKMessageTransport GetMessageTransport();
	}
}
