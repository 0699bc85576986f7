/*
 * Manages community template objects. It declares the table schema with its header and footer
 * columns, creates PTCommunityTemplate instances, runs the clone statement after a copy is stored
 * and refuses deletion while communities use a template. During a store, OnValidateStore copies
 * the header, footer and changed flags that PTCommunityTemplate.Serialize wrote into the bag into
 * instance fields, and OnStore then uses and clears them. The two calls must therefore come in
 * that order for the same object. A changed header or footer on an existing template is pushed
 * through the propagation query within the store's transaction.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.jobs;

using XPOID = System.Int32;

namespace com.dalrilia.server.impl.community
{
    public class PTCommunityTemplateManager : PTBaseObjectManager
    {
        //for class logging
        private static readonly OpenLogger logger =
            OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTCommunityTemplateManager));

        /// <summary>
        /// Schema for class 54 on the PTCOMMTEMPLATES table. Each property pairs a bit value with a
        /// column, and the list ends with the FOOTERID and HEADERID columns that the template's
        /// setters change.
        /// </summary>
        class OMCommunityTemplateSchema : OMSchema
        {
            public OMCommunityTemplateSchema()
            {
                //Class Def
                OMCLASS_BEGIN(54, "PTCOMMTEMPLATES", "PTVCOMMTEMPLATES", "PTOBJECTSECURITY");
                //Direct Props
                OM_SCHEMAPROP_LONG(4, "OWNERID");
                OM_SCHEMAPROP_STRING(16, "NAME");
                OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
                OM_SCHEMAPROP_DATE(64, "CREATED");
                OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
                OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG(2048, "FOLDERID");
                OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
                OM_SCHEMAPROP_STRING(512, "LANG");
                OM_SCHEMAPROP_STRING(1024, "UUID", 38);
                OM_SCHEMAPROP_LONG(4194304, "FOOTERID");
                OM_SCHEMAPROP_LONG(2097152, "HEADERID");
                //End Class Def
                OMCLASS_END();
            }
        }
        /// <summary>
        /// Built once and shared by every manager instance through GetSchemaInfo.
        /// </summary>
        private static readonly OMCommunityTemplateSchema OMSCHEMA = new OMCommunityTemplateSchema();

        //SET THE CREATION RIGHT SO CONTEXT ACL CHECKING IS DONE
        public PTCommunityTemplateManager(InternalSession internalSession) : base(internalSession)
        {
            SetCreationRight(5);
        }
        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            return new PTCommunityTemplate(serverContext, session);
        }
        protected override void OnCloneAfterStore(XPOID nObjectID, XPOID nNewObjID, PTBaseObject spObj)
        {
            // Runs after the new object is stored. It binds the new id, the current time and the
            // source id in that order, and executes outside any transaction.
            XPDateTime vNow = new XPDateTime();
            IOKDBCommand pClone = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("CLONE_COMMUNITY_TEMPLATE"));
            pClone.SetInt(0, nNewObjID);
            pClone.SetDate(1, vNow);
            pClone.SetInt(2, nObjectID);
            pClone.Execute();
        }
        protected override void OnDelete(XPOID nCommunityTemplateID, IOKDBTransaction vTransContext)
        {
            // Refuses deletion while any community uses this template, checked within the delete's
            // transaction.
            if (PTCommunity.CommunityUsesCommunityTemplate(nCommunityTemplateID, GetInternalSession(), vTransContext))
            {
                ThrowException("Cannot delete this community template because it is used by existing communities. Please delete all communities that use this community template before deleting.", -2147199740);
            }
        }
        protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
        {
            // Copies the values that PTCommunityTemplate.Serialize saved into manager fields
            // before base validation runs, for OnStore to use next.
            m_nFooterID = spBag.ReadAsInt("FOOTERID");
            m_nFooterIDChanged = spBag.ReadAsInt("FOOTERCHANGED");
            m_nHeaderID = spBag.ReadAsInt("HEADERID");
            m_nHeaderIDChanged = spBag.ReadAsInt("HEADERCHANGED");
            base.OnValidateStore(nObjectID, spBag, bNewObject);
        }
        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            // Nothing is propagated for a new template, but the fields below are still cleared.
            if (false == bNewObject) // updating an existing community template
            {
                if (1 == m_nFooterIDChanged || 1 == m_nHeaderIDChanged)
                {
                    // The command is built on a freshly constructed InternalSession but executed
                    // in the store's transaction.
                    InternalSession spInternalSession = new InternalSession();
                    PropagateHeaderFooterChange(nObjectID, m_nFooterIDChanged, m_nHeaderIDChanged, m_nFooterID, m_nHeaderID, spInternalSession, vTransContext);
                }
            }
            // The fields are cleared after every store, so one save's values never carry over to
            // the next.
            m_nFooterIDChanged = 0;
            m_nHeaderIDChanged = 0;
            m_nFooterID = 0;
            m_nHeaderID = 0;
        }
        /// <summary>
        /// Builds the SET fragment from the changed flags and binds values in the same order:
        /// header, footer, then template id. Positive ids are negated before binding. For a
        /// footer-only change to 7, the fragment is FooterID=? and the binds are -7 and the
        /// template id. A change to 0 is bound as 0.
        /// </summary>
        private static void PropagateHeaderFooterChange(int nCommTemplID, int nFooterIDChanged, int nHeaderIDChanged, int nFooterID, int nHeaderID, InternalSession spInternalSession, IOKDBTransaction vTransContext)
        {
            if (1 == nFooterIDChanged || 1 == nHeaderIDChanged)
            {
                XPStringBuilder sbUpdateHeaderFooter = new XPStringBuilder();
                if (1 == nHeaderIDChanged)
                {
                    sbUpdateHeaderFooter.Append("HeaderID=?");
                    if (nHeaderID > 0)
                    {
                        nHeaderID = -1 * nHeaderID;
                    }
                }
                if (1 == nFooterIDChanged)
                {
                    if (1 == nHeaderIDChanged)
                    {
                        sbUpdateHeaderFooter.Append(",");
                    }
                    sbUpdateHeaderFooter.Append("FooterID=?");
                    if (nFooterID > 0)
                    {
                        nFooterID = -1 * nFooterID;
                    }
                }

                // The fragment replaces the query's token. When both the header and footer
                // changed, it reads HeaderID=?,FooterID=?.
                string sCommPageCanBeMasterQuery = Global.ReplaceTokens(CommPkgSQL.GetQuery("COMMUNITY_TEMPLATE_PROPAGATE_HEADER_FOOTER_CHANGE"), sbUpdateHeaderFooter.ToString());
                int nCmdBindIndex = 0;
                IOKDBCommand spCommand = spInternalSession.CreateCommand(sCommPageCanBeMasterQuery);
                if (1 == nHeaderIDChanged)
                {
                    spCommand.SetInt(nCmdBindIndex++, nHeaderID);
                    logger.Info("Propagating the header with id {0} to all communities with community template {1}.", nHeaderID, nCommTemplID);
                }
                if (1 == nFooterIDChanged)
                {
                    spCommand.SetInt(nCmdBindIndex++, nFooterID);
                    logger.Info("Propagating the footer with id {0} to all communities with community template {1}.", nFooterID, nCommTemplID);
                }
                spCommand.SetInt(nCmdBindIndex++, nCommTemplID);
                spCommand.Execute(vTransContext);
            }
        }
        public override OMSchema GetSchemaInfo()
        {
            return OMSCHEMA;
        }
        /// <summary>
        /// Per-store state shared by OnValidateStore and OnStore, and not tied to any one template
        /// between stores.
        /// </summary>
        private int m_nFooterID = 0;
        private int m_nFooterIDChanged = 0;
        private int m_nHeaderID = 0;
        private int m_nHeaderIDChanged = 0;
    }
}
