/*
 * Stateless string helpers for the logging code: a single-character delimiter split with a limit
 * rule, a one-cut split, log-name validation, character replacement, control-character escaping,
 * placeholder formatting over XPFormat, and date and time text built from OLCalendar. isDottedQuad
 * builds on split, FormatMessageWithException builds on FormatMessage, and the date builders read
 * OLCalendar fields directly. Null input is handled method by method: split returns an empty
 * array, replaceChar and encodeWhiteSpaceAsVisible return null, and validateOpenLogName throws.
 */
namespace com.dalrilia.openlog.impl.util {
using System;
    using com.dalrilia.openfoundation.util;
    using XPArrayList = com.dalrilia.openfoundation.util.XPArrayList;
    using XPStringTokenizer = com.dalrilia.openfoundation.util.XPStringTokenizer;
    using XPFormat = com.dalrilia.openfoundation.util.XPFormat;
    using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
    using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
    using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
    using OKLogInvalidNameException = com.dalrilia.openkernel.log.OKLogInvalidNameException;

	public class StringUtils {

		//
		// A fast split method, modeled after the Java 1.4 method (which isnt allowed)
		//
		public static String[] split(String s, String delim, int limit) {
			// A limit of 0 splits fully and drops trailing blank entries. A positive limit caps
			// the entry count, and the last entry then holds the unsplit rest. A negative limit
			// splits fully and keeps trailing blanks.
			Boolean keepAll = (0 == limit);
			Boolean keepIf = (limit > 0);

			if (null == s) {
				return new String[0];
			}
			// An empty string gives an empty array when limit is 0, and a one-element array
			// holding "" for any other limit.
			if (0 == s.Length) {
				if (keepAll) {
					return new String[0];
				}
				return new String[] { s };
			}
			// With no usable delimiter, or a limit of 1, the input comes back whole as the only
			// entry.
			if ((null == delim) || (0 == delim.Length) || (1 == limit)) {
				return new String[] { s };
			}
			// Only the first character of delim is used, so "ab" splits on 'a' alone. The loop
			// below relies on each delimiter coming back as its own token, so runs of delimiters
			// can become blank entries.
			String singleDelim = XPStringUtility.Substring(delim, 0, 1);
			XPStringTokenizer objToke = new XPStringTokenizer(s, singleDelim, true);
			XPArrayList arr = new XPArrayList(50);
			// Indexes into arr of the last non-blank entry and of the last entry; -1 means none
			// yet.
			int lastNonBlank = -1;
			int lastIndex = -1;
			// Starting true makes a leading delimiter produce a blank first entry: ",a" gives {"",
			// "a"}.
			Boolean isPrevBlank = true;
			Boolean overLimit = false;
			XPStringBuilder sb = null;
			// Set once a token arrives after the cap; sb then holds the remainder, which becomes
			// one extra final entry.
			Boolean wasBehindForLimit = false;
			if (keepIf) {
				sb = new XPStringBuilder(s.Length);
			}
			while (objToke.HasMoreTokens()) {
				String tok = objToke.GetNextToken();
				Boolean isDelim = singleDelim.Equals(tok);
				// Past the cap, tokens are joined into the remainder. The first delimiter after
				// the last capped entry only separated it and is dropped, unless that entry was a
				// blank made from a delimiter, in which case it is content: ",,a" with limit 2
				// gives {"", ",a"}.
				if (overLimit) {
					// add to final string
					if (wasBehindForLimit || isDelim == false || isPrevBlank) { // now fix the trailing delim
						sb.Append(tok);
					}
					wasBehindForLimit = true;
				}
				else {
					if (isDelim) {
						// A delimiter at the start or right after another delimiter marks an empty
						// field, while one after a word only ends that word: "a,,b" with limit 0
						// gives {"a", "", "b"}.
						if (isPrevBlank) { // at least one leading blank entry
							arr.Add("");
							++lastIndex;
						}
					}
					else {
						arr.Add(tok);
						++lastIndex;
						lastNonBlank = lastIndex;
					}
					isPrevBlank = isDelim;
					// With limit L, capping at index L-2 leaves slot L-1 for the remainder. For
					// limit 2 on "a,b,c", "a" lands at index 0, the cap turns on, and the rest
					// becomes "b,c", giving {"a", "b,c"}.
					if (keepIf && lastIndex >= (limit - 2)) {
						// next is the last one, stop it here
						overLimit = true;
					}
				} // end else
			} // end while
			// A trailing delimiter adds one final blank entry, except when limit is 0 or when the
			// remainder already absorbed it: limit -1 on "a," gives {"a", ""}.
			if (isPrevBlank && !keepAll && !wasBehindForLimit) {
				// set ending to blank also
				arr.Add("");
				++lastIndex;
			}
			int top;
			// Trimming to the last non-blank turns "a,," into {"a"} and ",," into an empty array,
			// since lastNonBlank stays -1.
			if (keepAll) { // chop off blank entries at the end
				top = lastNonBlank;
			}
			else { // leave blank entries at the end
				top = lastIndex;
			}
			int howMany = top + 1;
			// Reserves the slot for the remainder text held in sb.
			if (wasBehindForLimit) {
				++howMany; // we have one more transition to add
			}

			String[] ret = new String[howMany];
			// Only here can arr hold blanks beyond top, so the copy is element by element. In
			// every other case arr holds exactly top+1 entries, and ToArray fills the front of
			// ret.
			if (keepAll && isPrevBlank) {
				// trailing entries are blank, copy only up to the last non-blank one
				for (int i = 0; i <= top; ++i) {
					ret[i] = (String) arr.GetElement(i);
				}
			}
			else {
				// use the built in method to do a copy on exactly what we have
				arr.ToArray((Object[]) ret);
				// The remainder fills the reserved last slot, "b,c" in the limit 2 example.
				if (wasBehindForLimit) {
					ret[howMany - 1] = sb.ToString();
				}
			}
			return ret;
		}

