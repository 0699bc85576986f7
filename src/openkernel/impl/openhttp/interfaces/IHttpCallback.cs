using PTRequest							= com.dalrilia.openkernel.impl.openhttp.core.PTRequest					;
using IOKHttpHeaders					= com.dalrilia.openkernel.http.IOKHttpHeaders							;


namespace com.dalrilia.openkernel.impl.openhttp.interfaces
{
	/// <summary>
	/// A set of callbacks that form an EVENT-INTERFACE for the library.
	/// </summary>
	public interface IHttpCallback
	{
		string GetName();

		/// <summary> 
		/// signalled when a request is completed and ready to be sent
		/// to the network.
		/// </summary>

		bool OnRequestSubmitted(PTRequest req);

		/// <summary> 
		/// signalled when the request's headers have been sent.
		/// </summary>
		bool OnRequestHeadersSent();

		/// <summary>
		/// signalled when the request body has been sent.
		/// </summary>
		bool OnRequestBodySent();

		/// <summary>
		/// Signalled when the response headers are received - this
		/// returns the headers for inspection.
		/// </summary>
		bool OnResponseHeadersReceived(PTRequest req, IOKHttpHeaders responseHeaders);

		/// <summary>
		/// Signalled when the response body is in progress.
		/// </summary>

		bool OnResponseBodyReceived();

		/// <summary> 
		/// signalled when we have timed out while aggregating an HTTP response
		/// (i.e. while waiting for headers or body.)
		/// </summary>
		bool OnTimeout();

		/// <summary> 
		/// signalled when the callback is registered for http requests intially.
		/// </summary>
		bool OnInitialize(IHttpCallback current);

		/// <summary>
		/// signalled when the request has either:
		/// 1) been read successfully,
		/// 2) failed, or
		/// 3) been detached.
		/// </summary>

		bool OnRequestFinished(PTRequest req);
	}
}
