/*
 * Turns a gadget object or an object ID plus class ID into a content provider, and asks that
 * provider for content. Access checks and an enabled check run along the way. All eight public
 * GetContent overloads feed GetContentInternal. They differ only in whether the content ID is a
 * string or an int, and whether the object is a live gadget or a numeric ID. GetContentInternal
 * picks a cache entry, a gadget info and a provider by class ID, refuses disabled entries, then
 * calls the provider. OpenGadgetInfo builds gadget info from a security-checked gadget cache
 * entry. Every public method logs a failure as a warning and rethrows it wrapped with a
 * description of its arguments.
 */
namespace com.dalrilia.server.impl.webservice {
    using System;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.portlet;
    using com.dalrilia.server.impl.community;
    using com.dalrilia.openkernel.log;
    using com.dalrilia.openlog;
    using com.dalrilia.openfoundation.util;
    
    
    public class PTGadgetGateway : PTBase, IPTGadgetGateway, IPTUnknown {
        
        /// <summary>
        /// Created once in the static constructor under the web service log component and shared by
        /// all instances; used for debug traces on the gadget-object path and for warnings in every
        /// catch block.
        /// </summary>
        private static readonly OpenLogger logger;
        
        /// <summary>
        /// Seconds passed to the security-checked web service lookup when the class ID is 47; the
        /// other web service lookups pass the owning object's last-modified value instead.
        /// </summary>
        private const int g_nWebServiceCacheTimeoutSec = 1200;
        
        /// <summary>
        /// Set once by the constructor and never replaced; it supplies the user session, the
        /// security context for cache lookups and the current user ID for error text, so it must be
        /// non-null before any GetContent or OpenGadgetInfo call.
        /// </summary>
        private InternalSession m_spInternalSession;
        
        static PTGadgetGateway() {
            logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.WebService, typeof(com.dalrilia.server.impl.webservice.PTGadgetGateway));
        }
        
        /// <summary>
        /// Stores the given session as is, without checking it for null.
        /// </summary>
        public PTGadgetGateway(InternalSession session) {
            this.m_spInternalSession = session;
        }
        
        /// <summary>
        /// Fetches the gadget from object cache 43 through the security-checked lookup, so a user
        /// without rights gets null back; that null is raised through ThrowException with the
        /// current user ID and the gadget ID in the message.
        /// </summary>
        private GadgetCacheEntry GetGadgetEntry(int nGadgetID) {
            DalriliaObjectCache objectCache = Global.GetCache(43);
            GadgetCacheEntry entry = ((GadgetCacheEntry)(objectCache.FindOrCreateObjectCheckSecurity(nGadgetID, this.m_spInternalSession)));
            if ((null == entry)) {
                this.ThrowException((("CPTGadgetGateway.GetGadgetEntry: user with ID " + this.m_spInternalSession.GetSessionInfo().GetCurrentUserID()) 
                                + (" doesn\'t have rights to access portlet with ID " + nGadgetID)), -2147024891);
            }
            return entry;
        }
        
