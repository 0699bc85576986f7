using System;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.portlet.providers
{
	
	/// <summary>
	/// This class stores the general constants which apply to generating portlet providers
	/// </summary>
	public class PortletProviderConstants
	{
        /// <summary>
        /// Property bag format codes, one for each kind of gadget initialization.
        /// </summary>
        public const int PT_PROPBAG_FORMAT_ASPGADGET_INIT = 6000;
        public const int PT_PROPBAG_FORMAT_HTTPGADGET_INIT = 6001;
        public const int PT_PROPBAG_FORMAT_INTRINSICGADGET_INIT = 6002;

        public PortletProviderConstants()
        {
        }

        public static string escapeJS(String s)
        {
            if (s == null)
                s = "";

            XPStringBuilder sb = new XPStringBuilder();
            int length = s.Length;

            for (int i = 0; i < length; i++)
            {
                char c = XPStringUtility.CharAt(s, i);
                switch (c)
                {
                    case '\\':
                        // The backslash must be doubled first in meaning, or the escapes added
                        // below would be read as different characters.
                        sb.Append("\\\\");
                        break;
                    case '¥':
                        sb.Append("&yen;");		// yen sign
                        break;
                    // convert < and > to unicode form for the chance that the attribute
                    //	is inserted as innerHTML and we'd end up with a script tag
                    // as the js string is already escaped '-characters so \u003c doesn't break it
                    case '<':
                        sb.Append("\\u003c");
                        break;
                    case '>':
                        sb.Append("\\u003e");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        // Carriage returns are dropped, so CRLF turns into a single \n escape.
                        sb.Append("");
                        break;
                    case '\t':
                        // Tabs become one space, not an escape sequence.
                        sb.Append(" ");
                        break;
                    case '\'':
                        sb.Append("\\'");
                        break;
                    case '"':
                        // Written as a unicode escape so the output can also sit inside a
                        // double-quoted HTML attribute without ending it.
                        sb.Append("\\u0022");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }

            return sb.ToString();
        }
	}
}
