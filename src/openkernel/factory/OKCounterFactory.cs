using System;
using System.Resources;

using com.dalrilia.openfoundation.reflect;
using com.dalrilia.openfoundation.util;

using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.openkernel.factory {
    /// <summary>
    /// This is factory to create a counters.
    /// </summary>
	public class OKCounterFactory : AOKFactory {

        /// <summary>
        /// The string that holds class name.
        /// </summary>
		private const String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.impl.counters.CounterSystem";
        /// <summary>
        /// Cache of counter systems built by the location/service overloads, keyed by location
        /// followed by service name. It is static, so entries live for the whole process and are
        /// never removed here.
        /// </summary>
        private static XPHashtable m_xphOpenCounterMap = new XPHashtable();
		private static readonly String ASSEMBLY_CONTAINING_CLASS = "opencounters";
		private static readonly System.Type CLASS_TYPE_FOR_CACHING = typeof(IOKCounterSystem);
		private static readonly String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/opencounters";

		/**
		 * Return the instance of the cound to read counters from a given icm config context.
		 * The icm config context may be a local file, or a remote service, depending upon whether
		 * the config context contains a local or remote component
		 */
		public static IOKCounterSystem getInstance(IOKContext icmContext) {
			try {
				if (icmContext == null)
					throw new OKInvalidParamException("OpenCountersFactory.getInstance: icmContext was null.");

				// Component lookup and instance creation happen under one class lock. The base
				// getInstance caches by CLASS_TYPE_FOR_CACHING on the component.
				lock (typeof(OKCounterFactory)) {
					IOKComponent component = GetOrCreateComponent(icmContext, COMPONENT_TYPE);
					// The counter system takes the context name and that context's log service, so
					// the log factory must be able to work for the same context.
					Object[] args = { icmContext.getName(), OKLogFactory.getInstance(icmContext) };
					return (IOKCounterSystem) getInstance(component, CLASS_TYPE_FOR_CACHING, CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, args);
				}
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}
        /// <summary>
        /// Gets the instance with the specified string location and string service name.
        /// </summary>
        /// <param name="sLocation">The string location.</param>
        /// <param name="sServiceName">The string service name.</param>
        /// <returns>Returns IOKCounterSystem Object.</returns>
		public static IOKCounterSystem getInstance(String sLocation, String sServiceName) {
			return getInstance(sLocation, sServiceName, true);
		}

        /// <summary>
        /// Gets the instance with the specified parameters.
        /// </summary>
        /// <param name="sLocation">The string location.</param>
        /// <param name="sServiceName">The string service name.</param>
        /// <param name="bRestrictToLocalhost">The restric localhost bool flag.</param>
        /// <returns>Returns IOKCounterSystem Object.</returns>
		public static IOKCounterSystem getInstance(String sLocation, String sServiceName, bool bRestrictToLocalhost) {
			return getInstance(sLocation, sServiceName, sServiceName, bRestrictToLocalhost);
		}

        /// <summary>
        /// Gets the instance with the specified parameters.
        /// </summary>
        /// <param name="sLocation">The string location.</param>
        /// <param name="sServiceName">The string service name.</param>
        /// <param name="sOpenLogAppName">The string open log appliation name.</param>
        /// <param name="bRestrictToLocalhost">The restric localhost bool flag.</param>
        /// <returns>Returns IOKCounterSystem Object.</returns>
        public static IOKCounterSystem getInstance(String sLocation, String sServiceName, String sOpenLogAppName, bool bRestrictToLocalhost)
        {
			if(sLocation == null)
				sLocation = "";
			if(sServiceName == null)
				sServiceName = "";

			// A null location or service name has already been turned into an empty string, so
			// null and empty share one entry. Plain concatenation can also merge different pairs:
			// "ab"+"c" and "a"+"bc" both give the key "abc".
			String key = sLocation + sServiceName;
			// This first lookup runs outside the lock, so two threads can both miss the same key
			// and each build a counter system.
			IOKCounterSystem sys = getCachedInstance(key);
			if(sys != null) {
				return sys;
			}

			// The lock is the class type, the same one the context overload takes, so counter
			// creation through either path is serialized.
			lock(typeof(OKCounterFactory)) {
				try {
					// The cache is not checked again inside the lock, so a thread that waited here
					// still builds and stores its own instance, replacing the earlier entry.
					sys = null;
					try { sys = (IOKCounterSystem)XPDynamicDiscovery.GetObject(CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS); }
					catch (Exception e) {
						XPSystem.Out.WriteLine(XPFormat.Format("Error in OKLogFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.  Exception is: {2}", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, XPException.ExceptionToString(e) } ) );
						throw new OKFactoryException(XPFormat.Format("Error in OKLogFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS } ), e);
					}

					// The init arguments must be in this order (log service, location, service
					// name) to match the init method of the class that is loaded. The log service
					// is created fresh on every miss and is never cached.
					Object[] args = {OKLogFactory.getInstance(sOpenLogAppName, bRestrictToLocalhost), sLocation, sServiceName };
					// A missing init method with these argument types is reported as a factory
					// error that lists the types passed. An exception thrown inside init is
					// unwrapped and rethrown as its cause.
					try { XPReflect.InvokeMethod(sys, INIT_METHOD_NAME, args ); }
					catch (XPNoSuchMethodException e) {
						String argTypes = AOKFactory.DescribeTypes(args);
						XPSystem.Out.WriteLine(XPFormat.Format("Error in OKCounterFactory.getInstance calling {0} method of {1} class with argument(s) of type {2}.  Exception is: {3}", new Object[] { INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, argTypes, XPException.ExceptionToString(e) } ) );
						throw new OKFactoryException(XPFormat.Format("Error in OKCounterFactory.getInstance calling {0} method of {1} class with argument(s) of type {2}.", new Object[] { INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, argTypes } ), e);
					}
					catch (XPInvocationTargetException e) { 
						throw e.GetCauseException();
					}
					// The entry is stored only after init succeeds, so a failed build leaves
					// nothing in the cache.
					m_xphOpenCounterMap.PutElement(key, sys);

					return sys;
				}
				catch (Exception e) {
					throw XPException.GetInstance(e);
				}
			}

		}
        /// <summary>
        /// Gets the cached instance with the specified string key.
        /// </summary>
        /// <param name="sKey">The string key.</param>
        /// <returns>Returns IOKCounterSystem Object.</returns>
		private static IOKCounterSystem getCachedInstance(String sKey) {
			// Callers always pass a concatenated string, never null, so this guard only protects
			// direct calls.
			if(null == sKey) {
				throw new OKInvalidParamException("OKCounterFactory.getCachedInstance: sKey null.");
			}
			return (IOKCounterSystem)m_xphOpenCounterMap.GetElement(sKey);
		}
	}
}
