/*
 * Finds or creates the DefaultSessionManager stored under one key, for either an ASP.NET session
 * or an IXPSession. A lock on the session object plus a second check inside it makes concurrent
 * first requests share one manager.
 */
using System.Web;
using System.Web.SessionState;
using com.dalrilia.openfoundation.web;

namespace com.dalrilia.uiinfrastructure.web {
    public class SessionManagerFactory {
        
        // constant to name an attribute
        private const string SESSION_KEY = "SESSION_MANAGER_KEY";
        
        public SessionManagerFactory() {
        }
        
        public static ISessionManager GetSessionManager(HttpSessionState session) {
            // A value of another type under this key makes the cast throw InvalidCastException.
            DefaultSessionManager mgr = ((DefaultSessionManager)(session[SESSION_KEY]));
            if ((mgr == null)) {
                lock (session) {
                    mgr = ((DefaultSessionManager)(session[SESSION_KEY]));
                    if ((mgr == null)) {
                        mgr = new DefaultSessionManager(SESSION_KEY);
                        session[SESSION_KEY] = mgr;
                        // The call that creates the manager returns here without
                        // SetNewSession(false); every later call clears the new-session flag.
                        return mgr;
                    }
                }
            }
            mgr.SetNewSession(false);
            return mgr;
        }
        
        public static ISessionManager GetSessionManager(IXPSession session) {
            DefaultSessionManager mgr = ((DefaultSessionManager)(session.GetAttribute(SESSION_KEY)));
            if ((mgr == null)) {
                lock (session) {
                    mgr = ((DefaultSessionManager)(session.GetAttribute(SESSION_KEY)));
                    if ((mgr == null)) {
                        mgr = new DefaultSessionManager(SESSION_KEY);
                        session.SetAttribute(SESSION_KEY, mgr);
                        return mgr;
                    }
                }
            }
            mgr.SetNewSession(false);
            return mgr;
        }
    }
}
