using System;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTSocketMainSelector : PTMainSelector
	{
		public PTSocketMainSelector(PTOpenHttpService service, IOKSelector next, PTConnectionCache cache)
			: base(service, next, cache)
		{
		}

		// Is there any other good way to decide where to send the request?
		protected override IOKSelector GetNewSelector(IOKNetworkEventProcessor request)
		{
			// Each non-SSL request gets a new PTSelectSocket bound to one of the shared
			// PTSocketSelector threads picked by the load balancer.
			return new PTSelectSocket(GetParentService(), (PTSocketSelector)_loadBalancer.loadBalance(_selectors));
		}

		// Is there any other good way to decide where to send the request?
		protected override Boolean ShouldHandle(IOKNetworkEventProcessor request)
		{
			// Non-SSL requests go here; SSL requests are left for PTSSLMainSelector.
			return !(IsSSLRequest(request));
		}
	}
}
