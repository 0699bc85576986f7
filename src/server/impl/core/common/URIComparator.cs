using System;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;


namespace com.dalrilia.server.impl.core.common
{
	using System;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
	using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	
	/// <summary>
	/// Static helpers that canonicalise HTTP/HTTPS URIs, rebuild paths containing "." and "..",
	/// normalise percent-escapes, and resolve a reference against a base URI.
	/// </summary>
	public class URIComparator
	{
		private URIComparator()
		{
		}
		private static com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Core, typeof(URIComparator));
		private const System.String STR_COLON = ":";
		private const System.String STR_SLASH = "/";
		private const System.String STR_POUND = "#";
		private const System.String STR_QUESTIONMARK = "?";
		private const System.String STR_SCHEME_HTTP = "http";
		private const System.String STR_SCHEME_HTTP_PORT = "80";
		private const System.String STR_SCHEME_HTTPS = "https";
		private const System.String STR_SCHEME_HTTPS_PORT = "443";
		private const char CHAR_PERCENT = '%';
		private const char CHAR_SLASH = '/';
		private const char CHAR_POUND = '#';
		private const char CHAR_QUERYMARK = '?';
		private const System.String STR_SAMEDIR = "./";
		private const System.String STR_PERIOD = ".";
		private const System.String STR_UPDIR = "../";
		private const System.String STR_DOUBLEPERIOD = "..";
		private const System.String STR_DOUBLESLASH = "//";
		private const System.String STR_QUERYMARK = "?";
		/// <summary> Canonicalizes HTTP / HTTPS URIs.
		/// 
		/// Canonicalized means the no relative paths will be in the
		/// path.  For these canonicalization purposes the HTTP and
		/// HTTPS URIs are considered the same since the values will
		/// be tweaked according to the original scheme.
		/// 
		/// Path paths will be canonicalized as necessary.
		/// All scheme names will be lowercase.
		/// </summary>
		public static bool CanonicalizeURI(System.String strURI, XPStringBuilder strResult)
		{
			int startPos = -1;
			int i = -1;
			System.String strScheme = null;
			System.String strAuthority = null;
			System.String strPath = null;
			XPStringBuilder strbPath = null;

			//Locate the scheme
			startPos = XPStringUtility.IndexOf(strURI, STR_COLON);
			if (- 1 == startPos)
			{
				return false;
			}
			strScheme = XPStringUtility.Substring(strURI, 0, startPos);
			//Locate the authority
			i = XPStringUtility.IndexOf(strURI, STR_SLASH, startPos + 3);
			if (- 1 == i)
			{
				//check to make sure there is no query mark
				int t_i1 = XPStringUtility.IndexOf(strURI, STR_QUESTIONMARK, startPos + 3);
				int t_i2 = XPStringUtility.IndexOf(strURI, STR_POUND, startPos + 3);
				if (!(- 1 == t_i1 && - 1 == t_i2))
				{
					//only the domain was part of the URI, the path will be "/"
					if ((((- 1 != t_i1) && (- 1 != t_i2))) && ((t_i1 < t_i2)) || ((- 1 == t_i2)))
					{
						i = t_i1;
					}
					else
					{
						i = t_i2;
					}
					// The authority keeps the leading "//"; it is written back as-is after the
					// scheme's colon.
					strAuthority = XPStringUtility.Substring(strURI, startPos + 1, i);
					strPath = STR_SLASH + XPStringUtility.Substring(strURI, i);
				}
				else
				{
					//only the domain was part of the URI, the path will be "/"
					strAuthority = XPStringUtility.Substring(strURI, startPos + 1);
					strPath = STR_SLASH;
				}
			}
			else
			{
				strAuthority = XPStringUtility.Substring(strURI, startPos + 1, i);
				strPath = XPStringUtility.Substring(strURI, i);
			}
			//Canonicalize the URI according to HTTP / HTTPS standards
			//Schemes are case insensitive and thus should be lowercase
			strScheme = XPStringUtility.ToLowerCase(strScheme);
			strAuthority = XPStringUtility.ToLowerCase(strAuthority);
			i = XPStringUtility.IndexOf(strAuthority, STR_COLON);
			if (- 1 == i || strAuthority.Length - 1 == i)
			{
				//only the domain was part of the URI, missing port
				if (- 1 == i)
				{
					strAuthority = strAuthority + ":";
				}
				if (XPStringUtility.EqualsIgnoreCase(strScheme, STR_SCHEME_HTTP))
				{
					strAuthority = strAuthority + STR_SCHEME_HTTP_PORT;
				}
				else if (XPStringUtility.EqualsIgnoreCase(strScheme, STR_SCHEME_HTTPS))
				{
					strAuthority = strAuthority + STR_SCHEME_HTTPS_PORT;
				}
				else
				{
					return false;
				}
			}
			strbPath = new XPStringBuilder();
			if (!CanonicalizeURIPath(strPath, strbPath))
			{
				return false;
			}

			//Recreate the URI from the various parts
			strResult.Append(strScheme);
			strResult.Append(STR_COLON);
			strResult.Append(strAuthority);
			strResult.Append(strbPath);

			return true;
		}


