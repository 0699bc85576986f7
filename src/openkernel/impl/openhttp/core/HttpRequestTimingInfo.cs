using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// Stores Timing Info of Http Request
	/// </summary>
	public class HttpRequestTimingInfo : PTOpenHttpBaseObject, IOKHttpRequestTimingInfo
	{
		/// <summary>
		/// Zero means "not marked yet"; each getter subtracts start from end, so a pair that was
		/// never marked reports 0.
		/// </summary>
		private long m_lDnsStart = 0;
		private long m_lDnsEnd = 0;
		private long m_lRequestStart = 0;
		private long m_lRequestEnd = 0;
		private long m_lRequestSendStart = 0;
		private long m_lRequestSendEnd = 0;
		private long m_lResponseReadStart = 0;
		private long m_lResponseReadEnd = 0;
		private long m_lConnectionStart = 0;
		private long m_lConnectionEnd = 0;
		private bool m_bCacheHit = false;

		public HttpRequestTimingInfo(PTOpenHttpService service)
			: base(service)
		{

		}

		// Mark Dns Resolution Start Time

		public virtual void MarkDNSResolutionStartTime()
		{
			m_lDnsStart = XPSystem.GetCurrentTimeMilliSec();
		}

		// Mark Dns Resolution End Time
		public virtual void MarkDNSResolutionEndTime()
		{
			m_lDnsEnd = XPSystem.GetCurrentTimeMilliSec();
		}

		// Mark Request Start Time
		public virtual void MarkRequestStartTime()
		{
			m_lRequestStart = XPSystem.GetCurrentTimeMilliSec();
		}

		// Mark Request End Time
		public virtual void MarkRequestEndTime()
		{
			m_lRequestEnd = XPSystem.GetCurrentTimeMilliSec();
		}

		// Mark Request Send Start Time
		public virtual void MarkRequestSendStartTime()
		{
			m_lRequestSendStart = XPSystem.GetCurrentTimeMilliSec();
		}

		// Mark Request Send End Time
		public virtual void MarkRequestSendEndTime()
		{
			m_lRequestSendEnd = XPSystem.GetCurrentTimeMilliSec();
		}

		// Mark Response Receive START Time
		public virtual void MarkResponseReceiveStart()
		{
			m_lResponseReadStart = XPSystem.GetCurrentTimeMilliSec();
		}

		// Mark Response Receive END Time
		public virtual void MarkResponseReceiveEnd()
		{
			m_lResponseReadEnd = XPSystem.GetCurrentTimeMilliSec();
		}

		// Mark Cache Hit
		public virtual void MarkCacheHit()
		{
			m_bCacheHit = true;
		}

		// Get Total Request Time
		public virtual long GetTotalRequestTime()
		{
			// Zero counts as unset, so asking for the total before the request ends marks the end
			// now; a later MarkRequestEndTime call overwrites it.
			if (m_lRequestEnd == 0)
			{
				MarkRequestEndTime();
			}
			// Example: start 1000, end 1250 gives 250 ms. If start was never marked, the raw clock
			// value is returned instead.
			return (m_lRequestEnd - m_lRequestStart);
		}

		// Get Name Resolution Time
		public virtual long GetNameResolutionTime()
		{
			return (m_lDnsEnd - m_lDnsStart);
		}

		// Get Transmission Time
		public virtual long GetTransmissionTime()
		{
			return (m_lRequestSendEnd - m_lRequestSendStart);
		}

		// Get Reception Time
		public virtual long GetReceptionTime()
		{
			// A marked start without a marked end gives a negative result.
			return (m_lResponseReadEnd - m_lResponseReadStart);
		}

		// Check if the response is from cache or not
		public virtual bool IsResponseFromCache()
		{
			return m_bCacheHit;
		}

		public virtual long GetResponseReceiveStartTime()
		{
			return m_lResponseReadStart;
		}
	}

}
