/*
 * Static helpers for the portal server. They cover in-place and copying string replacement,
 * transposing and converting arrays and lists, building SQL fragments (placeholder lists, SET
 * lists, operator text, LIKE escaping and filter-operator checks), turning strings into typed
 * values by VARIANT_TYPE code and back, date stepping, and building gateway URLs.
 * ConvertStringArrayToString and ConvertStringToStringArray form a pair: both go through
 * HandleDelimitersAndEscapeCharacter, so a string array can be packed into one delimited string
 * for a command parameter and recovered later. The only shared state touched is the
 * APPLICATION_SCOPE_DATA keyed store behind the get/set accessors, plus the logger used by
 * ProcessAPIException.
 */
using System;
using com.dalrilia.server;
using System.Runtime.InteropServices;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;
using QueryFilter = com.dalrilia.server.PT_FILTEROPS;

namespace com.dalrilia.server.impl.core
{
    public partial class Global
    {
        public const string PT_PRODUCT_NAME = "portal";
        public const int ALL_DB_ROWS = -1;
        public const int PT_MAX_UUID_CHARS = 38;
        public const int gx_lDbVarchar_MaxLength = 255;
        public const int gx_lServerLog_MaxColumns = 2;
        public const int gx_lDbMaxInInList = 255;
        public const string PT_PROPBAG_HTTPGADGET_SENDUSERBASICAUTHENTICATION = "PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION";
        public const string PT_PROPBAG_HTTPGADGET_BASICAUTHNAME = "PTC_HTTPGADGET_BASICAUTHNAME";
        public const string PT_PROPBAG_HTTPGADGET_BASICAUTHPASSWORD = "PTC_HTTPGADGET_BASICAUTHPASSWORD";
        public const string PT_PROPBAG_FORMAT = "PTC_PBAGFORMAT";
        public const int INFINITE = 3600000;
        public const int PT_PROPBAG_FORMAT_ADMINGADGETSETTINGS = 9000;
        public const string PT_PROPBAG_ADMINGADGETSETTINGS_NUMPREFS = "PTC_ADMINGADGETSETTINGS_NUMPREFS";
        public const string PT_PROPBAG_DOC_TYPE_MAP_SECTION_ID = "PTC_DTM_SECT";
        public const string PT_PROPBAG_DOC_IDENTIFIER = "PTC_DOC_ID";
        public const string PT_PROPBAG_UNIQUE_ID = "PTC_UNIQUE";
        public const string PT_PROPBAG_SIGNATURE = "PTC_SIGNATURE";
        public const int PT_COMMUNITY_QUERY_USER_MEMBERS = 0;
        public const int PT_COMMUNITY_QUERY_GROUP_MEMBERS = 1;
        public const int PT_OBJECTMANAGER_LOCALIZED_STRINGS_NAME = 0;
        public const int PT_OBJECTMANAGER_LOCALIZED_STRINGS_DESCRIPTION = 1;
        public const int MAX_DOCUMENTURL_LENGTH = 1020;
        /// <summary>
        /// Segment prefixes for the friendly gateway URL builders: the portlet or web-service
        /// object id, community, page, preference type and user id each appear as the prefix
        /// followed by the number.
        /// </summary>
        public const string GWARG_PORTLET_PREFIX = "pt";
        public const string GWARG_WEBSRV_PREFIX = "ws";
        public const string GWARG_COMMUNITY_PREFIX = "c";
        public const string GWARG_PAGE_PREFIX = "p";
        public const string GWARG_PREFTYPE_PREFIX = "r";
        public const string GWARG_USER_PREFIX = "u";
        public const string URL_SEPARATOR = "/";

        //Gateway Parameter Types
        public const int VARIANT_TYPE_INT = 3;
        public const int VARIANT_TYPE_DOUBLE = 5;
        public const int VARIANT_TYPE_XPDATETIME = 7;
        public const int VARIANT_TYPE_STRING = 8;

        /// <summary>
        /// The escape character and element delimiters used by the packed string-array format. The
        /// encoded forms are what HandleDelimitersAndEscapeCharacter substitutes, so a packed
        /// element never holds a raw delimiter.
        /// </summary>
        public const string PT_ESCAPE_CHAR = "%";
        public const string PT_DELIMITER_START = "<";
        public const string PT_DELIMITER_END = ">";
        public const string PT_ESCAPE_CHAR_ENCODED = "%37";
        public const string PT_DELIMITER_START_ENCODED = "%60";
        public const string PT_DELIMITER_END_ENCODED = "%62";

        private const string c_lpctstrPercent = "%";
        private const string c_lpctstrURLEncodedPercent = "%25";
        private const string c_lpctstrColon = ":";
        private const string c_lpctstrSemicolon = ";";
        private const string c_lpctstrURLEncodedSemicolon = "%3B";
        private const string c_lpctstrURLProtocol = "://";
        private const string c_lpctstrSemicolonSlash = ";/";
        private const string c_lpctstrEncodedSemicolonSlash = "%3B/";

        /// <summary>
        /// The private constructor keeps the class from being instantiated outside itself; its
        /// members are used statically.
        /// </summary>
        private Global()
        {
        }

        public static object GetApplicationScopedData(string strKey)
        {
            // Reads the entry under strKey from the shared APPLICATION_SCOPE_DATA store that
            // SetApplicationScopedData writes to.
            return APPLICATION_SCOPE_DATA.GetElement(strKey);
        }

        public static void SetApplicationScopedData(string strKey, object objData)
        {
            APPLICATION_SCOPE_DATA.PutElement(strKey, objData);
        }

