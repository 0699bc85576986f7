/*
 * Describes an application that owns a caching manager, a variable-package manager and child
 * applications looked up by key.
 */
namespace com.dalrilia.uiinfrastructure.web {
    public interface IApplication {
        
        bool ContainsSubApplication(string key);
        
        CachingManager GetCachingManager();
        
        IApplication GetSubApplication(string key);
        
        VarPackManager GetVarPackManager();
        
        void RemoveSubApplication(string subApplicationName);
    }
}
