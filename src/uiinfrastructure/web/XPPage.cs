/*
 * Base for ASP.NET page handlers: Service wraps the request, response and session, resolves the
 * application once per page object, and hands everything to the IXPPage the subclass supplies. If
 * servicing fails before it finishes, the page runs again with null session and application. The
 * session is abandoned when the session manager asks for it, and both wrappers are released in
 * every case.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Web;
using System.Web.SessionState;
using com.dalrilia.openfoundation.web;

namespace com.dalrilia.uiinfrastructure.web {
    
    
    public abstract class XPPage {
        
        // keys for variable pack session
        public const string VAR_PACK_XML_FILE_NAME = "PTVarPackXMLFileName";
        
        // application id given in the web.config file
        public const string APPLICATION_NAME = "PTApplicationName";
        
        // name of the application
        public const string PORTAL_NAME = "PTPortalName";
        
        // name of the application build version
        public const string PORTAL_VERSION = "PTPortalVersion";
        
        // constant to name an attribute
        public const string SESSION_KEY_SECURITYMODE = "SECURITYMODE";
        
        /// <summary>
        /// Set by Init on the first request and reused afterwards; it stays null if the lookup
        /// fails, so later requests call Init again.
        /// </summary>
        private IApplication application = null;
        
        public XPPage() {
        }
        
        public abstract IXPPage GetXPPage();
        
        public void Service(HttpRequest httpRequest, HttpResponse httpResponse, HttpSessionState httpSession, HttpApplicationState httpApplication) {
            ISessionManager session = SessionManagerFactory.GetSessionManager(httpSession);
            IXPResponse xpResponse = new XPResponse(httpResponse);
            IXPRequest xpRequest = new XPRequest(httpRequest, false);
            bool bServiced = false;
            try {
                // When Init leaves application null, the page still runs with a null application,
                // and bServiced stops it from running a second time below.
                if ((this.application == null)) {
                    this.Init(httpApplication);
                    if ((this.application == null)) {
                        IXPPage xpPage = this.GetXPPage();
                        xpPage.DoService(xpRequest, xpResponse, session, this.application);
                        bServiced = true;
                    }
                }
                if ((bServiced == false)) {
                    IXPPage xpPage = this.GetXPPage();
                    xpPage.DoService(xpRequest, xpResponse, session, this.application);
                    bServiced = true;
                }
                if ((session.IsAbandoned() == true)) {
                    XPSession xpSession = new XPSession(httpSession);
                    xpSession.Abandon();
                }
            }
            catch (System.Exception) {
                // bServiced is set only after DoService returns, so an exception inside the page
                // also triggers this second run with null session and application. An exception
                // from this run propagates after finally.
                if ((bServiced == false)) {
                    IXPPage xpPage = this.GetXPPage();
                    xpPage.DoService(xpRequest, xpResponse, null, null);
                    bServiced = true;
                }
            }
            finally {
                // Runs whether or not servicing succeeded.
                xpResponse.ClearUnderlyingObject();
                xpRequest.ClearUnderlyingObject();
            }
        }
        
        public void Init(HttpApplicationState httpApplication) {
            try {
                NameValueCollection config = ConfigurationSettings.AppSettings;
                string appName = config[APPLICATION_NAME];
                // A missing PTApplicationName setting is looked up as an empty name.
                if ((null == appName)) {
                    appName = "";
                }
                this.application = ApplicationManager.GetInstance().GetApplication(appName);
            }
            catch (System.Exception) {
                // Any failure in reading the setting or in the lookup leaves application null.
                this.application = null;
            }
        }
    }
}
