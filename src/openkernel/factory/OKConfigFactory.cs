using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.reflect;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.config;

namespace com.dalrilia.openkernel.factory
{
	///<summary>OKConfigFactory is an OKFactory for instantiating an IOKContext.
	///Since a context is not supposed to be shared, the factory 
	///always returns a new context (it does not use caching.)</summary>
	public class OKConfigFactory : AOKFactory
	{
		///<summary>This constructor is private to prevent constructions outside of this class.</summary>
		private OKConfigFactory() {}

		///<summary>Create an instance configured to the given context.</summary>
		///<param name="sRootPath">Path to config storage</param>
		///<param name="sContextName">Context name</param>
		///<param name="logger">Log service for initializing configuration</param>
		public static IOKContext createInstance(string sRootPath, 
			string sContextName, IOKLogService logger)
		{
			try
			{				
				IOKConfig config = (IOKConfig)AOKFactory.createAndInitializeInstance(CLASS_NAME_TO_CREATE, 
					ASSEMBLY_CONTAINING_CLASS, new object[]{sRootPath, logger});

				return config.getContext(sContextName);
			}
			catch (Exception ex)
			{
				throw XPException.GetInstance(ex);
			}
		}

		///<summary>Create an instance configured to the given context.</summary>
		///<param name="sRootPath">Path to config storage</param>
		///<param name="sContextName">Context name</param>
		///<param name="initLoggingName">Name of the log service for initializing configuration</param>
		public static IOKContext createInstance(string sRootPath, 
			string sContextName, string initLoggingName)
		{
			try
			{ 
				// The named log service receives messages while the config loads; the context's
				// own log service replaces it once the context exists.
				IOKLogService initLogService = OKLogFactory.getInstance(initLoggingName, true);

				IOKConfig config = (IOKConfig)AOKFactory.createAndInitializeInstance(CLASS_NAME_TO_CREATE, 
					ASSEMBLY_CONTAINING_CLASS, new object[]{sRootPath, initLogService});
				
				IOKContext context = config.getContext(sContextName);
				IOKLogService logService = OKLogFactory.getInstance(context);

				//Sort of a hack, but java setLogService doesn't take an args array; it takes a single log service.
				//We can't just use initLogService below because initLogService would be overridden by the
				//Dotnet version of setLogService later on the in the config.init method.
				XPReflect.InvokeMethod(config, SETLOGSERVICE_FUNCTION_NAME, new object[]{logService});

				return context;
			}
			catch (Exception ex)
			{
				throw XPException.GetInstance(ex);
			}
		}
	
		///<summary>Create an instance configured to the given context.</summary>
		///<param name="sRootPath">Path of config storage</param>
		///<param name="sContextName">Context name</param>
		public static IOKContext createInstance(string sRootPath, string sContextName)
		{
			// The default init logger name is CONFIG_INIT_LOGGER_NAME.
			return createInstance(sRootPath, sContextName,
				CONFIG_INIT_LOGGER_NAME); 
		}

		///<summary> Create an instance of a config, without a context.  This instance is initialized
		///using the provided OKLogService.</summary>
		///<seealso cref="com.dalrilia.openkernel.factory.OKConfigFactory.createInstance(string, string, IOKLogService)"/>
		public static IOKContext createEmptyInstance(string sContextName, IOKLogService logger)
		{
			try 
			{
				// The object is created and init is called directly rather than through
				// createAndInitializeInstance, so errors here skip that method's
				// OKFactoryException wrapping and standard-output logging.
				IOKConfig config = (IOKConfig)XPDynamicDiscovery.GetObject(CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS);

				object[] arrInitArgs = new Object[]{logger};

				XPReflect.InvokeMethod(config, INIT_METHOD_NAME, arrInitArgs);

				// The context is created, not looked up, and is named with the generated item
				// name.
				return config.createContext(sContextName, GENERATED_CONFIG_ITEM_NAME);
			} 
			catch (Exception ex) 
			{
				throw XPException.GetInstance(ex);
			}
		}
	
		/// <summary> Create an "empty" instance of a config-- that is, an
		/// instance with no root path or settings.  This instance is meant
		/// only to be used for its behavior; as a config value store, it
		/// is not populated.</summary>
		public static IOKContext createEmptyInstance(string sContextName)
		{
			try 
			{		
				// A disabled logger means initialising the empty config produces no log output.
				IOKLogService logger = OKLogFactory.getDisabledInstance(); 

				return createEmptyInstance(sContextName, logger);
			} 
			catch (Exception ex) 
			{
				throw XPException.GetInstance(ex);
			}
		}

		/// <summary>
		/// Returns the config itself rather than a context, for callers that need to choose or
		/// create contexts themselves.
		/// </summary>
		public static IOKConfig createConfigInstance(string sRootPath)
		{
			try
			{
				//Try logging config information to stderr.
				IOKLogService initLogService = OKLogFactory.getInstance("", true);

				IOKConfig config = (IOKConfig)AOKFactory.createAndInitializeInstance(CLASS_NAME_TO_CREATE, 
					ASSEMBLY_CONTAINING_CLASS, new object[]{sRootPath, initLogService});

				return config;
			}
			catch (Exception ex)
			{
				throw XPException.GetInstance(ex);
			}
		}


		private static readonly String ASSEMBLY_CONTAINING_CLASS ="openconfig";
		private const String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.impl.config.Config";
		private const String SETLOGSERVICE_FUNCTION_NAME = "setLogService";
		public const  String CONFIG_INIT_LOGGER_NAME = "ConfigInitialization";
	}
}
