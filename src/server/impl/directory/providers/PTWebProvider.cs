/*
 * Fetches web documents over HTTP and turns each one into named fields for indexing. Initialize
 * must run first: it takes a format 1002 repository bag and a session and sets up the shared
 * WebAgent. AttachToDocument then handles one document at a time. It downloads the URL into a temp
 * file, passes that file to an accessor chosen by ID, and has ResolveFields merge the HTTP header
 * fields with the accessor's fields into m_saFields. Every per-document getter throws until both
 * the initialized and attached flags are set. GenerateState turns a bare URL into the format 2002
 * bag that AttachToDocument reads.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openlog;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.accessors;

namespace com.dalrilia.server.impl.directory.providers
{
    /// <summary>
    /// PTWebProvider
    /// </summary>
    public class PTWebProvider : PTBase, IPTDataSourceProvider, IPTGenerateState
    {
        /// <summary>
        /// Static, so every instance of this provider logs through the same Directory-component
        /// logger.
        /// </summary>
        protected static readonly OpenLogger logger = OpenLogService.GetLogger
                (PortalLogComponents.Directory, typeof(PTWebProvider));
        /// <summary>
        /// Returned by GetDataSourceProviderCLSID, GetDataSourceCrawlProviderCLSID and
        /// GetImageUUID, so the provider names itself as its own crawl provider and image.
        /// </summary>
        public const string STR_CLSID = "{C0DD5910-8ADA-11d2-A0C6-0060979C42D8}";
        public const string c_lpctstrSettingsKey = "SOFTWARE\\Dalrilia\\5.0\\WebCrawler";
        public const string c_lpctstrRefreshTimeout = "Refresh";
        public const string c_lpctstrSubmitTimeout = "Submit";

        /// <summary>
        /// One agent per instance, reused by Initialize, AttachToDocument and GenerateState, so a
        /// timeout one call sets on it carries into the next fetch.
        /// </summary>
        internal WebAgent m_webAgent = new WebAgent();
        /// <summary>
        /// Cleared at the start of Initialize and set only at its end, so a re-initialization that
        /// throws leaves the provider unusable.
        /// </summary>
        internal bool m_bInitialized;
        /// <summary>
        /// Cleared at the start of AttachToDocument and set only after the fields are merged, so a
        /// failed attach makes every per-document getter throw.
        /// </summary>
        internal bool m_bAttached;
        internal IPTSession m_spSession;
        /// <summary>
        /// Replaced on each attach with a new accessor created from the AccessorID. The summary,
        /// image UUID, extension and indexing-file calls delegate to it.
        /// </summary>
        internal IPTAccessor m_spIAccessor;
        /// <summary>
        /// Two parallel rows built by ResolveFields, with row 0 holding field names and row 1
        /// holding values at the same indexes.
        /// </summary>
        internal object[][] m_saFields;

        internal IXPPropertyBag m_spIPBagRepositoryInfo;

        /// <summary>
        /// Holds a single section, ID 1001 with property bag format 4000. GenerateState writes the
        /// same section ID as PTC_DTM_SECT, and AttachToDocument stamps the accessor bag with the
        /// same format. GetDocumentTypeMapSections emits each entry as one column.
        /// </summary>
        private static WebDocTypeMapSection[] WebDocTypeMapSections = new[]
                {
                        new WebDocTypeMapSection(1001, 4000, "MIME",
                                                                         "The MIME section is used to map documents by Multipart Internet " +
                                                                         "Mail Extension type.", false)
                };

        /// <summary>
        /// Holds the last downloaded document. Each attach replaces it, and Shutdown deletes it.
        /// </summary>
        internal IPTTempfile m_spTempFile;

        /// <summary>
        /// In seconds. GenerateState multiplies it by 1000 before setting it on the agent.
        /// </summary>
        internal int m_lSubmitTimeout;

        /// <summary>
        /// URL of the attached document, read from PTC_UNIQUE. It is reused for the header lookup
        /// and the accessor bag.
        /// </summary>
        internal string m_sURL;

        public PTWebProvider()
        {
            m_bInitialized = false;
            m_bAttached = false;
            // Stays at 20 seconds until Initialize reads the configured value, which falls back to
            // the same 20.
            m_lSubmitTimeout = 20;
        }

        /// <param name="pBagRepositoryInfo">[in]:
        /// VARIANT of type VT_DISPATCH: IXPPropertyBag pushed.
        /// The VT_DISPATCH pointer should be of type IXPPropertyBag.
        /// The IXPPropertyBag's format should be in the PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT format.</param>
        /// <param name="lWebServiceID">[in]:
        /// This ID represents the Web Service that the Web Provider will need to attach to.</param>
        public virtual void Initialize(IXPPropertyBag pBagRepositoryInfo, IPTSession pSession, int lWebServiceID)
        {
            XPAssert.AssertArgumentNotNull("Error: Null parameter!", pBagRepositoryInfo);
            lock (GetSynchronizeLock())
            {
                // Cleared first so that if any step below throws, the getters and AttachToDocument
                // refuse to run.
                m_bInitialized = false;

                m_spIPBagRepositoryInfo = pBagRepositoryInfo;

                int nFormat = XPConvert.ToInteger(m_spIPBagRepositoryInfo.ReadAsObject("PTC_PBAGFORMAT"));
                // Only bags stamped with format 1002 are accepted; any other value throws while
                // m_bInitialized is still false.
                if (!(1002 == nFormat))
                {
                    throw ThrowException("Error in CPTWebProvider::Initialize, the PropertyBag is not in the " +
                                         "PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT format", -2147205114);
                }

                // Refresh timeout in seconds for the agent, fixed here rather than read from
                // configuration.
                int lTimeoutS = 90;
                IOKComponent crawlerSettings =
                        InternalSession.GetConfigContext().getComponentByType(
                                "http://www.dalrilia.com/config/component/types/crawlers");
                // Web file timeout from the crawlers configuration component, 20 seconds when
                // unset. Only GenerateState applies it.
                m_lSubmitTimeout = crawlerSettings.getSettingValue("crawlers:web-file-timeout", 20);
                logger.Info("Using refresh timeout of {0} seconds.", lTimeoutS);

                m_webAgent.Initialize(lTimeoutS, m_spIPBagRepositoryInfo);

                m_spSession = pSession;

                // Set last, so only a fully completed initialization counts.
                m_bInitialized = true;
            }
        }

        /// <param name="spIPBagDocumentLocation">[in]:
        /// VARIANT of type VT_DISPATCH: IXPPropertyBag pushed.
        /// The VT_DISPATCH pointer should be of type IXPPropertyBag.
        /// The IXPPropertyBag's format should be in the PT_PROPBAG_FORMAT_WEB_PROVIDER_DOC format.</param>
        /// <param name="AccessorID">A string interface to an IXPPropertyBag which should be
        /// in the PT_PROPBAG_FORMAT_WEB_ACCESSOR format.</param>
        public virtual void AttachToDocument(IXPPropertyBag spIPBagDocumentLocation, string AccessorID)
        {
            XPAssert.AssertArgumentNotNull("Error: Null parameter!", spIPBagDocumentLocation);
            XPAssert.AssertArgumentNotNull("Error: Null parameter!", AccessorID);

            lock (GetSynchronizeLock())
            {
                // AttachToDocument depends on the agent and session that Initialize sets up.
                if (!m_bInitialized)
                {
                    throw ThrowException("Web Provider Not Initialized", -2147205117);
                }

                // Clear this out
                m_bAttached = false;

                int nFormat = spIPBagDocumentLocation.ReadAsInt("PTC_PBAGFORMAT");
                // Format 2002 is the layout GenerateState produces, with the document URL under
                // PTC_UNIQUE.
                if (!(2002 == nFormat))
                {
                    throw ThrowException("Error in CPTWebProvider::AttachToDocument, the PropertyBag is not in the " +
                                         "PT_PROPBAG_FORMAT_WEB_PROVIDER_DOC format, returning PT_E_INVALIDARG", -2147205114);
                }

                string sURL;

                sURL = spIPBagDocumentLocation.ReadAsString("PTC_UNIQUE");
                m_sURL = sURL;

                // The PTC_WEB_PURL value is used only as the post URL passed to GetHeaderFields.
                sURL = spIPBagDocumentLocation.ReadAsString("PTC_WEB_PURL");
                string sPostURL = sURL;

                // Optional per-document timeout. When the bag has none, the agent keeps whatever
                // timeout it already had.
                object varTimeout = spIPBagDocumentLocation.ReadAsObject("PTC_WEB_TIME");
                if (varTimeout != null)
                {
                    m_webAgent.setTimeout(XPConvert.ToInteger(varTimeout));
                }

                // The actual download. If it throws, the attach fails and m_bAttached stays false.
                m_webAgent.OpenHttpFile(m_sURL, false, null);

                // Each attach gets a fresh temp file, and the previous document's file is deleted
                // first, so only the latest download stays on disk.
                if (m_spTempFile == null)
                {
                    // create new tempfile
                    m_spTempFile = PortalObjectsFactory.CreateTempfile();
                }
                else
                {
                    // delete the file in storage
                    m_spTempFile.Delete(true);
                    // create new tempfile
                    m_spTempFile = PortalObjectsFactory.CreateTempfile();
                }

                // The downloaded body is written to the temp file, and its full path becomes
                // PTC_FILE for the accessor.
                m_webAgent.SaveToTempFile(m_spTempFile);
                string sLocalPath = m_spTempFile.GetFullPath();
                logger.Info("CPTWebProvider::AttachToDocument: document saved to local file: " + sLocalPath);

                var varValues = new ObjectHolder();
                // A failed header fetch is only logged and saValues is used either way.
                // ResolveFields still requires a URL entry among the header fields, or it throws.
                bool bHeadersReceived = m_webAgent.GetHeaderFields(varValues, m_sURL, sPostURL);
                var saValues = (object[][]) varValues.value;
                if (!bHeadersReceived)
                {
                    logger.Warn("CPTWebProvider::AttachToDocument, GetHeaderFields failed.");
                }

                m_spIAccessor = null;

                m_spIAccessor = PTAccessorRegistry.CreateAccessor(AccessorID);

                IXPPropertyBag spIPBagAccessorHeader = PortalObjectsFactory.CreatePropertyBag();

                // Format 4000 matches the property bag format of the MIME section in
                // WebDocTypeMapSections.
                int nAccessorFormat = 4000;
                spIPBagAccessorHeader.Write("PTC_PBAGFORMAT", nAccessorFormat);
                spIPBagAccessorHeader.Write("PTC_FILE", sLocalPath);
                spIPBagAccessorHeader.Write("PTC_WEB_URL", m_sURL);
                // The character set reported by the agent for this response goes to the accessor
                // under PTC_WEB_CT.
                spIPBagAccessorHeader.Write("PTC_WEB_CT", m_webAgent.GetCharSet());

                m_spIAccessor.AttachToDocument(spIPBagAccessorHeader, m_spSession);

                // Null data is filtered out of the accessor's fields before merging. These fields
                // arrive as [field][name, value], a layout ResolveFields converts.
                object[][] accessorFields = ProviderUtilities.FilterOutNullData(m_spIAccessor.GetFields());

                varValues.value = saValues;
                var varAccessorValues =
                        new ObjectHolder { value = accessorFields };

                // ResolveFields either throws or returns true, so its result is not checked.
                ResolveFields(varValues, varAccessorValues);

                // Set only after m_saFields holds the merged fields for this document.
                m_bAttached = true;
            }
        }

        /// <summary>
        /// Needs no Initialize or attached document and touches no instance state, so it takes no
        /// lock.
        /// </summary>
        public virtual string SpecificDataSourceDescription(IXPPropertyBag spIPBagRepositoryInfo)
        {
            XPAssert.AssertArgumentNotNull("Error: Null parameter!", spIPBagRepositoryInfo);

            int lFormat = spIPBagRepositoryInfo.ReadAsInt("PTC_PBAGFORMAT");
            // Same format 1002 check as Initialize, so a bag that describes correctly will also
            // initialize.
            if (!(1002 == lFormat))
            {
                throw ThrowException("Error in CPTWebProvider::Initialize, the PropertyBag is not in the " +
                                     "PT_PROPBAG_FORMAT_WEB_PROVIDER_INIT format", -2147205114);
            }

            string sDesc =
                    "Use this data source to include documents from Web sites.";

            // Each optional setting appends one sentence only when it is present and non-empty.
            // For example, PTC_WEB_LOGIN "crawler" with no proxy login or post URL gives the base
            // sentence plus one about user 'crawler'.
            string sLogin = spIPBagRepositoryInfo.ReadAsString("PTC_WEB_LOGIN");
            if ((sLogin != null) && (sLogin.Length > 0))
            {
                string sAddDesc =
                        Global.ReplaceTokens(
                           "  It will act as user '{0}' when accessing servers using Basic Authentication.", sLogin);
                sDesc += sAddDesc;
            }

            string sProxyLogin = spIPBagRepositoryInfo.ReadAsString("PTC_WEB_PR_LOGIN");
            if ((sProxyLogin != null) && (sProxyLogin.Length > 0))
            {
                string sAddDesc =
                        Global.ReplaceTokens(
                                             "  It uses the login '{0}' when connecting to the Internet proxy server configured for this computer.",
                                             sProxyLogin);
                sDesc += sAddDesc;
            }

            string sPostURL = spIPBagRepositoryInfo.ReadAsString("PTC_WEB_PURL");
            if ((sPostURL != null) && (sPostURL.Length > 0))
            {
                string sAddDesc =
                        Global.ReplaceTokens("  It will submit a form to '{0}' when denied access to a site.", sPostURL);
                sDesc += sAddDesc;
            }

            return sDesc;
        }

        /// <param name="ppvaFields">[out, retval]:
        /// Indirect results: 
        /// VARIANT's VT holds VT_ARRAY. 
        /// The Type elements of the SAFEARRAY holds VT_BSTR
        /// and represent field names.
        /// The Values elements of the SAFEARRAY holds VT_VARIANT and represent
        /// field values.</param>
        public virtual object[][] GetFields()
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Web Provider Not Attached", -2147205117);
                }

                if (!m_bInitialized)
                {
                    throw ThrowException("Web Provider Not Initialized", -2147205117);
                }

                // Returns the array built by ResolveFields during the last AttachToDocument
                // itself, not a copy.
                return m_saFields;
            }
        }

        /// <param name="pbstrSuggestedCardName">[out, retval]: Suggested 
        /// card name.</param>
        public virtual string GetSuggestedCardName()
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Web Provider Not Attached", -2147205117);
                }

                if (!m_bInitialized)
                {
                    throw ThrowException("Web Provider Not Initialized", -2147205117);
                }

                string strSuggestedCardName = null;
                // Capability 2 tells whether the accessor can suggest a card name.
                if (m_spIAccessor.QueryCapability(2) != 0)
                {
                    strSuggestedCardName = m_spIAccessor.GetSuggestedCardName();
                    // A name over 38 characters whose first 38 characters equal the temp file's
                    // name is treated as derived from the temp file rather than the document, and
                    // is dropped.
                    if (strSuggestedCardName.Length > 38)
                    {
                        string strNamePrefix = XPStringUtility.Substring(strSuggestedCardName, 0, 38);
                        if (0 == XPStringUtility.Compare(strNamePrefix, m_spTempFile.GetFileName()))
                        {
                            strSuggestedCardName = null;
                        }
                    }
                }

                // The fallback order is the accessor's name, then the agent's suggested file name,
                // then the fixed text "Web Card".
                if (((strSuggestedCardName == null) || (strSuggestedCardName.Length == 0)))
                {
                    strSuggestedCardName = m_webAgent.GetSuggestedFileName();
                    if ((strSuggestedCardName == null) || (strSuggestedCardName.Length == 0))
                    {
                        strSuggestedCardName = "Web Card";
                    }
                }

                return strSuggestedCardName;
            }
        }

        /// <param name="pbstrDocumentSummary">[out, retval]:
        /// Returns the document's summary.</param>
        public virtual string DocumentSummary()
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Web Provider Not Attached", -2147205117);
                }

                if (!m_bInitialized)
                {
                    throw ThrowException("Web Provider Not Initialized", -2147205117);
                }

                string strDocSummary;

                // Capability 0 tells whether the accessor can summarize. Without it, the summary
                // is an empty string.
                if (m_spIAccessor.QueryCapability(0) != 0)
                {
                    strDocSummary = m_spIAccessor.DocumentSummary();
                }
                else
                {
                    return "";
                }

                return strDocSummary;
            }
        }

        /// <param name="pbstrDocumentSignature">[out, retval]:
        /// Returns a VARIANT whose data represents the document's signature.</param>
        public virtual string GetDocumentSignature()
        {
            // Always empty, with no lock or state check.
            return "";
        }

        /// <param name="pbstrImageUUID">[out, retval]:
        /// Returns the image UUID for the document that is attached to this provider.</param>
        public virtual string GetDocumentImageUUID()
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Web Provider Not Attached", -2147205117);
                }

                if (!m_bInitialized)
                {
                    throw ThrowException("Web Provider Not Initialized", -2147205117);
                }

                // Delegates to the accessor created in the last AttachToDocument once both state
                // checks pass.
                return m_spIAccessor.GetDocumentImageUUID();
            }
        }

        /// <param name="pbstrExtension">[out, retval]:
        /// Returns the extension to use for saving the document 
        /// attached to this data source provider.</param>
        public virtual string GetFileExtension()
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Web Provider Not Attached", -2147205117);
                }

                if (!m_bInitialized)
                {
                    throw ThrowException("Web Provider Not Initialized", -2147205117);
                }

                return m_spIAccessor.GetFileExtension();
            }
        }

        /// <param name="pbstrFullFilePath">[in]:
        /// String.</param>
        public virtual void WriteIndexingFile(string bstrFullFilePath)
        {
            XPAssert.AssertArgumentNotNull("Error: Null parameter!", bstrFullFilePath);
            lock (GetSynchronizeLock())
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Web Provider Not Attached", -2147205117);
                }

                if (!m_bInitialized)
                {
                    throw ThrowException("Web Provider Not Initialized", -2147205117);
                }

                // The accessor writes the indexing file for the document handed to it in
                // AttachToDocument.
                m_spIAccessor.WriteIndexingFile(bstrFullFilePath);
            }
        }

        /// <param name="pbstrGatewayURL">[out, retval]: Gateway URL.</param>
        public virtual string GetGatewayURL()
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Web Provider Not Attached", -2147205117);
                }

                if (!m_bInitialized)
                {
                    throw ThrowException("Web Provider Not Initialized", -2147205117);
                }

                string strFN = m_webAgent.GetSuggestedFileName();
                // Escapes every '#' as %23 so it is not read as a fragment marker, so "page#1"
                // becomes "page%231".
                return Global.StringReplace(strFN, "#", "%23");
            }
        }

        public virtual int GetGatewayClassID()
        {
            // Fixed gateway class for every document from this provider.
            return 18;
        }

        public virtual object[][] GetDocumentTypeMapSections()
        {
            int nSize = WebDocTypeMapSections.Length;

            // Builds five parallel rows with one column per section. The single section gives
            // [[1001], [4000], ["MIME"], [description], [false]].
            var psaSections = new object[5][];
            for (int i = 0; i < 5; i++)
            {
                psaSections[i] = new object[nSize];
            }

            for (int i = 0; i < nSize; i++)
            {   
                psaSections[0][i] = WebDocTypeMapSections[i].lSection;
                psaSections[1][i] = WebDocTypeMapSections[i].lPropBagFormatID;
                psaSections[2][i] = WebDocTypeMapSections[i].uiSectionName;
                psaSections[3][i] = WebDocTypeMapSections[i].uiSectionDesc;
                psaSections[4][i] = WebDocTypeMapSections[i].bFixedDocumentIdentifierList;
            }
            return psaSections;
        }

        public virtual object[][] GetSuggestedDocumentTypeMapEntries()
        {
            // Each known MIME mapping becomes one suggested entry in section 1001. With three
            // mappings, row 0 is [1001, 1001, 1001] and row 1 holds the three type strings.
            int nSize = WebAgent.MIME_Mappings.Length;

            var psaMIMEs = new object[2][];
            for (int i = 0; i < 2; i++)
            {
                psaMIMEs[i] = new object[nSize];
            }

            for (int i = 0; i < nSize; i++)
            {                         
                psaMIMEs[0][i] = 1001;
                psaMIMEs[1][i] = WebAgent.MIME_Mappings[i].sType;
            }
            return psaMIMEs;
        }

        public virtual string GetName()
        {
            return "World Wide Web";
        }

        public virtual string GetDescription()
        {
            return "This data source provides access to documents available on the World Wide Web.";
        }

        public virtual string GetDataSourceProviderCLSID()
        {
            return STR_CLSID;
        }

        public virtual string GetDataSourceBrowserCLSID()
        {
            return "";
        }

        public virtual string GetDataSourceCrawlProviderCLSID()
        {
            return STR_CLSID;
        }

        public virtual int QueryCapability(int QueryCapability)
        {
            // Only capability 0 reports 1. Every other code reports 0.
            switch (QueryCapability)
            {
                case 0:
                {
                    return 1;
                }
            }
            return 0;
        }

        public virtual object[][] GetCommonFields()
        {
            // Two rows of equal length, header names in row 0 and their descriptions in row 1.
            int nSize = WebAgent.HeaderFields.Length;

            var psaHeaders = new object[2][];
            for (int i = 0; i < 2; i++)
            {
                psaHeaders[i] = new object[nSize];
            }

            for (int i = 0; i < nSize; i++)
            {                
                psaHeaders[0][i] = WebAgent.HeaderFields[i].uiName;
                psaHeaders[1][i] = WebAgent.HeaderFields[i].uiDescription;
            }
            return psaHeaders;
        }

        public virtual string GetImageUUID()
        {
            return STR_CLSID;
        }

        /// <summary>
        /// Merges the HTTP header fields with the reader's fields into m_saFields as two parallel
        /// rows: row 0 holds names, row 1 holds values. The provider's URL always comes first.
        /// Reader fields come next, then any provider fields whose names the reader did not also
        /// return. The provider fields and the copy of the reader fields are changed in place, since names
        /// get overwritten with the skip marker or renamed.
        /// </summary>
        bool ResolveFields(ObjectHolder ohProviderFields, ObjectHolder ohAccessorFields)
        {
            int i;
            int j;

            // Index of the next free output column. It ends as the count of fields actually
            // written.
            int nRow = 0;
            var bsURLString = "URL";
            // A field whose name equals this marker, ignoring case, is left out of the output. It
            // marks merged duplicates, the already-used provider URL and provider fields that the
            // accessor overrides.
            string bsSkipString = "SKIP_THIS_FIELD_WHEN_RESOLVING";
            // Both strings are the same, so I only declare one string and use it twice.
            object varSkipString = bsSkipString;

            object[][] saReaderFields = (object[][]) ohAccessorFields.value;
            object[][] saProviderFields = (object[][]) ohProviderFields.value;

            // The reader fields are indexed [field][0 = name, 1 = value]; they are copied into two
            // rows like the provider fields, so the maps and the loop below read one layout.
            object[][] saAccessorFields = new object[2][];
            saAccessorFields[0] = new object[saReaderFields.Length];
            saAccessorFields[1] = new object[saReaderFields.Length];
            for (i = 0; i < saReaderFields.Length; i++)
            {
                saAccessorFields[0][i] = saReaderFields[i][0];
                saAccessorFields[1][i] = saReaderFields[i][1];
            }

            // The provider fields come as two rows of equal length, so the count is the length of
            // row 0. Null header data counts as zero fields. The reader fields now use the same two
            // rows, so their count is also the length of row 0. Example: 5 headers
            // and 3 reader fields give an output sized 8 before it is trimmed.
            int nProviderFields = (saProviderFields == null) ? 0 : saProviderFields[0].Length;
            int nAccessorFields = saAccessorFields[0].Length;

            m_saFields = null;
            m_saFields = new object[2][];
            for (int k = 0; k < 2; k++)
            {
                // Sized for every field from both sides as an upper bound. Skipped fields leave
                // the tail empty until it is trimmed below.
                m_saFields[k] = new object[nProviderFields + nAccessorFields];
            }

            var varValue = new ObjectHolder();

            var mapPF = new XPHashtable();
            // PutNamesInMap folds duplicate names before any lookup, so each map entry points at
            // the single surviving field of that name.
            PutNamesInMap(saProviderFields, mapPF, bsSkipString);


            var mapAF = new XPHashtable();
            PutNamesInMap(saAccessorFields, mapAF, bsSkipString);

            // First find the URL for the provider.
            // and mark it with a Skip so that the an accessor doesn't return a URL field (in there is one)
            if (!GetFieldValueAndMarkSkip(saProviderFields, mapPF, bsURLString, varValue, bsSkipString))
            {
                // Now, it's really strange if the URL field isn't there!
                throw ThrowException("Error in CPTWebProvider::ResolveFields, the Provider URL could not be found",
                                     -2147467259);
            }

            // The provider's URL is always output column 0.
            PutFieldNameAndValue(m_saFields, nRow, bsURLString, varValue.value);
            nRow++;

            for (i = 0; i < nAccessorFields; i++)
            {
                // first the accessor's URL field (if any) is renamed, since the provider's URL is already in the output
                object varAFType = saAccessorFields[0][i];
                var bsAFType = (string) varAFType;
                // Only an accessor field named exactly "URL" is renamed, so it cannot clash with
                // the provider's URL already in column 0.
                if (0 == bsAFType.CompareTo(bsURLString))
                {
                    var bsRenameURL = new ObjectHolder();
                    bsRenameURL.value = bsAFType;
                    CreateUnusedName(mapAF, bsRenameURL);
                    bsAFType = (string) bsRenameURL.value;
                    // Keeps mapAF keyed by the new name rather than "URL", so it still matches the
                    // renamed field.
                    mapAF.PutElement(bsAFType, i);
                    mapAF.RemoveElement(bsURLString);

                    varAFType = bsAFType;
                    saAccessorFields[0][i] = varAFType;
                }
                // Mark those fields in the Provider's collection if they have the same name as in the accessor.
                // Accessor field values are preffered over those of the provider.
                if (mapPF.ContainsKey(bsAFType))
                {
                    // A provider field with the same name is marked as skipped, so only the
                    // accessor's value reaches the output.
                    int lIndex = XPConvert.ToInteger(mapPF.GetElement(bsAFType));
                    saProviderFields[0][lIndex] = varSkipString;
                }

                // Put the accessor field into the collections
                if (0 != XPStringUtility.CompareIgnoreCase(bsAFType, bsSkipString))
                {
                    // Accessor fields are written before the remaining provider fields, so they
                    // come right after the URL.
                    varValue.value = saAccessorFields[1][i];
                    PutFieldNameAndValue(m_saFields, nRow, bsAFType, varValue.value);
                    nRow++;
                }
            }

            // Provider fields go last. The URL, duplicates and names the accessor also has are
            // already marked and skipped here.
            for (j = 0; j < nProviderFields; j++)
            {
                // Put the provider field into the collections
                object varType = saProviderFields[0][j];
                var bsType = (string) varType;
                if (0 != XPStringUtility.CompareIgnoreCase(bsType, bsSkipString))
                {
                    varValue.value = saProviderFields[1][j];
                    PutFieldNameAndValue(m_saFields, nRow, varType, varValue.value);
                    nRow++;
                }
            }

            // Trims the empty tail. For headers URL, Content-Type, Server and reader fields Title,
            // Content-Type, the output is URL, Title, Content-Type (reader value), Server. That
            // makes nRow 4 against a capacity of 5, so the trimmed arrays hold 4 columns.
            if (nRow < m_saFields[0].Length)
            {
                var saFieldsRet = new object[2][];
                for (int k = 0; k < 2; k++)
                {
                    saFieldsRet[k] = new object[nRow];
                }

                for (int k = 0; k < nRow; k++)
                {
                    saFieldsRet[0][k] = m_saFields[0][k];
                    saFieldsRet[1][k] = m_saFields[1][k];
                }

                m_saFields = null;
                m_saFields = saFieldsRet;
            }

            return true;
        }

        /// <summary>
        /// Records each name's first index in the map and folds later duplicates into that first
        /// field, marking each duplicate with the skip marker. A non-empty duplicate value is
        /// joined in front of the kept value with ", ", so names Server, Server with values a, b
        /// leave "b, a" at index 0. An empty duplicate value is simply dropped.
        /// </summary>
        bool PutNamesInMap(object[][] psaFields, IXPDictionary pmapResults, string sSkipString)
        {
            if (pmapResults == null)
            {
                pmapResults = new XPHashtable();
            }

            int i;
            // psaFields must have both a name row and a value row, with the value row at least as
            // long as the name row.
            int iEnd = psaFields[0].Length;

            for (i = 0; i < iEnd; i++)
            {
                var varType = (string) psaFields[0][i];
                string bsType = varType;

                if (pmapResults.ContainsKey(bsType))
                {
                    string valSep = ", ";
                    int iElem = XPConvert.ToInteger(pmapResults.GetElement(bsType));
                    // Values of duplicate names are cast to string, so they must be strings or
                    // null.
                    string bsAddVal = (string) psaFields[1][i];
                    if ((bsAddVal != null) && (bsAddVal.Length > 0))
                    {
                        string bsVal = (string) psaFields[1][iElem];
                        if ((bsVal != null) && (bsVal.Length > 0))
                        {
                            bsAddVal = bsAddVal + valSep + bsVal;
                            psaFields[1][iElem] = bsAddVal;
                        }
                        else
                        {
                            // When the kept value is empty, the duplicate's non-empty value
                            // replaces it instead of being joined.
                            psaFields[1][iElem] = psaFields[1][i];
                        }
                        varType = sSkipString;
                    }
                    else
                    {
                        varType = sSkipString;
                    }

                    psaFields[0][i] = varType;
                }
                else
                {
                    pmapResults.PutElement(bsType, i);
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the value of the field registered under sFieldName into pvarValue, then
        /// overwrites that field's name with the skip marker so later passes omit it. It returns
        /// false, leaving both arrays untouched, when the map lacks the name.
        /// </summary>
        bool GetFieldValueAndMarkSkip(object[][] psaFields, IXPDictionary pmapFields, string sFieldName,
                                             ObjectHolder pvarValue, string sSkipString)
        {
            if (pmapFields == null)
            {
                pmapFields = new XPHashtable();
            }

            if (!pmapFields.ContainsKey(sFieldName))
            {
                return false;
            }

            int lIndex = XPConvert.ToInteger(pmapFields.GetElement(sFieldName));

            pvarValue.value = psaFields[1][lIndex];
            psaFields[0][lIndex] = sSkipString;

            return true;
        }

        /// <summary>
        /// Writes one output column. lRow must be below the length of both rows.
        /// </summary>
        bool PutFieldNameAndValue(object[][] psaFields, int lRow, object pvarName, object pvarValue)
        {
            psaFields[0][lRow] = pvarName;
            psaFields[1][lRow] = pvarValue;

            return true;
        }

        /// <summary>
        /// Builds a name from the "Accessor {0}" template and, while the map already holds it,
        /// appends " 1", " 2" and so on. If the candidate with " 1" is also taken, the result ends
        /// with " 2". It gives up with false and leaves ohName unchanged after 1000 tries.
        /// </summary>
        bool CreateUnusedName(IXPDictionary pmapFields, ObjectHolder ohName)
        {
            var bsName = (string) ohName.value;
            string pszAccessorNumSrc = Global.ReplaceTokens("Accessor {0}", bsName);

            string bsAccessorNum = pszAccessorNumSrc;
            int lAccessorIndex = 1;

            while (pmapFields.ContainsKey(bsAccessorNum))
            {
                bsAccessorNum = pszAccessorNumSrc + " " + XPConvert.ToString(lAccessorIndex);
                ++lAccessorIndex;

                if (1000 < lAccessorIndex)
                {
                    logger.Warn("Error in CPTWebProvider::CreateUnusedName, infinite loop detected, returning false");
                    return false;
                }
            }

            ohName.value = bsAccessorNum;

            return true;
        }

        #region IPTGenerateState Members

        /// <summary>
        /// Needs only Initialize, not an attached document. It fetches the URL to learn its content
        /// type.
        /// </summary>
        public virtual IXPPropertyBag GenerateState(object varSourceDoc)
        {
            if (!m_bInitialized)
            {
                throw ThrowException("Web Provider Not Initialized", -2147205117);
            }

            if (!(varSourceDoc is String))
            {
                throw ThrowException("input must be of type String", -2147024809);
            }

            var sURL = (string) varSourceDoc;
            if (sURL == null)
            {
                throw ThrowException("Error in CPTWebProvider::GenerateState, varSourceDoc must contain the URL" +
                                     " as a String!", -2147024809);
            }

            string sHttpURL = sURL;
            if (!m_webAgent.IsHttpURL(sHttpURL) && (sHttpURL.Length > 0))
            {
                sHttpURL = "http://" + sHttpURL;
            }

            logger.Info("Using submit timeout (seconds) :", XPConvert.ToString(m_lSubmitTimeout));
            // Converts seconds to milliseconds, so 20 becomes 20000. The value stays on the shared
            // agent afterwards.
            m_webAgent.m_lTimeoutMS = m_lSubmitTimeout*1000;
            m_webAgent.OpenHttpFile(sHttpURL, false, "");

            string sContentType = m_webAgent.GetContentType(false);

            // Falls back to text/html when the response reports no content type.
            if ((sContentType == null) || (sContentType.Length == 0))
            {
                sContentType = "text/html";
            }

            IXPPropertyBag spIndexingInfo = PortalObjectsFactory.CreatePropertyBag();
            // Format 2002 with the URL under PTC_UNIQUE is exactly what AttachToDocument requires,
            // and section 1001 is the MIME section.
            spIndexingInfo.Write("PTC_PBAGFORMAT", 2002);
            spIndexingInfo.Write("PTC_DTM_SECT", 1001);
            spIndexingInfo.Write("PTC_UNIQUE", sHttpURL);
            spIndexingInfo.Write("PTC_DOC_ID", sContentType);

            return spIndexingInfo;
        }

        #endregion

        #region IPTDataSourceProvider Members

        public virtual void Shutdown()
        {
            // Deletes the last downloaded document, if any attach ever created one.
            if (!(m_spTempFile == null))
            {
                m_spTempFile.Delete(true);
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds the five values that GetDocumentTypeMapSections emits, in this order, as one column
    /// per section.
    /// </summary>
    internal class WebDocTypeMapSection
    {
        internal int lSection;
        internal int lPropBagFormatID;
        internal string uiSectionName;
        internal string uiSectionDesc;
        internal bool bFixedDocumentIdentifierList;

        internal WebDocTypeMapSection(int sec, int format, string name, string Desc, bool id)
        {
            lSection = sec;
            lPropBagFormatID = format;
            uiSectionName = name;
            uiSectionDesc = Desc;
            bFixedDocumentIdentifierList = id;
        }
    }
}
