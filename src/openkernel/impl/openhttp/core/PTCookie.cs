/*
 * Represents one HTTP cookie as a name, value, domain, path, optional expiry and secure flag, and
 * tests it against request URLs. The constructors pass the domain through
 * PTHttpUtils.GetEffectiveHostName, and DoesApplyTo and IsAcceptableFrom normalize the URL host
 * the same way, so their suffix comparisons line up. TOString renders the cookie in Set-Cookie
 * style, formatting the expiry with the private date helpers at the bottom. PTCookieDomain and
 * PTCookieDatabase use Expired and MoreSpecificThan to filter and rank stored cookies.
 */
namespace com.dalrilia.openkernel.impl.openhttp.core {
	using System;

	using com.dalrilia.openkernel.http;

	using com.dalrilia.openfoundation.util;
	using com.dalrilia.openfoundation.internationalization;

	// Referenced classes of package com.dalrilia.openkernel.impl.OpenHttp.Core:
	// 			PTOpenHttpBaseObject, PTHttpUtils

	public class PTCookie : PTOpenHttpBaseObject, IOKHttpCookie
	{
		/// <summary>
		/// These are the lower-case attribute names that can follow the name=value pair. TOString
		/// writes only path, domain, expires and secure, and it uses its own literals rather than
		/// these constants.
		/// </summary>
		public const String MODIFIER_PATH = "path";
		public const String MODIFIER_EXPIRES = "expires";
		public const String MODIFIER_DOMAIN = "domain";
		public const String MODIFIER_SECURE = "secure";
		public const String MODIFIER_COMMENT = "comment";
		public const String MODIFIER_COMMENTURL = "commenturl";
		public const String MODIFIER_DISCARD = "discard";
		public const String MODIFIER_MAXAGE = "max-age";
		public const String MODIFIER_PORT = "port";
		public const String MODIFIER_HTTPONLY = "httponly";

		/// <summary>
		/// Every argument is stored as given except the domain, which passes through
		/// GetEffectiveHostName. The expiry may be null, and then Expired never reports true.
		/// </summary>
		public PTCookie(PTOpenHttpService service, String strName, String strValue, String strDomain, String strPath, XPDateTime dateExpire, bool bSecure) : base(service, "OpenKernel.OpenHttp.Cookies")
		{				
			m_sName = strName;
			m_sValue = strValue;
			m_sPath = strPath;
			m_sDomain = PTHttpUtils.GetEffectiveHostName(strDomain);
			m_bSecure = bSecure;
			m_dateExpire = dateExpire;
		}

		/// <summary>
		/// The cookie defaults to the URL's host without its port, the path "/", no expiry and not
		/// secure. It therefore matches any URL path that begins with a slash.
		/// </summary>
		public PTCookie(PTOpenHttpService service, String strName, String strValue, IOKUrl url) : this(service, strName, strValue, url.GetAuthorityWithoutPort(), "/", null, false)
			
		{
		}

		public override String ToString()
		{
			return TOString();
		}

		/// <summary>
		/// The string is built attribute by attribute, and each null attribute is skipped. For
		/// example, name "sid", value "42", path "/", a stored domain of "example.com" and no
		/// expiry give "sid=42; path=/; domain=example.com".
		/// </summary>
		public virtual String TOString()
		{
			XPStringBuilder buff = new XPStringBuilder();

			buff.Append(Name());
			buff.Append("=");
			buff.Append(Value());

			if (null != Path())
			{
				buff.Append("; path=");
				buff.Append(m_sPath);
			}

			if (null != Domain())
			{
				buff.Append("; domain=");
				buff.Append(m_sDomain);
			}

			// A null expiry leaves out the expires attribute entirely.
			if (null != DateExpire())
			{
				buff.Append("; expires=");
				buff.Append(PrintHttpDate(m_dateExpire));
			}

			if (Secure())
			{
				buff.Append("; secure");
			}

			return buff.ToString();
		}

