/*
 * A named package of configuration values loaded from a config path, with key listing, lookup,
 * reload and expiry; VarPackManager files each package under GetVarPackID.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.uiinfrastructure.web {
    
    
    public interface IVarPack {
        
        void ExpireVarPackContent();
        
        string GetVarPackID();
        
        IXPEnumerator GetVarPackKeys();
        
        object GetVarPackValue(string key);
        
        void LoadVarPack(string strConfigPath);
        
        void ReloadVarPack();
        
        bool CanReloadVarPackFromUI();
    }
}
