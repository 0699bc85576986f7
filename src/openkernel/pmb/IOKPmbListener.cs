namespace com.dalrilia.openkernel.pmb
{
	/// <summary>
	/// Handler registered with IOKPmb for a channel name; gets the parameter given at registration.
	/// </summary>
	public interface IOKPmbListener
	{
		void OnMessageReceived(IOKPmbMessage message, System.Object obj);
	}
}