		/// <summary> Canonicalise's the URI's path.
		/// 
		/// URIs that are the same and only differ in a path that
		/// differs from another is not a unique URI.  This function
		/// unmangles paths that reference the current or upper levels
		/// of a directory structure.  In addition the encoded strings
		/// are canonicalised; all encoded strings that need to be encoded
		/// are encoded with lower case hex codes, otherwise they are
		/// decoded.
		/// 
		/// Supported Syntax:
		/// 
		/// .
		/// ..
		/// %XX
		/// </summary>
		public static bool CanonicalizeURIPath(System.String l_strURIPath, XPStringBuilder strResult)
		{
			System.String strEncodedChars;
			char chrEncoded;
			int i = 0;
			while (i < l_strURIPath.Length)
			{
				char chrCur = XPStringUtility.CharAt(l_strURIPath, i);
				switch (chrCur)
				{
					
					case '%' : 
						//check if we have an encoded byte
						if (i + 2 < l_strURIPath.Length)
						{
							strEncodedChars = XPStringUtility.Substring(l_strURIPath, i + 1, i + 3);
							// Hex digits are not checked. A non-hex digit counts as 0, so "%G1"
							// decodes to char 1.
							chrEncoded = GetStrCode(strEncodedChars);
							if (IsCharReserved(chrEncoded) || IsCharUnSafe(chrEncoded))
							{
								//escape the value with lowecase hex values
								strResult.Append('%');
								strResult.Append(XPStringUtility.ToLowerCase(strEncodedChars));
							}
							else
							{
								//append the actual char value
								strResult.Append(chrEncoded);
							}
							i = i + 3;
						}
						else
						{
							//last two characters the escape byte
							strResult.Append('%');
							i++;
						}
						break;
					
					
					case CHAR_SLASH: 
						//check for sameDir
						System.String strTemp1;
						// strTemp1 is the next two chars or fewer; strTemp2 is the whole rest, so
						// "." and ".." match only at the very end of the path.
						if (l_strURIPath.Length - i >= STR_SAMEDIR.Length + 1)
						{
							strTemp1 = XPStringUtility.Substring(l_strURIPath, i + 1, i + STR_SAMEDIR.Length + 1);
						}
						else
						{
							strTemp1 = XPStringUtility.Substring(l_strURIPath, i + 1);
						}
						System.String strTemp2 = XPStringUtility.Substring(l_strURIPath, i + 1);
						
						//upair the comparison to ".." (upDir)
						System.String strTemp3;
						if (l_strURIPath.Length - i >= STR_UPDIR.Length + 1)
						{
							strTemp3 = XPStringUtility.Substring(l_strURIPath, i + 1, i + STR_UPDIR.Length + 1);
						}
						else
						{
							strTemp3 = XPStringUtility.Substring(l_strURIPath, i + 1);
						}
						
						
						//if slash is found followed by "./"
						if (0 == XPStringUtility.Compare(strTemp1, STR_SAMEDIR))
						{
							// Skips "/." and leaves index i on the following slash, which is then
							// handled again. This collapses "/./" to "/".
							i = i + STR_SAMEDIR.Length;
						}
						//slash found and its partner with the period '.'
						else if (0 == XPStringUtility.Compare(strTemp2, STR_PERIOD))
						{
							//append the single slash
							strResult.Append(CHAR_SLASH);
							//increment '.'
							i += 2; // '.' + '/'.Length == 2
						}
							//slash is found followed by upDir "../"
						else if (0 == XPStringUtility.Compare(strTemp3, STR_UPDIR))
						{
							
							//evaluate the previous dir and cut it if applicable
							System.String strCur = strResult.ToString();
							//try find the previous slash from the right
							int l_iPrevDir = XPStringUtility.LastIndexOf(strCur, '/');
							if (l_iPrevDir == - 1)
							{
								//characters remain the same, no slash prior
								//still increment the counter, however...
								strResult.Append('/');
								i++;
							}
							else
							{
								//delete the item enclosed by the two slashes '/'
								//include the left one in the removal
								strResult.Remove(l_iPrevDir, strCur.Length);
								i = i + STR_UPDIR.Length;
							}
						}
							//check for first level upDir
						else if (0 == XPStringUtility.Compare(strTemp2, STR_DOUBLEPERIOD))
						{
							
							//evaluate the previous dir and cut it if applicable
							System.String strCur = strResult.ToString();
							int l_iPrevDir = XPStringUtility.LastIndexOf(strCur, '/');
							if (l_iPrevDir == - 1)
							{
								//the characters remain the same, no slash prior
								//still increment the pointer, however...
								//add slash when none there
								strResult.Append('/');
								i++;
							}
							else
							{
								//delete the item in the left '/' that is not the left-most
								//NOTE: this prevents another '/' from being deleted on accident
								
								strResult.Remove(l_iPrevDir + 1, strCur.Length);
								i = i + STR_DOUBLEPERIOD.Length + 1;
								//2 = length of "..", "/" has to be accounted for here
							}
						}
						else
						{
							//append the slash
							strResult.Append('/');
							i++;
						}
						break;
					
					default: 
						if (IsCharReserved(chrCur) || IsCharUnSafe(chrCur))
						{
							strResult.Append('%');
							//Hex encoded values should be upper case (HTTP RFC recommendation)
							System.String hexst = XPConvert.ToHexString(chrCur);
							// Pads single-digit hex so control chars produce two digits, for
							// example char 9 becomes "%09".
							if (hexst.Length < 2)
							{
								strResult.Append('0');
							}
							strResult.Append(hexst);
						}
						else
						{
							strResult.Append(chrCur);
						}
						i++;
						break;
					
				} //end switch(chrCur)
			}
			return true;
		}

