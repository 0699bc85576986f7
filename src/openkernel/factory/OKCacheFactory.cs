using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.factory
{
	/// <summary> An OKCacheFactory is an OKFactory for instantiating an IOKCachingService.</summary>
	public class OKCacheFactory : AOKFactory
	{
		///<summary>This constructor is private to prevent constructions outside of this class.</summary>
		private OKCacheFactory() {}

		///		<summary> Creates a CachingService.
		///		 @param  icmContext		Context defining the caching service
		///		 @return  requested CachingService
		///		 @exception com.dalrilia.openkernel.exceptions.OKException</summary>
		public static IOKCachingService getInstance(IOKContext icmContext)
		{ 
			try
			{
				if (null == icmContext)
					throw new OKInvalidParamException("OKCacheFactory.getInstance: icmContext was null.");

				IOKComponent component;

				object[] arrInitArgs;
			
				// The lock covers finding or creating the component, then the lookup, creation and
				// cache of the service, so concurrent callers do not both create and hit the
				// duplicate-cache error.
				lock(typeof(OKCacheFactory))
				{
					//Do the work in a synchronized block to prevent duplicate object creation.

					//Find the caching component by type because it should be unique
					component = AOKFactory.GetOrCreateComponent(icmContext, COMPONENT_TYPE);

					// The log and counter services are built before the cache lookup, so they are
					// requested on every call even when a cached service is returned.
					arrInitArgs = new object[]{OKLogFactory.getInstance(icmContext),
												 OKCounterFactory.getInstance(icmContext)};

					return (IOKCachingService)AOKFactory.getInstance(component, CLASS_TYPE_FOR_CACHING, 
																		CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, arrInitArgs);
				}
			} 
			catch (Exception ex) 
			{
				// Every failure, including the null-context check, is passed through
				// XPException.GetInstance before leaving.
				throw XPException.GetInstance(ex);
			}
		} 

		///<summary>Create an instance without a config and a log.  The "init" of this instance
		///requires only a logging component and assumes that the log component will also
		///be unmodified (since it is also disabled) </summary>
		public static IOKCachingService getInstance()
		{
			try
			{
				// Each call builds a new empty context, which gets its own generated component and
				// so its own new caching service.
				IOKContext context = OKConfigFactory.createEmptyInstance("Cache Config");
				return getInstance(context);
			}
			catch(Exception ex)
			{
				throw XPException.GetInstance(ex);
			}
		}
		

		private static readonly String ASSEMBLY_CONTAINING_CLASS = "opencache";

		private static readonly Type CLASS_TYPE_FOR_CACHING = typeof(IOKCachingService);
		private const String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.impl.cache.CachingService";

		/// <summary>
		/// The component type is the base type URI with the assembly name appended.
		/// </summary>
		private static readonly String COMPONENT_TYPE = BASE_COMPONENT_TYPE + ASSEMBLY_CONTAINING_CLASS; 

	} 
} 
