/*
 * Declares the base server object. It joins localization, context and storage with a class ID,
 * created and last-modified XPDateTime values, an image UUID, an admin folder ID and an
 * IPTObjectProperties accessor. The created time has only a getter.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util; 

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTObject.
    /// </summary>
    public interface IPTObject : IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable {

        int GetClassID();
        XPDateTime GetLastModified();
        void SetLastModified(XPDateTime Value);
        XPDateTime GetCreated();
        string GetImageUUID();
        void SetImageUUID(string Value);
        int GetAdminFolderID();
        void SetAdminFolderID(int Value);
        IPTObjectProperties GetObjectProperties();

    }
}
