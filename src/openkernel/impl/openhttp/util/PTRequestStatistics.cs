using PTOpenHttpBaseObject = com.dalrilia.openkernel.impl.openhttp.core.PTOpenHttpBaseObject;
using PTOpenHttpService = com.dalrilia.openkernel.impl.openhttp.core.PTOpenHttpService;


namespace com.dalrilia.openkernel.impl.openhttp.util
{
	/// <summary>A simple structure for holding bytes sent and bytes received, with 1 method 
	/// to handle "Adding" values to both numbers.
	/// </summary>

	public class PTRequestStatistics : PTOpenHttpBaseObject
	{
		/// <summary>
		/// These counters take no lock, so concurrent adds from several threads can lose updates.
		/// </summary>
		private long m_lBytesReceived  = 0L;
		private long m_lBytesSent	   = 0L;

		public PTRequestStatistics(PTOpenHttpService service) : base(service)
		{
		}

		/// <summary> Track a number of bytes as having been received.
		/// 
		/// </summary>
		/// <param name="lBytesRead"> the number of bytes received
		/// </param>
		/// <returns> the total number of bytes received so far
		/// </returns>
		public virtual long AddBytesReceived(long lBytesRead)
		{
			m_lBytesReceived += lBytesRead;

			return m_lBytesReceived;
		}

		/// <summary> Track a number of bytes as having been sent
		/// 
		/// </summary>
		/// <param name="lBytesWritten"> the number of bytes sent
		/// </param>
		/// <returns> the total number of bytes sent so far
		/// </returns>
		public virtual long AddBytesSent(long lBytesWritten)
		{
			m_lBytesSent += lBytesWritten;

			return m_lBytesSent;
		}

		public virtual long GetBytesReceived()
		{
			return m_lBytesReceived;
		}

		public virtual long GetBytesSent()
		{
			return m_lBytesSent;
		}
	}
}
