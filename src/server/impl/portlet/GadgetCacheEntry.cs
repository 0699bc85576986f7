/*
 * Holds a read-only snapshot of one gadget and its web service, made by saving each object's
 * properties into a property bag and loading them into new instances. The entry is stamped with
 * its creation time and the gadget's last-modified date so that GadgetCache can judge whether it
 * is stale. Initialize must run once before any getter is used. Name, description and ACL come
 * from the gadget copy, while enablement and personalization settings come from the web service
 * copy. The gadget provider is created on the first request, under the entry's synchronization
 * lock, and then reused.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.impl.webservice;

namespace com.dalrilia.server.impl.portlet
{
    public class GadgetCacheEntry : DalriliaObjectCacheEntry, IPTGadgetCacheSite, IPTUnknown
    {
        // Logging support
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(GadgetCacheEntry));

        // data members
        private int m_iGadgetID = -1;
        private IPTGadget m_Gadget;
        private IPTWebService m_WebService;
        /// <summary>
        /// Created on the first GetGadgetProvider call. It is reset to null if that creation fails,
        /// so a later call tries again.
        /// </summary>
        private IPTAsyncGadgetProvider m_Provider = null;
        private long m_lEntryCreatedMilliSec;
        private XPDateTime m_dtObjectLastModified;

        public GadgetCacheEntry()
        {
        }

        public virtual bool Initialize(int iGadgetID, InternalSession internalsession)
        {
            // The -1 from the field initializer marks an entry that has not been initialized yet.
            // A second call throws instead of overwriting the snapshot.
            if (-1 != m_iGadgetID)
                throw ThrowException("Error initializing cache entry: entry already initialized",
                    -2147418113	/*XPERROR*/);

            m_iGadgetID = iGadgetID;
            IPTSession impersonatedUserSession = internalsession.GetSession();
            IPTGadget gadget = (IPTGadget)impersonatedUserSession.GetGadgets().Open(m_iGadgetID, false);
            m_dtObjectLastModified = gadget.GetLastModified();
            // The gadget above was opened through the caller's own session, but the web service
            // and any remote content server are opened through this impersonated session.
            IPTSession secureSession = internalsession.DangerousImpersonateUserLight(1);

            IPTWebService webservice = null;

            int iWebServiceID = gadget.GetWebServiceID();
            // Only a positive web service ID is opened. A zero or negative ID logs a warning and
            // throws, so no entry is built for such a gadget.
            if (0 < iWebServiceID)
                webservice = (IPTWebService)secureSession.GetWebServices().Open(iWebServiceID, false);
            else
            {
                logger.Warn("CPTGadgetCache::OpenGadgetProviderAndCacheSite, portlet {0} does not have an associated web service.  Unable to continue processing the portlet.", (long)iGadgetID);
                throw ThrowException("Unable to process portlet without associated web service", -2147024809	/*XPERROR_INVALIDPARAM*/);
            }
            // One bag is reused for both objects: the gadget's properties are saved and loaded
            // into the new PTGadget, then the web service's are saved and loaded into the new
            // PTWebService.
            IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
            IPTPersist obj = (IPTPersist)gadget;
            obj.Save(bag);
            m_Gadget = new PTGadget(new NullServerContext(gadget.GetACL()), internalsession);
            obj = (IPTPersist)m_Gadget;
            obj.Load(bag);

            ((PTGadget)m_Gadget).SetLastModified(m_dtObjectLastModified);
            ((PTGadget)m_Gadget).SetReadOnly(true);

            obj = (IPTPersist)webservice;
            obj.Save(bag);
            m_WebService = new PTWebService(new NullServerContext(webservice.GetACL()), internalsession);
            obj = (IPTPersist)m_WebService;
            obj.Load(bag);
            ((PTWebService)m_WebService).SetReadOnly(true);

            // Set after both copies exist. GadgetCache.FindOrCreateEntryNewerThan compares this
            // value against now minus the maximum age; for example, with a 60-second limit, an
            // entry stamped 61000 ms ago is removed and rebuilt.
            m_lEntryCreatedMilliSec = XPSystem.GetCurrentTimeMilliSec();

            return true;
        }

        public override int GetObjectID()
        {
            return m_iGadgetID;
        }

        public override string GetName(InternalSession internalsession)
        {
            return PTLocalizable.GetLocalizedNameFromCacheStatic(43, m_iGadgetID, m_Gadget.GetIsLocalized(), internalsession, m_Gadget.GetName());
        }

        public override string GetDescription(InternalSession internalsession)
        {
            return PTLocalizable.GetLocalizedDescriptionFromCacheStatic(43, m_iGadgetID, m_Gadget.GetIsLocalized(), internalsession, m_Gadget.GetDescription());
        }

        public override IPTAccessList GetACL()
        {
            return m_Gadget.GetACL();
        }

        public virtual int GetSupportsPersonalization()
        {
            return m_WebService.GetSupportsPersonalization();
        }

        public virtual bool GetEnabled()
        {
            return m_WebService.GetEnabled();
        }

        public virtual string GetDisabledMessage()
        {
            return m_WebService.GetDisabledMessage();
        }

        public virtual Object GetGadget()
        {
            return m_Gadget;
        }

        public virtual Object GetWebService()
        {
            return m_WebService;
        }

        //
        // Internal
        //

        // Description: Get the creation time of this cache entry

        // Result: Returns the creation time in milliseconds

        public virtual long GetEntryCreatedMilliSec()
        {
            return m_lEntryCreatedMilliSec;
        }

        // Description:   Get the last modified date of the gadget

        // Result: Returns the date

        public virtual XPDateTime GetGadgetLastModified()
        {
            return m_dtObjectLastModified;
        }

        //
        // IPTGadgetCacheSite Implementation
        //
        public virtual IPTAsyncGadgetProvider GetGadgetProvider(InternalSession internalsession)
        {
            // Holding the lock while checking and creating means concurrent first calls create and
            // initialize only one provider.
            lock (GetSynchronizeLock())
            {
                if (null == m_Provider)
                {
                    try
                    {
                        m_Provider = ProvidersFactory.CreatePortletProvider(m_WebService.GetProviderCLSID());
                        int iRemoteServerID = m_WebService.GetRemoteServerID();
                        IPTGadgetContentServer remoteGadgetContentServer;
                        // A nonzero remote server ID opens that content server for the provider.
                        // Zero passes null instead.
                        if (0 != iRemoteServerID)
                        {
                            IPTSession secureSession = internalsession.DangerousImpersonateUserLight(1);
                            remoteGadgetContentServer = (IPTGadgetContentServer)secureSession.GetGadgetContentServers().Open(iRemoteServerID, false);
                        }
                        else
                            remoteGadgetContentServer = null;
                        m_Provider.Initialize(this, m_Gadget.GetProviderInfo(), m_WebService.GetProviderInfo(), remoteGadgetContentServer);
                    }
                    catch (Exception exception)
                    {
                        // Clearing the provider after a failed creation keeps later calls from
                        // returning a half-initialized provider, and lets them retry.
                        m_Provider = null;
                        throw XPException.GetInstance(exception);
                    }
                }
                return m_Provider;
            }
        }

        public virtual int GetGadgetID()
        {
            return m_iGadgetID;
        }

        // Description:  Get the gadget UUID
        public virtual string GetGadgetUUID()
        {
            return ((IPTMigratable)m_Gadget).GetObjectUUID();
        }

        public override string GetPrimaryName()
        {
            return m_Gadget.GetName();
        }
    }
}
