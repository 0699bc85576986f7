/*
 * Stores cookies in named segments. Each segment maps a domain name to a PTCookieDomain bucket
 * that holds that domain's cookies by name and path. SetCookie rejects domains that fail
 * IsCookieDomainValid, creates the segment and domain buckets on first use, stores the cookie and
 * then notifies the single registered callback. Lookups walk every bucket in a segment whose name
 * is a suffix of the requested host, and for each cookie name they keep the candidate that
 * MoreSpecificThan prefers. The segment map is locked while segments are created, and each
 * segment's domain table is locked while it is enumerated or changed.
 */
namespace com.dalrilia.openkernel.impl.openhttp.core {
	using System;

	using com.dalrilia.openkernel.http;

	using com.dalrilia.openfoundation.util;

	// Referenced classes of package com.dalrilia.openkernel.impl.OpenHttp.Core:
	// 			PTOpenHttpBaseObject, PTCookie, PTHttpUtils, PTCookieDomain

	public class PTCookieDatabase : PTOpenHttpBaseObject
	{

		public const String SEGMENT_GLOBAL = "";

		public const String SEGMENT_PREFERRED_HOST = "com.dalrilia.openkernel.openhttp.impl.preferedhostsegment";

		public PTCookieDatabase(PTOpenHttpService service) : base(service, "OpenKernel.OpenHttp.Cookies")
		{
			m_tableSegments = new XPHashtable();
		}

		/// <summary>
		/// Only the first callback is kept. Later calls return false and leave it in place, and
		/// nothing here replaces or clears it.
		/// </summary>
		public virtual bool SetCallback(IOKSessionStateNotification callback)
		{
			if (null == m_callback)
			{
				m_callback = callback;
				return true;
			}
			return false;
		}

