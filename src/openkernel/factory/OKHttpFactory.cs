/*
 * Builds an HTTP service object through the shared AOKFactory base, handing it a log service, a
 * counter system and a caching service. The public context overload and the parameterless overload
 * both end in the private four-argument overload. That overload fills each null dependency from
 * its own factory for the same context, then takes the class lock only around the final base-class
 * creation call. The parameterless overload first makes an empty configuration context and runs
 * GetOrCreateComponent on it for the HTTP component type.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.openkernel.factory {
    /// <summary>
    /// The OKHttpFactory creates object of HttpService.
    /// </summary>
	public class OKHttpFactory: AOKFactory  {
		private static readonly String ASSEMBLY_CONTAINING_CLASS = "openhttp";
		private static readonly System.Type CLASS_TYPE_FOR_CACHING = typeof(IOKHttpService);
		private static readonly String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/openhttp";
				/**
		 * The class that should be instantiated, which implements IOKHttpService
		 */
		private const String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.impl.openhttp.core.PTOpenHttpService";
		 

		private OKHttpFactory() {
		}

		public static IOKHttpService getInstance(IOKContext icmContext) {
			try {			
				return getInstance(icmContext,null,null,null);
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}

		/// <summary>
		/// Dependencies are fetched before this class's lock is taken, so each factory's own lock
		/// is taken and released without OKHttpFactory's lock held. The component is read with
		/// getComponentByType, not GetOrCreateComponent.
		/// </summary>
		private static IOKHttpService getInstance(IOKContext icmContext, IOKLogService myLog, IOKCounterSystem myCounters, IOKCachingService myCache) {
			try {
				if (icmContext == null)
					throw new OKInvalidParamException("OKHttpFactory.getInstance: icmContext was null.");
				IOKComponent component = icmContext.getComponentByType(COMPONENT_TYPE);
			
				
				myLog = (myLog == null) ? OKLogFactory.getInstance(icmContext) : myLog;
				// OKCounterFactory.getInstance for a context itself asks OKLogFactory for a log
				// service from the same context.
				myCounters = (myCounters == null) ? OKCounterFactory.getInstance(icmContext): myCounters;
				myCache = (myCache == null)? OKCacheFactory.getInstance(icmContext) : myCache;
				
				
				lock (typeof(OKHttpFactory))
				{
					Object[] args = {myLog, myCounters, myCache};
					return (IOKHttpService)getInstance(component, CLASS_TYPE_FOR_CACHING, CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, args);				
				}
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}

				/// <summary>
                /// Creates an instance of a Configator (IOKHttpService).  
                /// It doesnt take xml file.
                /// </summary>
				public static IOKHttpService getInstance()
                {
					try {
						IOKContext icmContext = OKConfigFactory.createEmptyInstance("HTTP Config");
						// The returned component is not kept; the inner overload reads the
						// component by type from this same context.
						IOKComponent component = GetOrCreateComponent(icmContext, COMPONENT_TYPE);

                        return getInstance(icmContext, null,null,null);
					}
					catch (Exception e) {
						throw XPException.GetInstance(e);
					}		
				}

	}
}