        /// <summary>
        /// Replaces every occurrence of findString inside the builder itself, working left to
        /// right.
        /// </summary>
        private static void Replace(XPStringBuilder builder, string findString, string newString)
        {
            int pos = XPStringUtility.IndexOf(builder.ToString(), findString);
            while (pos != -1)
            {
                builder.Replace(pos, pos + findString.Length, newString);
                // The next search starts after the inserted text, so replacement text is never
                // rescanned. Without this, turning "%" into "%37" or "~" into "~~" would keep
                // matching its own output and never finish.
                pos = XPStringUtility.IndexOf(builder.ToString(), findString, (pos + newString.Length));
            }
        }

        /// <summary>
        /// Builds a new string rather than editing one in place, copying the text between matches
        /// and then strNew for each match. Example: "a.b.c" with "." → "-" gives "a-b-c".
        /// </summary>
        public static string StringReplace(string str, string strOld, string strNew)
        {
            int nLen = str.Length;
            XPStringBuilder builder = new XPStringBuilder(nLen);
            int start = 0;
            int pos = 0;
            do
            {
                pos = XPStringUtility.IndexOf(str, strOld, start);
                if (-1 == pos)
                {
                    // No more matches: append the remaining tail from start and stop. If nothing
                    // matched at all, this copies the whole input.
                    builder.Append(XPStringUtility.Substring(str, start));
                    break;
                }
                // Substring is called with a start and an end index here, so this copies the text
                // from start up to the match.
                builder.Append(XPStringUtility.Substring(str, start, pos));
                builder.Append(strNew);
                start = pos + strOld.Length;
            } while (true);

            return builder.ToString();
        }

        /// <summary>
        /// Returns the same string instance when oldChar equals newChar or when oldChar never
        /// occurs. A new string is allocated only after the first hit. Example: "zh-TW" with '-' →
        /// '_' gives "zh_TW".
        /// </summary>
        public static string Replace(string aString, char oldChar, char newChar)
        {
            if (oldChar == newChar)
                return aString;
            int strLen = aString.Length;
            int i = -1;
            while (++i < strLen)
            {
                if (XPStringUtility.CharAt(aString, i) == oldChar)
                    break;
            }
            if (i < strLen)
            {
                char[] arrChar = new char[strLen];
                // Characters before the first hit are known to be unchanged, so they are copied
                // without comparison.
                for (int j = 0; j < i; j++)
                    arrChar[j] = XPStringUtility.CharAt(aString, j);

                while (i < strLen)
                {
                    char ch = XPStringUtility.CharAt(aString, i);
                    arrChar[i] = (ch == oldChar) ? newChar : ch;
                    i++;
                }
                return new string(arrChar);
            }
            return aString;
        }

        /*
        * Invert the result set and return a string[][].
        *
        * @param results  The OpenKernel IOKDBResultSet
        * @return string[][] The array of results
        */
        public static object[][] InvertToPortalResultSet(IOKDBResultSet results)
        {
            // A null or empty result set gives null, not an empty array, so callers must
            // null-check.
            if ((null == results) || (results.GetNumRows() == 0))
                return null;
            int totalRows = results.GetNumRows();
            // The column count comes from row 0 alone, so every row is expected to have the same
            // width.
            int totalColumns = results.GetRow(0).GetNumColumns();
            // The output is indexed [column][row]. Example: 3 rows of 2 columns become
            // resultSet[2][3], and resultSet[1][0] holds row 0, column 1.
            object[][] resultSet = new object[totalColumns][];
            for (int i = 0; i < totalColumns; i++)
            {
                resultSet[i] = new object[totalRows];
            } //for

            for (int j = 0; j < totalRows; j++)
                for (int k = 0; k < totalColumns; k++)
                    resultSet[k][j] = results.GetRow(j).GetColumn(k);
            return resultSet;
        } //InvertToPortalResultSet()

        /*
        * Invert a 2D array of type string[][].
        *
        * @param array A 2D string array
        * @return string[][] The inverted 2D array. After inversion,
        * the element in row i, column j will be found in row j, column i.
        */
        public static string[][] InvertStringArray(string[][] array)
        {
            if (null == array)
                return null;
            // An empty outer array, or an empty first row, gives an empty array, while null input
            // stays null.
            if ((array.Length == 0) || (array[0].Length == 0))
                return new string[0][];

            int originalRows = array.Length;
            // The width comes from the first row: every row must be at least this long, and extra
            // entries in longer rows are dropped.
            int originalCols = array[0].Length;

            string[][] invertedArray = new string[originalCols][];
            for (int i = 0; i < originalCols; i++)
                invertedArray[i] = new string[originalRows];

            for (int j = 0; j < originalRows; j++)
                for (int k = 0; k < originalCols; k++)
                    invertedArray[k][j] = array[j][k];

            return invertedArray;
        }

        /**
         * Convert an IXPList of Integers into an array of ints.
         *
         * @param list A list containing Integers
         * @return int[] An array of ints
         */
        public static int[] ConvertToIntArray(IXPList list)
        {
            // The array is sized from GetSize up front, and each enumerated element is converted
            // with XPConvert.ToInteger in enumeration order.
            int[] intArr = new int[list.GetSize()];

            IXPEnumerator enumerator = list.GetEnumerator();
            int i = 0;
            while (enumerator.MoveNext())
            {
                intArr[i] = XPConvert.ToInteger(enumerator.GetCurrent());
                i++;
            }
            return intArr;
        }

        /**
         * Convert an int array into an XPArray.
         *
         * @param intArray An array of Integers
         * @return XPArrayList Contains the passed in ints but as an XPArrayList
         */
        public static XPArrayList ConvertToXPArrayList(int[] intArray)
        {
            // Capacity is preset to the array length. Each int is added as an element, keeping the
            // original order.
            XPArrayList newList = new XPArrayList(intArray.Length);
            for (int i = 0; i < intArray.Length; i++)
                newList.Add(intArray[i]);
            return newList;
        }

