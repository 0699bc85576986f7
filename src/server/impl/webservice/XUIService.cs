using System;

using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.xml.dom;
using com.dalrilia.openfoundation.xml.xsl;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.providers;
using com.dalrilia.server.impl.soap;
using com.dalrilia.server.xui;

namespace com.dalrilia.server.impl.webservice {
    /// <summary>
    /// Client for one remote XUI wizard service. It stays a dummy that makes no remote calls until
    /// SMInit runs, and it must be initialized before any page number is accepted.
    /// </summary>
    public class XUIService : PTBase, IService {

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.XUI, typeof(XUIServiceManager));

        //XUI Web Service Actions
        private static readonly string PT_XUI_ACTIONURIS_SERVICE_INITIALIZE = "urn:dalrilia-com:XUIService.Initialize";
        private static readonly string PT_XUI_ACTIONURIS_SERVICE_GETPAGECONTENT = "urn:dalrilia-com:XUIService.GetPageContent";
        private static readonly string PT_XUI_ACTIONURIS_SERVICE_GETPAGES = "urn:dalrilia-com:XUIService.GetPages";
        private static readonly string PT_XUI_ACTIONURIS_SERVICE_VALIDATE = "urn:dalrilia-com:XUIService.Validate";
        private static readonly string PT_XUI_ACTIONURIS_SERVICE_FINALIZE = "urn:dalrilia-com:XUIService.Finalize";

        //<summary>
        //This is the marker in XUI Content that signals that the content should be provided alongside other content
        //in a yC Div, Window, or SCI.  If <htmlpage> entries are detected, then content is simply added alongside
        //existing content.
        //</summary>
        public const string HTML_PAGE_XML_TAG = "htmlpage";

        //<summary> This is the marker in XUI Content that signals that an XSL transformation should be performed on
        //          this content in order to produce HTML that can be placed alongside other HTML.</summary>
        public const string PAGE_XML_TAG = "page";

        //<summary> XML elements named <code>return</code> in XML returned from XUI web services are the containers
        //          for XUI response information.  <code>return</code> elements contain content that may or may not be relevant
        //          to Portal containers as defined by comments above on PT_XUI_TAG_NAME_HTML_PAGE and PT_XUI_TAG_NAME_PAGE</summary>
        public const string RETURN_XML_TAG = "return";

        //<summary>  Dalrilia XML Schema Namespace containing the Dalrilia SOAP Schema Namespace plus the additional schema from
        //the dalrilia.com domain</summary>
        public const string PT_XUI_NAMESPACE_SCHEMA = "http://www.dalrilia.com/xmlschemas/xui/";

        //<summary>  The SOAP service name that defines the XUI web service used to retrieve XUICatlogs, XUI Content, XUISettings, etc.</summary>
        private static readonly string PT_XUI_NAMESPACE_SERVICE = "urn:dalrilia-com:XUIService";

        public XUIService() {
        }

        public virtual void SMInit(IPTSession spSession, IPTWebService spWebService, object vAppData,
        XPXslTransform cTransform, string bstrtLocale, string bstrtNamespace, IXPPropertyBag spParentInfo, bool bRPCEncoded, int nTimeoutInMS) {
            this.m_spSession = spSession;
            this.m_spWebService = spWebService;
            this.m_cTransform = cTransform;
            this.m_sLocale = bstrtLocale;
            this.m_sNamespace = bstrtNamespace;
            this.m_spParentInfo = spParentInfo;
            this.m_nTimeoutInMS = nTimeoutInMS;
            // The two encoding codes are the values SetRPCEncoded expects. Both are defined below.
            if (bRPCEncoded) {
                this.m_nEncoding = PT_SOAP_ENVELOPE_USE_RPC_ENCODING;
            } else {
                this.m_nEncoding = PT_SOAP_ENVELOPE_USE_LITERAL_ENCODING;
            }
            // Throws InvalidCastException if the app data is non-null and is not an IPTState.
            this.m_spAppData = (IPTState)vAppData;
            // Replaces the dummy URI. Every call from here on targets this absolute URL.
            this.m_sServiceURI = this.m_spWebService.GetAbsoluteURL("PTC_HTTPGADGET_XUIURL");
            // Only from this point do Initialize, Validate and Finalize contact the service.
            this.m_bIsDummy = false;
        }

        /// <summary>
        /// Marks the service as initialized with no pages. CheckRange then rejects every page
        /// number.
        /// </summary>
        public virtual void SMInitEmpty() {
            this.m_nPageCount = 0;
            //'dimension a zero-length array to prevent crashes when you ask for pages of an empty service
            this.m_arPages = new object[0][];
            for (var i = 0; i < 0; i++) {
                this.m_arPages[i] = new object[2];
            }
            this.m_bInitialized = true;
        }

