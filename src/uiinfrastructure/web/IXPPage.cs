/*
 * Page logic run by XPPage.Service; on its fallback paths, session and application are null.
 */
using com.dalrilia.openfoundation.web;

namespace com.dalrilia.uiinfrastructure.web {
    
    
    public interface IXPPage {
        
        void DoService(IXPRequest request, IXPResponse response, ISessionManager session, IApplication application);
    }
}
