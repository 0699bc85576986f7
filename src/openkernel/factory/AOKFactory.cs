using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.reflect;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;

namespace com.dalrilia.openkernel.factory
{
	///<summary>Base class of the OpenKernel factories.  It creates and initializes objects by
	///class and assembly name and caches one instance per config component and key type.</summary>
	public abstract class AOKFactory
	{
		protected const String INIT_METHOD_NAME = "init";
		protected const String BASE_COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/";
		protected const String GENERATED_CONFIG_ITEM_NAME = "[generated]";

		/// <summary>
		/// Two-level cache shared by every factory for the life of the process: key type full name
		/// maps to a table keyed by config unique ID plus component name.
		/// </summary>
		private static XPHashtable m_xphContextMap = new XPHashtable();

		protected AOKFactory() {}

		///<summary>Returns the instance cached for the given component and key type, or null.</summary>
		protected static object getCachedInstance(IOKComponent componentConfig, Type clKey)
		{
			// A null component is allowed and maps to a fixed key, but a null key type is not.
			if (null == clKey)
				throw new OKInvalidParamException("GetCachedInstance: clKey was null.");

			XPHashtable instances = (XPHashtable)m_xphContextMap.GetElement(clKey.FullName);
			if (null == instances)
				return null;

			String cacheKey = GetCacheKeyFromComponent(componentConfig);
			return instances.GetElement(cacheKey);
		}

		///<summary>Caches an instance for the given component and key type.  Only one instance
		///may be cached per component and key type.</summary>
		protected static void cacheInstance(IOKComponent componentConfig, Type clKey, object objInstance)
		{
			if (null == clKey)
				throw new OKInvalidParamException("cacheInstance: clKey is null.");

			if (null == objInstance)
				throw new OKInvalidParamException("cacheInstance: objInstance is null. Cannot cache null instances.");

			// A second instance for the same component and key type is refused rather than
			// replaced, so callers needing a fresh instance must supply a different component.
			if (null != getCachedInstance(componentConfig, clKey))
				throw new OKFactoryException(XPFormat.Format("cacheInstance: Unique Key Violation. Cannot cache object ({0}). Instance based on this config object already exists. If you want a new instance, use a config component with a different unique ID.",
					new object[]{clKey.FullName}));

			// The inner table is created lazily on the first cache for a key type.
			XPHashtable instances = (XPHashtable)m_xphContextMap.GetElement(clKey.FullName);
			if (null == instances)
			{
				instances = new XPHashtable();
				m_xphContextMap.PutElement(clKey.FullName, instances);
			}

			String cacheKey = GetCacheKeyFromComponent(componentConfig);
			instances.PutElement(cacheKey, objInstance);
		}

		///<summary>Creates an object of the named class from the named assembly and calls its init method
		///with the given arguments (or without arguments if none are given).</summary>
		protected static object createAndInitializeInstance(String sClassName, String sAssemblyName, object[] arrInitArgs)
		{
			object instance = null;

			try
			{
				// Both lookup failures and a null result become OKFactoryException; the first
				// keeps the cause and also writes the full details to standard output.
				instance = XPDynamicDiscovery.GetObject(sClassName, sAssemblyName);
			}
			catch (Exception ex)
			{
				XPSystem.Out.WriteLine(XPFormat.Format("Error in AOKFactory.createAndInitializeInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.  Exception is: {2}",
					new object[]{sClassName, sAssemblyName, XPException.ExceptionToString(ex)}));
				throw new OKFactoryException(XPFormat.Format("Error in AOKFactory.createAndInitializeInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'.",
					new object[]{sClassName, sAssemblyName}), ex);
			}

			if (null == instance)
				throw new OKFactoryException(XPFormat.Format("Error in AOKFactory.createAndInitializeInstance, unable to create object with name '{0}' in assembly or JAR file '{1}'- result was null",
					new object[]{sClassName, sAssemblyName}));

			// A null argument array calls init with no arguments; an empty array takes the other
			// branch and passes zero arguments explicitly.
			if (null == arrInitArgs)
			{
				try
				{
					XPReflect.InvokeMethod(instance, INIT_METHOD_NAME);
				}
				catch (XPNoSuchMethodException ex)
				{
					XPSystem.Out.WriteLine(XPFormat.Format("Error in AOKFactory.createAndInitializeInstance calling {0} method of {1} class with no arguments.  Exception is: {2}",
						new object[]{INIT_METHOD_NAME, sClassName, XPException.ExceptionToString(ex)}));
					throw new OKFactoryException(XPFormat.Format("Error in AOKFactory.createAndInitializeInstance calling {0} method of {1} class with no arguments.",
						new object[]{INIT_METHOD_NAME, sClassName}), ex);
				}
				catch (XPInvocationTargetException ex)
				{
					// Exceptions thrown inside init are unwrapped and rethrown as they are, so
					// callers see the init failure itself rather than a factory error.
					throw ex.GetCauseException();
				}
			}
			else
			{
				try
				{
					XPReflect.InvokeMethod(instance, INIT_METHOD_NAME, arrInitArgs);
				}
				catch (XPNoSuchMethodException ex)
				{
					String sArgTypes = DescribeTypes(arrInitArgs);
					XPSystem.Out.WriteLine(XPFormat.Format("Error in AOKFactory.createAndInitializeInstance calling {0} method of {1} class with argument(s) of type {2}.  Exception is: {3}",
						new object[]{INIT_METHOD_NAME, sClassName, sArgTypes, XPException.ExceptionToString(ex)}));
					throw new OKFactoryException(XPFormat.Format("Error in AOKFactory.createAndInitializeInstance calling {0} method of {1} class with argument(s) of type {2}.",
						new object[]{INIT_METHOD_NAME, sClassName, sArgTypes}), ex);
				}
				catch (XPInvocationTargetException ex)
				{
					throw ex.GetCauseException();
				}
			}

