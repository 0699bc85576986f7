namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// A parsed HTTP or HTTPS URL.
	/// </summary>
	public interface IOKUrl
	{
		string GetAuthority();
		string GetAuthorityWithoutPort();
		int GetPort();
		bool IsSecure();
		string GetUrlPath();
		string GetPath();
		string GetFullPath();
		string GetCanonicalForm();
		string GetProtocolAndAuthority();
	}
}
