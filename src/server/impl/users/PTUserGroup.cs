/*
 * Models a user group as a persisted server object. Its authentication-source fields and optional
 * dynamic membership filter move through property bags in Serialize and through migration elements
 * in Export and Import. Public instance methods check the session, the lock state and the caller's
 * access, then hand membership edits to static Internal helpers. Those helpers run named queries
 * from UsersPkgSQL, optionally inside a caller's transaction. Once past their guards, the add and
 * remove helpers also dirty the administrators-group cache, flag the group's negated ID in the
 * group-to-property map, and can update last-modified and clear the group signature. Dynamic
 * members are recomputed under an object lock through a fixed scratch-table sequence, and activity
 * rights are granted, revoked and queried through transactions and a property mask.
 */
using System;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;


using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.properties;


namespace com.dalrilia.server.impl.users
{
	/// <summary>
	/// Most methods that touch membership or rights first call CheckSessionAvailable, and many
	/// compare the lock state with PT_NEWLYCREATED to refuse work on a group that has not been
	/// stored yet. The static helpers lower in the class need no instance and are also called from
	/// the instance methods with this group's object ID.
	/// </summary>
	public sealed class PTUserGroup : PTBaseObject, IPTUserGroup
	{
		//--------------------
		// Constants
		//--------------------
		public const int MEMBER_OF_PROP_ID = -1;

		// Audit message type used for group membership changes.
		private const int AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE = 4;

		//--------------------
		// Class members
		//--------------------
		private static readonly OpenLogger logger = OpenLogService.GetLogger( PortalLogComponents.User, typeof(PTUserGroup));

		/// <summary>
		/// Authentication source of the group. IsGroupRemote compares it with 1, so a value above 1
		/// blocks rule edits, previews and recomputes, and makes the membership methods clear the
		/// group signature after their loops. Serialize stores it as AUTHSOURCEID. Export writes it
		/// as a reference to an auth-source object.
		/// </summary>
		private Int32 m_nAuthSourceID;
		/// <summary>
		/// Stored under SYNCHGROUPNAME by Serialize and Export. SetAuthenticationGroup refuses to
		/// change it on group IDs 1 to 99 once a server context is present.
		/// </summary>
		private String m_strAuthGroup;

		/// <summary>
		/// Serialize and Export both replace an empty value with the group name before writing it,
		/// and the field keeps that name afterwards.
		/// </summary>
		private String m_strMappingAuthName;	// Mapping name passed by authentication, used to look up user group.
		/// <summary>
		/// Same built-in group guard as the other two name fields. Stored under AUTHUNIQUENAME.
		/// </summary>
		private String m_strUniqueAuthName;		// Unique name passed by authentication, used to look up user group.

		/// <summary>
		/// Null means the group has no dynamic rule. Serialize writes the filter only when it is
		/// set. SetDynamicMembershipRule replaces it without recomputing members. Import replaces
		/// it only with a non-empty filter, and UpdateDynamicMembers parses it to rebuild dynamic
		/// membership.
		/// </summary>
		private IPTFilter m_filterDynamicMembershipRules;

		//Mapping for which properties need to be loaded from the QueryAllActivityRights, QueryInheritedActivityRights and SearchActivityRights queries:
		private static readonly com.dalrilia.server.impl.core.PropInfo[] g_arGroupActivityPropInfo =
			new PropInfo[] {
			new PropInfo(PT_PROPIDS.PT_PROPID_OBJECTID, "OBJECTID"),
			new PropInfo(PT_PROPIDS.PT_PROPID_NAME, "NAME"),
			new PropInfo(32, "DESCRIPTION"),
			new PropInfo(65536, "URI")};

        //--------------------
        // Constructors
        //--------------------

        public PTUserGroup( IInternalManagedObjectServerContext sc, InternalSession internalSession ) : base(sc, internalSession)
		{
			{
				// Defaults for a group that has not been loaded. Source 1 keeps IsGroupRemote
				// false, the three names start empty, and there is no rule. A later Serialize load
				// passes these current values to each load call along with the key.
				SetName("New User Group");
				m_nAuthSourceID = 1;
				m_strAuthGroup = "";
				m_strMappingAuthName = "";
				m_strUniqueAuthName = "";
				m_filterDynamicMembershipRules = null;
			}
		}

		//--------------------
		// Public Methods
		//--------------------


		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			// The base object's own properties are read or written in the same bag before this
			// group's fields, so GetName below sees the name the base holds.
			base.Serialize(spBag, bStoring);

			// The mapping-name fallback runs before the save block so that the name it copies in
			// is what gets written under MAPPINGAUTHNAME.
			if (bStoring)
			{
				// Storing with an empty mapping name writes the group name instead, and the field
				// keeps that value afterwards.
				if (m_strMappingAuthName == null || m_strMappingAuthName.Length == 0)
				{
					m_strMappingAuthName = GetName();
				}
			}

			if (bStoring)
			{
				// These four keys must match the ones read in the load branch and the ones Export
				// and Import use. Renaming a key on one side would leave the other side reading
				// the passed-in current value instead of the stored one.
				PTBasePersist.PXINT_SAVE(spBag, "AUTHSOURCEID", m_nAuthSourceID);
				PTBasePersist.PXSTRING_SAVE(spBag, "SYNCHGROUPNAME", m_strAuthGroup);
				PTBasePersist.PXSTRING_SAVE(spBag, "AUTHUNIQUENAME", m_strUniqueAuthName);
				PTBasePersist.PXSTRING_SAVE(spBag, "MAPPINGAUTHNAME", m_strMappingAuthName);
			}
			else
			{
				// Each load call receives the field's current value as its last argument, so the
				// constructor defaults travel into the load.
				m_nAuthSourceID = PTBasePersist.PXINT_LOAD(spBag, "AUTHSOURCEID", m_nAuthSourceID);
				m_strAuthGroup = PTBasePersist.PXSTRING_LOAD(spBag, "SYNCHGROUPNAME", m_strAuthGroup);
				m_strUniqueAuthName = PTBasePersist.PXSTRING_LOAD(spBag, "AUTHUNIQUENAME", m_strUniqueAuthName);
				m_strMappingAuthName = PTBasePersist.PXSTRING_LOAD(spBag, "MAPPINGAUTHNAME", m_strMappingAuthName);
			}

