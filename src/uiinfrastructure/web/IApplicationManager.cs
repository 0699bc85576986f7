/*
 * Returns applications by name; one overload also takes a variable-package file and a library
 * path.
 */
namespace com.dalrilia.uiinfrastructure.web {
    public interface IApplicationManager {
        
        IApplication GetApplication(string name);
        
        IApplication GetApplication(string name, string xmlVarPackFile, string libraryPath);
    }
}
