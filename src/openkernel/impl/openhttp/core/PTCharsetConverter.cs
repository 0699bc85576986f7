/*
 * Finds the character set declared for an HTML byte buffer, either from a byte-order mark at its
 * start or from a META tag in its first 1024 bytes. A static table of FSMState objects, wired once
 * in the static constructor, forms a character-driven state machine. GetCharsetFromMetaTag feeds
 * it one byte at a time and watches which states it enters to mark tag starts, the bounds of a
 * charset value, a CONTENT-TYPE marker and tag ends. The machine's current position lives in a
 * local variable, while the states themselves are shared by every instance. CheckBOM works on its
 * own, comparing only the leading bytes.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.util;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	public class PTCharsetConverter : PTOpenHttpBaseObject
	{
		/// <summary>
		/// Upper bound on how many leading bytes GetCharsetFromMetaTag scans; a META tag beyond
		/// byte 1024 is not seen.
		/// </summary>
		private const int CHARSET_MAX_SCAN = 1024;

        /// <summary>
        /// States by role: s0 is outside any tag, s1 is just after '&lt;', s50 is inside a tag that
        /// is not META, and s51 is just after '&gt;'. s59–s104 handle an &lt;!-- --&gt; comment,
        /// s186–s189 the letters of META and s190 the attribute area of a META tag. s191–s203
        /// handle CONTENT and its value, and s212–s219 the text after ';' up to and past charset's
        /// '='. s221–s224 match NAME, s225–s234 HTTP-EQUIV, s206–s211 their value, and s3–s15 a
        /// CONTENT-TYPE word inside it.
        /// </summary>
        private static readonly FSMState s0 = new FSMState();
		private static readonly FSMState s1 = new FSMState();
		private static readonly FSMState s3 = new FSMState();
		private static readonly FSMState s4 = new FSMState();
		private static readonly FSMState s5 = new FSMState();
		private static readonly FSMState s6 = new FSMState();
		private static readonly FSMState s7 = new FSMState();
		private static readonly FSMState s8 = new FSMState();
		private static readonly FSMState s9 = new FSMState();
		private static readonly FSMState s10 = new FSMState();
		private static readonly FSMState s11 = new FSMState();
		private static readonly FSMState s12 = new FSMState();
		private static readonly FSMState s13 = new FSMState();
		private static readonly FSMState s14 = new FSMState();
		private static readonly FSMState s15 = new FSMState();
		private static readonly FSMState s50 = new FSMState();
		private static readonly FSMState s51 = new FSMState();
		private static readonly FSMState s59 = new FSMState();
		private static readonly FSMState s60 = new FSMState();
		private static readonly FSMState s61 = new FSMState();
		private static readonly FSMState s62 = new FSMState();
		private static readonly FSMState s63 = new FSMState();
		private static readonly FSMState s91 = new FSMState();
		private static readonly FSMState s104 = new FSMState();
		private static readonly FSMState s186 = new FSMState();
		private static readonly FSMState s187 = new FSMState();
		private static readonly FSMState s188 = new FSMState();
		private static readonly FSMState s189 = new FSMState();
		private static readonly FSMState s190 = new FSMState();
		private static readonly FSMState s191 = new FSMState();
		private static readonly FSMState s192 = new FSMState();
		private static readonly FSMState s193 = new FSMState();
		private static readonly FSMState s194 = new FSMState();
		private static readonly FSMState s195 = new FSMState();
		private static readonly FSMState s196 = new FSMState();
		private static readonly FSMState s197 = new FSMState();
		private static readonly FSMState s198 = new FSMState();
		private static readonly FSMState s199 = new FSMState();
		private static readonly FSMState s200 = new FSMState();
		private static readonly FSMState s203 = new FSMState();
		private static readonly FSMState s206 = new FSMState();
		private static readonly FSMState s207 = new FSMState();
		private static readonly FSMState s208 = new FSMState();
		private static readonly FSMState s211 = new FSMState();
		private static readonly FSMState s212 = new FSMState();
		private static readonly FSMState s213 = new FSMState();
		private static readonly FSMState s214 = new FSMState();
		private static readonly FSMState s215 = new FSMState();
		private static readonly FSMState s216 = new FSMState();
		private static readonly FSMState s217 = new FSMState();
		private static readonly FSMState s218 = new FSMState();
		private static readonly FSMState s219 = new FSMState();
		private static readonly FSMState s221 = new FSMState();
		private static readonly FSMState s222 = new FSMState();
		private static readonly FSMState s223 = new FSMState();
		private static readonly FSMState s224 = new FSMState();
		private static readonly FSMState s225 = new FSMState();
		private static readonly FSMState s226 = new FSMState();
		private static readonly FSMState s227 = new FSMState();
		private static readonly FSMState s228 = new FSMState();
		private static readonly FSMState s229 = new FSMState();
		private static readonly FSMState s230 = new FSMState();
		private static readonly FSMState s231 = new FSMState();
		private static readonly FSMState s232 = new FSMState();
		private static readonly FSMState s233 = new FSMState();
		private static readonly FSMState s234 = new FSMState();

		/// <summary>
		/// Each Set call gives a state a list of character transitions followed by a second state,
		/// which the table treats as the fallback for every other character. The wiring happens
		/// here, after the field initializers have created every object, because the states refer
		/// to each other in cycles (s1 leads to s50, which leads back to s1).
		/// </summary>
		static PTCharsetConverter()
		{
			// Bytes before the first '<' are skipped.
			s0.Set(new FSMTransition[]
				{new FSMTransition('<', s1)}, s0);
			// After '<', spaces stay here, 'M' begins matching META and '!' begins a comment; any
			// other character drops into s50, so only META tags are examined.
			s1.Set(new FSMTransition[]
				{new FSMTransition('M', s186), new FSMTransition('!', s59), new FSMTransition(' ', s1)}, s50);
			// s3 through s14 spell the rest of CONTENT-TYPE inside a NAME or HTTP-EQUIV value; a
			// mismatch falls back to s190, while '<' or '>' still restart or end the tag.
			s3.Set(new FSMTransition[]
				{new FSMTransition('O', s4), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s4.Set(new FSMTransition[]
				{new FSMTransition('N', s5), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s5.Set(new FSMTransition[]
				{new FSMTransition('T', s6), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s6.Set(new FSMTransition[]
				{new FSMTransition('E', s7), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s7.Set(new FSMTransition[]
				{new FSMTransition('N', s8), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s8.Set(new FSMTransition[]
				{new FSMTransition('T', s9), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s9.Set(new FSMTransition[]
				{new FSMTransition('-', s10), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s10.Set(new FSMTransition[]
				{new FSMTransition('T', s11), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s11.Set(new FSMTransition[]
				{new FSMTransition('Y', s12), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s12.Set(new FSMTransition[]
				{new FSMTransition('P', s13), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s13.Set(new FSMTransition[]
				{new FSMTransition('E', s14), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			// CONTENT-TYPE counts only when a quote or space follows; for
			// HTTP-EQUIV="CONTENT-TYPE" the path runs s225…s234, '=' to s206, '"' to s208, 'C' to
			// s3, and the closing quote reaches s15.
			s14.Set(new FSMTransition[]
				{new FSMTransition('\'', s15), new FSMTransition('\"', s15), new FSMTransition(' ', s15), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			// s15 repeats s190's transitions, so later attributes are still parsed after the
			// marker.
			s15.Set(new FSMTransition[]
				{new FSMTransition('C', s191), new FSMTransition('H', s225), new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition('N', s221)}, s190);
			s50.Set(new FSMTransition[]
				{new FSMTransition('<', s1), new FSMTransition('>', s51)}, s50);
			// After '>', only an immediate '<' opens a new tag; anything else returns to s0.
			s51.Set(new FSMTransition[]
				{new FSMTransition('<', s1)}, s0);
			// '<!' followed by '--' enters the comment states; '<!' followed by anything else is
			// treated like an ordinary non-META tag.
			s59.Set(new FSMTransition[]
				{new FSMTransition('-', s60), new FSMTransition('>', s51)}, s50);
			s60.Set(new FSMTransition[]
				{new FSMTransition('-', s91), new FSMTransition('>', s51)}, s50);
			// s61–s63 skip the comment body and leave only on '-->'; a '<' inside the comment does
			// not open a tag, so META text in a comment is ignored, and runs of '-' stay in s63.
			s61.Set(new FSMTransition[]
				{new FSMTransition('-', s62)}, s61);
			s62.Set(new FSMTransition[]
				{new FSMTransition('-', s63)}, s61);
			s63.Set(new FSMTransition[]
				{new FSMTransition('>', s104), new FSMTransition('-', s63)}, s61);
			s91.Set(new FSMTransition[]
				{new FSMTransition('-', s62)}, s61);
			s104.Set(new FSMTransition[]
				{new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition('>', s51)}, s50);
			// '<M' must be followed by E, T, A and a space to reach s190; any break lands in s50.
			s186.Set(new FSMTransition[]
				{new FSMTransition('E', s187), new FSMTransition('>', s51)}, s50);
			s187.Set(new FSMTransition[]
				{new FSMTransition('T', s188), new FSMTransition('>', s51)}, s50);
			s188.Set(new FSMTransition[]
				{new FSMTransition('A', s189), new FSMTransition('>', s51)}, s50);
			s189.Set(new FSMTransition[]
				{new FSMTransition(' ', s190), new FSMTransition('>', s51)}, s50);
			// Inside META attributes, C, H and N begin CONTENT, HTTP-EQUIV and NAME; other
			// characters keep the machine here.
			s190.Set(new FSMTransition[]
				{new FSMTransition('C', s191), new FSMTransition('H', s225), new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition('N', s221)}, s190);
			s191.Set(new FSMTransition[]
				{new FSMTransition('O', s192), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s192.Set(new FSMTransition[]
				{new FSMTransition('N', s193), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s193.Set(new FSMTransition[]
				{new FSMTransition('T', s194), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s194.Set(new FSMTransition[]
				{new FSMTransition('E', s195), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s195.Set(new FSMTransition[]
				{new FSMTransition('N', s196), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s196.Set(new FSMTransition[]
				{new FSMTransition('T', s197), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s197.Set(new FSMTransition[]
				{new FSMTransition('=', s198), new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition(' ', s197)}, s190);
			// The first character after '=' picks the value form: a quote enters s199 or s200, ';'
			// jumps to the charset search, and anything else except a space enters the unquoted
			// form s203.
			s198.Set(new FSMTransition[]
				{new FSMTransition(';', s212), new FSMTransition('\'', s199), new FSMTransition('\"', s200), new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition(' ', s198)}, s203);
			// Inside a single-quoted value, ';' moves on to look for charset's '=' and the closing
			// quote returns to s190; s200 does the same for double quotes.
			s199.Set(new FSMTransition[]
				{new FSMTransition(';', s214), new FSMTransition('\'', s190), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s199);
			s200.Set(new FSMTransition[]
				{new FSMTransition(';', s216), new FSMTransition('\"', s190), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s200);
			s203.Set(new FSMTransition[]
				{new FSMTransition(';', s212), new FSMTransition(' ', s190), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s203);
			// Value of NAME or HTTP-EQUIV: 'C' starts CONTENT-TYPE matching, a quote selects the
			// quoted forms, and a space ends an unquoted value.
			s206.Set(new FSMTransition[]
				{new FSMTransition('C', s3), new FSMTransition('\'', s207), new FSMTransition('\"', s208), new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition(' ', s206)}, s211);
			s207.Set(new FSMTransition[]
				{new FSMTransition('C', s3), new FSMTransition('\'', s190), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s207);
			s208.Set(new FSMTransition[]
				{new FSMTransition('C', s3), new FSMTransition('\"', s190), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s208);
			s211.Set(new FSMTransition[]
				{new FSMTransition('C', s3), new FSMTransition(' ', s190), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s211);
			// s212 skips the text after ';' until '='; s213 then holds the unquoted value, which
			// ends at a space (s218) or at '>' (s219, which also ends the tag).
			s212.Set(new FSMTransition[]
				{new FSMTransition('=', s213), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s212);
			s213.Set(new FSMTransition[]
				{new FSMTransition(' ', s218), new FSMTransition('<', s1), new FSMTransition('>', s219)}, s213);
			// For quoted forms, s215 and s217 hold the value after '=' until the matching quote
			// moves to s218.
			s214.Set(new FSMTransition[]
				{new FSMTransition('=', s215), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s214);
			s215.Set(new FSMTransition[]
				{new FSMTransition('\'', s218), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s215);
			s216.Set(new FSMTransition[]
				{new FSMTransition('=', s217), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s216);
			s217.Set(new FSMTransition[]
				{new FSMTransition('\"', s218), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s217);
			// s218 marks the end of a value and otherwise behaves like s190.
			s218.Set(new FSMTransition[]
				{new FSMTransition('C', s191), new FSMTransition('H', s225), new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition('N', s221)}, s190);
			// s219 ends both the value and the tag, so it leaves like s51.
			s219.Set(new FSMTransition[]
				{new FSMTransition('<', s1)}, s0);
			s221.Set(new FSMTransition[]
				{new FSMTransition('A', s222), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s222.Set(new FSMTransition[]
				{new FSMTransition('M', s223), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s223.Set(new FSMTransition[]
				{new FSMTransition('E', s224), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s224.Set(new FSMTransition[]
				{new FSMTransition('=', s206), new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition(' ', s224)}, s190);
			s225.Set(new FSMTransition[]
				{new FSMTransition('T', s226), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s226.Set(new FSMTransition[]
				{new FSMTransition('T', s227), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s227.Set(new FSMTransition[]
				{new FSMTransition('P', s228), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s228.Set(new FSMTransition[]
				{new FSMTransition('-', s229), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s229.Set(new FSMTransition[]
				{new FSMTransition('E', s230), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s230.Set(new FSMTransition[]
				{new FSMTransition('Q', s231), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s231.Set(new FSMTransition[]
				{new FSMTransition('U', s232), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s232.Set(new FSMTransition[]
				{new FSMTransition('I', s233), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s233.Set(new FSMTransition[]
				{new FSMTransition('V', s234), new FSMTransition('<', s1), new FSMTransition('>', s51)}, s190);
			s234.Set(new FSMTransition[]
				{new FSMTransition('=', s206), new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition(' ', s234)}, s190);
		}

		public PTCharsetConverter(PTOpenHttpService service)
			: base(service)
		{
		}

		/// <summary>
		/// Delegates to CheckState on the start state; since the states are static, every instance
		/// gives the same answer.
		/// </summary>
		public virtual bool IsValid()
		{
			return s0.CheckState();
		}

		/// <summary>
		/// Returns the trimmed charset from the first META tag that both yields a charset value and
		/// carries CONTENT-TYPE in a NAME or HTTP-EQUIV value, or an empty string otherwise. With
		/// bRemoveTag true, that tag is also rewritten in arrBuffer as a comment. Example: &lt;META
		/// HTTP-EQUIV="CONTENT-TYPE" CONTENT="text/html; charset=UTF-8"&gt; yields UTF-8.
		/// </summary>
		public virtual string GetCharsetFromMetaTag(byte[] arrBuffer, bool bRemoveTag)
		{
			// Holds the most recent charset value captured in the current tag; it is cleared at
			// each tag end.
			var strCharset = "";
			bool bFoundContentAttribute = false;
			// 0 doubles as "no value open"; a value cannot begin at byte 0, since at least '<' and
			// the tag text come before it.
			int nStart = 0;
			// Last index at which the machine entered s1; because s1 also loops on spaces, this is
			// the '<' itself or the last space right after it.
			int nTagIndex = 0;
			int nTagEnd = 0;
			FSMState state = s0;
			int nBytes = arrBuffer.Length;
			if (nBytes > CHARSET_MAX_SCAN)
			{
				nBytes = CHARSET_MAX_SCAN;
			}
			for (int i = 0; i < nBytes; ++i)
			{
				// Each byte is widened directly to a char, so no multibyte decoding happens while
				// matching the ASCII markup.
				char c = (char)arrBuffer[i];
				state = state.NextState(c, false);
				if (state == s1)
				{
					nTagIndex = i;
				}

				// This check runs before the tag-end check below, so when '>' ends an unquoted
				// value (s219), the value is captured before strCharset is cleared.
				if ((state == s218) || (state == s219))
				{
					// end of the charset value
					if ((nStart > 0) && (i > nStart))
					{
						// Example: for charset="UTF-8" with '=' at index 40, nStart is 41, and the
						// closing quote at 46 gives nLen 5, the bytes UTF-8.
						int nLen = i - nStart;
						byte[] newbyte = new byte[nLen];
						XPArray.Copy(arrBuffer, nStart, newbyte, 0, nLen);
						// Decoded with the library's default encoding, not with the charset just
						// found.
						strCharset = XPEncoding.GetString(newbyte, XPStringUtility.DEFAULT_ENCODING);
					}
				}
				if ((state == s51) || (state == s219))
				{
					// tag finished
					nTagEnd = i - 2;
					// The CONTENT-TYPE marker and the charset value may come in either order,
					// since both are checked only when the tag ends.
					if (bFoundContentAttribute)
					{
						if (!string.IsNullOrEmpty(strCharset))
						{
							if (!bRemoveTag) // If we are not asked to remove tag, just return
							{
								return XPStringUtility.Trim(strCharset);
							}
							if ((nTagEnd - nTagIndex) < 4) // If tag length is less than 4 bytes i.e. <> return
							{
								return XPStringUtility.Trim(strCharset);
							}
							// Convert the tag to a comment.
							arrBuffer[nTagIndex + 1] = XPConvert.ToByte('!');
							arrBuffer[nTagIndex + 2] = XPConvert.ToByte('-');
							arrBuffer[nTagIndex + 3] = XPConvert.ToByte('-');
							arrBuffer[nTagEnd] = XPConvert.ToByte('-');
							arrBuffer[nTagEnd + 1] = XPConvert.ToByte('-');
							return XPStringUtility.Trim(strCharset);
						}
						bFoundContentAttribute = false; // didn't find a whole quote, so keep looking
					}
					// Every tag end clears the capture, so a charset found in a tag without
					// CONTENT-TYPE is dropped.
					nStart = 0;
					strCharset = "";
				}
				// Only the first entry sets nStart, because these states loop over the value's own
				// bytes and nStart stays nonzero until the tag ends.
				if ((state == s213) || (state == s215) || (state == s217))
				{
					// found an open quote
					if (0 == nStart)
					{
						nStart = i + 1;
					}
				}
				if (state == s15)
				{
					// we found a CONTENT-TYPE attribute value
					bFoundContentAttribute = true;
				}
			}
			// Reached when no qualifying tag ends within the scanned bytes. The result is empty
			// unless a value closed in s218 inside a tag cut off by the scan limit or the buffer
			// end before its '>'; that value is then returned without the CONTENT-TYPE check.
			return XPStringUtility.Trim(strCharset);
		}

		/// <summary>
		/// Returns the encoding name for a recognised byte-order mark, or null for a null buffer or
		/// no match; the mark stays in the buffer. FF FE 00 00 begins with the UTF-16LE mark, so
		/// the UTF-16LE test excludes it. FF FE 41 00 gives UTF-16LE, FF FE 00 00 falls through to
		/// UTF-32LE, and a three-byte FF FE 00 gives UTF-16LE.
		/// </summary>
		public virtual System.String CheckBOM(byte[] arrbyteBuffer)
		{
			Logger.FunctionBegin("CheckBOM");

            var arrByteBufferBOM = arrbyteBuffer;
			if (arrByteBufferBOM != null)
			{
				// Tests run by mark length: two-byte marks first, then three, then four.
				if (arrByteBufferBOM.Length >= 2)
				{
					if (arrByteBufferBOM[0] == 0xfe && arrByteBufferBOM[1] == 0xff)
					{
						Logger.Debug("CheckBOM() returning UTF-16BE.");
						return "UTF-16BE";
					}
					if (arrByteBufferBOM[0] == 0xff && arrByteBufferBOM[1] == 0xfe
						&& !(arrByteBufferBOM.Length >= 4 && arrByteBufferBOM[2] == 0x00 && arrByteBufferBOM[3] == 0x00))
					{
						Logger.Debug("CheckBOM() returning UTF-16LE.");
						return "UTF-16LE";
					}
				}
				if (arrByteBufferBOM.Length >= 3)
				{
					if (arrByteBufferBOM[0] == 0xef && arrByteBufferBOM[1] == 0xbb && arrByteBufferBOM[2] == 0xbf)
					{
						Logger.Debug("CheckBOM() returning UTF-8.");
						return "UTF-8";
					}
				}
				if (arrByteBufferBOM.Length >= 4)
				{
					// 00 00 FE FF cannot match any earlier test, since those need a first byte of
					// FE, FF or EF.
					if (arrByteBufferBOM[0] == 0x00 && arrByteBufferBOM[1] == 0x00 && arrByteBufferBOM[2] == 0xfe && arrByteBufferBOM[3] == 0xff)
					{
						Logger.Debug("CheckBOM() returning UTF-32BE.");
						return "UTF-32BE";
					}
					if (arrByteBufferBOM[0] == 0xff && arrByteBufferBOM[1] == 0xfe && arrByteBufferBOM[2] == 0x00 && arrByteBufferBOM[3] == 0x00)
					{
						Logger.Debug("CheckBOM() returning UTF-32LE.");
						return "UTF-32LE";
					}
				}
			}
			Logger.Debug("CheckBOM() found no BOM.");
			return null;
		}
	}
}
