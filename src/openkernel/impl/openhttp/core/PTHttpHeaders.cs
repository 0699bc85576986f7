/*
 * Holds one HTTP request or response header block. It parses raw header text, either a string or
 * bytes decoded as UTF-8, into three parts: a start line, a case-insensitive table of named
 * headers with parsed attributes, and a cookie table. It can also rebuild the text for sending.
 * Parsing runs from the constructor into ParseHeaders, which sends the start line to
 * ParseFirstLine and each name/value line to SetHeader. SetHeader passes every header through
 * SetFlagsBasedOnHeader, which records chunked encoding, content length and MIME type, and diverts
 * Set-Cookie values into the cookie table. The request/response flag, fixed at construction,
 * decides the start-line layout, Host upkeep in SetURL, cookie output and what ToByteArray
 * returns.
 */
using System;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
    public class PTHttpHeaders : PTOpenHttpBaseObject, IOKHttpHeaders
    {
        /// <summary>
        /// Keys into m_htProperties for the start-line parts; they never appear in the header
        /// table, which is keyed by lowercased header names.
        /// </summary>
        private const string METHOD = "METHOD";
        private const string PATH = "PATH";
        private const string HTTPVER = "HTTPVER";
        private const string STATUSCODE = "STATUSCODE";
        private const string STATUSSTRING = "STATUSSTRING";
        /// <summary>
        /// Header names are matched with CompareIgnoreCase, so their spelling here only matters
        /// where they are written out, as with Set-Cookie and Cookie in the cookie builders.
        /// </summary>
        private const string HEADERNAME_TRANSFER_ENCODING = "Transfer-encoding";
        private const string HEADERNAME_CONTENT_ENCODING = "Content-encoding";
        private const string HEADERNAME_PTGWSTREAMING = "PTGWStreaming";
        private const string HEADERNAME_CONTENT_LENGTH = "Content-length";
        private const string HEADERNAME_CONTENT_TYPE = "Content-Type";
        private const string HEADERNAME_SET_COOKIE = "Set-Cookie";
        private const string HEADERNAME_COOKIE = "Cookie";
        private const string HEADERVALUE_CHUNKED = "chunked";
        public const string HTTP_1_1 = "HTTP/1.1";
        public const string HTTP_1_0 = "HTTP/1.0";
        public const string METHOD_GET = "GET";
        public const string METHOD_POST = "POST";
        public const string METHOD_PUT = "PUT";
        private const string SPACE = " ";
        private const string COLON_SPACE = ": ";
        private const string EQUALS = "=";
        private const string SEMICOLON_SPACE = "; ";
        /// <summary>
        /// ENDLINE and CRLF hold the same "\r\n"; ENDLINE ends each emitted line and CRLF adds the
        /// blank line that ends the block, so TOString output always ends in "\r\n\r\n".
        /// </summary>
        private const string ENDLINE = "\r\n";
        private const string CRLF = "\r\n";
        private const string CR = "\r";
        private const string LF = "\n";

        /// <summary>
        /// Set once in the constructor; decides whether the start line is read as
        /// method/path/version or as version/status/reason, and how cookies are emitted.
        /// </summary>
        private bool m_bRequestHeaders = false;
        /// <summary>
        /// Maps each lowercased header name to one PTHttpSingleHeader; repeated names are merged
        /// into that one entry rather than kept as separate lines.
        /// </summary>
        private XPHashtable m_htHeaders = new XPHashtable();
        /// <summary>
        /// Start-line parts keyed by the METHOD, PATH, HTTPVER, STATUSCODE and STATUSSTRING
        /// constants.
        /// </summary>
        private XPHashtable m_htProperties = new XPHashtable();
        /// <summary>
        /// Cookies keyed by cookie name, so a later cookie of the same name replaces an earlier
        /// one.
        /// </summary>
        private XPHashtable m_htCookies = new XPHashtable();
        /// <summary>
        /// Only ever set to true, when a Transfer-encoding value contains "chunked"; removing the
        /// header later does not clear it.
        /// </summary>
        private bool m_bChunked = false;
        /// <summary>
        /// -1 means no Content-length header has been seen; otherwise it holds the value from the
        /// most recent one.
        /// </summary>
        private int m_iContentLength = -1;
        private string m_strContentType = null;
        private IOKUrl m_url = null;
        /// <summary>
        /// UTF-8 bytes of the text given to the constructor; returned as-is by ToByteArray for
        /// responses and rescanned by GetResponseDate.
        /// </summary>
        private byte[] m_arrbHeaders = null;
        /// <summary>
        /// Cache for GetResponseDate so the Date header is located and parsed only once per
        /// instance.
        /// </summary>
        private XPDateTime m_responseDateTemp = null;

        public PTHttpHeaders(PTOpenHttpService service, bool bRequestHeaders)
            : this(service, (string)null, bRequestHeaders, (IOKUrl)null)
        {
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 and parses them exactly as the string constructor does.
        /// </summary>
        public PTHttpHeaders(PTOpenHttpService service, byte[] arrbHeaders, bool bRequestHeaders, IOKUrl url)
            : this(service, XPEncoding.GetString(arrbHeaders, "UTF-8"), bRequestHeaders, url)
        {
        }

        public PTHttpHeaders(PTOpenHttpService service, string strHeaders,
                             bool bRequestHeaders, IOKUrl url)
            : base(service)
        {
            if (Config.HttpTraceBodyAndHeaders())
            {
                Logger.Debug("PTHttpHeaders() - Constructing {0} headers for url [{1}] out of string [{2}]",
                    (object)(bRequestHeaders ? "request" : "response"),
                    (object)(url != null ? url.ToString() : "null"),
                    (object)(strHeaders != null ? strHeaders : "null"));
            }
            // Must be set before SetURL and parsing, since both branch on it.
            m_bRequestHeaders = bRequestHeaders;

            // The URL is stored before parsing so Set-Cookie headers can be checked against it
            // with IsAcceptableFrom; for request headers it also sets the path and Host header.
            if (null != url)
            {
                SetURL(url);
            }

            // These defaults are overwritten by ParseFirstLine when the parsed text starts with a
            // request line.
            if (m_bRequestHeaders)
            {
                if (Config.ForceHttp10())
                {
                    // Tell the server we are 1.0
                    SetProtocolVersion(HTTP_1_0);
                }
                else
                {
                    // Tell the server we are 1.1 (persistent connections)
                    SetProtocolVersion(HTTP_1_1);
                }
                // Default to GET
                SetMethod(METHOD_GET);
            }

            if (null != strHeaders)
            {
                // Keeps the original text as bytes even after parsing, since responses are later
                // sent back out from these bytes rather than rebuilt.
                m_arrbHeaders = XPEncoding.GetBytes(strHeaders, "UTF-8");

                string strDelimiter = DetectDelimiterSubstring(strHeaders);
                ParseHeaders(strHeaders, strDelimiter);
            }
        }

        /// <summary>
        /// Returns whether SetHeader should also store the header in the header table. Only
        /// Set-Cookie returns false, because its value lives in m_htCookies and is written out by
        /// GetSetCookieHeader. Every other name returns true, even when no flag is touched.
        /// </summary>
        private bool SetFlagsBasedOnHeader(string strName, string strValue)
        {
            // The match is a substring match on the lowercased value, so "gzip, chunked" also sets
            // the flag.
            if (XPStringUtility.CompareIgnoreCase(strName, HEADERNAME_TRANSFER_ENCODING) == 0 &&
                XPStringUtility.IndexOf(XPStringUtility.ToLowerCase(strValue), HEADERVALUE_CHUNKED) > -1)
            {
                m_bChunked = true;
                return true;
            }

            if (XPStringUtility.CompareIgnoreCase(strName, HEADERNAME_CONTENT_LENGTH) == 0)
            {
                m_iContentLength = XPConvert.ToInteger(strValue);
                return true;
            }

            if (XPStringUtility.CompareIgnoreCase(strName, HEADERNAME_CONTENT_TYPE) == 0)
            {
                // Drops parameters, so "text/html; charset=UTF-8" leaves "text/html" for
                // GetMimeType.
                m_strContentType = GetValueWithNoAttributes(strValue);
                return true;
            }

            if (XPStringUtility.CompareIgnoreCase(strName, HEADERNAME_SET_COOKIE) == 0)
            {
                PTCookie cookie = ParseSetCookieHeader(strValue);
                // A cookie that the URL may not set, or a value with no name=value pair at all, is
                // logged and dropped; either way the header is kept out of the header table.
                if (null != cookie && cookie.IsAcceptableFrom(m_url))
                {
                    if (Config.HttpTraceBodyAndHeaders())
                    {
                        Logger.Debug("SetFlagsBasedOnHeader() - setting cookie [{0}]",
                            (object)cookie.TOString());
                    }
                    m_htCookies.PutElement(cookie.Name(), cookie);
                }
                else
                {
                    Logger.Debug("SetFlagsBasedOnHeader() - cookie [{0}] is not allowed to be set by URL [{1}]",
                        (object)(cookie != null ? cookie.TOString() : "null"),
                        (object)(m_url != null ? m_url.ToString() : "null"));
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits the start line on single spaces, and at least two tokens are needed. For
        /// requests, token 0 is the method, token 1 the path and the last token the version. For
        /// "GET /a HTTP/1.1" that gives GET, /a and HTTP/1.1. For responses, token 0 is the
        /// version, token 1 the status code, and the rest are joined as the reason.
        /// </summary>
        private bool ParseFirstLine(string strHeader)
        {
            Logger.Debug("ParseFirstLine() - Parsing [{0}]", (object)strHeader);
            XPStringTokenizer token = new XPStringTokenizer(strHeader, " ");
            // The token count is taken before any token is read so the array can be sized and the
            // short-line case rejected early.
            string[] arrstrTokens = new string[token.GetTokenCount()];
            if (arrstrTokens.Length < 2)
            {
                Logger.Warn("ParseFirstLine() - Could not parse first line of HTTP headers. [{0}]",
                    (object)strHeader);
                return false;
            }

            for (int i = 0; i < arrstrTokens.Length; i++)
            {
                arrstrTokens[i] = token.GetNextToken();
            }

            if (m_bRequestHeaders)
            {
                SetMethod(arrstrTokens[0]);
                SetPath(arrstrTokens[1]);
                SetProtocolVersion(arrstrTokens[arrstrTokens.Length - 1]);
            }
            else
            {
                SetProtocolVersion(arrstrTokens[0]);
                SetStatusCode(arrstrTokens[1]);

                string strStatusString = "";
                // Each reason word is followed by a space, so "HTTP/1.1 404 Not Found" stores "Not
                // Found " with a trailing space.
                for (int j = 2; j < arrstrTokens.Length; j++)
                {
                    strStatusString += arrstrTokens[j] + " ";
                }
                SetStatusString(strStatusString);
            }

            return true;
        }

        /// <summary>
        /// Any CRLF anywhere in the text makes CRLF the delimiter for the whole block; only text
        /// with no CRLF at all is split on bare LF.
        /// </summary>
        private string DetectDelimiterSubstring(string strHeaders)
        {
            // if you cant find the CRLF, try just LF
            if (XPStringUtility.IndexOf(strHeaders, ENDLINE) == -1)
            {
                return LF;
            }

            return ENDLINE;
        }

        /// <summary>
        /// Reads an RFC 1123 style date and returns it as a GMT calendar, or null on null input,
        /// the wrong token count or a conversion failure.
        /// </summary>
        private XPCalendar ParseHTTPDate(string strDate)
        {
            if (null == strDate)
            {
                return null;
            }

            strDate = XPStringUtility.Trim(strDate);

            // Spaces, commas, hyphens and colons all split, so "Sun, 06 Nov 1994 08:49:37 GMT"
            // yields Sun, 06, Nov, 1994, 08, 49, 37, GMT.
            XPStringTokenizer token =
                new XPStringTokenizer(strDate, " ,-:");
            int iNumTokens = token.GetTokenCount();

            // A valid date has exactly eight tokens.
            //DOW, DD, MMM, YYYY, HH, MM, SS, GMT
            //0    1   2    3     4   5   6   7
            if (iNumTokens != 8)
            {
                return null;
            }

            int iDayOfMonth = 0;
            int iMonthNum = 0;
            int iYear = 0;
            int iHour = 0;
            int iMin = 0;
            int iSec = 0;

            int i = 0;

            try
            {
                //The parsing loop ignores DOW element position 0 and GMT element position 7.
                while (token.HasMoreTokens())
                {
                    string str = token.GetNextToken();

                    // Index i counts tokens as they are read, so each case picks the field at that
                    // position in the eight-token layout.
                    switch (i)
                    {
                        case 1:
                            iDayOfMonth = XPConvert.ToInteger(str);
                            break;
                        case 2:
                            // An unknown month name gives 0 here instead of throwing, so it
                            // reaches the calendar as month 0.
                            iMonthNum = GetMonthNumber(str);
                            break;
                        case 3:
                            iYear = XPConvert.ToInteger(str);
                            break;
                        case 4:
                            iHour = XPConvert.ToInteger(str);
                            break;
                        case 5:
                            iMin = XPConvert.ToInteger(str);
                            break;
                        case 6:
                            iSec = XPConvert.ToInteger(str);
                            break;
                    }

                    i++; // Go to the next token count.
                }

                XPCalendar xpcal = XPCalendar.GetInstance();
                xpcal.SetTimeZone(XPTimeZone.GetTimeZone("GMT"));
                xpcal.Set(iYear, iMonthNum, iDayOfMonth, iHour, iMin, iSec);
                // The formatter only renders the parsed value for the debug line; the calendar
                // itself is what is returned.
                XPDateFormat xpDF = XPDateFormat.GetDateTimeInstance(1,
                    1, new XPLocale("en"), XPTimeZone.GetTimeZone("GMT"));
                Logger.Debug("ParseHTTPDate() - Returning valid date [{0}]",
                    (object)xpDF.Format(xpcal.GetTime()));
                return xpcal;
            }
            catch (Exception)
            {
                Logger.Debug("ParseHTTPDate() - Header value [{0}] is not a valid date. Returning NULL.",
                    (object)strDate);
                return null;
            }
        }

        /// <summary>
        /// Maps a three-letter month name, in any case, to 1 through 12, and returns 0 when nothing
        /// matches. For example, "Nov" gives 11.
        /// </summary>
        private static int GetMonthNumber(string strMonth)
        {
            string[] arrstrMonths = {
                "jan", "feb", "mar", "apr", "may", "jun",
                "jul", "aug", "sep", "oct", "nov", "dec"};

            strMonth = XPStringUtility.ToLowerCase(strMonth);
            for (int i = 0; i < 12; i++)
            {
                if (XPStringUtility.CompareIgnoreCase(strMonth, arrstrMonths[i]) == 0)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the first trimmed token with no '=' in it, splitting on ';', ',' and line
        /// breaks. It returns null when every token is a name=value pair.
        /// </summary>
        private string GetValueWithNoAttributes(string strValue)
        {
            XPStringTokenizer strTok = new XPStringTokenizer(strValue, ";,\r\n");
            while (strTok.HasMoreTokens())
            {
                string strNextToken = strTok.GetNextToken();
                int eqIndex = XPStringUtility.IndexOf(strNextToken, '=');
                if (eqIndex == -1)
                {
                    return XPStringUtility.Trim(strNextToken);
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every name=value token, split on ';', ',' and line breaks, into a table with
        /// trimmed names and values. Tokens without '=' are only logged. For "text/html;
        /// charset=UTF-8" the table is {charset: UTF-8}. A later attribute with the same name
        /// replaces an earlier one.
        /// </summary>
        private XPHashtable ParseAttributes(string strValue)
        {
            XPStringTokenizer strTok = new XPStringTokenizer(strValue, ";,\r\n");
            XPHashtable attrNamesToValsHt = new XPHashtable();
            while (strTok.HasMoreTokens())
            {
                string strNextToken = strTok.GetNextToken();
                int eqIndex = XPStringUtility.IndexOf(strNextToken, '=');
                if (eqIndex != -1)
                {
                    string strAttrName = XPStringUtility.Substring(strNextToken, 0, eqIndex);

                    // Only the first '=' splits the token, so "a=b=c" gives name a and value
                    // "b=c".
                    string strAttrVal = XPStringUtility.Substring(strNextToken,
                                                        eqIndex + 1, strNextToken.Length);

                    strAttrName = XPStringUtility.Trim(strAttrName);
                    strAttrVal = XPStringUtility.Trim(strAttrVal);

                    attrNamesToValsHt.PutElement(
                        strAttrName, strAttrVal);
                    if (Config.HttpTraceBodyAndHeaders())
                    {
                        Logger.Debug("ParseHeaderValue() - Found attribute [{0}={1}]",
                            (object)strAttrName, (object)strAttrVal);
                    }
                }
                else
                {
                    if (Config.HttpTraceBodyAndHeaders())
                    {
                        Logger.Debug("ParseHeaderValue() - Found singlton attribute [{0}] ",
                            (object)strNextToken);
                    }
                }
            }
            return attrNamesToValsHt;
        }

        /// <summary>
        /// Enumerates cookie objects, not names, in the cookie table's order.
        /// </summary>
        public virtual IXPEnumerator GetCookies()
        {
            return m_htCookies.GetElements();
        }

        /// <summary>
        /// Clears both the Cookie header that a caller may have set directly and the cookie table
        /// that GetCookieHeader builds from, so no cookie is sent either way.
        /// </summary>
        public virtual bool ClearCookies()
        {
            RemoveHeader(HEADERNAME_COOKIE);
            m_htCookies.Clear();
            return true;
        }

        /// <summary>
        /// Cookies are stored only on request headers; on response headers the call changes
        /// nothing.
        /// </summary>
        public virtual bool SetCookie(IOKHttpCookie cookie)
        {
            // Only headers of requests, not responses can set cookies.
            if (m_bRequestHeaders)
            {
                m_htCookies.PutElement(cookie.Name(), cookie);
            }
            return false;
        }

        /// <summary>
        /// Unlike SetCookie this does not check the request flag. The count returned is the array
        /// length, which can exceed the number of table entries when names repeat.
        /// </summary>
        public virtual int SetCookies(IOKHttpCookie[] cookies)
        {
            int i = 0;
            for (i = 0; i < cookies.Length; i++)
            {
                IOKHttpCookie cookie = cookies[i];
                m_htCookies.PutElement(cookie.Name(), cookie);
            }

            return i;
        }

        /// <summary>
        /// Applies one cookie attribute. Path, expires, domain and secure are recognised
        /// case-insensitively, and any other name returns false without changing the cookie. With a
        /// null cookie it also returns false, which happens when attributes come before the first
        /// name=value pair.
        /// </summary>
        private bool AddModifierToCookie(PTCookie cookie,
            string strModifierName, string strModifierValue)
        {
            if (null == cookie)
            {
                return false;
            }

            if (XPStringUtility.CompareIgnoreCase(strModifierName, "path") == 0)
            {
                cookie.Path(strModifierValue);
                return true;
            }

            // The expiry is rebased on the response Date header so that a skewed server clock does
            // not shift it. For example, Date 12:00:00 and expires 12:10:00 give a delta of 600000
            // ms, and the cookie then expires 600000 ms after the local current time.
            if (XPStringUtility.CompareIgnoreCase(strModifierName, "expires") == 0)
            {
                XPCalendar tmpCal = ParseHTTPDate(strModifierValue);
                XPDateTime date = null;
                XPDateTime responseDate = GetResponseDate();
                if (null != tmpCal)
                {
                    date = tmpCal.GetTime();
                }
                if (null != responseDate && null != date)
                {
                    // calculate the delta milliseconds between the cookies expiration date and the time the
                    // response was received
                    long msecDelta = date.GetTimeInMilliSeconds() - responseDate.GetTimeInMilliSeconds();

                    Logger.Debug("AddModifierToCookie() - Recomputing cookie expiration time based on "
                            + "the difference between the expire attribute and Date header value. Cookie will expire "
                            + "in [{0}] miliseconds.", msecDelta);

                    // recompute the cookies expiration time based upon the delta above.
                    date = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() + msecDelta);
                }
                // An expires value that does not parse leaves the cookie's expiry unchanged but
                // still counts as a recognised attribute.
                if (null != date)
                {
                    cookie.DateExpire(date);
                }
                return true;
            }

            if (XPStringUtility.CompareIgnoreCase(strModifierName, "domain") == 0)
            {
                cookie.Domain(strModifierValue);
                return true;
            }

            if (XPStringUtility.CompareIgnoreCase(strModifierName, "secure") == 0)
            {
                cookie.Secure(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one cookie from a Set-Cookie value. The first name=value token becomes the
        /// cookie's name and value. Later name=value tokens, and bare tokens with an empty value,
        /// are applied as attributes through AddModifierToCookie. Commas are not delimiters here,
        /// unlike ParseAttributes, so an expires date such as "Sun, 06 Nov 1994 ..." stays whole.
        /// </summary>
        private PTCookie ParseSetCookieHeader(string strValue)
        {
            XPStringTokenizer strTok = new XPStringTokenizer(strValue, ";\r\n");
            PTCookie cookie = null;
            while (strTok.HasMoreTokens())
            {
                string strNextToken = strTok.GetNextToken();
                int eqIndex = XPStringUtility.IndexOf(strNextToken, '=');
                if (eqIndex != -1)
                {
                    string strCookieName = XPStringUtility.Substring(strNextToken, 0, eqIndex);
                    string strCookieVal = XPStringUtility.Substring(strNextToken, eqIndex + 1, strNextToken.Length);
                    strCookieName = XPStringUtility.Trim(strCookieName);
                    strCookieVal = XPStringUtility.Trim(strCookieVal);

                    // A quoted cookie value may continue after a semicolon.  If so, we want to deal with the whole thing.
                    while (strTok.HasMoreTokens())
                    {
                        if ((strCookieVal.Length > 0) && (XPStringUtility.CharAt(strCookieVal, 0) == '"') &&
                           (XPStringUtility.CharAt(strCookieVal, strCookieVal.Length - 1) != '"'))
                        {
                            string strNextTok = strTok.GetNextToken();
                            strCookieVal = strCookieVal + ";" + strNextTok;
                            strCookieVal = XPStringUtility.Trim(strCookieVal);
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (null == cookie)
                    {
                        cookie = new PTCookie(GetParentService(), strCookieName, strCookieVal, m_url);
                    }
                    else
                    {
                        AddModifierToCookie(cookie, XPStringUtility.Trim(strCookieName), XPStringUtility.Trim(strCookieVal));
                    }
                }
                else
                {
                    AddModifierToCookie(cookie, XPStringUtility.Trim(strNextToken), "");
                }
            }

            return cookie;
        }

        /// <summary>
        /// Uses the parsed Date header if present. Otherwise it scans the original bytes for a line
        /// starting "Date:" and parses the text after it up to that line's end. When the original
        /// bytes exist, the cache is first set to a newly constructed XPDateTime, so that object is
        /// what is cached and returned when no date parses.
        /// </summary>
        private XPDateTime GetResponseDate()
        {
            if (null != m_responseDateTemp)
            {
                return m_responseDateTemp;
            }

            m_responseDateTemp = GetHeaderAsDate("Date");

            if (null != m_arrbHeaders && null == m_responseDateTemp)
            {
                m_responseDateTemp = new XPDateTime();
                string strTemp = XPEncoding.GetString(m_arrbHeaders, "UTF-8");
                int indexDate = XPStringUtility.IndexOf(strTemp, "\nDate:");
                if (-1 != indexDate)
                {
                    // Skips past the six characters of "\nDate:" to the start of the value.
                    indexDate += 6;
                    int indexNextNewline = XPStringUtility.IndexOf(strTemp, "\n", indexDate);
                    if (-1 != indexNextNewline)
                    {
                        string strRawDate =
                            XPStringUtility.Substring(strTemp, indexDate, indexNextNewline - 1);
                        XPCalendar cal = ParseHTTPDate(strRawDate);
                        if (null != cal)
                        {
                            m_responseDateTemp = cal.GetTime();
                        }
                    }
                }
            }

            return m_responseDateTemp;
        }

        /// <summary>
        /// Walks the text one delimiter at a time. A line only counts once a delimiter follows it,
        /// so a last line with no delimiter is never read, which is why SetRawHeader appends one.
        /// Empty lines, such as the blank line ending the block, are skipped. For "HTTP/1.1 200
        /// OK\r\nContent-length: 5\r\n\r\n", the first line sets the status and the second sets the
        /// header.
        /// </summary>
        private bool ParseHeaders(string strHeaders, string strHeaderDelimiter)
        {
            int nextSubstring = 0;
            int delimSubstring =
                XPStringUtility.IndexOf(strHeaders, strHeaderDelimiter);
            // Counts stored headers, so a colon-free line is taken as the start line only while no
            // header has been stored yet; later ones are logged as malformed.
            int num = 0;

            while (delimSubstring > -1)
            {
                string strNextOne = "";
                string strVal = "";

                string str2 = XPStringUtility.Substring(strHeaders, nextSubstring, delimSubstring);
                nextSubstring = delimSubstring + strHeaderDelimiter.Length;
                delimSubstring = XPStringUtility.IndexOf(strHeaders, strHeaderDelimiter, nextSubstring);
                int index3 = XPStringUtility.IndexOf(str2, ":");

                int index4 = XPStringUtility.IndexOf(str2, ' ');
                bool b5 = (index4 != -1) && (index4 < index3);

                if (index3 < 0 || b5)
                {
                    if (str2.Length > 0)
                    {
                        if (num == 0)
                        {
                            ParseFirstLine(str2);
                        }
                        else
                        {
                            Logger.Warn("ParseHeaders() - Found malformed header [{0}]",
                                (object)str2);
                        }
                    }
                }
                else
                {
                    strNextOne = XPStringUtility.Substring(str2, 0, index3);
                    // Everything after the first colon is the value, so "Host: h:8080" keeps
                    // "h:8080"; SetHeader trims the leading space.
                    strVal = XPStringUtility.Substring(str2, index3 + 1, str2.Length);

                    if (Config.HttpTraceBodyAndHeaders())
                    {
                        Logger.Debug("ParseHeaders() -  Found header [{0}:{1}]",
                            (object)strNextOne, (object)strVal);
                    }
                    SetHeader(strNextOne, strVal);
                    num++;
                }
            }

            return true;
        }

        public virtual bool RequestHeaders()
        {
            return m_bRequestHeaders;
        }

        public virtual bool SetHeader(string strName, string strValue)
        {
            return SetHeader(strName, strValue, true);
        }

        /// <summary>
        /// Trims the name and value and parses attributes, then lets SetFlagsBasedOnHeader update
        /// the derived fields. Unless the header is Set-Cookie, it stores the header under its
        /// lowercased name. It always returns true, including for a Set-Cookie value that was
        /// rejected.
        /// </summary>
        public virtual bool SetHeader(string strName, string strValue, bool bPreserveOnRedirects)
        {
            strValue = XPStringUtility.Trim(strValue);
            strName = XPStringUtility.Trim(strName);
            XPHashtable htAttributes = ParseAttributes(strValue);
            if (Config.HttpTraceBodyAndHeaders())
            {
                Logger.Debug("PTHttpHeaders.SetHeader() - Setting header [{0}: {1}]",
                    (object)strName, (object)strValue);
            }
            if (SetFlagsBasedOnHeader(strName, strValue))
            {
                PTHttpSingleHeader prevHeader = (PTHttpSingleHeader)m_htHeaders.GetElement(
                    XPStringUtility.ToLowerCase(strName));

                // A header seen again is merged into the stored one. For example, "Accept: a" then
                // "accept: b" gives one entry with the value "a, b", and the attributes are
                // re-parsed from the joined value. The name kept is the one from the latest call.
                if (null != prevHeader)
                {
                    strValue = prevHeader.Value() + ", " + strValue;
                    htAttributes = ParseAttributes(strValue);
                }
                m_htHeaders.PutElement(
                    XPStringUtility.ToLowerCase(strName), new PTHttpSingleHeader(
                    GetParentService(), strName, strValue, htAttributes, bPreserveOnRedirects));
            }

            return true;
        }

        /// <summary>
        /// Returns false for null or empty input. Text that does not end in '\n' is treated as one
        /// line and closed with "\r\n" so ParseHeaders reads it. Text that already ends in a line
        /// break is split on its own delimiter. A colon-free line reaches ParseFirstLine only when
        /// it is the first line read in this call.
        /// </summary>
        public virtual bool SetRawHeader(string strRawHeaderNameAndValue)
        {
            if (null == strRawHeaderNameAndValue || strRawHeaderNameAndValue.Length < 1)
            {
                return false;
            }

            if (XPStringUtility.CharAt(strRawHeaderNameAndValue, strRawHeaderNameAndValue.Length - 1) != '\n')
            {
                ParseHeaders(strRawHeaderNameAndValue + "\r\n", "\r\n");
            }
            else
            {
                ParseHeaders(strRawHeaderNameAndValue, DetectDelimiterSubstring(strRawHeaderNameAndValue));
            }
            return true;
        }

        /// <summary>
        /// Lookup trims and lowercases the name, so "  HOST " finds the Host entry; a repeated
        /// header returns its merged comma-joined value.
        /// </summary>
        public virtual string GetHeader(string strName)
        {
            string strTarget = XPStringUtility.ToLowerCase(XPStringUtility.Trim(strName));
            PTHttpSingleHeader ptSingleHeader =
                (PTHttpSingleHeader)m_htHeaders.GetElement(strTarget);
            if (null == ptSingleHeader)
            {
                return null;
            }

            return ptSingleHeader.Value();
        }

        /// <summary>
        /// The stored header of that name, with the flag that says whether redirects keep it;
        /// null when there is none.
        /// </summary>
        internal virtual PTHttpSingleHeader GetSingleHeader(string strName)
        {
            return (PTHttpSingleHeader)m_htHeaders.GetElement(XPStringUtility.ToLowerCase(XPStringUtility.Trim(strName)));
        }

        /// <summary>
        /// Scans the header's parsed attributes for a name matching case-insensitively. It returns
        /// null when the header or the attribute is missing, and for bare tokens, which
        /// ParseAttributes does not keep.
        /// </summary>
        public virtual string GetHeaderAttribute(string strName, string strAttributeName)
        {
            string strTarget = XPStringUtility.ToLowerCase(XPStringUtility.Trim(strName));
            PTHttpSingleHeader ptSingleHeader =
                (PTHttpSingleHeader)m_htHeaders.GetElement(strTarget);
            if (null == ptSingleHeader)
            {
                Logger.Debug("GetHeaderAttribute() - Could not find header [{0}]",
                    (object)strName);
                return null;
            }

            if (Config.HttpTraceBodyAndHeaders())
            {
                Logger.Debug("GetHeaderAttribute() - Found header [{0}: {1}]",
                    (object)strName, (object)ptSingleHeader.Value());
            }

            IXPEnumerator iterAttributeNames = ptSingleHeader.ParsedAttributes().GetEnumerator();
            while (iterAttributeNames.MoveNext())
            {
                string strAttrName = (string)((IXPDictionaryEnumerator)iterAttributeNames).GetCurrentDictionaryEntry().GetKey();
                if (XPStringUtility.CompareIgnoreCase(strAttrName, strAttributeName) == 0)
                {
                    return (string)((IXPDictionaryEnumerator)iterAttributeNames).GetCurrentDictionaryEntry().GetValue();
                }
            }

            return null;
        }

        /// <summary>
        /// Despite returning an enumerator over names, each entry is a name/value pair from the
        /// header's attribute table, and null is returned when the header is absent.
        /// </summary>
        public virtual IXPDictionaryEnumerator GetAttributeNames(
            string strName)
        {
            string strTarget = XPStringUtility.ToLowerCase(XPStringUtility.Trim(strName));
            PTHttpSingleHeader ptSingleHeader =
                (PTHttpSingleHeader)m_htHeaders.GetElement(strTarget);
            if (null == ptSingleHeader)
            {
                Logger.Debug("GetAttributeNames() - Could not find header [{0}]",
                    (object)strName);
                return null;
            }

            if (Config.HttpTraceBodyAndHeaders())
            {
                Logger.Debug("GetAttributeNames() - Found header [{0}: {1}]",
                    (object)strName, (object)ptSingleHeader.Value());
            }

            XPHashtable htPtSingleHeaderAttr = ptSingleHeader.ParsedAttributes();
            if (null == htPtSingleHeaderAttr)
            {
                return null;
            }

            return htPtSingleHeaderAttr.GetEnumerator();
        }

        public virtual XPCalendar GetHeaderAsCalendar(string strName)
        {
            return ParseHTTPDate(GetHeader(strName));
        }

        public virtual XPDateTime GetHeaderAsDate(string strName)
        {
            XPCalendar cal = GetHeaderAsCalendar(strName);
            if (null != cal)
            {
                return cal.GetTime();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns whether an entry existed; the chunked flag, content length and MIME type already
        /// derived from that header are left as they were.
        /// </summary>
        public virtual bool RemoveHeader(string strName)
        {
            string strTarget = XPStringUtility.ToLowerCase(XPStringUtility.Trim(strName));
            return m_htHeaders.RemoveElement(strTarget) != null;
        }

        public virtual bool SetMethod(string strMethod)
        {
            m_htProperties.PutElement(METHOD, strMethod);
            return true;
        }

        /// <summary>
        /// For request headers this needs a non-null URL. It sets the path and rebuilds Host
        /// without the port for port 80, for port 443 on a secure URL, or when configuration says
        /// to strip it. Otherwise the port stays, so port 8080 gives "host:8080". Host is removed
        /// first so SetHeader does not merge old and new values into "a, b".
        /// </summary>
        public virtual bool SetURL(IOKUrl url)
        {
            m_url = url;

            if (m_bRequestHeaders)
            {
                SetPath(m_url.GetUrlPath());
                RemoveHeader("Host");
                if (m_url.GetPort() == 80
                        || (m_url.GetPort() == 443 && m_url.IsSecure())
                        || Config.HttpStripPortFromHostHeader())
                {
                    SetHeader("Host", m_url.GetAuthorityWithoutPort());
                }
                else
                {
                    SetHeader("Host", m_url.GetAuthority());
                }
            }

            return true;
        }

        public virtual bool SetPath(string strValue)
        {
            m_htProperties.PutElement(PATH, strValue);
            return true;
        }

        public virtual bool SetProtocolVersion(string strValue)
        {
            m_htProperties.PutElement(HTTPVER, strValue);
            return true;
        }

        public virtual bool SetStatusCode(string strValue)
        {
            m_htProperties.PutElement(STATUSCODE, strValue);
            return true;
        }

        public virtual bool SetStatusCode(int iValue)
        {
            return SetStatusCode(XPConvert.ToString(iValue));
        }

        public virtual bool SetStatusString(string strValue)
        {
            m_htProperties.PutElement(STATUSSTRING, strValue);
            return true;
        }

        public virtual string GetMethod()
        {
            return (string)m_htProperties.GetElement(METHOD);
        }

        public virtual string GetPath()
        {
            return (string)m_htProperties.GetElement(PATH);
        }

        public virtual string GetProtocolVersion()
        {
            return (string)m_htProperties.GetElement(HTTPVER);
        }

        /// <summary>
        /// Converts the stored status text on each call; when no status was set the text is null,
        /// and the result is whatever XPConvert.ToInteger gives for null.
        /// </summary>
        public virtual int GetStatusCode()
        {
            string strValue = (string)m_htProperties.GetElement(STATUSCODE);
            return XPConvert.ToInteger(strValue);
        }

        public virtual string GetStatusString()
        {
            return (string)m_htProperties.GetElement(STATUSSTRING);
        }

        public virtual IXPEnumerator GetHeaderNames()
        {
            return m_htHeaders.GetKeys();
        }

        public virtual bool IsChunked()
        {
            return m_bChunked;
        }

        public virtual int GetContentLength()
        {
            return m_iContentLength;
        }

        /// <summary>
        /// Request headers are rebuilt from current state each time. Response headers return the
        /// bytes captured at construction, so later SetHeader calls do not show up and a response
        /// built without text gives null.
        /// </summary>
        public virtual byte[] ToByteArray()
        {
            if (m_bRequestHeaders)
            {
                return XPStringUtility.GetBytes(TOString());
            }

            return m_arrbHeaders;
        }

        /// <summary>
        /// Writes the start line, then the cookie lines, then each stored header as "Name: value"
        /// in the table's enumeration order, then a blank line. Set-Cookie headers therefore always
        /// come right after the start line whatever order they arrived in.
        /// </summary>
        public virtual string TOString()
        {
            XPStringBuilder strbld = new XPStringBuilder();

            if (m_bRequestHeaders)
            {
                strbld.Append(GetMethod());
                strbld.Append(SPACE);
                strbld.Append(GetPath());
                strbld.Append(SPACE);
                strbld.Append(GetProtocolVersion());
                strbld.Append(ENDLINE);
                strbld.Append(GetCookieHeader());
            }
            else
            {
                strbld.Append(GetProtocolVersion());
                strbld.Append(SPACE);
                // The status is re-emitted from its integer form, so a status like "200"
                // round-trips but leading zeros or a non-numeric code would not.
                strbld.Append(GetStatusCode());
                strbld.Append(SPACE);
                strbld.Append(GetStatusString());
                strbld.Append(ENDLINE);
                strbld.Append(GetSetCookieHeader());
            }

            IXPEnumerator iterHeaders = m_htHeaders.GetElements();
            while (iterHeaders.MoveNext())
            {
                PTHttpSingleHeader ptHeader = (PTHttpSingleHeader)iterHeaders.GetCurrent();
                string name = ptHeader.Name();
                string val = ptHeader.Value();

                strbld.Append(name);
                strbld.Append(COLON_SPACE);
                strbld.Append(val);
                strbld.Append(ENDLINE);
            }

            strbld.Append(CRLF);
            return strbld.ToString();
        }

        public override string ToString()
        {
            return TOString();
        }

        public virtual string GetMimeType()
        {
            return m_strContentType;
        }

        /// <summary>
        /// Emits one Set-Cookie line per stored cookie using the cookie's own text form, which
        /// carries its attributes.
        /// </summary>
        private string GetSetCookieHeader()
        {
            XPStringBuilder strCookieHdr = new XPStringBuilder();
            IXPEnumerator iterCookies = GetCookies();
            while (iterCookies.MoveNext())
            {
                IOKHttpCookie cookie = (IOKHttpCookie)iterCookies.GetCurrent();
                strCookieHdr.Append(HEADERNAME_SET_COOKIE);
                strCookieHdr.Append(COLON_SPACE);
                strCookieHdr.Append(cookie.TOString());
                strCookieHdr.Append(ENDLINE);
            }
            return strCookieHdr.ToString();
        }

        /// <summary>
        /// Joins all cookies into a single "Cookie: a=1; b=2" line with names and values only; with
        /// no cookies it adds nothing, not even an empty header.
        /// </summary>
        private string GetCookieHeader()
        {
            XPStringBuilder strCookieHdr = new XPStringBuilder();
            if (m_htCookies.GetSize() > 0)
            {
                strCookieHdr.Append(HEADERNAME_COOKIE);
                strCookieHdr.Append(COLON_SPACE);
                IXPEnumerator iterCookies = GetCookies();
                bool isFirst = true;
                while (iterCookies.MoveNext())
                {
                    if (!isFirst)
                    {
                        strCookieHdr.Append(SEMICOLON_SPACE);
                    }
                    IOKHttpCookie cookie = (IOKHttpCookie)iterCookies.GetCurrent();
                    strCookieHdr.Append(cookie.Name());
                    strCookieHdr.Append(EQUALS);
                    strCookieHdr.Append(cookie.Value());
                    isFirst = false;
                }
                strCookieHdr.Append(ENDLINE);
            }
            else
            {
                return "";
            }

            return strCookieHdr.ToString();
        }
    }
}
