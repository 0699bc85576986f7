/*
 * Static helpers for the directory catalog, with a shared static logger as their only state. They
 * pick a free numeric suffix, trim names, split backslash folder paths, turn filter operators into
 * SQL text and check them against a value type. They also lock an object and confirm the lock
 * took, and create an empty access list. GetNameSuffixes reads names of the form "name (n)" and
 * returns their numbers in ascending order, dropping any below 2. That is the input FindGap
 * expects when it picks the lowest unused value from 2 upward. Rejected input is reported as
 * PTException carrying one of the error-code constants.
 */
using System;
using System.IO;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.db;

namespace com.dalrilia.server.impl.directory
{
	//----------
    public class PTCatalogCommon
    {
	
        /// <summary>
        /// Logs at Info level each name GetNameSuffixes matches and each name TrimName shortens.
        /// </summary>
        private static readonly OpenLogger logger =
            OpenLogService.GetLogger(PortalLogComponents.Directory, typeof (PTCatalogCommon));

        /// <summary>
        /// Lowest value FindGap returns, in line with GetNameSuffixes keeping only suffixes of 2 or
        /// more.
        /// </summary>
        private const int CAT_MIN_OBJECT_ID = 2;
        /// <summary>
        /// Error codes attached to the PTExceptions thrown here; PT_OBJ_UNLOCKED is the lock state
        /// LockAndVerify treats as a failed lock.
        /// </summary>
        private const int E_FAIL = -2147467259;
        private const int E_INVALIDARG = -2147024809;
        private const int PT_E_CAT_INVALID_FILTER = -2147204347;
        private const int PT_E_CAT_LOCK_VIOLATION = -2147205113;
        private const int PT_OBJ_UNLOCKED = 0;
		