		/// <summary>
		/// A domain passes only if it starts with a dot and has another dot after the first
		/// character. So ".example.com" passes, while "example.com", ".com" and "localhost" fail.
		/// </summary>
		internal virtual bool IsCookieDomainValid(String strDomain)
		{
			if (XPStringUtility.CharAt(strDomain, 0) != '.' || XPStringUtility.IndexOf(strDomain, '.', 1) == -1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A rejected domain returns false and stores nothing. Otherwise the cookie goes into the
		/// bucket for its exact domain string, inside the segment (created if absent). A cookie
		/// with the same name and path there shares the same key.
		/// </summary>
		public virtual bool SetCookie(String strSegment, IOKHttpCookie cookie)
		{
			if (!IsCookieDomainValid(cookie.Domain()))
			{
				return false;
			}

			XPHashtable domainTable = GetSegmentDomains(strSegment);
			PTCookieDomain cookieDomain = GetCookieDomain(cookie.Domain(), domainTable, true);
			cookieDomain.SetCookie(cookie);

			// The callback runs after the cookie is stored and outside any lock.
			if (null != m_callback)
			{
				m_callback.OnSetCookie(strSegment, cookie);
			}

			return true;
		}

		/// <summary>
		/// Each bucket whose name is a suffix of strDomain offers its best path match for strName.
		/// A candidate replaces the current choice when MoreSpecificThan prefers it, which for the
		/// same name means its domain and its path are both at least as long. Returns null for a
		/// rejected domain or when nothing matches.
		/// </summary>
		public virtual PTCookie GetCookie(String strSegment, String strDomain, String strPath, String strName)
		{
			if (!IsCookieDomainValid(strDomain))
			{
				return null;
			}
			XPHashtable tableDomainHashes = GetSegmentDomains(strSegment);
			PTCookie cookieRet = null;

			// SetCookie locks this same table when adding a bucket, so no bucket appears during
			// the enumeration.
			lock (tableDomainHashes)
			{
				IXPEnumerator enum1 = tableDomainHashes.GetElements();
				while (enum1.MoveNext())
				{
					PTCookieDomain cookieDomain = (PTCookieDomain)enum1.GetCurrent();
					if (!cookieDomain.ContainsSubdomain(strDomain))
					{
						continue;
					}

					PTCookie newCookie = cookieDomain.GetCookie(strPath, strName);

					if (null != newCookie)
					{
						if (newCookie.MoreSpecificThan(cookieRet))
						{
							cookieRet = newCookie;
						}
					}
				}
			}

			return cookieRet;
		}

		public virtual PTCookie[] GetCookies(String strSegment, IOKUrl url)
		{
			// Uses the URL's normalized host without its port, its full path and its secure flag.
			return GetCookies(strSegment, PTHttpUtils.GetEffectiveHostName(url.GetAuthorityWithoutPort()), url.GetFullPath(), url.IsSecure());
		}

		/// <summary>
		/// Returns a table from each segment name to a list of that segment's unexpired cookies.
		/// Paths are ignored by passing an empty path to PTCookieDomain.GetCookies, so each bucket
		/// contributes one cookie per name: the one with the longest path.
		/// </summary>
		public virtual XPHashtable GetCookies()
		{
			XPHashtable cookiehash = new XPHashtable();

			String emptyPath = "";

			IXPEnumerator tableSegmentKeys = m_tableSegments.GetKeys();

			while (tableSegmentKeys.MoveNext())
			{
				XPArrayList cookies = new XPArrayList();

				String curSegment = (String)tableSegmentKeys.GetCurrent();

				XPHashtable tableDomainHashes = GetSegmentDomains(curSegment);

				lock (tableDomainHashes)
				{
					IXPEnumerator enumDomainHashes = tableDomainHashes.GetElements();

					while (enumDomainHashes.MoveNext())
					{
						PTCookieDomain cookieDomain = (PTCookieDomain)enumDomainHashes.GetCurrent();
						XPHashtable tableCookies = cookieDomain.GetCookies(emptyPath);
						IXPEnumerator enumCookieTable = tableCookies.GetElements();

						while (enumCookieTable.MoveNext())
						{
							PTCookie cookie = (PTCookie)enumCookieTable.GetCurrent();
							cookies.Add(cookie);
						}
					}
				}
				cookiehash.PutElement(curSegment, cookies);
			}
			return cookiehash;
		}

		/// <summary>
		/// Keeps at most one cookie per name across all matching buckets. Each bucket offers its
		/// unexpired cookies whose path prefixes strPath, and a later candidate replaces an earlier
		/// one only if MoreSpecificThan prefers it. Returns null for a rejected domain and an empty
		/// array when nothing matches.
		/// </summary>
		public virtual PTCookie[] GetCookies(String strSegment, String strDomain, String strPath, bool bSecure)
		{
			if (!IsCookieDomainValid(strDomain))
			{
				return null;
			}

			XPHashtable tableDomainHashes = GetSegmentDomains(strSegment);

			XPHashtable tableCookies = new XPHashtable();

			lock (tableDomainHashes)
			{
				IXPEnumerator domainEnum = tableDomainHashes.GetElements();
				while (domainEnum.MoveNext())
				{
					PTCookieDomain cookieDomain = (PTCookieDomain)domainEnum.GetCurrent();
					if (!cookieDomain.ContainsSubdomain(strDomain))
					{
						continue;
					}

					XPHashtable tableDomCookies = cookieDomain.GetCookies(strPath);
					IXPEnumerator enumCookieTable = tableDomCookies.GetElements();

					while (enumCookieTable.MoveNext())
					{
						PTCookie cookie = (PTCookie)enumCookieTable.GetCurrent();

						PTCookie existingCookie = (PTCookie)tableCookies.GetElement(cookie.Name());

						if
						(
							(null == existingCookie) ||
							(cookie.MoreSpecificThan(existingCookie))
						)
						{
							// A secure cookie passes only when bSecure is true. A cookie skipped
							// here leaves any earlier cookie of the same name in place.
							if (!cookie.Secure() || cookie.Secure() == bSecure)
							{
								tableCookies.PutElement(cookie.Name(), cookie);
							}
						}
					}
				}
			}

			Object[] arrCookies = tableCookies.GetArray(1);
			PTCookie[] arrRet = new PTCookie[arrCookies.Length];
			for (int i = 0; i < arrRet.Length; i++)
			{
				arrRet[i] = (PTCookie)arrCookies[i];
			}
			return arrRet;
		}

		/// <summary>
		/// Every segment is dropped at once, and the callback is not notified.
		/// </summary>
		public virtual void Clear()
		{
			m_tableSegments.Clear();
		}

		/// <summary>
		/// The first request for a segment creates and registers an empty domain table, so even
		/// read-only lookups add segments. The lock stops two callers from creating separate tables
		/// for the same segment.
		/// </summary>
		private XPHashtable GetSegmentDomains(String strSegment)
		{
			lock (m_tableSegments)
			{
				XPHashtable tableDomainHashes = (XPHashtable)m_tableSegments.GetElement(strSegment);
				if (null == tableDomainHashes)
				{
					tableDomainHashes = new XPHashtable();
					m_tableSegments.PutElement(strSegment, tableDomainHashes);
				}
				return tableDomainHashes;
			} // end sync
		}

		/// <summary>
		/// With bCreateNew false, an unknown domain yields null. Its only caller here, SetCookie,
		/// passes true.
		/// </summary>
		private PTCookieDomain GetCookieDomain(String strDomainName, XPHashtable hashDomains, bool bCreateNew)
		{
			lock (hashDomains)
			{
				PTCookieDomain cookieDomain = (PTCookieDomain)hashDomains.GetElement(strDomainName);

				if ((null == cookieDomain) && bCreateNew)
				{
					cookieDomain = new PTCookieDomain(GetParentService(), strDomainName);
					hashDomains.PutElement(strDomainName, cookieDomain);
				}
				return cookieDomain;
			} // end sync

		}

		private XPHashtable m_tableSegments;

		private IOKSessionStateNotification m_callback = null;
	}
}
