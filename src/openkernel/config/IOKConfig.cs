using System;

namespace com.dalrilia.openkernel.config
{
	/// <summary> An OKConfig is a collection of zero or more configuration
	/// data sets, where each set is represented as an OKContext.
	/// There are no commitment or rollback operations on OKConfig.
	/// <p>
	/// HINT: Object of this type may be used to store arbitrary name-value pairs with specified context and namespace in a centralized location.
	/// <p>
	/// <B>Clients accessing an OKConfig must have
	/// OKRights supporting the create, read, write and delete operations
	/// for the config or a context.</B>
	/// *
	/// </summary>
	public interface IOKConfig
	{
		/// <summary>
		/// Persists the whole config to the given root.
		/// </summary>
		void  save(System.String sRoot);
		
		// contexts
		IOKContext createContext(System.String sContextURN);
		
		/// <summary>
		/// bPersist decides whether the context is saved with the config.
		/// </summary>
		IOKContext createContext(System.String sContextURN, bool bPersist);
		
		/// <summary>
		/// Binds the context to a separate source URI.
		/// </summary>
		IOKContext createContext(System.String sContextURN, System.String sSourceURI);
		
		void  deleteContext(System.String sContextURN);
		
		IOKContext[] queryContexts();
		
		IOKContext getContext(System.String sContextURN);
		
		bool contextExists(System.String sContextURN);
		
		// components
		IOKComponent createComponent(System.String sComponentURN);
		
		/// <summary>
		/// bPersist decides whether the component is saved with the config.
		/// </summary>
		IOKComponent createComponent(System.String sComponentURN, bool bPersist);


		/// <summary>
		/// Binds the component to a separate source URI.
		/// </summary>
		IOKComponent createComponent(System.String sComponentURN, System.String sSourceURI);

        /// <summary>
        /// Create a component and setting for this context and initalize it to the value of a default setting.
        /// </summary>
        IOKComponent createComponentWithRename(System.String sComponentURN);

		void  deleteComponent(System.String sComponentURN);
		
		IOKComponent[] queryComponents();
		
		IOKComponent getComponent(System.String sComponentURN);
		
		bool componentExists(System.String sComponentURN);
		
		/// <summary>
		/// Creates the component only in this config.
		/// </summary>
		IOKComponent createComponentLocal(System.String sComponentURN);
		
		
		/// <summary>
		/// Generate a unique ID for this configuration
		/// </summary>
		/// <returns>
		/// Returns a string containing a unique ID.
		/// </returns>
		System.String getUniqueID();
	}
}