			return instance;
		}

		///<summary>Creates and initializes an instance, passing the component as the first init argument,
		///and caches it.</summary>
		protected static object createAndInitializeCachedInstance(String sClassName, String sAssemblyName,
			IOKComponent componentConfig, Type clsKey, object[] arrInitArgs)
		{
			// The component always goes first, so the target's init must take the component before
			// any other arguments.
			object[] arrArgs;
			if (null == arrInitArgs)
			{
				arrArgs = new object[]{componentConfig};
			}
			else
			{
				arrArgs = new object[arrInitArgs.Length + 1];
				arrArgs[0] = componentConfig;
				for (int i = 0; i < arrInitArgs.Length; i++)
					arrArgs[i + 1] = arrInitArgs[i];
			}

			// Nothing here stops two callers from both creating and caching the same entry; the
			// second cacheInstance then throws. Callers such as OKCacheFactory hold a lock across
			// the lookup and the create.
			object instance = createAndInitializeInstance(sClassName, sAssemblyName, arrArgs);
			cacheInstance(componentConfig, clsKey, instance);
			return instance;
		}

		///<summary>Returns the cached instance for the component, creating and caching it if necessary.</summary>
		protected static object getInstance(IOKComponent componentConfig, Type clKey, String sClassName,
			String sAssemblyName, object[] arrInitArgs)
		{
			object instance = getCachedInstance(componentConfig, clKey);
			if (null == instance)
				instance = createAndInitializeCachedInstance(sClassName, sAssemblyName, componentConfig, clKey, arrInitArgs);
			return instance;
		}

		/// <summary>
		/// Example: config ID "A1" and name "cache" give key "A1cache". The parts are joined with
		/// no separator, so different pairs can give the same key.
		/// </summary>
		private static String GetCacheKeyFromComponent(IOKComponent componentConfig)
		{
			// Every null component shares one cache slot per key type.
			if (null == componentConfig)
				return "***null***";

			String sName = componentConfig.getName();
			String sConfigID = componentConfig.getConfig().getUniqueID();
			return sConfigID + sName;
		}

		///<summary>Finds the component of the given type in the context, or creates a non-persisted
		///component of that type and subscribes the context to it.</summary>
		protected static IOKComponent GetOrCreateComponent(IOKContext icmContext, String sComponentType)
		{
			IOKComponent component;
			try
			{
				// A missing component is signalled by OKConfigItemNotFoundException, which is the
				// only exception that leads to creating one.
				component = icmContext.getComponentByType(sComponentType);
			}
			catch (OKConfigItemNotFoundException)
			{
				IOKConfig config = icmContext.getConfig();
				// The generated component gets a new UUID, so each one gets its own cache key.
				component = config.createComponent(XPUUID.GenerateUUID(), GENERATED_CONFIG_ITEM_NAME);
				IOKMappedPersistence persistence = (IOKMappedPersistence)component;
				// Marked non-persisted so the generated component is not written back to config
				// storage; the cast assumes createComponent returns an IOKMappedPersistence.
				persistence.setPersist(false);
				component.setType(sComponentType);
				// Subscribing lets a later getComponentByType on this context find the generated
				// component.
				component.addSubscriber(icmContext);
			}
			return component;
		}

		///<summary>Describes the types of the given arguments, for error messages.</summary>
		protected static String DescribeTypes(object[] arrInitArgs)
		{
			// Brackets are added only for two or more arguments. Example: (String, null) gives
			// "[System.String, [null- type unknown]]"; a single Int32 gives "System.Int32"; an
			// empty array gives "".
			XPStringBuilder sb = new XPStringBuilder();
			for (int i = 0; i < arrInitArgs.Length; i++)
			{
				if (i == 0 && 1 < arrInitArgs.Length)
					sb.Append("[");
				if (0 != i)
					sb.Append(", ");
				if (null == arrInitArgs[i])
					sb.Append("[null- type unknown]");
				else
					sb.Append(arrInitArgs[i].GetType().FullName);
				if (1 < arrInitArgs.Length && i == arrInitArgs.Length - 1)
					sb.Append("]");
			}
			return sb.ToString();
		}
	}
}
