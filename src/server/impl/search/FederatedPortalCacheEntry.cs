using System;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{
    public class FederatedPortalCacheEntry : DalriliaObjectCacheEntry
    {
        private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(FederatedPortalCacheEntry));

        /// <summary>
        /// Stores the ID of the associated pte_pobj entry.
        /// </summary>
        private int m_iFedPortalID = -1;

        /// <summary>
        /// Holds the PTFederatedPortal associated with this cache entry.
        /// </summary>
        private PTFederatedPortal m_FedPortal;

        /// <summary>
        /// Holds the DateTime at which the object was last modified,
        /// for use in verifying if the cache entry is up-to-date.
        /// </summary>
        private XPDateTime m_dtObjectLastModified;

        /// <summary>
        /// Constructor
        /// </summary>
        public FederatedPortalCacheEntry()
        {
        }

        /// <summary>
        /// Encapsulates the lightweight loading of object data
        /// for read-only purposes.
        /// </summary>
        /// <param name="iFedPortalID"> The ID of the federated portal corresponding to this cache entry.</param>
        public virtual bool Initialize(int iFedPortalID, InternalSession internalsession)
        {
            // An entry may be initialized only once; m_iFedPortalID stays -1 until then.
            if (-1 != m_iFedPortalID)
            {
                throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
            }
            m_iFedPortalID = iFedPortalID;

            IPTSession p_session = internalsession.GetSession();

            IPTFederatedPortal fedPortal = (IPTFederatedPortal)p_session.GetFederatedPortals().Open(m_iFedPortalID, false);
            // The last-modified time is captured when the entry is built and later compared in
            // IsUpToDate.
            m_dtObjectLastModified = fedPortal.GetLastModified();

            // The opened portal's state is saved into a property bag, then loaded into a fresh
            // read-only PTFederatedPortal below; the settings are read from the bag in between.
            IXPPropertyBag propertyBag = PortalObjectsFactory.CreatePropertyBag();
            IPTPersist fedPortalPersist = (IPTPersist)fedPortal;
            fedPortalPersist.Save(propertyBag);

            //Open the underlying web service
            int webServiceID = PTBasePersist.PXINT_LOAD(propertyBag, "WEBSERVICEID", -1);

            // The copy gets a NullServerContext carrying only the source portal's ACL, which
            // GetACL later returns.
            m_FedPortal = new PTFederatedPortal(new NullServerContext(((IPTServerContext)fedPortal).GetACL()), internalsession); // ok to make it a new portal - we're ok with losing instance data here
            fedPortalPersist = m_FedPortal;

            // If the SearchProvider is not the built-in provider, we must open the web service object
            // in order to populate the search provide client for query time.
            try
            {
                String clsid = PTBasePersist.PXSTRING_LOAD(propertyBag, "SEARCHPROVCLSID", "");
                // The web service is opened only when the provider class ID differs from this one,
                // compared case-insensitively; a missing value defaults to the empty string and so
                // also opens it.
                if (0 != XPStringUtility.CompareIgnoreCase(clsid, "{16153543-D12F-460F-9331-E7F1595F3A1E}"))
                {
                    IPTWebService webService = (IPTWebService)(p_session.GetWebServices().Open(webServiceID, false));
                    m_FedPortal.SetWebServiceFromCache(webService);
                }
            }
            catch (Exception e)
            {
                // Any failure opening the web service is reported with the web service ID in the
                // message.
                ThrowException(e, "Federated Portal was not able to open its associated web service. ID: " + webServiceID, -2147467259);
            }

            // Loading happens after the web service is set and before the object is marked
            // read-only, since setting it read-only first could reject the load.
            fedPortalPersist.Load(propertyBag);
            m_FedPortal.SetReadOnly(true);
            m_FedPortal.AllowOpenDocKeyToBeReturned();

            return true;
        }

        public override int GetObjectID()
        {
            return m_iFedPortalID;
        }
        public override string GetName(InternalSession internalsession)
        {
            // 46 is passed as the object class for the localized-name lookup; the unlocalized name
            // is the fallback argument.
            return PTLocalizable.GetLocalizedNameFromCacheStatic(46, m_iFedPortalID, m_FedPortal.GetIsLocalized(), internalsession, m_FedPortal.GetName());
        }

        public override string GetDescription(InternalSession internalsession)
        {
            return PTLocalizable.GetLocalizedDescriptionFromCacheStatic(46, m_iFedPortalID, m_FedPortal.GetIsLocalized(), internalsession, m_FedPortal.GetDescription());
        }
       
        public override IPTAccessList GetACL()
        {
            return ((IPTServerContext)m_FedPortal).GetACL();
        }

        /// <summary>
        /// Accessor for the FederatedPortal object - cache clients will use this method to obtain
        /// the cached FederatedPortal instance
        /// </summary>
        /// <returns> a read-only IPTFederatedPortal object
        /// </returns>
        public virtual IPTFederatedPortal GetFederatedPortal()
        {
            return m_FedPortal;
        }

        /// <summary>
        /// Determines if the cached FederatedPortal is up-to-date.
        /// </summary>
        /// <param name="internalsession">The Internal Session object useful for calculations during this operation</param>
        /// <returns>true if the cached object is up-to-date</returns>
        public virtual bool IsUpToDate(InternalSession internalsession)
        {
            // Queries this portal's last-modified column by ID and compares it with the time
            // captured in Initialize.
            IPTSession p_session = internalsession.GetSession();

            object[][] clause =
            {
               new object[1],
               new object[1],
               new object[1]
            };

            clause[0][0] = 1;
            clause[1][0] = 1;
            clause[2][0] = m_iFedPortalID;

            // First check the federated portal object for out-of-dateness
            IPTQueryResult rs = p_session.GetFederatedPortals().Query(128,                             
                                                                      -1,
                                                                      128, 0, -1, clause);

            // Anything but exactly one row, for example a deleted portal, counts as out of date.
            if (1 != rs.RowCount())
            {
                return false;
            }

            XPDateTime dtCachedDate = (XPDateTime)rs.ItemAsObject(0, 128);
            // Only a strictly later stored date makes the entry stale; an equal date keeps it.
            if (dtCachedDate.After(m_dtObjectLastModified))
            {
                return false;
            }

            return true;
        }

        public override string GetPrimaryName()
        {
            return m_FedPortal.GetName();
        }
    }
}
