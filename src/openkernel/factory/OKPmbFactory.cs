/*
 * Provides PMB service objects in two ways. The context overload locks on the factory type, gets
 * or creates the PMB component in the given context, and asks the AOKFactory base to build the
 * service with a null argument array. The parameterless overload, under the same lock, loads the
 * class by name from the assembly through dynamic discovery and invokes INIT_METHOD_NAME on it
 * with no arguments. When loading fails or the method is missing, it prints a detailed message and
 * throws OKFactoryException. Both overloads pass any exception through XPException.GetInstance
 * before it leaves.
 */
using System;

using com.dalrilia.openfoundation.reflect;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.openkernel.factory {
    /// <summary>
    /// The defualt factory to create PMB Service Provider.
    /// </summary>
	public class OKPmbFactory: AOKFactory {
		private static readonly String ASSEMBLY_CONTAINING_CLASS = "pmb";
        private const String CLASS_NAME_TO_CREATE = "com.dalrilia.pmb.PmbService";
		private static readonly System.Type CLASS_TYPE_FOR_CACHING = typeof(IOKPmbService);
		private static readonly String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/pmb";


        /// <summary>
        /// The OKPmbFactory cretor.
        /// </summary>
		private OKPmbFactory() {
            
		}


        /// <summary>
        /// Get the instance of IOKPmbService with icmContext as a paramater.
        /// </summary>
        /// <param name="icmContext">The icmContext.</param>
        /// <returns>Returns IOKPmbSevice Object.</returns>
		public static IOKPmbService getInstance(IOKContext icmContext) {
			try {
				if (icmContext == null)
					throw new OKInvalidParamException("OKPmbFactory.getInstance: icmContext was null.");

				lock (typeof(OKPmbFactory)) {
					IOKComponent component = GetOrCreateComponent(icmContext, COMPONENT_TYPE);
                    // No other service is passed in here, unlike the log factory, which takes this
                    // PMB service as its single argument.
                    return (IOKPmbService)getInstance(component, CLASS_TYPE_FOR_CACHING, CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, null);
				}
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}


        /// <summary>
        /// Get the instance of IOKPmbServce
        /// </summary>
        /// <returns>Returns IOKPmbService Object.</returns>
		public static IOKPmbService getInstance()
        {
			try {
				// Same lock as the context overload. OKPmbFactory1 also locks this type, so calls
				// to either overload here and to OKPmbFactory1 run one at a time.
				lock (typeof(OKPmbFactory)) {
					IOKPmbService pmbService = null;
					try { pmbService = (IOKPmbService)XPDynamicDiscovery.GetObject(CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS); }
					catch (Exception e) {
						XPSystem.Out.WriteLine(XPFormat.Format("Error in OKPmbFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.  Exception is: {2}", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, XPException.ExceptionToString(e) } ) );
						throw new OKFactoryException(XPFormat.Format("Error in OKPmbFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS } ), e);
					}
					
					// This empty array is used only by DescribeTypes to build the error text;
					// InvokeMethod itself is called without it.
					Object[] args = { };
					try { XPReflect.InvokeMethod(pmbService, INIT_METHOD_NAME); }
					catch (XPNoSuchMethodException e) {
						String argTypes = AOKFactory.DescribeTypes(args);
						XPSystem.Out.WriteLine(XPFormat.Format("Error in OKPmbFactory.getInstance calling {0} method of {1} class with argument(s) of type {2}.  Exception is: {3}", new Object[] { INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, argTypes, XPException.ExceptionToString(e) } ) );
						throw new OKFactoryException(XPFormat.Format("Error in OKPmbFactory.getInstance calling {0} method of {1} class with argument(s) of type {2}.", new Object[] { INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, argTypes } ), e);
					}
					catch (XPInvocationTargetException e) { 
						// An exception thrown inside the init method is unwrapped to its cause and
						// then handed to the outer catch.
						throw e.GetCauseException();
					}
					
					return pmbService;
				}

			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}
	}
}
