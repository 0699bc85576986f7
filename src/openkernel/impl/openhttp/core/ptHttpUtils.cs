using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.openhttp.interfaces;
using com.dalrilia.openkernel.http;
namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// PTHttpUtils -
	/// A Utilities class with common miscellaneous utility routines used within OpenHTTP
	/// </summary>
	public class PTHttpUtils
	{

		/// <summary>
		/// Appends one "name=value" pair to a form body. When the builder is null a new one is
		/// created with no leading "&amp;", so callers pass null for the first argument and keep
		/// the returned builder for later ones.
		/// </summary>
		public static XPStringBuilder AddHtmlFormArg(XPStringBuilder strbHtmlForm, String strVariableName, String strVariableValue, bool bEncodeArguments) 
		{
			String strEncodedName;
			String strEncodedValue;
			if (bEncodeArguments) {
                strEncodedName = EncodeArgument(strVariableName);
                strEncodedValue = EncodeArgument(strVariableValue);
			} else {
				strEncodedName = strVariableName;
				strEncodedValue = strVariableValue;
			}
			String str = strEncodedName + "=" + strEncodedValue;
			if ((strbHtmlForm) == null) {
				strbHtmlForm = new XPStringBuilder();
				strbHtmlForm.Append(str);
			} else {
				strbHtmlForm.Append("&");
				strbHtmlForm.Append(str);
			}
			return strbHtmlForm;
		}

		/// <summary>
		/// Internal utility function to encode arguments.
		/// </summary>
		static String EncodeArgument(String strArg) {
			int len = strArg.Length;
			// Every character kept needs at most three output characters ("%" plus two hex digits
			// for values below 128), so the builder is sized to avoid growth in that case.
			XPStringBuilder sb = new XPStringBuilder(len * 3);
			for (int nIndex = 0; nIndex < len; nIndex++) {
				char c = XPStringUtility.CharAt(strArg, nIndex);
				// Only letters and digits pass through unchanged. Everything else, including
				// spaces and "-", "_" and ".", becomes "%" plus two hex digits for each byte of
				// the char's UTF-8 form.
				if (XPCharacterUtility.IsLetterOrDigit(c)) {
					sb.Append((char)c);
				} else {
					int nCount = (Char.IsHighSurrogate(c) && nIndex + 1 < len && Char.IsLowSurrogate(strArg[nIndex + 1])) ? 2 : 1;
					byte[] arrBytes = System.Text.Encoding.UTF8.GetBytes(strArg.Substring(nIndex, nCount));
					nIndex += nCount - 1;
					for (int b = 0; b < arrBytes.Length; b++) {
						sb.Append('%');
						sb.Append(arrBytes[b].ToString("x2"));
					}
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// Returns the effective hostname postfix for a particular host name.
		/// </summary>
		/// <param name="strDomain">The host name</param>
		/// <returns>The host name postfix</returns>
		public static String GetEffectiveHostName(String strDomain) 
		{
			// The result is lower-cased, so comparisons against it are case-insensitive. A name
			// without a dot gets ".local" appended, e.g. "intranet" becomes ".intranet.local".
			strDomain = XPStringUtility.ToLowerCase(strDomain);
			if (-1 == XPStringUtility.IndexOf(strDomain, '.')) {
				return ('.' + strDomain + ".local");
			} else if (XPStringUtility.CharAt(strDomain, 0) != '.') {
				return '.' + strDomain;
			} else {
				return strDomain;
			}
		}

		/// <summary>
		/// Convert a configuration string of the format "dns:port;dns:port;..." into
		/// a set of OKIPAddress objects.
		/// </summary>
		/// <param name="strConfigValue">Cfg Value</param>
		/// <param name="syncResolver">The DNS resolver to use</param>
		/// <returns>An array of IP Addresses</returns>
		public static OKIPAddress[] ConfigStringToIPAddresses(String strConfigValue, IOKDNSResolver syncResolver) 
		{
			XPStringTokenizer st = new XPStringTokenizer(strConfigValue, ";");
			// The array holds one entry per token, in the same order as the weights: the first
			// resolved address, or null when the token resolves to nothing.
			OKIPAddress[] arrRet = new OKIPAddress[st.GetTokenCount()];
			int nAddresses = 0;
			while ((st.HasMoreTokens()) && (nAddresses < arrRet.Length)) {
				String strToken = st.GetNextToken();
				// Anything after "#" is a weight (see ConfigStringToIPWeights) and is dropped
				// before resolution.
				int nHashPos = XPStringUtility.IndexOf(strToken, "#");
				if (-1 != nHashPos) {
					strToken = XPStringUtility.Substring(strToken, 0, nHashPos);
				}
				OKIPAddress[] arrIPAddrs;
				// A host without a port defaults to 80, e.g. "srv1#3" resolves as "srv1:80".
				if (XPStringUtility.IndexOf(strToken, ":") == -1) {
					arrIPAddrs = syncResolver.GetIPAddresses(strToken + ":80");
				} else {
					arrIPAddrs = syncResolver.GetIPAddresses(strToken);
				}
				arrRet[nAddresses++] = (arrIPAddrs.Length > 0) ? arrIPAddrs[0] : null;
			}
			return arrRet;
		}
		/// <summary>
		/// Convert a configuration string of the format "dns;dns;..." into 
		/// a set of OKIPAddress objects.
		/// </summary>
		/// <param name="strConfigValue">The configuration information.</param>
		/// <param name="syncResolver">The DNS resolver to use.</param>
		/// <returns>An array of IP Addresses</returns>
		public static OKIPAddress[] ConfigStringToIPAddressesSubst(String strConfigValue, IOKDNSResolver syncResolver) {
            XPStringTokenizer st = new XPStringTokenizer(strConfigValue, ";");
			OKIPAddress[] arrRet = new OKIPAddress[st.GetTokenCount()];
			int nAddresses = 0;
			while ((st.HasMoreTokens()) && (nAddresses < arrRet.Length)) {
				String strToken = st.GetNextToken();
				OKIPAddress[] arrIPAddrs = syncResolver.GetIPAddresses(strToken);
				if (arrIPAddrs.Length > 0) {
					arrRet[nAddresses++] = arrIPAddrs[0];
				}
			}
			// A token that resolves to nothing is left out, so the array holds no null entries.
			Array.Resize(ref arrRet, nAddresses);
			return arrRet;
		}
		/// <summary>
		/// Convert a configuration string of the format "dns#weight;dns#weight;..." into
		/// an array of numbers.
		/// </summary>
		/// <param name="strConfigValue">Cfg Value</param>
		/// <returns>An array of IP Address weights</returns>

		public static int[] ConfigStringToIPWeights(String strConfigValue) {
			XPStringTokenizer st = new XPStringTokenizer(strConfigValue, ";");
			int[] arrRet = new int[st.GetTokenCount()];
			int nAddresses = 0;
			while ((st.HasMoreTokens()) && (nAddresses < arrRet.Length)) {
				String strToken = st.GetNextToken();
				int nHashPos = XPStringUtility.IndexOf(strToken, "#");
				// A missing weight counts as 1. For example, "a#3;b" yields {3, 1}, in the same
				// order as the addresses.
				if (-1 == nHashPos) {
					strToken = "1";
				} else {
                    strToken = XPStringUtility.Substring(strToken, nHashPos + 1);
				}
				arrRet[nAddresses++] = XPConvert.ToInteger(strToken);
			}
			return arrRet;
		}

		/// <summary>
		/// Wildcard match where "*" stands for any run of characters. The pieces between asterisks
		/// must appear in the URL in order and without overlap. Matching is not anchored, so
		/// "foo.com" matches "xfoo.com.y". A pattern that is empty or only asterisks matches
		/// everything.
		/// </summary>
		public static bool URLMatchesPattern(String sURL, String sPattern) {
			XPArrayList tokens = new XPArrayList();
			int iAsterisk;
            while ((iAsterisk = XPStringUtility.IndexOf(sPattern, '*')) != -1) 
            {
                String sToken = XPStringUtility.Substring(sPattern, 0, iAsterisk);
				if (sToken != null && sToken.Length > 0) 
                {
                    tokens.Add(sToken);
                }
                sPattern = XPStringUtility.Substring(sPattern, iAsterisk + 1);
            }
			if (sPattern.Length > 0) {
				tokens.Add(sPattern);
			}
			iAsterisk = 0;
			for (int n = 0; n < tokens.GetSize(); n++) {
				String sToken = (String) tokens.GetElement(n);
				// The search resumes after the previous match, which forces the pieces to appear
				// in left-to-right order.
				iAsterisk = XPStringUtility.IndexOf(sURL, sToken, iAsterisk);
				if (iAsterisk == -1) {
					return false;
				}
                iAsterisk += sToken.Length;
			}
			return true;
		}
	}
} // namespace com.dalrilia.openkernel.impl.openhttp.core
