using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.portlet;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.webservice
{
    /// <summary> Manage Web Service objects through the session object. </summary>
    public class PTWebServiceManager : PTBaseObjectManager, IPTWebServiceManager
    {
        private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.WebService,
                                                                                                 typeof(PTWebServiceManager));

        private static readonly OMWebServiceSchema OMSCHEMA = new OMWebServiceSchema();

        /// <summary> Constructs a new Web Service Manager </summary>
		public PTWebServiceManager( InternalSession internalSession ) : base( internalSession )
        {
            SetCreationRight(17);
        }

        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            return new PTWebService(serverContext, session);
        }

        protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
        {
            
        }

        protected override void OnDelete(int nWebServiceID, IOKDBTransaction vTransContext)
        {
            // Each check throws on its own, so only the first kind of dependant found is reported;
            // the portlet check runs first. All checks use the caller's transaction, so they see
            // rows changed earlier in that same delete.
            if(PTGadget.GadgetUsesWebService(nWebServiceID, GetInternalSession(), vTransContext ))
                ThrowException("Can not delete this web service because it is used by existing portlets. Please " +
                               "delete all portlets that use this web service before deleting the web service.", 
                               -2147200511);

            // If there is anything that references this, throw.
            if (PTFederatedPortal.FedPortalUsesWebService(nWebServiceID, GetInternalSession(), vTransContext))
                ThrowException("Can not delete this web service because it is used by existing federated searches. Please " +
                               "delete all federated searches that use this web service before deleting the web service.",
                               -2147200509);

            // If there is anything that references this, throw.
            if(PTAuthSource.AuthSourceUsesWebService(nWebServiceID, GetInternalSession(), vTransContext))
                ThrowException("Can not delete this web service because it is used by existing auth sources. Please " +
                               "delete all auth sources that use this web service before deleting the web service.", 
                               -2147200510);

            // If there is anything that references this, throw.
            if(PTProfileSource.ProfileSourceUsesWebService(nWebServiceID, GetInternalSession(), vTransContext))
                ThrowException("Can not delete this web service because it is used by existing profile sources. Please " +
                               "delete all profile sources that use this web service before deleting the web service.", 
                               -2147200507);

            // If there is anything that references this, throw.
            if(PTDataSource.DatasourceUsesWebService(nWebServiceID, GetInternalSession(), vTransContext))
                ThrowException("Can not delete this web service because it is used by existing datasources. Please " +
                               "delete all datasources that use this web service before deleting the web service.", 
                               -2147200508);
        }

        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            // A new object has no dependants and no cached entry yet, so the refresh is only
            // needed on update.
            if(!bNewObject)
            {
                // Dependants get a new last-modified time so copies of them cached elsewhere are
                // seen as stale after this change.
                PTGadget.UpdateLastModifiedForWebService(nObjectID, GetInternalSession(), vTransContext);
                PTFederatedPortal.UpdateLastModifiedForWebService(nObjectID, GetInternalSession(), vTransContext);
                PTAuthSource.UpdateLastModifiedForWebService(nObjectID, GetInternalSession(), vTransContext);
                WebServiceCache c = (WebServiceCache) Global.GetCache(47);
                // Evicting the entry makes the next lookup rebuild it, along with its provider,
                // from the stored values.
                c.RemoveObject(nObjectID); // refresh cache
            }
        }

        public override OMSchema GetSchemaInfo()
        {
            return OMSCHEMA; 
        }

		/// <summary>
		/// Creates gadget info object.
		/// </summary>
		/// <param name="nWebServiceId">The web service ID.</param>
		/// <returns>Gadget info object for web service object.</returns>
		public virtual IPTGadgetInfo GetWebServiceInfo(int nWebServiceId)
		{
			try
			{
				// The three zeros and the null are passed through unchanged. 47 is the same class
				// ID used by the schema and the cache.
				return new WebServiceGadgetInfo(GetInternalSession(), 0, 0, 0, null, nWebServiceId, 47);
			}
			catch (Exception ae)
			{
				// Every failure is logged and wrapped in an XPException, so callers see a single
				// exception type.
				string msg = Global.DescribeFuncForError(ae, new object[]{"PTWebServiceManager.GetWebServiceInfo", "nWebServiceId", nWebServiceId});
				logger.Warn(ae, msg);
				throw XPException.GetInstance(msg, ae);
			}
		}

		/// <summary>
		/// Creates gadget provider object.
		/// </summary>
		/// <param name="nWebServiceId">The web service ID.</param>
		/// <param name="dtLastModified">The last modified date time.</param>
		/// <returns>Async gadget provider object.</returns>
		public virtual IPTAsyncGadgetProvider GetWebServiceProvider(int nWebServiceId, XPDateTime dtLastModified)
		{
			try
			{
				WebServiceCache c = (WebServiceCache) Global.GetCache(47);
				WebServiceCacheEntry e;
				// Without a date there is no freshness check, and any cached entry is returned as
				// is.
				if (null == dtLastModified)
				{
					e = (WebServiceCacheEntry) c.FindOrCreateObjectInsecure(nWebServiceId, GetInternalSession());
				}
				else
				{
					e = (WebServiceCacheEntry) c.FindOrCreateObjectInsecure(nWebServiceId, GetInternalSession(), dtLastModified);
				}
				// The provider belongs to the cache entry. If the entry is evicted, a later call
				// builds a new entry and a new provider.
				IPTAsyncGadgetProvider p = e.GetGadgetProvider(GetInternalSession());
				return p;
			}
			catch (Exception ae)
			{
				string msg = Global.DescribeFuncForError(ae, new object[]{"PTWebServiceManager.GetWebServiceProvider", 
																	   "nWebServiceId", nWebServiceId, "dtLastModified", dtLastModified});
				logger.Warn(ae, msg );
				throw XPException.GetInstance(msg, ae);
			}
		}



        private class OMWebServiceSchema : OMSchema
        {
            public OMWebServiceSchema()
            {
                // Class ID 47 must match the ID used for Global.GetCache and for localized name
                // lookups in the cache entry.
                OMCLASS_BEGIN(47, "PTWEBSERVICES", "PTVWEBSERVICES", "PTOBJECTSECURITY");
                OM_SCHEMAPROP_LONG(4, "OWNERID");
                OM_SCHEMAPROP_STRING(16, "NAME");
                OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
                OM_SCHEMAPROP_DATE(64, "CREATED");
                OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
                OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG(2048, "FOLDERID");
                OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
                OM_SCHEMAPROP_STRING(512, "LANG");
                // UUID strings are limited to 38 characters, as is PROVIDERCLSID below.
                OM_SCHEMAPROP_STRING(1024, "UUID", 38);  
                OM_SCHEMAPROP_LONG(1048576, "ENABLED");
                OM_SCHEMAPROP_STRING(2097152, "DISABLEDMSG");
                OM_SCHEMAPROP_LONG(131072, "GADGETSERVERID");
                // USERINTERFACES is stored as a string array with a limit of 1020.
                OM_SCHEMAPROP_ARRAY_STRING(524288, "USERINTERFACES", 1020);
                OM_SCHEMAPROP_LONG(4194304, "CARDSUBMITTYPE"); 
                OM_SCHEMAPROP_STRING(65536, "PROVIDERCLSID", 38);
                OM_SCHEMAPROP_LONG(262144, "PERSONALIZATION");
                OMCLASS_END();
            }
        }
    }
	
    /// <summary> A cache of Web Service objects.</summary>
    public class WebServiceCache : DalriliaObjectCache
    {
        private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.WebService,
                                                                                                 typeof(WebServiceCache));

        /// <summary> The number of Web Service objects that can live in the cache.</summary>
        public const int CACHE_SIZE = 1000;

        /// <summary> A static instance of the web service cache object.  
        /// Mainly useful for testing, as most code should
        /// access the active instance in the Global object.
        /// </summary>
        public static WebServiceCache CACHE_INSTANCE = null;
        
        
        /// <summary> Initializes the static singleton instance a the WS cache. </summary>
        public static void InitSingletons()
        {
            // Each call replaces the static instance. Entries held by the earlier instance are not
            // carried over.
            CACHE_INSTANCE = new WebServiceCache();
        }

        private WebServiceCache() : base(CACHE_SIZE, "Web Service Object Cache")
        {
        }

        /// <summary> Creates a Web Service in the cache.
        /// The parameter object does not need to extend Object.  It is provided
        /// as a convenience to the object that is creating it
        /// <param name="iObjectID">The ID of the web service to create.</param>
        /// <param name="internalsession">The internalsession of the object that is 
        /// requesting the creation.</param>
        /// </summary>
        protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
        {
            WebServiceCacheEntry e = null;
            try
            {
                e = new WebServiceCacheEntry();
                // Initialize opens the object through the requesting session before the entry is
                // stored.
                e.Initialize(iObjectID, internalsession);
            }
            catch (PTException p)
            {

                // Only this one error code is turned into a null entry, so the cache reports "not
                // found" instead of failing. Every other PTException is thrown again.
                if ( -2147024891 == p.GetErrorCode())
                {
                    // A half-initialized entry is discarded so it never enters the cache.
                    e = null;
                }
                else
                {
                    throw p;
                }
            }
            return e;
        }

		/// <summary>
		/// Finds or create an object, checking permissions if it hasn't been loaded.
		/// Find or create an object which can be used by multiple threads.
		/// This cached instance is fully loaded, but the instance pointer, once
		/// returned, is managed by the cache (e.g. may be deallocated at any time)
		/// so you must not keep the instance around outside your current scope.
		/// Object must be locked down before any of it's properties will be available.
		/// </summary>
		/// <param name="iObjectID">The ID of the wevservice to find or create.</param>
		/// <param name="internalsession">The internal session of the object requesting the create.</param>
		/// <param name="iMaxAgeSecs">Cache entry older than this will be re-read.</param>
		/// <returns>The cache method in question.</returns>
        public virtual DalriliaObjectCacheEntry FindOrCreateObjectCheckSecurity(int iObjectID, InternalSession internalsession, int iMaxAgeSecs)

        {
			WebServiceCacheEntry e = (WebServiceCacheEntry)FindOrCreateObjectCheckSecurity(iObjectID, internalsession);
			if (null != e)
			{
				long lCurrentTime = XPSystem.GetCurrentTimeMilliSec();
				// Age limit in milliseconds, built by multiplying the seconds by CACHE_SIZE
				// (1000). For example, iMaxAgeSecs = 30 gives 30 * 1000 = 30000, so an entry
				// cached more than 30000 ms before now is dropped and read again.
				long lOldestPossible = lCurrentTime - iMaxAgeSecs*CACHE_SIZE;
				// Strictly newer than the limit is kept. An entry exactly at the limit counts as
				// stale and is reloaded.
				if (e.GetEntryCreatedMilliSec() > lOldestPossible)
				{
					return e;
				}
				else
				{
					logger.Info("Cache entry for Web Service {0} is more than {1} seconds old, will reload from the database.", iObjectID, iMaxAgeSecs);
					// Evicting first makes the call below build a fresh entry from the database
					// instead of returning the same stale one.
					RemoveObject(iObjectID);
				}
			}
            // Reached both when no entry exists and after a stale one was evicted. The result may
            // still be null, so callers must check it.
            return FindOrCreateObjectCheckSecurity(iObjectID,internalsession);

        }



		/// <summary>
		/// Finds or create an object insecurely, checking timestamp if it hapens to have been loaded already.
		/// Find or create an object which can be used by multiple threads.
		/// This cached instance is fully loaded, but the instance pointer, once
		/// returned, is managed by the cache (e.g. may be deallocated at any time)
		/// so you must not keep the instance around outside your current scope.
		/// Object must be locked down before any of it's properties will be available.
		/// *** You MUST remember to check permissions for access on the returned object! ***
		/// </summary>
		/// <param name="iObjectID">The ID of the webserviec to find or create.</param>
		/// <param name="internalsession">The internal session of the object requesting the creation.</param>
		/// <param name="dtNewerThan">The date.  If the web service has been loaded and is older than this date, it won't be returned.</param>
		/// <returns>The cache entry in question.</returns>
        public virtual DalriliaObjectCacheEntry FindOrCreateObjectInsecure(int iObjectID, InternalSession internalsession, XPDateTime dtNewerThan)
        {
			WebServiceCacheEntry e = (WebServiceCacheEntry)FindOrCreateObjectInsecure(iObjectID, internalsession);
			if (null != e)
			{
				// The last-modified time given by the caller is the freshness floor. An entry
				// cached at or before it is treated as out of date.
				long lMinTime = dtNewerThan.GetTimeInMilliSeconds();
				// Strict comparison: an entry created in the same millisecond as dtNewerThan is
				// reloaded rather than returned.
				if (e.GetEntryCreatedMilliSec() > lMinTime)
				{
					return e;
				}
				else
				{
					logger.Info("Cache entry for Web Service {0} is older than {1}, will reload from the database.", iObjectID, ((System.Object) dtNewerThan).ToString());
					// The cast to System.Object makes the log use the date's own ToString for its
					// text.
					RemoveObject(iObjectID);
				}
			}
            // No permission check is made here or in the lookup above; the caller must check
            // access on the returned entry.
            return FindOrCreateObjectInsecure(iObjectID, internalsession);
        }
    } // WebServiceCache

	/// <summary>
	/// A cache entry containing a web service object
	/// </summary>
	public class WebServiceCacheEntry : DalriliaObjectCacheEntry, IPTGadgetCacheSite, IPTUnknown
	{
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.WebService,
		                                                                                         typeof(WebServiceCacheEntry));

		private IPTWebService m_WebService;
		private IPTAsyncGadgetProvider m_Provider = null;
		private int m_iWebServiceID = -1;
		private long m_lEntryCreatedMilliSec;
		private XPDateTime m_dtObjectLastModified;

        /// <summary> Create a new cache entry. But don't Initialize yet. </summary>
		public WebServiceCacheEntry() : base()
		{
		}

		/// <summary> Initializes the cache entry for a web service. </summary>
		/// <param name="iWebServiceID">The web service ID.</param>
		/// <param name="internalsession">The internal session of the object wanting the create.</param>
		public virtual bool Initialize(int iWebServiceID, InternalSession internalsession)
		{
            // An entry may be initialized once only; -1 is the "not yet initialized" marker set in
            // the field declaration.
            if (-1 != m_iWebServiceID)
            {
                throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
            }
			m_iWebServiceID = iWebServiceID;
			IPTSession session = internalsession.GetSession();
			// Opens the stored object through the requesting session. Any failure here, including
			// the error code handled by the cache, comes back to InternalCreateObject.
			IPTWebService spWS = (IPTWebService) session.GetWebServices().Open(iWebServiceID, false);
			//cache the last modified date because it'll be used when storing cache
			m_dtObjectLastModified = ((IPTObject) spWS).GetLastModified();
			IXPPropertyBag pb = PortalObjectsFactory.CreatePropertyBag();
			IPTPersist spGadgetPersist = (IPTPersist)spWS;
			// The cached copy is built by saving the opened object to a property bag and loading
			// that bag into a new instance. The entry therefore holds its own object, not the
			// session's.
			spGadgetPersist.Save(pb);
			// The copy runs under a NullServerContext carrying the original's ACL, so GetACL on
			// the entry returns the stored permissions.
			m_WebService = new PTWebService(new NullServerContext(((IPTServerContext) spWS).GetACL()), internalsession);
			spGadgetPersist = (IPTPersist)m_WebService;
			spGadgetPersist.Load(pb);
			((PTWebService) m_WebService).SetReadOnly(true);
			// Stamped only after the copy succeeded; the freshness checks in WebServiceCache
			// compare against this time.
			m_lEntryCreatedMilliSec = XPSystem.GetCurrentTimeMilliSec();
            return true;
		}

		/// <summary> Get the web service ID/</summary>
		/// <returns>Web service ID.</returns>
		public override int GetObjectID()
		{
			return m_iWebServiceID;
		}

	    /// <summary>
	    /// Gets the name of the cached entity in question.
	    /// </summary>
	    /// <param name="internalsession">The internal session of the object requesting the gadget name.</param>
	    /// <returns>The gadget name.</returns>
	    public override string GetName(InternalSession internalsession)
		{
			// Name lookups fall back to the copy's stored name; the localized name is keyed by
			// class 47 and this ID.
			return PTLocalizable.GetLocalizedNameFromCacheStatic(47, m_iWebServiceID, ((IPTLocalizable)m_WebService).GetIsLocalized(), internalsession, ((IPTLocalizable)m_WebService).GetName());
		}

		/// <summary>
		/// Gets the description of the cached entity in question.
		/// </summary>
		/// <param name="internalsession">The internal session of the object requesting the gadget cache entry.</param>
		/// <returns>The gadget cache entry.</returns>
		public override string GetDescription(InternalSession internalsession)
		{
            return PTLocalizable.GetLocalizedDescriptionFromCacheStatic(47, m_iWebServiceID, ((IPTLocalizable)m_WebService).GetIsLocalized(), internalsession, ((IPTLocalizable)m_WebService).GetDescription());
		}

		/// <summary>
		/// Gets the ACL of the cached entity in question.
		/// </summary>
		/// <returns>The ACL object.</returns>
		public override IPTAccessList GetACL()
		{
			return ((IPTServerContext) m_WebService).GetACL();
		}

		/// <summary>
		/// Gets SupportsPersonalization mode
		/// </summary>
		/// <returns>SupportsPersonalization mode</returns>
		public virtual int GetSupportsPersonalization()
		{
			return m_WebService.GetSupportsPersonalization();
		}

		/// <summary>
		/// Gets whether the gadget is enabled.
		/// </summary>
		/// <returns>The enabled state of the gadget.</returns>
		public virtual bool GetEnabled()
		{
			return m_WebService.GetEnabled();
		}

		/// <summary>
		/// Gets the disabled message string.
		/// </summary>
		/// <returns>The disabled message string.</returns>
		public virtual string GetDisabledMessage()
		{
			return m_WebService.GetDisabledMessage();
		}

		/// <summary>
		/// Gets null as there's no WSRP gadget in the cache.
		/// </summary>
		/// <returns>Null gadget.</returns>
		public virtual Object GetGadget()
		{
			// Web service entries never hold a gadget object, so this always returns null.
			return null;
		}

		/// <summary>
		/// Gets the web service.
		/// </summary>
		/// <returns>The web service.</returns>
		public virtual Object GetWebService()
		{
			return m_WebService;
		}

		/// <summary> Get the time this entry was cached, so
		/// so that we know if we need to reload it, (a feature
		/// we used to have when this cache was used for shared
		/// memory.
		/// </summary>
		/// <returns>long integer number of milliseconds since the epoch.</returns>
		public virtual long GetEntryCreatedMilliSec()
		{
			return m_lEntryCreatedMilliSec;
		}

		/// <summary> Gets the web service last modified date/time.</summary>
		/// <returns>Web service last modified date/time.</returns>
		public virtual XPDateTime GetGadgetLastModified()
		{
			return m_dtObjectLastModified;
		}

		/// <summary> Gets the web service ID.</summary>
		/// <returns>Web service ID.</returns>
		public virtual int GetGadgetID()
		{
			return m_iWebServiceID;
		}

		/// <summary> Gets the UUID of the web service.</summary>
		/// <returns>Web service UUID.</returns>
		public virtual string GetGadgetUUID()
		{
			return ((IPTMigratable) m_WebService).GetObjectUUID();
		}

		/// <summary>
		/// Gets the gadget provider that this cache entry will be used to access
		/// </summary>
		/// <param name="internalsession">The internal session of the object wanting the method.</param>
		/// <returns>The gadget provider.</returns>
		public virtual IPTAsyncGadgetProvider GetGadgetProvider(InternalSession internalsession)
		{
            // The provider is created lazily, at most once per entry, under the entry's lock, so
            // concurrent callers share one provider.
            lock (GetSynchronizeLock())
            {
                if (null == m_Provider)
                {
                    try
                    {
                        m_Provider = ProvidersFactory.CreatePortletProvider("{61266621-F525-11D3-9BE3-0050DAC4C6FA}");
                        int iWSRPServerID = m_WebService.GetRemoteServerID();
                        IPTGadgetContentServer webServiceContentServer;
                        // A remote server ID of 0 means none is set, and the provider is
                        // initialized with a null content server.
                        if (0 != iWSRPServerID)
                        {
                            webServiceContentServer = (IPTGadgetContentServer)internalsession.GetSession().GetGadgetContentServers().Open(iWSRPServerID, false);
                        }
                        else
                        {
                            webServiceContentServer = null;
                        }
                        // The entry passes itself as the cache site, so the provider reads ID,
                        // UUID, last-modified and enabled state from this read-only copy.
                        m_Provider.Initialize(this, null, m_WebService.GetProviderInfo(), webServiceContentServer);
                    }
                    catch (Exception air)
                    {
                        // Reset on any failure so a partly initialized provider is never handed
                        // out and the next call tries again.
                        m_Provider = null;
                        throw XPException.GetInstance(air);
                    }
                }
			    return m_Provider;
            }
		}

		/// <summary> Gets the primary name of the cache entry.</summary>
		public override string GetPrimaryName()
		{
			return ((IPTLocalizable)m_WebService).GetName();
		}
	} // WebServiceCacheEntry

	/// <summary>
	/// webservice constants
	/// </summary>
	public class WebServiceConstants
	{
		/// <summary> Dummy password for security purposes </summary>
		public const String DUMMY_PASSWORD = "********"; 

		/// <summary> Pre-defined mappings from consumer to WSRP state variables
		/// (used for managing WSRP state maps)
		/// </summary>
		public static readonly String[]  PT_SOAP_STRUCT_NAMEDVALUE = new String[]{"name", "value"};
		/// <summary> WSRP state types </summary>
		public const int PT_WEBSTATE_USER_NAME = 1;
		public const int PT_WEBSTATE_STYLE_SHEET_URI = 2;
		public const int PT_WEBSTATE_HOST_PAGE_URI = 3;
		public const int PT_WEBSTATE_COMMUNITY_ID = 4;
		public const int PT_WEBSTATE_GATEWAY_MAJOR_VERSION = 5;
		public const int PT_WEBSTATE_GATEWAY_MINOR_VERSION = 6;
		public const int PT_WEBSTATE_BANNER_URI = 7;
		public  const String HTTP_VERB_POST = "POST";
		public const String HTTP_HEADER_CACHE_CONTROL = "Cache-Control";
		public const String HTTP_HEADER_CONTENT_TYPE = "Content-Type";
		public const String HTTP_HEADER_PRAGMA = "Pragma";
		public const String  HTTP_HEADER_VALUE_NO_CACHE = "no-cache";
		public const String  HTTP_HEADER_VALUE_UTF8 = "text/xml; charset=\"UTF-8\"";
		public const String  PT_SOAPACTION_HEADER = "SOAPAction";
		public  const String PT_SOAP_WSDL_STRUCT_NAMEDVALUE = "NamedValue";
		public const String PT_PROPBAG_BASICAUTHPASSWORD_DECODED = "PTC_HTTPGADGET_BASICAUTHDECODED";
	}
}
