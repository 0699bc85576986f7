	using System;
	using System.Security.Principal;
	using com.dalrilia.openlog;
	using com.dalrilia.openkernel.log;
	using com.dalrilia.openfoundation.util;
	
	namespace com.dalrilia.server.impl.core 
	{
		public abstract class DalriliaObjectCacheEntry : PTBase 
		{
			/// <summary>
			/// Recipient types used in ACL lookups. Groups are checked before the user.
			/// </summary>
			private const int RECIPIENTTYPE_USER = 1;
			private const int RECIPIENTTYPE_GROUP = 2;
			private const int ACCESSLEVEL_NONE = 0;

		    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(DalriliaObjectCacheEntry));
			public abstract int GetObjectID();          
			public abstract string GetName(InternalSession internalsession);
			public abstract string GetDescription(InternalSession internalsession);
			public abstract IPTAccessList GetACL();
			public abstract string GetPrimaryName();

        
			/// <summary>
			/// Checks the ACLs on the cache entry;
			/// </summary>
			/// <param name="session"></param>
			/// <returns></returns>
			public virtual bool CheckACL(IPTSession session) 
			{
				// Access is granted if any group or the user has any entry in the ACL, whatever
				// its access level.
				Object[] arrUserAndGroupIDs = GetUsersAndGroupsForACLCheck(session);
				IPTAccessList acl = GetACL();
				int iUserID = GetCurrentUserForACLCheck(session);
				return InternalCheckACL(acl, arrUserAndGroupIDs, iUserID);
			}

			/// <summary>
			/// Returns the highest access level that the current user or any of
			/// the user's groups holds on this entry's ACL; if no entry is found,
			/// no access is returned.
			/// </summary>
			/// <param name="session"></param>
			/// <returns></returns>
			public virtual int GetAccessLevel(IPTSession session) 
			{

				Object[] arrUserAndGroupIDs = GetUsersAndGroupsForACLCheck(session);
				IPTAccessList acl = GetACL();
				if(null == (object)acl) 
				{
					return ACCESSLEVEL_NONE;
				}
				IPTAccessListEntry entry;
				// Starts from no access (0), so the method returns 0 when neither the user nor any
				// group has an entry.
				int iAccessLevel = ACCESSLEVEL_NONE;
				for(int i=0,iLen=arrUserAndGroupIDs.Length;i<iLen;i++) 
				{
					// Group IDs arrive as objects and are converted to int before the lookup.
					int iGroupID = XPConvert.ToInteger(arrUserAndGroupIDs[i]);
					entry = acl.Find(RECIPIENTTYPE_GROUP, iGroupID);
					if(null != entry) 
					{
						int iCurrentGroupAccessLevel = entry.GetAccessLevel();
						if(iCurrentGroupAccessLevel > iAccessLevel) 
						{
							iAccessLevel = iCurrentGroupAccessLevel;
						}
					}
				}

				int iUserID = GetCurrentUserForACLCheck(session);
				// A user ID of -1 skips the user entry, so only group entries count.
				if(-1 != iUserID) 
				{
					entry = acl.Find(RECIPIENTTYPE_USER, iUserID);
					if(null != entry) 
					{
						int iCurrentUserAccessLevel = entry.GetAccessLevel();
						if(iCurrentUserAccessLevel > iAccessLevel) 
						{
							iAccessLevel = iCurrentUserAccessLevel;
						}
					}
				}
				return iAccessLevel;
			}
        
			/// <summary>
			/// A 'static' routine for checking ACL's. Checks a list of users/groups and an
			/// ACL against each other
			/// </summary>
			/// <param name="acl"></param>
			/// <param name="arrUserAndGroupIDs"></param>
			/// <param name="iUserID"></param>
			/// <returns></returns>
			protected static bool InternalCheckACL(IPTAccessList acl, object[] arrUserAndGroupIDs, int iUserID) 
			{
				// A null ACL is logged and denies access instead of throwing.
				if(null == (object)acl) 
				{
					logger.Error("DalriliaObjectCacheEntry::InternalCheckACL: ACL is NULL for User ID {0}.", (long)iUserID);
					return false;
				}

				IPTAccessListEntry entry;
				// iterate through the user and group IDs, checking if there is an entry in the ACL list
				for(int i=0,iLen=arrUserAndGroupIDs.Length;i<iLen;i++) 
				{
					// Returns on the first group that has an entry. The user entry is only checked
					// when no group matches.
					int iGroupID = XPConvert.ToInteger(arrUserAndGroupIDs[i]);
					entry = acl.Find(RECIPIENTTYPE_GROUP, iGroupID);
					if(null != entry) 
					{
						return true;
					}
				}
			
				// if the user id quals negative one (-1), it means we aren't checking
				// against user ACL's
				if(-1 != iUserID) 
				{
					entry = acl.Find(RECIPIENTTYPE_USER, iUserID);
					if(null != entry) 
					{
						return true;
					}
				}
				// handle the no-hit case and return it.		
				return false;
			}

			/// <summary>
			/// A 'static' routine for returning a group and user ID list.
			/// </summary>
			/// <param name="session"></param>
			/// <returns></returns>
			public virtual object[] GetUsersAndGroupsForACLCheck(IPTSession session) 
			{
				IPTSessionInfo info = session.GetSessionInfo();
				// The group IDs come from the session info and are cast to object[], and the ACL
				// checks index them as an array.
				return (object[])info.GetCurrentUserGroupIDs();
			}
		
			/// <summary>
			/// A 'static' routine for returning the id of the current user.
			/// </summary>
			/// <param name="session"></param>
			/// <returns></returns>
			public virtual int GetCurrentUserForACLCheck(IPTSession session) 
			{
				IPTSessionInfo info = session.GetSessionInfo();
				return info.GetCurrentUserID();
			}
		}
	}
