using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// When the response headers are in, asks the caller's callback whether the body should be
	/// streamed; if so the request starts streaming and its waiters are released while the body
	/// still arrives.
	/// </summary>
	public class PTStreamingProcessor : PTBaseProcessor
	{
		private IOKHttpEventProcessor m_callback = null;

		public PTStreamingProcessor(PTOpenHttpService service) : base(service)
		{
		}

		public override string GetName()
		{
			return "PTStreamingProcessor";
		}

		public virtual void SetCallback(IOKHttpEventProcessor callback)
		{
			m_callback = callback;
		}

		public virtual IOKHttpEventProcessor GetCallback()
		{
			return m_callback;
		}

		public override bool OnResponseHeadersReceived(PTRequest req, IOKHttpHeaders responseHeaders)
		{
			if (null != m_callback && m_callback.ShouldStream(responseHeaders, req.GetRequestHeaders()))
			{
				Logger.Debug("OnResponseHeadersReceived() - streaming the response body for URL [{0}].", req.GetRequestURL());
				req.StartStreaming();
			}
			return true;
		}
	}
}
