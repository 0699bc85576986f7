namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// Decides, once the response headers are in, whether a response body is streamed.
	/// </summary>
	public interface IOKHttpEventProcessor
	{
		bool ShouldStream(IOKHttpHeaders responseHeaders, IOKHttpHeaders requestHeaders);
	}
}
