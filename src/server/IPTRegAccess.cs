/*
 * Declares named int and string values set up by Init with a server, a branch and a create flag.
 * The setters take the name first and the value second.
 */
using xp = com.dalrilia.openfoundation.util;


namespace com.dalrilia.server {
	/// <summary>
	/// Summary description for IPTRegAccess.
	/// </summary>
	public interface IPTRegAccess {
        int GetLongValue(string bstrName);
        void SetLongValue(string Value, int plValue);
        string GetStringValue(string bstrName);
        void SetStringValue(string Value, string pbstrValue);
        void Init(string bstrServer, string bstrBranch, 
            								bool bCreate);
	}
}