        /**
         * Convert a multidimensional object array that has a variable number of rows per column into
         * an array of XPArrayLists is easier to insert and remove individual elements.
         *
         * @param originalArray A multidimensional object array with dynamic rows
         * @return XPArray[] An array of column XPArrayLists, which can be easily accessed and
         * modified later.
         */
        public static XPArrayList[] ConvertTo2DArrayWithDynamicRows(object[][] originalArray)
        {
            // Each inner array becomes its own list, so the lists may have different lengths.
            // Elements are added in order and not converted.
            int totalArrays = originalArray.Length;
            XPArrayList[] dynamicArray = new XPArrayList[totalArrays];

            for (int i = 0; i < totalArrays; i++)
            {
                int totalDimSize = originalArray[i].Length;
                dynamicArray[i] = new XPArrayList(totalDimSize);
                for (int j = 0; j < totalDimSize; j++)
                    dynamicArray[i].Add(originalArray[i][j]);
            }
            return dynamicArray;
        }

        //for perfomance of data structure
        public static int[] DuplicateIntArray(int[] nArSource)
        {
            // Null stays null; otherwise this is an element-by-element copy, so later changes to
            // either array do not affect the other.
            if (nArSource == null)
                return null;
            int nLen = nArSource.Length;
            int[] nArClone = new int[nLen];
            for (int i = 0; i < nLen; i++)
                nArClone[i] = nArSource[i];
            return nArClone;
        }

        /// <summary>
        /// Convert back to a 2D array with Dynamic rows
        /// </summary>
        /// <param name="dynamicArray"></param>
        /// <returns></returns>
        public static object[][] ConvertFrom2DArrayWithDynamicRows(XPArrayList[] dynamicArray)
        {
            int totalArrays = dynamicArray.Length;
            // Every output row is sized from the first list. All lists must hold at least that
            // many elements, and at least one list is required. Entries beyond that size in longer
            // lists are dropped.
            int totalRows = dynamicArray[0].GetSize();
            object[][] originalArray = new object[totalArrays][];

            for (int i = 0; i < totalArrays; i++)
                originalArray[i] = new object[totalRows];

            for (int j = 0; j < totalArrays; j++)
                for (int k = 0; k < totalRows; k++)
                    originalArray[j][k] = dynamicArray[j].GetElement(k);

            return originalArray;
        }

        /// <summary>
        /// Accepts an object array and returns it as a String array.   
        /// </summary>
        /// <param name="oaObjectArray"></param>
        /// <returns></returns>
        public static string[][] ConvertObjectArrayToStringArray(object[][] oaObjectArray)
        {
            // When the runtime type is already string[][], the same instance is returned uncopied.
            // Changes made through the result affect the caller's array.
            if (oaObjectArray is string[][])
                return (string[][])oaObjectArray;
            else
            {
                // Null input falls through to return null. An empty outer array gives an empty
                // string[][]. Otherwise each element goes through XPConvert.ToString, and each row
                // keeps its own length.
                string[][] saOut = null;

                if (oaObjectArray != null)
                {
                    if (oaObjectArray.Length == 0)
                        saOut = new string[0][];
                    else
                    {
                        saOut = new string[oaObjectArray.Length][];

                        for (int i = 0; i < oaObjectArray.Length; i++)
                        {
                            saOut[i] = new string[oaObjectArray[i].Length];

                            for (int j = 0; j < oaObjectArray[i].Length; j++)
                                saOut[i][j] = XPConvert.ToString(oaObjectArray[i][j]);
                        }
                    }
                }
                return saOut;
            }
        }

        public static string[] ConvertObjectArrayToStringArray(object[] oaObjectArray)
        {
            // Same rules as the jagged overload: a real string[] is returned as is, null stays
            // null, and other arrays are converted element by element.
            if (oaObjectArray is string[])
                return (string[])oaObjectArray;
            else
            {
                string[] saOut = null;

                if (oaObjectArray != null)
                {
                    if (oaObjectArray.Length == 0)
                        saOut = new string[0];
                    else
                    {
                        saOut = new string[oaObjectArray.Length];

                        for (int i = 0; i < oaObjectArray.Length; i++)
                            saOut[i] = XPConvert.ToString(oaObjectArray[i]);
                    }
                }
                return saOut;
            }
        }

        /// <summary>
        /// Returns the first value in a fixed ascending ladder that i is strictly below. Example:
        /// 150 gives 199, and 101 gives 199 because 101 is not below 101; any negative input gives
        /// 101.
        /// </summary>
        public static int GetPrimeLargerThan(int i)
        {
            if (i < 101)
                return 101;
            if (i < 199)
                return 199;
            if (i < 499)
                return 499;
            if (i < 991)
                return 991;
            if (i < 1999)
                return 1999;
            if (i < 1999)
                return 1999;
            if (i < 4999)
                return 4999;
            if (i < 10111)
                return 10111;
            if (i < 19001)
                return 19001;
            if (i < 30011)
                return 30011;
            if (i < 50111)
                return 50111;
            if (i < 70001)
                return 70001;
            if (i < 81001)
                return 81001;
            if (i < 99991)
                return 99991;
            if (i < 99991)
                return 99991;
            if (i < 111119)
                return 111119;
            // Inputs of 111119 or more have no ladder entry and raise an error.
            throw PTBase.ThrowExceptionStatic("ERROR in GetPrimeLargerThan- number is too large!", E_FAIL);
        }

