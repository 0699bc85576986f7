namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// Waits, up to a timeout in milliseconds, for the requests added to it to finish.
	/// </summary>
	public interface IOKRequestWaiter
	{
		void AddRequest(IOKHttpRequest request);
		void Wait(int iTimeout);
	}
}