        public virtual string GetName() {
            try {
                return this.m_sServiceName;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { "XUIService.GetName" });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual void SetName(string Value) {
            try {
                this.m_sServiceName = Value;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.SetName", "Value", Value });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual string GetDescription() {
            try {
                return this.m_sServiceDesc;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { "XUIService.GetDescription" });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual void SetDescription(string Value) {
            try {
                this.m_sServiceDesc = Value;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.SetDescription", "Value", Value });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual string GetURI() {
            try {
                return this.m_sServiceURI;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { "XUIService.GetURI" });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual void SetURI(string Value) {
            try {
                this.m_sServiceURI = Value;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.SetURI", "Value", Value });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual string GetImageFile() {
            try {
                //For testing XUI
                return "TempImage.gif";
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { "XUIService.GetImageFile" });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual bool GetInitialized() {
            try {
                return this.m_bInitialized;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { "XUIService.GetInitialized" });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual int GetPageCount() {
            try {
                return this.m_nPageCount;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { "XUIService.GetPageCount" });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual string GetWizardPageTitle(int nPageNumber) {
            try {
                // Slot 0 of a page entry holds the title. The image file is in slot 2, the
                // instructions in slot 1 and the help in slot 3.
                return this.GetStringPageProp("XUIService::GetWizardPageTitle", nPageNumber, 0);
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.GetWizardPageTitle", "nPageNumber", nPageNumber });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual string GetWizardPageImageFile(int nPageNumber) {
            try {
                return this.GetStringPageProp("XUIService::GetWizardPageImageFile", nPageNumber, 2);
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.GetWizardPageImageFile", "nPageNumber", nPageNumber });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual IServiceContent GetContent(int nPageNumber, IXPPropertyBag pPBagSettings, Object vsaXSLParameters) {
            try {
                //Assert that the user passed us a valid property bag!
                XPAssert.AssertArgumentNotNull("Cannot pass XUIService::GetContent a null prop bag", pPBagSettings);

                //Check to make sure that a valid page number was passed in 
                this.CheckRange("XUIService::GetContent", nPageNumber);

                //create the soap envelope
                var wsdlRequest = this.InitSoapEnvelope(nPageNumber,
                                                   PT_XUI_WSDL_ARGS_SETTINGS,
                                                   pPBagSettings,
                                                   PT_XUI_WSDL_METHODS_GETPAGECONTENT);

                //add in the error code from the current service
                wsdlRequest.WriteIntegerParameter(PT_XUI_WSDL_ARGS_ERRORCODE, this.m_nCurrentResponseCode);

                //submit this envelope to our XUI service
                this.m_spWebService.Invoke(wsdlRequest, this.m_sServiceURI, PT_XUI_ACTIONURIS_SERVICE_GETPAGECONTENT, this.m_spHttpSession, this.m_nTimeoutInMS);

                // The envelope passed to Invoke is serialized afterwards and parsed as the
                // service's response document.
                var baRawResponse = wsdlRequest.Serialize();
                XPDocument pDocIn = XPBuilder.LoadDocumentFromByteArray(baRawResponse);

                //Detect if any HTML Page Nodes are in the response from this service.  
                if (this.DetectHTMLPageNode(pDocIn)) {
                    logger.Debug("Content contains at least 1 <htmlpage> entry.");
                    return this.SetupContentForTransformation(vsaXSLParameters, pDocIn);
                }
                logger.Debug("Content did not contain any <htmlpage> entries.");
                return this.TransformXUIContent(vsaXSLParameters, pDocIn);

            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, 
                   new object[] { "XUIService.GetContent", 
                       "nPageNumber", 
                       nPageNumber, 
                       "pPBagSettings", 
                       pPBagSettings, 
                       "vsaXSLParameters", 
                       vsaXSLParameters });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        private bool DetectHTMLPageNode(XPDocument pDocIn) {
            XPElement pDocElement = pDocIn.GetDocumentElement();

            // Matches <htmlpage> elements at any depth, not only under <return>.
            XPNodeList returnElements = pDocElement.GetElementsByTagName(HTML_PAGE_XML_TAG);

            return returnElements.GetLength() != 0;
        }

        private IServiceContent SetupContentForTransformation(object vsaXSLParameters, XPDocument pDocIn) {
            XPElement pDocElement = pDocIn.GetDocumentElement();
            // The page content is collected from the direct children of each <return> element.
            XPNodeList returnElements = pDocElement.GetElementsByTagName(RETURN_XML_TAG);
            int nReturnElementsCount = returnElements.GetLength();

            logger.Debug("Found {0} total return nodes.  Will search each for <htmlpage> and <page> nodes.", nReturnElementsCount);

            XUIContent toReturn = null;
            for (int i = 0; i < nReturnElementsCount; i++) {

                logger.Debug("Checking return node {0}.", i);

                // The result is created on the first <return> element. With no <return> elements
                // it stays null and the method throws, even though an <htmlpage> was detected.
                if (toReturn == null) {
                    toReturn = new XUIContent(this.m_sServiceURI, this.m_spSession, this.m_spWebService);
                }

                XPNode returnResult = returnElements.Item(i);

                XPNodeList pageResultsNodeList = returnResult.GetChildNodes();
                logger.Debug("Found {0} total sub-nodes under return node {1}.  Will check each for <htmlpage> and <page> nodes.",
                    pageResultsNodeList.GetLength(), i);

                int nResultChildNodeCount = pageResultsNodeList.GetLength();
                for (int j = 0; j < nResultChildNodeCount; j++) {
                    XPNode pageResultNode = pageResultsNodeList.Item(j);
                    String sNodeName = pageResultNode.GetNodeName();
                    // Tag names are compared without regard to case.
                    if (XPStringUtility.CompareIgnoreCase(sNodeName, HTML_PAGE_XML_TAG) == 0) {
                        toReturn.AddMarkupToTransform(this.GetHtmlPageData(pageResultNode));
                    } else if (XPStringUtility.CompareIgnoreCase(sNodeName, PAGE_XML_TAG) == 0) {
                        //If we have a full HTML page to transfrom, then make a document, import the node, then transform it.

                        var pageToTransformDoc = new XPDocument();
                        // The <page> node is deep-copied into a new document, so the transform
                        // sees it as the document root rather than inside the SOAP response.
                        XPNode pageCopy = pageToTransformDoc.ImportNode(pageResultNode, true);
                        pageToTransformDoc.AppendChild(pageCopy);

                        toReturn.AddTransformedSCI(this.PerformXSLTransformation(vsaXSLParameters, pageToTransformDoc));
                    } else {
                        // Whitespace text nodes between elements also arrive here and are logged
                        // and skipped.
                        logger.Info("Found unknown node type {0} at same node level as a <page> or <htmlpage> node.  Skipping node.", sNodeName);
                    }

                }
            }

            if (toReturn != null) {
                return toReturn;
            }
            throw this.ThrowException("XUIService.SetupContentForTransformation was passed an XPDocument with no htmlpage elements.",
                                 PT_SOAP_SERVER_ERROR);
        }

        /// <summary>
        /// Returns the first CDATA section of an &lt;htmlpage&gt;. Any later sections and plain
        /// text are ignored.
        /// </summary>
        private String GetHtmlPageData(XPNode pageResultNode) {

            XPNodeList pageResultChildNodeList = pageResultNode.GetChildNodes();
            int nTotalPageResultChildNodes = pageResultChildNodeList.GetLength();
            for (int k = 0; k < nTotalPageResultChildNodes; k++) {
                XPNode pageResultChildNode = pageResultChildNodeList.Item(k);
                if (pageResultChildNode.IsCDATASectionNode()) {
                    XPCharacterData pageContent = (XPCharacterData)pageResultChildNode;
                    return pageContent.GetData();
                }
            }
            logger.Warn("GetHtmlPageData did not find a CDATA Section in the GetContent() response from the XUI Web Service.  " +
                                  "Returning empty response.");
            // Null is passed on to AddMarkupToTransform when no CDATA section is present.
            return null;
        }

        private IServiceContent TransformXUIContent(object vsaXSLParameters, XPDocument pDocIn) {
            String sContent = this.PerformXSLTransformation(vsaXSLParameters, pDocIn);
            // The whole transformed document becomes a single content block.
            IServiceContent newContent = new XUIContent(sContent);
            return newContent;
        }

        private String PerformXSLTransformation(object vsaXSLParameters, XPDocument pDocIn) {
            // The parameters are expected as two parallel rows: row 0 holds the names and row 1
            // the values at the same index. Null, or an empty name row, means the transform gets
            // no parameters.
            var aXSLParams = (object[][])vsaXSLParameters;
            var cXSLParams = new XPHashtable();
            if (aXSLParams != null && aXSLParams[0].Length != 0) {
                for (int i = 0; i < aXSLParams[0].Length; i++) {
                    String key = XPConvert.ToString(aXSLParams[0][i]);
                    object value = aXSLParams[1][i];
                    cXSLParams.PutElement(key, value);
                }
            }

            var buffOut = new XPStringBuilder();
            this.m_cTransform.Transform(pDocIn, cXSLParams, buffOut);

            return buffOut.ToString();
        }

        public virtual bool Validate(int nPageNumber, IXPPropertyBag pPBagSettings) {
            try {

                // A dummy service makes no remote call and always reports settings as valid.
                if (!this.m_bIsDummy) {
                    //Assert that the user passed us a valid property bag!
                    XPAssert.AssertArgumentNotNull("Cannot pass XUIService::Validate a null property bag", pPBagSettings);

                    // throws if validation fails
                    this.CheckRange("XUIService::Validate", nPageNumber);

                    //create the soap envelope
                    var wsdlRequest = this.InitSoapEnvelope(nPageNumber, PT_XUI_WSDL_ARGS_SETTINGS, pPBagSettings, PT_XUI_WSDL_METHODS_VALIDATE);

                    //submit this envelope to our XUI service
                    this.m_spWebService.Invoke(wsdlRequest, this.m_sServiceURI, PT_XUI_ACTIONURIS_SERVICE_VALIDATE, this.m_spHttpSession, this.m_nTimeoutInMS);

                    // The stored code is sent with the next GetPageContent request. Any non-zero
                    // value counts as a failed validation.
                    this.m_nCurrentResponseCode = wsdlRequest.ReadIntegerParameter(PT_XUI_WSDL_RESULT);
                    if (PT_XUI_RESPONSE_OK == this.m_nCurrentResponseCode) {
                        return true;
                    }
                    logger.Info("XUIService::Validate: XUI Server failed to validate current settings. Response Code: <{0}>", this.m_nCurrentResponseCode);
                    return false;
                }
                // This branch is reached only while m_bIsDummy is still true, that is, before
                // SMInit has run.
                logger.Debug("XUIService.Validate called for an empty provider - skipping request");
                return true;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.Validate", "nPageNumber", nPageNumber, "pPBagSettings", pPBagSettings });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual void Initialize(IXPPropertyBag pPBagSettings, int nTimeoutSeconds) {
            try {

                //Check to see if we're the dummy service - if so, do not make the call to the XUI Web Service.
                //Following that, if this method has already been called once for this XUIService, then simply return.
                if (!this.m_bIsDummy) {

                    //Assert that the user passed us a valid property bag!
                    XPAssert.AssertArgumentNotNull("Cannot pass XUIService::Initialize a null property bag", pPBagSettings);

                    //If this is the second call to Initialize, stop processing.
                    if (this.m_bInitialized) {
                        return;
                    }

                    // A new HTTP session is created only here. It is shared by every later call,
                    // so the other remote calls depend on Initialize having run first.
                    this.m_spHttpSession = InternalSession.GetHttpService().CreateHttpSession();

                    logger.Debug("XUIService::InitSoapEnvelope creating soap envelope with namespace {0} and method {1}",
                        PT_XUI_NAMESPACE_SERVICE, PT_XUI_WSDL_METHODS_INITIALIZE);

                    ISOAPEnvelope wsdlRequest = null;
                    wsdlRequest = new SOAPEnvelope();
                    wsdlRequest.Clear();
                    wsdlRequest.SetRPCEncoded(this.m_nEncoding);

                    wsdlRequest.SetNamespace(PT_XUI_NAMESPACE_SERVICE);
                    wsdlRequest.SetMethod(PT_XUI_WSDL_METHODS_INITIALIZE);
                    wsdlRequest.WriteStringParameter(PT_XUI_WSDL_ARGS_LOCALE, this.m_sLocale);
                    wsdlRequest.WriteStringParameter(PT_XUI_WSDL_ARGS_NAMESPACE, this.m_sNamespace);
                    // The parent info is sent as a NamedValue array. If it is null, an empty array
                    // is sent.
                    this.AddPropBagToEnvelope(wsdlRequest, PT_XUI_WSDL_ARGS_PARENTINFO, this.m_spParentInfo);

                    logger.Debug("XUIService::Initialize - Submitting soap envelope to {0}, action {1}",
                        this.m_sServiceURI, PT_XUI_ACTIONURIS_SERVICE_INITIALIZE);

                    // The caller gives this timeout in seconds, while every other call uses
                    // m_nTimeoutInMS in milliseconds (30 becomes 30000). Values above about
                    // 2147483 seconds overflow int.
                    int nTimeoutInMilliseconds = nTimeoutSeconds * 1000; // convert to ms
                    this.m_spWebService.Invoke(wsdlRequest, this.m_sServiceURI, PT_XUI_ACTIONURIS_SERVICE_INITIALIZE, this.m_spHttpSession, nTimeoutInMilliseconds);
                    // The flag is set before GetPages is sent. If GetPages then throws, later
                    // Initialize calls return early, the page count stays 0, and every page lookup
                    // fails in CheckRange.
                    this.m_bInitialized = true;

                    // call GetPages
                    wsdlRequest.Clear();
                    wsdlRequest.SetNamespace(PT_XUI_NAMESPACE_SERVICE);
                    wsdlRequest.SetMethod(PT_XUI_WSDL_METHODS_GETPAGES);

                    this.m_spWebService.Invoke(wsdlRequest, this.m_sServiceURI,
                            PT_XUI_ACTIONURIS_SERVICE_GETPAGES, this.m_spHttpSession, this.m_nTimeoutInMS);

                    // parse results and check for success or failure, storing all returned data
                    var arPages = wsdlRequest.ReadArrayOfStruct(RETURN_XML_TAG, PT_SOAP_STRUCTS.GetInstance().m_vtXUIPage);
                    // A missing or empty page list still leaves a non-null, zero-length page array
                    // and a count of 0. Page lookups then report "no pages" instead of failing on
                    // null.
                    if (null == arPages || 0 == arPages.Length) {
                        this.SMInitEmpty();
                    } else {
                        this.m_arPages = arPages;
                        this.m_nPageCount = this.m_arPages.Length;
                    }
                } else {
                    logger.Debug("XUIService::Initialize is being called against an empty provider - skipping request");
                }

            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.Initialize", "pPBagSettings", pPBagSettings, "nTimeoutSeconds", nTimeoutSeconds });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual string GetWizardPageInstructions(int nPageNumber) {
            try {

                this.CheckRange("XUIService::GetWizardPageInstructions", nPageNumber);

                // Slot 1 holds the instructions. A null entry is returned as an empty string.
                var sInstructions = (String)this.m_arPages[nPageNumber - 1][1];
                if (null == sInstructions) {
                    sInstructions = "";
                }
                return sInstructions;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.GetWizardPageInstructions", "nPageNumber", nPageNumber });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual void Finalize(IXPPropertyBag pPBagSettings) {
            try {

                //Check to see if we're calling finalize on a the dummy service - if so, don't make the call to the XUI Server.
                if (!this.m_bIsDummy) {

                    //Assert that the user passed us a valid property bag!
                    XPAssert.AssertArgumentNotNull("Cannot pass XUIService::Finalize a null property bag", pPBagSettings);

                    String[][] arResults;

                    //create the soap envelope
                    var wsdlRequest = this.InitSoapEnvelope(-1, PT_XUI_WSDL_ARGS_SETTINGS, pPBagSettings, PT_XUI_WSDL_METHODS_FINALIZE);

                    this.m_spWebService.Invoke(wsdlRequest, this.m_sServiceURI, PT_XUI_ACTIONURIS_SERVICE_FINALIZE, this.m_spHttpSession, this.m_nTimeoutInMS);

                    // The results are read as name/value pairs, the shape ArrayToPropertyBag
                    // expects.
                    arResults = wsdlRequest.ReadArrayOfStruct(RETURN_XML_TAG, PT_SOAP_STRUCTS.GetInstance().m_vtNamedValue);

                    logger.Debug("XUIService::Finalize is updating the provider prop bag");
                    this.ArrayToPropertyBag(arResults, pPBagSettings);
                } else {
                    logger.Debug("XUIService::Finalize is being called against a dummy provider, skipping request");
                }
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.Finalize", "pPBagSettings", pPBagSettings });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual string GetWizardPageHelp(int nPageNumber) {
            try {
                this.CheckRange("XUIService::GetWizardPageHelp", nPageNumber);

                // Slot 3 holds the help text. A null entry is returned as an empty string.
                var sHelp = (String)this.m_arPages[nPageNumber - 1][3];
                if (null == sHelp) {
                    sHelp = "";
                }
                return sHelp;
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { 
                    "XUIService.GetWizardPageHelp", "nPageNumber", nPageNumber });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }


        /*-----------------------------------------------------------------------------
        '-- Utility Function: FUNCTION GetContentXML()
        '-----------------------------------------------------------------------------*/
        public virtual Object GetContentXML(int nPageNumber, IXPPropertyBag pPBagSettings) {
            try {
                //Assert that the user passed us a valid property bag!
                XPAssert.AssertArgumentNotNull("Cannot pass XUIService::GetContentXML a null property bag", pPBagSettings);

                //Check to make sure that a valid page number was passed in 
                this.CheckRange("XUIService::GetContentXML", nPageNumber);

                //create the soap envelope
                var wsdlRequest = this.InitSoapEnvelope(nPageNumber,
                                                   PT_XUI_WSDL_ARGS_SETTINGS,
                                                   pPBagSettings,
                                                   PT_XUI_WSDL_METHODS_GETPAGECONTENT);

                //add in the error code from the current service
                wsdlRequest.WriteIntegerParameter(PT_XUI_WSDL_ARGS_ERRORCODE, this.m_nCurrentResponseCode);

                //submit this envelope to our XUI service
                this.m_spWebService.Invoke(wsdlRequest,
                                      this.m_sServiceURI,
                                      PT_XUI_ACTIONURIS_SERVICE_GETPAGECONTENT,
                                      this.m_spHttpSession,
                                      this.m_nTimeoutInMS);

                // Returns the raw response bytes without the htmlpage detection or the XSL
                // transform that GetContent applies.
                return wsdlRequest.Serialize();
            } catch (Exception e) {
                var sErrPassBackMsg = Global.DescribeFuncForError(e, new Object[] { "XUIService.GetContentXML", "nPageNumber", nPageNumber, "pPBagSettings", pPBagSettings });
                logger.Warn(e, sErrPassBackMsg);
                throw (XPException.GetInstance(sErrPassBackMsg, e));
            }
        }

        public virtual String GetXSLPath() {
            // Throws NullReferenceException if SMInit has not supplied a transform.
            return this.m_cTransform.GetXSLFilePath();
        }


        //--------------------------------
        //private methods
        //--------------------------------

        private void CheckRange(string sFunctionName, int nPageNumber) {
            // Pages are numbered from 1. With 3 pages, numbers 1 to 3 pass and are read from array
            // slots 0 to 2.
            if (0 == this.m_nPageCount) {
                throw this.ThrowException("Error in " + sFunctionName + ", service has no pages", PT_SOAP_SERVER_ERROR);
            }

            // Zero, negative values and numbers past the count are all rejected with the server
            // error code.
            if (nPageNumber <= 0 || nPageNumber > this.m_nPageCount) {
                throw this.ThrowException("Error in " + sFunctionName + ", requested page " + nPageNumber +
                    " is outside the available range of 1-" + this.m_nPageCount,
                    PT_SOAP_SERVER_ERROR);
            }
        }

        /// <summary>
        /// All page string properties share this check: range-check the number, read one slot, and
        /// turn null into an empty string.
        /// </summary>
        private String GetStringPageProp(String sFunction, int nPageNumber, int nSOAPPropID) {
            this.CheckRange(sFunction, nPageNumber);

            var val = (String)this.m_arPages[nPageNumber - 1][nSOAPPropID];

            if (null == val) {
                val = "";
            }
            return val;
        }

        /*-----------------------------------------------------------------------------
        '-- Utility Function: FUNCTION InitSoapEnvelope()
        '-----------------------------------------------------------------------------*/
        private ISOAPEnvelope InitSoapEnvelope(int nPageNumber, String pBagType, IXPPropertyBag pPBagSettings, String sAction) {
            logger.Debug("XUIService::InitSoapEnvelope creating soap envelope with namespace {0} and method {1}",
                PT_XUI_NAMESPACE_SERVICE, sAction);

            ISOAPEnvelope obWSDLRequest = null;

            obWSDLRequest = new SOAPEnvelope();
            obWSDLRequest.Clear();
            obWSDLRequest.SetRPCEncoded(this.m_nEncoding);

            obWSDLRequest.SetNamespace(PT_XUI_NAMESPACE_SERVICE);
            obWSDLRequest.SetMethod(sAction);

            // -1 means "no page". Finalize passes it so that no PageNumber parameter is written.
            if (nPageNumber != -1) {
                logger.Debug("XUIService::InitSoapEnvelope setting XUI page number to {0}", nPageNumber);
                obWSDLRequest.WriteIntegerParameter(PT_XUI_WSDL_ARGS_PAGENUMBER, nPageNumber);
            }

            this.AddPropBagToEnvelope(obWSDLRequest, pBagType, pPBagSettings);

            return obWSDLRequest;
        }

        private void AddPropBagToEnvelope(ISOAPEnvelope pEnvelope, String pBagType, IXPPropertyBag pPBagSettings) {
            //A null property bag is replaced by an empty one.
            IXPPropertyBag pPBagTemp = null;

            // A null bag becomes an empty one, so an empty Settings array is still sent.
            if (null == pPBagSettings) {
                pPBagTemp = PortalObjectsFactory.CreatePropertyBag();
            } else {
                pPBagTemp = pPBagSettings;
            }

            logger.Debug("XUIService::AddPropBagToEnvelope setting XUI prop bag with {0} total elements",
                pPBagTemp.GetCount());

            //setup array for transferring
            String[][] arrNamedValue = new String[pPBagTemp.GetCount()][];
            int i;
            for (i = 0; i < pPBagTemp.GetCount(); i++) {
                arrNamedValue[i] = new String[2];
            }

            //copy key values into array
            int j = 0;
            IXPEnumerator e = pPBagTemp.GetEnumerator();
            while (e.MoveNext()) {
                String key = (string)e.GetCurrent();
                // Every value is sent as a string. Its original type is recovered only in
                // ArrayToPropertyBag, from the bag's earlier contents.
                String val = XPConvert.ToString(pPBagTemp.ReadAsObject(key));
                logger.Debug("XUIService::AddPropBagToEnvelope setting key={0} to value={1}", key, val);
                arrNamedValue[j][0] = key;
                arrNamedValue[j][1] = val;
                j = j + 1;
            }

            pEnvelope.WriteArrayOfStruct(pBagType, "NamedValue", PT_XUI_NAMESPACE_SCHEMA,
                                    PT_SOAP_STRUCTS.GetInstance().m_vtNamedValue, arrNamedValue);

        }


        /*-----------------------------------------------------------------------------
        '-- Utility Function: FUNCTION ArrayToPropertyBag
        '-----------------------------------------------------------------------------*/
        public virtual void ArrayToPropertyBag(String[][] arNameValue, IXPPropertyBag sPBag) {
            // With no results the bag is left untouched, including when the service returns
            // nothing from Finalize.
            if (arNameValue == null || arNameValue.Length == 0) {
                return;
            }

            // The clone keeps the old values so that each key's previous type decides how the
            // returned string is converted. It must be taken before RemoveAll.
            var oPBagCopy = sPBag.Clone();
            // The bag is rebuilt only from the returned pairs. Any key the service does not return
            // is dropped from the bag.
            sPBag.RemoveAll();

            // Only the first row's width is checked, and every row is assumed to have the same
            // width.
            if (arNameValue[0].Length == 2) {
                // The loop is 1-based, so i - 1 is the row index. Three pairs read rows 0, 1 and
                // 2.
                for (int i = 1; i <= arNameValue.Length; ++i) {
                    String key = arNameValue[i - 1][0], val = arNameValue[i - 1][1];
                    logger.Debug("XUIService::ArrayToPropertyBag setting key={0} to value={1}", key, val);
                    object oValue = oPBagCopy.ReadAsObject(key);

                    try {
                        // A key that was a date, int or double before is parsed back to that type.
                        // A null value is written as an empty string whatever the old type was.
                        if (oValue is XPDateTime) {
                            if (null != val) {
                                // Dates are parsed with date format style 2. A string the format
                                // cannot parse is reported through the XPException handler below,
                                // and only that key is skipped.
                                var df = XPDateFormat.GetDateInstance(2);
                                var dateVal = df.Parse(val);
                                sPBag.Write(key, dateVal);
                            } else {
                                sPBag.Write(key, "");
                            }
                        } else if (oValue is String) {
                            if (null != val) {
                                sPBag.Write(key, val);
                            } else {
                                sPBag.Write(key, "");
                            }
                        } else if (oValue is int) {
                            if (null != val) {
                                sPBag.Write(key, XPConvert.ToInteger(val));
                            } else {
                                sPBag.Write(key, "");
                            }
                        } else if (oValue is double) {
                            if (null != val) {
                                sPBag.Write(key, XPConvert.ToDouble(val));
                            } else {
                                sPBag.Write(key, "");
                            }
                        } else if (null == oValue) {
                            if (null != val) {
                                sPBag.Write(key, XPConvert.ToString(val));
                            } else {
                                sPBag.Write(key, "");
                            }
                        } else {
                            // Any other old type is logged and skipped, so the key ends up missing
                            // from the bag.
                            logger.Error("XUIService::ArraytoPropertyBag Unable to write key={0} to value={1} due to an unknown type", key, val != null ? val : "null");
                        }
                    } catch (XPException setEx) {
                        logger.Error("XUIService::ArrayToPropertyBag caught exception: {0}\n was unable to set key={1} to value={2}", setEx, key, val != null ? val : "null");
                    }
                }

            } else {
                String sErrPassBackMsg =
                    Global.ReplaceTokens("XUIService::ArraytoPropertyBag Incorrect dimension for settings array. Expected a 2-dim array, but got a {0}-dim array.",
                                        arNameValue[0].Length);
                throw (ThrowException(sErrPassBackMsg, PT_SOAP_CLIENT_ERROR));
            }
        }

    #region class-level members

        //<summary> The name of the service as it will appear in the PageCatalog.</summary>
        private String m_sServiceName = "Dummy XUI Service";

        //<summary> The description of the dummy service as it will appear in the PageCatalog.</summary>
        private String m_sServiceDesc = "Dummy XUI Service Description";

        //<summary> The URI of the dummy service.</summary>
        private String m_sServiceURI = "URI://dummy.xui.service";

        //<summary> A reference to the session that created this service.</summary>
        private IPTSession m_spSession = null;

        //<summary> A reference to the HTTP Session used to talk to the XUI Web Service.</summary>
        private IOKHttpSession m_spHttpSession = null;

        //<summary> A Web Service Reference </summary>
        private IPTWebService m_spWebService = null;

        //<summary> The AppData reference that the service will find useful in gathing additional service information.  </summary>
        private IPTState m_spAppData = null;

        //<summary> The parent info for the service - it contains information about the portal, e.g. location info for the Portal, etc. </summary> 
        private IXPPropertyBag m_spParentInfo = null;

        //<summary>The transformer that will be used to take XUI Content and transform it into appropriate Content (HTML) </summary>
        private XPXslTransform m_cTransform = null;

        //<summary>  Indicates whether the service has been Initialized. </summary>
        private bool m_bInitialized = false;

        //<summary>  Indicates whether this XUIService is a Dummy (true) or a Real (false) XUI Service. </summary>
        private bool m_bIsDummy = true;

        //<summary> The number of pages this service has. </summary>
        private int m_nPageCount = 0;

        //<summary> The current response code.  Passed back to RetrieveContent to ensure the XUI2 Web Service can
        //          set the correct setting on a control if it's reporting an error in GetPageContent() </summary>
        private int m_nCurrentResponseCode = 0;

        //<summary>  Default timeout for HTTP calls in this class, in milliseconds.  This value is initialized in SMInit.  It can be
        //           used by any method in this service but should not be overridden by that code.  </summary>
        private int m_nTimeoutInMS = 30000;

        //<summary> The locale passed to the XUI Web Service on Initialize. </summary>
        private String m_sLocale;

        //<summary> The namespace passed to the XUI Web Service on Initialize. </summary>
        private String m_sNamespace;

        //<summary> Response code indicating "OK" or success. </summary>
        private const int PT_XUI_RESPONSE_OK = 0;
	    private const String PT_XUI_WSDL_METHODS_INITIALIZE = "Initialize";
	    private const String PT_XUI_WSDL_METHODS_GETPAGECONTENT = "GetPageContent";
	    private const String PT_XUI_WSDL_METHODS_GETPAGES = "GetPages";
	    private const String PT_XUI_WSDL_METHODS_VALIDATE= "Validate";
	    private const String PT_XUI_WSDL_METHODS_FINALIZE = "Finalize";
    	
	    private const String PT_XUI_WSDL_ARGS_LOCALE = "Locale";
	    private const String PT_XUI_WSDL_ARGS_NAMESPACE = "Namespace";
	    private const String PT_XUI_WSDL_ARGS_PARENTINFO = "ParentInfo";
	    private const String PT_XUI_WSDL_ARGS_PAGENUMBER = "PageNumber";
	    private const String PT_XUI_WSDL_ARGS_SETTINGS = "Settings";
	    private const String PT_XUI_WSDL_ARGS_ERRORCODE = "ErrorCode";
    	
        private const String PT_XUI_WSDL_RESULT = "return";

        //<summary> SOAP envelope encoding values passed to SetRPCEncoded. </summary>
        private const int PT_SOAP_ENVELOPE_USE_RPC_ENCODING = 0;
        private const int PT_SOAP_ENVELOPE_USE_LITERAL_ENCODING = 3;

        //<summary> Error codes passed to ThrowException. </summary>
        private const int PT_SOAP_SERVER_ERROR = -2147024809;
        private const int PT_SOAP_CLIENT_ERROR = -2147467259;

        //<summary> A type of encoding used when SOAP fragments are created, either RPC (e.g. message-centric) or document (e.g. message-centric) </summary>
        private int m_nEncoding;

        //<summary>  Page data returned by the XUI Web Service, one entry per page.
        //           Each entry holds the title (0), instructions (1), image file (2) and help (3) of the page.</summary>
        private object[][] m_arPages;

    #endregion
    }
}
