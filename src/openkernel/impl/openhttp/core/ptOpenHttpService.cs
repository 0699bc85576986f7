using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation;
using System;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.impl.openhttp.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.interfaces;
using com.dalrilia.openkernel.impl.openhttp.core.network;
namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// PTOpenHttpService - Implementation of components and interfaces for the Http Client stack. 
	/// This class is used to create and destroy all Http client interfaces, components and objects.
	/// This class is only used by the "OpenHTTP" component factory to create components, and is not
	/// available externally.
	/// </summary>
	public class PTOpenHttpService : IOKHttpService 
	{
		/// <summary>
		/// Every setting whose name starts with this prefix is read, so several numbered settings
		/// can each add addresses.
		/// </summary>
		private const String CACHE_OVERRIDE_SETTING_NAME_PREFIX = "openhttp:CacheOverrideIPs";

		private XPHashtable m_htStatics = new XPHashtable();
		private XPHashtable m_htLoggers = new XPHashtable();
		private XPHashtable m_htCounters = new XPHashtable();
		private XPHashtable m_htCategoryInstances = new XPHashtable();
		private XPHashtable m_htHostOverride = new XPHashtable();

		/// <summary>
		/// The logger object associated with this service.
		/// </summary>
		private IOKLogger Logger = null;

		private IOKLogService m_logService = null;
		private IOKComponent m_configComponent = null;
		private IOKCachingService m_cacheService = null;
		private IOKCounterSystem m_counterService = null;
		private PTHttpConfig m_httpConfig = null;


		private PTProxyServer m_proxyGlobal = null;
		

		/// <summary>
		///  This constructor is internal, and should not be used externally.
		/// </summary>
		public PTOpenHttpService(){}

		/// <summary>
		/// This method is internal, and should not be called external to this package.
		/// </summary>
		public virtual void init(IOKComponent configComponent, IOKLogService logService, IOKCounterSystem countersService, IOKCachingService cacheService){
			m_logService = logService;
			m_configComponent = configComponent;
			m_counterService = countersService;
			m_cacheService = cacheService;

			// Initialize all log components
			try {
				// These calls register the log components ahead of GetCachedLogger. A failure is
				// ignored, and GetCachedLogger then returns null for a bad name.
				m_logService.GetComponent("OpenKernel.OpenHttp.Core");
				m_logService.GetComponent("OpenKernel.OpenHttp.Network");
				m_logService.GetComponent("OpenKernel.OpenHttp.Plugins");
			} catch (Exception) {
			}
			Logger = GetCachedLogger("OpenKernel.OpenHttp.Core", this.GetType());
			// The config object must exist before the cache size and proxy settings are read
			// further down.
			m_httpConfig = new PTHttpConfig(this);
			// Set up delegation objects:
			SetGlobalVar("CHARSET_CONVERTER", new PTCharsetConverter(this));
			PTSelectorFactory factory = new PTSelectorFactory(this);
			factory.Start();
			SetGlobalVar("SELECTOR_FACTORY", factory);
			IOKIPLoadBalancer basicLoadBalancer = new OKIPLoadBalancer(this);
			SetGlobalVar("IP_LOADBALANCER", basicLoadBalancer);
			// The override table is filled before it is published and before the DNS resolver that
			// reads it is created.
			ProcessConfigData(configComponent,m_htHostOverride);
			SetGlobalVar("CACHE_OVERRIDE", m_htHostOverride);
            // The resolver shares the same load balancer stored under "IP_LOADBALANCER".
            SetGlobalVar("DNS_RESOLVER", new PTDNSResolver(this, basicLoadBalancer));

			SetGlobalVar("HTTP_CACHE", new PTHttpCache(this,m_cacheService.CreateCache(10000,m_httpConfig.HttpCacheSize(),"HTTP_CACHE")));

			// This must run last: building the proxy resolves its host through the DNS_RESOLVER
			// registered above. Any failure leaves sessions with no proxy.
			m_proxyGlobal = GetConfiguredProxyServer();

		}

		/// <summary>
        /// Adds the addresses listed in the cache override settings to the table.
        /// </summary>
        /// <param name="component">The configuration component to read</param>
        /// <param name="table">The table receiving the addresses</param>
		private void ProcessConfigData(IOKComponent component,XPHashtable table) {
			IOKSetting[] oSettings = component.querySettings();
			if (null == oSettings) {
				return;
			}
			PTDNS syncResolver = new PTDNS(this);
			for (int i=0;i<oSettings.Length;i++) {
                String strSettingName = oSettings[i].getName();
                if (XPStringUtility.StartsWith(strSettingName, CACHE_OVERRIDE_SETTING_NAME_PREFIX)) 
                {
					String strValue = oSettings[i].getStringValue();
					// Each token contributes exactly one address, which is stored as a key in the
					// table with the value true.
					OKIPAddress[] addrs = PTHttpUtils.ConfigStringToIPAddressesSubst(strValue,syncResolver);
					for (int j=0;j<addrs.Length;j++) {
						table.PutElement(addrs[j],true);
					}
				}
			}
		}

		/// <summary>
		/// GetConfig - Get the component from which this PTOpenHttpService was
		/// initialized.
		/// </summary>
		/// <returns>The component from which this PTOpenHttpService was initialized</returns>
		public virtual IOKComponent GetConfig(){
			return m_configComponent;
		}

		/// <summary>
		/// Get the Http configuration object
		/// </summary>
		/// <returns>the Http configuration object</returns>
		public virtual PTHttpConfig GetHttpConfig() 
		{
			return m_httpConfig;
		}

		/// <summary>
		/// Get the Character Set Converter
		/// </summary>
		/// <returns>the converter</returns>
		public virtual PTCharsetConverter GetCharsetConverter() 
		{
            return (PTCharsetConverter)GetGlobalVar("CHARSET_CONVERTER");
        }

        /// <summary>
        /// Normally used by NOL classes, this method returns a logger for a given class and component.
        /// </summary>
        /// <param name="strComponentName">The log component name (from the config file)</param>
        /// <param name="classObject">The class where the logging call is to occur</param>
        /// <returns>A log object with the desired component and class specified</returns>
		public virtual IOKLogger GetCachedLogger(String strComponentName, Type classObject) 
		{
			// Returns null when the component name is not valid for the log service.
			IOKLogger oRetLogger=null;
			try {
				IOKLogComponent oComponent = m_logService.GetComponent(strComponentName);
				oRetLogger = m_logService.GetLogger(oComponent,classObject);
			} catch (OKLogInvalidNameException) {}
			return oRetLogger;
		}

		public virtual bool RegisterWithCounterSystem(String strCategory, String strInstance)
		{
			// Because bRaw is constant false, this method always returns false and registers
			// nothing.
			bool bRaw = false;
			if (bRaw) {
				String strName = strCategory + "__" + strInstance;
				IOKCounterCategoryInstance category = (IOKCounterCategoryInstance) m_htCategoryInstances.GetElement(strName);
				if (null == category) {
					lock (m_htCategoryInstances) {
						category = (IOKCounterCategoryInstance) m_htCategoryInstances.GetElement(strName);
						if (null == category) 
						{
							
							if (XPStringUtility.Compare(strCategory,"OpenHTTP: Low-Level Network Counter") == 0) 
							{
								//Counters of this level are not published in this version.
							}
							else if (XPStringUtility.Compare(strCategory,"OpenHTTP: Http-Level statistics")== 0) 
							{
								//This change prevents service from registering.									
							}
							else 
							{
								return false;
							}
							m_htCategoryInstances.PutElement(strName,category);
							return true;
						}
					}
				}
			}
			return false;
		}

		public virtual IOKCounterSystem GetAssociatedCounterSystem() 
		{
			return m_counterService;
		}

		public virtual PTLongCounter GetCounter(String strCatName, String strInstanceName, String strCounterName)
		{
			// Counters are keyed by category, instance and name joined with "__". The second
			// lookup inside the lock keeps two threads from creating the same counter.
			String strLongCounterName = strCatName + "__" + strInstanceName + "__" + strCounterName;
			PTLongCounter longCounter = (PTLongCounter) m_htCounters.GetElement(strLongCounterName);
			if (null == longCounter) {
				lock (m_htCounters) {
					longCounter = (PTLongCounter) m_htCounters.GetElement(strLongCounterName);
					if (null == longCounter) {
						longCounter = new PTLongCounter (strLongCounterName);
						m_htCounters.PutElement(strLongCounterName, longCounter);
					}
				}
			}
			RegisterWithCounterSystem(strCatName, strInstanceName);
			return longCounter;
		}

		/**
		 * Returns a value known to all objects constructed by this service.
		 */
		public virtual Object GetGlobalVar(String strName){
			return m_htStatics.GetElement(strName);
		}

		/**
		 * Stores a value that will be available to all objects constructed
		 * by this service.
		 */
		public virtual void SetGlobalVar(String strName, Object objValue){
			m_htStatics.PutElement(strName,objValue);
		}

		/**
		 * Creates a "representation" of a HTTP user agent (a Http session)
		 */
		public virtual IOKHttpSession CreateHttpSession(){
			// Every new session starts with the proxy configured at init, which may be null.
			IOKHttpSession httpSession = new PTHttpSession(this);
			httpSession.SetProxyServer(m_proxyGlobal);
			return httpSession;
		}

		/**
		 * Creates a URL object.
		 * The default implementation of this function returns a PTUrl object.
		 */
		public virtual IOKUrl CreateUrl(String strUrl){
			return new PTUrl(this,strUrl);
		}

		/**
		 * Resolves a URL from a partial path.
		 */
		public virtual IOKUrl CreateUrl(String strBasePath, String strRelativePath){
			return PTUrl.ResolveUrl(this,strBasePath, strRelativePath);
		}

		/**
		 * Create an empty IOKProxyServer object.
		 */
		public virtual IOKProxyServer CreateProxyServer(){
			return new PTProxyServer(this);
		}

		/**
		 * Create an empty IOKRedirectSpace object.
		 */
		public virtual IOKRedirectSpace CreateRedirectSpace(){
			return new PTHttpRedirectSpace(this);
		}

		/**
		 * Wait on a IXPCollection of IOKHttpRequest objects for a specified 
		 * number of milliseconds, returning after all requests have been
		 * completed, or the timeout has expired.
		 *
		 */
		public virtual void WaitForRequests(IXPCollection requests, int iTimeout){
			PTHttpRequest.WaitForMultiple(Logger, requests, iTimeout);
		}
		
		/// <summary>
		/// Get a IOKRequestWaiter object.  This method is used internally.  It isn't expected that this method
		/// would be called by external callers.
		/// </summary>
		/// <returns>a IOKRequestWaiter object</returns>
		public virtual IOKRequestWaiter GetWaiterObject() {
			return (IOKRequestWaiter) new PTRequestWaiter(this);
		}

		/// <summary>
		/// Read the config and return a proxy server object.
		/// </summary>
		/// <returns>A proxy server, or null if none is used.</returns>
		private PTProxyServer GetConfiguredProxyServer()
		{
			PTProxyServer httpProxyServer = null;
			String strProxyURL = m_httpConfig.HttpProxyURL();
			if (null == strProxyURL || strProxyURL.Length < 1)
				return null;

			try {
                httpProxyServer = new PTProxyServer(this);
				// This blocks for up to 5000 ms while the proxy host resolves, and throws if it
				// does not. The catch below then yields null.
				httpProxyServer.SetProxyServer(new PTUrl(this, strProxyURL),5000);
                httpProxyServer.SetBypassProxyServerForLocalAddress(m_httpConfig.HttpProxyBypassLocal());
                String strExemptions = m_httpConfig.HttpProxyBypassAddresses();
                if (null != strExemptions) {
                    httpProxyServer.SetLocalAddresses(strExemptions);
                }
                String strProxyUserName = m_httpConfig.HttpProxyUsername();
                String strProxyUserPassword = m_httpConfig.HttpProxyPassword();
                httpProxyServer.SetProxyLoginName(strProxyUserName);
                httpProxyServer.SetProxyLoginPassword(strProxyUserPassword);
            } catch (Exception e) {
                Logger.Warn(e, "Error setting up proxy server.");
                return null;
            }
            return httpProxyServer;
		}
	}
} // namespace com.dalrilia.openkernel.impl.openhttp.core
