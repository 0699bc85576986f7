/*
 * Manages invitation objects on top of the shared base object manager. It builds a PTInvitation
 * for each managed record, removes the current invites that depend on an invitation when that
 * invitation is deleted, and supplies the schema the base class works from.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.community
{
	public class PTInvitationManager : PTBaseObjectManager
	{
        public PTInvitationManager(InternalSession internalSession) : base(internalSession)
		{
			SetCreationRight(13);
		}

		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTInvitation(serverContext, session);
		}

		protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
		{
		}

		/// <summary>
		/// Passes the caller's transaction on, so the dependent invites are deleted in the same
		/// transaction as the invitation itself.
		/// </summary>
		protected override void OnDelete(int nInvitationID, IOKDBTransaction vTransContext)
		{
			PTInvitation.InternalDeleteCurrentInvitesForInvitation(nInvitationID, GetInternalSession(), vTransContext);
		}

		public override bool EveryoneMustHaveReadAccess()
		{
			return true;
		}

		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTInvitationManager));

		/// <summary>
		/// Built once and returned by every GetSchemaInfo call, so all manager instances share one
		/// schema object.
		/// </summary>
		private static readonly OMInvitationSchema OMSCHEMA = new OMInvitationSchema();

		private class OMInvitationSchema : OMSchema
		{
			public OMInvitationSchema()
			{
				// Each property is registered between OMCLASS_BEGIN and OMCLASS_END with an id and
				// a column name. UUID is the only column given an explicit length, 38.
				OMCLASS_BEGIN(44, "PTINVITATIONS", "PTVINVITATIONS", "PTOBJECTSECURITY");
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
				OMCLASS_END();
			}
		}
	}
}
