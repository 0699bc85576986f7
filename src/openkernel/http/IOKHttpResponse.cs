namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// The response to an HTTP request: status, headers, body, and attachments callers keep with
	/// it.
	/// </summary>
	public interface IOKHttpResponse
	{
		int GetResponseCode();
		IOKHttpHeaders GetResponseHeaders();
		byte[] GetBodyAsBinary();
		string GetBodyAsString();
		string GetCharset();
		IOKHttpInputStream GetResponseStream();
		IOKUrl GetUrl();
		object GetAttachment(object key);
		void SetAttachment(object key, object value);
		void WriteBodyToFile(string strFileName);
	}
}