		//
		// Cut the string on one occurrence of a delimiter.
		// Remove the delimiter, and return the delimiter as the middle
		// string in the result. 
		// If not found, return the whole string first, "" 2nd,
		// and "" 3rd respectively.
		// 
		//   example1: "a/b" delim:"/" 
		//  returns: {"a", "/", "b"}
		//   example2: "a/b" delim:"x" 
		//  returns: {"a/b", "", ""}
		public static String[] splitOnOneDelimiter(String wholeString, String delimiter, Boolean useLastOccurrence) {
			String[] res;
			String firstPart;
			String middlePart;
			String lastPart;
			int iIndexOf;
			// Picks the cut point. On "a/b/c" with "/", the last occurrence gives {"a/b", "/",
			// "c"} and the first gives {"a", "/", "b/c"}. An empty middle entry is how callers can
			// tell the delimiter was absent.
			if (useLastOccurrence) {
				iIndexOf = XPStringUtility.LastIndexOf(wholeString, delimiter);
			}
			else {
				iIndexOf = XPStringUtility.IndexOf(wholeString, delimiter);
			}
			if (-1 == iIndexOf) { // none found
				firstPart = wholeString;
				middlePart = "";
				lastPart = "";
			}
			else {
				firstPart = XPStringUtility.Substring(wholeString, 0, iIndexOf);
				middlePart = delimiter;
				// The cut skips the whole delimiter length, so multi-character delimiters are
				// removed whole: "a::b" with "::" gives {"a", "::", "b"}.
				lastPart = XPStringUtility.Substring(wholeString, iIndexOf + delimiter.Length);
			}
			res = new String[] { firstPart, middlePart, lastPart };
			return res;
		}

