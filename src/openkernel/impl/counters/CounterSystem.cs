/*
 * Keeps the counter registry and fans its events out to adaptors. One of two init paths records
 * which path ran, sets the location and service name and builds the logger, then creates the
 * repository, adds native adaptors and initializes each adaptor in the list. Registering a counter
 * needs a category instance: the counter gets an object name, is cataloged, and every adaptor
 * hears of its category and then of the counter before it joins its instance and is flagged
 * registered. registerAdapter skips duplicates, and registerObject forwards objects to the
 * adaptors except on .NET, where it throws.
 */
using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.impl.counters.adaptor;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.counters
{
	public class CounterSystem : IOKCounterSystem
	{
		
		/// <summary>
		/// Adaptors that receive notifications; within this class only registerAdapter adds to it,
		/// and it never holds the same adaptor twice.
		/// </summary>
		private IXPList m_adaptors = new XPArrayList();
		
		private IOKLogService m_loggerService;
		private IOKLogger m_logger;
		
		/// <summary>
		/// Set by the configuration-component init; together with bAlaCarteConfig it tells callers
		/// which init path ran.
		/// </summary>
		private bool bOpenConfigConfig = false;
		private bool bAlaCarteConfig = false;
		
		private OCSystemRepository m_repo;
		
		private object m_lock_adaptor = new System.Object();
		
		
	    /// <summary>
	    /// The ala carte init forces this to true; the configuration init reads it with a default
	    /// of true.
	    /// </summary>
	    private bool bJMXEnabled;
		
		public virtual void init(IOKLogService loggerService, System.String locationName, System.String serviceName)
		{
			bAlaCarteConfig = true;
			// The logger is set up before the name check so that the error below can be logged.
			setupLogger(loggerService);

			m_location = locationName;
			m_service = serviceName;
			
			// Throws only when both names are empty strings; one non-empty name is enough, so
			// location empty with service orders passes.
			if (!(m_service != "" || m_location != ""))
			{
				m_logger.Error("In OpenCounter ala carte configuration, either LocationName or ServiceName required");
				throw new OKCountersException("At least one of 'LocationName' or 'ServiceName' required");
			}
			
			bJMXEnabled = true;
			doInit();
		} 

		public virtual void init(IOKComponent configComponent, System.String currConfigContextName, IOKLogService openLogService)
		{
			bOpenConfigConfig = true;
			
            // Missing settings fall back to empty strings, and unlike the other init no check
            // demands either name.
            m_location    = configComponent.getSettingValue("opencounters:location", "");
            m_service = configComponent.getSettingValue("opencounters:service-name", "");
            bJMXEnabled = configComponent.getSettingValue("opencounters:jmx-enabled", true);
			setupLogger(openLogService);
			
			doInit();
		}//init

		private void  setupLogger(IOKLogService openLogService)
		{
			m_loggerService = openLogService;
			m_logger = m_loggerService.GetLogger(m_loggerService.GetComponent("OpenKernel.Counters"), this.GetType());
		}

		private void  doInit()
		{
			// The repository must exist before any counter registers, since registerCounter
			// catalogs into it.
			m_repo = new OCSystemRepository(this);
			RegisterNativeAdaptors.addAllAdaptors(this);
			initAdapters();
		}//doInit
		
		private void  initAdapters()
		{
			for (int i = 0; i < m_adaptors.GetSize(); i++)
			{
				System.Object ad = null;
				
				// A failing adaptor is logged and skipped so the rest still get init; null entries
				// and objects that are not adaptors are passed over.
				try
				{
					ad = m_adaptors.GetElement(i);
					if(ad != null && ad is IOKCounterAdaptor)
					{
						((IOKCounterAdaptor) ad).init(this);
					}
				}
				catch (System.Exception e)
				{
					m_logger.Error(e, "init() - could not initialize open counter adapter");
				}
			}
		}
		
		public virtual void  registerCounter(IOKIntegerCounter counter)
		{
			// Every counter overload funnels here; a counter not derived from OKIntegerCounter
			// fails this cast with InvalidCastException.
			OKIntegerCounter c = (OKIntegerCounter) counter;
			
			if (c.getCategoryInstance() == null)
			{
				throw new OKCountersException("Registration requires counter category instance");
			}
			
			// The object name is set before adaptors hear of the counter, and the counter is
			// attached to its instance and flagged registered only after every adaptor was told,
			// so an adaptor exception leaves it unattached and unregistered.
			c.setObjectName(CounterUtils.makeCounterObjectName(this, c));
			registerCategory(c);
			notifyAdaptorsCounterAdded(c);
			OKCounterCategoryInstance instance = ((OKCounterCategoryInstance) c.getCategoryInstance());
			instance.addCounter(c);
			
			c.setIsRegistered();
		}
		
		
		public virtual  void  registerAdapter(IOKCounterAdaptor adaptor)
		{
			lock (m_lock_adaptor)
			{
				if (!m_adaptors.Contains(adaptor))
				{
					m_adaptors.Add(adaptor);
				}
			}
		}
		
		private void  registerCategory(OKIntegerCounter ctr)
		{
			m_repo.catalogCounterAndCategoryInfo(ctr);
			notifyAdaptorsCategoryAdded(ctr);
		}
		
		private void  notifyAdaptorsCategoryAdded(OKIntegerCounter ctr)
		{
			lock (this)
			{
				IXPEnumerator enumerator = m_adaptors.GetEnumerator();
				while (enumerator.MoveNext())
				{
					IOKCounterAdaptor adaptor = (IOKCounterAdaptor) enumerator.GetCurrent();
					adaptor.notificationCategoryAdded(ctr);
				}
			}
		}
		
		private void  notifyAdaptorsCounterAdded(OKIntegerCounter counter)
		{
			IXPEnumerator enumerator = m_adaptors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IOKCounterAdaptor adaptor = (IOKCounterAdaptor) enumerator.GetCurrent();
				adaptor.notificationCounterAdded(counter);
			}
		}

		private void  notifyJMXAdaptorsObjectAdded(System.Object implementation, System.Type mbeanInterface, System.String[] props)
		{
			IXPEnumerator enumerator = m_adaptors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IOKCounterAdaptor adaptor = (IOKCounterAdaptor) enumerator.GetCurrent();
				adaptor.notificationObjectAdded(implementation, mbeanInterface, props);
			}
		}

		public virtual void  registerCounter(IOKFloatCounter counter)
		{
			registerCounter(((OKIntegerCounter) counter));
		}
		public virtual void  registerCounter(IOKRateCounter counter)
		{
			registerCounter(((OKIntegerCounter)counter));
		}
		public virtual void  registerCounter(IOKElapsedTimeCounter counter)
		{
			registerCounter(((OKIntegerCounter)counter));
		}
		
		/// <summary>
		/// On .NET this throws; elsewhere each adaptor's notificationObjectAdded receives the
		/// arguments unchanged.
		/// </summary>
		public virtual void  registerObject(System.Object implementation, System.Type mbeanInterface, System.String[] props)
		{
            if (XPSystem.IsRunningInDotNet())
            {
                throw new OKNotImplementedException("registerObject() not supported in .Net");
            }

			notifyJMXAdaptorsObjectAdded(implementation, mbeanInterface, props);
		}
		
		public virtual IOKLogService getLoggerService()
		{
			return m_loggerService;
		}
		public virtual IOKLogger getLogger()
		{
			return m_logger;
		}
		
		public virtual void  setServiceName(System.String serviceName)
		{
			m_service = serviceName;
		}
		public virtual System.String getServiceName()
		{
			return m_service;
		}
		public virtual void  setLocation(System.String location)
		{
			m_location = location;
		}
		public virtual System.String getLocation()
		{
			return m_location;
		}
		public virtual bool getIsOpenConfigConfig()
		{
			return bOpenConfigConfig;
		}
		public virtual bool getIsAlaCarteConfig()
		{
			return bAlaCarteConfig;
		}
		
		private System.String m_service;
		private System.String m_location;
        public virtual bool isJMXEnabled()
        {
            return bJMXEnabled;
        }
	}
}
