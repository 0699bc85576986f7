/*
 * Defines the common base for HTTP processors: eight numbered callback events, a table of their
 * handler names, and virtual IHttpCallback handlers. Each default handler does nothing and returns
 * false, so a subclass overrides only the events it handles.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.openkernel.impl.openhttp.interfaces;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// Summary description for BaseProcessor.
	/// </summary>
	public abstract class PTBaseProcessor : PTOpenHttpBaseObject, IHttpCallback
	{
		/// <summary>
		/// Event IDs run from 0 to 7 and index EVENT_HANDLER_NAMES, e.g. EVENT_TIMEOUT (6) maps to
		/// "OnTimeout".
		/// </summary>
		public const int EVENT_INITIALIZE = 0;
		public const int EVENT_REQUEST_SUBMITTED = 1;
		public const int EVENT_REQUEST_HEADERS_SENT = 2;
		public const int EVENT_REQUEST_BODY_SENT = 3;
		public const int EVENT_RESPONSE_HEADERS_RECEIVED = 4;
		public const int EVENT_RESPONSE_BODY_RECEIVED = 5;
		public const int EVENT_TIMEOUT = 6;
		public const int EVENT_REQUEST_FINISHED = 7;

		/// <summary>
		/// Order must match the EVENT_ constants, so a new event needs a constant and a name at the
		/// same index.
		/// </summary>
		public static string[] EVENT_HANDLER_NAMES = {
														 "OnInitialize",
														 "OnRequestSubmitted",
														 "OnRequestHeadersSent",
														 "OnRequestBodySent",
														 "OnResponseHeadersReceived",
														 "OnResponseBodyReceived",
														 "OnTimeout",
														 "OnRequestFinished"
													 };
		
		public abstract string GetName();

		public PTBaseProcessor( PTOpenHttpService service):base(service, "OpenKernel.OpenHttp.Plugins")
		{
		}

		
		#region IHttpCallback Members
		
		public virtual bool OnRequestSubmitted(PTRequest req)
		{
			// In the cache subclass, true lets processing continue and false stops it, so these
			// defaults stop it.
			return false;
		}
		
		public virtual bool OnRequestHeadersSent()
		{
			return false;
		}
		
		public virtual bool OnRequestBodySent()
		{
			return false;
		}
		
		public virtual bool OnResponseHeadersReceived(PTRequest req, IOKHttpHeaders responseHeaders)
		{
			return false;
		}

		public virtual bool OnResponseBodyReceived()
		{
			return false;
		}

		public virtual bool OnTimeout()
		{
			return false;
		}
		
		public virtual bool OnInitialize(IHttpCallback current)
		{
			return false;
		}

		public virtual bool OnRequestFinished(PTRequest req)
		{
			return false;
		}
		
		#endregion
	}
}
