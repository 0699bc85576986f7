/*
 * Manages user group objects on top of the base object manager: it builds PTUserGroup instances,
 * gives each new group a unique auth name taken from its UUID, and hooks into store, validation,
 * delete and clone. On store it adds a self link for new groups and refreshes the
 * group-to-property map, while validation checks the dynamic membership rule. Deletion runs a long
 * cascade inside the caller's transaction, removing memberships, property mappings, signatures,
 * group links, ACL entries, catalog entries, community and gadget concepts and activity rights.
 * Cloning copies users, subgroups, activity rights and, when a rule exists, the property map to
 * the new ID, passing no transaction.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.portlet;

namespace com.dalrilia.server.impl.users
{
	public class PTUserGroupManager : PTBaseObjectManager
	{
		public PTUserGroupManager(InternalSession internalSession)
			: base(internalSession)
		{
			SetCreationRight(12);
		}

		/// <summary>
		/// Returns a fresh PTUserGroup bound to the given context and session; the bag argument is
		/// not read here.
		/// </summary>
		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTUserGroup(serverContext, session);
		}

		/// <summary>
		/// The unique auth name is set to the group's own UUID at creation time.
		/// </summary>
		protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
		{
			PTUserGroup spSObj = ((PTUserGroup)spSC);
			spSObj.SetUniqueAuthName(spSObj.GetObjectUUID());
		}

		/// <summary>
		/// Writes extra rows in the transaction that stores the group: the self link only when
		/// bNewObject is true, the property map on every store.
		/// </summary>
		protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
		{
			if (bNewObject)
			{
				PTUserGroup.InternalAddSelfLink(GetInternalSession(), nObjectID, vTransContext);
			}
			PTUserGroup.UpdateGroupToPropertyMap(GetInternalSession(), nObjectID, vTransContext, (IXPPropertyBag)spBag);
		}
		
		protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
		{
			PTUserGroup.CheckDynamicMembershipRule(GetInternalSession(), nObjectID, spBag, bNewObject);
		}

		/// <summary>
		/// Every cleanup step uses the caller's transaction vTransContext; memberships and property
		/// mappings are cleared first, before any links between groups are removed.
		/// </summary>
		protected override void OnDelete(int nGroupID, IOKDBTransaction vTransContext)
		{
			// SYSRQ: Clear up any outstanding group links here or else we will
			// have a corruption in our data store.
			PTUserGroup.InternalRemoveAllUsers(GetInternalSession(), nGroupID, vTransContext, false, true, true, false, false);
			PTUserGroup.RemoveGroupToPropertyMappings(GetInternalSession(), nGroupID, vTransContext);
			
			//Clean signatures
			PTUserGroup.ClearGroupSignature(GetInternalSession(), nGroupID, vTransContext);
			// After the group's own signature is cleared, this query takes the group ID once and
			// clears the signatures that the log message attributes to parent groups; the row
			// count is only logged.
			string sql = UsersPkgSQL.GetQuery("CLEAR_USERGROUP_SIGNATURE_FOR_GROUP");
			IOKDBCommand cmd = GetInternalSession().CreateCommand(sql);
			cmd.SetInt(0, nGroupID);
			int num = cmd.Execute(vTransContext);
			cmd = null;
			logger.Info("PTUserGroupManager.OnDelete(): Cleared {0} group signatures for parent groups of group {1}.", (long) num, (long) nGroupID);

			// Clean out any links to/from (children and parents), but NOT
			// to users. Self-links are not affected either.
			sql = UsersPkgSQL.GetQuery("DELETE_GROUP_LINKS");
			cmd = GetInternalSession().CreateCommand(sql);
			// The same ID fills both query parameters, one for each link direction.
			cmd.SetInt(0, nGroupID);
			cmd.SetInt(1, nGroupID);
			num = cmd.Execute(vTransContext);
			cmd = null;
			logger.Info("PTUserGroupManager.OnDelete(): Deleted {0} child or parent group links for group {1}.", (long) num, (long) nGroupID);

			// Passes the group as both arguments, after the link query above that leaves
			// self-links in place.
			PTUserGroup.InternalRemoveGroup(GetInternalSession(), nGroupID, nGroupID, vTransContext, false, false, false);
			PTAuthSource.ClearEveryoneGroup(GetInternalSession(), nGroupID, vTransContext);
			DeleteACLEntries(nGroupID, vTransContext);

			//don't delete the matching object of the aclteam
			PTCatalog.DeleteUserGroupACLEntries(GetInternalSession(), nGroupID, vTransContext);
			PTAdminCatalog.DeleteUserGroupACLEntries(GetInternalSession(), nGroupID, vTransContext);
			
			//delete from userselectable of community
			PTCommunity.DeleteAllConceptOfUserGroup(nGroupID, GetInternalSession(), vTransContext);
			PTGadget.DeleteAllConceptOfGroup(nGroupID, GetInternalSession(), vTransContext);

			//Delete all activity rights from DIRGROUPRIGHT and DIRSELBYGROUP
			PTActivitySecurityManager.InternalRevokeAllRightsFromGroup(nGroupID, GetInternalSession(), vTransContext);
		}
		
		protected override void OnClone(int nObjectID, int nNewObjID, PTBaseObject spObj)
		{
			// IDs below 100 are refused with the built-in group message, before anything is
			// changed on the copy.
			if (nObjectID < 100)
				ThrowException("PTUserGroupManager.OnClone(): Cannot copy a built-in user group.",
				-2147024891);

			IPTServerContext spSC = (IPTServerContext) spObj;
			PTUserGroup spSObj = ((PTUserGroup) spObj);
			IPTMigratable spSName = ((IPTMigratable)spObj);
			string uuid = spSName.GetObjectUUID();
			// The copy's unique auth name is its own UUID, while its mapping auth name takes the
			// group's display name.
			spSObj.SetUniqueAuthName(uuid);
			spSObj.SetMappingAuthName(spSObj.GetName());

			//Store here so that the subsequent clone group users could find the 
			//current cloned group.
			((IPTStorable) spSC).Store();
			// These copy steps pass null for the transaction, unlike the delete cascade.
			PTUserGroup.InternalCloneGroupUsers(GetInternalSession(), nObjectID, nNewObjID, null);
			PTUserGroup.InternalCloneSubGroups(GetInternalSession(), nObjectID, nNewObjID, null);
			PTUserGroup.InternalCloneActivityRights(GetInternalSession(), nObjectID, nNewObjID);
			//no need to clone audit as it is not needed when new group created

			IPTFilter rule = spSObj.GetDynamicMembershipRule();
			// Only groups with a dynamic membership rule get a property map: the copy is
			// serialized into a new bag, and that bag drives the map for nNewObjID.
			if (rule != null)
			{
				IXPPropertyBag propertyBag = PortalObjectsFactory.CreatePropertyBag();
				spSObj.Serialize(propertyBag, true);
				PTUserGroup.UpdateGroupToPropertyMap(GetInternalSession(), nNewObjID, null, propertyBag);
			}
		}

		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTUserGroupManager));

		#region Object Schema definitions...

		private static readonly OMUserGroupSchema OMSCHEMA = new OMUserGroupSchema();
		private class OMUserGroupSchema : OMSchema
		{
			public OMUserGroupSchema()
			{
				// Class code 2 with its table, view and security table names; each property below
				// pairs a code with a column name.
				OMCLASS_BEGIN(2, "PTUSERGROUPS", "PTVUSERGROUPS", "PTOBJECTSECURITY");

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
				OM_SCHEMAPROP_LONG(131072, "AUTHSOURCEID");
				OM_SCHEMAPROP_STRING(262144, "SYNCHGROUPNAME");
				OM_SCHEMAPROP_STRING(524288, "MAPPINGAUTHNAME");
				OM_SCHEMAPROP_STRING(1048576, "AUTHUNIQUENAME");

				OMCLASS_END();
			}
		}
		#endregion
	}
}
