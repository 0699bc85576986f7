/*
 * Handles gadget objects for the object framework: it creates PTGadget instances, supplies a
 * static schema mapping gadget property IDs to table columns, and returns a query restriction on
 * the gadget type column. Its hooks remove a gadget's page and bundle links inside the delete
 * transaction and evict the gadget from GadgetCache on store. ParsePropIDMask adds the
 * UserInterfaces column when a property mask asks for it.
 */
using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.community;
using com.dalrilia.openkernel;

namespace com.dalrilia.server.impl.portlet
{
    public class PTGadgetManager : PTBaseObjectManager
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.PortletProvider, typeof(PTGadgetManager));
        /// <summary>
        /// Built once and shared by every manager instance; GetSchemaInfo returns it.
        /// </summary>
        private static readonly OMGadgetSchema OMSCHEMA = new OMGadgetSchema();
        private OMQueryRestriction m_QueryRestriction;

        public PTGadgetManager(InternalSession internalSession)
            : base(internalSession)
        {
            // Built once per manager with fixed arguments and returned unchanged by
            // GetQueryRestriction.
            this.m_QueryRestriction = new OMQueryRestriction(CommPkgT.PTGADGETS_GADGETTYPE, 
                    2, 3);
            SetCreationRight(PT_ACTIVITY_RIGHTS.PT_ACTIVITY_RIGHT_CREATE_PORTLETS);
        }

        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext,
                InternalSession session)
        {
            // The property bag is not used; the gadget gets the same server context and session,
            // cast to the internal types.
            return new PTGadget((IInternalManagedObjectServerContext)serverContext, (InternalSession)session);
        }

        /// <summary>
        /// Both clean-ups take the caller's transaction, so they commit or roll back together with
        /// the delete.
        /// </summary>
        protected override void OnDelete(int nGadgetID, IOKDBTransaction vTransContext)
        {
            PTPage.DeleteAllConceptOfPortlet(nGadgetID, GetInternalSession(), vTransContext);

            // nuke link to any gadgetbundle
            PTGadget.DeleteAllConceptOfGadget(nGadgetID, GetInternalSession(), vTransContext);
        }

        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            // Evicts the gadget's cache entry after every store, whether the object is new or
            // existing.
            GadgetCache.CACHE_INSTANCE.RemoveObject(nObjectID);
        }


        protected override Int32 ParsePropIDMask(Int32 nPropIDs, IXPList columnsStrings, IXPList propIDsIntegers)
        {
            // The base class maps the schema's own properties, and UserInterfaces is not among
            // OMGadgetSchema's columns, so its bit is tested here. For example, a mask containing
            // that bit gets PT_PROPID_GADGET_USERINTERFACES appended to one list and its column
            // name to the other, while the mask is returned as the base left it.
            nPropIDs = base.ParsePropIDMask(nPropIDs, columnsStrings, propIDsIntegers);

            if((nPropIDs & PT_PROPIDS.PT_PROPID_GADGET_USERINTERFACES) != 0)
            {
                propIDsIntegers.Add(PT_PROPIDS.PT_PROPID_GADGET_USERINTERFACES);
                columnsStrings.Add(CommPkgT.PTGADGETS_USERINTERFACES);
            }       

            return nPropIDs;
        }

        protected override OMQueryRestriction GetQueryRestriction()
        {
            return m_QueryRestriction;
        }

        // Overridden
        public override OMSchema GetSchemaInfo()
        {
            return OMSCHEMA;
        }

        // Schema
        private class OMGadgetSchema : OMSchema
        {
            public OMGadgetSchema()
            {
                // class
                OMCLASS_BEGIN(PT_CLASSIDS.PT_GADGET_ID, CommPkgT.PTGADGETS_TABLE, CommPkgT.PTGADGETS_TABLE_VIEW, 
                        CommPkgT.PTGADGETSECURITY_TABLE);

                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_OWNERID, CommPkgT.PTGADGETS_OWNERID);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_NAME, CommPkgT.PTGADGETS_NAME);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_DESCRIPTION, CommPkgT.PTGADGETS_DESCRIPTION);
                OM_SCHEMAPROP_DATE(PT_PROPIDS.PT_PROPID_CREATED, CommPkgT.PTGADGETS_CREATED);
                OM_SCHEMAPROP_DATE(PT_PROPIDS.PT_PROPID_LASTMODIFIED, CommPkgT.PTGADGETS_LASTMODIFIED);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_LASTMODIFIEDBY, CommPkgT.PTGADGETS_LASTMODIFIEDBY);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_FOLDERID, CommPkgT.PTGADGETS_FOLDERID);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_ISLOCALIZED, CommPkgT.PTGADGETS_ISLOCALIZED);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_LANG, CommPkgT.PTGADGETS_LANG);
                // The UUID and image UUID columns take UUIDUtil's length limit, and the provider
                // CLSID takes CLSIDUtil30's.
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_UUID, CommPkgT.PTGADGETS_UUID, UUIDUtil.STRING_UUID_LENGHT);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_IMAGEUUID, CommPkgT.PTGADGETS_IMAGEUUID, UUIDUtil.STRING_UUID_LENGHT);
                OM_SCHEMAPROP_STRING(PT_PROPIDS.PT_PROPID_GADGET_PROVIDERCLSID, CommPkgT.PTGADGETS_PROVIDERCLSID, CLSIDUtil30.STRING_CLSID_LENGTH);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_GADGET_ALIGNMENT, CommPkgT.PTGADGETS_ALIGNMENT);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_GADGET_FLAGS, CommPkgT.PTGADGETS_FLAGS);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_GADGET_MANDATORYGADGETORDER, CommPkgT.PTGADGETS_MANDATORYORDER);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_GADGET_GADGETTYPE, CommPkgT.PTGADGETS_GADGETTYPE);
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_GADGET_WEBSERVICEID, CommPkgT.PTGADGETS_WEBSERVICEID);
                // The template ID maps to a literal column name rather than a CommPkgT constant.
                OM_SCHEMAPROP_LONG(PT_PROPIDS.PT_PROPID_GADGET_TEMPLATEID, "TEMPLATEID");
	
                OMCLASS_END();
            }
        }

    }
}
