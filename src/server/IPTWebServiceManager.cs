/*
 * Looks up a web service's info by ID, and its provider given a last-modified time.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server
{
    public interface IPTWebServiceManager
    {
        IPTGadgetInfo GetWebServiceInfo(int nWebServiceId);
        IPTAsyncGadgetProvider GetWebServiceProvider(int nWebServiceId, XPDateTime dtLastModified);
    }
}
