using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.util
{
	/// <summary>
	/// What the IP load balancer knows of one address: its weight, the connections in use, the
	/// failures registered since the last success and whether it is up.
	/// </summary>
	public class PTLBHostStats
	{
		private OKIPAddress m_address;
		private long m_lWeight;
		private long m_lUsage = 0;
		private long m_lFailures = 0;
		private long m_lLastFailureMs = 0;
		private bool m_bUp = true;

		public PTLBHostStats(OKIPAddress address, long lWeight)
		{
			m_address = address;
			m_lWeight = lWeight;
		}

		public virtual OKIPAddress GetAddress()
		{
			return m_address;
		}

		public virtual long GetWeight()
		{
			return m_lWeight;
		}

		public virtual bool Up()
		{
			lock (this)
			{
				return m_bUp;
			}
		}

		public virtual void Up(bool bUp)
		{
			lock (this)
			{
				m_bUp = bUp;
			}
		}

		public virtual long GetUsage()
		{
			lock (this)
			{
				return m_lUsage;
			}
		}

		public virtual long IncrementUsage()
		{
			return IncrementUsage(1);
		}

		/// <summary>
		/// Adds lDelta (which may be negative) to the usage and returns the new usage.
		/// </summary>
		public virtual long IncrementUsage(long lDelta)
		{
			lock (this)
			{
				m_lUsage += lDelta;
				return m_lUsage;
			}
		}

		/// <summary>
		/// Counts one more failure, stamps its time and returns the count.
		/// </summary>
		public virtual long RegisterFailure()
		{
			lock (this)
			{
				m_lLastFailureMs = XPSystem.GetCurrentTimeMilliSec();
				return ++m_lFailures;
			}
		}

		public virtual void ResetFailures()
		{
			lock (this)
			{
				m_lFailures = 0;
			}
		}

		/// <summary>
		/// Forgets the failures when the last one is more than iSeconds old, and then counts the
		/// address as up again.
		/// </summary>
		public virtual void ResetFailuresOlderThan(long iSeconds)
		{
			lock (this)
			{
				if (m_lFailures > 0 && XPSystem.GetCurrentTimeMilliSec() - m_lLastFailureMs > iSeconds * 1000)
				{
					m_lFailures = 0;
					m_bUp = true;
				}
			}
		}
	}
}
