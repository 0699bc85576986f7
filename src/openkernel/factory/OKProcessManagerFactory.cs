/*
 * Creates a process manager service through the AOKFactory base, passing it the log service for
 * the same context as its only argument. The context overload gets or creates the component under
 * COMPONENT_TYPE and builds the service while holding a lock on the OKCacheFactory type. The
 * parameterless overload makes a fresh empty context on every call and delegates to the context
 * overload.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.procman;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.openkernel.factory {
    /// <summary>
    /// The OKProcessManagerFactory create an instance of a process manager given an IOKContext
    /// </summary>
	public class OKProcessManagerFactory : AOKFactory {
        private OKProcessManagerFactory() {
		}

		private static readonly String ASSEMBLY_CONTAINING_CLASS = "openprocman";
        private const String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.impl.procman.OKProcessManagerService";
		private static readonly System.Type CLASS_TYPE_FOR_PROCMAN = typeof(IOKProcessManagerService);
		private static readonly String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/opencache";
	
		
		/**
		 * Create an instance of the process manager.
		 *  
		 * The icmContext is the application configuration to use.
		 */
		public static IOKProcessManagerService getInstance(IOKContext icmContext) {
			try {
				if (icmContext == null)
					throw new OKInvalidParamException("OKCacheFactory.getInstance: icmContext was null.");
				lock (typeof(OKCacheFactory)) {

					IOKComponent component = GetOrCreateComponent(icmContext, COMPONENT_TYPE);
					// The log service is fetched while the lock is held, so OKLogFactory's lock,
					// and through it OKPmbFactory's, nest inside this one.
					Object[] args = {
							OKLogFactory.getInstance(icmContext)};
							
					return (IOKProcessManagerService) getInstance(component, CLASS_TYPE_FOR_PROCMAN, CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, args);				
				}
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}
		
		public static IOKProcessManagerService getInstance()
        {
            try
            {
				IOKContext icmContext = OKConfigFactory.createEmptyInstance("ProcMan Config");
				return getInstance(icmContext);
            }
			catch (Exception e) {
				// Exceptions from the delegated call have already passed through
				// XPException.GetInstance once and pass through it again here.
				throw XPException.GetInstance(e);
			}		
		}
		
	}
}
