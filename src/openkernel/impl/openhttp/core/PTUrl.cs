using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// PTUrl - an absolute http or https URL split into protocol, host, port, path and query.
	/// The authority always carries the port (the DNS resolver takes "host:port"); the
	/// protocol-and-authority form leaves a default port out.
	/// </summary>
	public class PTUrl : PTOpenHttpBaseObject, IOKUrl
	{
		private const string PROTOCOL_HTTP = "http";
		private const string PROTOCOL_HTTPS = "https";
		private const int DEFAULT_PORT_HTTP = 80;
		private const int DEFAULT_PORT_HTTPS = 443;

		private string m_strProtocol = null;
		private string m_strHost = null;
		private int m_iPort = 0;
		private bool m_bPortGiven = false;
		/// <summary>
		/// The path from the first '/' up to the query; "/" when the URL has none.
		/// </summary>
		private string m_strPath = null;
		/// <summary>
		/// The query with its leading '?', or "" when there is none. A fragment is dropped.
		/// </summary>
		private string m_strQuery = null;

		/// <summary>
		/// Throws OKInvalidParamException for anything but an absolute http or https URL.
		/// </summary>
		public PTUrl(PTOpenHttpService service, string strUrl) : base(service, COMPONENT_NAME_HTTP_URL)
		{
			if (null == strUrl)
			{
				throw new OKInvalidParamException("PTUrl() - the URL is null.");
			}
			string strRest = XPStringUtility.Trim(strUrl);
			int iSchemeEnd = XPStringUtility.IndexOf(strRest, "://");
			if (iSchemeEnd < 1)
			{
				throw new OKInvalidParamException("PTUrl() - [" + strUrl + "] is not an absolute URL.");
			}
			m_strProtocol = XPStringUtility.ToLowerCase(XPStringUtility.Substring(strRest, 0, iSchemeEnd));
			if (XPStringUtility.Compare(m_strProtocol, PROTOCOL_HTTP) != 0 && XPStringUtility.Compare(m_strProtocol, PROTOCOL_HTTPS) != 0)
			{
				throw new OKInvalidParamException("PTUrl() - the protocol of [" + strUrl + "] is not http or https.");
			}
			strRest = XPStringUtility.Substring(strRest, iSchemeEnd + 3);

			int iFragment = XPStringUtility.IndexOf(strRest, '#');
			if (iFragment != -1)
			{
				strRest = XPStringUtility.Substring(strRest, 0, iFragment);
			}

			// The authority ends at the first '/' or '?'.
			int iAuthorityEnd = strRest.Length;
			int iSlash = XPStringUtility.IndexOf(strRest, '/');
			int iQuestion = XPStringUtility.IndexOf(strRest, '?');
			if (iSlash != -1 && iSlash < iAuthorityEnd)
			{
				iAuthorityEnd = iSlash;
			}
			if (iQuestion != -1 && iQuestion < iAuthorityEnd)
			{
				iAuthorityEnd = iQuestion;
			}
			string strAuthority = XPStringUtility.Substring(strRest, 0, iAuthorityEnd);
			string strPathAndQuery = XPStringUtility.Substring(strRest, iAuthorityEnd);

			// User information before '@' is not kept.
			int iAt = XPStringUtility.LastIndexOf(strAuthority, '@');
			if (iAt != -1)
			{
				strAuthority = XPStringUtility.Substring(strAuthority, iAt + 1);
			}
			int iColon = XPStringUtility.LastIndexOf(strAuthority, ':');
			if (iColon != -1)
			{
				m_strHost = XPStringUtility.Substring(strAuthority, 0, iColon);
				try
				{
					m_iPort = XPConvert.ToInteger(XPStringUtility.Substring(strAuthority, iColon + 1));
				}
				catch (Exception)
				{
					throw new OKInvalidParamException("PTUrl() - the port of [" + strUrl + "] is not a number.");
				}
				m_bPortGiven = true;
			}
			else
			{
				m_strHost = strAuthority;
				m_iPort = IsSecure() ? DEFAULT_PORT_HTTPS : DEFAULT_PORT_HTTP;
			}
			m_strHost = XPStringUtility.ToLowerCase(m_strHost);
			if (m_strHost.Length < 1)
			{
				throw new OKInvalidParamException("PTUrl() - [" + strUrl + "] has no host.");
			}

			int iQuery = XPStringUtility.IndexOf(strPathAndQuery, '?');
			if (iQuery != -1)
			{
				m_strPath = XPStringUtility.Substring(strPathAndQuery, 0, iQuery);
				m_strQuery = XPStringUtility.Substring(strPathAndQuery, iQuery);
			}
			else
			{
				m_strPath = strPathAndQuery;
				m_strQuery = "";
			}
			if (m_strPath.Length < 1)
			{
				m_strPath = "/";
			}
		}

		/// <summary>
		/// Resolves strRelativePath against strBasePath the way a browser resolves a link on a
		/// page: an absolute URL stands alone, "//host/..." takes the base protocol, "/..." the
		/// base protocol and authority, "?..." the base path, and anything else the base directory,
		/// with "." and ".." segments worked out.
		/// </summary>
		public static PTUrl ResolveUrl(PTOpenHttpService service, string strBasePath, string strRelativePath)
		{
			if (null == strRelativePath)
			{
				return new PTUrl(service, strBasePath);
			}
			string strRelative = XPStringUtility.Trim(strRelativePath);
			int iScheme = XPStringUtility.IndexOf(strRelative, "://");
			int iSlash = XPStringUtility.IndexOf(strRelative, '/');
			if (iScheme > 0 && (iSlash == -1 || iScheme < iSlash))
			{
				return new PTUrl(service, strRelative);
			}

			PTUrl urlBase = new PTUrl(service, strBasePath);
			if (XPStringUtility.StartsWith(strRelative, "//"))
			{
				return new PTUrl(service, urlBase.m_strProtocol + ":" + strRelative);
			}
			if (XPStringUtility.StartsWith(strRelative, "/"))
			{
				return new PTUrl(service, urlBase.GetProtocolAndAuthority() + RemoveDotSegments(strRelative));
			}
			if (strRelative.Length < 1)
			{
				return urlBase;
			}
			if (XPStringUtility.StartsWith(strRelative, "?"))
			{
				return new PTUrl(service, urlBase.GetProtocolAndAuthority() + urlBase.m_strPath + strRelative);
			}
			return new PTUrl(service, urlBase.GetProtocolAndAuthority() + RemoveDotSegments(urlBase.GetPath() + strRelative));
		}

		/// <summary>
		/// Works out "." and ".." segments of a path that starts with '/'; the query, if any, is
		/// left as it is. "/a/b/../c/./d" gives "/a/c/d".
		/// </summary>
		private static string RemoveDotSegments(string strPath)
		{
			string strQuery = "";
			int iQuery = XPStringUtility.IndexOf(strPath, '?');
			if (iQuery != -1)
			{
				strQuery = XPStringUtility.Substring(strPath, iQuery);
				strPath = XPStringUtility.Substring(strPath, 0, iQuery);
			}
			string[] arrSegments = strPath.Split('/');
			XPArrayList listOut = new XPArrayList();
			for (int i = 1; i < arrSegments.Length; i++)
			{
				string strSegment = arrSegments[i];
				bool bLast = (i == arrSegments.Length - 1);
				if (XPStringUtility.Compare(strSegment, ".") == 0)
				{
					if (bLast)
					{
						listOut.Add("");
					}
				}
				else if (XPStringUtility.Compare(strSegment, "..") == 0)
				{
					if (listOut.GetSize() > 0)
					{
						listOut.RemoveAt(listOut.GetSize() - 1);
					}
					if (bLast)
					{
						listOut.Add("");
					}
				}
				else
				{
					listOut.Add(strSegment);
				}
			}
			XPStringBuilder sb = new XPStringBuilder();
			for (int i = 0; i < listOut.GetSize(); i++)
			{
				sb.Append("/");
				sb.Append((string)listOut.GetElement(i));
			}
			if (sb.GetLength() == 0)
			{
				sb.Append("/");
			}
			sb.Append(strQuery);
			return sb.ToString();
		}

		#region IOKUrl Members

		/// <summary>
		/// Host and port, e.g. "www.host.com:80", even when the URL gave no port.
		/// </summary>
		public virtual string GetAuthority()
		{
			return m_strHost + ":" + m_iPort;
		}

		public virtual string GetAuthorityWithoutPort()
		{
			return m_strHost;
		}

		public virtual int GetPort()
		{
			return m_iPort;
		}

		public virtual bool IsSecure()
		{
			return XPStringUtility.Compare(m_strProtocol, PROTOCOL_HTTPS) == 0;
		}

		/// <summary>
		/// Path and query, as sent in the request line: "/dir/page.jsp?a=b".
		/// </summary>
		public virtual string GetUrlPath()
		{
			return m_strPath + m_strQuery;
		}

		/// <summary>
		/// The directory of the path, up to and with its last '/': "/dir/" for "/dir/page.jsp".
		/// </summary>
		public virtual string GetPath()
		{
			int iLastSlash = XPStringUtility.LastIndexOf(m_strPath, '/');
			return XPStringUtility.Substring(m_strPath, 0, iLastSlash + 1);
		}

		/// <summary>
		/// The whole path without the query: "/dir/page.jsp".
		/// </summary>
		public virtual string GetFullPath()
		{
			return m_strPath;
		}

		/// <summary>
		/// Lower-case protocol and host and always the port: "http://host:80/dir/page.jsp?a=b".
		/// URLs that differ only in case of those parts or in a default port written out or left
		/// out have the same canonical form.
		/// </summary>
		public virtual string GetCanonicalForm()
		{
			return m_strProtocol + "://" + GetAuthority() + GetUrlPath();
		}

		/// <summary>
		/// Protocol and authority without a trailing '/', with the port only when it is not the
		/// default one of the protocol or was written in the URL: "http://host:8080".
		/// </summary>
		public virtual string GetProtocolAndAuthority()
		{
			if (m_bPortGiven || m_iPort != (IsSecure() ? DEFAULT_PORT_HTTPS : DEFAULT_PORT_HTTP))
			{
				return m_strProtocol + "://" + GetAuthority();
			}
			return m_strProtocol + "://" + m_strHost;
		}

		#endregion

		public override string ToString()
		{
			return GetProtocolAndAuthority() + GetUrlPath();
		}
	}
}