        /**
     * Adds the object provided to the cursor provided, using the method level parameter type supplied.
     */
        public static void AddParameterToCursor(IOKDBCursor spCursor, object o, int iParam)
        {
            // Ints are bound as integers and XPDateTime values as dates. Everything else, doubles
            // included, is bound as its XPConvert.ToString text.
            if (o is Int32)
                spCursor.SetInt(iParam, XPConvert.ToInteger(o));
            else if (o is XPDateTime)
                spCursor.SetDate(iParam, (XPDateTime)o);
            else
                spCursor.SetString(iParam, XPConvert.ToString(o));

        }

        /// <summary>
        /// Like AddParameterToCursor, but arrays are first packed by ConvertStringArrayToString
        /// into one "&lt;a&gt;&lt;b&gt;" style string. ConvertStringToStringArray reverses this
        /// when the value is read back.
        /// </summary>
        public static void AddParameterToCommand(IOKDBCommand spCommand, object o, int iParam)
        {
            if (o is int)
                spCommand.SetInt(iParam, XPConvert.ToInteger(o));
            else if (o is XPDateTime)
                spCommand.SetDate(iParam, (XPDateTime)o);
            else if (o is string[])
                spCommand.SetString(iParam, ConvertStringArrayToString((string[])o));
            else if (o is object[])
                spCommand.SetString(iParam, ConvertStringArrayToString((object[])o));
            else
                spCommand.SetString(iParam, XPConvert.ToString(o));
        }

        /// <summary>
        /// Encoding replaces "%" first, so the "%" inside the encoded delimiter forms is not itself
        /// re-encoded. Decoding runs in the reverse order, delimiters first and the escape
        /// character last. Example: the text "%60" encodes to "%3760". Decoding finds no "%60" in
        /// that, then turns "%37" back into "%", restoring "%60".
        /// </summary>
        public static void HandleDelimitersAndEscapeCharacter(bool bEscape, XPStringBuilder str)
        {
            if (bEscape)
            {
                Replace(str, PT_ESCAPE_CHAR, PT_ESCAPE_CHAR_ENCODED);
                Replace(str, PT_DELIMITER_START, PT_DELIMITER_START_ENCODED);
                Replace(str, PT_DELIMITER_END, PT_DELIMITER_END_ENCODED);
            }
            else
            {
                Replace(str, PT_DELIMITER_END_ENCODED, PT_DELIMITER_END);
                Replace(str, PT_DELIMITER_START_ENCODED, PT_DELIMITER_START);
                Replace(str, PT_ESCAPE_CHAR_ENCODED, PT_ESCAPE_CHAR);
            }
        }

        public static string ConvertStringArrayToString(object[] arStrings)
        {
            int nLen = arStrings.Length;
            // 64 characters per element is only an initial capacity; the builder grows as needed.
            XPStringBuilder sbRet = new XPStringBuilder(64 * nLen);

            for (int i = 0; i < nLen; i++)
            {
                XPStringBuilder sbStr = new XPStringBuilder(XPConvert.ToString(arStrings[i]));
                sbRet.Append("<");
                // Each element is escaped before it is wrapped. After escaping, an element holds
                // no raw "<" or ">", so the parser can treat the first ">" as the end of the
                // element. Example: ["a", "b<c"] gives "<a><b%60c>".
                HandleDelimitersAndEscapeCharacter(true, sbStr);
                sbRet.Append((object)sbStr);
                sbRet.Append(">");
            }
            return sbRet.ToString();
        }

        /// <summary>
        /// Repeatedly takes one "&lt;...&gt;" element off the front of str, decodes it, and returns
        /// the decoded elements as strings in an object[]. An empty string gives an empty array.
        /// </summary>
        public static object[] ConvertStringToStringArray(string str)
        {
            XPArrayList arRet = new XPArrayList();
            int nEQLFirst;

            while (-1 != (nEQLFirst = XPStringUtility.IndexOf(str, PT_DELIMITER_START)))
            {
                // A "<" that is not at the very front means stray text comes before an element,
                // which is an error. Text after the last element that holds no "<" ends the loop
                // and is ignored: "<a>xyz" gives ["a"].
                if (0 != nEQLFirst)
                    throw PTBase.ThrowExceptionStatic("ConvertStringToSAFEARRAYBSTR: Invalid string.", E_FAIL);
                int nGTRightMax = XPStringUtility.IndexOf(str, PT_DELIMITER_END);
                if (-1 == nGTRightMax)
                    throw PTBase.ThrowExceptionStatic("ConvertStringToSAFEARRAYBSTR: Invalid string.", E_FAIL);
                // This takes the text between the leading "<" and the first ">" (start 1, end
                // exclusive).
                XPStringBuilder sbTmpURL = new XPStringBuilder(XPStringUtility.Substring(str, 1, nGTRightMax));
                HandleDelimitersAndEscapeCharacter(false, sbTmpURL);
                arRet.Add(sbTmpURL.ToString());
                // The remaining input starts just past the closing ">".
                str = XPStringUtility.Substring(str, nGTRightMax + 1);
            }
            return arRet.ToArray();
        }

        /**
         * Generate an UUID to be used for object creation.
         *
         * @return An UUID as a string.
         */
        public static string PTGenerateObjectUUID()
        {
            // The UUID text comes straight from XPUUID.GenerateUUID.
            return XPUUID.GenerateUUID();
        }

        /** Creates a string of the form ?, ?, ..., ? to n. */
        public static string CommaSeparatedParamList(int n)
        {
            // Produces n placeholders joined by ", ". For example, 3 gives "?, ?, ?". Zero gives
            // an empty string, and a negative n still gives a single "?" because the first one is
            // appended before the loop.
            if (0 == n)
                return "";

            XPStringBuilder sb = new XPStringBuilder(20);
            sb.Append("?");
            for (int i = 1; i < n; i++)
            {
                sb.Append(", ?");
            }
            return sb.ToString();
        }