        /// <summary>
        /// A non-null sContentID selects the string form of the provider call, otherwise nContentID
        /// is used. A non-null pGadget replaces nObjectID and makes nClassID irrelevant. The card
        /// branch may overwrite sContentID and lMode before the provider sees them.
        /// </summary>
        private IPTContent GetContentInternal(object vAppDataStateObject, string sContentID, int nContentID, IPTGadget pGadget, int nObjectID, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            // Checked before any lookup, so it applies to every branch; for example -1 is
            // rejected, while 0, which the community overloads pass for no community, is accepted.
            if ((nPageContainerObjectID < 0)) {
                this.ThrowException("CPTGadgetGateway.GetContent: invalid page container object id < 0 passed in.", -2147024809);
            }
            IPTSession session = this.m_spInternalSession.GetSession();
            // These stay null until a branch fills them; prefsProvider is set only on the
            // gadget-object path, so every other path hands the provider null admin settings.
            IPTAdminSettings prefsProvider = null;
            IPTGadgetCacheSite gadgetCacheSite = null;
            IPTGadgetInfo info = null;
            IPTGadgetAssociatedContentProvider contentProvider = null;
            // The gadget-object path: the gadget's own ID replaces nObjectID, and nClassID is
            // never consulted, so the unsupported-class error below cannot occur here.
            if ((null != pGadget)) {
                ((IOKLogger)(PTGadgetGateway.logger)).Debug("Processing Portlet Object - that means we are in admin settings.");
                // The gadget itself serves as the admin settings source; if it does not implement
                // IPTAdminSettings, this cast throws InvalidCastException.
                prefsProvider = ((IPTAdminSettings)(pGadget));
                IPTServerContext pServerContext = pGadget;
                nObjectID = pServerContext.GetObjectID();
                int accessLevel = pServerContext.GetAccessLevel();
                // Access levels below 7 are refused; for example 6 fails and 7 passes.
                if ((7 > accessLevel)) {
                    this.ThrowException(("Access denied. You must have Edit rights to edit admin prefs on portlet ID " + nObjectID), -2147024891);
                }
                int webService = pGadget.GetWebServiceID();
                WebServiceCache webServiceCache = ((WebServiceCache)(Global.GetCache(47)));
                // The web service entry is fetched with the insecure lookup, keyed on the gadget's
                // web service ID and given the gadget's last-modified value; the access-level test
                // above is the permission check made on this path.
                WebServiceCacheEntry entry = ((WebServiceCacheEntry)(webServiceCache.FindOrCreateObjectInsecure(webService, this.m_spInternalSession, ((IPTObject)(pGadget)).GetLastModified())));
                gadgetCacheSite = entry;
                // An explicit cast: a provider lacking the associated-content interface throws
                // InvalidCastException here instead of reaching the null check further down.
                contentProvider = ((IPTGadgetAssociatedContentProvider)(entry.GetGadgetProvider(this.m_spInternalSession)));
                info = new PTMyPortalGadgetInfo(nObjectID, pGadget, this.m_spInternalSession, nPageID, nPageContainerClassID, nPageContainerObjectID);
                ((IOKLogger)(PTGadgetGateway.logger)).Debug("Finished processing Portlet Object - that means that the pointer was good.");
            }
            else {
                // Class 43 resolves a gadget by ID; GetGadgetEntry applies the per-user security
                // check and raises an error when access is denied.
                if ((43 == nClassID)) {
                    GadgetCacheEntry gadgetEntry = this.GetGadgetEntry(nObjectID);
                    // Alignment stays 0 when the cache entry holds no gadget object; otherwise the
                    // gadget's own alignment goes into the info.
                    int gfxAlignment = 0;
                    object gObj = gadgetEntry.GetGadget();
                    if ((null != gObj)) {
                        IPTGadget gadget = ((IPTGadget)(gObj));
                        gfxAlignment = gadget.GetAlignment();
                    }
                    gadgetCacheSite = gadgetEntry;
                    info = new PTMyPortalGadgetInfo(gadgetCacheSite, this.m_spInternalSession, nPageID, nPageContainerClassID, nPageContainerObjectID, gfxAlignment);
                    contentProvider = gadgetEntry.GetGadgetProvider(this.m_spInternalSession) as IPTGadgetAssociatedContentProvider;
                }
                else {
                    // Class 18 is resolved through the catalog to the card, then to the card's
                    // data source, whose repository bag and web service drive the rest of this
                    // branch.
                    if ((18 == nClassID)) {
                        IPTCatalog catalog = session.GetCatalog();
                        IPTCard card = ((IPTCard)(catalog.OpenCard(nObjectID, false)));
                        int dsid = card.GetDataSourceID();
                        IPTObjectManager sources = session.GetDataSources();
                        IPTDataSource datasource = ((IPTDataSource)(sources.Open(dsid, false)));
                        IXPPropertyBag dsRepositoryBag = datasource.GetRepositoryInfo();
                        IXPPropertyBag docLocation = card.GetDocumentLocation();
                        string pt_soap_open = dsRepositoryBag.ReadAsString("PTC_SOAP_OPEN");
                        // When the data source's PTC_SOAP_OPEN setting is exactly "FILE", the data
                        // source provider itself is returned as the content. This skips the web
                        // service cache, the enabled check, the user interface lookup and the
                        // content-ID logic below.
                        if (((null != pt_soap_open) 
                                    && (0 == pt_soap_open.CompareTo("FILE")))) {
                            string dsCLSID = datasource.GetDataSourceProviderCLSID();
                            IPTDataSourceProvider provider = ProvidersFactory.CreateDataSourceProvider(dsCLSID);
                            // Initialize has to run before AttachToDocument; the provider is then
                            // attached to the card's document location and cast to IPTContent,
                            // which throws if the provider does not implement it.
                            provider.Initialize(dsRepositoryBag, session, datasource.GetWebServiceID());
                            provider.AttachToDocument(docLocation, "CLICK_THROUGH");
                            return ((IPTContent)(provider));
                        }
                        // The caller's content ID is replaced by the value of card property 106 as
                        // a string; if that value is null, the integer content ID is used for the
                        // provider call instead.
                        IPTCardPropertyValues cardPropertyValues = card.GetPropertyValues();
                        IPTCardPropertyValue cardPropertyValue = cardPropertyValues.GetItem(106);
                        sContentID = cardPropertyValue.GetFieldValueAsString();
                        int webservice = datasource.GetWebServiceID();
                        // For this one provider CLSID the repository bag is emptied first, so
                        // after the write below it holds only PTC_UNIQUE.
                        if (0 == XPStringUtility.Compare("{C0DD5910-8ADA-11d2-A0C6-0060979C42D8}", datasource.GetDataSourceProviderCLSID())) {
                            dsRepositoryBag.RemoveAll();
                            // Remove the DS bag settings, they're not used by FILEMGR
                        }
                        // The document's PTC_UNIQUE value is copied into the repository bag, and
                        // that bag becomes the settings bag of the gadget info.
                        string documentUnique = docLocation.ReadAsString("PTC_UNIQUE");
                        dsRepositoryBag.Write("PTC_UNIQUE", documentUnique);
                        WebServiceCache webServiceCache = ((WebServiceCache)(Global.GetCache(47)));
                        WebServiceCacheEntry entry = ((WebServiceCacheEntry)(webServiceCache.FindOrCreateObjectInsecure(webservice, this.m_spInternalSession, ((IPTObject)(datasource)).GetLastModified())));
                        gadgetCacheSite = entry;
                        // The info reports the data source ID under class 35, the same class the
                        // data-source branch uses, rather than the card's ID and class.
                        info = new WebServiceGadgetInfo(this.m_spInternalSession, nPageID, nPageContainerClassID, nPageContainerObjectID, dsRepositoryBag, dsid, 35);
                        // The caller's mode is overridden: card content is always requested in
                        // mode 6.
                        lMode = 6;
                        contentProvider = ((IPTGadgetAssociatedContentProvider)(entry.GetGadgetProvider(this.m_spInternalSession)));
                    }
                    else {
                        // Class 35 opens the data source by ID and passes its repository bag
                        // unchanged to the info, with no PTC_UNIQUE added.
                        if ((35 == nClassID)) {
                            IPTObjectManager sources = session.GetDataSources();
                            IPTDataSource datasource = ((IPTDataSource)(sources.Open(nObjectID, false)));
                            int webservice = datasource.GetWebServiceID();
                            WebServiceCache webServiceCache = ((WebServiceCache)(Global.GetCache(47)));
                            WebServiceCacheEntry entry = ((WebServiceCacheEntry)(webServiceCache.FindOrCreateObjectInsecure(webservice, this.m_spInternalSession, ((IPTObject)(datasource)).GetLastModified())));
                            gadgetCacheSite = entry;
                            info = new WebServiceGadgetInfo(this.m_spInternalSession, nPageID, nPageContainerClassID, nPageContainerObjectID, datasource.GetRepositoryInfo(), nObjectID, 35);
                            contentProvider = ((IPTGadgetAssociatedContentProvider)(entry.GetGadgetProvider(this.m_spInternalSession)));
                        }
                        else {
                            // Class 46 mirrors the data-source branch but opens a federated portal
                            // and uses its provider info as the settings bag.
                            if ((46 == nClassID)) {
                                IPTObjectManager portals = session.GetFederatedPortals();
                                IPTFederatedPortal datasource = ((IPTFederatedPortal)(portals.Open(nObjectID, false)));
                                int webservice = datasource.GetWebServiceID();
                                WebServiceCache webServiceCache = ((WebServiceCache)(Global.GetCache(47)));
                                WebServiceCacheEntry entry = ((WebServiceCacheEntry)(webServiceCache.FindOrCreateObjectInsecure(webservice, this.m_spInternalSession, ((IPTObject)(datasource)).GetLastModified())));
                                gadgetCacheSite = entry;
                                info = new WebServiceGadgetInfo(this.m_spInternalSession, nPageID, nPageContainerClassID, nPageContainerObjectID, datasource.GetProviderInfo(), nObjectID, 46);
                                contentProvider = ((IPTGadgetAssociatedContentProvider)(entry.GetGadgetProvider(this.m_spInternalSession)));
                            }
                            else {
                                if ((47 == nClassID)) {
                                    // vObject was really a WebServiceID:
                                    WebServiceCache webServiceCache = ((WebServiceCache)(Global.GetCache(47)));
                                    // Unlike the other web service lookups, this one is
                                    // security-checked and uses the fixed timeout rather than a
                                    // last-modified value.
                                    WebServiceCacheEntry entry = ((WebServiceCacheEntry)(webServiceCache.FindOrCreateObjectCheckSecurity(nObjectID, this.m_spInternalSession, g_nWebServiceCacheTimeoutSec)));
                                    gadgetCacheSite = entry;
                                    // No settings bag is available when only a web service ID is
                                    // known, so the info gets null.
                                    info = new WebServiceGadgetInfo(this.m_spInternalSession, nPageID, nPageContainerClassID, nPageContainerObjectID, null, nObjectID, 47);
                                    contentProvider = ((IPTGadgetAssociatedContentProvider)(entry.GetGadgetProvider(this.m_spInternalSession)));
                                }
                                else {
                                    // Any class ID other than 43, 18, 35, 46 or 47 is rejected,
                                    // reporting the class ID in the message.
                                    this.ThrowException(("Error in CPTGadgetGateway.GetContent, gateway does not support this object type, nClassID=" + nClassID), -2147024809);
                                }
                            }
                        }
                    }
                }
            }
            IPTUserInterface userInterface = null;
            // A user interface is looked up only for a non-empty name; null or "" leaves it null
            // for the provider.
            if (((null != bstrUserInterface) 
                        && (0 < bstrUserInterface.Length))) {
                userInterface = PTUserInterfaceCache.PT_USERINTERFACE_CACHE.GetObject(session, bstrUserInterface);
            }
            // A portlet's provider that lacks the interface (an intrinsic portlet's) leaves it null,
            // and so does a provider that comes back null.
            if ((null == contentProvider)) {
                // This is defensive programming - untrusted portlet might be passed into this method.
                this.ThrowException("Invalid request. The provider does not support gateway access to associated content.", -2147204093);
            }
            // Server might disable the webservice - stop it in transit if it is disabled.
            bool enabled = gadgetCacheSite.GetEnabled();
            if ((false == enabled)) {
                // The entry's own disabled message becomes the exception text.
                string message = gadgetCacheSite.GetDisabledMessage();
                this.ThrowException(message, -2147203534);
            }
            IPTContent retval = null;
            // For example, after the card branch has filled sContentID from the card property, the
            // string overload is called even if the caller passed an integer ID.
            if ((null == sContentID)) {
                retval = contentProvider.GetContent(lMode, nContentID, vAppDataStateObject, session, info, prefsProvider, userInterface);
            }
            else {
                retval = contentProvider.GetContent(lMode, sContentID, vAppDataStateObject, session, info, prefsProvider, userInterface);
            }
            return retval;
        }
        
