namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// Watches connections and passes their network events to the requests on them.
	/// </summary>
	public interface IOKSelector
	{
		bool AddRequest(IOKNetworkEventProcessor request);
		bool RemoveRequest(IOKNetworkEventProcessor request, bool bCloseConnection);
		bool TurnOffWriteNotification(IOKNetworkEventProcessor request);
		bool TurnOffReadNotification(IOKNetworkEventProcessor request);
		bool TurnOnWriteNotification(IOKNetworkEventProcessor request);
		bool TurnOnReadNotification(IOKNetworkEventProcessor request);
	}
}
