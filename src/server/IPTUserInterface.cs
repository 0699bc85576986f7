/*
 * Declares a stored user-interface record with a unique ID, URL, DTD URL and MIME types, which are
 * set from string or object arrays and read back as object[].
 */
namespace com.dalrilia.server
{
    public interface IPTUserInterface : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        string GetUniqueID();
        void SetUniqueID(string Value);
        string GetURL();
        void SetURL(string Value);
        object[] GetMIMETypes();
        void SetMIMETypes(string[] Value);
        void SetMIMETypes(object[] Value);
        string GetDTDURL();
        void SetDTDURL(string Value);
    }
}