        public static string CommaSeparatedColumnList(IXPList arSQLColumnNames)
        {
            // Joins the names with ", ": ["A", "B"] gives "A, B". An empty list gives "". Each
            // element is cast to string, so the list must hold only strings.
            if (arSQLColumnNames.GetSize() == 0)
                return "";

            XPStringBuilder sb = new XPStringBuilder(15 * arSQLColumnNames.GetSize());
            IXPEnumerator enumerator = arSQLColumnNames.GetEnumerator();
            // The first name is written before the loop so separators go only between names.
            enumerator.MoveNext();
            sb.Append((string)enumerator.GetCurrent());
            while (enumerator.MoveNext())
            {
                sb.Append(", ");
                sb.Append((string)enumerator.GetCurrent());
            }

            return sb.ToString();
        }

        // Creates a comma separated list of the form x=?, y=? for the set clause of an update statement
        public static string CommaSeparatedSetParamList(IXPList arSQLColumnNames)
        {
            // Same joining as CommaSeparatedColumnList, with "=?" after each name: ["A", "B"]
            // gives "A=?, B=?", in list order so parameters can be bound by position.
            if (arSQLColumnNames.GetSize() == 0)
                return "";

            XPStringBuilder sb = new XPStringBuilder(15 * arSQLColumnNames.GetSize());
            IXPEnumerator enumerator = arSQLColumnNames.GetEnumerator();
            enumerator.MoveNext();
            sb.Append((string)enumerator.GetCurrent());
            sb.Append("=?");
            while (enumerator.MoveNext())
            {
                sb.Append(", ");
                sb.Append((string)enumerator.GetCurrent());
                sb.Append("=?");
            }

            return sb.ToString();
        }

        public static void VerifyValidName(string strName, int nMaxNameLen, string pszInvalidChars)
        {
            // A null invalid-character set falls back to newline and tab. Passing an empty string
            // instead turns the character check off.
            if (null == pszInvalidChars)
                pszInvalidChars = "\n\t";
            int nLen = strName.Length;
            // The length must be from 1 to nMaxNameLen inclusive. The name itself must not be
            // null, because its Length is read directly.
            if (0 == nLen || nMaxNameLen < nLen)
            {
                throw PTBase.ThrowExceptionStatic(System.String.Concat("Invalid name: Name should be between 1 and ", nMaxNameLen, " characters long"), XPExceptionHelper.E_INVALIDARG);
            }
            bool bAllSpace = true;
            int index = 0;
            // Only the plain space character counts as blank here: a name made only of tabs passes
            // this check and is caught only if tab is in the invalid set.
            for (; index < strName.Length; index++)
            {
                if (XPStringUtility.CharAt(strName, index) != ' ')
                {
                    bAllSpace = false;
                    break;
                }
            }
            if (bAllSpace)
                throw PTBase.ThrowExceptionStatic("Invalid name: Name must have at least one non-space character", XPExceptionHelper.E_INVALIDARG);

            for (index = 0; index < pszInvalidChars.Length; index++)
            {
                // Each invalid character is looked up separately, and the first one found raises
                // the error.
                if (-1 != XPStringUtility.IndexOf(strName, XPStringUtility.CharAt(pszInvalidChars, index)))
                {
                    throw PTBase.ThrowExceptionStatic("Invalid name: Name cannot have any of these characters [" + pszInvalidChars + "]", XPExceptionHelper.E_INVALIDARG);
                }
            }
        }

        /// <summary>
        /// Checks that the value's runtime type suits the operator. CONTAINS, DOESNOTCONTAIN and
        /// EQ_NOCASE need a string. LT, GT, LTE and GTE reject strings. EQ, NE, ISNULL, ISNOTNULL
        /// and IN accept any type. Any other operator code is rejected.
        /// </summary>
        public static void ValidateQueryFilterOp(Type nValueType, int Op)
        {
            switch (Op)
            {
                case QueryFilter.PT_FILTEROP_CONTAINS:
                    if (nValueType != typeof(string))
                        throw PTBase.ThrowExceptionStatic("Invalid value comparison in property filter (PT_FILTEROP_CONTAINS). Not a VT_BSTR.", XPExceptionHelper.E_INVALIDARG);
                    break;

                case QueryFilter.PT_FILTEROP_DOESNOTCONTAIN:
                    if (nValueType != typeof(string))
                        throw PTBase.ThrowExceptionStatic("Invalid value comparison in property filter (PT_FILTEROP_DOESNOTCONTAIN). Not a VT_BSTR.", XPExceptionHelper.E_INVALIDARG);
                    break;

                case QueryFilter.PT_FILTEROP_LT:
                    if (nValueType == typeof(string))
                        throw PTBase.ThrowExceptionStatic("Invalid value comparison in property filter (PT_FILTEROP_LT). Cannot be empty or a VT_BSTR.", XPExceptionHelper.E_INVALIDARG);
                    break;

                case QueryFilter.PT_FILTEROP_GT:
                    if (nValueType == typeof(string))
                        throw PTBase.ThrowExceptionStatic("Invalid value comparison in property filter (PT_FILTEROP_GT). Cannot be empty or a VT_BSTR.", XPExceptionHelper.E_INVALIDARG);
                    break;

                case QueryFilter.PT_FILTEROP_LTE:
                    if (nValueType == typeof(string))
                        throw PTBase.ThrowExceptionStatic("Invalid value comparison in property filter (PT_FILTEROP_LTE). Cannot be empty or a VT_BSTR.", XPExceptionHelper.E_INVALIDARG);
                    break;

                case QueryFilter.PT_FILTEROP_GTE:
                    if (nValueType == typeof(string))
                        throw PTBase.ThrowExceptionStatic("Invalid value comparison in property filter (PT_FILTEROP_GTE). Cannot be empty or a VT_BSTR.", XPExceptionHelper.E_INVALIDARG);
                    break;

                case QueryFilter.PT_FILTEROP_EQ_NOCASE:
                    if (nValueType != typeof(string))
                        throw PTBase.ThrowExceptionStatic("Invalid value comparison in property filter (PT_FILTEROP_EQ_NOCASE). Not a VT_BSTR.", -2147204347);
                    break;

                case QueryFilter.PT_FILTEROP_EQ:
                case QueryFilter.PT_FILTEROP_NE:
                case QueryFilter.PT_FILTEROP_ISNULL:
                case QueryFilter.PT_FILTEROP_ISNOTNULL:
                case QueryFilter.PT_FILTEROP_IN:
                    break;
                default:
                    throw PTBase.ThrowExceptionStatic("QueryFilter Error: unsupported filter operator found (" + Op + ")", XPExceptionHelper.E_INVALIDARG);
            }
        }

