/*
 * Creates the shared caching service for a config context. getInstance rejects a null context.
 * Then, while holding a lock on this factory type, it looks up the context's component of the
 * shared-cache type. It asks AOKFactory.getInstance to build the named implementation class from
 * the opensharedcache assembly, handing it the log, counter and pmb services that their factories
 * return for the same context. Any exception, the null-context one included, is rethrown through
 * XPException.GetInstance.
 */
using System;
using IOKComponent = com.dalrilia.openkernel.config.IOKComponent;
using IOKContext = com.dalrilia.openkernel.config.IOKContext;
using IOKSharedCachingService = com.dalrilia.openkernel.sharedcache.IOKSharedCachingService;
using IOKSharedCache = com.dalrilia.openkernel.sharedcache.IOKSharedCache;
namespace com.dalrilia.openkernel.factory
{
	
	public class OKSharedCacheFactory : AOKFactory
	{

		private static readonly System.String ASSEMBLY_CONTAINING_CLASS = "opensharedcache";
		private static readonly System.Type CLASS_TYPE_FOR_CACHING = typeof(IOKSharedCache);

		private const System.String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.impl.sharedcache.SharedCachingService";
		
		private static readonly System.String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/sharedcache";
		
		/// <summary>
		/// Private, so the factory is used only through its static getInstance.
		/// </summary>
		private OKSharedCacheFactory()
		{
			// Not instantiable.
		}
		
		public static IOKSharedCachingService getInstance(IOKContext icmContext)
		{
			//	Validate parameters.
			try
			{
				if (null == icmContext)
				{
					throw new com.dalrilia.openkernel.exceptions.OKInvalidParamException("OKSharedCacheFactory.getInstance: icmContext was null.");
				}
				
				// Determine which service implementation to use th global shared cache and get its instance.
				
				lock (typeof(OKSharedCacheFactory))
				{
					IOKComponent	moduleComponent = icmContext.getComponentByType(COMPONENT_TYPE);

					// Constructor arguments for the implementation, in log, counter, pmb order;
					// these factory calls run while the lock is held.
					System.Object[] argTypes = new System.Object[]{OKLogFactory.getInstance(icmContext), OKCounterFactory.getInstance(icmContext), OKPmbFactory.getInstance(icmContext)};
					return (IOKSharedCachingService) AOKFactory.getInstance(moduleComponent,  CLASS_TYPE_FOR_CACHING, CLASS_NAME_TO_CREATE, 
						ASSEMBLY_CONTAINING_CLASS, argTypes);
					
				}
			}
			catch (System.Exception t)
			{
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(t);
			}
		}
	}
}
