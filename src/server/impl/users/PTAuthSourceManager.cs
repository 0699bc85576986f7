/*
 * Manages authentication source objects: it supplies the schema that maps property IDs to columns,
 * creates PTAuthSource instances, and hooks into delete, store and clone. OnDelete refuses the
 * delete while CheckUsers reports users or groups on the source. OnStore runs its updates on the
 * caller's transaction, so they commit or roll back together with the stored object.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.users
{
	public class PTAuthSourceManager : PTBaseObjectManager
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTAuthSourceManager));

		/// <summary>
		/// Built once and shared by every manager instance; GetSchemaInfo returns this same object.
		/// </summary>
		private static readonly PTAuthSourceManager.OMAuthSourceSchema OMSCHEMA = new PTAuthSourceManager.OMAuthSourceSchema();

		public PTAuthSourceManager(InternalSession internalSession) : 
			base(internalSession)
		{
			this.SetCreationRight(3);
		}

		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTAuthSource(serverContext, session);
		}

		protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
		{
		}

		protected override void OnDelete(int lAuthSourceID, IOKDBTransaction vTransContext)
		{
			// If any user or group still uses this source, ThrowException raises an error with the
			// given code and the delete goes no further.
			if (PTAuthSource.CheckUsers(this.GetInternalSession(), lAuthSourceID, vTransContext))
			{
				this.ThrowException("Delete failed. You must delete all users and groups using this authentication source before deleting the authentication source.", -2147205085);
			}
		}

		protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
		{
			// Runs on every store, for new and existing objects: it binds a newly constructed
			// XPDateTime as parameter 0 and the object ID as parameter 1, then executes on
			// vTransContext.
			string query = UsersPkgSQL.GetQuery("UPDATE_AUTHPARTNERS");
			XPDateTime xPDateTime = new XPDateTime();
			IOKDBCommand command = this.GetInternalSession().CreateCommand(query);
			command.SetDate(0, xPDateTime);
			command.SetInt(1, nObjectID);
			command.Execute(vTransContext);
			object objA = spBag.ReadAsObject("CLEARALLUSERGROUPSIGNATURES");
			// Only the presence of the key matters, never its value. A new object skips this block
			// and the key stays in the bag. For an existing object the key is removed first, so
			// storing the same bag again does not clear the signatures a second time.
			if (objA != null && !bNewObject)
			{
				spBag.Remove("CLEARALLUSERGROUPSIGNATURES");
				string query2 = UsersPkgSQL.GetQuery("CLEAR_USERGROUP_SIGNATURE_FOR_AUTHSOURCE");
				command = this.GetInternalSession().CreateCommand(query2);
				command.SetInt(0, nObjectID);
				command.Execute(vTransContext);
			}
		}

		protected override void OnClone(int nObjectID, int nNewObjID, PTBaseObject spObj)
		{
			// The clone keeps the other properties but gets everyone group -1, a null full sync
			// group list and an empty prefix, so the copy needs these set again.
			IPTAuthSource iPTAuthSource = (IPTAuthSource)spObj;
			iPTAuthSource.PutEveryoneGroupID(-1);
			object[] fullSyncGroups = null;
			iPTAuthSource.SetFullSyncGroups(fullSyncGroups);
			((PTAuthSource)iPTAuthSource).SetPrefixString("");
		}

		public override bool EveryoneMustHaveReadAccess()
		{
			return true;
		}

		public override OMSchema GetSchemaInfo()
		{
			return PTAuthSourceManager.OMSCHEMA;
		}

		private class OMAuthSourceSchema : OMSchema
		{
			public OMAuthSourceSchema()
			{
				// Registers class 3 with its table, view and security table names. Each property
				// below pairs a distinct single-bit ID with a column, and both UUID columns are
				// limited to 38 characters.
				this.OMCLASS_BEGIN(3, "PTAUTHSOURCES", "PTVAUTHSOURCES", "PTOBJECTSECURITY");
				this.OM_SCHEMAPROP_LONG(4, "OWNERID");
				this.OM_SCHEMAPROP_STRING(16, "NAME");
				this.OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				this.OM_SCHEMAPROP_DATE(64, "CREATED");
				this.OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				this.OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				this.OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				this.OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				this.OM_SCHEMAPROP_STRING(512, "LANG");
				this.OM_SCHEMAPROP_STRING(1024, "UUID", 38);
				this.OM_SCHEMAPROP_STRING(65536, "PROVIDER");
				this.OM_SCHEMAPROP_STRING(131072, "SERVERADDRESS");
				this.OM_SCHEMAPROP_STRING(262144, "CONFIGINFO");
				this.OM_SCHEMAPROP_LONG(524288, "AUTHTYPE");
				this.OM_SCHEMAPROP_LONG(1048576, "SYNCTYPE");
				this.OM_SCHEMAPROP_STRING(2097152, "PREFIXSTRING");
				this.OM_SCHEMAPROP_LONG(4194304, "EVERYONEGROUPID");
				this.OM_SCHEMAPROP_LONG(16777216, "AUTHPARTNER");
				this.OM_SCHEMAPROP_LONG(33554432, "SUPPORTSSYNC");
				this.OM_SCHEMAPROP_LONG(67108864, "WEBSERVICEID");
				this.OM_SCHEMAPROP_STRING(256, "IMAGEUUID", 38);
				this.OMCLASS_END();
			}
		}
	}
}
