/*
 * Declares a stored, localizable group that combines an authentication source and group name,
 * users added by ID, nested child groups, activity rights and a filter-based dynamic membership
 * rule. It inherits the object, localization, server-context and storage contracts, so a group is
 * handled like other stored server objects. Membership and hierarchy changes take either one ID or
 * an array of IDs, and reads come back as query results or counts.
 */
namespace com.dalrilia.server
{
    public interface IPTUserGroup : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        int GetAuthenticationSourceID();
        void SetAuthenticationSourceID(int iAuthSourceID);
        string GetAuthenticationGroup();
        void SetAuthenticationGroup(string Value);
        void AddUsers(int[] iaUserIDs);
        void AddUsers(int iUserIDs);
        void RemoveUsers(int[] iaUserIDs);
        void RemoveUsers(int iUserID);
        void RemoveAllUsers();
        IPTQueryResult QueryUsers();
        string GetMappingAuthName();
        void SetMappingAuthName(string strValue);
        string GetUniqueAuthName();
        void SetUniqueAuthName(string strValue);
        void AddChildGroups(int[] iaGroupIDs);
        void AddChildGroups(int iGroupID);
        void RemoveChildGroups(int[] iaGroupIDs);
        void RemoveChildGroups(int iGroupID);
        IPTQueryResult QueryDirectChildGroups();
        /// <summary>
        /// Activity IDs are passed as object arrays, while users and child groups use int arrays.
        /// </summary>
        void GrantActivityRights(object[] oaActivityIDs);
        void RevokeActivityRights(object[] oaActivityIDs);
        IPTQueryResult QueryActivityRights(int nPropIDMask, int nSkipRows, int nMaxRows);
        IPTQueryResult QueryAllActivityRights();
        IPTQueryResult QueryInheritedActivityRights(int nPropIDMask, int nSkipRows, int nMaxRows);
        IPTQueryResult QueryAllInheritedActivityRights();
        int QueryDirectChildGroupsCount();
        int QueryUsersCount();
        int QueryUsersCount(bool bIncludeDynamicMembers, bool bIncludeStaticMembers);
        IPTQueryResult QueryDirectParentGroups();
        IPTQueryResult QueryFlattenedParentGroups();
        void SetDynamicMembershipRule(IPTFilter pRules);
        IPTFilter GetDynamicMembershipRule();
        IPTQueryResult QueryUsers(bool bIncludeDynamicMembers, bool bIncludeStaticMembers);
        /// <summary>
        /// The paging order differs here: the row limit comes before the skip count, the reverse of
        /// the activity-rights queries.
        /// </summary>
        IPTQueryResult QueryUsers(bool bIncludeDynamicMembers, bool bIncludeStaticMembers, int nMaxRows, int nRowsToSkip);
        IPTQueryResult PreviewDynamicMembershipRule(IPTFilter pRules);
        void UpdateDynamicMembers();
    }
}