        /**
         * Prepare a string parameter, using the LIKE operator.
         *
         * @param strIn The string in
         * @param bEnableWildCards True iff * should be treated as a wildcard.
         * @param builder Value set to PVALUE or NULL.
         */
        public static bool PrepareLIKEStringParam(string strIn, bool bEnableWildCards, XPStringBuilder builder)
        {
            // A null or empty input appends the literal NULL and returns true. Otherwise the
            // escaped value is appended and false is returned, so the caller can tell which form
            // it got.
            if (null == strIn || strIn.Length == 0)
            {
                builder.Append("NULL");
                return true;
            }
            XPStringBuilder strOut = new XPStringBuilder(strIn);
            // "~" is doubled first so that the "~" added in front of "_" and "%" afterwards is not
            // doubled again. Using this as a LIKE pattern assumes the statement names "~" as its
            // escape character.
            Replace(strOut, "~", "~~");
            Replace(strOut, "_", "~_");
            Replace(strOut, "%", "~%");
            if (bEnableWildCards)
                Replace(strOut, "*", "%");
            builder.Append((object)strOut);
            return false;
        }


        // SQL uses ! for not, but DB2 uses <>

        public static string GetOperatorString(int lFilterOp)
        {
            // Maps a filter operator to its SQL text. EQ_NOCASE gives plain "=", so any case
            // folding has to happen in the operands.
            switch (lFilterOp)
            {
                case QueryFilter.PT_FILTEROP_EQ:
                case QueryFilter.PT_FILTEROP_EQ_NOCASE:
                    return "=";

                case QueryFilter.PT_FILTEROP_NE:
                    return "<>";

                case QueryFilter.PT_FILTEROP_LT:
                    return "<";

                case QueryFilter.PT_FILTEROP_GT:
                    return ">";

                case QueryFilter.PT_FILTEROP_LTE:
                    return "<=";

                case QueryFilter.PT_FILTEROP_GTE:
                    return ">=";

                case QueryFilter.PT_FILTEROP_CONTAINS:
                    return "LIKE";

                case QueryFilter.PT_FILTEROP_DOESNOTCONTAIN:
                    return "NOT LIKE";

                case QueryFilter.PT_FILTEROP_ISNULL:
                    return "IS NULL";

                case QueryFilter.PT_FILTEROP_ISNOTNULL:
                    return "IS NOT NULL";
            }
            // Operators with no case above reach this throw, PT_FILTEROP_IN included, even though
            // ValidateQueryFilterOp accepts IN.
            throw PTBase.ThrowExceptionStatic("GetOperatorString does not recognize filterop = " + lFilterOp, XPExceptionHelper.E_INVALIDARG);
        }




        public static bool HasDuplicates(int[] ar)
        {
            // Compares each element with every element after it and returns at the first match; an
            // empty array gives false. The cost grows with the square of the length.
            int nLen = ar.Length;
            for (int i = 0; i < nLen; i++)
            {
                int nLookForVal = ar[i];
                for (int j = i + 1; j < nLen; j++)
                {
                    if (nLookForVal == ar[j])
                        return true;
                }
            }

            return false;
        }

        public static string TrimLanguage(string bstrLang)
        {
            string retLang = bstrLang;
            // Language tags not starting with "zh" (any case) are lowercased and cut to two
            // letters: "EN-us" gives "en".
            if (!XPStringUtility.EqualsIgnoreCase(XPStringUtility.Substring(retLang, 0, 2), "zh"))
            {
                retLang = XPStringUtility.ToLowerCase(retLang);
                retLang = XPStringUtility.Substring(retLang, 0, 2);
            }
            else
            {
                // For Chinese, hyphens become underscores. Only a tag equal to "zh_TW" ignoring
                // case keeps "zh_TW"; every other zh tag, such as "zh-HK" or "zh", becomes
                // "zh_CN".
                retLang = Replace(retLang, '-', '_');
                if (XPStringUtility.EqualsIgnoreCase(retLang, "zh_TW"))
                    retLang = "zh_TW";
                else
                    retLang = "zh_CN";
            }
            return retLang;
        }
        /*
         * This function creates a select list from the property IDs set in PropIDMask.
         *
         * @param nPropIDMask An integer mask that indicates which properties to include in the list. Each bit corresponds to a single property.
         * @param arPropInfo An array describing the available properties
         * @param nNumPropInfo The number of PropInfos in the array.
         * @return The propertiesIDs of the properties to include in the bit format required to be inserted in the property set table.
         */

