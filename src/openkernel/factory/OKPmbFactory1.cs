/*
 * Provides PMB objects of a second implementation class, from the same assembly and under the same
 * component type as OKPmbFactory, typed to IOKPmb rather than IOKPmbService. The context overload
 * gets or creates the component and hands it to the AOKFactory base with no arguments. The
 * parameterless overload loads the class by dynamic discovery and calls INIT_METHOD_NAME on it
 * with no arguments. Both lock on the OKPmbFactory type, so their calls are serialized with those
 * of OKPmbFactory as well.
 */
using System;

using com.dalrilia.openfoundation.reflect;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.openkernel.factory {
	public class OKPmbFactory1: AOKFactory {
		private static readonly String ASSEMBLY_CONTAINING_CLASS = "pmb";
		private const String CLASS_NAME_TO_CREATE = "com.dalrilia.pmb.impl.OKPmb";
		private static readonly System.Type CLASS_TYPE_FOR_CACHING = typeof(IOKPmb);
		/// <summary>
		/// Same component type string as OKPmbFactory, so both factories look up the same component
		/// type within a context.
		/// </summary>
		private static readonly String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/pmb";


        /// <summary>
        /// The OKPMBFactory create.
        /// </summary>
		private OKPmbFactory1() {
            return;
		}


        /// <summary>
        /// Returns the specified IOKPMB.
        /// </summary>
        /// <param name="icmContext">The icmContext as an input.</param>
        /// <returns>Return IOKPMB Object.</returns>
		public static IOKPmb getInstance(IOKContext icmContext) {
			try {
				if (icmContext == null)
					throw new OKInvalidParamException("OKPmbFactory.getInstance: icmContext was null.");

				lock (typeof(OKPmbFactory)) {
					IOKComponent component = GetOrCreateComponent(icmContext, COMPONENT_TYPE);
					// The base call receives IOKPmb as the caching type and this class name, both
					// of which differ from OKPmbFactory's, even though the component type is the
					// same.
					return (IOKPmb)getInstance(component, CLASS_TYPE_FOR_CACHING, CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, null);
				}
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}


        /// <summary>
        /// Returns the specified IOKPmb.
        /// </summary>
        /// <returns>Return IOKPMB Object.</returns>
		public static IOKPmb getInstance()
        {
			try {
				lock (typeof(OKPmbFactory)) {
					IOKPmb pmb = null;
					try { pmb = (IOKPmb)XPDynamicDiscovery.GetObject(CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS); }
					catch (Exception e) {
						XPSystem.Out.WriteLine(XPFormat.Format("Error in OKPmbFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.  Exception is: {2}", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, XPException.ExceptionToString(e) } ) );
						throw new OKFactoryException(XPFormat.Format("Error in OKPmbFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS } ), e);
					}
					
					// Used only to describe argument types in the error message; InvokeMethod is
					// called without it.
					Object[] args = { };
					try { XPReflect.InvokeMethod(pmb, INIT_METHOD_NAME); }
					catch (XPNoSuchMethodException e) {
						String argTypes = AOKFactory.DescribeTypes(args);
						XPSystem.Out.WriteLine(XPFormat.Format("Error in OKPmbFactory.getInstance calling {0} method of {1} class with argument(s) of type {2}.  Exception is: {3}", new Object[] { INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, argTypes, XPException.ExceptionToString(e) } ) );
						throw new OKFactoryException(XPFormat.Format("Error in OKPmbFactory.getInstance calling {0} method of {1} class with argument(s) of type {2}.", new Object[] { INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, argTypes } ), e);
					}
					catch (XPInvocationTargetException e) { 
						// Exceptions raised by the init method itself are unwrapped to their cause
						// before the outer catch rethrows them.
						throw e.GetCauseException();
					}
					
					return pmb;
				}
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}
	}
}