		/// <summary>
		/// The same walk as CanonicalizeURIPath, except that escaping of plain chars follows
		/// ShouldEscape and can be turned off by bShouldEscape.
		/// </summary>
		public static bool CanonicalizeURIPathShouldEscape(System.String l_strURIPath, XPStringBuilder strResult, bool bShouldEscape)
		{
			System.String strEncodedChars;
			char chrEncoded;
			int i = 0;
			while (i < l_strURIPath.Length)
			{
				char chrCur = XPStringUtility.CharAt(l_strURIPath, i);
				switch (chrCur)
				{
					
					case '%' : 
						//check if we have an encoded byte
						if (i + 2 < l_strURIPath.Length)
						{
							strEncodedChars = XPStringUtility.Substring(l_strURIPath, i + 1, i + 3);
							chrEncoded = GetStrCode(strEncodedChars);
							// The test is on chrCur, which is always '%' here, and
							// ShouldEscape('%') is true, so escapes stay encoded in lower case
							// whatever they decode to.
							if (ShouldEscape(chrCur))
							{
								//escape the value with lowecase hex values
								strResult.Append('%');
								strResult.Append(XPStringUtility.ToLowerCase(strEncodedChars));
							}
							else
							{
								//append the actual char value
								strResult.Append(chrEncoded);
							}
							i = i + 3;
						}
						else
						{
							//last two characters the escape byte
							strResult.Append('%');
							i++;
						}
						break;
					
					
					case CHAR_SLASH: 
						//check for sameDir
						System.String strTemp1;
						if (l_strURIPath.Length - i >= STR_SAMEDIR.Length + 1)
						{
							strTemp1 = XPStringUtility.Substring(l_strURIPath, i + 1, i + STR_SAMEDIR.Length + 1);
						}
						else
						{
							strTemp1 = XPStringUtility.Substring(l_strURIPath, i + 1);
						}
						System.String strTemp2 = XPStringUtility.Substring(l_strURIPath, i + 1);
						
						//upair the comparison to ".." (upDir)
						System.String strTemp3;
						if (l_strURIPath.Length - i >= STR_UPDIR.Length + 1)
						{
							strTemp3 = XPStringUtility.Substring(l_strURIPath, i + 1, i + STR_UPDIR.Length + 1);
						}
						else
						{
							strTemp3 = XPStringUtility.Substring(l_strURIPath, i + 1);
						}
						//if slash is found followed by "./"
						if (0 == XPStringUtility.Compare(strTemp1, STR_SAMEDIR))
						{
							i = i + STR_SAMEDIR.Length;
						}
						//slash found and its partner with the period '.'
						else if (0 == XPStringUtility.Compare(strTemp2, STR_PERIOD))
						{
							//append the single slash
							strResult.Append(CHAR_SLASH);
							//increment '.'
							i += 2; // '.' + '/'.Length == 2
						}
							//slash is found followed by upDir "../"
						else if (0 == XPStringUtility.Compare(strTemp3, STR_UPDIR))
						{
							
							//evaluate the previous dir and cut it if applicable
							System.String strCur = strResult.ToString();
							//try find the previous slash from the right
							int l_iPrevDir = XPStringUtility.LastIndexOf(strCur, '/');
							if (l_iPrevDir == - 1)
							{
								//characters remain the same, no slash prior
								//still increment the counter, however...
								strResult.Append('/');
								i++;
							}
							else
							{
								//delete the item enclosed by the two slashes '/'
								//include the left one in the removal
								strResult.Remove(l_iPrevDir, strCur.Length);
								i = i + STR_UPDIR.Length;
							}
						}
							//check for first level upDir
						else if (0 == XPStringUtility.Compare(strTemp2, STR_DOUBLEPERIOD))
						{
							
							//evaluate the previous dir and cut it if applicable
							System.String strCur = strResult.ToString();
							int l_iPrevDir = XPStringUtility.LastIndexOf(strCur, '/');
							if (l_iPrevDir == - 1)
							{
								//the characters remain the same, no slash prior
								//still increment the pointer, however...
								//add slash when none there
								strResult.Append('/');
								i++;
							}
							else
							{
								//delete the item in the left '/' that is not the left-most
								//NOTE: this prevents another '/' from being deleted on accident
								
								strResult.Remove(l_iPrevDir + 1, strCur.Length);
								i = i + STR_DOUBLEPERIOD.Length + 1;
								//2 = length of "..", "/" has to be accounted for here
							}
						}
						else
						{
							//append the slash
							strResult.Append('/');
							i++;
						}
						break;
					
					default: 
						if (bShouldEscape && ShouldEscape(chrCur))
						{
							strResult.Append('%');
							//Hex encoded values should be upper case (HTTP RFC recommendation)
							System.String hexst = XPConvert.ToHexString(chrCur);
							if (hexst.Length < 2)
							{
								strResult.Append('0');
							}
							strResult.Append(hexst);
						}
						else
						{
							strResult.Append(chrCur);
						}
						i++;
						break;
					
				} //end switch(chrCur)
			}
			return true;
		}