		public virtual String Name()
		{
			return m_sName;
		}

		public virtual void Name(String name)
		{
			m_sName = name;
		}

		public virtual void Value(String value)
		{
			m_sValue = value;
		}

		public virtual String Value()
		{
			return m_sValue;
		}

		public virtual bool Secure()
		{
			return m_bSecure;
		}

		public virtual void Secure(bool bSecure)
		{
			m_bSecure = bSecure;
		}

		public virtual XPDateTime DateExpire()
		{
			return m_dateExpire;
		}

		public virtual void DateExpire(XPDateTime expireDate)
		{
			m_dateExpire = expireDate;
		}

		public virtual String Path()
		{
			return m_sPath;
		}

		public virtual void Path(String path)
		{
			m_sPath = path;
		}

		/// <summary>
		/// The setter lower-cases the domain and drops everything from the last colon on, so
		/// "Example.COM:8080" becomes "example.com" before normalization. The constructor does
		/// neither of these steps.
		/// </summary>
		public virtual void Domain(String strDomain)
		{			
			strDomain = XPStringUtility.ToLowerCase(strDomain);
			int iPort = XPStringUtility.LastIndexOf(strDomain, ':');
			if (-1 != iPort)
			{
				strDomain = XPStringUtility.Substring(strDomain, 0, iPort);
			}
			m_sDomain = PTHttpUtils.GetEffectiveHostName(strDomain);
		}

		public virtual String Domain()
		{
			return m_sDomain;
		}

		/// <summary>
		/// The expiry is compared with the current system time. A cookie with no expiry never
		/// counts as expired.
		/// </summary>
		public virtual bool Expired()
		{
			XPDateTime currentTime = new XPDateTime(XPSystem.GetCurrentTimeMilliSec());
			bool bRet = (null != m_dateExpire) && m_dateExpire.Before(currentTime);

			// The formatter is built only when debug logging is on, so that cost is paid only for
			// logging.
			if (Logger.IsDebugEnabled())
			{
				XPDateFormat sdtf = XPDateFormat.GetDateTimeInstance(1, 1, new XPLocale("en"), XPTimeZone.GetTimeZone("GMT"));
				Logger.Debug("Expired() - Returning [{0}]. Current time [{1}] Expiration time [{2}]",
					bRet ? "TRUE" : "FALSE", sdtf.Format(currentTime), null != m_dateExpire ? sdtf.Format(m_dateExpire) : "NOT SET");
			}

			return bRet;
		}

		/// <summary>
		/// A null rival always loses, so in a search that starts from null the first candidate
		/// wins. Cookies with different names are not ranked, and this returns true for them. For
		/// the same name, this cookie wins only if its domain and its path are both at least as
		/// long as the other's, so ties go to this cookie. Example: domains "a.example.com" vs
		/// "example.com" with paths "/" vs "/app" returns false, because the path is shorter.
		/// </summary>
		public virtual bool MoreSpecificThan(IOKHttpCookie that)
		{
			if (null == that)
			{
				return true;
			}

			bool bSameName = XPStringUtility.Compare(Name(), that.Name()) == 0;
			bool bMorePath = Path().Length >= that.Path().Length;
			bool bMoreDomain = Domain().Length >= that.Domain().Length;

			if (bSameName)
			{
				if (!bMoreDomain)
				{
					return false;
				}

				if (!bMorePath)
				{
					return false;
				}
			}

			return true;
		}

		public virtual bool DoesApplyTo(IOKUrl url)
		{		
			// check domain

			String strHostName = XPStringUtility.ToLowerCase(url.GetAuthorityWithoutPort()); // don't want port info when doing this work
			strHostName = PTHttpUtils.GetEffectiveHostName(strHostName);

			String strPath = url.GetFullPath();

			bool bGoodDomain = XPStringUtility.EndsWith(strHostName, Domain());
			bool bGoodPath	= XPStringUtility.StartsWith(strPath, Path());			
			
			return bGoodDomain && bGoodPath;
		}

