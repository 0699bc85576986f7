/*
 * Offers two static helpers for subportal display settings. getStyleSheetList fetches a theme list
 * over HTTP once and keeps its key=value lines in a static map for the rest of the process. On
 * each call it picks the entries whose key ends in -language.css for the given locale.
 * ConvertLayoutOptionsToTable splits a comma-separated key:value string into a hashtable.
 */
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.core.common;
using System;
namespace com.dalrilia.server.impl.community
{
	public class SubPortalUtils
	{
		/// <summary>
		/// Built by the first getStyleSheetList call and reused afterwards, so fromURL is not read
		/// again once this is set.
		/// </summary>
		private static IXPDictionary m_StyleMap = null;
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(SubPortalUtils));
		public static IXPDictionary getStyleSheetList(string fromURL, XPLocale locale)
		{
			if (null == SubPortalUtils.m_StyleMap)
			{
                SubPortalUtils.logger.Info("Retrieving community-themes.txt at {0}", fromURL);
				IOKHttpSession iOKHttpSession = InternalSession.GetHttpService().CreateHttpSession();
				IOKUrl iOKUrl = null;
				try
				{
					iOKUrl = InternalSession.GetHttpService().CreateUrl(fromURL);
				}
				catch (OKInvalidParamException oKInvalidParamException)
				{
					throw new XPException(oKInvalidParamException);
				}
				IOKHttpRequest iOKHttpRequest = iOKHttpSession.CreateRequest(iOKUrl);
				IOKRequestWaiter waiterObject = InternalSession.GetHttpService().GetWaiterObject();
				waiterObject.AddRequest(iOKHttpRequest);
				iOKHttpRequest.Submit();
				// Waits on the request for at most the request's own timeout before reading the
				// response.
				waiterObject.Wait((int)iOKHttpRequest.GetTimeout());
				IOKHttpResponse response = iOKHttpRequest.GetResponse();
				string bodyAsString = response.GetBodyAsString();
				XPStringBuilder xPStringBuilder = new XPStringBuilder();
				// Unicode escape sequences in the body are decoded before the lines are parsed.
				bool flag = CharsetConverter.DecodeUnicodeEscape(bodyAsString, xPStringBuilder);
				string text = xPStringBuilder.ToString();
                SubPortalUtils.logger.Debug(text);
				string seps = "\n\r";
				string text2 = "=";
                SubPortalUtils.m_StyleMap = new XPHashtable();
				XPStringTokenizer xPStringTokenizer = new XPStringTokenizer(text, seps);
				while (xPStringTokenizer.HasMoreTokens())
				{
					string text3 = xPStringTokenizer.GetNextToken();
					text3 = XPStringUtility.Trim(text3);
					int num = XPStringUtility.IndexOf(text3, text2);
					// A line is kept only when it contains = with at least one character after it,
					// and it is split at the first =. So "blue-en.css=Blue" is kept, while
					// "blue-en.css=" and lines without = are dropped.
					if (-1 != num && num + text2.Length < text3.Length)
					{
						string key = XPStringUtility.Substring(text3, 0, num);
						string xPWideString = XPStringUtility.Substring(text3, num + text2.Length);
                        SubPortalUtils.m_StyleMap.PutElement(key, xPWideString);
					}
				}
			}
			XPSortedDictionary xPSortedDictionary = new XPSortedDictionary();
            if (null != SubPortalUtils.m_StyleMap)
			{
                IXPEnumerator keys = SubPortalUtils.m_StyleMap.GetKeys();
				// With language en, the key "Blue-EN.css" lowercases to "blue-en.css", ends with
				// "-en.css" and is cut to "blue"; keys for other languages are skipped.
				string text4 = "-" + locale.GetLanguage() + ".css";
				while (keys.MoveNext())
				{
					string xPWideString = (string)keys.GetCurrent();
                    string xPWideString2 = (string)SubPortalUtils.m_StyleMap.GetElement(xPWideString);
					xPWideString = XPStringUtility.ToLowerCase(xPWideString);
					if (XPStringUtility.EndsWith(xPWideString, text4))
					{
						xPWideString = XPStringUtility.Substring(xPWideString, 0, XPStringUtility.LastIndexOf(xPWideString, text4));
						// The result is keyed and sorted by the display text, with the theme name
						// as the value, so two themes that share a display text keep only one
						// entry.
						xPSortedDictionary.PutElement(xPWideString2, xPWideString);
					}
				}
			}
			return xPSortedDictionary;
		}
		public static XPHashtable ConvertLayoutOptionsToTable(string _strOptions)
		{
			XPHashtable xPHashtable = new XPHashtable();
			if (_strOptions == null || 0 == XPStringUtility.Compare("", _strOptions))
			{
				return xPHashtable;
			}
			XPStringTokenizer xPStringTokenizer = new XPStringTokenizer(_strOptions, ",");
			while (xPStringTokenizer.HasMoreTokens())
			{
				string nextToken = xPStringTokenizer.GetNextToken();
				int num = XPStringUtility.IndexOf(nextToken, ':');
				// num > 0 drops tokens with no colon and tokens that start with one; for
				// "cols:2,wide,:x" only cols maps to "2".
				if (num > 0)
				{
					string key = XPStringUtility.Substring(nextToken, 0, num);
					string element = XPStringUtility.Substring(nextToken, num + 1, nextToken.Length);
					xPHashtable.PutElement(key, element);
				}
			}
			return xPHashtable;
		}
		public SubPortalUtils()
		{
		}
	}
}
