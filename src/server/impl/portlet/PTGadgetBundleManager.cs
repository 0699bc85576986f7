/*
 * Creates and manages gadget bundle objects for the shared object framework.
 * InstantiateManagedInstance builds each PTGadgetBundle, OnDelete hands the framework's
 * transaction to PTGadgetBundle so that the bundle's link rows go with the bundle, and
 * OnCloneAfterStore runs a stored clone query once the copy has its new ID. Every manager instance
 * returns the same static schema, which maps the bundle table's columns.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.community;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.impl.db;
using com.dalrilia.openkernel.db;

namespace com.dalrilia.server.impl.portlet
{
    /// <summary>
    /// Manager for gadget bundle objects: it creates instances, copies link rows on clone, and
    /// declares the table schema.
    /// </summary>
    public class PTGadgetBundleManager : PTBaseObjectManager
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(PTGadgetBundleManager));
        /// <summary>
        /// The schema is built once, when the class is first used, and every manager instance
        /// returns that same object through GetSchemaInfo.
        /// </summary>
        private static readonly OMGadgetBundleSchema OMSCHEMA = new OMGadgetBundleSchema();

        public PTGadgetBundleManager(InternalSession internalSession)
            : base(internalSession)
        {
            // This is the same creation right that PTGadgetManager sets, so one right governs
            // creating both gadgets and bundles.
            this.SetCreationRight(PT_ACTIVITY_RIGHTS.PT_ACTIVITY_RIGHT_CREATE_PORTLETS);
        }

        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext,
                InternalSession session)
        {
            // The property bag is ignored, so a new bundle starts with the default name and
            // description set in the PTGadgetBundle constructor.
            return new PTGadgetBundle((IInternalManagedObjectServerContext)serverContext, (InternalSession)session);
        }

        /// <summary>
        /// Nothing extra is written on creation, so a new bundle has no gadget links until they are
        /// added through PTGadgetBundle.
        /// </summary>
        protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
        {
        }

        protected override void OnDelete(int nGadgetBundleID, IOKDBTransaction vTransContext)
        {
            // The cast requires that the framework pass a DBTransaction. The links are deleted in
            // that transaction, so they roll back together with a failed bundle delete.
            PTGadgetBundle.InternalDeleteGadgetBundle(nGadgetBundleID, GetInternalSession(), (DBTransaction)vTransContext);
        }

        /// <summary>
        /// After a clone is stored, this runs CLONE_GADGET_BUNDLE with the new ID, the current time
        /// and the source ID. The parameter order must match that query.
        /// </summary>
        protected override void OnCloneAfterStore(int nObjectID, int nNewObjID, PTBaseObject spObj)
        {
            // One timestamp is taken here and bound as the second query parameter.
            XPDateTime now = new XPDateTime();

            // Set created
            IOKDBCommand cmd = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("CLONE_GADGET_BUNDLE"));
            cmd.SetInt(0, nNewObjID);
            cmd.SetDate(1, now);
            cmd.SetInt(2, nObjectID);
            cmd.Execute();
        }

        // Overridden
        public override OMSchema GetSchemaInfo()
        {
            return OMSCHEMA;
        }

        // Schema
        private class OMGadgetBundleSchema : OMSchema
        {
            /// <summary>
            /// Maps schema property IDs to gadget bundle table columns. The UUID column is sized by
            /// STRING_UUID_LENGHT.
            /// </summary>
            public OMGadgetBundleSchema()
            {
                // class
                OMCLASS_BEGIN(PT_CLASSIDS.PT_GADGETBUNDLE_ID, CommPkgT.PTGADGETBUNDLES_TABLE, 
                    CommPkgT.PTGADGETBUNDLES_TABLE_VIEW, CommPkgT.PTOBJECTSECURITY_TABLE);

                // This manager has no ParsePropIDMask override, so only the properties declared
                // here map to columns.
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_OWNERID, CommPkgT.PTGADGETBUNDLES_OWNERID);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_NAME, CommPkgT.PTGADGETBUNDLES_NAME);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_DESCRIPTION, CommPkgT.PTGADGETBUNDLES_DESCRIPTION);
                OM_SCHEMAPROP_DATE(PT_PROPIDS.PT_PROPID_CREATED, CommPkgT.PTGADGETBUNDLES_CREATED);
                OM_SCHEMAPROP_DATE(PT_PROPIDS.PT_PROPID_LASTMODIFIED, CommPkgT.PTGADGETBUNDLES_LASTMODIFIED);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_LASTMODIFIEDBY, CommPkgT.PTGADGETBUNDLES_LASTMODIFIEDBY);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_FOLDERID, CommPkgT.PTGADGETBUNDLES_FOLDERID);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_ISLOCALIZED, CommPkgT.PTGADGETBUNDLES_ISLOCALIZED);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_LANG, CommPkgT.PTGADGETBUNDLES_LANG);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_UUID, CommPkgT.PTGADGETBUNDLES_UUID, UUIDUtil.STRING_UUID_LENGHT);

                OMCLASS_END();
            }
        }
    }
}
