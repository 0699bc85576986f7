/*
 * Base class for OpenHttp objects that ties each one to a PTOpenHttpService and gives access to
 * that service's shared state. The public constructors reject a null service, fetch a logger for a
 * component name (the core component by default), and keep the raw and typed configuration, so
 * subclass constructors can use Logger, RawConfig and Config at once. Shared services such as the
 * DNS resolver, load balancer, selector factory and HTTP cache are looked up by key in the
 * service's global variables on every call and cast to their types. The counter helpers update a
 * named instance together with the category's shared Total instance.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.impl.openhttp;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.openkernel.impl.openhttp.core.network;
using com.dalrilia.openkernel.impl.openhttp.util;
using com.dalrilia.openkernel.impl.openhttp.interfaces;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>Base object giving access to the global services (PTHttpCache cache, PTDNSResolver resolver, etc)
	/// held by the parent service.
	/// </summary>
	public class PTOpenHttpBaseObject
	{
		/// <summary>
		/// Keys into the parent service's global variables. The getters below cast whatever is
		/// stored under these keys, so an object of another type makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public const String GLOBAL_SELECTOR_FACTORY		= "SELECTOR_FACTORY";
		public const String GLOBAL_DNS_RESOLVER			= "DNS_RESOLVER";
		public const String GLOBAL_IP_LOADBALANCER		= "IP_LOADBALANCER";
		public const String GLOBAL_HTTP_CACHE			= "HTTP_CACHE";
		public const String GLOBAL_CACHE_OVERRIDE		= "CACHE_OVERRIDE";
		public const String GLOBAL_CHARSET_CONVERTER	= "CHARSET_CONVERTER";

		/// <summary>
		/// Component names passed to GetLogger; a subclass picks one through the two-argument
		/// constructor, as the connection cache does with the network name.
		/// </summary>
		public const String COMPONENT_NAME_HTTP_CORE		= "OpenKernel.OpenHttp.Core";
		public const String COMPONENT_NAME_HTTP_NETWORK		= "OpenKernel.OpenHttp.Network";
		public const String COMPONENT_NAME_HTTP_PLUGINS		= "OpenKernel.OpenHttp.Plugins";
		public const String COMPONENT_NAME_HTTP_CACHE		= "OpenKernel.OpenHttp.Cache";
		public const String COMPONENT_NAME_HTTP_COOKIES		= "OpenKernel.OpenHttp.Cookies";
		public const String COMPONENT_NAME_HTTP_PARSING		= "OpenKernel.OpenHttp.Parsing";
		public const String COMPONENT_NAME_HTTP_COUNTERS	= "OpenKernel.OpenHttp.Counters";
		public const String COMPONENT_NAME_HTTP_URL			= "OpenKernel.OpenHttp.Url";
		public const String COMPONENT_NAME_HTTP_LB			= "OpenKernel.OpenHttp.LoadBalancer";

        /// <summary>
        /// Performance counter category names and descriptions, used as the strCategory argument of
        /// the counter helpers.
        /// </summary>
        public const String CATEGORY_NETWORK_LOW_LEVEL		= "OpenHTTP: Low-Level Network Counter";
		public const String CATEGORY_DESC_NETWORK_LOW_LEVEL	= "Provides low-level network statistics";
		public const String CATEGORY_NETWORK_HTTP_LEVEL		= "OpenHTTP: Http-Level statistics";
		public const String CATEGORY_DESC_NETWORK_HTTP_LEVEL= "Provides HTTP statistics like number of requests/responses/etc.";
		/// <summary>
		/// Instance name that IncrementCounter, DecrementCounter and AddCounter update alongside
		/// the given instance, so it accumulates every change made through those helpers.
		/// </summary>
		public const String INSTANCE_TOTAL					= "Total";

		// counters in CATEGORY_NETWORK_LOW_LEVEL
		public const String COUNTER_OPEN_SOCKETS_PLAIN	= "Open Sockets";
		public const String COUNTER_OPEN_SOCKETS_SSL		= "Open SSL Sockets";
		public const String COUNTER_ACTIVE_SOCKETS_PLAIN	= "Active Sockets";
		public const String COUNTER_ACTIVE_SOCKETS_SSL	= "Active SSL Sockets";
		public const String COUNTER_CACHED_SOCKETS_PLAIN	= "Cached Sockets";
		public const String COUNTER_CACHED_SOCKETS_SSL	= "Cached SSL Sockets";
		
		public const String COUNTER_SOCKET_ERRORS			= "Socket Errors";
		public const String COUNTER_SOCKET_ERRORS_SSL		= "SSL Socket Errors";
		public const String COUNTER_SOCKET_BYTES_SENT		= "Bytes Sent";
		public const String COUNTER_SOCKET_BYTES_SENT_SSL = "SLL Bytes Sent";
		public const String COUNTER_SOCKET_BYTES_RECEIVED	= "Bytes Received";
		public const String COUNTER_SOCKET_BYTES_RECEIVED_SSL="SSL Bytes Received";

		// counters in CATEGORY_NETWORK_HTTP_LEVEL
		public const String COUNTER_REQUESTS_PROCESSED	= "Processed requests";
		public const String COUNTER_REQUESTS_ACTIVE		= "Active requests";
		public const String COUNTER_REQUESTS_FAILED		= "Failed requests";
		public const String COUNTER_REQUESTS_TIMEDOUT	= "Timed out requests";
		public const String COUNTER_CACHE_HITS			= "Cache hits";
		public const String COUNTER_CACHE_VALIDATES		= "Not Modified (304) responses";
		public const String COUNTER_DESC_REQUESTS_PROCESSED="Number of requests processed by OpenHTTP";

		/// <summary>
		/// Set once in the constructor and checked for null there, so it is never null afterwards.
		/// </summary>
		private PTOpenHttpService m_parentService;

		public IOKLogger		Logger		= null;
		
		public PTHttpConfig		Config		= null;
		public IOKComponent	RawConfig	= null;

		/// <summary>
		/// Private, so every instance must be built through a constructor that takes a parent
		/// service.
		/// </summary>
		private PTOpenHttpBaseObject() {}

		public PTOpenHttpBaseObject(PTOpenHttpService parentService) 
			: this(parentService, COMPONENT_NAME_HTTP_CORE)
		{
		}

		/// <summary>
		/// m_parentService must be assigned before GetLogger is called, because GetLogger reads it.
		/// Since GetLogger is virtual, an override runs here, before the subclass constructor body.
		/// </summary>
		public PTOpenHttpBaseObject(PTOpenHttpService parentService, String strComponentName) 
		{
			if (parentService == null) 
				throw new XPException("PTOpenHttpBaseObject() - can't create object with no parent service!");
			m_parentService = parentService;
			Logger = GetLogger(strComponentName);	// Get logger to use
			RawConfig = m_parentService.GetConfig();
			Config = m_parentService.GetHttpConfig();
		}



		public virtual PTOpenHttpService GetParentService() {return m_parentService;}

		/// <summary>
		/// The lookup is repeated on every call, so a resolver replaced in the service's global
		/// variables is picked up at once.
		/// </summary>
		public virtual PTDNSResolver GetDNSResolver()
		{
			return (PTDNSResolver) m_parentService.GetGlobalVar(GLOBAL_DNS_RESOLVER);
		}

		public virtual IOKIPLoadBalancer GetLoadBalancer()
		{
			return (IOKIPLoadBalancer) m_parentService.GetGlobalVar(GLOBAL_IP_LOADBALANCER);
		}

		public virtual PTSelectorFactory GetSelectorFactory()
		{
			return (PTSelectorFactory) m_parentService.GetGlobalVar(GLOBAL_SELECTOR_FACTORY);
		}

		public virtual PTHttpCache GetHttpCache()
		{
			return (PTHttpCache) m_parentService.GetGlobalVar(GLOBAL_HTTP_CACHE);
		}

		/// <summary>Get logger for component 'name'.
		/// </summary>
		public virtual IOKLogger GetLogger(String strComponentName) {
			// GetType() passes the runtime subclass type, not PTOpenHttpBaseObject, along with the
			// component name.
			return m_parentService.GetCachedLogger(strComponentName, this.GetType());	
		}



		/// <summary>
		/// Reads one counter only; unlike the helpers below, it does not touch Total.
		/// </summary>
		public virtual PTLongCounter GetCounter(String strCategory, String strInstance, String strCounter) {
			return m_parentService.GetCounter(strCategory, strInstance, strCounter);
		}

		/// <summary>Convenience method that updates both 'Total' and specific instance counters.
		/// </summary>
		public virtual void IncrementCounter(String strCategory, String strInstance, String strCounter) {
			// For example, IncrementCounter(CATEGORY_NETWORK_HTTP_LEVEL, "a",
			// COUNTER_REQUESTS_ACTIVE) raises both the Total and the "a" counters by one.
			m_parentService.GetCounter(strCategory, INSTANCE_TOTAL, strCounter).Increment();
			m_parentService.GetCounter(strCategory, strInstance, strCounter).Increment();
		}

		/// <summary>
		/// Mirror of IncrementCounter, so a gauge such as active sockets can be raised and lowered
		/// in pairs.
		/// </summary>
		public virtual void DecrementCounter(String strCategory, String strInstance, String strCounter) {
			m_parentService.GetCounter(strCategory, INSTANCE_TOTAL, strCounter).Decrement();
			m_parentService.GetCounter(strCategory, strInstance, strCounter).Decrement();
		}

		/// <summary>
		/// Total-only variants, for callers that have no instance name.
		/// </summary>
		public virtual void IncrementTotalsCounter(String strCategory, String strCounter) {
			m_parentService.GetCounter(strCategory, INSTANCE_TOTAL, strCounter).Increment();
		}

		public virtual void DecrementTotalsCounter(String strCategory, String strCounter) {
			m_parentService.GetCounter(strCategory, INSTANCE_TOTAL, strCounter).Decrement();
		}

		/// <summary>
		/// For example, an addValue of 512 on COUNTER_SOCKET_BYTES_SENT adds 512 to both Total and
		/// the named instance.
		/// </summary>
		public virtual void AddCounter(String strCategory, String strInstance, String strCounter, long addValue) {
			m_parentService.GetCounter(strCategory, INSTANCE_TOTAL, strCounter).Add(addValue);
			m_parentService.GetCounter(strCategory, strInstance, strCounter).Add(addValue);
		}
	}
}
