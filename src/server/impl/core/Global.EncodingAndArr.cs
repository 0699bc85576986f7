/*
 * Converts URLs to and from a gateway form, decodes HTML character references, and builds small
 * object arrays from fixed argument lists. PTGatewayEncode and PTGatewayDecode each find a cut
 * point in the URL. They rewrite the text before the cut (or the whole string when there is no
 * cut) with StringReplace and the class's URL constants, then append the rest unchanged.
 * PTHTMLDecode scans its input once: it turns '&'-led numeric references into characters through
 * GetHexValue or decimal arithmetic, and named references through g_mapReferenceTable. The Arr
 * overloads share no state; each allocates a new array and copies its arguments into it in order.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.core
{
    public partial class Global
    {

        //@lint:off

        /// <summary>
        /// Gateway Encode url. This method should only be used for Portal gateways,
        /// not for IS gateway.
        /// </summary>
        /// <param name="sArg">the url to encode</param>
        /// <returns>the encoded url</returns>
        public static string PTGatewayEncode(string sArg)
        {
            // A null URL gives an empty string, not null, so the result can be used without a null
            // check.
            if (null == sArg)
                return "";

            // The cut point is found in stages: first the protocol marker, then the first '/'
            // after it, and failing that the first '?'. Everything before the cut is rewritten and
            // everything from the cut on is kept as it is.
            int nEndOfHostname = XPStringUtility.IndexOf(sArg, c_lpctstrURLProtocol);

            // IndexOf gives -1 when the text is absent, so the '/' search runs only when the
            // marker was found. That search starts just past the marker, so a '/' that is part of
            // the marker itself is not taken as the cut.
            if (-1 != nEndOfHostname)
                nEndOfHostname = XPStringUtility.IndexOf(sArg, "/", nEndOfHostname + c_lpctstrURLProtocol.Length);

            // This is reached both when the marker is absent and when no '/' follows it. A string
            // without the marker is never cut at a '/', only at '?', so any path before the '?' is
            // rewritten together with the host.
            if (-1 == nEndOfHostname)
                nEndOfHostname = XPStringUtility.IndexOf(sArg, '?');

            // No '/' after the marker and no '?' anywhere: the whole string is rewritten,
            // including any path text.
            if (-1 == nEndOfHostname)
            {
                // The marker is replaced before the lone ':' pass. If the marker holds a ':',
                // running the ':' pass first would change it, and the marker replacement would no
                // longer match.
                sArg = StringReplace(sArg, c_lpctstrURLProtocol, c_lpctstrEncodedSemicolonSlash);
                // Every remaining ':' is replaced, so a port separator in the host part is encoded
                // as well.
                sArg = StringReplace(sArg, ":", c_lpctstrURLEncodedSemicolon);
                return sArg;
            }

            // Example: with the marker at index 4 and the next '/' at index 15, characters 0 to 14
            // are rewritten, and the text from index 15 on is appended untouched.
            string sHostname = XPStringUtility.Substring(sArg, 0, nEndOfHostname);
            // This is the same two-step replacement as the no-cut case, applied only to the
            // prefix, in the same order for the same reason.
            sHostname = StringReplace(sHostname, c_lpctstrURLProtocol, c_lpctstrEncodedSemicolonSlash);
            sHostname = StringReplace(sHostname, ":", c_lpctstrURLEncodedSemicolon);

            // The cut character itself, '/' or '?', begins the appended tail, so it is never
            // rewritten.
            return sHostname + XPStringUtility.Substring(sArg, nEndOfHostname);      // Grab from the first forward slash to the end
        }  // PTGatewayEncode

        /// <summary>
        /// Gateway Decode url. This method should only be used for Portal gateways,
        /// not for IS gateway.
        /// </summary>
        /// <param name="sArg">the url to decode</param>
        /// <returns>the decoded url</returns>
        public static string PTGatewayDecode(string sArg)
        {
            // A null URL gives an empty string, as in PTGatewayEncode.
            if (null == sArg)
                return "";

            // Encoded semicolons become ';' across the whole string before the split, and the
            // later steps match literal ';' forms, so this must run first. In the tail past the
            // cut these ';' stay as ';' and are not turned into ':'.
            sArg = StringReplace(sArg, c_lpctstrURLEncodedSemicolon, ";");
            // This matches the exact lowercase text "%3b" and runs after the constant-based pass,
            // so it also catches that form anywhere in the string.
            sArg = StringReplace(sArg, "%3b", ";"); // For apache URL decoding bug

            // The cut is the second '/' in the string, and the first '/' stays inside the prefix.
            // For example, with '/' at indexes 5 and 12, the second search starts at 6, finds 12,
            // and characters 0 to 11 are decoded.
            int nEndOfHostname = XPStringUtility.IndexOf(sArg, '/');

            // This second search runs only when a first '/' exists; starting one past it keeps the
            // same '/' from being found again.
            if (-1 != nEndOfHostname)
                nEndOfHostname = XPStringUtility.IndexOf(sArg, '/', nEndOfHostname + 1);

            // Fewer than two '/' characters: the whole string is decoded.
            if (-1 == nEndOfHostname)
            {
                // The semicolon-slash form goes back to the protocol marker before the lone ';'
                // pass. If c_lpctstrSemicolonSlash contains a ';', reversing the order would let
                // that pass consume it first.
                sArg = StringReplace(sArg, c_lpctstrSemicolonSlash, c_lpctstrURLProtocol);
                // Every ';' left in the string becomes ':', including any that did not come from
                // an encoded colon.
                sArg = StringReplace(sArg, ";",":");
                return sArg;
            }

            // The prefix ends just before the second '/', and that '/' starts the untouched tail.
            string sHostname = XPStringUtility.Substring(sArg, 0, nEndOfHostname);
            sHostname = StringReplace(sHostname, c_lpctstrSemicolonSlash, c_lpctstrURLProtocol);
            // Every ';' left in the prefix becomes ':', whatever its origin; the tail keeps its
            // ';' characters.
            sHostname = StringReplace(sHostname, ";",":");
            return sHostname + XPStringUtility.Substring(sArg, nEndOfHostname);
        }  // PTGatewayDecode

        /**
          Decodes the numeric and named ISO-8859-1 character references in the string.
        */
        public static string PTHTMLDecode(string sArg)
        {
            if (null == sArg)
                return "";

            // Each pass of the loop appends exactly one character and consumes at least one input
            // character, so the output is never longer than the input and len is enough capacity
            // for the builder.
            int len = sArg.Length;
            XPStringBuilder result = new XPStringBuilder(len);

            // i is also moved forward inside the body when a reference is consumed, so one pass of
            // the loop can cover several input characters.
            for (int i = 0; i < len; ++i)
            {
                char code = XPStringUtility.CharAt(sArg, i);
                // A reference is tried only when '&' has at least two characters after it, which
                // keeps the read at i+2 below inside the string. A '&' nearer the end is copied as
                // it is.
                if ('&' == code && ((len - i) > 2))
                {
                    // start an encoded escape sequence
                    int nTtemp = XPStringUtility.IndexOf(sArg, ';', i + 1);
                    // nLength counts from the '&' up to but not including the closing ';', or to
                    // the end of the string when there is none, e.g. 4 for "&#38;". The parsing
                    // loops stop before i+nLength, so they never read the ';' or go past the end.
                    int nLength;
                    if (-1 == nTtemp)
                        nLength = len - i;
                    else
                        nLength = nTtemp-i;

                    // A '#' right after '&' selects numeric parsing, and code is reset to 0 so
                    // that digits can be accumulated into it.
                    if ('#' == XPStringUtility.CharAt(sArg, i+1))
                    {
                        // handle a numeric character reference
                        // for Portal, we currently assume 32 bits integer types, and only accept values under the
                        // 64K limit supported by the webserver request parser

                        code = XPConvert.ToChar(0);
                        // Clamping to 7 limits hex parsing to four digits (j = 3 to 6) and decimal
                        // parsing to five digits (j = 2 to 6). Any further digits stay in the
                        // input and are copied later as ordinary characters, so no ';' is
                        // swallowed after them.
                        if (7 < nLength)
                        {
                            // we handle +6 illegal ("#xffff") by filling in all characters
                            nLength = 7;
                        }

                        // Lowercase or uppercase x selects hex. Any other character, digit or not,
                        // selects the decimal loop, which starts at that same position i+2.
                        char ch = XPStringUtility.CharAt(sArg, i+2);
                        int j;
                        if ('x' == ch || 'X' == ch)
                        {
                            // Parse '#x' hex-value sequences
                            for (j = 3; j < nLength; ++j)
                            {
                                // For example, in "&#x26;" nLength is 5, so j runs over 3 and 4.
                                // Parsing '2' then '6' gives (2 << 4) + 6 = 0x26.
                                int value = GetHexValue(XPStringUtility.CharAt(sArg, i+j));
                                // A non-hex character ends the number and the digits read so far
                                // stand. j stays on the rejected character, so i += j - 1 below
                                // leaves that character to be read again by the main loop.
                                if (255 == value)
                                    break;
                                // Each digit shifts the value left four bits. With at most four
                                // digits, the value stays within 0xFFFF.
                                code = XPConvert.ToChar((code << 4) + value);
                            }
                            // i is left on the last character consumed, because the loop's ++i
                            // moves past it. For "&#x26;" at i = 0, j ends at 5, so i becomes 4,
                            // which is the '6'.
                            i += (j - 1);
                        }
                        else
                        {
                            // Parse '#' 32-bit Integer character reference sequences
                            for (j = 2; j < nLength; ++j)
                            {
                                char c = XPStringUtility.CharAt(sArg, i+j);
                                // Only ASCII '0' to '9' are taken as decimal digits.
                                if ('0' <= c && '9' >= c)
                                {
                                    // For example, in "&#38;" nLength is 4. The digits '3' and '8'
                                    // give 3 * 10 + 8 = 38. i then advances by 3 and lands on the
                                    // '8'.
                                    code = XPConvert.ToChar(code * 10 + c - '0');
                                }
                                else
                                {
                                    // The first non-digit stops parsing and, as in the hex case,
                                    // is left for the main loop to copy.
                                    break;
                                }
                            }
                            // This leaves i on the last digit consumed, so the ';' check below
                            // looks at the character just after the number.
                            i += (j - 1);
                        }
                    }
                    else
                    {
                        // numeric character references must have at least 2-3 numbers before the closed semicolon
                        // e.g., "&#38;" or "&#x26;" for "&", not counting the "&" or ";"
                        // while character entity references will have at min 2 chars iff there is
                        // no closing semicolon (that is optional, right?)

                        // try named character references
                        nLength--;
                        // After the decrement, nLength is the length of the text between '&' and
                        // ';' (or the end of the string), e.g. 3 for "&amp;". Above 8 it is cut to
                        // 8, so a name longer than 8 characters is never matched.
                        if (8 < nLength)
                        {
                            nLength = 8; // check all of "quote1;"
                        }
                        // Candidates are tried from the longest down to two characters, and the
                        // first hit wins. Without a ';' this lets a name be recognised at the
                        // start of longer text that runs on after it.
                        for (int j = nLength; 2 <= j; --j)
                        {
                            string strTemp = XPStringUtility.Substring(sArg, i+1, i+1+j);
                            // A lookup result of 0 is treated as no match, so the table cannot map
                            // a name to character 0.
                            int lookup = g_mapReferenceTable.Lookup(strTemp);
                            if (0 != lookup)
                            {
                                code = XPConvert.ToChar(lookup);
                                // i moves onto the last character of the matched name, e.g. from
                                // the '&' at 0 to the 'p' at 3 for "&amp;", so the ';' check below
                                // sees the ';' at 4.
                                i += j;
                                break;
                            }
                        }
                        // ignore bad ISO-8859-1 references and just pass them through
                    }
                    // see if there was are ending semicolon
                    if (i + 1 < len && ';' == XPStringUtility.CharAt(sArg, i+1))	// CRCRI 17277
                        ++i;
                }
                // Appends the decoded character, or the input character unchanged when no
                // reference starts here.
                result.Append(code);
            }

            return result.ToString();
        }

        // Returns the value of the specified character reference digit, or 255 (for an invalid digit)
        private static int GetHexValue(char chDigit)
        {
            // Only ASCII 0-9, a-f and A-F count as digits. Both letter cases give 10 to 15, e.g.
            // 'c' and 'C' both give 12.
            if('0' <= chDigit && '9' >= chDigit)
                return chDigit - '0';

            if('a' <= chDigit && 'f' >= chDigit)
                return chDigit - 'a' + 10;

            if('A' <= chDigit && 'F' >= chDigit)
                return chDigit - 'A' + 10;

            // 255 is far above the largest digit value of 15, so a caller can tell this result
            // apart from any real digit.
            return 255;
        }

        // Public static methods for Object creation
        public static object[] Arr(object obj0)
        {
            // Each Arr overload returns a new array whose length equals its argument count, with
            // argument k stored at index k; the digit in each parameter name is that index. A null
            // argument is stored as null and still counts toward the length.
            object[] objArray = new object[1];
            objArray[0] = obj0;
            return objArray;
        }

        public static object[] Arr(int i0)
        {
            object[] objArray = new object[1];
            // Storing an int in an object slot boxes it. A char, short or byte argument binds to
            // this int overload rather than to Arr(object), so it is stored as a boxed int, not as
            // its own type.
            objArray[0] = i0;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1)
        {
            // The two-argument set has one overload for each mix of object and int, four in all.
            object[] objArray = new object[2];
            objArray[0] = obj0;
            objArray[1] = obj1;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1)
        {
            // The reference argument is stored as the same reference, so the array and the caller
            // share that object; the int is a boxed copy.
            object[] objArray = new object[2];
            objArray[0] = obj0;
            objArray[1] = i1;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1)
        {
            object[] objArray = new object[2];
            objArray[0] = i0;
            objArray[1] = obj1;
            return objArray;
        }

        public static object[] Arr(int i0, int i1)
        {
            object[] objArray = new object[2];
            objArray[0] = i0;
            objArray[1] = i1;
            return objArray;
        }

        /// <summary>
        /// Within one length, the overloads are ordered as if counting in binary, with object as 0
        /// and int as 1 and the last parameter changing fastest. The three-argument set runs from
        /// all-object to all-int in eight steps.
        /// </summary>
        public static object[] Arr(object obj0, object obj1, object obj2)
        {
            object[] objArray = new object[3];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2)
        {
            object[] objArray = new object[3];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2)
        {
            object[] objArray = new object[3];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2)
        {
            object[] objArray = new object[3];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2)
        {
            object[] objArray = new object[3];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2)
        {
            object[] objArray = new object[3];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, object obj2)
        {
            object[] objArray = new object[3];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = obj2;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, int i2)
        {
            // The all-int overloads still return object[], not int[]. Reading an element back
            // needs an unboxing cast to int.
            object[] objArray = new object[3];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = i2;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, object obj3)
        {
            // The four-argument set holds all sixteen object/int mixes, in the same counting
            // order.
            object[] objArray = new object[4];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, int i3)
        {
            object[] objArray = new object[4];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, object obj3)
        {
            object[] objArray = new object[4];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, int i3)
        {
            object[] objArray = new object[4];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, object obj3)
        {
            object[] objArray = new object[4];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, int i3)
        {
            object[] objArray = new object[4];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, object obj3)
        {
            object[] objArray = new object[4];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, int i3)
        {
            object[] objArray = new object[4];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, object obj3)
        {
            // From here on the four-argument overloads take an int first; the object-first ones
            // come before them.
            object[] objArray = new object[4];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, int i3)
        {
            object[] objArray = new object[4];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2, object obj3)
        {
            object[] objArray = new object[4];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2, int i3)
        {
            object[] objArray = new object[4];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, object obj2, object obj3)
        {
            object[] objArray = new object[4];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, object obj2, int i3)
        {
            object[] objArray = new object[4];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, int i2, object obj3)
        {
            object[] objArray = new object[4];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, int i2, int i3)
        {
            object[] objArray = new object[4];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4)
        {
            // The five-argument set holds all thirty-two mixes. The sixteen that start with object
            // come before the sixteen that start with int.
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, object obj3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, int i3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, int i3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, object obj3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, object obj3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, int i3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, int i3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, object obj3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, object obj3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, int i3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, int i3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4)
        {
            // The int-first five-argument overloads begin here and follow the same binary order as
            // the object-first ones above.
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2, object obj3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2, int i3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2, int i3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, object obj2, object obj3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, object obj2, object obj3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, object obj2, int i3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, object obj2, int i3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, int i2, object obj3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, int i2, object obj3, int i4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, int i2, int i3, object obj4)
        {
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = obj4;
            return objArray;
        }

        public static object[] Arr(int i0, int i1, int i2, int i3, int i4)
        {
            // Each int here is boxed separately, so the five slots hold five distinct boxes even
            // when the values are equal.
            object[] objArray = new object[5];
            objArray[0] = i0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = i4;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, object obj5)
        {
            // The six-argument overloads follow the same counting order, starting from all
            // objects.
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, object obj3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, object obj3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, int i3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, object obj2, int i3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, object obj3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, object obj3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, object obj3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, int i3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, int i3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, int i3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, object obj1, int i2, int i3, int i4, int i5)
        {
            // The array holds the int values as they were at the call. Later changes to the
            // caller's int variables do not reach it, while changes inside the shared objects do.
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, object obj3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, object obj3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, object obj3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, object obj3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, int i3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, int i3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, int i3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, object obj2, int i3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, object obj3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, object obj3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, object obj3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, object obj3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, int i3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, int i3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, int i3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(object obj0, int i1, int i2, int i3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = obj0;
            objArray[1] = i1;
            objArray[2] = i2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, object obj5)
        {
            // From here the six-argument overloads take an int first.
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, object obj3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, object obj3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = obj3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, int i3, object obj4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, object obj2, int i3, int i4, int i5)
        {
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = obj2;
            objArray[3] = i3;
            objArray[4] = i4;
            objArray[5] = i5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, object obj5)
        {
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = obj5;
            return objArray;
        }

        public static object[] Arr(int i0, object obj1, int i2, object obj3, object obj4, int i5)
        {
            // Like every Arr overload, this one builds a new array on each call, so a caller may
            // change its elements without affecting arrays returned by other calls.
            object[] objArray = new object[6];
            objArray[0] = i0;
            objArray[1] = obj1;
            objArray[2] = i2;
            objArray[3] = obj3;
            objArray[4] = obj4;
            objArray[5] = i5;
            return objArray;
        }

        //@lint:on

    } // class Global
}