            if (!bStoring)
            {
                // When no rule sub-bag is stored, the group has no dynamic rule; loading sets the
                // field back to null.
                IXPPropertyBag pSubBag = PTBasePersist.PXPROPERTYBAG_LOAD(spBag, "DYNAMIC_MEMBERSHIP_RULE", null);
                // The sub-bag key DYNAMIC_MEMBERSHIP_RULE is the same key that
                // UpdateGroupToPropertyMap and CheckDynamicMembershipRule read from a bag, so the
                // stored rule is what those static helpers inspect.
                if (pSubBag == null)
                {
                    m_filterDynamicMembershipRules = null;
                }
                else
                {
                    // A fresh search filter from the factory is filled from the sub-bag through
                    // IPTPersist.Load. The cast requires the factory's filter to implement
                    // IPTPersist, and the save branch relies on the same cast.
                    m_filterDynamicMembershipRules = PortalObjectsFactory.CreateSearchFilter();
                    ((IPTPersist)m_filterDynamicMembershipRules).Load(pSubBag);
                }
            }
            else
            {
                // The dynamic membership rule is only saved if it exists.
                if (m_filterDynamicMembershipRules != null)
                {
                    IXPPropertyBag pSubBag = PortalObjectsFactory.CreatePropertyBag();
                    // The filter is copied into a fresh bag through its XML form instead of being
                    // saved as the bag itself.
                    pSubBag.LoadFromXML(((IPTPersist)m_filterDynamicMembershipRules).SaveToXML(0));
                    // The sub-bag is written only when a rule exists. On the next load a missing
                    // key yields null, which clears the field, so removing a rule and storing it
                    // round-trips as no rule.
                    PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "DYNAMIC_MEMBERSHIP_RULE", pSubBag);
                }
            }
		}

		/// <summary>
		/// IsGroupRemote reads the source through this getter rather than the field. Its catch
		/// block follows the pattern used by most public methods here: the exception is described
		/// with the function name and arguments, logged as a warning, and rethrown as an
		/// XPException.
		/// </summary>
		public int GetAuthenticationSourceID()
		{
			try
			{
				return m_nAuthSourceID;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.GetAuthenticationSourceID");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		public void SetAuthenticationSourceID(int nAuthSource)
		{
			try
			{
				// The new value is kept in memory and written by the next Serialize store. A value
				// above 1 makes the group remote from this point on for AssertGroupIsNotRemote and
				// IsGroupRemote.
				m_nAuthSourceID = nAuthSource;
				SetDirty(true);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.SetAuthenticationSourceID",
					"nAuthSource", nAuthSource);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		public String GetAuthenticationGroup()
		{
			try
			{
				return m_strAuthGroup;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.GetAuthenticationGroup");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		public void SetAuthenticationGroup(String strAuthGroup)
		{
			try
			{
				// When there is no server context, GetObjectID is never read, so a group being set
				// up before it has a context can take any authentication group value.
				if (null != GetServerContext()) // if the object already exists, we can't change a built-in group.
				{
					int objectID = GetObjectID();
					// IDs 1 through 99 are built-in groups, and their authentication names cannot
					// be changed once the object has a server context. Setters on a new object
					// skip this check.
					if (objectID >= 1 && objectID <= 99)
						ThrowException("PTUserGroup.SetAuthenticationGroup(): Cannot modify built-in group.", XPException.OK_PERMISSION_DENIED);
				}

				// Saved as SYNCHGROUPNAME in Serialize()
				m_strAuthGroup = strAuthGroup;
				SetDirty(true);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.SetAuthenticationGroup",
					"strAuthGroup", strAuthGroup);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Adds each listed user in array order as a static member through the five-argument
		/// InternalAddUser. That overload turns on signature clearing and the last-modified update
		/// for every single row. No transaction object is passed, and an exception on one user
		/// stops the loop at that point.
		/// </summary>
		public void AddUsers(int[] arUserIDs)
		{
			try
			{
				// The session is checked before any state is read, so a closed session fails here
				// instead of partway through the loop.
				CheckSessionAvailable();

				InternalSession internalSession = GetInternalSession();

				// An unsaved group is refused before the access check. The same check guards the
				// other membership edits in this class.
				if (((IPTServerContext)this).GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
					ThrowException("PTUserGroup.AddUsers(): Cannot modify users list until user group is stored.", XPException.OK_PERMISSION_DENIED);

				// Only callers whose access level on this object is at least admin may change its
				// members. Lower levels get OK_PERMISSION_DENIED.
				if (((IPTServerContext)this).GetAccessLevel() < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN)
					ThrowException("PTUserGroup.AddUsers(): Current user does not have permission to add users.", XPException.OK_PERMISSION_DENIED);

				// The group ID is read once and reused for every insert and every audit message in
				// the batch.
				int nGroupID = ((IPTServerContext)this).GetObjectID();

                // The audit setting for message type 4 is read once before the loop and applies to
                // every user in the batch.
                bool addUserToGroup = PTAuditManager.ShouldAuditMessageOfType(internalSession, AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE);

				for (int i = 0; i < arUserIDs.Length; i++)
				{
					// For a group with ID zero or less, users are still added but no audit message
					// is written.
					InternalAddUser(internalSession, arUserIDs[i], nGroupID, null, false);

                    if (nGroupID > 0 && addUserToGroup)
                    {
                        // The user name is looked up only when an audit message will be written.
                        // For example, adding users 7 and 8 to group 200 with auditing on writes
                        // two messages, each naming one user and the group.
                        string sAddedUserName = PTUser.GetUserNameFromUserID(internalSession, arUserIDs[i]);
                        string sMessage = Global.ReplaceTokens("User '{0}' is being added to group '{1}.'", sAddedUserName, GetName());
                        internalSession.AuditMsg(PT_CLASSIDS.PT_USERGROUP_ID, nGroupID, GetName(), AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE, sMessage);
                    }
                }

                // user memberships changed. if a remote group, clear signature.
                if (IsGroupRemote())
                    ClearGroupSignature(GetInternalSession(), nGroupID, null);
            }
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.AddUsers",
					"arUserIDs", arUserIDs);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Wraps one user ID in an array and calls the array overload. An error is described and
		/// logged there first, then described, logged and wrapped again here with nUserID.
		/// </summary>
		public void AddUsers(int nUserID)
		{
			try
			{
				int[] arUserIDs = new int[] {nUserID};

				AddUsers(arUserIDs);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.AddUsers",
					"nUserID", nUserID);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Removes each listed user. Unlike AddUsers, the per-row last-modified update and
		/// signature clear are switched off in the loop and run once after it.
		/// </summary>
		public void RemoveUsers(int[] arUserIDs)
		{
			try
			{
				CheckSessionAvailable();

				InternalSession internalSession = GetInternalSession();


				// Same stored-group and admin-access rules as AddUsers, checked in the same order.
				if (((IPTServerContext)this).GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
					ThrowException("PTUserGroup.RemoveUsers(): Cannot modify users list until user group is stored.", XPException.OK_PERMISSION_DENIED);

				if (((IPTServerContext)this).GetAccessLevel() < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN)
					ThrowException("PTUserGroup.RemoveUsers(): Current user does not have permission to remove users.", XPException.OK_PERMISSION_DENIED);

				int nGroupID = ((IPTServerContext)this).GetObjectID();

                // The audit setting is read once before the loop and shares message type 4 with
                // the add methods.
                bool removeUserFromGroup = PTAuditManager.ShouldAuditMessageOfType(internalSession, AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE);

                for (int i = 0; i < arUserIDs.Length; i++)
				{
                    // Here the audit message is written for each user before that user's removal
                    // runs, and without the positive-group-ID check AddUsers uses.
                    if( removeUserFromGroup )
                    {
                        string sRemovedUserName = PTUser.GetUserNameFromUserID(internalSession, arUserIDs[i]);
                        string sMessage = Global.ReplaceTokens("User '{0}' is being removed from group '{1}'.", sRemovedUserName, GetName());
                        internalSession.AuditMsg(PT_CLASSIDS.PT_USERGROUP_ID, nGroupID, GetName(), AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE, sMessage);
                    }

					// Intrinsic override, signature clear and last-modified update are all off.
					// InternalRemoveUser therefore throws for group IDs 51 to 99, and also when
					// removing user 1 from the system administrators group.
					InternalRemoveUser(internalSession, arUserIDs[i], nGroupID, null, false, false, false);
				}

				// AddUsers has no call here because each InternalAddUser already updates last
				// modified per row.
				UpdateLastModified(nGroupID, internalSession, null);

                // user memberships changed. if a remote group, clear signature.
                if (IsGroupRemote())
                    ClearGroupSignature(GetInternalSession(), nGroupID, null);
            }
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.RemoveUsers",
					"arUserIDs", arUserIDs);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Single-ID form of RemoveUsers. An error is logged by the array overload and again here
		/// with nUserID.
		/// </summary>
		public void RemoveUsers(int nUserID)
		{
			try
			{
				int[] arUserIDs = new int[] {nUserID};

				RemoveUsers(arUserIDs);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.RemoveUsers",
					"nUserID", nUserID);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Empties the group's static membership through the static helper. No audit messages are
		/// written, unlike the per-user remove.
		/// </summary>
		public void RemoveAllUsers()
		{
			try
			{
				CheckSessionAvailable();

				InternalSession internalSession = GetInternalSession();


				if (((IPTServerContext)this).GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
					ThrowException("PTUserGroup.RemoveAllUsers(): Cannot modify users list until user group is stored.", XPException.OK_PERMISSION_DENIED);

				if (((IPTServerContext)this).GetAccessLevel() < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN)
					ThrowException("PTUserGroup.RemoveAllUsers(): User does not have permission to remove users.", XPException.OK_PERMISSION_DENIED);

				int nGroupID = ((IPTServerContext)this).GetObjectID();

				// Through the six-argument overload this deletes static memberships only and keeps
				// dynamic ones. It updates last-modified when any user is removed and clears the
				// signature. For group 1, the system administrator user is kept because the
				// override is off.
				InternalRemoveAllUsers(internalSession, nGroupID, null, false, true, true);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.RemoveAllUsers");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Returns static members only, with no row limit. Export uses this call, so exported USERS
		/// lists contain static members only.
		/// </summary>
		public IPTQueryResult QueryUsers()
		{
			try
			{
                return QueryUsers(false, true);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.QueryUsers");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Returns the field as last set or loaded. It is empty until Serialize or Export fills it
		/// from the group name.
		/// </summary>
		public String GetMappingAuthName()
		{
			try
			{
				return m_strMappingAuthName;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.GetMappingAuthName");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Same built-in group guard as SetAuthenticationGroup. An empty value is later replaced by
		/// the group name when the group is stored or exported.
		/// </summary>
		public void SetMappingAuthName(String strMappingAuthName)
		{
			try
			{
                if (GetServerContext() != null) // if the object already exists, we can't change a built-in group.
                {
                    int objectID = GetObjectID();
                    if (objectID >= 1 && objectID <= 99)
                        ThrowException("PTUserGroup.SetMappingAuthName(): Cannot modify built-in group.", XPException.OK_PERMISSION_DENIED);
                }

                // Saved as MAPPINGAUTHNAME in Serialize()
				m_strMappingAuthName = strMappingAuthName;
				SetDirty(true);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.SetMappingAuthName",
					"strMappingAuthName", strMappingAuthName);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Returns the unique name as last set, loaded or imported. No fallback is applied to it
		/// anywhere in this class.
		/// </summary>
		public String GetUniqueAuthName()
		{
			try
			{
				return m_strUniqueAuthName;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.GetUniqueAuthName");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		public void SetUniqueAuthName(String strUniqueAuthName)
		{
			try
			{
                // A null server context lets any value through. Otherwise, group IDs 1 to 99 are
                // refused with OK_PERMISSION_DENIED.
                if (GetServerContext() != null) // if the object already exists, we can't change a built-in group.
                {
                    int objectID = GetObjectID();
                    if (objectID >= 1 && objectID <= 99)
                        ThrowException("PTUserGroup.SetUniqueAuthName(): Cannot modify built-in group.", XPException.OK_PERMISSION_DENIED);
                }

                m_strUniqueAuthName = strUniqueAuthName;
				SetDirty(true);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.SetUniqueAuthName",
					"strUniqueAuthName", strUniqueAuthName);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Makes each listed group a direct child of this group. It has the same stored-group and
		/// admin-access preconditions as AddUsers, but error messages here carry no method prefix.
		/// </summary>
		public void AddChildGroups(int[] arGroupIDs)
		{
			try
			{
				CheckSessionAvailable();

				InternalSession internalSession = GetInternalSession();

				if (((IPTServerContext)this).GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
					ThrowException("Cannot modify groups list until user group is stored.", XPException.OK_PERMISSION_DENIED);

				if (((IPTServerContext)this).GetAccessLevel() < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN)
					ThrowException("User does not have permission to add child groups to this group.", XPException.OK_PERMISSION_DENIED);

				int nParentGroupID = ((IPTServerContext)this).GetObjectID();

                // The audit flag is read once for the batch and uses the same message type as user
                // membership changes.
                bool addGroupToGroup = PTAuditManager.ShouldAuditMessageOfType(internalSession, AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE);

				for (int i = 0; i < arGroupIDs.Length; i++)
				{
					// Override, signature clear and per-link last-modified are off.
					// InternalAddGroup still throws when this group's ID is 51 to 99 or when the
					// link would close a cycle. An existing link is silently kept. For example,
					// adding 300 under 200 runs IsGroupInGroupHierarchical(200, 300).
					InternalAddGroup(internalSession, arGroupIDs[i],
						nParentGroupID, null, false
                        , false
						, false);

                    // Audit messages are written only for a positive parent ID, after the child
                    // has been linked, so a child that throws is never audited.
                    if (nParentGroupID > 0 && addGroupToGroup)
                    {
                        string sAddedGroupName = GetGroupNameFromGroupID(internalSession, arGroupIDs[i]);
                        string sMessage = Global.ReplaceTokens("Group '{0}' is being added to group '{1}'.", sAddedGroupName, GetName());
                        internalSession.AuditMsg(PT_CLASSIDS.PT_USERGROUP_ID, nParentGroupID, GetName(), AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE, sMessage);
                    }
                }

				// Last-modified is updated once for the whole batch, even when every child link
				// already existed and nothing was inserted.
				UpdateLastModified(nParentGroupID, internalSession, null);

                // user memberships changed. if a remote group, clear signature.
                if (IsGroupRemote())
                    ClearGroupSignature(GetInternalSession(), nParentGroupID, null);
            }
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.AddChildGroups",
					"arGroupIDs", arGroupIDs);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Single-ID form of AddChildGroups. Errors are logged twice, once in each overload.
		/// </summary>
		public void AddChildGroups(int nChildGroupID)
		{
			try
			{
				int[] arGroupIDs = new int[] {nChildGroupID};

				AddChildGroups(arGroupIDs);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.AddChildGroups",
					"nChildGroupID", nChildGroupID);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Single-ID form of RemoveChildGroups, declared before the array overload it calls.
		/// </summary>
		public void RemoveChildGroups(int nChildGroupID)
		{
			try
			{
				int[] arGroupIDs = new int[] {nChildGroupID};
				RemoveChildGroups(arGroupIDs);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.RemoveChildGroups",
					"nChildGroupID", nChildGroupID);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Unlinks each listed child from this group. Its preconditions match RemoveUsers,
		/// including the stored-group check.
		/// </summary>
		public void RemoveChildGroups(int[] arGroupIDs)
		{
			try
			{
				CheckSessionAvailable();

				InternalSession internalSession = GetInternalSession();

				if( ((IPTServerContext)this).GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
					ThrowException("PTUserGroup.RemoveChildGroups(): Cannot modify child groups list until user group is stored.", XPException.OK_PERMISSION_DENIED);

				if (((IPTServerContext)this).GetAccessLevel() < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN)
					ThrowException("PTUserGroup.RemoveChildGroups(): User does not have permission to remove users.", XPException.OK_PERMISSION_DENIED);

				int nParentGroupID = ((IPTServerContext)this).GetObjectID();

                bool removeGroupFromGroup = PTAuditManager.ShouldAuditMessageOfType(internalSession, AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE);

				// As in RemoveUsers, each audit message is written before its unlink runs, and
				// there is no positive-ID condition.
				for (int i = 0; i < arGroupIDs.Length; i++)
				{
                    if( removeGroupFromGroup )
                    {
                        string childGroupName = GetGroupNameFromGroupID( internalSession, arGroupIDs[i]);
                        string strMessage = Global.ReplaceTokens("Child group '{0}' is being removed from parent group '{1}'", childGroupName, GetName());
                        internalSession.AuditMsg(PT_CLASSIDS.PT_USERGROUP_ID,
                            nParentGroupID, GetName(),
                            AUDIT_GROUP_MEMBERSHIP_MESSAGE_TYPE, strMessage);
                    }

                    // Override, signature clear and last-modified are off for each child. The
                    // stored procedure is called with this group as the parent, and groups 51 to
                    // 99 throw.
                    InternalRemoveGroup(internalSession, arGroupIDs[i],
                        nParentGroupID, null, false, false, false);
				}

				// One last-modified update and at most one signature clear cover the whole batch.
				UpdateLastModified(nParentGroupID, internalSession, null);

                // user memberships changed. if a remote group, clear signature.
                if (IsGroupRemote())
                    ClearGroupSignature(GetInternalSession(), nParentGroupID, null);
            }
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.RemoveChildGroups",
					"arGroupIDs", arGroupIDs);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Unlike the child and user queries, this has no lock-state check, so it also runs for an
		/// unsaved group. Export and Import treat ItemAsInt(i, 1) of each result row as a parent
		/// group ID.
		/// </summary>
		public IPTQueryResult QueryDirectParentGroups()
		{
			try
			{
				CheckSessionAvailable();

				// This will not throw an exception if the group is not locked.

				int nGroupID = ((IPTServerContext)this.GetServerContext()).GetObjectID();

				// User Groups do not require a lock to query.
				InternalSession spIS = GetInternalSession();
				// Delegates to the static helper with no transaction. That helper builds the
				// result with the four-argument PTQueryResult constructor.
				IPTQueryResult pqrSubGroups = InternalQueryDirectParentGroups(spIS, nGroupID, null);

				return pqrSubGroups;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.QueryDirectParentGroups");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Returns the group's parents at every level rather than only direct ones. It has the same
		/// stored-group allowance as QueryDirectParentGroups.
		/// </summary>
		public IPTQueryResult QueryFlattenedParentGroups()
		{
			try
			{
				CheckSessionAvailable();

				// This will not throw an exception if the group is not locked.

				int nGroupID = ((IPTServerContext)this.GetServerContext()).GetObjectID();

				{
					// User Groups do not require a lock to query.
					InternalSession spIS = GetInternalSession();

					// The query runs here instead of in a helper. It returns the same three
					// columns as the direct-parents helper but uses the plain two-argument
					// PTQueryResult constructor.
					string strQuery = UsersPkgSQL.GetQuery("SELECT_FLATTENED_PARENT_GROUPS_FOR_GROUP");

					IOKDBCursor spCsr = spIS.CreateCursor(strQuery);

					spCsr.SetInt(0, nGroupID);

					IOKDBResultSet spRslts = spCsr.Open(-1);

					// The result set is inverted into portal form before localization, because
					// LocalizeColumnInArray works on that array.
					object[][] arrValues = Global.InvertToPortalResultSet(spRslts);
					int[] arrPropIDs = new int[] { PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_DESCRIPTION};

					// Uses the same localization arguments as the direct-parents helper, so names
					// come out in the session's language in both queries.
					PTLocalizedStrings.LocalizeColumnInArray(arrValues, 2, 0, 2, 1, spIS);

					IPTQueryResult pqrSubGroups = new PTQueryResult(arrPropIDs, arrValues);

					return pqrSubGroups;
				}
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.QueryFlattenedParentGroups");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Rejects an unsaved group. Export calls this, so Export also fails for a group that has
		/// not been stored.
		/// </summary>
		public IPTQueryResult QueryDirectChildGroups()
		{
			try
			{
				CheckSessionAvailable();

				IPTServerContext spSC = ((IPTServerContext)(this));

				int nGroupID = spSC.GetObjectID();

                if (spSC.GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
                {
                    ThrowException("PTUserGroups.QueryDirectChildGroups(): Cannot query sub-groups list until user group is stored.", 
                        XPException.OK_PERMISSION_DENIED);
                }

                {
                    InternalSession spInternalSession = GetInternalSession();

                    // The static helper returns four columns (object ID, name, description and
                    // unique name) with no transaction.
                    IPTQueryResult pqrSubGroups = InternalQueryDirectChildGroups(spInternalSession, nGroupID, null);

                    return pqrSubGroups;
                }
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.QueryDirectChildGroups");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Grants each listed activity right to this group inside one transaction. Rights the
		/// caller lacks are skipped, so the call can succeed after granting only part of the list.
		/// </summary>
		public void GrantActivityRights(Object[] saActivityIDs )
		{
			try
			{
				CheckSessionAvailable();

				InternalSession spInternalSession = GetInternalSession();

				// The delegate-rights activity right is required before any individual right is
				// considered.
				if (!spInternalSession.GetSessionInfo().CheckForActivityRight(PT_ACTIVITY_RIGHTS.PT_ACTIVITY_RIGHT_DELEGATE_RIGHTS))
					ThrowException("Error in PTUserGroup::GrantActivityRights. User does not have the right to delegate rights to groups.", XPException.OK_PERMISSION_DENIED);

				IPTServerContext spSC = ((IPTServerContext)(this));

				int nGroupID = spSC.GetObjectID();

					// The transaction handle is declared outside the try so that the catch can
					// pass it to RollbackTrans.
					IOKDBTransaction dbTransContext = null;
					try
					{
						// All grants share this transaction, so a failure on any ID undoes the
						// grants made earlier in the loop.
						dbTransContext = spInternalSession.BeginTrans();

						for (int i = 0; i < saActivityIDs.Length; i++)
						{
							// Elements are objects and are converted with XPConvert.ToInteger both
							// for the caller check and for the grant.
							Object nActivityID = saActivityIDs[i];

							// A user cannot grant a right that he does not have himself.
							if (!(spInternalSession.GetSessionInfo().CheckForActivityRight(XPConvert.ToInteger(nActivityID))))
							{
								logger.Info("In PTUserGroup::GrantActivityRights. User does not have right with ID {0} and cannot delegate right to groups.", nActivityID);
								// For example, a caller holding rights 10 and 20 who passes {10,
								// 30} gets 10 granted, while 30 is logged and skipped, and the
								// transaction still commits.
								continue;
							}

							PTActivitySecurityManager.InternalGrantActivityRight(XPConvert.ToInteger(nActivityID), nGroupID,
								spInternalSession, dbTransContext);
						}
					}
					catch (Exception ex)
					{
						// The rollback happens here. The rethrown exception is then described and
						// logged again by the outer catch.
						spInternalSession.RollbackTrans(dbTransContext);
						throw XPException.GetInstance(ex);
					}

					// The cached rights are cleared only after the commit succeeds. An exception
					// earlier leaves the cache as it was.
					spInternalSession.CommitTrans(dbTransContext);

					// Rights were just changed in the database, so the cached rights for the
					// session are dropped to keep later checks current.
					spInternalSession.GetSessionInfo().ClearCurrentActivityRightsCache();

			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.GrantActivityRights",
					"saActivityIDs", saActivityIDs);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Revokes each listed right from this group in one transaction, with the same caller
		/// checks as GrantActivityRights.
		/// </summary>
		public void RevokeActivityRights(Object[] saActivityIDs )
		{
			try
			{
				CheckSessionAvailable();

				InternalSession spInternalSession = GetInternalSession();

				// The delegate-rights activity right is required here too, before the group ID is
				// even read.
				if (!spInternalSession.GetSessionInfo().CheckForActivityRight(PT_ACTIVITY_RIGHTS.PT_ACTIVITY_RIGHT_DELEGATE_RIGHTS))
					ThrowException("PTUserGroup.RevokeActivityRights(): User does not have the right to revoke rights from groups.", XPException.OK_PERMISSION_DENIED);

				IPTServerContext spSC = ((IPTServerContext)(this));

				// The intrinsic system administrators group is refused before any transaction is
				// opened.
				int nGroupID = spSC.GetObjectID();

				// Rights can never be taken away from the administrators group through this
				// method.
				if( nGroupID == PT_INTRINSICS.PT_USERGROUP_SYSADMINS)
					ThrowException("PTUserGroup.RevokeActivityRights(): Cannot revoke an activity right from intrinsic admin group.", XPException.OK_PERMISSION_DENIED);

					IOKDBTransaction dbTransContext = null;
					try
					{
						dbTransContext = spInternalSession.BeginTrans();

						// Rights the caller lacks are skipped with an info log, and the rest are
						// revoked in the same transaction.
						for (int i = 0; i < saActivityIDs.Length; i++)
						{
							Object nActivityID = saActivityIDs[i];

							// A user cannot revoke a right that he does not have himself.
							if (!(spInternalSession.GetSessionInfo().CheckForActivityRight(XPConvert.ToInteger(nActivityID))))
							{
								logger.Info("In PTUserGroup::RevokeActivityRights. User does not have right with ID {0} and cannot revoke right from groups.", nActivityID);
								continue;
							}

							PTActivitySecurityManager.InternalRevokeActivityRight(XPConvert.ToInteger(nActivityID), nGroupID,
								spInternalSession, dbTransContext);
						}
					}
					catch (Exception ex)
					{
						spInternalSession.RollbackTrans(dbTransContext);
						throw XPException.GetInstance(ex);
					}

					spInternalSession.CommitTrans(dbTransContext);

					// As in GrantActivityRights, the session's cached activity rights are cleared
					// after commit so that later checks read the new state.
					spInternalSession.GetSessionInfo().ClearCurrentActivityRightsCache();

			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.RevokeActivityRights",
					"saActivityIDs", saActivityIDs);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Pages through the rights assigned to this group. The mask selects columns, nSkipRows
		/// skips rows, and nMaxRows caps the row count, with -1 meaning no cap.
		/// </summary>
		public IPTQueryResult QueryActivityRights(int nPropIDMask, int nSkipRows, int nMaxRows)
		{
			try
			{
				// A zero mask selects no properties and is rejected as OK_INVALID_ARG before the
				// session is checked.
				if (nPropIDMask == 0)
				{
					ThrowException("PTUserGroup.QueryActivityRights(): Invalid properties list requested. (PT_PROPID_ALL gets everything)", XPException.OK_INVALID_ARG);
				}
				// Negative skip counts are rejected. Zero starts at the first row.
				if (nSkipRows < 0)
				{
					ThrowException("PTUserGroup.QueryActivityRights(): Invalid nSkipRows passed in, must be greater than or equal to 0.", XPException.OK_INVALID_ARG);
				}
				// -1 means all rows. Zero and any value below -1 are rejected.
				if (nMaxRows < -1 || nMaxRows == 0)
				{
					ThrowException("PTUserGroup.QueryActivityRights(): Invalid nMaxRows passed in.  Pass -1 for all rows, or specify a number greater than 0 to return that number of rows.", XPException.OK_INVALID_ARG);
				}

				// The session is checked only after the argument checks pass, so bad arguments
				// fail first.
				CheckSessionAvailable();

				InternalSession spIS = GetInternalSession();

				IPTServerContext spSC = ((IPTServerContext)GetServerContext());
				int nGroupID = spSC.GetObjectID();

				XPArrayList proplist = new XPArrayList();

				// The object ID is always requested so that each row can be identified. A mask of
				// -1 selects every mapped property.
				nPropIDMask = nPropIDMask | PT_PROPIDS.PT_PROPID_OBJECTID;
				// The mapping length and the static PropInfo table tell the parser which mask bits
				// map to which column names.
				int propMapLength = g_arGroupActivityPropInfo.Length;
				// The returned text is placed into the query as its single argument. Meanwhile
				// proplist is filled with the matching property IDs, which label the result
				// columns in the same order.
				string propertiesToRetrieve = Global.ParsePropertyPropIDMask(nPropIDMask, g_arGroupActivityPropInfo, propMapLength, proplist);

				string[] args = new string[1];
				args[0] = propertiesToRetrieve;

				// We will not error out if the group is remote

				string strQuery = UsersPkgSQL.GetQuery("QUERY_ACTIVITY_RIGHTS_FOR_GROUP", args);
				// The group ID is the only bind, and the selected column list is already part of
				// the query text.
				IOKDBCursor spCsr = spIS.CreateCursor(strQuery);

				spCsr.SetInt(0, nGroupID);
				// For example, nSkipRows 20 with nMaxRows 10 asks for the 21st through 30th rows.
				IOKDBResultSet spRS = spCsr.Open(nMaxRows, nSkipRows);

				// The column IDs come from proplist, so the object ID column is always included
				// because its bit was forced into the mask above.
				IPTQueryResult pqrResultSet = new PTQueryResult(Global.ConvertToIntArray(proplist), 
                    Global.InvertToPortalResultSet(spRS));

				return pqrResultSet;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.QueryActivityRights",
					"nPropIDMask", nPropIDMask, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Mask -1, no skipped rows and no row cap. Export calls this and writes ItemAsInt(i, 1) of
		/// each row as an activity object ID.
		/// </summary>
		public IPTQueryResult QueryAllActivityRights()
		{
			try
			{
				// Passes arguments that the argument checks in QueryActivityRights accept.
				return QueryActivityRights(-1, 0, -1);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.QueryAllActivityRights");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Same argument rules and column handling as QueryActivityRights, but it runs the
		/// inherited-rights query.
		/// </summary>
		public IPTQueryResult QueryInheritedActivityRights(int nPropIDMask, int nSkipRows, int nMaxRows)
		{
			try
			{
				// A zero mask, a negative skip count, and a zero or below -1 row cap are rejected
				// in that order, as in QueryActivityRights.
				if (nPropIDMask == 0)
				{
					ThrowException("PTUserGroup.QueryInheritedActivityRights(): Invalid properties list requested. (PT_PROPID_ALL gets everything)", XPException.OK_INVALID_ARG);
				}
				if (nSkipRows < 0)
				{
					ThrowException("PTUserGroup.QueryInheritedActivityRights(): Invalid nSkipRows passed in, must be greater than or equal to 0.", XPException.OK_INVALID_ARG);
				}
				if (nMaxRows < -1 || nMaxRows == 0)
				{
					ThrowException("PTUserGroup.QueryInheritedActivityRights(): Invalid nMaxRows passed in.  Pass -1 for all rows, or specify a number greater than 0 to return that number of rows.", XPException.OK_INVALID_ARG);
				}

				CheckSessionAvailable();

				InternalSession spIS = GetInternalSession();

				IPTServerContext spSC = ((IPTServerContext)GetServerContext());
				int nGroupID = spSC.GetObjectID();

				XPArrayList proplist = new XPArrayList();

				// The object ID bit is forced into the mask here as well, so each row can be
				// identified.
				nPropIDMask = nPropIDMask | PT_PROPIDS.PT_PROPID_OBJECTID;
				int propMapLength = g_arGroupActivityPropInfo.Length;
				string propertiesToRetrieve = Global.ParsePropertyPropIDMask(nPropIDMask, g_arGroupActivityPropInfo, propMapLength, proplist);

				string[] args = new string[1];
				args[0] = propertiesToRetrieve;

				//Get my groups rights
				string strQuery = UsersPkgSQL.GetQuery("QUERY_INHERITED_ACTIVITY_RIGHTS_FOR_GROUP", args);
				// This query takes the group ID in two bind positions, and both get the same
				// value.
				IOKDBCursor spCsr = spIS.CreateCursor(strQuery);
				spCsr.SetInt(0, nGroupID);
				//Get my parents rights
				spCsr.SetInt(1, nGroupID);
				// Paging follows the same rules as QueryActivityRights.
				IOKDBResultSet spRS = spCsr.Open(nMaxRows, nSkipRows);

				IPTQueryResult pqrResultSet = new PTQueryResult(Global.ConvertToIntArray(proplist), 
                    Global.InvertToPortalResultSet(spRS));

				return pqrResultSet;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.QueryInheritedActivityRights",
					"nPropIDMask", nPropIDMask, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Full inherited list: mask -1, no skipped rows and no row cap.
		/// </summary>
		public IPTQueryResult QueryAllInheritedActivityRights()
		{
			try
			{
				return QueryInheritedActivityRights(-1, 0, -1);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.QueryAllInheritedActivityRights");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Counts direct child groups without fetching them, and rejects an unsaved group as
		/// QueryDirectChildGroups does.
		/// </summary>
		public int QueryDirectChildGroupsCount()
		{
			string strQuery;


			try
			{
				CheckSessionAvailable();

				IPTServerContext spSC = ((IPTServerContext)(this));

				int nGroupID = spSC.GetObjectID();

				if (spSC.GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
				{
					ThrowException("PTUserGroup.QueryDirectChildGroupsCount(): Cannot query sub-groups list until user group is stored.", XPException.OK_PERMISSION_DENIED);
				}

				InternalSession spInternalSession = GetInternalSession();

				// The count query takes only the group ID and returns a TALLY column.
				strQuery = UsersPkgSQL.GetQuery("SELECT_DIRECT_CHILD_GROUPS_COUNT");

				IOKDBCursor spCsr = spInternalSession.CreateCursor(strQuery);

				spCsr.SetInt(0, nGroupID);

				// A single row is requested, and its TALLY column becomes the count.
				IOKDBResultSet spRslts = spCsr.Open(1);

				int nCount = spRslts.GetRow(0).GetInt("TALLY");

				return  nCount;

			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.QueryDirectChildGroupsCount");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Counts static members only, matching what QueryUsers() returns.
		/// </summary>
		public int QueryUsersCount()
		{
			try
			{
				// Dynamic false and static true, so the typed count query runs with the ISSTATIC
				// token.
				return QueryUsersCount(false, true);
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.QueryUsersCount");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

        /// <summary>
        /// Writes the group's fields, rule, child groups, parent groups, static users and activity
        /// rights to a migration element, in an order that Import reads back.
        /// </summary>
        public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
                // #6975+6777 changed to call synchronized member functions
                lock (this.GetSynchronizeLock())
                {
        			// The whole export runs under the object's synchronize lock, which Import and
        			// the dynamic-member helpers also take.
        			IPTMigrationElement pmElem = MigrationHelpers.PTCreateEmptyMigrationElement(this.GetInternalSession());

                    bool bIsBase = true;

                    // Base properties are written before the PTUSERGROUP element opens. Import
                    // reads them in the same order with ImportBasic.
                    ExportBasic(pmElem, pMigrationConfigBag);

                    pmElem.BeginComplexElement("PTUSERGROUP", bIsBase);
                    // A mapping name left empty falls back to the group name, which matches what
                    // Serialize stores.
                    if (m_strMappingAuthName.Length == 0)
                    {
                        m_strMappingAuthName = this.GetName();
                    }

                    // The auth source is exported as a reference to an auth-source object. Import
                    // takes only its object ID back into m_nAuthSourceID.
                    MigrationReference mrTmpMainRef = new MigrationReference(
                        1, 
                        PT_CLASSIDS.PT_AUTHSOURCE_ID,
                        m_nAuthSourceID);
                    // The key names match those in Serialize, so both forms of storage use
                    // AUTHSOURCEID, SYNCHGROUPNAME, AUTHUNIQUENAME and MAPPINGAUTHNAME.
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(pmElem, "AUTHSOURCEID", mrTmpMainRef);

                    MigrationHelpers.PXSTRING_SAVE(pmElem, "SYNCHGROUPNAME", m_strAuthGroup);
                    MigrationHelpers.PXSTRING_SAVE(pmElem, "AUTHUNIQUENAME", m_strUniqueAuthName);
                    MigrationHelpers.PXSTRING_SAVE(pmElem, "MAPPINGAUTHNAME", m_strMappingAuthName);

                    // The rule is exported only when it has a property filter item. Without one,
                    // no PROPFILTER element is written, and Import keeps the target's existing
                    // rule.
                    if ((m_filterDynamicMembershipRules != null) && (m_filterDynamicMembershipRules.GetPropertyFilter() != null))
                    {
                        IPTPropertyFilterItem tmpIPTPropFilterItem = m_filterDynamicMembershipRules.GetPropertyFilter();
                        tmpIPTPropFilterItem.Export(pmElem, "PROPFILTER");
                    }

                    //children

                    {
                        //export my subgroups		
                        IPTQueryResult pqr = QueryDirectChildGroups();
                        // The child-group query rejects an unsaved group, so this point fails for
                        // a group that was never stored.
                        int nCnt = pqr.RowCount();
                        // The element is written only when there is at least one row. Import skips
                        // a missing element, so a group with no children leaves the target's
                        // children unchanged instead of clearing them.
                        if (nCnt > 0)
                        {
                            MigrationReference[] saorSubGroups = new MigrationReference[nCnt];

                            for (int i = 0; i < nCnt; i++)
                            {
                                // Child groups and users are exported with dependency type 5 and
                                // parent groups with type 69. Import reads these as replace-all
                                // lists.
                                const int nDependencyType = 5;

                                saorSubGroups[i] = new MigrationReference();
                                saorSubGroups[i].SetDependencyType(nDependencyType);
                                saorSubGroups[i].SetClassID(PT_CLASSIDS.PT_USERGROUP_ID);
                                saorSubGroups[i].SetObjectID(pqr.ItemAsInt(i, 1));
                            }

                            MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(pmElem, "CHILDGROUPS", saorSubGroups);
                        }
                    }


                    {	//export my parent groups
                        // Parent groups use dependency type 69 and the CHILDGROUPS layout. Import
                        // removes this group from its current parents before linking it to these.
                        IPTQueryResult pqr = QueryDirectParentGroups();
                        int nCnt = pqr.RowCount();

                        // As with children, no PARENTGROUPS element means Import leaves the
                        // target's parents as they are.
                        if (nCnt > 0)
                        {
                            MigrationReference[] saorGroupMembership = new MigrationReference[nCnt];

                            for (int i = 0; i < nCnt; i++)
                            {
                                const int nDependencyType = 69;

                                saorGroupMembership[i] = new MigrationReference();
                                saorGroupMembership[i].SetDependencyType(nDependencyType);
                                saorGroupMembership[i].SetClassID(PT_CLASSIDS.PT_USERGROUP_ID);
                                saorGroupMembership[i].SetObjectID(pqr.ItemAsInt(i, 1));
                            }
                            MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(pmElem, "PARENTGROUPS", saorGroupMembership);
                        }
                    }


                    {	//export users
                        // QueryUsers() returns static members only, so dynamic members are not
                        // part of the exported list.
                        IPTQueryResult pqr = QueryUsers();
                        int nCnt = pqr.RowCount();

                        // An empty static membership writes no USERS element.
                        if (nCnt > 0)
                        {
                            MigrationReference[] sarPrivMembership = new MigrationReference[nCnt];

                            for (int i = 0; i < nCnt; i++)
                            {
                                const int nDependencyType = 5;
                                sarPrivMembership[i] = new MigrationReference();
                                sarPrivMembership[i].SetDependencyType(nDependencyType);
                                sarPrivMembership[i].SetClassID(PT_CLASSIDS.PT_USER_ID);
                                sarPrivMembership[i].SetObjectID(pqr.ItemAsInt(i, 1));
                            }
                            MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(pmElem, "USERS", sarPrivMembership);
                        }

                    }


                    //depend on (current) Activities

                    {	//export Activity rights
                        // Every row from QueryAllActivityRights becomes one reference of the
                        // activity class.
                        IPTQueryResult pqr = QueryAllActivityRights();
                        int nCnt = pqr.RowCount();

                        if (nCnt > 0)
                        {
                            MigrationReference[] personalactives = new MigrationReference[nCnt];

                            for (int i = 0; i < nCnt; i++)
                            {
                                const int nDependencyType = 5;
                                personalactives[i] = new MigrationReference();
                                personalactives[i].SetDependencyType(nDependencyType);
                                personalactives[i].SetClassID(PT_CLASSIDS.PT_ACTIVITY_ID);
                                personalactives[i].SetObjectID(pqr.ItemAsInt(i, 1));
                            }
                            MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(pmElem, "ACTIVITYRIGHTS", personalactives);
                        }
                    }

                    //End these properties

                    pmElem.EndComplexElement("PTUSERGROUP");

                    // The element is returned after PTUSERGROUP is closed, so the caller receives
                    // a complete group element.
                    return pmElem;
                }
            }
            catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.Export",
					"pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

        /// <summary>
        /// Reads the fields and rule back. For a stored group it then replaces child groups, parent
        /// groups, static users and rights in one transaction, handling each part only when its
        /// element is present.
        /// </summary>
        public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
                // #6975+6777 changed to call synchronized member functions
                lock (this.GetSynchronizeLock())
                {
                    bool bIsBase = false;

                    // Base properties are read first, matching Export's order.
                    ImportBasic(spME, pMigrationConfigBag);

                    spME.BeginComplexElement("PTUSERGROUP", bIsBase);


                    // The auth source comes from the reference's object ID, so the source must be
                    // present in the element.
                    MigrationReference mr = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "AUTHSOURCEID");
                    // The authentication source is taken from the reference's object ID, replacing
                    // the local value.
                    m_nAuthSourceID = mr.GetObjectID();

                    // The three strings are loaded with the current values as the fallback
                    // argument, in the same way as Serialize.
                    m_strAuthGroup = MigrationHelpers.PXSTRING_LOAD(spME, "SYNCHGROUPNAME", m_strAuthGroup);
                    m_strUniqueAuthName = MigrationHelpers.PXSTRING_LOAD(spME, "AUTHUNIQUENAME", m_strUniqueAuthName);
                    m_strMappingAuthName = MigrationHelpers.PXSTRING_LOAD(spME, "MAPPINGAUTHNAME", m_strMappingAuthName);

                    if (spME.ChildElementExists("PROPFILTER"))
                    {
                        // The filter type starts at 0 and is overwritten by the TYPE child if one
                        // is present.
                        int nFilterType = 0;

                        spME.BeginComplexElement("PROPFILTER", bIsBase);
                        // The type is read before the item is built, so the right kind of filter
                        // item can be created before it imports itself from the same element.
                        nFilterType = MigrationHelpers.PXINT_LOAD(spME, "TYPE", nFilterType);
                        spME.EndComplexElement("PROPFILTER");

                        // A new filter is built each time, so the current rule is changed only if
                        // the validity test below passes.
                        IPTFilter pFilter = PortalObjectsFactory.CreateSearchFilter();
                        IPTPropertyFilterItem tmpIPTPropFilterItem = pFilter.GetNewFilterItem(nFilterType);

                        // The item imports itself from the same PROPFILTER element that Export
                        // wrote with tmpIPTPropFilterItem.Export.
                        tmpIPTPropFilterItem.Import(spME, "PROPFILTER");

                        // An empty clause list would clear the rule, so a filter is adopted only
                        // when it is a statement or has at least one clause. Otherwise the
                        // existing rule is kept.
                        bool bValidPropFilterItem = false;
                        if (tmpIPTPropFilterItem is IPTPropertyFilterStatement)
                            bValidPropFilterItem = true;
                        else if (tmpIPTPropFilterItem is IPTPropertyFilterClauses)
                        {
                            IPTPropertyFilterClauses pMoreFilters = (IPTPropertyFilterClauses)tmpIPTPropFilterItem;

                            if (pMoreFilters.GetCount() > 0)
                                bValidPropFilterItem = true;
                        }

                        if (bValidPropFilterItem)
                        {
                            pFilter.SetPropertyFilter(tmpIPTPropFilterItem);
                            m_filterDynamicMembershipRules = pFilter;
                        }

                    }

	                // Membership and rights are replaced only when the object is not read-only.
	                // Each of the four sections runs only when its element is present, so a
	                // missing element leaves that part unchanged.
	                if (GetLockState() != PT_LOCKSTATES.PT_NEWLYCREATED)
	                {
		                // All four replacements share this transaction, so a failure in any of
		                // them rolls back the removals and additions already made in this call.
		                IOKDBTransaction dbTrans = null;
		                try
		                {
			                // The transaction is opened only for a stored group. Field and rule
			                // changes above do not depend on it.
			                dbTrans = GetInternalSession().BeginTrans();

			                // Removal runs first, then addition. For example, a target with
			                // children {300, 301} and an element listing {301, 302} ends with
			                // {301, 302}.
			                if (spME.ChildElementExists("CHILDGROUPS"))
			                {
				                //remove all of my current child groups from this group
				                {
					                // Current children are unlinked with the intrinsic override
					                // and signature clear on and last-modified off. IDs of zero or
					                // less are skipped.
					                IPTQueryResult pqr = QueryDirectChildGroups();
					                int nCnt = pqr.RowCount();
					                if (nCnt > 0)
					                {
						                for (int i = 0; i < nCnt; i++)
						                {
							                int groupid = pqr.ItemAsInt(i, 1);
							                // Only positive IDs reach the stored procedure, both
							                // here and for every other list below.
							                if (groupid > 0)
							                    InternalRemoveGroup(GetInternalSession(), groupid, GetObjectID(),
							                                      dbTrans, true, true, false);
						                }
					                }
				                }

				                //add the imported child groups to this group
				                MigrationReference[] saorSubGroups = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "CHILDGROUPS");
				                // InternalAddGroup still runs its cycle check. A cycle throws,
				                // which rolls back the whole membership import.
				                for (int i = 0; i < saorSubGroups.Length; i++)
				                {
					                int nNewGroupID = saorSubGroups[i].GetObjectID();
					                if (nNewGroupID > 0)
						                InternalAddGroup(GetInternalSession(), nNewGroupID, GetObjectID(),
						                                 dbTrans, true, true, false);
				                }
			                }

			                // Here this group is the child in every call, which reverses the roles
			                // used in the CHILDGROUPS block above.
			                if (spME.ChildElementExists("PARENTGROUPS"))
			                {
				                //remove this group from all of its parent groups
				                {
					                // This group is removed from each current parent with the same
					                // flags as the child removal.
					                IPTQueryResult pqr = QueryDirectParentGroups();
					                int nCnt = pqr.RowCount();
					                if (nCnt > 0)
					                {
						                for (int i = 0; i < nCnt; i++)
						                {
							                int nParentGroupID = pqr.ItemAsInt(i, 1);
							                if (nParentGroupID > 0)
								                InternalRemoveGroup(GetInternalSession(), GetObjectID(), nParentGroupID, dbTrans,
                                                     true, true, false);
						                }
					                }
				                }
				                //add this group to the imported parent groups
				                MigrationReference[] saorSubGroups = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "PARENTGROUPS");
				                // This group is linked under each imported parent, and the cycle
				                // check applies to each link.
				                for (int i = 0; i < saorSubGroups.Length; i++)
				                {
					                int nNewGroupID = saorSubGroups[i].GetObjectID();
					                if (nNewGroupID > 0)
						                InternalAddGroup(GetInternalSession(), GetObjectID(), nNewGroupID, dbTrans,
                                         true, true, false);

				                }
			                }

			                //don't want to add anyone to intrinsic all users group.  Group membership is governed by privileges membership.
			                if (spME.ChildElementExists("USERS") && 51 != GetObjectID())
			                {
				                {
					                // Import replaces only the static memberships (dynamic false,
					                // static true). It also skips the signature clear and the
					                // last-modified update.
					                InternalRemoveAllUsers(GetInternalSession(), GetObjectID(), dbTrans,
					                                       true, false, true, false, false);
					                // Imported users are added as static members with the override
					                // on. Signature clearing and last-modified updates are off, as
					                // the inline arguments note.
					                MigrationReference[] saorSubPrivs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "USERS");
					                for (int i = 0; i < saorSubPrivs.Length; i++)
					                {

						                int nNewUserID = saorSubPrivs[i].GetObjectID();

						                // IDs of zero or less in the USERS list are skipped.
						                if (nNewUserID > 0)
							                InternalAddUser(GetInternalSession(), nNewUserID, GetObjectID(), dbTrans,
                                                                true, false, true, false /*don't clear signature*/,
                                                                false /* import doesn't modify last modified info */);

					                }
				                }
			                }
			                // Runs only when the element has an ACTIVITYRIGHTS child. Group 1 is
			                // left untouched even then.
			                if (spME.ChildElementExists("ACTIVITYRIGHTS")) 
			                {
					                // Group 1 keeps its current rights. For every other group, all
					                // rights are revoked and then the exported set is granted.
					                if (1 != GetObjectID())
					                {
					                    // Every right of the group is revoked inside the
					                    // transaction, and then each positive ID from the element
					                    // is granted. For example, a group with {10, 11} and an
					                    // element listing {11, 12} ends with {11, 12}.
					                    PTActivitySecurityManager.InternalRevokeAllRightsFromGroup(GetObjectID(),
                                            GetInternalSession(), dbTrans);

                                        MigrationReference[] saorSubActivityRights = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(
                                                                                                        spME,
                                                                                                        "ACTIVITYRIGHTS" 
                                                                                                        );
					                    // Only IDs from the element are granted. The caller's own
					                    // activity rights are not consulted here, unlike
					                    // GrantActivityRights.
					                    for (int i = 0; i < saorSubActivityRights.Length; i++)
					                    {
						                    int nNewActivityID = saorSubActivityRights[i].GetObjectID();
						                    if (nNewActivityID > 0)
						                    {
                                                PTActivitySecurityManager.InternalGrantActivityRight(nNewActivityID, GetObjectID(),
                                                    GetInternalSession(), dbTrans);
						                    }
                                        }
					                }
			                }

		                }
		                catch (Exception e)
		                {
			                // The rollback covers every membership and rights change made in this
			                // call. The rethrow is then described again by the outer catch.
			                GetInternalSession().RollbackTrans(dbTrans);

			                throw XPException.GetInstance(e);
		                }

		                // The commit runs only after all present sections succeed. The PTUSERGROUP
		                // element is closed after it.
		                GetInternalSession().CommitTrans(dbTrans);
	                }

                    spME.EndComplexElement("PTUSERGROUP");
                }
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex,
					"PTUserGroup.Import",
					"spME", spME, "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Identifies this object as the user-group class, which is also the class ID used for its
		/// audit messages and migration references.
		/// </summary>
		public override int GetClassID()
		{
            return PT_CLASSIDS.PT_USERGROUP_ID;
		}

        #region static_methods
        /// <summary>
        /// Marks the map entry for a property ID as dirty. The membership helpers pass the negated
        /// group ID, so adding a user to group 200 flags property -200.
        /// </summary>
        public static void SetPropertyIsDirty(InternalSession spIS, IOKDBTransaction dbTrans, int nPropertyID)
        {
            // When the setting is off, the dirty flag is not written and the attempt is only
            // logged.
            if (Global.PT_UPDATE_USERGROUPPROPMAP)
            {
                string strQuery = null;
                IOKDBCommand dbCommand = null;

                // Bind 0 is the flag value 1, bind 1 is the current time, and bind 2 is the
                // property ID. CleanupGroupPropMap writes 0 with a timestamp to clear the flag.
                strQuery = UsersPkgSQL.GetQuery("UPDATE_USERGROUP_PROPMAP_ENTRY");
                dbCommand = spIS.CreateCommand(strQuery);

                dbCommand.SetInt(0, 1);
                dbCommand.SetDate(1, new XPDateTime());
                dbCommand.SetInt(2, nPropertyID);
                // The command runs in the caller's transaction when one is passed, and the number
                // of rows changed is only logged.
                int count = dbCommand.Execute(dbTrans);

                logger.Info("PTUserGroup::SetPropertyIsDirty: Updated {0} rows in the group-to-property map for property id {1}.",
                    count,
                    nPropertyID);
            }
            else
            {
                logger.Debug("PTUserGroup::SetPropertyIsDirty: Suppressed update of dirty property {0} due to Global.PT_UPDATE_USERGROUPPROPMAP setting.",
                    nPropertyID);
            }
        }

        /// <summary>
        /// Lists the groups that depend on a property, labelled as object ID and name. The cursor
        /// opens inside the caller's transaction.
        /// </summary>
        public static IPTQueryResult QueryPropertyToGroupMappings(InternalSession spIS, int nPropertyID, IOKDBTransaction dbTrans)
        {
            string strQuery = null;
            IOKDBCursor dbCsr = null;
            //gets back all groups that are affected by this property.
            strQuery = UsersPkgSQL.GetQuery("QUERY_GROUPS_DEPENDENT_ON_PROPERTY");
            dbCsr = spIS.CreateCursor(strQuery);

            dbCsr.SetInt(0, nPropertyID);
            // The result set is opened with the given transaction, so rows written earlier in that
            // transaction are in scope.
            IOKDBResultSet rs = dbCsr.Open(dbTrans, 10);

            int count = rs.GetNumRows();
            logger.Info("PTUserGroup::QueryPropertyToGroupMappings: Found {0} rows in the group-to-property map for property id {1}.",
                    count,
                    nPropertyID);

            // The two column IDs must match the order of the query's columns after inversion.
            int[] arPropIDs = { PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME };
            object[][] arQueryResults = Global.InvertToPortalResultSet(rs);
            IPTQueryResult pqrTmpMappings = new PTQueryResult(arPropIDs, arQueryResults);

            return pqrTmpMappings;
        }

        /// <summary>
        /// Deletes every map entry for one group in the caller's transaction. The count is only
        /// logged.
        /// </summary>
        public static void RemoveGroupToPropertyMappings(InternalSession spIS, int nGroupID, IOKDBTransaction dbTrans)
        {
            string strQuery = null;
            IOKDBCommand dbCommand = null;

            // Called both when a rule is rebuilt and when UpdateDynamicMembers finds the rule
            // empty.
            strQuery = UsersPkgSQL.GetQuery("REMOVE_ALL_USERGROUP_TO_PROP_ENTRIES");
            dbCommand = spIS.CreateCommand(strQuery);

            dbCommand.SetInt(0, nGroupID);
            int count = dbCommand.Execute(dbTrans);

            logger.Info("PTUserGroup::RemoveGroupToPropertyMappings: Deleted {0} rows in the group-to-property map for group id {1}.",
                    count,
                    nGroupID);
        }

        /// <summary>
        /// Rebuilds a group's property map from the rule in a property bag. Nothing happens at all
        /// while the update setting is off.
        /// </summary>
        public static void UpdateGroupToPropertyMap(InternalSession spIS, int nGroupID, IOKDBTransaction dbTrans, IXPPropertyBag pBag)
        {
            if (Global.PT_UPDATE_USERGROUPPROPMAP)
            {
                // The flag records whether this call opened the transaction, so a caller's
                // transaction is never committed here.
                bool bMyXact = false;
                // A transaction is opened here only when none is given, and it is committed only
                // if this method opened it.
                if (dbTrans == null)
                {
                    dbTrans = spIS.BeginTrans();
                    bMyXact = true;
                }

                // remove old property-to-group mappings
                RemoveGroupToPropertyMappings(spIS, nGroupID, dbTrans);


                // parse dynamic membership rule (if any)
                IXPPropertyBag psbDMRule = (IXPPropertyBag)pBag.ReadAsIXPPropertyBag("DYNAMIC_MEMBERSHIP_RULE");
                // With no rule, the old mappings are deleted and none are added.
                if (psbDMRule == null)
                {
                    if (bMyXact)
                        spIS.CommitTrans(dbTrans);
                }
                else
                {
                    // The rule is loaded into a fresh filter from the bag, the same way Serialize
                    // loads it.
                    IPTFilter pFilter = PortalObjectsFactory.CreateSearchFilter();
                    ((IPTPersist)pFilter).Load(psbDMRule);

                    // The false argument matches the value UpdateDynamicMembers uses, while
                    // CheckDynamicMembershipRule passes the caller's bIsNewObject.
                    PTUserGroupDynamicRuleParser dynamicRuleParser = new PTUserGroupDynamicRuleParser(spIS, pFilter, false);

                    int[] someProperties = dynamicRuleParser.GetPropertiesIDsInQuery();

                    XPDateTime dtNow = new XPDateTime();
                    string strQuery = null;
                    IOKDBCommand dbCommand = null;

                    // insert a new row for each property in the dynamic query.
                    for (int i = 0; i < someProperties.Length; ++i)
                    {
                        // The command is built anew for each property. Every row gets flag 1 and
                        // the shared timestamp dtNow. For example, a rule on property 5 and on
                        // group 300 inserts rows for 5 and -300.
                        strQuery = UsersPkgSQL.GetQuery("INSERT_USERGROUP_PROPERTY_MAPPING");
                        dbCommand = spIS.CreateCommand(strQuery);

                        dbCommand.SetInt(0, someProperties[i]);
                        dbCommand.SetInt(1, nGroupID);
                        dbCommand.SetInt(2, 1);
                        dbCommand.SetDate(3, dtNow);
                        dbCommand.Execute(dbTrans);

                        logger.Info("PTUserGroup::UpdateGroupToPropertyMap: Added property id {0} to group id {1} in prop map.",
                            someProperties[i],
                            nGroupID);

                    }

                    // The commit happens only when this call began the transaction. Otherwise the
                    // caller commits.
                    if (bMyXact)
						spIS.CommitTrans(dbTrans);

					logger.Info("PTUserGroup::UpdateGroupToPropertyMap: Added {0} rows in the group-to-property map for group id {1}.",
						someProperties.Length,
						nGroupID);
                }
            }
        }

        /// <summary>
        /// Throws INFONET_CIRCULAR_GROUP_HIERARCHY when the rule in the bag would make membership
        /// circular, and returns silently when the bag holds no rule.
        /// </summary>
        public static void CheckDynamicMembershipRule(InternalSession spIS, int nGroupID, IXPPropertyBag pBag, bool bIsNewObject)
        {
			// Reads the same DYNAMIC_MEMBERSHIP_RULE key that Serialize writes.
			IXPPropertyBag psbDMRule = (IXPPropertyBag)pBag.ReadAsIXPPropertyBag("DYNAMIC_MEMBERSHIP_RULE");
			if (psbDMRule == null)
				return;	// no new rule, therefore no need to check circular groups


			// Filter filtered thru the UserGroupDynamicRuleParser to:
			//		1) Map hierarchical, static groups to PropID < 0 with property's value the same as group's PropID;
			IPTFilter pFilter = PortalObjectsFactory.CreateSearchFilter();
			((IPTPersist)pFilter).Load(psbDMRule);
			// bIsNewObject is passed through to the parser unchanged.
			PTUserGroupDynamicRuleParser dynamicRuleParser = new PTUserGroupDynamicRuleParser(spIS, pFilter, bIsNewObject);

			
			// Positive IDs are ordinary properties and are skipped by the check below. Only
			// negative IDs are tested.
			int[] someProperties = dynamicRuleParser.GetPropertiesIDsInQuery();

			// for each property...
			for (int i = 0; i < someProperties.Length; i++)
			{
				// if this property is found to be a member of another group, then do the circular 
				// group hierarchy check...
				// IsGroupInGroupHierarchical checks if group 2 is a sub member of group 1
				// keep in mind PTUserGroupParser may have changed > 0 property-to-group  to < 0 property-to-static-group.
				if (someProperties[i] < 0)
				{
					// The rule parser turns a reference to a static group into a negative property
					// ID, so negating it gives the group ID. This throws if this group already
					// contains that group somewhere in its hierarchy, because a rule that selects
					// on its own descendant would make membership circular.
					bool bCircularHierarchy = IsGroupInGroupHierarchical(spIS, nGroupID, -someProperties[i]);
					// For example, a rule on group 300 yields property -300, and the check becomes
					// IsGroupInGroupHierarchical(spIS, nGroupID, 300).
					if (bCircularHierarchy)
					{
						logger.Warn("Found circular group membership while checking the dynamic membership rule for group {0}.  The offending rule applies to parent group {1}.",
							XPConvert.ToString(nGroupID), XPConvert.ToString(-someProperties[i]));
						throw PTBase.ThrowExceptionStatic("PTUserGroup.CheckDynamicMembershipRule(): Modified group structure would create a circular group hierarchy.", XPException.INFONET_CIRCULAR_GROUP_HIERARCHY);
					}
				}
			}
			logger.Info("PTUserGroup::CheckDynamicMembershipRule: Passed for group {0}.", nGroupID);
		}

        /// <summary>
        /// Answers with a count query. A nonzero total means true.
        /// </summary>
        public static bool IsGroupInGroupHierarchical(InternalSession spIS, int nChildGroupID, int nParentGroupID)
		{
			string strQuery = UsersPkgSQL.GetQuery("IS_GROUP_IN_GROUP_HIERARCHICAL");


			IOKDBCursor dbCsr = spIS.CreateCursor(strQuery);

			// The child and parent IDs are each bound twice, in positions 0 and 2 and positions 1
			// and 3.
			dbCsr.SetInt(0, nChildGroupID);
			dbCsr.SetInt(1, nParentGroupID);
			dbCsr.SetInt(2, nChildGroupID);
			dbCsr.SetInt(3, nParentGroupID);
			// The query returns up to two TALLY rows, which are summed; any nonzero total means
			// the child is in the parent's hierarchy.
			IOKDBResultSet rs = dbCsr.Open(2);

			// For example, TALLY values 0 and 1 sum to 1, which gives true. With only one row,
			// just its TALLY is used.
			int nCount = rs.GetRow(0).GetInt("TALLY");
			if (rs.GetNumRows() > 1)
				nCount += rs.GetRow(1).GetInt("TALLY");

			bool bResult = (nCount > 0);

			return bResult;

		}

        /// <summary>
        /// Short form: static membership only, with signature clearing and the last-modified update
        /// both on. AddUsers relies on this overload.
        /// </summary>
        public static bool InternalAddUser(InternalSession spInternalSession, int nUserID, int nGroupID, 
            IOKDBTransaction vTransContext, bool bModifyIntrinsicGroup)
		{
            return (InternalAddUser(spInternalSession, nUserID, nGroupID, vTransContext, bModifyIntrinsicGroup, false, true, true, true));
		}

        /// <summary>
        /// Links a user to a group, or sets the membership flags on an existing link. It returns
        /// whether any row changed.
        /// </summary>
        public static bool InternalAddUser(InternalSession spInternalSession, int nUserID, int nGroupID, 
            IOKDBTransaction vTransContext, bool bModifyIntrinsicGroup, bool bMembershipIsDynamic, bool bMembershipIsStatic,
            bool bClearUserGroupSignature, bool bUpdateLastModified)
        {
            // IDs 51 through 99 are intrinsic groups, and only callers passing
            // bModifyIntrinsicGroup may change their membership. This range does not include group
            // 1.
            if (!bModifyIntrinsicGroup && nGroupID >= 51 && nGroupID <= 99)
			    throw PTBase.ThrowExceptionStatic("PTUserGroup.InternalAddUser(): Cannot modify intrinsic group.", XPException.OK_PERMISSION_DENIED);

            // Without either kind of membership there is nothing to record, so nothing is written
            // and no caches or signatures are touched.
            if (!bMembershipIsDynamic && !bMembershipIsStatic)
                return false; 

			// Stays 0 when the insert fails and both flag updates fail or are skipped, so the
			// method then returns false and skips the last-modified update.
			int nRowsAffected = 0;

            {
                IOKDBCommand spCommand;

                string strQuery;

                try
                {
                    // Binds are group, user, then the dynamic and static flags as 1 or 0.
                    strQuery = UsersPkgSQL.GetQuery("INSERT_USER_INTO_GROUP");
                    spCommand = spInternalSession.CreateCommand(strQuery);

                    // The insert takes the group first. The flag updates below take the user
                    // before the group.
                    spCommand.SetInt(0, nGroupID);
                    spCommand.SetInt(1, nUserID);
                    spCommand.SetInt(2, bMembershipIsDynamic?1:0);
                    spCommand.SetInt(3, bMembershipIsStatic?1:0);

                    nRowsAffected = spCommand.Execute(vTransContext);

                    // The assertion accepts one or two rows from the insert.
                    OpenCode.Assert(nRowsAffected == 1 || nRowsAffected == 2);
                    logger.Info("PTUserGroup.InternalAddUser(): added user {0} to group {1}", nUserID, nGroupID);
                }
                catch (OKSQLException)
                {
                    // the link already exists, so update its membership attributes instead.
                    for (int slot = 0; slot < 2; slot++ )
                    {
                        strQuery = null;

                        // For example, dynamic true and static false runs only the dynamic update
                        // in slot 0 and skips slot 1.
                        if (slot == 0 && bMembershipIsDynamic)
                            strQuery = UsersPkgSQL.GetQuery("UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE");
                        if (slot == 1 && bMembershipIsStatic)
                            strQuery = UsersPkgSQL.GetQuery("UPDATE_USER_STATIC_MEMBERSHIP_ATTRIBUTE");

                        if (strQuery == null)
                            continue;

                        try
                        {
                            spCommand = spInternalSession.CreateCommand(strQuery);

                            // Both flag updates set their flag to 1 only. This method never clears
                            // a flag.
                            spCommand.SetInt( 0, 1 ); // TRUE
                            spCommand.SetInt( 1, nUserID) ;
                            spCommand.SetInt( 2, nGroupID ) ;

                            // A failing update is logged and the loop moves on to the next slot
                            // instead of throwing.
                            nRowsAffected = spCommand.Execute(vTransContext);

                            OpenCode.Assert(nRowsAffected == 1 || nRowsAffected == 2);

                             logger.Info("PTUserGroup.InternalAddUser(): added user {0} to group {1} as {2} member", 
                                 XPConvert.ToString(nUserID), XPConvert.ToString(nGroupID), slot == 0 ? "dynamic":"static");
                        }
                        catch (OKSQLException)
                        {
                             logger.Warn("PTUserGroup.InternalAddUser(): attempted to add user {0} to group {1} as {2} member and failed", 
                                 XPConvert.ToString(nUserID), XPConvert.ToString(nGroupID), slot == 0 ? "dynamic":"static");
                        }
                    }

                }
            }

            // Last-modified is updated only when a row changed and the caller asked for it.
            if (nRowsAffected > 0 && bUpdateLastModified)
            {
                UpdateLastModified(nGroupID, spInternalSession, vTransContext);
            }
            // The administrators cache, the property map flag and the signature clear below run
            // even when no row changed.
            PTUser.DirtyAdministratorsGroupCache();

			// The negated group ID marks this group's own entry in the property map as dirty. That
			// makes dynamic rules of other groups that refer to this group get reevaluated.
			SetPropertyIsDirty(spInternalSession, vTransContext,  -nGroupID);	// membership is now out-of-date due to the link change

            // user memberships changed. if a remote group, clear signature.
            if (bClearUserGroupSignature)
                ClearGroupSignature(spInternalSession, nGroupID, vTransContext);

			// A true result means the insert or at least one flag update affected a row.
			return (nRowsAffected > 0);
		}

        /// <summary>
        /// Links a child group under a parent group through a stored procedure, after the
        /// intrinsic-group and cycle checks. It returns whether the link was created.
        /// </summary>
        public static bool InternalAddGroup(InternalSession spInternalSession, int nChildGroupID, int nParentGroupID,
            IOKDBTransaction vTransContext, bool bModifyIntrinsicGroup, bool bClearUserGroupSignature, bool bUpdateLastModified)
		{
            // The guard applies to the parent only. Any group may be linked as a child.
            if (!bModifyIntrinsicGroup && nParentGroupID >= 51 && nParentGroupID <= 99)
				throw PTBase.ThrowExceptionStatic("PTUserGroup.InternalAddGroup(): Cannot modify intrinsic group.", XPException.OK_PERMISSION_DENIED);

			// The arguments are reversed here: this asks whether the proposed parent is already
			// below the proposed child. If it is, adding the link would close a cycle.
			bool bCircularHierarchy = IsGroupInGroupHierarchical(spInternalSession, 
                        nParentGroupID, 
                        nChildGroupID);
			if (bCircularHierarchy)
				throw PTBase.ThrowExceptionStatic("PTUserGroup.InternalAddGroup(): Modified group structure would create a circular group hierarchy.", XPException.INFONET_CIRCULAR_GROUP_HIERARCHY);

			bool bResult = false;
			{
				try
				{
                    // The four bind positions are two flag arguments, then child and parent.
                    IOKDBStoredProcedureCommand spCommand = spInternalSession.CreateStoredProcedureCommand(UsersPkgSQL.GetQuery("ADD_CHILD_GROUP_STORED_PROC"));

					// The add and the delete stored procedures take two leading flag arguments:
					// 0,0 for add and 1,1 for delete.
					spCommand.SetInt(0, 0);
					spCommand.SetInt(1, 0);
					spCommand.SetInt(2, nChildGroupID);
					spCommand.SetInt(3, nParentGroupID);
					spCommand.Execute(vTransContext);

					// bResult is set only after Execute returns, so a SQL error from an existing
					// link leaves it false.
					bResult = true;
					logger.Info("PTUserGroup::InternalAddGroup: added group {0} to group {1}", 
						nChildGroupID, nParentGroupID);
				}
				catch(OKSQLException)// Catches the case where we have an already existing relationship, and ignores it.
				{
				}
			}

			// A link that already existed does not update last-modified. The cache, map flag and
			// signature steps below still run.
			if (bResult && bUpdateLastModified)
				UpdateLastModified(nParentGroupID, spInternalSession, vTransContext);

		    // The administrators cache is dirtied for every group, not only the administrators
		    // group.
		    PTUser.DirtyAdministratorsGroupCache();

			//This group has additional users and needs to update its group / property map
            SetPropertyIsDirty(spInternalSession, vTransContext, -nParentGroupID);	// membership is now out-of-date due to the link change

            // user memberships changed. if a remote group, clear signature.
            if (bClearUserGroupSignature)
                ClearGroupSignature(spInternalSession, nParentGroupID, vTransContext);

			// The callers shown here ignore this result. For InternalCloneSubGroups and
			// InternalCloneParentGroups, that means their counts include links that already
			// existed.
			return bResult;
		}

        /// <summary>
        /// Stamps a group with the current time and the session's user ID. SQL errors are logged
        /// and not rethrown, so a timestamp failure does not reach the membership callers.
        /// </summary>
        public static void UpdateLastModified(int nGroupID, InternalSession spInternalSession, IOKDBTransaction vTransContext)
        {
            try
            {
                string strQuery = UsersPkgSQL.GetQuery("UPDATE_LAST_MODIFIED_USERGROUP");
                IOKDBCommand spCsr = spInternalSession.CreateCommand(strQuery);

                // Binds are time, acting user and group ID, in that order.
                spCsr.SetDate(0, new XPDateTime());
                spCsr.SetInt(1, spInternalSession.GetSessionInfo().GetCurrentUserID());
                spCsr.SetInt(2, nGroupID);

                // Zero rows, which happens for example with an unknown group ID, is not logged and
                // is not an error.
                int nRowsAffected = spCsr.Execute(vTransContext);

                if (nRowsAffected > 0)
                {
                    logger.Info("PTUserGroup::UpdateLastModified: updated last modified timestamp for group {0}", nGroupID);
                }
            }
            catch (OKSQLException sqlException)
            {
                // Only OKSQLException is caught here. Other exception types reach the caller.
                logger.Warn(sqlException, "PTUserGroup::UpdateLastModified: user {0} failed to update last modified timstamp for group {1}", 
                    XPConvert.ToString(spInternalSession.GetSessionInfo().GetCurrentUserID()),
                    XPConvert.ToString(nGroupID));
            }
        
        }
		//Intrinsic is a param for table access controls.
        public static bool InternalRemoveUser(InternalSession spInternalSession, int nUserID, int nGroupID, 
            IOKDBTransaction vTransContext, bool bModifyIntrinsicGroup, bool bClearUserGroupSignature, bool bUpdateLastModified)
		{
			// The intrinsic-group guard comes first, before the rule that protects user 1 in the
			// system administrators group.
			if (!bModifyIntrinsicGroup && nGroupID >= 51 && nGroupID <= 99)
				throw PTBase.ThrowExceptionStatic("PTUserGroup.InternalRemoveUser(): Cannot modify intrinsic group.", XPException.OK_PERMISSION_DENIED);

            // User 1 can never be removed from the administrators group unless the intrinsic
            // override is set.
            if (!bModifyIntrinsicGroup && 1 == nUserID && PT_INTRINSICS.PT_USERGROUP_SYSADMINS == nGroupID)
                throw PTBase.ThrowExceptionStatic("PTUserGroup.InternalRemoveUser(): Removing Administrator from the System Administrators group is not allowed.", XPException.OK_PERMISSION_DENIED);

			// The delete binds the group first, then the user.
			string strQuery = UsersPkgSQL.GetQuery("REMOVE_USER_FROM_GROUP");
			IOKDBCommand spCommand = spInternalSession.CreateCommand(strQuery);
			spCommand.SetInt(0, nGroupID);
			spCommand.SetInt(1, nUserID);
			int retVal = spCommand.Execute(vTransContext);

			// Last-modified is updated only when a link was actually deleted.
			if (retVal > 0)
			{
				logger.Info("PTUserGroup.InternalRemoveUser(): Removed user {0} from group {1}", nUserID, nGroupID);

				if (bUpdateLastModified)
				{
					UpdateLastModified(nGroupID, spInternalSession, vTransContext);
				}
			}
			// These follow-up steps run even when no row was deleted.
			PTUser.DirtyAdministratorsGroupCache();

			//This group now have less users and need to update its group/property map
            SetPropertyIsDirty(spInternalSession, vTransContext, -nGroupID);

            // user memberships changed. if a remote group, clear signature.
            if (bClearUserGroupSignature)
                ClearGroupSignature(spInternalSession, nGroupID, vTransContext);

            // Returns whether at least one link was removed.
            return (retVal > 0);
		}

        /// <summary>
        /// Links a group to itself with the group ID in both positions. No cache, property-map or
        /// signature step is run.
        /// </summary>
        public static bool InternalAddSelfLink(InternalSession spInternalSession, int nGroupID, IOKDBTransaction vTransContext)
        {
            // not updating last modified via this activity, as it just inserts a link necessary for consistency.
		    string strQuery = UsersPkgSQL.GetQuery("INSERT_GROUP_SELF_LINK");
		    IOKDBCommand spCommand = spInternalSession.CreateCommand(strQuery);
		    // The same group ID fills both bind positions, as the first and second member of the
		    // self link.
		    spCommand.SetInt(0, nGroupID);
		    spCommand.SetInt(1, nGroupID);
		    int retVal = spCommand.Execute(vTransContext);

		    return (retVal > 0);
        }

        /// <summary>
        /// Removes a user from all groups and returns the number of links deleted. The
        /// administrators cache is dirtied, but unlike the single-group helpers no property-map
        /// flag is set.
        /// </summary>
        public static int InternalRemoveUserFromAllGroups( InternalSession spInternalSession, int nUserID, IOKDBTransaction vTransContext)
		{
            // even if this user isn't a direct part of a remote group it may come indirectly... clear right sigs for all 
            // of them, update last mod - required for remote groups, good for update selection for all.
            string strQuery = UsersPkgSQL.GetQuery("CLEAR_USERGROUP_SIGNATURE_FOR_USER");
            // The signature clear and the timestamp update are keyed by the user ID and run before
            // the delete.
            IOKDBCommand spCommand = spInternalSession.CreateCommand(strQuery);
            spCommand.SetInt(0, nUserID);
            int retVal = spCommand.Execute(vTransContext);
            logger.Info("PTUserGroup.InternalRemoveUserFromAllGroups: Cleared {0} groups signatures prior to deleting user {1}.", 
                    retVal, nUserID);

            strQuery = UsersPkgSQL.GetQuery("UPDATE_LAST_MODIFIED_ALL_USERGROUPS_FOR_USER");
            spCommand = spInternalSession.CreateCommand(strQuery);
            spCommand.SetDate(0, new XPDateTime());
            spCommand.SetInt(1, spInternalSession.GetSessionInfo().GetCurrentUserID());
            spCommand.SetInt(2, nUserID);
            retVal = spCommand.Execute(vTransContext);
            logger.Info("PTUserGroup.InternalRemoveUserFromAllGroups: Updated {0} groups timestamps prior to deleting user {1}.", 
                    retVal, nUserID);

            // now delete
			strQuery = UsersPkgSQL.GetQuery("REMOVE_USER_FROM_ALL_GROUPS");
			// The returned count comes from this delete alone, not from the two preparatory
			// commands.
			spCommand = spInternalSession.CreateCommand(strQuery);
			spCommand.SetInt(0, nUserID);
			retVal = spCommand.Execute(vTransContext);

			logger.Info("PTUserGroup.InternalRemoveUserFromAllGroups: Removed {0} groups from user {1}.", retVal, nUserID);

			PTUser.DirtyAdministratorsGroupCache();

			// The count can be zero when the user had no links, which is not an error.
			return retVal;
		}

        /// <summary>
        /// Returns the group's name, or an empty string when no row matches. Audit messages for an
        /// unknown ID therefore show an empty group name.
        /// </summary>
        public static string GetGroupNameFromGroupID(InternalSession spIS, int nGroupID)
        {
            string strQuery = UsersPkgSQL.GetQuery("GET_GROUPNAME_FROM_GROUPID");

			IOKDBCursor spCsr = spIS.CreateCursor(strQuery);

			spCsr.SetInt(0, nGroupID);
			IOKDBResultSet spRsltSet = spCsr.Open(1);

			// The empty default is what callers get when the result set is empty.
			string strGroupName = "";

			// Only the first row is read, because the cursor was opened for one row.
			if (!spRsltSet.IsEmpty())
			{
				IOKDBRow spRow = spRsltSet.GetRow(0);
				strGroupName = spRow.GetString("Name");
			}
            return strGroupName;
        }
        //Intrinsic is a param for table access controls.
        public static void InternalRemoveGroup(InternalSession spInternalSession, int nChildGroupID, int nParentGroupID, 
            IOKDBTransaction vTransContext, bool bModifyIntrinsicGroup, bool bClearUserGroupSignature, bool bUpdateLastModified)
		{
            // Only the parent is guarded. Removing a built-in group as a child of another group is
            // allowed.
            if (!bModifyIntrinsicGroup && nParentGroupID >= 51 && nParentGroupID <= 99)
                throw PTBase.ThrowExceptionStatic("PTUserGroup.InternalRemoveGroup(): Cannot modify intrinsic group.", XPException.OK_PERMISSION_DENIED);

			// The delete procedure takes flag arguments 1 and 1, then child and parent.
			string strQuery = UsersPkgSQL.GetQuery("DELETE_CHILD_GROUP_STORED_PROC");

			IOKDBStoredProcedureCommand spCommand = spInternalSession.CreateStoredProcedureCommand(strQuery);
			spCommand.SetInt(0, 1);
			spCommand.SetInt(1, 1);
			spCommand.SetInt(2, nChildGroupID);
			spCommand.SetInt(3, nParentGroupID);
			spCommand.Execute(vTransContext);

			logger.Info("PTUserGroup.InternalRemoveGroup(): removed child group {0} from group {1}", nChildGroupID, nParentGroupID);

			// The row count of the procedure is not read, so last-modified is updated whenever the
			// caller asks, even if no link existed.
			if (bUpdateLastModified)
			{
				UpdateLastModified(nParentGroupID, spInternalSession, vTransContext);
			}

		    PTUser.DirtyAdministratorsGroupCache();

			//This group now have less groups and therefore users and need to update its group/property map
            SetPropertyIsDirty(spInternalSession, vTransContext, -nParentGroupID);

            // user memberships changed. if a remote group, clear signature.
            if (bClearUserGroupSignature)
                ClearGroupSignature(spInternalSession, nParentGroupID, vTransContext);
        }

        /// <summary>
        /// Keeps dynamic memberships and deletes static ones. RemoveAllUsers uses this overload.
        /// </summary>
        public static int InternalRemoveAllUsers(InternalSession spInternalSession, int nGroupID, 
            IOKDBTransaction vTransContext, bool bModifyIntrinsicGroup, bool bClearUserGroupSignature, bool bUpdateLastModified)
        {
            // The fifth and sixth arguments passed on are dynamic false and static true.
            return InternalRemoveAllUsers(spInternalSession, nGroupID, vTransContext, bModifyIntrinsicGroup,
                false, true, bClearUserGroupSignature, bUpdateLastModified);
        }

        /// <summary>
        /// Clears the chosen membership kinds for a group, then deletes links with no flag left. It
        /// returns how many user links were deleted.
        /// </summary>
        public static int InternalRemoveAllUsers(InternalSession spInternalSession, int nGroupID, 
            IOKDBTransaction vTransContext, bool bModifyIntrinsicGroup, 
            bool bDeleteDynamicMemberships, bool bDeleteStaticMemberships,
            bool bClearUserGroupSignature, bool bUpdateLastModified)
		{

			// With the override off, groups 51 to 99 are refused before anything is deleted.
			if (!bModifyIntrinsicGroup && nGroupID >= 51 && nGroupID <= 99)
				throw PTBase.ThrowExceptionStatic("PTUserGroup.InternalRemoveAllUsers(): Cannot modify intrinsic group.", XPException.OK_PERMISSION_DENIED);

            // remove dynamic memberships...
            string strQuery = null;
            IOKDBCommand spCommand = null;

            // The dynamic step skips the last-modified update on its own. Only the final delete
            // decides whether last-modified changes.
            if (bDeleteDynamicMemberships)
            {
                //note - no update last modified, as this just shows the group was dirty from property criteria.
                strQuery = UsersPkgSQL.GetQuery("REMOVE_DYNAMIC_USERS_FROM_GROUP");
                spCommand = spInternalSession.CreateCommand(strQuery);
                spCommand.SetInt(0, nGroupID);
                // These commands run in vTransContext, so they are part of the caller's
                // transaction when one is passed in.
                int nRows = spCommand.Execute(vTransContext);
                logger.Info("PTUserGroup::InternalRemoveAllUsers(): removed {0} dynamic user link(s) from group {1}", nRows, nGroupID);
            }

            // remove static memberships...
            if (bDeleteStaticMemberships)
            {
                // For group 1 without the override, an extra clause keeping the system
                // administrator user is appended to the query text. The user ID is added as text,
                // not as a bind.
                strQuery = UsersPkgSQL.GetQuery("REMOVE_STATIC_USERS_FROM_GROUP");
                // the administrator is preserved in the admin group.
                if ((!bModifyIntrinsicGroup) && (1 == nGroupID)) //admin group
                    strQuery += " AND UserID <> " + PT_INTRINSICS.PT_USER_SYSADMIN;

                // The group ID is the only bind, whether or not the extra clause was appended.
                spCommand = spInternalSession.CreateCommand(strQuery);
                spCommand.SetInt(0, nGroupID);
                int nRows = spCommand.Execute(vTransContext);
                logger.Info("PTUserGroup::InternalRemoveAllUsers(): removed {0} static user link(s) from group {1}", nRows, nGroupID);
            }

			{
				// The two deletes above clear the membership flags. This deletes the rows that
				// have no flag left, and its count is the number of users actually removed.
				strQuery = UsersPkgSQL.GetQuery("REMOVE_ALL_USERS_FROM_GROUP");
				spCommand = spInternalSession.CreateCommand(strQuery);
				spCommand.SetInt(0, nGroupID);
				// For example, a group with one dynamic-only user and one static-only user,
				// cleared with static only, loses the static user. The returned count is 1.
				int retVal = spCommand.Execute(vTransContext);

				logger.Info("PTUserGroup::InternalRemoveAllUsers(): removed {0} total user(s) from group {1}", retVal, nGroupID);

                // Last-modified changes only when at least one user was deleted.
                if (retVal > 0 && bUpdateLastModified) // any remove (dynamic or static) will have caused a membership change.
                    UpdateLastModified(nGroupID, spInternalSession, vTransContext);

                PTUser.DirtyAdministratorsGroupCache();

                //This group now have less users and need to update its group/property map
                SetPropertyIsDirty(spInternalSession, vTransContext, -nGroupID);

                // user memberships changed. if a remote group, clear signature.
                if (bClearUserGroupSignature)
                    ClearGroupSignature(spInternalSession, nGroupID, vTransContext);

 				return retVal;
			}
		}

		//This function clones all the users in group1 to group2.  It returns the number of users cloned.
        public static int InternalCloneGroupUsers(InternalSession spInternalSession, int nGroupID, int nCloneGroupID,
            IOKDBTransaction vTransContext)
		{
			// The target group ID is substituted into the query text, while the source group is
			// the only bind.
			string[] sa = new string[1];
			sa[0] = XPConvert.ToString(nCloneGroupID);
			string strQuery = UsersPkgSQL.GetQuery("COPY_GROUP_USERS", sa);

			IOKDBCommand spCommand = spInternalSession.CreateCommand(strQuery);

			spCommand.SetInt(0, nGroupID);

			// Returns the number of rows the copy wrote. No cache, property-map or timestamp step
			// is run.
			return  spCommand.Execute(vTransContext);
		}

		//Clone all the Child Groups (resets ordering)
        public static int InternalCloneSubGroups(InternalSession spInternalSession, int nGroupID, int nCloneGroupID, 
            IOKDBTransaction vTransContext)
		{
			// Each child of the source is linked under the clone with override and signature clear
			// on and last-modified off. The cycle check still applies to each link.
			IPTQueryResult pqrChildGroups = InternalQueryDirectChildGroups(spInternalSession, nGroupID, vTransContext);
			int nCnt = pqrChildGroups.RowCount();
			for (int nIndex = 0; nIndex < nCnt; nIndex++)
			{
				int nChildGroupID = pqrChildGroups.ItemAsInt(nIndex, 1);
				InternalAddGroup(spInternalSession, nChildGroupID, nCloneGroupID, vTransContext, true, true, false);
			}

			// The count is the number of children read from the source, whether or not each link
			// was new.
			return nCnt;
		}

		//Clone all the Parents Groups (resets ordering)
        public static int InternalCloneParentGroups(InternalSession spInternalSession, int nGroupID, int nCloneGroupID,
            IOKDBTransaction vTransContext)
		{
			// Here pqrChildGroups holds the source's parent groups, and the clone is linked under
			// each one.
			IPTQueryResult pqrChildGroups = InternalQueryDirectParentGroups(spInternalSession, nGroupID, vTransContext);
			int nCnt = pqrChildGroups.RowCount();
			for (int nIndex = 0; nIndex < nCnt; nIndex++)
			{
				int nChildGroupID = pqrChildGroups.ItemAsInt(nIndex, 1);
				// The clone is the child in this call, so any intrinsic-group guard would apply to
				// the parent, but the override is on.
				InternalAddGroup(spInternalSession, nCloneGroupID, nChildGroupID, vTransContext, true, true, false);
			}

			return nCnt;
		}

		//Clone all the activity rights 
        public static int InternalCloneActivityRights(InternalSession spInternalSession, int nGroupID, int nCloneGroupID)
		{
			// The clone's ID is substituted into the query text, and the source group ID is bound.
			object[] sa = new object[1];
			sa[0] = nCloneGroupID;
			string strQuery = UsersPkgSQL.GetQuery("CLONE_GROUP_ACTIVITY_RIGHTS", sa);
			IOKDBCommand spCommand = spInternalSession.CreateCommand(strQuery);
			spCommand.SetInt(0, nGroupID);
			// Execute is called with no transaction argument, unlike the other clone helpers.
			return spCommand.Execute();
		}

		//Querys only direct children groups
        private static IPTQueryResult InternalQueryDirectChildGroups(InternalSession spInternalSession, int nGroupID,
            IOKDBTransaction vTransContext)
		{
			// Returns the direct children of a group with four columns. The transaction parameter
			// is accepted but not passed to the cursor.
			string strQuery = UsersPkgSQL.GetQuery("SELECT_DIRECT_CHILD_GROUPS");

			IOKDBCursor spCsr = spInternalSession.CreateCursor(strQuery);

			spCsr.SetInt(0, nGroupID);

			IOKDBResultSet spRslts = spCsr.Open(-1);

			object[][] arrValues = Global.InvertToPortalResultSet(spRslts);
			// The fourth column, unique name, is present here but not in the parent-group results.
			int[] arrPropIDs = new int[] { PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_DESCRIPTION, PT_PROPIDS.PT_PROPID_USER_UNIQUENAME};

			// The LocalizeColumnInArray arguments are the property, object ID, class ID and
			// language columns.
			PTLocalizedStrings.LocalizeColumnInArray(arrValues, 2/*nPropertyID*/, 0/*nObjectIDColumn*/, 2/*nObjectClassIDColumn*/, 1/*nLanguageIDColumn*/, spInternalSession);

			IPTQueryResult pqrSubGroups = new PTQueryResult(arrPropIDs, arrValues);

			return pqrSubGroups;
		}

		//Querys only direct Parent groups
        private static IPTQueryResult InternalQueryDirectParentGroups(InternalSession spIS, int nGroupID, 
            IOKDBTransaction vTransContext)
		{
			// Returns the direct parents of a group. Like the child helper, the cursor is opened
			// without the transaction.
			string strQuery = UsersPkgSQL.GetQuery("SELECT_DIRECT_PARENT_GROUPS_FOR_GROUP");

			IOKDBCursor spCsr = spIS.CreateCursor(strQuery);

			spCsr.SetInt(0, nGroupID);

			IOKDBResultSet spRslts = spCsr.Open(-1);

			// The inverted array is localized in place before it is wrapped.
			object[][] arrValues = Global.InvertToPortalResultSet(spRslts);

			int[] arrPropIDs = new int[] { PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_DESCRIPTION };
			// Same localization arguments as the child helper, with no extra target column.
			PTLocalizedStrings.LocalizeColumnInArray(arrValues, 2/*nPropertyID*/, 0/*nObjectIDColumn*/, 2/*nObjectClassIDColumn*/, 1/*nLanguageIDColumn*/, spIS);

            //Not filtered result set : all parent groups are displayed
            IPTQueryResult pqrSubGroups = new PTQueryResult(arrPropIDs, 16, arrValues, true );

			return pqrSubGroups;
		}

        /// <summary>
        /// Convenience form with no row cap and no skipped rows.
        /// </summary>
        public IPTQueryResult QueryUsers(bool bIncludeDynamicMembers, bool bIncludeStaticMembers)
        {
            return QueryUsers(bIncludeDynamicMembers, bIncludeStaticMembers, -1, 0);
        }

        /// <summary>
        /// Lists members of the requested kinds, with optional paging. It rejects an unsaved group.
        /// </summary>
        public IPTQueryResult QueryUsers(bool bIncludeDynamicMembers, bool bIncludeStaticMembers,
            int nMaxRows, int nRowsToSkip)
		{
			try
			{
				CheckSessionAvailable();

				IPTServerContext spSC = ((IPTServerContext)(this));

				int nGroupID = spSC.GetObjectID();

				// The lock-state check comes before the empty-result shortcut, so an unsaved group
				// throws even when both flags are false.
				if (spSC.GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
				{
					ThrowException("Cannot query users list until user group is stored.", XPException.OK_PERMISSION_DENIED);
				}


				// Six columns. PreviewDynamicMembershipRule uses the same list, so preview rows
				// and member rows line up.
				int[] arrPropIDs = new int[] { 
					PT_PROPIDS.PT_PROPID_OBJECTID, 
					PT_PROPIDS.PT_PROPID_NAME,
                    PT_PROPIDS.PT_PROPID_USER_LOGINNAME,
					PT_PROPIDS.PT_PROPID_DESCRIPTION,
					PT_PROPIDS.PT_PROPID_USER_UNIQUENAME,
					PT_PROPIDS.PT_PROPID_USER_SIMPLENAME};			

				// Both flags false gives a result built from a null value array, with no database
				// call.
				if (!bIncludeDynamicMembers && !bIncludeStaticMembers)
				{
					// Asking for neither kind of member returns an empty result without running a
					// query.
					IPTQueryResult pqrEmpty = new PTQueryResult(arrPropIDs, (object[][])null);
					return pqrEmpty;
				}
				
				IOKDBCursor dbCsr = null;
				string strQuery = null;					
				InternalSession spInternalSession = GetInternalSession();					

				// Asking for both kinds uses the untyped query with the group ID as its only bind.
				if (bIncludeDynamicMembers && bIncludeStaticMembers)
				{
					strQuery = UsersPkgSQL.GetQuery("SELECT_GROUP_MEMBERS" );
					dbCsr = spInternalSession.CreateCursor(strQuery);
					dbCsr.SetInt(0, nGroupID);		
				}
				else
				{
					// The typed query gets its column name through ReplaceTokens and then takes
					// two binds.
					strQuery = UsersPkgSQL.GetQuery("SELECT_GROUP_MEMBERS_WITH_TYPE");

					// The query has a placeholder token that is replaced with the flag column to
					// filter on. It is compared with bind 1 (true).
					if (bIncludeDynamicMembers)
						strQuery = Global.ReplaceTokens(strQuery, "b.ISDYNAMIC");
					else
						strQuery = Global.ReplaceTokens(strQuery, "b.ISSTATIC");

					dbCsr = spInternalSession.CreateCursor(strQuery);	

					// Bind 0 is the group and bind 1 is the flag value.
					dbCsr.SetInt(0, nGroupID);		
					// 1 means true, so the chosen flag column must equal it.
					dbCsr.SetInt(1, 1);	/* TRUE ->> compare to be equal.  FALSE (i.e. zero) -> Compare to be not equal. */
				}
				
				IOKDBResultSet spRslts = null;
				
				// With -1, nRowsToSkip is ignored. For example, QueryUsers(false, true, -1, 50)
				// returns all static members.
				if (nMaxRows == -1)
				{
					spRslts = dbCsr.Open(-1);
				}
				else
				{
					// Any other value pages the result. nMaxRows and nRowsToSkip are not
					// range-checked in this method.
					spRslts = dbCsr.Open(nMaxRows, nRowsToSkip);
				}				

                object[][] arrValues = Global.InvertToPortalResultSet(spRslts);
				// These are column positions in the result rows that tell the localizer where to
				// find and write the display name.
				PTLocalizedStrings.LocalizeColumnInArray(arrValues,
					1,
					0, 3, 1,
					2,
					spInternalSession);
				// The column IDs come from the fixed list above, not from a mask.
				IPTQueryResult pqrResults = new PTQueryResult(arrPropIDs, arrValues);
			
				return pqrResults;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, 
					"PTUserGroup.QueryUsers",
					"bIncludeDynamicMembers", XPConvert.ToString(bIncludeDynamicMembers),
					"bIncludeStaticMembers", XPConvert.ToString(bIncludeStaticMembers));
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
         }

        /// <summary>
        /// Counts members of the requested kinds. Both flags false returns 0 after the lock-state
        /// check.
        /// </summary>
        public int QueryUsersCount(bool bIncludeDynamicMembers, bool bIncludeStaticMembers )
		{
			try
			{
				CheckSessionAvailable();

				IPTServerContext spSC = ((IPTServerContext)(this));

				int nGroupID = spSC.GetObjectID();

				if (spSC.GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
				{
					ThrowException("PTUserGroup.QueryUsersCount(): Cannot query users list until user group is stored.", XPException.OK_PERMISSION_DENIED);
				}

				// An unsaved group still throws above before this shortcut is reached.
				if (!bIncludeDynamicMembers && !bIncludeStaticMembers)
                    return 0;

				InternalSession spInternalSession = GetInternalSession();

				string strQuery = null;
				IOKDBCursor dbCsr = null;

				// Both kinds use the untyped count query with a single group bind.
				if (bIncludeDynamicMembers && bIncludeStaticMembers)
				{
					strQuery = UsersPkgSQL.GetQuery("QUERY_COUNT_OF_USERS_IN_GROUP" );
					dbCsr = spInternalSession.CreateCursor(strQuery);
					dbCsr.SetInt(0, nGroupID);					
				}
				else
				{
					// This token omits the table prefix that QueryUsers uses, because it is a
					// different query text.
					strQuery = UsersPkgSQL.GetQuery("QUERY_COUNT_OF_USERS_IN_GROUP_WITH_TYPE" );

					if (bIncludeDynamicMembers)
						strQuery = Global.ReplaceTokens(strQuery, "ISDYNAMIC");
					else
						strQuery = Global.ReplaceTokens(strQuery, "ISSTATIC");

					dbCsr = spInternalSession.CreateCursor(strQuery);	

					dbCsr.SetInt(0, nGroupID);	
                    // The second bind is the flag value 1.
                    dbCsr.SetInt(1, 1);	// TRUE, compare equal.  FALSE would compare !equals
                }
				
				// One row is requested, and its TALLY column is returned.
				IOKDBResultSet spRslts = dbCsr.Open(1);
					
                return spRslts.GetRow(0).GetInt("TALLY");
			}
			catch (Exception ex)
			{
				String strError = Global.DescribeFuncForError(ex, 
					"PTUserGroup.QueryUsersCount",
					"bIncludeDynamicMembers", XPConvert.ToString(bIncludeDynamicMembers),
					"bIncludeStaticMembers", XPConvert.ToString(bIncludeStaticMembers));
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

        /// <summary>
        /// Replaces the rule in memory only. Members change when UpdateDynamicMembers runs, and the
        /// rule is stored by the next Serialize. Null removes the rule.
        /// </summary>
        public void SetDynamicMembershipRule(IPTFilter pRules)
        {
            try
            {
                // Remote groups are refused before anything is changed.
                AssertGroupIsNotRemote();
                
                // The filter is kept by reference, so later changes made through pRules also reach
                // this group.
                m_filterDynamicMembershipRules = pRules;
                SetDirty(true);
            }
            catch (Exception ex)
            {
                String strError = Global.DescribeFuncForError(ex,
                    "PTUserGroup.SetDynamicMembershipRule",
                    "pRules", pRules);
                logger.Warn(ex, strError);
                throw XPException.GetInstance(strError, ex);
            }
        }

		/// <summary>
		/// Returns the current rule, which is null when none is set.
		/// </summary>
		public IPTFilter GetDynamicMembershipRule()
		{
			try
			{
				return m_filterDynamicMembershipRules;
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.GetDynamicMembershipRule");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}


		/// <summary>
		/// Recomputes dynamic members from the current rule under the object lock. An empty rule
		/// drops all dynamic members instead.
		/// </summary>
		public void UpdateDynamicMembers()
		{
			try
			{
                // The remote check comes before the session and lock checks.
                AssertGroupIsNotRemote();

				CheckSessionAvailable();

              	IPTServerContext spSC = ((IPTServerContext)(this));

				// The stored-group and admin-access checks match the other membership methods.
				if (((IPTServerContext)this).GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED)
					ThrowException("PTUserGroup.UpdateDynamicMembers(): Cannot update dynamic members until user group is stored.", XPException.OK_PERMISSION_DENIED);

				if (((IPTServerContext)this).GetAccessLevel() < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN)
					ThrowException("PTUserGroup.UpdateDynamicMembers(): Current user does not have permission to remove users.", XPException.OK_PERMISSION_DENIED);

				// The object lock is held for the whole recompute and is released in finally, even
				// after a failure.
				if (!(spSC.LockObject()))
					ThrowException("PTUserGroup.UpdateDynamicMembers(): this object is currently locked by another user.", XPException.OK_OBJECT_LOCKED);

				// The inner try makes sure the object lock taken above is released in finally.
				try
				{
					// The parser is built with the current rule and false as its last argument.
					PTUserGroupDynamicRuleParser dynamicRuleParser = new PTUserGroupDynamicRuleParser(GetInternalSession(), m_filterDynamicMembershipRules, false);

					// An empty rule removes all dynamic members, stamps the group and deletes its
					// property-map entries.
					if (dynamicRuleParser.IsFilterEmpty())
					{
						// With an empty rule, all dynamic members are dropped and the property-map
						// entries are deleted, since no property affects membership any more.
						RemoveAllDynamicUsers();
						// RemoveAllDynamicUsers logs SQL errors without rethrowing, so these two
						// steps run even after such a failure.
						UpdateLastModified(GetObjectID(), GetInternalSession(), null);
						
						// no rules anymore, so no group membership depends on any property
						RemoveGroupToPropertyMappings(GetInternalSession(), ((IPTServerContext)this).GetObjectID(), null);
					}
					else
					{
						// A non-empty rule runs the full nine-step recompute in one transaction.
						InternalUpdateDynamicMembers(dynamicRuleParser);
					}
				}
				catch (XPException xpEx)
				{
                    // XPExceptions from either branch are rethrown with the group ID and the
                    // original message, and the outer catch describes them again.
                    string strError = Global.ReplaceTokens("PTUserGroup.UpdateDynamicMembers(): Caught exception updating membershsip for group {0}.  Exception: {1}", (int)GetObjectID(), xpEx.GetMessage());

					ThrowException( xpEx, strError, XPException.OK_ERROR);
				}
				finally
				{
					try
					{
						// Unlock errors are logged and not rethrown, so the original exception, if
						// any, is what reaches the caller.
						spSC.UnlockObject();
					}
					catch(XPException xpEx)
					{
						logger.Error("PTUserGroup.InternalUpdateDynamicMembers(): Caught exception unlocking group {0}.  Exception: {1}", GetObjectID(), xpEx.GetMessage());
					}
				}
			}
			catch (Exception ex)
			{
                String strError = Global.DescribeFuncForError(ex, "PTUserGroup.UpdateDynamicMembers");
				logger.Warn(ex, strError);
				throw XPException.GetInstance(strError, ex);
			}
		}

		/// <summary>
		/// Clears the dynamic flag on every link of this group and deletes links left with no flag,
		/// in one transaction.
		/// </summary>
		private void RemoveAllDynamicUsers()
		{
			// Called from UpdateDynamicMembers, which will have already locked the group.

			lock (GetSynchronizeLock() /* #6975 */)
            {
                // The object ID is read through the server-context interface, the same way as in
                // UpdateDynamicMembers.
                IPTServerContext spSC = ((IPTServerContext)(this));
                int nGroupID = spSC.GetObjectID();

                IOKDBTransaction dbTrans = null;

                try
                {
                    InternalSession spSession = GetInternalSession();
					
                    // The transaction is opened before the lock-state check.
                    dbTrans = spSession.BeginTrans();

                    // The caller, UpdateDynamicMembers, must already hold the object lock. Any
                    // other lock state is rejected before anything is deleted.
                    if (spSC.GetLockState() != PT_LOCKSTATES.PT_LOCKED)
                        throw ThrowException("PTUserGroup.RemoveAllDynamicUsers can only be called after locking the user group.", XPException.OK_OBJECT_LOCKED);

					int nRowsUpdated = 0;
					// This is the same query the dynamic step of InternalRemoveAllUsers runs.
					string strQuery = UsersPkgSQL.GetQuery("REMOVE_DYNAMIC_USERS_FROM_GROUP");

					IOKDBCommand spCmd = GetInternalSession().CreateCommand(strQuery);
					spCmd.SetInt(0, nGroupID);
					// The count here is logged at debug level only.
					nRowsUpdated = spCmd.Execute(dbTrans);

					logger.Debug("PTUserGroup.RemoveAllDynamicUsers(): Removed {0} dynamic user links from group {1}.", nRowsUpdated, nGroupID);

					// After the dynamic flags are cleared, this deletes links that now have
					// neither flag set. Links that are also static survive.
					strQuery = UsersPkgSQL.GetQuery("REMOVE_ALL_USERS_FROM_GROUP");

					spCmd = GetInternalSession().CreateCommand(strQuery);
					spCmd.SetInt(0, nGroupID);
					nRowsUpdated = spCmd.Execute(dbTrans);

					logger.Debug("PTUserGroup.RemoveAllDynamicUsers(): Removed {0} stale user links from group {1}.", nRowsUpdated, nGroupID);

                    // Both deletes commit together.
                    GetInternalSession().CommitTrans(dbTrans);
                }
                catch (OKSQLException ex)
                {
                    // SQL errors are logged and the transaction is aborted, but the exception is
                    // not rethrown.
                    logger.Error("PTUserGroup.RemoveAllDynamicUsers(): Caught exception updating dynamic members of group {0}. Exception: {1}", nGroupID, ((XPException)ex).GetMessage());
                    logger.Error("PTUserGroup.RemoveAllDynamicUsers(): Rolling back transaction.");
                    try
                    {
                        if (dbTrans != null)
                            dbTrans.Abort();
					}
					catch (OKSQLException ex2)
					{
						logger.Error("PTUserGroup.RemoveAllDynamicUsers(): Caught exception rolling transaction back.  Exception: {0}", ((XPException)ex2).GetMessage());
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds dynamic membership from the parsed rule through nine steps in one transaction.
		/// On an XPException it aborts and rethrows.
		/// </summary>
		private void InternalUpdateDynamicMembers(PTUserGroupDynamicRuleParser pParser)
		{
			// Called from UpdateDynamicMembers, which will have already locked the group.

			lock (GetSynchronizeLock() /* #6975 */)
            {
			    IPTServerContext spSC = ((IPTServerContext)(this));
			    int nGroupID = spSC.GetObjectID();

			    IOKDBTransaction dbTrans = null;

			    try
			    {
				    // All nine steps commit together or are aborted together. For example, by the
				    // step comments, static user A, dynamic B and dynamic C with a rule matching C
				    // and D end as A static, C dynamic and D dynamic.
				    dbTrans = GetInternalSession().BeginTrans();

				    //1) clear temporary links table
						
				    ClearScratch(nGroupID, dbTrans);

				    //2) find users which match selection criteria

				    InsertMatchingUsersIntoScratch(pParser, nGroupID, dbTrans);

				    //3) find users which are group members but do not match the filter

				    UpdateNonMatchingUserLinks(nGroupID, dbTrans);

				    //4) find users who are no longer group members and do not match the filter
				
				    DeleteStaleUserLinks(nGroupID, dbTrans);

				    //5) Update all users who are already in the group to dynamic members of the group

				    UpdateMatchingUserLinks(nGroupID, dbTrans);

				    //6) insert group members who are new

				    InsertNewMatchingUserLinks(nGroupID, dbTrans);

				    //7) clear temporary links table

				    ClearScratch(nGroupID, dbTrans);

					// 8) Remove the dirty flag
					CleanupGroupPropMap(nGroupID, dbTrans);

					// 9) Update the lastmodified

					UpdateLastModified(nGroupID, GetInternalSession(), dbTrans);


            	    // The commit comes after the last-modified update, so the timestamp is part of
            	    // the same transaction.
            	    GetInternalSession().CommitTrans(dbTrans);

			    }
			    catch (XPException e)
			    {
                    // The message includes the group ID and is both logged and used for the
                    // rethrow.
                    string msg = Global.ReplaceTokens("PTUserGroup.InternalUpdateDynamicMembers(): Caught exception updating dynamic members of group {0}. Exception: {1}", 
                                                nGroupID, e.GetMessage());
				    logger.Error(msg);

                    logger.Error("PTUserGroup.InternalUpdateDynamicMembers(): Rolling back transaction.");
                    try
                    {
						if (dbTrans != null)
                            dbTrans.Abort();
                    }
                    catch (OKSQLException ex)
                    {
                        logger.Error("PTUserGroup.InternalUpdateDynamicMembers(): Caught exception rolling transaction back.  Exception: {0}", ((XPException)ex).GetMessage());
                    }
                    // Rethrown as OK_ERROR with the original exception attached.
                    ThrowException( e, msg, XPException.OK_ERROR);
                }
            }
        }

		/// <summary>
		/// Called at both ends of the recompute. The delete is bound to this group's ID, so scratch
		/// rows of other groups are untouched.
		/// </summary>
		private void ClearScratch(int nGroupID, IOKDBTransaction dbTrans)
		{
			string strQuery = UsersPkgSQL.GetQuery("DELETE_DYNAMIC_GROUP_TEMP_LINKS");
			IOKDBCommand spCmd = GetInternalSession().CreateCommand(strQuery);
			spCmd.SetInt(0, nGroupID);
			int nRowsUpdated = spCmd.Execute(dbTrans);
			logger.Debug("PTUserGroup.InternalUpdateDynamicMembers(): Removed {0} temporary dynamic links for group {1}.", nRowsUpdated, nGroupID);
		}

		/// <summary>
		/// The parser builds an insert for this group's ID, and its bind values come from the
		/// parser's select binds in order.
		/// </summary>
		private void InsertMatchingUsersIntoScratch(PTUserGroupDynamicRuleParser pParser, int nGroupID, IOKDBTransaction dbTrans)
		{
			// 2) find users which match selection criteria
			string strCommand = pParser.GetSQLInsertCommandAsString(nGroupID);
			// The command text comes from the parser, not from UsersPkgSQL.
			IOKDBCommand spCmd = GetInternalSession().CreateCommand(strCommand);

			// Types are mapped by PopulateDBCommandVarBinds, which skips unknown types instead of
			// throwing.
			PopulateDBCommandVarBinds(spCmd, pParser.GetSQLSelectQueryVarBinds());

            int nRowsAffected = spCmd.Execute(dbTrans);
			logger.Debug("PTUserGroup.InternalUpdateDynamicMembers(): Found {0} users matching dynamic membership filter for group {1}.", nRowsAffected, nGroupID);
		}

		/// <summary>
		/// The group ID is bound twice for this query.
		/// </summary>
		private void UpdateNonMatchingUserLinks(int nGroupID, IOKDBTransaction dbTrans)
		{
			string strQuery = UsersPkgSQL.GetQuery("REMOVE_DYNAMIC_USERS_FROM_GROUP_NOTIN_TEMP_LINKS");
			IOKDBCommand spCmd = GetInternalSession().CreateCommand(strQuery);
			spCmd.SetInt(0, nGroupID);
			// Both positions get the same group ID.
			spCmd.SetInt(1, nGroupID);
			int nRowsUpdated = spCmd.Execute(dbTrans);
            logger.Debug("PTUserGroup.InternalUpdateDynamicMembers(): Removed {0} users who no longer match the dynamic membership filter for group {1}.", nRowsUpdated, nGroupID);
		}

		/// <summary>
		/// Runs the same query as the final delete in InternalRemoveAllUsers.
		/// </summary>
		private void DeleteStaleUserLinks(int nGroupID, IOKDBTransaction dbTrans)
		{
			// This step must follow step 3, so that links whose dynamic flag was just cleared are
			// deleted.
			string strQuery = UsersPkgSQL.GetQuery("REMOVE_ALL_USERS_FROM_GROUP");
			IOKDBCommand spCmd = GetInternalSession().CreateCommand(strQuery);
			spCmd.SetInt(0, nGroupID);
			int nRowsUpdated = spCmd.Execute(dbTrans);
            logger.Debug("PTUserGroup.InternalUpdateDynamicMembers(): Deleted {0} stale users links for group {1}.", nRowsUpdated, nGroupID);
		}

		/// <summary>
		/// Runs before step 6, so existing links are updated before new ones are inserted.
		/// </summary>
		private void UpdateMatchingUserLinks(int nGroupID, IOKDBTransaction dbTrans)
		{
            string strQuery = UsersPkgSQL.GetQuery("UPDATE_USER_DYNAMIC_MEMBERSHIP_ATTRIBUTE_IN_TEMP_LINKS");
   			IOKDBCommand spCmd = GetInternalSession().CreateCommand(strQuery);
			spCmd.SetInt(0, nGroupID);
			spCmd.SetInt(1, nGroupID);
			int nRowsAffected = spCmd.Execute(dbTrans);
		    logger.Debug("PTUserGroup.InternalUpdateDynamicMembers(): Marked {0} existing user links to group {1} as dynamic.", nRowsAffected, nGroupID);
		}

		/// <summary>
		/// The group ID fills all three binds.
		/// </summary>
		private void InsertNewMatchingUserLinks(int nGroupID, IOKDBTransaction dbTrans)
		{
			string strQuery = UsersPkgSQL.GetQuery("INSERT_USER_INTO_GROUP_IN_TEMP_LINKS");
			IOKDBCommand spCmd = GetInternalSession().CreateCommand(strQuery);
			spCmd.SetInt(0, nGroupID);
			spCmd.SetInt(1, nGroupID);
			// Third and last binding of the same group ID.
			spCmd.SetInt(2, nGroupID);
			int nRowsUpdated = spCmd.Execute(dbTrans);
		    logger.Debug("PTUserGroup.InsertNewMatchingUserLinks(): Inserted {0} new user links to group {1} as dynamic.", nRowsUpdated, nGroupID);
		}

        /// <summary>
        /// Used by SetDynamicMembershipRule, UpdateDynamicMembers and PreviewDynamicMembershipRule,
        /// and throws OK_REMOTE_GROUP_MODIFY.
        /// </summary>
        private void AssertGroupIsNotRemote()
        {
            if (IsGroupRemote())
                throw ThrowException("This operation is not permitted for a remote group.", XPException.OK_REMOTE_GROUP_MODIFY);
        }

        /// <summary>
        /// Reads the source through GetAuthenticationSourceID, so the getter's logging wrapper
        /// applies.
        /// </summary>
        private bool IsGroupRemote()
        {
            // Any authentication source ID above 1 makes the group remote. The constructor's
            // default of 1 means a new group is local.
            return(GetAuthenticationSourceID() > 1);
        }

        // Clears the stored signature of a group whose memberships changed.
        public static void ClearGroupSignature(InternalSession spIS, int nGroupID, IOKDBTransaction transContext)
        {
            // When the setting is off, signatures are never cleared.
            if (!Global.PT_CLEAR_GROUP_SIGNATURE)
                return;

            // Runs in the given transaction, and a zero count is only logged.
            IOKDBCommand spCmd = spIS.CreateCommand(UsersPkgSQL.GetQuery("CLEAR_USERGROUP_SIGNATURE"));
            spCmd.SetInt(0, nGroupID);
            int nRowsUpdated = spCmd.Execute(transContext);

            if (nRowsUpdated > 0)
                logger.Info("PTUserGroup.ClearGroupSignature(): Cleared the signature of group {0}.", nGroupID);
            else
                logger.Info("PTUserGroup.ClearGroupSignature(): Attempted to clear the signature of group {0}.  No signature found.", nGroupID);
        }

        // After updating dynamic group members, the group-to-property map entries need to be cleared.
		private void CleanupGroupPropMap(int nGroupID, IOKDBTransaction dbTrans)
		{
			// Clears the dirty flag on every map entry of the group, the counterpart of
			// SetPropertyIsDirty.
			string strQuery = UsersPkgSQL.GetQuery("UPDATE_USERGROUP_PROPMAP_ENTRIES");
			IOKDBCommand spCmd = GetInternalSession().CreateCommand(strQuery);

			// Bind 0 is the flag value 0, bind 1 is the current time, and bind 2 is the group ID.
			spCmd.SetInt(0, 0);
			spCmd.SetDate(1, new XPDateTime());
			spCmd.SetInt(2, nGroupID);
			int nRowsAffected = spCmd.Execute(dbTrans);

		    logger.Debug("PTUserGroup.CleanupGroupPropMap(): Cleared {0} dirty group-to-property mapping flags for group {1}.", nRowsAffected, nGroupID);
		}

        /// <summary>
        /// Binds each element by position. For example, ["x", 5L, null] becomes SetString(0),
        /// SetInt(1, 5) and SetNull(2, -1).
        /// </summary>
        private void PopulateDBCommandVarBinds(IOKDBCommand dbCommand, XPArrayList alVarBinds)
        {
            int i = 0;
            // The position follows enumeration order, which must match the order of the parser's
            // placeholders.
            IXPEnumerator iter = alVarBinds.GetEnumerator();
            while (iter.MoveNext())
            {
                object element = iter.GetCurrent();
                // A null element gets a null bind instead of being skipped.
                if (element == null)
                {
                    dbCommand.SetNull(i, -1);
                }
                else
                {
                    // Longs are narrowed to int, and elements of any other type are skipped,
                    // though the position index still advances.
                    if (element is int)
                    {
                        int intElement = (XPConvert.ToInteger(element));
                        dbCommand.SetInt(i, intElement);
                    }
                    else if (element is long)
                    {
                        int intElement = XPConvert.ToInteger(element);
                        dbCommand.SetInt(i, intElement);
                    }
                    else if (element is String)
                    {
                        string strElement = XPConvert.ToString(element);
                        dbCommand.SetString(i, strElement);
                    }
                    else if (element is XPDateTime)
                    {
                        XPDateTime datetimeElement = (XPDateTime)element;
                        dbCommand.SetDate(i, datetimeElement);
                    }
                    else if (element is Single || element is Double)
                    {
                        float fltElement = XPConvert.ToFloat(element);
                        dbCommand.SetFloat(i, fltElement);
                    }
                }
                // The index advances for every element, bound or not.
                ++i;
            }
        }
#endregion


        // BEGIN Preview Support
        public IPTQueryResult PreviewDynamicMembershipRule(IPTFilter pRules)
        {
            try
            {
                // Remote groups are refused before the session check.
                AssertGroupIsNotRemote();

                CheckSessionAvailable();

                int[] arrPropIDs = new int[] { 
					PT_PROPIDS.PT_PROPID_OBJECTID, 
					PT_PROPIDS.PT_PROPID_NAME,
					PT_PROPIDS.PT_PROPID_USER_LOGINNAME,
					PT_PROPIDS.PT_PROPID_DESCRIPTION,
					PT_PROPIDS.PT_PROPID_USER_UNIQUENAME,
					PT_PROPIDS.PT_PROPID_USER_SIMPLENAME};			


                // A null rule returns an empty result with the member columns.
                if (pRules == null)
                {
                    IPTQueryResult pqrEmpty = new PTQueryResult(arrPropIDs, (object[][])null);
                    return pqrEmpty;
                }
				
                // Returns null for an empty rule. The rule may still throw here on a circular
                // reference or an unsupported bind type.
                IOKDBCursor dbCsr = CreateSelectDynamicMembersCursor(pRules);

                if (dbCsr == null)
                {
                    IPTQueryResult pqrEmpty = new PTQueryResult(arrPropIDs, (object[][])null);
                    return pqrEmpty;
                }


                // The preview has no row cap.
                IOKDBResultSet spRslts = dbCsr.Open(-1); // NO LIMIT  (number of rows)

                object[][] arrValues = Global.InvertToPortalResultSet(spRslts);
                // Same localization arguments as QueryUsers, so names appear the same in both.
                PTLocalizedStrings.LocalizeColumnInArray(arrValues,
                    1,
                    0, 3, 1,
                    2,
                    GetInternalSession());
                IPTQueryResult pqrResults = new PTQueryResult(arrPropIDs, arrValues);
			
                return pqrResults;
            }
            catch (Exception ex)
            {
                String strError = Global.DescribeFuncForError(ex, 
                    "PTUserGroup.PreviewDynamicMembershipRule",
                    "pRules", pRules);
                logger.Warn(ex, strError);
                throw XPException.GetInstance(strError, ex);
            }
        }

        /// <summary>
        /// Parses the rule, checks group references for cycles, and returns a cursor with its binds
        /// set. It returns null for a null or empty rule.
        /// </summary>
        private IOKDBCursor CreateSelectDynamicMembersCursor(IPTFilter pRules)
        {
            IOKDBCursor dbCsr = null;

            if (pRules == null)
            {
                return dbCsr; // null
            }

            // The parser gets false as its last argument, as UpdateDynamicMembers does.
            PTUserGroupDynamicRuleParser dynamicRuleParser = new PTUserGroupDynamicRuleParser(GetInternalSession(), pRules, false);
            // An empty rule gives a null cursor instead of a select with no conditions.
            if (dynamicRuleParser.IsFilterEmpty())
            {
                return dbCsr; // null
            }
            else
            {
				// Negative IDs are group references and positive ones are ordinary properties.
				int[] someProperties = dynamicRuleParser.GetPropertiesIDsInQuery();

				// for each property...
				for (int i = 0; i < someProperties.Length; i++)
				{
					// if this property is found to be a member of another group, then do the circular 
					// group hierarchy check...
					// IsGroupInGroupHierarchical checks if group 2 is a sub member of group 1
					// keep in mind PTUserGroupParser may have changed > 0 property-to-group  to < 0 property-to-static-group.
					if (someProperties[i] < 0)
					{
						// This runs the same circular-hierarchy check as
						// CheckDynamicMembershipRule. Negative property IDs are group references,
						// so the preview fails on a rule that CheckDynamicMembershipRule would
						// also reject.
						bool bCircularHierarchy = IsGroupInGroupHierarchical(GetInternalSession(), GetObjectID(), -someProperties[i]);
						if (bCircularHierarchy)
						{
							throw PTBase.ThrowExceptionStatic("PTUserGroup.InternalAddGroup(): Modified group structure would create a circular group hierarchy.", XPException.INFONET_CIRCULAR_GROUP_HIERARCHY);
						}
					}
				}


                // The select text and its binds come from the same parser, so their positions
                // match.
                string strCommand = dynamicRuleParser.GetSQLSelectQueryAsString();
                XPArrayList alVarBinds = dynamicRuleParser.GetSQLSelectQueryVarBinds();

                // The cursor is created before the binds are set, so a bind error leaves an unused
                // cursor behind.
                dbCsr = GetInternalSession().CreateCursor(strCommand);

                logger.Debug("PTUserGroupDynamicRuleParser.GetCursor(): process {0} total var binds", alVarBinds.GetSize());
                // Each bind is matched by its runtime type, and its index is the position in the
                // parser's list.
                for (int i = 0; i < alVarBinds.GetSize(); ++i)
                {
                    object bindValue = alVarBinds.GetElement(i);
                    if (bindValue is String)
                    {
                        logger.Debug("PTUserGroupDynamicRuleParser.GetCursor(): setting var bind {0} to String value {1}", i, bindValue);
                        dbCsr.SetString(i, (string)bindValue);
                    }
                    else if (bindValue is int || bindValue is long)
                    {
                        logger.Debug("PTUserGroupDynamicRuleParser.GetCursor(): setting var bind {0} to int value {1}", i, bindValue);
                        dbCsr.SetInt(i, XPConvert.ToInteger(bindValue));
                    }
                    else if (bindValue is XPDateTime)
                    {
                        logger.Debug("PTUserGroupDynamicRuleParser.GetCursor(): setting var bind {0} to XPDateTime value {1}", i, bindValue);
                        // Database type 3 takes dates as converted strings, and every other type
                        // gets a native date bind.
                        int dbType = InternalSession.GetDatabaseService().GetDatabaseType();
                        if (dbType == 3)
                        {
                            dbCsr.SetString(i, (string)PTObjectProperties.ConvertDataValueToDBType(bindValue, false));
                        }
                        else
                        {
                            dbCsr.SetDate(i, (XPDateTime)bindValue);
                        }
                    }
                    else if (bindValue is Single || bindValue is Double)
                    {
                        logger.Debug("PTUserGroupDynamicRuleParser.GetCursor(): setting var bind {0} to float value {1}", i, bindValue);
                        dbCsr.SetFloat(i, XPConvert.ToFloat(bindValue));
                    }
                    else
                    {
                        // Binds of any other type abort the preview instead of being skipped, so
                        // bind positions cannot shift.
                        string message = "Invalid type specified in dynamic rule.  Cannot generate SQL for bind var in position {0} with value {1}.";
                        message = Global.ReplaceTokens(message, i, XPConvert.ToString(bindValue));
                        // Unsupported bind types throw OK_INVALID_ARG naming the position and the
                        // value.
                        ThrowException(message, XPException.OK_INVALID_ARG);
                    }
                }
                logger.Debug("PTUserGroupDynamicRuleParser.GetCursor(): done processing {0} total var binds", alVarBinds.GetSize());

                // The cursor is returned unopened, and the caller opens it.
                return dbCsr;
            }
        }
        // END Preview Support
    }
}
