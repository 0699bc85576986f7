/*
 * Resolves host names asynchronously. Resolve queues a DNSRequest on a pooled executor and returns
 * at once. A pool thread later reports either the chosen address or an exception through the
 * caller's IOKNameResolutionResult. The worker gets every address from a config-data resolver
 * wrapping PTDNS and passes them to the load balancer, along with the session's preferred address
 * when the state table carries a session. If the balancer's choice differs from that preference,
 * it is stored as the session's new preferred host. Stop calls shutdownNow on the pool.
 */
namespace com.dalrilia.openkernel.impl.openhttp.core {
	using System;

	using com.dalrilia.openkernel.impl.openhttp.interfaces;
	using com.dalrilia.openkernel.http;
	using com.dalrilia.openfoundation.util;

	using com.dalrilia.openhttp.impl.threadpool;

	// Referenced classes of package com.dalrilia.openkernel.impl.OpenHttp.Core:
	// 			PTDNSResolver, PTHttpSession

	public class PTDNSResolver : PTOpenHttpBaseObject
	{
		private PooledExecutor _threadPool;
		private IOKIPLoadBalancer _loadBalancer;
		private IOKDNSResolver _dns;

		/// <summary>
		/// Uses a default OKIPLoadBalancer built from the same service.
		/// </summary>
		public PTDNSResolver(PTOpenHttpService service) : this(service, new OKIPLoadBalancer(service))
		{
		}

		public PTDNSResolver(PTOpenHttpService service, IOKIPLoadBalancer loadBalancer) : base(service)
		{
			_dns = new OKConfigDataDNSResolver(GetParentService(), new com.dalrilia.openkernel.impl.openhttp.core.network.PTDNS(service));
			_loadBalancer = loadBalancer;
			_threadPool = new PooledExecutor(GetParentService());

			// Only read these configuration parameters if running in Java
			if (!XPSystem.IsRunningInDotNet())
			{
				int minThreads = Config.DNSMinThreads();
				int maxThreads = Config.DNSMaxThreads();

				_threadPool.setMinimumPoolSize(minThreads);

				_threadPool.setMaximumPoolSize(maxThreads);
			}
		}

		/// <summary>
		/// Always returns null; the address arrives later through result.OnResolve on a pool
		/// thread.
		/// </summary>
		public virtual OKIPAddress Resolve(String hostName, XPHashtable state, IOKNameResolutionResult result)
		{
			_threadPool.execute(new DNSRequest(GetParentService(), _dns, hostName, state, result, _loadBalancer));
			return null;
		}

		public virtual void Stop()
		{
			_threadPool.shutdownNow();
		}

		// Create a runnable object to reduce the number of classes that are generated after
		// compiled
		private class DNSRequest : PTOpenHttpBaseObject, IXPRunnable
		{

			internal DNSRequest(PTOpenHttpService service, IOKDNSResolver dns, String hostName, XPHashtable state, IOKNameResolutionResult result, IOKIPLoadBalancer bl) : base(service)
			{
				_dns = dns;
				_bl = bl;
				_hostName = hostName;
				_state = state;
				_result = result;
			}

			internal String _hostName;
			internal XPHashtable _state;
			internal IOKNameResolutionResult _result;
			internal IOKIPLoadBalancer _bl;
			internal IOKDNSResolver _dns;

			/// <summary>
			/// Failures in the lookup, the preference handling or the balancing are wrapped and
			/// reported through the same callback instead of leaving the pool thread. If the
			/// successful OnResolve call itself throws, the catch calls OnResolve a second time
			/// with the exception.
			/// </summary>
			public virtual void run()
			{
				try
				{
					OKIPAddress[] ips = _dns.GetIPAddresses(_hostName);
					OKIPAddress prefIP = null;

					// Check if there's a session address preference
					PTHttpSession session = null;
					if (null != _state)
					{
						// The session is taken from a fixed key in the state table. A missing
						// entry leaves no preference to pass in and no preference to update.
						session = (PTHttpSession)_state.GetElement("session.scope.data.session.object");
						if (null != session)
						{
							prefIP = session.GetPreferredHost(_hostName);
						}
					}

					OKIPAddress ip = _bl.GetLoadBalancedIP(ips, prefIP);
					
					// Update the last visited server preference
					if (null != session)
					{
						// The preference is written only when the balancer returned a non-null
						// address that differs from the old preference or when there was none,
						// which avoids rewriting an unchanged value.
						if ((null == prefIP || (!prefIP.Equals(ip))))
						{
							if (null != ip)
							{
								session.SetPreferredHost(_hostName, ip);
							}
						}
					}
					
					_result.OnResolve(_hostName, _state, ip);
				}
				catch (Exception e)
				{
					XPException ex = new XPException(e);
					_result.OnResolve(_hostName, _state, ex);
				}
			}
		}
	}
}
