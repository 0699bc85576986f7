/*
 * Finds the charset named in an HTML meta tag near the start of a byte buffer and converts strings
 * to and from %uHHHH, %HH and backslash escapes. A private constructor, run once by the static
 * m_converter initializer, wires the FSMState fields into a state machine. GetCharsetFromMetaTag
 * walks that machine one byte at a time and watches for particular states to mark where a charset
 * value starts, where it ends and where a tag closes. The decoders share GetStrCode and
 * GetCharHexCode to turn hex digits into a char, and WSTR2PercentU produces the %u form that
 * PercentUtoBSTR reads back. All members are static, and the state graph is shared by every
 * caller; Set is called only in the constructor.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.log;
namespace com.dalrilia.server.impl.core.common
{
	public class CharsetConverter 
	{
		/// <summary>
		/// Only this many bytes are fed to the state machine, so a meta tag that starts or closes
		/// later is not found and is never rewritten.
		/// </summary>
		private const int CHARSET_MAX_SCAN = 1024;

		private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core,
			typeof(URIComparator));

		/// <summary>
		/// Folds the digits left to right, multiplying by 16 each step; "4E2D" gives 4, 78, 1250,
		/// then 20013, which is U+4E2D. The arithmetic is on char, so more than four digits would
		/// wrap modulo 65536; the callers take four or two digits, which fit.
		/// </summary>
		private static char GetStrCode(string tstrHexString)
		{
			char retChar;
			int i;

			retChar=GetCharHexCode(XPStringUtility.CharAt(tstrHexString,0));
			for(i=1;i<tstrHexString.Length;i++)
			{
				retChar *= (char)16;
				retChar += GetCharHexCode(XPStringUtility.CharAt(tstrHexString,i));
			}

			return retChar;
		}

		
		/// <summary>
		/// Maps one hex digit in either case to 0-15; any other character yields 0 rather than an
		/// error, so "%zz" decodes as the character zero.
		/// </summary>
		private static char GetCharHexCode(char tchrHexChar)
		{
			char retChar;

			if(tchrHexChar>='a' && tchrHexChar<='f')
			{
				retChar=(char)10;
				retChar += tchrHexChar;
				retChar -= (char)'a';
			}
			else if(tchrHexChar>='A' && tchrHexChar<='F')
			{
				retChar=(char)10;
				retChar += tchrHexChar;
				retChar -= (char)'A';
			}
			else if(tchrHexChar>='0' && tchrHexChar<='9')
			{
				retChar=(char)tchrHexChar;
				retChar -= (char)'0';
			}
			else
			{
				retChar=(char)0;
			}

			return retChar;
		}

		/// <summary>
		/// Tests only ASCII ranges, so accented and other non-ASCII letters count as
		/// non-alphanumeric and are escaped by WSTR2PercentU.
		/// </summary>
		static bool IsLetterOrDigit(char c)
		{
			if(c>='A' && c<='Z')
			{
				return true;
			}
			else if(c>='a' && c<='z')
			{
				return true;
			}
			else if(c>='0' && c<='9')
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uppercase digits indexed by nibble value, so escapes come out as, for example, %u00E9.
		/// </summary>
		private static readonly char[] intToHex = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

		//************************ statics to craete FSM****************************
		static readonly FSMState s0 = new FSMState();
		/// <summary>
		/// s1 is the state just after '&lt;'; s186-s189 spell META plus a space, s190 scans a meta
		/// tag's attributes, s50 is inside any other tag and s51 follows a '&gt;'.
		/// </summary>
		static readonly FSMState s1 = new FSMState();
		/// <summary>
		/// s3-s14 spell CONTENT-TYPE inside an http-equiv or name value; reaching s15 marks the tag
		/// as a content-type meta tag.
		/// </summary>
		static readonly FSMState s3 = new FSMState();
		static readonly FSMState s4 = new FSMState();
		static readonly FSMState s5 = new FSMState();
		static readonly FSMState s6 = new FSMState();
		static readonly FSMState s7 = new FSMState();
		static readonly FSMState s8 = new FSMState();
		static readonly FSMState s9 = new FSMState();
		static readonly FSMState s10 = new FSMState();
		static readonly FSMState s11 = new FSMState();
		static readonly FSMState s12 = new FSMState();
		static readonly FSMState s13 = new FSMState();
		static readonly FSMState s14 = new FSMState();
		static readonly FSMState s15 = new FSMState();
		static readonly FSMState s50 = new FSMState();
		static readonly FSMState s51 = new FSMState();
		/// <summary>
		/// s59, s60, s91 and s61-s63 recognise "&lt;!--" and skip the comment body up to "--&gt;",
		/// so a meta tag inside a comment is never matched; s104 follows the closing '&gt;'.
		/// </summary>
		static readonly FSMState s59 = new FSMState();
		static readonly FSMState s60 = new FSMState();
		static readonly FSMState s61 = new FSMState();
		static readonly FSMState s62 = new FSMState();
		static readonly FSMState s63 = new FSMState();
		static readonly FSMState s91 = new FSMState();
		static readonly FSMState s104 = new FSMState();
		static readonly FSMState s186 = new FSMState();
		static readonly FSMState s187 = new FSMState();
		static readonly FSMState s188 = new FSMState();
		static readonly FSMState s189 = new FSMState();
		static readonly FSMState s190 = new FSMState();
		static readonly FSMState s191 = new FSMState();
		static readonly FSMState s192 = new FSMState();
		static readonly FSMState s193 = new FSMState();
		static readonly FSMState s194 = new FSMState();
		static readonly FSMState s195 = new FSMState();
		static readonly FSMState s196 = new FSMState();
		static readonly FSMState s197 = new FSMState();
		static readonly FSMState s198 = new FSMState();
		static readonly FSMState s199 = new FSMState();
		static readonly FSMState s200 = new FSMState();
		/// <summary>
		/// s198 chooses the form of a CONTENT value, s199/s200 are inside a single- or
		/// double-quoted value and s203 is inside an unquoted one.
		/// </summary>
		static readonly FSMState s203 = new FSMState();
		/// <summary>
		/// s206-s211 read an http-equiv or name value, bare or quoted, looking for a leading C.
		/// </summary>
		static readonly FSMState s206 = new FSMState();
		static readonly FSMState s207 = new FSMState();
		static readonly FSMState s208 = new FSMState();
		/// <summary>
		/// s212, s214 and s216 wait for the '=' after a ';'; s213, s215 and s217 are where the
		/// charset characters themselves are read.
		/// </summary>
		static readonly FSMState s211 = new FSMState();
		static readonly FSMState s212 = new FSMState();
		static readonly FSMState s213 = new FSMState();
		static readonly FSMState s214 = new FSMState();
		static readonly FSMState s215 = new FSMState();
		static readonly FSMState s216 = new FSMState();
		static readonly FSMState s217 = new FSMState();
		static readonly FSMState s218 = new FSMState();
		static readonly FSMState s219 = new FSMState();
		static readonly FSMState s221 = new FSMState();
		static readonly FSMState s222 = new FSMState();
		static readonly FSMState s223 = new FSMState();
		static readonly FSMState s224 = new FSMState();
		static readonly FSMState s225 = new FSMState();
		static readonly FSMState s226 = new FSMState();
		static readonly FSMState s227 = new FSMState();
		static readonly FSMState s228 = new FSMState();
		static readonly FSMState s229 = new FSMState();
		static readonly FSMState s230 = new FSMState();
		static readonly FSMState s231 = new FSMState();
		static readonly FSMState s232 = new FSMState();
		static readonly FSMState s233 = new FSMState();
		static readonly FSMState s234 = new FSMState();
		
		
		/// <summary>
		/// Each Set call gives a state its listed character transitions, with the second argument
		/// as the state taken on any other character. Static initializers run in textual order, so
		/// every state field already exists when m_converter's initializer calls this; declaring
		/// m_converter above them would make Set run on null fields.
		/// </summary>
		private CharsetConverter()
		{
			// Plain text is skipped until a '<' opens a tag.
			s0.Set(new FSMTransition[]
				 { new FSMTransition('<', s1) }, s0);
			
			// Spaces after '<' are skipped, so "< META " still matches; 'M' starts META, '!' a
			// possible comment, and anything else is an ordinary tag in s50.
			s1.Set(new FSMTransition[] { new FSMTransition('M', s186), new FSMTransition('!',s59), new FSMTransition(' ', s1) }, s50);
			
			s3.Set(new FSMTransition[] { new FSMTransition('O', s4), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s4.Set(new FSMTransition[] { new FSMTransition('N', s5), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s5.Set(new FSMTransition[] { new FSMTransition('T', s6), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s6.Set(new FSMTransition[] { new FSMTransition('E', s7), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s7.Set(new FSMTransition[] { new FSMTransition('N', s8), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s8.Set(new FSMTransition[] { new FSMTransition('T', s9), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s9.Set(new FSMTransition[] { new FSMTransition('-', s10), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s10.Set(new FSMTransition[] { new FSMTransition('T', s11), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s11.Set(new FSMTransition[] { new FSMTransition('Y', s12), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s12.Set(new FSMTransition[] { new FSMTransition('P', s13), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s13.Set(new FSMTransition[] { new FSMTransition('E', s14), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			// A closing quote or a space must follow CONTENT-TYPE; an unquoted value ending
			// directly at '>' goes to s51 and never reaches s15.
			s14.Set(new FSMTransition[] { new FSMTransition('\'', s15), new FSMTransition('"', s15), new FSMTransition(' ', s15), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s190);
			s15.Set(new FSMTransition[] 
				 { new FSMTransition('C', s191), new FSMTransition('H', s225), 
				   new FSMTransition('<', s1), new FSMTransition('>', s51), new FSMTransition('N', s221) }, s190);
			
			s50.Set(new FSMTransition[]
				 { new FSMTransition('<', s1), new FSMTransition('>', s51) }, s50);
			
			// After '>', text is skipped again and only '<' starts a new tag.
			s51.Set(new FSMTransition[]
				 { new FSMTransition('<', s1) }, s0);
			
			// "<!" followed by "--" enters the comment states; any other character treats it as an
			// ordinary tag.
			s59.Set(new FSMTransition[]{ new FSMTransition('-', s60), new FSMTransition('>', s51) }, s50);
			
			s60.Set(new FSMTransition[]{ new FSMTransition('-', s91), new FSMTransition('>', s51) }, s50);
			s61.Set(new FSMTransition[]
				 { new FSMTransition('-', s62) }, s61);
			
			
			s62.Set(new FSMTransition[]
				 { new FSMTransition('-', s63) }, s61);
			
			
			// Extra dashes keep the machine in s63, so "--->" also ends a comment; a dash followed
			// by anything but '>' returns to skipping.
			s63.Set(new FSMTransition[]
				 { new FSMTransition('>', s104), new FSMTransition('-', s63) }, s61);
			
			
			s91.Set(new FSMTransition[]
				 { new FSMTransition('-', s62) }, s61);
			
			
			// After "-->", a '<' starts a new tag and any other character falls into s50 until the
			// next '<' or '>'.
			s104.Set(new FSMTransition[]
				 { new FSMTransition('<', s1),new FSMTransition('>', s51), new FSMTransition('>', s51)}, s50);
			
			// "<METAX" leaves the META path for s50; the space after META is required to reach
			// s190.
			s186.Set(new FSMTransition[]{ new FSMTransition('E', s187), new FSMTransition('>', s51) }, s50);
			
			s187.Set(new FSMTransition[]{ new FSMTransition('T', s188), new FSMTransition('>', s51) }, s50);
			
			s188.Set(new FSMTransition[]{ new FSMTransition('A', s189), new FSMTransition('>', s51) }, s50);
			
			s189.Set(new FSMTransition[]{ new FSMTransition(' ', s190), new FSMTransition('>', s51) }, s50);
			
			// Within a meta tag, C may begin CONTENT, H may begin HTTP-EQUIV and N may begin NAME;
			// other characters keep scanning.
			s190.Set(new FSMTransition[] 
				 { new FSMTransition('C', s191), new FSMTransition('H', s225), 
				   new FSMTransition('<', s1),new FSMTransition('>', s51),
				   new FSMTransition('N', s221) }, s190);
			
			s191.Set(new FSMTransition[]{ new FSMTransition('O', s192), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			s192.Set(new FSMTransition[]{ new FSMTransition('N', s193), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			s193.Set(new FSMTransition[]{ new FSMTransition('T', s194), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			s194.Set(new FSMTransition[]{ new FSMTransition('E', s195), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			s195.Set(new FSMTransition[]{ new FSMTransition('N', s196), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			s196.Set(new FSMTransition[]{ new FSMTransition('T', s197), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			// Spaces are allowed between CONTENT and its '='.
			s197.Set(new FSMTransition[]{ new FSMTransition('=', s198), new FSMTransition('<', s1),new FSMTransition('>', s51), new FSMTransition(' ', s197) }, s190);
			
			
			s198.Set(new FSMTransition[] 
				 { new FSMTransition(';', s212), new FSMTransition('\'', s199), 
				   new FSMTransition('"', s200), new FSMTransition('<', s1), 
				   new FSMTransition('>', s51), new FSMTransition(' ', s198) },s203);
			
			
			// In a quoted value a ';' starts the wait for the parameter's '=', while the matching
			// quote ends the value without a charset.
			s199.Set(new FSMTransition[]{ new FSMTransition(';', s214), new FSMTransition('\'', s190), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s199);
			
			
			s200.Set(new FSMTransition[]{ new FSMTransition(';', s216), new FSMTransition('"', s190), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s200);
			
			
			// An unquoted value ends at a space; a ';' goes to the parameter states as in the
			// quoted forms.
			s203.Set(new FSMTransition[]
				 { new FSMTransition(';', s212),new FSMTransition(' ', s190), 
				   new FSMTransition('<', s1), new FSMTransition('>', s51)}, s203);
			
			
			s206.Set(new FSMTransition[] 
				 { new FSMTransition('C', s3), new FSMTransition('\'', s207), 
				   new FSMTransition('"', s208), new FSMTransition('<', s1), 
				   new FSMTransition('>', s51), new FSMTransition(' ', s206) }, s211);
			
			
			s207.Set(new FSMTransition[]{ new FSMTransition('C', s3), new FSMTransition('\'', s190), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s207);
			
			s208.Set(new FSMTransition[]{ new FSMTransition('C', s3), new FSMTransition('"', s190), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s208);
			
			
			s211.Set(new FSMTransition[]{ new FSMTransition('C', s3),new FSMTransition(' ', s190), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s211);
			
			
			// The parameter name after ';' is not checked; any text up to the next '=' is passed
			// over.
			s212.Set(new FSMTransition[]{ new FSMTransition('=', s213), new FSMTransition('<', s1), new FSMTransition('>', s51) }, s212);
			
			
			// An unquoted charset ends at a space or ';' (s218) or at '>' (s219), which both ends
			// the value and closes the tag.
			s213.Set(new FSMTransition[] { new FSMTransition(' ', s218), new FSMTransition(';', s218), new FSMTransition('<', s1),new FSMTransition('>', s219) }, s213);
			
			
			s214.Set(new FSMTransition[] { new FSMTransition('=', s215), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s214);
			
			
			s215.Set(new FSMTransition[] { new FSMTransition('\'', s218), new FSMTransition(';', s218), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s215);
			
			
			s216.Set(new FSMTransition[]{ new FSMTransition('=', s217), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s216);
			
			
			s217.Set(new FSMTransition[] { new FSMTransition('"', s218), new FSMTransition(';', s218), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s217);
			
			
			// After a charset value, scanning continues as in s190, so an http-equiv or name
			// attribute may still follow.
			s218.Set(new FSMTransition[] 
				 { new FSMTransition('C', s191), new FSMTransition('H', s225), 
				   new FSMTransition('<', s1),new FSMTransition('>', s51), 
				   new FSMTransition('N', s221) }, s190);
			
			
			// s219 behaves like s51 once the tag is closed.
			s219.Set(new FSMTransition[]{ new FSMTransition('<', s1) }, s0);
			
			
			s221.Set(new FSMTransition[]{ new FSMTransition('A', s222), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s222.Set(new FSMTransition[]{ new FSMTransition('M', s223), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s223.Set(new FSMTransition[]{ new FSMTransition('E', s224), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s224.Set(new FSMTransition[]{ new FSMTransition('=', s206), new FSMTransition('<', s1),new FSMTransition('>', s51), new FSMTransition(' ', s224) }, s190);
			
			
			s225.Set(new FSMTransition[]{ new FSMTransition('T', s226), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s226.Set(new FSMTransition[]{ new FSMTransition('T', s227), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s227.Set(new FSMTransition[]{ new FSMTransition('P', s228), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s228.Set(new FSMTransition[]{ new FSMTransition('-', s229), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s229.Set(new FSMTransition[]{ new FSMTransition('E', s230), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s230.Set(new FSMTransition[]{ new FSMTransition('Q', s231), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s231.Set(new FSMTransition[]{ new FSMTransition('U', s232), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s232.Set(new FSMTransition[]{ new FSMTransition('I', s233), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s233.Set(new FSMTransition[]{ new FSMTransition('V', s234), new FSMTransition('<', s1),new FSMTransition('>', s51) }, s190);
			
			
			s234.Set(new FSMTransition[]{ new FSMTransition('=', s206), new FSMTransition('<', s1),new FSMTransition('>', s51), new FSMTransition(' ', s234) }, s190);
			
			
			
		}

		public static readonly CharsetConverter m_converter = new CharsetConverter() ;
		
		/// <summary>
		/// Reports s0.CheckState(); reading s0 runs the static initialization first, so the
		/// constructor's wiring is in place.
		/// </summary>
		public static bool IsValid() 
		{
			return s0.CheckState();
		}
		//trim the charset string from the content
		// bRemoveTag == true, then <meta http-equiv=content-Type> ask it to be removed (commented) so that a subsequent call to GetStringEncoding will yield another 
		// subsequent parse of the source does not yield the charset
		// bRemoveTag == false,then <meta http-equiv=content-Type> will not be commented out and a subsequent call will result in charset being returned again
		public static String GetCharsetFromMetaTag(byte[] arrBuffer, bool bRemoveTag)
		{
			string retCharset = "";
			bool bFormat=false;
			int start=0;
			int endtag = 0;
			int end=0;

			// Each call starts fresh from s0; the buffer and the returned string are the only
			// per-call state.
			FSMState state = s0;			
			int iLength=arrBuffer.Length;

			if(iLength > CHARSET_MAX_SCAN)
			{
				iLength = CHARSET_MAX_SCAN;
			}
			//convert byte array to char array
			for(int i=0;i<iLength;++i)
			{
				// Each byte becomes one char as-is, so only markup whose bytes match ASCII is
				// recognised; the charset bytes are decoded separately below.
				char chrCurrChar=(char)arrBuffer[i];
				state = state.NextStateCaseInsensitive(chrCurrChar);

				// Because s1 loops on spaces, endtag ends at the last space after '<', so the
				// three bytes overwritten below are the first three letters of META.
				if(state == s1)  // when start < tag is found, record the beg idx in ending char
				{
					endtag = i;
				}
				
				//if br (/> or >)
				if(state == s218 || state == s219)
				{
					// Zero means no charset value is open, since start is always set to i+1, which
					// is at least 1. For content="text/html; charset=utf-8" with '=' at index 40,
					// start is 41 and the closing quote at 46 copies the five bytes "utf-8".
					if(start>0)
					{
						if(i>start)
							//if this is true, let's get the ones that we need
						{
							int nLength = i - start;
							byte[] temp = new byte[nLength];
							XPArray.Copy(arrBuffer,start,temp,0,nLength);
							retCharset=XPEncoding.GetString(temp,XPStringUtility.DEFAULT_ENCODING);
						}
					}
				}

				//if we are at the ending of the head tag and have found a matching charset, 
				//do what we need to do and set bMetaTag to true to prevent duplicate actions
				if(state == s51 || state == s219)
				{
				
					// This runs for every '>' in the scan, not only for meta tags.
					end = i-2; // this is the index of the ending char in the charset, as current i is end +2

					// Set only when CONTENT-TYPE was matched in the tag now closing, since it is
					// cleared whenever a tag closes without returning.
					if(bFormat)
					{
						// if we scan and find a content in meta tag and set bformat.... 
						// if we scan again and dont find it, bformat stays false but the state machine
						// continues to run, and this gets hit... 
						if(retCharset != null)
						{
							if(bRemoveTag)
							{
								if(end-endtag < 4)  // 4 is the min number of chars required to comment a tag: <!--<X />-->
								{
									return retCharset;
								}
				
								//  comment out the meta charset
								arrBuffer[endtag+1]=XPConvert.ToByte('!');
								arrBuffer[endtag+2]=XPConvert.ToByte('-');
								arrBuffer[endtag+3]=XPConvert.ToByte('-');
								arrBuffer[end]=XPConvert.ToByte('-');
								arrBuffer[end+1]=XPConvert.ToByte('-');
							}
							// Returns at the first content-type meta tag that closes, whatever was
							// captured from it.
							return retCharset;
						}
						else  // we found a content header, but no charset - continue parsing
							bFormat=false;
					}

					// Resetting here drops a charset captured from a meta tag without a
					// content-type http-equiv or name, and keeps values from different tags from
					// combining.
					start = 0;
					retCharset="";
				}

				// s213, s215 and s217 are each entered on the '=' itself, so start is the index
				// just after it; it is set only on the first entry.
				if(state == s213 || state == s215 || state == s217)
				{
					if(0==start)
					{
						start = i + 1;
					}
				}

				// The flag stays set until the current tag closes, so http-equiv may come before
				// or after the content attribute.
				if(state == s15)
				{
					bFormat=true;
				}
			}

			// Reached when no content-type meta tag closed within the scan; returns a value
			// captured in a tag still open at the scan's end, or an empty string.
			return retCharset;
		}

		/// <summary>
		/// Appends the decoded text to the caller's builder and returns true on every path; null
		/// input appends nothing.
		/// </summary>
		public static bool PercentUtoBSTR(String tstrEncoded, XPStringBuilder pbstrDecoded)
		{
			int i;
			String tstrHexCode;
			char chrHexCode;

			if(null==tstrEncoded)
			{
				return true;
			}

			for(i=0;i<tstrEncoded.Length;i++)
			{
				//found %uHHHH
				if((tstrEncoded.Length-i)>5 && '%' == XPStringUtility.CharAt(tstrEncoded,i) && 'u' == XPStringUtility.CharAt(tstrEncoded, i+1))
				{
					// At least six characters remain here; for "a%u4E2Db" the four digits after
					// "%u" give U+4E2D, so the output is 'a', U+4E2D, 'b'.
					tstrHexCode = XPStringUtility.Substring(tstrEncoded,i+2,i+6);
					try
					{
						chrHexCode=GetStrCode(tstrHexCode);
						pbstrDecoded.Append(chrHexCode);
						// Together with the loop's own increment this moves past all six
						// characters of the escape.
						i+=5;
					}
					catch(Exception e)
					{
						logger.Info(e,"CharsetConverter.PercentUtoBSTR(): found %u followed by invalid 4-digit hex number.");
						// Only the '%' is copied; the characters after it are handled as ordinary
						// text in later passes.
						pbstrDecoded.Append(XPStringUtility.CharAt(tstrEncoded, i));
						continue;
					}
				}
				else if((tstrEncoded.Length-i)>2 && '%' == XPStringUtility.CharAt(tstrEncoded,i))
				{
					// "%41" takes the two digits "41" and appends 'A' (65).
					tstrHexCode = XPStringUtility.Substring(tstrEncoded,i+1,i+3);
					try
					{
						chrHexCode=GetStrCode(tstrHexCode);
						// Values above 127 are left undecoded: for "%E9" (233) the '%' is copied
						// here, then 'E' and '9' in later passes, so "%E9" survives unchanged.
						if(chrHexCode>127)
						{
							logger.Info("CharsetConverter.PercentUtoBSTR(): found %HH followed by invalid 2-digit hex number.");
							pbstrDecoded.Append(XPStringUtility.CharAt(tstrEncoded, i));
							continue;
						}
						pbstrDecoded.Append(chrHexCode);
						i+=2;
					}
					catch(Exception)
					{
						logger.Info("CharsetConverter.PercentUtoBSTR(): found %HH followed by invalid 2-digit hex number.");
						pbstrDecoded.Append(XPStringUtility.CharAt(tstrEncoded,i));
						continue;
					}
				}
				else
				{
					// Characters outside an escape, and a '%' too close to the end for either
					// form, are copied as they are.
					pbstrDecoded.Append( XPStringUtility.CharAt(tstrEncoded,i) );
				}
			}
			return true;
		}

		public static bool DecodeUnicodeEscape(String tstrEncoded, XPStringBuilder pbstrDecoded)
		{
			int i;
			String tstrHexCode;
			char chrHexCode;

			if(null==tstrEncoded)
			{
				return true;
			}

			for(i=0;i<tstrEncoded.Length;i++)
			{
				//found \uHHHH
				if((tstrEncoded.Length-i)>5 && '\\' == XPStringUtility.CharAt(tstrEncoded,i) && 'u' == XPStringUtility.CharAt(tstrEncoded, i+1))
				{
					tstrHexCode = XPStringUtility.Substring(tstrEncoded,i+2,i+6);
					try
					{
						chrHexCode=GetStrCode(tstrHexCode);
						pbstrDecoded.Append(chrHexCode);
						i+=5;
					}
					catch(Exception e)
					{
						logger.Info(e,"CharsetConverter.DecodeUnicodeEscape(): found \\u followed by invalid 4-digit hex number.");
						pbstrDecoded.Append(XPStringUtility.CharAt(tstrEncoded,i) );
						continue;
					}
				}
				else if((tstrEncoded.Length-i)>2 && '\\' == XPStringUtility.CharAt(tstrEncoded,i))
				{
					tstrHexCode = XPStringUtility.Substring(tstrEncoded,i+1,i+3);
					try
					{
						chrHexCode=GetStrCode(tstrHexCode);
						// As with %HH, a two-digit value above 127 keeps the backslash and its
						// digits as literal text.
						if(chrHexCode>127)
						{
							logger.Info("CharsetConverter.DecodeUnicodeEscape(): found \\HH followed by invalid 2-digit hex number.");
							pbstrDecoded.Append(XPStringUtility.CharAt(tstrEncoded,i));
							continue;
						}
						pbstrDecoded.Append(chrHexCode);
						i+=2;
					}
					catch(Exception)
					{
						logger.Info("CharsetConverter.DecodeUnicodeEscape(): found \\HH followed by invalid 2-digit hex number.");
						pbstrDecoded.Append(XPStringUtility.CharAt(tstrEncoded,i) );
						continue;
					}
				}
				else
				{
					pbstrDecoded.Append(XPStringUtility.CharAt(tstrEncoded,i));
				}
			}
			return true;
		}

		/// <summary>
		/// Returns null for null input; the builder starts at twice the input length, as a capacity
		/// hint.
		/// </summary>
		public static String WSTR2PercentU(String inputStr)
		{
			if(null==inputStr)
			{
				return null;
			}

			XPStringBuilder encodeTo = new XPStringBuilder(inputStr.Length*2);
			WSTR2PercentU(inputStr, encodeTo);
			return encodeTo.ToString();
		}

		//convert any char to %u with slot to fill out 
		public static bool WSTR2PercentU(String inputStr, XPStringBuilder encodeTo)
		{
			if(null==inputStr)
			{
				return true;
			}

			// nInChars is the index of the first character not yet copied, so each run of letters
			// and digits is copied in one Append when an escape or the end is reached; "a b!"
			// becomes "a%u0020b%u0021".
			int nInChars=0, nLength=inputStr.Length;
			char c;
			int k;

			for (int i = 0; i< nLength; i++)
			{
				c=XPStringUtility.CharAt(inputStr,i);
				if (!IsLetterOrDigit(c))
				{
					encodeTo.Append(inputStr,nInChars,i-nInChars);
					nInChars=i+1;
					encodeTo.Append("%u");
					// Shifts of 12, 8, 4 and 0 take the nibbles from high to low; 'é' (233,
					// 0x00E9) becomes "%u00E9". Every escape has exactly four digits, which is the
					// form PercentUtoBSTR decodes.
					k = (int)c;
					encodeTo.Append(intToHex[(k >> 12) & 0xF]);
					encodeTo.Append(intToHex[(k >> 8) & 0xF]);
					encodeTo.Append(intToHex[(k >> 4) & 0xF]);
					encodeTo.Append(intToHex[k & 0xF]);
				}
			}

			// nInChars stays 0 only when nothing was escaped, since each escape sets it to at
			// least 1; then the whole input is appended at once.
			if(nInChars==0)
			{
				encodeTo.Append(inputStr);
			}
			else
			{
				encodeTo.Append(inputStr,nInChars,nLength-nInChars);			
			}
			return true;
		}
	}
}
