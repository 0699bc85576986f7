using System;

using com.dalrilia.openfoundation;
using com.dalrilia.openkernel.http;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public abstract class PTMainSelector : PTOpenHttpBaseObject , IOKSelector
	{
		public PTMainSelector(PTOpenHttpService service, IOKSelector next, PTConnectionCache connectionCache)
			: base(service, "OpenKernel.OpenHttp.Network")
		{
			this._next = next;
			this._connectionCache = connectionCache;
		}

		/// <summary>
		/// Adds to selector a request and starts its progress using this selector
		/// </summary>
		/// <param name="request">The http request on which we should work</param>
		/// <returns>true is the request was successfully added, false otherwise</returns>
		public virtual bool AddRequest(IOKNetworkEventProcessor request)
		{
			// Requests this selector does not handle are passed down the chain unchanged; the last
			// selector in the chain must handle everything, because calling through a null next
			// link would fail.
			if (!ShouldHandle(request))
			{
				return _next.AddRequest(request);
			}

			IOKSelector selector = null;
			// This loop retries only when a cached connection proves closed. Each retry takes the
			// next cached entry for the endpoint, or a new selector once the cache is empty.
			while (true)
			{
				if (IsSSLRequest(request)) 
				{	
					selector = GetSSLSelector(request);
				}
				else
				{
					selector = GetSelector(request);
				}

				/*					
				 * Store the selector used in the attachment of the request
				 */
				request.SetAttachment(ATTACHMENT_SELECTOR, selector);

				// The selector is stored before AddRequest, so callbacks raised during the add can
				// already find it. If the add fails, the attachment is cleared, so that
				// RemoveRequest will not touch a selector that never took the request.
				try
				{
					bool added = selector.AddRequest(request);
					if (!added)
						request.SetAttachment(ATTACHMENT_SELECTOR, null);

					return added;
				}
				catch (PTCachedConnectionClosedException)
				{
					// Attempt to connect again since that connection may be broken
				}
			}
		}

		/// <summary>
		/// Remove a request for that selector
		/// </summary>
		/// <param name="request">The request that needs to be removed</param>
		/// <param name="bCloseConnection">If it needs to close the socket</param>
		/// <returns>true is the request was succesfully removed, false otherwise</returns>
		public virtual bool RemoveRequest(IOKNetworkEventProcessor request, bool bCloseConnection)
		{
			if (!ShouldHandle(request))
			{
				return _next.RemoveRequest(request, bCloseConnection);
			}

			// The active counter is decremented here whatever the outcome. This balances the
			// single increment made in GetSelector or GetSSLSelector when the request was added.
			bool isSecure = IsSSLRequest(request);
			if (isSecure)
			{
				DecrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_ACTIVE_SOCKETS_SSL);
			}
			else
			{
				DecrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_ACTIVE_SOCKETS_PLAIN);
			}

			bool ret = false;
			IOKSelector selector = (IOKSelector)request.GetAttachment(ATTACHMENT_SELECTOR);
			if (selector != null)
			{
				ret = selector.RemoveRequest(request, bCloseConnection);
				request.SetAttachment(ATTACHMENT_SELECTOR, null);

				// A cache-info attachment that is still present means the connection was left
				// open. Any close path clears it, so only reusable sockets are put back in the
				// cache.
				PTSelectorCacheInfo cacheInfo = (PTSelectorCacheInfo)request.GetAttachment(ATTACHMENT_CACHE_INFO);
				if (cacheInfo != null)
				{
					// Adding the connection to the cache
					PTIPEndPoint endPoint = new PTIPEndPoint(GetParentService(), 
															 request.GetRemoteIPAddress(), 
															 request.GetRemotePort(), 
															 request.GetRemoteHostName(),
															 request.GetURLPort());

					Logger.Debug("caching connection for request {0}", (long)request.GetHashCode());
					_connectionCache.PutConnection(endPoint, cacheInfo);

					if (isSecure)
					{
						IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_CACHED_SOCKETS_SSL);
					}
					else
					{
						IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_CACHED_SOCKETS_PLAIN);
					}
				}
			}
			else
			{
				Logger.Debug("remove request {0} without selector attachment", (long)request.GetHashCode());
			}

			return ret;
		}

		/// <summary>
		/// Stop waiting for write event on the request
		/// </summary>
		/// <param name="request"></param>
		/// <returns>true is the notification was turned off, false otherwise</returns>
		public virtual bool TurnOffWriteNotification(IOKNetworkEventProcessor request)
		{
			if (!ShouldHandle(request))
			{
				return _next.TurnOffWriteNotification(request);
			}

			IOKSelector selector = (IOKSelector)request.GetAttachment(ATTACHMENT_SELECTOR);
			if (null != selector) 
			{
				return selector.TurnOffWriteNotification(request);
			}
			return false;	
		}

		/// <summary>
		/// Stop waiting for read event on the request
		/// </summary>
		/// <param name="request"></param>
		/// <returns>true is the notification was turned off, false otherwise</returns>
		public virtual bool TurnOffReadNotification(IOKNetworkEventProcessor request)
		{
			if (!ShouldHandle(request))
			{
				return _next.TurnOffReadNotification(request);
			}

			IOKSelector selector = (IOKSelector)request.GetAttachment(ATTACHMENT_SELECTOR);
			if (null != selector) 
			{
				return selector.TurnOffReadNotification(request);
			}

			return false;	
		}

		/// <summary>
		/// Start waiting for write event on the request
		/// </summary>
		/// <param name="request">you guess why</param>
		/// <returns>true is the notification was turned on, false otherwise</returns>
		public virtual bool TurnOnWriteNotification(IOKNetworkEventProcessor request)
		{
			if (!ShouldHandle(request))
			{
				return _next.TurnOnWriteNotification(request);
			}

			IOKSelector selector = (IOKSelector)request.GetAttachment(ATTACHMENT_SELECTOR);
			if (null != selector) 
			{
				return selector.TurnOnWriteNotification(request);
			}
			return false;
		}

		/// <summary>
		/// Start waiting for read event on the request
		/// </summary>
		/// <param name="request">you guess why</param>
		/// <returns>true is the notification was turned on, false otherwise</returns>
		public virtual bool TurnOnReadNotification(IOKNetworkEventProcessor request)
		{
			if (!ShouldHandle(request))
			{
				return _next.TurnOnReadNotification(request);
			}

			IOKSelector selector = (IOKSelector)request.GetAttachment(ATTACHMENT_SELECTOR);
			if (null != selector) 
			{
				return selector.TurnOnReadNotification(request);
			}
	
			return false;		
		}
      
		/// <summary>
		/// This must run before the first AddRequest. The selectors array and the load balancer are
		/// only available to GetNewSelector after it.
		/// </summary>
		public virtual void Start(PTSocketSelector[] selectors)
		{
			_selectors = selectors;
			_loadBalancer = new RoundRobinLoadBalancer(GetParentService());
		}
      
		public virtual void Stop()
		{
		}

		protected abstract bool ShouldHandle(IOKNetworkEventProcessor request);

		/// <summary>
		/// A request that is setting up a tunnel counts as SSL even before the secure channel
		/// exists. This means the proxy connection is counted and routed on the SSL path.
		/// </summary>
		protected virtual bool IsSSLRequest(IOKNetworkEventProcessor request)
		{
			 return request.IsSecure() || request.IsSettingUpTunnel();
		}

		// Return null is nothing is cached
		private PTSelectorCacheInfo GetCachedSelector(IOKNetworkEventProcessor request)
		{
			PTIPEndPoint endPoint = new PTIPEndPoint(GetParentService(), 
													 request.GetRemoteIPAddress(), 
													 request.GetRemotePort(), 
													 request.GetRemoteHostName(),
													 request.GetURLPort());

			return (PTSelectorCacheInfo)_connectionCache.GetConnection(endPoint);
		}

		/// <summary>
		/// Subset that returns the selector to be used for the request
		/// </summary>
		/// <param name="request"></param>
		/// <returns>the selector to be used for this request</returns>
		protected virtual IOKSelector GetSelector(IOKNetworkEventProcessor request) 
		{
			PTSelectorCacheInfo cacheInfo = GetCachedSelector(request);

			// A cached connection moves from the cached counter to the active counter.
			// RemoveRequest reverses this when the connection is cached again.
			if (cacheInfo != null)
			{
				DecrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_CACHED_SOCKETS_PLAIN);
				request.SetAttachment(ATTACHMENT_CACHE_INFO, cacheInfo);
				IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_ACTIVE_SOCKETS_PLAIN);
				return cacheInfo._selector;
			}

			IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_ACTIVE_SOCKETS_PLAIN);
			return GetNewSelector(request);   
		}

		/// <summary>
		/// Subclass that returns the selector to be used for the SSL request
		/// </summary>
		/// <param name="request"></param>
		/// <returns>the selector to be used for this request</returns>
		protected virtual IOKSelector GetSSLSelector(IOKNetworkEventProcessor request) 
		{
			// Tunnel connections are never taken from the cache. A proxy CONNECT exchange is tied
			// to one fresh socket.
			if (request.GetTunnelData() != null)
			{
				Logger.Debug("Got a sucessful CONNECT request with SSL proxy. Now start SSL through proxy");
				IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_ACTIVE_SOCKETS_SSL);
				return GetNewSelector(request); 
			}

			if (request.IsSettingUpTunnel())
			{
				Logger.Debug("Connecting to SSL proxy before sending CONNECT request.");
				IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_ACTIVE_SOCKETS_SSL);
				return GetNewSelector(request); 
			}

			PTSelectorCacheInfo cacheInfo = GetCachedSelector(request);

			if (cacheInfo != null)
			{
				DecrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_CACHED_SOCKETS_SSL);
				request.SetAttachment(ATTACHMENT_CACHE_INFO, cacheInfo);
				IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_ACTIVE_SOCKETS_SSL);
				return cacheInfo._selector;
			}

			// A tunnelled request that is not setting up its tunnel and finds no cached connection
			// cannot open a new one here. The caller receives NoCachedSelectorException instead,
			// and no counter is incremented.
			if (request.ShouldBeTunnelled())
			{
				Logger.Debug("No cached selector found for proxy SSL request. Throw no CachedSelectorException.");
				throw new NoCachedSelectorException();
			}

			Logger.Debug("SSL request");
			IncrementCounter(CATEGORY_NETWORK_LOW_LEVEL, request.GetRemoteHostName(), COUNTER_ACTIVE_SOCKETS_SSL);
			return  GetNewSelector(request);	
		}

		// Gets a suitable selector
		protected abstract IOKSelector GetNewSelector(IOKNetworkEventProcessor request); 

		protected IOKSelector _next;
		protected PTConnectionCache _connectionCache; 
		protected PTSocketSelector[] _selectors;
		protected RoundRobinLoadBalancer _loadBalancer;

		// Constants
		/// <summary>Selector attachment constant for each request</summary>
		internal const String ATTACHMENT_SELECTOR = "com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.selector";
		/// <summary>Selector cache info attachment constant for each request</summary>
		internal const String ATTACHMENT_CACHE_INFO = "com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.cache.info";
		/// <summary>Selctor ssl attachment constant for each request</summary>
		internal const String ATTACHMENT_SSL_CHANNEL = "com.dalrilia.openkernel.impl.openhttp.core.network.ptmainselector.ssl.channel";
	}
}
