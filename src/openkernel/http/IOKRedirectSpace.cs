namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// A set of URLs (exact or by prefix) that requests may be redirected within.
	/// </summary>
	public interface IOKRedirectSpace
	{
		void AddExact(IOKUrl url);
		void AddPrefix(IOKUrl urlPrefix);
		bool IsEmpty();
		bool Match(IOKUrl url);
	}
}
