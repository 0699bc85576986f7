/*
 * Declares the header block of one HTTP request or response: named headers with their attributes
 * and date forms, the first line's method, URL or path, protocol, status code and status text, and
 * the message's cookies, plus conversion of the whole block to bytes or a string.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.internationalization;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// The headers of an HTTP request or response, with its first line (method, path, protocol,
	/// status) and cookies.
	/// </summary>
	public interface IOKHttpHeaders
	{
		IXPEnumerator GetCookies();
		bool ClearCookies();
		bool SetCookie(IOKHttpCookie cookie);
		/// <summary>
		/// Takes a whole array at once and returns an int, where SetCookie takes one cookie and
		/// returns a bool.
		/// </summary>
		int SetCookies(IOKHttpCookie[] cookies);
		bool RequestHeaders();
		bool SetHeader(string strName, string strValue);
		/// <summary>
		/// The extra flag says whether the header is kept when the request is redirected.
		/// </summary>
		bool SetHeader(string strName, string strValue, bool bPreserveOnRedirects);
		bool SetRawHeader(string strRawHeaderNameAndValue);
		string GetHeader(string strName);
		string GetHeaderAttribute(string strName, string strAttributeName);
		IXPDictionaryEnumerator GetAttributeNames(string strName);
		XPCalendar GetHeaderAsCalendar(string strName);
		XPDateTime GetHeaderAsDate(string strName);
		bool RemoveHeader(string strName);
		bool SetMethod(string strMethod);
		bool SetURL(IOKUrl url);
		bool SetPath(string strValue);
		bool SetProtocolVersion(string strValue);
		bool SetStatusCode(string strValue);
		/// <summary>
		/// The status code can be set from its text or from its number.
		/// </summary>
		bool SetStatusCode(int iValue);
		bool SetStatusString(string strValue);
		string GetMethod();
		string GetPath();
		string GetProtocolVersion();
		int GetStatusCode();
		string GetStatusString();
		IXPEnumerator GetHeaderNames();
		/// <summary>
		/// Chunked framing and a content length are the two standard ways an HTTP body's end is
		/// marked.
		/// </summary>
		bool IsChunked();
		int GetContentLength();
		byte[] ToByteArray();
		string TOString();
		string GetMimeType();
	}
}
