using System.Runtime.InteropServices;
using com.dalrilia.server.impl.core;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.users.providers
{
    /// <summary>
    /// User synchronization provider
    /// </summary>
    [Guid("CA180A66-C557-477B-AC71-D26F80D7CEE6")]
    public interface ISyncProvider
    {
        #region ${METHODS}
        #region ISyncProvider.Initialize
        /// Initialize the connector
        void Initialize(IXPPropertyBag pbagConfigurationInfo, IPTWebService webService);
        #endregion
        #region ISyncProvider.GetGroups
        /// This method returns all groups contained in the source
        ///<returns>an IMemberList containing all groups</returns>
        IMemberList GetGroups();
        #endregion
        #region ISyncProvider.GetUsers
        /// This method returns all users contained in the source
        ///<returns>an IMemberList containing all users</returns>
        IMemberList GetUsers();
        #endregion
        #region ISyncProvider.GetMembers
        /// This method returns all members contained in the group sGroupUniqueName of the source
        ///<param name="sGroupUniqueName">the group unique name</param>
        ///<returns>an IMemberList containing all members</returns>
        IMemberList GetMembers(string sGroupUniqueName);
        #endregion
        #region ISyncProvider.Shutdown
        /// Shutdown the connector
        void Shutdown();
        #endregion
        #endregion
    }
}