		/// <summary> lpctstrURIReference can either be an absolute URI or a partial URI </summary>
		public static bool CombineURIs(System.String lpctstrBaseURI, System.String lpctstrURIReference, XPStringBuilder strResult)
		{
			return CombineURIs(lpctstrBaseURI, lpctstrURIReference, strResult, true);
		}

		/// <summary> lpctstrURIReference can either be an absolute URI or a partial URI </summary>
		public static bool CombineURIs(System.String lpctstrBaseURI, System.String lpctstrURIReference, XPStringBuilder strResult, bool bShouldEscape)
		{
			System.String strBaseScheme = null, strBaseAuthority = null, strBasePath = null;
			System.String strQuery = null, strFragment = null;

			if (null == lpctstrURIReference || 0 == XPStringUtility.Trim(lpctstrURIReference).Length)
			{
				strResult.Append(lpctstrBaseURI);
				return true;
			}

			URIParser baseUriParser = new URIParser(lpctstrBaseURI);
			baseUriParser.FindURIReferenceEnd(); //complete the parsing
			
			if (- 1 == baseUriParser.getSchemeStart())
			{
				//the base URI should be an absolute URI 
				//and the server should know how to handle the scheme
				((IOKLogger)logger).Warn("Error in URIComparator.CombineURIs() : The base URI " + lpctstrBaseURI + " was not an absolute URI.");
				return false;
			}

			URIParser relativeUriParser = new URIParser(lpctstrURIReference);
			relativeUriParser.FindURIReferenceEnd(); //complete the parsing
			
			//check to see if the URI is merely a fragment
			if (relativeUriParser.getPathStart() == relativeUriParser.getPathEnd() && - 1 == relativeUriParser.getAuthStart() && - 1 == relativeUriParser.getSchemeStart() && - 1 == relativeUriParser.getQueryStart())
			{
				strBaseScheme = XPStringUtility.Substring(lpctstrBaseURI, baseUriParser.getSchemeStart(), baseUriParser.getSchemeEnd());
				strBaseAuthority = XPStringUtility.Substring(lpctstrBaseURI, baseUriParser.getAuthStart(), baseUriParser.getAuthEnd());
				strBasePath = GetURIPathFromParser(baseUriParser, lpctstrBaseURI);
				
				if (strBasePath.Equals(""))
				{
					strBasePath = STR_SLASH;
				}
				
				if (baseUriParser.getQueryStart() != - 1 && baseUriParser.getQueryEnd() != - 1)
				{
					strQuery = XPStringUtility.Substring(lpctstrBaseURI, baseUriParser.getQueryStart(), baseUriParser.getQueryEnd());
				}

				if (relativeUriParser.getFragStart() != - 1 && relativeUriParser.getFragEnd() != - 1)
				{
					strFragment = XPStringUtility.Substring(lpctstrURIReference, relativeUriParser.getFragStart(), relativeUriParser.getFragEnd());
				}
				
				CreateURI(strBaseScheme, strBaseAuthority, strBasePath, strQuery, strFragment, strResult);

				return true;
			} //exit case: dealt with special URI types

			XPStringBuilder strbPath = new XPStringBuilder();

			if (- 1 == relativeUriParser.getSchemeStart())
			{
				//both relative URI and base URI
				//relative URI scheme->base URI scheme
				//relative URI authority -> base URI authority
				//relative URI path -> base URI path
				//negotiate components in the relative URI, overwrite the base URI
				//base URI scheme was checked earlier, we know it exists
				//build schemee
				strBaseScheme = XPStringUtility.Substring(lpctstrBaseURI, baseUriParser.getSchemeStart(), baseUriParser.getSchemeEnd());
				
				if (- 1 != relativeUriParser.getAuthStart())
				{
					//build authority
					strBaseAuthority = XPStringUtility.Substring(lpctstrURIReference, relativeUriParser.getAuthStart(), relativeUriParser.getAuthEnd());
					strbPath.Append(GetURIPathFromParser(relativeUriParser, lpctstrURIReference));
				}
				else
				{
					//use the authority from the base URI
					strBaseAuthority = XPStringUtility.Substring(lpctstrBaseURI, baseUriParser.getAuthStart(), baseUriParser.getAuthEnd());
					//now build the path
					if ('/' == XPStringUtility.CharAt(lpctstrURIReference, relativeUriParser.getPathStart()))
					{
						strbPath.Append(XPStringUtility.Substring(lpctstrURIReference, relativeUriParser.getPathStart(), relativeUriParser.getPathEnd()));
					}
					else
					{
						//attaching the relative path to the base path
						System.String strBasePath2 = GetURIPathFromParser(baseUriParser, lpctstrBaseURI);
						System.String strRelativePath = GetURIPathFromParser(relativeUriParser, lpctstrURIReference);
						//first truncate the path to the last slash  '/'
						int iTruncateValue = XPStringUtility.LastIndexOf(strBasePath2, '/');
						//if -1, then neither ../../ or ./
						if (- 1 == iTruncateValue)
						{
							((IOKLogger)logger).Warn("Error in URIComparator.CombineURIs() : the base path " + strBasePath2 + " did not have a slash");
							strBasePath2 = STR_SLASH;
						}
						else
						{
							// Keeps the base path up to and including its last slash. With base
							// "/a/b.html" and reference "c/d" the joined path is "/a/c/d".
							strBasePath2 = XPStringUtility.Substring(strBasePath2, 0, iTruncateValue + 1); //append slash, remove trailing data
						}
						
						XPStringBuilder strbRelative = new XPStringBuilder(strBasePath2);
						strbRelative.Append(strRelativePath);
						CanonicalizeURIPathShouldEscape(strbRelative.ToString(), strbPath, bShouldEscape);
					}
				}
			}
			else //relative URI has a scheme
			{
				strResult.Append(lpctstrURIReference);
				return true;
			}
			//build the query
			if (relativeUriParser.getQueryStart() != - 1 && relativeUriParser.getQueryEnd() != - 1)
			{
				strQuery = XPStringUtility.Substring(lpctstrURIReference, relativeUriParser.getQueryStart(), relativeUriParser.getQueryEnd());
			}
			//build the fragment
			if (relativeUriParser.getFragStart() != - 1 && relativeUriParser.getFragEnd() != - 1)
			{
				strFragment = XPStringUtility.Substring(lpctstrURIReference, relativeUriParser.getFragStart(), relativeUriParser.getFragEnd());
			}
			
			//now create the URI and pass it back
			//the base URI is absolute, it contains the scheme
			//the base URI parser was checked and the Authority was checked
			return CreateURI(strBaseScheme, strBaseAuthority, strbPath.ToString(), strQuery, strFragment, strResult);
		}

