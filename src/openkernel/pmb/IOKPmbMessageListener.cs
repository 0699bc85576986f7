namespace com.dalrilia.openkernel.pmb
{
	/// <summary>
	/// Handler registered with an application for one group and message type.
	/// </summary>
	public interface IOKPmbMessageListener
	{
		void OnMessageReceived(IOKPmbMessage message);
	}
}
