using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.search
{
    /// <summary>
    /// Manages a collection of federated portal objects.
    /// </summary>
    public class PTFederatedPortalManager : PTBaseObjectManager, IPTFederatedPortalManager
    {
        /// <summary>
        /// A OpenLogger instance for this class.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTFederatedPortalManager));

        /// <summary>
        /// The schema object to use for resolving database field parameters.
        /// </summary>
        private static readonly OMFederatedPortalSchema OMSCHEMA = new OMFederatedPortalSchema();
        #region Constructor
        /// <summary>
        /// The constructor for PTFederatedPortalManager.
        /// </summary>
        public PTFederatedPortalManager(InternalSession internalSession)
            : base(internalSession)
        {
            // Only sessions holding creation right 15 may create federated portal records through
            // this manager.
            this.SetCreationRight(15);
        }
        #endregion

        /// <summary>
        /// Creates a new federated portal node instance.
        /// </summary>
        /// <param name="bag">The property bag of this node.</param>
        /// <param name="serverContext">The server context.</param>
        /// <param name="session">The session.</param>
        /// <returns>The base object.</returns>
         
        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            // The property bag is not passed in here; the base manager loads the record's fields
            // into the returned instance after construction.
            return new PTFederatedPortal(serverContext, session);
        }

        /// <summary>
        /// Does something when a federated portal object is first created, It does nothing in this case.
        /// </summary>
        /// <param name="nObjID">The object ID being created.</param>
        /// <param name="spSC">The server context of the object.</param>      
        protected override void OnCreateObject(Int32 nObjID, PTBaseObject spSC)
        {
        }

        ///<see cref="IPTFederatedPortalManager.OpenFederatedSearch"/>
        public virtual IPTFederatedSearch OpenFederatedSearch(int lSearchMode, IPTState pAppDataState)
        {
            // Any failure is logged and rethrown as an XPException that wraps the original, so
            // callers see one exception type.
            try
            {
                // Create the PTFederatedSearch object.
                IPTFederatedSearch ptFederatedSearch = new PTFederatedSearch(GetInternalSession(), lSearchMode);

                // Store the request IPTState for later use.
                ptFederatedSearch.SetApplicationDataState(pAppDataState);
                // The returned search holds no partner IDs yet; the caller adds them before
                // executing.
                return ptFederatedSearch;
            }
            catch (Exception xe)
            {
                string errorDescription = Global.DescribeFuncForError(xe, "PTFederatedPortalManager.OpenFederatedSearch",
                        "lSearchMode", lSearchMode, "pAppDataState", pAppDataState);
                logger.Warn(xe, errorDescription);
                throw XPException.GetInstance(errorDescription, xe);
            }
        }

        /// <summary>
        /// Get the schema definition for objects of this type.
        /// </summary>
        /// <returns>The schema for the Search Portal / federated search portal.  Uses PTFEDPORTALS database table.</returns>
        public override OMSchema GetSchemaInfo()
        {
            // One shared schema instance serves every manager, because the column mapping never
            // varies per session.
            return OMSCHEMA;
        }

        /// <summary>
        /// Maps each OMField to its column; the table, view and security table named in
        /// OMCLASS_BEGIN must match the database.
        /// </summary>
        private class OMFederatedPortalSchema : OMSchema
        {
            ///<see cref="OMSchema.OMSchema"/>
            public OMFederatedPortalSchema()
            {
                // Columns are registered in order between OMCLASS_BEGIN and OMCLASS_END, and every
                // field must be declared inside that pair.
                OMCLASS_BEGIN((int)PT_CLASSIDS.PT_FEDERATEDPORTAL_ID, "PTFEDPORTALS", "PTVFEDPORTALS", "PTOBJECTSECURITY");
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_OWNERID, "OWNERID");
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_NAME, "NAME");
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_DESCRIPTION, "DESCRIPTION");
                OM_SCHEMAPROP_DATE((int)PT_PROPIDS.PT_PROPID_CREATED, "CREATED");
                OM_SCHEMAPROP_DATE((int)PT_PROPIDS.PT_PROPID_LASTMODIFIED, "LASTMODIFIED");
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_LASTMODIFIEDBY, "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_FOLDERID, "FOLDERID");
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_ISLOCALIZED, "ISLOCALIZED");
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_LANG, "LANG");
                // The 38-character limit applies to the stored UUID text; any longer value will
                // not fit the column.
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_UUID, "UUID", 38); // 38 includes two hyphens
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_FEDERATEDPORTAL_SEARCHPROVIDERCLSID, "SEARCHPROVCLSID");
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_IMAGEUUID, "IMAGEUUID", 38); // 38 includes two hyphens
                // The partner portal and this portal are identified by strings, not by numeric
                // object IDs.
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_FEDERATEDPORTAL_FEDERATEDPORTALIDENTITY, "FEDERATEDPORTALID");
                OM_SCHEMAPROP_STRING((int)PT_PROPIDS.PT_PROPID_FEDERATEDPORTAL_THISPORTALIDENTITY, "THISPORTALID");
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_FEDERATEDPORTAL_EXPIRATIONMINUTES, "EXPIRATIONMINUTES");
                // GetSearchResult opens this web service ID to read the provider info it passes
                // back to the provider.
                OM_SCHEMAPROP_LONG((int)PT_PROPIDS.PT_PROPID_FEDERATEDPORTAL_WEBSERVICEID, "WEBSERVICEID");
                OMCLASS_END();
            }
        }
    }
}