		//     *
		//     * Valid characters for OpenLogNames: 32 <= c <= 126
		//     * This is ASCII printable characters.
		//     * <P>
		//     * Maximum Length: 128 characters
		//     *
		public static void validateOpenLogName(String name, Boolean allowBlank) {
			int length;
			// Checks run in order: null, length over 128, blank, then characters. The first rule
			// that fails decides the exception message. An empty name allowed by allowBlank
			// passes, because the loop has nothing to scan.
			if (null == name) {
				throw new OKLogInvalidNameException("The name is null.");
			}
			length = name.Length;
			if (length > 128) {
				throw new OKLogInvalidNameException(name + " has length " + length + ". The maximum allowed length is " + 128 + " characters.");
			}
			if ((0 == length) && !(allowBlank)) {
				throw new OKLogInvalidNameException("The name may not be blank.");
			}
			for (int i = 0; i < length; ++i) {
				char thiskey = XPStringUtility.CharAt(name, i);
				// Tab, newline and anything above '~', accented letters included, fail this test.
				if ((thiskey < 32) || (thiskey > 126)) {
					throw new OKLogInvalidNameException(name + " contains an invalid character: \'" + thiskey + "\'. Valid characters are: 32<=c<=126.");
				}
			}
		}

		//
		// Replace all instances of orig with repl in s
		//
		public static String replaceChar(String s, char orig, char repl) {
			// Null comes back unchanged. Otherwise every occurrence is replaced in a char copy and
			// a new string is built: "a.b.c" with '.' to '/' gives "a/b/c".
			if (null == s) {
				return s;
			}

			char[] chars = XPStringUtility.GetChars(s);
			int end = chars.Length;
			for (int i = 0; i < end; ++i) {
				if (orig == chars[i]) {
					chars[i] = repl;
				}
			}
			XPStringBuilder rets = new XPStringBuilder(end);
			rets.Append(chars);
			return rets.ToString();
		}

		//
		// Given a string that may contain un-printable or whitespace
		// (embedded newline, tab, etc), return a copy that replaces
		// the whitespace chars with a printable string
		//
		public static String encodeWhiteSpaceAsVisible(String s) {
			if (null == s) {
				return null;
			}
			int max = s.Length;
			// The empty string maps to "" without building anything.
			if (max <= 0) {
				return "";
			}
			char[] chars = XPStringUtility.GetChars(s);
			// Sized for the common case; the builder grows if bracketed translations need more
			// room.
			XPStringBuilder pad = new XPStringBuilder(max * 3);
			for (int i = 0; i < max; ++i) {
				char _this = chars[i];
				// Only codes below 32 are translated, so the space itself and code 127 pass
				// through unchanged.
				Boolean thisIsWhiteSpace = (_this < 32);
				if (false == thisIsWhiteSpace) {
					pad.Append(_this);
					continue;
				} // lets make a translation
				String translated;
				// Each translated character is wrapped in brackets: a tab becomes the four
				// characters [\t], with a real backslash.
				if (_this == '\r') {
					translated = "\\r";
				}
				else if (_this == '\n') {
					translated = "\\n";
				}
				else if (_this == '\t') {
					translated = "\\t";
				}
				else {
					// Other control codes become "%x" followed by XPConvert.ToHexString of the
					// code.
					translated = "%x" + XPConvert.ToHexString((int) _this);
				}
				// and add it to the string
				pad.Append("[" + translated + "]");
			} // end foreach char
			return pad.ToString();
		}

