/*
 * Callback passed to ISessionManager.SetAttribute together with an update interval.
 */
namespace com.dalrilia.uiinfrastructure.web {
    public interface ICacheUpdateListener {
        
        void Update(object o);
    }
}