		private static System.String GetURIPathFromParser(URIParser pURIParser, System.String strURI)
		{
			System.String strPath = "";
			int iStart = pURIParser.getPathStart();
			int iEnd = pURIParser.getPathEnd();
			
			//there is no path
			if (iStart == - 1 || iStart == iEnd)
			{
				//return an empty string
			}
			else
			{
				strPath = XPStringUtility.Substring(strURI, iStart, iEnd);
			}
			
			return strPath;
		} //end of GetURIPathFromParser()

		/// <summary>
		/// A null scheme, authority, query or fragment is left out along with its delimiter. The
		/// path is always appended.
		/// </summary>
		private static bool CreateURI(System.String lpctstrScheme, System.String lpctstrAuthority, System.String lpctstrPath, System.String lpctstrQuery, System.String lpctstrFragment, XPStringBuilder strResult)
		{
			if (null != lpctstrScheme)
			{
				strResult.Append(lpctstrScheme);
				strResult.Append(STR_COLON);
			}
			if (null != lpctstrAuthority)
			{
				strResult.Append(STR_DOUBLESLASH);
				strResult.Append(lpctstrAuthority);
			}
			//could be the path
			strResult.Append(lpctstrPath);
			if (null != lpctstrQuery)
			{
				strResult.Append(STR_QUESTIONMARK);
				strResult.Append(lpctstrQuery);
			}
			if (null != lpctstrFragment)
			{
				strResult.Append(STR_POUND);
				strResult.Append(lpctstrFragment);
			}
			return true;
		}

