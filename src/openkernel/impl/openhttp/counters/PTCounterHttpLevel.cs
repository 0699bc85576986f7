using com.dalrilia.openkernel.impl.openhttp.counters;
using System;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.counters
{

	/// <summary> Provides access to Performance Counters
	/// <code>OpenHTTP: Http-Level statistics</code> </summary>
	public class PTCounterHttpLevel:PTCounterBase
	{
		
		/// <summary> Sole constructor </summary>
		/// <param name="parentService"> parent service </param>
		/// <param name="strInstanceName"> instance to use </param>
		/// <param name="strInstanceDescription"> description for this instance </param>
		public PTCounterHttpLevel(PTOpenHttpService parentService, System.String strInstanceName, System.String strInstanceDescription):base(parentService, "OpenHTTP: Http-Level statistics", "Provides HTTP statistics like number of requests/responses/etc.", strInstanceName, strInstanceDescription)
		{
		}



		/// <summary>
		/// This returns a total count of processed requests. Compare it with the active count to
		/// see how much work is still in flight.
		/// </summary>
		public virtual long GetCounterRequests_Processed()
		{
			return GetCounterValue(COUNTER_REQUESTS_PROCESSED);
		}

		/// <summary>
		/// Failed requests are read from a counter of their own, separate from the processed count.
		/// </summary>
		public virtual long GetCounterRequests_Failed()
		{
			return GetCounterValue(COUNTER_REQUESTS_FAILED);
		}

		/// <summary>
		/// This is the number of requests in progress at the moment of the read.
		/// </summary>
		public virtual long GetCounterRequests_Active()
		{
			return GetCounterValue(COUNTER_REQUESTS_ACTIVE);
		}
	}
}
