// Stand-in for the foundation library, written from its callers: request, response, session and
// cookie wrappers over System.Web, and HTML/URL encoding.
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.SessionState;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openfoundation.web
{
	public sealed class XPHttpUtility
	{
		public static string HtmlEncode(string s) { return HttpUtility.HtmlEncode(s); }
		public static string HtmlDecode(string s) { return HttpUtility.HtmlDecode(s); }
		/// <summary>Form encoding (space as "+") of the text's bytes in the named encoding.</summary>
		public static string UrlEncode(string s, string encoding) { return HttpUtility.UrlEncode(s, XPEncoding.GetEncoding(encoding)); }
		public static string UrlEncode(string s) { return HttpUtility.UrlEncode(s, Encoding.UTF8); }
		public static string UrlDecode(string s, string encoding) { return HttpUtility.UrlDecode(s, XPEncoding.GetEncoding(encoding)); }
		public static string UrlDecode(string s) { return HttpUtility.UrlDecode(s, Encoding.UTF8); }
	}

	public class XPCookie
	{
		private readonly HttpCookie m_cookie;

		public XPCookie(string name, string value)
		{
			m_cookie = new HttpCookie(name, value);
		}

		public XPCookie(HttpCookie cookie)
		{
			m_cookie = cookie;
		}

		public virtual string GetName() { return m_cookie.Name; }
		public virtual string GetValue() { return m_cookie.Value; }
		public virtual void SetValue(string value) { m_cookie.Value = value; }
		public virtual string GetDomain() { return m_cookie.Domain; }
		public virtual void SetDomain(string domain) { m_cookie.Domain = domain; }
		public virtual string GetPath() { return m_cookie.Path; }
		public virtual void SetPath(string path) { m_cookie.Path = path; }
		public virtual bool GetSecure() { return m_cookie.Secure; }
		public virtual void SetSecure(bool secure) { m_cookie.Secure = secure; }

		/// <summary>Seconds to live: negative means until the browser closes, 0 deletes the cookie.</summary>
		public virtual void SetMaxAge(int seconds)
		{
			m_cookie.Expires = seconds < 0 ? DateTime.MinValue : DateTime.Now.AddSeconds(seconds == 0 ? -86400 : seconds);
		}

		public virtual HttpCookie GetUnderlyingObject() { return m_cookie; }
	}

	public interface IXPSession
	{
		object GetAttribute(string name);
		void SetAttribute(string name, object value);
		void RemoveAttribute(string name);
		string GetId();
		void Abandon();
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
		public virtual void RemoveAttribute(string name) { m_session.Remove(name); }
		public virtual string GetId() { return m_session.SessionID; }
		public virtual void Abandon() { m_session.Abandon(); }
		public virtual HttpSessionState GetUnderlyingObject() { return m_session; }
	}

	public interface IXPRequest
	{
		string GetParameter(string name);
		string[] GetParameterValues(string name);
		string GetHeader(string name);
		string GetMethod();
		string GetRequestURL();
		string GetQueryString();
		string GetRemoteAddr();
		XPCookie[] GetCookies();
		Stream GetInputStream();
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

		public virtual HttpRequest GetUnderlyingObject() { return m_request; }
		public virtual void ClearUnderlyingObject() { m_request = null; }

		public virtual string GetParameter(string name)
		{
			if (m_useForm) return m_request.Form[name];
			return m_request.QueryString[name] ?? m_request.Form[name];
		}

		public virtual string[] GetParameterValues(string name)
		{
			string[] v = m_useForm ? null : m_request.QueryString.GetValues(name);
			return v ?? m_request.Form.GetValues(name);
		}

		public virtual string GetHeader(string name) { return m_request.Headers[name]; }
		public virtual string GetMethod() { return m_request.HttpMethod; }
		public virtual string GetRequestURL() { return m_request.Url.GetLeftPart(UriPartial.Path); }
		public virtual string GetQueryString() { return m_request.Url.Query.TrimStart('?'); }
		public virtual string GetRemoteAddr() { return m_request.UserHostAddress; }
		public virtual Stream GetInputStream() { return m_request.InputStream; }

		public virtual XPCookie[] GetCookies()
		{
			XPCookie[] r = new XPCookie[m_request.Cookies.Count];
			for (int i = 0; i < r.Length; i++) r[i] = new XPCookie(m_request.Cookies[i]);
			return r;
		}
	}

	public interface IXPResponse
	{
		XPOutputStream GetOutputStream();
		void AddHeader(string name, string value);
		void SetContentType(string value);
		void Flush();
		void Write(char c);
		void Write(object o);
		void Write(string s);
		void Write(char[] s);
		void WriteLine(char c);
		void WriteLine(object o);
		void WriteLine(string s);
		void WriteLine(char[] s);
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

		public virtual XPOutputStream GetOutputStream() { return new XPOutputStream(m_response.OutputStream); }
		public virtual void AddHeader(string name, string value) { m_response.AppendHeader(name, value); }
		public virtual void SetContentType(string value) { m_response.ContentType = value; }
		public virtual void Flush() { m_response.Flush(); }
		public virtual void Write(char c) { m_response.Write(c); }
		public virtual void Write(object o) { m_response.Write(XPConvert.ToString(o)); }
		public virtual void Write(string s) { m_response.Write(s); }
		public virtual void Write(char[] s) { m_response.Write(s, 0, s.Length); }
		public virtual void WriteLine(char c) { m_response.Write(c); m_response.Write(Environment.NewLine); }
		public virtual void WriteLine(object o) { Write(o); m_response.Write(Environment.NewLine); }
		public virtual void WriteLine(string s) { m_response.Write(s); m_response.Write(Environment.NewLine); }
		public virtual void WriteLine(char[] s) { Write(s); m_response.Write(Environment.NewLine); }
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