		/// <summary> remove's all escape sequences in the string </summary>
		public static System.String RemoveEscapeSequences(System.String strString)
		{
			if (null == strString || 0 == XPStringUtility.Trim(strString).Length)
			{
				return strString;
			}
			int iMaxString = strString.Length;
			XPStringBuilder strbString = new XPStringBuilder(iMaxString + 1);
			
			for (int i = 0; i < iMaxString; i++)
			{
				if (IsEscape(strString, i))
				{
					//find this escape sequence and then remove it
					strbString.Append(GetStrCode(strString, i));
					// Skips the two hex digits; the loop's own increment covers the '%'.
					i = i + 2;
				}
				else
				{
					strbString.Append(XPStringUtility.CharAt(strString, i));
				}
			}
			return strbString.ToString();
		}
		/// <summary> remove's all escape sequences in the string </summary>
		public static void RemoveEscapeSequences(XPStringBuilder strbString)
		{
			if (null == strbString || 0 == strbString.GetLength())
			{
				return ;
			}
			
			for (int i = 0; i < strbString.GetLength(); i++)
			{
				if (IsEscape(strbString, i))
				{
					//find this escape sequence and then remove it
					char chacterVal = GetStrCode(strbString, i);
					strbString.Replace(i, i + 3, "");
					// After replacing the three chars with one, i advances past the inserted char,
					// so a decoded '%' is not decoded again.
					strbString.Insert(i, chacterVal);
				}
			}
			return ;
		}
		/// <summary>
		/// Includes '%', so an escape sequence is itself escaped when passed in as a plain char.
		/// </summary>
		public static bool ShouldEscape(char ch)
		{
			return ((ch >= 0 && ch <= 31) || (ch == 127) || (ch == ' ') || (ch == '"') || (ch == '*') || (ch == (CHAR_PERCENT)) || (ch == '<') || (ch == '>') || (ch == '|')) || (ch == '\\');
		}

