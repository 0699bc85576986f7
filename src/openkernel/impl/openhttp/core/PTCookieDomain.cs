/*
 * Holds one domain's cookies in a table keyed by name and path, so each name/path pair keeps a
 * single cookie. The constructor lower-cases the domain name and splits off anything after the
 * last colon as the port. Lookups skip expired cookies and, for each name, pick the cookie with
 * the longest path that prefixes the request path. Every method that reads or changes the table
 * locks the instance.
 */
namespace com.dalrilia.openkernel.impl.openhttp.core {
	using System;

	using com.dalrilia.openkernel.http;

	using com.dalrilia.openfoundation.util;

	// Referenced classes of package com.dalrilia.openkernel.impl.OpenHttp.Core:
	// 			PTOpenHttpBaseObject, PTCookie

	public class PTCookieDomain : PTOpenHttpBaseObject
	{

		public PTCookieDomain(PTOpenHttpService service, String strDomainName) : base(service, "OpenKernel.OpenHttp.Cookies")
		{
			m_strDomainName = XPStringUtility.ToLowerCase(strDomainName);
			int iPort = XPStringUtility.LastIndexOf(m_strDomainName, ':');
			if (-1 != iPort)
			{
				m_strDomainPort = XPStringUtility.Substring(m_strDomainName, iPort + 1);
				m_strDomainName = XPStringUtility.Substring(m_strDomainName, 0, iPort);
			}
			m_hashDomainCookies = new XPHashtable();
		}

		private String MakeKey(IOKHttpCookie cookie)
		{
			return MakeKey(cookie.Name(), cookie.Path());
		}

		/// <summary>
		/// For example, name "sid" and path "/app" give the key "sid:/app".
		/// </summary>
		private String MakeKey(String strName, String strPath)
		{
			return strName + ":" + strPath;
		}

		public virtual bool SetCookie(IOKHttpCookie cookie)
		{
			lock (this)
			{
				return null != m_hashDomainCookies.PutElement(MakeKey(cookie), cookie);
			}
		}

		public virtual bool IsEmpty()
		{
			lock (this)
			{
				return m_hashDomainCookies.IsEmpty();
			}
		}

		public virtual bool Remove(PTCookie cookie)
		{
			lock (this)
			{
				return null != m_hashDomainCookies.RemoveElement(MakeKey(cookie));
			}
		}

		public virtual void RemoveAll(String sPath)
		{
			lock (this)
			{
				m_hashDomainCookies.Clear();
			}
		}

		/// <summary>
		/// The exact name/path key is tried first. If it is missing or expired, every cookie with
		/// that name whose path prefixes sPath is scanned, and the longest path wins. For sPath
		/// "/app/x", a cookie at "/app" beats one at "/". Returns null when no cookie qualifies.
		/// </summary>
		public virtual PTCookie GetCookie(String sPath, String sName)
		{
			lock (this)
			{
				PTCookie cookie = (PTCookie)m_hashDomainCookies.GetElement(MakeKey(sName, sPath));

				if (null == cookie || cookie.Expired())
				{
					cookie = null;
					IXPEnumerator enumElements = m_hashDomainCookies.GetElements();
					while (enumElements.MoveNext())
					{
						PTCookie cookieTemp = (PTCookie)enumElements.GetCurrent();

						if (XPStringUtility.Compare(sName, cookieTemp.Name()) == 0 &&
							XPStringUtility.StartsWith(sPath, cookieTemp.Path()) &&
							!cookieTemp.Expired())
						{
							if ((null == cookie) || (cookie.Path().Length < cookieTemp.Path().Length))
							{
								cookie = cookieTemp;
							}
						}
					}
				}

				return cookie;
			}
		}

		/// <summary>
		/// A cookie qualifies if its path prefixes strPath, or if strPath is empty, and it is not
		/// expired. For each name the longest path wins, and on equal lengths the first one seen
		/// stays.
		/// </summary>
		public virtual XPHashtable GetCookies(String strPath)
		{
			lock (this)
			{
				XPHashtable tableCookies = new XPHashtable();
				IXPEnumerator enumElements = m_hashDomainCookies.GetElements();

				while (enumElements.MoveNext())
				{
					PTCookie cookie = (PTCookie)enumElements.GetCurrent();

					PTCookie existingCookie = (PTCookie)tableCookies.GetElement(cookie.Name());

					if
					(
						( // if it's the longest path (or generally a better match path-wise)
							XPStringUtility.StartsWith(strPath, cookie.Path()) ||
							strPath.Length < 1?
							true
							:
							false
						)
						&&
						!cookie.Expired()
					)
					{
						if (null == existingCookie || existingCookie.Path().Length < cookie.Path().Length)
						{
							tableCookies.PutElement(cookie.Name(), cookie);
						}
					}
				}
				return tableCookies;
			}
		}

		public virtual bool ContainsSubdomain(String strDomain)
		{
			return XPStringUtility.EndsWith(XPStringUtility.ToLowerCase(strDomain), m_strDomainName);
		}

		private String m_strDomainName;
		/// <summary>
		/// Holds the text after the last colon, or null when the name had no colon.
		/// </summary>
		private String m_strDomainPort;
		private XPHashtable m_hashDomainCookies;
	}
}
