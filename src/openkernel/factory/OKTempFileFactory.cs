/*
 * Creates the temp-file resource management service. The context overload rejects null. Under a
 * lock on this type, it finds the context's component of the temp-file type and has
 * AOKFactory.getInstance build ResourceMgmtService from the opentempfile assembly, passing the log
 * and counter services. The path overload first builds a config of its own: an empty context, a
 * temp-file component in it, and FILE_PATH_CONFIG_SETTING set to the given folder. It then
 * delegates to the context overload. Failures in either overload are rethrown through
 * XPException.GetInstance.
 */
using System;
using IOKComponent = com.dalrilia.openkernel.config.IOKComponent;
using IOKContext = com.dalrilia.openkernel.config.IOKContext;
using IOKSetting = com.dalrilia.openkernel.config.IOKSetting;
using IOKResourceMgmtService = com.dalrilia.openkernel.resource.IOKResourceMgmtService;

namespace com.dalrilia.openkernel.factory
{
	
	public class OKTempFileFactory : AOKFactory
	{
		
		private const System.String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.impl.resource.ResourceMgmtService";
		private static readonly System.String ASSEMBLY_CONTAINING_CLASS = "opentempfile";
		private static readonly System.Type CLASS_TYPE_FOR_CACHING = typeof(IOKResourceMgmtService);
		private static readonly System.String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/opentempfile";

		/// <summary>
		/// Setting name under the temp-file component that holds the folder path; it is public, so
		/// a caller building its own context can write the same setting.
		/// </summary>
		public const System.String FILE_PATH_CONFIG_SETTING = "tempfile:temp-file-path";
		
		private OKTempFileFactory()
		{
			// Not instantiable.
		}
		
		public static IOKResourceMgmtService getInstance(IOKContext icmContext)
		{
			//	Validate parameters.
			try
			{
				if (null == icmContext)
				{
					throw new com.dalrilia.openkernel.exceptions.OKInvalidParamException("OKTempFileFactory.getInstance: icmContext was null.");
				}
				
				lock (typeof(OKTempFileFactory))
				{
					IOKComponent	moduleComponent = icmContext.getComponentByType(COMPONENT_TYPE);

					System.Object[] argTypes = new System.Object[]{OKLogFactory.getInstance(icmContext), OKCounterFactory.getInstance(icmContext)};
					return (IOKResourceMgmtService) AOKFactory.getInstance(moduleComponent,  CLASS_TYPE_FOR_CACHING, CLASS_NAME_TO_CREATE, 
						ASSEMBLY_CONTAINING_CLASS, argTypes);
					
				}
			}
			catch (System.Exception t)
			{
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(t);
			}
		}

		public static IOKResourceMgmtService getInstance(System.String sTempFolderPath)
		{
			try
			{
				IOKContext context = OKConfigFactory.createEmptyInstance("Temp File Config");
				IOKComponent tempFileComponent = com.dalrilia.openkernel.factory.AOKFactory.GetOrCreateComponent(context, COMPONENT_TYPE);
				IOKSetting tempFileSetting = tempFileComponent.createSetting(FILE_PATH_CONFIG_SETTING);
				tempFileSetting.setValue(sTempFolderPath);
				
				return getInstance(context);
			}
			catch(System.Exception t)
			{
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(t);
			}
		}
	}
}
