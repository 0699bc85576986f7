using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.users.providers
{
    /// <summary>
    /// Supplies user profile properties from an outside source. Signatures let cached profiles be
    /// reused until the source changes.
    /// </summary>
    public interface IProfileProvider
    {
        #region ${METHODS}
        #region IProfileProvider.Initialize
        /// <summary>
        /// Called once per session, before AttachToUser, with the properties to fetch and the
        /// source settings.
        /// </summary>
        void Initialize(IPTSession pSession
            , object[] vsaPropertyList
            , IXPPropertyBag pbagProfileSourceInfo
            , IXPPropertyBag pbagAuthSourceInfo
            , int nWebServiceID);
        #endregion

        #region IProfileProvider.GetGlobalSignature
        // This method returns the signature for the entire profile source.  It can be used
        // to check if a cached profile snapshot is valid (or at least has a chance of
        // being valid).  A signature string is a generic timestamp used for cache comparisons.
        // An provider may return NULL if it does not implement a global signature,
        // also indicating that a cached profile snapshot may never be valid, and must be reloaded.
        string GetGlobalSignature();

        #endregion
        #region IProfileProvider.AttachToUser
        // This method attaches to the specified user for profile retrieval, and
        // returns the user signature (which is an opaque timestamp used for cache
        // comparisons).  The login name or unique name may be used to look up the user.
        // The last user signature may be cached by the framework and passed back in to
        // minimize lookups to the back-end.
        // If there is no previous signature cached (NULL), then the the provider will
        // automatically return the current signature.
        // The user ID may be passed (as 0) if the provider does not know the ID on login.
        // If there is no user ID on login then bIDValid is set to false.  The user
        // ID can then be retrieved from GetUserProperties below.
        string AttachToUser(int nUserID
            , string bstrLoginName
            , string bstrUniqueName
            , string bstrLastSignature);
        #endregion
        #region IProfileProvider.GetUserSignature
        // This method returns the user profile signature (which is an opaque timestamp
        // used for cache comparisons).  If there is no previous signature cachedi
        // (NULL), then the the provider will automatically return the current
        // signature. The login name or unique name may be used to look up the user.
        // Normally you would call AttachToUser prior to calling this method.  But
        // that is not strictly required.
        string GetUserSignature();
        #endregion

        #region IProfileProvider.GetUserProperties
        // This method returns the user properties (pIDValid is set to true if the provider returned 
        // an ID).
        // Normally you would call AttachToUser prior to calling this method.  But
        // that is not strictly required.
        object[][] GetUserProperties();
        #endregion

        #region IProfileProvider.Shutdown
        // This method is called when a user session is released.  It is provided to flush any cached 
        // information.
        void Shutdown();
        #endregion
        #endregion
    }
}
