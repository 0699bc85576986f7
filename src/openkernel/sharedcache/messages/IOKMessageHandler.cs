namespace com.dalrilia.openkernel.sharedcache.messages
{
	/// <summary>
	/// Gets the cache messages of one group and message type.
	/// </summary>
	public interface IOKMessageHandler
	{
		void OnMessageReceived(System.String sourceName, System.String destinationName, byte[] messageBytes);
	}
}
