using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// Hands out gzip-compressed bodies decompressed (the caller asks for them with
	/// Accept-Encoding): when the response is in, a gzip body is replaced by its content and the
	/// Content-Encoding header is dropped, before the response is cached. A streamed body passes
	/// through as it came.
	/// </summary>
	public class PTCompressedDataProcessor : PTBaseProcessor
	{
		private const string HEADER_NAME_CONTENT_ENCODING = "Content-Encoding";
		private const string HEADER_NAME_CONTENT_LENGTH = "Content-Length";
		private const string ENCODING_GZIP = "gzip";

		public PTCompressedDataProcessor(PTOpenHttpService service) : base(service)
		{
		}

		public override string GetName()
		{
			return "PTCompressedDataProcessor";
		}

		public override bool OnRequestFinished(PTRequest req)
		{
			PTResponse response = req.GetResponse();
			if (null == response || null != response.GetResponseStream())
			{
				return true;
			}
			IOKHttpHeaders headers = response.GetResponseHeaders();
			string strEncoding = headers.GetHeader(HEADER_NAME_CONTENT_ENCODING);
			byte[] arrbBody = response.GetBodyAsBinary();
			if (null == strEncoding || XPStringUtility.IndexOf(XPStringUtility.ToLowerCase(strEncoding), ENCODING_GZIP) == -1
				|| null == arrbBody || arrbBody.Length == 0)
			{
				return true;
			}

			byte[] arrbContent = PTGZip.Unzip(arrbBody);
			Logger.Debug("OnRequestFinished() - decompressed {0} bytes of gzip data into {1} bytes for URL [{2}].", (object)arrbBody.Length, (object)arrbContent.Length, (object)req.GetRequestURL());
			response.SetBody(arrbContent);
			headers.RemoveHeader(HEADER_NAME_CONTENT_ENCODING);
			headers.RemoveHeader(HEADER_NAME_CONTENT_LENGTH);
			headers.SetHeader(HEADER_NAME_CONTENT_LENGTH, XPConvert.ToString(arrbContent.Length), false);
			return true;
		}
	}
}