        public static string ParsePropertyPropIDMask(int nPropIDMask, PropInfo[] arPropInfo, int nNumPropInfo, IXPList arPropIDs)
        {
            // iterate over the passed in mask and each time mask matches add the property to
            // the resulting string and the propID to the propID array
            IXPList arColumnNames = new XPArrayList();
            // Only the first nNumPropInfo entries are examined. An entry is taken when its PropID
            // shares any bit with the mask. Example: mask 5 with IDs 1, 2, 4 and columns A, B, C
            // gives "A, C" and adds 1 and 4 to arPropIDs.
            for (int i = 0; i < nNumPropInfo; i++)
            {
                if ((arPropInfo[i].GetPropID() & nPropIDMask) != 0)
                {
                    arColumnNames.Add(arPropInfo[i].GetColumnName());
                    // arPropIDs is appended to, not cleared, so the caller receives the matched
                    // IDs in the same order as the returned column names.
                    arPropIDs.Add(arPropInfo[i].GetPropID());
                }
            }
            // At least one property must match; the join below starts by reading a first element.
            OpenCode.Assert(arPropIDs.GetSize() > 0);

            XPStringBuilder sSelect = new XPStringBuilder(100);
            IXPEnumerator enumerator = arColumnNames.GetEnumerator();
            enumerator.MoveNext();
            sSelect.Append(enumerator.GetCurrent());
            while (enumerator.MoveNext())
            {
                sSelect.Append(", ");
                sSelect.Append(enumerator.GetCurrent());
            }
            return sSelect.ToString();
        }

        /// <summary>
        /// Logs at debug level, then always throws an XPException built from e, so it never returns
        /// normally despite its XPException return type.
        /// </summary>
        public static XPException ProcessAPIException(System.Exception e)
        {
            logger.Debug(e, "Exception is being passed outside of server.");

            // Cast non-XP exceptions into an XP format so that they are processed
            // appropriately in the middle tier
            throw XPException.GetInstance(e);
        }

        /// <summary>
        /// Calculate the next date/time based on some number of minutes|hours|days|weeks|months|years in the future.
        /// </summary>
        /// <param name="nUnits">The frequency of the future interval. Use one of the FEQUENCY constants.</param>
        /// <param name="nNum">The number or units in the future of this interval.</param>
        /// <param name="date">The base time.</param>
        /// <returns>The real-world time of the next interval based on the base time.</returns>
        public static XPDateTime CalculateNextTime(int nUnits, int nNum, XPDateTime date)
        {
            // The calendar starts at the given date, and one field is advanced according to
            // nUnits.
            XPCalendar cal = XPCalendar.GetInstance();
            cal.SetTime(date);

            // Add a number of units to the base time.
            switch (nUnits)
            {
                case 2:
                    cal.Add(12, nNum);
                    break;
                case 3:
                    cal.Add(10, nNum);
                    break;
                case 4:
                    cal.Add(5, nNum);
                    break;
                case 5:
                    // This case adds seven times nNum of the same calendar field as case 4.
                    cal.Add(5, 7 * nNum);
                    break;
                case 6:
                    cal.Add(2, nNum);
                    break;
                case 7:
                    cal.Add(1, nNum);
                    break;
            }
            // A unit code outside 2 to 7 adds nothing, so the base time is returned unchanged.
            return cal.GetTime();
        }

        // nValueType must be a PT_PROP_TYPE_*
        public static object ConvertToObjectType(int nValueType, string strValue)
        {
            // Converts text into the boxed type named by a VARIANT_TYPE code, the reverse of
            // GetVariantObjectType. A null strValue gives null for any type code.
            object o = null;
            // Caller can pass in null.
            if (null == strValue)
                return null;

            try
            {
                switch (nValueType)
                {
                    case VARIANT_TYPE_INT:
                        strValue = XPStringUtility.Trim(strValue);
                        // Just incase someone passes in an empty string. XPConvert.ToInteger 
                        // fails if it doesn't receive a valid integer string.
                        if (strValue.Equals(""))
                            return 0;
                        int i = XPConvert.ToInteger(XPStringUtility.Trim(strValue));
                        o = i;
                        break;

                    case VARIANT_TYPE_DOUBLE:
                        strValue = XPStringUtility.Trim(strValue);
                        // A blank double string is parsed as "0", giving 0.0.
                        if (0 >= strValue.Length)
                            strValue = "0";
                        double d = XPConvert.ToDouble(XPStringUtility.Trim(strValue));
                        o = d;
                        break;

                    case VARIANT_TYPE_XPDATETIME:
                        // Dates are parsed with the date-time format from GetDateTimeInstance(1,
                        // 1); text that format cannot read fails in Parse and goes to the catch
                        // below.
                        XPDateFormat format = XPDateFormat.GetDateTimeInstance(1, 1);
                        XPDateTime xptime = format.Parse(strValue);
                        o = xptime;
                        break;

                    case VARIANT_TYPE_STRING:
                        o = strValue;
                        break;

                    default:
                        PTBase.ThrowExceptionStatic("ConvertToObjectType(): unsupported value type " + nValueType, -2147205116);
                        break;
                }
            }
            catch (XPException e)
            {
                // Conversion failures are passed to ThrowExceptionStatic with the original
                // exception and a message naming the value and type code. For numbers, that value
                // is the already-trimmed text.
                PTBase.ThrowExceptionStatic(e, 
                    XPResourceManager.FormatMessage("ConvertToObjectType(): internal conversion error. Could not convert '{0}' to type {1}.", 
                    strValue, nValueType), -2147205116);
            }

            return o;
        }

