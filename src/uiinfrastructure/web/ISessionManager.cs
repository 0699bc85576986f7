/*
 * Session-scoped store for values by key, with timestamps, update callbacks, nested sub-sessions,
 * a count limit, an inactivity limit and an abandonment flag.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.uiinfrastructure.web {
    
    
    public interface ISessionManager {
        
        void Clear();
        
        bool ContainsSubSession(string key);
        
        object GetAttribute(string key);
        
        IXPEnumerator GetKeys();
        
        int GetMaxCount();
        
        int GetMaxInactiveInterval();
        
        object GetMostRecentlyAccessedObject();
        
        ISessionManager GetSubSession(string key);
        
        long GetTimeStamp(string key);
        
        bool IsNewSession();
        
        void RemoveAttribute(string key);
        
        void RemoveSubSession(string subSessionName);
        
        string SetAttribute(object value);
        
        void SetAttribute(string key, object value);
        
        void SetAttribute(string key, object value, ICacheUpdateListener callback, int updateInterval);
        
        void SetMaxCount(int maxCount);
        
        void SetMaxInactiveInterval(int timeOut);

        /// <summary>
        /// XPPage.Service reads IsAbandoned after the page has run and then abandons the ASP.NET
        /// session itself.
        /// </summary>
        void Abandon();

        bool IsAbandoned();
    }
}
