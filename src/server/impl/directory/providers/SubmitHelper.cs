using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory.providers
{
    /// <summary>
    /// SubmitHelper
    /// </summary>
    public class SubmitHelper : PTBase, IPTDataSourceProvider, IPTGenerateState
    {
        /// <summary>
        /// This is created on the first call to GetInterfaces and reused after that, so every
        /// forwarded call reaches the same instance.
        /// </summary>
        private IPTDataSourceProvider m_ptDSP = null;

        public SubmitHelper()
        {
        }

        /// <summary>
        /// The ID argument is not stored. The inner provider is always the SOAP provider.
        /// </summary>
        public SubmitHelper(string sID)
        {
        }

        /// <param name="bstrInterface">[in]:
        /// BSTR passed.
        /// The contents of the BSTR identify the required interface.</param>
        /// <param name="ppvQI">[out, retval]:
        /// Indirect results.
        /// Depending upon the value of <paramref name="bstrInterface">bstrInterface</paramref>,
        /// this argument represents a pointer to a pointer to an interface instance.</param>
        public override object GetInterfaces(String bstrInterface)
        {
            // bstrInterface is ignored. The same inner provider is returned whatever interface is
            // asked for.
            if (null == m_ptDSP)
            {
                m_ptDSP = ProvidersFactory.CreateDataSourceProvider(PTSoapProvider.SOAP_PROV_CLSID_IDENTIFIER);
            }

            return m_ptDSP;
        }

        /// <param name="pBagDocumentLocation">[in]:
        /// VARIANT of type VT_DISPATCH: IXPPropertyBag pushed.
        /// The VT_DISPATCH pointer should be of type IXPPropertyBag.</param>
        /// <param name="AccessorID">A string interface to an IXPPropertyBag which should be
        /// in the PT_PROPBAG_FORMAT_WEB_PROVIDER_DOC format.</param>
        public virtual void AttachToDocument(IXPPropertyBag pBagDocumentLocation, string AccessorID)
        {
            ((IPTDataSourceProvider)GetInterfaces(null)).AttachToDocument(pBagDocumentLocation, AccessorID);
        }

        /// <param name="pbstrDocumentSummary">[out, retval]:
        /// Indirect results.
        /// Returns the document summary.</param>
        public virtual string DocumentSummary()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).DocumentSummary();
        }

        /// <param name="ppvaFields">[out, retval]:
        /// Indirect results: 
        /// VARIANT's VT holds VT_ARRAY. 
        /// The Type elements of the SAFEARRAY holds VT_BSTR
        /// and represent field names.
        /// The Values elements of the SAFEARRAY holds VT_VARIANT and represent
        /// field values.</param>
        public virtual object[][] GetCommonFields()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetCommonFields();
        }

        /// <param name="pbstrCLSID">[out, retval]:
        /// String object: the CLSID string of the data source browser.</param>
        public virtual string GetDataSourceBrowserCLSID()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetDataSourceBrowserCLSID();
        }

        /// <param name="pbstrCLSID">[out, retval]:
        /// String object: the CLSID string of the data
        /// source crawl provider.</param>
        public virtual string GetDataSourceCrawlProviderCLSID()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetDataSourceCrawlProviderCLSID();
        }

        /// <param name="pbstrCLSID">[out, retval]:
        /// String object: the CLSID string of the data
        /// source provider.</param>
        public virtual string GetDataSourceProviderCLSID()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetDataSourceProviderCLSID();
        }

        /// <param name="pbstrDescription">[out, retval]:
        /// String object: the description.</param>
        public virtual string GetDescription()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetDescription();
        }

        /// <param name="pbstrImageUUID">[out, retval]:
        /// Returns the image UUID for the document that is attached to this provider.</param>
        public virtual string GetDocumentImageUUID()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetDocumentImageUUID();
        }

        /// <param name="pbstrDocumentSignature">[out, retval]:
        /// Returns a VARIANT whose data represents the document's signature.</param>
        public virtual string GetDocumentSignature()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetDocumentSignature();
        }

        /// <param name="ppvsaSectionArray">[out, retval]: Indirect results:
        /// Variant with VT_ARRAY: This will be a safe array of all of the document
        /// type mapping sections available for this provider. The index is fixed
        /// at 1 PT_DTM_SECT_TYPE element array to maintain consistent index access.
        /// This data will not change until OpenPortal is restarted.</param>
        public virtual object[][] GetDocumentTypeMapSections()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetDocumentTypeMapSections();
        }

        /// <param name="ppvaFields">[out, retval]: Indirect results.
        /// VARIANT's VT holds VT_ARRAY.
        /// The Type elements of the SAFEARRAY holds VT_BSTR
        /// and represent field names.
        /// The Values elements of the SAFEARRAY holds VT_VARIANT and represent
        /// field values.</param>
        public virtual object[][] GetFields()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetFields();
        }

        /// <param name="pbstrExtension">[out, retval]:
        /// Returns the extension to use for saving the document 
        /// attached to this data source provider.</param>
        public virtual string GetFileExtension()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetFileExtension();
        }

        /// <param name="pnGatewayClassID">[out, retval]: Indirect results.
        /// Gateway object type.
        /// Returns an indicator of what type of gateway to use to access this
        /// object's native content:
        /// -1: gateway not applicable
        /// 0: use ListFiltering
        /// 1: use OCXView
        /// 2: use Word
        /// 3: use Generic HTML
        /// 4: use Generic XML
        /// 5: use Generic VML
        /// 6: use CGI
        /// 7: use Excel
        /// 8: use GroupWise
        /// 9: Reserved for future use
        /// 10: use AS400
        /// 11: use Generic Rich Text
        /// 12: use Generic COFF</param>
        public virtual int GetGatewayClassID()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetGatewayClassID();
        }

        /// <param name="pbstrGatewayURL">[out, retval]: Gateway URL.</param>
        public virtual string GetGatewayURL()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetGatewayURL();
        }

        /// <param name="pbstrImageUUID">[out, retval]: Provider's image UUID</param>
        public virtual string GetImageUUID()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetImageUUID();
        }

        /// <param name="pbsName">[out, retval]: BSTR filled with the provider's name.</param>
        public virtual string GetName()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetName();
        }

        /// <param name="pbstrSuggestedCardName">[out, retval]: Suggested 
        /// card name.</param>
        public virtual string GetSuggestedCardName()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetSuggestedCardName();
        }

        /// <param name="ppvsaSectionArray">[out, retval]: Indirect results: 
        /// Pointer to a Variant with VT_ARRAY.
        /// This will be a 2 x n safe array of document
        /// type mapping table entries.
        /// The first tuple element of the SafeArray will hold a VT_I4 value indicating
        /// the index of the section where theis entry should be added.
        /// The second value is a BSTR representing the string to be mapped.
        /// The section entries previously returned in the array of GetDocumentTypeMapSections
        /// indicate the type of the identifier:
        /// URI; uses section ID = 1000 
        /// MIME types; uses section ID = 1001 
        /// file extensions; uses section ID = 1002 
        /// The values stored in the section sections are used by import to partition the selected
        /// documents into the corresponding document types and their associated select specs.</param>
        public virtual object[][] GetSuggestedDocumentTypeMapEntries()
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).GetSuggestedDocumentTypeMapEntries();
        }

        /// <param name="pBagRepositoryInfo">[in]:
        /// VARIANT of type VT_DISPATCH: IXPPropertyBag pushed.
        /// The VT_DISPATCH pointer should be of type IXPPropertyBag.
        /// The IXPPropertyBag's format should be in the PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT format.</param>
        /// <param name="lWebServiceID">[in]:
        /// This ID represents the Web Service that the Web Provider will need to attach to.</param>
        public virtual void Initialize(IXPPropertyBag pBagRepositoryInfo, IPTSession pSession, int lWebServiceID)
        {
            ((IPTDataSourceProvider)GetInterfaces(null)).Initialize(pBagRepositoryInfo, pSession, lWebServiceID);
        }

        /// <param name="QueryCapability">[in]: QueryCapability</param>
        /// <param name="plRetVal">[out, retval]: Indirect results.
        /// Capabilities of the data source provider.
        /// The version stamp values for this field are:
        /// 1 for strings (VT_BSTR),<br/>
        /// a pointer to an IUnknown interface for
        /// interfaces (VT_UNKNOWN), <br/>
        /// 2 for integers (VT_I4).</param>
        /// 
        public virtual int QueryCapability(int QueryCapability)
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).QueryCapability(QueryCapability);
        }

        #region IPTDataSourceProvider Members

        /// <summary>
        /// This shuts down the inner provider but keeps the reference. Later calls go back to that
        /// same instance.
        /// </summary>
        public virtual void Shutdown()
        {
            ((IPTDataSourceProvider)GetInterfaces(null)).Shutdown();
        }

        public virtual string SpecificDataSourceDescription(IXPPropertyBag pbagConfigurationInfo)
        {
            return ((IPTDataSourceProvider)GetInterfaces(null)).SpecificDataSourceDescription(pbagConfigurationInfo);
        }

        /// <param name="pbstrFullFilePath">[in]:
        /// String.</param>
        public virtual void WriteIndexingFile(string bstrFullFilePath)
        {
            ((IPTDataSourceProvider)GetInterfaces(null)).WriteIndexingFile(bstrFullFilePath);
        }

        #endregion

        #region IPTGenerateState Members

        public virtual IXPPropertyBag GenerateState(object varSourceDoc)
        {
            // The cast assumes the inner provider also implements IPTGenerateState. If it does
            // not, this throws InvalidCastException.
            return ((IPTGenerateState)GetInterfaces(null)).GenerateState(varSourceDoc);
        }

        #endregion
    }
}
