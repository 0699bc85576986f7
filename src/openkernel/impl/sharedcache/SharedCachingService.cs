/*
 * Acts as factory and service source for shared caches. init stores the log service and counter
 * system, takes the serializer from CacheMessageSerializer and builds a PMB message transport.
 * Each SharedCache created later pulls these back through the getters. init must run before
 * CreateCache, because the SharedCache constructor calls GetLogService and GetMessageTransport and
 * uses the results at once.
 */
using System;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.sharedcache;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache.serialization;
using com.dalrilia.openkernel.sharedcache.transport;
using com.dalrilia.openkernel.impl.sharedcache.serialization;
using com.dalrilia.openkernel.impl.sharedcache.transport;

namespace com.dalrilia.openkernel.impl.sharedcache
{	
	///<summary>
	/// OKSharedCache service.
	///</summary>
	public class SharedCachingService : IOKSharedCachingService

	{
		protected IOKLogService				m_logService;

		protected IOKCounterSystem m_counters;

		protected IOKSerializer		m_serializer;

		protected IOKMessageTransport		m_transport;

		/// <summary>
		/// Each call builds a new SharedCache, which joins the named group over this service's
		/// single transport.
		/// </summary>
		public virtual IOKSharedCache CreateCache(String groupName)
		{
			//The SharedCache will grab the appropriate components (and log the startup calls under
			//"OpenKernel.SharedCache"
			return new SharedCache(groupName, this);
		}

		public virtual void init(IOKComponent configComponent,IOKLogService logService, IOKCounterSystem counterInstance, IOKPmbService pmbInstance)
		{
			try
			{
				//currently unused component
				// initialize our various service references
				m_logService = logService;
				m_counters = counterInstance;
				m_serializer = CacheMessageSerializer.GetInstance();
				String appName = "SharedCacheApplication";
				// The transport is created with a fixed application name rather than one read from
				// configComponent.
				m_transport = new MessageTransportPmb(pmbInstance, m_logService, appName);
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		/// <summary>
		/// These getters return null if init has not run, since the fields start unset.
		/// </summary>
		public virtual IOKLogService GetLogService()
		{
			try
			{
				return m_logService;
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual IOKCounterSystem GetCounterSystem()
		{
			try
			{
				return m_counters;
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual IOKSerializer GetSerializer()
		{
			try
			{
				return m_serializer;
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}

		public virtual IOKMessageTransport GetMessageTransport()
		{
			try
			{
				return m_transport;
			}
			catch (Exception e)
			{
				throw(XPException.GetInstance(e));
			}
		}
    }
}
