using System;
using System.Runtime.InteropServices;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server
{
    #region IPTCommunityInfo

    public interface IPTCommunityInfo
    {
        IPTQueryResult QueryPages();
        IPTQueryResult GetPages();
        IPTQueryResult QueryPrefs();
        IPTMyPortal OpenPage(int nPageID);
        IPTPageInfo GetPage(int nPageID);
        IPTQueryResult GetParentCommunity();
        IPTQueryResult GetPeerCommunities();
        IPTQueryResult GetSubcommunities();
        string GetName();
        int GetObjectID();
        int GetHeaderID();
        int GetFooterID();
        int GetAccessLevel();
        bool GetSiteMapDisabled();
        string GetStyleSheet();
        int GetSiteMapRootID();
        /// <summary>
        /// nGadgetMode and bReturnAllGadgets appear here with the same names as in the gadget
        /// gateway's GetContent calls.
        /// </summary>
        IPTMyPortalGadgetContent QueryHeaderAndFooter(object appDateStateObj, string strUserInterfaceID, int nGadgetMode, bool bReturnAllGadgets);


        //-------------------------------------------------------
        //--- Preferences -------------------------------------
        //-------------------------------------------------------
        /// <summary>
        /// Returns preference value / type of specified preference pair for this community. 
        /// </summary>
        /// <param name="_strPreferenceName">Name of preference to be looked up.</param>
        /// <param name="_nPortletID">object ID of portlet it is one of VBname, ADname or communityProfile or 0.</param>
        /// <param name="_prefType">the pefmission type of preference (Member, Admin, Personal).</param>
        /// <returns> object[] = 1st element is the value of preference
        ///							 2nd element is string with type of this preference</returns>
        object[][] LookupPreference(string _strPreferenceName, int _nPortletID, PT_PREF_TYPES _prefType);

        /// <summary>
        /// Returns preference values / type of specified preference pairs for this community. 
        /// </summary>
        /// <param name="_astrPreferenceNames">Names of preferences to be looked up.</param>
        /// <param name="_nPortletID">object ID of portlet it is one of VBname, ADname or communityProfile or 0.</param>
        /// <param name="_prefType">the pefmission type of preference (Member, Admin, Personal).</param>
        /// <returns> object[] = 1st element is the value of set of preferences
        ///							 2nd element is string with type of these preferences</returns>
        object[][] LookupPreferences(string[] _astrPreferenceNames, int _nPortletID, PT_PREF_TYPES _prefType);

        //-------------------------------------------------------

        string GetPrimaryName();
    }

    #endregion

    #region IPTCommunityManager

    public interface IPTCommunityManager
    {
        /// <summary>
        /// bCheckLastModified decides whether the cached community info is checked against its last
        /// modified time before it is returned.
        /// </summary>
        IPTCommunityInfo CachedOpenCommunityInfo(int nCommunityID, bool bCheckLastModified);
        IPTQueryResult QueryCommunitiesForGadget(int nGadgetID);
        int GetCommunityIDGivenPageID(int nPageID);
        IPTQueryResult QueryMemberships();
        IPTQueryResult QueryAvailableCommunities();
        void JoinCommunity(int nCommunityID, int nMembershipType);
        void QuitCommunity(int nCommunityID);
        IPTQueryResult QueryMandatoryTabs();
        /// <summary>
        /// This flushes only the mandatory tabs cache. The object ID lookup cache has its own flush
        /// below.
        /// </summary>
        void FlushMandatoryTabsCache();
        void FlushObjectIdLookupCache();
        /// <summary>
        /// The lookup needs both the community ID and the page name, because a page name is looked
        /// up within one community.
        /// </summary>
        int LookupPageIdFromCommunityPageName(int commId, string pageName);
    }

    #endregion

    #region IPTCommunityTemplate

    public interface IPTCommunityTemplate : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        void AddPageTemplate(int nPageTemplateID);
        void RemovePageTemplate(int nPageTemplateID);
        IPTQueryResult QueryPageTemplates();
        int GetHeaderID();
        void SetHeaderID(int nHeaderID);
        int GetFooterID();
        void SetFooterID(int nFooterID);
        /// <summary>
        /// The array gives the full new order of page template IDs, first to last.
        /// </summary>
        void UpdatePageTemplateOrder(int[] arPageTemplateIDs);
    }

    #endregion

    #region IPTContent

    public interface IPTContent : IPTUnknown
    {
        string GetMIMEType();
        object[][] GetBody();
        byte[] GetBinaryBody();
        string GetHeaders();
        byte[] GetBinaryHeaders();
        int GetStatusCode();
        bool GetIsText();
        bool IsHostedDisplayMode();
    }

    #endregion

    #region IPTCookieInfo

    public interface IPTCookieInfo
    {
        /// <summary>
        /// All cookie fields are set together in one call. There is no separate setter per field.
        /// </summary>
        void PutCookieInfo(
               string bstrCookieName,
               string bstrCookieValue,
               XPDateTime dtExpires,
               string bstrPath,
               string bstrDomain,
               bool bSecure);
        string GetCookieName();
        string GetCookieValue();
        XPDateTime GetCookieExpirationDate();
        string GetCookiePath();
        string GetCookieDomain();
        bool IsSecureCookie();
    }

    #endregion

    #region IPTCrawler

    public interface IPTCrawler : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        /// <summary>
        /// Specifies the DataSource associated with this IPTCrawler object.
        /// </summary>
        /// <param name="lDataSourceID"></param>
        void Initialize(int lDataSourceID);

        /// <summary>
        /// Returns the DataSource ID
        /// </summary>
        /// <returns></returns>
        int GetDataSourceID();

        /// <summary>
        /// Returns the DocumentType map associated with this crawler
        /// </summary>
        /// <returns></returns>
        IPTDocumentTypeMap GetDocumentTypeMap();

        /// <summary>
        /// Returns the taxonomist associated with this crawler
        /// </summary>
        /// <returns></returns>
        IPTTaxonomist GetTaxonomist();

        /// <summary>
        /// Returns the Crawl settings associated with this crawler
        /// </summary>
        /// <returns></returns>
        int GetSettings();

        /// <summary>
        /// Sets the Crawl settings associated with this crawler
        /// </summary>
        /// <param name="Value"></param>
        void SetSettings(int Value);

        /// <summary>
        /// Returns the starting Location for a crawl.
        /// </summary>
        /// <returns></returns>
        IXPPropertyBag GetStartLocation();

        /// <summary>
        /// Sets the bag representing the starting location for the crawl.
        /// </summary>
        /// <param name="Value"></param>
        void SetStartLocation(string Value);

        /// <summary>
        /// Sets the bag representing the starting location for the crawl.
        /// </summary>
        /// <param name="Value"></param>
        void SetStartLocation(IXPPropertyBag Value);

        /// <summary>
        /// Returns the Crawl Description
        /// </summary>
        /// <returns></returns>
        string GetCrawlDescription();

        /// <summary>
        /// Deletes crawl history, and rejected cards count for the given crawl with respect to its configuration .
        /// </summary>
        /// <param name="bExecute"></param>
        /// <returns></returns>
        int ClearCardRejectsMemory(bool bExecute);

        /// <summary>
        /// Deletes the documents from the crawl history and Rejected cards.
        /// </summary>
        /// <param name="bExecute"></param>
        /// <param name="bScopeDataSource"></param>
        /// <returns></returns>
        int ClearDeletedCardsMemory(bool bExecute, bool bScopeDataSource);

        /// <summary>
        /// Returns the card Security ACL which will be applied  on all newly crawled cards with ACL Mode of custom.
        /// </summary>
        /// <returns></returns>
        IPTAccessList GetCardACL();

        /// <summary>
        /// Get Card refresh Rate.
        /// </summary>
        /// <param name="plTimeUnits"></param>
        /// <param name="plNumber"></param>
        void GetCardRefreshRate(object plTimeUnits, object plNumber);

        /// <summary>
        /// Set Card Refresh Rate.
        /// </summary>
        /// <param name="lTimeUnits"></param>
        /// <param name="lNumber"></param>
        void SetCardRefreshRate(int lTimeUnits, int lNumber);

        /// <summary>
        /// Gets Card Missing Document deletion delay.
        /// </summary>
        /// <param name="plTimeUnits"></param>
        /// <param name="plNumber"></param>
        void GetCardMissingDocumentDeletionDelay(object plTimeUnits, object plNumber);

        /// <summary>
        /// Set Card missing document deletion delay.
        /// </summary>
        /// <param name="lTimeUnits"></param>
        /// <param name="lNumber"></param>
        void SetCardMissingDocumentDeletionDelay(int lTimeUnits, int lNumber);

        /// <summary>
        /// Gets Card Expiration delay.
        /// </summary>
        /// <param name="plTimeUnits"></param>
        /// <param name="plNumber"></param>
        void GetCardExpirationDelay(object plTimeUnits, object plNumber);

        /// <summary>
        /// Set card expiration delay.
        /// </summary>
        /// <param name="lTimeUnits"></param>
        /// <param name="lNumber"></param>
        void SetCardExpirationDelay(int lTimeUnits, int lNumber);

        /// <summary>
        /// Only update the link for this crawl
        /// </summary>
        /// <returns></returns>
        bool GetCheckLinkOnly();

        /// <summary>
        /// Sets the configuration of the crawl to update link. 
        /// </summary>
        /// <param name="Value"></param>
        void SetCheckLinkOnly(bool Value);

        /// <summary>
        /// Returns the Card Refresh Settings.
        /// 
        /// For the weekly setting, also return a bit mask corresponding to PT_WEEKDAYS
        	/// </summary>
        /// <param name="lRefreshSetting"></param>
        /// <returns>for custom settings it returns 3 PT_INT values.</returns>
        object[][] GetCardRefreshSetting(int lRefreshSetting);

        /// <summary>
        /// Returns the Card refresh units
        /// </summary>
        /// <returns></returns>
        int GetCardRefreshRateUnits();

        /// <summary>
        /// Returns the Card Refresh value.
        /// </summary>
        /// <returns></returns>
        int GetCardRefreshRateValue();

        /// <summary>
        /// Gets the Card Dead document delay.
        /// </summary>
        /// <returns></returns>
        int GetCardMissingDocumentDeletionDelayUnits();

        /// <summary>
        /// Gets the deleted document delay value.
        /// </summary>
        /// <returns></returns>
        int GetCardMissingDocumentDeletionDelayValue();

        /// <summary>
        /// Gets the card expiration delay.
        /// </summary>
        /// <returns></returns>
        int GetCardExpirationDelayUnits();

        /// <summary>
        /// Gets the Card expiration delay.
        /// </summary>
        /// <returns></returns>
        int GetCardExpirationDelayValue();

        /// <summary>
        /// Gets theis crawlers Language. Deprecated after 5.0
        /// </summary>
        /// <returns></returns>
        string GetContentLanguage();

        /// <summary>
        /// Sets the language for this crawl. Deprecated after 5.0
        /// </summary>
        /// <param name="Value"></param>
        void SetContentLanguage(string Value);

        /// <summary>
        /// Gets the crawler tag associated with this crawl.
        /// </summary>
        /// <returns></returns>
        string GetCrawlerTag();

        /// <summary>
        /// Sets the crawler tag associated with this crawler.
        /// </summary>
        /// <param name="Value"></param>
        void SetCrawlerTag(string Value);

        /// <summary>
        /// Sets a custom keyed bag that is available to the crawl but does not get saved in the database. Should be set in the pre crawl handler.
        /// </summary>
        /// <param name="Value"></param>
        void SetCrawlerRuntimeConfiguration(IXPPropertyBag Value);

        /// <summary>
        /// Gets the custom crawl configuration bag.
        /// </summary>
        /// <returns></returns>
        IXPPropertyBag GetCrawlerRuntimeConfiguration();
    }

    #endregion

    #region IPTCrawlerManager

    public interface IPTCrawlerManager
    {
        /// <summary>
        /// Gets the server wide crawler configuration instance.
        /// </summary>
        /// <returns></returns>
        server.crawlers.IPTCrawlerConfig GetCrawlerConfig();
    }

    #endregion

    #region IPTCustomFileAccessor

    public interface IPTCustomFileAccessor
    {
        IPTCustomFileAccessor Create(); //Deprecated
        string GetAccessorName(); //Deprecated
        string GetAccessorDescription(); //Deprecated
        string GetAccessorGUID(); //Deprecated
        string GetAccessorIconGUID(); //Deprecated
        bool CanSuggestCardName();
        bool CanSummarizeDocument();
        bool CanExtractTextContent();
        void AttachToFile(XPFile inputFile, XPFile contentOutputFile);
        string GetSuggestedCardName();
        string GetDocumentSummary();
        IXPDictionary GetDocumentFields();
        void WriteTextContent();
    }

    #endregion

    #region IPTDataSource

    public interface IPTDataSource : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        /// <summary>
        /// Used for Dynamic datasources, to initialize the object new datasource.
        /// </summary>
        /// <param name="bstrDataSourceProviderCLSID"></param>
        void Initialize(string bstrDataSourceProviderCLSID);

        /// <summary>
        /// Gets the DataSource UI CLSID
        /// </summary>
        /// <returns></returns>
        string GetDataSourceBrowserCLSID();

        /// <summary>
        /// Gets the Data provider CLSID
        /// </summary>
        /// <returns></returns>
        string GetDataSourceProviderCLSID();

        /// <summary>
        /// Gets the Repository information used to configure the data source.
        /// </summary>
        /// <returns></returns>
        IXPPropertyBag GetRepositoryInfo();

        /// <summary>
        /// Sets the Repository information for this datasource. Bag representated as a string.
        /// </summary>
        /// <param name="Value"></param>
        void SetRepositoryInfo(string Value);

        /// <summary>
        /// Sets the Repository configuration for this Datasource
        /// </summary>
        /// <param name="Value"></param>
        void SetRepositoryInfo(IXPPropertyBag Value);

        /// <summary>
        /// Gets the URL Type for communicating with this datasource. Absolute or Relative.
        /// </summary>
        /// <returns></returns>
        int GetURLType();

        /// <summary>
        /// Sets the URL Type to Absolute or Relative.
        /// </summary>
        /// <param name="Value"></param>
        void SetURLType(int Value);

        /// <summary>
        /// Gets the URL prefix for all URL's coming from this datasource, if it is set to relative.
        /// </summary>
        /// <returns></returns>
        string GetGeneratedURLPrefix();

        /// <summary>
        /// Sets the URL Prefix if URL Type=Relative. allows a specific url to
        /// be used. When not specified, datasources should return
        /// urls in the format "dalrilia\[datasourceid]\[objecttype]\[objectid]"
        /// </summary>
        /// <param name="Value"></param>
        void SetGeneratedURLPrefix(string Value);

        /// <summary>
        /// Imports a new docuemnt handle from the datasource into this Datasource. Bag representation of this document is a string.
        /// </summary>
        /// <param name="vDocumentLocationBagAsXML"></param>
        /// <param name="lDocumentTypeID"></param>
        /// <param name="pCard"></param>
        /// <param name="bSummarize"></param>
        /// <param name="pProvider"></param>
        void ImportDocument(string vDocumentLocationBagAsXML, int lDocumentTypeID, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider);

        /// <summary>
        /// Imports a new document handle from the datasource into this Datasource
        /// </summary>
        /// <param name="vDocumentLocationBagAsXML"></param>
        /// <param name="lDocumentTypeID"></param>
        /// <param name="pCard"></param>
        /// <param name="bSummarize"></param>
        /// <param name="pProvider"></param>
        void ImportDocument(IXPPropertyBag vDocumentLocationBagAsXML, int lDocumentTypeID, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider);

        /// <summary>
        /// Imports a new doucment handle from the datasource into this datasource using the Bag representation of the doc.
        /// </summary>
        /// <param name="vDocumentLocationBagAsXML"></param>
        /// <param name="pDocumentType"></param>
        /// <param name="pCard"></param>
        /// <param name="bSummarize"></param>
        /// <param name="pProvider"></param>
        void ImportDocumentEx(string vDocumentLocationBagAsXML, IPTDocumentType pDocumentType, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider);

        /// <summary>
        /// Imports a new docuemnt handle from this datasource using the Bag rep of the document.
        /// </summary>
        /// <param name="vDocumentLocationBagAsXML"></param>
        /// <param name="pDocumentType"></param>
        /// <param name="pCard"></param>
        /// <param name="bSummarize"></param>
        /// <param name="pProvider"></param>
        void ImportDocumentEx(IXPPropertyBag vDocumentLocationBagAsXML, IPTDocumentType pDocumentType, IPTCard pCard, bool bSummarize, IPTDataSourceProvider pProvider);

        /// <summary>
        /// Refreshes the metadata for a Card.
        /// </summary>
        /// <param name="lCardID"></param>
        /// <param name="bForceRefresh"></param>
        /// <param name="pProvider"></param>
        void RefreshCard(int lCardID, bool bForceRefresh, IPTDataSourceProvider pProvider);

        /// <summary>
        /// Refreshes the metadata for a Card.
        /// </summary>
        /// <param name="pCard"></param>
        /// <param name="bSummarize"></param>
        /// <param name="bForceRefresh"></param>
        /// <param name="pProvider"></param>
        void RefreshCardInMemory(IPTCard pCard, bool bSummarize, bool bForceRefresh, IPTDataSourceProvider pProvider);

        /// <summary>
        /// Retrieves the DataSource Provider from the current DataSource
        /// </summary>
        /// <returns></returns>
        IPTDataSourceProvider GetDataSourceProvider();

        /// <summary>
        /// Attaches a Dataprovider for a card.
        /// </summary>
        /// <param name="pCard"></param>
        /// <param name="pProvider"></param>
        void AttachDataSourceProvider(IPTCard pCard, IPTDataSourceProvider pProvider);

        /// <summary>
        /// downloads a document onto the content server and updates the pCard object.
        /// </summary>
        /// <param name="pDocumentType"></param>
        /// <param name="pCard"></param>
        /// <param name="pProvider"></param>
        void DownloadDocument(IPTDocumentType pDocumentType, IPTCard pCard, IPTDataSourceProvider pProvider);

        /// <summary>
        /// Gets the Takenfrom webservice ID
        /// </summary>
        /// <returns></returns>
        int GetWebServiceID();

        /// <summary>
        /// Sets the webservice ID associated with this dataosurce
        /// </summary>
        /// <param name="Value"></param>
        void SetWebServiceID(int Value);
    }

    #endregion

    #region IPTDataSourceACLSyncProvider

    public interface IPTDataSourceACLSyncProvider
    {
        /// <summary>
        /// lAclImportType chooses what is imported. QueryACLCapabilityAsInt reports whether the
        /// import is supported.
        /// </summary>
        object[][] GetACL(int lAclImportType);
        int QueryACLCapabilityAsInt(int lAclCapabilities);
        /// <summary>Use this method for getting the Non int capabilities like ACLImportURL</summary>
        object QueryACLCapabilityAsObject(int lAclCapabilities);
    }

    #endregion

    #region IPTDataSourceProvider

    public interface IPTDataSourceProvider
    {
        //-----------------------------------------------------------
        // Implemented by Provider developers
        //-----------------------------------------------------------

        void Initialize(IXPPropertyBag pBagRepositoryInfo, IPTSession pSession, int lWebServiceID);
        /// <summary>
        /// The per-document getters below describe whichever document was attached last.
        /// </summary>
        void AttachToDocument(IXPPropertyBag pBagDocumentLocation, string AccessorID);
        string SpecificDataSourceDescription(IXPPropertyBag pbagConfigurationInfo);
        object[][] GetFields();
        string GetSuggestedCardName();
        string DocumentSummary();
        string GetDocumentSignature();


        // 8.6 (GetFileExtension) 
        string GetDocumentImageUUID(); //9.1 GetDocumentImageUUID() replaces GetFileExtension() - GetFileExtension() is obsolete
        string GetFileExtension(); //Deprecated
        void WriteIndexingFile(string bstrFullFilePath);

        //-----------------------------------------------------------
        //  In 9.1 Datasource Providers need to implement the following two additional methods
        //  for Inter-App Linking:
        //-----------------------------------------------------------
        string GetGatewayURL();
        int GetGatewayClassID();

        //-----------------------------------------------------------
        // Implemented by Server
        //-----------------------------------------------------------

        string GetName();
        string GetDescription();
        string GetDataSourceProviderCLSID();
        string GetDataSourceBrowserCLSID();
        string GetDataSourceCrawlProviderCLSID();
        /// <summary>
        /// The parameter and the method share the name QueryCapability. Inside an implementation,
        /// the parameter name hides the method name.
        /// </summary>
        int QueryCapability(int QueryCapability);
        object[][] GetCommonFields();
        string GetImageUUID();
        object[][] GetDocumentTypeMapSections();
        object[][] GetSuggestedDocumentTypeMapEntries();
        void Shutdown();
    }

    #endregion

    #region IPTDataSourceProviderRegistry

    public interface IPTDataSourceProviderRegistry
    {
        /// <summary>
        /// Registration takes the provider object, while removal and the lookups need only its
        /// CLSID string.
        /// </summary>
        void Register(IPTDataSourceProvider pDataSourceProvider);
        void UnRegister(string bstrDataSourceProviderCLSID);
        IPTQueryResult GetCommonFields(string bstrDataSourceProviderCLSID);
        IPTQueryResult GetProviderInfo(string bstrDataSourceProviderCLSID);
        IPTQueryResult GetRegisteredProviders();
        IPTQueryResult GetRegisteredCrawlingProviders();
        object[][] GetDocumentTypeMapSuggestedIdentifiers(int lSectionID);
        IPTQueryResult GetDocumentTypeMapSections();
    }

    #endregion

    #region IPTDocumentType

    public interface IPTDocumentType : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        string GetAccessorCLSID();
        void SetAccessorCLSID(string Value);
        IPTPropertyMap GetPropertyMap();
        int GetAccessorFormatID();

        // Default handling (overrides are new as of 8.0)
        //LIKE, COUNT, SummaryOnly
        object[][] GetDefaultsList();
        void ClearDefaults();
        /// <summary>
        /// Each typed getter reads the same default for lPropertyID. Choose the getter that matches
        /// the type the value was stored with.
        /// </summary>
        int GetDefaultValueAsInt(int lPropertyID);
        string GetDefaultValueAsString(int lPropertyID);
        XPDateTime GetDefaultValueAsXPDateTime(int lPropertyID);
        float GetDefaultValueAsFloat(int lPropertyID);
        double GetDefaultValueAsDouble(int lPropertyID);
        byte GetDefaultValueAsByte(int lPropertyID);
        object GetDefaultValueAsObject(int lPropertyID);

        /// <summary>
        /// The first parameter, named Value, sits in the same position as lPropertyID in the
        /// GetDefaultValueAs getters. The second parameter is the default to store.
        /// </summary>
        void SetDefaultValue(int Value, int pvValue);
        void SetDefaultValue(int Value, string pvValue);
        void SetDefaultValue(int Value, XPDateTime pvValue);
        void SetDefaultValue(int Value, float pvValue);
        void SetDefaultValue(int Value, double pvValue);
        void SetDefaultValue(int Value, byte pvValue);
        void SetDefaultValue(int Value, object pvValue);

        // Override handling (overrides are new as of 8.0)
        //DataSourceID, FlattenedDocHierarchy, LocationType, ClassificationType, DocumentID, ImageServerURL
        //DocumentIdentifier, URL, ImportDate, OriginalFileName, LocalPath, ImageState
        //ClassificationState, LogicalCardState, PhysicalState
        object[][] GetOverridesList();
        void ClearOverrides();
        /// <summary>
        /// Overrides are read per lPropertyID, the same way as the defaults above. Use the getter
        /// matching the stored type.
        /// </summary>
        int GetOverrideValueAsInt(int lPropertyID);
        string GetOverrideValueAsString(int lPropertyID);
        XPDateTime GetOverrideValueAsXPDateTime(int lPropertyID);
        float GetOverrideValueAsFloat(int lPropertyID);
        double GetOverrideValueAsDouble(int lPropertyID);
        byte GetOverrideValueAsByte(int lPropertyID);
        object GetOverrideValueAsObject(int lPropertyID);

        /// <summary>
        /// The first parameter, named Value, sits in the same position as lPropertyID in the
        /// GetOverrideValueAs getters. The second parameter is the override to store.
        /// </summary>
        void SetOverrideValue(int Value, int pvValue);
        void SetOverrideValue(int Value, string pvValue);
        void SetOverrideValue(int Value, XPDateTime pvValue);
        void SetOverrideValue(int Value, float pvValue);
        void SetOverrideValue(int Value, double pvValue);
        void SetOverrideValue(int Value, byte pvValue);
        void SetOverrideValue(int Value, object pvValue);

        bool GetFullTextIndex();
        void SetFullTextIndex(bool Value);
        object[][] GetRequiredPropertyIDs();
        /// <summary>
        /// The setter takes the same object[][] shape that GetRequiredPropertyIDs returns.
        /// </summary>
        void SetRequiredPropertyIDs(object[][] Value);
        int GetApprovalSettings();
        void SetApprovalSettings(int Value);

        /// <summary>
        /// Returns all the Common fields along with the display names. This includes the sub document type overridden common fileds as well.
        /// </summary>
        /// <returns></returns>
        IPTQueryResult GetCommonFields();

        string GetCardOverrideImageUUID();
    }

    #endregion

    #region IPTDocumentTypeMap

    public interface IPTDocumentTypeMap : IPTUnknown
    {
        void Initialize(IPTSession pSession);
        void AddSection(int lSectionID);
        void RemoveSection(int lSectionID);
        IPTQueryResult GetSections();
        IPTQueryResult GetValidDocumentTypes(int lSectionID);
        object[][] GetSuggestedIdentifiers(int lSectionID);
        object[][] GetMappings(int lSectionID);
        /// <summary>
        /// The mappings replace those of one section, given as the same object[][] shape that
        /// GetMappings returns.
        /// </summary>
        void SetMappings(int lSectionID, object[][] pvsaMappings);
        /// <summary>
        /// This returns a document type ID for a section and identifier. GetSuggestedDocumentType
        /// returns the same match as an object.
        /// </summary>
        int LookupSuggested(int lSectionID, string bstrDocumentIdentifier);
        /// <summary>
        /// The string and bag overloads take the same location. Despite the parameter name, the bag
        /// overload takes a bag rather than XML text.
        /// </summary>
        int LookupByPropBag(string vDocumentLocationBagAsXML);
        int LookupByPropBag(IXPPropertyBag vDocumentLocationBagAsXML);
        IPTDocumentType GetSuggestedDocumentType(int lSectionID, string bstrDocumentIdentifier);
        void Clear();
    }

    #endregion

    #region IPTExternalOperation

    public interface IPTExternalOperation : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        string GetCommandLine();
        void SetCommandLine(string Value);
        string GetUser();
        void SetUser(string Value);
        /// <summary>
        /// The getter is named for an encrypted value while the setter is plain SetPassword. Check
        /// which form each side uses before passing one into the other.
        /// </summary>
        string GetEncryptedPassword();
        void SetPassword(string Value);
        int GetTimeout();
        void SetTimeout(int Value);
    }

    #endregion

    #region IPTFederatedEncryptionProvider

    public interface IPTFederatedEncryptionProvider : IPTUnknown
    {
        /// <summary>
        /// lSessionKeyType must be the same for Encrypt and Decrypt when round-tripping a value.
        /// </summary>
        string Encrypt(string bstrUnencrypted, int lSessionKeyType);
        string Decrypt(string bstrEncrypted, int lSessionKeyType);
    }

    #endregion

    #region IPTFederatedPortal

    public interface IPTFederatedPortal : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        string GetSearchProviderCLSID();
        void SetSearchProviderCLSID(string Value);
        IPTFederatedSearchProvider GetFederatedSearchProvider();

        int GetSettings();
        void SetSettings(int Value);
        /// <summary>
        /// The exposed auth sources can be set from either an int[] or an Object[]. They are read
        /// back as Object[], so callers should not cast the result to int[].
        /// </summary>
        Object[] GetExposedAuthSources();
        void SetExposedAuthSources(int[] Value);
        void SetExposedAuthSources(Object[] Value);
        /// <summary>
        /// The exposed user groups are read back as Object[], whichever setter overload was used.
        /// </summary>
        Object[] GetExposedUserGroups();
        void SetExposedUserGroups(int[] Value);
        void SetExposedUserGroups(Object[] Value);

        string GetThisPortalIdentity();
        void SetThisPortalIdentity(string Value);

        string GetFederatedPortalIdentity();
        void SetFederatedPortalIdentity(string Value);

        /// <summary>
        /// Gets the timeout in Minutes
        /// </summary>
        /// <returns></returns>
        int GetExpirationMinutes();

        /// <summary>
        /// Sets the Access Mechanism timeout in Minutes
        /// </summary>
        /// <param name="Value"></param>
        void SetExpirationMinutes(int Value);

        bool GetAllowGuestAccess();
        void SetAllowGuestAccess(bool Value);

        bool GetUseUserGroupsMap();
        void SetUseUserGroupsMap(bool Value);

        /// <summary>
        /// This method is used to set the mapping between the local user and local groups to remote user and remote groups.
        /// </summary>
        /// <param name="vsaUserGroupIDs">Local Usergroup Ids as int[]</param>
        /// <param name="vsaUserNames">Remote User Groups as string[]</param>
        void SetUserGroupsMap(int[] vsaUserGroupIDs, string[] vsaUserNames);

        /// <summary>
        /// This method is used to set the mapping between the local user and local groups to remote user and remote groups.
        /// </summary>
        /// <param name="vsaUserGroupIDs">Local Usergroup Ids as object[]</param>
        /// <param name="vsaUserNames">Remote User Groups as object[]</param>
        void SetUserGroupsMap(Object[] vsaUserGroupIDs, Object[] vsaUserNames);

        /// <summary>
        /// This method is used to get the local user group given the local User which we are sending to the remote portal (If we mapped Local user/usergroup to different remote user/usergroup
        /// </summary>
        /// <returns>the Local Group IDs as object[]</returns>
        object[] GetUserGroupsMap_GroupIDs();

        /// <summary>
        /// This method is used to get the remote group given the local User which we are sending to the remote portal (If we mapped Local user/usergroup to different remote user/usergroup
        /// </summary>
        /// <returns>the remote group Names as object[]</returns>
        object[] GetUserGroupsMap_Names();

        /// <summary>
        /// This method is used to get the Search URI based on the IPTUser(local) and the Local group IDs.
        /// </summary>
        /// <param name="pUser">Local User</param>
        /// <param name="vsaUserGroupIDs">Local user Group IDS.This could be object[], int[] or int</param>
        /// <returns>URI as string</returns>
        string GetSearchName(IPTUser pUser, Object vsaUserGroupIDs);

        /// <summary>
        /// Gets the timeout in seconds. Searches will timeout of the search expiration time.
        /// </summary>
        /// <returns></returns>
        int GetTimeoutSeconds();

        /// <summary>
        /// Sets the timeout in Seconds. Searches will timeout of the search expiration time.
        /// </summary>
        /// <param name="Value"></param>
        void SetTimeoutSeconds(int Value);

        /// <summary>
        /// Provider info is read as a bag but can be set either as a bag or as its string form.
        /// </summary>
        IXPPropertyBag GetProviderInfo();
        void SetProviderInfo(IXPPropertyBag Value);
        void SetProviderInfo(string Value);
        string GetOpenDocKey();
        void SetPortalAuthPassword(string Value);
        string GetPortalAuthPassword();

        /// <summary>
        /// This method is used for initializing FPM Portal with WSHelpers.
        /// </summary>
        /// <param name="lWebServiceID">Web Service ID</param>
        void Initialize(int lWebServiceID);

        int GetWebServiceID();
        void SetGuestPassword(string Value);
        string GetGuestPassword();
    }

    #endregion

    #region IPTFederatedPortalManager

    public interface IPTFederatedPortalManager
    {
        IPTFederatedSearch OpenFederatedSearch(int lSearchMode, IPTState pAppDataState);
    }

    #endregion

    #region IPTFederatedSearch

    public interface IPTFederatedSearch : IPTUnknown
    {
        /// <summary>
        /// Register every portal with Add before calling ExecuteSimpleSearch, because the search
        /// works from the set of portal IDs added.
        /// </summary>
        void Add(int lFederatedPortalID);
        /// <summary>
        /// nSkip and nMax page through the matches. For example, nSkip = 20 and nMax = 10 asks for
        /// the third page of ten.
        /// </summary>
        void ExecuteSimpleSearch(string bstrSearchString, int nSkip, int nMax);
        /// <summary>
        /// Results are looked up by the same lFederatedPortalID that was passed to Add. Call this
        /// only after ExecuteSimpleSearch has run for that portal.
        /// </summary>
        IPTSearchResponse GetSearchResult(int lFederatedPortalID, object vAppData);
        /// <summary>
        /// Errors are kept per portal, so one portal failing does not hide the results of the
        /// others. Check each portal ID separately.
        /// </summary>
        string GetLastError(int lFederatedPortalID);
        void SetApplicationDataState(IPTState Value);
        int GetLastErrorCode(int lFederatedPortalID);
    }

    #endregion

    #region IPTFederatedSearchAgent

    public interface IPTFederatedSearchAgent : IPTUnknown
    {
        /// <summary>
        /// The requesting portal, its password and the requesting user are passed on every call, so
        /// the agent holds no login of its own for this. The errorMessage parameter is typed object
        /// rather than string.
        /// </summary>
        bool DoBasicSearch(string strRequestingPortal, string strRequestingPortalPassword, string strRequestingUser
                                   , string strSearchString, int lNumToSkip, int lMaxToReturn, object errorMessage);
        /// <summary>
        /// Total matches can exceed the matches returned whenever lMaxToReturn or lNumToSkip limits
        /// the page. For example, 57 total with skip 0 and max 10 gives 10 returned.
        /// </summary>
        int GetTotalMatches();
        int GetMatchesReturned();

        /// <summary>
        /// Returns an Int value for the property. This can also be used for retriving Timestamps.
        /// </summary>
        /// <param name="lRowIndex"></param>
        /// <param name="lPropID"></param>
        /// <returns></returns>
        int GetFieldsAsInt(int lRowIndex, int lPropID);

        /// <summary>
        /// Returns a String value for the Property.
        /// </summary>
        /// <param name="lRowIndex"></param>
        /// <param name="lPropID"></param>
        /// <returns></returns>
        string GetFieldsAsString(int lRowIndex, int lPropID);

        /// <summary>
        /// Returns a Double value for the property
        /// </summary>
        /// <param name="lRowIndex"></param>
        /// <param name="lPropID"></param>
        /// <returns></returns>
        double GetFieldsAsDouble(int lRowIndex, int lPropID);

        /// <summary>
        /// Returns a Date Value for the Property.
        /// </summary>
        /// <param name="lRowIndex"></param>
        /// <param name="lPropID"></param>
        /// <returns></returns>
        XPDateTime GetFieldsAsXPDateTime(int lRowIndex, int lPropID);

        /// <summary>
        /// Returns an object value for the property. This needs to be used to get any array values as well.
        /// </summary>
        /// <param name="lRowIndex"></param>
        /// <param name="lPropID"></param>
        /// <returns></returns>
        object GetFieldsAsObject(int lRowIndex, int lPropID);
        /// <summary>
        /// The image server URL is supplied by the caller, not taken from the row.
        /// </summary>
        string GetCardImageURL(int lRowIndex, string bstrImageServerURL);
        string GetDocumentURL(int lRowIndex);

        /// <summary>
        /// This method is called to indicate to the agent which session should be used to query the services. The agent should hold on to this session and not call
        /// on the state objects for fo_session until this session is first cleared. The session holds a cached copy of the fo_session at the time of the
        /// call so the state objects can be cleared without losing this reference.
        /// </summary>
        /// <param name="pSession"></param>
        void Initialize(IPTSession pSession);
    }

    #endregion

    #region IPTFederatedSearchProvider

    public interface IPTFederatedSearchProvider : IPTUnknown
    {
        /// <summary>
        /// Executes a search against a remote portal. When FinishSimpleFederatedSearch is called at a later date it will return the search response.
        /// </summary>
        /// <param name="pSession"></param>
        /// <param name="sSearchString"></param>
        /// <param name="sRequestingUser"></param>
        /// <param name="sRequestingPortal"></param>
        /// <param name="sRequestStateStorageName"></param>
        /// <param name="pRequestState"></param>
        /// <param name="pRequestChain"></param>
        /// <param name="nSkip"></param>
        /// <param name="nMax"></param>
        void StartSimpleFederatedSearch(
                                  IPTSession pSession,
                                  string sSearchString,
                                  string sRequestingUser,
                                  string sRequestingPortal,
                                  string sRequestStateStorageName,
                                  IPTState pRequestState,
                                  object pRequestChain,
                                  int nSkip,
                                  int nMax);


        /// <summary>
        /// This completes a search begun with StartSimpleFederatedSearch. Pass the same request
        /// state storage name and IPTState that were given to the start call, since they are the
        /// only values the two calls share. The error text is returned through pbstrErrorMessage
        /// rather than through the return value.
        /// </summary>
        IPTSearchResponse FinishSimpleFederatedSearch(

                              string bstrRequestStateStorageName,
                              IXPPropertyBag pWebServiceSettings,
                              int lWebServiceID,
                              object vAppData,
                              IPTState pRequestState,
                              XPStringBuilder pbstrErrorMessage);
        object GetCapabilities(int lFederatedPortalCapability);
        string GetName();
        string GetDescription();
        string GetFederatedSearchProviderCLSID();
        string GetImageUUID();
        /// <summary>
        /// The web service, the federated portal ID and this portal's identity are all supplied at
        /// initialization. Call it before starting any search.
        /// </summary>
        void Initialize(IPTSession pSession, IXPPropertyBag pbagConfigurationInfo, IPTWebService pWebService, int lFederatedPortalID, string bstrThisPortalIdentity);
    }

    #endregion

    #region IPTFederatedSearchProviderRegistry

    public interface IPTFederatedSearchProviderRegistry
    {
        /// <summary>
        /// Registration takes the provider object. Removal and info lookups go by CLSID string.
        /// </summary>
        void Register(IPTFederatedSearchProvider pFederatedSearchProvider);
        void UnRegister(string sFederatedSearchProviderCLSID);
        IPTQueryResult GetFederatedSearchProviderInfo(string sFederatedSearchProviderCLSID);
        IPTQueryResult GetRegisteredFederatedSearchProviders();
    }

    #endregion

    #region IPTFileUploadAgent

    public interface IPTFileUploadAgent : IPTUnknown
    {
        string GetDirectoryForUpload();
        /// <summary>
        /// The card ID and file name identify which upload is finished. Files are expected in
        /// GetDirectoryForUpload.
        /// </summary>
        void CompleteUpload(int lCardID, string bstrFileName);
        void Clean(IPTSession pSession);
    }

    #endregion

    #region IPTFilter

    public interface IPTFilter : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {

        /// <summary>
        /// FILTER CONST-- Term, Boolean, Property, Expression, Message
        /// </summary>
        /// <returns>int (FILTER const)</returns>
        int GetFilterType();

        // Atleast one of the Following Three methods should be invoked based on the Filter Type as shown in the table. 
        //--------------------------------------------------
        //FilterType		Filter Item
        //--------------------------------------------------
        //Expression		Either PropertyID and operator [or] search string if the PropertyID is not set.
        //Term			    Search String
        //Message		    Search String
        //Property		    PropertyID and  Operator
        //--------------------------------------------------

        /// <summary>
        /// PT_PROP_ONLY_TEMPLATE (IPTPropertyFilterItem), PT_PROP_POSITION (int), PT_PROP_LOCALIZED_DISPLAY_NAME (string), PT_PROP_INTERNAL_NAME (string),
        /// 
        /// PT_PROP_ID (Integer) - Prerequisites SET Operator, SEARCH STRING 
        /// 
        /// PT_PROP_SEARCH (Integer)- Prerequisites SET Operator, SEARCH STRING
        /// </summary>
        /// <returns></returns>
        IPTPropertyFilterItem GetPropertyFilter();

        /// <summary>
        /// Mandatory Property (can't return null)
        /// </summary>
        /// <param name="Value"></param>
        void SetPropertyFilter(IPTPropertyFilterItem Value);
        /// <summary>
        /// Clearing is a separate call from SetPropertyFilter. Passing null to the setter is not a
        /// substitute, since its summary marks the property as mandatory.
        /// </summary>
        void ClearPropertyFilter();

        /// <summary>
        /// Operators used can vary based on FilterType. Check the Property Map for an operator applicaple to the wanted property.
        /// </summary>
        /// <returns></returns>
        int GetOperator();

        /// <summary>
        /// Set when FilterType=Property 
        /// </summary>
        /// <param name="Value"></param>
        void SetOperator(int Value);
        string GetSearchString();

        /// <summary>
        /// Search String to query card on keywords
        /// </summary>
        /// <param name="Value"></param>
        void SetSearchString(string Value);
        /// <summary>
        /// Get takes a setting ID. Set takes the setting in Value and the data as an object in
        /// pvValue, so any value type passes the compiler.
        /// </summary>
        int GetSettings(int Setting);
        void SetSettings(int Value, object pvValue);
        /// <summary>
        /// lType chooses the kind of property filter item to build for use with SetPropertyFilter.
        /// </summary>
        IPTPropertyFilterItem GetNewFilterItem(int lType);
    }

    #endregion

    #region IPTFolder

    public interface IPTFolder : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        /// <summary>
        /// The getter takes a setting ID and returns an int. The setter takes the setting in Value
        /// and the data as an object in pvValue.
        /// </summary>
        int GetSettings(int lSettingID);
        void SetSettings(int Value, object pvValue);
        /// <summary>
        /// This operator applies across all of the folder's classification filters together.
        /// </summary>
        int GetClassificationFiltersOperator();
        void SetClassificationFiltersOperator(int Value);

        /// <summary>
        /// Fileds: TaxonomyFilterItem, TaxonomyName, "ObjectId",
        /// </summary>
        /// <returns></returns>
        IPTQueryResult QueryClassificationFilters();
        /// <summary>
        /// Filters are added and removed one ID at a time. QueryClassificationFilters lists the
        /// current set.
        /// </summary>
        void AddClassificationFilter(int lFilterID);
        void RemoveClassificationFilter(int lFilterID);
        string GetPresentationHint();
        void SetPresentationHint(string Value);
        string GetPath();

        int GetFolderLevel();
        int GetDefaultOrderBy();
        void SetDefaultOrderBy(int Value);
        /// <summary>
        /// SearchCatalogID comes back as OBjectID
        /// </summary>
        /// <returns></returns>
        IPTCatalog GetCatalog();

        int GetParentFolderID();

        int GetSubmitAccessLevel();

        int QuerySubfoldersCount();

        /// <summary>
        /// Object[][0] tells the Property ID, object[0][1] tells the display name used. 
        /// </summary>
        /// <param name="lPropIDMask"></param>
        /// <param name="lDepth"></param>
        /// <param name="vOrderBy"></param>
        /// <param name="lSkipRows"></param>
        /// <param name="lMaxRows"></param>
        /// <param name="vQueryFilter"></param>
        /// <returns></returns>
        IPTQueryResult QuerySubfolders(int lPropIDMask, int lDepth, int vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter);

        /// <summary>
        /// Object[][0] tells the Property ID, object[0][1] tells the display name used. 
        /// </summary>
        /// <param name="lPropIDMask"></param>
        /// <param name="lDepth"></param>
        /// <param name="vOrderBy"></param>
        /// <param name="lSkipRows"></param>
        /// <param name="lMaxRows"></param>
        /// <param name="vQueryFilter"></param>
        /// <returns></returns>
        IPTQueryResult QuerySubfolders(int lPropIDMask, int lDepth, object vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter);

        /// <summary>
        /// Object[][0] tells the Property ID, object[0][1] tells the display name used. 
        /// </summary>
        /// <param name="vOrderBy"></param>
        /// <param name="vQueryFilter"></param>
        /// <returns></returns>
        IPTQueryResult SimpleQuerySubfolders(int vOrderBy, object[][] vQueryFilter);
        /// <summary>
        /// This is the object overload of vOrderBy. It takes no mask, depth or paging arguments,
        /// unlike QuerySubfolders.
        /// </summary>
        IPTQueryResult SimpleQuerySubfolders(object vOrderBy, object[][] vQueryFilter);
        /// <summary>
        /// Pass the same bIncludeUnapproved value as in QueryCards, or the count and the listed
        /// pages will disagree.
        /// </summary>
        int QueryCardsCount(bool bIncludeUnapproved);
        /// <summary>
        /// The int and object overloads differ only in the type of vOrderBy. lSkipRows and lMaxRows
        /// page the cards: skip 50 with max 25 returns rows 51 to 75 at most. bIncludeUnapproved
        /// must match QueryCardsCount when the count is used to size the pages.
        /// </summary>
        IPTQueryResult QueryCards(int lPropIDMask, bool bIncludeUnapproved, int vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter);
        IPTQueryResult QueryCards(int lPropIDMask, bool bIncludeUnapproved, object vOrderBy, int lSkipRows, int lMaxRows, object[][] vQueryFilter);
        IPTQueryResult SimpleQueryCards(int vOrderBy, object[][] vQueryFilter);
        IPTQueryResult SimpleQueryCards(object vOrderBy, object[][] vQueryFilter);
        object[] GetRelatedResources(int[] vsaRelatedResourceIDs);

        /// <summary>
        /// Returns array of related resource IDs (private, this funciton
        /// cannot be accessed externally). This is determined by taking the intersection
        /// of all closest community members with similar interest profiles
        /// Deprecated
        /// </summary>
        /// <param name="vsaRelatedResourceIDs"></param>
        /// <returns></returns>
        object[] GetRelatedResources(int vsaRelatedResourceIDs);
        /// <summary>
        /// The return value is an int, and ActionType is the only input.
        /// </summary>
        int ScheduleRecursiveAction(int ActionType);
        int GetDefaultSearchOrderBy();
        void SetDefaultSearchOrderBy(int Value);
        int GetDefaultDataSource();
        void AddUserAsRelatedExpert();
        IPTQueryResult GetPathAsQueryResult();
    }

    #endregion


    #region IPTGadget

    public interface IPTGadget : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        void Initialize(string bstrGadgetProviderCLSID);
        string GetGadgetBrowserCLSID();
        string GetGadgetProviderCLSID();
        IXPPropertyBag GetProviderInfo();
        /// <summary>
        /// The getter returns a bag, but the setter takes a plain Object.
        /// </summary>
        void SetProviderInfo(Object Value);

        /// <summary>
        /// Gets the HTML for the gadget body.
        /// </summary>
        /// <param name="vAppDataStateObject"></param>
        /// <returns></returns>
        object[][] GetHTMLText(object vAppDataStateObject);
        /// <summary>
        /// This reads the alignment that SetAlignment sets.
        /// </summary>
        int GetAlignment();

        /// <summary>
        /// Sets the Gadget alignment. integer between 0-2. Deprecated
        /// </summary>
        /// <param name="Value"></param>
        void SetAlignment(int Value);
        int GetGadgetType();

        /// <summary>
        /// Set to editable or not editable.
        /// </summary>
        /// <param name="Value"></param>
        void SetGadgetType(int Value);
        int GetMandatoryGadgetOrder();

        /// <summary>
        /// sets the mandatory gadget order.
        /// </summary>
        /// <param name="Value"></param>
        void SetMandatoryGadgetOrder(int Value);

        /// <summary>
        /// Returns the list of groups which this gadget is assigned as mandatory.
        /// Fields 0=GroupID, 1="ObjectID".
        /// </summary>
        /// <returns></returns>
        IPTQueryResult QueryMandatoryGroups();
        void AddMandatoryGroup(int lGroupID);
        void RemoveMandatoryGroup(int lGroupID);

        /// <summary>
        /// Used for Gadget templates. Regular gadgets will retrun 0.
        /// </summary>
        /// <returns></returns>
        int GetGadgetTemplateID();

        /// <summary>
        /// Used for GadgetTemplates.
        /// </summary>
        /// <param name="Value"></param>
        void SetGadgetTemplateID(int Value);

        /// <summary>
        /// Returns the Web Service ID used for web service gadgets. Returns null if the gadget is not a webservice gadget.
        /// </summary>
        /// <returns></returns>
        int GetWebServiceID();

        /// <summary>
        /// Sets the Web service ID for a webservice gadget.
        /// </summary>
        /// <param name="Value"></param>
        void SetWebServiceID(int Value);

        /// <summary>
        /// Gets the property to decide on the gadget title bar visibility. This property overides the aggregated page perspective settings.
        /// </summary>
        /// <returns></returns>
        bool GetSuppressTitleBar();

        /// <summary>
        /// Sets the property to decide on the gadget title bar visibility. This property overides the aggregated page perspective settings.
        /// </summary>
        /// <param name="Value"></param>
        void SetSuppressTitleBar(bool Value);
    }

    #endregion

    #region IPTGadgetAssociatedContentProvider

    public interface IPTGadgetAssociatedContentProvider
    {
        /// <summary>
        /// The two overloads differ only in whether vContentID is a string or an int.
        /// </summary>
        IPTContent GetContent(int lMode, string vContentID, object vAppDataStateObject, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTAdminSettings pAdminSettings, IPTUserInterface pUserInterface);
        IPTContent GetContent(int lMode, int vContentID, object vAppDataStateObject, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTAdminSettings pAdminSettings, IPTUserInterface pUserInterface);
    }

    #endregion

    #region IPTGadgetBundle

    /// <summary>
    /// Bundle of gadgets appearing on trunks. 5.5.5x alias "GadgetPackage"
    /// </summary>	
    public interface IPTGadgetBundle : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        /// <summary>
        /// Explicitly assigns gadgets to this package.  This will override any
        /// XML configuration of gadgetpackage
        /// Use "AddGadget" and "RemoveGadget" to append/remove a single gadget
        /// </summary>
        /// <returns></returns>
        void AssignGadgetsEx(int[] arGadgetIDs);

        /// <summary>
        /// Add gadget to package.  This automatically ensures the gadget is
        /// explicitly assigned to the gadgetpackage
        /// </summary>
        /// <param name="nGadgetID"></param>
        void AddGadgetEx(int nGadgetID);

        /// <summary>
        /// Remove Gadget from package.  This will cause the gadget to be set to "mandatory"
        /// </summary>
        /// <param name="nGadgetID"></param>
        void RemoveGadget(int nGadgetID);

        //-------------------
        // COLLECTION
        //-------------------

        /// <summary>
        /// Queries for Gadgets assigned to this container.
        /// Caller passes selection criteria to limit query in the form of
        /// an array of one or more strings from the following
        /// 
        /// "TEMPLATE"
        /// "MANDATORY"  (should specify for mandatory gadgets)
        /// "EDITABLE"
        /// 
        /// If array is empty, all gadgets are queried.
        /// If array contains more than one string, selection happens based
        /// on an "OR" condition
        /// 
        /// (returns object ID + localized name)
        /// </summary>
        /// <param name="arGadgetTypes"></param>
        /// <returns></returns>
        IPTQueryResult QueryGadgets(object[] arGadgetTypes);
    }

    #endregion

    #region IPTGadgetCacheSite

    public interface IPTGadgetCacheSite : IPTUnknown
    {
        int GetGadgetID();
        /// <summary>
        /// The gadget and web service are returned as Object and must be cast by callers.
        /// </summary>
        object GetGadget();
        bool GetEnabled();
        string GetDisabledMessage();
        int GetSupportsPersonalization();
        object GetWebService();
        string GetGadgetUUID();
        XPDateTime GetGadgetLastModified();
    }

    #endregion

    #region IPTGadgetContentServer

    public interface IPTGadgetContentServer : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        string GetURL();
        void SetURL(string Value);
        string GetLogin();
        void SetLogin(string Value);
        /// <summary>
        /// As with the other password pairs, the read side is named encrypted and the write side is
        /// not.
        /// </summary>
        string GetEncryptedPassword();
        void SetPassword(string Value);
        void SetSendUserBasicAuthentication(bool Value);
        bool GetSendUserBasicAuthentication();
        string GetPublicKey();
        void SetPublicKey(string strPublicKey);
    }

    #endregion

    #region IPTGadgetGateway

    public interface IPTGadgetGateway : IPTUnknown
    {
        /// <summary>
        /// The page container class and object IDs identify the page container. The overload below
        /// takes a community ID instead.
        /// </summary>
        IPTGadgetInfo OpenGadgetInfo(int nGadgetID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID);

        IPTGadgetInfo OpenGadgetInfo(int nGadgetID, int nPageID, int nCommunityID);

        IPTGadgetInfo OpenGadgetInfoFromPage(int nGadgetID, IPTMyPortal pMyPortal);

        /*
          Following GetContent methods default the nPageContainerClassID and nPageContainerObjectID  to 0
        */
        IPTContent GetContent(Object vAppDataStateObject, int vContentID, IPTGadget vObject, int nClassID, int nPageID, int nCommunityID, string bstrUserInterface, int lMode, bool bReturnAllGadgets);
        /// <summary>
        /// This overload differs from its neighbours only in the types of vContentID (int or
        /// string) and vObject (IPTGadget or int). A literal argument can therefore select a
        /// different overload than intended, so cast explicitly when in doubt.
        /// </summary>
        IPTContent GetContent(Object vAppDataStateObject, int vContentID, int vObject, int nClassID, int nPageID, int nCommunityID, string bstrUserInterface, int lMode, bool bReturnAllGadgets);
        IPTContent GetContent(Object vAppDataStateObject, string vContentID, IPTGadget vObject, int nClassID, int nPageID, int nCommunityID, string bstrUserInterface, int lMode, bool bReturnAllGadgets);
        IPTContent GetContent(Object vAppDataStateObject, string vContentID, int vObject, int nClassID, int nPageID, int nCommunityID, string bstrUserInterface, int lMode, bool bReturnAllGadgets);

        /*
           Following GetContent methods take additional nPageContainerClassID and nPageContainerObjectID IDs.
           The client needs to provide them if they are available.
         */
        IPTContent GetContent(Object vAppDataStateObject, int vContentID, IPTGadget vObject, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets);
        IPTContent GetContent(Object vAppDataStateObject, int vContentID, int vObject, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets);
        IPTContent GetContent(Object vAppDataStateObject, string vContentID, IPTGadget vObject, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets);
        IPTContent GetContent(Object vAppDataStateObject, string vContentID, int vObject, int nClassID, int nPageID, int nPageContainerClassID, int nPageContainerObjectID, string bstrUserInterface, int lMode, bool bReturnAllGadgets);
    }

    #endregion

    #region IPTGadgetInfo

    public interface IPTGadgetInfo
    {
        /// <summary>
        /// The string[], single string and object overloads all return the same object[][] layout.
        /// Use the object form when the names arrive untyped.
        /// </summary>
        object[][] LookupGadgetSettings(string[] arrSettings);
        object[][] LookupGadgetSettings(string strSetting);
        object[][] LookupGadgetSettings(object arrSettings);

        /// <summary>
        /// This assigns settings in the same object[][] layout that LookupGadgetSettings returns.
        /// </summary>
        void AssignGadgetSettings(object[][] arrSettings);

        //----------------------------------------------------------
        //---- Personalization ---------------------------------
        //----------------------------------------------------------

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupPersonalSettings(string[] arrSettings);

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupPersonalSettings(string strSetting);

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupPersonalSettings(object arrSettings);

        /// <summary>
        /// These overloads differ only in the value type. The type chosen decides which of the
        /// types listed above the setting is stored as.
        /// </summary>
        void AddPersonalSetting(string strPersonalSetting, int nValue);
        void AddPersonalSetting(string strPersonalSetting, string strValue);
        void AddPersonalSetting(string strPersonalSetting, XPDateTime dtValue);
        void AddPersonalSetting(string strPersonalSetting, double dValue);
        void AddPersonalSetting(string strPersonalSetting, Object objValue);

        void RemovePersonalSetting(string strPersonalSetting);


        //----------------------------------------------------------
        // Community-related settings
        //----------------------------------------------------------

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------

        object[][] LookupCommunitySettings(string[] arrSettings);
        object[][] LookupCommunitySettings(string strSetting);
        object[][] LookupCommunitySettings(object arrSettings);


        void AddCommunitySetting(string strCommunitySetting, int nValue);
        void AddCommunitySetting(string strCommunitySetting, string strValue);
        void AddCommunitySetting(string strCommunitySetting, XPDateTime dtValue);
        void AddCommunitySetting(string strCommunitySetting, double dValue);
        void AddCommunitySetting(string strCommunitySetting, Object objValue);

        void RemoveCommunitySetting(string strCommunitySetting);

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupCommunityGadgetSettings(string[] arrSettings);

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupCommunityGadgetSettings(string strSetting);

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupCommunityGadgetSettings(object arrSettings);

        void AssignCommunityGadgetSettings(object[][] arrSettings);

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupAdminGadgetSettings(string[] arrSettings);

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupAdminGadgetSettings(string strSetting);

        //----------------------------------------------------------
        // type is 0 -> BOOLEAN
        //			1 -> STRING
        //			2 -> NUMERIC
        //			3 -> DATE
        // For Numeric prefs, i.e type =2 , returning value is string of 9.0  object(no translation needed)
        //----------------------------------------------------------
        object[][] LookupAdminGadgetSettings(object arrSettings);


        /// <summary>
        /// bDeletePrefs is the only difference from AssignCommunityGadgetSettings.
        /// </summary>
        void AssignCommunityGadgetSettingsEx(object[][] arrSettings, bool bDeletePrefs);

        void RemoveCommunityGadgetSetting(string strCommunitySetting);

        /// <summary>
        /// bDeletePrefs is the only difference from AssignGadgetSettings.
        /// </summary>
        void AssignGadgetSettingsEx(object[][] arrSettings, bool bDeletePrefs);

        void RemoveGadgetSetting(string strSetting);


        //----------------------------------------------------------
        //---- Local data members --------------------------------
        //----------------------------------------------------------
        int GetObjectID();
        int GetClassID();
        int GetPageID();
        int GetCommunityID();
        int GetPageContainerClassID();
        int GetPageContainerObjectID();

        //----------------------------------------------------------
        //---- Session preferences --------------------------------
        //----------------------------------------------------------
        void AddSessionPreference(string strSessionPreference, string strValue);
        void RemoveSessionPreference(string strSessionPreference);
        /// <summary>
        /// Session preferences are strings only, unlike the typed personal and community settings.
        /// </summary>
        string[][] LookupSessionPreferences(string[] astrPreferenceNames);
        string[][] LookupSessionPreference(string strSessionPreferenceName);

        /// <summary>
        /// Gets the localized gadget name
        /// </summary>
        /// <returns></returns>
        string GetLocalizedPortletName();

        /// <summary>
        /// returns the alignment for this gadget
        /// </summary>
        /// <returns></returns>
        int GetAlignment();
    }

    #endregion

    #region IPTGadgetProviderRegistry

    public interface IPTGadgetProviderRegistry
    {
        /// <summary>
        /// Registration takes an async gadget provider, while unregistering and info lookups use
        /// only the provider CLSID string.
        /// </summary>
        void Register(IPTAsyncGadgetProvider pGadgetProvider);

        void UnRegister(string sGadgetProviderCLSID);
        //for ObjectStore
        IPTQueryResult GetGadgetProviderInfo(string sGadgetProviderCLSID);
        IPTQueryResult GetRegisteredGadgetProviders();
    }

    #endregion

    #region IPTGadgetTemplate

    public interface IPTGadgetTemplate : IPTGadget, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        /// <summary>
        /// The new gadget instance is created for a given folder and community under the user's
        /// session.
        /// </summary>
        IPTGadget CreateGadgetInstance(IPTSession pUserSession, int lFolderID, int lCommunityID);
    }

    #endregion

    #region IPTGenerateState

    public interface IPTGenerateState
    {
        /// <summary>
        /// The source document is typed Object, and the generated state comes back as a property
        /// bag.
        /// </summary>
        IXPPropertyBag GenerateState(Object varSourceDoc);
    }
    #endregion

    #region IPTGuestLogin

    public interface IPTGuestLogin : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        string GetGuestUserName();
        int GetGuestUserID();
        void SetGuestUserID(int nUserID);

        int GetSSOVendor();
        void SetSSOVendor(int nSSOVendor);

        bool GetGuestRedirectToLogin();
        void SetGuestRedirectToLogin(bool bToLogin);

        bool GetRedirectOnLogout();
        /// <summary>
        /// The parameter is named bToLogin, like the redirect-to-login setter, but this sets the
        /// logout redirect.
        /// </summary>
        void SetRedirectOnLogout(bool bToLogin);

        int GetSubPortalID();
        void SetSubPortalID(int nSubPortalID);
    }

    #endregion

    #region IPTGuestLoginInfo

    public interface IPTGuestLoginInfo
    {
        int GetObjectID();
        int GetGuestUserID();
        string GetGuestUserName();
        int GetSSOVendor();
        bool GetGuestRedirectToLogin();
        bool GetRedirectOnLogout();
        int GetSubPortalID();
    }

    #endregion

    #region IPTGuestLoginManager

    public interface IPTGuestLoginManager
    {
        /// <summary>
        /// This maps a sub-portal ID to a guest login ID. IPTGuestLogin stores the sub-portal
        /// through SetSubPortalID.
        /// </summary>
        int GetGuestLoginIDFromSubPortalID(int nSubPortalID);
        /// <summary>
        /// bLockInitially decides whether the object is opened locked. The result is typed Object
        /// and must be cast by the caller.
        /// </summary>
        Object OpenBySubPortalID(int nSubPortalID, bool bLockInitially);
    }

    #endregion

}