		// The following FormatMessage overloads convert each argument
		// to a string and fill the placeholders of the format with them.
		//
		public static String FormatMessage(String strMessageFormat, Object one) {
			// Each argument is first turned into a string with XPConvert.ToString. XPFormat.Format
			// then fills the numbered placeholders, {0} first, as used by
			// FormatMessageWithException.
			String oneString = XPConvert.ToString(one);
			Object[] values;
			Object[] varArg0 = new Object[1];
			varArg0[0] = oneString;
			values = varArg0;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, Object one, Object two) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			Object[] values;
			Object[] varArg0 = new Object[2];
			varArg0[0] = oneString;
			varArg0[1] = twoString;
			values = varArg0;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, Object one, Object two, Object three) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			String threeString = XPConvert.ToString(three);
			Object[] values;
			Object[] varArg0 = new Object[3];
			varArg0[0] = oneString;
			varArg0[1] = twoString;
			varArg0[2] = threeString;
			values = varArg0;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, Object one, Object two, Object three, Object four) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			String threeString = XPConvert.ToString(three);
			String fourString = XPConvert.ToString(four);
			Object[] values;
			Object[] varArg0 = new Object[4];
			varArg0[0] = oneString;
			varArg0[1] = twoString;
			varArg0[2] = threeString;
			varArg0[3] = fourString;
			values = varArg0;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, Object one, Object two, Object three, Object four, Object five) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			String threeString = XPConvert.ToString(three);
			String fourString = XPConvert.ToString(four);
			String fiveString = XPConvert.ToString(five);
			Object[] values;
			Object[] varArg0 = new Object[5];
			varArg0[0] = oneString;
			varArg0[1] = twoString;
			varArg0[2] = threeString;
			varArg0[3] = fourString;
			varArg0[4] = fiveString;
			values = varArg0;
			return XPFormat.Format(strMessageFormat, values);
		}

		/// <summary>
		/// Long arguments bind to these overloads and go through XPConvert.ToString on the long
		/// itself rather than a boxed Object.
		/// </summary>
		public static String FormatMessage(String strMessageFormat, long one) {
			String oneString = XPConvert.ToString(one);
			Object[] values;
			Object[] varArg1 = new Object[1];
			varArg1[0] = oneString;
			values = varArg1;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, long one, Object two) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			Object[] values;
			Object[] varArg1 = new Object[2];
			varArg1[0] = oneString;
			varArg1[1] = twoString;
			values = varArg1;
			return XPFormat.Format(strMessageFormat, values);
		}
		/// <summary>
		/// Mixed overloads cover each argument order the callers use. Each value keeps its own
		/// conversion before formatting.
		/// </summary>
		public static String FormatMessage(String strMessageFormat, Object one, long two) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			Object[] values;
			Object[] varArg1 = new Object[2];
			varArg1[0] = oneString;
			varArg1[1] = twoString;
			values = varArg1;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, long one, long two) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			Object[] values;
			Object[] varArg1 = new Object[2];
			varArg1[0] = oneString;
			varArg1[1] = twoString;
			values = varArg1;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, long one, long two, long three) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			String threeString = XPConvert.ToString(three);
			Object[] values;
			Object[] varArg1 = new Object[3];
			varArg1[0] = oneString;
			varArg1[1] = twoString;
			varArg1[2] = threeString;
			values = varArg1;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, long one, long two, long three, long four) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			String threeString = XPConvert.ToString(three);
			String fourString = XPConvert.ToString(four);
			Object[] values;
			Object[] varArg1 = new Object[4];
			varArg1[0] = oneString;
			varArg1[1] = twoString;
			varArg1[2] = threeString;
			varArg1[3] = fourString;
			values = varArg1;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, long one, long two, long three, long four, long five) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			String threeString = XPConvert.ToString(three);
			String fourString = XPConvert.ToString(four);
			String fiveString = XPConvert.ToString(five);
			Object[] values;
			Object[] varArg1 = new Object[5];
			varArg1[0] = oneString;
			varArg1[1] = twoString;
			varArg1[2] = threeString;
			varArg1[3] = fourString;
			varArg1[4] = fiveString;
			values = varArg1;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, Object one, long two, long three) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			String threeString = XPConvert.ToString(three);
			Object[] values;
			Object[] varArg2 = new Object[3];
			varArg2[0] = oneString;
			varArg2[1] = twoString;
			varArg2[2] = threeString;
			values = varArg2;
			return XPFormat.Format(strMessageFormat, values);
		}

		/// <summary>
		/// The double goes through XPConvert.ToString(double), so its text depends on that
		/// conversion.
		/// </summary>
		public static String FormatMessage(String strMessageFormat, long one, double two) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			Object[] values;
			Object[] varArg1 = new Object[2];
			varArg1[0] = oneString;
			varArg1[1] = twoString;
			values = varArg1;
			return XPFormat.Format(strMessageFormat, values);
		}

		/// <summary>
		/// Boolean arguments are converted the same way, through XPConvert.ToString(Boolean).
		/// </summary>
		public static String FormatMessage(String strMessageFormat, Boolean one) {
			String oneString = XPConvert.ToString(one);
			Object[] values;
			Object[] varArg2 = new Object[1];
			varArg2[0] = oneString;
			values = varArg2;
			return XPFormat.Format(strMessageFormat, values);
		}

		public static String FormatMessage(String strMessageFormat, Boolean one, Object two) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			Object[] values;
			Object[] varArg2 = new Object[2];
			varArg2[0] = oneString;
			varArg2[1] = twoString;
			values = varArg2;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, double one) {
			String oneString = XPConvert.ToString(one);
			Object[] values;
			Object[] varArg3 = new Object[1];
			varArg3[0] = oneString;
			values = varArg3;
			return XPFormat.Format(strMessageFormat, values);
		}
		public static String FormatMessage(String strMessageFormat, double one, Object two) {
			String oneString = XPConvert.ToString(one);
			String twoString = XPConvert.ToString(two);
			Object[] values;
			Object[] varArg4 = new Object[2];
			varArg4[0] = oneString;
			varArg4[1] = twoString;
			values = varArg4;
			return XPFormat.Format(strMessageFormat, values);
		}
		// Solve a common occurrance with exceptions messages
		// Given the exception e and a message, return a usable
		// message that is the message followed by the stack trace
		public static String FormatMessageWithException(Exception e, String strMessage) {
			// The result is the message, a newline, then the stack trace text. Both are strings,
			// so the Object, Object overload of FormatMessage does the join.
			String stackTrace = XPUtils.getStackTrace(e);
			String fullMessage = FormatMessage("{0}\n{1}", strMessage, stackTrace);
			return fullMessage;
		}
		//
		// Calendar conversions
		//
		public static String buildDateString(OLCalendar cal) {
			// No field is zero-padded, and the month is printed plus one: month 0, day 5 gives
			// "1-5-" followed by the year.
			XPStringBuilder sb = new XPStringBuilder(15);
			// month-day-year
			sb.Append(cal.getMonth() + 1);
			sb.Append('-');
			sb.Append(cal.getDay());
			sb.Append('-');
			sb.Append(cal.getYear());
			return sb.ToString();
		}

		// Building blocks for date transforms
		public static String buildTimeString(OLCalendar cal) {
			// Hour is unpadded, minutes and seconds are padded to two digits, and milliseconds to
			// three: 9, 5, 30, 7 gives "9:05:30.007", and millis 45 prints as ".045".
			XPStringBuilder sb = new XPStringBuilder(15);

			// hh:mm:ss.nnn
			sb.Append(cal.getHour());
			sb.Append(':');

			int min = cal.getMinute();
			if (min <= 9) {
				sb.Append('0');
			}
			sb.Append(min);
			sb.Append(':');

			int second = cal.getSecond();
			if (second <= 9) {
				sb.Append('0');
			}
			sb.Append(second);
			sb.Append('.');

			int millis = cal.getMillis();
			if (millis <= 9) {
				sb.Append("00");
			}
			else if (millis <= 99) {
				sb.Append('0');
			}
			sb.Append(millis);

			return sb.ToString();
		}

		//
		// Check for dotted decimal IP addresses
		//
		public static Boolean isDottedQuad(String s) {
			if (null == s) {
				return false;
			}
			// Four one-digit tokens and three dots make seven characters, the shortest acceptable
			// form.
			if (s.Length < 7) { // 1.1.1.1 = min length
				return false;
			}
			// four tokens
			String[] arr = StringUtils.split(s, ".", -1);
			int count = (null == arr) ? 0 : arr.Length;
			if (4 != count) {
				return false;
			}
			// all tokens non-blank
			for (int i = 0; i < 4; ++i) {
				String thisTok = arr[i];
				int len = (null == thisTok) ? 0 : thisTok.Length;
				if (len < 1) {
					return false;
				}
				// and numeric
				int thisInt = -1;
				// A token that XPConvert.ToInteger cannot parse, or that parses to a negative
				// number, rejects the whole string.
				try {
					thisInt = XPConvert.ToInteger(thisTok);
				} catch (Exception) {
					thisInt = -1;
				}
				if (thisInt < 0) {
					return false;
				}
			}
			return true;
		}
	}

}
