/*
 * Initialized with an XSLT file; it refreshes a service by URI and opens one for a session and a
 * web service ID.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.xui
{
    public interface IServiceManager
    {
        void Initialize(string bstrXSLTFile);
        void Refresh(string bstrServiceURI);
        object OpenXUIService(IPTSession pSession, object vAppData, object vsaServiceTypeURIs, IXPPropertyBag pPBagParent, int lWebServiceID, int lTimeoutSeconds);
    }
}
