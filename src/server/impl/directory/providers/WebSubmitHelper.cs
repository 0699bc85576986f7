/*
 * Wraps one data-source provider made by ProvidersFactory and passes each data-source and
 * state-generation call straight through to it. Every method reaches the provider through
 * GetInterfaces(null), which creates it on the first call and caches it in m_ptDSP. Whichever call
 * comes first pays the creation cost, and all later calls on the same helper share that instance.
 * No method catches exceptions or alters a value, so the provider's results and failures reach the
 * caller unchanged.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.directory.providers
{
	/// <summary>
	/// Forwards every data-source and state call to a provider created lazily on first use; the
	/// constructors set nothing.
	/// </summary>
	public class WebSubmitHelper : PTBase, IPTDataSourceProvider, IPTGenerateState
	{
		/// <summary>
		/// Holds the single provider for this helper. It is null until the first forwarding call
		/// creates it and is never cleared afterwards.
		/// </summary>
		private IPTDataSourceProvider m_ptDSP;

	    public WebSubmitHelper()
		{
		}

		/// <summary>
		/// The sID argument is neither stored nor passed on, so this constructor gives the same
		/// helper as the parameterless one.
		/// </summary>
		public WebSubmitHelper(String sID)
		{
		}

	    /// <summary>
	    /// The argument is ignored; the same provider is returned whatever interface is asked for.
	    /// </summary>
	    public override Object GetInterfaces(String bstrInterface)
		{
			// Creation is not locked, so two threads arriving together may each create a provider
			// and one result is kept.
			if (m_ptDSP == null)
			{
				// The provider is chosen by this fixed identifier string alone, so every helper
				// gets a provider of the same kind. If the factory returns null, the field stays
				// null and the forwarding call that asked for it fails with a null reference. The
				// next call then asks the factory again.
				m_ptDSP = ProvidersFactory.CreateDataSourceProvider("{C0DD5910-8ADA-11d2-A0C6-0060979C42D8}");
			}
			// The declared return type is Object, so every forwarding method below casts the
			// result back before calling through it.
			return (com.dalrilia.server.IPTDataSourceProvider) m_ptDSP;
		}

		public virtual void  AttachToDocument(IXPPropertyBag pBagDocumentLocation, String AccessorID)
		{
			((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).AttachToDocument(pBagDocumentLocation, AccessorID);
		}
		public virtual String DocumentSummary()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).DocumentSummary();
		}
		public virtual Object[][] GetCommonFields()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetCommonFields();
		}
		public virtual String GetDataSourceBrowserCLSID()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetDataSourceBrowserCLSID();
		}
		public virtual String GetDataSourceCrawlProviderCLSID()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetDataSourceCrawlProviderCLSID();
		}
		public virtual String GetDataSourceProviderCLSID()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetDataSourceProviderCLSID();
		}
		public virtual String GetDescription()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetDescription();
		}
		public virtual String GetDocumentImageUUID()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetDocumentImageUUID();
		}
		public virtual String GetDocumentSignature()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetDocumentSignature();
		}
		public virtual Object[][] GetDocumentTypeMapSections()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetDocumentTypeMapSections();
		}
		public virtual Object[][] GetFields()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetFields();
		}
		public virtual String GetFileExtension()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetFileExtension();
		}
		public virtual int GetGatewayClassID()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetGatewayClassID();
		}
		public virtual String GetGatewayURL()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetGatewayURL();
		}
		public virtual String GetImageUUID()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetImageUUID();
		}
		public virtual String GetName()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetName();
		}
		public virtual String GetSuggestedCardName()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetSuggestedCardName();
		}
		public virtual Object[][] GetSuggestedDocumentTypeMapEntries()
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).GetSuggestedDocumentTypeMapEntries();
		}
		/// <summary>
		/// Nothing here checks that Initialize runs before the other forwarding calls. Calls reach
		/// the provider in whatever order callers make them.
		/// </summary>
		public virtual void  Initialize(IXPPropertyBag pBagRepositoryInfo, IPTSession pSession, int lWebServiceID)
		{
			((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).Initialize(pBagRepositoryInfo, pSession, lWebServiceID);
		}
		/// <summary>
		/// The parameter has the same name as the method. It is passed through unchanged, and the
		/// provider's answer is returned as it is.
		/// </summary>
		public virtual int QueryCapability(int QueryCapability)
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).QueryCapability(QueryCapability);
		}
		/// <summary>
		/// Shutdown is forwarded, but the cached provider is kept. A later call on this helper
		/// therefore goes to the provider that was shut down rather than to a new one.
		/// </summary>
		public virtual void  Shutdown()
		{
			((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).Shutdown();
		}
		public virtual String SpecificDataSourceDescription(IXPPropertyBag pbagConfigurationInfo)
		{
			return ((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).SpecificDataSourceDescription(pbagConfigurationInfo);
		}
		public virtual void  WriteIndexingFile(String bstrFullFilePath)
		{
			((com.dalrilia.server.IPTDataSourceProvider) GetInterfaces(null)).WriteIndexingFile(bstrFullFilePath);
		}

		/// <summary>
		/// The provider is cast to IPTGenerateState here, so a provider lacking that interface
		/// makes this call throw an invalid cast.
		/// </summary>
		public virtual IXPPropertyBag GenerateState(Object varSourceDoc)
		{
			// This uses the same cached provider as the data-source calls. State is therefore
			// generated by the instance that received any earlier AttachToDocument or Initialize
			// call.
			return ((IPTGenerateState) GetInterfaces(null)).GenerateState(varSourceDoc);
		}
	}
}
