using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// Keeps the cookies of a request in the session's cookie database, in the jar (segment)
	/// named by the segment ID: the cookies of that jar and of the global jar that apply to the
	/// URL are sent with the request, and the cookies the response sets are stored in the request's
	/// jar. A CONNECT to a proxy gets no cookies.
	/// </summary>
	public class PTCookieProcessor : PTBaseProcessor
	{
		private string m_strSegmentID = PTCookieDatabase.SEGMENT_GLOBAL;
		private PTCookieDatabase m_cookieDB = null;

		public PTCookieProcessor(PTOpenHttpService service) : base(service)
		{
		}

		public override string GetName()
		{
			return "PTCookieProcessor";
		}

		public virtual void SetSegmentID(string strSegmentID)
		{
			m_strSegmentID = strSegmentID;
		}

		public virtual string GetSegmentID()
		{
			return m_strSegmentID;
		}

		public virtual void SetCookieDB(PTCookieDatabase cookieDB)
		{
			m_cookieDB = cookieDB;
		}

		public override bool OnRequestSubmitted(PTRequest req)
		{
			if (null == m_cookieDB || req.IsSettingUpTunnel())
			{
				return true;
			}
			// The global jar (the session's SetCookie(cookie)) goes with every request; the request's
			// own jar comes after it, so its cookies win by name.
			foreach (string strSegment in new string[] { PTCookieDatabase.SEGMENT_GLOBAL, m_strSegmentID })
			{
				PTCookie[] cookies = m_cookieDB.GetCookies(strSegment, req.GetRequestURL());
				if (null != cookies && cookies.Length > 0)
				{
					Logger.Debug("OnRequestSubmitted() - sending {0} cookies to [{1}].", (long)cookies.Length, req.GetRequestURL());
					req.GetRequestHeaders().SetCookies(cookies);
				}
			}
			return true;
		}

		public override bool OnResponseHeadersReceived(PTRequest req, IOKHttpHeaders responseHeaders)
		{
			if (null == m_cookieDB)
			{
				return true;
			}
			IXPEnumerator iterCookies = responseHeaders.GetCookies();
			while (iterCookies.MoveNext())
			{
				IOKHttpCookie cookie = (IOKHttpCookie)iterCookies.GetCurrent();
				Logger.Debug("OnResponseHeadersReceived() - storing cookie [{0}] from [{1}].", cookie.Name(), req.GetRequestURL());
				m_cookieDB.SetCookie(m_strSegmentID, cookie);
			}
			return true;
		}
	}
}
