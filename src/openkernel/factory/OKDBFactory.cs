using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.openkernel.factory {
    /// <summary>
    /// The OKDBFactory to create DBService.
    /// </summary>
	public class OKDBFactory: AOKFactory {
        /// <summary>
        /// The class name string to create
        /// </summary>
		private const String CLASS_NAME_TO_CREATE = "com.dalrilia.openkernel.impl.db.DatabaseService";
        private static readonly String ASSEMBLY_CONTAINING_CLASS = "opendb";
        private static readonly System.Type CLASS_TYPE_FOR_CACHING = typeof(IOKDatabaseService);
        private static readonly String COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/opendb";

        private OKDBFactory()
        {
        }


        /// <summary>
        /// Create an instance of the open db service for the given application configuration.
        /// </summary>
        /// <param name="icmContext">The Icm Context.</param>
        /// <returns>Returns the database service.</returns>
        public static IOKDatabaseService getInstance(IOKContext icmContext)
        {
            try
            {
                if (icmContext == null)
                    throw new OKInvalidParamException("OKDBFactory.getInstance: icmContext was null.");

                // The lock on this factory's type is held while the log and counter factories take
                // their own type locks. Any other path that takes these locks in a different order
                // could deadlock.
                lock (typeof(OKDBFactory))
                {
                    // Unlike the other factories, this uses getComponentByType rather than
                    // GetOrCreateComponent, so the context must already hold an opendb component.
                    IOKComponent component = icmContext.getComponentByType(COMPONENT_TYPE);
                    // Argument order (log service, counter system) must match the init signature
                    // of the database service that is loaded.
                    Object[] args = { OKLogFactory.getInstance(icmContext), OKCounterFactory.getInstance(icmContext) };
                    return (IOKDatabaseService)getInstance(component, CLASS_TYPE_FOR_CACHING, CLASS_NAME_TO_CREATE, ASSEMBLY_CONTAINING_CLASS, args);
                }
            }
            catch (Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

	}
}
