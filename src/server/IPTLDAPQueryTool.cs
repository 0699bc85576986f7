/*
 * Declares a search over a base, a filter, attributes, credentials, an IPTUserInfo and a
 * delimiter; attributes come as a string array or one string.
 */
namespace com.dalrilia.server
{
	public interface IPTLDAPQueryTool
	{
		void Search(string bstrBase, string bstrFilter, string[] arrAttributes, string bstrDN, string bstrPassword, IPTUserInfo pUserInfo, string bstrDelimiter);
		void Search(string bstrBase, string bstrFilter, string arrAttributes, string bstrDN, string bstrPassword, IPTUserInfo pUserInfo, string bstrDelimiter);
		string GetEncryptedPassword();
	}
}
