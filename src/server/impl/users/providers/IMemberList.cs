namespace com.dalrilia.server.impl.users.providers
{
    /// <summary>
    /// Member list provider
    /// </summary>
    public interface IMemberList
    {
        #region ${METHODS}
        #region IMemberList.GetCount
        // Provided for implementors of IConnector
        // This method returns the number of members contained in the list.
        int GetCount();
        #endregion
        #region IMemberList.HasMore
        // Provided for implementors of IConnector
        // This method returns true if there are more members to process on the next call.
        // It can be used to call the back-end less often, especially useful in case of lists of
        // users that can be quite large.
        bool HasMore();
        #endregion

        #region IMemberList.IsGroup
        // Provided for implementers of IConnector
        // This method tests whether the member i is a group, or index is out of the group range.
        bool IsGroup(int i);
        #endregion

        #region IMemberList.GetUniqueName
        // Provided for implementers of IConnector
        // This method returns the unique name of the member i, or NULL if index is out of the group
        // range.
        string GetUniqueName(int i);
        #endregion
        #region IMemberList.GetAuthName
        // Provided for implementers of IConnector
        // This method returns the auth name of the member i, or NULL if index is out of the group
        // range. If the member does not have an auth name then the unique name is returned if
        // bNoLinks is false - otherwise NULL is returned.
        string GetAuthName(int i);
        #endregion
        #region IMemberList.GetLoginName
        // Provided for implementers of IConnector
        // This method returns the login name of the member i, or NULL if index is out of the group
        // range. If the member does not have a login name then the unique name is returned if
        // bNoLinks is false - otherwise NULL is returned.
        string GetLoginName(int i);
        #endregion
        #endregion
    }
}