        /// <summary>
        /// Maps a value's runtime type to its VARIANT_TYPE code: int, double, XPDateTime and string
        /// only; other numeric types such as long or float are not matched.
        /// </summary>
        public static int GetVariantObjectType(object obj)
        {
            if (null == obj)
            {
                PTBase.ThrowExceptionStatic("GetVariantObjectType(): cannot convert null object.", -2147205116);
            }

            if (obj is int)
            {
                return VARIANT_TYPE_INT;
            }
            else if (obj is double)
            {
                return VARIANT_TYPE_DOUBLE;
            }
            else if (obj is XPDateTime)
            {
                return VARIANT_TYPE_XPDATETIME;
            }
            else if (obj is string)
            {
                return VARIANT_TYPE_STRING;
            }

            // The trailing return of 0 is reached only if ThrowExceptionStatic returns.
            PTBase.ThrowExceptionStatic("GetVariantObjectType(): invalid conversion type.", -2147205116);
            return 0;
        }

        /// <summary>
        /// Builds partial URL + object_community_page_class + "/" + encoded target. The order
        /// differs from the parameter order: class comes last. Example: object 5, community 0, page
        /// 7, class 43 give "5_0_7_43/" after the partial URL.
        /// </summary>
        public static string AssembleGatewayURI(string partialGWUrl, int nObjectID, int nClassID, int nCommunityID, int nPageID, string sTargetURI)
        {
            XPStringBuilder sb = new XPStringBuilder();
            sb.Append(partialGWUrl);
            sb.Append(nObjectID);
            sb.Append("_");
            sb.Append(nCommunityID);
            sb.Append("_");
            sb.Append(nPageID);
            sb.Append("_");
            sb.Append(nClassID);
            sb.Append(URL_SEPARATOR);
            sb.Append(PTGatewayEncode(sTargetURI));

            return sb.ToString();
        }

        public static string AssembleFriendlyGatewayURI(string partialGWUrl, int objId, int classId, int commId, int pageId, string targetUri)
        {
            XPStringBuilder sb = new XPStringBuilder();
            sb.Append(partialGWUrl);
            // The base gets an underscore unless it already ends with "/".
            if (!XPStringUtility.EndsWith(partialGWUrl, URL_SEPARATOR))
                sb.Append("_");
            // This flag is false once an object segment has been written, which tells later
            // segments they need a leading "_". Only classes 43 and 47 write an object segment, as
            // "pt" or "ws" plus the id.
            bool bObjectAdded = true;
            switch (classId)
            {
                case 43:
                    sb.Append(GWARG_PORTLET_PREFIX).Append(objId);
                    bObjectAdded = false;
                    break;
                case 47:
                    sb.Append(GWARG_WEBSRV_PREFIX).Append(objId);
                    bObjectAdded = false;
                    break;
                default:
                    break;
            } // switch
            if (commId > 0)
            {
                if (!bObjectAdded) sb.Append("_");
                sb.Append(GWARG_COMMUNITY_PREFIX).Append(commId);
            }
            // A page segment needs "_" if a community or object segment came before it. Example:
            // base "gw", class 43, object 5, community 0, page 7 gives "gw_pt5_p7/" plus the
            // encoded target.
            if (pageId > 0)
            {
                if (commId > 0)
                    sb.Append("_");
                else
                {
                    if (!bObjectAdded) sb.Append("_");
                }
                sb.Append(GWARG_PAGE_PREFIX).Append(pageId);
            }
            // The target is always appended, even when no segments were written. A base without a
            // trailing "/" and no segments then gives "gw_/" plus the target.
            sb.Append(URL_SEPARATOR).Append(PTGatewayEncode(targetUri));

            return sb.ToString();
        }

        /// <summary>
        /// Builds base "/" keyword "/" and then optional segments: the object for classes 43 and
        /// 47, then community, page, preference type and user. Each is written only when its id is
        /// above zero and is joined to the previous one by "_". A null keyword gives null.
        /// </summary>
        public static String ConstructFriendlyGatewayURI(String urlKeyword, String appBaseUrl, int objId, int commId,
                                            int pageId, int prefType, int classId, int userId, String gatewayPath)
        {
            // sanity check
            if (urlKeyword == null)
                return null;

            XPStringBuilder builder = new XPStringBuilder();
            builder.Append(appBaseUrl);
            builder.Append(URL_SEPARATOR).Append(urlKeyword).Append(URL_SEPARATOR);

            bool addUnderscore = true;

            switch (classId)
            {
                case 43:
                    builder.Append(GWARG_PORTLET_PREFIX).Append(objId);
                    break;
                case 47:
                    builder.Append(GWARG_WEBSRV_PREFIX).Append(objId);
                    break;
                default:
                    addUnderscore = false;
                    break;
            }

            if (commId > 0)
            {
                builder.Append(addUnderscore ? "_" : "");
                builder.Append(GWARG_COMMUNITY_PREFIX).Append(commId);
                addUnderscore = true;
            }

            if (pageId > 0)
            {
                builder.Append(addUnderscore ? "_" : "");
                builder.Append(GWARG_PAGE_PREFIX).Append(pageId);
                addUnderscore = true;
            }

            if (prefType > 0)
            {
                builder.Append(addUnderscore ? "_" : "");
                builder.Append(GWARG_PREFTYPE_PREFIX).Append(prefType);
                addUnderscore = true;
            }

            if (userId > 0)
            {
                builder.Append(addUnderscore ? "_" : "");
                builder.Append(GWARG_USER_PREFIX).Append(userId);
                addUnderscore = true;
            }

            if (gatewayPath != null && !"".Equals(gatewayPath))
            {
                builder.Append(URL_SEPARATOR).Append(PTGatewayEncode(gatewayPath));
                addUnderscore = true;
            }

            return builder.ToString();
        }

    }
}
