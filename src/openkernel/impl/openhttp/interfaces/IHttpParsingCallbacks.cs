using IOKHttpHeaders					= com.dalrilia.openkernel.http.IOKHttpHeaders							;


namespace com.dalrilia.openkernel.impl.openhttp.interfaces
{
	/// <summary>Responsible for accepting events that indicate that
	/// an http header or a chunk of data has been parsed.
	/// </summary>


	public interface IHttpParsingCallbacks
	{
		/// <summary> Called when we receive the full set of http headers
		/// (which includes the Response Line, -- i.e., 'HTTP/1.0 200 OK'-- header.)
		/// </summary>
		/// <param name="headers"> the headers parsed
		/// </param>
		bool OnResponseHeadersReceived(IOKHttpHeaders headers);

		
		/// <summary> Called when we receive a chunk of the body data in the 
		/// message.
		/// </summary>
		/// <param name="arrBodyData"> the data received 
		/// </param>
		bool OnBodyDataReceived(byte[] arrBodyData);

	}
}
