using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// Follows redirects and does form logins. A redirect (301, 302, 303, 307) is followed only
	/// when its target lies in the request's redirect space; the follow-up request is linked to
	/// the redirected one, keeps the headers marked to be kept on redirects, and is a GET except
	/// after a 307, which repeats the method and body. When a response comes from a URL that
	/// matches the login form pattern, the login data is posted to the post-to URL, once per
	/// request.
	/// </summary>
	public class PTRedirectProcessor : PTBaseProcessor
	{
		private const string HEADER_NAME_LOCATION = "Location";
		private const string HEADER_NAME_HOST = "Host";
		private const string HEADER_NAME_CONTENT_TYPE = "Content-Type";
		private const string CONTENT_TYPE_FORM = "application/x-www-form-urlencoded";

		private IOKRedirectSpace m_redirectSpace = null;
		private string m_strLoginFormPattern = null;
		private IOKUrl m_urlPostTo = null;
		private byte[] m_arrbLoginPostData = null;
		private bool m_bLoginPosted = false;

		public PTRedirectProcessor(PTOpenHttpService service) : base(service)
		{
		}

		public override string GetName()
		{
			return "PTRedirectProcessor";
		}

		public virtual void SetRedirectSpace(IOKRedirectSpace redirectSpace)
		{
			m_redirectSpace = redirectSpace;
		}

		public virtual void SetLoginFormPattern(string strLoginFormPattern)
		{
			m_strLoginFormPattern = strLoginFormPattern;
		}

		public virtual void SetPostToUrl(IOKUrl urlPostTo)
		{
			m_urlPostTo = urlPostTo;
		}

		public virtual void SetLoginPostData(byte[] arrbLoginPostData)
		{
			m_arrbLoginPostData = arrbLoginPostData;
		}

		public override bool OnRequestFinished(PTRequest req)
		{
			// A request another processor has already linked, and a proxy CONNECT, are left alone.
			if (null != req.GetChildRequest() || req.IsSettingUpTunnel() || OKHttpRequestState.DONE != req.GetRequestState())
			{
				return true;
			}
			PTResponse response = req.GetResponse();
			if (null == response)
			{
				return true;
			}

			int iCode = response.GetResponseCode();
			if (301 == iCode || 302 == iCode || 303 == iCode || 307 == iCode)
			{
				string strLocation = response.GetResponseHeaders().GetHeader(HEADER_NAME_LOCATION);
				if (null == strLocation || null == m_redirectSpace)
				{
					return true;
				}
				IOKUrl urlTarget = PTUrl.ResolveUrl(GetParentService(), req.GetRequestURL().ToString(), strLocation);
				if (!m_redirectSpace.Match(urlTarget))
				{
					Logger.Debug("OnRequestFinished() - redirect from [{0}] to [{1}] leaves the redirect space. Not following it.", req.GetRequestURL(), urlTarget);
					return true;
				}
				Logger.Debug("OnRequestFinished() - following redirect {0} from [{1}] to [{2}].", (object)iCode, (object)req.GetRequestURL(), (object)urlTarget);
				PTRequest redirect = req.CreateLinkedRequest(urlTarget);
				CopyHeadersKeptOnRedirects(req, redirect);
				if (307 == iCode)
				{
					redirect.GetRequestHeaders().SetMethod(req.GetRequestHeaders().GetMethod());
					redirect.SetRequestBody(req.GetRequestBody());
				}
				redirect.Submit();
			}
			else if (null != m_strLoginFormPattern && null != m_urlPostTo && !m_bLoginPosted
				&& PTHttpUtils.URLMatchesPattern(req.GetRequestURL().GetCanonicalForm(), m_strLoginFormPattern))
			{
				m_bLoginPosted = true;
				Logger.Debug("OnRequestFinished() - [{0}] is the login form. Posting the login data to [{1}].", req.GetRequestURL(), m_urlPostTo);
				PTRequest login = req.CreateLinkedRequest(m_urlPostTo);
				CopyHeadersKeptOnRedirects(req, login);
				login.GetRequestHeaders().SetMethod(PTHttpHeaders.METHOD_POST);
				login.GetRequestHeaders().RemoveHeader(HEADER_NAME_CONTENT_TYPE);
				login.GetRequestHeaders().SetHeader(HEADER_NAME_CONTENT_TYPE, CONTENT_TYPE_FORM, false);
				login.SetRequestBody(m_arrbLoginPostData);
				login.Submit();
			}
			return true;
		}

		/// <summary>
		/// Copies the headers set to be kept on redirects; Host comes from the new URL.
		/// </summary>
		private void CopyHeadersKeptOnRedirects(PTRequest from, PTRequest to)
		{
			PTHttpHeaders headersFrom = (PTHttpHeaders)from.GetRequestHeaders();
			IXPEnumerator iterNames = headersFrom.GetHeaderNames();
			while (iterNames.MoveNext())
			{
				PTHttpSingleHeader header = headersFrom.GetSingleHeader((string)iterNames.GetCurrent());
				if (null != header && header.PreserveOnRedirects() && XPStringUtility.CompareIgnoreCase(header.Name(), HEADER_NAME_HOST) != 0)
				{
					to.GetRequestHeaders().SetHeader(header.Name(), header.Value(), true);
				}
			}
		}
	}
}
