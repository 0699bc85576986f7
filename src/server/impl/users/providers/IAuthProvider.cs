using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.admin;
using com.dalrilia.openkernel.db;

namespace com.dalrilia.server.impl.users.providers
{
    /// <summary>
    /// Authentication provider interface
    /// </summary>
    public interface IAuthProvider
    {
        #region IAuthProvider.Authenticate
        /// Authenticate the user. The input is an object parameter because we don't know what object 
        /// type this parameter actually is. If the implementing class does not know how to process 
        /// the object type, an "Operation not implemented" exception should be returned
        /// Returns true if the authentication is successful, false otherwise.
        bool Authenticate(IOKDBRow userRow
            , string sPassword
            , object oSecurityToken
            , IPTUserInfo ptUserInfo
            , InternalSession session);
        #endregion

        #region IAuthProvider.ChangePassword
        /// <summary>
        /// Changes the user's password; call it only when SupportsChangePassword returns true.
        /// </summary>
        void ChangePassword(int nUserID
            , string sOldPassword
            , string sNewPassword
            , InternalSession session);
        #endregion

        #region IAuthProvider.SupportsChangePassword
        bool SupportsChangePassword();
        #endregion

        #region IAuthProvider.Initialize
        /// <summary>
        /// Called with the provider configuration and its web service before any other call.
        /// </summary>
        void Initialize(IXPPropertyBag pbagConfigurationInfo, IPTWebService webService);
        #endregion
    }
}