		/// <summary>
		/// Expects ascending integers and returns the first missing value from 2 upward. An empty
		/// list, or a first element above 2, gives 2: [3,4] gives 2. Otherwise the first step
		/// larger than one gives the lower neighbour plus one: [2,3,5] gives 4. With no gap it
		/// gives the last element plus one: [2,3,4] gives 5. Equal neighbours do not count as a
		/// gap.
		/// </summary>
		public static int FindGap(XPArrayList qiaExts)
		{
			int len = qiaExts.GetSize();
			int lFirstGap = 0;
			if(0 == len || CAT_MIN_OBJECT_ID < XPConvert.ToInteger(qiaExts.GetElement(0)))
			{
                lFirstGap = CAT_MIN_OBJECT_ID;
			}
			else
			{
				int i = 1;
				for(; i < len; i++)
				{
					int src = XPConvert.ToInteger(qiaExts.GetElement(i)); 
                    int dest = XPConvert.ToInteger(qiaExts.GetElement(i - 1));
					if (src - dest > 1)
					{
						lFirstGap = dest + 1;
						break;
					}
				}
				// Reaching the end without a break means the list is contiguous, so the answer
				// lies just past its last element.
				if(i == len)
                {
                    lFirstGap = XPConvert.ToInteger(qiaExts.GetElement(i - 1)) + 1;
                }
			}
			return lFirstGap;
		}
		//------------------
		public static string TrimName(string strName, int lMaxLength)
		{
			// Longer names keep their first lMaxLength characters plus "...", so the result is
			// three characters over the limit; "Quarterly" with limit 5 becomes "Quart...".
			int len = strName.Length;
			int lCut = len - lMaxLength;
			if (lCut > 0)
			{
				logger.Info("TrimName: Name {0} is too int and will be trimmed", strName);
				string newStr = XPStringUtility.Substring(strName, 0, lMaxLength)+"...";
				return newStr;
			}
			return strName;
		}
        //------------------
        // Queries the database for folders and cards whose names match the given name
        // followed by a numeric suffix, and adds the sorted suffixes to cSuffixes.
        public static void GetNameSuffixes(InternalSession spInternalSession, IOKDBTransaction vTransContext, int lParentFolderID, int lObjectID, string szName, XPArrayList cSuffixes, int lLimitSearch, bool bAdminFolder)
        {
            // The name is lowercased and passed through Global.PrepareLIKEStringParam, then " (%)"
            // is appended, so "Report" becomes a pattern like "report (%)".
            string szSearchName = XPStringUtility.ToLowerCase(szName);

            XPStringBuilder buf = new XPStringBuilder();
            bool fOverFlow = Global.PrepareLIKEStringParam(szSearchName, false, buf);
            OpenCode.Assert(!fOverFlow);
            buf.Append(" (%)");

            String szQuery;
            // An admin folder takes precedence; otherwise a parent ID of 0 selects the card query
            // and any other parent selects the folder query.
            if(bAdminFolder)
            {
                szQuery = DirPkgSQL.GetQuery("GET_ADMIN_FOLDER_NAME_LIKE");
            }
            else if(0 == lParentFolderID)
            {
                szQuery = DirPkgSQL.GetQuery("GET_CARD_NAME_LIKE");
            }
            else //non-zero, so for cards or nested folders.
            {
                szQuery = DirPkgSQL.GetQuery("GET_FOLDER_NAME_LIKE");
            }

            IOKDBCursor cursor = spInternalSession.CreateCursor(szQuery);

            // Parameter 0 is the object ID and parameter 1 the pattern. Only the admin and folder
            // queries get the parent ID as parameter 2.
            if (!fOverFlow)
            {
                cursor.SetInt(0, lObjectID);
                cursor.SetString(1, buf.ToString());
                if(bAdminFolder || 0 != lParentFolderID)
                {
                    cursor.SetInt(2, lParentFolderID);
                }
            }

            IOKDBResultSet result = cursor.Open(vTransContext, -1);

            XPArrayList arrNumericExtensions = new XPArrayList();
            int len = szName.Length;
            int numfound = 0;
            int numMatches = result.GetNumRows();
            for (int row = 0; row < numMatches; row++)
            {
                IOKDBRow row1 = result.GetRow(row);
                string sName = row1.GetString(0);
                logger.Info("GetSuffixesForName: "+sName);
                int lenName = sName.Length;
                // This should be at least as int as the desired element name, because all preexisting
                // elements that match this element's name follow the format: 
                // 
                // elemname (nnn)
                // 
                // where nnn is a number >=2.  
                OpenCode.Assert(len <= lenName);
                int val = 0;
                // The suffix is the text between the last '(' and the last ')', so "report (12)"
                // yields 12; values below 2 are dropped.
                int loc = XPStringUtility.LastIndexOf(sName, '(');

                int err = XPStringUtility.LastIndexOf(sName, ')');
                OpenCode.Assert(loc > 1);
                OpenCode.Assert(err > loc);

                string szVal =XPStringUtility.Substring(sName, loc + 1, err);

                val = XPConvert.ToInteger(szVal);
                if (val >=2)
                {
                    arrNumericExtensions.Add(val);
                }
                // Every row counts toward the limit, even one whose suffix was dropped. A positive
                // lLimitSearch throws once the count passes it, before cSuffixes gets anything; 0
                // or less means no limit.
                ++numfound;
                if ( lLimitSearch > 0 && numfound > lLimitSearch )
                {
                    throw new PTException("GetSuffixesForName: Non-fatal error: Too many matches found, " +
                        "limiting the search at " + lLimitSearch + ".", E_FAIL);
                }
            }
            // Rows with suffixes 5, 2 and 3 append 2, 3, 5 to cSuffixes, after any entries it
            // already held.
            object[] arNumericExtensions = arrNumericExtensions.ToArray();
            XPArray.Sort(arNumericExtensions);
            for (int i = 0; i<arNumericExtensions.Length; i++)
            {
                cSuffixes.Add(arNumericExtensions[i]);
            }
        }
		//------------
		public static void ParseFolderPath(string bstrPath, XPArrayList  arPathNames)
		{
			// Scanning starts at index 1, so a leading backslash does not produce an empty first
			// piece. Each piece keeps the backslash that opens it, so "\Root\Sub" appends "\Root"
			// and "\Sub". An empty path appends one empty string.
			string bstrSearch = bstrPath;

			int nCaretIndex = 0;
			int nIndex = 0;

			int length = bstrSearch.Length;

			for(nIndex = 1; nIndex < length; nIndex++)
			{
				if(XPStringUtility.CharAt(bstrSearch, nIndex) == '\\')
				{
					arPathNames.Add(XPStringUtility.Substring(bstrSearch, nCaretIndex, nIndex));
					nCaretIndex = nIndex;
				}
			}
			arPathNames.Add(XPStringUtility.Substring(bstrSearch, nCaretIndex));
		}
		//-------------
		public static string GetOperatorString(int lFilterOp)
		{
			// Case-insensitive equality yields the same "=" as plain equality, and CONTAINS yields
			// a bare LIKE with no wildcards. Any unlisted value throws with E_INVALIDARG.
			string strOperator;
			switch (lFilterOp)
			{
				case (int)PT_FILTEROPS.PT_FILTEROP_EQ_NOCASE:
				case (int)PT_FILTEROPS.PT_FILTEROP_EQ:
					strOperator = "=";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_NE:
					strOperator = "<>";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_LT:
					strOperator = "<";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_GT:
					strOperator = ">";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_LTE:
					strOperator = "<=";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_GTE:
					strOperator = ">=";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_CONTAINS:
					strOperator = "LIKE";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN:
					strOperator = "NOT LIKE";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_ISEMPTY:
					strOperator = "IS NULL";
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY:
					strOperator = "IS NOT NULL";
					break;
				default:
					throw new PTException("GetOperatorString does not recognize filterop = " + lFilterOp, E_INVALIDARG);
			}
			return strOperator;
		}
		//-------------
		public static void ValidateQueryFilterOp(int nValueType, int Op)
		{
			// Only string, date, double and long types are expected. CONTAINS, DOESNOTCONTAIN and
			// EQ_NOCASE need a string, and LT, GT, LTE and GTE reject one. EQ, NE, ISEMPTY,
			// ISNOTEMPTY and the reserved count pass for any type. A date with LT passes, while a
			// string with GT, or any unlisted operator, throws PT_E_CAT_INVALID_FILTER.
			OpenCode.Assert( (int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING == nValueType || 
				(int)PT_PROPERTY_TYPES.PT_PROPTYPE_DATE == nValueType || 
				(int)PT_PROPERTY_TYPES.PT_PROPTYPE_DOUBLE == nValueType || 
				(int)PT_PROPERTY_TYPES.PT_PROPTYPE_LONG == nValueType );

			// True only when the type is none of the four supported types.
			bool itisempty = ((int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING != nValueType) &&  ((int)PT_PROPERTY_TYPES.PT_PROPTYPE_DATE != nValueType) && ((int)PT_PROPERTY_TYPES.PT_PROPTYPE_LONG != nValueType) && ((int)PT_PROPERTY_TYPES.PT_PROPTYPE_DOUBLE != nValueType) ;
	
			switch (Op)
			{
				case (int)PT_FILTEROPS.PT_FILTEROP_CONTAINS: 
					if( (int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING != nValueType )
					{
						throw new PTException("Invalid value comparison in property filter (PT_FILTEROP_CONTAINS). Not a PT_PROPERTY_TYPES.PT_PROPTYPE_STRING.", PT_E_CAT_INVALID_FILTER);
					}
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN: 
					if( (int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING != nValueType )
					{
						throw new PTException("Invalid value comparison in property filter (PT_FILTEROP_DOESNOTCONTAIN). Not a PT_PROPERTY_TYPES.PT_PROPTYPE_STRING.", PT_E_CAT_INVALID_FILTER);
					}
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_LT: 
					if( (int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING == nValueType || itisempty)
					{
						throw new PTException("Invalid value comparison in property filter (PT_FILTEROP_LT). Cannot be empty or a PT_PROPERTY_TYPES.PT_PROPTYPE_STRING.", PT_E_CAT_INVALID_FILTER);
					}
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_GT: 
					if( (int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING == nValueType || itisempty)
					{
						throw new PTException("Invalid value comparison in property filter (PT_FILTEROP_GT). Cannot be empty or a PT_PROPERTY_TYPES.PT_PROPTYPE_STRING.", PT_E_CAT_INVALID_FILTER);
					}
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_LTE:
					if( (int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING == nValueType || itisempty)
					{
						throw new PTException("Invalid value comparison in property filter (PT_FILTEROP_LTE). Cannot be empty or a PT_PROPERTY_TYPES.PT_PROPTYPE_STRING.", PT_E_CAT_INVALID_FILTER);
					}
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_GTE:
					if( (int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING == nValueType || itisempty)
					{
						throw new PTException("Invalid value comparison in property filter (PT_FILTEROP_GTE). Cannot be empty or a PT_PROPERTY_TYPES.PT_PROPTYPE_STRING.", PT_E_CAT_INVALID_FILTER);
					}
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_EQ_NOCASE: 
					if( (int)PT_PROPERTY_TYPES.PT_PROPTYPE_STRING != nValueType)
					{
						throw new PTException("Invalid value comparison in property filter (PT_FILTEROP_EQ_NOCASE). Not a PT_PROPERTY_TYPES.PT_PROPTYPE_STRING.", PT_E_CAT_INVALID_FILTER);
					}
					break;
				case (int)PT_FILTEROPS.PT_FILTEROP_EQ:
				case (int)PT_FILTEROPS.PT_FILTEROP_NE:
				case (int)PT_FILTEROPS.PT_FILTEROP_ISEMPTY:
				case (int)PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY:
				case (int)FilterTypes.PT_FILTEROP_RESERVED_NUM_FILTEROPS:
					//do nothing
					break;
				default:
					throw new PTException("QueryFilter Error: unsupported filter operator found (" + Op + ")", PT_E_CAT_INVALID_FILTER);
			}		
		}
		//---------------
		public static void LockAndVerify(IPTServerContext spSCObj)
		{
			// Asks the object to lock itself, then reads the state back. Still being unlocked
			// means the lock was not granted, and the error names the object through its
			// IPTLocalizable name.
			OpenCode.Assert(null != spSCObj);
			spSCObj.LockObject();
			int state = spSCObj.GetLockState();
			if(PT_OBJ_UNLOCKED == state)
			{
				throw new  PTException("Error: object " + ((IPTLocalizable)((IPTObject)spSCObj)).GetName() + " could not be locked, possibly because its locked by another user.", PT_E_CAT_LOCK_VIOLATION);
			}
		}
		//--------------
		public static PTAccessList CreateBlankACL()
		{
			// Each call builds a new empty list, so callers never share one instance.
			PTAccessList arACL = new PTAccessList();
			return arACL;		
		}
		
    }
}
