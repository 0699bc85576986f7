/*
 * Picks one of the shared parser instances for a response, either from its mime type and request
 * URI or from one of the numeric TRANSFORM kinds; input that matches nothing yields null.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.portlet.transformers {
	public class TransformerMap {
		public const String c_strMimeType_HTML = "text/html";
		public const String c_strMimeType_JS = "application/x-javascript";
		public const String c_strMimeType_JS_TEXT = "text/javascript";
		public const String c_strMimeType_WML = "text/vnd.wap.wml";
		public const String c_strMimeType_WMLScript = "text/vnd.wap.wmlscript";
		public const String c_strMimeType_CSS = "text/css";
		public const String c_strMimeType_Text = "text/";

		public const String c_strFileExt_JS = ".js";

		public const int TRANSFORM_HTML = 1;
		public const int TRANSFORM_WML = 2;
		public const int TRANSFORM_WML_SCRIPT = 3;
		public const int TRANSFORM_JS = 4;
		public const int TRANSFORM_TEXT = 5;
		public const int TRANSFORM_CSS = 6;

		public static ITransformer GetTransformer(String sMimeType, String sRequestURI) {

			// A request URI ending in .js, in any letter case, selects the script parser before
			// the mime type is checked, so a request for "/x/App.JS" served as text/html still
			// gets the script parser.
			if (sRequestURI != null && XPStringUtility.EndsWith(XPStringUtility.ToLowerCase(sRequestURI),TransformerMap.c_strFileExt_JS)){
				return JSTurboParser.m_parser;
			}
			else if ((sMimeType == null) || (0 == XPStringUtility.Compare("", sMimeType)))
			{
				// A missing or empty mime type falls back to the HTML parser.
				return TurboParser.m_parser;
			}
			else 
			{
				if (0 == XPStringUtility.CompareIgnoreCase(sMimeType, c_strMimeType_HTML))
				{
					return TurboParser.m_parser;
				}
				else if (XPStringUtility.CompareIgnoreCase(sMimeType, c_strMimeType_JS) == 0 || 0 == XPStringUtility.CompareIgnoreCase(sMimeType, c_strMimeType_JS_TEXT))
				{
					return JSTurboParser.m_parser;
				}
				else if (0 == XPStringUtility.CompareIgnoreCase(sMimeType, c_strMimeType_CSS))
				{
					return CSSTurboParser.m_parser;
				}
				else if (0 == XPStringUtility.CompareIgnoreCase(sMimeType, c_strMimeType_WML))
				{
					return WMLTurboParser.m_parser;
				}
				else if (0 == XPStringUtility.CompareIgnoreCase(sMimeType, c_strMimeType_WMLScript))
				{
					return WMLScriptTurboParser.m_parser;
				}
				else if (XPStringUtility.StartsWith(sMimeType, c_strMimeType_Text))
				{
					// Any other type starting with text/, such as text/plain, gets the plain-text
					// parser; this check comes after the specific text/ types so that those are
					// matched first.
					return PlainTextParser.m_parser;
				}
				else
					return null;
			}
		}
		public static ITransformer GetTransformer(int iType)
		{
			// Values outside 1 to 6 return null.
			switch (iType)
			{
				case TRANSFORM_HTML:
					return TurboParser.m_parser;
				case TRANSFORM_JS:
					return JSTurboParser.m_parser;
				case TRANSFORM_TEXT:
					return PlainTextParser.m_parser;
				case TRANSFORM_WML:
					return WMLTurboParser.m_parser;
				case TRANSFORM_WML_SCRIPT:
					return WMLScriptTurboParser.m_parser;
				case TRANSFORM_CSS:
					return CSSTurboParser.m_parser;
				default:
					return null;
			}
		}
	}

}
