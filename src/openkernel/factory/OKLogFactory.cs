/*
 * Creates log service objects by loading a fixed class from a named assembly, either through
 * dynamic discovery or through the AOKFactory base. The context overload locks on the factory
 * type, gets or creates the log component, and obtains the PMB service for the same context, which
 * it passes as the only creation argument. The application-name overload and the disabled overload
 * use no context or base call: they load the class, then call an initialisation method by
 * reflection. That method is either the inherited INIT_METHOD_NAME with the name and flag, or a
 * parameterless one. All three rethrow failures through XPException.GetInstance.
 */
using System;

using com.dalrilia.openfoundation.reflect;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.util;


namespace com.dalrilia.openkernel.factory {

	public class OKLogFactory : AOKFactory {
		private static readonly String ASSEMBLY_CONTAINING_CLASS = "openlog-framework";
		private static readonly System.Type CLASS_TYPE_FOR_CACHING = typeof(IOKLogService);
		/// <summary>
		/// Public, so code outside this class can name the log component type.
		/// </summary>
		public static readonly String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/openlog";
		
		private const String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.log.impl.OKLogService";

		/// <summary>
		/// Must match a parameterless method on the loaded class; getDisabledInstance invokes it by
		/// name through reflection.
		/// </summary>
		private const String DO_NOTHING_INIT_METHOD_NAME = "initAsDoNothing";

		private OKLogFactory() {
		}

		public static IOKLogService getInstance(IOKContext icmContext) {
			try {
				if (icmContext == null)
					throw new OKInvalidParamException("OKLogFactory.getInstance: icmContext was null.");

				lock (typeof(OKLogFactory)) {

					IOKComponent component = GetOrCreateComponent(icmContext, COMPONENT_TYPE);
					// The PMB service is requested while this lock is held, so OKPmbFactory's lock
					// is taken nested inside OKLogFactory's.
					IOKPmbService pmbService=  OKPmbFactory.getInstance(icmContext);
					Object[] args = { pmbService };

					return (IOKLogService) getInstance(component, CLASS_TYPE_FOR_CACHING, CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, args);
				}
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}		
		}

		/// <summary>
		/// Takes no lock and reads no cache of its own. After loading the class, it invokes
		/// INIT_METHOD_NAME with the application name and then the restriction flag, so the loaded
		/// class needs a method accepting those two arguments in that order.
		/// </summary>
		public static IOKLogService getInstance(String sAppName, bool bRestrictToThisMachine) {
			try {
				IOKLogService logService = null;
				try { logService = (IOKLogService)XPDynamicDiscovery.GetObject(CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS); }
				catch (Exception e) {
					// The console message carries the full text of the loading exception, while
					// the thrown OKFactoryException keeps only the names and holds the exception
					// as its inner cause.
					XPSystem.Out.WriteLine(XPFormat.Format("Error in OKLogFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.  Exception is: {2}", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, XPException.ExceptionToString(e) } ) );
					throw new OKFactoryException(XPFormat.Format("Error in OKLogFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS } ), e);
				}
				
				Object[] args = { sAppName, bRestrictToThisMachine };
				try { XPReflect.InvokeMethod(logService, INIT_METHOD_NAME, args ); }
				catch (XPNoSuchMethodException e) {
					// Argument types are described so the message shows which signature was looked
					// for, here a string and a bool.
					String argTypes = AOKFactory.DescribeTypes(args);
					XPSystem.Out.WriteLine(XPFormat.Format("Error in OKLogFactory.getInstance calling {0} method of {1} class with argument(s) of type {2}.  Exception is: {3}", new Object[] { INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, argTypes, XPException.ExceptionToString(e) } ) );
					throw new OKFactoryException(XPFormat.Format("Error in OKLogFactory.getInstance calling {0} method of {1} class with argument(s) of type {2}.", new Object[] { INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, argTypes } ), e);
				}
				catch (XPInvocationTargetException e) { 
					// An exception raised inside the init method itself is unwrapped to its cause,
					// which the outer catch then passes through XPException.GetInstance.
					throw e.GetCauseException();
				}
				
				return logService;
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}
		}


		// sets up a logger in the state where it can be used for first-time logging
		// this is different than 'getting instance' in that it hasn't been fully initialized yet
		// a good example is for our PTLogFactory object, which has to log error messages before 
		// the log factory is ready to log normally
		public static IOKLogService getDisabledInstance()
        {
			try {
				IOKLogService logService = null;
				try { logService = (IOKLogService)XPDynamicDiscovery.GetObject(CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS); }
				catch (Exception e) {
					XPSystem.Out.WriteLine(XPFormat.Format("Error in OKLogFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.  Exception is: {2}", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, XPException.ExceptionToString(e) } ) );
					throw new OKFactoryException(XPFormat.Format("Error in OKLogFactory.getInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.", new Object[] { CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS } ), e);
				}
				
				// No arguments are passed, so the error message below says "with no arguments"
				// instead of listing types through DescribeTypes.
				try { XPReflect.InvokeMethod(logService, DO_NOTHING_INIT_METHOD_NAME); }
				catch (XPNoSuchMethodException e) {
					XPSystem.Out.WriteLine(XPFormat.Format("Error in OKLogFactory.getDisabledInstance calling {0} method of {1} class with no arguments.  Exception is: {2}", new Object[] { DO_NOTHING_INIT_METHOD_NAME, CLASS_NAME_TO_CREATE, XPException.ExceptionToString(e) } ) );
					throw new OKFactoryException(XPFormat.Format("Error in OKLogFactory.getInstance calling {0} method of {1} class with no arguments.", new Object[] { DO_NOTHING_INIT_METHOD_NAME, CLASS_NAME_TO_CREATE } ), e);
				}
				catch (XPInvocationTargetException e) { 
					throw e.GetCauseException();
				}
				
				return logService;
			}
			catch (Exception e) {
				throw XPException.GetInstance(e);
			}
		}


	}
}
