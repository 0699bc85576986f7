using IOKHttpOutputStream            	= com.dalrilia.openkernel.http.IOKHttpOutputStream										;

namespace com.dalrilia.openkernel.impl.openhttp.interfaces
{
	public interface IHttpStreamingCallback
	{
		/// <summary>
		/// called when the stream is available for more data to be inserted.
		/// the code can then write to that stream until the available space
		/// is exhausted.
		/// </summary>

		void OnStreamSpaceAvailable(IOKHttpOutputStream stream);
	}
}