		/// <summary>
		/// Returns true only when a '%' at pos has two hex digits after it, in either case.
		/// </summary>
		public static bool IsEscape(System.String strTest, int pos)
		{
			if (strTest.Length - pos < 3)
			{
				return false;
			}
			
			if (!(XPStringUtility.CharAt(strTest, pos) == '%'))
			{
				return false;
			}
			
			char chrTest = XPStringUtility.CharAt(strTest, 1 + pos);
			//0 .. 9 || A .. F || a .. f
			if (!(chrTest >= 48 && chrTest <= 57 || chrTest >= 65 && chrTest <= 70 || chrTest >= 97 && chrTest <= 102))
			{
				return false;
			}
			
			chrTest = XPStringUtility.CharAt(strTest, 2 + pos);
			//0 .. 9 || A .. F || a .. f
			if (!(chrTest >= 48 && chrTest <= 57 || chrTest >= 65 && chrTest <= 70 || chrTest >= 97 && chrTest <= 102))
			{
				return false;
			}
			
			return true;
		}

		public static bool IsEscape(XPStringBuilder strbTest, int pos)
		{
			if (strbTest.GetLength() - pos < 3)
			{
				return false;
			}
			
			if (!(strbTest.CharAt(pos) == '%'))
			{
				return false;
			}
			
			char chrTest = strbTest.CharAt(1 + pos);
			//0 .. 9 || A .. F || a .. f
			if (!(chrTest >= 48 && chrTest <= 57 || chrTest >= 65 && chrTest <= 70 || chrTest >= 97 && chrTest <= 102))
			{
				return false;
			}
			
			chrTest = strbTest.CharAt(2 + pos);
			//0 .. 9 || A .. F || a .. f
			if (!(chrTest >= 48 && chrTest <= 57 || chrTest >= 65 && chrTest <= 70 || chrTest >= 97 && chrTest <= 102))
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Decodes two hex digits into a char. For "2f" it gives 2*16+15 = 47.
		/// </summary>
		public static char GetStrCode(System.String tstrHexString)
		{
			char nRetVal = GetCharHexCode(XPStringUtility.CharAt(tstrHexString, 0));
			nRetVal = (char) (nRetVal * 16);
			nRetVal += GetCharHexCode(XPStringUtility.CharAt(tstrHexString, 1));
			return nRetVal;
		}

		/// <summary>
		/// Here nPos points at the '%', so the digits are read at nPos+1 and nPos+2.
		/// </summary>
		public static char GetStrCode(System.String tstrHexString, int nPos)
		{
			char nRetVal = GetCharHexCode(XPStringUtility.CharAt(tstrHexString, 1 + nPos));
			nRetVal = (char) (nRetVal * 16);
			nRetVal += GetCharHexCode(XPStringUtility.CharAt(tstrHexString, 2 + nPos));
			return nRetVal;
		}

		public static char GetStrCode(XPStringBuilder strbHexString, int nPos)
		{
			char nRetVal = GetCharHexCode(strbHexString.CharAt(1 + nPos));
			nRetVal = (char) (nRetVal * 16);
			nRetVal += GetCharHexCode(strbHexString.CharAt(2 + nPos));
			return nRetVal;
		}

		/// <summary>
		/// Returns the hex digit's value from 0 to 15; any non-hex char gives 0.
		/// </summary>
		public static char GetCharHexCode(char tchrHexChar)
		{
			char nRetVal;
			if (tchrHexChar >= 97 && tchrHexChar <= 102)
			{
				//(10 + tchrHexChar - 'a')
				nRetVal = (char) (10);
				nRetVal += tchrHexChar;
				nRetVal = (char) (nRetVal - 'a');
				return nRetVal;
			}
			else if (tchrHexChar >= 65 && tchrHexChar <= 70)
			{
				nRetVal = (char) (10);
				nRetVal += tchrHexChar;
				nRetVal = (char) (nRetVal - 'A');
				return nRetVal;
			}
			else if (tchrHexChar >= 48 && tchrHexChar <= 57)
			{
				nRetVal = tchrHexChar;
				nRetVal = (char) (nRetVal - '0');
				return nRetVal;
			}
			else
			{
				return (char) (0);
			}
		}

		public static bool IsCharReserved(char ch)
		{
			return (ch == ';') || ('/' == ch) || ('?' == ch) || (ch == ':') || ('@' == ch) || ('&' == ch) || ('=' == ch) || ('+' == ch);
		}

		public static bool IsCharUnSafe(char ch)
		{
			return ((ch >= 0 && ch <= 31) || (ch == 127) || (ch == ' ') || (ch == '"') || (ch == '#') || (ch == (CHAR_PERCENT)) || (ch == '<') || (ch == '>'));
		}

		public static bool isalpha(char c)
		{
			if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
				return true;
			else
				return false;
		}

		public static bool isdigit(char c)
		{
			if (c >= '0' && c <= '9')
				return true;
			else
				return false;
		}
	}
}