		/// <summary>
		/// This gives the same result as DoesApplyTo, computed by the same host-suffix and
		/// path-prefix test.
		/// </summary>
		public virtual bool IsAcceptableFrom(IOKUrl url)
		{
			String strAccepted = XPStringUtility.ToLowerCase(url.GetAuthorityWithoutPort()); // don't want port info when doing this work
			String strHostName = PTHttpUtils.GetEffectiveHostName(strAccepted);

			// check domain
			String strPath = url.GetFullPath();

			bool bGoodDomain = XPStringUtility.EndsWith(strHostName, Domain());
			bool bGoodPath	= XPStringUtility.StartsWith(strPath, Path());
			
			if (bGoodDomain && bGoodPath)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The copy is built through the full constructor, so the domain passes through
		/// GetEffectiveHostName again. The expiry object is passed by reference, so the clone
		/// shares it with the original.
		/// </summary>
		public virtual PTCookie Clone()
		{
			PTCookie cookie = new PTCookie(GetParentService(), m_sName, m_sValue,
				m_sDomain, m_sPath, m_dateExpire, m_bSecure);

			return cookie;
		}
		// end clone

		private static String GetDayOfWeek(int iDay)
		{
			// The argument is used directly as an index into the array, counting from zero.
			String[] days = new String[]{"Sun", "Mon", "Tue", "Wed", "Thu", "Fri",
				"Sat"};
			return days[iDay];
		}

		private static String GetMonth(int iMonth)
		{
			String[] months = new String[]{"Jan", "Feb", "Mar", "Apr", "May", "Jun",
				"Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
			// The month is looked up as iMonth - 1, so this expects a 1-based month from 1 to 12.
			return months[iMonth - 1];
		}

		/// <summary>
		/// Builds text shaped like "Day, DD Mon YYYY HH:MM:SS GMT" from calendar fields. The day
		/// and the time parts are padded by IntTo2CharString. The trailing "GMT" is appended as
		/// fixed text.
		/// </summary>
		private static String PrintHttpDate(XPDateTime dateTime)
		{
			XPCalendar calTime = XPCalendar.GetInstance();
			calTime.SetTime(dateTime);

			XPStringBuilder strBuffer = new XPStringBuilder();
			strBuffer.Append(GetDayOfWeek(calTime.Get(7)));
			strBuffer.Append(", "); // $NON-NLS-1$
			strBuffer.Append(IntTo2CharString(calTime.Get(5)));
			strBuffer.Append(" "); // $NON-NLS-1$
			strBuffer.Append(GetMonth(calTime.Get(2)));
			strBuffer.Append(" "); // $NON-NLS-1$
			strBuffer.Append(calTime.Get(1));
			strBuffer.Append(" "); // $NON-NLS-1$
			strBuffer.Append(IntTo2CharString(calTime.Get(10)));
			strBuffer.Append(":"); // $NON-NLS-1$
			strBuffer.Append(IntTo2CharString(calTime.Get(12)));
			strBuffer.Append(":"); // $NON-NLS-1$
			strBuffer.Append(IntTo2CharString(calTime.Get(13)));
			strBuffer.Append(" "); // $NON-NLS-1$
			strBuffer.Append("GMT"); // $NON-NLS-1$

			return strBuffer.ToString();
		}

		/// <summary>
		/// Values up to 9 get a leading zero, so 7 becomes "07" while 12 stays "12".
		/// </summary>
		private static String IntTo2CharString(int i)
		{
			return (i > 9 ? "" : "0") + i;
		}

		// Instance Variables ------------------------------------------
		private String m_sPath = null;
		private String m_sName = null;
		private bool m_bSecure = false;
		/// <summary>
		/// Null means no expiry has been set.
		/// </summary>
		private XPDateTime m_dateExpire = null;
		private String m_sValue = null;
		private String m_sDomain = null;
	}
}
