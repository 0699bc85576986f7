using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server
{
    /// <summary>
    /// A stored web service definition: enabled state, provider info, remote server and supported
    /// user interfaces.
    /// </summary>
    public interface IPTWebService : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        bool GetEnabled();
        void SetEnabled(bool Value);
        string GetDisabledMessage();
        void SetDisabledMessage(string Value);
        IXPPropertyBag GetProviderInfo();
        /// <summary>
        /// Provider info can be set from a property bag or from a string.
        /// </summary>
        void SetProviderInfo(IXPPropertyBag Value);
        void SetProviderInfo(string Value);
        int GetRemoteServerID();
        void SetRemoteServerID(int Value);
        object[] GetUserInterfaces();
        void SetUserInterfaces(string[] Value);
        void SetUserInterfaces(object[] Value);
        int GetCardSubmitType();
        void SetCardSubmitType(int Value);
        string GetProviderCLSID();
        void SetProviderCLSID(string Value);
        /// <summary>
        /// Typed as int rather than bool, so values other than 0 and 1 may carry meaning.
        /// </summary>
        int GetSupportsPersonalization();
        void SetSupportsPersonalization(int Value);
        /// <summary>
        /// The request and URL arguments are untyped objects, so callers must pass the types the
        /// implementation expects.
        /// </summary>
        void SetupHTTPRequest(object pHttpRequestParallel, IPTSSOInfo pSSOInfo);
        string GetAbsoluteURL(string bstrSettingName);
        bool GetSupportsUserInterface(string bstrUserInterfaceName);
        object CreateHTTPRequest(object pHttpSession, object pURL);
        /// <summary>
        /// Posts the SOAP envelope (an ISOAPEnvelope of the server implementation, untyped here like
        /// the request arguments above) to sURL with the SOAP action and waits up to nTimeoutInMS
        /// for the reply, which is read back into the same envelope.
        /// </summary>
        bool Invoke(object pEnv, string sURL, string sAction, com.dalrilia.openkernel.http.IOKHttpSession pHttpSession, int nTimeoutInMS);
    }
}