        /// <summary>
        /// String content ID with a live gadget. Both are asserted non-null. The community ID
        /// becomes the page container: 0 gives class 518 with object 0, and 25 gives class 512 with
        /// object 25.
        /// </summary>
        public virtual IPTContent GetContent(object vAppDataStateObject, string vContentID, IPTGadget vObject, int nClassID, int nPageID, int nCommunityID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            try {
                XPAssert.AssertArgumentNotNull("PTGadgetGateway.GetContent, vContentID is null", vContentID);
                XPAssert.AssertArgumentNotNull("PTGadgetGateway.GetContent, vObject is null", vObject);
                // The object ID argument is 0 because the gadget path replaces it with the
                // gadget's own ID.
                return this.GetContentInternal(vAppDataStateObject, vContentID, 0, vObject, 0, nClassID, nPageID, ((0 == nCommunityID) 
                                ? 518 : 512), nCommunityID, bstrUserInterface, lMode, bReturnAllGadgets);
            }
            catch (System.Exception exc) {
                // The description pairs the function name with the name and value of every
                // argument. It is logged as a warning and then passed with the caught exception to
                // XPException.GetInstance, whose result is thrown.
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.GetContent", "vAppDataStateObject", vAppDataStateObject, "vContentID", vContentID, "vObject", vObject, "nClassID", nClassID, "nPageID", nPageID, "nCommunityID", nCommunityID, "bstrUserInterface", bstrUserInterface, "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// String content ID with a numeric object ID, so nClassID chooses the branch; only the
        /// content ID can be null and is asserted.
        /// </summary>
        public virtual IPTContent GetContent(object vAppDataStateObject, string vContentID, int vObject, int nClassID, int nPageID, int nCommunityID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            try {
                XPAssert.AssertArgumentNotNull("PTGadgetGateway.GetContent, vContentID is null", vContentID);
                return this.GetContentInternal(vAppDataStateObject, vContentID, 0, null, vObject, nClassID, nPageID, ((0 == nCommunityID) 
                                ? 518 : 512), nCommunityID, bstrUserInterface, lMode, bReturnAllGadgets);
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.GetContent", "vAppDataStateObject", vAppDataStateObject, "vContentID", vContentID, "vObject", vObject, "nClassID", nClassID, "nPageID", nPageID, "nCommunityID", nCommunityID, "bstrUserInterface", bstrUserInterface, "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// Integer content ID with a live gadget; only the gadget is asserted, since an int cannot
        /// be null.
        /// </summary>
        public virtual IPTContent GetContent(object vAppDataStateObject, int vContentID, IPTGadget vObject, int nClassID, int nPageID, int nCommunityID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            try {
                XPAssert.AssertArgumentNotNull("PTGadgetGateway.GetContent, vObject is null", vObject);
                return this.GetContentInternal(vAppDataStateObject, null, vContentID, vObject, 0, nClassID, nPageID, ((0 == nCommunityID) 
                                ? 518 : 512), nCommunityID, bstrUserInterface, lMode, bReturnAllGadgets);
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.GetContent", "vAppDataStateObject", vAppDataStateObject, "vContentID", vContentID, "vObject", vObject, "nClassID", nClassID, "nPageID", nPageID, "nCommunityID", nCommunityID, "bstrUserInterface", bstrUserInterface, "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// Both IDs are ints, so nothing is asserted; a negative community ID maps to container
        /// class 512 with that negative object ID, and GetContentInternal rejects it.
        /// </summary>
        public virtual IPTContent GetContent(object vAppDataStateObject, int vContentID, int vObject, int nClassID, int nPageID, int nCommunityID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            try {
                return this.GetContentInternal(vAppDataStateObject, null, vContentID, null, vObject, nClassID, nPageID, ((0 == nCommunityID) 
                                ? 518 : 512), nCommunityID, bstrUserInterface, lMode, bReturnAllGadgets);
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.GetContent", "vAppDataStateObject", vAppDataStateObject, "vContentID", vContentID, "vObject", vObject, "nClassID", nClassID, "nPageID", nPageID, "nCommunityID", nCommunityID, "bstrUserInterface", bstrUserInterface, "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// Explicit page container values are passed through unchanged; a negative container object
        /// ID is rejected inside GetContentInternal.
        /// </summary>
        public virtual IPTContent GetContent(object vAppDataStateObject, string vContentID, IPTGadget vObject, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            try {
                XPAssert.AssertArgumentNotNull("PTGadgetGateway.GetContent, vContentID is null", vContentID);
                XPAssert.AssertArgumentNotNull("PTGadgetGateway.GetContent, vObject is null", vObject);
                return this.GetContentInternal(vAppDataStateObject, vContentID, 0, vObject, 0, nClassID, nPageID, nPageContainerClassID, nPageContainerObjectID, bstrUserInterface, lMode, bReturnAllGadgets);
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.GetContent", "vAppDataStateObject", vAppDataStateObject, "vContentID", vContentID, "vObject", vObject, "nClassID", nClassID, "nPageID", nPageID, "nPageContainerClassID", nPageContainerClassID, "nPageContainerObjectID", nPageContainerObjectID, "bstrUserInterface", bstrUserInterface, "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// Numeric object with explicit container: class ID picks the branch, and the string
        /// content ID is asserted non-null.
        /// </summary>
        public virtual IPTContent GetContent(object vAppDataStateObject, string vContentID, int vObject, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            try {
                XPAssert.AssertArgumentNotNull("PTGadgetGateway.GetContent, vContentID is null", vContentID);
                return this.GetContentInternal(vAppDataStateObject, vContentID, 0, null, vObject, nClassID, nPageID, nPageContainerClassID, nPageContainerObjectID, bstrUserInterface, lMode, bReturnAllGadgets);
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.GetContent", "vAppDataStateObject", vAppDataStateObject, "vContentID", vContentID, "vObject", vObject, "nClassID", nClassID, "nPageID", nPageID, "nPageContainerClassID", nPageContainerClassID, "nPageContainerObjectID", nPageContainerObjectID, "bstrUserInterface", bstrUserInterface, "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// Live gadget with explicit container and integer content ID; nClassID is passed along but
        /// the gadget path ignores it.
        /// </summary>
        public virtual IPTContent GetContent(object vAppDataStateObject, int vContentID, IPTGadget vObject, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            try {
                XPAssert.AssertArgumentNotNull("PTGadgetGateway.GetContent, vObject is null", vObject);
                return this.GetContentInternal(vAppDataStateObject, null, vContentID, vObject, 0, nClassID, nPageID, nPageContainerClassID, nPageContainerObjectID, bstrUserInterface, lMode, bReturnAllGadgets);
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.GetContent", "vAppDataStateObject", vAppDataStateObject, "vContentID", vContentID, "vObject", vObject, "nClassID", nClassID, "nPageID", nPageID, "nPageContainerClassID", nPageContainerClassID, "nPageContainerObjectID", nPageContainerObjectID, "bstrUserInterface", bstrUserInterface, "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// The most general form: no asserts, all values go straight to GetContentInternal.
        /// </summary>
        public virtual IPTContent GetContent(object vAppDataStateObject, int vContentID, int vObject, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets) {
            try {
                return this.GetContentInternal(vAppDataStateObject, null, vContentID, null, vObject, nClassID, nPageID, nPageContainerClassID, nPageContainerObjectID, bstrUserInterface, lMode, bReturnAllGadgets);
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.GetContent", "vAppDataStateObject", vAppDataStateObject, "vContentID", vContentID, "vObject", vObject, "nClassID", nClassID, "nPageID", nPageID, "nPageContainerClassID", nPageContainerClassID, "nPageContainerObjectID", nPageContainerObjectID, "bstrUserInterface", bstrUserInterface, "lMode", lMode, "bReturnAllGadgets", bReturnAllGadgets});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// Builds gadget info for a gadget on a page container. The gadget entry is
        /// security-checked, and a denied user gets an error rather than info. Alignment is fixed
        /// at 0, unlike the class-43 content branch, which reads it from the gadget.
        /// </summary>
        public virtual IPTGadgetInfo OpenGadgetInfo(int nGadgetID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID) {
            try {
                // The same negative-container test as GetContentInternal, applied before the
                // gadget lookup.
                if ((nPageContainerObjectID < 0)) {
                    this.ThrowException("Error: invalid page container object id < 0 passed in.", -2147024809);
                }
                GadgetCacheEntry entry = this.GetGadgetEntry(nGadgetID);
                IPTGadgetInfo info = new PTMyPortalGadgetInfo(((IPTGadgetCacheSite)(entry)), this.m_spInternalSession, nPageID, nPageContainerClassID, nPageContainerObjectID, 0);
                return info;
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.OpenGadgetInfo", "nGadgetID", nGadgetID, "nPageID", nPageID, "nPageContainerClassID", nPageContainerClassID, "nPageContainerObjectID", nPageContainerObjectID});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// The community ID is mapped as in the community GetContent overloads: 0 gives container
        /// class 518, anything else 512.
        /// </summary>
        public virtual IPTGadgetInfo OpenGadgetInfo(int nGadgetID, int nPageID, int nCommunityID) {
            try {
                return this.OpenGadgetInfo(nGadgetID, nPageID, ((0 == nCommunityID) 
                                ? 518 : 512), nCommunityID);
            }
            catch (System.Exception exc) {
                // A failure inside the four-argument overload has already been logged and wrapped
                // there, so it is logged and wrapped a second time here.
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.OpenGadgetInfo", "nGadgetID", nGadgetID, "nPageID", nPageID, "nCommunityID", nCommunityID});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
        
        /// <summary>
        /// The page's ID and community ID fill the container arguments, so a page in community 0
        /// maps to class 518 with object 0. A null page raises NullReferenceException, which the
        /// catch below wraps.
        /// </summary>
        public virtual IPTGadgetInfo OpenGadgetInfoFromPage(int nGadgetID, IPTMyPortal pMyPortal) {
            try {
                return this.OpenGadgetInfo(nGadgetID, pMyPortal.GetPageID(), ((0 == pMyPortal.GetCommunityID()) 
                                ? 518 : 512), pMyPortal.GetCommunityID());
            }
            catch (System.Exception exc) {
                string sDesc = Global.DescribeFuncForError(exc, new object[] {
                            "PTGadgetGateway.OpenGadgetInfoFromPage", "nGadgetID", nGadgetID, "pMyPortal", pMyPortal});
                ((IOKLogger)(PTGadgetGateway.logger)).Warn(exc, sDesc);
                throw XPException.GetInstance(sDesc, exc);
            }
        }
    }
}
