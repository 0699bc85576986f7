using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// PTRequestWaiter - collects requests, usually before they are submitted, and waits for all
	/// of them at once. Requests still unfinished when the wait ends are cancelled.
	/// </summary>
	public class PTRequestWaiter : PTOpenHttpBaseObject, IOKRequestWaiter
	{
		private XPArrayList m_listRequests = new XPArrayList();

		public PTRequestWaiter(PTOpenHttpService service) : base(service)
		{
		}

		public virtual void AddRequest(IOKHttpRequest request)
		{
			lock (m_listRequests)
			{
				m_listRequests.Add(request);
			}
		}

		/// <summary>
		/// Waits up to iTimeout milliseconds for every request added so far.
		/// </summary>
		public virtual void Wait(int iTimeout)
		{
			XPArrayList listRequests;
			lock (m_listRequests)
			{
				listRequests = (XPArrayList)m_listRequests.Clone();
			}
			PTHttpRequest.WaitForMultiple(Logger, listRequests, iTimeout);
		}
	}
}
