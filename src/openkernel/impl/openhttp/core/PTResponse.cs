using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// PTResponse - the response to one request: its headers and either the whole body or, for a
	/// streamed response, the stream the body arrives through. Cached responses are shared
	/// between requests, so a response is not changed once it is handed out, except by the
	/// processors that finish it.
	/// </summary>
	public class PTResponse : PTOpenHttpBaseObject, IOKHttpResponse
	{
		private const string HEADER_NAME_CONTENT_TYPE = "Content-Type";
		private const string ATTRIBUTE_CHARSET = "charset";
		private const string DEFAULT_CHARSET = "UTF-8";

		private IOKHttpHeaders m_headers = null;
		/// <summary>
		/// The header block as received, kept to count the size of the response.
		/// </summary>
		private string m_strHeaders = null;
		private byte[] m_arrbBody = null;
		private IOKUrl m_url = null;
		private PTPassThroughStream m_stream = null;
		private XPHashtable m_htAttachments = new XPHashtable();

		/// <summary>
		/// A streamed response passes a null body and its stream; a complete one its body and a
		/// null stream.
		/// </summary>
		public PTResponse(PTOpenHttpService service, IOKHttpHeaders headers, string strHeaders, byte[] arrbBody, IOKUrl url, PTPassThroughStream stream)
			: base(service)
		{
			m_headers = headers;
			m_strHeaders = strHeaders;
			m_arrbBody = arrbBody;
			m_url = url;
			m_stream = stream;
		}

		#region IOKHttpResponse Members

		public virtual int GetResponseCode()
		{
			return m_headers.GetStatusCode();
		}

		public virtual IOKHttpHeaders GetResponseHeaders()
		{
			return m_headers;
		}

		/// <summary>
		/// Null for a streamed response; read its stream instead.
		/// </summary>
		public virtual byte[] GetBodyAsBinary()
		{
			return m_arrbBody;
		}

		/// <summary>
		/// The body decoded with GetCharset, or with UTF-8 when no charset is known. Returns null
		/// for a body that is not text (a MIME type other than text/* or an XML type), and for a
		/// streamed response.
		/// </summary>
		public virtual string GetBodyAsString()
		{
			if (null == m_arrbBody)
			{
				return null;
			}
			string strMimeType = m_headers.GetMimeType();
			if (null != strMimeType)
			{
				strMimeType = XPStringUtility.ToLowerCase(strMimeType);
				if (!XPStringUtility.StartsWith(strMimeType, "text/") && XPStringUtility.IndexOf(strMimeType, "xml") == -1)
				{
					Logger.Debug("GetBodyAsString() - body of type [{0}] is not text.", strMimeType);
					return null;
				}
			}
			string strCharset = GetCharset();
			return XPEncoding.GetString(m_arrbBody, null != strCharset ? strCharset : DEFAULT_CHARSET);
		}

		/// <summary>
		/// The charset of the body: the charset attribute of Content-Type, else the one its
		/// byte-order mark names, else for HTML the one of its META tag; null when none is found.
		/// </summary>
		public virtual string GetCharset()
		{
			string strCharset = m_headers.GetHeaderAttribute(HEADER_NAME_CONTENT_TYPE, ATTRIBUTE_CHARSET);
			if (null != strCharset && strCharset.Length > 0)
			{
				return XPStringUtility.Trim(strCharset.Trim('"', '\''));
			}
			if (null == m_arrbBody)
			{
				return null;
			}
			PTCharsetConverter converter = GetParentService().GetCharsetConverter();
			strCharset = converter.CheckBOM(m_arrbBody);
			if (null != strCharset)
			{
				return strCharset;
			}
			string strMimeType = m_headers.GetMimeType();
			if (null != strMimeType && XPStringUtility.IndexOf(XPStringUtility.ToLowerCase(strMimeType), "html") != -1)
			{
				strCharset = converter.GetCharsetFromMetaTag(m_arrbBody, false);
				if (null != strCharset && strCharset.Length > 0)
				{
					return strCharset;
				}
			}
			return null;
		}

		/// <summary>
		/// The stream of a streamed response; null for a complete one.
		/// </summary>
		public virtual IOKHttpInputStream GetResponseStream()
		{
			return m_stream;
		}

		public virtual IOKUrl GetUrl()
		{
			return m_url;
		}

		public virtual object GetAttachment(object key)
		{
			lock (m_htAttachments)
			{
				return m_htAttachments.GetElement(key);
			}
		}

		public virtual void SetAttachment(object key, object value)
		{
			lock (m_htAttachments)
			{
				m_htAttachments.PutElement(key, value);
			}
		}

		/// <summary>
		/// Writes the body to the file, replacing it; a streamed response writes an empty file.
		/// Failures are thrown as XPException.
		/// </summary>
		public virtual void WriteBodyToFile(string strFileName)
		{
			try
			{
				System.IO.File.WriteAllBytes(strFileName, null != m_arrbBody ? m_arrbBody : new byte[0]);
			}
			catch (Exception e)
			{
				throw new XPException(e);
			}
		}

		#endregion

		/// <summary>
		/// Size of the header block and the body, in bytes; the cache counts entries by it.
		/// </summary>
		public virtual long GetResponseSizeInBytes()
		{
			long lSize = (null != m_strHeaders) ? m_strHeaders.Length : 0;
			if (null != m_arrbBody)
			{
				lSize += m_arrbBody.Length;
			}
			return lSize;
		}

		/// <summary>
		/// Replaces the body, for the processors that decode it before it is handed out.
		/// </summary>
		public virtual void SetBody(byte[] arrbBody)
		{
			m_arrbBody = arrbBody;
		}
	}
}
