// Stand-in for the foundation library, written from its callers: request, response, session and
// cookie wrappers over System.Web, and HTML/URL encoding.
using System;
using System.Web;
using System.Web.SessionState;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openfoundation.web
{
	public sealed class XPHttpUtility
	{
		public static string HtmlEncode(string s) { return HttpUtility.HtmlEncode(s); }
		public static string HtmlDecode(string s) { return HttpUtility.HtmlDecode(s); }
		/// <summary>Form encoding (space as "+") of the text's bytes in the named encoding.</summary>
		public static string UrlEncode(string s, string encoding) { return HttpUtility.UrlEncode(s, XPEncoding.GetEncoding(encoding)); }
		public static string UrlDecode(string s, string encoding) { return HttpUtility.UrlDecode(s, XPEncoding.GetEncoding(encoding)); }
	}

	public class XPCookie
	{
		private readonly HttpCookie m_cookie;

		public XPCookie(string name, string value)
		{
			m_cookie = new HttpCookie(name, value);
		}

		public virtual HttpCookie GetUnderlyingObject() { return m_cookie; }
	}

	public interface IXPSession
	{
		object GetAttribute(string name);
		void SetAttribute(string name, object value);
	}

	public class XPSession : IXPSession
	{
		private readonly HttpSessionState m_session;

		public XPSession(HttpSessionState session)
		{
			m_session = session;
		}

		public virtual object GetAttribute(string name) { return m_session[name]; }
		public virtual void SetAttribute(string name, object value) { m_session[name] = value; }
		public virtual void Abandon() { m_session.Abandon(); }
	}

	public interface IXPRequest
	{
		string GetParameter(string name);
		string GetHeader(string name);
		void ClearUnderlyingObject();
	}

	public class XPRequest : IXPRequest
	{
		private HttpRequest m_request;
		private readonly bool m_useForm;

		/// <summary>formOnly: read parameters from the posted form only (else query string, then form).</summary>
		public XPRequest(HttpRequest request, bool formOnly)
		{
			m_request = request;
			m_useForm = formOnly;
		}

		public virtual void ClearUnderlyingObject() { m_request = null; }

		public virtual string GetParameter(string name)
		{
			if (m_useForm) return m_request.Form[name];
			return m_request.QueryString[name] ?? m_request.Form[name];
		}

		public virtual string GetHeader(string name) { return m_request.Headers[name]; }
	}

	public interface IXPResponse
	{
		void AddHeader(string name, string value);
		void SetContentType(string value);
		void AddCookie(XPCookie cookie);
		void Clear();
		void ClearUnderlyingObject();
		string EncodeRedirectURL(string url);
		string GetCharacterEncoding();
		void Redirect(string url);
		void SetDateHeader(string name, long date);
		void SetStatus(int sc);
		void SetStatus(int sc, string msg);
	}

	public class XPResponse : IXPResponse
	{
		private HttpResponse m_response;

		public XPResponse(HttpResponse response)
		{
			m_response = response;
		}

		public virtual HttpResponse GetUnderlyingObject() { return m_response; }
		public virtual void ClearUnderlyingObject() { m_response = null; }

		public virtual void AddHeader(string name, string value) { m_response.AppendHeader(name, value); }
		public virtual void SetContentType(string value) { m_response.ContentType = value; }
		public virtual void AddCookie(XPCookie cookie) { m_response.Cookies.Add(cookie.GetUnderlyingObject()); }
		/// <summary>Drops the buffered body (headers stay).</summary>
		public virtual void Clear() { m_response.ClearContent(); }
		public virtual string EncodeRedirectURL(string url) { return m_response.ApplyAppPathModifier(url); }
		public virtual string GetCharacterEncoding() { return m_response.ContentEncoding.WebName; }
		public virtual void Redirect(string url) { m_response.Redirect(url, false); }

		/// <summary>A date header from milliseconds since 1970 UTC, in HTTP date form.</summary>
		public virtual void SetDateHeader(string name, long date)
		{
			m_response.AppendHeader(name, new XPDateTime(date).GetUtcDateTime().ToString("r", System.Globalization.CultureInfo.InvariantCulture));
		}

		public virtual void SetStatus(int sc) { m_response.StatusCode = sc; }
		public virtual void SetStatus(int sc, string msg) { m_response.StatusCode = sc; m_response.StatusDescription = msg; }
	}
}
